/*
 * Drives a two-tab scrollable icon list that shows units, equip items or analysis-type items,
 * depending on which Set method ran last, and tracks what the player has selected. Init must run
 * first: it creates the selection lists that every Set method clears, resets the list type, and
 * restores sort, filter and order state from PlayerPrefs. Each Set method stores its data and list
 * type, then picks a tab, and the tab handlers rebuild the list through ScrollListHandler in
 * SetList. Icons never call in directly; Update polls their select and tap flags every frame and
 * routes them to the selection methods or to info dialogs. Sort and filter buttons hand control to
 * EquipSortFilterManager dialogs and rebuild the list when those finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipListMng : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Shown through MessageDlg when SelectElementIcon finds that the counts already in
    /// m_selectElementList add up to 99 or more.
    /// </summary>
    private const string MAX_SELECTED_MESSAGE = "99個以上を選択することはできません";

    /// <summary> Filter state key for neg equip item </summary>
    private const string ITEM_FILTER_KEY = "ItemFilterSellEquipItem";

    /// <summary> Sort state key for neg equip item </summary>
    private const string ITEM_SORT_KEY = "ItemSortSellEquipItem";

    /// <summary> Filter state key for neg element item </summary>
    private const string ELEMENT_FILTER_KEY = "ElementFilterSellEquipItem";

    /// <summary> Sort state key for neg element item </summary>
    private const string ELEMENT_SORT_KEY = "ElementSortSellEquipItem";

    /// <summary> Bool key for sort order </summary>
    private const string ORDER_KEY = "OrderSellEquipItem";
    #endregion


    /// <summary>
    /// Reference to a method that will be called when an item is selected on the list. 
    /// </summary>
    public SelectionHandler OnEquipItemSelected;

    /// <summary>
    /// Content object that holds the generated icons; Update, the highlight refresh and the layout
    /// helpers all walk its children, and Init destroys them.
    /// </summary>
    public GameObject m_listParent;
    /// <summary>
    /// Template handed to SetupScrollList for both equip and item lists; m_unitIcon below is the
    /// template for unit lists.
    /// </summary>
    public GameObject m_equipIcon;
    public GameObject m_unitIcon;
    public GameObject m_scrollView;
    /// <summary>
    /// Optional; every write to it is null-checked.
    /// </summary>
    public Text m_countText;

    /// <summary>
    /// Type of item data in list
    /// </summary>
    private LIST_TYPE m_listType;

    /// <summary>
    /// Which tab's content is shown; written by the Set methods and the tab handlers, read by
    /// SetList and by Update's routing.
    /// </summary>
    public LIST_STATE m_listState;

    /// <summary>
    /// In SetEquipList an item with this id counts as equipped when the starting tab is chosen,
    /// even if GlobalData does not report it as equipped.
    /// </summary>
    public ulong m_selectpItemId;

    /// <summary>
    /// Selections hold ids that are toggled in and out by the Select methods, capped by
    /// m_selectMax.
    /// </summary>
    public List<ulong> m_selectUnitIdList;
    public List<ulong> m_selectItemIdList;
    public List<SaleElementData> m_selectElementList;
    /// <summary>
    /// The unit, equip and element sources; SetUnitList, SetEquipList and SetSaleList null out the
    /// one they do not use, so SetList must read only the source that matches m_listType.
    /// </summary>
    public List<GlobalData.UnitData> m_unitListData;
    public List<GlobalData.EquipItemData> m_equipListData;
    public List<GlobalData.ItemData> m_elementListData;

    /// <summary>
    /// Init sets 0, so nothing can be selected until a Set method runs; unit and multi lists cap at
    /// 1, while equip and sale lists take the caller's value.
    /// </summary>
    private int m_selectMax;

    /*タブ*/
    [HideInInspector]
    public bool m_inEquippedTab = true;

    /// <summary>
    /// Index 1 is shown on the active tab and index 0 on the other (see SetTabImg), so each array
    /// needs two sprites.
    /// </summary>
    public Sprite[] m_equipTabSprite = new Sprite[2];
    public Sprite[] m_freeTabSprite = new Sprite[2];
    public Image m_equipTabBtnImg;
    public Image m_freeTabBtnImg;
    
    /// <summary>
    /// Replaced on each SetList call; a NONE list type builds nothing and leaves it as it was.
    /// </summary>
    ScrollListContentController m_scrollListController;

    /// <summary>
    /// Icon scale, spacing and column count are passed to SetupScrollList and used in the grid math
    /// below; the negative spacing makes neighbouring icons overlap by 20 units.
    /// </summary>
    private const float ICON_SCALE = 0.85f;
    private const int ICON_SPACE = -20;
    private const int ICON_NUM_ROW = 4;


    /*ソート*/
    public EquipSortManager.EquipSortState m_equipSortState = EquipSortManager.EquipSortState.LV;

    /// <summary> Text label for sort state </summary>
    [SerializeField]
    private Text m_sortLabel;

    /// <summary> Button for the filter state </summary>
    [SerializeField]
    private Button m_filterBtn;

    /// <summary> Button for the sort state </summary>
    [SerializeField]
    private Button m_sortBtn;

    /// <summary> Image for the order button </summary>
    [SerializeField]
    private Image m_orderImg;

    /// <summary> Item filter state </summary>
    private bool[] m_itemFilterState;

    /// <summary> Item sort state </summary>
    private EquipSortManager.EquipSortState m_itemSortState = EquipSortManager.EquipSortState.LV;

    /// <summary> Element filter state </summary>
    private bool[] m_elementFilterState;

    /// <summary> Element sort state </summary>
    private EquipSortManager.ElementSortState m_elementSortState = EquipSortManager.ElementSortState.RARE;

    /// <summary> Order state </summary>
    private bool m_orderIsAsc;

    /// <summary>
    /// Only gates the label and order-sprite refresh in SortWait.
    /// </summary>
    public GameObject m_sortObj;
    public Button m_listOrderBtn;
    public Sprite m_listAscSprite;
    public Sprite m_listDescSprite;
    public Text m_sortText;
    /// <summary>
    /// Toggled by SetSortOrder and read only in SortWait to choose the order button sprite.
    /// </summary>
    public bool m_listDsc;

    public GameObject m_elementSaleDlg;
    /// <summary>
    /// Reset to false by ElementSaleCountWait.
    /// </summary>
    public bool m_elementSelectUpdate;

    // Use this for initialization
    void Start()
    {
        // Registration happens in Start, so the parent EquipLeftObjMng only holds this reference
        // once Start has run for this object.
        GetComponentInParent<EquipLeftObjMng>().RegisterEquipListMng(this);
    }

    // Update is called once per frame
    void Update()
    {
        // Icons report input by raising IsSelect or IsTap, which this loop polls every frame; each
        // flag is cleared before it is handled, so one press is handled once.
        if (m_listParent.transform.childCount > 0)
        {
            for (int i = 0; i < m_listParent.transform.childCount; i++)
            {
                if (m_listParent.GetChild(i).GetComponent<UnitIcon>() != null)
                {
                    // Selection is checked before tap, so if both flags are raised in the same
                    // frame the tap stays pending and is handled on the next frame.
                    if (m_listParent.GetChild(i).GetComponent<UnitIcon>().IsSelect)
                    {
                        m_listParent.GetChild(i).GetComponent<UnitIcon>().IsSelect = false;
                        SelectUnitIcon(m_listParent.GetChild(i).GetComponent<UnitIcon>().m_unitData.pcard_id);
                    }else if( m_listParent.GetChild(i).GetComponent<UnitIcon>().IsTap)
                    {
                        m_listParent.GetChild(i).GetComponent<UnitIcon>().IsTap = false;
                        CharInformationDlgManager.OpenCharInformationDlg(
                            m_listParent.GetChild(i).GetComponent<UnitIcon>().m_unitData,
                            m_listParent.GetChild(i).GetComponent<UnitIcon>(),
                            false,
                            null);
                    }
                }else if (m_listParent.GetChild(i).GetComponent<EquipListIcon>() != null)
                {
                    if(m_listParent.GetChild(i).GetComponent<EquipListIcon>().IsSelect)
                    {
                        m_listParent.GetChild(i).GetComponent<EquipListIcon>().IsSelect = false;
                        // In a MULTI_ELEMENT list the same icon type stands for equip items on the
                        // equipped tab and for analysis items on the free tab, so both the id
                        // source and the handler depend on m_listState.
                        if (m_listType != LIST_TYPE.MULTI_ELEMENT)
                        {
                            SelectEquipIcon(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_equipItemData.pitem_id);
                        }
                        else
                        {
                            if (m_listState != LIST_STATE.FREE)
                            {
                                SelectEquipIcon(m_listParent.GetChild(i).GetComponent<EquipListIcon>().GetPitemID());
                            }
                            else
                            {
                                SelectElementIcon(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_itemId);
                            }
                        }
                    }else if(m_listParent.GetChild(i).GetComponent<EquipListIcon>().IsTap)
                    {
                        m_listParent.GetChild(i).GetComponent<EquipListIcon>().IsTap = false;
                        if (m_listType != LIST_TYPE.MULTI_ELEMENT)
                        {
                            EquipInfoDlg.OpenEquipDlg(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_equipItemData, m_listParent.GetChild(i).GetComponent<EquipListIcon>(), null);
                        }
                        else
                        {
                            // On the equipped tab of a sale list a tap is consumed, because its
                            // flag was already cleared, without opening any dialog.
                            if (m_listState != LIST_STATE.FREE)
                            {
                                continue;
                            }
                            EquipInfoDlg.OpenElementDlg(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_itemId);
                        }
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// 一覧の初期化する
    /// </summary>
    public void Init()
    {
        // Any Set method, selection call or SelectClear reads these lists, so Init has to run
        // before them.
        m_selectUnitIdList = new List<ulong>();
        m_selectItemIdList = new List<ulong>();
        m_selectElementList = new List<SaleElementData>();
        // Removes the previous list's icons before a new list is built.
        m_listParent.DestroyChildObject();
        m_listType = LIST_TYPE.NONE;
        m_selectMax = 0;
        // Restores persisted sort, filter and order state; this returns early when no filter
        // button is assigned.
        InitSorting();
    }

    /// <summary>
    /// 一覧を新装セット用にセットする
    /// </summary>
    /// <param name="unit">テスト用データ</param>
    /// <param name="item">テスト用データ</param>
    public void SetMultiList(List<GlobalData.UnitData> unit, List<GlobalData.EquipItemData> item)
    {
        m_listType = LIST_TYPE.MULTI;
        m_selectUnitIdList.Clear();
        m_selectItemIdList.Clear();
        m_selectElementList.Clear();
        m_unitListData = unit;
        m_equipListData = item;
        // Unit and multi lists allow only one selection at a time.
        m_selectMax = 1;

        // The equipped tab is used only when units exist and the player was last on it;
        // m_inEquippedTab survives between calls, so the last tab carries over, and an empty unit
        // list always falls back to the free tab.
        if (m_unitListData.Count > 0 && m_inEquippedTab)
        {
            m_listState = LIST_STATE.EQUIPED;
            ClickEquipedTab();
            if (m_countText != null)
            {
                // The count shows units on the equipped tab and equip items on the free tab.
                m_countText.text = unit.Count.ToString();
            }
        }
        else
        {
            m_listState = LIST_STATE.FREE;
            ClickFreeTab();
            if (m_countText != null)
            {
                m_countText.text = item.Count.ToString();
            }
        }
    }

    /// <summary>
    /// 一覧を装備させるキャラクターをセットする
    /// </summary>
    /// <param name="unit">テスト用データ</param>
    public void SetUnitList(List<GlobalData.UnitData> unit)
    {
        m_listType = LIST_TYPE.UNIT;
        m_selectItemIdList.Clear();
        m_selectUnitIdList.Clear();
        m_selectElementList.Clear();
        m_unitListData = unit;
        m_equipListData = null;

        // The loop stops at the first unit with any of its four slots non-zero, so equipCnt ends
        // as 0 or 1 and only answers whether at least one unit has equipment.
        int equipCnt = 0;
        for (int i = 0; i < m_unitListData.Count; i++)
        {
            if (m_unitListData[i].pitem_id0 != 0 || m_unitListData[i].pitem_id1 != 0 ||
                m_unitListData[i].pitem_id2 != 0 || m_unitListData[i].pitem_id3 != 0)
            {
                equipCnt++;
                break;
            }
        }

        m_selectMax = 1;

        if (equipCnt > 0 && m_inEquippedTab)
        {
            m_listState = LIST_STATE.EQUIPED;
            ClickEquipedTab();
        }
        else
        {
            m_listState = LIST_STATE.FREE;
            ClickFreeTab();
        }
        if (m_countText != null)
        {
            m_countText.text = unit.Count.ToString();
        }
    }

    /// <summary>
    /// 一覧を装備品にセットする
    /// </summary>
    /// <param name="item">テスト用</param>
    public void SetEquipList(List<GlobalData.EquipItemData> item, int selectMax, ulong pitemId)
    {
        m_selectpItemId = pitemId;
        m_listType = LIST_TYPE.EQUIP;
        m_selectItemIdList.Clear();
        m_selectUnitIdList.Clear();
        m_selectElementList.Clear();
        m_equipListData = item;
        m_unitListData = null;
        m_selectMax = selectMax;
        // The tab handler below calls SetTabImg again, so this setting is replaced straight away.
        SetTabImg(0);
        int equipCnt = 0;
        for (int i = 0; i < m_equipListData.Count; i++)
        {
            // An item counts as equipped if GlobalData says so or if it matches pitemId; unlike
            // SetUnitList, this choice ignores m_inEquippedTab.
            if(GlobalData.IsEquipItem(m_equipListData[i].pitem_id) || pitemId == m_equipListData[i].pitem_id)
            {
                equipCnt++;
                break;
            }
        }
        if (equipCnt > 0)
        {
            m_listState = LIST_STATE.EQUIPED;
            ClickEquipedTab();
        }
        else
        {
            m_listState = LIST_STATE.FREE;
            ClickFreeTab();
        }

        if(m_countText != null)
        {
            m_countText.text = item.Count.ToString();
        }
    }

    /// <summary>
    /// 売却する装備品一覧をセットする 
    /// </summary>
    public void SetSaleList(List<GlobalData.EquipItemData> item, int selectMax, ulong pitemId = 0)
    {
        m_selectpItemId = pitemId;
        m_listType = LIST_TYPE.MULTI_ELEMENT;
        m_selectItemIdList.Clear();
        m_selectUnitIdList.Clear();
        m_selectElementList.Clear();
        m_equipListData = item;
        m_unitListData = null;
        m_selectMax = selectMax;
        SetTabImg(0);

        //売却アイテム分析魔石リストを作成
        List<GlobalData.ItemData> itemList = GlobalData.GetItemListData();
        // Rebuilt from the full item list on every call, keeping only ANALIZE-type items; these
        // back the free tab of the sale list.
        m_elementListData = new List<GlobalData.ItemData>();
        for(int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i].item_type == GlobalData.ITEM_TYPE.ANALIZE)
            {
                m_elementListData.Add(itemList[i]);
            }
        }
        // The tab depends only on whether equip items exist; m_countText is not touched here, and
        // SetList has no count case for MULTI_ELEMENT.
        if(m_equipListData.Count > 0)
        {
            ClickEquipedTab();
        }
        else
        {
            ClickFreeTab();
        }
    }

    /// <summary>
    /// 装備品を選択状態にする
    /// </summary>
    public void SelectEquipIcon(ulong pitemId)
    {
        // Toggle with a cap: a selected id is removed, and a new id is added only below
        // m_selectMax, so with a max of 1 and one item chosen, tapping another icon does nothing
        // rather than swapping.
        if (m_selectItemIdList.Contains(pitemId))
        {
            m_selectItemIdList.Remove(pitemId);
        }else if(m_selectItemIdList.Count < m_selectMax)
        {
            m_selectItemIdList.Add(pitemId);
        }

        // Every equip icon's highlight is recomputed from the list, matched on
        // m_equipItemData.pitem_id.
        for(int i = 0; i < m_listParent.transform.childCount; i++)
        {
            if(m_listParent.GetChild(i).GetComponent<EquipListIcon>() != null)
            {
                m_listParent.GetChild(i).GetComponent<EquipListIcon>().SetSelected(
                    m_selectItemIdList.Contains(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_equipItemData.pitem_id));
            }
        }
        // The callback runs after every toggle attempt, including one refused by the cap.
        if (OnEquipItemSelected != null)
        {
            OnEquipItemSelected();
        }
    }

    /// <summary>
    /// キャラクターを選択状態にする
    /// </summary>
    public void SelectUnitIcon(ulong pcardId)
    {
        // Same toggle and cap as SelectEquipIcon, but icon highlights are not refreshed and no
        // callback fires.
        if (m_selectUnitIdList.Contains(pcardId))
        {
            m_selectUnitIdList.Remove(pcardId);
        }
        else if (m_selectUnitIdList.Count < m_selectMax)
        {
            m_selectUnitIdList.Add(pcardId);
        }
    }

    public void SelectElementIcon(ushort itemId)
    {
        // Sums the counts of every entry against the cap of 99; for example, entries of 60 and 39
        // total 99, so the message is shown instead of the sale dialog.
        int allCount = 0;
        int tmpCount = 0;
        for (int i = 0; i < m_selectElementList.Count; i++)
        {
            allCount += m_selectElementList[i].count;

            if (itemId == m_selectElementList[i].itemId)
            {
                tmpCount = m_selectElementList[i].count;
            }
        }

        if (allCount < 99)
        {
            GlobalData.ItemData itemData = GlobalData.GetItemData(itemId);
            uint num = 0;
            if (itemData != null)
            {
                num = itemData.num;
            }
            // Below the cap, the element sale dialog is opened.
            m_elementSaleDlg.SetActive(true);
            StartCoroutine(ElementSaleCountWait());
        }
        else
        {
            StartCoroutine(MessageDlg.ViewMessage(MAX_SELECTED_MESSAGE));
        }
    }

    IEnumerator ElementSaleCountWait()
    {
        // Single-step coroutine: it clears the flag and ends in the same frame.
        m_elementSelectUpdate = false;

        yield break;
    }


    /// <summary>
    /// リストで選択中のものを選択解除する
    /// </summary>
    public void SelectClear()
    {
        // Only the id lists are emptied; icon highlights keep whatever state they last had.
        m_selectItemIdList.Clear();
        m_selectUnitIdList.Clear();
        m_selectElementList.Clear();
    }

    public void SetEquipSelected(List<ulong> pitemId)
    {
        m_selectItemIdList.Clear();
        // The passed list is copied, so later changes to the caller's list do not touch the
        // selection; this path skips the m_selectMax cap and does not invoke OnEquipItemSelected.
        m_selectItemIdList = new List<ulong>(pitemId);
        for (int i = 0; i < m_listParent.transform.childCount; i++)
        {
            if (m_listParent.GetChild(i).GetComponent<EquipListIcon>() != null)
            {
                m_listParent.GetChild(i).GetComponent<EquipListIcon>().SetSelected(
                    m_selectItemIdList.Contains(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_equipItemData.pitem_id));
            }
        }
    }

    public void ClickEquipedTab()
    {
        // Updating m_inEquippedTab makes later SetMultiList and SetUnitList calls, and the filter
        // and sort buttons, follow this tab.
        m_inEquippedTab = true;
        m_listState = LIST_STATE.EQUIPED;
        SetTabImg(1);
        SetList();
    }
    public void ClickFreeTab()
    {
        m_inEquippedTab = false;
        m_listState = LIST_STATE.FREE;
        SetTabImg(0);
        SetList();
    }

    private void UpdateList()
    {
        SelectClear();
        SetList();
    }

    private void SetList()
    {
        // Every rebuild drops the current selection.
        SelectClear();
        if (m_listState == LIST_STATE.EQUIPED)
        {
            // Unit lists use 224 by 222 cells and equip lists 216 by 216; the flag after
            // ICON_SCALE is true on the equipped tab and false on the free tab, and sale lists
            // pass one more true.
            switch (m_listType)
            {
                case LIST_TYPE.UNIT:
                case LIST_TYPE.MULTI:
                    m_scrollListController = ScrollListHandler.SetupScrollList(
                        this,
                        ScrollListHandler.ListTypes.UnitData,
                        m_unitIcon,
                        ScrollListHandler.TemplateTypes.UnitIcon,
                        m_listParent.transform,
                        ICON_NUM_ROW,
                        224,
                        222,
                        ICON_SPACE,
                        ICON_SCALE,
                        true);
                    break;
                case LIST_TYPE.EQUIP:
                    m_scrollListController = ScrollListHandler.SetupScrollList(
                        this,
                        ScrollListHandler.ListTypes.EquipItemData,
                        m_equipIcon,
                        ScrollListHandler.TemplateTypes.EquipListIcon,
                        m_listParent.transform,
                        ICON_NUM_ROW,
                        216,
                        216,
                        ICON_SPACE,
                        ICON_SCALE,
                        true);
                    break;
                case LIST_TYPE.MULTI_ELEMENT:
                    m_scrollListController = ScrollListHandler.SetupScrollList(
                        this,
                        ScrollListHandler.ListTypes.EquipItemData,
                        m_equipIcon,
                        ScrollListHandler.TemplateTypes.EquipListIcon,
                        m_listParent.transform,
                        ICON_NUM_ROW,
                        216,
                        216,
                        ICON_SPACE,
                        ICON_SCALE,
                        true, 
                        true);
                    break;
            }
        }
        else if (m_listState == LIST_STATE.FREE)
        {
            // On the free tab a MULTI list shows equip items, while on the equipped tab it shows
            // units.
            switch (m_listType)
            {
                case LIST_TYPE.UNIT:
                    m_scrollListController = ScrollListHandler.SetupScrollList(
                        this,
                        ScrollListHandler.ListTypes.UnitData,
                        m_unitIcon,
                        ScrollListHandler.TemplateTypes.UnitIcon,
                        m_listParent.transform,
                        ICON_NUM_ROW,
                        224,
                        222,
                        ICON_SPACE,
                        ICON_SCALE,
                        false);
                    break;
                case LIST_TYPE.EQUIP:
                case LIST_TYPE.MULTI:
                    m_scrollListController = ScrollListHandler.SetupScrollList(
                        this,
                        ScrollListHandler.ListTypes.EquipItemData,
                        m_equipIcon,
                        ScrollListHandler.TemplateTypes.EquipListIcon,
                        m_listParent.transform,
                        ICON_NUM_ROW,
                        216,
                        216,
                        ICON_SPACE,
                        ICON_SCALE,
                        false);
                    break;
                case LIST_TYPE.MULTI_ELEMENT:
                    // The only case that lists ItemData, drawn with the equip icon template.
                    m_scrollListController = ScrollListHandler.SetupScrollList(
                        this,
                        ScrollListHandler.ListTypes.ItemData,
                        m_equipIcon,
                        ScrollListHandler.TemplateTypes.EquipListIcon,
                        m_listParent.transform,
                        ICON_NUM_ROW,
                        216,
                        216,
                        ICON_SPACE,
                        ICON_SCALE,
                        false,
                        true);
                    break;
            }
        }
        // MULTI_ELEMENT and NONE lists leave the count text unchanged.
        if(m_listType == LIST_TYPE.UNIT)
        {
            if (m_countText != null)
            {
                m_countText.text = m_unitListData.Count.ToString();
            }
        }
        else if(m_listType == LIST_TYPE.EQUIP)
        {
            if (m_countText != null)
            {
                m_countText.text = m_equipListData.Count.ToString();
            }
        }
        else if(m_listType == LIST_TYPE.MULTI)
        {
            if (m_countText != null)
            {
                if (m_listState == LIST_STATE.EQUIPED)
                {
                    m_countText.text = m_unitListData.Count.ToString();
                }
                else if (m_listState == LIST_STATE.FREE)
                {
                    m_countText.text = m_equipListData.Count.ToString();
                }
            }
        }
       
    }

    /// <summary>
    /// タブボタンのイメージを切り替える
    /// </summary>
    public void SetTabImg(int equip)
    {
        // The argument must be 0 or 1: a value of 1 gives the equip tab sprite[1] and the free tab
        // sprite[0]; if either image is unassigned, nothing changes.
        if (m_equipTabBtnImg != null && m_freeTabBtnImg != null)
        {
            m_equipTabBtnImg.sprite = m_equipTabSprite[equip];
            m_freeTabBtnImg.sprite = m_freeTabSprite[1 - equip];
        }
    }

    /// <summary>
    /// 選択内容を記録する
    /// </summary>
    public void WaightSaving()
    {
    }

    /// <summary>
    /// リストの大きさを調整する
    /// </summary>
    /// <param name="num">生成するアイテムの数</param>
    /// <param name="icon_space">横間の調整値</param>
    private void SetListParentSize(int num, int icon_space,GameObject obj)
    {
        // Rounds up to whole rows: 10 icons give 10 / 4 = 2 with remainder 2, so 3 rows.
        int rowCnt = num / ICON_NUM_ROW;
        if(num % ICON_NUM_ROW != 0)
        {
            rowCnt += 1;
        }
        //Y軸のリストの大きさを設定
        int y = rowCnt * (int)obj.GetComponent<RectTransform>().sizeDelta.y;
        // Spacing is added once per row; 3 rows of 216-high icons with spacing -20 give 648 - 60 =
        // 588.
        y += rowCnt * icon_space;
        m_listParent.GetComponent<RectTransform>().sizeDelta = new Vector2(m_listParent.GetComponent<RectTransform>().sizeDelta.x, y);

        //リストのポジション
        m_listParent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        //子オブジェクトの最初のAnchorを真ん中にしておく
        for (int i = 0; i < m_listParent.transform.childCount; i++)
        {
            GameObject childObj = m_listParent.GetChild(i);
            RectTransform rect = childObj.GetComponent<RectTransform>();
            // Top-left anchor and pivot make the anchoredPosition set in SetIconPos measure from
            // the container's top-left corner.
            rect.anchorMin = new Vector2(0, 1);
            rect.anchorMax = new Vector2(0, 1);
            rect.pivot = new Vector2(0, 1);
            // Children stay hidden until SetIconPos places them a frame later.
            childObj.SetActive(false);
        }

        StartCoroutine(SetIconPos(icon_space));
    }

    private IEnumerator SetIconPos(int icon_space)
    {
        // Waits one frame before placing the icons.
        yield return null;
        for (int i = 0; i < m_listParent.transform.childCount; i++)
        {
            //子オブジェクトの位置を設定
            GameObject childObj = m_listParent.GetChild(i);
            childObj.SetActive(true);
            UnitIcon ui = childObj.GetComponent<UnitIcon>();
            Vector2 pos;
            // Index 5 in a 4-column grid is column 1, row 1; with 216-square icons and spacing
            // -20, that gives x = 216 - 20 = 196 and y = -216 + 20 = -196.
            int x = (i % ICON_NUM_ROW);
            pos.x = childObj.GetComponent<RectTransform>().sizeDelta.x * x + icon_space * x;
            int y = i / ICON_NUM_ROW;
            pos.y = -childObj.GetComponent<RectTransform>().sizeDelta.y * y - icon_space * y;
            childObj.GetComponent<RectTransform>().anchoredPosition = pos;
        }
    }

    public void ClickSortBtn()
    {
        // Prevents a second sort dialog while one is open.
        if (EquipSortFilterManager.IsActive)
        {
            return;
        }
        StartCoroutine(SortWait());
    }

    private IEnumerator SortWait()
    {
        // Polls every frame until the dialog closes; if the dialog reports no update, nothing
        // changes.
        EquipSortFilterManager.OpenEquipSortDlg(m_equipSortState);
        while (EquipSortFilterManager.IsActive)
        {
            yield return null;
        }
        if (EquipSortFilterManager.IsUpdate)
        {
            m_equipSortState = EquipSortFilterManager.EquipSort;
            UpdateList();

            if (m_sortObj != null)
            {
                m_sortText.text = "ソート/" + EquipSortFilterManager.SetEquipSortText(m_equipSortState);
                m_listOrderBtn.GetComponent<Image>().sprite = (m_listDsc ? m_listDescSprite : m_listAscSprite);
            }
        }
    }

    public void SetSortOrder()
    {
        // Only the list is rebuilt here; the order button sprite is refreshed only inside
        // SortWait.
        m_listDsc = !m_listDsc;
        UpdateList();
    }

    #region Sort functions

    /// <summary>
    /// Initializes the info dialog filters.
    /// </summary>
    private void InitSorting()
    {
        // Check if we have a filter button, if we do then we want to
        // use the filters.
        if (m_filterBtn == null)
        {
            // Without a filter button, nothing is loaded, the fields keep their initial values and
            // PlayerPrefs is left untouched.
            return;
        }

        // Set filters
        SetItemFilter(EquipSortFilterManager.LoadEquipFilter(ITEM_FILTER_KEY));
        // The element setters run after the item setters and write to the same label and buttons,
        // so afterwards these show the element filter and sort.
        SetElementFilter(EquipSortFilterManager.LoadElementFilter(ELEMENT_FILTER_KEY));

        // Set item sort
        if (!PlayerPrefs.HasKey(ITEM_SORT_KEY))
        {
            // Each setter also writes its value back to PlayerPrefs and saves, so the defaults are
            // stored on the first run.
            SetItemSort(EquipSortManager.EquipSortState.LV);
        }
        else
        {
            SetItemSort((EquipSortManager.EquipSortState)PlayerPrefs.GetInt(ITEM_SORT_KEY));
        }

        // Set element sort
        if (!PlayerPrefs.HasKey(ELEMENT_SORT_KEY))
        {
            SetElementSort(EquipSortManager.ElementSortState.RARE);
        }
        else
        {
            SetElementSort((EquipSortManager.ElementSortState)PlayerPrefs.GetInt(ELEMENT_SORT_KEY));
        }

        // Sort order
        if (!PlayerPrefs.HasKey(ORDER_KEY))
        {
            SetOrder(false);
        }
        else
        {
            // A stored 1 means ascending; any other value reads as descending.
            SetOrder(PlayerPrefs.GetInt(ORDER_KEY) == 1 ? true : false);
        }
    }

    /// <summary>
    /// Sets the equip item filter.
    /// </summary>
    /// <param name="state">New state</param>
    private void SetItemFilter(bool[] state)
    {
        // Arrays are reference types, so the field and the manager share one array, and a change
        // through either is seen by both.
        m_itemFilterState = state;
        EquipSortFilterManager.EquipFilter = m_itemFilterState;
        EquipSortFilterManager.SaveEquipFilter(ITEM_FILTER_KEY);
        UpdateItemFilterSprites();
    }

    /// <summary>
    /// Sets the element filter.
    /// </summary>
    /// <param name="state">New state</param>
    private void SetElementFilter(bool[] state)
    {
        m_elementFilterState = state;
        EquipSortFilterManager.ElementFilter = m_elementFilterState;
        EquipSortFilterManager.SaveElementFilter(ELEMENT_FILTER_KEY);
        UpdateElementFilterSprites();
    }

    /// <summary>
    /// Sets item sort button.
    /// </summary>
    /// <param name="state">New state</param>
    private void SetItemSort(EquipSortManager.EquipSortState state)
    {
        // The chained assignment gives the manager and the field the same value; the enum is
        // stored as an int and cast back in InitSorting.
        EquipSortFilterManager.EquipSort = m_itemSortState = state;
        PlayerPrefs.SetInt(ITEM_SORT_KEY, (int)EquipSortFilterManager.EquipSort);
        PlayerPrefs.Save();
        m_sortLabel.text = EquipSortFilterManager.EquipSortText;
        UpdateItemSortSprites();
    }

    /// <summary>
    /// Sets element sort button.
    /// </summary>
    /// <param name="state">New state</param>
    private void SetElementSort(EquipSortManager.ElementSortState state)
    {
        EquipSortFilterManager.ElementSort = m_elementSortState = state;
        PlayerPrefs.SetInt(ELEMENT_SORT_KEY, (int)EquipSortFilterManager.ElementSort);
        PlayerPrefs.Save();
        m_sortLabel.text = EquipSortFilterManager.ElementSortText;
        UpdateElementSortSprites();
    }

    /// <summary>
    /// Sets the sort order.
    /// </summary>
    /// <param name="asc">New state</param>
    private void SetOrder(bool asc)
    {
        // The manager's static flag is how the chosen order reaches the sorting code.
        m_orderIsAsc = asc;
        EquipSortFilterManager.s_isAscendingOrder = m_orderIsAsc;
        PlayerPrefs.SetInt(ORDER_KEY, asc ? 1 : 0);
        PlayerPrefs.Save();
        UpdateOrderSprite();
    }

    /// <summary>
    /// Update item filter button sprite.
    /// </summary>
    private void UpdateItemFilterSprites()
    {
        m_filterBtn.GetComponent<Image>().sprite = EquipSortFilterManager.EquipFilterSprite;
        m_filterBtn.spriteState = EquipSortFilterManager.EquipFilterSpriteState;
    }

    /// <summary>
    /// Update element filter button sprite.
    /// </summary>
    private void UpdateElementFilterSprites()
    {
        m_filterBtn.GetComponent<Image>().sprite = EquipSortFilterManager.ElementFilterSprite;
        m_filterBtn.spriteState = EquipSortFilterManager.ElementFilterSpriteState;
    }

    /// <summary>
    /// Update item sort button sprite.
    /// </summary>
    private void UpdateItemSortSprites()
    {
        m_sortBtn.GetComponent<Image>().sprite = EquipSortFilterManager.EquipSortSprite;
        m_sortBtn.spriteState = EquipSortFilterManager.EquipSortSpriteState;
    }

    /// <summary>
    /// Update element sort button sprite.
    /// </summary>
    private void UpdateElementSortSprites()
    {
        m_sortBtn.GetComponent<Image>().sprite = EquipSortFilterManager.ElementSortSprite;
        m_sortBtn.spriteState = EquipSortFilterManager.ElementSortSpriteState;
    }

    /// <summary>
    /// Update order button sprite.
    /// </summary>
    private void UpdateOrderSprite()
    {
        m_orderImg.sprite = EquipSortFilterManager.OrderSprite;
    }

    /// <summary>
    /// Event for filter button clicked.
    /// </summary>
    public void OnFilterButtonClicked()
    {
        // Don't do anything if filter dialog is already active
        if (EquipSortFilterManager.IsActive)
        {
            return;
        }

        // The equipped tab opens the equip filter and the free tab opens the element filter.
        if (m_inEquippedTab)
        {
            EquipSortFilterManager.OpenEquipFilterDlg((bool wasUpdated) =>
            {
                // The callback ignores wasUpdated; whenever it runs, it reapplies and saves the
                // filter, then rebuilds the list, which also clears the selection.
                SetItemFilter(EquipSortFilterManager.EquipFilter);
                SetList();
            });
        }
        else
        {
            EquipSortFilterManager.OpenElementFilterDlg((bool wasUpdated) =>
            {
                SetElementFilter(EquipSortFilterManager.ElementFilter);
                SetList();
            });
        }
    }

    /// <summary>
    /// Event for sort button clicked.
    /// </summary>
    public void OnSortButtonClicked()
    {
        // Don't do anything if sort dialog is already active
        if (EquipSortFilterManager.IsActive)
        {
            return;
        }

        if (m_inEquippedTab)
        {
            // Like the filter callbacks, these ignore wasUpdated; UpdateList clears the selection
            // before rebuilding.
            EquipSortFilterManager.OpenEquipSortDlg((bool wasUpdated) =>
            {
                SetItemSort(EquipSortFilterManager.EquipSort);
                UpdateList();
            });
        }
        else
        {
            EquipSortFilterManager.OpenElementSortDlg((bool wasUpdated) =>
            {
                SetElementSort(EquipSortFilterManager.ElementSort);
                UpdateList();
            });
        }
    }

    /// <summary>
    /// Event for sort order button clicked.
    /// </summary>
    public void OnOrderButtonClicked()
    {
        // Flips, saves and rebuilds at once, with no dialog.
        SetOrder(!m_orderIsAsc);
        UpdateList();
    }

    #endregion Sort functions

    #region Constants
    /// <summary>
    /// EQUIPED is the equipped tab and FREE is the other tab; SetList picks its content from this
    /// together with LIST_TYPE.
    /// </summary>
    public enum LIST_STATE
    {
        EQUIPED,
        FREE,
    }
    /// <summary>
    /// NONE only holds between Init and the first Set call; SetList builds nothing for it.
    /// </summary>
    private enum LIST_TYPE
    {
        NONE,

        UNIT,
        EQUIP,
        MULTI,
        MULTI_ELEMENT,
    }
    #endregion
    
    /// <summary>
    /// Reference to a method that will be called when an item is selected on the list. 
    /// </summary>
    public delegate void SelectionHandler();

    /// <summary>
    /// One selected element entry made of an item id and a quantity; SelectElementIcon adds up the
    /// quantities to check the 99 cap.
    /// </summary>
    public class SaleElementData
    {
        public ushort itemId;
        public int count;
    }
}
