/*
 * Fills a coin-purchase confirmation with paid coins, bonus coins and their total, before and
 * after the price is taken, according to the item's cost type.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseSubDlgShopMoecoin : MonoBehaviour
{
    public Text m_priceText;
    public Text m_cautionText;               //"このアイテムは萌えコイン（無償）から消費し購入することができます。"

    public Text m_preMoney;
    public Text m_postMoney;

    public Text m_preMoneyBonus;
    public Text m_postMoneyBonus;

    public Text m_preMoneyTotal;
    public Text m_postMoneyTotal;

	void Start()
	{
    }

	void Update()
	{
	}

    public void SetData(ShopData.ShopItemData data)
    {
        m_priceText.text = "萌えコイン" + data.price.ToString("#,0") + "を消費してアイテムを購入します。";

        // The total rows always subtract the full price from paid plus bonus, whatever the cost
        // type.
        m_preMoneyTotal.text = (GlobalData.GetUserData().money + GlobalData.GetUserData().money_bonus).ToString("#,0");
        m_postMoneyTotal.text = (GlobalData.GetUserData().money + GlobalData.GetUserData().money_bonus - data.price).ToString("#,0");
        // For MONEY the bonus balance is spent first. If it covers the price, only bonus falls and
        // paid stays. Otherwise bonus drops to zero and paid loses the remainder. Example: paid
        // 500, bonus 100, price 300 gives bonus 0 and paid 500 − (300 − 100) = 300, shown in
        // yellow.
        if (data.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY)
        {
            m_cautionText.text = "このアイテムは萌えコイン（無償）から消費し購入することができます。";
            if (data.price <= GlobalData.GetUserData().money_bonus)
            {
                m_preMoneyBonus.text = GlobalData.GetUserData().money_bonus.ToString("#,0");
                m_postMoneyBonus.text = "<color=#FFFF00FF>" + (GlobalData.GetUserData().money_bonus - data.price).ToString("#,0") + "</color>";
                m_preMoney.text = GlobalData.GetUserData().money.ToString("#,0");
                m_postMoney.text = (GlobalData.GetUserData().money).ToString("#,0");
            }
            else 
            {
                m_preMoneyBonus.text = GlobalData.GetUserData().money_bonus.ToString("#,0");
                // A bonus that was already zero is shown without yellow, since it does not change.
                if(GlobalData.GetUserData().money_bonus == 0)
                {
                    m_postMoneyBonus.text = 0.ToString("#,0");
                }
                else 
                {
                    m_postMoneyBonus.text = "<color=#FFFF00FF>" + (0).ToString("#,0")+"</color>";
                }
                m_preMoney.text = GlobalData.GetUserData().money.ToString("#,0");
                m_postMoney.text = "<color=#FFFF00FF>" + (GlobalData.GetUserData().money - (data.price - GlobalData.GetUserData().money_bonus)).ToString("#,0") + "</color>";
            } 
        }
        else if (data.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY_LIMIT)
        {
            // MONEY_LIMIT takes the whole price from paid coins and marks the bonus row as
            // unusable. Any other cost type leaves the caution and per-balance rows unchanged.
            m_cautionText.text = "このアイテムは萌えコイン（有償）でしか購入できません。";
            m_preMoney.text = GlobalData.GetUserData().money.ToString("#,0");
            m_postMoney.text = "<color=#FFFF00FF>" + (GlobalData.GetUserData().money - data.price).ToString("#,0") + "</color>";

            m_preMoneyBonus.text = GlobalData.GetUserData().money_bonus.ToString("#,0");
            m_postMoneyBonus.text = "<color=#ff0000>使用不可</color>";
        }
    }
}
