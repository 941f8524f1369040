/*
 * Controls one purchase button whose manager is IAPButtonManager. Init links the button to that
 * manager and sets its interactable, stamp, bonus and cannot-charge states from the product type
 * and flags. SetData then sets its sprite, price, digit images and bonus label. ONClick locks
 * every sibling button, and PurchaseSuccess forwards the IAPButton receipt to the manager.
 * PurchaseFailed unlocks the siblings again and rechecks each one against the manager's
 * CanChargeCheck for its price. PurachinaGet separately turns a product id into a Purachina amount
 * and syncs it with the server.
 */
#define AUTO_PURCHASE
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPButtonPrefab : SceneDataBase
{
    /// <summary>
    /// Assigned only in Init, so Init must run before SetData, PurchaseSuccess or PurchaseFailed,
    /// all of which dereference it.
    /// </summary>
    private IAPButtonManager m_iapButtonManager;

    public Image m_productIcon;
    public Image[] m_numberImg;

    public Text m_infoText;

    public Image m_bonusIcon;

    public GameObject m_ItemType;

    public GameObject m_PurachinaNum;

    public IAPButtonManager.PRODUCT_TYPE ProductType;

    /// <summary>
    /// Sibling buttons reread isEnable in PurchaseFailed to decide which of them may be unlocked
    /// again.
    /// </summary>
    public bool isEnable;
    public bool isX2Flag;
    public bool isCanCharge;

    /// <summary>
    /// Set by SetData and read from sibling components in PurchaseFailed for the manager's
    /// CanChargeCheck.
    /// </summary>
    public uint price;    

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init(IAPButtonManager manager, IAPButtonManager.PRODUCT_TYPE type, bool is_enable, bool is_x2flag,bool is_CanCharge)
    {
        m_iapButtonManager = manager;
        ProductType = type;
        isEnable = is_enable;
        isX2Flag = is_x2flag;
        isCanCharge = is_CanCharge;

        // Packs lose interactivity and show a Stamp when isEnable is false. MONEY, PURACHINA and
        // NONE skip this block.
        if (type == IAPButtonManager.PRODUCT_TYPE.PACK || type == IAPButtonManager.PRODUCT_TYPE.PACK_LIMITED)
        {
            if (isEnable == true)
            {
                GetComponent<Button>().interactable = true;
                GameObjectEx.FindGameObject(gameObject, "Stamp").SetActive(false);
            }
            else
            {
                GetComponent<Button>().interactable = false;
                GameObjectEx.FindGameObject(gameObject, "Stamp").SetActive(true);
            }
        }

        if (type == IAPButtonManager.PRODUCT_TYPE.MONEY)
        {
            if (isX2Flag == true)
            {
                GameObjectEx.FindGameObject(gameObject, "BonusIcon").SetActive(true);
            }
            else
            {
                GameObjectEx.FindGameObject(gameObject, "BonusIcon").SetActive(false);
            }
        }

        // Runs after the blocks above, so a failed charge check wins. For example, a PACK with
        // isEnable true and isCanCharge false ends non-interactable with CantCharge shown.
        // CantCharge is only switched on here, never off.
        if (type == IAPButtonManager.PRODUCT_TYPE.PACK || type == IAPButtonManager.PRODUCT_TYPE.PACK_LIMITED ||  type == IAPButtonManager.PRODUCT_TYPE.MONEY )
        {
            if (isCanCharge == false)
            {
                GetComponent<Button>().interactable = false;
                GameObjectEx.FindGameObject(gameObject, "CantCharge").SetActive(true);
            }
        }
    }

    public void ONClick()
    {
        // Every child of the object returned by GetParent is locked, this button included, so no
        // purchase button can be clicked until PurchaseFailed unlocks them.
        GameObject root = GameObjectEx.GetParent(this);

        int cnt = root.transform.childCount;
        for (int i = 0; i < cnt; i++)
        {
            // Each child must have a Button component.
            GameObjectEx.GetChild(root, i).GetComponent<Button>().interactable = false;
        }
    }

    public void SetData(Sprite item, uint price, int cnt)
    {
        this.price = price;

        GetComponent<Image>().sprite = item;
        // cnt decides which digit slots under m_PurachinaNum are filled: Num00 for one digit,
        // Num10 and Num11 for two, Num20 to Num22 for three. Each slot takes a sprite by fixed
        // index from the manager's m_PurachinaNum array. Values outside 1 to 10 fill no slot, and
        // slots are only activated here, so slots turned on by an earlier call stay on.
        switch (cnt)
        {
            case 1:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num00").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[8];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num00").SetActive(true);
                break;
            case 2:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[1];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[6];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").SetActive(true);
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").SetActive(true);
                break;
            case 3:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[4];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[0];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").SetActive(true);
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").SetActive(true);
                break;
            case 4:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[8];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[0];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").SetActive(true);
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").SetActive(true);
                break;
            case 5:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num20").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[1];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num21").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[4];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num22").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[0];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num20").SetActive(true);
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num21").SetActive(true);
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num22").SetActive(true);
                break;
            case 6:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num00").GetComponent<Image>().sprite =m_iapButtonManager.m_PurachinaNum[8];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num00").SetActive(true);
                break;
            case 7:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num00").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[4];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num00").SetActive(true);
                break;
            case 8:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[1];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[0];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").SetActive(true);
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").SetActive(true);
                break;
            case 9:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[1];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[5];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").SetActive(true);
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").SetActive(true);
                break;
           case 10:
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[4];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").GetComponent<Image>().sprite = m_iapButtonManager.m_PurachinaNum[0];
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num10").SetActive(true);
                 GameObjectEx.FindGameObject(m_PurachinaNum, "Num11").SetActive(true);
                break;
        }

        // cnt 0 to 5 select a fixed bonus label; any other cnt leaves str empty, yet NoChargeNum
        // is still activated with that empty text. Example: cnt 3 fills Num10 and Num11 with
        // sprites 4 and 0 and, with isX2Flag set, the label reads ＋300個追加(無償).
        if (isX2Flag == true)
        {
            string str = string.Empty;
            switch (cnt)
            {
                case 0:
                    str = "＋12個追加(無償)";
                    break;
                case 1:
                    str = "＋55個追加(無償)";
                    break;
                case 2:
                    str = "＋115個追加(無償)";
                    break;
                case 3:
                    str = "＋300個追加(無償)";
                    break;
                case 4:
                    str = "＋640個追加(無償)";
                    break;
                case 5:
                    str = "＋1140個追加(無償)";
                    break;
            }

            GameObjectEx.FindGameObject(gameObject, "NoChargeNum").GetComponent<Text>().text = str;
            GameObjectEx.FindGameObject(gameObject, "NoChargeNum").SetActive(true);
        }

        // Only cnt 6 and 7 reveal m_ItemType, and it is never hidden here.
        switch(cnt)
        {
            case 6:
            case 7:
                m_ItemType.SetActive(true);
                break;
        }
    }

    public void PurchaseSuccess()
    {
        // A null receipt forwards nothing. Either way the receipt is cleared afterwards, so this
        // button cannot forward the same receipt twice.
        if (transform.GetComponent<IAPButton>().m_receiptData != null)
        {
            // The isX2Flag given to Init travels with the purchase to the manager.
            m_iapButtonManager.PurchaseSuccess(transform.GetComponent<IAPButton>().productId, transform.GetComponent<IAPButton>().m_receiptData, transform.GetComponent<IAPButton>().m_transactionId, isX2Flag);
        }
        else
        {
            // エラー 
        }
        transform.GetComponent<IAPButton>().m_receiptData = null;
    }

    public void PurchaseFailed()
    {
        m_iapButtonManager.PurchaseFailed(transform.GetComponent<IAPButton>().productId, transform.GetComponent<IAPButton>().m_receiptData);
        transform.GetComponent<IAPButton>().m_receiptData = null;
        // This button is unlocked unconditionally; the loop below unlocks only siblings whose
        // isEnable is true.
        GetComponent<Button>().interactable = true;
        
        GameObject root = GameObjectEx.GetParent(this);

        int cnt = root.transform.childCount;         


        for (int i = 0; i < cnt; i++)
        {
            if (GameObjectEx.GetChild(root, i).GetComponent<IAPButtonPrefab>().isEnable)
            GameObjectEx.GetChild(root, i).GetComponent<Button>().interactable = true;
        }

        // This pass runs after the unlock pass and overrides it: any sibling whose stored price
        // fails CanChargeCheck is locked again and shows CantCharge.
        for (int i = 0; i < cnt; i++)
        {
            bool _can_charge = m_iapButtonManager.CanChargeCheck(GameObjectEx.GetChild(root, i).GetComponent<IAPButtonPrefab>().price);

            if (_can_charge == false)
            {
                GameObjectEx.GetChild(root, i).GetComponent<Button>().interactable = false;
                GameObjectEx.FindGameObject(GameObjectEx.GetChild(root, i), "CantCharge").SetActive(true);
            }
        }
    }

    public void  PurachinaGet (int productId)
    {
        int PurachinaNum = 0;

        // Ids 2 to 11 map to fixed amounts, with 2 and 7 both giving 8. Any other id leaves 0 and
        // sends nothing. Example: id 5 gives 80 and starts SendPurachina(80).
        switch (productId)
        {
            case 2: PurachinaNum = 8;   break;
            case 3: PurachinaNum = 16;  break;
            case 4: PurachinaNum = 40;  break;
            case 5: PurachinaNum = 80;  break;
            case 6: PurachinaNum = 140; break;

            case 7: PurachinaNum = 8;   break;
            case 8: PurachinaNum = 4;   break;
            case 9: PurachinaNum = 10;  break;
           case 10: PurachinaNum = 15;  break;
           case 11: PurachinaNum = 40;  break;
        }

        if (PurachinaNum > 0)
        {
            StartCoroutine(SendPurachina(PurachinaNum));
        }
    }

    /// <summary>
    /// Must run as a coroutine; it waits for ServerData.SendPurachina to finish and reads its last
    /// yielded value.
    /// </summary>
    public IEnumerator SendPurachina(int PurachinaNum)
    {
        // ロード開始
        LoadWaitDlgManager.LoadStart(true, 0.5f);
        IEnumerator _coroutine = ServerData.SendPurachina(PurachinaNum);

        yield return _coroutine;

        // On an error return the coroutine stops before updating the count and before LoadEnd is
        // called.
        if(ErrorDialogManager.IsReturn())
        {
            yield break;
        }

        // The server's value replaces PurachinaPossession rather than adding to it. It is unboxed
        // straight to int, so a value of any other type throws.
        ShopData.PurachinaPossession = (int)_coroutine.Current;

        // ロード終了
        LoadWaitDlgManager.LoadEnd();

        // Waits one more frame before the coroutine ends.
        yield return null;
    }
}
