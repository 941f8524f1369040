using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

//-------------------------------
// ウィンドウ制御
//-------------------------------
public class ADVWindowControl : MonoBehaviour {
	// --- ゲームオブジェクト ---
	public enum MessageBoxMode {			// メッセージボックスのモード
		/// <summary>
		/// Values start at 0 so modes can index arrays. MSG_BOX_MODE_MAX counts the modes and is
		/// not a mode itself.
		/// </summary>
		MSG_BOX_MODE_NORMAL = 0,			// 通常
		MSG_BOX_MODE_EV,					// イベントCG
 
		MSG_BOX_MODE_MAX,
	};


	public GameObject				m_Talker;					// 人名
	public GameObject				m_Talk;						// 会話文
	public GameObject				m_BtnAuto;					// 自動ボタン
	public GameObject				m_BtnSkip;					// 早送りろボタン
	public GameObject				m_BtnJump;					// JumpScene
	public GameObject				m_BtnLog;					// ログボタン
	public GameObject				m_BtnSave;					// セーブボタン
	public GameObject				m_BtnLoad;					// ロードボタン
	public GameObject				m_BtnQSave;					// クイックセーブボタン
	public GameObject				m_BtnQLoad;					// クイックロードボタン
	public GameObject				m_BtnConfig;				// コンフィグボタン
	public GameObject				m_BtnTitle;					// タイトルボタン
	public GameObject				m_BtnOpClose;				// オブジェクトクローズボタン

	/// <summary>
	/// Spine skeleton that draws the message window.
	/// </summary>
	public SkeletonAnimation		m_window;					// メッセージウィンドウ

	// --- メンバ変数 ---
	private float					m_windowAlpha;				// ウィンドウのα値

	// --- メソッド ---
	// ウィンドウのモード変更
	public void SetWindowMode( MessageBoxMode	mode )
	{
	}

	// 初期化
	void Start()
	{
	}
	
	// 更新
	void Update()
	{
	}

	// ウィンドウのα値設定
	void SetWindowAlpha()
	{
	}

}
