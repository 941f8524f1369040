/*
 * Drives one item slot and the item detail dialogs that reuse the same component. SetData or
 * SetDataCostume fills the slot's texts and icon. ClickItemDetailBtn copies them into either the
 * usable-item dialog or the read-only ItemDetail dialog, both found by scene path, choosing by
 * whether m_itemCanUseFlag reads "true". On the usable path, UseConfirmUseClick branches on item
 * type or id: it changes scene, resets a quest count, or validates and then runs ItemConsumption.
 * ItemConsumption asks the server to use one item, lowers the local count and rebuilds the list
 * through the owning CollectionItemListMng.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// CollectionItemListMngにセットされるスロット、アイテムdetailボタン、次に遷移するためのyesボタン(必要なら)
/// </summary>
public class CollectionItemSlot : MonoBehaviour {
	public CollectionItemListMng m_collectionItemListMng;
	public Image		m_itemIcon;
	public Text			m_itemNameText;
	public Text			m_itemNumText;
	public Text			m_itemNumUsedText;
	public Text			m_itemDataText;
	public Text			m_itemUseText;
	public Text			m_itemCanUseFlag;
	public ushort		m_item_id;
	public ushort		m_item_type;
	public Button		m_DetailBtn;

	public GlobalData.ItemData m_itemData;
	public CollectionItemListMng.CostumeData m_CostumeData;

	/// <summary>
	/// Target scene, stored before the scene-manager checks in UseConfirmUseClick.
	/// </summary>
	private SceneManager.GAME_SCENE     m_iScene;


	// Use this for initialization
	void Start () {
		// Dialog objects copy the values stored on them by ClickItemDetailBtn or
		// UseConfirmUseClick into their named child widgets when they start; objects named
		// DetailBtn and ItemUsedDlg are skipped.
		if (name != "DetailBtn" && name != "ItemUsedDlg") {
			GameObjectEx.Find (this, "ItemIcon").GetComponent<Image> ().sprite = m_itemIcon.sprite;
			GameObjectEx.Find (this, "Name").GetComponent<Text> ().text = m_itemNameText.text;
			GameObjectEx.Find (this, "Num").GetComponent<Text> ().text = m_itemNumText.text;
			GameObjectEx.Find (this, "Data").GetComponent<Text> ().text = m_itemDataText.text;
		}
		if (name == "ItemUse") {
			// The count text must hold an integer, since int.Parse throws otherwise; a count of
			// "3" shows "2" as the amount left after use.
			GameObjectEx.Find (this, "NumUsed").GetComponent<Text> ().text = (int.Parse(m_itemNumText.text) - 1).ToString ();
		}
	}

	// Update is called once per frame
	void Update () {

	}
	/// <summary>
	/// Clears the texts before SetData or SetDataCostume fills them; the list manager calls them in
	/// that order.
	/// </summary>
	public void Init(CollectionItemListMng mng)
	{
		m_collectionItemListMng = mng;
		m_itemData = null;
		m_itemNameText.text = string.Empty;
		m_itemNumText.text = string.Empty;
		m_itemDataText.text = string.Empty;
	}
	public void SetData(GlobalData.ItemData item)
	{
		m_itemData = item;
		m_itemNameText.text = m_itemData.name;
		m_itemNumText.text = m_itemData.num.ToString();
		m_itemDataText.text = m_itemData.data;
		// This string flag decides which dialog ClickItemDetailBtn opens, so it must read exactly
		// "true" for usable items.
		m_itemCanUseFlag.text = m_itemData.CanUseFlag.ToString ();
		m_item_id = m_itemData.item_id;
		m_item_type = (ushort)m_itemData.item_type;
		m_itemIcon.sprite = GlobalData.GetItemIconSprite(item.item_id, true);
	}
	public void SetDataCostume(CollectionItemListMng.CostumeData item)
	{
		m_CostumeData = item;
		m_itemNameText.text = m_CostumeData.costume_name;
		m_itemNumText.text = m_CostumeData.count.ToString();
		m_itemDataText.text = string.Empty;
		// Costume slots are never usable and their detail button is disabled, so m_item_id and
		// m_item_type keep their defaults.
		m_itemCanUseFlag.text = "false";
		m_DetailBtn.interactable = false;
		m_itemIcon.sprite = GlobalData.GetCostumeItemIconSprite();
	}
	public void ClickItemDetailBtn()
	{
		// This is a text comparison, so any value other than "true" falls through to the read-only
		// dialog.
		if (m_itemCanUseFlag.text == "true") 
		{
			GameObject ItemDetailCanUse = GameObject.Find ("Collection/UI/Canvas/ItemDetailCanUse");
			ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemIcon.sprite = m_itemIcon.sprite;
			ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemNameText.text = m_itemNameText.text;
			ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemNumText.text = m_itemNumText.text;
			ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemDataText.text = m_itemDataText.text;
			ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_item_id = m_item_id;
			ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_item_type = m_item_type;
			// The Yes button is reset to enabled and full colour on each open, because an earlier
			// ticket check may have greyed it out.
			GameObject.Find ("Collection/UI/Canvas/ItemDetailCanUse/YesBtn").GetComponent<Button> ().interactable = true;
			GameObject.Find ("Collection/UI/Canvas/ItemDetailCanUse/YesBtn").GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
			// Types 2 and 13 lead to the gacha screen and type 8 to the equipment screen; this
			// message only announces the move, which UseConfirmUseClick performs.
			if (m_item_type == 2 || m_item_type == 13) 
			{
				ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemUseText.text = "ガチャ画面に遷移します。";
			} else if (m_item_type == 8) 
			{
				ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemUseText.text = "装備画面に遷移します。";
			} else 
			{
				// ticket_in_use holds the id of an active 64 or 65 ticket, or 0 when none is
				// active. Choosing the other ticket of the pair while one is active disables Yes:
				// with 64 active, choosing 65 greys the button, while choosing 64 again or any
				// other item keeps it usable.
				if (CollectionData.s_instance.m_collectionDataGroup.ticket_in_use > 0) 
				{
					if ((m_item_id == 64 && CollectionData.s_instance.m_collectionDataGroup.ticket_in_use != 64) || (m_item_id == 65 && CollectionData.s_instance.m_collectionDataGroup.ticket_in_use != 65)) 
					{
						if (CollectionData.s_instance.m_collectionDataGroup.ticket_in_use == 64) 
						{
							ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemUseText.text = "<color=#FF0000FF>「経験値２倍チケット」使用中。</color>";
						} else 
						{
							ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemUseText.text = "<color=#FF0000FF>「経験値３倍チケット」使用中。</color>";
						}
						GameObject.Find ("Collection/UI/Canvas/ItemDetailCanUse/YesBtn").GetComponent<Button> ().interactable = false;
						GameObject.Find ("Collection/UI/Canvas/ItemDetailCanUse/YesBtn").GetComponent<Image> ().color = new Color (0.5f, 0.5f, 0.5f, 1f);
					} else 
					{
						ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemUseText.text = "アイテムを使用します。";
					}
				} else 
				{
					ItemDetailCanUse.GetComponent<CollectionItemSlot> ().m_itemUseText.text = "アイテムを使用します。";
				}
			}
			GameObject.Find ("Collection/UI/Canvas/ItemDetailCanUse").SetActive(true);
		} else 
		{
			GameObject ItemDetail = GameObject.Find ("Collection/UI/Canvas/ItemDetail");
			ItemDetail.GetComponent<ItemDetail> ().SetData(this);
			ItemDetail.GetComponent<ItemDetail> ().m_itemIcon.sprite = m_itemIcon.sprite;
			ItemDetail.GetComponent<ItemDetail> ().m_itemNameText.text = m_itemNameText.text;
			ItemDetail.GetComponent<ItemDetail> ().m_itemNumText.text = m_itemNumText.text;
			ItemDetail.GetComponent<ItemDetail> ().m_itemDataText.text = m_itemDataText.text;	
			GameObject.Find ("Collection/UI/Canvas/ItemDetail").SetActive(true);
		}
	}
	public void ConfirmDlgCloseClick()
	{
		GameObject ItemDetail = GameObject.Find ("Collection/UI/Canvas/ItemDetail");
		ItemDetail.SetActive(false);
	}
	public void UseConfirmDlgCloseClick()
	{
		GameObject.Find ("Collection/UI/Canvas/ItemDetailCanUse").SetActive(false);
	}
	public void UseConfirmUseClick()
	{
		GameObject ItemUsedDlg = GameObject.Find ("Collection/UI/Canvas/ItemUse");
		ItemUsedDlg.GetComponent<CollectionItemSlot> ().m_itemIcon.sprite = m_itemIcon.sprite;
		ItemUsedDlg.GetComponent<CollectionItemSlot> ().m_itemNameText.text = m_itemNameText.text;
		ItemUsedDlg.GetComponent<CollectionItemSlot> ().m_itemNumText.text = m_itemNumText.text;
		// Copies the shown count minus one into the result dialog; the text must be an integer for
		// int.Parse.
		ItemUsedDlg.GetComponent<CollectionItemSlot> ().m_itemNumUsedText.text = (int.Parse (m_itemNumText.text) - 1).ToString ();
		ItemUsedDlg.GetComponent<CollectionItemSlot> ().m_itemDataText.text = m_itemDataText.text;
		ItemUsedDlg.GetComponent<CollectionItemSlot> ().m_item_id = GetComponent<CollectionItemSlot>().m_item_id ;
		ItemUsedDlg.GetComponent<CollectionItemSlot> ().m_itemData = m_itemData;
		// GetComponent<CollectionItemSlot>() returns this object's own slot component, so these
		// checks read this object's m_item_type and m_item_id.
		if (GetComponent<CollectionItemSlot>().m_item_type == 2 ) 
		{
			//ガチャ画面に遷移
			m_iScene = SceneManager.GAME_SCENE.GACHA;
			if (m_iScene == SceneManager.GAME_SCENE.SCENE_MAX) {
				return;
			}
			// Without a scene manager instance, the click does nothing.
			if (!SceneManager.IsCreateInstance()) {
				return;
			}
			AudioMain.CheckFadeOutBgm(m_iScene);

			AudioMain.PlaySE_Generic(0, AudioMain.SE_GENERIC.BTN_CLICK);

			// Types 2 and 13 differ only in the gacha page index set before the scene change, 4
			// versus 5.
			GlobalData.m_GachePageIndex=4;//ガチャ開始画面に遷移し、ガチャチケットの動画再生をしない。
			SceneManager.SetScene(m_iScene, SceneManager.TRANS_EFFECT.LOADING);
		} 
		else if (GetComponent<CollectionItemSlot>().m_item_type == 13) 
		{
			//ガチャ画面に遷移
			m_iScene = SceneManager.GAME_SCENE.GACHA;
			if (m_iScene == SceneManager.GAME_SCENE.SCENE_MAX) {
				return;
			}
			if (!SceneManager.IsCreateInstance()) {
				return;
			}
			AudioMain.CheckFadeOutBgm(m_iScene);

			AudioMain.PlaySE_Generic(0, AudioMain.SE_GENERIC.BTN_CLICK);

			GlobalData.m_GachePageIndex=5;//ガチャ開始画面に遷移し、ガチャチケットの動画再生をしない。
			SceneManager.SetScene(m_iScene, SceneManager.TRANS_EFFECT.LOADING);
		} 
		else if (GetComponent<CollectionItemSlot>().m_item_type == 8) 
		{
			//装備画面に遷移
			m_iScene = SceneManager.GAME_SCENE.EQUIP_ITEM;
			if (m_iScene == SceneManager.GAME_SCENE.SCENE_MAX) {
				return;
			}
			if (!SceneManager.IsCreateInstance()) {
				return;
			}
			AudioMain.CheckFadeOutBgm(m_iScene);

			AudioMain.PlaySE_Generic(0, AudioMain.SE_GENERIC.BTN_CLICK);

			SceneManager.SetScene(m_iScene, SceneManager.TRANS_EFFECT.LOADING);
		}
		else if(GetComponent<CollectionItemSlot>().m_item_type == 12)
		{
			//曜日クエスト回数回復アイテム
			if(CollectionData.s_instance.m_collectionDataGroup.day_of_the_week_count > 0 )
			{
				// The local count is zeroed before the server request starts; the coroutine then
				// deducts the item and rebuilds the list on success.
				CollectionData.s_instance.m_collectionDataGroup.day_of_the_week_count = 0;
				StartCoroutine (SupplementDayOfTheWeekCount());
			}
			else
			{
				StartCoroutine(MessageDlg.ViewMessage("曜日クエストのプレイ制限回数が最大のため使用できません"));
			}
		}
		else if(GetComponent<CollectionItemSlot>().m_item_id == (ushort)GlobalData.Item_ID.USER_UNIT_LIMIT_TICKET)
		{
			//全ボックス解放
			if(GlobalData.GetUserUnitMax() < 900)
			{
				GlobalData.UpdateUnitBoxLv(GlobalData.GetUnitBoxLv() + 1);
				StartCoroutine(ItemConsumption(m_item_id));
			}
			else
			{
				string str = "ユニット所持枠が最大(" + 900.ToString() + ")のため使用できません";
				StartCoroutine(MessageDlg.ViewMessage(str));
			}
		}
		else if(m_item_id == 64 || m_item_id == 65) 
		{
			//経験値２倍,経験値３倍チケット
			CollectionData.s_instance.m_collectionDataGroup.ticket_in_use = m_item_id;
			if (GetComponent<CollectionItemSlot>().m_item_type == 14) 
			{
				// Type 14 items are refused when stamina is already 5 or more; otherwise stamina
				// is set straight to 5 before the item is consumed.
				if (CollectionData.s_instance.m_collectionDataGroup.stamina >= 5) {
					StartCoroutine (MessageDlg.ViewMessage ("対人戦回数が最大のため使用できません"));
					return;
				} else {
					CollectionData.s_instance.m_collectionDataGroup.stamina = 5;
				}
			}

			if (GetComponent<CollectionItemSlot> ().m_item_type == 1) {
				//オイルアイテム
				GlobalData.UserData userData = GlobalData.GetUserData ();
				uint oilMax = GlobalData.GetUserOilMax (userData.exp);
				// Type 1 items are refused when oil is already at or above the maximum derived
				// from the user's experience.
				if (oilMax <= userData.oil) {
					StartCoroutine (MessageDlg.ViewMessage ("オイルは満タンです"));
					return;
				}
			}
			GameObject itemListMng = GameObject.Find ("Collection/UI/Canvas/ItemListUI");
			// The list is rebuilt here once before consumption, and ItemConsumption rebuilds it
			// again after the server confirms.
			itemListMng.GetComponent<CollectionItemListMng> ().OpenUI ();
			StartCoroutine(ItemConsumption(m_item_id));
		} else {
			if (GetComponent<CollectionItemSlot>().m_item_type == 14) 
			{
				if (CollectionData.s_instance.m_collectionDataGroup.stamina >= 5) {
					StartCoroutine (MessageDlg.ViewMessage ("対人戦回数が最大のため使用できません"));
					return;
				} else {
					CollectionData.s_instance.m_collectionDataGroup.stamina = 5;
				}
			}

			if (GetComponent<CollectionItemSlot> ().m_item_type == 1) {
				//オイルアイテム
				GlobalData.UserData userData = GlobalData.GetUserData ();
				uint oilMax = GlobalData.GetUserOilMax (userData.exp);
				if (oilMax <= userData.oil) {
					StartCoroutine (MessageDlg.ViewMessage ("オイルは満タンです"));
					return;
				}
			}
			GameObject itemListMng = GameObject.Find ("Collection/UI/Canvas/ItemListUI");
			itemListMng.GetComponent<CollectionItemListMng> ().OpenUI ();
			StartCoroutine(ItemConsumption(m_item_id));
		}
	}

	/// <summary>
	/// アイテム消費
	/// </summary>
	/// <param name="item_id">Item identifier.</param>
	public IEnumerator ItemConsumption(ushort item_id)
	{
		LoadWaitDlgManager.LoadStart(true,0.5f);

		IEnumerator	async = ServerData.ItemUse(item_id);
		yield return async;

		// Any result other than ServerStatuses.Success ends the coroutine without touching the
		// local count, so the item stays in the list.
		if ( !(async.Current is ExercisesData.ServerStatuses) || (ExercisesData.ServerStatuses)async.Current != ExercisesData.ServerStatuses.Success ) {
			LoadWaitDlgManager.LoadEnd();
			yield break;
		}

		// The local count drops by one only after the server accepts. The list is then rebuilt
		// from it, and this object is hidden.
		GlobalData.UseItem(item_id,(uint)1);
		LoadWaitDlgManager.LoadEnd();
		m_collectionItemListMng.ItemUseMessage();
		m_collectionItemListMng.OpenUI ();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 曜日クエスト回数補充
	/// </summary>
	public IEnumerator SupplementDayOfTheWeekCount()
	{
		LoadWaitDlgManager.LoadStart(true,0.5f);

		IEnumerator	async = ServerData.SendResetDayOfTheWeekCountTicket();
		yield return async;

		LoadWaitDlgManager.LoadEnd();
		// On an error return, no item is deducted and this object stays active.
		if ( ErrorDialogManager.IsReturn() ) {
			LoadWaitDlgManager.LoadEnd();
			yield break;
		}

		// Only a boolean true reply deducts item 37 locally and rebuilds the list; any other reply
		// still hides this object.
		if( async.Current != null && async.Current is bool && (bool)async.Current == true ){
			GlobalData.UseItem(37, (uint)1);
			m_collectionItemListMng.ItemUseMessage();
			m_collectionItemListMng.OpenUI ();
		}
		gameObject.SetActive(false);
	}
	public void ItemUseDlgUseClick()
	{
		// Records ticket 64 or 65 as in use before consumption, so the detail dialog can grey out
		// the other ticket.
		if (m_item_id == 64 || m_item_id == 65) 
		{
			CollectionData.s_instance.m_collectionDataGroup.ticket_in_use = m_item_id;
		}
		// Needs m_itemData to be set, since the id comes from it rather than from m_item_id.
		StartCoroutine(ItemConsumption(m_itemData.item_id));
	}
}
