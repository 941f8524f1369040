/*
 * Runs a sell screen for two kinds of stock: equipment items, selected by unique id, and elements,
 * selected by item id with a count. Single taps (SelectItem, SelectElement) and rarity mass
 * selection (MassSelectItems, MassSelectElements, hooked to SellItemRaritySelect) all edit the
 * same two selection lists. UpdateSelection then recomputes the count label, the gold total and
 * the sell button from those lists, and in every check equipment items take precedence over
 * elements. Selling asks for confirmation, calls the server in a coroutine, and only on success
 * updates the local data in GlobalData, clears the selection and shows the sold panel. Init hides
 * a set of objects and BackToMainMenu restores them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SellItemManager : MonoBehaviour
{
    /// <summary>
    /// {0} receives the number of selected pieces; for elements this is the sum of their counts.
    /// </summary>
    private const string COUNT_LABEL = "{0}個を選択中";
    private const string ITEM_SELL_CONFIRMATION_MESSAGE = "装備コアを売却します。\nよろしいですか？";
    private const string ELEMENT_SELL_CONFIRMATION_MESSAGE = "エレメントを売却します。\nよろしいですか？";
    private const string SOLD_CONFIRMATION_MESSAGE = "ゴールド{0}を獲得しました。";
    /// <summary>
    /// An element sell pays its rarity price times its count; for example, 3 R elements give 3 *
    /// 500 = 1500 gold.
    /// </summary>
    private const int MAX_ITEM_SELECTION = 99;
    private const int MAX_ELEMENT_SELECTION = 99;
    private const int ELEMENT_PRICE_N = 40;
    private const int ELEMENT_PRICE_HN = 120;
    private const int ELEMENT_PRICE_R = 500;
    private const int ELEMENT_PRICE_SR = 2000;
    private const int ELEMENT_PRICE_SSR = 10000;

    [Header("Settings")]
    [SerializeField]
    private bool m_centerMassSelection;

    [Header("References")]
    [SerializeField]
    private GameObject[] m_oldStuffToDisable;
    [Space]
    [SerializeField]
    private SellItemContentPanel m_contentPanel;
    [SerializeField]
    private EquipElementSaleDlg m_elementSelectionPanel;
    [Space]
    [SerializeField]
    private Button m_backButton;
    [SerializeField]
    private Text m_countLabelText;
    [SerializeField]
    private SellItemRaritySelect m_raritySelectPanel;
    [SerializeField]
    private DisplayNumbers2D m_goldDisplay;
    [SerializeField]
    private Button m_sellButton;
    [Space]
    [SerializeField]
    private GameObject m_soldConfirmationObject;
    [SerializeField]
    private Image m_soldConfirmationIcon;
    [SerializeField]
    private Text m_soldConfirmationGoldText;
    [SerializeField]
    private Text m_soldConfirmationMessageText;

    /// <summary>
    /// Used as a stack: the back button runs only the last entry. Init seeds it with
    /// BackToMainMenu.
    /// </summary>
    private List<Action> m_backButtonActions = null;
    /// <summary>
    /// Remembers whether each object was active before DeactivateOldStuff, so only those that were
    /// active are switched back on.
    /// </summary>
    private Dictionary<GameObject, bool> m_oldObjectStates = null;

    private List<ulong> m_selectedItems = null;
    private List<EquipListMng.SaleElementData> m_selectedElements = null;

    public bool CenterMassSelection
    {
        get { return m_centerMassSelection; }
    }

    /// <summary>
    /// Lazily created, so callers always get a list. Code here goes through this property instead
    /// of the field.
    /// </summary>
    public List<ulong> SelectedItems
    {
        get
        {
            if (m_selectedItems == null)
            {
                m_selectedItems = new List<ulong>();
            }
            return m_selectedItems;
        }
    }

    public List<EquipListMng.SaleElementData> SelectedElements
    {
        get
        {
            if (m_selectedElements == null)
            {
                m_selectedElements = new List<EquipListMng.SaleElementData>();
            }
            return m_selectedElements;
        }
    }

    /// <summary>
    /// The back button listener added here is removed again by BackToMainMenu through
    /// EquipItemManager.RemoveListenersAudioSafe.
    /// </summary>
    public void Init()
    {
        DeactivateOldStuff();
        this.gameObject.SetActive(true);
        m_backButton.onClick.AddListener(OnBackButtonClicked);

        m_backButtonActions = new List<Action>();
        m_backButtonActions.Add(BackToMainMenu);

        m_contentPanel.Init();
    }

    private void DeactivateOldStuff()
    {
        // An empty or missing array leaves m_oldObjectStates untouched.
        if (m_oldStuffToDisable == null || m_oldStuffToDisable.Length == 0)
        {
            return;
        }

        if (m_oldObjectStates == null)
        {
            m_oldObjectStates = new Dictionary<GameObject, bool>();
        }
        else
        {
            m_oldObjectStates.Clear();
        }

        for (int i = 0; i < m_oldStuffToDisable.Length; i++)
        {
            // An object listed twice is recorded once, keeping its state from before this call.
            if (!m_oldObjectStates.ContainsKey(m_oldStuffToDisable[i]))
            {
                m_oldObjectStates.Add(m_oldStuffToDisable[i], m_oldStuffToDisable[i].activeSelf);
                if (m_oldStuffToDisable[i].activeSelf)
                {
                    m_oldStuffToDisable[i].SetActive(false);
                }
            }
        }
    }

    private void ReactivateOldStuff()
    {
        if (m_oldObjectStates == null || m_oldObjectStates.Count == 0)
        {
            return;
        }

        foreach(KeyValuePair<GameObject, bool> obj in m_oldObjectStates)
        {
            // Entries whose object has been destroyed compare equal to null and are skipped.
            if (obj.Key != null && obj.Value)
            {
                obj.Key.SetActive(true);
            }
        }
        // Cleared so that a later call cannot re-enable the same objects again.
        m_oldObjectStates.Clear();
    }

    public void OnBackButtonClicked()
    {
        // Runs the most recent action without removing it; with no actions the click does nothing.
        if (m_backButtonActions != null && m_backButtonActions.Count > 0)
        {
            m_backButtonActions[m_backButtonActions.Count - 1]();
            return;
        }
    }

    public void BackToMainMenu()
    {
        EquipItemManager.RemoveListenersAudioSafe(m_backButton);
        this.gameObject.SetActive(false);
        ReactivateOldStuff();
        // ok now we have to remove the listeners for the massselect
        m_raritySelectPanel.OnRaritySelectionChanged = null;
    }

    /// <summary>
    /// Setting the delegate to null before += keeps exactly one mass-select routine subscribed,
    /// matching the content type now shown. Other content types leave the current handler in place.
    /// </summary>
    public void UpdateSelection(SellItemContentPanel.ContentTypes type)
    {
        if (type == SellItemContentPanel.ContentTypes.Items)
        {
            m_raritySelectPanel.OnRaritySelectionChanged = null;
            m_raritySelectPanel.OnRaritySelectionChanged += MassSelectItems;
        }
        else if (type == SellItemContentPanel.ContentTypes.Elements)
        {
            m_raritySelectPanel.OnRaritySelectionChanged = null;
            m_raritySelectPanel.OnRaritySelectionChanged += MassSelectElements;
        }

        UpdateSelectionCountLabel();

        UpdateGoldLabel();

        SetSellButton();
    }

    private void UpdateSelectionCountLabel()
    {
        // Items win whenever any are selected. Elements are counted by summed quantity, so counts
        // of 5 and 7 show 12.
        if (SelectedItems.Count > 0)
        {
            m_countLabelText.text = string.Format(COUNT_LABEL, SelectedItems.Count);
        }
        else if (SelectedElements.Count > 0)
        {
            int selectedElementCount = 0;
            if (SelectedElements.Count > 0)
            {
                for (int i = 0; i < SelectedElements.Count; i++)
                {
                    selectedElementCount += SelectedElements[i].count;
                }
            }
            m_countLabelText.text = string.Format(COUNT_LABEL, selectedElementCount);
        }
        else
        {
            m_countLabelText.text = string.Format(COUNT_LABEL, 0);
        }
    }

    /// <summary>
    /// Each item pays price * (limit_break_lv + 1), and each element pays its rarity price times
    /// its count. Only one of the two lists is summed.
    /// </summary>
    private void UpdateGoldLabel()
    {
        uint goldTotal = 0;
        if (SelectedItems.Count > 0)
        {
            for (int i = 0; i < SelectedItems.Count; i++)
            {
                goldTotal += GetEquipSellPrice(SelectedItems[i]);
            }
        }
        else if (SelectedElements.Count > 0)
        {
            for (int i = 0; i < SelectedElements.Count; i++)
            {
                goldTotal += GetElementSellPrice(SelectedElements[i]);
            }
        }

        m_goldDisplay.EnterNumbers(goldTotal, false);
    }

    // if there is a selection, indicate that we are ready
    private void SetSellButton()
    {
        // Selling is possible as soon as either list holds something.
        m_sellButton.interactable = (SelectedItems.Count > 0 || SelectedElements.Count > 0);
    }

    public void ClearSelections()
    {
        // ResetToggles suppresses the toggle callback it triggers, so turning the rarity toggles
        // off does not reach the mass-select handler as a clear.
        m_raritySelectPanel.ResetToggles();
        SelectedItems.Clear();
        SelectedElements.Clear();
    }

    public void SelectItem(ulong pitemId)
    {
        // A manual pick breaks any rarity mass selection, so the toggles are turned off first.
        m_raritySelectPanel.ResetToggles();
        // Tapping a selected id removes it. A new id is added only while fewer than
        // MAX_ITEM_SELECTION are chosen; beyond that the tap is ignored.
        if (SelectedItems.Contains(pitemId))
        {
            SelectedItems.Remove(pitemId);
        }
        else if (SelectedItems.Count < MAX_ITEM_SELECTION)
        {
            SelectedItems.Add(pitemId);
        }

        // The scroll position is saved and restored around the redraw so the list stays where the
        // user was.
        m_contentPanel.SaveScrollPosition();
        m_contentPanel.ShowItems(SelectedItems, false);
        m_contentPanel.LoadScrollPosition();
    }

    private void MassSelectItems(int rarity)
    {
        SelectedItems.Clear();

        // invalid index to unselect all
        if (rarity == 0)
        {
            m_contentPanel.ShowItems(SelectedItems, false);
            return;
        }

        
        for (int i = 0; i < m_contentPanel.CurrentlyDisplayedItemList.Count; i++)
        {
            // only select 98 items
            if (SelectedItems.Count >= 98)
            {
                break;
            }

            // Only items of the chosen rarity with limit_break_lv 0 are picked, in display order,
            // and the loop stops at 98.
            if (m_contentPanel.CurrentlyDisplayedItemList[i].rare == rarity &&
                m_contentPanel.CurrentlyDisplayedItemList[i].limit_break_lv == 0)
            {
                SelectedItems.Add(m_contentPanel.CurrentlyDisplayedItemList[i].pitem_id);
            }
        }

        m_contentPanel.ShowItems(SelectedItems, false);

        if (SelectedItems.Count > 0)
        {
            // Scrolls to the row of the last picked item: row = floor(index / Columns), so index
            // 13 with 5 columns gives row 2.
            for (int i = m_contentPanel.CurrentlyDisplayedItemList.Count - 1; i >= 0; i--)
            {
                if (m_contentPanel.CurrentlyDisplayedItemList[i].pitem_id == SelectedItems[SelectedItems.Count - 1])
                {
                    m_contentPanel.SetScrollListToRow(Mathf.FloorToInt((float)i / (float)m_contentPanel.Columns));
                    break;
                }
            }
        }
    }

    public void SelectElement(UInt16 itemId)
    {
        m_raritySelectPanel.ResetToggles();
        // Sums the counts of every other element, which leaves the dialog room for this one. When
        // the others already reach MAX_ELEMENT_SELECTION, nothing opens.
        int selectedElementCount = 0;
        for (int i = 0; i < SelectedElements.Count; i++)
        {
            if (SelectedElements[i].itemId != itemId)
            {
                selectedElementCount += SelectedElements[i].count;
            }
        }

        if (selectedElementCount < MAX_ELEMENT_SELECTION)
        {
            EquipListMng.SaleElementData saleElementData = new EquipListMng.SaleElementData();
            saleElementData.itemId = 0;
            // Reuses the existing entry for this id if there is one; otherwise a new entry with
            // count 0 is added before the dialog opens.
            for (int i = 0; i < SelectedElements.Count; i++)
            {
                if (SelectedElements[i].itemId == itemId)
                {
                    saleElementData = SelectedElements[i];
                }
            }

            if (saleElementData.itemId == 0)
            {
                saleElementData.itemId = itemId;
                saleElementData.count = 0;
                SelectedElements.Add(saleElementData);
            }

            // The dialog receives the entry, the others' total and the cap. Its callback writes
            // the chosen count back into the list, and a returned count of 0 removes the entry.
            m_elementSelectionPanel.OpenDlg(saleElementData, selectedElementCount, MAX_ELEMENT_SELECTION, retVal =>
                {
                    for (int i = 0; i < SelectedElements.Count; i++)
                    {
                        if (SelectedElements[i].itemId == retVal.itemId)
                        {
                            if (retVal.count == 0)
                            {
                                SelectedElements.RemoveAt(i);
                            }
                            else
                            {
                                SelectedElements[i].count = retVal.count;
                            }
                               
                            break;
                        }
                    }

                    m_contentPanel.SaveScrollPosition();
                    m_contentPanel.ShowElements(SelectedElements, false);
                    m_contentPanel.LoadScrollPosition();
                });
        }
    }

    private void MassSelectElements(int rarity)
    {
        SelectedElements.Clear();

        // invalid index to unselect all
        if (rarity == 0)
        {
            m_contentPanel.ShowElements(SelectedElements, false);
            return;
        }
         
        int total = 0;

        for (int i = 0; i < m_contentPanel.CurrentlyDisplayedElementList.Count; i++)
        {
            if (m_contentPanel.CurrentlyDisplayedElementList[i].rare == rarity)
            {
                // Whole stacks are added while the running total stays below the cap. The stack
                // that would reach or pass the cap adds only the remainder and ends the loop. For
                // example, stacks of 40, 50 and 30 add 40, 50 and then 9, for a total of 99.
                if (total + m_contentPanel.CurrentlyDisplayedElementList[i].num < MAX_ELEMENT_SELECTION)
                {
                    EquipListMng.SaleElementData item = new EquipListMng.SaleElementData();
                    item.itemId = m_contentPanel.CurrentlyDisplayedElementList[i].item_id;
                    item.count = (int)m_contentPanel.CurrentlyDisplayedElementList[i].num;
                    SelectedElements.Add(item);

                    total += item.count;
                }
                else
                {
                    EquipListMng.SaleElementData item = new EquipListMng.SaleElementData();
                    item.itemId = m_contentPanel.CurrentlyDisplayedElementList[i].item_id;
                    item.count = (MAX_ELEMENT_SELECTION - total);
                    SelectedElements.Add(item);

                    break;
                }
            }
        }

        m_contentPanel.ShowElements(SelectedElements, false);

        if (SelectedElements.Count > 0)
        {
            for (int i = m_contentPanel.CurrentlyDisplayedElementList.Count - 1; i >= 0; i--)
            {
                if (m_contentPanel.CurrentlyDisplayedElementList[i].item_id == SelectedElements[SelectedElements.Count - 1].itemId)
                {
                    m_contentPanel.SetScrollListToRow(Mathf.FloorToInt((float)i / (float)m_contentPanel.Columns));
                    break;
                }
            }
        }
    }

    public void OnSellButtonClicked()
    {
        if (SelectedItems.Count > 0)
        {
            // Items take precedence over elements. The coroutine starts only from the confirm
            // callback.
            ConfirmationDlg.OpenConfirmationDlg(ITEM_SELL_CONFIRMATION_MESSAGE, () =>
            {
                StartCoroutine(SellItems());
            }, null);
        }
        else if (SelectedElements.Count > 0)
        {
            ConfirmationDlg.OpenConfirmationDlg(ELEMENT_SELL_CONFIRMATION_MESSAGE, () =>
            {
                StartCoroutine(SellElements());
            }, null);
        }
    }

    private IEnumerator SellItems()
    {
        // Price and amount are taken before the request, because a successful sale deletes the
        // equipment data the price comes from and clears the list.
        uint sellingPrice = 0;
        int amountSold = SelectedItems.Count;
        for (int i = 0; i < SelectedItems.Count; i++)
        {
            sellingPrice += GetEquipSellPrice(SelectedItems[i]);
        }

        LoadWaitDlgManager.LoadStart(true, 0.5f);
        var serverRequest = ServerData.EquipItemSale(SelectedItems.ToArray());
        yield return serverRequest;
        LoadWaitDlgManager.LoadEnd();

        // Only a bool true result counts as success. Any other result leaves the local data and
        // the selection unchanged.
        if (serverRequest.Current is bool && (bool)serverRequest.Current)
        {
           
            // Local equipment records are deleted before ClearSelections empties the list that
            // holds their ids.
            for (int i = 0; i < SelectedItems.Count; i++)
            {
                GlobalData.DelEquipData(SelectedItems[i]);
            }

            ClearSelections();
            m_contentPanel.ShowItems(SelectedItems, true);

            ShowSoldConfirmation(sellingPrice);

            EventLog.Log("SellItem", new Dictionary<string, object>()
            {
                { "Amount", amountSold },
                { "SellingPrice", sellingPrice }
            });
        }
    }

    private IEnumerator SellElements()
    {
        uint sellingPrice = 0;
        int amountSold = 0;
        // Ids and counts go to the server as two parallel arrays, matched by index, together with
        // the locally computed price.
        ushort[] elementIds = new ushort[SelectedElements.Count];
        int[] elementCounts = new int[SelectedElements.Count];
        for (int i = 0; i < SelectedElements.Count; i++)
        {
            elementIds[i] = SelectedElements[i].itemId;
            elementCounts[i] = SelectedElements[i].count;
            amountSold += SelectedElements[i].count;
            sellingPrice += GetElementSellPrice(SelectedElements[i]);
        }

        LoadWaitDlgManager.LoadStart(true, 0.5f);
        var serverRequest = ServerData.ElementItemSale(elementIds, elementCounts, sellingPrice);
        yield return serverRequest;
        LoadWaitDlgManager.LoadEnd();

        // A UInt32 result counts as success. Gold is then raised locally by sellingPrice, and each
        // element's count is consumed before the selection is cleared.
        if (serverRequest.Current is UInt32)
        {
            GlobalData.UpdateUserGold(GlobalData.GetUserData().gold + sellingPrice);
            for (int i = 0; i < SelectedElements.Count; i++)
            {
                GlobalData.UseItem(SelectedElements[i].itemId, (UInt32)SelectedElements[i].count);
            }

            ClearSelections();
            m_contentPanel.ShowElements(SelectedElements, true);

            ShowSoldConfirmation(sellingPrice);

            EventLog.Log("SellElement", new Dictionary<string, object>()
            {
                { "Amount", amountSold },
                { "SellingPrice", sellingPrice }
            });
        }
    }

    private void ShowSoldConfirmation(uint sellingPrice)
    {
        m_soldConfirmationObject.SetActive(true);
        m_soldConfirmationIcon.sprite = GlobalData.GetGoldIconSprite(true);
        m_soldConfirmationGoldText.text = sellingPrice.ToString();
        m_soldConfirmationMessageText.text = string.Format(SOLD_CONFIRMATION_MESSAGE, sellingPrice);
    }

    private uint GetEquipSellPrice(ulong pitemId)
    {
        var item = GlobalData.GetEquipData(pitemId);
        // For example, a price of 100 at limit break level 2 sells for 100 * 3 = 300.
        return item.price * (item.limit_break_lv + 1u);
    }

    private uint GetElementSellPrice(EquipListMng.SaleElementData item)
    {
        var itemData = GlobalData.GetItemData(item.itemId);
        switch(itemData.rare)
        {
            case EquipDefine.RARE_N:
                return ELEMENT_PRICE_N * (uint)item.count;
            case EquipDefine.RARE_HN:
                return ELEMENT_PRICE_HN * (uint)item.count;
            case EquipDefine.RARE_R:
                return ELEMENT_PRICE_R * (uint)item.count;
            case EquipDefine.RARE_SR:
                return ELEMENT_PRICE_SR * (uint)item.count;
            case EquipDefine.RARE_SSR:
                return ELEMENT_PRICE_SSR * (uint)item.count;
        }
        // Rarities not listed in the switch sell for 0.
        return 0;
    }
}
