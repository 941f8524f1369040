/*
 * Detail dialog for one shop item: OpenNormalDlg stores the item, the purchase button asks
 * ShopMain to buy it by shop_id, and the return button closes the dialog through ShopMain.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopDataDlg : MonoBehaviour {
	public ShopMain m_shopMain;
	public ShopData.ShopItemData m_itemData;

	public Text m_itemName;
	public Image m_itemIcon;
	public Image m_itemFrame;
	public Image m_itemNum1;
	public Image m_itemNum10;

	public Image m_costIcon;
	public Text m_price;

	public Button m_purchaseBtn;


	void Start () {
	}
	
	void Update () {
	}
	
	public void OpenNormalDlg( ShopData.ShopItemData data ) {
		m_itemData = data;
	}

	public void ClickPurchaseBtn() {
		m_shopMain.ItemPurchase( m_itemData.shop_id );
	}

	public void ClickReturnBtn() {
		m_shopMain.CloseShopDataDlg();
	}
}
