/*
 * One slot in the soul steel list: it shows a fragment's icon and owned count, and a click opens
 * the manager's synthesis panel when enough are owned. Init sets the manager and clears the slot.
 * SetData has to run before a click, because IconClick reads m_itemData.
 */
using UnityEngine.UI;
using UnityEngine;

public class CollectionSoulSteelSlot : MonoBehaviour
{
    [HideInInspector]
    public CollectionSoulSteelMng m_collectionSoulSteelMng;

    [Header("Unit")]
    public GameObject m_unitIcon;
    public RawImage m_unitImg;
    public Image m_frameImg;
    public GameObject m_frameHyperEvo;
    public GameObject m_effectSSR;
    public Image m_bg;
    public ButtonExtention m_iconBtn;

    //追記
    [Header("Item")]
    public GameObject m_itemIcon;

    [Header("Shared")]
    public DisplayNumbers2D m_amount;
    public ushort m_id;
    /// <summary>ToggleSoulSteelのITEM_TYPEが入っているので、ITEM_TYPE型ではない</summary>
    public ushort m_type;
    public GlobalData.ItemData m_itemData;
    // Use this for initialization
    void Start()
    {
        m_iconBtn.onClick.AddListener(() =>
        {
            this.IconClick();
        });
    }

    //追記
    public void Init(CollectionSoulSteelMng mng)
    {
        m_collectionSoulSteelMng = mng;
        m_itemData = null;
        m_amount.EnterNumbers(0, false);
    }

    //追記
    public void SetData(GlobalData.ItemData item)
    {
        // Only unit and item fragments are accepted; any other type throws.
        if (item.item_type != GlobalData.ITEM_TYPE.UNIT_PARTS_10 && item.item_type != GlobalData.ITEM_TYPE.ITEM_PARTS_10)
        {
            throw new UnityException("Invalid item type, expected unit or item parts, but current type is " + item.item_type.ToString());
        }

        m_itemData = item;

        //item
        m_unitIcon.SetActive(false);
        m_itemIcon.SetActive(true);
        m_itemIcon.GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(m_itemData.item_id, true); //追記
        // Counts above 99999 are shown as 99999, while m_itemData.num keeps the real value.
        if (m_itemData.num > 99999)
        {
            m_amount.EnterNumbers(99999, false);
        }
        else
        {
            m_amount.EnterNumbers(m_itemData.num, false);
        }

        m_id = m_itemData.item_id;
        m_type = (ushort)m_itemData.item_type;
    }

    //追記
    public void IconClick()
    {
        // Synthesis opens only when at least 10 of the fragment are held; with fewer, a shortage
        // message is shown instead.
        if (m_itemData.num >= 10)
        {
            m_collectionSoulSteelMng.m_itemSynthesis.Open(m_itemData, m_collectionSoulSteelMng);
        }
        else
        {
            StartCoroutine(MessageDlg.ViewMessage("魂鋼が不足しています"));
        }
    }
}
