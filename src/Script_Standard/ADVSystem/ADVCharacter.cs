/*
 * Shows one standing character as a base Image with a face Image over it. StartLoadData stores the
 * file name and pattern number, then starts the LoadChara coroutine. That coroutine fetches cached
 * stand data from GlobalData, or loads it first. It then sizes and positions both images and
 * passes any eye and mouth frames to the shared ADVCharaControl under m_layerIndex. Update makes
 * the character blink at random intervals, but only while no load is running. ControlLoad can stop
 * StartLoadData from doing anything.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ADVCharacter : MonoBehaviour
{
	[HideInInspector]
	public int m_layerIndex;

	/* キャラコンポーネント */
	[HideInInspector]
	public ADVCharaControl m_charaControll;

	/* キャラ画像 */
	[HideInInspector]
	public Image m_charaBase;

	[HideInInspector]
	public Image m_charaFace;

	/// <summary>
	/// m_blinkCount adds up the seconds since the last blink, and a blink fires once it passes
	/// m_blinkTime.
	/// </summary>
	public float m_blinkCount;
	public float m_blinkTime;

	private const byte CHAR_STR_MAX = 64;
	
	private const byte MAX_CHARA_PARTS = 1;			/* パーツ数 */
	private const byte MAX_CHARA_EXPRESSION = 11;	/* キャラクター表情数 */
	
	private ADVMain m_main;

	private ADVCharaControl.CHARA_IMAGE_DEF m_charaData;

	private CurrLoadProcess m_nowLoading = CurrLoadProcess.NON;

	private int m_patNo;

	private string	m_prevFileName;

	private float	m_ofsX;
	private float	m_ofsY;

	private bool	m_isSynchronis;

	private bool	m_isNoLoading = false;

	private enum CurrLoadProcess
	{
		NON,
		DATA,
		BASE,
		FACE,
		EYE,
		MOUTH
	}

	/* ファイル名からキャラクターを読み込み */
	public bool StartLoadData(string pfile, int patNo, ADVMain main)
	{
		// While loading is turned off through ControlLoad, the call reports success but changes no
		// state and starts no coroutine.
		if( m_isNoLoading == true ){
			return true;
		}
		m_main = main;
		m_patNo = patNo;
		
		// The images are hidden only when the file changes, so reloading the same file with
		// another pattern keeps the character on screen until the new sprites are set.
		if( m_prevFileName != pfile ){
			ChangeImageOnOff(false);
		}
		m_prevFileName = pfile;

		StartCoroutine(LoadChara());	
		return true;
	}

	public void ChangeImageOnOff(bool on)
	{
		/* ベース画像 */
		m_charaBase.enabled = on;
		/* 表情 */
		m_charaFace.enabled = on;
	}

	public bool IsImageOn()
	{
		if( m_charaBase != null ){
			return m_charaBase.enabled;
		}
		return false;
	}
	
	public void SetImageColor(Color col)
	{
		/* ベース画像 */
		m_charaBase.color = col;
		/* 表情 */
		m_charaFace.color = col;
	}

	public int GetPatNo()
	{
		return m_patNo;
	}

	public string GetFileName()
	{
		return m_prevFileName;
	}

	public void Reset()
	{
		Init();
		 
		m_charaFace.sprite = null;
		m_charaBase.sprite = null;
		
		m_charaFace.color = Color.clear;
		m_charaBase.color = Color.clear;
	}


	public void Init()
	{
		// A null name means the next StartLoadData call counts as a file change.
		m_prevFileName = null;
        m_patNo = 0;
		ChangeImageOnOff(false);
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Blinking runs only when no load is in progress and the pattern number is 0.
		if( m_nowLoading == CurrLoadProcess.NON && m_patNo == 0 ){
			if( IsImageOn() == true ){
				m_blinkCount += Time.deltaTime;
				if( m_blinkCount > m_blinkTime ) {
					// The next interval is RandVal(5) plus 3 seconds.
					m_blinkTime = RandManager.RandVal(5) + 3;
					m_blinkCount = 0.0f;
					m_charaControll.EyeBlink(m_layerIndex);
				}
			}
		}
	}
	
	void OnDestroy()
	{
	}

	public void ControlLoad(bool off)
	{
		m_isNoLoading = off;
	}

	// 表情差分まで非同期でロード
	IEnumerator LoadChara(bool loadData = true, 
	                      bool loadBase = true,
	                      bool loadPat = true,
	                      bool loadEye = true,
	                      bool loadMouth = true)
	{
		GlobalData.StandCharacterData data = GlobalData.GetStandCharacterData(m_prevFileName);
		//	キャラデータをロード.
		if( data == null ){
			m_main.SetADVState(ADVMain.ADV_STATE.STATE_LOADING_ASYNC, true);
			m_nowLoading = CurrLoadProcess.DATA;
			yield return GlobalData.LoadStandCharacterData(m_prevFileName);
			data = GlobalData.GetStandCharacterData(m_prevFileName);
			m_main.SetADVState(ADVMain.ADV_STATE.STATE_LOADING_ASYNC, false);
		}
		if( data != null ){
			
			m_charaData = data.chara_data;
		
			/* キャラ背景生成 */
			int	W	= m_charaData.width;
			int H	= m_charaData.height;
			int C	= m_charaData.center;
			
			// With a screen width of 1280 and a center of 300, m_ofsX is 640 - 300 = 340. With a
			// screen height of 720 and H = 700, m_ofsY is 20, which puts the bottom edge of the
			// image on the bottom of the screen. The Y value is negated because UI local Y grows
			// upward.
			m_ofsX	= ADVCharaControl.m_screenWidth  / 2.0f - C;
			m_ofsY	= ADVCharaControl.m_screenHeight - H;
			
			//	立ち絵のサイズを拡大する
			m_charaBase.GetComponent<RectTransform>().sizeDelta = new Vector2(W, H);
			m_charaBase.GetComponent<RectTransform>().transform.localPosition = new Vector3(m_ofsX, -m_ofsY, 0);
			m_charaBase.color = Color.white;
			m_charaBase.sprite = data.character_base;
			
			//	標情差分.
			int draw_W	= m_charaData.parts_draw[0].width ;   //標情差分の幅
			int draw_H	= m_charaData.parts_draw[0].height;   //標情差分の高さ
			int draw_X	= m_charaData.parts_draw[0].drawx ;   //標情差分の立ち絵表示位置Ｘ描画開始位置
			int draw_Y	= m_charaData.parts_draw[0].drawy ;   //標情差分の立ち絵表示位置Ｙ描画開始位置
			
			// m_patNo indexes both parts_read and character_pat, so it must be within both.
			int read_X	= m_charaData.parts_read[m_patNo,0].sx;  //標情差分(左上X位置)
			int read_Y	= m_charaData.parts_read[m_patNo,0].sy;  //標情差分(左上Y位置)
			
			m_charaFace.GetComponent<RectTransform>().sizeDelta = new Vector2(draw_W, draw_H);
			m_charaFace.GetComponent<RectTransform>().transform.localPosition = new Vector3(draw_X, -draw_Y, 0);
			m_charaFace.color = Color.white;
			m_charaFace.sprite = data.character_pat[m_patNo];
			
			// Eye or mouth animation is set up only when both of its frames exist.
			if( data.character_eye_a != null && data.character_eye_b != null ){
				m_charaControll.SetEye(m_layerIndex, data.character_eye_a, data.character_eye_b, m_charaData);
			}
			if( data.character_mouth_a != null && data.character_mouth_b != null ){
				m_charaControll.SetMouth(m_layerIndex, data.character_mouth_a, data.character_mouth_b, m_charaData);
			}
		}

		// This runs even when no data was found, so the loading flags are always cleared.
		EndProcess();
	}
	/* 終了処理 */
	void EndProcess()
	{
		m_nowLoading = CurrLoadProcess.NON;
		m_main.SetADVState(ADVMain.ADV_STATE.STATE_LOADING_ASYNC, false);
	}

	/* アセットにあるリソースは参照解除しないと何故か次回ロード時に画像拡張子が外れている */
	public void ReleaseResource()
	{
		m_charaBase = null;
		m_charaFace = null;
	}
}
