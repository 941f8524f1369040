/*
 * Shows a single-instance equipment detail popup and a smaller element item popup, both driven
 * through static calls on the registered instance. Start registers the first instance in
 * s_instance and hides both popups. OpenEquipDlg fills in rarity, the equipping unit, lock state,
 * name, icon and the main and bonus status rows from an EquipItemData. The lock button runs
 * ItemLock, which toggles the lock flag, sends it to the server, and refreshes both this popup and
 * the list icon that opened it. CloseDlg hides both popups and runs the callback that was handed
 * to OpenEquipDlg.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;


public class EquipInfoDlg : MonoBehaviour {

    public GlobalData.EquipItemData m_equipItemData;
    public GameObject m_dlgObj;
    public Image m_itemIcon;
    public Text m_itemName;
    public Image m_rarelity;
    public Sprite[] m_rarelitySprite;
    public Sprite[] m_statusSprite;
    public GameObject m_unitIcon;
    public GameObject m_unitIconPrefab;
    public Button m_lockIcon;
    public GameObject m_mainStatusObj;
    public GameObject m_subStatusObj1;
    public GameObject m_subStatusObj2;
    public GameObject m_subStatusObj3;

    /// <summary>
    /// Set by OpenEquipDlg, then run and cleared by CloseDlg, so it runs at most once for each
    /// open.
    /// </summary>
    private Action        m_callback;
    /// <summary>
    /// The list icon that opened the popup, or null; ItemLock asks it to refresh its lock mark.
    /// </summary>
    private EquipListIcon m_icon;

    public Sprite[] m_rockIconSprite;

    //--------------------
    public GameObject m_elementDlgObj;
    public Image m_elementIcon;
    public Text m_elementName;
    public Image m_elementRarelity;
    //--------------------

    //static ------------------------------------------->
    public static EquipInfoDlg s_instance = null;
    //<-------------------------------------------- static


    void Start()
    {
        // Only the first instance registers; a later instance neither replaces it nor runs Init.
        if (s_instance == null)
        {
            s_instance = this;
            Init();
        }
    }

    // Update is called once per frame
    void Update()
    {
    
    }

    /// <summary>
    /// Static, so callers need no reference; it does nothing until Start has registered an
    /// instance. It hides both popups and destroys any unit icon left under m_unitIcon.
    /// </summary>
    public static void Init()
    {
        if (s_instance == null)
        {
            return;
        }

        s_instance.m_dlgObj.SetActive(false);

        //------------
        s_instance.m_elementDlgObj.SetActive(false);
        //-------------

        //各ユニットをいれとくSlotを削除
        GameObjectEx.DestroyChildObject(s_instance.m_unitIcon);
    }

    public static void OpenEquipDlg(GlobalData.EquipItemData data, EquipListIcon icon, Action callback = null)
    {
        if (s_instance == null)
        {
            return;
        }

        s_instance.m_callback       = callback;
        s_instance.m_icon           = icon;

        s_instance.m_dlgObj.SetActive(true);

        s_instance.m_equipItemData  = data;
        // Rarity is 1-based here: rare 3 selects m_rarelitySprite[2].
        s_instance.m_rarelity.sprite = s_instance.m_rarelitySprite[data.rare - 1];

        //各ユニットをいれとくSlotを削除
        GameObjectEx.DestroyChildObject(s_instance.m_unitIcon);
        // A nonzero result from GetEquipUnit is the owning unit's id. The container is shown even
        // when that unit cannot be found, and it then stays empty because the old icons were just
        // destroyed.
        if (GlobalData.GetEquipUnit(data.pitem_id) != 0)
        {
            s_instance.m_unitIcon.SetActive(true);

            GlobalData.UnitData unit = GlobalData.GetUnitData(GlobalData.GetEquipUnit(data.pitem_id));

            if (unit != null && unit.pcard_id != 0)
            {
                // The icon needs Init before SetData, and it is parented without keeping its world
                // position.
                GameObject obj = Instantiate(s_instance.m_unitIconPrefab);

                obj.GetComponent<UnitIcon>().Init();
                obj.GetComponent<UnitIcon>().SetData(unit, UnitIcon.INFO_TYPE.NORMAL, false, false, false);
                GameObjectEx.SetParent(obj, s_instance.m_unitIcon, false);
            }
        }
        else
        {
            s_instance.m_unitIcon.SetActive(false);
        }


        s_instance.m_lockIcon.GetComponent<Image>().sprite = s_instance.m_equipItemData.lock_flg == 0 ? s_instance.m_rockIconSprite[0] : s_instance.m_rockIconSprite[1];



        s_instance.m_itemName.text = data.name;
        s_instance.m_itemIcon.sprite = GlobalData.GetEquipItemIconSprite(s_instance.m_equipItemData.type, s_instance.m_equipItemData.shape, s_instance.m_equipItemData.rare);

        // Each bonus row is shown only when its bonus level is nonzero; its text is filled further
        // down only if the row is shown.
        s_instance.m_subStatusObj1.SetActive(data.bonus0 != 0);
        s_instance.m_subStatusObj2.SetActive(data.bonus1 != 0);
        s_instance.m_subStatusObj3.SetActive(data.bonus2 != 0);

        Sprite            mainSprite = null;
        GlobalData.EQUIP_STATUS mainStatus = GlobalData.EQUIP_STATUS.NONE;
        // The main status icon comes from a fixed index for each equip type; a type not listed
        // leaves the sprite null and the status NONE.
        switch (data.type)
        {
            case GlobalData.EQUIP_TYPE.ATK:   mainSprite = s_instance.m_statusSprite[1]; mainStatus = GlobalData.EQUIP_STATUS.ATK;   break;
            case GlobalData.EQUIP_TYPE.GUARD: mainSprite = s_instance.m_statusSprite[2]; mainStatus = GlobalData.EQUIP_STATUS.DEF;   break;
            case GlobalData.EQUIP_TYPE.BOOST: mainSprite = s_instance.m_statusSprite[3]; mainStatus = GlobalData.EQUIP_STATUS.SPEED; break;
            case GlobalData.EQUIP_TYPE.LIFE:  mainSprite = s_instance.m_statusSprite[0]; mainStatus = GlobalData.EQUIP_STATUS.HP;    break;
        }

        s_instance.m_mainStatusObj.GetComponent<Image>().sprite = mainSprite;
        GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_mainStatusObj, 0), 0).GetComponent<Text>().text =
            GlobalData.GetEquipLvStatusStr(data.status, data.limit_break_lv, true, mainStatus);


        // Bonus sprites are indexed by status value minus one and are set even on hidden rows.
        // When no bonus data is found, the rows keep their previous sprites and text.
        GlobalData.EquipBonusData bonusData = GlobalData.GetEquipBonusData(data.bonus_id);
        if(bonusData != null)
        {
            s_instance.m_subStatusObj1.GetComponent<Image>().sprite = s_instance.m_statusSprite[(int)bonusData.status0 - 1];
            s_instance.m_subStatusObj2.GetComponent<Image>().sprite = s_instance.m_statusSprite[(int)bonusData.status1 - 1];
            s_instance.m_subStatusObj3.GetComponent<Image>().sprite = s_instance.m_statusSprite[(int)bonusData.status2 - 1];

            if(s_instance.m_subStatusObj1.activeSelf)
            {
                GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_subStatusObj1, 0), 0).GetComponent<Text>().text =
                    GlobalData.GetEquipLvStatusStr(bonusData.status0_param, data.bonus0, false, bonusData.status0);
            }
            if(s_instance.m_subStatusObj2.activeSelf)
            {
                GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_subStatusObj2, 0), 0).GetComponent<Text>().text =
                    GlobalData.GetEquipLvStatusStr(bonusData.status1_param, data.bonus1, false, bonusData.status1);
            }
            if(s_instance.m_subStatusObj3.activeSelf)
            {
                GameObjectEx.GetChild(GameObjectEx.GetChild(s_instance.m_subStatusObj3, 0), 0).GetComponent<Text>().text =
                    GlobalData.GetEquipLvStatusStr(bonusData.status2_param, data.bonus2, false, bonusData.status2);
            }
        }
    }
    //--------------------
    public static void OpenElementDlg(ushort itemId)
    {
        if (s_instance == null)
        {
            return;
        }

        GlobalData.ItemData itemData = GlobalData.GetItemData(itemId);
        // Unknown items, null or with item_id 0, return silently without showing the popup.
        if (itemData == null || itemData.item_id == 0) { return; }

        s_instance.m_elementRarelity.sprite = s_instance.m_rarelitySprite[itemData.rare - 1];
        s_instance.m_elementIcon.sprite = GlobalData.GetItemIconSprite(itemData.item_id, true);
        s_instance.m_elementDlgObj.SetActive(true);
        s_instance.m_elementName.text = itemData.name;
    }
    //--------------------
    public void CloseDlg()
    {
        m_dlgObj.SetActive(false);

        //--------------
        m_elementDlgObj.SetActive(false);
        //--------------

        m_equipItemData = null;
        // By the time the callback runs, the popups are already hidden and m_equipItemData is
        // null.
        if(m_callback != null)
        {
            m_callback();
            m_callback = null;
        }
    }

    public void ClickLockIcon()
    {
        StartCoroutine(ItemLock());
    }

    /// <summary>
    /// Shows the loading overlay, flips lock_flg locally, then waits for SendEquipLock with the
    /// item's pitem_id. After the request returns, the lock icon, the list icon and the message all
    /// follow the flipped flag. The overlay is ended before the confirmation message is shown.
    /// </summary>
    public IEnumerator ItemLock()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        // lock_flg 0 becomes 1; 1, or any other value, becomes 0.
        m_equipItemData.lock_flg = m_equipItemData.lock_flg == 0 ? (byte)1 : (byte)0;
        yield return ServerData.SendEquipLock(m_equipItemData.pitem_id);

        m_lockIcon.GetComponent<Image>().sprite = m_equipItemData.lock_flg == 0 ? m_rockIconSprite[0] : m_rockIconSprite[1];

        if(m_icon != null)
        {
            m_icon.LockUpdate();
        }

            LoadWaitDlgManager.LoadEnd();
        if (m_equipItemData.lock_flg == 0)
        {
            yield return MessageDlg.ViewMessage("アンロックしました。");
        }
        else
        {
            yield return MessageDlg.ViewMessage("ロックしました。");
        }
    }
}
