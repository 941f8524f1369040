/*
 * One buyable item in the shop list. Init supplies the ShopMain and IAPButtonManager. SetData, or
 * RefreshData, which replays the stored item, updates the button, ribbons, sold-out mark and icon.
 * ClickPurchaseBtn compares the price with the user's balance in the item's currency. An
 * affordable item goes to the IAP manager's purchase dialog; otherwise ConfirmDlgWait shows a
 * shortage dialog and refreshes the shop list when it ends.
 */
using Battle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ショップスロット
/// </summary>
public class ShopSlot : MonoBehaviour
{
	/// <summary>
	/// Assigned only in SetData, and the cost and price checks in ClickPurchaseBtn read it, so
	/// SetData must run before any click.
	/// </summary>
	private ShopData.ShopItemData m_itemData; // ショップアイテムデータ.
	private ShopMain m_shopMain; // ショップメイン.
	private IAPButtonManager m_iapButtonManager;	// パーチェスダイアログ表示用
	public Image m_shopIcon; // アイコンテクスチャ.
	public Image m_shopInfo; // 商品情報テクスチャ.
	public Button m_purchaseBtn; // 購入可能ボタン.
	public GameObject m_goldCostObj;
	public GameObject m_moneyCostObj;
	public GameObject m_onceObj;
	public GameObject m_specialObj;
	public Image m_itemName;
	public Sprite[] m_goldNumberSprite; // ゴールド数字画像.
	public Sprite[] m_moneyNumberSprite; // お金画像.

	public GameObject m_soldOutObj; // 売り切れ画像.

	public GameObject m_RibbonDaily1Obj;    // デイリーと１日認証リボン
	public GameObject m_RibbonDaily2Obj;    // 1日認証リボン
	public GameObject m_RibbonWeekly1Obj;    // 週認証リボン
 
    /// <summary>
    /// 通常購入種別
    /// </summary>
    /// <returns></returns>
    public ShopData.SHOP_COST_TYPE_NORMAL GetCostNormal()
    {
        return m_itemData.cost;
    }
	public ShopData.SHOP_COST_TYPE_NORMAL GetCostType()
    {
        return m_itemData.cost;
    }
    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init( ShopMain main, IAPButtonManager iapMng )
	{
		m_shopMain = main;
		m_iapButtonManager = iapMng;
	}

    /// <summary>
    /// Runs SetData again with the stored item, redrawing the slot without new data.
    /// </summary>
    public void RefreshData()
    {
       SetData(m_itemData);
    }

	/// <summary>
	/// データを設定.
	/// </summary>
	/// <param name="data">データ</param>
	public void SetData(ShopData.ShopItemData data)
	{
		// データ代入.
		m_itemData = data;

        GlobalData.UserData userData = GlobalData.GetUserData();

        // 購入ボタンの設定
        if (data.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY)
        {
            m_purchaseBtn.interactable = true;
        }
        else if (data.cost == ShopData.SHOP_COST_TYPE_NORMAL.GOLD)
        {
            m_purchaseBtn.interactable = true;
        }
        else if (data.cost == ShopData.SHOP_COST_TYPE_NORMAL.IRON)
        {
            m_purchaseBtn.interactable = true;
        }
        else if (data.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY_LIMIT)
        {
            m_purchaseBtn.interactable = true;
        }
        else
        {
            m_purchaseBtn.interactable = false;
        }

		// An enabled button is then limited by data.sale, so an item not on sale is never
		// clickable and shows the sold-out image below.
		if (m_purchaseBtn.interactable)
		{
			m_purchaseBtn.interactable = data.sale;
		}

        // 購入リボンの装飾
        ulong _shop_id = m_itemData.shop_id;
        // Ribbons depend on the offset from 20. Ids 20, 21 and 28 (offsets 0, 1, 8) turn on the
        // daily ribbon, and ids 22 to 25 the weekly ribbon. Ids 26 and 27, and any id outside 20
        // to 28, hide all three.
        if (20 <= _shop_id && _shop_id <= 28)
        {
            switch (_shop_id - 20)
            {
                case 0:
                case 1:
                case 8:
                    m_RibbonDaily1Obj.SetActive(true);
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
					m_RibbonWeekly1Obj.SetActive(true);
					break;
                default:
					m_RibbonDaily1Obj.SetActive(false);
					m_RibbonDaily2Obj.SetActive(false);
					m_RibbonWeekly1Obj.SetActive(false);
					break;
            }
        }
		else
		{
			m_RibbonDaily1Obj.SetActive(false);
			m_RibbonDaily2Obj.SetActive(false);
			m_RibbonWeekly1Obj.SetActive(false);
		}

        // 売り切れ画像.
        m_soldOutObj.SetActive(data.sale == false);

		// IDからスロットの画像を取得します.
		ShopData.ShopSlotImg img = ShopMain.s_instance.m_shopData.GetShopSlotImg(data.shop_id);
		// The icon is applied only when ShopData has an image for this id; otherwise both images
		// keep their earlier sprite.
		if (img != null)
		{
			m_shopIcon.sprite = img.icon;
			this.GetComponent<Image>().sprite = img.icon;
		}
	}

	/// <summary>
	/// クリック処理.
	/// </summary>
	public void ClickPurchaseBtn()
	{
		bool buyFlag = true;
		// The shop list is disabled before any dialog opens; ConfirmDlgWait calls RefreshShopList
		// when its dialog ends.
		IAPButtonManager.DisableShopList();

		if (m_itemData.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY)
		{
			// Ordinary coin purchases may also spend bonus coins. With money 80, money_bonus 30
			// and price 100, 100 <= 110, so the purchase goes ahead.
			buyFlag = m_itemData.price <= (GlobalData.GetUserData().money + GlobalData.GetUserData().money_bonus);
		}
        else if (m_itemData.cost == ShopData.SHOP_COST_TYPE_NORMAL.GOLD)
		{
			buyFlag = m_itemData.price <= (GlobalData.GetUserData().gold);
		}
        else if (m_itemData.cost == ShopData.SHOP_COST_TYPE_NORMAL.IRON)
        {
            buyFlag = m_itemData.price <= (GlobalData.GetUserData().iron);
        }
        else if (m_itemData.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY_LIMIT)
        {
            // The limited-coin type counts only money, without money_bonus. Cost types not listed
            // here leave buyFlag true.
            buyFlag = m_itemData.price <= (GlobalData.GetUserData().money);
        }

        if (buyFlag == true)
			StartCoroutine(m_iapButtonManager.ShopPurchaseDlgWait(m_itemData, m_shopMain));
		else 
         StartCoroutine( ConfirmDlgWait() );
	}

    /// <summary>
    /// Waits until the shortage dialog is confirmed or cancelled. Confirming also closes the shop
    /// dialog, while cancelling closes only the confirmation. For IRON a check-only dialog is shown
    /// and closed whatever the answer.
    /// </summary>
    private IEnumerator ConfirmDlgWait()
    {
        if (m_itemData.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY)
        {
            ConfirmationDlg.OpenConfirmationDlg("萌えコインが不足しています。\n購入しますか？");

            while (!ConfirmationDlg.IsComplete &&
                   !ConfirmationDlg.IsCancel)
            {
                yield return null;
            }

            if (ConfirmationDlg.IsComplete)
            {
                // 確認ダイアログを閉じる
                ConfirmationDlg.CloseConfirmationDlg();
                // ショップダイアログを閉じる
                IAPButtonManager.CloseShopDlg();
            }
            else if (ConfirmationDlg.IsCancel)
            {
                // キャンセルしたら確認ダイアログを閉じる
                ConfirmationDlg.CloseConfirmationDlg();
            }
        }
        else if (m_itemData.cost == ShopData.SHOP_COST_TYPE_NORMAL.GOLD)
        {
            ConfirmationDlg.OpenConfirmationDlg("ゴールドが不足しています。\n購入しますか？");

            while (!ConfirmationDlg.IsComplete &&
                   !ConfirmationDlg.IsCancel)
            {
                yield return null;
            }

            if (ConfirmationDlg.IsComplete)
            {
                // ショップダイアログを閉じる
                ConfirmationDlg.CloseConfirmationDlg();
                IAPButtonManager.CloseShopDlg();
            }
            else if (ConfirmationDlg.IsCancel)
            {
                // キャンセルしたら確認ダイアログを閉じる
                ConfirmationDlg.CloseConfirmationDlg();
            }
        }
        else if (m_itemData.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY_LIMIT)
        {
            ConfirmationDlg.OpenConfirmationDlg("萌えコイン（有償）が不足しています。\n購入しますか？");

            while (!ConfirmationDlg.IsComplete &&
                   !ConfirmationDlg.IsCancel)
            {
                yield return null;
            }

            if (ConfirmationDlg.IsComplete)
            {
                ConfirmationDlg.CloseConfirmationDlg();
                IAPButtonManager.CloseShopDlg();
            }
            else if (ConfirmationDlg.IsCancel)
            {
                // キャンセルしたら確認ダイアログを閉じる.
                ConfirmationDlg.CloseConfirmationDlg();
            }
        }
        else if (m_itemData.cost == ShopData.SHOP_COST_TYPE_NORMAL.IRON)
        {
            ConfirmationDlg.OpenConfirmationCheckDlg("萌えポイントが不足しています。");

            while (!ConfirmationDlg.IsComplete &&
                   !ConfirmationDlg.IsCancel)
            {
                yield return null;
            }

            ConfirmationDlg.CloseConfirmationCheckDlg();
        }

        // Runs for every cost type once its dialog is closed. For a type with no dialog branch it
        // runs at once.
        IAPButtonManager.RefreshShopList();

    }
}
