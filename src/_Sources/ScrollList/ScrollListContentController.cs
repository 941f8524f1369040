/*
 * Shows a long grid of unit, equipment or item icons in a vertical ScrollRect while only ever
 * creating about five rows of icon GameObjects. One of the Init overloads stores the data source,
 * layout sizes and click callbacks, then InitializeList clears the content and calls UpdateList.
 * UpdateList rebuilds or takes the data list, sizes the content to hold every row, and has
 * CreateRowBlock instantiate the top block of rows. After that, each scroll change goes through
 * UpdateRows to PlaceRowBlock and PlaceRow. These move row lists that have left the visible block
 * to the newly needed row indices and refill them with that row's data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script handles the loading and destroying of icons on the scroller.
/// Should be added to the content of the scroller.
/// </summary>

public class ScrollListContentController : MonoBehaviour
{
    /// <summary>
    /// For unit lists, selects whether icons are driven through ListUnitIcon or UnitIcon. Item
    /// lists use the EquipListIcon component whatever this holds.
    /// </summary>
    private ScrollListHandler.TemplateTypes m_templateType;
    /// <summary>
    /// Drives every switch in the class. ManualUnit and ManualItem show the list handed to Init as
    /// given. UnitData, EquipItemData and ItemData (the last only without a sell manager) rebuild
    /// their list in UpdateList from m_unitIconGroup or m_equipListMng.
    /// </summary>
    private ScrollListHandler.ListTypes     m_listType;
    private List<GlobalData.UnitData>       m_unitDataList;
    /// <summary>
    /// The same list reference the caller passed in. The caller can change it and then call
    /// UpdatedSelectionIcons to refresh the highlight.
    /// </summary>
    private List<GlobalData.UnitData>       m_selectedUnits;
    /// <summary>
    /// Assigned from outside, not by any Init. For UnitData lists it is the filtered source. For
    /// the ListUnitIcon template it supplies selection, form, sort and disabled-card state, so it
    /// must be set before such rows are created.
    /// </summary>
    public UnitIconGroup                    m_unitIconGroup         = null;

    private List<GlobalData.EquipItemData>  m_equipDataList;
    private List<GlobalData.ItemData>       m_itemDataList;
    /// <summary>
    /// Assigned from outside. It is the source for UnitData lists when m_unitIconGroup is null, for
    /// EquipItemData lists, and for ItemData lists without a sell manager. It also supplies the
    /// sort direction, sort state and the selected item ids.
    /// </summary>
    public EquipListMng                     m_equipListMng          = null;

    EquipItemManager                        m_equipItemManager;
    SellItemManager                         m_sellItemManager;

    /// <summary>
    /// In sell mode, true shows equipment entries as stacks of their base item with its owned
    /// count, instead of as individual equipment with a sell-selection mark.
    /// </summary>
    bool                                    m_isElement             = false;

    /// <summary>
    /// Maps a row index to the GameObjects that make up that row. Entries are never destroyed while
    /// scrolling; PlaceRow moves an entry to a new key and refills its objects. Keys can be
    /// negative for a moment during a forced refresh.
    /// </summary>
    private Dictionary<int, List<GameObject>> m_iconsPerRowCollection;
    private GameObject  m_iconTemplate;
    /// <summary>
    /// The last fromRow computed from the scroll position. It starts at -1 so the first scroll
    /// event after a rebuild is never skipped as unchanged.
    /// </summary>
    private int         m_currentlyDisplayedRow = -1;
    /// <summary>
    /// Set to the data count at the end of each UpdateList branch.
    /// </summary>
    private int         m_currentAmountOfIconsDisplayed = -1;
    /// <summary>
    /// Computed as ceil(count / m_totalCols) in UpdateList. It stays -1 until the first UpdateList
    /// runs.
    /// </summary>
    private int         m_totalRows = -1;
    private int         m_totalCols = -1;
    private float       m_iconWidth;
    private float       m_iconHeight;
    private float       m_iconScale;
    /// <summary>
    /// The meaning depends on the list type. For UnitData built from m_equipListMng, true keeps
    /// units with any of their four item slots filled, and false keeps units with all slots empty.
    /// For EquipItemData, it picks which side of GlobalData.IsEquipItem is kept.
    /// </summary>
    private bool        m_isEquipped = false;
    /// <summary>
    /// When true, the EquipItemData filter keeps every item no matter what m_isEquipped says.
    /// </summary>
    private bool        m_ignoreIsEquipItem = false;
    /// <summary>
    /// Set only by ForceUpdateRows and cleared at the end of PlaceRowBlock. While it is true,
    /// UpdateRows skips its same-row check and every pooled row is refilled.
    /// </summary>
    private bool        m_forceUpdateRows = false;
    /// <summary>
    /// Stays false until InitializeList has built the first rows. UpdateRows returns early before
    /// then.
    /// </summary>
    private bool        m_rowsAreInitialized = false;
    /// <summary>
    /// Holds the UnitIcon components of ManualUnit icons with the UnitIcon template, so
    /// UpdatedSelectionIcons can reach them without searching the hierarchy.
    /// </summary>
    private List<UnitIcon> m_currentActiveIcons;
    private System.Action<ulong> m_buttonSelection;
    private System.Action<ushort> m_buttonElementSelection;
    private System.Action<GlobalData.UnitData, UnitIcon, System.Action> m_buttonDetailUnit;
    private System.Action<GlobalData.EquipItemData, EquipListIcon, System.Action> m_buttonDetailItem;
    private UnitIcon.INFO_TYPE m_unitIconInfoType;
    /// <summary>
    /// The pitem_id shown as selected in a ManualItem list that has no sell manager. The Init
    /// default is 0.
    /// </summary>
    ulong m_equippedItem;

    #region INITIALIZE
    /// <summary>
    /// Sets up a ManualUnit list of UnitIcon templates. selectedUnits decides which icons start
    /// highlighted, onSelection receives the tapped unit's pcard_id, and onDetail runs on a long
    /// press.
    /// </summary>
    public void
    Init(
        List<GlobalData.UnitData> unitList,
        List<GlobalData.UnitData> selectedUnits,
        GameObject                iconTemplate,
        int                       totalCols,
        float                     iconWidth,
        float                     iconHeight,
        float                     iconScale = 1,
        System.Action<ulong>      onSelection = null,
        System.Action<GlobalData.UnitData, UnitIcon, System.Action> onDetail = null,
        UnitIcon.INFO_TYPE unitIconInfoType = UnitIcon.INFO_TYPE.NORMAL)
    {
        // The ScrollRect reports a Vector2, so this binds the private UpdateRows(Vector2)
        // overload. Every scroll movement from now on can move pooled rows.
        this.GetComponentInParent<ScrollRect>().onValueChanged.AddListener(UpdateRows);

        m_unitDataList      = unitList;
        m_selectedUnits     = selectedUnits;
        m_templateType      = ScrollListHandler.TemplateTypes.UnitIcon;
        m_listType          = ScrollListHandler.ListTypes.ManualUnit;
        m_iconTemplate      = iconTemplate;
        m_totalCols         = totalCols;
        m_iconWidth         = iconWidth;
        m_iconHeight        = iconHeight;
        m_iconScale         = iconScale;
        m_buttonSelection   = onSelection;
        m_buttonDetailUnit  = onDetail;
        m_unitIconInfoType  = unitIconInfoType;

        // Anchoring and pivoting the template at the top-left lets each icon's localPosition be a
        // plain offset from the content's top-left corner: x grows to the right and y grows
        // downward as a negative value.
        m_iconTemplate.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().pivot     = new Vector2(0, 1);
        InitializeList();
    }

    /// <summary>
    /// Same ManualUnit setup, but it also keeps an EquipItemData-related manager whose
    /// RefreshCharacterIcon runs after a long-press detail closes. This overload does not touch
    /// m_selectedUnits, so any earlier value stays. Each overload writes only its own fields, and
    /// the rest keep what a previous Init set.
    /// </summary>
    public void
    Init(
        EquipItemManager equipItemManager,
        List<GlobalData.UnitData> unitList,
        GameObject iconTemplate,
        int totalCols,
        float iconWidth,
        float iconHeight,
        float iconScale = 1,
        System.Action<ulong> onSelection = null,
        System.Action<GlobalData.UnitData, UnitIcon, System.Action> onDetail = null,
        UnitIcon.INFO_TYPE unitIconInfoType = UnitIcon.INFO_TYPE.NORMAL,
        bool isEquipped = false,
        bool ignoreIsEquipItem = false)
    {
        this.GetComponentInParent<ScrollRect>().onValueChanged.AddListener(UpdateRows);

        m_equipItemManager  = equipItemManager;
        m_unitDataList      = unitList;
        m_templateType      = ScrollListHandler.TemplateTypes.UnitIcon;
        m_listType          = ScrollListHandler.ListTypes.ManualUnit;
        m_iconTemplate      = iconTemplate;
        m_totalCols         = totalCols;
        m_iconWidth         = iconWidth;
        m_iconHeight        = iconHeight;
        m_iconScale         = iconScale;
        m_buttonSelection   = onSelection;
        m_buttonDetailUnit  = onDetail;
        m_unitIconInfoType  = unitIconInfoType;
        m_isEquipped        = isEquipped;
        m_ignoreIsEquipItem = ignoreIsEquipItem;

        m_iconTemplate.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().pivot     = new Vector2(0, 1);
        InitializeList();
    }

    /// <summary>
    /// Sets up a ManualItem list of equipment icons. equippedItem marks one pitem_id as selected,
    /// and the long-press completion refreshes the current unit's items when the inspected item is
    /// one of its four slots.
    /// </summary>
    public void
    Init(
        EquipItemManager equipItemManager,
        List<GlobalData.EquipItemData> itemList,
        GameObject iconTemplate,
        int totalCols,
        float iconWidth,
        float iconHeight,
        float iconScale = 1,
        System.Action<ulong> onSelection = null,
        System.Action<GlobalData.EquipItemData, EquipListIcon, System.Action> onDetail = null,
        ulong equippedItem = 0,
        bool isEquipped = false,
        bool ignoreIsEquipItem = false)
    {
        this.GetComponentInParent<ScrollRect>().onValueChanged.AddListener(UpdateRows);

        m_equipItemManager  = equipItemManager;
        m_equipDataList     = itemList;
        m_templateType      = ScrollListHandler.TemplateTypes.EquipListIcon;
        m_listType          = ScrollListHandler.ListTypes.ManualItem;
        m_iconTemplate      = iconTemplate;
        m_totalCols         = totalCols;
        m_iconWidth         = iconWidth;
        m_iconHeight        = iconHeight;
        m_iconScale         = iconScale;
        m_buttonSelection   = onSelection;
        m_buttonDetailItem  = onDetail;
        m_equippedItem      = equippedItem;
        m_isEquipped        = isEquipped;
        m_ignoreIsEquipItem = ignoreIsEquipItem;

        m_iconTemplate.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().pivot     = new Vector2(0, 1);
        InitializeList();
    }

    /// <summary>
    /// Sets up a ManualItem list in sell mode. With a sell manager present, CreateRow and PlaceRow
    /// mark icons from SellItemManager.SelectedItems, or show item counts when isElement is true.
    /// </summary>
    public void
    Init(
        SellItemManager sellItemManager,
        List<GlobalData.EquipItemData> itemList,
        GameObject iconTemplate,
        int totalCols,
        float iconWidth,
        float iconHeight,
        float iconScale = 1,
        System.Action<ulong> onSelection = null,
        System.Action<GlobalData.EquipItemData, EquipListIcon, System.Action> onDetail = null,
        bool isElement = false)
    {
        this.GetComponentInParent<ScrollRect>().onValueChanged.AddListener(UpdateRows);

        m_sellItemManager   = sellItemManager;
        m_equipDataList     = itemList;
        m_templateType      = ScrollListHandler.TemplateTypes.EquipListIcon;
        m_listType          = ScrollListHandler.ListTypes.ManualItem;
        m_iconTemplate      = iconTemplate;
        m_totalCols         = totalCols;
        m_iconWidth         = iconWidth;
        m_iconHeight        = iconHeight;
        m_iconScale         = iconScale;
        m_buttonSelection   = onSelection;
        m_buttonDetailItem  = onDetail;
        m_isElement         = isElement;

        m_iconTemplate.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().pivot     = new Vector2(0, 1);
        InitializeList();
    }

    /// <summary>
    /// Sets up an ItemData list of plain items. The selection callback takes a ushort item id and
    /// is stored separately in m_buttonElementSelection. It is only wired to icons because a sell
    /// manager is present.
    /// </summary>
    public void
    Init(
        SellItemManager sellItemManager,
        List<GlobalData.ItemData> itemList,
        GameObject iconTemplate,
        int totalCols,
        float iconWidth,
        float iconHeight,
        float iconScale = 1,
        System.Action<ushort> onSelection = null,
        System.Action<GlobalData.EquipItemData, EquipListIcon, System.Action> onDetail = null,
        bool isElement = false)
    {
        this.GetComponentInParent<ScrollRect>().onValueChanged.AddListener(UpdateRows);

        m_sellItemManager   = sellItemManager;
        m_itemDataList      = itemList;
        m_templateType      = ScrollListHandler.TemplateTypes.EquipListIcon;
        m_listType          = ScrollListHandler.ListTypes.ItemData;
        m_iconTemplate      = iconTemplate;
        m_totalCols         = totalCols;
        m_iconWidth         = iconWidth;
        m_iconHeight        = iconHeight;
        m_iconScale         = iconScale;
        m_buttonElementSelection    = onSelection;
        m_buttonDetailItem  = onDetail;
        m_isElement         = isElement;

        m_iconTemplate.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().pivot     = new Vector2(0, 1);
        InitializeList();
    }

    /// <summary>
    /// Sets up a list whose data is built entirely inside UpdateList from m_unitIconGroup or
    /// m_equipListMng, so those public fields must be assigned before this call. No click or detail
    /// callbacks are set here.
    /// </summary>
    public void
    Init(
        ScrollListHandler.TemplateTypes templateType,
        ScrollListHandler.ListTypes listType,
        GameObject iconTemplate,
        int totalCols,
        float iconWidth,
        float iconHeight,
        float iconScale = 1,
        bool isEquipped = false,
        bool ignoreIsEquipItem = false)
    {
        this.GetComponentInParent<ScrollRect>().onValueChanged.AddListener(UpdateRows);

        m_templateType      = templateType;
        m_listType          = listType;
        m_iconTemplate      = iconTemplate;
        m_totalCols         = totalCols;
        m_iconWidth         = iconWidth;
        m_iconHeight        = iconHeight;
        m_iconScale         = iconScale;
        m_isEquipped        = isEquipped;
        m_ignoreIsEquipItem = ignoreIsEquipItem;

        m_iconTemplate.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        m_iconTemplate.GetComponent<RectTransform>().pivot     = new Vector2(0, 1);
        InitializeList();
    }

    /// <summary>
    /// Builds the list from scratch. Every Init ends here, and so does every change of data source.
    /// </summary>
    private void
    InitializeList()
    {
        // Grid layout and content size fitting are removed because this class places each icon and
        // sets the content height itself. A layout group left in place would keep overriding those
        // positions and sizes.
        if(GetComponent<GridLayoutGroup>() != null)
        {
            GameObjectEx.RemoveComponentImmediate<GridLayoutGroup>(this.gameObject);
        }
        if(GetComponent<ContentSizeFitter>() != null)
        {
            GameObjectEx.RemoveComponentImmediate<ContentSizeFitter>(this.gameObject);
        }

        // Walks backwards so that removing children cannot shift the indices still to be visited.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(GameObjectEx.GetChild(this.gameObject, i));
        }

        // Must exist before UpdateList, because ClearIcons and CreateRow use it without a null
        // check.
        m_currentActiveIcons = new List<UnitIcon>();
        UpdateList();
        // Set only after the first rows exist, so scroll events before this point cannot reach
        // PlaceRowBlock with an empty or null row map.
        m_rowsAreInitialized = true;
    }

    /// <summary>
    /// Re-applies the highlight to every tracked UnitIcon, using the current contents of
    /// m_selectedUnits. It does nothing for lists that never register icons in
    /// m_currentActiveIcons.
    /// </summary>
    public void UpdatedSelectionIcons()
    {
        if (m_currentActiveIcons != null && m_currentActiveIcons.Count > 0)
        {
            for (int i = 0; i < m_currentActiveIcons.Count; i++)
            {
                m_currentActiveIcons[i].UpdateSelection(m_selectedUnits);
            }
        }
    }

    /// <summary>
    /// Brings the data list up to date for the current list type, recomputes m_totalRows, and
    /// either empties the view or rebuilds it from the top. It is public so owners can call it
    /// again after changing filters, sorting or data.
    /// </summary>
    public void
    UpdateList()
    {
        switch (m_listType)
        {
            case ScrollListHandler.ListTypes.UnitData:
            case ScrollListHandler.ListTypes.ManualUnit:
                // ManualUnit falls through the shared case but skips this block, so it keeps the
                // list given to Init.
                if (m_listType != ScrollListHandler.ListTypes.ManualUnit)
                {
                    // m_unitIconGroup wins over m_equipListMng when both are set. Only units
                    // passing the group's current filter state are copied.
                    if (m_unitIconGroup != null)
                    {
                        m_unitDataList = new List<GlobalData.UnitData>();
                        for (int i = 0; i < m_unitIconGroup.m_unitList.Count; i++)
                        {
                            if (UnitListSortFilterDlgManager.CheckUnitListEnableFilter(m_unitIconGroup.m_unitList[i], m_unitIconGroup.m_filterState))
                            {
                                m_unitDataList.Add(m_unitIconGroup.m_unitList[i]);
                            }
                        }
                    }
                    else if (m_equipListMng != null)
                    {
                        // A new list is created on each call, so earlier results never stay in the
                        // view.
                        m_unitDataList = new List<GlobalData.UnitData>();
                        for (int i = 0; i < m_equipListMng.m_unitListData.Count; i++)
                        {
                            // When m_listDsc is false the source is read back to front. For
                            // example, with 4 units, i = 0..3 reads indices 3, 2, 1, 0.
                            int add = i;
                            if (m_equipListMng.m_listDsc == false)
                            {
                                add = m_equipListMng.m_unitListData.Count - (i + 1);
                            }
                            if (m_isEquipped == true)
                            {
                                //装備品を持っているキャラだけ表示する。
                                if (m_equipListMng.m_unitListData[add].pitem_id0 != 0 || 
                                    m_equipListMng.m_unitListData[add].pitem_id1 != 0 ||
                                    m_equipListMng.m_unitListData[add].pitem_id2 != 0 ||
                                    m_equipListMng.m_unitListData[add].pitem_id3 != 0)
                                {
                                    m_unitDataList.Add(m_equipListMng.m_unitListData[add]);
                                }
                            }
                            else
                            {
                                //装備品を持っていないキャラだけ表示する。
                                if (m_equipListMng.m_unitListData[add].pitem_id0 == 0 &&
                                    m_equipListMng.m_unitListData[add].pitem_id1 == 0 &&
                                    m_equipListMng.m_unitListData[add].pitem_id2 == 0 &&
                                    m_equipListMng.m_unitListData[add].pitem_id3 == 0)
                                {
                                    m_unitDataList.Add(m_equipListMng.m_unitListData[add]);
                                }
                            }
                        }
                    }
                }
                // Example: 23 entries in 5 columns gives ceil(4.6) = 5 rows, and the last row
                // holds 3 icons.
                m_totalRows = Mathf.CeilToInt((float)m_unitDataList.Count / (float)m_totalCols);
                // With nothing to show, every icon is destroyed, the content collapses to zero
                // height and the view jumps to the top, instead of creating a row block.
                if (m_unitDataList.Count == 0)
                {
                    ClearIcons();
                    GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, 0);
                    GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1f;
                }
                else
                {
                    ResetList();
                }
                // Records the count now shown, whichever path was taken above.
                m_currentAmountOfIconsDisplayed = m_unitDataList.Count;
                break;
            case ScrollListHandler.ListTypes.EquipItemData:
            case ScrollListHandler.ListTypes.ManualItem:
                // EquipItemData sorts and filters m_equipListMng's list. ManualItem keeps the list
                // given to Init.
                if (m_listType != ScrollListHandler.ListTypes.ManualItem)
                {
                    m_equipDataList = new List<GlobalData.EquipItemData>();
                    // The sort is applied to m_equipListMng's own list, passed by ref, so the
                    // manager's stored order changes as well. The direction handling below then
                    // reads that sorted order forwards or backwards.
                    EquipSortFilterManager.SetEquipSort(ref m_equipListMng.m_equipListData, m_equipListMng.m_equipSortState);
                    for (int i = 0; i < m_equipListMng.m_equipListData.Count; i++)
                    {
                        int add = i;
                        if (m_equipListMng.m_listDsc == false)
                        {
                            add = m_equipListMng.m_equipListData.Count - (i + 1);
                        }
                        // With m_ignoreIsEquipItem true, both branches keep every item, so
                        // m_isEquipped only matters when that flag is false.
                        if (m_isEquipped == true)
                        {
                            if (GlobalData.IsEquipItem(m_equipListMng.m_equipListData[add].pitem_id) || m_ignoreIsEquipItem == true )
                            {
                                m_equipDataList.Add(m_equipListMng.m_equipListData[add]);
                            }
                        }
                        else
                        {
                            if(GlobalData.IsEquipItem(m_equipListMng.m_equipListData[add].pitem_id) == false || m_ignoreIsEquipItem == true)
                            {
                                m_equipDataList.Add(m_equipListMng.m_equipListData[add]);
                            }
                        }
                    }
                }
                m_totalRows = Mathf.CeilToInt((float)m_equipDataList.Count / (float)m_totalCols);
                if (m_equipDataList.Count == 0)
                {
                    ClearIcons();
                    GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, 0);
                    GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1f;
                }
                else
                {
                    ResetList();
                }
                m_currentAmountOfIconsDisplayed = m_equipDataList.Count;
                break;
            case ScrollListHandler.ListTypes.ItemData:
                // Without a sell manager the list is rebuilt from m_equipListMng's element data.
                // With one, the list passed to Init is used unchanged.
                if(m_sellItemManager == null)
                {
                    m_itemDataList = new List<GlobalData.ItemData>();
                    for (int i = 0; i < m_equipListMng.m_elementListData.Count; i++)
                    {
                        // Only entries with a positive count that also pass the element filter are
                        // shown.
                        if (m_equipListMng.m_elementListData[i].num > 0 &&
                            EquipSortFilterManager.IsElementFilterOn(m_equipListMng.m_elementListData[i]))
                        {
                            m_itemDataList.Add(m_equipListMng.m_elementListData[i]);
                        }
                    }
                }
                // Same row count, empty-view and rebuild handling as the other two branches,
                // applied to the item list.
                m_totalRows = Mathf.CeilToInt((float)m_itemDataList.Count / (float)m_totalCols);
                if (m_itemDataList.Count == 0)
                {
                    ClearIcons();
                    GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, 0);
                    GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1f;
                }
                else
                {
                    ResetList();
                }
                m_currentAmountOfIconsDisplayed = m_itemDataList.Count;
                break;
        }
    }

    /// <summary>
    /// Sizes the content for every row even though only a few row objects exist. For example, 5
    /// rows of 120 units gives a height of 600. That full height gives the ScrollRect a scroll
    /// range matching the whole list.
    /// </summary>
    private void
    ResetList()
    {
        float height = m_totalRows * m_iconHeight;
        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, height);
        // Scrolling to the top here matches the block built next, which always starts from row 0.
        GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1f;
        CreateRowBlock(0);
    }

    /// <summary>
    /// Makes the next PlaceRowBlock refill every pooled row, even when the scroll position maps to
    /// the same fromRow as before.
    /// </summary>
    private void
    ForceUpdateRows(Vector2 scrollPos)
    {
        m_forceUpdateRows = true;
        UpdateRows(scrollPos);
    }

    /// <summary>
    /// Public entry taking only a vertical normalized position (1 is the top, 0 the bottom). The x
    /// component is unused by the Vector2 overload.
    /// </summary>
    public void
    UpdateRows(float scrollPos)
    {
        UpdateRows(new Vector2(0, scrollPos));
    }
    #endregion INITIALIZE
    #region ADMIN
    /// <summary>
    /// Turns the ScrollRect's normalized position into the index of the row block to show, then
    /// moves pooled rows there.
    /// </summary>
    private void
    UpdateRows(Vector2 scrollPos)
    {
        if (!m_rowsAreInitialized)
        {
            return;
        }

        // y = 1 (top) gives 0 and y = 0 (bottom) gives m_totalRows - 2. Example: 20 rows at y =
        // 0.5 gives ceil(18 * 0.5) = 9, so rows 7 to 11 are wanted. Overscroll above the top, or
        // fewer than 2 rows, makes the value negative, and the next check clamps that to 0.
        int fromRow = Mathf.CeilToInt((float)(m_totalRows - 2) * (1f-scrollPos.y));
        if (fromRow < 0)
        {
            fromRow = 0;
        }

        // Most scroll events stay within the same block, so this early return avoids walking the
        // rows on every frame of a drag.
        if (m_currentlyDisplayedRow == fromRow &&
            !m_forceUpdateRows)
        {
            return;
        }
        
        m_currentlyDisplayedRow = fromRow;
        PlaceRowBlock(fromRow);
    }

    /// <summary>
    /// Clears the tracked UnitIcons and destroys every pooled row object. This is the only place
    /// row objects are destroyed.
    /// </summary>
    private void
    ClearIcons()
    {
        // Requires m_currentActiveIcons to be non-null, which InitializeList ensures before the
        // first call.
        m_currentActiveIcons.Clear();
        if (m_iconsPerRowCollection != null && m_iconsPerRowCollection.Count > 0)
        {
            foreach (KeyValuePair<int, List<GameObject>> iconsPerRow in m_iconsPerRowCollection)
            {
                for (int i = iconsPerRow.Value.Count - 1; i >= 0; i--)
                {
                    Destroy(iconsPerRow.Value[i]);
                }
            }
            m_iconsPerRowCollection.Clear();
        }
    }

    /// <summary>
    /// Builds a fresh block of up to five rows centred on fromRow. It is used only when the list is
    /// rebuilt, not while scrolling.
    /// </summary>
    private void
    CreateRowBlock(int fromRow)
    {
        ClearIcons();
        
        // A new map replaces the one ClearIcons just emptied, so rows are keyed from scratch.
        m_iconsPerRowCollection = new Dictionary<int, List<GameObject>>();

        // The upper clamp runs before the lower one, so the lower one wins on short lists.
        // Example: with 3 rows, 0 becomes 1 and then 2, so rows 0 to 4 are requested. CreateRow
        // skips rows 3 and 4, leaving 3 rows built.
        if (fromRow > m_totalRows - 2)
        {
            fromRow = m_totalRows - 2;
        }
        if (fromRow < 2)
        {
            fromRow = 2;
        }

        // Five consecutive rows are requested, two on each side of fromRow. Starting from the top,
        // this is always rows 0 to 4.
        for (int i = fromRow - 2; i <= fromRow + 2; i++)
        {
            CreateRow(i);
        }
    }

    /// <summary>
    /// Works out which five rows should exist for fromRow and moves stored rows outside that range
    /// into the missing slots.
    /// </summary>
    private void
    PlaceRowBlock(int fromRow)
    {
        if (fromRow > m_totalRows - 2)
        {
            fromRow = m_totalRows - 2;
        }
        if (fromRow < 2)
        {
            fromRow = 2;
        }

        List<int> rowRange = new List<int>();
        
        for (int i = (fromRow - 2); i <= (fromRow + 2); i++)
        {
            rowRange.Add(i);
        }
        
        // During a forced refresh, every stored row is given a negative key. PlaceRow then sees no
        // wanted row as already present and no stored row as inside rowRange, so every row object
        // is reused and refilled.
        if (m_forceUpdateRows)
        {
            List<List<GameObject>> cache = new List<List<GameObject>>();
            foreach (List<GameObject> value in m_iconsPerRowCollection.Values)
            {
                cache.Add(value);
            }
            
            m_iconsPerRowCollection.Clear();
            
            // Keys count down -1, -2, and so on, which keeps them unique and outside any real row
            // range.
            int negative = -1;
                
            foreach (List<GameObject> value in cache)
            {
                m_iconsPerRowCollection.Add(negative--, value);
            }
            cache.Clear();
        }
        
        
        // Rows are filled in ascending order. Each PlaceRow call takes the first stored row still
        // outside rowRange, if any is left.
        for (int i = (fromRow - 2); i <= (fromRow + 2); i++)
        {
            PlaceRow(i, rowRange);
        }
        
        // The force flag lasts for exactly one block placement.
        m_forceUpdateRows = false;
        
    }

    /// <summary>
    /// Instantiates and fills the icons for one row. It is only called from CreateRowBlock, and
    /// rows beyond the data are skipped.
    /// </summary>
    private void
    CreateRow(int rowNr)
    {
        // Needed because CreateRowBlock always asks for five rows, even when the list has fewer.
        if (rowNr >= m_totalRows)
        {
            return;
        }

        int totalCount = 0;

        switch(m_listType)
        {
            case ScrollListHandler.ListTypes.EquipItemData:
            case ScrollListHandler.ListTypes.ManualItem:
                totalCount = m_equipDataList.Count;
                break;
            case ScrollListHandler.ListTypes.ItemData:
                totalCount = m_itemDataList.Count;
                break;
            case ScrollListHandler.ListTypes.UnitData:
            case ScrollListHandler.ListTypes.ManualUnit:
                totalCount = m_unitDataList.Count;
                break;
        }

        // Example: with 5 columns, row 2 covers indices 10 to 14. The clamp below cuts this at the
        // data count, so a short last row gets fewer icons.
        int firstIconIndex = rowNr * m_totalCols;
        int amountOfIcons = m_totalCols;

        int lastIconIndex = firstIconIndex + amountOfIcons;

        if (lastIconIndex > totalCount)
        {
            lastIconIndex = totalCount;
        }

        for (int iIcon = firstIconIndex; iIcon < lastIconIndex; iIcon++)
        {
            GameObject newIcon = GameObject.Instantiate(m_iconTemplate, transform) as GameObject;

            // Makes sure this row has a list before the icon is added to it. A key stored with a
            // null value is given a fresh list too.
            if (m_iconsPerRowCollection.ContainsKey(rowNr))
            {
                if (m_iconsPerRowCollection[rowNr] == null)
                {
                    m_iconsPerRowCollection[rowNr] = new List<GameObject>();
                }
            }
            else
            {
                m_iconsPerRowCollection.Add(rowNr, new List<GameObject>());
            }

            m_iconsPerRowCollection[rowNr].Add(newIcon);
            
            switch(m_listType)
            {
                case ScrollListHandler.ListTypes.UnitData:
                case ScrollListHandler.ListTypes.ManualUnit:
                    // The ListUnitIcon path takes all display state from m_unitIconGroup,
                    // including whether the unit's pcard_id is in its disabled-card list.
                    if (m_templateType == ScrollListHandler.TemplateTypes.ListUnitIcon)
                    {
                        bool isDisableDeath = false;

                        if (null != m_unitIconGroup.m_disablepCardId)
                        {
                            isDisableDeath = m_unitIconGroup.m_disablepCardId.Contains(m_unitDataList[iIcon].pcard_id);
                        }
                        newIcon.GetComponent<ListUnitIcon>().Init(m_unitIconGroup);
                        newIcon.GetComponent<ListUnitIcon>().SetData(m_unitDataList[iIcon], m_unitIconGroup.IsSelectedUnit(m_unitDataList[iIcon]), m_unitIconGroup.m_isForm, m_unitIconGroup.m_infoType, m_unitIconGroup.m_sortState, isDisableDeath );
                    }
                    else if(m_templateType == ScrollListHandler.TemplateTypes.UnitIcon)
                    {
                        newIcon.GetComponent<UnitIcon>().Init();
                        // Only ManualUnit lists use the info type passed to Init. UnitData lists
                        // with this template always show NORMAL.
                        newIcon.GetComponent<UnitIcon>().SetData(m_unitDataList[iIcon], m_listType == ScrollListHandler.ListTypes.ManualUnit? m_unitIconInfoType:UnitIcon.INFO_TYPE.NORMAL, false, false, false);
                        // Only ManualUnit icons are selectable: they are tracked for
                        // UpdatedSelectionIcons, marked from m_selectedUnits, and given click and
                        // long-press callbacks.
                        if (m_listType == ScrollListHandler.ListTypes.ManualUnit)
                        {
                            m_currentActiveIcons.Add(newIcon.GetComponent<UnitIcon>());
                            newIcon.GetComponent<UnitIcon>().SetSelection((m_selectedUnits != null) && m_selectedUnits.Contains(m_unitDataList[iIcon]));
                            if(m_buttonSelection != null)
                            {
                                EquipItemManager.RemoveListenersAudioSafe(newIcon.GetComponent<ButtonExtention>());
                                // The handler reads m_unitData from the icon at click time instead
                                // of capturing the data entry. When PlaceRow later reuses this
                                // GameObject for other data, the same handler reports the new
                                // unit.
                                newIcon.GetComponent<ButtonExtention>().onClick.AddListener(() =>
                                {
                                    m_buttonSelection(newIcon.GetComponent<UnitIcon>().m_unitData.pcard_id);
                                });
                            }
                            if(null != m_buttonDetailUnit)
                            {
                                newIcon.GetComponent<ButtonExtention>().onLongPress.RemoveAllListeners();
                                newIcon.GetComponent<ButtonExtention>().onLongPress.AddListener(() =>
                                {
                                    // The third argument is a completion action for the detail
                                    // view. It refreshes the character icon only when an
                                    // EquipItemData-related manager was given to Init.
                                    m_buttonDetailUnit(newIcon.GetComponent<UnitIcon>().m_unitData, newIcon.GetComponent<UnitIcon>(),() =>
                                    {
                                        if(m_equipItemManager!=null)
                                        {
                                            m_equipItemManager.RefreshCharacterIcon();
                                        }
                                    });
                                });
                            }
                        }
                    }
                    break;
                case ScrollListHandler.ListTypes.EquipItemData:
                case ScrollListHandler.ListTypes.ManualItem:
                    newIcon.GetComponent<EquipListIcon>().Init();
                    // EquipItemData icons show selection from m_equipListMng: the single selected
                    // pitem_id and membership in its selected id list.
                    if (m_listType != ScrollListHandler.ListTypes.ManualItem)
                    {
                        newIcon.GetComponent<EquipListIcon>().SetData(m_equipDataList[iIcon], m_equipDataList[iIcon].pitem_id == m_equipListMng.m_selectpItemId, true, false, m_equipListMng.m_selectItemIdList.Contains(m_equipDataList[iIcon].pitem_id));
                    }
                    else
                    {
                        // Without a sell manager, the icon matching m_equippedItem is marked. In
                        // sell mode, icons are marked from SellItemManager.SelectedItems, or shown
                        // as item counts when m_isElement is true.
                        if(m_sellItemManager == null)
                        {
                            newIcon.GetComponent<EquipListIcon>().SetData(m_equipDataList[iIcon], m_equipDataList[iIcon].pitem_id == m_equippedItem, true, false, false);
                        }
                        else
                        {
                            if (!m_isElement)
                            {
                                newIcon.GetComponent<EquipListIcon>().SetData(m_equipDataList[iIcon], false, true, false, m_sellItemManager.SelectedItems.Contains(m_equipDataList[iIcon].pitem_id));
                            }
                            else
                            {
                                // The count comes from GlobalData's item record for the base item
                                // id, not from the equipment entry.
                                newIcon.GetComponent<EquipListIcon>().SetItemData(m_equipDataList[iIcon].item_id, GlobalData.GetItemData(m_equipDataList[iIcon].item_id).num, true);
                            }
                        }
                    }
                    // Only ManualItem lists get click and long-press handlers. EquipItemData icons
                    // are display only here.
                    if (m_listType == ScrollListHandler.ListTypes.ManualItem)
                    {
                        if (m_buttonSelection != null)
                        {
                            EquipItemManager.RemoveListenersAudioSafe(newIcon.GetComponent<ButtonExtention>());
                            newIcon.GetComponent<ButtonExtention>().onClick.AddListener(() =>
                            {
                                m_buttonSelection(newIcon.GetComponent<EquipListIcon>().m_equipItemData.pitem_id);
                            });
                        }
                        if (m_buttonDetailItem != null)
                        {
                            newIcon.GetComponent<ButtonExtention>().onLongPress.RemoveAllListeners();
                            newIcon.GetComponent<ButtonExtention>().onLongPress.AddListener(() =>
                            {
                                m_buttonDetailItem(newIcon.GetComponent<EquipListIcon>().m_equipItemData, newIcon.GetComponent<EquipListIcon>(), () =>
                                {
                                    // After the detail view closes, the character's items are
                                    // refreshed only if the inspected item sits in one of the
                                    // current unit's four slots.
                                    if (m_equipItemManager != null && m_equipItemManager.CurrentUnit != null)
                                    {
                                        if (newIcon.GetComponent<EquipListIcon>().m_equipItemData.pitem_id == m_equipItemManager.CurrentUnit.pitem_id0 ||
                                            newIcon.GetComponent<EquipListIcon>().m_equipItemData.pitem_id == m_equipItemManager.CurrentUnit.pitem_id1 ||
                                            newIcon.GetComponent<EquipListIcon>().m_equipItemData.pitem_id == m_equipItemManager.CurrentUnit.pitem_id2 ||
                                            newIcon.GetComponent<EquipListIcon>().m_equipItemData.pitem_id == m_equipItemManager.CurrentUnit.pitem_id3)
                                        {
                                            m_equipItemManager.RefreshCharacterItems();
                                        }
                                    }
                                });
                            });
                        }
                    }
                    break;
                case ScrollListHandler.ListTypes.ItemData:
                    newIcon.GetComponent<EquipListIcon>().Init();
                    newIcon.GetComponent<EquipListIcon>().SetItemData(m_itemDataList[iIcon].item_id, m_itemDataList[iIcon].num, true);
                    // Plain item icons become clickable only in sell mode. The handler passes the
                    // icon's m_itemId to the ushort callback.
                    if(m_sellItemManager != null)
                    {
                        newIcon.GetComponent<ButtonExtention>().onClick.AddListener(() =>
                        {
                            m_buttonElementSelection(newIcon.GetComponent<EquipListIcon>().m_itemId);
                        });
                    }
                    break;
            }

            // Scale is applied to every icon, whatever the list type.
            newIcon.GetComponent<RectTransform>().localScale = new Vector3(m_iconScale, m_iconScale, m_iconScale);
            // Example: icon width 100, height 120, 5 columns, icon 12 sits in row 2, column 2, at
            // local (200, -240). The icon's current world z is kept as its local z.
            newIcon.GetComponent<RectTransform>().localPosition =  new Vector3( m_iconWidth * (iIcon - firstIconIndex),
                                                                                m_iconHeight * -rowNr,
                                                                                newIcon.GetComponent<RectTransform>().position.z);
        }
    }

    /// <summary>
    /// Moves one stored row that has left rowRange to rowNr, refilling and repositioning its
    /// objects. This is how scrolling reuses icons instead of creating them.
    /// </summary>
    private void
    PlaceRow(int rowNr, List<int> rowRange)
    {
        // Does nothing if no block has been built yet, for example when the list was empty.
        if (m_iconsPerRowCollection == null)
        {
            return;
        }

        // A row already stored under rowNr is left alone unless a forced refresh is running.
        if (m_iconsPerRowCollection.ContainsKey(rowNr) && !m_forceUpdateRows)
        {
            return;
        }

        if (rowNr >= m_totalRows)
        {
            return;
        }
        
        // Only the first stored row found outside rowRange is used. If every stored row is still
        // inside the range, nothing is placed for rowNr.
        foreach (KeyValuePair<int, List<GameObject>> keyValue in m_iconsPerRowCollection)
        {
            // Rows inside rowRange are still needed for the new block and must not be taken.
            if (!rowRange.Contains(keyValue.Key))
            {
                int firstIconIndex = rowNr * m_totalCols;
                int amountOfIcons = m_totalCols;
                int lastIconIndex = firstIconIndex + amountOfIcons;
                
                int totalCount = 0;

                switch(m_listType)
                {
                    case ScrollListHandler.ListTypes.EquipItemData:
                    case ScrollListHandler.ListTypes.ManualItem:
                        totalCount = m_equipDataList.Count;
                        break;
                    case ScrollListHandler.ListTypes.ItemData:
                        totalCount = m_itemDataList.Count;
                        break;
                    case ScrollListHandler.ListTypes.UnitData:
                    case ScrollListHandler.ListTypes.ManualUnit:
                        totalCount = m_unitDataList.Count;
                        break;
                }

                if (lastIconIndex > totalCount)
                {
                    lastIconIndex = totalCount;
                }
                
                // Separate index into the reused row's object list. i walks the data indices, and
                // iIcon walks the objects from 0.
                int iIcon = 0;
                
                for (int i = firstIconIndex; i < lastIconIndex; i++)
                {
                    // Objects hidden earlier, when this list served a shorter row, are shown again
                    // before being filled.
                    keyValue.Value[iIcon].SetActive(true);
                    switch(m_listType)
                    {
                        case ScrollListHandler.ListTypes.UnitData:
                        case ScrollListHandler.ListTypes.ManualUnit:
                            if (m_templateType == ScrollListHandler.TemplateTypes.ListUnitIcon)
                            {
                                bool isDisableDeath = false;

                                if (null != m_unitIconGroup.m_disablepCardId)
                                {
                                    isDisableDeath = m_unitIconGroup.m_disablepCardId.Contains(m_unitDataList[i].pcard_id);
                                }
                                keyValue.Value[iIcon].GetComponent<ListUnitIcon>().SetData(m_unitDataList[i], m_unitIconGroup.IsSelectedUnit(m_unitDataList[i]), m_unitIconGroup.m_isForm, m_unitIconGroup.m_infoType, m_unitIconGroup.m_sortState, isDisableDeath);
                            }
                            else if (m_templateType == ScrollListHandler.TemplateTypes.UnitIcon)
                            {
                                keyValue.Value[iIcon].GetComponent<UnitIcon>().SetData(m_unitDataList[i], m_listType == ScrollListHandler.ListTypes.ManualUnit? m_unitIconInfoType:UnitIcon.INFO_TYPE.NORMAL, false, false, false);
                                if (m_listType == ScrollListHandler.ListTypes.ManualUnit)
                                {
                                    m_currentActiveIcons.Add(keyValue.Value[iIcon].GetComponent<UnitIcon>());
                                    keyValue.Value[iIcon].GetComponent<UnitIcon>().SetSelection((m_selectedUnits != null) && m_selectedUnits.Contains(m_unitDataList[i]));
                                    if(m_buttonSelection != null)
                                    {
                                        EquipItemManager.RemoveListenersAudioSafe(keyValue.Value[iIcon].GetComponent<ButtonExtention>());
                                        // A per-icon copy of the index is captured, because iIcon
                                        // keeps changing after the lambda is created. The handler
                                        // then looks up whatever data that object holds when it is
                                        // clicked.
                                        int objectIndex = iIcon;
                                        keyValue.Value[iIcon].GetComponent<ButtonExtention>().onClick.AddListener(() =>
                                        {
                                            m_buttonSelection(keyValue.Value[objectIndex].GetComponent<UnitIcon>().m_unitData.pcard_id);
                                        });
                                    }
                                    if(null != m_buttonDetailUnit)
                                    {
                                       keyValue.Value[iIcon].GetComponent<ButtonExtention>().onLongPress.RemoveAllListeners();
                                       int objectIndex = iIcon;
                                       keyValue.Value[iIcon].GetComponent<ButtonExtention>().onLongPress.AddListener(() =>
                                       {
                                           m_buttonDetailUnit(keyValue.Value[objectIndex].GetComponent<UnitIcon>().m_unitData, keyValue.Value[objectIndex].GetComponent<UnitIcon>(),() =>
                                           {
                                               if(m_equipItemManager!=null)
                                               {
                                                   m_equipItemManager.RefreshCharacterIcon();
                                               }
                                           });
                                       });
                                    }
                                }
                            }
                            break;
                        case ScrollListHandler.ListTypes.EquipItemData:
                        case ScrollListHandler.ListTypes.ManualItem:
                            if (m_listType != ScrollListHandler.ListTypes.ManualItem)
                            {
                                keyValue.Value[iIcon].GetComponent<EquipListIcon>().SetData(m_equipDataList[i], m_equipDataList[i].pitem_id == m_equipListMng.m_selectpItemId, true, false, m_equipListMng.m_selectItemIdList.Contains(m_equipDataList[i].pitem_id));
                            }
                            else
                            {
                                if(m_sellItemManager == null)
                                {
                                    keyValue.Value[iIcon].GetComponent<EquipListIcon>().SetData(m_equipDataList[i], m_equipDataList[i].pitem_id == m_equippedItem, true, false, false);
                                }
                                else
                                {
                                    if (!m_isElement)
                                    {
                                        keyValue.Value[iIcon].GetComponent<EquipListIcon>().SetData(m_equipDataList[i], false, true, false, m_sellItemManager.SelectedItems.Contains(m_equipDataList[i].pitem_id));
                                    }
                                    else
                                    {
                                        keyValue.Value[iIcon].GetComponent<EquipListIcon>().SetItemData(m_equipDataList[i].item_id, GlobalData.GetItemData(m_equipDataList[i].item_id).num, true);
                                    }
                                }
                            }
                            if (m_listType == ScrollListHandler.ListTypes.ManualItem)
                            {
                                if (m_buttonSelection != null)
                                {
                                    EquipItemManager.RemoveListenersAudioSafe(keyValue.Value[iIcon].GetComponent<ButtonExtention>());
                                    int objectIndex = iIcon;
                                    keyValue.Value[iIcon].GetComponent<ButtonExtention>().onClick.AddListener(() =>
                                    {
                                        m_buttonSelection(keyValue.Value[objectIndex].GetComponent<EquipListIcon>().m_equipItemData.pitem_id);
                                    });
                                }
                                if (m_buttonDetailItem != null)
                                {
                                    keyValue.Value[iIcon].GetComponent<ButtonExtention>().onLongPress.RemoveAllListeners();
                                    int objectIndex = iIcon;
                                    keyValue.Value[iIcon].GetComponent<ButtonExtention>().onLongPress.AddListener(() =>
                                    {
                                        m_buttonDetailItem(keyValue.Value[objectIndex].GetComponent<EquipListIcon>().m_equipItemData, keyValue.Value[objectIndex].GetComponent<EquipListIcon>(), () =>
                                        {
                                            if (m_equipItemManager != null && m_equipItemManager.CurrentUnit != null)
                                            {
                                                if (keyValue.Value[objectIndex].GetComponent<EquipListIcon>().m_equipItemData.pitem_id == m_equipItemManager.CurrentUnit.pitem_id0 ||
                                                    keyValue.Value[objectIndex].GetComponent<EquipListIcon>().m_equipItemData.pitem_id == m_equipItemManager.CurrentUnit.pitem_id1 ||
                                                    keyValue.Value[objectIndex].GetComponent<EquipListIcon>().m_equipItemData.pitem_id == m_equipItemManager.CurrentUnit.pitem_id2 ||
                                                    keyValue.Value[objectIndex].GetComponent<EquipListIcon>().m_equipItemData.pitem_id == m_equipItemManager.CurrentUnit.pitem_id3)
                                                {
                                                    m_equipItemManager.RefreshCharacterItems();
                                                }
                                            }
                                        });
                                    });
                                }
                            }
                            break;
                        case ScrollListHandler.ListTypes.ItemData:
                            keyValue.Value[iIcon].GetComponent<EquipListIcon>().SetItemData(m_itemDataList[i].item_id, m_itemDataList[i].num, true);
                            if(m_sellItemManager != null)
                            {
                                EquipItemManager.RemoveListenersAudioSafe(keyValue.Value[iIcon].GetComponent<ButtonExtention>());
                                int objectIndex = iIcon;
                                keyValue.Value[iIcon].GetComponent<ButtonExtention>().onClick.AddListener(() =>
                                {
                                    m_buttonElementSelection(keyValue.Value[objectIndex].GetComponent<EquipListIcon>().m_itemId);
                                });
                            }
                            break;
                    }
                    
                    keyValue.Value[iIcon].GetComponent<RectTransform>().localScale = new Vector3(m_iconScale, m_iconScale, m_iconScale);
                    // The iIcon++ in the z argument runs after this object's position is read. It
                    // advances the object index exactly once per filled icon.
                    keyValue.Value[iIcon].GetComponent<RectTransform>().localPosition = new Vector3( m_iconWidth * (i - firstIconIndex),
                                                                                                     m_iconHeight * -rowNr,
                                                                                                     keyValue.Value[iIcon++].GetComponent<RectTransform>().position.z);
                }

                // Objects left over when the new row has fewer entries than this list holds, such
                // as the last row, are hidden rather than destroyed so they can be reused later.
                for (int j = iIcon; j < keyValue.Value.Count; j++)
                {
                    keyValue.Value[j].SetActive(false);
                }

                // The same list object is stored under its new row index before the old key is
                // removed. rowNr is always in rowRange and the old key never is, so the two keys
                // cannot clash.
                m_iconsPerRowCollection.Add(rowNr, keyValue.Value);

                m_iconsPerRowCollection.Remove(keyValue.Key);
                // The dictionary was just changed, so the enumeration must stop here. Continuing
                // the foreach after Add and Remove would throw.
                break;
            }
        }
    }
    #endregion ADMIN
}
