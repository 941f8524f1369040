/*
 * Shows a single confirmation dialog that spends an owned item or coins to expand unit storage or
 * to restore day-of-week quest runs. Static Show, ShowItem or ShowCoin store the item data and the
 * caller's success and cancel callbacks on the one instance. The item window then opens directly,
 * while the coin window first fetches shop prices in a coroutine. The confirm buttons start
 * coroutines that call the server, update GlobalData to match the reply and invoke a callback.
 * ClearData resets the shared state and hides both windows, and a new Show call overwrites
 * whatever was pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BuyDlg : MonoBehaviour
{
    /// <summary>
    /// The one live instance, set in Awake; while it is null the static entry points call the
    /// cancel callback and open nothing.
    /// </summary>
    private static BuyDlg s_instance = null;

    private const string COIN_MESSAGE_COLOR = "#e4007f"; // 萌えコインの色
    private const string UNIT_LIMIT_ITEM    = "ユニットの所持可能枠が不足しています。\n所持枠チケットを消費して枠を増やしますか？"; // 空き枠チケット
    /// <summary>
    /// {0} is filled with the shop price by string.Format in ShowCoinDialog.
    /// </summary>
    private const string UNIT_LIMIT_COIN    = "ユニットの所持可能枠が不足しています。\n萌えコイン<color=" + COIN_MESSAGE_COLOR + ">{0}個</color>を消費して枠を増やしますか？"; // 空き枠購入
    private const string DAY_OF_THE_WEEK_COIN = "曜日クエストチケットが不足しています。\n萌えコイン<color=" + COIN_MESSAGE_COLOR + ">{0}個</color>を使用して、出撃回数を\n回復しますか？"; // 回数チケット
    private const string COIN_DISCLAIMER    = "※萌えコイン（無償）から消費されます。"; // 最後に表示する文章

    private const float LINE_SPACING = 1.3f; // 行間（テキストの拡大に伴い調整）

    [Header("Item Window")]

    [SerializeField] GameObject m_itemWindow = null; // アイテム使用ウィンドウ（ディスプレイを自動で切り替え
    [Space]
    [SerializeField] Text m_itemMessage = null; // 購入理由
    [Space]
    [SerializeField] Image m_itemIcon   = null; // アイテムのアイコン
    [Space]
    [SerializeField] Text m_itemPreAmount = null; // 所持してるアイテムの数
    [SerializeField] Text m_itemPostAmount = null; // 使用後に残るアイテムの数
    [Space]
    [SerializeField] Button m_itemConfirmButton = null; // アイテム使用確定ボタン
    
    [Header("Coin Window")]

    [SerializeField] GameObject m_coinWindow = null; // 購入ウィンドウ（ディスプレイを自動で切り替え）
    [Space]
    [SerializeField] Text m_coinMessage = null; // 購入理由
    [Space]
    [SerializeField] Text m_coinPreTotalAmount = null; // 所持してる萌えコインの合計数
    [SerializeField] Text m_coinPostTotalAmount = null; // 使用後に残る萌えコインの合計数
    [Space]
    [SerializeField] Text m_coinPreAmount   = null; // 所持してる有償萌えコインの数
    [SerializeField] Text m_coinPostAmount  = null; // 使用後に残る有償萌えコインの数
    [Space]
    [SerializeField] Text m_coinPreBonusAmount  = null; // 所持してる無償萌えコインの数
    [SerializeField] Text m_coinPostBonusAmount = null; // 使用後に残る無償萌えコインの数
    [Space]
    [SerializeField] Text m_coinDisclaimerText = null; // 萌えコインを使用することを含んだ文章
    [Space]
    [SerializeField] Button m_coinConfirmButton = null; // アイテム使用確定ボタン

    /// <summary>
    /// Set by ShowItem or ShowCoin and nulled by ClearData; the confirm and cancel handlers read
    /// them while the dialog waits for input.
    /// </summary>
    private System.Action m_successCallback = null;
    private System.Action m_cancelCallback  = null;
    private System.Action m_coinCallback    = null;

    private GlobalData.ItemData m_itemUsed  = null; // 使用したアイテム

    /// <summary>
    /// Last shop reply, kept after ShowCoinDialog has read the price from it.
    /// </summary>
    private ShopData.ShopDataGroup m_shopData = default;

    #region CLASSES

    /// <summary>
    /// Reply handled by HandleCoinPurchase for unit-frame purchases: a null or empty error means
    /// success, the level replaces the local one and the used amounts are subtracted from the local
    /// balances.
    /// </summary>
    public struct BuyUnitBoxLvServerReply
    {
        public int  currentBoxLevel;
        public uint moneyUsed;
        public uint moneyBonusUsed;
        public string error;
    }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// True while either window is active; false when no instance exists yet.
    /// </summary>
    public static bool IsShowing
    {
        get
        {
            if (s_instance == null)
                return false;

            return s_instance.m_itemWindow.activeSelf == true ||
                   s_instance.m_coinWindow.activeSelf == true;
        }
    }

    #endregion

    #region UNITY_METHODS

    void Awake()
    {
        // Keeps the first instance; a later copy destroys its own GameObject, so the statics
        // address a single dialog.
        if (s_instance == null)
        {
            s_instance = this;
        }
        else if (s_instance != this)
        {
            Destroy(gameObject);
        }
    }

    #endregion

    #region METHODS

    public static void Show(ushort itemId, System.Action successCallback, System.Action cancelCallback = null)
    {
        GlobalData.ItemData itemData = GlobalData.GetItemData(itemId);
        // An owned item (num above zero) is spent first; the coin route is considered only when
        // none is owned, and it uses the default item data.
        if (itemData.num > 0)
        {
            ShowItem(itemData, successCallback, cancelCallback);
        }
        else
        {
            itemData = GlobalData.GetDefaultItemData(itemId);
            // Through this entry only unit-frame expansion can be bought with coins, and other
            // types cancel at once; ShowCoin itself also handles day-of-week restores.
            switch (itemData.item_type)
            {
            case GlobalData.ITEM_TYPE.ADD_UNIT_NUMBER_OF_FRAME: // ユニット空き枠
                ShowCoin(itemData, successCallback, cancelCallback);
                break;
            default:
                if (cancelCallback != null)
                    cancelCallback();
                break;
            }
        }
    }

    public static void ShowItem(ushort itemId, System.Action successCallback, System.Action cancelCallback = null)
    {
        ShowItem(GlobalData.GetItemData(itemId), successCallback, cancelCallback);
    }

    public static void ShowItem(GlobalData.ItemData itemData, System.Action successCallback, System.Action cancelCallback = null)
    {
        // A null item and a missing instance both end in the cancel callback without any window
        // opening.
        if (itemData == null)
        {
            if (cancelCallback != null)
                cancelCallback();

            return;
        }

        if (s_instance == null)
        {
            if(cancelCallback != null)
                cancelCallback();

            return;
        }

        s_instance.m_itemUsed = itemData;
        s_instance.m_successCallback = successCallback;
        s_instance.m_cancelCallback = cancelCallback;

        s_instance.ShowItemDlg();
    }

    private void ShowItemDlg()
    {
        if (m_itemUsed == null)
        {
            if(m_cancelCallback != null)
                m_cancelCallback();

            ClearData();
            return;
        }

        m_itemIcon.sprite = GlobalData.GetItemIconSprite(m_itemUsed.item_id);

        m_itemPreAmount.text = m_itemUsed.num.ToString();
        // Shows the count before and after using one item, e.g. 3 becomes 2.
        m_itemPostAmount.text = (m_itemUsed.num - 1).ToString();

        // Only unit-frame expansion sets a message here; other types open with whatever text the
        // window last held.
        switch (m_itemUsed.item_type)
        {
        case GlobalData.ITEM_TYPE.ADD_UNIT_NUMBER_OF_FRAME: // ユニット空き枠
            m_itemMessage.lineSpacing = LINE_SPACING;
            m_itemMessage.text = UNIT_LIMIT_ITEM;
            break;
        }

        m_itemWindow.SetActive(true);
    }

    private IEnumerator HandleItemUsage()
    {
        // Hiding the window first removes its confirm button while the request runs.
        m_itemWindow.SetActive(false);

        switch (m_itemUsed.item_type)
        {
        case GlobalData.ITEM_TYPE.ADD_UNIT_NUMBER_OF_FRAME: // ユニット空き枠
            {
                // 900 is both the cap checked here and the value quoted in the refusal message.
                if (GlobalData.GetUserUnitMax() < 900)
                {
                    // The box level is raised locally before the request and lowered again unless
                    // the server answers Success, so a failed request leaves the local level as it
                    // was.
                    GlobalData.UpdateUnitBoxLv(GlobalData.GetUnitBoxLv() + 1);

                    LoadWaitDlgManager.LoadStart(true, 0.5f);

                    IEnumerator async = ServerData.ItemUse(m_itemUsed.item_id);
                    yield return async;
                    // Anything in Current other than ServerStatuses.Success, including a value of
                    // another type or null, counts as failure.
                    if (!(async.Current is ExercisesData.ServerStatuses) || (ExercisesData.ServerStatuses)async.Current != ExercisesData.ServerStatuses.Success)
                    {
                        GlobalData.UpdateUnitBoxLv(GlobalData.GetUnitBoxLv() - 1);
                        LoadWaitDlgManager.LoadEnd();
                        if (m_cancelCallback != null)
                            m_cancelCallback();
                        yield break;
                    }

                    // The local item count drops only after the server has confirmed.
                    GlobalData.UseItem(m_itemUsed.item_id, 1);

                    LoadWaitDlgManager.LoadEnd();

                    yield return MessageDlg.ViewMessage("アイテムを使用しました。");

                    if (m_successCallback != null)
                        m_successCallback();
                }
                else
                {
                    yield return MessageDlg.ViewMessage("ユニット所持枠が最大(" + 900.ToString() + ")のため使用できません");

                    if (m_cancelCallback != null)
                        m_cancelCallback();
                }
            }
            break;
        default:
            {
                if (m_cancelCallback != null)
                    m_cancelCallback();
            }
            break;
        }

        // Reached after the success, cap-refusal and unsupported-type paths.
        ClearData();
    }

    public static void ShowCoin(GlobalData.ItemData itemData, System.Action successCallback, System.Action cancelCallback = null)
    {
        if (itemData == null)
        {
            if (cancelCallback != null)
                cancelCallback();

            return;
        }

        if (s_instance == null)
        {
            if (cancelCallback != null)
                cancelCallback();

            return;
        }

        s_instance.m_itemUsed = itemData;
        s_instance.m_successCallback = successCallback;
        s_instance.m_cancelCallback = cancelCallback;

        // Unlike ShowItem, the coin window needs the price from the server, so opening is deferred
        // to a coroutine.
        s_instance.StartCoroutine(s_instance.ShowCoinDialog());
    }

    private IEnumerator ShowCoinDialog()
    {
        // The request enumerator is created here and only runs when it is yielded below, inside
        // the loading overlay.
        var asyncShopData = ServerData.GetShopData();

        LoadWaitDlgManager.LoadStart(true, 0.5f);

        yield return asyncShopData;

        LoadWaitDlgManager.LoadEnd();

        // When the error dialog manager reports an error, the coroutine ends without showing the
        // window.
        if (ErrorDialogManager.IsReturn())
            yield break;

        uint itemPrice = 0;

        // The price is the first shop entry whose item_id0 equals the item id; both supported
        // types use the same lookup and differ only in the message template.
        if (asyncShopData.Current is ShopData.ShopDataGroup)
        {
            m_shopData = (ShopData.ShopDataGroup)asyncShopData.Current;

            if (m_shopData.item != null)
            {
                switch (m_itemUsed.item_type)
                {
                case GlobalData.ITEM_TYPE.ADD_UNIT_NUMBER_OF_FRAME: // ユニット空き枠
                    for (int i = 0; i < m_shopData.item.Length; i++)
                    {
                        if (m_shopData.item[i].item_id0 == m_itemUsed.item_id)
                        {
                            itemPrice = m_shopData.item[i].price;
                            break;
                        }
                    }
                    m_coinMessage.text = string.Format(UNIT_LIMIT_COIN, itemPrice);
                    break;
                case GlobalData.ITEM_TYPE.DAY_OF_THE_WEEK_SUPPLEMENT: // 曜日クエスト補充
                    for (int i = 0; i < m_shopData.item.Length; i++)
                    {
                        if (m_shopData.item[i].item_id0 == m_itemUsed.item_id)
                        {
                            itemPrice = m_shopData.item[i].price;
                            break;
                        }
                    }
                    m_coinMessage.text = string.Format(DAY_OF_THE_WEEK_COIN, itemPrice);
                    break;
                // Unsupported item types cancel before any window opens.
                default:
                    if (m_cancelCallback != null)
                        m_cancelCallback();

                    yield break;
                }
            }
        }

        // 購入アイテムの値段が見つからなかった
        if (itemPrice == 0)
            yield break;

        m_coinMessage.lineSpacing = LINE_SPACING;

        // Before-values come from the local user data: total, paid (money) and free (money_bonus).
        m_coinPreTotalAmount.text = (GlobalData.GetUserData().money + GlobalData.GetUserData().money_bonus).ToString();
        m_coinPreAmount.text = GlobalData.GetUserData().money.ToString();
        m_coinPreBonusAmount.text = GlobalData.GetUserData().money_bonus.ToString();

        // Free coins are spent first and paid coins cover the rest. Example: price 100, free 30,
        // paid 80; free is short and 100 - 30 = 70 fits in 80, so the after-values are free 0 and
        // paid 10, and itemPrice becomes 0. With paid 50 instead, 70 exceeds 50, so itemPrice
        // becomes 100 - 80 = 20 and confirming is disabled.
        uint originalMoney      = GlobalData.GetUserData().money;
        uint originalMoneyBonus = GlobalData.GetUserData().money_bonus;

        // 無償コインが足りた場合
        if (originalMoneyBonus >= itemPrice)
        {
            originalMoneyBonus -= itemPrice;
            itemPrice = 0;
        }
        // 無償コインでは足りないが、繋げて考えれば充分
        else if (originalMoney >= itemPrice - originalMoneyBonus)
        {
            // This branch runs only when free coins are below the price, so this unsigned
            // subtraction cannot wrap.
            itemPrice -= originalMoneyBonus;
            originalMoneyBonus = 0;

            originalMoney -= itemPrice;
            itemPrice = 0;
        }
        // 合わせても必要量が足りない
        else
        {
            // itemPrice now holds the shortfall, and both after-values are zero.
            itemPrice -= (originalMoney + originalMoneyBonus);
            originalMoney = 0;
            originalMoneyBonus = 0;

            // When no server access is in progress and a scene manager exists, the player is sent
            // to the shop scene instead of seeing the window.
            if (!ServerData.ServerAccess &&
                 SceneManager.IsCreateInstance())
            {
                AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.SHOP);
                SceneManager.SetScene(SceneManager.GAME_SCENE.SHOP, SceneManager.TRANS_EFFECT.LOADING);

                yield break;
            }
        }

        m_coinPostTotalAmount.text = (originalMoney + originalMoneyBonus).ToString();
        m_coinPostAmount.text = originalMoney.ToString();
        m_coinPostBonusAmount.text = originalMoneyBonus.ToString();

        m_coinDisclaimerText.text = COIN_DISCLAIMER;

        // itemPrice is zero only when the balances covered the price, so a shortfall shows the
        // window with the confirm button disabled.
        m_coinConfirmButton.interactable = (itemPrice == 0);

        m_coinWindow.SetActive(true);
    }

    private IEnumerator HandleCoinPurchase()
    {
        // The request is chosen by item type, and the same type decides which reply handling
        // follows the yield.
        IEnumerator asyncBuy = null;

        switch (m_itemUsed.item_type)
        {
        case GlobalData.ITEM_TYPE.ADD_UNIT_NUMBER_OF_FRAME: // ユニット空き枠
            asyncBuy = ServerData.BuyUnitBoxLv();
            break;
        case GlobalData.ITEM_TYPE.DAY_OF_THE_WEEK_SUPPLEMENT: // 曜日クエスト補充
            asyncBuy = ServerData.SendResetDayOfTheWeekCountCoin();
            break;
        default:
            CoinPurchaseError("Item type not supported");
            yield break;
        }

        LoadWaitDlgManager.LoadStart(true, 0.5f);

        yield return asyncBuy;

        LoadWaitDlgManager.LoadEnd();

        // Unit-frame replies go through the error dialog check and the reply struct; day-of-week
        // replies carry a Success flag and the new balances.
        if (m_itemUsed.item_type == GlobalData.ITEM_TYPE.ADD_UNIT_NUMBER_OF_FRAME) // ユニット空き枠
        {
            if (ErrorDialogManager.IsReturn())
            {
                CoinPurchaseError("ErrorDialogManager.IsReturn ()");

                yield break; // エラーがある場合 処理を中断
            }

            if (asyncBuy.Current is BuyUnitBoxLvServerReply)
            {
                if (string.IsNullOrEmpty(((BuyUnitBoxLvServerReply)asyncBuy.Current).error) == true)
                {
                    // The server's level replaces the local one, while the paid and free amounts
                    // used are subtracted from the local balances rather than replaced.
                    var data = (BuyUnitBoxLvServerReply)asyncBuy.Current;

                    // 最大所持ユニット数を拡張する
                    GlobalData.UpdateUnitBoxLv(data.currentBoxLevel);

                    // 萌えコインの数をサーバーの状態と合わせる
                    if (data.moneyUsed > 0)
                        GlobalData.UpdateUserMoney(GlobalData.GetUserData().money - data.moneyUsed);
                    if (data.moneyBonusUsed > 0)
                        GlobalData.UpdateUserMoneyBonus(GlobalData.GetUserData().money_bonus - data.moneyBonusUsed);

                    if (m_successCallback != null)
                        m_successCallback();

                    ClearData();
                }
                else
                {
                    CoinPurchaseError(((BuyUnitBoxLvServerReply)asyncBuy.Current).error);
                    yield break;
                }
            }
        }
        else if (m_itemUsed.item_type == GlobalData.ITEM_TYPE.DAY_OF_THE_WEEK_SUPPLEMENT) // 曜日クエスト補充
        {
            if (asyncBuy.Current is GlobalData.DayOfTheWeekCountCoinResult)
            {
                var result = (GlobalData.DayOfTheWeekCountCoinResult)asyncBuy.Current;
                if (result.Success)
                {
                    // The balances before the update are kept so the logged event reports coins
                    // spent, e.g. 120 free before and 20 after logs 100 free coins.
                    var originalMoney      = GlobalData.GetUserData().money;
                    var originalMoneyBonus = GlobalData.GetUserData().money_bonus;

                    // The server returns the new totals, which replace the local values directly.
                    GlobalData.UpdateUserMoney(result.UserMoney);
                    GlobalData.UpdateUserMoneyBonus(result.UserMoneyBonus);

                    // 曜日クエストの回数を表示するためにデータを上書き
                    GlobalData.GetUserData().SetDayOfTheWeekCount(0);

                    Dictionary <string, object> eventParam = new Dictionary<string, object>() {
                        { "BoughtTicket",    true },
                        { "PaidMoeCoins",    (originalMoney - result.UserMoney) },
                        { "FreeMoeCoins",    (originalMoneyBonus - result.UserMoneyBonus) }
                    };
                    EventLog.Log("ResetDailyMissions", eventParam);

                    if (m_successCallback != null)
                        m_successCallback();
                }
                else
                {
                    if (m_cancelCallback != null)
                        m_cancelCallback();
                }
            }

            // Reached whatever this reply held.
            ClearData();
        }
    }

    /// <summary>
    /// Ends a failed purchase with the cancel callback and a reset.
    /// </summary>
    private void CoinPurchaseError(string error)
    {
        if (m_cancelCallback != null)
            m_cancelCallback();

        ClearData();
    }

    /// <summary>
    /// Nulling the item makes later presses of the item confirm button return early; any window
    /// still open is hidden.
    /// </summary>
    private void ClearData()
    {
        m_itemUsed = null;
        m_successCallback = null;
        m_cancelCallback = null;

        if (m_itemWindow.activeSelf == true)
            m_itemWindow.SetActive(false);
        if (m_coinWindow.activeSelf == true)
            m_coinWindow.SetActive(false);
    }

    #endregion

    #region UI_EVENT_HANDLERS

    /// <summary>
    /// Ignores presses after ClearData has run.
    /// </summary>
    public void ConfirmItemUse()
    {
        if (m_itemUsed == null)
            return;

        StartCoroutine(HandleItemUsage());
    }

    /// <summary>
    /// The callback fires before the reset, because ClearData nulls it.
    /// </summary>
    public void CancelItemUse()
    {
        if (m_cancelCallback != null)
            m_cancelCallback();

        ClearData();
    }

    public void ConfirmCoinUse()
    {
        // Runs the purchase for the item stored by ShowCoin.
        StartCoroutine(HandleCoinPurchase());
    }

    public void CancelCoinUse()
    {
        // The callback fires before the reset, because ClearData nulls it.
        if (m_cancelCallback != null)
            m_cancelCallback();

        ClearData();
    }

    #endregion
}
