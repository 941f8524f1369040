/*
 * Drives a single purchasable button and the purchase flow around it. Start registers the
 * component as the static instance and spawns one copy of the m_RevivalCharge prefab, wired to
 * product id "1" through its IAPButtonPrefab1. That button later calls back into PurchaseSuccess
 * or PurchaseFailed. A successful purchase is sent to the server inside a coroutine, and the
 * returned balances, items and Purachina count are written into the shared GlobalData and ShopData
 * state. The class also opens and closes an age-verification dialog whose choice is stored in
 * PlayerPrefs.
 */
#define AUTO_PURCHASE
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPButtonManager1 : MonoBehaviour
{

    /// <summary>
    /// Product category passed to a button's Init; SetButton uses only MONEY.
    /// </summary>
    public enum PRODUCT_TYPE
    {
        NONE = 0,
        MONEY,
        PACK,
        PACK_LIMITED,
        PURACHINA,
    }

    /// <summary>
    /// By numeric value, the integers 1, 2 and 3 stored by ClickAgeBtnA, B and C line up with
    /// UNDER_16, UNDER_20 and UNLIMITED.
    /// </summary>
    public enum AGE_TYPE
    {
        NONE = 0,
        UNDER_16,
        UNDER_20,
        UNLIMITED,
    }

    //상품아이템정보
    public struct ProductItemData
    {
        public uint price;						//가격
        public string product_id;				//상품ID
        public PRODUCT_TYPE product_type;		//상품타입
        public string info;						//정보
    }

    //구입한 상품정보
    public struct ProductPurchaseData
    {
        public uint money;					//유료재화
        public uint money_bonus;			//무료재화
        public uint money_total;			//유료재화+무료재화
        public uint gold;					//게임재화
        public int Purachina;               //스태미나회복약
        public GlobalData.ItemData[] item_data;
    }

    public class ProductSpriteData
    {
        public string productId;
        public Sprite itemSprite;
    }

    /// <summary>
    /// Set in Start so the static testString can reach the live component; until then it is null
    /// and testString does nothing.
    /// </summary>
    private static IAPButtonManager1 s_instance = null;

    public const string AGE_KEY_NAME = "age_verification";

    private List<ProductSpriteData> m_productSpriteData;

    public GameObject m_purchaseDlg;
    public GameObject m_purchaseDlgObj;
    public Text m_receiptText;

    public GameObject m_RevivalCharge;

    public Image m_dlgBgImg;
    public Sprite m_iapDlgBgSprite;

    public GameObject m_subDlgObj;
    public GameObject m_ageVerificationDlg;

    public bool m_isPurchase = false;

    void Start()
    {
        s_instance = this;

        m_productSpriteData = new List<ProductSpriteData>();
        SetButton();
    }

    /// <summary>
    /// 구매에 성공했을때 호출
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="receipt"></param>
    /// <param name="transactionId"></param>
    public void PurchaseSuccess(string productId, string receipt, string transactionId)
    {
        StartCoroutine(SendPurchaseSuccess(productId, receipt, transactionId));
    }

    /// <summary>
    /// Runs ServerData.PurchaseSuccess as a nested coroutine and reads its last yielded value
    /// through Current. Globals are updated only when that value is an
    /// IAPButtonManager.ProductPurchaseData, which is the other manager's struct and not the one
    /// declared here. The loading dialog is closed in either case.
    /// </summary>
    private IEnumerator SendPurchaseSuccess(string productId, string receipt, string transactionId)
    {
        // ロード開始
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        IEnumerator _coroutine = ServerData.PurchaseSuccess(productId, receipt, transactionId, false);
        yield return _coroutine;

        if (_coroutine.Current is IAPButtonManager.ProductPurchaseData)
        {
            IAPButtonManager.ProductPurchaseData _data = (IAPButtonManager.ProductPurchaseData)_coroutine.Current;

            GlobalData.UpdateUserMoney(_data.money);
            GlobalData.UpdateUserMoneyBonus(_data.money_bonus);
            GlobalData.UpdateUserMoneyTotal(_data.money_total);
            GlobalData.UpdateUserGold(_data.gold);

            // Purachina from the response is added to the stored possession count rather than
            // assigned.
            ShopData.PurachinaPossession += _data.Purachina;


            // A null item_data is skipped; otherwise each entry is passed to
            // GlobalData.UpdateItemData in array order.
            if (_data.item_data != null)
            {
                for (int j = 0; j < _data.item_data.Length; j++)
                {
                    GlobalData.UpdateItemData(_data.item_data[j]);
                }
            }

            // Started as its own coroutine, so it is not awaited before LoadEnd runs.
            StartCoroutine(GlobalData.VipLevelCheckSendReward());
        }

        // ロード終了
        LoadWaitDlgManager.LoadEnd();
    }

    public void PurchaseFailed(string productId, string receipt)
    {
    }

    public static void testString(string str)
    {
        if (s_instance == null)
        {
            return;
        }
        s_instance.m_receiptText.text = str;
    }

    /// <summary>
    /// The clone is made without a parent and named "RevivalCharge". Its IAPButton gets product id
    /// "1" before IAPButtonPrefab1.Init links it back to this manager as a MONEY product.
    /// </summary>
    void SetButton()
    {
        GameObject _go = Instantiate(m_RevivalCharge) as GameObject;
        _go.name = "RevivalCharge";
        _go.GetComponent<IAPButton>().productId = "1";
        _go.GetComponent<IAPButtonPrefab1>().Init(this, PRODUCT_TYPE.MONEY);
    }

    public void OpenAgeVerificationDlg()
    {
        m_subDlgObj.SetActive(true);
        m_ageVerificationDlg.SetActive(true);
    }

    public void CloseAgeVerificationDlg()
    {
        m_subDlgObj.SetActive(false);
        m_ageVerificationDlg.SetActive(false);
    }

    /// <summary>
    /// Each age button stores its value under AGE_KEY_NAME and saves PlayerPrefs at once, so the
    /// choice persists, then closes both dialog objects.
    /// </summary>
    public void ClickAgeBtnA()
    {
        PlayerPrefs.SetInt(AGE_KEY_NAME, 1);
        PlayerPrefs.Save();
        CloseAgeVerificationDlg();
    }

    public void ClickAgeBtnB()
    {
        PlayerPrefs.SetInt(AGE_KEY_NAME, 2);
        PlayerPrefs.Save();
        CloseAgeVerificationDlg();
    }

    public void ClickAgeBtnC()
    {
        PlayerPrefs.SetInt(AGE_KEY_NAME, 3);
        PlayerPrefs.Save();
        CloseAgeVerificationDlg();
    }

    /// <summary>
    /// Only sets m_isPurchase to true; this class neither reads nor clears the flag.
    /// </summary>
    public void ClickPurchaseBtn()
    {
        m_isPurchase = true;
    }
}
