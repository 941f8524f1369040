/*
 * Runs the battle scene's lifecycle. Awake caps the frame rate at 60 and starts the quest BGM when
 * SceneManager reports an instance. Start fades in, switches to battle BGM and initialises the
 * menu; when no instance exists, it first instantiates the audio prefab under this object. Update
 * redraws the timer text only when the whole minute or second changes.
 */
using Battle.Script.GameManager;
using Battle.Script.UIs.Menus;
using UnityEngine;
using UnityEngine.UI;

namespace BATTLEMAIN
{
    public class BattleMain : BaseMain
    {
        /// <summary>
        /// Cached Camera.main; Unity's overloaded bool test makes MainCamera fetch it again after
        /// the cached camera is destroyed.
        /// </summary>
        private static Camera m_mainCamera;

        [SerializeField]
        private GameObject m_iAudioPrefab;
        private int lastMinute;
        private int lastSecond;
        [SerializeField]
        private MenuPresenter _MenuPresenter;
        [SerializeField]
        private GameObject _Canvas;
        [SerializeField]
        private Text _Timer;

        private void Awake()
        {
            Application.targetFrameRate = 60;
            base.Awake();
            if (SceneManager.IsCreateInstance())
            {
                AudioMain.PlayBGM(AudioMain.BGM.QUEST, false, 0, true, 0f, false, false, false);
            }
        }

        public static Camera MainCamera()
        {
            if (!m_mainCamera)
            {
                m_mainCamera = Camera.main;
            }
            return m_mainCamera;
        }

        private void Start()
        {
            FadeManager.FadeIn(0.05f);
            if (SceneManager.IsCreateInstance())
            {
                AudioMain.PlayBGM(AudioMain.BGM.BATTLE, true, 0, true, 0f, false, false, false);
            }
            else
            {
                GameObject obj2 = Instantiate<GameObject>(this.m_iAudioPrefab);
                GameObjectEx.SetParent(obj2, base.transform.gameObject, false);
                AudioMain.PlayBGM(AudioMain.BGM.BATTLE, true, 0, true, 0f, false, false, false);
            }

            _MenuPresenter.Init();
        }

        private void Update()
        {
            if (BattleTimer.IsMeasure)
            {
                // Truncated to whole seconds, e.g. a timer of 125.7 gives 2 minutes and 5 seconds,
                // shown as "2:05".
                var minute = (int)BattleTimer.Timer / 60;
                var seconds = (int)BattleTimer.Timer % 60;
                // Writing only on change keeps the Text from being rebuilt every frame.
                if (lastSecond != seconds || lastMinute != minute)
                {
                    _Timer.text = minute + ":" + seconds.ToString("D2");
                    lastMinute = minute;
                    lastSecond = seconds;
                }
            }
            else
            {
                // Cleared every frame while timing is off.
                _Timer.text = string.Empty;
            }
        }

        private void OnDestroy()
        {
            // Global battle state teardown is tied to this object's destruction.
            GlobalData.BattleOnDestroy();
        }

    }
}
