/*
 * Shows the maintenance or account-lock screen from a maintenance record kept in a static field
 * set by SetMaintenanceData. When the record does not allow play, Start hides the menu and the
 * buttons, tears down the persistent managers and the scene UI, and polls the server until
 * maintenance ends. At that point the player is asked to restart. Each polling round rebuilds the
 * shared record from the server reply and redraws the texts through UpdateUi.
 */
using System;
using System.Collections;

using SimpleJSON;

using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;
using Application = UnityEngine.Application;
using Canvas = UnityEngine.Canvas;
using Component = UnityEngine.Component;
using Transform = UnityEngine.Transform;

public class Maintenance : MonoBehaviour
{
    private static MaintenanceData m_maintenanceData;
    public struct MaintenanceData
    {
        public long id;
        public string serverText;
        public byte emergency;
        public DateTime start;
        public DateTime end;
        public long duration;
        public SceneManager.GAME_SCENE nextScene;

        /// <summary>
        /// An id of 0 means no maintenance: the struct is left all default, so end is
        /// DateTime.MinValue and isForever is false.
        /// </summary>
        public MaintenanceData(JSONNode node)
        {
            this = new MaintenanceData();
            id = node["maintenance_id"].AsLong;
            if (id == 0)
            {
                return;
            }

            serverText = node["text"].Value;
            emergency = node["energency"].AsByte;

            DateTime d;
            // An unreadable start counts as now, and an unreadable end becomes DateTime.MaxValue,
            // which makes isForever true.
            if (!DateTime.TryParse(node["start"], out d))
            {
                d = DateTime.Now;
            }
            start = d;

            if (!DateTime.TryParse(node["end"], out d))
            {
                d = DateTime.MaxValue;
            }
            end = d;

            duration = Math.Max(0, node["dur"].AsLong);
        }

        public bool isForever
        {
            get { return end >= DateTime.MaxValue; }
        }
        /// <summary>
        /// Both flags read the static record, not this instance. Ids -700 and -701 lock the
        /// account; only -701 is also playable, which keeps the UI but skips the teardown and the
        /// polling.
        /// </summary>
        public bool isAccountLock
        {
            get { return m_maintenanceData.id >= -701 && m_maintenanceData.id <= -700; }
        }
        public bool isPlayable
        {
            get { return m_maintenanceData.id == -701; }
        }
    }

    public Button CloseBtn;

    public Button NoBtn;

    public string m_defaultText;

    public string m_defaultLockText;

    public string m_restartApplicationText;

    public string m_timeFormat;

    public string m_dateFormat;

    public int m_secondsBetweenChecks;

    public int m_secondsBetweenLongChecks;

    public int m_secondsBetweenDevChecks;

    public Text m_maintenanceText;

    public Image m_maintenanceImg;

    public Sprite m_emergencySprite;

    public Sprite m_normalSprite;

    public Sprite m_updateSprite;

    public Text m_expandedText;
    public static void SetMaintenanceData(MaintenanceData data)
    {
        m_maintenanceData = data;
    }

    private void Start()
    {
        // With no maintenance, Start returns before both UpdateUi and LoadEnd.
        if (m_maintenanceData.id == 0)
        {
            return;
        }

        UpdateUi();

        if (!m_maintenanceData.isPlayable)
        {
            StartCoroutine(CheckForMaintenanceEnd());

            // Exceptions from the teardown are swallowed so that LoadEnd below still runs.
            try
            {
                MenuMain.NoDisplay();
                CloseBtn.gameObject.SetActive(false);
                NoBtn.gameObject.SetActive(false);
                DestroyOtherObjects();
            }
            catch (Exception e)
            {
            }
        }

        LoadWaitDlgManager.LoadEnd();
    }

    public void ClickCloseBtn()
    {
        // Returns to the home scene. Start hides this button whenever play is not allowed, so it
        // is only offered on the playable lock screen.
        SceneManager.SetScene(SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING);
    }

    private void DestroyOtherObjects()
    {
        // Each object is looked up by name, and missing ones are skipped.
        GameObject obj = GameObject.Find("GameManager");
        if (obj)
        {
            Object.DestroyObject(obj);
        }

        obj = GameObject.Find("MenuDontDestroy");
        if (obj)
        {
            Object.DestroyObject(obj);
        }

        obj = GameObject.Find("TitleDontDestroy");
        if (obj)
        {
            Object.DestroyObject(obj);
        }

        // スクリプトを上書きしないといけない
        Canvas[] cnvs = Object.FindObjectsOfType<Canvas>();
        // Every scene Canvas with a SceneManager is stripped down to RectTransform, Canvas and
        // CanvasScaler, so the canvas still renders but no scene logic runs.
        foreach (Canvas c in cnvs)
        {
            SceneManager scnMng = c.GetComponent<SceneManager>();

            if (scnMng)
            {
                foreach (Component component in scnMng.GetComponents<Component>())
                {
                    if (component is RectTransform)
                        continue;
                    if (component is Canvas)
                        continue;
                    if (component is CanvasScaler)
                        continue;

                    Destroy(component);
                }

                Destroy(scnMng);

                // 各プレハブ等は削除しない
                Transform itmTrn = c.transform;
                // Destroy is deferred to the end of the frame, so childCount stays fixed while
                // this loop runs.
                for (int i = 0; i < itmTrn.childCount; ++i)
                {
                    Transform pTrn = itmTrn.GetChild(i);
                    // 確認ダイアログのみは
                    ConfirmationDlg dlg = pTrn.GetComponent<ConfirmationDlg>();
                    // 削除や上書きしない
                    if (dlg)
                        continue;

                    Destroy(pTrn.gameObject);
                }
            }
        }
    }

    private void UpdateUi()
    {
        string dateFormat = m_dateFormat + m_timeFormat;
        // Dates are formatted with Japanese culture whatever the device locale is.
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture(
            "ja-JP");
        string time;

        // A one-day window reads as start～end time. Otherwise the end date is shown too, or left
        // off entirely when the end is open.
        if (m_maintenanceData.start.Date == m_maintenanceData.end.Date)
        {
            // 同じ日付の場合は終了の時間を表記する
            time = m_maintenanceData.start.ToString(dateFormat + "～", culture)
                   + m_maintenanceData.end.ToString(m_timeFormat, culture);
        }
        else
        {
            // そうでない場合は終了日だけ
            time = m_maintenanceData.start.ToString(dateFormat + "～", culture)
                   + (!m_maintenanceData.isForever ? m_maintenanceData.end.ToString(dateFormat, culture) : string.Empty);
        }

        // アカウントロック 違反アカウント等
        if (m_maintenanceData.isAccountLock)
        {
            // メンテナンス表示系
            m_maintenanceText.enabled = false;
            m_maintenanceImg.enabled = false;
            // ゲームを使用不可能の表示系
            m_expandedText.enabled = true;
            // Server text takes priority over the inspector default, and a blank line separates it
            // from the time window.
            m_expandedText.text = (string.IsNullOrEmpty(m_maintenanceData.serverText)
                ? m_defaultLockText
                : m_maintenanceData.serverText) + "\n\n" + time;
        }
        else
        {
            // ゲームを使用不可能の表示系
            m_expandedText.enabled = false;

            // メンテナンス表示系
            m_maintenanceImg.enabled = true;
            m_maintenanceText.enabled = true;

            m_maintenanceText.text = (string.IsNullOrEmpty(m_maintenanceData.serverText)
                ? m_defaultText
                : m_maintenanceData.serverText) + "\n" + time;
            switch (m_maintenanceData.emergency)
            {
                case 1:
                    m_maintenanceImg.sprite = m_emergencySprite;
                    break;
                case 2:
                    m_maintenanceImg.sprite = m_updateSprite;
                    break;
                default:
                    m_maintenanceImg.sprite = m_normalSprite;
                    break;
            }
        }
    }

    private IEnumerator CheckForMaintenanceEnd()
    {
        // 終了時間が近くなると更新が早くなる
        while (true)
        {
            ServerData.ServerCall sc = new ServerData.ServerCall("CheckVersion");
            yield return sc.RunAsync();

            // This replaces the shared record, so isAccountLock and isPlayable switch along with
            // it.
            m_maintenanceData = new MaintenanceData(sc.Node["maintenance_data"]);
            // A round with id 0 leaves end at DateTime.MinValue, so this fires as soon as the
            // server reports no maintenance; the dialog quits the app and polling stops.
            if (!m_maintenanceData.isForever && m_maintenanceData.id == 0)
            {
                ConfirmationDlg.OpenConfirmationCheckDlg(m_restartApplicationText, Application.Quit);
                yield break;
            }

            UpdateUi();

            long remain = m_maintenanceData.duration;
            // Open-ended maintenance polls at the long interval. Otherwise the wait is 90% of the
            // remaining seconds, held between the short and long intervals: with 10 and 300,
            // remain 100 waits 90, remain 5 waits 10 and remain 1000 waits 300.
            int waitFor = m_maintenanceData.isForever
                ? m_secondsBetweenLongChecks
                : remain < 0
                    ? m_secondsBetweenChecks
                    : Math.Max((int)Math.Min(remain * 0.9f, m_secondsBetweenLongChecks), m_secondsBetweenChecks);

            yield return new WaitForSeconds(waitFor);
        }
    }
}
