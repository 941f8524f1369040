/*
 * Drives the in-game purchase screen. It builds store buttons from the server's product list
 * matched against the purchasing catalog, builds shop and Purachina exchange slots from shop data
 * that callers pass in, and enforces a monthly spending limit chosen through an age dialog. A
 * single instance registers itself in s_instance during Start, and the static Open/Close entry
 * points and dialog helpers act through it. A finished store purchase enters through
 * PurchaseSuccess, whose coroutine posts the receipt to the server, writes the returned balances
 * into GlobalData, adds the price to the monthly total, re-checks every button against the limit,
 * reloads shop data and opens a completion dialog. Modal sub-dialogs share m_subDlgObj as a
 * backdrop, which coroutines hide again once the dialog they wait on closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;



public class IAPButtonManager : MonoBehaviour
{
    /// <summary>
    /// Pairs a product id with its image. Entries are added empty by GetProductSpriteData and their
    /// sprites are filled in by LoadProductSpriteData.
    /// </summary>
    public class ProductSpriteData
    {
        public string productId;
        public Sprite itemSprite;
    }

    /// <summary>
    /// Monthly spending tier, stored as an int in PlayerPrefs. NONE (0) is written while the age
    /// dialog is pending, and both Open entry points treat it as unverified; CanChargeCheck gives
    /// it a limit of 0.
    /// </summary>
    public enum AGE_TYPE
    {
        NONE = 0,
        UNDER_16 = 1,
        UNDER_20 = 2,
        UNLIMITED = 3,
    }
    /// <summary>
    /// PlayerPrefs key for the AGE_TYPE value. A missing key and a stored 0 both send the player to
    /// the age dialog.
    /// </summary>
    public const string AGE_KEY_NAME = "age_verification";
    private const uint UNDER_16_CAN_CHARGE = 5000u; //16歳未満が課金できる月額料金の限度
    private const uint UNDER_20_CAN_CHARGE = 30000u; //20歳未満が課金できる月額料金の限度
    /// <summary>
    /// Equals uint.MaxValue, the largest limit a uint can hold.
    /// </summary>
    private const uint UNLIMITED_CHARGE = 4294967295u; //月額制限が無い場合の課金限度

    /// <summary>
    /// Cache of product images, created in Start. Entries persist across list reloads, so images
    /// already loaded are not fetched again.
    /// </summary>
    private List<ProductSpriteData> m_productSpriteData;

    public GameObject m_purchaseDlg;
    public GameObject m_purchaseDlgObj;
    public Text m_receiptText;
    public GameObject m_iapButton;
    public GameObject m_iapButtonB;
    public GameObject m_RevivalCharge;
    public GameObject m_PurachinaSlot;
    public GameObject m_shopSlot;
    public GameObject m_iapButtonParent;
    public GameObject m_shopSlotParent;
    public GameObject m_shopScrollView;
    public GameObject m_iapScrollView;

    public GameObject m_shopTabObj;
    public GameObject m_productTabObj;
    public GameObject m_packTabObj;

    public Image m_dlgBgImg;
    public Sprite m_iapDlgBgSprite;
    public Sprite m_shopDlgBgSprite;
    public Sprite m_packDlgBgSprite;
    public Sprite m_purachinaDlgBgSprite;

    public Image m_dlgBgImgCover;
    public Sprite m_shopCoverSprite;
    public Sprite m_packCoverSprite;
    public Sprite m_purachinaCoverSprite;

    public GameObject m_subDlgObj;
    public GameObject m_ageVerificationDlg;
    public GameObject m_PurchaseMoecoinDlg;
    public GameObject m_MoeCoinCompleteDlg;
    public GameObject m_PackCompleteDlg;
    public GameObject m_PurchaseGoldDlg;
    public GameObject m_shopCompleteDlg;
    public GameObject m_Moekoin_utiwakeWindow;

    public Text m_Moekoin_musyo;
    public Text m_Moekoin_yusyo;
    public Text m_Moekoin_gokei;

    public Text m_Text_coin_num;
    public Text m_Text_oil_num;
    public Text m_Text_gold_num;


    public Sprite[] m_moneyMoecoinTabSprite;
    public Sprite[] m_moneyVipTabSprite;
    public Sprite[] m_packNormalTabSprite;
    public Sprite[] m_packLimitedTabSprite;
    public Sprite[] m_normalMoecoinTabSprite;
    public Sprite[] m_normalGoldTabSprite;

    public GameObject m_PurachinaConfirmDlg;
    public GameObject m_PurachinaLackDlg;
    public GameObject m_PurachinaDoneDlg;
    public static int PurachinaPossession = 0;
    public GameObject m_PurachinaPossession;
    public VipDlg m_VipDlg;
    /// <summary>
    /// Item that ClickPurachinaExchangeProcess exchanges; it reads the item's shop_id, price, name,
    /// item_num0 and item_id0.
    /// </summary>
    public ShopData.ShopItemData m_PurachinaData;
    public Sprite[] m_PurachinaNum;
    /// <summary>
    /// One store product as returned by ServerData.GetProductListData. Its price is added to
    /// GlobalData.m_ChargedThisMonth on purchase and is compared against the age limit.
    /// </summary>
    public struct ProductItemData
    {
        public uint price;
        public string product_id;
        public PRODUCT_TYPE product_type;
        public string info;
        public bool isEnable;
        public bool isX2Flag;
    }
    /// <summary>
    /// Server reply to a verified purchase. Money, bonus, total and gold go to GlobalData's update
    /// methods, Purachina is added to ShopData.PurachinaPossession, and the optional items are
    /// merged one by one.
    /// </summary>
    public struct ProductPurchaseData
    {
        public uint money;
        public uint money_bonus;
        public uint money_total;
        public uint gold;   //金床の量
        public int Purachina;   //プラチナ
        public GlobalData.ItemData[] item_data;
    }

    public struct ShopSpriteData
    {
        public ushort shopId;
        public Sprite itemSprite;
        public Sprite infoSprite;
        public Sprite nameSprite;
    }

    /// <summary>
    /// Decides where a product's button goes in GetProductList: MONEY goes into the coin list and
    /// PACK or PACK_LIMITED into the slot list. Other types get no button.
    /// </summary>
    public enum PRODUCT_TYPE
    {
        NONE = 0,
        MONEY = 1,
        PACK = 2,
        PACK_LIMITED = 3,
        PURACHINA = 4,
    }

    /// <summary>
    /// Resets the shop tab to the coin side, so the next SetShopList shows MONEY items. It reads
    /// s_instance without a null check, so Start must already have run.
    /// </summary>
    public static void InitItemDialogFlag()
    {
        IAPButtonManager.s_instance.m_IsItemDlalog_gold = false;
    }

    /// <summary>
    /// Hides every sub-dialog and registers this instance as s_instance, which the static entry
    /// points depend on.
    /// </summary>
    void Start()
    {
        m_purchaseDlg.SetActive(false);

        // Cleared so that no product list counts as loaded until GetProductList fills it.
        productItemArray = null;
         
        s_instance = this;

        m_productSpriteData = new List<ProductSpriteData>();
        m_shopSpriteData = new List<ShopSpriteData>();

        m_subDlgObj.SetActive(false);
        m_ageVerificationDlg.SetActive(false);
        SetActive_Moecion_utiwakeWin(false);
        m_shopCompleteDlg.SetActive(false);

        //商品ページのボタンの切り出し時の設定
        GameObjectEx.GetChild(m_shopTabObj, 0).GetComponent<Image>().sprite = m_normalMoecoinTabSprite[1];
        // The coin tab starts selected (element 1) and the gold tab unselected (element 0),
        // matching the default m_IsItemDlalog_gold of false.
        GameObjectEx.GetChild(m_shopTabObj, 1).GetComponent<Image>().sprite = m_normalGoldTabSprite[0];
    }

    /// <summary>
    /// In Unity, OnEnable also runs before Start on the first activation, so the counters refresh
    /// every time the object turns on.
    /// </summary>
    void OnEnable()
    {
        UpdateUserData();
    }

    /// <summary>
    /// The coin counter shows paid plus bonus money, so 1200 paid and 300 bonus shows 1500. Nothing
    /// changes while user data is not loaded.
    /// </summary>
    public void UpdateUserData()
    {
        if (GlobalData.GetUserData() != null)
        {
            m_Text_coin_num.text = (GlobalData.GetUserData().money + GlobalData.GetUserData().money_bonus).ToString();
            m_Text_oil_num.text = GlobalData.GetUserData().oil.ToString();
            m_Text_gold_num.text = GlobalData.GetUserData().gold.ToString();
        }
    }

    /// <summary>
    /// Entry point once the store reports a purchase. The server check runs as a coroutine, so the
    /// analytics event is logged before that check finishes.
    /// </summary>
    public void PurchaseSuccess(string productId, string receipt, string transactionId, bool isX2Flag)
    {
        StartCoroutine(SendPurchaseSuccess(productId, receipt, transactionId, isX2Flag));
        //★GAログ
        EventLog.Log("InAppPurchase", new Dictionary<string, object> {
                    {"ProductId", productId}, });
    }


    private IEnumerator SendPurchaseSuccess(string productId, string receipt, string transactionId, bool isX2Flag)
    {

        // Blocks input with the wait overlay; both result branches below end it with LoadEnd.
        LoadWaitDlgManager.LoadStart(true);

        IEnumerator async = ServerData.PurchaseSuccess(productId, receipt, transactionId, isX2Flag);
        yield return async;
        // Only a ProductPurchaseData reply counts as success. Any other value, including null or
        // an error code, goes to the failure branch.
        if (async.Current is ProductPurchaseData)
        {
            ProductPurchaseData reply = (ProductPurchaseData)async.Current;
            // Balances go to GlobalData before UpdateUserData redraws the counters from it.
            GlobalData.UpdateUserMoney(reply.money);
            GlobalData.UpdateUserMoneyBonus(reply.money_bonus);
            GlobalData.UpdateUserMoneyTotal(reply.money_total);
            GlobalData.UpdateUserGold(reply.gold);
            // Purachina is added to the current count instead of going through a GlobalData update
            // method.
            ShopData.PurachinaPossession += reply.Purachina;

            if(reply.item_data != null)
            {
                for(int i=0; i<reply.item_data.Length; i++)
                {
                    GlobalData.UpdateItemData(reply.item_data[i]);
                }
            }

            // Starts a separate coroutine; this one does not wait for it.
            StartCoroutine(GlobalData.VipLevelCheckSendReward());
            UpdateUserData();

            string productInfo = string.Empty;
            PRODUCT_TYPE product_type= PRODUCT_TYPE.NONE;
            uint Charged = 0;
            // Looks up the purchased product in the last loaded list. With duplicate ids the last
            // match wins; with no match the price stays 0 and the type stays NONE.
            for (int i = 0; i < productItemArray.Length; i++)
            {
                if (productId == productItemArray[i].product_id)
                {
                    productInfo = productItemArray[i].info;
                    product_type = productItemArray[i].product_type;
                    Charged = productItemArray[i].price;
                }
            }


            // The price is added before the loops below, so their limit checks already include
            // this purchase. For example, UNDER_16 with 2000 charged plus a 2400 purchase gives
            // 4400: a 500 button then passes (4900) but a 1200 button fails (5600 > 5000).
            GlobalData.m_ChargedThisMonth += Charged;
            int count_moecoin = m_iapButtonParent.transform.childCount;
            // Coin buttons: the bought product hides its BonusIcon and NoChargeNum and clears
            // isX2Flag. Every button is then re-enabled, and MONEY buttons over the limit are
            // disabled and marked CantCharge.
            for (int i = 0; i < count_moecoin; i++)
            {
                if (GameObjectEx.GetChild(m_iapButtonParent, i).GetComponent<UnityEngine.Purchasing.IAPButton>().productId == productId)
                {
                    GameObjectEx.GetChild(m_iapButtonParent, i).GetComponent<IAPButtonPrefab>().isX2Flag = false;
                    GameObjectEx.FindGameObject(GameObjectEx.GetChild(m_iapButtonParent, i), "BonusIcon").SetActive(false);
                    GameObjectEx.FindGameObject(GameObjectEx.GetChild(m_iapButtonParent, i), "NoChargeNum").SetActive(false);
                }

                // Re-enabling first means the limit check below is the only thing that disables a
                // coin button.
                GameObjectEx.GetChild(m_iapButtonParent, i).GetComponent<Button>().interactable = true;
                bool can_charge = CanChargeCheck(GameObjectEx.GetChild(m_iapButtonParent, i).GetComponent<IAPButtonPrefab>().price);
                if (!can_charge)
                {
                    if (GameObjectEx.GetChild(m_iapButtonParent, i).GetComponent<IAPButtonPrefab>().ProductType == PRODUCT_TYPE.MONEY)
                    {
                        GameObjectEx.GetChild(m_iapButtonParent, i).GetComponent<Button>().interactable = false;
                        GameObjectEx.FindGameObject(GameObjectEx.GetChild(m_iapButtonParent, i), "CantCharge").SetActive(true);
                    }
                }
            }

            // Pack slots: the bought product is stamped and disabled, and slots that are still
            // enabled are unstamped. Pack buttons over the limit are then disabled.
            int count = m_shopSlotParent.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                if (GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<UnityEngine.Purchasing.IAPButton>().productId == productId)
                {
                    // Setting isEnable to false keeps this slot out of the re-enable step on later
                    // purchases.
                    GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<IAPButtonPrefab>().isEnable = false;
                    GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<Button>().interactable = false;
                    GameObjectEx.FindGameObject(GameObjectEx.GetChild(m_shopSlotParent, i), "Stamp").SetActive(true);
                }
                if (GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<UnityEngine.Purchasing.IAPButton>().productId != productId)
                {
                    if (GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<IAPButtonPrefab>().isEnable)
                    {
                        GameObjectEx.FindGameObject(GameObjectEx.GetChild(m_shopSlotParent, i), "Stamp").SetActive(false);
                        GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<Button>().interactable = true;
                    }
                }
                bool can_charge = CanChargeCheck(GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<IAPButtonPrefab>().price);
                if (!can_charge)
                {
                    if (GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<IAPButtonPrefab>().ProductType == PRODUCT_TYPE.PACK ||
                        GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<IAPButtonPrefab>().ProductType == PRODUCT_TYPE.PACK_LIMITED)
                    {
                        GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<Button>().interactable = false;
                        GameObjectEx.FindGameObject(GameObjectEx.GetChild(m_shopSlotParent, i), "CantCharge").SetActive(true);
                    }
                }
            }

            // Reloads shop data after the purchase. It is stored only when the reply has items and
            // ShopData's instance exists.
            IEnumerator async_shop = ServerData.GetShopData();
            yield return async_shop;

            if (async_shop.Current is ShopData.ShopDataGroup)
            {
                ShopData.ShopDataGroup data = (ShopData.ShopDataGroup)async_shop.Current;
                if (data.item != null)
                {
                    if (ShopData.s_instance != null)
                    {
                        ShopData.s_instance.m_shopData.item = data.item;
                    }
                }
            }
            // LoadEnd comes after the shop reload, so the overlay also covers that request.
            LoadWaitDlgManager.LoadEnd();

            // Returns null if the product was never registered. Registered entries carry the image
            // loaded in GetProductList.
            ProductSpriteData spr = GetProductSpriteData(productId);
            Debug.Log("課金成功！ 今月に課金した額: " + GlobalData.m_ChargedThisMonth);

            // Only MONEY and PACK products open a completion dialog, using the product's info text
            // as the name.
            if (product_type == PRODUCT_TYPE.MONEY)
            {
                OpenMoeCoinCompleteDlg(0, spr.itemSprite, productInfo, 1);
            }
            if (product_type == PRODUCT_TYPE.PACK)
            {
                OpenPackCompleteDlg(0, spr.itemSprite, productInfo, 1);
            }

        }
        else
        {
            // Failure: the product's slot, and every slot still marked isEnable, is made clickable
            // again and unstamped.
            int count = m_shopSlotParent.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                if (GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<UnityEngine.Purchasing.IAPButton>().productId == productId)
                {
                    GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<Button>().interactable = true;
                    GameObjectEx.FindGameObject(GameObjectEx.GetChild(m_shopSlotParent, i), "Stamp").SetActive(false);
                }
                if (GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<IAPButtonPrefab>().isEnable)
                {
                    GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<Button>().interactable = true;
                    GameObjectEx.FindGameObject(GameObjectEx.GetChild(m_shopSlotParent, i), "Stamp").SetActive(false);
                }
            }
            LoadWaitDlgManager.LoadEnd();

            Debug.LogError("課金失敗！");

            string productInfo = string.Empty;
            for (int i = 0; i < productItemArray.Length; i++)
            {
                if (productId == productItemArray[i].product_id)
                {
                    productInfo = productItemArray[i].info;
                }
            }

            // On iPhone the reply is matched against known codes to pick an error message; a null
            // reply leaves the message empty.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string result = string.Empty;
                if (async.Current == null)
                {
                }
                else if (async.Current.ToString() == "0")
                {
                    result = "署名が正しくありません。";
                }
                else if (async.Current.ToString() == "-1")
                {
                    result = "署名の検証でエラーが発生しました。";
                }
                else if (async.Current.ToString() == "-100")
                {
                    result = "unifiedReceipt NULL ERROR !";
                }
                else if (async.Current.ToString() == "-101")
                {
                    result = "json NULL ERROR !";
                }
                else if (async.Current.ToString() == "-102")
                {
                    result = "signature NULL ERROR !";
                }
            }
        }
    }


    public void PurchaseFailed(string productId, string receipt)
    {
    }

    /// <summary>
    /// Logs the given text as an error, but only once an instance exists.
    /// </summary>
    public static void testString(string str)
    {
        if (s_instance == null)
        {
            return;
        }

        Debug.LogError("JSON.Parse(receipt): " + str);
    }

    public static bool IsDlgOpen = (s_instance != null && s_instance.m_purchaseDlg.activeInHierarchy) ? true : false;

    /// <summary>
    /// Tells CloseAgeVerificationDlg which page to open: true for the coin page, false for the pack
    /// page.
    /// </summary>
    private bool IsOpenPurchaseDlg = false;

    /// <summary>
    /// With a stored nonzero age type this goes straight to the coin page with no cover. Otherwise
    /// it shows the frame, stores NONE and opens the age dialog, and the coin page opens after an
    /// age button stores a tier.
    /// </summary>
    public static void OpenPurchaseDlg()
    {
        if (s_instance == null)
        {
            return;
        }

        if (PlayerPrefs.HasKey(AGE_KEY_NAME) && PlayerPrefs.GetInt(AGE_KEY_NAME) != 0)
        {
            int ageType = PlayerPrefs.GetInt(AGE_KEY_NAME);
            Debug.Log("OpenPurchaseDlg()AgeType: " + (AGE_TYPE)ageType);
            //もえコインページを開く
            s_instance.OpenDlg(true);
            s_instance.m_dlgBgImg.sprite = s_instance.m_iapDlgBgSprite;
            s_instance.SetShopCover(0);
        }
        else
        {
            //初期化したプロダクトを表示
            s_instance.IsOpenPurchaseDlg = true;
            s_instance.m_purchaseDlg.SetActive(true);
            // Writing NONE makes the key exist, but the nonzero check still routes later opens to
            // the age dialog until a tier is chosen.
            PlayerPrefs.SetInt(AGE_KEY_NAME, (int)AGE_TYPE.NONE);
            PlayerPrefs.Save();
            s_instance.OpenAgeVerificationDlg();
        }
    }

    /// <summary>
    /// Pack counterpart of OpenPurchaseDlg: a verified age opens the pack page with cover 3.
    /// Otherwise the age dialog opens with IsOpenPurchaseDlg false, so closing it leads to the pack
    /// page.
    /// </summary>
    public static void OpenPackDlg()
    {
        if (s_instance == null)
        {
            return;
        }

        if (PlayerPrefs.HasKey(AGE_KEY_NAME) && PlayerPrefs.GetInt(AGE_KEY_NAME) != 0)
        {
            //パック課金ページを開く
            s_instance.OpenDlg(false);
            s_instance.m_dlgBgImg.sprite = s_instance.m_packDlgBgSprite;
            s_instance.SetShopCover(3);
        }
        else
        {
            //初期化したプロダクトを表示
            s_instance.IsOpenPurchaseDlg = false;
            s_instance.m_purchaseDlg.SetActive(true);
            PlayerPrefs.SetInt(AGE_KEY_NAME, (int)AGE_TYPE.NONE);
            PlayerPrefs.Save();
            s_instance.OpenAgeVerificationDlg();
        }
    }

    /// <summary>
    /// Shows item shop slots built from the caller's data. It skips the age check, and SetShopList
    /// does not call CanChargeCheck.
    /// </summary>
    public static void OpenShopDlg(ShopData.ShopDataGroup data, ShopMain main)
    {
        if (s_instance == null)
        {
            return;
        }
        s_instance.m_purchaseDlg.SetActive(true);
        s_instance.m_iapScrollView.SetActive(false);
        s_instance.m_shopScrollView.SetActive(true);

        //商品データの作成
        s_instance.SetShopList(data, main);

        s_instance.m_shopTabObj.SetActive(true);
        s_instance.m_productTabObj.SetActive(false);
        s_instance.m_packTabObj.SetActive(false);

        s_instance.m_dlgBgImg.sprite = s_instance.m_shopDlgBgSprite;

        //もえコインのスクロールビューをオフにしておく
        s_instance.m_iapScrollView.SetActive(false);
        s_instance.m_shopScrollView.SetActive(true);
        s_instance.m_ageVerificationDlg.SetActive(false);
        s_instance.SetShopCover(2);
        //ユーザデータ更新(コインの数更新)
        s_instance.UpdateUserData();
    }

    /// <summary>
    /// Shows only the PURACHINA-cost entries of the data, with all tabs hidden, the Purachina
    /// background and cover 4.
    /// </summary>
    public static void OpenPurachinaDlg(ShopData.ShopDataGroup data, ShopData shopData)
    {
        if(s_instance == null)
        {
            return;
        }
        s_instance.m_purchaseDlg.SetActive(true);
        s_instance.m_iapScrollView.SetActive(false);
        s_instance.m_shopScrollView.SetActive(true);
        //商品データの作成
        s_instance.SetPurachinaList(data, shopData);
        s_instance.m_shopTabObj.SetActive(false);
        s_instance.m_productTabObj.SetActive(false);
        s_instance.m_packTabObj.SetActive(false);
        s_instance.m_dlgBgImg.sprite = s_instance.m_purachinaDlgBgSprite;
        s_instance.m_ageVerificationDlg.SetActive(false);
        s_instance.SetShopCover(4);

    }


    /// <summary>
    /// Shows the frame at once. The list loads asynchronously, so the scroll views stay hidden
    /// until GetProductList finishes.
    /// </summary>
    private void OpenDlg(bool isMoney)
    {
        m_purchaseDlg.SetActive(true);


        //もえコイン商品データの作成
        SetList(isMoney);
    }

    public static void CloseShopDlg()
    {
        if (s_instance != null)
        {
            s_instance.CloseDlg();
        }
    }

    /// <summary>
    /// Pushes the current balances into the home status and the gacha screen when those exist,
    /// resets ServerData.ServerAccess, then hides the frame.
    /// </summary>
    public void CloseDlg()
    {
        m_PurachinaPossession.SetActive(false);
        ServerData.ServerAccess = false;

        if (HomeUserStatusMng.s_instance != null)
        {
            HomeUserStatusMng.s_instance.SetUserStatus();
        }
        //ガチャ画面内の所持金額の表示を更新する
        if (GachaMng.s_instance != null)
        {
            GlobalData.UserData userData = GlobalData.GetUserData();
            // For gacha type 30, the gacha cell's credit is also set to the paid money.
            if (GachaMng.s_instance.m_gachaDataCell.gacha_type == 30)
            {
                GachaMng.s_instance.m_gachaDataCell.credit = userData.money;
                GachaMng.s_instance.m_moneyBonusText.text = userData.money_bonus.ToString();
            }
            GachaMng.s_instance.m_moneyText.text = userData.money.ToString();
            GachaMng.s_instance.m_moneyBonusText.text = userData.money_bonus.ToString();
        }

        m_purchaseDlg.SetActive(false);
    }

    /// <summary>
    /// Last product list from the server. It is null until GetProductList succeeds, and while a
    /// reload is in progress.
    /// </summary>
    private ProductItemData[] productItemArray;

    /// <summary>
    /// Both parents are emptied first, so coin and pack buttons from an earlier page never mix with
    /// the new list.
    /// </summary>
    private void SetList(bool isMoney)
    {
        GameObjectEx.DestroyChildObject(m_iapButtonParent);
        GameObjectEx.DestroyChildObject(m_shopSlotParent);
        StartCoroutine(GetProductList(isMoney));
    }

    /// <summary>
    /// Builds the store page in three steps: fetch the products, register and load their images,
    /// then place buttons in catalog order.
    /// </summary>
    private IEnumerator GetProductList(bool isMoney)
    {
        m_iapScrollView.SetActive(false);
        m_shopScrollView.SetActive(false);

        m_shopTabObj.SetActive(false);
        m_productTabObj.SetActive(false);
        m_packTabObj.SetActive(false);

        //商品一覧を取得
        productItemArray = null;
        IEnumerator async = ServerData.GetProductListData();
        yield return async;

        // On a communication error the coroutine stops with both scroll views and all tabs still
        // hidden.
        if (ErrorDialogManager.IsReturn())
        {
            // 通信エラーの場合はリターンする
            yield break;
        }

        if (async.Current is ProductItemData[])
        {
            productItemArray = (ProductItemData[])async.Current;

            // Registers every product id first, so LoadProductSpriteData loads all missing images
            // in one pass and the lookups below find an entry.
            for (int i = 0; i < productItemArray.Length; i++)
            {
                GetProductSpriteData(productItemArray[i].product_id);
            }

            //画像を読み込む
            yield return LoadProductSpriteData();

            //商品ボタンを並べる
            int cnt = 0;
            // Buttons follow the order of the purchasing catalog, not the server list. A server
            // product that is missing from the catalog gets no button.
            var cat = ProductCatalog.LoadDefaultCatalog();

            foreach (var item in cat.allProducts)
            {
                //catalogから一致するものを探す
                for (int i = 0; i < productItemArray.Length; i++)
                {
                    if (item.id == productItemArray[i].product_id)
                    {

                        //課金可能かどうか
                        bool can_charge = CanChargeCheck(productItemArray[i].price);

                        if (productItemArray[i].product_type == PRODUCT_TYPE.MONEY)
                        {
                            //もえコインボタンをならべる
                            ProductSpriteData spr = GetProductSpriteData(productItemArray[i].product_id);
                            GameObject btnObj = GameObject.Instantiate(m_iapButton);
                            btnObj.transform.SetParent(m_iapButtonParent.transform, false);
                            // cnt counts both kinds of button together, so a pack button's index
                            // continues after any coin buttons placed before it.
                            btnObj.name = "" + cnt;
                            btnObj.GetComponent<IAPButton>().productId = item.id;
                            btnObj.GetComponent<IAPButtonPrefab>().Init(this, productItemArray[i].product_type, productItemArray[i].isEnable, productItemArray[i].isX2Flag, can_charge);
                            btnObj.GetComponent<IAPButtonPrefab>().SetData(spr.itemSprite, productItemArray[i].price, cnt);
                            cnt++;
                        }
                        else if (productItemArray[i].product_type == PRODUCT_TYPE.PACK || productItemArray[i].product_type == PRODUCT_TYPE.PACK_LIMITED)
                        {
                            //パックボタンをならべる
                            ProductSpriteData spr = GetProductSpriteData(productItemArray[i].product_id);
                            GameObject btnObj = GameObject.Instantiate(m_iapButtonB);
                            btnObj.transform.SetParent(m_shopSlotParent.transform, false);
                            btnObj.name = "" + cnt;
                            btnObj.GetComponent<IAPButton>().productId = item.id;
                            btnObj.GetComponent<IAPButtonPrefabB>().Init(this, productItemArray[i].product_type, productItemArray[i].isEnable, productItemArray[i].isX2Flag, can_charge);
                            btnObj.GetComponent<IAPButtonPrefabB>().SetData(spr.itemSprite, productItemArray[i].price, cnt);
                            cnt++;
                        }
                        // Stops at the first matching server entry for this catalog product.
                        break;
                    }

                }
            } 
        }

        // Also runs when the reply was not an array, which shows an empty list.
        m_iapScrollView.SetActive(isMoney);
        m_shopScrollView.SetActive(!isMoney);

        m_productTabObj.SetActive(true);
    }

    /// <summary>
    /// The limit comes from the stored age type: UNDER_16 allows 5000 a month, UNDER_20 30000,
    /// UNLIMITED uint.MaxValue, and NONE or any other value 0. The check fails when the month's
    /// total plus the price exceeds the limit. For example, UNDER_20 with 28000 charged accepts a
    /// price of 2000 (30000) and refuses 2400 (30400).
    /// </summary>
    public bool CanChargeCheck(uint price)
    {
        uint can_charge_limit = 0;
        switch ((AGE_TYPE)PlayerPrefs.GetInt(AGE_KEY_NAME))
        {
            case AGE_TYPE.UNDER_16:
                can_charge_limit = UNDER_16_CAN_CHARGE;
                break;
            case AGE_TYPE.UNDER_20:
                can_charge_limit = UNDER_20_CAN_CHARGE;
                break;
            case AGE_TYPE.UNLIMITED:
                can_charge_limit = UNLIMITED_CHARGE;
                break;
            default:
                can_charge_limit = 0;
                break;
        }
        if (GlobalData.m_ChargedThisMonth + price > can_charge_limit)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Rebuilds slots from the given data. Every slot is created, but only those matching the
    /// current tab, gold or coin, stay active.
    /// </summary>
    private void SetShopList(ShopData.ShopDataGroup data, ShopMain main)
    {
        GameObjectEx.DestroyChildObject(m_iapButtonParent);
        GameObjectEx.DestroyChildObject(m_shopSlotParent);

        if (data.item != null)
        {
            for (int i = 0; i < data.item.Length; i++)
            {
                //撤退するためのアイテムを非表示にする
                if(data.item[i].item_id0 == 66u)
                {
                    // When GlobalData.CanUserUpgradeUnitMax returns false, item id 66 gets no slot
                    // at all.
                    if (!GlobalData.CanUserUpgradeUnitMax()) continue;
                }

                GameObject shopSlotObj = GameObject.Instantiate(m_shopSlot);
                shopSlotObj.GetComponent<ShopSlot>().Init(main, this);
                shopSlotObj.GetComponent<ShopSlot>().SetData(data.item[i]);
                GameObjectEx.SetParent(shopSlotObj, m_shopSlotParent, false);


                if (m_IsItemDlalog_gold)
                {
                    // The gold tab keeps only GOLD-cost slots active and the coin tab keeps MONEY
                    // and MONEY_LIMIT, so any other cost type stays hidden on both.
                    shopSlotObj.SetActive(data.item[i].cost == ShopData.SHOP_COST_TYPE_NORMAL.GOLD);
                }
                else
                {
                    shopSlotObj.SetActive(data.item[i].cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY || data.item[i].cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY_LIMIT );
                }
            }
        }
    }

    /// <summary>
    /// Makes every slot unclickable; children without a Button are skipped. It relies on s_instance
    /// being set.
    /// </summary>
    public static void DisableShopList()
    {
        int count = s_instance.m_shopSlotParent.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            GameObject shopSlotObj = GameObjectEx.GetChild(s_instance.m_shopSlotParent, i);
            Button button = shopSlotObj.GetComponent<Button>();

            if (button != null)
            {
                button.interactable = false;
            }
        }
    }

    /// <summary>
    /// Asks each ShopSlot child to refresh itself in place, without rebuilding the list.
    /// </summary>
    public static void RefreshShopList()
    {
        int count = s_instance.m_shopSlotParent.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            GameObject shopSlotObj = GameObjectEx.GetChild(s_instance.m_shopSlotParent, i);
            ShopSlot shotScript = shopSlotObj.GetComponent<ShopSlot>();

            if(shotScript != null)
            {
                shopSlotObj.GetComponent<ShopSlot>().RefreshData();
            }
        }
    }

    /// <summary>
    /// Same rebuild as SetShopList, except that slots get no Init call with a ShopMain and item id
    /// 66 is not filtered out.
    /// </summary>
    private void UpdateShopList(ShopData.ShopDataGroup data)
    {
        GameObjectEx.DestroyChildObject(m_iapButtonParent);
        GameObjectEx.DestroyChildObject(m_shopSlotParent);

        if (data.item != null)
        {
            for (int i = 0; i < data.item.Length; i++)
            {
                GameObject shopSlotObj = GameObject.Instantiate(m_shopSlot);

                shopSlotObj.GetComponent<ShopSlot>().SetData(data.item[i]);


                GameObjectEx.SetParent(shopSlotObj, m_shopSlotParent, false);

                if (m_IsItemDlalog_gold)
                {
                    shopSlotObj.SetActive(data.item[i].cost == ShopData.SHOP_COST_TYPE_NORMAL.GOLD);
                }
                else
                {
                    shopSlotObj.SetActive(data.item[i].cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY || data.item[i].cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY_LIMIT);
                }
            }

            
        }
    }

    /// <summary>
    /// Two passes: count the PURACHINA items, then copy them into an array of exactly that size,
    /// keeping their order. Costs [MONEY, PURACHINA, GOLD, PURACHINA] give cnt 2, and dt holds
    /// items 1 and 3.
    /// </summary>
    private void SetPurachinaList(ShopData.ShopDataGroup data, ShopData shopData)
    {
        m_PurachinaPossession.SetActive(true);
        GameObjectEx.DestroyChildObject(m_iapButtonParent);
        GameObjectEx.DestroyChildObject(m_shopSlotParent);

        Vector3 pos;
        //プラチナ数でデータを作り直す
        int cnt = 0;
        for (int i = 0; i < data.item.Length; i++)
        {
            if (data.item[i].cost == ShopData.SHOP_COST_TYPE_NORMAL.PURACHINA)
            {
                cnt++;
            }
        }
        ShopData.ShopItemData[] dt = new ShopData.ShopItemData[cnt];
        int num = 0;
        for (int i = 0; i < data.item.Length; i++)
        {
            if (data.item[i].cost == ShopData.SHOP_COST_TYPE_NORMAL.PURACHINA)
            {
                dt[num++] = data.item[i];
            }
        }

        //プラチナ現在数を表示
        GameObjectEx.FindGameObject(m_PurachinaPossession, "Text").GetComponent<Text>().text = ShopData.PurachinaPossession.ToString();
        for (int i = 0; i < cnt; i++)
        {
            GameObject PurachinaObj = GameObject.Instantiate(m_PurachinaSlot);
            // Each slot gets the Purachina count as it stands when this list is built.
            PurachinaObj.GetComponent<PurachinaSlot>().Init(this, ShopData.PurachinaPossession, dt[i]);
            PurachinaObj.GetComponent<PurachinaSlot>().SetData(i, shopData.GetShopSlotImg(dt[i].shop_id));
            // Sets the slot parent's local x back to 0, which undoes any column scrolling from
            // Cursor_Left or Cursor_Right.
            pos = m_shopSlotParent.GetComponent<RectTransform>().localPosition;
            pos.x = 0;
            m_shopSlotParent.GetComponent<RectTransform>().localPosition = pos;
            GameObjectEx.SetParent(PurachinaObj, m_shopSlotParent, false);
        }
        m_subDlgObj.SetActive(true);
    }

    public void ClickPurachinaExchange()
    {
        StartCoroutine(ClickPurachinaExchangeProcess());
    }

    /// <summary>
    /// Exchanges m_PurachinaData on the server and merges the returned items. It then subtracts the
    /// price from the local count and shows the done dialog.
    /// </summary>
    private IEnumerator ClickPurachinaExchangeProcess()
    {
        LoadWaitDlgManager.LoadStart(true);

        IEnumerator async = ServerData.PurachinaExchange((int)m_PurachinaData.shop_id);

        yield return async;

        // On a communication error it exits before LoadEnd, leaving the local count and the
        // dialogs unchanged.
        if (ErrorDialogManager.IsReturn())
        {
            // 通信エラーの場合はリターンする
            yield break;
        }

        if (async.Current is GlobalData.ItemData[])
        {
            GlobalData.ItemData[] groupData = (GlobalData.ItemData[])async.Current;

            if (groupData != null)
            {
                for (int i = 0; i < groupData.Length; i++)
                {
                    GlobalData.UpdateItemData(groupData[i]);
                }
            }
        }

        LoadWaitDlgManager.LoadEnd();

        // The local count changes only after the server call: 12 held and a price of 5 leaves 7.
        ShopData.PurachinaPossession -= (int)m_PurachinaData.price;
        GameObjectEx.FindGameObject(m_PurachinaPossession, "Text").GetComponent<Text>().text = ShopData.PurachinaPossession.ToString();

        m_PurachinaConfirmDlg.SetActive(false);

        GameObjectEx.FindGameObject(m_PurachinaDoneDlg, "ItemName").GetComponent<Text>().text = m_PurachinaData.name.ToString();
        GameObjectEx.FindGameObject(m_PurachinaDoneDlg, "ItemNum").GetComponent<Text>().text = m_PurachinaData.item_num0.ToString();
        GameObjectEx.FindGameObject(m_PurachinaDoneDlg, "ItemIcon").GetComponent<Image>().sprite = GlobalData.GetItemIconSprite((ushort)m_PurachinaData.item_id0, true);
        m_PurachinaDoneDlg.SetActive(true);
    }

    public void ClickPurachinaConfirmClose()
    {
        m_PurachinaConfirmDlg.SetActive(false);
    }

    public void ClickPurachinaLackClose()
    {
        m_PurachinaLackDlg.SetActive(false);
    }

    public void ClickPurachinaDoneClose()
    {
        m_PurachinaDoneDlg.SetActive(false);
    }

    /// <summary>
    /// Returns the cached entry for the id. On a miss it appends a new empty entry but still
    /// returns null, so the caller only gets an entry on a later call. Nothing is cached before
    /// Start creates the list.
    /// </summary>
    public ProductSpriteData GetProductSpriteData(string productId)
    {
        if (m_productSpriteData != null)
        {
            for (int i = 0; i < m_productSpriteData.Count; i++)
            {
                if (productId == m_productSpriteData[i].productId)
                {
                    return m_productSpriteData[i];
                }
            }

            ProductSpriteData spr = new ProductSpriteData();
            spr.productId = productId;
            m_productSpriteData.Add(spr);
        }

        return null;
    }

    /// <summary>
    /// Loads images one at a time for each entry that has no sprite, waiting frames while each load
    /// runs. Entries whose load cannot start, or that get no bytes, stay empty and are retried on
    /// the next list load.
    /// </summary>
    private IEnumerator LoadProductSpriteData()
    {
        ResourceManager res = null;

        res = new ResourceManager();
        for (int i = 0; i < m_productSpriteData.Count; i++)
        {
            if (m_productSpriteData[i].itemSprite == null)
            {
                // Each load uses a fresh ResourceManager and releases the previous one first; the
                // manager created above is released on the first load.
                if (res != null)
                {
                    res.ReleaseResource();
                    res.Finalization();
                    res = null;
                }
                res = new ResourceManager();

                //商品画像を読み込む
                if (!res.LoadResourceAsync("product_item", m_productSpriteData[i].productId.ToString(), null, true, false))
                {
                    continue;
                }

                while (res.IsLoading())
                {
                    yield return null;
                }


                byte[] bytea = res.UpdateResource();
                if (bytea != null)
                {
                    // Texture2D.LoadImage resizes the 1x1 texture to the decoded image, so the
                    // sprite rect uses its new size. Vector2.zero puts the pivot at the
                    // bottom-left corner.
                    Texture2D texture = new Texture2D(1, 1);
                    texture.LoadImage(bytea);
                    m_productSpriteData[i].itemSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// In each tab pair, the clicked tab gets element 1 of its sprite array and the other tab gets
    /// element 0. The other tab handlers follow the same pattern.
    /// </summary>
    public void ClickMoneyMoecoin()
    {
        GameObjectEx.GetChild(m_productTabObj, 0).GetComponent<Image>().sprite = m_moneyMoecoinTabSprite[1];
        GameObjectEx.GetChild(m_productTabObj, 1).GetComponent<Image>().sprite = m_moneyVipTabSprite[0];
    }

    public void ClickMoneyVIP()
    {
        GameObjectEx.GetChild(m_productTabObj, 0).GetComponent<Image>().sprite = m_moneyMoecoinTabSprite[0];
        GameObjectEx.GetChild(m_productTabObj, 1).GetComponent<Image>().sprite = m_moneyVipTabSprite[1];
    }

    /// <summary>
    /// The current item-shop tab: true shows GOLD slots, false shows MONEY and MONEY_LIMIT slots.
    /// SetShopList and UpdateShopList read it when rebuilding.
    /// </summary>
    private bool m_IsItemDlalog_gold = false;

    /// <summary>
    /// Switches to the coin tab and filters the existing slots in place, without rebuilding them.
    /// </summary>
    public void ClickNormalMoecoin()
    {
        m_IsItemDlalog_gold = false;

        int count = m_shopSlotParent.transform.childCount;

        GameObjectEx.GetChild(m_shopTabObj, 0).GetComponent<Image>().sprite = m_normalMoecoinTabSprite[1];
        GameObjectEx.GetChild(m_shopTabObj, 1).GetComponent<Image>().sprite = m_normalGoldTabSprite[0];

        for (int i = 0; i < count; i++)
        {
            bool type = ((GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<ShopSlot>().GetCostType() == ShopData.SHOP_COST_TYPE_NORMAL.MONEY) ||
                         (GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<ShopSlot>().GetCostType() == ShopData.SHOP_COST_TYPE_NORMAL.MONEY_LIMIT)) ? true : false;

            GameObjectEx.GetChild(m_shopSlotParent, i).SetActive(type);
        }
    }

    public void ClickNormalGold()
    {
        m_IsItemDlalog_gold = true;

        int count = m_shopSlotParent.transform.childCount;

        GameObjectEx.GetChild(m_shopTabObj, 0).GetComponent<Image>().sprite = m_normalMoecoinTabSprite[0];
        GameObjectEx.GetChild(m_shopTabObj, 1).GetComponent<Image>().sprite = m_normalGoldTabSprite[1];

        for (int i = 0; i < count; i++)
        {
            GameObjectEx.GetChild(m_shopSlotParent, i).SetActive(GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<ShopSlot>().GetCostType() == ShopData.SHOP_COST_TYPE_NORMAL.GOLD);
        }
    }

    /// <summary>
    /// Both pack tabs take their sprites from m_packNormalTabSprite, and only PACK slots stay
    /// active.
    /// </summary>
    public void ClickPackNormal()
    {
        int count = m_shopSlotParent.transform.childCount;

        GameObjectEx.GetChild(m_packTabObj, 0).GetComponent<Image>().sprite = m_packNormalTabSprite[1];
        GameObjectEx.GetChild(m_packTabObj, 1).GetComponent<Image>().sprite = m_packNormalTabSprite[0];

        for (int i = 0; i < count; i++)
        {
            GameObjectEx.GetChild(m_shopSlotParent, i).SetActive(GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<IAPButtonPrefabB>().ProductType == PRODUCT_TYPE.PACK);
        }
    }

    /// <summary>
    /// Only PACK_LIMITED slots stay active.
    /// </summary>
    public void ClickPackLimited()
    {
        int count = m_shopSlotParent.transform.childCount;

        GameObjectEx.GetChild(m_packTabObj, 0).GetComponent<Image>().sprite = m_packNormalTabSprite[0];
        GameObjectEx.GetChild(m_packTabObj, 1).GetComponent<Image>().sprite = m_packNormalTabSprite[1];

        for (int i = 0; i < count; i++)
        {
            GameObjectEx.GetChild(m_shopSlotParent, i).SetActive(GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<IAPButtonPrefabB>().ProductType == PRODUCT_TYPE.PACK_LIMITED);
        }
    }



    //キャンセルボタンを押したら呼ばれる関数
    public void ClickCancel()
    {
        int count = m_shopSlotParent.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            // Slots whose SoldOut child is active stay unclickable.
            if(!(GameObjectEx.FindGameObject(GameObjectEx.GetChild(m_shopSlotParent, i), "SoldOut").activeSelf))
            {
                GameObjectEx.GetChild(m_shopSlotParent, i).GetComponent<Button>().interactable = true;
            }
        }
    }

    public void OpenAgeVerificationDlg()
    {
        m_subDlgObj.SetActive(true);
        m_ageVerificationDlg.SetActive(true);
    }

    /// <summary>
    /// IsOpenPurchaseDlg picks the page: the coin page with no cover, or the pack page with cover
    /// 3. Both use the coin background.
    /// </summary>
    public void CloseAgeVerificationDlg()
    {
        m_subDlgObj.SetActive(false);
        m_ageVerificationDlg.SetActive(false);

        if (s_instance.IsOpenPurchaseDlg)
        {
            //もえコインページを開く
            s_instance.OpenDlg(true);
            s_instance.m_dlgBgImg.sprite = s_instance.m_iapDlgBgSprite;
            s_instance.SetShopCover(0);
        }
        else
        {
            //ショップページを開く
            s_instance.OpenDlg(false);
            s_instance.m_dlgBgImg.sprite = s_instance.m_iapDlgBgSprite;
            s_instance.SetShopCover(3);
        }
    }

    /// <summary>
    /// Each age button stores its tier and saves PlayerPrefs before closing, so CanChargeCheck
    /// already sees the tier when GetProductList builds the buttons.
    /// </summary>
    public void ClickAgeBtnA()
    {
        PlayerPrefs.SetInt(AGE_KEY_NAME, (int)AGE_TYPE.UNDER_16);
        PlayerPrefs.Save();
        CloseAgeVerificationDlg();
    }

    public void ClickAgeBtnB()
    {
        PlayerPrefs.SetInt(AGE_KEY_NAME, (int)AGE_TYPE.UNDER_20);
        PlayerPrefs.Save();
        CloseAgeVerificationDlg();
    }

    public void ClickAgeBtnC()
    {
        PlayerPrefs.SetInt(AGE_KEY_NAME, (int)AGE_TYPE.UNLIMITED);
        PlayerPrefs.Save();
        CloseAgeVerificationDlg();
    }



    /// <summary>
    /// Shows or hides the coin breakdown. When shown, '#,0' groups thousands: bonus 1234567 and
    /// money 500 give '1,234,567 ', '500 ' and '1,235,067 ', each with a trailing space.
    /// </summary>
    public void SetActive_Moecion_utiwakeWin(bool Is)
    {
        m_Moekoin_utiwakeWindow.SetActive(Is);
        if (!Is) { return; }
        string m = "";
        m = string.Format("{0:#,0} ", GlobalData.GetUserData().money_bonus);
        m_Moekoin_musyo.text = m;
        m = string.Format("{0:#,0} ", GlobalData.GetUserData().money);
        m_Moekoin_yusyo.text = m;

        m = string.Format("{0:#,0} ", GlobalData.GetUserData().money + GlobalData.GetUserData().money_bonus);
        m_Moekoin_gokei.text = m;
    }

    /// <summary>
    /// Set by ClickPurchaseBtn and polled by ShopPurchaseDlgWait.
    /// </summary>
    public bool m_isPurchase = false;

    public void ClickPurchaseBtn()
    {
        m_isPurchase = true;
    }

    /// <summary>
    /// Opens the confirm dialog for the item's cost type and waits until the player either presses
    /// purchase, which sets m_isPurchase, or closes the dialog. Only a purchase press calls
    /// ShopMain.ItemPurchase. Cost types other than MONEY, MONEY_LIMIT and GOLD open nothing and go
    /// straight to cleanup.
    /// </summary>
    public IEnumerator ShopPurchaseDlgWait(ShopData.ShopItemData data , ShopMain shopMain)
    {
        //購入処理
        m_isPurchase = false;

        if(data.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY ||
            data.cost == ShopData.SHOP_COST_TYPE_NORMAL.MONEY_LIMIT)
        {
            m_subDlgObj.SetActive(true);
            m_PurchaseMoecoinDlg.SetActive(true);
            m_PurchaseMoecoinDlg.GetComponent<PurchaseSubDlgShopMoecoin>().SetData(data);
            // The dialog was activated just above, so this loop normally passes at once.
            while (!m_PurchaseMoecoinDlg.activeSelf)
            {
                yield return null;
            }
            while (m_PurchaseMoecoinDlg.activeSelf && !m_isPurchase)
            {
                yield return null;
            }
            if (m_isPurchase)
            {
                //商品を購入する
                shopMain.ItemPurchase(data.shop_id);
            }
        }
        else if(data.cost == ShopData.SHOP_COST_TYPE_NORMAL.GOLD)
        {
            m_subDlgObj.SetActive(true);
            m_PurchaseGoldDlg.SetActive(true);
            m_PurchaseGoldDlg.GetComponent<PurchaseSubDlgShopGold>().SetData(data);
            while (!m_PurchaseGoldDlg.activeSelf)
            {
                yield return null;
            }
            while (m_PurchaseGoldDlg.activeSelf && !m_isPurchase)
            {
                yield return null;
            }
            if (m_isPurchase)
            {
                //商品を購入する
                shopMain.ItemPurchase(data.shop_id);
            }
        }
         
        // Cleanup runs on every path and hides both confirm dialogs and the backdrop.
        m_subDlgObj.SetActive(false);
        m_PurchaseMoecoinDlg.SetActive(false);
        m_PurchaseGoldDlg.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Cover by type: 0 hides it, 2 shows the pack cover, 3 the shop cover and 4 the Purachina
    /// cover. Any other value leaves the cover as it was.
    /// </summary>
    private void SetShopCover(int type)
    {
        //ページを開かない
        if (type == 0)
        {
            m_dlgBgImgCover.gameObject.SetActive(false);
            return;
        }
        else if (type == 2)
        {
            m_dlgBgImgCover.gameObject.SetActive(true);
            m_dlgBgImgCover.sprite = m_packCoverSprite;
        }
        else if (type == 3)
        {
            m_dlgBgImgCover.gameObject.SetActive(true);
            m_dlgBgImgCover.sprite = m_shopCoverSprite;
        }
        else if (type == 4)
        {
            m_dlgBgImgCover.gameObject.SetActive(true);
            m_dlgBgImgCover.sprite = m_purachinaCoverSprite;
        }
    }

    /// <summary>
    /// Opens the VIP dialog through s_instance with no null check.
    /// </summary>
    public static void HomeVip()
    {
        s_instance.m_VipDlg.gameObject.SetActive(true);
        s_instance.m_VipDlg.OpenVipDlg();
    }

    /// <summary>
    /// Width of one shop column in world x units; GetContentNo and AddShopContent both use it.
    /// </summary>
    private int m_ShopContentSizeWidth = 449;
    private int m_ShopContentRowNum = 0;

    /// <summary>
    /// Scrolls the slot list one column to the right. It does nothing with fewer than 3 columns.
    /// </summary>
    public void Cursor_Right()
    {
        m_ShopContentRowNum = ShopContentRowNum();
        if (m_ShopContentRowNum < 3) return;
        int ContentNo = GetContentNo();
        if (ContentNo == m_ShopContentRowNum - 2) return;    //3つ目までしか表示しないので

        AddShopContent(2);
    }

    /// <summary>
    /// Moves the list back one column. It does nothing at column 0 or with fewer than 3 columns.
    /// </summary>
    public void Cursor_Left()
    {
        m_ShopContentRowNum = ShopContentRowNum();
        if (m_ShopContentRowNum < 3) return;
        int ContentNo = GetContentNo();
        if (ContentNo == 0) return;

        AddShopContent(1);
    }

    /// <summary>
    /// Column index from the parent's world x, cast to int so it truncates toward zero: x 900 gives
    /// 2 and x -500 gives -1.
    /// </summary>
    private int GetContentNo()
    {
        float pos = m_shopSlotParent.transform.position.x;
        int num = (int)(pos / m_ShopContentSizeWidth);
        return num;
    }

    /// <summary>
    /// cursor 1 adds one column width to x and 2 subtracts it; other values leave the position
    /// unchanged.
    /// </summary>
    private void AddShopContent(int cursor)
    {
        Vector3 pos = m_shopSlotParent.transform.position;
        if (cursor == 1) { pos.x += m_ShopContentSizeWidth; }
        if (cursor == 2) { pos.x -= m_ShopContentSizeWidth; }
        m_shopSlotParent.transform.position = pos;
    }

    /// <summary>
    /// Active slots are laid out two rows per column, rounded up: 5 active slots give (5+1)/2 = 3
    /// columns, and 4 give 2.
    /// </summary>
    private int ShopContentRowNum()
    {
        GameObject[] parentOBJ = GameObjectEx.GetChildren(m_shopSlotParent);
        int num = 0;
        for(int i=0; i<parentOBJ.Length; i++)
        {
            if (parentOBJ[i].activeSelf)
            {
                num += 1;
            }
        }
        num += 1;
        num /= 2;
        return num;
    }

    /// <summary>
    /// Shows the completion dialog over the backdrop and starts a coroutine that hides the backdrop
    /// once the dialog closes. The MoeCoin and pack versions below do the same with their own
    /// dialogs.
    /// </summary>
    public static void OpenShopCompleteDlg(ulong shopId, Sprite icon, string name , int count)
    {
        if(s_instance == null)
        {
            return;
        }

        s_instance.m_subDlgObj.SetActive(true);
        s_instance.m_shopCompleteDlg.SetActive(true);
        s_instance.m_shopCompleteDlg.GetComponent<PurchaseSubDlgShopComplete>().OpenDlg(shopId, icon, name, count);
        s_instance.StartCoroutine(s_instance.ShopCompleteDlgWait());
    }

    private IEnumerator ShopCompleteDlgWait()
    {
        // Skips the frame in which the dialog was opened before the loop starts checking whether
        // it is still open.
        yield return null;

        while (s_instance.m_shopCompleteDlg.activeInHierarchy)
        {
            yield return null;
        }

        s_instance.m_subDlgObj.SetActive(false);
    }


    public static void OpenMoeCoinCompleteDlg(ulong shopId, Sprite icon, string name, int count)
    {
        if (s_instance == null)
        {
            return;
        }

        s_instance.m_subDlgObj.SetActive(true);
        s_instance.m_MoeCoinCompleteDlg.SetActive(true);
        s_instance.m_MoeCoinCompleteDlg.GetComponent<PurchaseSubDlgMoeCoinComplete>().OpenDlg(shopId, icon, name, count);
        s_instance.StartCoroutine(s_instance.MoeCoinCompleteDlgWait());
    }

    private IEnumerator MoeCoinCompleteDlgWait()
    {
        yield return null;

        while (s_instance.m_MoeCoinCompleteDlg.activeInHierarchy)
        {
            yield return null;
        }

        s_instance.m_subDlgObj.SetActive(false);
    }

    public static void OpenPackCompleteDlg(ulong shopId, Sprite icon, string name, int count)
    {
        if (s_instance == null)
        {
            return;
        }

        s_instance.m_subDlgObj.SetActive(true);
        s_instance.m_PackCompleteDlg.SetActive(true);
        s_instance.m_PackCompleteDlg.GetComponent<PurchaseSubDlgPackComplete>().OpenDlg(shopId, icon, name, count);
        s_instance.StartCoroutine(s_instance.PackCompleteDlgWait());
    }

    private IEnumerator PackCompleteDlgWait()
    {
        yield return null;

        while (s_instance.m_PackCompleteDlg.activeInHierarchy)
        {
            yield return null;
        }

        s_instance.m_subDlgObj.SetActive(false);
    }


    /// <summary>
    /// Set in Start; every static entry point goes through it.
    /// </summary>
    private static IAPButtonManager s_instance = null;

    private List<ShopSpriteData> m_shopSpriteData;
}
