/*
 * Queues mission log entries in a static list and plays them one at a time through a single
 * MissionLog slot. The first instance becomes the shared one and waits for the home scene before
 * marking itself initialized. Until then, entries added through SetMissionLog only accumulate,
 * even before any instance exists, because the list is static. CheckAnimation starts the display
 * coroutine only when initialized, entries exist and no run is active. The coroutine clears its
 * handle when the queue empties, so later additions start a new run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionLogMng : MonoBehaviour
{
    public struct MissionLogData
    {
        public ServerData.MISSION_TYPE type;        // ミッションタイプ
        public string info;                         // 文章
    };
    public static MissionLogMng s_instance;

    /// <summary>
    /// ミッションログスロット
    /// </summary>
    [SerializeField]
    MissionLog m_logSlot;

    /// <summary>
    /// 表示する必要がある全ログデータ
    /// </summary>
    static List<MissionLogData> m_logData;

    /// <summary>
    /// アニメーションコルーチン
    /// </summary>
    IEnumerator m_logAnimation;

    /// <summary>
    /// 初期化完了
    /// </summary>
    public static bool IsInitialized { get; private set; }

    void Awake()
    {
        // Any later instance is destroyed with its GameObject, leaving the first as s_instance.
        if(s_instance == null)
        {
            IsInitialized = false;
            s_instance = this;
            StartCoroutine(Initialize());
            return;
        }
        else if(s_instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    IEnumerator Initialize()
    {
        // Polls every frame, so the first display check happens only once the home scene is
        // current.
        while(!SceneManager.IsScene(SceneManager.GAME_SCENE.HOME))
        {
            yield return null;
        }
        IsInitialized = true;

        // 初期化後初回アニメーションチェック
        CheckAnimation();
    }

    void CheckAnimation()
    {
        if(!IsInitialized)
        {
            return;
        }

        // データの数が1以上あり、かつアニメーションしていなければアニメーション開始
        if(m_logData != null && m_logData.Count > 0 && m_logAnimation == null)
        {
            // The stored handle stays set for the whole run and blocks a second concurrent run.
            m_logAnimation = HandleLogAnimation();
            StartCoroutine(m_logAnimation);
        }
    }

    /// <summary>
    /// ログ情報をセットする
    /// </summary>
    /// <param name="data"></param>
    public static void SetMissionLog(MissionLogData[] data)
    {
        for(int i=0; i<data.Length; ++i)
        {
            AddMissionLog(data[i]);
        }
    }

    /// <summary>
    /// ミッションログの追加
    /// </summary>
    static void AddMissionLog(MissionLogData data)
    {
        if(m_logData == null)
        {
            m_logData = new List<MissionLogData>();
        }

        // ログデータ追加
        m_logData.Add(data);

        // シーンが開始している場合はここでデータ表示チェック
        if(s_instance != null)
        {
            // Without an instance, the entry waits in the list for Initialize's first check.
            s_instance.CheckAnimation();
        }
    }

    /// <summary>
    /// ログアニメーション処理
    /// </summary>
    IEnumerator HandleLogAnimation()
    {
        // 他シーンやバトル中は表示しない
        bool addDelay = false;
        // Holds while on the title scene, during a scene switch, or while a server call or loading
        // dialog is active; if any such wait occurred, a further 1 second pause follows.
        while(SceneManager.IsScene(SceneManager.GAME_SCENE.TITLE) || SceneManager.IsSwitchScene() || ServerData.ServerAccess || LoadWaitDlgManager.IsLoad())
        {
            addDelay = true;
            yield return null;
        }
        if(addDelay)
        {
            // ロード挟んだ場合は表示タイミングを少し遅らせる
            yield return new WaitForSeconds(1.0f);
        }

        // ログの数が無くなるまで
        m_logSlot.gameObject.SetActive(true);
        // Entries added during playback join the same run, since the count is rechecked each pass;
        // each entry is removed only after its Show finishes.
        while(m_logData.Count > 0)
        {
            // ログ表示演出
            yield return m_logSlot.Show(m_logData[0]);

            // 進行済みログの削除
            m_logData.RemoveAt(0);

            yield return null;
        }
        m_logSlot.gameObject.SetActive(false);
        // Clearing the handle lets the next AddMissionLog start a fresh run.
        m_logAnimation = null;
    }
}
