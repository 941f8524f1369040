/*
 * A coin-priced variant of GachaDlg that splits the cost between money and money_bonus from the
 * user data and shows each balance before and after. Type 40 and daily draws take everything from
 * money and mark the bonus as unusable; other draws take from money_bonus first and charge only
 * the remainder to money. SetKeepData shows the same panels for buying a shown result at a given
 * credit, always from money.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャダイアログ
/// </summary>
public class GachaDlgMoney : GachaDlg {
	
	public		Text				m_gachaInfoTextsub;	// サブ表示
	
	public		Text				m_preMoneyTotalText;		// 使用前合計ゴールド
	public		Text				m_postMoneyTotalText;		// 使用後合計ゴールド
	public		Text				m_preMoneyText;				// 使用前ゴールド
	public		Text				m_postMoneyText;			// 使用後ゴールド
	public		Text				m_preMoneyBonusText;		// 使用前ボーナスゴールド
	public		Text				m_postMoneyBonusText;		// 使用後ボーナスゴールド
	
	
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
		
		uint gold = GlobalData.GetUserData().money;
		uint gold_bonus = GlobalData.GetUserData().money_bonus;
		uint cost = 0;
		uint cost_bonus = 0;
		
		// Type 40 never touches the bonus balance, even for a box.
		if (data.gacha_type == 40)
		{
			if (box == 1) 	{ cost = data.normal_cost * 10; }
			else 			{ cost = data.normal_cost; }
		}
		else
		{
			if (box == 1) 
			{ 
				// For example, normal_cost 30 with box set totals 300; a bonus of 120 gives
				// cost_bonus 120 and cost 180, while a bonus of 500 gives cost_bonus 300 and cost
				// 0.
				if (data.normal_cost * 10 > gold_bonus ) 	
				{	
					cost_bonus = gold_bonus;
					cost = data.normal_cost * 10 - cost_bonus;	
				}
				else 
				{
					cost_bonus = data.normal_cost * 10;							
				}
			}
			else if (daily==1)	{ cost = data.daily_cost; }
			else if ( data.normal_cost > gold_bonus){ cost_bonus = gold_bonus; cost = data.normal_cost - cost_bonus; }
			else { cost_bonus = data.normal_cost;}
		}
		
		
		// 使用前合計ゴールド
		m_preMoneyTotalText.text = (gold + gold_bonus).ToString();
		// The total after subtracts both parts from the combined balance.
		m_postMoneyTotalText.text = (gold + gold_bonus - cost - cost_bonus).ToString();
		// ゴールド
		m_preMoneyText.text = gold.ToString();
		// The after value is shown in yellow only when money actually changes.
		if (cost == 0)
		{
			m_postMoneyText.text = (gold - cost).ToString();
		}
		else
		{
			m_postMoneyText.text = "<color=#FFFF00FF>" + (gold - cost).ToString() + "</color>";
		}
		// ボーナスゴールド
		m_preMoneyBonusText.text = gold_bonus.ToString();
		if (cost_bonus == 0)
		{
			// For daily or type 40 the bonus is shown as unusable, whatever cost_bonus is.
			if ( daily == 1 || data.gacha_type == 40 )	{ m_postMoneyBonusText.text = "<color=#FF0000FF>使用不可</color>"; }
			else 										{ m_postMoneyBonusText.text = (gold_bonus - cost_bonus).ToString(); }
		}
		else
		{
			if ( daily == 1 || data.gacha_type == 40 ) 	{ m_postMoneyBonusText.text = "<color=#FF0000FF>使用不可</color>"; }
			else 		{ m_postMoneyBonusText.text = "<color=#FFFF00FF>" + (gold_bonus - cost_bonus).ToString() + "</color>"; }
		}
		
		// 説明サブテキスト
		if ( daily == 1 || data.gacha_type == 40 )
		{
			m_gachaInfoTextsub.text = "<color=#FF0000FF>※萌えコイン（有償）が消費されます。</color>";
		}
		else
		{
			m_gachaInfoTextsub.text = "※萌えコイン（無償）から消費されます。";	
		}
		
		// The text shows the combined cost, with 10 draws for a box and 1 otherwise.
		if (cost + cost_bonus != 0) 
		{
			SetInfoText( data.name, daily == 1 || data.gacha_type == 40 ? "萌えコイン" : "萌えコイン" , "個" ,(int)(cost + cost_bonus), ( box == 1) ? 10 : 1);
		}
		else 
		{
			SetNonCostText ( "萌えコイン" , data.name, 1);
		}
		
	}
	
	/// <summary>
	/// ダイアログに設定
	/// </summary>
	/// <param name="mng"></param>
	/// <param name="credit"></param>
	public void SetKeepData(GachaDlgMng mng,uint credit)
	{
		IsGacha = false;
		m_gachaDlgMng = mng;
		
		uint gold = GlobalData.GetUserData().money;
		uint gold_bonus = GlobalData.GetUserData().money_bonus;
		uint cost = 0;
		uint cost_bonus = 0;
		
		// The whole credit is charged to money and cost_bonus stays 0, so the bonus line is always
		// marked unusable.
		cost = credit;
		
		// 使用前合計ゴールド
		m_preMoneyTotalText.text = (gold + gold_bonus).ToString();
		m_postMoneyTotalText.text = (gold + gold_bonus - cost - cost_bonus).ToString();
		// ゴールド
		m_preMoneyText.text = gold.ToString();
		if (cost == 0)
		{
			m_postMoneyText.text = (gold - cost).ToString();
		}
		else
		{
			m_postMoneyText.text = "<color=#FFFF00FF>" + (gold - cost).ToString() + "</color>";
		}
		// ボーナスゴールド
		m_preMoneyBonusText.text = gold_bonus.ToString();
		m_postMoneyBonusText.text = "<color=#FF0000FF>使用不可</color>";
		
		// 説明サブテキスト
		m_gachaInfoTextsub.text = "<color=#FF0000FF>※萌えコイン（有償）が消費されます。</color>";
		
		SetInfoTextKeep( credit );
	}
	
}
