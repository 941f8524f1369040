/*
 * Drives the application's boot sequence. Start runs the GameStart coroutine on a persistent
 * object. That coroutine polls the server settings until a server URL is known, and switches to
 * the maintenance scene while the game is retired or the build is inactive. It then runs the
 * version check and loads item, NG word, sound and asset-bundle data in one batched request
 * through GetStartupData. Finally it holds until the minimum logo time has passed, fetches the
 * user and moves to the title scene. MaintenanceStart and MaintenanceEnd are static so other code
 * can enter and leave the full-screen maintenance scene.
 */
using System.Collections;
using UnityEngine;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Seconds added to the boot start time to form the earliest moment the title scene may load.
    /// </summary>
    [Tooltip("Minimum Logo Display Time\n\nThe minimum amount of time that the logo will be displayed for.")]
    [SerializeField]
    private float m_minLogoDisplayTime;

    /// <summary>
    /// 起動時ロード要求の名称定数
    /// </summary>
    const string STARTUP_CALL_ITEM = "GetDefaultItemData";
    const string STARTUP_CALL_NG = "GetNGWordData";
    const string STARTUP_CALL_SOUND = "GetSoundData";
    const string STARTUP_CALL_ASSETS = "GetAssetData";

    /// <summary>
    /// ゲーム開始
    /// </summary>
    public IEnumerator GameStart()
    {
        var startTime = Time.realtimeSinceStartup;

        // For example, with a 3 second minimum and boot at 1.2 s, the title cannot load before 4.2
        // s, however fast loading finishes.
        var startUpTimer = Time.realtimeSinceStartup + m_minLogoDisplayTime;

        DialogInit();

        // バージョンチェック
        bool inMaint = false;
        // Repeats until the settings call supplies a server URL; each pass that finds the game
        // retired or the build inactive waits 10 seconds before retrying.
        while (string.IsNullOrEmpty(ServerData.ServerCall.ServerUrl))
        {
            // Settings呼んでメンテかどうか確認する
            yield return ServerData.ServerCall.UpdateSettingsCallAsync();
            if (ServerData.ServerCall.IsGameRetired)
            {
                // inMaint makes the maintenance scene load only on the first failing poll, so
                // later retries do not reload it.
                if (!inMaint)
                {
                    var maintInfo = new Maintenance.MaintenanceData()
                    {
                        id = 666,
                        serverText =
                            "Game retires on " + ServerData.ServerCall.GameRetireDate,
                        emergency = 1,
                        start = ServerData.ServerCall.GameRetireDate,
                        end = System.DateTime.MaxValue.Date,
                    };
                    MaintenanceStart(maintInfo);
                    inMaint = true;
                }
                // While retired, the retirement notice stays up and the settings call is retried
                // every 10 seconds.
                yield return new WaitForSeconds(10.0f);
                continue;
            }

            if (!ServerData.ServerCall.IsBuildActive)
            {
                // メンテ開始
                if (!inMaint)
                {
                    MaintenanceStart(new Maintenance.MaintenanceData()
                    {
                        id = 333,
                        serverText =
                            "1.0.3r1109960",
                        emergency = 2,
                        start = GameInfo.VersionDate,
                        end = System.DateTime.Today + System.TimeSpan.FromDays(1.0f),
                        duration =
                            (long)System.TimeSpan.FromDays(1.0f).TotalSeconds,
                    }
                    );
                    inMaint = true;
                }

                yield return new WaitForSeconds(10.0f);
                continue;
            }
        }

        // Leaves maintenance only when an earlier poll opened it.
        if (inMaint)
        {
            // バージョンよければメンテ終わり
            MaintenanceEnd();
        }

        var serverCall = new ServerData.ServerCall("CheckVersion");
        yield return serverCall.RunAsync();

        // 起動時ロード
        yield return GetStartupData();

        // Waits frame by frame for whatever remains of the minimum logo time after loading has
        // finished.
        while (Time.realtimeSinceStartup < startUpTimer)
        {
            yield return null;
        }

        //======================================================================
        // Webから取得したユーザーデータの取得
        //======================================================================
        AccountManager.GetUser();

        SceneManager.SetScene(SceneManager.GAME_SCENE.TITLE, SceneManager.TRANS_EFFECT.NONE, SceneManager.GAME_SCENE.MENU);
    }


    void DialogInit()
    {
        EquipInfoDlg.Init();
        ConfirmationDlg.Init();
    }


    //--------------------------------
    // 起動時のデータ取得
    IEnumerator GetStartupData()
    {
        // 装備品自体の取得へ
        string[] startupCalls = { STARTUP_CALL_ITEM, STARTUP_CALL_NG, STARTUP_CALL_SOUND, STARTUP_CALL_ASSETS };
        // One request fetches all four data sets, and the same four names are used as keys to read
        // the response; after the coroutine finishes, its last yielded value, read through
        // Current, is taken as the JSON result.
        var cor = ServerData.GetData(startupCalls, string.Empty);
        yield return cor;

        var data = cor.Current as SimpleJSON.JSONNode;
        // A null or empty response leaves item, NG word, sound and asset data untouched.
        if (data != null && data.Count > 0)
        {
            var itemDataJson = data[STARTUP_CALL_ITEM];
            // The array is sized from the JSON count, so an empty list still reaches
            // SetDefaultItemData as a zero-length array.
            var itemData = new GlobalData.ItemData[itemDataJson.Count];
            if (itemData.Length > 0)
            {
                for (int i = 0; i < itemData.Length; i++)
                {
                    itemData[i] = new GlobalData.ItemData(itemDataJson[i]);
                }
            }
            GlobalData.SetDefaultItemData(itemData);

            // NGワードの取得
            var tmpNgData = data[STARTUP_CALL_NG];
            string[] ngData = new string[tmpNgData.Count];
            if (ngData.Length > 0)
            {
                for (int i = 0; i < ngData.Length; i++)
                {
                    // Each entry's "name" field becomes one NG word, and null names become empty
                    // strings.
                    ngData[i] = tmpNgData[i]["name"] ?? string.Empty;
                }
            }
            NgWord.LoadNGWordList(ngData);

            // SE情報
            SimpleJSON.JSONNode soundJson = data[STARTUP_CALL_SOUND];
            AudioMain.SetSoundData(new AudioMain.SoundDataGroup(soundJson));

            SimpleJSON.JSONNode json = data[STARTUP_CALL_ASSETS];
            ServerData.BannerPath = json["newsPath"];
            ServerData.BundlePath = json["bundlePath"];
            var jsonBundleCrcs = json["bundleCrcs"];
            // Hands the bundle CRC table to AssetBundles after the bundle path has been set.
            ServerData.AssetBundles.Fill(jsonBundleCrcs);
        }
    }

    /// <summary>
    /// Marks the user as booting in Awake, before Start launches the boot coroutine.
    /// </summary>
    void Awake()
    {
        // ・ブートアップ状態に設定
        GlobalData.UserData.userBootStatus = GlobalData.UserData.UserBootStatus.InBootup;
    }

    private void Start()
    {
        // Keeping this object across scene loads keeps the GameStart coroutine alive when it
        // switches to the maintenance or title scene.
        Object.DontDestroyOnLoad(this);

        Application.targetFrameRate = 60;
        StartCoroutine(GameStart());

        // フルスクリーンモードへ
        Screen.fullScreen = true;
    }

    void OnDestroy()
    {
        // Clears the resource cache when this persistent boot object is destroyed.
        ResourceManager.ClearCache();
    }

    /// <summary>
    /// 通信障害で全画面表示する際はこちら
    /// <param name="data">全画面表示するメッセージ情報</param>
    /// </summary>
    public static void MaintenanceStart(Maintenance.MaintenanceData data)
    {
        // Stores the message first, then switches to the maintenance scene with no transition
        // effect.
        Maintenance.SetMaintenanceData(data);
        SceneManager.SetScene(SceneManager.GAME_SCENE.MAINTENANCE, SceneManager.TRANS_EFFECT.NONE);
    }

    public static void MaintenanceEnd()
    {
        // Leaves maintenance by loading whatever SceneManager reports as the previous scene.
        SceneManager.SetScene(SceneManager.PreviousScene, SceneManager.TRANS_EFFECT.NONE);
    }
    
}
