/*
 * Runs the gacha screen. SetData builds the page chosen by m_pageIndex from m_gachaData: it picks
 * button art, prices or ticket counts, the drop-rate lists and the pull log by gacha_type range,
 * and it starts an async banner load that Update finishes. The normal, daily and box buttons check
 * credit, tickets and unit slots. They then start SendGachaData for unit gachas or
 * SendEquipGachaData for equipment gachas. Those coroutines deduct the cost locally, log an event,
 * call the server through m_gachaData, and pass results to m_gachaMain or the element result
 * dialog. Types 400 and above use keep buttons instead, and Update refreshes their countdown each
 * frame, which can start ResetKeepGacha.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Anims;
using SimpleJSON;
using Spine.Unity;
using Spine;


//ガチャ
public class GachaMng : MonoBehaviour
{
	// Singleton参照
	public static GachaMng s_instance = null;


    //ガチャインデックス
    public int m_pageIndex = 1;
    public GachaMain m_gachaMain;
    public GachaData m_gachaData;

	/// <summary>
	/// Page currently shown. SetData reassigns it, and the click handlers write credit and
	/// credit_bonus into it before comparing costs.
	/// </summary>
	public GachaData.GachaDataCell m_gachaDataCell;
	/// <summary>
	/// Pending banner load; SetData creates it, and Update finishes and clears it.
	/// </summary>
	ResourceManager m_res;
	/// <summary>
	/// Daily and box flags of the last pull, kept so the element result dialog shows the matching
	/// ticket and the repeat button pulls the same kind again.
	/// </summary>
	private byte m_isDaily;
	private byte m_isBox;
	/// <summary>
	/// Update only polls m_res while this is true.
	/// </summary>
	public bool m_isLoading;

	// 後払いガチャのリセットに必要なコスト
	private const uint CreditForReset = 30;
	/// <summary>
	/// Item offered by ShortageUnitMax while the unit slot limit can still be raised.
	/// </summary>
	public const ushort UNIT_BOX_TICKET_ITEM_ID = 66;

	/// <summary>
	/// Set just before SendGachaData starts: 1 for normal, 0 for daily, 2 for a daily pull on a
	/// unit ticket page, 10 for box.
	/// </summary>
	public static int LastClickBtn = 0;

	// 最後に押したガチャボタン(LastClickBtn の値)
	public enum MODE
	{
		DAILY = 0,		// デイリー無料
		NORMAL = 1,		// 通常
		EVENT = 10,		// おきにめし祭り(BOX)
	}

    //ガチャ内容
    private const string GACHA_INFO_TEXT_SSR = "\n<color=#ea68a2>SSR</color>\n";
    private const string GACHA_INFO_TEXT_SR = "\n<color=#7ecef4>SR</color>\n";
    private const string GACHA_INFO_TEXT_R = "\n<color=#eb6100>R</color>\n";
    private const string GACHA_INFO_TEXT_HN = "\n<color=#b28850>HN</color>\n";
    private const string GACHA_INFO_TEXT_N = "\n<color=#aaaaaa>N</color>\n";
	public Image m_gachaImg;
	public Button m_boxBtn;
	public Button m_dairyBtn;
	public Button m_normalBtn;

	public Button m_keepGachaBtn;
	public Button m_keepCheckBtn;
	public Button m_keepResetBtn;

	public GameObject m_gachaInfoDlg;
	public Text m_gachaInfoText;
	public Text m_gachaParText;

	public GameObject m_gachaLogDlg;
	public Text m_gachaLogText;
	public Text m_gachaLogTitleText;
	/// <summary>
	/// Log rarity tags; SetData pads each with spaces so the visible tag plus padding is four
	/// characters, e.g. N plus three spaces, SSR plus one.
	/// </summary>
	private const string GACHA_LOG_TEXT_SSR = "<color=#ea68a2>SSR</color>";
	private const string GACHA_LOG_TEXT_SR = "<color=#7ecef4>SR</color>";
	private const string GACHA_LOG_TEXT_R = "<color=#eb6100>R</color>";
	private const string GACHA_LOG_TEXT_HN = "<color=#b28850>HN</color>";
	private const string GACHA_LOG_TEXT_N = "<color=#aaaaaa>N</color>";

	public Image m_creditIcon;
	public Image m_titleIcon;
	public Sprite m_moneyGachaTitleSprite;
	public Sprite m_ironGachaTitleSprite;
	public Sprite m_ticketGachaTitleSprite;
	public Sprite m_elementGachaTitleSprite;
	public Sprite m_eventGachaTitleSprite;
	public Sprite m_keepGachaTitleSprite;
	public Sprite m_keepEventGachaTitleSprite;
	public Sprite m_keepCheckBtnEnableSprite;
	public Sprite m_keepCheckBtnEndSprite;
	
	public Text m_moneyText;
	public Text m_moneyBonusText;
	public Text m_ironText;
	public Sprite m_ticetIconSprite;
	public Sprite m_ticketSPIconSprite;
	public Sprite m_ticketElementIconSprite;
	
	public Text m_gachaSSRParText;
	public Text m_gachaSRParText;
	public Text m_gachaRParText;
	
	public Text m_gachaHNParText;
	public Text m_gachaNParText;
	
	public Image m_gachaBgImg;
	public Sprite m_gachaMoneyBgSprite;
	public Sprite m_gachaMoneyBg2Sprite;
	public Sprite m_gachaIronBgSprite;
	
    public Button m_leftAllow;
    public Button m_rightAllow;

	public Sprite[] m_gachaBtnNormal;
	public Sprite[] m_gachaBtnDaily;
	public Sprite[] m_gachaBtnDailySP;
	public Sprite[] m_gachaBtnBox;
	public Sprite[] m_gachaBtnTicket;
	public Sprite[] m_gachaBtnTicketSR;
	public Sprite[] m_gachaBtnTicketSSR;
	public Sprite[] m_gachaBtnPaid;

	// ====装備ガチャ====
	public GameObject m_equipGachaAnimPanel;
	public SkeletonAnimation m_equipGachaAnimation;
	public SpineRegionData m_equipElementRegionData;
	public Sprite[] m_attackElementSprite;
	public Sprite[] m_guardElementSprite;
	public Sprite[] m_accelElementSprite;
	public Sprite[] m_staminaElementSprite;

	public GameObject m_elementGachaResultDlg;
	public Image m_elementIcon;
	public Text m_elementRareText;
	public Text m_elementNameText;
	public Image m_ticketIcon;
	public Text m_preTicketCount;
	public Text m_postTicketCount;
	public Button m_elementRepetBtn;

	public AudioSource m_elementBGM;
	public AudioSource m_elementSE;
	public Sprite m_buttonTicketIconR;
	public Sprite m_buttonTicketIconSR;
	public Sprite m_buttonTicketIconSSR;
	public Sprite m_buttonTicketElementIconR;
	public Sprite m_buttonTicketElementIconSR;
	public Sprite m_buttonTicketElementIconSSR;
	public Sprite m_buttonMoneySprite;
	public Sprite m_buttonIronSprite;

	public GachaDlgMng m_gachaDlgMng;

	public DisplayNumbers2D m_boxDisplay;
	public DisplayNumbers2D m_normalDisplay;
	public DisplayNumbers2D m_dailyDisplay;

	/// <summary>
	/// AnimatonEnd clears this when a Spine track completes, and SendEquipGachaData waits on it
	/// between animation phases.
	/// </summary>
	private bool m_trg;
	/// <summary>
	/// ClickSkipBtn sets this to cut the equipment animation waits short.
	/// </summary>
	private bool m_isElementSkip;
	/// <summary>
	/// Guards UpdateKeepTime so only one automatic ResetKeepGacha runs at a time; ResetKeepGacha
	/// and OnDisable clear it.
	/// </summary>
	private bool m_isKeepResetting;
	public GameObject m_equipGachaBlockPanel;

    public GameObject m_gachaLogBtnObj = null;

	// 隠しキャラガチャ
	public static bool GachaAgainFlag = false;

	void Start()
	{
		// Singleton
		if( s_instance == null )
		{
			s_instance = this;
		}
	}

	void OnDisable()
	{
		// 無効になると止まるリセットを、次の Update でまた始められるように
		m_isKeepResetting = false;
	}

	/// <summary>
	/// Finishes a pending banner load, then refreshes the keep countdown every frame.
	/// </summary>
	void Update()
	{
		//リソースが読み終わっているなら画像として表示する
		if( m_isLoading && m_res != null && m_res.IsLoading() == false )
		{
			// The ResourceManager is released and dropped before the null check, so a load that
			// returned no bytes is not polled again.
			var bytes = m_res.UpdateResource();
			m_res.ReleaseResource();
			m_res.Finalization();
			m_res = null;
			LoadWaitDlgManager.LoadEnd();

			if( bytes == null ) return;

			m_isLoading = false;

			// The 1x1 size is replaced by LoadImage with the decoded image size, so width and
			// height below are the real dimensions.
			var texture = new Texture2D(1,1);
			texture.LoadImage(bytes);

			// A pivot of Vector2.zero puts the sprite origin at its bottom-left corner.
			m_gachaImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);	//画像生成
			m_gachaImg.enabled = true;
		}

		UpdateKeepTime();
	}

	/// <summary>
	/// Prepares the screen with dialogs, the equipment animation and its audio hidden, and takes
	/// the page index handed over in GlobalData.
	/// </summary>
	public void Init()
	{
		m_gachaInfoDlg.SetActive(false);
		m_gachaLogDlg.SetActive(false);
        m_pageIndex = GlobalData.m_GachePageIndex;
        //ガチャを引いた１ページ目に戻る
        GlobalData.m_GachePageIndex = 0;
        
		m_equipGachaAnimPanel.SetActive(false);
		m_elementBGM.enabled = false;
		m_elementSE.enabled = false;
		m_elementGachaResultDlg.SetActive(false);

		m_gachaDlgMng.Init(this);
	}

	/// <summary>
	/// Rebuilds the whole page for the current index. Passing repeat as true keeps the loaded
	/// banner instead of reloading it, which SendEquipGachaData does after a pull.
	/// </summary>
	public void SetData(bool repeat)
	{
		m_gachaDlgMng.Init(this);

		m_boxDisplay.gameObject.SetActive(true);
		m_normalDisplay.gameObject.SetActive(true);
		m_dailyDisplay.gameObject.SetActive(true);

		m_normalBtn.interactable = true;
		m_boxBtn.interactable = true;
		// The daily button stays disabled only when daily_end is 1 on gacha_type 20 or 30; every
		// other case enables it. The same test recurs in the shortage and purchase handlers.
		if(m_gachaDataCell.daily_end != 1 || (m_gachaDataCell.gacha_type != 20 && m_gachaDataCell.gacha_type != CreditForReset))
		{
			m_dairyBtn.interactable = true;
		}

		m_moneyText.text = GlobalData.GetUserData().money.ToString();
		m_moneyBonusText.text = GlobalData.GetUserData().money_bonus.ToString();
		m_ironText.text = GlobalData.GetUserData().iron.ToString();

		m_elementBGM.enabled = false;
		m_elementSE.enabled = false;
		m_equipGachaAnimPanel.SetActive(false);

        //ガチャチュートリアルの待遇ガチャだけちょっと後に表示したいので最初は1ページ目を引く
        if (GlobalData.GetUserData().tutorial_step != 0)
        {
            if (m_gachaData.m_gachaDataGroup.gacha_data != null)
            {
                // During the tutorial the first page with gacha_type 100 replaces m_pageIndex; if
                // no page has that type the index is left as it was.
                for (int i = 0; i < m_gachaData.m_gachaDataGroup.gacha_data.Length; i++)
                {
                    //待遇ガチャ
                    if (m_gachaData.m_gachaDataGroup.gacha_data[i].gacha_type == 100)
                    {
                        m_pageIndex = i;
                        break;
                    }
                }
            }
        }
        
		// m_pageIndex must be a valid index here: the arrow handlers wrap it, and Init takes it
		// from GlobalData.
		m_gachaDataCell = m_gachaData.m_gachaDataGroup.gacha_data[m_pageIndex];

		// Cost icons for the three buttons; a null sprite hides the icon and its sibling image
		// below.
		Sprite normalBtnSprite = null;
		Sprite dailyBtnSprite = null;
		Sprite boxBtnSprite   = null;

		// Chooses title, currency icon, background and button icons by gacha_type: below 10
		// nothing changes, 10-19 coin event, 20-29 iron, 30-39 coin, 40 paid coin, 41-199 unit
		// tickets, 300-399 equipment tickets, 200-299 and 400-499 the keep title, and 500 up the
		// keep event title.
		if(m_gachaDataCell.gacha_type < 10)
		{
			//モエコイン課金ガチャ
		}
		else if(m_gachaDataCell.gacha_type < 20)
		{
			//モエコインイベントガチャ
			m_gachaBgImg.sprite = m_gachaMoneyBg2Sprite;
			m_creditIcon.sprite = GlobalData.GetMoneyIconSprite(false);
			m_titleIcon.sprite = m_eventGachaTitleSprite;
			normalBtnSprite = m_buttonMoneySprite;
			boxBtnSprite = m_buttonMoneySprite;
			dailyBtnSprite = null;
		}
		else if(m_gachaDataCell.gacha_type < CreditForReset)
		{
			//鉄Gガチャ
			m_titleIcon.sprite = m_ironGachaTitleSprite;
			m_creditIcon.sprite = GlobalData.GetIronIconSprite(false);
			m_gachaBgImg.sprite = m_gachaIronBgSprite;
			normalBtnSprite = m_buttonIronSprite;
			boxBtnSprite = m_buttonIronSprite;
			dailyBtnSprite = null;
		}
		else if(m_gachaDataCell.gacha_type < 40)
		{
			//萌えコインガチャ
			m_titleIcon.sprite = m_moneyGachaTitleSprite;
			m_creditIcon.sprite = GlobalData.GetMoneyIconSprite(false);
			m_gachaBgImg.sprite = m_gachaMoneyBgSprite;
			normalBtnSprite = m_buttonMoneySprite;
			boxBtnSprite = m_buttonMoneySprite;
			dailyBtnSprite = null;
		}
		else if(m_gachaDataCell.gacha_type == 40)
		{
			//萌えコインガチャ(有償)
			m_titleIcon.sprite = m_eventGachaTitleSprite;
			m_creditIcon.sprite = GlobalData.GetMoneyIconSprite(false);
			m_gachaBgImg.sprite = m_gachaMoneyBg2Sprite;
			normalBtnSprite = m_buttonMoneySprite;
			boxBtnSprite = m_buttonMoneySprite;
			dailyBtnSprite = null;
		}
		else if(m_gachaDataCell.gacha_type < 200)
		{
			//チケットガチャ
			m_titleIcon.sprite = m_ticketGachaTitleSprite;
			m_creditIcon.sprite = m_ticetIconSprite;
			m_gachaBgImg.sprite = m_gachaMoneyBg2Sprite;
			normalBtnSprite = m_buttonTicketIconSR;
			dailyBtnSprite = m_buttonTicketIconSSR;
			boxBtnSprite = m_buttonTicketIconR;
		}
		else if(m_gachaDataCell.gacha_type >= 300 && m_gachaDataCell.gacha_type < 400)
		{
			//有料鉱石チケットガチャ
			m_titleIcon.sprite = m_elementGachaTitleSprite;
			m_creditIcon.sprite = m_ticketElementIconSprite;
			m_gachaBgImg.sprite = m_gachaMoneyBg2Sprite;
			normalBtnSprite = m_buttonTicketElementIconSR;
			dailyBtnSprite = m_buttonTicketElementIconSSR;
			boxBtnSprite = m_buttonTicketElementIconR;
		}
		else if(m_gachaDataCell.gacha_type < 500)
		{
			// 萌えコイン後払いガチャ
			m_titleIcon.sprite = m_keepGachaTitleSprite;
			m_gachaBgImg.sprite = m_gachaMoneyBg2Sprite;
		}
		else if(m_gachaDataCell.gacha_type >= 500)
		{
			// 萌えコイン後払いイベントガチャ
			m_titleIcon.sprite = m_keepEventGachaTitleSprite;
			m_gachaBgImg.sprite = m_gachaMoneyBg2Sprite;
		}

		// Below 400 the three pull buttons are shown; from 400 up the keep, check and reset
		// buttons replace them, with reset enabled exactly when pulling is not.
		if(m_gachaDataCell.gacha_type < 400)
		{
			m_normalBtn.gameObject.SetActive(true);
			m_boxBtn.gameObject.SetActive(true);
			m_dairyBtn.gameObject.SetActive(true);
			m_keepGachaBtn.gameObject.SetActive (false);
			m_keepCheckBtn.gameObject.SetActive (false);
			m_keepResetBtn.gameObject.SetActive (false);
            m_gachaLogBtnObj.SetActive(true);
		}
		else
		{
			m_normalBtn.gameObject.SetActive(false);
			m_boxBtn.gameObject.SetActive(false);
			m_dairyBtn.gameObject.SetActive(false);
			m_keepGachaBtn.gameObject.SetActive (true);
			m_keepCheckBtn.gameObject.SetActive (true);
			m_keepResetBtn.gameObject.SetActive (true);
			// Pulling is allowed only when nothing is kept and the set is not complete.
			m_keepGachaBtn.interactable = m_gachaDataCell.complete == 0 && m_gachaDataCell.keep == 0;
			m_keepCheckBtn.interactable = (m_gachaDataCell.complete > 0);
			m_keepResetBtn.interactable = (m_keepGachaBtn.interactable == false);
            m_gachaLogBtnObj.SetActive(true);
		}

		// Daily is shown again here, and the branches below may hide it by gacha_type or by the
		// page's daily flag.
		m_dairyBtn.gameObject.SetActive(true);
		// Child 2 is the remaining-count marker; it is shown by default and hidden for paid
		// gachas.
		m_normalBtn.transform.GetChild(2).gameObject.SetActive (true);
		m_boxBtn.transform.GetChild(2).gameObject.SetActive (true);
		
		// Child 0 shows the cost icon and child 1 is enabled alongside it, so both disappear when
		// no sprite was chosen above.
		m_normalBtn.transform.GetChild(0).GetComponent<Image>().sprite = normalBtnSprite;
		m_dairyBtn.transform.GetChild(0).GetComponent<Image>().sprite = dailyBtnSprite;
		m_boxBtn.transform.GetChild(0).GetComponent<Image>().sprite = boxBtnSprite;
		m_normalBtn.transform.GetChild(0).GetComponent<Image>().enabled = (normalBtnSprite != null);
		m_dairyBtn.transform.GetChild(0).GetComponent<Image>().enabled = (dailyBtnSprite != null);
		m_boxBtn.transform.GetChild(0).GetComponent<Image>().enabled = (boxBtnSprite != null);
		m_normalBtn.transform.GetChild(1).GetComponent<Image>().enabled = (normalBtnSprite != null);
		m_dairyBtn.transform.GetChild(1).GetComponent<Image>().enabled = (dailyBtnSprite != null);
		m_boxBtn.transform.GetChild(1).GetComponent<Image>().enabled = (boxBtnSprite != null);

        //全ての表示を消してから表示可能なものを表示する
        if ((m_gachaDataCell.gacha_type < 40) || (m_gachaDataCell.gacha_type >= 200 && m_gachaDataCell.gacha_type < 300))
        {
            // Branch for coin and iron gachas below 40 and types 200-299. The sprite arrays hold
            // normal, pressed and, for daily, disabled art at indexes 0, 1 and 2.
            m_normalBtn.GetComponent<Image>().sprite = m_gachaBtnNormal[0];
            m_boxBtn.GetComponent<Image>().sprite = m_gachaBtnBox[0];
            // Iron gachas (20-29) use the plain daily art; every other type in this branch uses
            // the SP art.
            if (m_gachaDataCell.gacha_type < CreditForReset && m_gachaDataCell.gacha_type >= 20)
            {
                m_dairyBtn.GetComponent<Image>().sprite = m_gachaBtnDaily[0];
            }
            else
            {
                m_dairyBtn.GetComponent<Image>().sprite = m_gachaBtnDailySP[0];
            }
            
            {
                SpriteState st = m_normalBtn.spriteState;
                st.highlightedSprite = m_gachaBtnNormal[0];
                st.pressedSprite = m_gachaBtnNormal[1];
                m_normalBtn.spriteState = st;
            }
            {
                SpriteState st = m_boxBtn.spriteState;
                st.highlightedSprite = m_gachaBtnBox[0];
                st.pressedSprite = m_gachaBtnBox[1];
                m_boxBtn.spriteState = st;
            }
            {
                SpriteState st = m_dairyBtn.spriteState;
                if (m_gachaDataCell.gacha_type < CreditForReset && m_gachaDataCell.gacha_type >= 20)
                {
                    st.highlightedSprite = m_gachaBtnDaily[0];
                    st.pressedSprite = m_gachaBtnDaily[1];
                    st.disabledSprite = m_gachaBtnDaily[2];
                }
                else
                {
                    st.highlightedSprite = m_gachaBtnDailySP[0];
                    st.pressedSprite = m_gachaBtnDailySP[1];
                    st.disabledSprite = m_gachaBtnDailySP[2];
                }
                m_dairyBtn.spriteState = st;
            }

            // The box button appears only when the page allows box pulls. Its price is ten normal
            // pulls, e.g. normal_cost 30 shows 300.
            m_boxBtn.transform.gameObject.SetActive(m_gachaDataCell.box != 0);
            if (m_boxBtn.transform.gameObject.activeInHierarchy)
            {
                m_boxDisplay.EnterNumbers(m_gachaDataCell.normal_cost * 10);
            }
            // The daily button appears only when the page has a daily pull; when daily_end is set
            // it stays visible but disabled.
            m_dairyBtn.transform.gameObject.SetActive(m_gachaDataCell.daily != 0);
            if (m_dairyBtn.transform.gameObject.activeInHierarchy)
            {
                // The daily price display needs both an open daily and a daily icon sprite.
                m_dailyDisplay.gameObject.SetActive(m_gachaDataCell.daily_end == 0 && dailyBtnSprite != null);
                if (m_gachaDataCell.daily_end == 0)
                {
                    m_dailyDisplay.EnterNumbers(m_gachaDataCell.daily_cost);
                    m_dairyBtn.transform.GetChild(0).GetComponent<Image>().enabled = false;
                    m_dairyBtn.transform.GetChild(1).GetComponent<Image>().enabled = false;
                    m_dairyBtn.interactable = true;
                }
                else
                {
                    m_dairyBtn.transform.GetChild(0).GetComponent<Image>().enabled = false;
                    m_dairyBtn.transform.GetChild(1).GetComponent<Image>().enabled = false;
                    m_dairyBtn.interactable = false;
                }
            }

            m_normalBtn.transform.gameObject.SetActive(true);
            if (m_normalBtn.transform.gameObject.activeInHierarchy)
            {
                m_normalDisplay.EnterNumbers(m_gachaDataCell.normal_cost);
            }
        }
		else if((m_gachaDataCell.gacha_type >= 40 && m_gachaDataCell.gacha_type < 100))
		{
			// Paid coin gachas (40-99) have no daily button and no cost icons. m_gachaBtnPaid
			// holds normal art at 0 and 1 and box art at 2 and 3.
			m_normalBtn.GetComponent<Image>().sprite = m_gachaBtnPaid[0];
			m_boxBtn.GetComponent<Image>().sprite = m_gachaBtnPaid[2];
			m_dairyBtn.gameObject.SetActive(false);
			m_normalBtn.transform.GetChild(0).GetComponent<Image>().enabled = false;
			m_boxBtn.transform.GetChild(0).GetComponent<Image>().enabled = false;
			m_normalBtn.transform.GetChild(1).GetComponent<Image>().enabled = false;
			m_boxBtn.transform.GetChild(1).GetComponent<Image>().enabled = false;
            // 残り×表示削除
			m_normalBtn.transform.GetChild(2).gameObject.SetActive (false);
			m_boxBtn.transform.GetChild(2).gameObject.SetActive (false);

			{
				SpriteState st = m_normalBtn.spriteState;
				st.highlightedSprite = m_gachaBtnPaid[0];
				st.pressedSprite = m_gachaBtnPaid[1];
				m_normalBtn.spriteState = st;
			}
			{
				SpriteState st = m_boxBtn.spriteState;
				st.highlightedSprite = m_gachaBtnPaid[2];
				st.pressedSprite = m_gachaBtnPaid[3];
				m_boxBtn.spriteState = st;
			}
		}
		else if(m_gachaDataCell.gacha_type < 400)
		{
            //有料チケットガチャはここで表示している
			uint ticketCount = 0;
			uint ticketDailyCount = 0;
			uint ticketBoxCount = 0;

			if(m_gachaDataCell.gacha_type >= 100 && m_gachaDataCell.gacha_type < 200)
			{
				ticketCount = GlobalData.GetItemCount((ushort)GlobalData.Item_ID.GACHA_TICKET_SR);
				ticketDailyCount = GlobalData.GetItemCount((ushort)GlobalData.Item_ID.GACHA_TICKET_SSR);
				ticketBoxCount = GlobalData.GetItemCount((ushort)GlobalData.Item_ID.GACHA_TICKET);

				m_boxDisplay.EnterNumbers(ticketBoxCount);
				m_dailyDisplay.EnterNumbers(ticketDailyCount);
				m_normalDisplay.EnterNumbers(ticketCount);
			}
			else if(m_gachaDataCell.gacha_type >= 300 && m_gachaDataCell.gacha_type < 400)
			{
				ticketCount = GlobalData.GetItemCount((ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SR);
				ticketDailyCount = GlobalData.GetItemCount((ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SSR);
				ticketBoxCount = GlobalData.GetItemCount((ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET);

				m_boxDisplay.EnterNumbers(ticketBoxCount);
				m_dailyDisplay.EnterNumbers(ticketDailyCount);
				m_normalDisplay.EnterNumbers(ticketCount);
			}

			m_normalBtn.transform.gameObject.SetActive(true);
			m_boxBtn.transform.gameObject.SetActive(true);
			m_dairyBtn.transform.gameObject.SetActive(true);
			m_dairyBtn.interactable = true;
			
			m_normalBtn.GetComponent<Image>().sprite = m_gachaBtnTicketSR[0];
			m_boxBtn.GetComponent<Image>().sprite = m_gachaBtnTicket[0];
			m_dairyBtn.GetComponent<Image>().sprite = m_gachaBtnTicketSSR[0];
			
			{
				SpriteState st = m_normalBtn.spriteState;
				st.highlightedSprite = m_gachaBtnTicketSR[0];
				st.pressedSprite = m_gachaBtnTicketSR[1];
				m_normalBtn.spriteState = st;
			}
			{
				SpriteState st = m_boxBtn.spriteState;
				st.highlightedSprite = m_gachaBtnTicket[0];
				st.pressedSprite = m_gachaBtnTicket[1];
				m_boxBtn.spriteState = st;
			}
			{
				SpriteState st = m_dairyBtn.spriteState;
				st.highlightedSprite = m_gachaBtnTicketSSR[0];
				st.pressedSprite = m_gachaBtnTicketSSR[1];
				st.disabledSprite = null;
				m_dairyBtn.spriteState = st;
			}
		}
		else
		{
			//後払いガチャのボタン状態を再更新
			m_keepGachaBtn.interactable = m_gachaDataCell.complete == 0 && m_gachaDataCell.keep == 0;
			m_keepCheckBtn.interactable = (m_gachaDataCell.keep > 0);
			UpdateKeepTime();
		}

		if(!repeat)
		{
			// The ring stays up until Update sees the load finish and calls LoadEnd.
			LoadWaitDlgManager.LoadStart(true);
			m_gachaImg.enabled = false;
			// Drops any previous load still pending, e.g. after quick arrow presses, so Update
			// only applies the newest page's banner.
			if(m_res != null)
			{
				m_res.ReleaseResource();
				m_res.Finalization();
				m_res = null;
			}
			
			m_isLoading = false;
			m_isLoading = true;
			m_res = new ResourceManager();
			// The banner asset name is gacha_id padded to three digits, e.g. 7 becomes "007".
			m_res.LoadResourceAsync("gacha_ad", m_gachaDataCell.gacha_id.ToString("D3"), null, true, false, false);//画像読み込み
		}

        // Sorts drop entries by rarity descending, then id ascending, using the key rare * 10000 -
        // id: rare 5 id 3 gives 49997 and rare 5 id 7 gives 49993, so id 3 comes first.
        Array.Sort(m_gachaDataCell.info_data,
            delegate(GachaData.GachaInfoData x, GachaData.GachaInfoData y)
            {
                //値を複合してソートしたかった
                return (int)(y.rare * 10000 - y.id) - (int)(x.rare * 10000 - x.id);
            }
        );

        //ガチャランクのチェック用
        byte rare = 0;

        // rare holds the tier of the previous entry, and starting it at 0 makes the first entry
        // with a nonzero rarity open a header.
        m_gachaInfoText.text = string.Empty;
        m_gachaParText.text = string.Empty;

		// Running totals of par for rarities 1 to 5, shown in the five rate labels below.
		float parSSR = 0.0f;
		float parSR  = 0.0f;
		float parR   = 0.0f;
		float parHN  = 0.0f;
		float parN   = 0.0f;
		float parr   = 0.0f;

		for (int i = 0; i < m_gachaDataCell.info_data.Length; i++)
        {
			switch(m_gachaDataCell.info_data[i].rare)
			{
			case 6:
				parSSR += m_gachaDataCell.info_data[i].par;
				break;
			case 5:
				parSR += m_gachaDataCell.info_data[i].par;
				break;
			case 4:
				parR += m_gachaDataCell.info_data[i].par;
				break;
			case 3:
				parHN += m_gachaDataCell.info_data[i].par;
				break;
			case 2:
				parN += m_gachaDataCell.info_data[i].par;
				break;
			case 1:
				parr += m_gachaDataCell.info_data[i].par;
				break;
			}

			// A header goes in only when rarity changes, which relies on the sort grouping equal
			// rarities. The rate column gets two newlines to match the header's two.
			if(m_gachaDataCell.info_data[i].rare != rare)
			{
				rare = m_gachaDataCell.info_data[i].rare;
				switch(rare)
				{
				case 1:
					m_gachaInfoText.text += GACHA_INFO_TEXT_N;
					break;
				case 2:
					m_gachaInfoText.text += GACHA_INFO_TEXT_HN;
					break;
				case 3:
					m_gachaInfoText.text += GACHA_INFO_TEXT_R;
					break;
				case 4:
					m_gachaInfoText.text += GACHA_INFO_TEXT_SR;
					break;
				case 5:
					m_gachaInfoText.text += GACHA_INFO_TEXT_SSR;
					break;
				}

				m_gachaParText.text += "\n\n";
			}

			// Each item adds one line to both columns, with its rate at two decimals, e.g. 0.5
			// becomes "0.50%".
			m_gachaInfoText.text += m_gachaDataCell.info_data[i].name + "\n";
			m_gachaParText.text += m_gachaDataCell.info_data[i].par.ToString("f2") + "%\n";

			float plusRate = 0;
			if(m_gachaDataCell.gacha_type == 300)
			{
				plusRate = 0;
			}

			// Rounds to two decimals by adding 0.5 before truncating: 3.456 gives 345.6 + 0.5 =
			// 346.1, truncated to 346, shown as 3.46%. Rarity 5 fills the SSR label, 4 the SR
			// label, and so on. The labels are rewritten every iteration, so the last pass shows
			// full totals.
			m_gachaSSRParText.text = ((int)((parSR + plusRate) * 100.0f + 0.5f) / 100.0f).ToString("f2") + "%";
			m_gachaSRParText.text  = ((int)((parR + plusRate) * 100.0f + 0.5f) / 100.0f).ToString("f2") + "%";
			m_gachaRParText.text   = ((int)((parHN + plusRate) * 100.0f + 0.5f) / 100.0f).ToString("f2") + "%";

			m_gachaHNParText.text   = ((int)((parN + plusRate) * 100.0f + 0.5f) / 100.0f).ToString("f2") + "%";
			m_gachaNParText.text   = ((int)((parr + plusRate) * 100.0f + 0.5f) / 100.0f).ToString("f2") + "%";
		}

		// Each log line is the time, the padded rarity tag, then the name; a null log_data leaves
		// the log empty.
		m_gachaLogText.text = string.Empty;

		m_gachaLogTitleText.text = m_gachaDataCell.name + "履歴(過去100件)";

		if(m_gachaDataCell.log_data != null)
		{
			for(var i = 0; i < m_gachaDataCell.log_data.Length; i++)
			{
				m_gachaLogText.text += m_gachaDataCell.log_data[i].time + " ";
				
				switch(m_gachaDataCell.log_data[i].rare)
				{
				case 1:
					m_gachaLogText.text += GACHA_LOG_TEXT_N + "   ";
					break;
				case 2:
					m_gachaLogText.text += GACHA_LOG_TEXT_HN + "  ";
					break;
				case 3:
					m_gachaLogText.text += GACHA_LOG_TEXT_R + "   ";
					break;
				case 4:
					m_gachaLogText.text += GACHA_LOG_TEXT_SR + "  ";
					break;
				case 5:
					m_gachaLogText.text += GACHA_LOG_TEXT_SSR + " ";
					break;
				}
				
				m_gachaLogText.text += m_gachaDataCell.log_data[i].name + "\n";
			}
		}
	}

	//通常ボタン押下
	public void ClickNormalBtn()
	{
        // The buttons go off first to block a second tap while the checks and coroutines run.
        m_boxBtn.interactable = false;
		m_dairyBtn.interactable = false;
		m_normalBtn.interactable = false;
		// credit holds the currency the page charges: paid coins with the free bonus, or iron with
		// bonus 0 for types 20-29.
		m_gachaDataCell.credit = GlobalData.GetUserData().money;
		m_gachaDataCell.credit_bonus = GlobalData.GetUserData().money_bonus;
		if(m_gachaDataCell.gacha_type >= 20 && m_gachaDataCell.gacha_type < CreditForReset){ m_gachaDataCell.credit = GlobalData.GetUserData().iron; m_gachaDataCell.credit_bonus = 0; }	// 鉄Gは萌えポイントで払う
        
		// Counts as a shortage when the price exceeds credit plus bonus below type 40, or paid
		// credit alone at type 40. Types 200-299 always count as short, and ticket gachas need at
		// least one SR ticket. E.g. normal_cost 50 with 30 paid and 10 free is short.
		if(( ( m_gachaDataCell.normal_cost  > ( m_gachaDataCell.credit + m_gachaDataCell.credit_bonus ) && m_gachaDataCell.gacha_type  < 40 ) ||
		     ( m_gachaDataCell.normal_cost  > m_gachaDataCell.credit                                  && m_gachaDataCell.gacha_type == 40 ) ||
		     ( m_gachaDataCell.gacha_type >= 200 && m_gachaDataCell.gacha_type < 300 ) ||
		     ( m_gachaDataCell.gacha_type >= 100 && m_gachaDataCell.gacha_type < 200 && GlobalData.GetItemCount ((ushort)GlobalData.Item_ID.GACHA_TICKET_SR) == 0) ||
		     ( m_gachaDataCell.gacha_type >= 300                                    && GlobalData.GetItemCount ((ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SR) == 0)
		)
        )
		{
			if (!GachaAgainFlag)
			{
				StartCoroutine(ShortageCredit());
			}
			else
			{
				m_boxBtn.interactable = true;
				m_dairyBtn.interactable = true;
				m_normalBtn.interactable = true;
			}
		}	
		else if(GlobalData.GetUserUnitMax() < (GlobalData.GetUserUnitCount() + 1) && m_gachaDataCell.gacha_type < 300)
		{
			ShortageUnitMax( delegate {
				ClickNormalBtn();
			});
		}
		else if(m_gachaDataCell.gacha_type < 300)
		{
			LastClickBtn = 1;
			StartCoroutine(SendGachaData(0, 0));
		}
		else if(m_gachaDataCell.gacha_type < 400)
		{
			// Equipment tickets (300-399) skip the slot check and go to the equipment flow.
			StartCoroutine(SendEquipGachaData(0, 0, false));
		}
	}
	
	//デイリー無料ボタン押下
	public void ClickDairyBtn()
	{
		// Follows the normal button's flow, but coin and iron daily prices are compared with paid
		// credit only, ignoring the free bonus. Ticket gachas need an SSR ticket.
		m_boxBtn.interactable = false;
		m_dairyBtn.interactable = false;
		m_normalBtn.interactable = false;
		m_gachaDataCell.credit = GlobalData.GetUserData().money;
		m_gachaDataCell.credit_bonus = GlobalData.GetUserData().money_bonus;
		if(m_gachaDataCell.gacha_type >= 20 && m_gachaDataCell.gacha_type < CreditForReset){ m_gachaDataCell.credit = GlobalData.GetUserData().iron; m_gachaDataCell.credit_bonus = 0; }	// 鉄Gは萌えポイントで払う
        
		if(( m_gachaDataCell.daily_cost > m_gachaDataCell.credit && m_gachaDataCell.gacha_type < 100 ) ||
		   ( m_gachaDataCell.gacha_type >= 200 && m_gachaDataCell.gacha_type < 300 ) ||
		   ( m_gachaDataCell.gacha_type >= 100 && m_gachaDataCell.gacha_type < 200 && GlobalData.GetItemCount ((ushort)GlobalData.Item_ID.GACHA_TICKET_SSR) == 0 ) ||
		   ( m_gachaDataCell.gacha_type >= 300 && GlobalData.GetItemCount ((ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SSR) == 0 )
		)
        {
			StartCoroutine(ShortageCredit());
		}
		else if(GlobalData.GetUserUnitMax() < (GlobalData.GetUserUnitCount() + 1) && m_gachaDataCell.gacha_type < 300)
		{
			ShortageUnitMax( delegate {
				ClickDairyBtn();
			});
		}
		else if(m_gachaDataCell.gacha_type < 300)
		{
			// LastClickBtn is 0 for a daily pull and 2 when the daily button of a unit ticket page
			// was used.
			LastClickBtn = 0;
			if(m_gachaDataCell.gacha_type >= 100 && m_gachaDataCell.gacha_type < 200)
			{
				LastClickBtn = 2;
			}

			StartCoroutine(SendGachaData(0, 1));
		}
		else if(m_gachaDataCell.gacha_type < 400)
		{
			StartCoroutine(SendEquipGachaData(0, 1, false));
		}
	}
	
	//おきにめし祭りボタン押下
	public void ClickBoxBtn()
	{
		// A box pull costs ten times normal_cost, e.g. normal_cost 30 needs 300; ticket gachas
		// need one plain ticket.
		m_boxBtn.interactable = false;
		m_dairyBtn.interactable = false;
		m_normalBtn.interactable = false;
		m_gachaDataCell.credit = GlobalData.GetUserData().money;
		m_gachaDataCell.credit_bonus = GlobalData.GetUserData().money_bonus;
		if(m_gachaDataCell.gacha_type >= 20 && m_gachaDataCell.gacha_type < CreditForReset){ m_gachaDataCell.credit = GlobalData.GetUserData().iron; m_gachaDataCell.credit_bonus = 0; }	// 鉄Gは萌えポイントで払う
        
		if(( ( m_gachaDataCell.normal_cost * 10  > ( m_gachaDataCell.credit + m_gachaDataCell.credit_bonus ) && m_gachaDataCell.gacha_type  < 40 ) ||
		     ( m_gachaDataCell.normal_cost * 10  > m_gachaDataCell.credit                                      && m_gachaDataCell.gacha_type == 40 ) ||
				m_gachaDataCell.gacha_type >= 200 && m_gachaDataCell.gacha_type < 300 ) ||
		     ( m_gachaDataCell.gacha_type >= 100 && m_gachaDataCell.gacha_type < 200 && GlobalData.GetItemCount ((ushort)GlobalData.Item_ID.GACHA_TICKET) == 0 ) ||
		     ( m_gachaDataCell.gacha_type >= 300 && GlobalData.GetItemCount ((ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET) == 0 )
			)
		{
			if (!GachaAgainFlag)
			{
				StartCoroutine(ShortageCredit());
			}
			else
			{
				m_boxBtn.interactable = true;
				m_dairyBtn.interactable = true;
				m_normalBtn.interactable = true;
			}

            // After the shortage branch the buttons are turned back on and the handler returns, so
            // no slot check or pull follows.
            m_boxBtn.interactable = true;
			m_normalBtn.interactable = true;

			if(m_gachaDataCell.daily_end != 1 || (m_gachaDataCell.gacha_type != 20 && m_gachaDataCell.gacha_type != CreditForReset))
			{
				m_dairyBtn.interactable = true;
			}

			return;
		}
		
		// Box pulls on types below 100 and 200-299 need ten free unit slots; unit ticket gachas
		// (100-199) need one, and equipment gachas skip the check.
		if(( GlobalData.GetUserUnitMax() < ( GlobalData.GetUserUnitCount() + 10 ) && m_gachaDataCell.gacha_type < 100 ) ||
		   ( GlobalData.GetUserUnitMax() < ( GlobalData.GetUserUnitCount() + 1  ) && m_gachaDataCell.gacha_type < 200 && m_gachaDataCell.gacha_type >= 100 ) ||
		   ( GlobalData.GetUserUnitMax() < ( GlobalData.GetUserUnitCount() + 10  ) && m_gachaDataCell.gacha_type < 300 && m_gachaDataCell.gacha_type >= 200 )
		   )
		{
			ShortageUnitMax( delegate {
				ClickBoxBtn();
			});
		}
		else if(m_gachaDataCell.gacha_type < 300)
		{
			LastClickBtn = 10;
			StartCoroutine(SendGachaData(1, 0));
		}
		else if(m_gachaDataCell.gacha_type < 400)
		{
			StartCoroutine(SendEquipGachaData(1, 0, false));
		}
	}

	// ===================================================
	// 後払いガチャ
	// ===================================================
	// キープガチャを引く
	public void ClickKeepBtn()
	{
		// A keep pull goes straight to the server, with no confirm dialog and no local charge.
		StartCoroutine(SendKeepGachaData());
	}

	// キープガチャのユニットを見る
	public void ClickKeepCheckBtn()
	{
		StartCoroutine( GetKeepUnitData() );
	}

	public void ClickKeepResetBtn()
	{
		// A reset needs at least CreditForReset coins counting paid and free together; e.g. 20
		// paid plus 5 free is 25 and leads to the shortage dialog.
		if( ( GlobalData.GetUserData().money + GlobalData.GetUserData().money_bonus ) < CreditForReset)
		{
			Debug.Log("後払いガチャをリセット資金不足！ " + GlobalData.GetUserData().money + " + " + GlobalData.GetUserData().money_bonus);
			StartCoroutine(ShortageCreditForReset());
		}
		else
		{
			StartCoroutine(ResetMoeCoinConfirm());
		}
	}

	/// <summary>
	/// Fetches the kept units for this gacha behind a loading ring, then passes the page's
	/// normal_cost and id to m_gachaMain to show them.
	/// </summary>
	private IEnumerator GetKeepUnitData()
	{
		// LoadStart：黄色いリング
		LoadWaitDlgManager.LoadStart( true );

		// 引いたユニットの取得
		yield return m_gachaData.GetKeepUnitData(m_gachaDataCell.gacha_id);
		
		// LoadEnd：黄色いリング終了
		LoadWaitDlgManager.LoadEnd();
		
		m_gachaMain.KeepGachaAnimEnd( (int)m_gachaDataCell.normal_cost, m_gachaDataCell.gacha_id );
	}

    public void OpenGachaInfoDlg()
    {
		// Logs the page index and name before opening the rates dialog.
		var eventType = "GachaInfo";

		// イベントログ送信
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add ("GachaIndex", m_pageIndex);
		dic.Add ("GachaPageName", m_gachaDataCell.name);
		EventLog.Log (eventType, dic);

		m_gachaInfoDlg.SetActive(true);
    }

    public void CloseGachaInfoDlg()
    {
        m_gachaInfoDlg.SetActive(false);
    }

	//ガチャデータ送信
	public IEnumerator SendGachaData(byte box, byte daily)
	{
		// Runs a unit gacha pull: confirm dialog, local deduction of the cost, event log, server
		// call, then either the result display or a partial refund and a return to home.
		bool IsDailyCost0 = false;

		m_isBox = box;
		m_isDaily = daily;

		var type = "Normal";
		if(box > 0) {
			type = "Box";
		}
		else if(daily > 0) {
			type = "Daily";
		}

		uint usedPaidMoeCoins = 0;
		uint usedFreeMoeCoins = 0;
		uint usedIron = 0;
		string usedTicket = "None";
		ushort usedTicketId = 0;

		// Daily pulls on iron gachas (20-29) skip the confirm dialog.
		if (daily == 1 && m_gachaDataCell.gacha_type >= 20 && m_gachaDataCell.gacha_type < CreditForReset)
		{
			IsDailyCost0 = true;
		}

		if ( IsDailyCost0 == false )
		{
			// Waits for the confirm dialog to close; declining ends the pull before anything is
			// deducted.
			m_gachaDlgMng.Init(this);
			m_gachaDlgMng.OpenDlg(m_gachaDataCell, box, daily);
			yield return null;

			while (m_gachaDlgMng.IsDlgCtlWait)
			{
				yield return null;
			}
			if (m_gachaDlgMng.IsGacha == false)
			{
				yield break;
			}
		}

		//引くボタンを押したら白いリングを表示
		LoadWaitDlgManager.LoadStart( true );
        
		//モエコイン消費
		if((m_gachaDataCell.gacha_type >= 10 && m_gachaDataCell.gacha_type < 20) || (m_gachaDataCell.gacha_type >= CreditForReset && m_gachaDataCell.gacha_type < 100))
		{
			// Coin gachas 10-19 and 30-99 spend free bonus coins first and the rest from paid
			// money; e.g. normal_cost 50 with bonus 30 spends 30 free and 20 paid. Type 40 and
			// daily pulls use paid money only.
			var money = GlobalData.GetUserData().money;
			var bonus = GlobalData.GetUserData().money_bonus;
			uint paid = 0;
			uint free = 0;
			if(m_gachaDataCell.gacha_type == 40)//有償ガチャなので分ける
			{
				if(box == 1)
				{
					paid = m_gachaDataCell.normal_cost * 10;
				}
				else
				{
					paid = m_gachaDataCell.normal_cost;
				}
			}
			else
			{
				if(box == 1)
				{
					if(m_gachaDataCell.normal_cost * 10 > bonus)
					{
						free = bonus;
						paid = m_gachaDataCell.normal_cost * 10 - free;
					}
					else
					{
						free = m_gachaDataCell.normal_cost * 10;
					}
				}
				else
				{
					if(daily == 1)
					{
						paid = m_gachaDataCell.daily_cost;
					}
					else
					{
						if(m_gachaDataCell.normal_cost > bonus)
						{
							free = bonus;
							paid = m_gachaDataCell.normal_cost - free;
						}
						else
						{
							free = m_gachaDataCell.normal_cost;
						}
					}
				}
			}

			usedPaidMoeCoins = paid;
			usedFreeMoeCoins = free;
			// Balances are lowered locally before the server is called.
			money -= paid;
			bonus -= free;
			GlobalData.UpdateUserMoney(money);
			GlobalData.UpdateUserMoneyBonus(bonus);
		}
		//鉄G消費
		else if(m_gachaDataCell.gacha_type >= 20 && m_gachaDataCell.gacha_type < CreditForReset)
		{
			// Iron gachas spend iron: ten times normal_cost for box, daily_cost for daily,
			// otherwise normal_cost.
			var iron = GlobalData.GetUserData().iron;
			uint ironValue = 0;
			if(box == 1)
			{
				ironValue = m_gachaDataCell.normal_cost * 10;
			}
			else if(daily == 1)
			{
				ironValue = m_gachaDataCell.daily_cost;
			}
			else
			{
				ironValue = m_gachaDataCell.normal_cost;
			}

			usedIron = ironValue;
			iron -= ironValue;
			GlobalData.UpdateUserIron(iron);
		}
		//ユニットガチャチケット消費
		else if(m_gachaDataCell.gacha_type >= 100 && m_gachaDataCell.gacha_type < 200)
		{
			// One ticket per pull: SR for normal, plain for box, SSR for daily. Daily is assigned
			// last, so it wins if both flags are set.
			ushort itemId = (ushort)GlobalData.Item_ID.GACHA_TICKET_SR;
			usedTicket = GlobalData.Item_ID.GACHA_TICKET_SR.ToString();
			if(box == 1)
			{
				itemId = (ushort)GlobalData.Item_ID.GACHA_TICKET;
				usedTicket = GlobalData.Item_ID.GACHA_TICKET.ToString();
			}
			if(daily == 1)
			{
				itemId = (ushort)GlobalData.Item_ID.GACHA_TICKET_SSR;
				usedTicket = GlobalData.Item_ID.GACHA_TICKET_SSR.ToString();
			}

			usedTicketId = itemId;
			GlobalData.UseItem(itemId, 1);
		}
		//装備ガチャチケット消費
		else if(m_gachaDataCell.gacha_type >= 300 && m_gachaDataCell.gacha_type < 400)
		{
			// Picks equipment tickets for types 300-399 the same way.
			ushort itemId = (ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SR;
			usedTicket = GlobalData.Item_ID.EQUIP_GACHA_TICKET_SR.ToString();
			if(box == 1)
			{
				itemId = (ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET;
				usedTicket = GlobalData.Item_ID.EQUIP_GACHA_TICKET.ToString();
			}
			if(daily == 1)
			{
				itemId = (ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SSR;
				usedTicket = GlobalData.Item_ID.EQUIP_GACHA_TICKET_SSR.ToString();
			}
			
			usedTicketId = itemId;
			GlobalData.UseItem(itemId, 1);
		}

        //ガチャチュート中はSSRが出るまでSSR枠単発欲しいガチャを引き続ける
        if (GlobalData.GetUserData().tutorial_step != 0)
        {
            // During the tutorial every pull is sent as a single normal pull of gacha id 13, after
            // the chosen cost was already deducted.
            m_gachaDataCell.gacha_id = 13;
            box = 0;
            daily = 0;
        }

		//イベントログ送信
		var eventType = "GachaRun";

		// The event records the button type and exactly what was deducted above.
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add ("Type", type);
		dic.Add ("GachaId", m_gachaDataCell.gacha_id);
		dic.Add ("GachaIndex", m_pageIndex);
		dic.Add ("GachaPageName", m_gachaDataCell.name);
		dic.Add ("PaidMoeCoins", usedPaidMoeCoins);
		dic.Add ("FreeMoeCoins", usedFreeMoeCoins);
		dic.Add ("Iron", usedIron);
		dic.Add ("Ticket", usedTicket);
		dic.Add ("TicketId", usedTicketId);
		EventLog.Log (eventType, dic);

		//サーバと通信開始
		var async = m_gachaData.SendGachaData(m_gachaDataCell.gacha_id, box, daily);
		yield return async;

		//リング表示終了
		LoadWaitDlgManager.LoadEnd();

		//成功したら結果を取得し、内容が更新されていたらやり直す
		if(async.Current.ToString() == "1")
		{
			// m_gachaMain takes over to fetch and show the pulled units.
			m_gachaMain.GetGachaUnitData();
		}
		else
		{
			//モエコインを戻す
			var money = GlobalData.GetUserData().money;
			// Only type 40 gets its paid cost added back here; for other types useMoney stays 0.
			uint useMoney = 0;
			if(m_gachaDataCell.gacha_type == 40)//有償ガチャなので分ける
			{
				if(box == 1)
				{
					useMoney = m_gachaDataCell.normal_cost * 10;
				}
				else
				{
					useMoney = m_gachaDataCell.normal_cost;
				}
			}
			money += useMoney;
			GlobalData.UpdateUserMoney(money);

			//更新確認
			ConfirmationDlg.OpenConfirmationCheckDlg( "ダブルピックアップイベントガチャの\n\n内容が更新されました。\n\nガチャをやり直し下さい。" );
			// Waits for the user to close the notice, then loads the home scene.
			while(!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
			{
				yield return null;
			}
			ConfirmationDlg.CloseConfirmationCheckDlg();

			//ホームに戻って更新
			AudioMain.CheckFadeOutBgm( SceneManager.GAME_SCENE.HOME );
			SceneManager.SetScene( SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING );
		}
		
		// The buttons come back on after both the success and failure paths.
		m_boxBtn.interactable = true;
		m_dairyBtn.interactable = true;
		m_normalBtn.interactable = true;
	}

	//後払い1回ガチャデータ送信
	public IEnumerator SendKeepGachaData()
	{

		//サーバと通信開始
		var async = m_gachaData.SendGachaData(m_gachaDataCell.gacha_id, 0, 0);
		yield return async;

		//リング表示終了
		LoadWaitDlgManager.LoadEnd();

		m_gachaMain.GetKeepGachaUnitData((int)m_gachaDataCell.normal_cost, m_gachaDataCell.gacha_id);
	}

	//装備ガチャデータ送信
	public IEnumerator SendEquipGachaData(byte box, byte daily, bool isRepeat)
	{
		// A repeat from the result dialog skips the confirm dialog and keeps the m_isBox and
		// m_isDaily of the previous pull.
		if(!isRepeat)
		{
			m_gachaDlgMng.Init(this);
			m_gachaDlgMng.OpenDlg(m_gachaDataCell, box, daily);
			yield return null;

			while (m_gachaDlgMng.IsDlgCtlWait)
			{
				yield return null;
			}
			if (m_gachaDlgMng.IsGacha == false)
			{
				yield break;
			}

			// Closing the old result dialog also adds one to GachaData.ElementGachaCount.
			CloseElementGachaResultDlg();
			
			m_isBox = box;
			m_isDaily = daily;
		}
		
		var type = "Normal";
		if(box > 0) {
			type = "Box";
		}
		else if(daily > 0) {
			type = "Daily";
		}

		string usedTicket = "None";
		ushort usedTicketId = 0;

		m_elementSE.enabled = false;

		//装備ガチャチケット消費
		if(m_gachaDataCell.gacha_type >= 300)
		{
			// The ticket is deducted locally before the server call: SR, plain or SSR, chosen as
			// in SendGachaData.
			ushort itemId = (ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SR;
			usedTicket = GlobalData.Item_ID.EQUIP_GACHA_TICKET_SR.ToString();
			if(box == 1)
			{
				itemId = (ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET;
				usedTicket = GlobalData.Item_ID.EQUIP_GACHA_TICKET.ToString();
			}
			if(daily == 1)
			{
				itemId = (ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SSR;
				usedTicket = GlobalData.Item_ID.EQUIP_GACHA_TICKET_SSR.ToString();
			}

			usedTicketId = itemId;
			GlobalData.UseItem(itemId, 1);
		}

		//イベントログ送信
		var eventType = "GachaRun";
		
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic.Add ("Type", type);
		dic.Add ("GachaId", m_gachaDataCell.gacha_id);
		dic.Add ("GachaIndex", m_pageIndex);
		dic.Add ("GachaPageName", m_gachaDataCell.name);
		// Equipment pulls spend no coins or iron, so those fields are logged as 0.
		dic.Add ("PaidMoeCoins", 0);
		dic.Add ("FreeMoeCoins", 0);
		dic.Add ("Iron", 0);
		dic.Add ("Ticket", usedTicket);
		dic.Add ("TicketId", usedTicketId);
		EventLog.Log (eventType, dic);

		LoadWaitDlgManager.LoadStart( true );

		//サーバと通信開始
		var async = m_gachaData.SendGachaData(m_gachaDataCell.gacha_id, box, daily);
		yield return async;
		
		LoadWaitDlgManager.LoadEnd();

		// A null result, any result other than "1", or missing element data sends the user back to
		// the home scene.
		if(async.Current == null || async.Current.ToString() != "1" || m_gachaData.m_gachaElementData == null)
		{
			//ホームに戻って更新
			AudioMain.CheckFadeOutBgm( SceneManager.GAME_SCENE.HOME );
			SceneManager.SetScene( SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING );
			yield break;
		}

		m_isElementSkip = false;
		m_equipGachaAnimPanel.SetActive(true);
		// Plays "in" and registers AnimatonEnd, which clears m_trg when the track completes.
		m_equipGachaAnimation.state.SetAnimation(0, "in", false);
		m_equipGachaAnimation.state.Complete += AnimatonEnd;

		AudioMain.StopBGM();

		// The pulled element's sprite texture is put into the Spine atlas under the name "item".
		// The skin follows the ticket kind: SSR for daily, R for box, SR for normal.
		Texture2D[] element = new Texture2D[1];
		element[0] = GetSpineElementSprite(m_gachaData.m_gachaElementData).texture;
		element[0].name = "item";

		if(daily == 1)
		{
			m_equipGachaAnimation.skeleton.SetSkin("SSR");
		}
		else if(box == 1)
		{
			m_equipGachaAnimation.skeleton.SetSkin("R");
		}
		else
		{
			m_equipGachaAnimation.skeleton.SetSkin("SR");
		}

		// アニメーションをリフレッシュする為の暫定処理
		m_equipGachaAnimation.Skeleton.SetSlotsToSetupPose();
		m_equipElementRegionData.SetAtlasData(string.Empty, element);

		m_trg = true;

		// アニメーションプレハブ側にあるパネルをタップブロックで使用するので、
		// 表示される前にパネルを消去
		yield return null;
		m_equipGachaBlockPanel.SetActive(false);

		// Waits for "in" to finish or for a skip; without a skip, "action" then plays with BGM and
		// SE on and is waited on the same way.
		while(m_trg && !m_isElementSkip)
		{
			yield return null;
		}

		if( !m_isElementSkip )
		{
			m_elementBGM.enabled = true;
			m_elementSE.enabled = true;
			m_equipGachaAnimation.state.SetAnimation(0, "action", false);
			m_trg = true;
			while (m_trg && !m_isElementSkip)
			{
				yield return null;
			}
		}

		// The block panel comes back on under the result dialog, and the coroutine waits until the
		// dialog is closed by its close or repeat button.
		m_equipGachaBlockPanel.SetActive(true);
		m_elementSE.enabled = false;

		OpenElementGachaResultDlg(m_gachaData.m_gachaElementData);
		while(m_elementGachaResultDlg.activeInHierarchy)
		{
			yield return null;
		}
		
		m_equipGachaAnimPanel.SetActive(false);
		m_elementBGM.enabled = false;
		m_elementSE.enabled = false;

		// Restores the gacha BGM that AudioMain.StopBGM halted before the animation.
		AudioMain.PlayBGM(AudioMain.BGM.GACHA, true, 0, true, 0f, false, false );
		
		// SetData(true) refreshes ticket counts and buttons without reloading the banner.
		SetData(true);
	}

	/// <summary>
	/// data.value picks the sprite set (1 attack, 2 guard, 3 accel, 4 stamina) and rare picks the
	/// index, e.g. rare 3 gives element 2. Other values and null data give null.
	/// </summary>
	Sprite GetSpineElementSprite(GlobalData.ItemData data)
	{
		if(data == null)
		{
			return null;
		}

		Sprite[] sprite = null;

		switch(data.value)
		{
		case 1:
			sprite = m_attackElementSprite;
			break;
		case 2:
			sprite = m_guardElementSprite;
			break;
		case 3:
			sprite = m_accelElementSprite;
			break;
		case 4:
			sprite = m_staminaElementSprite;
			break;
		}

		if(sprite != null)
		{
			return sprite[data.rare - 1];
		}
		return null;
	}

	/// <summary>
	/// Hooked to the Spine state's Complete event, so any completing track ends the current wait.
	/// </summary>
	private void AnimatonEnd(TrackEntry trackIndex)
	{
		m_trg = false;
	}
	
	/// <summary>
	/// Moves to the next page, wrapping from the last back to 0 (with 5 pages, index 4 goes to 0),
	/// then reloads the page with its banner and closes the menu.
	/// </summary>
	public void ClickRightAllow()
	{	
		m_pageIndex++;
		if(m_pageIndex >= m_gachaData.m_gachaDataGroup.gacha_data.Length)
		{
			m_pageIndex = 0;
		}
		SetData(false);
		MenuMain.StaticMenuClose();
	}
	
	/// <summary>
	/// Moves to the previous page, wrapping from 0 to the last index.
	/// </summary>
	public void ClickLeftAllow()
	{
		m_pageIndex--;
		if(m_pageIndex < 0)
		{
			m_pageIndex = m_gachaData.m_gachaDataGroup.gacha_data.Length - 1;
		}
		SetData(false);
		MenuMain.StaticMenuClose();
	}

	public void OpenGachaLogDlg()
	{
		m_gachaLogDlg.SetActive(true);
	}

	public void CloseGachaLogDlg()
	{
		m_gachaLogDlg.SetActive(false);
	}
	
	/// <summary>
	/// Shows the element result and the ticket this kind of pull uses. The ticket was already
	/// deducted, so the counts are the current stock and what one more pull through the repeat
	/// button would leave; with none left, a grey 0 is shown and repeat is disabled.
	/// </summary>
	public void OpenElementGachaResultDlg(GlobalData.ItemData data)
	{
		m_elementGachaResultDlg.SetActive(true);
		
		m_elementIcon.sprite = GlobalData.GetItemIconSprite(data.item_id, true);
		
		m_elementNameText.text = data.name;
		
		switch(data.rare)
		{
		case 1:
			m_elementRareText.text = "N";
			break;
		case 2:
			m_elementRareText.text = "HN";
			break;
		case 3:
			m_elementRareText.text = "R";
			break;
		case 4:
			m_elementRareText.text = "SR";
			break;
		case 5:
			m_elementRareText.text = "SSR";
			break;
		}
		
		ushort ticketId = (ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SR;
		if(m_isBox == 1)
		{
			ticketId = (ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET;
		}
		if(m_isDaily == 1)
		{
			ticketId = (ushort)GlobalData.Item_ID.EQUIP_GACHA_TICKET_SSR;
		}
		
		m_ticketIcon.sprite = GlobalData.GetItemIconSprite(ticketId, false);
		
		m_preTicketCount.text = GlobalData.GetItemCount(ticketId).ToString();
		if(GlobalData.GetItemCount(ticketId) > 0)
		{
			m_postTicketCount.text = (GlobalData.GetItemCount(ticketId) - 1).ToString();
		}
		else
		{
			m_postTicketCount.text = "<color=#aaaaaa>0</color>";
		}
		
		m_elementRepetBtn.interactable = GlobalData.GetItemCount(ticketId) != 0;
	}
	
	/// <summary>
	/// Adds one to GachaData.ElementGachaCount on each close, including the close at the start of
	/// each confirmed pull that is not a repeat.
	/// </summary>
	public void CloseElementGachaResultDlg()
	{
		GachaData.ElementGachaCount++;
		m_elementGachaResultDlg.SetActive(false);
	}
	
	/// <summary>
	/// Pulls again with the same ticket kind, skipping the confirm dialog.
	/// </summary>
	public void ClickElementRepetBtn()
	{
		m_elementGachaResultDlg.SetActive(false);
		
		StartCoroutine(SendEquipGachaData(m_isBox, m_isDaily, true));
	}
	
	//資金不足
	private IEnumerator ShortageCredit()
	{
		// Coin gachas offer to buy coins; on yes, it waits for any server access to end before
		// logging and opening the purchase dialog. Iron and ticket gachas show a notice only.
		if(( m_gachaDataCell.gacha_type >= 10  && m_gachaDataCell.gacha_type < 20 ) || 
		   ( m_gachaDataCell.gacha_type >= CreditForReset && m_gachaDataCell.gacha_type < 100 ))
		{
			ConfirmationDlg.OpenConfirmationDlg( "萌えコインが不足しています。\n購入しますか？" );
			while(!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
			{
				yield return null;
			}
			if ( ConfirmationDlg.IsComplete )
			{
				ConfirmationDlg.CloseConfirmationDlg();
				LoadWaitDlgManager.LoadStart(true);
                
                while (ServerData.ServerAccess)
                {
                    yield return null;
                }

				LoadWaitDlgManager.LoadEnd();

				var eventType = "OpenMoeCoinShop";
				
				Dictionary<string, object> dic = new Dictionary<string, object>();
				dic.Add ("From", "Gacha");
				EventLog.Log (eventType, dic);
				
				IAPButtonManager.OpenPurchaseDlg();
			}
			else
			{
				ConfirmationDlg.CloseConfirmationDlg();
			}
		}
		else if( m_gachaDataCell.gacha_type >= 20 && m_gachaDataCell.gacha_type < CreditForReset )
		{
			ConfirmationDlg.OpenConfirmationCheckDlg( "萌えポイントが不足しています。" );
			while(!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
			{
				yield return null;
			}
			ConfirmationDlg.CloseConfirmationCheckDlg();
		}
		else
		{
			ConfirmationDlg.OpenConfirmationCheckDlg("チケットが不足しています。");
			while(!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
			{
				yield return null;
			}
			ConfirmationDlg.CloseConfirmationCheckDlg();
		}
		
		// The buttons come back on after any answer, with daily following the daily_end rule used
		// in SetData.
		m_boxBtn.interactable = true;
		m_normalBtn.interactable = true;
		if(m_gachaDataCell.daily_end != 1 || (m_gachaDataCell.gacha_type != 20 && m_gachaDataCell.gacha_type != CreditForReset))
		{
			m_dairyBtn.interactable = true;
		}

        yield return null;
    }

	/// <summary>
	/// If the slot limit can still be raised, offers item 66; after a purchase it refreshes the
	/// coin labels, re-enables the buttons and runs callback to retry the pull. Otherwise it shows
	/// a message.
	/// </summary>
	void ShortageUnitMax(System.Action callback)
	{
        if(GlobalData.CanUserUpgradeUnitMax())
		{
			BuyDlg.Show(UNIT_BOX_TICKET_ITEM_ID, delegate() {
                var eventType = "BoughtUnitMaxUpgrade";
                
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add ("From", "Gacha");
                EventLog.Log (eventType, dic);

                m_moneyText.text = GlobalData.GetUserData().money.ToString();
                m_moneyBonusText.text = GlobalData.GetUserData().money_bonus.ToString();

				m_boxBtn.interactable = true;
				m_normalBtn.interactable = true;
				if(m_gachaDataCell.daily_end != 1 || (m_gachaDataCell.gacha_type != 20 && m_gachaDataCell.gacha_type != CreditForReset))
				{
					m_dairyBtn.interactable = true;
				}

				if(callback != null)
				{
					callback();
				}
				return;
			}, null);
		}
		else
		{
			StartCoroutine(ShortageUnitMaxMessage());
		}
	}

	//ユニット所持枠が足りない
	IEnumerator ShortageUnitMaxMessage()
	{
		// Shows the notice, waits for it to close, then re-enables the buttons as ShortageCredit
		// does.
		ConfirmationDlg.OpenConfirmationCheckDlg("ユニット所持枠が足りません。");

		while(!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
		{
			yield return null;
		}

		ConfirmationDlg.CloseConfirmationCheckDlg();
		
		m_boxBtn.interactable = true;
		m_normalBtn.interactable = true;
		if(m_gachaDataCell.daily_end != 1 || (m_gachaDataCell.gacha_type != 20 && m_gachaDataCell.gacha_type != CreditForReset))
		{
			m_dairyBtn.interactable = true;
		}
	}

	/// <summary>
	/// Read by the waits in SendEquipGachaData, which resets it to false at the start of each pull.
	/// </summary>
	public void ClickSkipBtn()
	{
		m_isElementSkip = true;
	}

	/// <summary>
	/// Counts decimal digits: 0 gives 1, and 123 gives floor(2.09) + 1 = 3.
	/// </summary>
	int Digit(int num)
	{
		return num == 0 ? 1 : (int)Mathf.Log10(num) + 1;
	}
	
	//キープ更新時間の表示
	private void UpdateKeepTime()
	{
		// The countdown runs only for gacha_type 400; other pages show "---".
		if( m_gachaDataCell.gacha_type == 400 )
		{
			// Uses local time. The candidates are midnight on the 15th of this month, midnight on
			// the 1st of next month (December rolls into January of the next year), and the page's
			// close time.
			System.DateTime nowDateTime = System.DateTime.Now;
            
			System.DateTime targetHalfTime = new System.DateTime(nowDateTime.Year, nowDateTime.Month, 15);
			System.DateTime targetEndTime;
			if(nowDateTime.Month == 12)
			{
				targetEndTime = new System.DateTime(nowDateTime.Year + 1, 1, 1);
			}
			else
			{
				targetEndTime = new System.DateTime(nowDateTime.Year, nowDateTime.Month + 1, 1);
			}
            
			System.TimeSpan newTime;
            
			// Up to the 16th it counts to the 15th, and later to month end, each only when that is
			// fewer whole days away than close; otherwise it counts to close. E.g. on the 10th at
			// noon with close 20 days away, it counts 4 days 12 hours to the 15th and shows
			// "あと4日".
			System.TimeSpan GachaCloseTime = m_gachaDataCell.close - nowDateTime;
			System.TimeSpan half_nowtime = targetHalfTime-nowDateTime;
			System.TimeSpan nowtime = targetEndTime - nowDateTime;
            
			// 15日を過ぎたら次のガチャクローズの更新までの残り時間を
			if(nowDateTime.Day < 16 && (half_nowtime.Days < GachaCloseTime.Days) )
			{
				newTime = half_nowtime;
			}
			else if(nowDateTime.Day >= 16 && (nowtime.Days < GachaCloseTime.Days))
			{
				newTime = nowtime;
			}
            
			else
			{
				newTime = GachaCloseTime;
			}
            
			// The countdown is shown only while the check button is enabled.
			if(m_keepCheckBtn.interactable)
			{    
				// More than one whole day shows the day count; otherwise it shows hh:mm:ss from
				// the TimeSpan components, where Hours excludes whole days.
				if(newTime.Days > 1)
				{
					m_keepCheckBtn.transform.GetChild(0).GetComponent<Text>().text = "あと" + newTime.Days.ToString() + "日";
				}
				else if( newTime.Hours >= 0 && newTime.Minutes >= 0 && newTime.Seconds >= 0 )
				{
					m_keepCheckBtn.transform.GetChild(0).GetComponent<Text>().text = "あと" + newTime.Hours.ToString("D2") + ":" + newTime.Minutes.ToString("D2") + ":" + newTime.Seconds.ToString("D2");
				}
				else if( m_gachaDataCell.gacha_id != 0 )
				{
					// Once a component of the remaining time is negative and the page has an id, a
					// free reset (cost 0) starts once; m_isKeepResetting blocks repeats until it
					// finishes.
					if( !m_isKeepResetting )
					{
						m_isKeepResetting = true;
						StartCoroutine(ResetKeepGacha(0));
					}
					m_keepCheckBtn.transform.GetChild(0).GetComponent<Text>().text = "---";
				}
			}
			else
			{
				m_keepCheckBtn.transform.GetChild(0).GetComponent<Text>().text = "---";
			}      
		}
		else
		{
			m_keepCheckBtn.transform.GetChild(0).GetComponent<Text>().text = "---";
		}
	}
	
	/// <summary>
	/// Asks the server to reset this keep gacha at cost. On success it clears keep, complete and
	/// every drop entry of the current page, and turns pulling back on.
	/// </summary>
	public IEnumerator ResetKeepGacha(uint cost)
	{
		LoadWaitDlgManager.LoadStart(true);
		
		// m_gachaIDを元にReset
		var async = m_gachaData.ResetKeepGacha(m_gachaDataCell.gacha_id,cost);
		yield return async;
		
		SimpleJSON.JSONNode node = (JSONNode)async.Current;
		if(node["success"].AsInt == 1)
		{
			m_gachaData.m_gachaDataGroup.gacha_data[m_pageIndex].keep = 0;
			m_gachaData.m_gachaDataGroup.gacha_data[m_pageIndex].complete = 0;
			for (int i = 0; i < m_gachaData.m_gachaDataGroup.gacha_data[m_pageIndex].info_data.Length; i++)
			{
				m_gachaData.m_gachaDataGroup.gacha_data[m_pageIndex].info_data[i].id = 0;
				m_gachaData.m_gachaDataGroup.gacha_data[m_pageIndex].info_data[i].rare = 0;
				m_gachaData.m_gachaDataGroup.gacha_data[m_pageIndex].info_data[i].par = 0.0F;
				m_gachaData.m_gachaDataGroup.gacha_data[m_pageIndex].info_data[i].name = string.Empty;
			}
			m_keepResetBtn.interactable = false;
			m_keepCheckBtn.interactable = false;
			m_keepGachaBtn.interactable = true;
		}
		// Balances are taken from the response whether or not the reset succeeded.
		GlobalData.UpdateUserMoney(node["money"].AsUInt);
		GlobalData.UpdateUserMoneyBonus(node["money_bonus"].AsUInt);
		m_moneyText.text = GlobalData.GetUserData().money.ToString();
		m_moneyBonusText.text = GlobalData.GetUserData().money_bonus.ToString();
		
		// Hides the reset dialog if it exists, then clears m_isKeepResetting so a later automatic
		// reset can start.
		if(KeepResetMoecoinDlg.s_instance != null)
		{
			KeepResetMoecoinDlg.s_instance.gameObject.SetActive(false);
		}
		LoadWaitDlgManager.LoadEnd();
		m_isKeepResetting = false;
	}

	//後払いガチャをリセットする為の資金不足
	IEnumerator ShortageCreditForReset()
	{
		// Makes the same purchase offer as ShortageCredit's coin branch, but does not re-enable
		// the gacha buttons afterwards.
		ConfirmationDlg.OpenConfirmationDlg( "萌えコインが不足しています。\n購入しますか？" );
		while(!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
		{
			yield return null;
		}
		if ( ConfirmationDlg.IsComplete )
		{
			ConfirmationDlg.CloseConfirmationDlg();
			LoadWaitDlgManager.LoadStart(true);
			
			while (ServerData.ServerAccess)
			{
				yield return null;
			}
			
			LoadWaitDlgManager.LoadEnd();
			
			var eventType = "OpenMoeCoinShop";
			
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add ("From", "Gacha");
			EventLog.Log (eventType, dic);
			
			IAPButtonManager.OpenPurchaseDlg();
		}
		else
		{
			ConfirmationDlg.CloseConfirmationDlg();
		}
	}

	// 後払いガチャリセット
	public IEnumerator ResetMoeCoinConfirm()
	{
        // Only shows m_ResetCoinDlg; no reset request is made here.
        m_ResetCoinDlg.SetActive(true);
		yield return null;
	}

    /// <summary>
    /// Dialog shown by ResetMoeCoinConfirm.
    /// </summary>
    public GameObject m_ResetCoinDlg;
}
