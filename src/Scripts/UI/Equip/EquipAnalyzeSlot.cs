/*
 * One analysis slot: shows an element icon by type and rarity, an HH:MM:SS countdown built from
 * digit sprites, and an action button whose sprite and action follow the slot's state. SetData
 * turns the server's remaining seconds into a local completion time on Time.realtimeSinceStartup,
 * and Update marks the slot ANALYZED once that time passes. ClickActBtn forwards to the manager
 * stored by Init, so Init must run before the button is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipAnalyzeSlot : MonoBehaviour
{
    private EquipAnalyzeMng m_equipAnalyzeMng;
	public GameObject	m_completeObj;
	public Image 		m_itemIcon;

	public Sprite m_defaultIconSprite;
	public Sprite[] m_atkElementSprite;
	public Sprite[] m_guardElementSprite;
	public Sprite[] m_boostElementSprite;
	public Sprite[] m_lifeElementSprite;

	public Sprite[] m_numberSprite;
	public Image[]		m_hourImg;
	public Image[]		m_minuteImg;
	public Image[]		m_secondImg;

	public Button		m_actBtn;
	public Sprite[]		m_actSprite;

    public GameObject m_vipObj;

	private int				m_slotNo = -1;
	/// <summary>
	/// Completion moment on the Time.realtimeSinceStartup clock; set to 0 once the slot finishes.
	/// </summary>
	private float			m_completionTime;
	public EquipAnalyzeMng.EquipAnalyzeData	m_analyzeData;

	void Update()
	{
		if ( m_analyzeData.state == EquipAnalyzeMng.STATE.ANALYZE )
		{
			// During a tutorial step the completion time is pushed to analyze_count seconds from
			// now on every frame, so with a nonzero count the countdown holds still and never
			// finishes.
			if (TuatrialManager.IsPlayTutorialStep())
			{
				// チュートリアル時だけクリエイトタイムを強制短縮
				// 鑑定終了タイム再計算（ローカルのみ）
				m_completionTime = (Time.realtimeSinceStartup + m_analyzeData.analyze_count );
			}
			// 鑑定終了しているかチェックする
			if ( m_completionTime <= Time.realtimeSinceStartup )
			{
                //鑑定終了
                m_completionTime = 0;
				// The state changes locally only; collecting the result waits for the button
				// press.
				m_analyzeData.state = EquipAnalyzeMng.STATE.ANALYZED;
				m_completeObj.SetActive( m_analyzeData.state == EquipAnalyzeMng.STATE.ANALYZED );
				m_actBtn.transform.GetComponent<Image>().sprite = m_actSprite[(int)m_analyzeData.state];
			}
			UpdateTimer ();
		}
	}

	//==================================
	//  処理関数
	//==================================
	/// <summary>
	/// 装備鑑定摺りショットの初期化関数
	/// </summary>
	public void Init( EquipAnalyzeMng mng, int no )
	{
		m_completeObj.SetActive(false);

        m_vipObj.SetActive(false);

        m_slotNo = no;
		m_equipAnalyzeMng = mng;
		// Fresh data starts in OPEN, the enum's first value, with rare 0, so the default icon
		// applies.
		m_analyzeData = new EquipAnalyzeMng.EquipAnalyzeData();

		m_completionTime = 0;

		//=====UIの初期化=====
		m_itemIcon.sprite = m_defaultIconSprite;
	
		m_hourImg[1].sprite = m_numberSprite[0];
		m_hourImg[0].sprite = m_numberSprite[0];
		m_minuteImg[1].sprite = m_numberSprite[0];
		m_minuteImg[0].sprite = m_numberSprite[0];
		m_secondImg[1].sprite = m_numberSprite[0];
		m_secondImg[0].sprite = m_numberSprite[0];
		m_actBtn.transform.GetComponent<Image>().sprite = m_actSprite[ 0 ];
	}

	/// <summary>
	/// 装備鑑定データの初期化処理
	/// </summary>
	/// <param name="data">Data.</param>
	public	void SetData( EquipAnalyzeMng.EquipAnalyzeData data )
	{
		// 鑑定中かつチュートリアル中なら、鑑定時間を強制的に  3 分にする
		if (TuatrialManager.IsPlayTutorialStep() )
		{
			// In the listed tutorial steps any slot that is not OPEN is forced to ANALYZE with 180
			// seconds, even if the server reported ANALYZED.
			if( data.state != EquipAnalyzeMng.STATE.OPEN )
			{
				if (GlobalData.GetUserData().tutorial_step == 104 || GlobalData.GetUserData().tutorial_step == 105 || GlobalData.GetUserData().tutorial_step == 106  ||
					GlobalData.GetUserData().tutorial_step == 134 || GlobalData.GetUserData().tutorial_step == 135 || GlobalData.GetUserData().tutorial_step == 136
					) // チュートリアル中で時間を短くした
				{
					data.state = EquipAnalyzeMng.STATE.ANALYZE ;
					data.analyze_count = 180;       // <---- ここで時間変更
				}
			}
		}

		m_analyzeData = data;
		// For example, at realtime 500 with analyze_count 180 the slot completes at 680.
		m_completionTime = (Time.realtimeSinceStartup + m_analyzeData.analyze_count );

		m_hourImg[1].sprite = m_numberSprite[0];
		m_hourImg[0].sprite = m_numberSprite[0];
		m_minuteImg[1].sprite = m_numberSprite[0];
		m_minuteImg[0].sprite = m_numberSprite[0];
		m_secondImg[1].sprite = m_numberSprite[0];
		m_secondImg[0].sprite = m_numberSprite[0];

		// アイコン
		if (m_analyzeData.type != GlobalData.EQUIP_TYPE.NONE && m_analyzeData.rare > 0)
		{
			Sprite[] eSprite = null;
			switch( data.type )
			{
			case GlobalData.EQUIP_TYPE.ATK:
				eSprite = m_atkElementSprite;
				break;
			case GlobalData.EQUIP_TYPE.GUARD:
				eSprite = m_guardElementSprite;
				break;
			case GlobalData.EQUIP_TYPE.BOOST:
				eSprite = m_boostElementSprite;
				break;
			case GlobalData.EQUIP_TYPE.LIFE:
				eSprite = m_lifeElementSprite;
				break;
			}
	
			// Rare is 1-based into the chosen array: rare 2 uses element 1.
			m_itemIcon.sprite = eSprite[ m_analyzeData.rare-1 ];
		}
		else
		{
			m_itemIcon.sprite = m_defaultIconSprite;
		}


		// The state value picks the button sprite: OPEN 0, ANALYZE 1, ANALYZED 2.
		m_actBtn.transform.GetComponent<Image>().sprite = m_actSprite[ (int)m_analyzeData.state ];
		m_completeObj.SetActive( data.state == EquipAnalyzeMng.STATE.ANALYZED );
		if ( data.state == EquipAnalyzeMng.STATE.ANALYZE )
		{
			UpdateTimer();
		}

        m_vipObj.SetActive(false);
    }

	//==================================
	//  イベント関数
	//==================================
	/// <summary>
	/// アクションボタン用押下コールバック関数
	/// (恐らくスロットの状態によってダイアログを出す物変更する)
	/// </summary>
	public void ClickActBtn()
	{
		// OPEN starts element selection, ANALYZE offers a fast ticket, and ANALYZED collects the
		// result.
		switch( m_analyzeData.state )
		{
		case EquipAnalyzeMng.STATE.OPEN :
			m_equipAnalyzeMng.OpenItemDlg( m_slotNo );
			break;

		case EquipAnalyzeMng.STATE.ANALYZE :
			m_equipAnalyzeMng.OpenFastDlg( m_slotNo,  m_completionTime );
			break;
	
		case EquipAnalyzeMng.STATE.ANALYZED :
			StartCoroutine(m_equipAnalyzeMng.SendAnalyzeComplete( m_slotNo ));
			break;
		}
	}

	/// <summary>
	/// 鑑定タイマー
	/// </summary>
	private	void	UpdateTimer()
	{

		// Remaining seconds are rounded and clamped at 0; for 3725 seconds the digits show 01, 02
		// and 05, with index 0 the tens digit and index 1 the units digit.
		int	remainTime = Mathf.RoundToInt(m_completionTime - Time.realtimeSinceStartup);
		if (remainTime < 0) remainTime = 0;			// ビハインドを防ぐ

		int hourNum = remainTime/3600;
		int	minuteNum = (remainTime%3600) / 60;
		int	secondsNum = remainTime%60;

		if (hourNum > 0)
		{
			// 時間の表示
			m_hourImg [0].sprite = m_numberSprite [hourNum / 10];
			m_hourImg [1].sprite = m_numberSprite [hourNum % 10];
		}
		else
		{
			m_hourImg [0].sprite = m_numberSprite [0];
			m_hourImg [1].sprite = m_numberSprite [0];
		}

		if (minuteNum > 0)
		{
			// 分の表示
			m_minuteImg [0].sprite = m_numberSprite [minuteNum / 10];
			m_minuteImg [1].sprite = m_numberSprite [minuteNum % 10];
		}
		else
		{
			m_minuteImg [0].sprite = m_numberSprite [0];
			m_minuteImg [1].sprite = m_numberSprite [0];
		}

		if (secondsNum > 0)
		{
			// 秒の表示
			m_secondImg [0].sprite = m_numberSprite [secondsNum / 10];
			m_secondImg [1].sprite = m_numberSprite [secondsNum % 10];
		}
		else
		{
			m_secondImg [0].sprite = m_numberSprite [0];
			m_secondImg [1].sprite = m_numberSprite [0];
		}
	}
}
