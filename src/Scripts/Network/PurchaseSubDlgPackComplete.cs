/*
 * Completion dialog for a pack purchase. OpenDlg fills in the item name, count and icon, then
 * chooses which of the three ribbons to show from the shop id and the user's VIP level.
 * ClickCloseBtn simply deactivates the dialog object.
 */
#define AUTO_PURCHASE
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PurchaseSubDlgPackComplete : MonoBehaviour
{

    public Text m_itemName;
    public Text m_itemCount;
    public Image m_shopIcon;

    public GameObject m_RibbonDaily1Obj;         //Daily1 リボン
    public GameObject m_RibbonDaily2Obj;         //Daily2 リボン
    public GameObject m_RibbonWeekly1Obj;        //Weekly リボン


    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// 表示を行う
    /// </summary>
    /// <param name="shopId"></param>
    /// <param name="icon"></param>
    /// <param name="name"></param>
    /// <param name="count"></param>
    public void OpenDlg(ulong shopId, Sprite icon, string name, int count)
    {
        m_itemName.text = name;
        m_itemCount.text = count.ToString();
        m_shopIcon.sprite = icon;

        // A matching id only turns one ribbon on; all three are turned off only in the final else
        // branch, so ribbons shown by a previous call remain. Ids 20, 21 and 28 show Daily1, 22 to
        // 25 show Weekly1, and the next branch shows Daily1 for ids 1 to 3.
        if ((shopId >= 20 && shopId <= 25) || shopId == 28)
        {
            switch (shopId)
            {
                case 20:     //Daily1 Item1 - ミッション講習書
                case 21:     //Daily1 Item2 - 賢者のカケラ
                case 28:     //Daily2 Item8 -撫子の羽衣
                    m_RibbonDaily1Obj.SetActive(true);
                    break;
                case 22:     //Weekly Item1 - 萌えコイン
                case 23:     //Weekly Item2 - アニマデータ
                case 24:     //Weekly Item3 - エナジードリンクセット
                case 25:     //Weekly Item4 - イエローレリック
                    m_RibbonWeekly1Obj.SetActive(true);
                    break;
            }
        }
        else if (shopId >= 1 && shopId <= 3)
        {
            switch ((shopId))
            {
                case 1:
                case 2:
                case 3:
                    m_RibbonDaily1Obj.SetActive(true);
                    break;
            }
        }
        else
        {
            m_RibbonDaily1Obj.SetActive(false);
            m_RibbonDaily2Obj.SetActive(false);
            m_RibbonWeekly1Obj.SetActive(false);
        }

        //Vip 特典によるmission講習書、カケラ　の表示
        if (GlobalData.GetVipLv() >= 6)
        {
            // With VIP level 6 or more, ids 1 to 3 additionally show Daily2 and return at once.
            // Ids 20, 21 and 28 show Daily2 as well, and any other id hides it. Example: id 20 at
            // VIP 6 ends with Daily1 and Daily2 visible, while id 25 at VIP 6 shows Weekly1 and
            // hides Daily2.
            if (shopId >= 1 && shopId <= 3)
            {
                switch (shopId)
                {
                    case 1:
                    case 2:
                    case 3:
                        m_RibbonDaily2Obj.SetActive(true);
                        return;
                }
            }

            if (shopId == 20 || shopId == 21 || shopId == 28)
            {
                m_RibbonDaily2Obj.SetActive(true);
            }
            else
            {
                m_RibbonDaily2Obj.SetActive(false);
            }
        }
    }

    //-----------------------------------------------------

    /// <summary>
    ///  Cancelボタン押下
    /// </summary>
    public void ClickCloseBtn()
    {
        gameObject.SetActive(false);
    }
}
