using UnityEngine;
using UnityEngine.EventSystems;

// 本クラス
public class GachaMain : BaseMain
{
	// 状態
	protected enum STATE
	{
		/// <summary>
		/// The numbers come from declaration order and travel as int in SetState and byte in
		/// GetStateName, so reordering changes the stored values.
		/// </summary>
		NONE,					//!< 無し
		INIT,					//!< 初期化
		LOAD_WAIT,				//!< ロード待機
		LOAD_GACHA_DATA_WAIT,	//!< ガチャロード待
		GACHA_WAIT,				//!< ガチャ選択品
		SEND_GACHA_DATA,		//!< ガチャサーバ送信
		GACHA_ANIM_WAIT,		//!< ガチャ演出待
		GACHA_RESULT_WAIT,		//!< ガチャ結果待
	}

	// ガチャデー
	[SerializeField]
	private GachaData m_gachaData;
	// ガチャマネー
	[SerializeField]
	private GameObject m_gachaMng;
	// ガチャけっかまね
	[SerializeField]
	private GameObject m_gachaResultMng;
	// ガチャえんしゅまね
	[SerializeField]
	private GameObject m_gachaAnimMng;

	/// <summary>
	/// All volumes are set once in Start from the system settings.
	/// </summary>
	public AudioSource m_elementBGM;
	public AudioSource m_elementSE;

	public AudioSource m_gachaEvSRSE;
	public AudioSource m_gachaEvSSRSE;
	public AudioSource m_gachaRSE;
	public AudioSource m_gachaResSE;
	public AudioSource m_gachSE;
	public AudioSource m_gachSE2;
	public AudioSource m_gachSSRSE;

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：GetStateName()
	///概要	：状態の名前を取得する
	///引数	：state		状態
	///戻り値	：状態の名前
	///説明	：
	///////////////////////////////////////////////////////////////////////////////////
	protected override string GetStateName( byte state )
	{
		// A byte outside the enum prints as its number, because Enum.ToString falls back to the
		// numeric value.
		return ((STATE)state).ToString();
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：Start()
	///概要	：開始処理
	///引数	：無し
	///戻り値	：無し
	///説明	：開始処理をします
	///////////////////////////////////////////////////////////////////////////////////
	private void Start()
	{
		// The scene BGM plays through AudioMain. m_elementBGM is a separate source scaled below.
		AudioMain.PlayBGM(AudioMain.BGM.GACHA);

		
		// 音楽
		var system_data = SceneManager.GetDataManager().GetSystemData().SystemDataProperty;
		// BGM has no floor. An SE setting at or below 0.1 mutes the source: 0.1 gives 0, while 0.5
		// gives 0.5 times VOLUME_CORRECTION.
		m_elementBGM.volume = system_data.adv_bgm_volume * DataManager.VOLUME_CORRECTION;
		m_elementSE.volume = system_data.adv_se_volume <= 0.1f ? 0 : system_data.adv_se_volume * DataManager.VOLUME_CORRECTION;

		m_gachaEvSRSE.volume = system_data.adv_se_volume <= 0.1f ? 0 : system_data.adv_se_volume * DataManager.VOLUME_CORRECTION;
		m_gachaEvSSRSE.volume = system_data.adv_se_volume <= 0.1f ? 0 : system_data.adv_se_volume * DataManager.VOLUME_CORRECTION;
		m_gachaRSE.volume = system_data.adv_se_volume <= 0.1f ? 0 : system_data.adv_se_volume * DataManager.VOLUME_CORRECTION;
		m_gachaResSE.volume = system_data.adv_se_volume <= 0.1f ? 0 : system_data.adv_se_volume * DataManager.VOLUME_CORRECTION;
		m_gachSE.volume = system_data.adv_se_volume <= 0.1f ? 0 : system_data.adv_se_volume * DataManager.VOLUME_CORRECTION;
		m_gachSE2.volume = system_data.adv_se_volume <= 0.1f ? 0 : system_data.adv_se_volume * DataManager.VOLUME_CORRECTION;
		m_gachSSRSE.volume = system_data.adv_se_volume <= 0.1f ? 0 : system_data.adv_se_volume * DataManager.VOLUME_CORRECTION;
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：Update()
	///概要	：更新
	///引数	：無し
	///戻り値	：無し
	///説明	：更新代理呼び出し
	///////////////////////////////////////////////////////////////////////////////////
	private void Update()
	{
		// 更新代理
		if( GetUpdater != null ){GetUpdater();}
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：Active()
	///概要	：アクティブ時に呼ばれる処理
	///引数	：無し
	///戻り値	：無し
	///説明	：アクティブ時に呼ばれる処理
	///////////////////////////////////////////////////////////////////////////////////
	public override void Active()
	{
		// 状態を設定
		SetState( new Updater(Init), (int)STATE.INIT );
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：Init()
	///概要	：初期化
	///引数	：無し
	///戻り値	：無し
	///説明	：初期化を行う
	///////////////////////////////////////////////////////////////////////////////////
	private void Init()
	{
		// 状態を設定
		SetState( new Updater(LoadWait), (int)STATE.LOAD_WAIT );

		// 各マネージャーのセットアップ
		m_gachaMng.GetComponent<GachaMng>().Init();
		// Both managers are initialised before all three are deactivated. They become active again
		// only in LoadWait, GachaAnimEnd and the return paths.
		m_gachaResultMng.GetComponent<GachaResultMng>().Init();

		// アクティブ無効化
		m_gachaMng.SetActive( false );
		m_gachaResultMng.SetActive( false );
		m_gachaAnimMng.SetActive( false );
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：LoadWait()
	///概要	：ロード待機
	///引数	：無し
	///戻り値	：無し
	///説明	：ローディング待機を行う
	///////////////////////////////////////////////////////////////////////////////////
	private void LoadWait()
	{
		// With no GachaData assigned, the scene stays in LOAD_WAIT every frame.
		if(m_gachaData == null)
		{
			return;
		}
		// ロード待機
		if( m_gachaData.IsFinish() )
		{
			// GachaMngを有効化
			m_gachaMng.SetActive( true );

			// dataのセット
			m_gachaMng.GetComponent<GachaMng>().SetData(false);
			// GetComponentInChildren skips inactive objects, so the GachaMenuMng must sit on an
			// active object at this point. m_gachaMng is activated just above.
			GetComponentInChildren<GachaMenuMng>().SetData();

			// 状態を設定
			SetState( new Updater(LoadGachaDataWait), (int)STATE.LOAD_GACHA_DATA_WAIT );
		}
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：LoadGachaDataWait()
	///概要	：ロード待機
	///引数	：無し
	///戻り値	：無し
	///説明	：ローディング待機を行う
	///////////////////////////////////////////////////////////////////////////////////
	private void LoadGachaDataWait()
	{
		// Leaves for GACHA_WAIT once GachaMng has finished loading. This is also where every
		// return to the menu waits.
		if( !m_gachaMng.GetComponent<GachaMng>().m_isLoading )
		{
			SetState( new Updater(GachaWait), (int)STATE.GACHA_WAIT );
		}
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：GachaWait()
	///概要	：ガチャ選択待
	///引数	：無し
	///戻り値	：無し
	///説明	：ガチャ選択処理待機を行う
	///		 ガチャ処理の開始はガチャUIのボタンのリスナーだよー
	///////////////////////////////////////////////////////////////////////////////////
	private void GachaWait()
	{
		// 待機
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：SendGachaData()
	///概要	：ガチャデータをサバに送る
	///引数	：無し
	///戻り値	：無し
	///説明	：ガチャデータをサバに送る
	///////////////////////////////////////////////////////////////////////////////////
	private void SendGachaData()
	{
		// 処理はGachaMngで行った方がいいかな
		// 実はメインで処理してもいいが流石にGachaMngから呼んだ方がいいかと思ったから
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：GachaAnimWait()
	///概要	：ガチャアニメ待機
	///引数	：無し
	///戻り値	：無し
	///説明	：ガチャアニメ待機を行う
	///////////////////////////////////////////////////////////////////////////////////
	private void GachaAnimWait()
	{
		// 待機
		// 完了で状態遷移はGachaAnim内のAnimEndを参照
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：GachaResultWait()
	///概要	：ガチャ結果待機
	///引数	：無し
	///戻り値	：無し
	///説明	：ガチャ結果を表示する為待機する
	///////////////////////////////////////////////////////////////////////////////////
	private void GachaResultWait()
	{
		// 戻るボタンで前の画面に戻る
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：GetGachaUnitData()
	///概要	：ガチャユニットデータを取得
	///引数	：無し
	///戻り値	：無し
	///説明	：ガチャメンUIを消してガチャアニメを有効化し
	///		 状態をGachaAnimWaitにする
	///		 ガチャアニメのAnimStartでコルーチン開始
	///////////////////////////////////////////////////////////////////////////////////
	public void GetGachaUnitData()
	{
		// ガチャメンUIを消す
		m_gachaMng.SetActive( false );
		// ガチャアニメを有効化
		m_gachaAnimMng.SetActive( true );

		// コルーチン開始
		StartCoroutine( m_gachaAnimMng.GetComponent<GachaAnimMng>().AnimStart(false, 0, 0) );

		// 状態をガチャアニメ待機に
		SetState( new Updater(GachaAnimWait), (int)STATE.GACHA_ANIM_WAIT );
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：GetKeepGachaUnitData()
	///概要	：キープガチャユニットデータを取得
	///引数	：keepCredit	キープ金額
	///		 gachaId		ガチャID
	///戻り値	：無し
	///説明	：キープガチャ結果を表示する
	///		 マジでメインからガチャアニメ呼ぶだけ
	///		 後の処理はガチャアニメ内でコルーチンで連携取っている
	///////////////////////////////////////////////////////////////////////////////////
	public void GetKeepGachaUnitData(int keepCredit, uint gachaId)
	{
		// ガチャメンUIを消す
		m_gachaMng.SetActive( false );
		// ガチャアニメを有効化
		m_gachaAnimMng.SetActive( true );

		// コルーチン開始
		StartCoroutine( m_gachaAnimMng.GetComponent<GachaAnimMng>().
			AnimStart(true, keepCredit, gachaId) );

		// 状態をガチャアニメ待機に
		SetState( new Updater(GachaAnimWait), (int)STATE.GACHA_ANIM_WAIT );
	}
	///////////////////////////////////////////////////////////////////////////////////
	///名前		:GachaAnimEnd
	///概要		:ガチャアニメが終わったらするやつ
	///引数		:無し
	///戻り値		:無し
	///説明		:ガチャのアニメ終わったらするやつ
	///		 ガチャアニメを非表示化、	
	///		 ガチャリザルトを有効化、
	///		 状態 ガチャかっか待機に
	///////////////////////////////////////////////////////////////////////////////////
	public void GachaAnimEnd()
	{
		// ガチャアニメを消す
		m_gachaAnimMng.SetActive( false );
		// ガチャかっかを有効化
		m_gachaResultMng.SetActive( true );
		// 結果の表示
		m_gachaResultMng.GetComponent<GachaResultMng>().SetData();
		// 状態をガチャ結果待機に
		SetState( new Updater(GachaResultWait), (int)STATE.GACHA_RESULT_WAIT );

		// チュートリアル中なら次へ
		if(GlobalData.GetUserData().tutorial_step != 0)
		{
			// Only the normal draw advances the tutorial. KeepGachaAnimEnd never does.
			TuatrialManager.StaticGoNextTutorialStep();
		}
	}
	///////////////////////////////////////////////////////////////////////////////////
	///名前		:KeepGachaAnimEnd
	///概要		:キープガチャアニメが終わったらするやつ
	///引数		:keepCredit	キープ金額
	///			 gachaId	ガチャID
	///戻り値		:無し
	///説明		:ガチャのアニメ終わったらするやつ
	///		 ガチャアニメを非表示化、	
	///		 ガチャリザルトを有効化、
	///		 状態 ガチャかっか待機に
	///////////////////////////////////////////////////////////////////////////////////
	public void KeepGachaAnimEnd(int keepCredit, uint gachaId)
	{
		// ガチャアニメを消す
		m_gachaAnimMng.SetActive( false );
		// ガチャかっかを有効化
		m_gachaResultMng.SetActive( true );
		// 結果の表示
		m_gachaResultMng.GetComponent<GachaResultMng>().SetKeepData(keepCredit, gachaId);
		// 状態をガチャ結果待機に
		SetState( new Updater(GachaResultWait), (int)STATE.GACHA_RESULT_WAIT );
	}

	///////////////////////////////////////////////////////////////////////////////////
	///名前	：ClickReturnBtn()
	///概要	：戻るボタンが押されたら
	///引数	：無し
	///戻り値	：無し
	///説明	：戻るボタンが押されたら
	///////////////////////////////////////////////////////////////////////////////////
	public void ClickReturnBtn()
	{
		// Only the menu and result states react, so the button does nothing while loading or
		// animating.
		switch(GetState())
		{
		// Leaves without any change when SceneManager has no instance.
		case (int)STATE.GACHA_WAIT:
			// ホームへシーン戻り
			if( !SceneManager.IsCreateInstance() ) return;
			// BGMフェードアウト
			AudioMain.CheckFadeOutBgm( SceneManager.GAME_SCENE.HOME );

			SceneManager.SetScene( SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING );
			break;

		// Returns to the menu through LOAD_GACHA_DATA_WAIT, the same path GachaAgain uses, but
		// without redrawing.
		case (int)STATE.GACHA_RESULT_WAIT:
			// ガチャかっかマネを非表示化
			m_gachaResultMng.GetComponent<GachaResultMng>().Init();
			// The result manager is reset before it is hidden, so stale results are not shown next
			// time.
			m_gachaResultMng.SetActive( false );

			// ガチャマネを有効化
			m_gachaMng.SetActive( true );
			// dataのセット
			m_gachaMng.GetComponent<GachaMng>().SetData(true);
			// ロード待機状態に
			SetState( new Updater(LoadGachaDataWait), (int)STATE.LOAD_GACHA_DATA_WAIT );
			break;
		}
	}

	// ガチャをもう一度引きます
	public void GachaAgain()
	{
		// ガチャかっかマネを非表示化
		m_gachaResultMng.GetComponent<GachaResultMng>().Init();
		m_gachaResultMng.SetActive( false );

		// ガチャマネを有効化
		m_gachaMng.SetActive( true );
		// dataのセット
		m_gachaMng.GetComponent<GachaMng>().SetData(true);
		// ロード待機状態に
		SetState( new Updater(LoadGachaDataWait), (int)STATE.LOAD_GACHA_DATA_WAIT );

		// ガチャやったはたってください
		GachaMng.GachaAgainFlag = true;

		// GachaAgainFlag is true only around this switch, so only code the Click* call runs before
		// returning sees it. A LastClickBtn outside these three modes draws nothing.
		switch(GachaMng.LastClickBtn)
		{
		case (int)GachaMng.MODE.EVENT:
				// The EVENT mode repeats through ClickBoxBtn.
				m_gachaMng.GetComponent<GachaMng>().ClickBoxBtn();
			break;
		case (int)GachaMng.MODE.NORMAL:
				m_gachaMng.GetComponent<GachaMng>().ClickNormalBtn();
			break;
		case (int)GachaMng.MODE.DAILY:
				// The DAILY mode repeats through ClickDairyBtn.
				m_gachaMng.GetComponent<GachaMng>().ClickDairyBtn();
			break;
		}

		// ガチャフラグ終わりです
		GachaMng.GachaAgainFlag = false;
	}
}
