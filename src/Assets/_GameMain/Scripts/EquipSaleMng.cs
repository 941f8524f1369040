/*
 * Lets the player sell equipment cores, or elements with counts, from a list with two tabs. While
 * the sibling EquipMultiUIMng is in SALE mode, Update polls the EquipListMng on m_listObj. A tab
 * change triggers a reset; otherwise the list's selection is copied into m_selectItemList or
 * m_selectElementList, and the six-digit gold display and the count label are recomputed. The
 * rarity buttons build a core selection directly and push it to the list. ClickSaleBtn starts a
 * coroutine that asks for confirmation, calls the server, updates GlobalData on success, shows the
 * sold dialog, and then rebuilds the screen with OpenUI.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

public class EquipSaleMng : MonoBehaviour
{
	public Button m_saleBtn;
    public Image[] m_goldImg;
	public GameObject m_listObj;
	/// <summary>
	/// Unique ids of the cores chosen on the EQUIPED tab; EquipSale sends these to the server.
	/// </summary>
	public List<ulong> m_selectItemList;
    /// <summary>
    /// Element choices with their counts, copied from the list on the other tab.
    /// </summary>
    public List<EquipListMng.SaleElementData> m_selectElementList;
    public Sprite[] m_numSpriteYellow;
    public Text m_countLabel;            //売却枚数
    public Image[] m_countImg;
    public Sprite[] m_numSpriteSilver;

    /// <summary>
    /// The rarity buttons stop adding at this many cores, and the same limit is passed to
    /// SetSaleList.
    /// </summary>
    public const int SALE_MAX = 99;
	
    /// <summary>
    /// Which rarity button is toggled on; pressing that same button again clears the selection
    /// instead of rebuilding it.
    /// </summary>
    private Selections m_currentSelection;
    /// <summary>
    /// 特殊選択
    /// </summary>
    public enum Selections
    {
    	None,
    	N,
    	HN,
    	R
    }
	
    /// <summary>
    /// カウントメッセージ
    /// </summary>
	private const string COUNT_MESSAGE = "{0}個を選択中";
	
	/// <summary>
	/// The tab this script last synced with; Update compares it with the list's m_listState to
	/// detect a tab change.
	/// </summary>
	public EquipListMng.LIST_STATE m_selectListState;
	
    /// <summary>
    /// 売却ダイアログ
    /// </summary>
	public GameObject m_equipSoldDlg;
    public Image m_soldGoldIcon;
    public Text m_soldGoldText;
    public Text m_soldText1;
    public Text m_soldText2;
	
	/// <summary>
	/// Index 0 belongs to N, 1 to HN and 2 to R, matching the rarity buttons.
	/// </summary>
	public GameObject[] m_chackObj;	//3つのチェックボックス
    //********************************
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
		// Polling happens only in SALE mode, so the list is ignored while the shared panel shows
		// another sub-screen.
		if(GetComponent<EquipMultiUIMng>().State != EquipMultiUIMng.STATE.SALE) return;
		
        //選択状態に変化があったら
        if(m_selectListState != m_listObj.GetComponent<EquipListMng>().m_listState)
        {
            SelectReset(m_listObj.GetComponent<EquipListMng>().m_listState);
        }
        else
        {
            // On the core tab a change is detected by comparing the list's id count with the local
            // copy; the element tab relies on the list's m_elementSelectUpdate flag instead.
            if(m_selectListState == EquipListMng.LIST_STATE.EQUIPED)
            {
                //選択装備の変化があったら
                if (m_listObj.GetComponent<EquipListMng>().m_selectItemIdList.Count != m_selectItemList.Count)
                {
                   	SelectEquip();
                }
            }
            else
            {
                // The flag is cleared after SelectElement, so each change reported by the list is
                // handled once.
                if (m_listObj.GetComponent<EquipListMng>().m_elementSelectUpdate == true)
                {
                    SelectElement();
                    m_listObj.GetComponent<EquipListMng>().m_elementSelectUpdate = false;
                }
            }
        }

    }
    
    /// <summary>
    /// Clears the local selection, zeroes the gold digits, sets the count label to "00" and hides
    /// the sold dialog and checkboxes; the sale button stays disabled until something is selected.
    /// </summary>
    public void Init()
    {
		m_listObj.GetComponent<EquipListMng>().Init();

        m_selectItemList = new List<ulong>();
        m_selectElementList = new List<EquipListMng.SaleElementData>();
        m_saleBtn.interactable = false;
        m_equipSoldDlg.SetActive(false);
        for (int i = 0; i < m_goldImg.Length; i++)
        {
            m_goldImg[i].sprite = m_numSpriteYellow[0];
        }
        m_countLabel.text = string.Format(COUNT_MESSAGE, "00");
        for (int i = 0; i < m_chackObj.Length; i++)
		{
			m_chackObj[i].SetActive(false);	//元々無いやつはfalse
        }
        m_currentSelection = Selections.None;
    }
    //********************************
    public void OpenUI()
    {
	    Init();
	    
	    m_equipSoldDlg.SetActive(false);
		
		// Opens on the core tab; if no core is both unlocked and unequipped, the tab is set to
		// FREE instead.
		m_selectListState = EquipListMng.LIST_STATE.EQUIPED;
		
    	m_listObj.GetComponent<EquipListMng>().Init();

        var equipList = GlobalData.GetEquipListData();
        var freeEquipList = new List<GlobalData.EquipItemData>();

        for (int i = 0; i < equipList.Count; i++)
        {
            // Only cores that are unlocked and not currently equipped are offered for sale.
            if(equipList[i].lock_flg == 0 && GlobalData.IsEquipItem(equipList[i].pitem_id) == false)
            {
                freeEquipList.Add(equipList[i]);
            }
        }
        if(freeEquipList.Count == 0)
        {
            m_selectListState = EquipListMng.LIST_STATE.FREE;
        }
		
        m_saleBtn.interactable = false;
		
    	m_listObj.GetComponent<EquipListMng>().Init();
       	// Fills the list with the sellable cores, with SALE_MAX passed as the limit.
       	m_listObj.GetComponent<EquipListMng>().SetSaleList(freeEquipList, SALE_MAX);
	    
	    for (int i = 0; i < m_chackObj.Length; i++)
	    {
		    m_chackObj[i].SetActive(false);	//元々無いやつはfalse
	    }
    }
    public void SelectEquip()
    {
        // Copies the list's ids into a new List, so that later changes in EquipListMng do not
        // alter this copy before the next sync.
        m_selectItemList = new List<ulong>(m_listObj.GetComponent<EquipListMng>().m_selectItemIdList);
        m_saleBtn.interactable = m_selectItemList.Count > 0;
        ulong sellingPrice = 0;
        for (int i = 0; i < m_selectItemList.Count; i++)
        {
            // Ids with no data add nothing to the total.
            GlobalData.EquipItemData data = GlobalData.GetEquipData(m_selectItemList[i]);
            if (data != null)
                sellingPrice += data.price;
        }

        // The six sprites show hundred-thousands down to units; for example, 12345 shows 0, 1, 2,
        // 3, 4, 5. The % 1000000 drops any higher digits.
        for (int i = 0; i < m_goldImg.Length; i++)
        {
            m_goldImg[i].sprite = m_numSpriteYellow[0];
        }
       //売却ゴールド
        m_goldImg[0].sprite = m_numSpriteYellow[(sellingPrice % 1000000 / 100000)];
        m_goldImg[1].sprite = m_numSpriteYellow[(sellingPrice % 100000 / 10000)];
        m_goldImg[2].sprite = m_numSpriteYellow[(sellingPrice % 10000 / 1000)];
        m_goldImg[3].sprite = m_numSpriteYellow[(sellingPrice % 1000 / 100)];
        m_goldImg[4].sprite = m_numSpriteYellow[(sellingPrice % 100 / 10)];
        m_goldImg[5].sprite = m_numSpriteYellow[sellingPrice % 10];

        // "d2" pads to two digits, so 7 selected cores display as "07".
        m_countLabel.text = string.Format(COUNT_MESSAGE, m_selectItemList.Count.ToString("d2"));
    }

    public void SelectElement()
    {
        m_selectElementList = new List<EquipListMng.SaleElementData>(m_listObj.GetComponent<EquipListMng>().m_selectElementList);
        int selectCount = 0;
        for (int i = 0; i < m_selectElementList.Count; i++)
        {
            // The count is the sum of the per-element counts, not the number of entries: 3 of one
            // element and 2 of another give 5.
            selectCount += m_selectElementList[i].count;
        }
        m_saleBtn.interactable = selectCount > 0;

        ulong sellingPrice = 0;
        for (int i = 0; i < m_selectElementList.Count; i++)
        {
            GlobalData.ItemData data = GlobalData.GetItemData(m_selectElementList[i].itemId);
            if (data != null)
            {
                uint price = 0;
                // Fixed price per rarity: 5 gives 10000, 4 gives 2000, 3 gives 500, 2 gives 120, 1
                // gives 40, and any other rarity gives 0. For example, two rarity 3 and one rarity
                // 1 give 2×500 + 40 = 1040.
                if (data.rare == 5)
                {
                    price = 10000;
                }
                if (data.rare == 4)
                {
                    price = 2000;
                }
                if (data.rare == 3)
                {
                    price = 500;
                }
                if (data.rare == 2)
                {
                    price = 120;
                }
                if (data.rare == 1)
                {
                    price = 40;
                }
                sellingPrice += price * (uint)m_selectElementList[i].count;
            }
                
        }

        for (int i = 0; i < m_goldImg.Length; i++)
        {
            m_goldImg[i].sprite = m_numSpriteYellow[0];
        }
       
        m_goldImg[0].sprite = m_numSpriteYellow[(sellingPrice % 1000000 / 100000)];
        m_goldImg[1].sprite = m_numSpriteYellow[(sellingPrice % 100000 / 10000)];
        m_goldImg[2].sprite = m_numSpriteYellow[(sellingPrice % 10000 / 1000)];
        m_goldImg[3].sprite = m_numSpriteYellow[(sellingPrice % 1000 / 100)];
        m_goldImg[4].sprite = m_numSpriteYellow[(sellingPrice % 100 / 10)];
        m_goldImg[5].sprite = m_numSpriteYellow[sellingPrice % 10];

      
        m_countLabel.text = string.Format(COUNT_MESSAGE, selectCount.ToString("d2"));

    }
	//決定ボタンが押された時
	public void ClickSaleBtn()
	{
        // Sells from whichever tab was last synced; with nothing selected, the press does nothing.
        if (m_selectListState == EquipListMng.LIST_STATE.EQUIPED)
        {
            if (m_selectItemList.Count > 0)
            {
                StartCoroutine(EquipSale());
            }
        }
        else
        {
            if (m_selectElementList.Count > 0)
            {
                StartCoroutine(ElementSale());
            }
        }
	}

    public IEnumerator EquipSale()
    {
        ConfirmationDlg.OpenConfirmationDlg("装備コアを売却します。\nよろしいですか？");
        // Polls the static dialog flags once per frame until the player confirms or cancels.
        // Cancel closes the dialog and ends the coroutine without calling the server.
        while (!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
        {
            yield return null;
        }
        if (ConfirmationDlg.IsCancel)
        {
            ConfirmationDlg.CloseConfirmationDlg();
            yield break;
        }

        ConfirmationDlg.CloseConfirmationDlg();

        // The total is summed before the server call and local deletion, so the sold dialog can
        // still show it.
        uint sellingPrice = 0;
        for (int i = 0; i < m_selectItemList.Count; i++)
        {
            GlobalData.EquipItemData data = GlobalData.GetEquipData(m_selectItemList[i]);
            if (data != null)
                sellingPrice += data.price;
        } 
        var e = ServerData.EquipItemSale(m_selectItemList.ToArray());
        LoadWaitDlgManager.LoadStart();
        // Yielding the enumerator runs the server call as a nested coroutine. e.Current is then
        // read as its result, and only a bool true counts as success.
        yield return e;
        LoadWaitDlgManager.LoadEnd();
        if (e.Current is bool && (bool)e.Current == true)
        {
            for (int i = 0; i < m_selectItemList.Count; i++)
            {
                GlobalData.DelEquipData(m_selectItemList[i]);
            }
            //売却ゴールドダイアログ
            m_equipSoldDlg.SetActive(true);
            m_soldGoldIcon.sprite = GlobalData.GetGoldIconSprite(true);
            m_soldGoldText.text = sellingPrice.ToString();
            m_soldText2.text = "ゴールド" + sellingPrice.ToString() + "を獲得しました。";
            // Waits one frame, then keeps waiting until something else deactivates the sold
            // dialog.
            yield return null;
            while (m_equipSoldDlg.activeInHierarchy)
            {
                yield return null;
            }                
        }
        // Runs whether or not the sale succeeded, so the screen is always rebuilt from GlobalData.
        OpenUI();
    }

    public IEnumerator ElementSale()
    {
        ConfirmationDlg.OpenConfirmationDlg("エレメントを売却します。\nよろしいですか？");
        while (!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
        {
            yield return null;
        }
        if (ConfirmationDlg.IsCancel)
        {
            ConfirmationDlg.CloseConfirmationDlg();
            yield break;
        }

        ConfirmationDlg.CloseConfirmationDlg();
        
        // The loading indicator is shown before the loop, so it covers building the request as
        // well as the server call.
        LoadWaitDlgManager.LoadStart();
        uint gold = 0;
        List<ushort> itemIdList = new List<ushort>();
        List<int> saleCountList = new List<int>();
        // itemIdList and saleCountList are parallel lists. An element with no item data is skipped
        // in both, which keeps their indices aligned for UseItem below.
        for (int i = 0; i < m_selectElementList.Count; i++)
        {
            GlobalData.ItemData data = GlobalData.GetItemData(m_selectElementList[i].itemId);

            if (data != null)
            {
                itemIdList.Add(data.item_id);
                saleCountList.Add(m_selectElementList[i].count);
                uint price = 0;
                if (data.rare == 5)
                {
                    price = 10000;
                }
                if (data.rare == 4)
                {
                    price = 2000;
                }
                if (data.rare == 3)
                {
                    price = 500;
                }
                if (data.rare == 2)
                {
                    price = 120;
                }
                if (data.rare == 1)
                {
                    price = 40;
                }
                gold += price * (uint)m_selectElementList[i].count;
            }

        }
        // The gold total computed on the client is sent along with the ids and counts.
        var e = ServerData.ElementItemSale(itemIdList.ToArray(), saleCountList.ToArray(), gold);
        yield return e;
        LoadWaitDlgManager.LoadEnd();
        // Success is signalled by a uint result. The new gold is the user's current gold plus the
        // locally computed total, not the returned value.
        if (e.Current is uint)
        {
            uint postGold = gold + GlobalData.GetUserData().gold;
            GlobalData.UpdateUserGold(postGold);
            for (int i = 0; i < itemIdList.Count; i++)
            {
                // Removes each sold element's count from the local item data.
                GlobalData.UseItem(itemIdList[i], (uint)saleCountList[i]);
            }
            //売却ゴールドダイアログ
            m_equipSoldDlg.SetActive(true);
            m_soldGoldIcon.sprite = GlobalData.GetGoldIconSprite(true);
            m_soldGoldText.text = gold.ToString();
            m_soldText2.text = "ゴールド" + gold.ToString() + "を獲得しました。";
            yield return null;
            while (m_equipSoldDlg.activeInHierarchy)
            {
                yield return null;
            }
        }
        OpenUI();
    }

    /// <summary>
    /// レアN選択
    /// </summary>
    public void ClickSelectN()
    {
        // Rarity buttons act only on the core tab.
        if (m_selectListState != EquipListMng.LIST_STATE.EQUIPED) return;

        for (int i = 0; i < m_chackObj.Length; i++)
		{
			m_chackObj[i].SetActive(false);	//元々無いやつはfalse
        }
        
        // Every press first clears all checkboxes and the selection, so pressing the active button
        // again leaves both empty.
        m_selectItemList.Clear();

        //已に選択された場合は選択を解除する。
        if (m_currentSelection != Selections.N)
        {
            m_chackObj[0].SetActive(true);
            List<GlobalData.EquipItemData> list = GlobalData.GetEquipListData();
            for (int i = 0; i < list.Count; i++)
            {
                // Uses the same sellability rule as OpenUI, restricted to rarity 1, and stops once
                // SALE_MAX ids are collected.
                if (list[i].lock_flg == 0 && GlobalData.IsEquipItem(list[i].pitem_id) == false && list[i].rare == 1)
                {
                    m_selectItemList.Add(list[i].pitem_id);
                    if (m_selectItemList.Count >= SALE_MAX)
                        break;
                }
            }
            m_currentSelection = Selections.N;
        }
        else
        {
            m_currentSelection = Selections.None;
        }
        // Pushes the new selection to the list, then SelectEquip copies it back and refreshes the
        // gold display, count label and sale button.
        m_listObj.GetComponent<EquipListMng>().SetEquipSelected(m_selectItemList);
        SelectEquip();
    }
    /// <summary>
    /// レアHN選択
    /// </summary>
    public void ClickSelectHN()
    {
        // Same flow as ClickSelectN, for rarity 2 and checkbox 1.
        if (m_selectListState != EquipListMng.LIST_STATE.EQUIPED) return;

        for (int i = 0; i < m_chackObj.Length; i++)
		{
			m_chackObj[i].SetActive(false);	//元々無いやつはfalse
        }
        
        m_selectItemList.Clear();

        //已に選択された場合は選択を解除する。
        if (m_currentSelection != Selections.HN)
        {
            m_chackObj[1].SetActive(true);
            List<GlobalData.EquipItemData> list = GlobalData.GetEquipListData();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].lock_flg == 0 && GlobalData.IsEquipItem(list[i].pitem_id) == false && list[i].rare == 2)
                {
                    m_selectItemList.Add(list[i].pitem_id);
                    if (m_selectItemList.Count >= SALE_MAX)
                        break;
                }
            }
            m_currentSelection = Selections.HN;
        }
        else
        {
            m_currentSelection = Selections.None;
        }
        m_listObj.GetComponent<EquipListMng>().SetEquipSelected(m_selectItemList);
        SelectEquip();
    }
    /// <summary>
    /// レアR選択
    /// </summary>
    public void ClickSelectR()
    {
		// Same flow as ClickSelectN, for rarity 3 and checkbox 2.
		if (m_selectListState != EquipListMng.LIST_STATE.EQUIPED) return;
		
		for (int i = 0; i < m_chackObj.Length; i++)
		{
			m_chackObj[i].SetActive(false);	//元々無いやつはfalse
        }
        
        m_selectItemList.Clear();

        //已に選択された場合は選択を解除する。
        if (m_currentSelection != Selections.R)
        {
            m_chackObj[2].SetActive(true);
            List<GlobalData.EquipItemData> list = GlobalData.GetEquipListData();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].lock_flg == 0 && GlobalData.IsEquipItem(list[i].pitem_id) == false && list[i].rare == 3)
                {
                    m_selectItemList.Add(list[i].pitem_id);
                    if (m_selectItemList.Count >= SALE_MAX)
                        break;
                }
            }
            m_currentSelection = Selections.R;
        }
        else
        {
            m_currentSelection = Selections.None;
        }
        m_listObj.GetComponent<EquipListMng>().SetEquipSelected(m_selectItemList);
        SelectEquip();
    }
	//リストがタブで変更になったら
	public void SelectReset(EquipListMng.LIST_STATE state)
	{
		// Called from Update when the list's tab differs from the stored one. It records the new
		// tab and clears the same state as Init, except that the list itself is not reinitialised.
		m_selectListState = state;
		
        m_selectItemList = new List<ulong>();
        m_selectElementList = new List<EquipListMng.SaleElementData>();
        m_saleBtn.interactable = false;
        m_equipSoldDlg.SetActive(false);
        for (int i = 0; i < m_goldImg.Length; i++)
        {
            m_goldImg[i].sprite = m_numSpriteYellow[0];
        }
        m_countLabel.text = string.Format(COUNT_MESSAGE, "00");
        for (int i = 0; i < m_chackObj.Length; i++)
		{
			m_chackObj[i].SetActive(false);	//元々無いやつはfalse
        }
        m_currentSelection = Selections.None;
	}
}
