/*
 * Fills a scroll list with either unit icons or equipment icons, chosen from a content type and
 * the manager's screen type. Assigning CurrentContentType drives the refresh: it toggles the tabs
 * and the filter/sort containers, rebuilds the display list and passes it to ScrollListHandler
 * with the manager's callbacks. UpdateLists first splits GlobalData's units into equipped and
 * unequipped lists, and splits the equipment into four per-slot lists that leave out items fitted
 * to other units. Init must run first, because it stores the manager that nearly every method
 * reads. Filter, sort and order controls save their new state and then rebuild in the order lists,
 * sorted list, content.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RodUtility;
using UnityEngine.UI;

public class EquipItemContentPanel : MonoBehaviour
{
    /// <summary>
    /// What the scroll list shows. The four item values map to slot ids pitem_id0 to pitem_id3 and
    /// to equip types ATK, GUARD, BOOST and LIFE, in that order. None shows nothing.
    /// </summary>
    public enum ContentTypes
    {
        None = 0,
        CharactersEquipped,
        CharactersUnequipped,
        ItemsAttack,
        ItemsGuard,
        ItemsSpeed,
        ItemsLife,
    };

    /// <summary>
    /// Layout values passed to ScrollListHandler.SetupScrollList as columns, width, height, spacing
    /// and scale. The unit set is used for character lists and the item set for equipment lists.
    /// </summary>
    private const int ICON_COLS = 4;
    private const int UNIT_ICON_WIDTH	= 224;
    private const int UNIT_ICON_HEIGHT	= 222;
    private const int UNIT_ICON_SPACING = -15;
    private const float UNIT_ICON_SCALE = 0.9f;
    private const int ITEM_ICON_WIDTH	= 216;
    private const int ITEM_ICON_HEIGHT	= 216;
    private const int ITEM_ICON_SPACING = -6;
    private const float ITEM_ICON_SCALE = 0.93f;

    /// <summary>
    /// Persistence keys. The filter keys go to the dialog managers' save and load calls, and the
    /// sort and order keys are read and written directly through PlayerPrefs.
    /// </summary>
    private const string UNIT_FILTER_KEY = "UnitFilterEquipItem";
    private const string ITEM_FILTER_KEY = "ItemFilterEquipItem";
    private const string UNIT_SORT_KEY = "UnitSortEquipItem";
    private const string ITEM_SORT_KEY = "ItemSortEquipItem";
    private const string UNIT_ORDER_KEY = "UnitOrderEquipItem";
    private const string ITEM_ORDER_KEY = "ItemOrderEquipItem";

    [Header("Main Objects")]
    [SerializeField]
    private Transform m_content = null;
    [SerializeField]
    private GameObject m_scrollListObject = null;
    [SerializeField]
    private EquipItemConfirmation m_confirmationObject = null;
    [SerializeField]
    private EnhancementPanel m_enhancePanel = null;
    [Header("Unit Filter/Sorting")]
    [SerializeField]
    private GameObject m_unitContainer = null;
    [SerializeField]
    private Image m_unitFilterButtonImg = null;
    [SerializeField]
    private Text m_unitSortText = null;
    [SerializeField]
    private Image m_unitSortButtonImg = null;
    [SerializeField]
    private Image m_unitOrderButtonImg = null;
    [Header("Item Filter/Sorting")]
    [SerializeField]
    private GameObject m_itemContainer = null;
    [SerializeField]
    private Image m_itemFilterButtonImg = null;
    [SerializeField]
    private Text m_itemSortText = null;
    [SerializeField]
    private Image m_itemSortButtonImg = null;
    [SerializeField]
    private Image m_itemOrderButtonImg = null;
    [Header("Tabs")]
    [SerializeField]
    private GameObject m_tabs = null;
    [SerializeField]
    private Button m_equippedTabButton = null;
    [SerializeField]
    private Button m_unequippedTabButton = null;
    [Header("Templates")]
    [SerializeField]
    private GameObject m_unitIconTemplate = null;
    [SerializeField]
    private GameObject m_itemIconTemplate = null;

	/// <summary>
	/// Assigned in Init and read by the setter, UpdateLists, the sorting code and UpdateContent, so
	/// none of these may run before Init.
	/// </summary>
	private EquipItemManager m_manager = null;
    /// <summary>
    /// Backing field for CurrentContentType. A redraw happens only when a different value is
    /// assigned, so Init resets this to None to make the next assignment count as a change.
    /// </summary>
    private ContentTypes m_currentContentType = ContentTypes.None;

    /// <summary>
    /// Rebuilt by UpdateLists. A unit goes in the equipped list if any of its four slot ids is
    /// nonzero, and in the unequipped list if all four are zero, so each unit lands in exactly one
    /// list.
    /// </summary>
    private List<GlobalData.UnitData> m_equippedUnitList = null;
    private List<GlobalData.UnitData> m_unequippedUnitList = null;
    /// <summary>
    /// Filtered and sorted output of SetSortedUnitList. UpdateContent draws from this list, and it
    /// keeps its old contents when the content type is not a character type.
    /// </summary>
    private List<GlobalData.UnitData> m_unitsToDisplay = null;

    /// <summary>
    /// Per-slot candidate lists from UpdateLists. An item already fitted to the current unit in
    /// that slot sits at index 0.
    /// </summary>
    private List<GlobalData.EquipItemData> m_atkItemList = null;
    private List<GlobalData.EquipItemData> m_grdItemList = null;
    private List<GlobalData.EquipItemData> m_spdItemList = null;
    private List<GlobalData.EquipItemData> m_lifeItemList = null;
    /// <summary>
    /// Output of SetSortedItemList that UpdateContent draws from, either for one slot or for every
    /// enhanceable item.
    /// </summary>
    private List<GlobalData.EquipItemData> m_itemsToDisplay = null;

    /// <summary>
    /// Local copies of the state pushed into the shared dialog managers. The order buttons flip
    /// these copies instead of reading the value back from the managers.
    /// </summary>
    private UnitListSortFirterDlg.FILTER_STATE[] m_unitFilterState = null;
    private bool[] m_itemFilterState = null;
    private UnitListSortFirterDlg.SORT_STATE m_unitSortState;
    private EquipSortManager.EquipSortState m_itemSortState;
    private bool m_unitListAsc = false;
    private bool m_itemListAsc = false;

    /// <summary>
    /// When a different value is assigned, the setter refreshes tab visibility, filter/sort
    /// containers, the sorted list and the scroll content. Assigning None only stores the value and
    /// touches no UI. Assigning the current value does nothing, so callers that need a refresh with
    /// the same type must rebuild themselves, as ShowContent does.
    /// </summary>
    private ContentTypes CurrentContentType
	{
		set
        {
            if (m_currentContentType != value)
            {
                m_currentContentType = value;

                if (m_currentContentType != ContentTypes.None)
                {
                    SetTabs();
                    SetFilterSortObjects();

                    if (CurrentContentType == ContentTypes.CharactersEquipped ||
                        CurrentContentType == ContentTypes.CharactersUnequipped)
                    {
                        // The unequipped tab shows items instead of units while the manager is on
                        // the ItemEnhancement screen. The equipped tab, and either tab on the
                        // Confirmation screen, shows units.
                        if (CurrentContentType == ContentTypes.CharactersEquipped ||
                            m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.Confirmation)
                        {
                            SetSortedUnitList();
                        }
                        else if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement)
                        {
                            SetSortedItemList();
                        }
                    }
                    else if (CurrentContentType == ContentTypes.ItemsAttack ||
                             CurrentContentType == ContentTypes.ItemsGuard ||
                             CurrentContentType == ContentTypes.ItemsSpeed ||
                             CurrentContentType == ContentTypes.ItemsLife)
                    {
                        SetSortedItemList();
                    }
                    // UpdateContent runs last because it reads the display list that the sort step
                    // has just rebuilt.
                    UpdateContent();
                }
            }
		}
		get
		{
			return m_currentContentType;
		}
	}

	/// <summary>
	/// Exposes the serialized confirmation window. ShowContent calls OnCancel on it when it has to
	/// close the window.
	/// </summary>
	public EquipItemConfirmation ConfirmationWindow
    {
		get
		{
			return m_confirmationObject;
		}
	}

	public EnhancementPanel EnhancePanel
    {
		get
		{
			return m_enhancePanel;
		}
	}

	/// <summary>
	/// Stores the manager and loads the persisted filter, sort and order state before any list is
	/// built. It then chooses the equipped tab if any unit has equipment, and the unequipped tab
	/// otherwise. Because of the reset to None, that final assignment always counts as a change and
	/// always triggers the full refresh, even if the panel was already showing the same type.
	/// </summary>
	public void Init( EquipItemManager manager )
    {
		m_manager = manager;

        // Start with none loaded
        CurrentContentType = ContentTypes.None;

		// Runs before any sorted list is built so that the shared dialog managers already hold the
		// saved filter, sort and order.
		InitSorting();
		UpdateLists();

        // The count comes from UpdateLists just above. For example, with zero equipped units the
        // panel opens on the unequipped tab.
        if (m_equippedUnitList.Count > 0)
        {
            CurrentContentType = ContentTypes.CharactersEquipped;
        }
        else
        {
            CurrentContentType = ContentTypes.CharactersUnequipped;
        }
    }

    /// <summary>
    /// Re-shows the current type. The setter ignores the unchanged value, so the refresh comes from
    /// the explicit rebuild in the overload.
    /// </summary>
    public void ShowContent()
    {
        ShowContent( CurrentContentType );
    }

    /// <summary>
    /// Closes any confirmation or enhancement window that hides the list, reloads the data,
    /// switches to the requested type and then redraws. The redraw runs even when the type did not
    /// change.
    /// </summary>
    public void ShowContent( ContentTypes contentType )
	{
		// A hidden scroll list means one of the two windows covers it. The window to cancel is
		// chosen by the manager's screen type.
		if ( !m_scrollListObject.activeSelf )
        {
            if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.Confirmation)
            {
                ConfirmationWindow.OnCancel();
            }
            else if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement)
            {
                EnhancePanel.OnCancel();
            }
		}

        // Lists are reloaded before the type is set, because the setter may rebuild the display
        // from them immediately.
        UpdateLists();

        CurrentContentType = contentType;

        // Falls back to the unequipped tab when the equipped tab was requested but no unit has
        // equipment. Without this the equipped view would show an empty list.
        if (CurrentContentType == ContentTypes.CharactersEquipped && m_equippedUnitList.Count == 0)
        {
            CurrentContentType = ContentTypes.CharactersUnequipped;
            UpdateLists();
        }

        // Repeats the setter's rebuild unconditionally, since the setter returns early when the
        // requested type equals the current one.
        if (CurrentContentType == ContentTypes.CharactersEquipped ||
            CurrentContentType == ContentTypes.CharactersUnequipped)
        {
			if (CurrentContentType == ContentTypes.CharactersEquipped ||
                m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.Confirmation)
            {
                SetSortedUnitList();
            }
            else if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement)
            {
                SetSortedItemList();
            }
        }
        else if (CurrentContentType == ContentTypes.ItemsAttack ||
                 CurrentContentType == ContentTypes.ItemsGuard ||
                 CurrentContentType == ContentTypes.ItemsSpeed ||
                 CurrentContentType == ContentTypes.ItemsLife)
        {
            SetSortedItemList();
        }
        UpdateContent();
    }

    /// <summary>
    /// Rebuilds the unit lists and the four per-slot item lists from GlobalData. Existing lists are
    /// cleared and reused, and new ones are created only on the first call.
    /// </summary>
    private void UpdateLists()
    {
        if (m_equippedUnitList == null)
        {
            m_equippedUnitList = new List<GlobalData.UnitData>();
        }
        else
        {
            m_equippedUnitList.Clear();
        }

        if (m_unequippedUnitList == null)
        {
            m_unequippedUnitList = new List<GlobalData.UnitData>();
        }
        else
        {
            m_unequippedUnitList.Clear();
        }

        // Figure out which equipment is installed, if any.
        List<ulong> installedEquipment = new List<ulong>();
		// Collects the ids fitted to every unit except the manager's current unit, skipping zero
		// ids. For example, if unit A holds ATK item 7 and the current unit holds 9, the list is
		// {7}, so 7 is hidden and 9 stays selectable. With no current unit, every fitted id is
		// collected.
		for ( int i=0; i<GlobalData.GetUnitListData().Count; ++i )
        {
			if (m_manager.CurrentUnit == null || m_manager.CurrentUnit != GlobalData.GetUnitListData()[i])
            {
				if (GlobalData.GetUnitListData()[i].pitem_id0 != 0UL)
				{
					installedEquipment.Add(GlobalData.GetUnitListData()[i].pitem_id0);
				}
				if (GlobalData.GetUnitListData()[i].pitem_id1 != 0UL)
				{
					installedEquipment.Add(GlobalData.GetUnitListData()[i].pitem_id1);
				}
				if (GlobalData.GetUnitListData()[i].pitem_id2 != 0UL)
				{
					installedEquipment.Add(GlobalData.GetUnitListData()[i].pitem_id2);
				}
				if (GlobalData.GetUnitListData()[i].pitem_id3 != 0UL)
				{
					installedEquipment.Add(GlobalData.GetUnitListData()[i].pitem_id3);
				}
			}
		}

        // The two conditions are complements over the four slots, so every unit is added to
        // exactly one of the two lists.
        for (int i = 0; i < GlobalData.GetUnitListData().Count; ++i)
        {
            if (GlobalData.GetUnitListData()[i].pitem_id0 > 0 ||
                GlobalData.GetUnitListData()[i].pitem_id1 > 0 ||
                GlobalData.GetUnitListData()[i].pitem_id2 > 0 ||
                GlobalData.GetUnitListData()[i].pitem_id3 > 0)
            {
                m_equippedUnitList.Add(GlobalData.GetUnitListData()[i]);
            }

            if (GlobalData.GetUnitListData()[i].pitem_id0 == 0 &&
                GlobalData.GetUnitListData()[i].pitem_id1 == 0 &&
                GlobalData.GetUnitListData()[i].pitem_id2 == 0 &&
                GlobalData.GetUnitListData()[i].pitem_id3 == 0)
            {
                m_unequippedUnitList.Add(GlobalData.GetUnitListData()[i]);
            }
        }

        // The four slot lists are reset the same way as the unit lists before the equipment is
        // scanned.
        if (m_atkItemList == null)
        {
            m_atkItemList = new List<GlobalData.EquipItemData>();
        }
        else
        {
            m_atkItemList.Clear();
        }

        if (m_grdItemList == null)
        {
            m_grdItemList = new List<GlobalData.EquipItemData>();
        }
        else
        {
            m_grdItemList.Clear();
        }

        if (m_spdItemList == null)
        {
            m_spdItemList = new List<GlobalData.EquipItemData>();
        }
        else
        {
            m_spdItemList.Clear();
        }

        if (m_lifeItemList == null)
        {
            m_lifeItemList = new List<GlobalData.EquipItemData>();
        }
        else
        {
            m_lifeItemList.Clear();
        }

        // Sends each equipment entry to the list for its type, unless it is fitted to another
        // unit. Entries whose type is none of the four are dropped.
        for (int i = 0; i < GlobalData.GetEquipListData().Count; ++i)
        {
            if (GlobalData.GetEquipListData()[i].type == GlobalData.EQUIP_TYPE.ATK &&
                !installedEquipment.Contains(GlobalData.GetEquipListData()[i].pitem_id))
            {
				// The item fitted in the current unit's matching slot goes to the front instead of
				// the end. Each slot list compares against its own slot id, 0 to 3.
				if (m_manager.CurrentUnit != null && GlobalData.GetEquipListData()[i].pitem_id == m_manager.CurrentUnit.pitem_id0)
				{
					m_atkItemList.Insert(0, GlobalData.GetEquipListData()[i]);
				}
				else
				{
					m_atkItemList.Add(GlobalData.GetEquipListData()[i]);
				}
            }

            if (GlobalData.GetEquipListData()[i].type == GlobalData.EQUIP_TYPE.GUARD &&
                !installedEquipment.Contains(GlobalData.GetEquipListData()[i].pitem_id))
            {
				if (m_manager.CurrentUnit != null && GlobalData.GetEquipListData()[i].pitem_id == m_manager.CurrentUnit.pitem_id1)
				{
					m_grdItemList.Insert(0, GlobalData.GetEquipListData()[i]);
				}
				else
				{
					m_grdItemList.Add(GlobalData.GetEquipListData()[i]);
				}
            }

            if (GlobalData.GetEquipListData()[i].type == GlobalData.EQUIP_TYPE.BOOST &&
                !installedEquipment.Contains(GlobalData.GetEquipListData()[i].pitem_id))
            {
				if (m_manager.CurrentUnit != null && GlobalData.GetEquipListData()[i].pitem_id == m_manager.CurrentUnit.pitem_id2)
				{
					m_spdItemList.Insert(0, GlobalData.GetEquipListData()[i]);
				}
				else
				{
					m_spdItemList.Add(GlobalData.GetEquipListData()[i]);
				}
            }

            if (GlobalData.GetEquipListData()[i].type == GlobalData.EQUIP_TYPE.LIFE &&
                !installedEquipment.Contains(GlobalData.GetEquipListData()[i].pitem_id))
            {
				if (m_manager.CurrentUnit != null && GlobalData.GetEquipListData()[i].pitem_id == m_manager.CurrentUnit.pitem_id3)
				{
					m_lifeItemList.Insert(0, GlobalData.GetEquipListData()[i]);
				}
				else
				{
					m_lifeItemList.Add(GlobalData.GetEquipListData()[i]);
				}
            }
        }
    }

    /// <summary>
    /// Picks the unit source for the active tab and filters and sorts it through
    /// UnitListSortFilterDlgManager. For item types, m_unitsToDisplay is left unchanged.
    /// </summary>
    private void SetSortedUnitList()
    {
        switch (CurrentContentType)
        {
        case ContentTypes.CharactersEquipped:
            m_unitsToDisplay = UnitListSortFilterDlgManager.GetSortedAndFilteredUnitList( m_equippedUnitList );
            break;
        case ContentTypes.CharactersUnequipped:
            m_unitsToDisplay = UnitListSortFilterDlgManager.GetSortedAndFilteredUnitList( m_unequippedUnitList );
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// On the ItemEnhancement screen this builds from all equipment, passing 0UL as the current id.
    /// Otherwise it builds from the slot list for the active type, passing the current unit's id
    /// for that slot.
    /// </summary>
    private void SetSortedItemList()
    {
        if (m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement)
        {
            m_itemsToDisplay = EquipSortFilterManager.GetSortedAndFilteredEquipItemList( GlobalData.GetEquipListData(), 0UL );
            // Drops items whose limit_break_lv is 5 or more. The loop walks backwards so RemoveAt
            // does not shift unvisited entries: with [a(lv5), b, c], c and b are kept and a is
            // removed at i=0.
            for (int i = m_itemsToDisplay.Count - 1; i >= 0; --i)
			{
				if (m_itemsToDisplay[i].limit_break_lv >= 5)
				{
					m_itemsToDisplay.RemoveAt(i);
				}
			}

			if (m_itemsToDisplay != null && m_itemsToDisplay.Count > 0)
			{
				// Also drops any item fitted to any unit, including the current unit, so
				// enhancement lists only unfitted items.
				for (int i = m_itemsToDisplay.Count - 1; i >= 0; --i)
				{
					for (int j = 0; j < GlobalData.GetUnitListData().Count; ++j)
					{
						if (m_itemsToDisplay[i].pitem_id == GlobalData.GetUnitListData()[j].pitem_id0 ||
							m_itemsToDisplay[i].pitem_id == GlobalData.GetUnitListData()[j].pitem_id1 ||
							m_itemsToDisplay[i].pitem_id == GlobalData.GetUnitListData()[j].pitem_id2 ||
							m_itemsToDisplay[i].pitem_id == GlobalData.GetUnitListData()[j].pitem_id3)
						{
							m_itemsToDisplay.RemoveAt(i);
							// Stops scanning units once the item is removed, so the same index is
							// never removed twice.
							break;
						}
					}
				}
			}
        }
        else
        {
            // These cases read the current unit's slot ids, so they require m_manager.CurrentUnit
            // to be non-null.
            switch (CurrentContentType)
            {
            case ContentTypes.ItemsAttack:
                m_itemsToDisplay = EquipSortFilterManager.GetSortedAndFilteredEquipItemList( m_atkItemList, m_manager.CurrentUnit.pitem_id0 );
                break;
            case ContentTypes.ItemsGuard:
                m_itemsToDisplay = EquipSortFilterManager.GetSortedAndFilteredEquipItemList( m_grdItemList, m_manager.CurrentUnit.pitem_id1 );
                break;
            case ContentTypes.ItemsSpeed:
                m_itemsToDisplay = EquipSortFilterManager.GetSortedAndFilteredEquipItemList( m_spdItemList, m_manager.CurrentUnit.pitem_id2 );
                break;
            case ContentTypes.ItemsLife:
                m_itemsToDisplay = EquipSortFilterManager.GetSortedAndFilteredEquipItemList( m_lifeItemList, m_manager.CurrentUnit.pitem_id3 );
                break;
            default:
                break;
            }
        }
    }

    /// <summary>
    /// Reports the list size to the manager and then sets up the scroll list with either the unit
    /// template and callbacks or the item template and callbacks. The choice matches the one made
    /// in SetSortedUnitList and SetSortedItemList.
    /// </summary>
    private void UpdateContent()
    {
        switch (CurrentContentType)
        {
        case ContentTypes.CharactersEquipped:
        case ContentTypes.CharactersUnequipped:
			// Unequipped tab on the enhancement screen: shows items with 0UL as the current id,
			// the same value the enhancement sort used.
			if (CurrentContentType == ContentTypes.CharactersUnequipped &&
                m_manager.CurrentScreenType == EquipItemManager.ScreenTypes.ItemEnhancement)
            {
				m_manager.SetListAmount(m_itemsToDisplay.Count);
				ScrollListHandler.SetupScrollList(m_manager, m_itemsToDisplay, m_itemIconTemplate, m_content, ICON_COLS,
					ITEM_ICON_WIDTH, ITEM_ICON_HEIGHT, ITEM_ICON_SPACING, ITEM_ICON_SCALE,
					new Action<ulong>(m_manager.OnItemSelected), new Action<GlobalData.EquipItemData, EquipListIcon, Action>(m_manager.OnItemDetail), 0UL);
            }
            else
            {
				// Unit view: the equipped tab passes INFO_TYPE.SELECT_EQUIP and the unequipped tab
				// passes ENABLE_DESELECT.
				m_manager.SetListAmount(m_unitsToDisplay.Count);
				ScrollListHandler.SetupScrollList( m_manager, m_unitsToDisplay, m_unitIconTemplate, m_content, ICON_COLS,
				                                   UNIT_ICON_WIDTH, UNIT_ICON_HEIGHT, UNIT_ICON_SPACING, UNIT_ICON_SCALE,
                                                   new Action<ulong>(m_manager.OnUnitSelected), new Action<GlobalData.UnitData, UnitIcon, Action>(m_manager.OnUnitDetail),
				                                   ( CurrentContentType == ContentTypes.CharactersEquipped ) ? UnitIcon.INFO_TYPE.SELECT_EQUIP : UnitIcon.INFO_TYPE.ENABLE_DESELECT );
            }
            break;
        case ContentTypes.ItemsAttack:
        case ContentTypes.ItemsGuard:
        case ContentTypes.ItemsSpeed:
        case ContentTypes.ItemsLife:
			m_manager.SetListAmount(m_itemsToDisplay.Count);
            // The current unit's id for the active slot, the same id handed to the sort in
            // SetSortedItemList.
            ulong currentItemId = 0;
            switch (CurrentContentType)
            {
            case ContentTypes.ItemsAttack:
                currentItemId = m_manager.CurrentUnit.pitem_id0;
                break;
            case ContentTypes.ItemsGuard:
                currentItemId = m_manager.CurrentUnit.pitem_id1;
                break;
            case ContentTypes.ItemsSpeed:
                currentItemId = m_manager.CurrentUnit.pitem_id2;
                break;
            case ContentTypes.ItemsLife:
                currentItemId = m_manager.CurrentUnit.pitem_id3;
                break;
            default:
                break;
            }
			ScrollListHandler.SetupScrollList(m_manager, m_itemsToDisplay, m_itemIconTemplate, m_content, ICON_COLS,
			                                  ITEM_ICON_WIDTH, ITEM_ICON_HEIGHT, ITEM_ICON_SPACING, ITEM_ICON_SCALE,
                                              new Action<ulong>(m_manager.OnItemSelected), new Action<GlobalData.EquipItemData, EquipListIcon, Action>(m_manager.OnItemDetail), currentItemId);
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Tabs are shown only for the two character types. The button state is refreshed only while
    /// the tabs are active.
    /// </summary>
    private void SetTabs()
    {
		m_tabs.SetActive((CurrentContentType == ContentTypes.CharactersEquipped || CurrentContentType == ContentTypes.CharactersUnequipped));
        if ( m_tabs.activeSelf )
        {
            SetTabHighlight();
        }
    }

    /// <summary>
    /// Makes the active tab's button non-interactable and the other tab's button clickable.
    /// </summary>
    private void SetTabHighlight()
    {
        m_equippedTabButton.interactable   = !(CurrentContentType == ContentTypes.CharactersEquipped);
        m_unequippedTabButton.interactable = !(CurrentContentType == ContentTypes.CharactersUnequipped);
    }

    /// <summary>
    /// Goes through the setter, so the lists from the last UpdateLists are redrawn only when the
    /// tab actually changes.
    /// </summary>
    public void OnInstalledTabButtonClicked()
    {
        CurrentContentType = ContentTypes.CharactersEquipped;
    }

    public void OnUninstalledTabButtonClicked()
    {
        CurrentContentType = ContentTypes.CharactersUnequipped;
    }

    /// <summary>
    /// Loads the saved unit and item filters, sorts and orders. It falls back to no unit filter, LV
    /// sort and non-ascending order when a key is missing. Each Set call also writes the value back
    /// and refreshes its button.
    /// </summary>
    private void InitSorting()
    {
        // Filtering.
        if ( !UnitListSortFilterDlgManager.IsSaveFilter(UNIT_FILTER_KEY) )
        {
	        // A null filter is stored and also saved under the key.
	        SetUnitFilter( null );
        }
	    else
        {
	        // The loaded filter is read back from the manager and re-applied so the local copy and
	        // the button sprite match it.
	        UnitListSortFilterDlgManager.LoadFilter(UNIT_FILTER_KEY);
	        SetUnitFilter( UnitListSortFilterDlgManager.FilterState );
	    }
	    // The item filter always comes from LoadEquipFilter, even when nothing has been saved yet.
	    SetItemFilter( EquipSortFilterManager.LoadEquipFilter(ITEM_FILTER_KEY) );

        // Sorting.
        if ( !PlayerPrefs.HasKey(UNIT_SORT_KEY) )
        {
	        SetUnitSort( UnitListSortFirterDlg.SORT_STATE.LV );
        }
	    else
        {
	        SetUnitSort( (UnitListSortFirterDlg.SORT_STATE)PlayerPrefs.GetInt(UNIT_SORT_KEY) );
	    }
        if ( !PlayerPrefs.HasKey(ITEM_SORT_KEY) )
        {
	        SetItemSort( EquipSortManager.EquipSortState.LV );
        }
	    else
        {
	        SetItemSort( (EquipSortManager.EquipSortState)PlayerPrefs.GetInt(ITEM_SORT_KEY) );
	    }

        // Sort order.
        if ( !PlayerPrefs.HasKey(UNIT_ORDER_KEY) )
        {
	        SetUnitOrder( false );
        }
	    else
        {
	        // Only a stored 1 means ascending, and any other stored value reads as false.
	        SetUnitOrder( (PlayerPrefs.GetInt(UNIT_ORDER_KEY) == 1) ? true : false );
	    }
	    if ( !PlayerPrefs.HasKey(ITEM_ORDER_KEY) )
        {
	        SetItemOrder( false );
        }
	    else
        {
	        SetItemOrder( (PlayerPrefs.GetInt(ITEM_ORDER_KEY) == 1) ? true : false );
	    }
    }

    /// <summary>
    /// Writes the filter to the shared manager and the local copy in one assignment, saves it under
    /// the unit key and refreshes the filter button.
    /// </summary>
    private void SetUnitFilter( UnitListSortFirterDlg.FILTER_STATE[] state )
    {
        UnitListSortFilterDlgManager.FilterState = m_unitFilterState = state;
        UnitListSortFilterDlgManager.SaveFilter( UNIT_FILTER_KEY );
        UpdateUnitFilterButtonSprite();
    }

    private void SetItemFilter( bool[] state )
    {
        EquipSortFilterManager.EquipFilter = m_itemFilterState = state;
        EquipSortFilterManager.SaveEquipFilter( ITEM_FILTER_KEY );
        UpdateItemFilterButtonSprite();
    }

    /// <summary>
    /// Saves the sort as an int and sets the label from SORT_STATE_STRING indexed by that value, so
    /// a loaded value must be a valid index into that array.
    /// </summary>
    private void SetUnitSort( UnitListSortFirterDlg.SORT_STATE state )
    {
        UnitListSortFilterDlgManager.SortState = m_unitSortState = state;
        PlayerPrefs.SetInt( UNIT_SORT_KEY, (int)UnitListSortFilterDlgManager.SortState );
        PlayerPrefs.Save();
        m_unitSortText.text = UnitListSortFirterDlg.SORT_STATE_STRING[(int)m_unitSortState];
        UpdateUnitSortButtonSprites();
    }

    private void SetItemSort( EquipSortManager.EquipSortState state )
    {
        EquipSortFilterManager.EquipSort = m_itemSortState = state;
        PlayerPrefs.SetInt( ITEM_SORT_KEY, (int)EquipSortFilterManager.EquipSort );
        PlayerPrefs.Save();
        m_itemSortText.text = EquipSortFilterManager.EquipSortText;
        UpdateItemSortButtonSprites();
    }

    /// <summary>
    /// Stores ascending as 1 and descending as 0, the encoding InitSorting reads back.
    /// </summary>
    private void SetUnitOrder( bool asc )
    {
        UnitListSortFilterDlgManager.s_isAscendingOrder = m_unitListAsc = asc;
        PlayerPrefs.SetInt( UNIT_ORDER_KEY, (asc) ? 1 : 0 );
        PlayerPrefs.Save();
        UpdateUnitOrderButtonSprite();
    }

    private void SetItemOrder( bool asc )
    {
        EquipSortFilterManager.s_isAscendingOrder = m_itemListAsc = asc;
        PlayerPrefs.SetInt( ITEM_ORDER_KEY, (asc) ? 1 : 0 );
        PlayerPrefs.Save();
        UpdateItemOrderButtonSprite();
    }

    /// <summary>
    /// Shows the unit controls whenever units are listed and the item controls otherwise. This
    /// includes the unequipped tab on the enhancement screen, where UpdateContent shows items.
    /// </summary>
    private void SetFilterSortObjects()
    {
        if ( CurrentContentType == ContentTypes.CharactersEquipped ||
             (CurrentContentType == ContentTypes.CharactersUnequipped && m_manager.CurrentScreenType != EquipItemManager.ScreenTypes.ItemEnhancement) )
        {
            m_unitContainer.SetActive(true);
            m_itemContainer.SetActive(false);
        }
        else
        {
            m_unitContainer.SetActive(false);
            m_itemContainer.SetActive(true);
        }
    }

    /// <summary>
    /// Ignored while the shared unit dialog is open. When the dialog closes, the callback saves the
    /// filter and redraws.
    /// </summary>
    public void OnUnitFilterButtonClick()
    {
        if ( UnitListSortFilterDlgManager.IsOpen == true )
        {
			return;
		}

        // Rebuilds in the order lists, sort, draw, because each step reads what the previous one
        // produced.
        UnitListSortFilterDlgManager.OpenFilterDlg( delegate()
        {
            SetUnitFilter( UnitListSortFilterDlgManager.FilterState );
            UpdateLists();
            SetSortedUnitList();
            UpdateContent();
        } );
    }

    /// <summary>
    /// Ignored while the equipment dialog is active. The callback runs whether or not wasUpdated is
    /// set, then saves the filter, logs it and redraws.
    /// </summary>
    public void OnItemFilterButtonClick()
    {
        if ( EquipSortFilterManager.IsActive == true )
        {
			return;
		}

        EquipSortFilterManager.OpenEquipFilterDlg( delegate(bool wasUpdated)
        {
            SetItemFilter( EquipSortFilterManager.EquipFilter );

            // Lists the enabled filters for the log. Flag index i names EquipFilterState value
            // i+1, joined with "; ". For example, flags [true, false, true] give the names of
            // values 1 and 3, and no flags give "None".
            string buildStr = "None";
            using (StringBuilderCache.Inst builder = StringBuilderCache.Use())
            {
                for (int i = 0; i < EquipSortFilterManager.EquipFilter.Length; i++)
                {
                    if (EquipSortFilterManager.EquipFilter[i])
                    {
                        if (builder.Length == 0)
                        {
                            builder.Append(((EquipFilterManager.EquipFilterState)(i + 1)).ToString());
                        }
                        else
                        {
                            builder.Append("; " + ((EquipFilterManager.EquipFilterState)(i + 1)).ToString());
                        }
                    }
                }
                if (builder.Length > 0)
                {
                    buildStr = builder.ToString();
                }
            }

            // The log records the filter text and the source dialog.
            EventLog.Log("SetItemFilter", new Dictionary<string, object>() { { "Filters", buildStr }, { "From", "EquipItemDialog" } });

            UpdateLists();
            SetSortedItemList();
            UpdateContent();
        } );
    }

    /// <summary>
    /// Same pattern as the unit filter: reapplies the sort chosen in the dialog, saves it and
    /// redraws the unit list.
    /// </summary>
    public void OnUnitSortButtonClick()
    {
        if ( UnitListSortFilterDlgManager.IsOpen == true )
        {
			return;
		}

        UnitListSortFilterDlgManager.OpenSortDlg( delegate()
        {
            SetUnitSort( UnitListSortFilterDlgManager.SortState );
            UpdateLists();
            SetSortedUnitList();
            UpdateContent();
        } );
    }

    /// <summary>
    /// Reapplies the item sort chosen in the dialog, logs it by enum name and then redraws.
    /// </summary>
    public void OnItemSortButtonClick()
    {
        if ( EquipSortFilterManager.IsActive == true )
        {
			return;
		}

        EquipSortFilterManager.OpenEquipSortDlg( delegate(bool wasUpdated)
        {
            SetItemSort( EquipSortFilterManager.EquipSort );

            EventLog.Log("SetItemSort", new Dictionary<string, object>() { { "Sort", EquipSortFilterManager.EquipSort.ToString() }, { "From", "EquipItemDialog" } });

            UpdateLists();
            SetSortedItemList();
            UpdateContent();
        } );
    }

    /// <summary>
    /// Flips the local ascending flag, saves it, logs the new shared value and redraws without
    /// opening a dialog.
    /// </summary>
    public void OnUnitSortOrderButtonClick()
    {
        SetUnitOrder( !m_unitListAsc );

        EventLog.Log("SetUnitSortOrder", new Dictionary<string, object>() { { "Ascending", UnitListSortFilterDlgManager.s_isAscendingOrder }, { "From", "EquipItemDialog" } });

        UpdateLists();
        SetSortedUnitList();
        UpdateContent();
    }

    /// <summary>
    /// Item counterpart of the unit order toggle. It flips, saves and logs the value, then rebuilds
    /// the item list.
    /// </summary>
    public void OnItemSortOrderButtonClick()
    {
        SetItemOrder( !m_itemListAsc );

        EventLog.Log("SetItemSortOrder", new Dictionary<string, object>() { { "Ascending", EquipSortFilterManager.s_isAscendingOrder }, { "From", "EquipItemDialog" } });

        UpdateLists();
        SetSortedItemList();
        UpdateContent();
    }

    /// <summary>
    /// Copies the filter button's sprite and pressed-state sprites from the manager. The Image's
    /// GameObject must also carry the Button component.
    /// </summary>
    private void UpdateUnitFilterButtonSprite()
    {
        m_unitFilterButtonImg.sprite = UnitListSortFilterDlgManager.FilterSprite;
        m_unitFilterButtonImg.gameObject.GetComponent<Button>().spriteState = UnitListSortFilterDlgManager.FilterSpriteState;
    }

    private void UpdateItemFilterButtonSprite()
    {
        m_itemFilterButtonImg.sprite = EquipSortFilterManager.EquipFilterSprite;
        m_itemFilterButtonImg.gameObject.GetComponent<Button>().spriteState = EquipSortFilterManager.EquipFilterSpriteState;
    }

    private void UpdateUnitSortButtonSprites()
    {
        m_unitSortButtonImg.sprite = UnitListSortFilterDlgManager.SortSprite;
        m_unitSortButtonImg.gameObject.GetComponent<Button>().spriteState = UnitListSortFilterDlgManager.SortSpriteState;
    }

    private void UpdateItemSortButtonSprites()
    {
        m_itemSortButtonImg.sprite = EquipSortFilterManager.EquipSortSprite;
        m_itemSortButtonImg.gameObject.GetComponent<Button>().spriteState = EquipSortFilterManager.EquipSortSpriteState;
    }

    /// <summary>
    /// Order buttons only swap the main sprite. Their Button sprite states are left unchanged.
    /// </summary>
    private void UpdateUnitOrderButtonSprite()
    {
        m_unitOrderButtonImg.sprite = UnitListSortFilterDlgManager.OrderSprite;
    }

    private void UpdateItemOrderButtonSprite()
    {
        m_itemOrderButtonImg.sprite = EquipSortFilterManager.OrderSprite;
    }
}
