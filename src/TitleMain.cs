/*
 * Runs the title screen: Awake and Start set up buttons, dialogs, BGM and the intro Spine
 * animation, and the button handlers either open the terms, inherit or account-creation dialogs or
 * call GoHome. Account creation and inheriting both finish by running GoHome, which warns when not
 * on WiFi, loads user data, rejects accounts whose status is not Normal, downloads assets and then
 * changes scene to HOME or MAINTENANCE. The WiFi flags are set by the panel callbacks while GoHome
 * polls them each frame, and m_StartAnimTrg is cleared by the Spine Complete callback while the
 * animation coroutines poll it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Spine.Unity;


/// <summary>
/// タイトル画面メインクラス
/// </summary>
public class TitleMain : SceneMainBase {
	/// <summary>
	/// Shown by GoHome when the loaded account status is not Normal, after the user data on the
	/// device has been cleared.
	/// </summary>
	private const string DISABLED_ACCOUNT_MESSAGE = "このユーザーアカウントは別の端末で\n使用されています。\n\n新しいアカウントを作成するか、ユーザー" +
	                                                  "\nアカウントの引継ぎをおこなってください。";
	/// <summary>
	/// シーン終了時に発行するイベントの型
	/// </summary>
	public delegate void TitleHandler();
	/// <summary>
	/// Raised by GoHome once, after the account status check passes and before the boot status
	/// becomes IsSet; it is not raised on the WiFi-cancel or disabled-account exits.
	/// </summary>
	public static TitleHandler OnTitleScreenEnd;


	///--- Inspctor公開 ------------------------------------------------------
	// スクリプト1行テスト
	public GameObject	m_testAdvObj;
	public Button		m_testAdv;
	public InputField	m_testAdvStrField;

    // ユーザーアカウント作成ダイアログ
    public GameObject m_userCreateDlg;
    
	// 引継ぎダイアログ
	public GameObject m_userinheritingDlg;
    
    // 利用規約ダイアログ
    public GameObject m_userTermsOfServiceDlg;

	// 初めての引継ぎダイアログ
	public GameObject m_userFirstTimeHikitugiDlg;

	// 利用規約スクロールレクト
	public ScrollRect _KiyakuRect;

	/// <summary>
	/// Optional; when null, Awake starts no intro animation, so nothing shown here makes m_startBtn
	/// interactable.
	/// </summary>
	public SkeletonAnimation m_BGAnimation = null;  // BGのSkeletonAnimation

	public Button m_startBtn;
	public Button m_inheritingBtn;
	public Button m_inquiryBtn;
	
	public GameObject m_bgHideObj;
	/// <summary>
	/// Static, so it survives scene reloads and marks that a persistent instance already exists.
	/// </summary>
	private static bool	m_IsCreated = false;

	[SerializeField]
	private GameObject m_wifiWarningPanel;				// WiFi接続でない状態で通信が発生するタイミングで表示する
	/// <summary>
	/// Set by WifiConfirm and WifiCancel and polled by GoHome; GoHome resets both flags before
	/// showing the panel so an earlier answer is not reused.
	/// </summary>
	private bool m_wifiConfirmed;
	private bool m_wifiCancelled;
	/// <summary>
	/// True while a Spine track plays; AnimationEnd clears it, and both animation coroutines wait
	/// on this single flag.
	/// </summary>
	private bool m_StartAnimTrg;

	/// <summary>
	/// True from the start of the asset download until the inheriting-code dialog has also
	/// finished.
	/// </summary>
	public static bool IsDownloadingAssets { get; private set; }

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake() {
		IsDownloadingAssets = false;
		// Stays disabled until the intro animation completes in TitleStartSpineAnimation.
		m_startBtn.interactable = false;
		m_bgHideObj.SetActive(false);
		m_inheritingBtn.gameObject.SetActive(true);
		m_inquiryBtn.gameObject.SetActive(true);

		//タイトルスタートアニメーション
		if (m_BGAnimation != null ){
			m_BGAnimation.gameObject.SetActive(true);
			StartCoroutine(TitleStartSpineAnimation());
		}

	}

	/// <summary>
	/// シーン開始時処理
	/// </summary>
	void Start() {
		// Init clears the name and disables the create button before the dialog is hidden.
		m_userCreateDlg.GetComponent<UserCreateDlg>().Init();
		m_userCreateDlg.SetActive(false);
		m_userTermsOfServiceDlg.SetActive(false);
		m_userinheritingDlg.SetActive(false);
		m_userFirstTimeHikitugiDlg.SetActive(false);
		m_testAdvObj.SetActive(false);

		AudioMain.PlayBGM(AudioMain.BGM.TITLE);

		// 初回のみ処理
		if (!m_IsCreated) {
			DontDestroyOnLoad(this);
			m_IsCreated = true;

			// インスタンスが無い　アップデートやアプリ削除されてセーブデータがまっさらな状態からはじめたとき
			if(!SceneManager.IsCreateInstance()) {
				// Loaded additively so this scene stays loaded alongside Menu.
				UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Menu", UnityEngine.SceneManagement.LoadSceneMode.Additive);
			} else {
				// データマネージャのセットしている場所を更新して動くように
				SceneManager.GetDataManager().SetTitle(this.gameObject);
			}
		}
		else {
			Destroy(gameObject);
		}
	}
	/// <summary>
	/// スタートボタン押下イベント
	/// </summary>
	public void PushTitleButton() {
		ErrorDialogManager.AnswerInit();
		// A playerId of 0 means no account is stored yet, so the terms dialog starts the
		// account-creation flow.
		if(GlobalData.playerId == 0) {
			m_userTermsOfServiceDlg.SetActive(true);
		} else {
			StartCoroutine(GoHome());
		}
	}

	/// <summary>
	/// 引継ぎボタン押下イベント
	/// </summary>
	public void ClickInheritingBtn() {
		m_userinheritingDlg.SetActive(true);
        m_userinheritingDlg.GetComponent<UserInheritingDlg>().OpenInheritingDlg();
	}

	/// <summary>
	/// 引継ぎダイアログを閉じる
	/// </summary>
	public void CloseInheritingDlg() {
		m_userinheritingDlg.SetActive(false);
	}

	/// <summary>
	/// 引き継ぎ実行処理
	/// </summary>
	public IEnumerator InheritingUser(string id, string code) {

		// 端末内のユーザーデータを削除しておく
		GlobalData.ClearUserFromDevice();

		// 引継ぎ処理
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		// ulong.Parse throws on a non-numeric or out-of-range id; UserInheritingDlg only calls
		// this after a TryParse of the same text succeeds.
		IEnumerator async = AccountManager.InheritingUser( ulong.Parse( id ), code );
		yield return async;
		LoadWaitDlgManager.LoadEnd();

		// After the nested coroutine ends, Current holds its last yielded value; only a boxed true
		// counts as success, and any other value ends here with the loading dialog already closed.
		if (async.Current is bool && (bool)async.Current ) {
			yield return GoHome();
		} else {
			// 引継ぎ失敗
			yield break;
		}

	}

	/// <summary>
	/// アカウント作成処理
	/// </summary>
	public IEnumerator CreateUser(string name) {
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		// The result of CreateUser is not checked; GoHome then loads the account data and checks
		// its status.
		yield return AccountManager.CreateUser(name);
		LoadWaitDlgManager.LoadEnd();
		yield return GoHome();
	}

	/// <summary>
	/// ブートに入る処理
	/// </summary>
	public IEnumerator GoHome() {
		//WiFi接続ではない場合はワーニング表示
		if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) {
			m_wifiCancelled = m_wifiConfirmed = false;
			m_wifiWarningPanel.SetActive(true);
			// Waits frame by frame until WifiConfirm or WifiCancel sets a flag; a cancel ends
			// GoHome without any state change.
			while (!m_wifiConfirmed && !m_wifiCancelled) {
				yield return null;
			}
			if (m_wifiCancelled) {
				yield break;
			}
		}

		GlobalData.UserData.userBootStatus = GlobalData.UserData.UserBootStatus.CheckingAccount;

		LoadWaitDlgManager.LoadStart(true, 0.5f);

		yield return GlobalData.LoadGlobalData();
		LoadWaitDlgManager.LoadEnd();

		// Any status other than Normal wipes the device copy, waits for the confirmation dialog
		// and resets the boot status to InBootup so the title flow can start again.
		if(GlobalData.UserData.AccountStatus != GlobalData.UserData.UserAccountStatus.Normal) {
			GlobalData.ClearUserFromDevice();

			ConfirmationDlg.OpenConfirmationCheckDlg(DISABLED_ACCOUNT_MESSAGE);
			while (!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel) {
				yield return null;
			}
			ConfirmationDlg.CloseConfirmationCheckDlg();
			GlobalData.UserData.userBootStatus = GlobalData.UserData.UserBootStatus.InBootup;

			yield break;
		}

		if (OnTitleScreenEnd != null) {
			OnTitleScreenEnd();
		}

		GlobalData.UserData.userBootStatus = GlobalData.UserData.UserBootStatus.IsSet;

		// 引き継ぎコードが登録されているか調べる
		// 引き継ぎコードが登録されていなかったら引き継ぎコードの看板表示
		// ※引き継ぎ未登録でブートデータをキャンセルされても表示
		// 引き継ぎコード登録ダイアログを表示し、ユーザーの引き継ぎコード登録を完了する

		bool codeIsSet = true;

		// The inheriting-code dialog runs as its own coroutine alongside the asset download; its
		// callback sets the captured codeIsSet, which the loop further down waits on.
		if( GlobalData.GetUserData().HasInheritingCodeSet == false ){
			codeIsSet = false;	//一度codeIsSetをfalseにしておいてダイアログを出した後の待機処理へ移る
			StartCoroutine(GlobalData.ShowInheritingDialog(()=>{
				codeIsSet = true;	//ダイアログが終わったらcodeIsSetがtrueになる
			}));
		}
		EventLog.GameStart();
		
		// Hides the account buttons so they cannot be used while the download and scene change
		// run.
		m_startBtn.interactable = false;
		m_inheritingBtn.gameObject.SetActive(false);
		m_inquiryBtn.gameObject.SetActive(false);
		StartCoroutine(GoHomeSpineAnimation());

		IsDownloadingAssets = true;
		System.Collections.IEnumerator download_async = LoadWaitDlgManager.DownLoadAsset();
		yield return download_async;

		m_bgHideObj.SetActive(true);

		// The scene change waits for both the download and the inheriting-code dialog, whichever
		// takes longer.
		while (!codeIsSet) {
			yield return null;
		}

		IsDownloadingAssets = false;

		GlobalData.LoadReikaSpriteManually();

		//scene遷移
		SceneManager.GAME_SCENE nextScene = SceneManager.GAME_SCENE.HOME;
		System.Collections.IEnumerator iter = ServerData.ServerCall.GetPlayerWarning();
		yield return iter;
		// A null result keeps HOME; otherwise the result is cast to MaintenanceData, and a
		// non-zero id switches to MAINTENANCE, e.g. id 0 goes to HOME and id 5 goes to
		// MAINTENANCE.
		if(iter.Current != null ) {
			Maintenance.MaintenanceData maintenanceData = (Maintenance.MaintenanceData)iter.Current;

			//メンテナンス中
			if (maintenanceData.id != 0) {
				Maintenance.SetMaintenanceData(maintenanceData);
				nextScene = SceneManager.GAME_SCENE.MAINTENANCE;
			}
		}
		SceneManager.SetScene(nextScene, SceneManager.TRANS_EFFECT.LOADING);
	}

	/// <summary>
	/// 共通クリック音鳴らす
	/// </summary>
	public void Audio_TitBtn() {
		AudioMain.PlaySE_Generic(0, AudioMain.SE_GENERIC.BTN_CLICK);
	}

	/// <summary>
	/// スクリプトテストボタン
	/// </summary>
	public void testAdv() {
		ScriptManager.ScriptJump(ScriptManager.SCROPT_NO.MAIN, m_testAdvStrField.text);
	}

    /// <summary>
    /// 利用規約ダイアログの同意ボタン押下
    /// </summary>
    public void ClickAgreeBtn() {
		m_userFirstTimeHikitugiDlg.SetActive(true);
	}

    /// <summary>
    /// スタートボタン押下
    /// </summary>
    public void ClickStartBtn() {
        m_userCreateDlg.SetActive(true);
    }

	/// <summary>
	/// 利用規約スクロールバーの初期化
	/// </summary>
	public void InitKiyaku_Bar() {
		// 1 is the top of a vertical ScrollRect, so the terms text is shown from its beginning.
		_KiyakuRect.verticalNormalizedPosition = 1f;
	}

	/// <summary>
	/// Spineアニメーション
	/// </summary>
	IEnumerator	TitleStartSpineAnimation(){
		// spineの終了イベントを出力させるため0フレーム待機
		yield return null;

		// アニメ終了まで何もさせない
		Spine.AnimationState anim = m_BGAnimation.AnimationState;
		// Plays "in" once; when it completes, AnimationEnd clears m_StartAnimTrg and the coroutine
		// switches to looping "roop" and enables the start button.
		anim.SetAnimation(0, "in", false);
		// The handler is removed after the wait so later completions of the looping track do not
		// touch the shared flag.
		anim.Complete += AnimationEnd;	// 終了時処理

		m_StartAnimTrg = true;
		while (m_StartAnimTrg) yield return null;

		anim.Complete -= AnimationEnd;
		anim.SetAnimation(0, "roop", true);

		//アニメーションが始まったら押せるようにする
		m_startBtn.interactable = true;
	}

	IEnumerator GoHomeSpineAnimation() {
		// spineの終了イベントを出力させるため0フレーム待機
		yield return null;

		// アニメ終了まで何もさせない
		Spine.AnimationState anim = m_BGAnimation.AnimationState;
		anim.SetAnimation(0, "push", false);
		anim.Complete += AnimationEnd;  // 終了時処理

		m_StartAnimTrg = true;
		while (m_StartAnimTrg) yield return null;

		anim.Complete -= AnimationEnd;
		// Clears track 0 before starting the loop, so "roop" replaces "push" instead of being
		// queued after it.
		anim.ClearTrack(0);
		anim.SetAnimation(0, "roop", true);
	}

	/// <summary>
	/// アニメーション完了時処理
	/// </summary>
	void AnimationEnd(Spine.TrackEntry trackIndex)
	{
		// Shared by both animation coroutines; it clears m_StartAnimTrg whichever track entry
		// completed.
		m_StartAnimTrg = false;
	}

    /// <summary>
    /// キャッシュデータ削除
    /// チュートリアル動線確認用
    /// </summary>
    public void ClearCash(){
        StartCoroutine(iClearCash());
    }
    IEnumerator iClearCash(){
        ConfirmationDlg.OpenConfirmationDlg("キャッシュを削除します。よろしいですか？");
        while( ConfirmationDlg.IsComplete != true && ConfirmationDlg.IsCancel != true){ yield return null; }

        // The cache is cleaned only on confirm; cancelling just closes the dialog.
        if(ConfirmationDlg.IsComplete == true ){
            Caching.CleanCache();
        }
        ConfirmationDlg.CloseConfirmationDlg();
    }

	/// <summary>
	/// 通信量明細パネルで「各機能ごとの通信量を確認する」を選択した場合用
	/// </summary>
	public void WifiConfirm() {
		// Releases the wait loop in GoHome, which then carries on with the boot.
		m_wifiConfirmed = true;
		WifiClose();
	}

	/// <summary>
	/// 通信量明細パネルで「閉じる」を選択した場合用
	/// </summary>
	public void WifiCancel() {
		// Makes GoHome stop after the panel closes.
		m_wifiCancelled = true;
		WifiClose();
	}

	/// <summary>
	/// 通信量明細パネルを閉じる
	/// </summary>
	private void WifiClose() {
		m_wifiWarningPanel.SetActive(false);
	}
}
