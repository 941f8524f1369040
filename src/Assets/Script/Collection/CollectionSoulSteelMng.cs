/*
 * Lists the player's fragment items for the soul steel screen and opens the synthesis panel for
 * them. ItemFlag picks the mode: true lists ITEM_PARTS_10 items split into three material tabs by
 * their base item type, and false lists UNIT_PARTS_10 items filtered by rarity. The buttons,
 * ClickItemBtn, ClickUnitBtn and Refresh all end in the private OpenUI(byte). That method clears
 * and rebuilds the slots, resets the buttons and remembers the filter in m_refreshRarity. Start
 * wires the buttons and opens item mode first.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionSoulSteelMng : MonoBehaviour
{
    public CollectionData m_collectionData;
    public CollectionMain m_collectionMain;

    public GameObject m_itemSlotParent;
    public GameObject m_itemSlot;

    //追記
    public SoulSteelSynthesis m_itemSynthesis;
    public Button ItemBtn;
    public Button m_rareAllBtn;
    public Button m_rareNBtn;
    public Button m_rareHNBtn;
    public Button m_rareRBtn;
    public Button m_rareSRBtn;
    public Button m_rareSSRBtn;
    public Button m_mat1Btn;
    public Button m_mat2Btn;
    public Button m_mat3Btn;
    public GameObject m_rarityButtons;
    public GameObject m_matButtons;
    public GameObject m_noItemsWarning;

    public bool ItemFlag;   //ユニット欠片かアイテム欠片か、falseでユニット欠片true でアイテム欠片
    #region リフレッシュ時に表示するレアリティの保持変数
    /// <summary>
    /// Filter value last used by OpenUI(byte); Refresh reuses it so a rebuild stays on the current
    /// tab.
    /// </summary>
    private byte m_refreshRarity;
    #endregion

    // Use this for initialization
    void Start()
    {
        // Rarity buttons send 0 for all and 1 to 5 for each rarity. The material buttons reuse 1
        // to 3, so the same value means a rarity in unit mode and a material tab in item mode.
        m_rareAllBtn.onClick.AddListener(() =>
        {
            this.SelectRarity((byte)0);
        });
        m_rareNBtn.onClick.AddListener(() =>
        {
            this.SelectRarity((byte)1);
        });
        m_rareHNBtn.onClick.AddListener(() =>
        {
            this.SelectRarity((byte)2);
        });
        m_rareRBtn.onClick.AddListener(() =>
        {
            this.SelectRarity((byte)3);
        });
        m_rareSRBtn.onClick.AddListener(() =>
        {
            this.SelectRarity((byte)4);
        });
        m_rareSSRBtn.onClick.AddListener(() =>
        {
            this.SelectRarity((byte)5);
        });
        m_mat1Btn.onClick.AddListener(() =>
        {
            this.SelectRarity((byte)1);
        });
        m_mat2Btn.onClick.AddListener(() =>
        {
            this.SelectRarity((byte)2);
        });
        m_mat3Btn.onClick.AddListener(() =>
        {
            this.SelectRarity((byte)3);
        });
        ClickItemBtn();
    }

    //追記
    public void Init()
    {
        for (int i = 0; i < m_itemSlotParent.transform.childCount; i++)
        {
            Destroy(m_itemSlotParent.GetChild(i));
        }
        m_itemSynthesis.gameObject.SetActive(false);
    }

    //追記
    public void OpenUI()
    {
        // Resets the filter to 0, then starts the soul steel first-time tutorial.
        OpenUI((byte)0);
        TuatrialManager.StartTutorialFirst(TuatrialManager.TUTORIAL_FIRST_LIST.SOUL_STEEL);
    }

    //追記
    private void OpenUI(byte currentlySelectedRarity)
    {
        // Counts only the slots created in this pass; childCount would still include slots
        // destroyed above, since Destroy waits until the end of the frame.
        int itemNums = 0;
        m_itemSynthesis.gameObject.SetActive(false);
        // Each call starts from the reset button state. Unit mode then re-reveals the rarity
        // buttons it finds, and SelectRareButton marks the current one.
        DisableAllRareButtons();
        for (int i = 0; i < m_itemSlotParent.transform.childCount; i++)
        {
            Destroy(m_itemSlotParent.GetChild(i));
        }
        //ユーザ所持素材一覧取得
        var allUserItems = GlobalData.GetItemListData();
        m_matButtons.SetActive(ItemFlag);
        if (ItemFlag)
        {
            if (currentlySelectedRarity == 0) { currentlySelectedRarity = 1; }  // If no rarity selected, make the initial rarity N (common).
            for (int i = 0; i < allUserItems.Count; i++)    //ユーザ所持素材数分回す
            {
                if (allUserItems[i].item_type == GlobalData.ITEM_TYPE.ITEM_PARTS_10)
                {
                    // The fragment's value is used as the id of its base item. That item's
                    // item_type decides the tab: 1 is MATERIAL, 2 is LIMIT_BREAK and 3 is EXP; any
                    // other filter value lists nothing.
                    var userItem = GlobalData.GetDefaultItemData((ushort)allUserItems[i].value);    // 基礎素材情報を取得 

                    if ((currentlySelectedRarity == 1 && userItem.item_type == GlobalData.ITEM_TYPE.MATERIAL) 
                        || (currentlySelectedRarity == 2 && userItem.item_type == GlobalData.ITEM_TYPE.LIMIT_BREAK) 
                        || (currentlySelectedRarity == 3 && userItem.item_type == GlobalData.ITEM_TYPE.EXP))
                    {
                        GameObject slot = Instantiate(m_itemSlot, m_itemSlotParent.transform, false);
                        slot.GetComponent<CollectionSoulSteelSlot>().Init(this);
                        slot.GetComponent<CollectionSoulSteelSlot>().SetData(allUserItems[i]);
                        itemNums++;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < allUserItems.Count; i++)    //ユーザ所持のユニット欠片、レアリティのボタンを出して選択中のものを表示
            {
                if (allUserItems[i].item_type == GlobalData.ITEM_TYPE.UNIT_PARTS_10)
                {
                    // A rarity button appears when any owned unit fragment has that rarity, even
                    // if the filter hides it. Example: owning rarity 2 and 4 fragments with filter
                    // 4 shows the HN and SR buttons but creates slots only for rarity 4.
                    ActivateRareButton(allUserItems[i].rare);
                    if (currentlySelectedRarity == 0 || currentlySelectedRarity == allUserItems[i].rare)
                    {
                        GameObject slot = Instantiate(m_itemSlot, m_itemSlotParent.transform, false);
                        slot.GetComponent<CollectionSoulSteelSlot>().Init(this);
                        slot.GetComponent<CollectionSoulSteelSlot>().SetData(allUserItems[i]);
                        itemNums++;
                    }
                }
            }
        }
        // The warning shows whenever the current filter leaves no slots, not only when nothing is
        // owned.
        m_noItemsWarning.SetActive(itemNums == 0);
        // Stores the value after item mode has turned 0 into 1, so Refresh reopens the same
        // material tab.
        m_refreshRarity = currentlySelectedRarity;
        SelectRareButton(currentlySelectedRarity);
    }

    //追記
    public void CloseUI()
    {
        // Same cleanup as Init: removes the slots and hides the synthesis panel.
        for (int i = 0; i < m_itemSlotParent.transform.childCount; i++)
        {
            Destroy(m_itemSlotParent.GetChild(i));
        }
        m_itemSynthesis.gameObject.SetActive(false);
    }

    //追記
    public void ClickUnitBtn()
    {
        ItemFlag = false;
        // ItemBtn is non-interactable only while item mode is active, which marks the current
        // mode.
        ItemBtn.interactable = true;
        OpenUI((byte)0);
    }

    //追記
    public void ClickItemBtn()
    {
        ItemFlag = true;
        ItemBtn.interactable = false;
        OpenUI((byte)0);
    }

    /// <summary>
    /// Hides every rarity button except All and makes every rarity and material button interactable
    /// again, undoing the previous SelectRareButton.
    /// </summary>
    private void DisableAllRareButtons()
    {
        m_rareAllBtn.gameObject.SetActive(true);
        m_rareNBtn.gameObject.SetActive(false);
        m_rareHNBtn.gameObject.SetActive(false);
        m_rareRBtn.gameObject.SetActive(false);
        m_rareSRBtn.gameObject.SetActive(false);
        m_rareSSRBtn.gameObject.SetActive(false);
        m_rareAllBtn.interactable = true;
        m_rareNBtn.interactable = true;
        m_rareHNBtn.interactable = true;
        m_rareRBtn.interactable = true;
        m_rareSRBtn.interactable = true;
        m_rareSSRBtn.interactable = true;
        m_mat1Btn.interactable = true;
        m_mat2Btn.interactable = true;
        m_mat3Btn.interactable = true;
    }

    /// <summary>
    /// Shows the rarity button passed as a parameter.
    /// </summary>
    /// <param name="rare">Rare.</param>
    private void ActivateRareButton(byte rare)
    {
        // Values outside 1 to 5 reveal no button.
        switch (rare)
        {
            case 1:
                m_rareNBtn.gameObject.SetActive(true);
                break;
            case 2:
                m_rareHNBtn.gameObject.SetActive(true);
                break;
            case 3:
                m_rareRBtn.gameObject.SetActive(true);
                break;
            case 4:
                m_rareSRBtn.gameObject.SetActive(true);
                break;
            case 5:
                m_rareSSRBtn.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    ///  Disables the rarity button interactivty passed as a parameter.
    /// </summary>
    /// <param name="rare">Rare.</param>
    private void SelectRareButton(byte rare)
    {
        // The chosen filter is marked by making its button non-interactable. Values 1 to 3 mark
        // both a rarity button and a material button, since the two groups share those values.
        switch (rare)
        {
            case 0:
                m_rareAllBtn.interactable = false;
                break;
            case 1:
                m_rareNBtn.interactable = false;
                m_mat1Btn.interactable = false;
                break;
            case 2:
                m_rareHNBtn.interactable = false;
                m_mat2Btn.interactable = false;
                break;
            case 3:
                m_rareRBtn.interactable = false;
                m_mat3Btn.interactable = false;
                break;
            case 4:
                m_rareSRBtn.interactable = false;
                break;
            case 5:
                m_rareSSRBtn.interactable = false;
                break;
        }
    }

    /// <summary>
    /// Selects the rarity, and filters items out based on what it is clicked.
    /// </summary>
    /// <param name="rare">Rare.</param>
    public void SelectRarity(byte rare)
    {
        OpenUI(rare);
    }

    /// <summary>
    /// Refreshes the UI and goes back into the last selected rare and material tab.
    /// </summary>
    public void Refresh()
    {
        // Keeps the current mode from ItemFlag and reapplies the remembered filter.
        OpenUI(this.m_refreshRarity);
    }
}
