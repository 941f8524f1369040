/*
 * Lists the player's items on the collection home screen under one of three tabs. Each of the
 * three click handlers sets exactly one of ExpendableFlag, ReinforcementFlag and CostumeFlag,
 * toggles which buttons can be pressed and rebuilds the slots through OpenUI. The item tabs read
 * GlobalData.GetItemListData, while the costume tab reads CostumeDataList, which Start requests
 * from the server in a coroutine. Each slot is a CollectionItemSlot that receives this manager,
 * and slots call back into ItemUseMessage and OpenUI after an item is used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 図鑑ホーム画面で持っているアイテムを一覧表示するスクリプト
/// </summary>
public class CollectionItemListMng : MonoBehaviour {

	public CollectionData		m_collectionData;
	public CollectionMain		m_collectionMain;
	public GameObject			m_itemSlotParent;
	public GameObject			m_itemSlot;
	public GameObject			m_itemUseDlg;
	public Button				ExpendableBtn=null;
	public Button				ReinforcementBtn=null;
	public Button				CostumeBtn = null;
	public bool                 ExpendableFlag = false;
	public bool                 ReinforcementFlag = false;
	public bool                 CostumeFlag = false;
	public VipLevelDescriptionDataList m_VipLevelDescriptionDataList;

	/// <summary>
	/// Costume entry as returned by the server request; the costume tab shows its name and count.
	/// </summary>
	public class CostumeData
	{
		public uint costume_id;
		public string costume_name;
		public uint count;
	}
	/// <summary>
	/// Stays null until GetPlayerCostumeInfo completes, or if that request ends on an error; while
	/// it is null, OpenUI shows no costume slots.
	/// </summary>
	public List< CostumeData > CostumeDataList=null;

	public struct VipLevelDescriptionData
	{
		public uint VipLevel;
		public string First;
		public string FirstBonus;
		public string Daily;
	}

	public struct VipLevelDescriptionDataList
	{
		public VipLevelDescriptionData[] VipLevelDescription;
	}


	// Use this for initialization
	void Start () {
		// The costume request runs in the background while the consumables tab is shown at once,
		// so an early switch to the costume tab can find the list still null.
		StartCoroutine(GetPlayerCostumeInfo());
		ClickExpendableBtn ();
	}
	
	// Update is called once per frame
	void Update () {

	}
	public void Init()
	{
		for (int i = 0; i < m_itemSlotParent.transform.childCount; ++i) {
			GameObject otemSlot = GameObjectEx.GetChild(m_itemSlotParent, i);
			Destroy(otemSlot);
		}
		m_itemUseDlg.SetActive(false);
	}
	private IEnumerator GetPlayerCostumeInfo()
	{
		IEnumerator	async = ServerData.GetPlayerCostumeInfo();
		yield return async;
		if ( ErrorDialogManager.IsReturn() ) {
			yield break;
		}
		// Any result that is not a costume list becomes an empty list, so the costume tab then
		// shows nothing instead of staying unloaded.
		if (async.Current is List< CostumeData >) 
		{
			CostumeDataList=(List< CostumeData >)async.Current;
		}
		else
		{
			CostumeDataList= new List< CostumeData >();
		}
		yield return null;
	}

	public void OpenUI()
	{
		m_itemUseDlg.SetActive(false);
		// 既存のスロットを破棄
		for (int i = 0; i < m_itemSlotParent.transform.childCount; ++i) {
			GameObject otemSlot = GameObjectEx.GetChild(m_itemSlotParent, i);
			Destroy(otemSlot);
		}

		// アイテムスロットの生成
		List< GlobalData.ItemData > itemListData = GlobalData.GetItemListData();
		if (ExpendableFlag == true) 
		{
			for (int i = 0; i < itemListData.Count; ++i) 
			{
				// Consumables tab: every type except the six excluded here, and only with a
				// positive count.
				if ((itemListData [i].item_type != GlobalData.ITEM_TYPE.ANALIZE) 
					&& (itemListData [i].item_type != GlobalData.ITEM_TYPE.MATERIAL) 
					&& (itemListData [i].item_type != GlobalData.ITEM_TYPE.EXP) 
					&& (itemListData [i].item_type != GlobalData.ITEM_TYPE.LIMIT_BREAK) 
					&& (itemListData [i].item_type != GlobalData.ITEM_TYPE.UNIT_PARTS_10) 
					&& (itemListData [i].item_type != GlobalData.ITEM_TYPE.ITEM_PARTS_10)) 
				{
					if (itemListData [i].num > 0) 
					{
						GameObject itemSlot = Instantiate (m_itemSlot) as GameObject;
						// Type 0 items are marked unusable. The string flag is copied into the
						// slot and compared as the text "true" when the detail button is pressed.
						if (itemListData [i].item_type == 0)
						{
							itemListData [i].CanUseFlag = "false";
						} else 
						{
							itemListData [i].CanUseFlag = "true";
						}
						itemSlot.GetComponent<CollectionItemSlot> ().Init (this);
						itemSlot.GetComponent<CollectionItemSlot> ().SetData (itemListData [i]);

						itemSlot.SetParent (m_itemSlotParent);
					}
				}
			}
		}
		if (ReinforcementFlag == true) 
		{
			for (int i = 0; i < itemListData.Count; ++i) 
			{
				if ((itemListData [i].item_type != GlobalData.ITEM_TYPE.ANALIZE) && (itemListData [i].item_type != GlobalData.ITEM_TYPE.UNIT_PARTS_10) && (itemListData [i].item_type != GlobalData.ITEM_TYPE.ITEM_PARTS_10)) 
				{
					// The reinforcement tab shows only material, experience and limit-break items
					// held in a positive count. All of them are marked unusable, so their detail
					// opens the read-only dialog.
					if ((itemListData [i].item_type == GlobalData.ITEM_TYPE.MATERIAL) || (itemListData [i].item_type == GlobalData.ITEM_TYPE.EXP) || (itemListData [i].item_type == GlobalData.ITEM_TYPE.LIMIT_BREAK))
					{
						if (itemListData [i].num > 0)
						{
							GameObject itemSlot = Instantiate (m_itemSlot) as GameObject;
							itemListData [i].CanUseFlag = "false";
							itemSlot.GetComponent<CollectionItemSlot> ().Init (this);
							itemSlot.GetComponent<CollectionItemSlot> ().SetData (itemListData [i]);

							itemSlot.SetParent (m_itemSlotParent);
						}
					}
				}
			}
		}
		// Costume slots are added for every entry, with no count check, unlike item slots.
		if (CostumeFlag == true && CostumeDataList != null) 
		{
			for (int i = 0; i < CostumeDataList.Count; ++i) 
			{
					GameObject itemSlot = Instantiate (m_itemSlot) as GameObject;
					itemSlot.GetComponent<CollectionItemSlot> ().Init (this);
					itemSlot.GetComponent<CollectionItemSlot> ().SetDataCostume (CostumeDataList [i]);

					itemSlot.SetParent (m_itemSlotParent);
			}
		}
	}
	public void CloseUI()
	{
		for (int i = 0; i < m_itemSlotParent.transform.childCount; ++i) {
			GameObject otemSlot = GameObjectEx.GetChild(m_itemSlotParent, i);
			Destroy(otemSlot);
		}
		m_itemUseDlg.SetActive(false);
	}

	public void OpenUseDlg()
	{
		m_itemUseDlg.SetActive(true);
	}

	public void CloseUseDlg()
	{
		m_itemUseDlg.SetActive(false);
	}
	public void ClickExpendableBtn()
	{
		ExpendableFlag = true;
		ReinforcementFlag = false;
		CostumeFlag = false;
		// The active tab's button is disabled so it cannot be pressed again, and the other two are
		// re-enabled.
		ExpendableBtn.interactable = false;
		ReinforcementBtn.interactable = true;
		CostumeBtn.interactable = true;
		OpenUI ();
	}
	public void ClickReinforcementBtn()
	{
		ExpendableFlag = false;
		ReinforcementFlag = true;
		CostumeFlag = false;
		ExpendableBtn.interactable = true;
		ReinforcementBtn.interactable = false;
		CostumeBtn.interactable = true;
		OpenUI ();
	}
	public void ClickCostumeBtn()
	{
		ExpendableFlag = false;
		ReinforcementFlag = false;
		CostumeFlag = true;
		ExpendableBtn.interactable = true;
		ReinforcementBtn.interactable = true;
		CostumeBtn.interactable = false;
		OpenUI ();
	}

	public void ItemUseMessage()
	{
		StartCoroutine(MessageDlg.ViewMessage("アイテムを使用しました。"));
	}
}
