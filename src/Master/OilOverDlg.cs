/*
 * Runs the oil refill dialog shown when the player's oil runs out or needs topping up. There are
 * three ways to refill: spend gold, spend coins, or use supply cans from an item list passed to
 * Init. Init reads the user's balances, fills before-and-after previews and the can buttons, then
 * opens whichever sub-dialog fits best. The click handlers first change the local GlobalData user
 * values, then start a coroutine that reports to the server behind a wait overlay. Each handler
 * also refreshes the header counters through UpdateUserData. Can use has two steps:
 * ClickSupplyCanItemBtn stores a selection in m_selCanNo, and ClickSupplyCan spends it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestOilOverDlg : MonoBehaviour
{
	// ★ボタン ゴールド
	public Button			m_goldBtn;
	/// <summary>
	/// Prices of one refill. Coins are checked against the sum of paid and free coins.
	/// </summary>
	public const int		GOLD_USE_NUM = 10000;
	// ★ボタン コイン
	public Button			m_coinBtn;
	public const int		COIN_USE_NUM = 10;
	//「ボタン」「ダイアログ」は１対なので注意

	// 回復缶
	public Button			m_supplyBtn;
	/// <summary>
	/// Oil restored by each can size. ItemData.value is matched against these numbers to find which
	/// button a can belongs to.
	/// </summary>
	public const int		OIL_SUPPLY_CAN_MINI = 10;
	public const int		OIL_SUPPLY_CAN_SMALL = 40;
	public const int		OIL_SUPPLY_CAN_HALF = 90;
	public const int		OIL_SUPPLY_CAN_MAX = 200;
	/// <summary>
	/// Oil added by a gold or coin refill. It has the same value as OIL_SUPPLY_CAN_SMALL, which the
	/// coin event log reports.
	/// </summary>
	public const byte PLUS_OIL = 40;

	// 各ダイアログ
	public GameObject		m_goldDlgObj;
	public GameObject		m_coinDlgObj;
	public GameObject		m_supplyDlgObj;

	// 各ダイアログ詳細　ゴールド
	public Text				m_goldPrev;
	public Text				m_goldNext;

	// 各ダイアログ詳細　コイン
	public Text				m_totalCoinPrev;
	public Text				m_totalCoinNext;

	public Text				m_coinPrev;
	public Text				m_coinNext;

	public Text				m_freeCoinPrev;
	public Text				m_freeCoinNext;

	// 各ダイアログ詳細　補充缶選択後
	public GameObject		m_miniCanObj;
	public GameObject		m_40CanObj;
	public GameObject		m_halfCanObj;
	public GameObject		m_maxCanObj;
	public Text				m_recovValue;
	private const string	RECOV_CAN = "";
	private GlobalData.ItemData[]	m_oil_supply_can_itemData;

	public Text		m_Text_coin_num;
	public Text		m_Text_oil_num;
	public Text		m_Text_gold_num;

	/// <summary>
	/// Selected can button. 3 is mini, 0 is the 40 can, 1 is half and 2 is max; -1 means nothing is
	/// selected.
	/// </summary>
	private int m_selCanNo = -1;

	public void Init(GlobalData.ItemData[] oil_supply_can_itemData, bool isOileLack)
	{
		m_oil_supply_can_itemData = oil_supply_can_itemData;

		GlobalData.UserData user_data = GlobalData.GetUserData();

		m_coinBtn.interactable = (user_data.money + user_data.money_bonus >= COIN_USE_NUM);
		m_goldBtn.interactable = (user_data.gold >= GOLD_USE_NUM);

		GlobalData.ItemData[] itemList = m_oil_supply_can_itemData;
		
		bool useReserveFlag = false;

		m_selCanNo = -1;
		m_recovValue.text = string.Empty;
		
		// ゴールド表示関連の設定
		m_goldPrev.text = GlobalData.GetUserGoldString(user_data.gold);
		m_goldNext.text = GlobalData.GetUserGoldString(user_data.gold - GOLD_USE_NUM);

		// コイン表示関連の設定
		m_totalCoinPrev.text = (user_data.money + user_data.money_bonus).ToString();
		m_totalCoinNext.text = (user_data.money + user_data.money_bonus - 10).ToString();
		// Free coins are spent first, so a negative remainder is the amount taken from paid coins.
		// For example, 4 free and 20 paid gives freeRemain -6, so paid goes 20 to 14 and free goes
		// 4 to 0.
		int freeRemain = (int)user_data.money_bonus - COIN_USE_NUM;

		m_coinPrev.text = user_data.money.ToString();
		// Paid coins change only when free coins cannot cover the full price.
		m_coinNext.text = (freeRemain >= 0) ? user_data.money.ToString() : (user_data.money + freeRemain).ToString();

		m_freeCoinPrev.text = user_data.money_bonus.ToString();
		m_freeCoinNext.text = (freeRemain >= 0) ? freeRemain.ToString() : 0.ToString();
		
		// 使用すると黄に文字色を変更したく
		if(freeRemain >= 0)
		{
			// フリー余りが0以上なら文字色は黒でＯＫ
			m_coinNext.color = Color.black;
		}
		else
		{
			// フリー余りが0未満なら文字色は黄に
			m_coinNext.color = Color.yellow;
		}

		// フリーコインがあれば文字色は黄に
		if (user_data.money_bonus > 0)
		{
			m_freeCoinNext.color = Color.yellow;
		}
		else
		{
			m_freeCoinNext.color = Color.black;
		}

		// Every can button starts disabled, with count 0, no selection marker and a default icon.
		// A can missing from the list therefore stays visible but unusable.
		m_miniCanObj.GetComponent<Button>().interactable   = false;
		m_40CanObj.GetComponent<Button>().interactable   = false;
		m_halfCanObj.GetComponent<Button>().interactable   = false;
		m_maxCanObj.GetComponent<Button>().interactable   = false;
		
		// Child 0 of each can button holds its count display and child 1 is its selection marker.
		// ClickSupplyCan and ClickSupplyCanItemBtn rely on the same layout.
		m_miniCanObj.GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(0);
		m_40CanObj.GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(0);
		m_halfCanObj.GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(0);
		m_maxCanObj.GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(0);
		
		m_miniCanObj.GetChild(1).gameObject.SetActive(false);
		m_40CanObj.GetChild(1).gameObject.SetActive(false);
		m_halfCanObj.GetChild(1).gameObject.SetActive(false);
		m_maxCanObj.GetChild(1).gameObject.SetActive(false);

		m_miniCanObj.GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(67);
		m_40CanObj.GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(38);
		m_halfCanObj.GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(4);
		m_maxCanObj.GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(5);

		if(itemList != null)
		{
			for(int i = 0; i < itemList.Length; ++i)
			{
				GlobalData.ItemData itemData = itemList[i];
				
				GameObject targetBtnObj = null;
				// Items are matched to buttons by the oil they restore, not by item id. Items with
				// any other value are skipped by the null check below.
				switch(itemData.value)
				{
				case OIL_SUPPLY_CAN_MINI:
					targetBtnObj = m_miniCanObj;
					break;
				case OIL_SUPPLY_CAN_SMALL:
					targetBtnObj = m_40CanObj;
					break;
				case OIL_SUPPLY_CAN_HALF:
					targetBtnObj = m_halfCanObj;
					break;
				case OIL_SUPPLY_CAN_MAX:
					targetBtnObj = m_maxCanObj;
					break;
				}
				
				if(targetBtnObj == null){ continue;}
				
				targetBtnObj.SetActive(true);
				targetBtnObj.GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(itemData.item_id);

				targetBtnObj.GetChild(0).GetComponent<DisplayNumbers2D>().EnterNumbers(itemData.num);
				// A can held at zero stays visible but cannot be clicked. Only a positive count
				// makes the supply dialog the first choice.
				targetBtnObj.GetComponent<Button>().interactable  = (itemData.num != 0);
				
				if(itemData.num > 0)
				{
					useReserveFlag = true;
				}
			}
		}

		uint userOilMax = GlobalData.GetUserOilMax(user_data.exp);
		uint kinkaCoin = user_data.money + user_data.money_bonus;

		// Dialog priority: full oil shows a message; owning any can opens the supply dialog;
		// otherwise enough coins opens the coin dialog; otherwise a message is chosen by
		// isOileLack. The gold dialog is not opened from here.
		if(userOilMax <= user_data.oil)
		{
			// そもそもマックスオイルオーバーしている場合
			StartCoroutine(MessageDlg.ViewMessage("オイルは満タンです"));
		}
		else if (useReserveFlag)
		{
			// 回復缶を持っているかどうか
			m_supplyDlgObj.SetActive(true);
		}
		else if (kinkaCoin >= COIN_USE_NUM)
		{
			// コインを持っているかどうか
			m_coinDlgObj.SetActive(true);
		}
		else if(isOileLack)
		{
			StartCoroutine(MessageDlg.ViewMessage("オイルが不足しています"));
		}
		else
		{
			// 補給手段がなければ不足メッセージを出す
			StartCoroutine(MessageDlg.ViewMessage("オイルの補給アイテムがありません"));
		}
	}
	
	// ユーザデータの更新
	public void UpdateUserData()
	{
		if ( GlobalData.GetUserData() != null )
		{
			m_Text_coin_num.text = ( GlobalData.GetUserData().money + GlobalData.GetUserData().money_bonus).ToString() ;
			m_Text_oil_num.text = GlobalData.GetUserData().oil.ToString() + " / " + GlobalData.GetUserOilMax(GlobalData.GetUserData().exp).ToString();
			m_Text_gold_num.text = GlobalData.GetUserGoldString(GlobalData.GetUserData().gold);
		}
	}
	
	// ゴールドボタンクリック
	public void ClickGoldBtn()
	{
		// Oil and gold are updated locally before the server call.
		PlusOil(PLUS_OIL);
		GlobalData.UserData user = GlobalData.GetUserData();
		GlobalData.UpdateUserGold(user.gold - GOLD_USE_NUM);
		// The coroutine reads GlobalData's user data when it starts, so the gold deduction above
		// must come first for the server to get the new balance.
		StartCoroutine(SendOilRecov(PLUS_OIL, this.gameObject));
	}
	
	// コインボタンクリック
	public void ClickCoinBtn()
	{
		PlusOil(PLUS_OIL);
		GlobalData.UserData user = GlobalData.GetUserData();
		int freeCoin = 0;
		int paidCoin = 0;
		
		// Ten single-coin steps spend free coins until none are left, then paid coins. The counts
		// are kept for the event log.
		for(int i = 0; i < 10; ++i)
		{
			if(user.money_bonus > 0)
			{
				GlobalData.UpdateUserMoneyBonus(user.money_bonus - 1);
				freeCoin ++;
			}
			else
			{
				GlobalData.UpdateUserMoney(user.money - 1);
				paidCoin ++;
			}
		}
		
		// サーバに送る処理
		StartCoroutine(SendOilRecov(PLUS_OIL, this.gameObject));
		
		const string EventKey = "OilAdded";
		
		Dictionary<string, object> paramater = new Dictionary<string, object>();
		// The logged amount is the 40-oil constant cast to byte, which matches PLUS_OIL.
		paramater.Add("OilAmount", (byte)OIL_SUPPLY_CAN_SMALL);
		paramater.Add("PaidMoeCoins", paidCoin);
		paramater.Add("FreeMoeCoins", freeCoin);
		EventLog.Log(EventKey, paramater);
		
		UpdateUserData();
	}

	// 補給缶クリック
	public void ClickSupplyCan()
	{
		// Without a prior ClickSupplyCanItemBtn the button does nothing.
		if(m_selCanNo == -1)
		{
			// 補給缶選択前は特に使用しない
			return ;
		}

		GlobalData.UserData user = GlobalData.GetUserData();
		uint plusOil = 0;
		uint maxOil = GlobalData.GetUserOilMax(user.exp);
		int canVal = -1;

		// This maps the button index to a can size in the same way as ClickSupplyCanItemBtn.
		if(m_selCanNo == 3)
		{
			plusOil = OIL_SUPPLY_CAN_MINI;
			canVal = OIL_SUPPLY_CAN_MINI;
		}
		else if(m_selCanNo == 0)
		{
			plusOil = OIL_SUPPLY_CAN_SMALL;
			canVal = OIL_SUPPLY_CAN_SMALL;
		}
		else if(m_selCanNo == 1)
		{
			plusOil = OIL_SUPPLY_CAN_HALF;
			canVal = OIL_SUPPLY_CAN_HALF;
		}
		else if(m_selCanNo == 2)
		{
			plusOil = OIL_SUPPLY_CAN_MAX;
			canVal = OIL_SUPPLY_CAN_MAX;
		}

		// The first item whose value equals the chosen size supplies the id sent to the server. If
		// none matches, canID stays 0.
		ushort canID = 0;
		GlobalData.ItemData[] itemAry = m_oil_supply_can_itemData;
		if(itemAry != null)
		{
			for(int i = 0; i < itemAry.Length; ++i)
			{
				// 数があり、回復缶
				GlobalData.ItemData iTarg = itemAry[i];
					
				if(iTarg.value == canVal)
				{
					canID = iTarg.item_id;
					iTarg.num--;
					break;
				}
			}
		}
		
		// Oil is raised locally before the server confirms the use; PlusOil does not cap it at
		// GetUserOilMax.
		PlusOil(plusOil);
		
		// サーバに送る処理
		StartCoroutine(SendOilRecovUseCan(canID, this.gameObject));

		// Clearing the markers and m_selCanNo means a second click needs a new selection.
		m_miniCanObj.GetChild(1).gameObject.SetActive(false);
		m_40CanObj.GetChild(1).gameObject.SetActive(false);
		m_halfCanObj.GetChild(1).gameObject.SetActive(false);
		m_maxCanObj.GetChild(1).gameObject.SetActive(false);
		m_selCanNo = -1;
		m_recovValue.text = string.Empty;
		
		const string EventKey = "OilAdded";
		
		Dictionary<string, object> paramater = new Dictionary<string, object>();
		paramater.Add("OilAmount", plusOil);
		paramater.Add("PaidMoeCoins", 0);
		paramater.Add("FreeMoeCoins", 0);
		EventLog.Log(EventKey, paramater);
		
		UpdateUserData();
	}
	
	// 補給缶それぞれのボタン処理
	public void ClickSupplyCanItemBtn(int canNo)
	{
		m_selCanNo = canNo;

		// Only the chosen button's marker (child 1) is shown.
		m_miniCanObj.GetChild(1).gameObject.SetActive(canNo == 3);
		m_40CanObj.GetChild(1).gameObject.SetActive(canNo == 0);
		m_halfCanObj.GetChild(1).gameObject.SetActive(canNo == 1);
		m_maxCanObj.GetChild(1).gameObject.SetActive(canNo == 2);
		
		GlobalData.UserData user = GlobalData.GetUserData();
		uint plusOil = 0;

		uint maxOil = GlobalData.GetUserOilMax(user.exp);
		if(canNo == 3)
		{
			plusOil = OIL_SUPPLY_CAN_MINI;
		}
		else if(canNo == 0)
		{
			plusOil = OIL_SUPPLY_CAN_SMALL;
		}
		else if(canNo == 1)
		{
			plusOil= OIL_SUPPLY_CAN_HALF;
		}
		else if(canNo == 2)
		{
			plusOil = OIL_SUPPLY_CAN_MAX;
		}
		
		// Shows the oil this can would add before the player confirms.
		m_recovValue.text = RECOV_CAN + plusOil.ToString();

		UpdateUserData();
	}
	
	// オイル回復と通信中
	private void PlusOil(uint plus)
	{
		GlobalData.UserData user = GlobalData.GetUserData();
		// Adds without any upper bound check.
		GlobalData.UpdateUserOil(user.oil + plus);
	}
	
	IEnumerator SendOilRecov(uint plusOil, GameObject obj)
	{
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		
		// ここからサーバ側に送りつける処理
		GlobalData.UserData user = GlobalData.GetUserData();
		// The current paid coins, free coins and gold are sent along with the oil amount.
		System.Collections.IEnumerator async = ServerData.SendOilRecov( plusOil, user.money, user.money_bonus, user.gold );
		yield return async;
		
		// エラーチェック
		if(ErrorDialogManager.IsReturn())
		{
			// On a server error the wait overlay is closed and the header is not refreshed.
			LoadWaitDlgManager.LoadEnd();
			yield break;
		}
		
		UpdateUserData();

		LoadWaitDlgManager.LoadEnd();
	}
	
	IEnumerator SendOilRecovUseCan(ushort itemID, GameObject obj)
	{
		LoadWaitDlgManager.LoadStart(true, 0.0f);
		
		// ここからサーバ側に送りつける処理
		GlobalData.UserData user = GlobalData.GetUserData();
		System.Collections.IEnumerator async = ServerData.UseItem(itemID);
		yield return async;
		
		// エラーチェック
		if(ErrorDialogManager.IsReturn())
		{
			LoadWaitDlgManager.LoadEnd();
			yield break;
		}

		// The can is deducted from the local inventory only after the server accepts the use, and
		// only when no error was returned.
		GlobalData.UseItem(itemID, 1);
		
		UpdateUserData();

		LoadWaitDlgManager.LoadEnd();
	}
}
