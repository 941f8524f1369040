/*
 * Animates a pan and zoom of the background, character and effect layers toward rectangles given
 * in unscaled background coordinates. Zoom queues a target and raises STATE_ZOOM_RUN. While that
 * state is set, Update runs ZoomUpdate, which interpolates from the current view to the head of
 * the queue and gives all three layers the same scale and position. It removes each target once it
 * finishes and clears the state when the queue is empty. During a jump, targets get zero duration
 * and take effect at once.
 */
using UnityEngine;
using System.Collections.Generic;

//**************************
// ズームクラス
//**************************
public class ADVZoom : MonoBehaviour {
	private struct ZoomState {
		public float		left;
		public float		right;
		public float		top;
		public float		bottom;
		public float		time;	// ズーム時間(秒)
	};
	public ADVMain			m_main;
	public GameObject m_BGGroup;
	public GameObject m_charaGroup;
	public GameObject m_effectGroup;

	/// <summary>
	/// Queue of pending targets; only the first is animated, and the next starts when it finishes.
	/// </summary>
	private List<ZoomState>	m_zoomState;		// ズームの状態
	/// <summary>
	/// -1 means the head target has not begun; the first ZoomUpdate on it records the start time
	/// and the current view.
	/// </summary>
	private float			m_timeStart = -1f;	// ズーム開始時間
	private ZoomState		m_stateStart;		// 開始時の状態
	private Vector3			m_startPosition;
	private bool			m_isInit;			// 初期化フラグ

	//***************************
	// ズーム
	//***************************
	public bool Zoom( float x1, float y1, float x2, float y2, float time )
	{
		// Called here as well as in Start, so Zoom works even before Start has run.
		Init();

		// サイズを格納
		ZoomState ZoomStateInfo;

		ZoomStateInfo.left		= x1;
		ZoomStateInfo.top		= y1;
		ZoomStateInfo.right		= x2;
		ZoomStateInfo.bottom	= y2;

		// スキップ中は強制的に0に
		if (ADVMain.IsJump ()) {
			ZoomStateInfo.time		= 0;
		} else {
			ZoomStateInfo.time		= time;
		}

		m_zoomState.Add( ZoomStateInfo );


		// ズーム文中フラグ
		m_main.SetADVState(ADVMain.ADV_STATE.STATE_ZOOM_RUN, true);

		// スキップ中は強制的に更新処理を行う
		if (ADVMain.IsJump ()) {
			// Applies the head target in this call so a jump does not wait for the next frame;
			// with zero duration it finishes at once.
			ZoomUpdate();
		}

		return true;
	}

	//***************************
	// ズーム
	//***************************
	public void GetZoomVal( out float left, out float top, out float right, out float bottom)
	{
		// Converts the BG layer's position and scale back to the visible rectangle: at scale 2,
		// anchoredPosition x of -400 and width 1920, left is 200 and right is 200 + 960 = 1160.
		left = -m_BGGroup.GetComponent<RectTransform>().anchoredPosition.x / m_BGGroup.GetComponent<RectTransform>().localScale.x;
		top = m_BGGroup.GetComponent<RectTransform>().anchoredPosition.y / m_BGGroup.GetComponent<RectTransform>().localScale.y;
		right = left + m_BGGroup.GetComponent<RectTransform>().sizeDelta.x / m_BGGroup.GetComponent<RectTransform>().localScale.x;
		bottom = top + m_BGGroup.GetComponent<RectTransform>().sizeDelta.y / m_BGGroup.GetComponent<RectTransform>().localScale.y;
	}

	//***************************
	// 初期化
	//***************************
	void Start()
	{
		Init();
	}

	void Init()
	{
		if( m_isInit ){
			return;
		}
		m_isInit = true;

		m_zoomState = new List< ZoomState >();
	}

	//***************************
	// 更新
	//***************************
	void Update()
	{
		// ズームメイン
		if( m_main.IsADVState(ADVMain.ADV_STATE.STATE_ZOOM_RUN) == true ){
			ZoomUpdate();
		}
	}

	void ZoomUpdate(){
		// ズーム中
		if( m_zoomState.Count > 0 ){	// 状態遷移のキューが１つでもあったら
			// ズーム開始時間の初期化
			if( m_timeStart < 0f ){
				m_timeStart = Time.time;
				m_stateStart.left		= -m_BGGroup.GetComponent<RectTransform>().anchoredPosition.x / m_BGGroup.GetComponent<RectTransform>().localScale.x;
				m_stateStart.top		= m_BGGroup.GetComponent<RectTransform>().anchoredPosition.y / m_BGGroup.GetComponent<RectTransform>().localScale.y;
				m_stateStart.right		= m_stateStart.left + m_BGGroup.GetComponent<RectTransform>().sizeDelta.x / m_BGGroup.GetComponent<RectTransform>().localScale.x;
				m_stateStart.bottom		= m_stateStart.top + m_BGGroup.GetComponent<RectTransform>().sizeDelta.y / m_BGGroup.GetComponent<RectTransform>().localScale.y;
			}

			// 動作中の情報
			ZoomState zoomState = m_zoomState[ 0 ];

			// Progress from 0 to 1; the duration is divided by 1000, so it is read as
			// milliseconds: 500 reaches 0.5 after 0.25 s, and 0 goes straight to 1.
			float time = ( zoomState.time > 0.0f ) ? ( ( Time.time - m_timeStart ) / ( ( zoomState.time / 1000f ) ) ) : ( 1.0f );
			// Scale that fits the start rectangle to the layer width, equal to the scale in use
			// when the zoom began; the next pair gives the target scale, e.g. width 1920 and a
			// target 0 to 960 gives 2.
			float m_BGGroup_width_1 = m_BGGroup.GetComponent<RectTransform>().sizeDelta.x / ( m_stateStart.right - m_stateStart.left );
			float m_BGGroup_height_1 = m_BGGroup.GetComponent<RectTransform>().sizeDelta.y / ( m_stateStart.bottom - m_stateStart.top );

			float m_BGGroup_width_2 = m_BGGroup.GetComponent<RectTransform>().sizeDelta.x / ( zoomState.right - zoomState.left );
			float m_BGGroup_height_2 = m_BGGroup.GetComponent<RectTransform>().sizeDelta.y / ( zoomState.bottom - zoomState.top );
			// 現在の補間値計算
			float zoomScaleX = 1f;
			float zoomScaleY = 1f;
			float x = 0;
			float y = 0;
			// At the end the target is removed from the queue and applied exactly: the scale
			// becomes the target's and x is -left × that scale, so the target 0 to 960 ends at x
			// 0, scale 2.
			if( time >= 1.0f ){
				m_timeStart = -1;
				m_zoomState.RemoveAt( 0 ); // ズーム終了
				zoomScaleX = m_BGGroup_width_1 + ( m_BGGroup_width_2 - m_BGGroup_width_1 );
				zoomScaleY = m_BGGroup_height_1 + ( m_BGGroup_height_2 - m_BGGroup_height_1 );
				x = -( m_stateStart.left + ( zoomState.left - m_stateStart.left ) ) * ( m_BGGroup_width_1 + ( m_BGGroup_width_2 - m_BGGroup_width_1 ) );
				y = ( m_stateStart.top + ( zoomState.top - m_stateStart.top ) ) * ( m_BGGroup_height_1 + ( m_BGGroup_height_2 - m_BGGroup_height_1 ) );
			}else{
				// Scale and offset are each interpolated linearly from their start value to their
				// end value.
				zoomScaleX = m_BGGroup_width_1 + ( m_BGGroup_width_2 - m_BGGroup_width_1 ) * time;
				zoomScaleY = m_BGGroup_height_1 + ( m_BGGroup_height_2 - m_BGGroup_height_1 ) * time;
				float start_x = m_BGGroup_width_1 * m_stateStart.left;
				float end_x = m_BGGroup_width_2 * zoomState.left;
				float start_y = m_BGGroup_height_1 * m_stateStart.top;
				float end_y = m_BGGroup_height_2 * zoomState.top;
				x = -( ( end_x - start_x ) * time + start_x );
				y = ( end_y - start_y ) * time + start_y;
			}

			Vector3 tempVector3 = new Vector3( zoomScaleX, zoomScaleY, 1.0f );

			// ビューワーサイズを更新
			m_BGGroup.GetComponent<RectTransform>().localScale = tempVector3;
			// All three layers get the same scale and position so they stay aligned.
			m_charaGroup.GetComponent<RectTransform>().localScale = tempVector3;
			m_effectGroup.GetComponent<RectTransform>().localScale = tempVector3;

			// 切り取り位置を更新
			m_BGGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2( x, y );
			m_charaGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2( x, y );
			m_effectGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2( x, y );
		}else{
			// ズーム文中フラグ
			m_main.SetADVState(ADVMain.ADV_STATE.STATE_ZOOM_RUN, false);
		}
	}

	public void StartPlayerControl()
	{
		// Remembers the BG layer's local position for ZoomInit.
		m_startPosition = m_BGGroup.GetComponent<RectTransform>().localPosition;
	}

	public void ZoomInit()
	{
		// Restores only the BG layer's saved position and resets its scale to 1; the character and
		// effect layers are left unchanged.
		m_BGGroup.GetComponent<RectTransform>().localPosition = m_startPosition;
		m_BGGroup.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
}
