/*
 * Fills a gacha confirmation dialog from a GachaDataCell and records whether the player confirmed.
 * SetData chooses the cost source from gacha_type: 20–29 spend the user's iron value, while
 * 100–199 and 300 or above spend one item whose key depends on box and daily. It then writes the
 * before and after amounts and an explanation string to the UI. Either button stores the choice in
 * IsGacha and asks the owning GachaDlgMng to close, and the manager reads IsGacha back.
 * GachaDlgMoney derives from this class and reuses its text builders.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャダイアログ
/// </summary>
public class GachaDlg : MonoBehaviour {
	/// <summary>
	/// Set by SetData; the buttons call CloseDlg on it, so SetData must run before either button is
	/// pressed.
	/// </summary>
	protected GachaDlgMng		m_gachaDlgMng;			// マネージャー

	public Text				m_gachaInfoText;			// 説明
	public Image			m_costIconImg;				// 消費アイテム
	public Image			m_costTicketImg;			// 消費アイテム
	public Text				m_preCreditText;			// 使用前クレジット
	public Text				m_postCreditText;			// 使用後クレジット
	/// <summary>
	/// True only after the gacha button is pressed; GachaDlgMng copies it in CloseDlg.
	/// </summary>
	public bool				IsGacha;					// おかわりガチャリクエスト

	public Sprite			m_gachaTicketSpriteR;			// チケット画像
	public Sprite			m_gachaTicketSpriteSR;			// チケット画像
	public Sprite			m_gachaTicketSpriteSSR;			// チケット画像
	public Sprite			m_gachaTicketElementSpriteR;	// 属性チケット画像
	public Sprite			m_gachaTicketElementSpriteSR;	// 属性チケット画像
	public Sprite			m_gachaTicketElementSpriteSSR;	// 属性チケット画像

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// ダイアログに設定
	/// </summary>
	/// <param name="mng"></param>
	/// <param name="data"></param>
	public void SetData(GachaDlgMng mng,GachaData.GachaDataCell data, byte box, byte daily)
	{
		IsGacha = false;
		m_gachaDlgMng = mng;

		// 消費アイテムが萌えポイント
		if (data.gacha_type >= 20 && data.gacha_type < 30)
		{
			// Types outside 20–29, 100–199 and 300 or above match no branch and leave the images
			// and texts unchanged.
			m_costIconImg.enabled = true;
			m_costTicketImg.enabled = false;
			
			uint credit = GlobalData.GetUserData().iron;
			uint cost = 0;
			// box takes precedence over daily; a box costs ten times normal_cost and the text
			// reports 10 draws, so normal_cost 50 with box set gives a cost of 500.
			if (box == 1) 		{ cost = data.normal_cost * 10; }
			else if (daily==1)	{ cost = data.daily_cost; }
			else 				{ cost = data.normal_cost; }
			
			// 鉄
			m_costIconImg.sprite = GlobalData.GetIronIconSprite();
			m_preCreditText.text = credit.ToString();
			m_postCreditText.text = (credit - cost).ToString();
			
			// A zero cost switches to the wording that says nothing is used.
			if (cost != 0) {
				SetInfoText( data.name, "萌えポイント", string.Empty, (int)cost ,(box == 1) ? 10 : 1);
			}
			else {
				SetNonCostText ( "萌えポイント", data.name ,1);
				
			}
		}
		// ガチャチケット（通常）
		else if (data.gacha_type >= 100 && data.gacha_type < 200) 
		{
			m_costIconImg.enabled = false;
			m_costTicketImg.enabled = true;
			
			ushort itemKey = 0;
			// box, then daily, then the default branch each pick a ticket sprite and an item key;
			// every case spends exactly one item, so the after value is the count minus 1.
			if (box == 1)
			{
				m_costTicketImg.sprite =  m_gachaTicketSpriteR;
				itemKey = 1;
			}
			else if (daily == 1)
			{
				m_costTicketImg.sprite =  m_gachaTicketSpriteSSR;
				itemKey = 3;
			}
			else 
			{
				m_costTicketImg.sprite =  m_gachaTicketSpriteSR;
				itemKey = 2;
			}
			
			m_preCreditText.text = GlobalData.GetItemCount(itemKey).ToString();
			m_postCreditText.text = (GlobalData.GetItemCount(itemKey) - 1u).ToString();
			
			// The item's own name becomes the currency word in the text.
			SetInfoText( data.name, GlobalData.GetItemData(itemKey).name, "枚" ,1 , 1);
		}
		// ガチャチケット（属性）
		else if (data.gacha_type >= 300) 
		{
			m_costIconImg.enabled = false;
			m_costTicketImg.enabled = true;
			
			ushort itemKey = 0;
			if (box == 1)
			{
				m_costTicketImg.sprite =  m_gachaTicketElementSpriteR;
				itemKey = 39;
			}
			else if (daily == 1)
			{
				m_costTicketImg.sprite =  m_gachaTicketElementSpriteSSR;
				itemKey = 41;
			}
			else 
			{
				m_costTicketImg.sprite =  m_gachaTicketElementSpriteSR;
				itemKey = 40;
			}
			
			m_preCreditText.text = GlobalData.GetItemCount(itemKey).ToString();
			m_postCreditText.text = (GlobalData.GetItemCount(itemKey) - 1u).ToString();
			
			// Element tickets use a fixed text that names only the item.
			SetInfoTextElement( GlobalData.GetItemData(itemKey).name );
		}


		
	}
	
	
	/// <summary>
	/// ガチャボタンを押した時の処理
	/// </summary>
	public void ClickGachaBtn()
	{
		IsGacha = true;
		m_gachaDlgMng.CloseDlg();
	}
	
	/// <summary>
	/// ガチャキャンセルボタンを押した時の処理
	/// </summary>
	public void ClickGachaCanselBtn()
	{
		IsGacha = false;
		m_gachaDlgMng.CloseDlg();
	}

	/// <summary>
	/// テキストの設定
	/// </summary>
	/// <param name="name"></param>
	/// <param name="creditName"></param>
	/// <param name="creditCount"></param>
	/// <param name="credit"></param>
	/// <param name="count"></param>
	public void SetInfoText(string name, string creditName, string creditCount, int credit, int count)
	{
		// "もう1回" is added in front when GachaMng.GachaAgainFlag is set; the color tags are Unity
		// rich text markup.
		string reGachaStr = (GachaMng.GachaAgainFlag)? "もう1回" : string.Empty;
		m_gachaInfoText.text = reGachaStr + "<color=#FF5AC8FF>" + creditName + "</color>を<color=#FF5AC8FF>" + credit.ToString() + creditCount + "</color>使用して\n【" + name + "】から鋼の乙女を" + count.ToString() + "体召集します。";
	}
	
	
	/// <summary>
	/// テキストの設定
	/// </summary>
	/// <param name="top"></param>
	/// <param name="name"></param>
	/// <param name="count"></param>
	public void SetNonCostText(string top, string name, int count)
	{
		m_gachaInfoText.text = top + "を使用しないで\n【" + name + "】から鋼の乙女を" + count.ToString() + "体召集します。";
		
	}
	
	/// <summary>
	/// テキストの設定
	/// </summary>
	/// <param name="creditName"></param>
	public void SetInfoTextElement(string creditName)
	{
		m_gachaInfoText.text = creditName + "を使用して\n【装備ガチャ】を1回まわします。";
	}

	/// <summary>
	/// テキストの設定（買い取り）
	/// </summary>
	/// <param name="credit"></param>
	public void SetInfoTextKeep(uint credit)
	{
		// Used by GachaDlgMoney.SetKeepData to confirm buying a shown result with paid coins.
		m_gachaInfoText.text = "<color=#FF5AC8FF>萌えコイン（有償）</color>を<color=#FF5AC8FF>" + credit.ToString() + "個</color>使用して\nこの結果を購入しますか？";
	}
}
