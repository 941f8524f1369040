/*
 * Holds the cross-scene system settings, the current battle result and the sound manager, and runs
 * the steps around each scene switch. InitDataMgr must be called first: it loads the saved
 * settings, creates an empty battle result, initializes the sound manager with the mixer and
 * applies the saved volumes. Before a switch it saves settings and renews the battle result when
 * entering BATTLE; after a switch it restores the volumes and shows the kept title object only
 * while the TITLE scene is loaded.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// シーンをまたいで使うデータの管理(システム設定と音量)
/// SceneManager が1つ持つ(SceneManager.GetDataManager)
/// </summary>
public class DataManager
{
	// 設定音量から AudioSource の音量への補正
	public const float VOLUME_CORRECTION = 1f;

	// 画面の基準サイズ
	public const int SCREEN_WIDTH = 1920;
	public const int SCREEN_HEIGHT = 1080;

	private SystemData		m_systemData;
	// 戦闘の結果(戦闘に入る時に作り直す)
	private ServerData.QuestResult	m_questResult;
	private SoundManager	m_soundManager;
	// シーンをまたいで残るタイトル画面
	private GameObject		m_title;

	/// <summary>
	/// 初期化、保存されている設定を読み込んで音量に反映する
	/// </summary>
	public void InitDataMgr(AudioMixer mixer)
	{
		m_systemData = new SystemData();
		m_systemData.Load();
		m_questResult = new ServerData.QuestResult();

		m_soundManager = SoundManager.GetSoundManager();
		m_soundManager.InitSoundMgr(mixer);
		SetResetVolume();
	}

	public SystemData GetSystemData()
	{
		return m_systemData;
	}

	/// <summary>
	/// 戦闘の結果
	/// </summary>
	public ServerData.QuestResult QuestResult
	{
		get { return m_questResult; }
	}

	/// <summary>
	/// システム設定を保存する
	/// </summary>
	public void SaveDataConfig()
	{
		m_systemData.Save();
	}

	/// <summary>
	/// 音量を設定値に戻す
	/// </summary>
	public void SetResetVolume()
	{
		m_soundManager.SetResetVolume();
	}

	/// <summary>
	/// 音量を一時的に変える(設定値は変えない)
	/// </summary>
	/// <param name="value">音量(0～100)</param>
	public void SetVolume(SystemData.SystemDataDefine define, int value)
	{
		SoundManager.VOLUME_TYPE type;
		switch (define) {
		case SystemData.SystemDataDefine.ADV_BGM_VOLUME:	type = SoundManager.VOLUME_TYPE.ADV_BGM;	break;
		case SystemData.SystemDataDefine.ADV_SE_VOLUME:		type = SoundManager.VOLUME_TYPE.ADV_SE;		break;
		case SystemData.SystemDataDefine.ADV_VOICE_VOLUME:	type = SoundManager.VOLUME_TYPE.ADV_VOICE;	break;
		case SystemData.SystemDataDefine.SLG_BGM_VOLUME:	type = SoundManager.VOLUME_TYPE.SLG_BGM;	break;
		case SystemData.SystemDataDefine.SLG_SE_VOLUME:		type = SoundManager.VOLUME_TYPE.SLG_SE;		break;
		// Any define not listed above, SLG_VOICE_VOLUME included, maps to SLG_VOICE.
		default:											type = SoundManager.VOLUME_TYPE.SLG_VOICE;	break;
		}
		// A value of 50 becomes 0.5; SystemData is not changed, so SetResetVolume or the next
		// scene switch undoes it.
		m_soundManager.SetVolume(type, value / 100f);
	}

	/// <summary>
	/// タイトル画面を登録する(タイトルは DontDestroyOnLoad で残る)
	/// </summary>
	public void SetTitle(GameObject title)
	{
		m_title = title;
	}

	/// <summary>
	/// シーン切り替え前の処理、設定を保存し、戦闘に入る時は戦闘結果を新しくする
	/// </summary>
	public void ProcessingSwitchBefore(SceneManager.GAME_SCENE nowScene, SceneManager.GAME_SCENE nextScene)
	{
		SaveDataConfig();
		if (nextScene == SceneManager.GAME_SCENE.BATTLE) {
			m_questResult = new ServerData.QuestResult();
		}
	}

	/// <summary>
	/// シーン切り替え後の処理
	/// 一時的に変えた音量を戻し、残っているタイトル画面はタイトルシーンがある間だけ表示する(重ねたADVが外れたら戻る)
	/// </summary>
	public void ProcessingSwitchAfter(SceneManager.GAME_SCENE prevScene, SceneManager.GAME_SCENE nowScene)
	{
		SetResetVolume();
		if (m_title != null) {
			// The TITLE scene is looked up by a build index equal to its enum value, so the enum
			// has to match the build order.
			m_title.SetActive(UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex((int)SceneManager.GAME_SCENE.TITLE).isLoaded);
		}
	}
}
