/*
 * Loads and keeps the shop's data for the shop scene. LoadDataUpdate makes sure GlobalData exists,
 * fetches the item list, registers a slot image entry per shop_id and loads missing icons, then
 * starts fetching the Purachina count in the background. SendItemPurchase sends a purchase,
 * replaces the item list with the reply, updates the player's currencies and items, and reopens
 * the shop dialog. Icons are cached per shop_id in m_shopSlotImg, which other code reads through
 * GetShopSlotImg.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ShopData : SceneDataBase {
	public ShopMain m_shopMain;
	public ShopDataGroup m_shopData;
	private List<ShopSlotImg> m_shopSlotImg;
	/// <summary>
	/// Shared count of owned Purachina, set by LoadPurachinaPossession and read by PurachinaSlot
	/// when a slot is clicked.
	/// </summary>
	public static int PurachinaPossession;

	/// <summary>
	/// Cost types for shop items. SetShopTab filters the visible slots by these values, and NONE
	/// leaves visibility as it is.
	/// </summary>
	public enum SHOP_COST_TYPE_NORMAL {
		NONE			= 0,
		MONEY			= 1,
		GOLD			= 2,
		IRON			= 3,
		MONEY_LIMIT		= 4,
		PURACHINA       = 5,

	}

	public struct ShopServerReply {
		public uint money;
		public uint money_bonus;
		public uint gold;
		public uint iron;

		public ShopItemData[] item_data;

		public GlobalData.ItemData[] item;
	}

	public struct ShopDataGroup {
		public uint update_money;
		public ShopItemData[] item;
	}

	public struct ShopItemData {
		public SHOP_COST_TYPE_NORMAL cost;

		public uint price;
		public ulong shop_id;
		public string name;
		public string info;

		public uint item_id0;
		public uint item_num0;
		public uint item_id1;
		public uint item_num1;
		public uint item_id2;
		public uint item_num2;
		public uint item_id3;
		public uint item_num3;
		public uint item_id4;
		public uint item_num4;
		public uint item_id5;
		public uint item_num5;

		public bool sale;

	}

	public struct ShopUpdateReply {
		public uint money;
		public uint money_bonus;

		public ShopItemData[] item;
	}

	public class ShopSlotImg {
		public ulong shop_id;
		public Sprite icon;
	}


	/// <summary>
	/// Set by the first instance to run Start; later instances leave it unchanged.
	/// </summary>
	public static ShopData s_instance;

	void Start () {

		if( s_instance == null ) {
			s_instance = this;
		}
	}
	
	public override IEnumerator LoadDataUpdate()
	{
		// The list is recreated on each load, so icons cached earlier are dropped and loaded
		// again.
		m_shopSlotImg = new List<ShopSlotImg>();

		SetState( STATE.NONE );

		// When the scene starts without GlobalData, one is created under this object and its data
		// is loaded before any server call.
		if( GlobalData.IsInstance() == false ) {
			GameObject globalData = new GameObject();
			globalData.AddComponent<GlobalData>();
			globalData.SetParent( transform.gameObject, false );

			while( GlobalData.IsInstance() == false ) {
				yield return null;
			}

			yield return GlobalData.LoadGlobalData();
		}

		IEnumerator async = ServerData.GetShopData();
		yield return async;
		if( ErrorDialogManager.IsReturn() == true ) {
			LoadStop();
			yield break;
		}
		if( async.Current is ShopDataGroup ) {
			m_shopData = ( ShopDataGroup )async.Current;

			if( m_shopData.item != null ) {
				for( int i = 0; i < m_shopData.item.Length; i++ ) {
					UpdateShopSlotImg( m_shopData.item[ i ].shop_id );
				}

				yield return LoadShopSlotImg();
			}
		}
		// The Purachina count is fetched in parallel, and LOADING is set without waiting for it.
		StartCoroutine(LoadPurachinaPossession());
		SetState( STATE.LOADING );
	}

	public IEnumerator SendItemPurchase( ulong shopId ) {
		string itemName = string.Empty;
		Sprite icon = null;
		int count = 0;
		// The name and icon are captured before the request, because the reply replaces the item
		// list. count becomes 1 only when shopId matches a listed item.
		for( int i = 0; i < m_shopData.item.Length; i++ ) {
			if( m_shopData.item[ i ].shop_id == shopId ) {
				itemName = m_shopData.item[ i ].name;

				ShopSlotImg slotData = GetShopSlotImg( shopId );
				icon = slotData.icon;
				count = 1;
			}
		}

		LoadWaitDlgManager.LoadStart( true, 0.5f );
		IEnumerator async = ServerData.SendItemPurchase( shopId );
		yield return async;
		if( ErrorDialogManager.IsReturn() == true ) {
			LoadStop();
			yield break;
		}
		if( async.Current is ShopServerReply ) {
			ShopServerReply data = ( ShopServerReply )async.Current;
			// The reply's item list replaces the old one. New shop_ids get empty image entries,
			// and only entries that have no icon are loaded.
			m_shopData.item = data.item_data;

			if( m_shopData.item != null ) {
				for( int i = 0; i < m_shopData.item.Length; i++ ) {
					UpdateShopSlotImg( m_shopData.item[ i ].shop_id );
				}

				yield return LoadShopSlotImg();
			}

			GlobalData.UpdateUserMoney( data.money );
			GlobalData.UpdateUserMoneyBonus( data.money_bonus );
			GlobalData.UpdateUserGold( data.gold );
			GlobalData.UpdateUserIron( data.iron );

			if( data.item != null ) {
				for( int i = 0; i < data.item.Length; i++ ) {
					//アイテム取得
					GlobalData.UpdateItemData( data.item[ i ] );
				}
			}

		}

		// PurchaseReflection reopens the shop dialog with the new list before the completion
		// dialog opens.
		m_shopMain.PurchaseReflection();
		LoadWaitDlgManager.LoadEnd();
		IAPButtonManager.OpenShopCompleteDlg( shopId, icon, itemName, count );
	}

	public void UpdateShopSlotImg( ulong shopId ) {
		
		// Does nothing before LoadDataUpdate has created the list. An existing shop_id is never
		// added twice, and entries are never removed here.
		if( m_shopSlotImg == null ) {
			return;
		}

		bool isNew = true;
		for( int i = 0; i < m_shopSlotImg.Count; i++ ) {
			if( m_shopSlotImg[ i ].shop_id == shopId ) {
				isNew = false;
				break;
			}
		}
		if( isNew == true ) {
			ShopSlotImg value = new ShopSlotImg();
			value.shop_id = shopId;
			value.icon = null;
			m_shopSlotImg.Add( value );
		}
	}



	private IEnumerator LoadShopSlotImg() {
		yield return null;

		IEnumerator ieIcon = null;
		// Entries that already have an icon are skipped, and each load is waited on before the
		// next one starts, so icons load one at a time.
		for( int i = 0; i < m_shopSlotImg.Count; i++ ) {
			ieIcon = null;

			if( m_shopSlotImg[ i ].icon != null ) {
				continue;
			}

			if( m_shopSlotImg[ i ].icon == null ) {
				ieIcon = LoadIcon( m_shopSlotImg[ i ] );
				StartCoroutine( ieIcon );
			}

			while( ieIcon != null ) {
				if( ieIcon != null ) {
					if( !ieIcon.MoveNext() ) {
						ieIcon = null;
					}
				}
				yield return null;
			}
		}
	}
		
	private IEnumerator LoadIcon( ShopSlotImg value ) {
		ResourceManager res_icon = new ResourceManager();
		// If the load cannot start, the icon stays null and a later LoadShopSlotImg tries again.
		if( !res_icon.LoadResourceAsync( "shop_item", value.shop_id.ToString(), null, true ) ) {
			yield break;
		}

		while( res_icon.IsLoading() ) yield return null;

		byte[] bytes = res_icon.UpdateResource();

		if( bytes != null ) {
			// LoadImage resizes the 1x1 texture to the decoded image. The sprite covers the whole
			// texture, with its pivot at the bottom-left corner.
			Texture2D texture = new Texture2D( 1, 1 );
			texture.LoadImage( bytes );
			value.icon = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
		}

		res_icon.Finalization();
		res_icon = null;
	}

	/// <summary>
	/// Linear search by shop_id; returns null when no entry exists.
	/// </summary>
	public ShopSlotImg GetShopSlotImg( ulong shopId ) {
		for( int i = 0; i < m_shopSlotImg.Count; i++ ) {
			if( m_shopSlotImg[ i ].shop_id == shopId ) {
				return m_shopSlotImg[ i ];
			}
		}

		return null;
	}

	private IEnumerator LoadPurachinaPossession() {
		LoadWaitDlgManager.LoadStart(true, 0.5f);

		IEnumerator async = ServerData.LoadPurachinaPossession();
		yield return async;
		if (ErrorDialogManager.IsReturn() == true)
		{
			LoadStop();
			yield break;
		}
		JSONNode data = (JSONNode)async.Current;

		// The reply is read as a bare integer node, and this stored count is what PurachinaSlot
		// compares with an item's price.
		PurachinaPossession = data.AsInt;

		LoadWaitDlgManager.LoadEnd();
	}
}
