/*
 * Fills a gold-purchase confirmation: the price goes into a highlighted message, and the user's
 * gold is shown before and after subtracting it, with thousands separators from the "#,0" format.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseSubDlgShopGold : MonoBehaviour
{
    public Text m_priceText;

    public Text m_preGold;
    public Text m_postGold;

	void Start()
	{
    }

	void Update()
	{
	}

    public void SetData(ShopData.ShopItemData data)
    {
        m_priceText.text = "ゴールドを<color=#FF60E0FF>" + data.price.ToString("#,0") + "</color>使用して\nアイテムを購入します。";
           
        m_preGold.text = GlobalData.GetUserData().gold.ToString("#,0");
        m_postGold.text = (GlobalData.GetUserData().gold - data.price).ToString("#,0");
    }
}
