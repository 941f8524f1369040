/*
 * Sits on a Button, tracks whether the pointer is over it, and turns a press into a drag mode with
 * its own cursor and a recorded start point. While the button is interactable, scrolling down
 * advances the talk and Ctrl starts or stops skipping. m_windowOpen gates the two paths in
 * opposite ways: pointer presses are ignored while it is true, and per-frame input runs only while
 * it is true. Other classes read the drag state and start point through IsCGControl and the
 * drug-position accessors.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/*
 * 画面に映っている立ち絵をドラックさせるときに、
 * 光らせることができるようにするクラス
 */
public class ADVInvisibleBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	// ADV本体
	public ADVMain m_main;
	// トークの表示に関わるクラス
	public ADVSwitchTalk m_SwitchTalk;
	public ADVBtn m_Btn;
	// ドラック用ポインタ画像
	public Texture2D m_mouseDrugCursor;

	// ボタン上にあるかどうか
	bool m_isOnInvisiBtn;
	// ウィンドウが開いていないかどうか
	bool m_windowOpen;
	// 立ち絵移動状態かどうか
	bool m_isCGControl;
	// ドラック開始座標
	Vector3 m_mouseDrugStartPosition;
	
	/// <summary>
	/// ボタン上にあるかどうか
	/// </summary>
	public bool IsOnPointer()
	{
		return m_isOnInvisiBtn;
	}
	/// <summary>
	/// ボタンのオンオフ
	/// </summary>
	public void SetBtnOnOff(bool on)
	{
		this.GetComponent<Button>().interactable = on;
	}
	public bool GetBtnOnOff()
	{
		return this.GetComponent<Button>().interactable;
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		m_isOnInvisiBtn = false;
	}
	
	public void OnPointerEnter(PointerEventData eventData)
	    {
		m_isOnInvisiBtn = true;
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
		// ウィンドウが開いていたらはじく
		if (m_windowOpen)
		{
			return;
		}

		// 立ち絵が動かせない状態だったら
		if ( m_isCGControl == false)
		{
			// 立ち絵を動かせるようにする
			Cursor.SetCursor( m_mouseDrugCursor, Vector2.zero, CursorMode.Auto );

			m_isCGControl = true;

			// The start point is recorded only when drag mode is entered, so repeated presses keep
			// the first one; SetMouseDrugPosition lets other code move it.
			m_mouseDrugStartPosition = Input.mousePosition();
		}
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		// ウィンドウが開いていたらはじく
		if (m_windowOpen)
		{
			return;
		}

		// 元のカーソルポインタに戻す
		Cursor.SetCursor((Texture2D)null, Vector2.zero, CursorMode.Auto);

		m_isCGControl = false;
	}
	
	/// <summary>
	/// Starts with m_windowOpen true, so scroll and Ctrl input work and pointer drags are ignored
	/// until SetWindowOnOff(false).
	/// </summary>
	void Start()
	{
		// 最初はウィンドウが開いていないことにしておく	
		m_windowOpen = true;

		// 最初は立ち絵は動かしていないことにしておく
		m_isCGControl = false;
	}

	void Update()
	{
		// スクロールアップ
		//@進行進行、選択肢が出ていない、毎回立ち絵を消さない＠
	 	//選択肢の部分は、選択肢のreturn末尾へ移動してください。
		if (!m_main.IsADVState(ADVMain.ADV_STATE.PROSTA_COM_ONLYNEXT) && 
			this.GetComponent<Button>().interactable && m_windowOpen)
		{
			// マウスカーソルが範囲内なら
			if (m_isOnInvisiBtn)
			{
				// A negative wheel axis, meaning a scroll down, advances both the talk display and
				// the button in every frame it occurs.
				if (Input.GetAxis("Mouse ScrollWheel") < 0)
				{
					// スクロールでイベントを進める
					m_SwitchTalk.GoNext();
					m_Btn.GoNext();
				}
			}

			// Ctrlキーが押された瞬間の処理
			if (Input.GetKeyDown("left ctrl") || Input.GetKeyDown("right ctrl"))
			{
				// Skip mode starts on the frame Ctrl is pressed and stops on the frame it is
				// released.
				m_Btn.ClickSkipBtn();
			}
			// Ctrlキーが放された瞬間の処理
			if (Input.GetKeyUp("left ctrl") || Input.GetKeyUp("right ctrl"))
			{
				m_Btn.StopSkipMode();
			}
		}
	}

	/// <summary>
	/// ウィンドウが開いていたら
	/// </summary>
	public void SetWindowOnOff(bool windowOpen)
	{
		 m_windowOpen = windowOpen;
	}
	
	/// <summary>
	/// いま立ち絵動かしているかどうか
	/// </summary>
	public bool IsCGControl()
	{
		return m_isCGControl;
	}
	
	/// <summary>
	/// ドラック中のマウスの位置を取得
	/// </summary>
	public Vector3 GetMouseDrugPosition()
	{
		return m_mouseDrugStartPosition;
	}
	
	/// <summary>
	/// ドラック中のマウスの位置を設定
	/// </summary>
	public void SetMouseDrugPosition(Vector3 pos)
	{
		m_mouseDrugStartPosition = pos;
	}

}
