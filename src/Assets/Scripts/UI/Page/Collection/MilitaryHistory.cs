/*
 * Runs the military history page for the player's profile. OpenMilitaryHistoryMenu fills in the
 * name, ID, level, experience bar, currencies, personal message and rank badge from GlobalData.
 * UserRename and UserAWord open the on-screen keyboard. Update polls the keyboard and, when input
 * is done, censors the text and sends it to the server through SendUserName or SendPlayerAWord.
 * m_isRename tells Update which of the two fields is being edited. Other buttons switch to the
 * competition record, copy the ID or open the rank window.
 */
using UnityEngine;
using System.Collections;

public class MilitaryHistory : BaseMain
{

	public CollectionData m_collectionData;
	public CollectionMain m_collectionMain;

	public GameObject	m_unitSelectMng;
	public UnitIconGroup	m_unitIconGroup;

	public GameObject m_CompetitionRecord;

	public UnityEngine.UI.Text	m_userName;
    public UnityEngine.UI.Text	m_userId;
    public UnityEngine.UI.Text	m_userLevel;
    public UnityEngine.UI.Text	m_userExp;
    public UnityEngine.UI.Text	m_userExpToNextLevel;
    public UnityEngine.UI.Text	m_userMoney;
    public UnityEngine.UI.Text	m_userOil;
    public UnityEngine.UI.Text	m_userGold;
	public string	m_userAWord_db;
	public UnityEngine.UI.Text	m_userAWord;
    public UnityEngine.UI.Image m_userDegree;
	public UnityEngine.UI.Image m_userExpGaugeImage;
	private TouchScreenKeyboard m_keyboard;
	private bool m_isOpenKeyBoard;
	private bool m_isRename;

	[SerializeField]
	public StandCharacter m_standCharMng;

// 階級選択ウィンドウ
	[SerializeField]
	private CollectionDegreeWindow m_DegreeWindow;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Polled every frame because TouchScreenKeyboard reports completion through its done
		// property, not through a callback.
		if(m_isOpenKeyBoard && null != m_keyboard && m_keyboard.done) {
			m_isOpenKeyBoard = false;
			if(m_isRename) {
				m_isRename = false;
				m_userName.text = NgWord.CensorString(m_keyboard.text);
				StartCoroutine(SendUserName(m_userName.text));
			} else {
			// The message is censored and cut to 64 bytes by MidB. Only the displayed copy swaps
			// spaces for non-breaking spaces; the text sent to the server keeps normal spaces.
			int max_str_byte = 64;
			m_userAWord_db = NgWord.CensorString (m_keyboard.text);
			string tmp_str = MidB(m_userAWord_db, 1, max_str_byte);
			m_userAWord.text = tmp_str.Replace(" ", "\u00A0");

			StartCoroutine(SendPlayerAWord(tmp_str));
			}

		}
		
		// Reloads the rank badge each frame until a sprite is assigned.
		if( m_userDegree.sprite == null ){
			DegreeUpdate();
		}
	}
	

	/// <summary>
	/// Returns a prefix of the text that fits within iByteSize, counting two bytes for each
	/// character that IsChar2Byte flags and one for the rest, always starting at index 0. A
	/// character that would pass the limit is left out. For example, with a limit of 64, after 63
	/// bytes a two-byte character makes 65 and is dropped, but after 62 it makes exactly 64 and is
	/// kept. A null, empty or "null" input returns an empty string.
	/// </summary>
	public string MidB(string stTarget, int iStart, int iByteSize) {
        if ( stTarget == null || stTarget == "null" || stTarget == string.Empty ) {
			return string.Empty;
        }

		int iCnt = 0;
		int iEndIndex = stTarget.Length;
		for(int i = 0 ; i < stTarget.Length; i++) {
			if(IsChar2Byte(stTarget[i])){
				iCnt++;
			}
			iCnt ++;
			if(iCnt >= iByteSize) {
				iEndIndex = i;
				if(iCnt == iByteSize) {
					iEndIndex++;
				}
				break;
			}
		}

		string retStr = stTarget.Substring(0, iEndIndex);
		return retStr;
	}
	
	/// <summary>
	/// Characters in the ASCII range up to U+0080, half-width katakana (U+FF61–U+FF9F) and the
	/// listed U+F8F0–U+F8F3 code points count as one byte; the method returns true for every other
	/// character.
	/// </summary>
	public static bool IsChar2Byte(char c) {
		bool ret = false;
		
		if(  (c >= '\u0000' && c < '\u0081') 
		   || c == '\uf8f0' 
		   || (c >= '\uff61' && c < '\uffa0')	// 半角カナ文字
		   || (c >= '\uf8f1' && c < '\uf8f4')) { 
			ret = true;
		}
		return ret == false;
	}

	public void Init(){
		m_userName.text = string.Empty;
		m_userId.text = string.Empty;
		m_isOpenKeyBoard = false;
		
		if(gameObject.activeInHierarchy)
        {
            GlobalData.UnitData unit = GlobalData.GetUserHomeUnit();
            if(unit != null)
            {
				StartCoroutine( m_standCharMng.StartLoadData(unit.stand_img, 0, GlobalData.GetCostumeStandImageName(unit.equip_pcostume_id)) );
			}
		}
	}
	
	public void OpenMilitaryHistoryMenu(){
		Init();
		GlobalData.UserData UserData = GlobalData.GetUserData();
		GlobalData.UnitData UnitData = GlobalData.GetUnitData(UserData.home_char);
		
		////ユーザー情報
		m_userName.text = UserData.name;
		m_userId.text = UserData.id.ToString();
		
		float ExpRatio;//プレイヤー経験値比率
		m_userLevel.text = GlobalData.GetUserLv(UserData.exp).ToString();
		
		uint UserExpMax = 0;
		uint UserExpMin = 0;
		GlobalData.UserGrowData[] UserGrowData = GlobalData.GetUserGrowData();
		// Finds the level band where the player's experience falls. For example, with thresholds
		// 0, 100, 250 and 180 experience, the band is 100 to 250, so the text reads "80 / 150" and
		// the bar fill is 80/150 ≈ 0.53. If no band matches, both bounds stay 0.
		for (int count=0; count<UserGrowData.Length-1; count++)
		{
			if(UserData.exp >= UserGrowData[count].exp && UserData.exp < UserGrowData[count+1].exp)
			{
				UserExpMin = UserGrowData[count].exp;
				UserExpMax = UserGrowData[count+1].exp;
			}
		}
		m_userExpToNextLevel.text = (UserData.exp-UserExpMin).ToString() + " / " + (UserExpMax-UserExpMin).ToString();
		ExpRatio = (float)(UserData.exp-UserExpMin) / (float)(UserExpMax - UserExpMin);
		// 経験値ゲージ更新
		m_userExpGaugeImage.fillAmount = ExpRatio;
		
		// Shown money includes the bonus amount.
		m_userMoney.text = (UserData.money+UserData.money_bonus).ToString();
		m_userOil.text = UserData.oil.ToString();
		m_userGold.text = UserData.gold.ToString();

		m_userAWord_db = UserData.a_word;
		if(string.IsNullOrEmpty(m_userAWord_db)){
			m_userAWord.text = string.Empty;
		} else {
			m_userAWord.text = m_userAWord_db.Replace(" ", "\u00A0");
		}

		//ユーザー階級情報
		m_userDegree.sprite = GlobalData.GetDegreeImg((int)UserData.degree);
		m_userDegree.color = Color.white;
	}
	
	public void UserRename()
	{
		m_keyboard = TouchScreenKeyboard.Open(m_userName.text, TouchScreenKeyboardType.Default);
		m_isOpenKeyBoard = true;
		m_isRename = true;
	}
	
	public IEnumerator SendUserName(string name)
	{
		// HTTP POST 処理中
		LoadWaitDlgManager.LoadStart(true);
		
		yield return ServerData.SendPlayerName( name );
		
		GlobalData.UpdateUserName(name);
		
		LoadWaitDlgManager.LoadEnd();
	}

	public void UserAWord()
	{
		m_keyboard = TouchScreenKeyboard.Open(m_userAWord_db, TouchScreenKeyboardType.Default);
		m_isOpenKeyBoard = true;
		m_isRename = false;
	}
	
	public IEnumerator SendPlayerAWord(string AWord)
	{
		LoadWaitDlgManager.LoadStart(true);
		
		yield return ServerData.SendPlayerAWord(AWord);
		
		GlobalData.UpdatePlayerAWord(AWord);
		
		LoadWaitDlgManager.LoadEnd();
	}

	public void UnitList()
	{
		m_unitSelectMng.SetActive(true);
		m_unitSelectMng.GetComponent<ChangeStandChara>().ClickListBtn();
	}

	
	public void CloseMilitaryHistoryMenu(){}
	

	/**@brief 兵だけ更新*/
	public IEnumerator UpdateCardIcon (GlobalData.UnitData unit)
	{
		// 1枚目だけ読み込み
		GlobalData.GetUnitIconSprite(unit.card_id,	unit.rare,	unit.equip_pcostume_id);
		GlobalData.GetUnitIconBgSprite(unit.rare);
		GlobalData.GetUnitIconFrameSprite(unit.rare);
		GlobalData.GetUnitCardWeaponIconSprite(unit.weapon);
		
		yield return GlobalData.UpdateUnitIconPartsSprite();
		
		yield return GlobalData.UpdateUnitIconSprite();
	}

	public void IDCopyClick()
	{
		UniClipboard.SetText(m_userId.text);
		
		StartCoroutine(MessageDlg.ViewMessage("IDコピー完了"));
	}


	public void CompetitionRecordBtnClick()
	{
		this.gameObject.SetActive(false);
		m_CompetitionRecord.SetActive(true);
	}

	// 階級ボタンクリック
	public void OnDegreePush(bool isOpen)
	{
		// 勲章を集めて行く
		GlobalData.DegreeGada gada = m_collectionData.m_DegreeId;
		
		// Passes the collected rank indices, the player's current rank, this page and the totals
		// to the rank window.
		m_DegreeWindow.OnDisplay(gada.degreeIdx, (int)GlobalData.GetUserData().degree, this,
		                         gada.degreeIdx.Length, gada.all);
	}

	public void DegreeUpdate()
	{
		m_userDegree.sprite = GlobalData.GetDegreeImg((int)GlobalData.GetUserData().degree);
	}
}
