/*
 * Shows a level-up dialog through one static instance. LevelUp starts the Show coroutine, which
 * waits a configured delay and fills the level, experience bar, gained experience and old and new
 * oil labels from GlobalData. It then plays a fanfare and starts fresh copies of the background
 * and level-up animation objects. After BACKGROUND_ANIM_TIME seconds the one-shot background copy
 * is destroyed and a looping background is shown. A screen tap calls CloseWindow, which stops the
 * coroutine, destroys the copies and hides everything.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpDlg : MonoBehaviour
{
    private static LevelUpDlg s_instance;

    [Header("Settings")]
    [SerializeField] private float delay;

    [Header("References")]
    [SerializeField] private GameObject m_background;
    [Space]
    [SerializeField] private GameObject m_backgroundAnimSpine;
    [SerializeField] private GameObject m_backgroundAnimLoopSpine;
    [SerializeField] private GameObject m_levelUpAnimSpine;

    [Space]
    [SerializeField] private Button m_screenTouchButton;

    [Space]
    [SerializeField] private DisplayNumbers2D m_levelLabel;
    [SerializeField] private Image m_expBarImg;
    [SerializeField] private DisplayNumbers2D m_expLabel;
    [SerializeField] private DisplayNumbers2D m_oilOldLabel;
    [SerializeField] private DisplayNumbers2D m_oilNewLabel;

    private bool m_isShowing;

    private const float BACKGROUND_ANIM_TIME = 8f;

    private IEnumerator m_levelUpAnimation;

    private GameObject m_backgroundAnimSpineCopy;
    private GameObject m_levelUpAnimSpineCopy;

    /// <summary>
    /// Returns false when no instance has registered yet.
    /// </summary>
    public static bool IsShowing { get { return s_instance != null ? s_instance.m_isShowing : false; } }

    /// <summary>
    /// Registers in Awake; a later instance replaces the earlier one as the target of LevelUp.
    /// </summary>
    private void Awake() { s_instance = this; }
    private void Start() { Init(); }

    private void Init()
    {
        m_background.SetActive(false);
        m_screenTouchButton.interactable = false;
        // Added once from Start, so the tap handler is not registered twice.
        m_screenTouchButton.onClick.AddListener(() => CloseWindow());
        m_screenTouchButton.gameObject.SetActive(false);
        m_levelUpAnimSpine.SetActive(false);
        m_backgroundAnimSpine.SetActive(false);
    }

    public static void LevelUp(ulong expGain)
    {
        if (s_instance == null)
            return;

        // Stops a running sequence first, so two Show coroutines never write to the same labels
        // and copies.
        if (s_instance.m_levelUpAnimation != null) s_instance.StopCoroutine(s_instance.m_levelUpAnimation);

        s_instance.m_levelUpAnimation = s_instance.Show(expGain);
        s_instance.StartCoroutine(s_instance.m_levelUpAnimation);
    }

    public void CloseWindow()
    {
        if (m_levelUpAnimation != null)
        {
            StopCoroutine(m_levelUpAnimation);
            m_levelUpAnimation = null;
        }

        m_background.SetActive(false);
        m_screenTouchButton.interactable = false;
        m_screenTouchButton.gameObject.SetActive(false);

        if (m_levelUpAnimSpineCopy != null) Destroy(m_levelUpAnimSpineCopy);
        if (m_backgroundAnimSpineCopy != null) Destroy(m_backgroundAnimSpineCopy);
        m_backgroundAnimLoopSpine.SetActive(false);

        // Set false only here, so IsShowing stays true through the looping background until the
        // player taps.
        m_isShowing = false;
    }

    /// <summary>
    /// Clamps to the level's top, then shifts into the level's range. With min 100, max 300 and
    /// current 250, the result is 150 / 200 = 0.75.
    /// </summary>
    private void SetExpBar(ulong expCur, ulong expMin, ulong expMax)
    {
        if (expCur > expMax) expCur = expMax;
        expCur -= expMin;
        expMax -= expMin;

        m_expBarImg.fillAmount = ((float)expCur / expMax);
    }

    private IEnumerator Show(ulong expGain)
    {
        m_isShowing = true;
        m_screenTouchButton.gameObject.SetActive(true);

        // Measured with Time.time, so the wait runs in scaled game time.
        float delayTime = Time.time + delay;
        while (delayTime > Time.time)
        {
            yield return null;
        }

        //set data
        m_levelLabel.EnterNumbers(GlobalData.GetUserLv(GlobalData.GetUserData().exp), false);

        GlobalData.ExpRange expRange = GlobalData.GetUserExpRangeForLevel(GlobalData.GetUserLv(GlobalData.GetUserData().exp));
        this.SetExpBar(GlobalData.GetUserData().exp, expRange.min, expRange.max);

        m_expLabel.EnterNumbers(expGain, true);

        // The argument simplifies to expRange.min - 1, the last experience value of the previous
        // level; with exp 250 and min 100 it is 99.
        m_oilOldLabel.EnterNumbers(GlobalData.GetUserOilMax(GlobalData.GetUserData().exp - (GlobalData.GetUserData().exp - expRange.min + 1)), false);
        m_oilNewLabel.EnterNumbers(GlobalData.GetUserOilMax(GlobalData.GetUserData().exp), false);

        AudioMain.PlaySE_Generic(2, AudioMain.SE_GENERIC.FANFARE);

        //start background anim
        this.StartBackgroundAnim();

        //set started anim
        this.StartLevelUpAnim();

        //wait finished
        delayTime = Time.time + BACKGROUND_ANIM_TIME;
        while (delayTime > Time.time)
        {
            yield return null;
        }

        //looping
        this.LoopBackgroundAnim();

        // Cleared once the sequence finishes, so CloseWindow does not try to stop an iterator that
        // has already completed.
        m_levelUpAnimation = null;
    }

    private void StartLevelUpAnim()
    {
        m_background.SetActive(true);

        if (m_levelUpAnimSpineCopy != null) Destroy(m_levelUpAnimSpineCopy);
        // Copies the inactive template under the same parent at the same pose, so every showing
        // plays from the start and the template is never consumed.
        m_levelUpAnimSpineCopy = GameObject.Instantiate(m_levelUpAnimSpine, m_levelUpAnimSpine.transform.position, m_levelUpAnimSpine.transform.rotation, m_levelUpAnimSpine.transform.parent);
        m_levelUpAnimSpineCopy.SetActive(true);
    }
    private void StartBackgroundAnim()
    {
        // The tap button becomes usable only here, after the delay, so taps during the delay do
        // nothing.
        m_screenTouchButton.interactable = true;

        if (m_backgroundAnimSpineCopy != null) Destroy(m_backgroundAnimSpineCopy);
        m_backgroundAnimSpineCopy = GameObject.Instantiate(m_backgroundAnimSpine, m_backgroundAnimSpine.transform.position, m_backgroundAnimSpine.transform.rotation, m_backgroundAnimSpine.transform.parent);
        m_backgroundAnimSpineCopy.SetActive(true);
    }

    private void LoopBackgroundAnim()
    {
        // Swaps the one-shot background copy for the looping object already placed in the scene.
        if (m_backgroundAnimSpineCopy != null) Destroy(m_backgroundAnimSpineCopy);
        m_backgroundAnimLoopSpine.SetActive(true);
    }
}
