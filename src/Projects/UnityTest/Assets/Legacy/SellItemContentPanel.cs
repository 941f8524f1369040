/*
 * Builds the grid of equipment items and elements that the player can pick for sale, and lets the
 * player switch between the two tabs and filter, sort or reverse each one. Assigning
 * CurrentContentType drives a refresh: the tab highlight is updated, the saved filter, sort and
 * order are restored from PlayerPrefs, the lists are rebuilt, and the grid is redrawn. Filter,
 * sort and order live as static state on EquipSortFilterManager, so the Set* methods must run
 * before LoadLists for a change to reach the display lists. Init must run before the display-list
 * properties or the callbacks are used, because the lists are built there. Scroll helpers restore
 * or jump the ScrollRect to a saved position or a given row.
 */
using UnityEngine;
using RodUtility;
using UnityEngine.UI;
using System.Collections.Generic;

public class SellItemContentPanel : MonoBehaviour
{
	private const int ICON_COLS = 4; //this is hardcoded for now, but can be a setting in future
	
	/// <summary>
	/// These four values go unchanged to ScrollListHandler.SetupScrollList for both tabs, so items
	/// and elements share one icon size, spacing and scale.
	/// </summary>
	private const int   ITEM_ICON_WIDTH   = 216;
	private const int   ITEM_ICON_HEIGHT  = 216;
	private const int   ITEM_ICON_SPACING = -6;
	private const float ITEM_ICON_SCALE   = 0.93f;
	
	/// <summary>
	/// Each tab has its own keys, so its filter, sort and order are remembered separately. The
	/// filter keys are handed to EquipSortFilterManager's load and save calls, while the sort and
	/// order keys are read and written here through PlayerPrefs.
	/// </summary>
	private const string ITEM_FILTER_KEY   = "ItemFilterSellItem";
	private const string ELEMENT_FILTER_KEY = "ElementFilterSellItem";
	private const string ITEM_SORT_KEY     = "ItemSortSellItem";
	private const string ELEMENT_SORT_KEY   = "ElementSortSellItem";
	private const string ITEM_ORDER_KEY    = "ItemOrderSellItem";
	private const string ELEMENT_ORDER_KEY  = "ElementOrderSellItem";

	public enum ContentTypes
	{
		/// <summary>
		/// None is never shown. Init assigns it so that the next assignment of a real tab counts as
		/// a change and triggers a full refresh.
		/// </summary>
		None,
		Items,
		Elements
	};
	
	//Main objects
	[Header("Main Objects")]
	[SerializeField] private SellItemManager   m_manager;
	[SerializeField] private RectTransform     m_content;
	[SerializeField] private GameObject        m_scrollListObject;
	
	//Filtering and Sorting
	[Header("Filtering / Sorting")]
	[SerializeField] private Button m_filterButton;
	[SerializeField] private Text   m_sortText;
	[SerializeField] private Button m_sortButton;
	[SerializeField] private Image  m_orderButtonImg;
	
	//Content tabs
	[Header("Tabs")]
	[SerializeField] private Button m_itemTabButton;
	[SerializeField] private Button m_elementTabButton;
	
	[Header("Templates")]
	[SerializeField] private GameObject m_iconTemplate;
	
	
	//runtime variables
	private ContentTypes m_currentContentType;		// currently selected tab
	private ContentTypes CurrentContentType
	{
		get
		{
			return m_currentContentType;
		}
		set
		{
			// Assigning the value already held does nothing, so a redraw of the same tab has to go
			// through ShowItems or ShowElements instead. Assigning None only stores it and leaves
			// the current grid on screen.
			if(m_currentContentType != value)
			{
				m_currentContentType = value;
				
				if(CurrentContentType != ContentTypes.None)
				{
					UpdateTabHighlight();
					
					// InitSorting runs before LoadLists so the EquipSortFilterManager state it
					// sets is in place when LoadLists sorts and filters.
					InitSorting();
					
					LoadLists();
					
					if(CurrentContentType == ContentTypes.Items)
					{
						ShowItems(null);
					}
					else if(CurrentContentType == ContentTypes.Elements)
					{
						ShowElements(null);
					}
				}
			}
		}
	}
	
	public int Columns
	{
		get
		{
			return ICON_COLS;
		}
	}
	
	/// <summary>
	/// The list of items currently being displayed
	/// </summary>
	public List<GlobalData.EquipItemData> CurrentlyDisplayedItemList 
	{
		get
		{
			return m_itemDisplayList;
		}
	}
	/// <summary>
	/// The list of elements currently being displayed
	/// </summary>
	public List<GlobalData.ItemData> CurrentlyDisplayedElementList 
	{
		get
		{
			return m_elementDisplayList;
		}
	}
	
	private List<GlobalData.EquipItemData> m_itemList;			// all items that player is allowed to see/use
	private List<GlobalData.ItemData>      m_elementList;		// all elements that player is allowed to see/use
	private List<GlobalData.EquipItemData> m_itemDisplayList;	// all items that player is allowed to see/use after sorting and filtering
	private List<GlobalData.ItemData>      m_elementDisplayList;// all elements that player is allowed to see/use after sorting and filtering
	
	private bool[]                         m_itemFilterState;	// filter that is to be used for items
	private bool[]                         m_elementFilterState;// filter that is to be used for elements
	private EquipSortManager.EquipSortState		m_itemSortState;
	private EquipSortManager.ElementSortState		m_elementSortState;
	private bool                           m_itemOrderAsc;		// order that is to be used for items
	private bool                           m_elementOrderAsc;	// order that is to be used for elements
	
	
	/// <summary>
	/// Holds a ScrollRect verticalNormalizedPosition between SaveScrollPosition and
	/// LoadScrollPosition. It is 0 until the first save.
	/// </summary>
	private float m_savedScrollPosition;
	
	//initialize lists
	public void Init()
	{
		// Lists are loaded here because the branch below reads their counts. The setter then loads
		// them a second time after restoring the saved sort settings.
		LoadLists();
		
		// Resets the tab so that re-running Init while a tab is already open still refreshes it.
		CurrentContentType = ContentTypes.None;
		
		//if only element is available then element part should show first
		if(m_itemList.Count == 0 && m_elementList.Count > 0)
		{
			CurrentContentType = ContentTypes.Elements;
		}
		//else items
		else
		{
			CurrentContentType = ContentTypes.Items;
		}
	}
	
	//initialize and show items in the scroll view list
	public void ShowItems(List<ulong> selectedItems, bool reloadLists = false)
	{
		if(reloadLists)
		{
			LoadLists();
		}
		
		// The selection mode is updated before the grid is built. Each icon's click goes to
		// m_manager.SelectItem. Unlike ShowElements, this method makes no highlight pass over the
		// icons afterward.
		m_manager.UpdateSelection(ContentTypes.Items);
        ScrollListHandler.SetupScrollList(m_manager,
                                            m_itemDisplayList,
                                            m_iconTemplate,
                                            m_content,
                                            ICON_COLS,
                                            ITEM_ICON_WIDTH,
                                            ITEM_ICON_HEIGHT,
                                            ITEM_ICON_SPACING,
                                            ITEM_ICON_SCALE,
                                            m_manager.SelectItem);
	}

	//initialize and show elements in the scroll view list
	public void ShowElements(List<EquipListMng.SaleElementData> selectedItems, bool reloadLists = false)
	{
		if(reloadLists)
		{
			LoadLists();
		}
		
		// The same template and layout are used as for items, but with isElement set and
		// m_manager.SelectElement as the click callback.
		m_manager.UpdateSelection(ContentTypes.Elements);
        ScrollListHandler.SetupScrollList(m_manager,
                                            m_elementDisplayList,
                                            m_iconTemplate,
                                            m_content,
                                            ICON_COLS,
                                            ITEM_ICON_WIDTH,
                                            ITEM_ICON_HEIGHT,
                                            ITEM_ICON_SPACING,
                                            ITEM_ICON_SCALE,
                                            m_manager.SelectElement,
                                            isElement: true);

        //find the selected icons and highlight them
        for(int i = 0; i < m_content.transform.childCount; i++)
        {
            // Children without an EquipListIcon are skipped. Each icon is first cleared, then
            // checked against every selected element by itemId. Example: a selected entry with
            // itemId 12 and count 3 marks the icon whose m_itemId is 12 and shows a count of 3. If
            // several entries share an id, the last one's count stays.
            if(m_content.transform.GetChild(i).GetComponent<EquipListIcon>() != null)
            {
                m_content.transform.GetChild(i).GetComponent<EquipListIcon>().SetSelected(false);

                for(int j = 0; j < m_manager.SelectedElements.Count; j++)
                {
                    if(m_manager.SelectedElements[j].itemId == m_content.transform.GetChild(i).GetComponent<EquipListIcon>().m_itemId)
                    {
                        m_content.transform.GetChild(i).GetComponent<EquipListIcon>().SetSelected();
                        m_content.transform.GetChild(i).GetComponent<EquipListIcon>().SetSelectedCount(m_manager.SelectedElements[j].count);
                    }

                }
            }
        }
	}

	/// <summary>
	/// Loads the available items, which aren't on others unit / deck and aren't current ones
	/// </summary>
	private void LoadLists()
	{
		//all currently used items
		List<ulong> blackList = new List<ulong>();
		// Collects the pitem_id of the four slots on every unit, so that an item held in any slot
		// is left out of the sellable list.
		for(int i = 0; i < GlobalData.GetUnitListData().Count; i++)
		{
			// Zero ids are not added, so an equip entry whose pitem_id is 0 is not excluded by
			// this list.
			if(GlobalData.GetUnitListData()[i].pitem_id0 != 0)
			{
				blackList.Add(GlobalData.GetUnitListData()[i].pitem_id0);
			}
			if(GlobalData.GetUnitListData()[i].pitem_id1 != 0)
			{
				blackList.Add(GlobalData.GetUnitListData()[i].pitem_id1);
			}
			if(GlobalData.GetUnitListData()[i].pitem_id2 != 0)
			{
				blackList.Add(GlobalData.GetUnitListData()[i].pitem_id2);
			}
			if(GlobalData.GetUnitListData()[i].pitem_id3 != 0)
			{
				blackList.Add(GlobalData.GetUnitListData()[i].pitem_id3);
			}
		}
		
		//load all valid items to list
		m_itemList = new List<GlobalData.EquipItemData>();
		m_elementList = new List<GlobalData.ItemData>();
		// An item is listed only if its lock_flg is 0 and its id is not in blackList. Both lists
		// are built fresh on every call.
		for(int i = 0; i < GlobalData.GetEquipListData().Count; i++)
		{
			//check filter
			if(GlobalData.GetEquipListData()[i].lock_flg == 0 && //no locked item
                !blackList.Contains(GlobalData.GetEquipListData()[i].pitem_id)) //no used item
			{
				m_itemList.Add(GlobalData.GetEquipListData()[i]);
			}
		}
		
		for(int i = 0; i < GlobalData.GetItemListData().Count; i++)
		{
			//check for elements
			if(GlobalData.GetItemListData()[i].item_type == GlobalData.ITEM_TYPE.ANALIZE && GlobalData.GetItemListData()[i].num > 0)
			{
				m_elementList.Add(GlobalData.GetItemListData()[i]);
			}
		}
		
		//get sorted+filtered list
		m_itemDisplayList    = EquipSortFilterManager.GetSortedAndFilteredEquipItemList(m_itemList, 0);
		m_elementDisplayList = EquipSortFilterManager.GetSortedAndFilteredElementList(m_elementList, 0);
	}

	private void UpdateTabHighlight()
	{
		// The active tab's button is made non-clickable, which also marks it as the open tab.
		m_itemTabButton.interactable    = (CurrentContentType != ContentTypes.Items);
		m_elementTabButton.interactable = (CurrentContentType != ContentTypes.Elements);
	}

	/// <summary>
	/// Callback for clicking the item tab
	/// </summary>
	public void OnItemTabClicked()
	{
		// Selections are cleared first so that picks from the other tab do not carry over. The
		// setter then reloads the lists and draws the Items grid.
		m_manager.ClearSelections();
		CurrentContentType = ContentTypes.Items;
	}
	/// <summary>
	/// Callback for clicking the element tab
	/// </summary>
	public void OnElementTabClicked()
	{
		m_manager.ClearSelections();
		CurrentContentType = ContentTypes.Elements;
	}
	
	/// <summary>
	/// Initializes the filter and sorting states + Sprites
	/// </summary>
	private void InitSorting()
	{
		// Only the current tab's settings are applied. A missing key falls back to LV sort for
		// items or RARE sort for elements, with order false. Each Set* call writes the value back
		// to PlayerPrefs, so the first visit stores these defaults.
		if(CurrentContentType == ContentTypes.Items)
		{
			SetItemFilter(EquipSortFilterManager.LoadEquipFilter(ITEM_FILTER_KEY));
			
			if(!PlayerPrefs.HasKey(ITEM_SORT_KEY))
			{
				SetItemSort(EquipSortManager.EquipSortState.LV);
			}
			else
			{
				SetItemSort((EquipSortManager.EquipSortState) PlayerPrefs.GetInt(ITEM_SORT_KEY));
			}
			
			if(!PlayerPrefs.HasKey(ITEM_ORDER_KEY))
			{
				SetItemOrder(false);
			}
			else
			{
				// Order is stored as 1 or 0, and any value other than 1 reads as false.
				SetItemOrder(PlayerPrefs.GetInt(ITEM_ORDER_KEY) == 1);
			}
		}
		
		if(CurrentContentType == ContentTypes.Elements)
		{
			SetElementFilter(EquipSortFilterManager.LoadElementFilter(ELEMENT_FILTER_KEY));
			
			if(!PlayerPrefs.HasKey(ELEMENT_SORT_KEY))
			{
				SetElementSort(EquipSortManager.ElementSortState.RARE);
			}
			else
			{
				SetElementSort((EquipSortManager.ElementSortState) PlayerPrefs.GetInt(ELEMENT_SORT_KEY));
			}
			
			if(!PlayerPrefs.HasKey(ELEMENT_ORDER_KEY))
			{
				SetElementOrder(false);
			}
			else
			{
				SetElementOrder(PlayerPrefs.GetInt(ELEMENT_ORDER_KEY) == 1);
			}
		}
	}
	
	#region filter / sort handling
	/// <summary>
	/// Callback for the filter button
	/// </summary>
	public void OnFilterClicked()
	{
		// The button is ignored while EquipSortFilterManager reports active.
		if(EquipSortFilterManager.IsActive)
		{
			return;
		}
		
		if(CurrentContentType == ContentTypes.Items)
		{
			// The callback runs with wasUpdated when the dialog closes. It re-applies the dialog's
			// filter, which also saves it and updates the button sprite.
			EquipSortFilterManager.OpenEquipFilterDlg
			(	delegate(bool wasUpdated)
				{
					SetItemFilter(EquipSortFilterManager.EquipFilter);

                    string filters = "None";
                    using (var sb = StringBuilderCache.Use())
                    {
                        // Array index i is logged as EquipFilterState value i+1. Example: with
                        // entries 0 and 2 set, the log reads the names of states 1 and 3 joined by
                        // "; ". With nothing set, it reads "None".
                        for(int i = 0; i < EquipSortFilterManager.EquipFilter.Length; i ++)
                        {
                            if(EquipSortFilterManager.EquipFilter[i])
                            {
                                if(sb.Length == 0)
                                {
                                    sb.Append(((EquipFilterManager.EquipFilterState)(i + 1)).ToString());
                                }
                                else sb.Append("; " + ((EquipFilterManager.EquipFilterState)(i + 1)).ToString());
                            }
                        }

                        if(sb.Length > 0)
                        {
                            filters = sb.ToString();
                        }
                    
                    }
					EventLog.Log("SetItemFilter", new Dictionary<string, object>() { 
						{"Filters",filters},
						{"From","SellItemDialog"}});

					// When the filter is unchanged, the lists and selections are kept and the grid
					// is only redrawn.
					if(wasUpdated) //recalculate only if necessary
					{
						LoadLists();
						m_manager.ClearSelections();
					}
					ShowItems(m_manager.SelectedItems);
				}
			);
		}
		else if(CurrentContentType == ContentTypes.Elements)
		{
			// Same flow as the item branch, using the element filter, ElementFilterState names and
			// the element grid.
			EquipSortFilterManager.OpenElementFilterDlg
			(	delegate(bool wasUpdated)
				{
					SetElementFilter(EquipSortFilterManager.ElementFilter);

                    string filters = "None";
                    using (var sb = StringBuilderCache.Use())
                    {
                        for(int i = 0; i < EquipSortFilterManager.ElementFilter.Length; i ++)
                        {
                            if(EquipSortFilterManager.ElementFilter[i])
                            {
                                if(sb.Length == 0)
                                {
                                    sb.Append(((EquipFilterManager.ElementFilterState)(i + 1)).ToString());
                                }
                                else sb.Append("; " + ((EquipFilterManager.ElementFilterState)(i + 1)).ToString());
                            }
                        }

                        if(sb.Length > 0)
                        {
                            filters = sb.ToString();
                        }
                    
                    }
					EventLog.Log("SetElementFilter", new Dictionary<string, object>() { 
						{"Filters",filters},
						{"From","SellItemDialog"}});

					if(wasUpdated) //recalculate only if necessary
					{
						LoadLists();
						m_manager.ClearSelections();
					}
					ShowElements(m_manager.SelectedElements);
				}
			);
		}
	}

	/// <summary>
	/// Callback for the sort button
	/// </summary>
	public void OnSortClicked()
	{
		if(EquipSortFilterManager.IsActive)
		{
			return;
		}
		
		if(CurrentContentType == ContentTypes.Items)
		{
			// Unlike the filter callback, this one always reloads but never clears selections,
			// since a sort only changes order, not which entries are present.
			EquipSortFilterManager.OpenEquipSortDlg
			(	delegate(bool wasUpdated)
				{
					SetItemSort(EquipSortFilterManager.EquipSort);

					EventLog.Log("SetItemSort", new Dictionary<string, object>() { 
						{"Sort",EquipSortFilterManager.EquipSort.ToString()},
						{"From","SellItemDialog"}});

					//always recalculate
					LoadLists();
					ShowItems(m_manager.SelectedItems);
				}
			);
		}
		else if(CurrentContentType == ContentTypes.Elements)
		{
			EquipSortFilterManager.OpenElementSortDlg
			(	delegate(bool wasUpdated)
				{
					SetElementSort(EquipSortFilterManager.ElementSort);
					EventLog.Log("SetElementSort", new Dictionary<string, object>() { 
						{"Sort",EquipSortFilterManager.ElementSort.ToString()},
						{"From","SellItemDialog"}});

					//always recalculate
					LoadLists();
					ShowElements(m_manager.SelectedElements);
				}
			);
		}
	}

	/// <summary>
	/// Callback for the order button
	/// </summary>
	public void OnOrderClicked()
	{
		if(CurrentContentType == ContentTypes.Items)
		{
			// Flips the current tab's stored order. The logged value is read after the setter, so
			// it is the new order.
			SetItemOrder(!m_itemOrderAsc);
			EventLog.Log("SetItemSortOrder", new Dictionary<string, object>() { 
				{"Ascending",EquipSortFilterManager.s_isAscendingOrder},
				{"From","SellItemDialog"}});
		}
		else if(CurrentContentType == ContentTypes.Elements)
		{
			SetElementOrder(!m_elementOrderAsc);
			EventLog.Log("SetElementSortOrder", new Dictionary<string, object>() { 
				{"Ascending",EquipSortFilterManager.s_isAscendingOrder},
				{"From","SellItemDialog"}});
		}

		//always recalculate
		LoadLists();
		
		// After the reload, only the open tab is redrawn. With None, the lists are rebuilt but
		// nothing is drawn.
		if(CurrentContentType == ContentTypes.Items)
		{
			ShowItems(m_manager.SelectedItems);
		}
		if(CurrentContentType == ContentTypes.Elements)
		{
			ShowElements(m_manager.SelectedElements);
		}
	}
	
	private void SetItemFilter(bool[] state)
	{
		// The manager and this panel hold the same array object. The manager is set before saving
		// because the save call takes only the key.
		EquipSortFilterManager.EquipFilter = m_itemFilterState = state;
		EquipSortFilterManager.SaveEquipFilter(ITEM_FILTER_KEY);
		UpdateItemFilterSprites();
	}
	private void SetElementFilter(bool[] state)
	{
		EquipSortFilterManager.ElementFilter = m_elementFilterState = state;
		EquipSortFilterManager.SaveElementFilter(ELEMENT_FILTER_KEY);
		UpdateElementFilterSprites();
	}
	/// <summary>
	/// Sort changes are written to PlayerPrefs and saved at once. The sort label is read from the
	/// manager after the new state is set.
	/// </summary>
	private void SetItemSort(EquipSortManager.EquipSortState state)
	{
		EquipSortFilterManager.EquipSort = m_itemSortState = state;
		PlayerPrefs.SetInt(ITEM_SORT_KEY, (int)EquipSortFilterManager.EquipSort);
		PlayerPrefs.Save();
		m_sortText.text = EquipSortFilterManager.EquipSortText;
		UpdateItemSortSprites();
	}
	private void SetElementSort(EquipSortManager.ElementSortState state)
	{
		EquipSortFilterManager.ElementSort = m_elementSortState = state;
		PlayerPrefs.SetInt(ELEMENT_SORT_KEY, (int)EquipSortFilterManager.ElementSort);
		PlayerPrefs.Save();
		m_sortText.text = EquipSortFilterManager.ElementSortText;
		UpdateElementSortSprites();
	}
	/// <summary>
	/// Both tabs write the same static s_isAscendingOrder, so the most recent SetItemOrder or
	/// SetElementOrder decides the order LoadLists uses.
	/// </summary>
	private void SetItemOrder(bool asc)
	{
		EquipSortFilterManager.s_isAscendingOrder = m_itemOrderAsc = asc;
		PlayerPrefs.SetInt(ITEM_ORDER_KEY, asc ? 1 : 0);
		PlayerPrefs.Save();
		UpdateOrderSprite();
	}
	private void SetElementOrder(bool asc)
	{
		EquipSortFilterManager.s_isAscendingOrder = m_elementOrderAsc = asc;
		PlayerPrefs.SetInt(ELEMENT_ORDER_KEY, asc ? 1 : 0);
		PlayerPrefs.Save();
		UpdateOrderSprite();
	}
	
	private void UpdateAllFilterSortSprites()
	{
		UpdateItemFilterSprites();
		UpdateElementFilterSprites();
		UpdateItemSortSprites();
		UpdateElementSortSprites();
		UpdateOrderSprite();
	}
	/// <summary>
	/// The filter and sort buttons are shared by both tabs. Each update replaces both the button's
	/// image sprite and its spriteState with the current tab's set.
	/// </summary>
	private void UpdateItemFilterSprites()
	{
		m_filterButton.GetComponent<Image>().sprite = EquipSortFilterManager.EquipFilterSprite;
		m_filterButton.spriteState = EquipSortFilterManager.EquipFilterSpriteState;
	}
	private void UpdateElementFilterSprites()
	{
		m_filterButton.GetComponent<Image>().sprite = EquipSortFilterManager.ElementFilterSprite;
		m_filterButton.spriteState = EquipSortFilterManager.ElementFilterSpriteState;
	}
	private void UpdateItemSortSprites()
	{
		m_sortButton.GetComponent<Image>().sprite = EquipSortFilterManager.EquipSortSprite;
		m_sortButton.spriteState = EquipSortFilterManager.EquipSortSpriteState;
	}
	private void UpdateElementSortSprites()
	{
		m_sortButton.GetComponent<Image>().sprite = EquipSortFilterManager.ElementSortSprite;
		m_sortButton.spriteState = EquipSortFilterManager.ElementSortSpriteState;
	}
	private void UpdateOrderSprite()
	{
		m_orderButtonImg.sprite = EquipSortFilterManager.OrderSprite;
	}
	#endregion //filter / sort handling
	
	/// <summary>
	/// Returns at once when nothing is selected in either tab.
	/// </summary>
	public void SetScrollListToRow(int rowNr)
	{
		if(m_manager.SelectedItems.Count == 0 && m_manager.SelectedElements.Count == 0)
		{
			return;
		}
		
		// magic number, couldn't figure out how to calc it =(
		const float MAGIC_NUMBER = 210f;
		float iconHeight = MAGIC_NUMBER;
		
		// Scrollable distance is the content height minus the viewport height, the viewport being
		// the content's parent.
		float maxScrollHeight = (m_content.rect.height - m_content.parent.GetComponent<RectTransform>().rect.height);
		
		float iconScrollValue = iconHeight / maxScrollHeight;
		
		// The result is a normalized position where 1 is the top. Example: content 2100 and
		// viewport 840 give a range of 1260, a per-row step of 210/1260 ≈ 0.167, and 0.5 for row
		// 3.
		float scrollToValue = 1.0f - ((float)(rowNr) * iconScrollValue);
		
		// center scroll if needed
		if(m_manager.CenterMassSelection)
		{
			// Centering adds half the viewport share minus half a row step. In the example above
			// that is 0.333 − 0.083 = 0.25, moving row 3's value from 0.5 to 0.75.
			scrollToValue += m_content.parent.GetComponent<RectTransform>().rect.height / maxScrollHeight * 0.5f - iconScrollValue * 0.5f;
		}
		
		// The same clamped value goes to the ScrollRect and to
		// ScrollListContentController.UpdateRows, so the rows built match the new position.
		m_scrollListObject.GetComponent<ScrollRect>().verticalNormalizedPosition = Mathf.Clamp01(scrollToValue);
        m_content.GetComponent<ScrollListContentController>().UpdateRows(Mathf.Clamp01(scrollToValue));
    }
    
    public void SaveScrollPosition () {
		m_savedScrollPosition = m_scrollListObject.GetComponent<ScrollRect>().verticalNormalizedPosition;
    }

    public void LoadScrollPosition () {
		// UpdateRows is given the same restored value so the content controller refreshes its rows
		// for that position.
		m_scrollListObject.GetComponent<ScrollRect>().verticalNormalizedPosition = m_savedScrollPosition;
        m_content.GetComponent<ScrollListContentController>().UpdateRows(m_savedScrollPosition);
    }
}
