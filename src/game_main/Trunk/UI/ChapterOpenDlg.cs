/*
 * Shows a chapter-unlock dialog through static members bound to the last awakened instance.
 * ChapterOpen restarts the Show coroutine. Show marks the dialog as showing, waits the configured
 * delay, plays a fanfare, waits BACKGROUND_ANIM_TIME more, then shows the dialog and loop
 * animation and enables the close button. CloseWindow hides everything and clears IsShowing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ChapterOpenDlg : MonoBehaviour
{
    //チャプター開放ダイアログアクセス用
    static ChapterOpenDlg s_instance;
    /// <summary>
    /// Seconds before the fanfare.
    /// </summary>
    [Header("Settings")]
    [SerializeField]
    float delay = 0;

    [Header("References")]
    [SerializeField]
    private GameObject m_background;        //チャプター開放黒背景
    [Space]
    [SerializeField]
    private GameObject m_backgroundAnimSpine;
    [SerializeField]
    private GameObject m_backgroundAnimLoopSpine;

    [Space]
    [SerializeField]
    private GameObject m_Dlg;

    [Space]
    [SerializeField]
    private Button m_CloseBtn;              //閉じるボタン

    /// <summary>
    /// True from the start of Show until CloseWindow, including the waits; IsShowing reads it.
    /// </summary>
    bool m_isShowing;
    IEnumerator m_backgroundAnimation;

    GameObject m_backgroundAnimSpineCopy;

    /// <summary>
    /// Second wait, after the fanfare. With delay 0.5 the fanfare plays at 0.5 s and the dialog
    /// appears at 1.5 s.
    /// </summary>
    const float BACKGROUND_ANIM_TIME = 1f;

    public static bool IsShowing
    {
        get
        {
            if (s_instance == null)
            {
                return false;
            }

            return s_instance.m_isShowing;
        }
    }

    // Use this for initialization
    private void Awake()
    {
        // A later instance's Awake replaces this reference.
        s_instance = this;
    }

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        m_background.SetActive(false);
        // Kept non-interactable until LoopBackgroundAnim, so the dialog cannot be closed during
        // the waits.
        m_CloseBtn.interactable = false;

        //閉じるボタン
        m_CloseBtn.onClick.AddListener(() => {
            CloseWindow();
        });
        m_backgroundAnimSpine.SetActive(false);
    }

    //チャプター開放ダイアログ開く
    public static void ChapterOpen()
    {
        if (s_instance == null)
        {
            return;
        }

        // Stops any run already in progress so two Show coroutines never overlap.
        if (s_instance.m_backgroundAnimation != null)
            s_instance.StopCoroutine(s_instance.m_backgroundAnimation);

        s_instance.m_backgroundAnimation = s_instance.Show();
        s_instance.StartCoroutine(s_instance.m_backgroundAnimation);
    }

    //チャプター開放ダイアログ閉じる
    public void CloseWindow()
    {
        m_background.SetActive(false);
        if (m_backgroundAnimSpineCopy != null)
        {
            Destroy(m_backgroundAnimSpineCopy);
        }

        m_backgroundAnimLoopSpine.SetActive(false);
        m_Dlg.SetActive(false);
        m_isShowing = false;
    }

    IEnumerator Show()
    {
        m_isShowing = true;

        m_CloseBtn.gameObject.SetActive(true);

        float delayTime = Time.time + delay;
        // Measured with Time.time, which is scaled game time.
        while (delayTime > Time.time)
        {
            yield return null;
        }

        AudioMain.PlaySE_Generic(2, AudioMain.SE_GENERIC.FANFARE);

        delayTime = Time.time + BACKGROUND_ANIM_TIME;
        while (delayTime > Time.time)
        {
            yield return null;
        }

        s_instance.m_Dlg.SetActive(true);

        LoopBackgroundAnim();
    }

    //アニメーション再生
    void StartBackgroundAnim()
    {
        if(m_backgroundAnimSpineCopy != null)
        {
            Destroy(m_backgroundAnimSpineCopy);
        }

        m_backgroundAnimSpineCopy = Instantiate(
            m_backgroundAnimSpine,
            m_backgroundAnimSpine.transform.position,
            m_backgroundAnimSpine.transform.rotation,
            m_backgroundAnimSpine.transform.parent);
        m_backgroundAnimSpineCopy.SetActive(true);
    }

    //ループ再生
    void LoopBackgroundAnim()
    {
        m_background.SetActive(true);
        m_CloseBtn.interactable = true;

        // Any spine copy is removed before the looping object is shown, so only one background
        // animation is visible.
        if (m_backgroundAnimSpineCopy != null)
        {
            Destroy(m_backgroundAnimSpineCopy);
        }

        m_backgroundAnimLoopSpine.SetActive(true);
    }
}
