/*
 * Shows a scrollable list dialog of either equipment items or element items, built from icon
 * instances under m_listParent, with sorting, ordering and filtering done through
 * EquipSortFilterManager. Every open path first runs Init, which clears the list, hides the dialog
 * and reloads the sort kind and filter flags saved in PlayerPrefs; it then shows the dialog and
 * builds one list. The sort and filter buttons start coroutines that wait while the shared
 * sort/filter dialog is active, then save, log and rebuild when it reports an update. Each frame,
 * Update looks for an icon flagged as selected or tapped. It then either records that icon's id in
 * SelectpItemId or SelectItemId, or opens an info dialog.
 */
using UnityEngine;
using RodUtility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EquipListDlg : MonoBehaviour {

	public GameObject m_equipIcon;
	public GameObject m_dlgObj;
	public Text m_numText;
	public ScrollRect m_scrollRect;
	public GameObject m_listParent;
	public GameObject m_tabObj;
	/// <summary>
	/// Equipment rows to show. The field is handed by ref to the sort on every rebuild. Init does
	/// not touch it, so it keeps the last list given.
	/// </summary>
	List<GlobalData.EquipItemData> m_equipItemList;

	/// <summary>
	/// Zero means nothing is selected; Init and each open path reset it to 0.
	/// </summary>
	public ulong 			SelectpItemId;	//!< 選択したアイテムのPitemID

	/// <summary>
	/// True while the element list is shown. It decides which list, sort and filter the buttons and
	/// Update act on.
	/// </summary>
	private bool isElement;
	public ushort 			SelectItemId;	//!< 選択したアイテムのItemID
	/// <summary>
	/// Current sort kinds and filter flags. Init loads them from PlayerPrefs, and they are saved
	/// back after the sort or filter dialog reports an update.
	/// </summary>
	private EquipSortManager.ElementSortState m_elementSortState;
	private EquipSortManager.EquipSortState m_equipSortState;
	private bool[] m_elementFilterState;
	private bool[] m_equipFilterState;

	//Sort, Orderボタンの画像
	public Image m_listOrderBtnImg;
	public Sprite m_listAscSprite;
	public Sprite m_listDescSprite;
	/// <summary>
	/// Copy of EquipSortFilterManager.s_isAscendingOrder, taken by Init. When true, the list
	/// builders walk the sorted list from last to first.
	/// </summary>
	private bool m_listAsc;
	public Text m_sortText;
	public Image m_coreTabImg;
	public Image m_elementTabImg;

	public Sprite[] m_coreTabSprite;
	public Sprite[] m_elementTabSprite;

	public Button m_filterBtn;
	public Button m_sortBtn;

	public Sprite[] m_filterBtnSprite;

	/// <summary>
	/// When true, selecting an icon opens its info dialog instead of recording its id. Init leaves
	/// it unchanged: OpenEquipList sets it true, the material and element opens set it false, and
	/// the tab buttons keep whatever the last open set.
	/// </summary>
	private bool m_isReadOnly = false;

	#region プロパティ
	// アクティブ設定されているかどうかを判定する
	public bool IsActive { get { return m_dlgObj.activeInHierarchy; } }
	#endregion

	// Use this for initialization
	void Awake () {

		// Running Init in Awake clears any icons, hides the dialog and loads the saved settings
		// before the first frame.
		Init ();
	
	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		// Runs only while the dialog is shown. Each child with an EquipListIcon is checked, and
		// its flag is cleared before handling, so one selection or tap is acted on only once.
		if (m_dlgObj.activeInHierarchy) {

			//リスト内の装備アイテムから選択中のものをさがして
			for (int i = 0; i < m_listParent.transform.childCount; i++) {
				if(m_listParent.GetChild(i).GetComponent<EquipListIcon>() != null){
					if(m_listParent.GetChild(i).GetComponent<EquipListIcon>().IsSelect){
						//あれば一度Offにして
						m_listParent.GetChild(i).GetComponent<EquipListIcon>().IsSelect = false;
						//親にpitemIDを送る。
						if (!isElement) {
							// In read-only mode the equipment info dialog opens for that icon;
							// otherwise the icon's pitem_id becomes SelectpItemId.
							if(m_isReadOnly == false)
								SelectEquipIcon(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_equipItemData.pitem_id);
							else
								EquipInfoDlg.OpenEquipDlg(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_equipItemData,m_listParent.GetChild(i).GetComponent<EquipListIcon>() , null);
						} else {
							// Element icons report m_itemId instead, and SelectpItemId stays 0 in
							// this mode.
							if(m_isReadOnly == false)
								SelectItemIcon(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_itemId);							
							else
								EquipInfoDlg.OpenElementDlg(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_itemId);						
						}
					}else if(m_listParent.GetChild(i).GetComponent<EquipListIcon>().IsTap){
						// A tap without a selection opens the info dialog whatever m_isReadOnly
						// is.
						m_listParent.GetChild(i).GetComponent<EquipListIcon>().IsTap = false;
						if (!isElement) {
							EquipInfoDlg.OpenEquipDlg(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_equipItemData, m_listParent.GetChild(i).GetComponent<EquipListIcon>() , null);
						} else {
							EquipInfoDlg.OpenElementDlg(m_listParent.GetChild(i).GetComponent<EquipListIcon>().m_itemId);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the dialog to a closed, empty state and reloads the saved settings. Every open,
	/// every tab switch and CloseDlg call it first.
	/// </summary>
	public void Init()
	{
		//初期化
		m_scrollRect.verticalNormalizedPosition = 1.0f;
		// Destroys all old icons, so a rebuild never stacks on top of the previous list.
		m_listParent.DestroyChildObject();

		m_dlgObj.SetActive(false);
		m_numText.gameObject.SetActive(false);

		m_elementSortState = EquipSortManager.ElementSortState.NONE;
		m_equipSortState = EquipSortManager.EquipSortState.NONE;

		m_equipFilterState = new bool[(int)EquipFilterManager.EquipFilterState.FilterCount];
		m_elementFilterState = new bool[(int)EquipFilterManager.ElementFilterState.FilterCount];

		// A missing key is created with NONE and saved; otherwise the stored int is cast straight
		// to the sort enum.
		if (!PlayerPrefs.HasKey("EQUIP_SORT_STATE")) 
		{
			PlayerPrefs.SetInt ("EQUIP_SORT_STATE",(int)EquipSortManager.EquipSortState.NONE);
			PlayerPrefs.Save();
		} 
		else 
		{
			m_equipSortState = (EquipSortManager.EquipSortState)PlayerPrefs.GetInt("EQUIP_SORT_STATE");
		}

		if (!PlayerPrefs.HasKey("ELEMENT_SORT_STATE")) 
		{
			PlayerPrefs.SetInt ("ELEMENT_SORT_STATE",(int)EquipSortManager.ElementSortState.NONE);
			PlayerPrefs.Save();
		} 
		else 
		{
			m_elementSortState = (EquipSortManager.ElementSortState)PlayerPrefs.GetInt("ELEMENT_SORT_STATE");
		}

		// Filter flags persist one key per index, with 1 meaning on. For example,
		// EQUIP_SORT_STATE_9 set to 1 turns on index 9, which is SHAPE_CIRCLE. Missing keys are
		// written as 0 and the flag stays off.
		for (int i = 0; i < m_equipFilterState.Length; i++) 
		{
			m_equipFilterState[i] = false;

			string key = "EQUIP_SORT_STATE_" + i.ToString();

			if (!PlayerPrefs.HasKey(key)) 
			{
				PlayerPrefs.SetInt (key,0);
				PlayerPrefs.Save();
			} 
			else 
			{
				m_equipFilterState[i] = (PlayerPrefs.GetInt(key) == 1);
			}
		}

		// The 9 element flags use the same per-index scheme under ELEMENT_SORT_STATE_ keys.
		for (int i = 0; i < m_elementFilterState.Length; i++) 
		{
			m_elementFilterState[i] = false;

			string key = "ELEMENT_SORT_STATE_" + i.ToString();

			if (!PlayerPrefs.HasKey(key)) 
			{
				PlayerPrefs.SetInt (key,0);
				PlayerPrefs.Save();
			} 
			else 
			{
				m_elementFilterState[i] = (PlayerPrefs.GetInt(key) == 1);
			}
		}

		SelectpItemId = 0;
		SelectItemId = 0;
		// リスト昇順降順
		m_listAsc = EquipSortFilterManager.s_isAscendingOrder;
	}

	/// <summary>
	/// Opens the full equipment list from GlobalData with the tabs shown. It becomes read-only
	/// afterwards, so icons open info dialogs rather than returning a selection.
	/// </summary>
	public void OpenEquipList()
	{
		Init();

		isElement = false;
		SelectpItemId = 0;

		//全体を表示して
		m_dlgObj.SetActive(true);

		m_tabObj.SetActive(true);
		m_numText.gameObject.SetActive(true);
		List<GlobalData.EquipItemData> equips = GlobalData.GetEquipListData();
		m_equipItemList = equips;
		SetEquipList();
		m_isReadOnly = true;
	}

	/// <summary>
	/// Lists the caller's equipment without tabs and in selection mode; the chosen pitem_id comes
	/// back through SelectpItemId.
	/// </summary>
	public void OpenMaterialListDlg(List<GlobalData.EquipItemData> data)
	{
		Init ();

		m_dlgObj.SetActive(true);
		m_tabObj.SetActive(false);
		
		m_numText.gameObject.SetActive(true);	
		isElement = false;
		SelectpItemId = 0;

		m_equipItemList = data;
		SetEquipList();
		
		m_isReadOnly = false;
	}

	/// <summary>
	/// Shows the element list without tabs and in selection mode; the chosen id comes back through
	/// SelectItemId. SetElementList switches the number text on.
	/// </summary>
	public void OpenElementListDlg()
	{
		Init();

		isElement = true;
		SelectpItemId = 0;

		//全体を表示して
		m_dlgObj.SetActive(true);

		m_tabObj.SetActive(false);

		m_isReadOnly = false;
		SetElementList();
	}

	/// <summary>
	/// ボタン動作：戻る
	/// </summary>
	public void ClickReturnBtn()
	{
		CloseDlg();
	}

	/// <summary>
	/// Ignored while the shared dialog is open, so a second click while it is shown starts no
	/// second coroutine.
	/// </summary>
	public void ClickSortBtn()
	{
		if (EquipSortFilterManager.IsActive) return;

		StartCoroutine(SortWait());
	}
	
	public void ClickNarrowBtn()
	{
		if (EquipSortFilterManager.IsActive) return;

		StartCoroutine(FilterWait());
	}
    /// <summary>
    /// Opens the sort dialog for the current list type and yields one frame at a time until it
    /// closes. Only if IsUpdate is set does it take the choice, save it under the sort key, log it
    /// and rebuild; otherwise nothing changes.
    /// </summary>
    private System.Collections.IEnumerator SortWait()
    {
	    if( isElement )
	    {
		    EquipSortFilterManager.OpenElementSortDlg( m_elementSortState );
		    while( EquipSortFilterManager.IsActive )
		    {
			    yield return null;
		    }
		    
		    if( EquipSortFilterManager.IsUpdate )
		    {
			    m_elementSortState = EquipSortFilterManager.ElementSort;
			    PlayerPrefs.SetInt ("ELEMENT_SORT_STATE",(int)m_elementSortState);
			    PlayerPrefs.Save();

				string action = "SetElementSort" ;
				Dictionary<string,object> loggingParameter = new Dictionary<string, object> ();
				loggingParameter.Add("Sort",EquipSortFilterManager.ElementSort.ToString());
				loggingParameter.Add("From","MainItemDialog");
				
				EventLog.Log (action, loggingParameter) ;
				
			    SetElementList();
		    }
	    }
	    else
	    {
		    EquipSortFilterManager.OpenEquipSortDlg( m_equipSortState );
		    while( EquipSortFilterManager.IsActive )
		    {
			    yield return null;
		    }
		    
		    if( EquipSortFilterManager.IsUpdate )
		    {
			    m_equipSortState = EquipSortFilterManager.EquipSort;
			    PlayerPrefs.SetInt ("EQUIP_SORT_STATE",(int)m_equipSortState);
			    PlayerPrefs.Save();

				string action = "SetItemSort" ;
				Dictionary<string,object> loggingParameter = new Dictionary<string, object> ();
				loggingParameter.Add("Sort",EquipSortFilterManager.EquipSort.ToString());
				loggingParameter.Add("From","MainItemDialog");

				EventLog.Log (action, loggingParameter) ;

				SetEquipList();
		    }
	    }
    }
	/// <summary>
	/// Uses the same wait as SortWait, here for the filter dialog. After an update, the returned
	/// flags are copied into this dialog's array, each index is saved as 1 or 0, and the set flags
	/// are joined for the log. With indices 0 and 5 on, the value is "RARITY_N; KIND_ATK"; with
	/// none on, it stays "None".
	/// </summary>
	private System.Collections.IEnumerator FilterWait()
    {
		if (isElement) 
		{
			EquipSortFilterManager.OpenElementFilterDlg(m_elementFilterState);

			while (EquipSortFilterManager.IsActive) 
			{
				yield return null;
			}

			if (EquipSortFilterManager.IsUpdate) 
			{
				// CopyTo writes into the existing array, so the returned ElementFilter must hold
				// no more than 9 entries.
				EquipSortFilterManager.ElementFilter.CopyTo(m_elementFilterState, 0);

                string key = null;
				string filterValue = "None";
                using( StringBuilderCache.Inst stb = StringBuilderCache.Use() )
                {
					for (int i = 0; i < m_elementFilterState.Length; i++)
                    {
						key = "ELEMENT_SORT_STATE_" + i.ToString();
                        if (m_elementFilterState[i])
                        {
							PlayerPrefs.SetInt(key, 1);
							PlayerPrefs.Save();

							// Index i maps back to enum value i + 1 because RARITY_N is 1, so
							// index 8 gives KIND_STAMINA.
							var state = (EquipFilterManager.ElementFilterState)(i + (int)EquipFilterManager.ElementFilterState.RARITY_N);
                            // The separator goes only between names, never before the first.
                            if (stb.Length == 0)
                            {
								stb.Append( state.ToString() );
                            }
                            else
                            {
								stb.Append( "; " + state.ToString() );
                            }
                        }
                        else
                        {
							PlayerPrefs.SetInt(key, 0);
							PlayerPrefs.Save();
                        }
                    }   
                     
                    if (stb.Length > 0)
                    {
                        filterValue = stb.ToString();
                    }
                }
												
				string action = "SetElementFilter" ;
				Dictionary<string,object> loggingParameter = new Dictionary<string, object> ();
				loggingParameter.Add("Filters",filterValue);
				loggingParameter.Add("From","MainItemDialog");

				EventLog.Log (action, loggingParameter) ;
											
				SetElementList();
			}
		} 
		else 
		{
			EquipSortFilterManager.OpenEquipFilterDlg(m_equipFilterState);

			while (EquipSortFilterManager.IsActive) 
			{
				yield return null;
			}

			if (EquipSortFilterManager.IsUpdate) 
			{
				EquipSortFilterManager.EquipFilter.CopyTo(m_equipFilterState, 0);

				string key = null;
				string filterValue = "None";
				using (StringBuilderCache.Inst stb = StringBuilderCache.Use()) 
				{
					for (int i = 0; i < m_equipFilterState.Length; i++)
					{
						key = "EQUIP_SORT_STATE_" + i.ToString();

						if (m_equipFilterState[i])
						{
							PlayerPrefs.SetInt(key, 1);
							PlayerPrefs.Save();

							// Index 17 maps back to SUB_CRITICAL.
							var state = (EquipFilterManager.EquipFilterState)(i + (int)EquipFilterManager.EquipFilterState.RARITY_N);

							if (stb.Length == 0)
							{
								stb.Append( state.ToString() );
							}
							else
							{
								stb.Append( "; " + state.ToString() );
							}
						}
						else
						{
							PlayerPrefs.SetInt(key, 0);
							PlayerPrefs.Save();
						}
					}

					if (stb.Length > 0)
					{
						filterValue = stb.ToString();
					}
				}
				
				string action = "SetItemFilter" ;
				Dictionary<string,object> loggingParameter = new Dictionary<string, object> ();
				loggingParameter.Add("Filters",filterValue);
				loggingParameter.Add("From","MainItemDialog");

				EventLog.Log (action, loggingParameter) ;
				
				SetEquipList();
			}
		}
    }

	/// <summary>
	/// Closing is just Init. The dialog is hidden and both selection ids return to 0, which lets
	/// EquipListDlgManager see it as closed and destroy it.
	/// </summary>
	public void CloseDlg()
	{
		Init ();
	}

	public void SelectEquipIcon(ulong pitemId)
	{
		SelectpItemId = pitemId;
	}

	public void SelectItemIcon(ushort itemId)
	{
		SelectItemId = itemId;
	}

	/// <summary>
	/// A tab switch re-runs Init, so both lists reload the saved sort and filter settings. The
	/// equipment tab reuses whichever list was last given.
	/// </summary>
	public void ClickEquipTabBtn()
	{
		Init ();

		isElement = false;
		SelectpItemId = 0;

		m_dlgObj.SetActive(true);
		
		m_tabObj.SetActive(true);
		SetEquipList ();
	}

	public void ClickElementTabBtn()
	{
		Init ();

		isElement = true;
		SelectpItemId = 0;
		
		m_dlgObj.SetActive(true);
		m_tabObj.SetActive(true);
		SetElementList ();
	}

	/// <summary>
	/// Both tests pass this dialog's own flag array to the shared manager, whose rule decides
	/// whether a row is shown.
	/// </summary>
	private bool IsEquipFilterOn(GlobalData.EquipItemData data)
	{
		return EquipSortFilterManager.IsEquipFilterOn (data, m_equipFilterState);
	}
	private bool IsElementFilterOn(GlobalData.ItemData data)
	{
		return EquipSortFilterManager.IsElementFilterOn (data, m_elementFilterState);
	}

	/// <summary>
	/// Marks the equipment tab active (sprite 1) and the element tab inactive (sprite 0) and
	/// rebuilds the icons. It then updates the sort label, the count and the button sprites.
	/// </summary>
	private void SetEquipList()
	{
		// 装備タブ
		m_coreTabImg.sprite = m_coreTabSprite[1];
		m_elementTabImg.sprite = m_elementTabSprite[0];

		//前のリストから移行するとき用。
		m_listParent.DestroyChildObject();
		//セット
		m_numText.gameObject.SetActive(true);

		SetEquipFilterBtnSprite();

		//よみこんだリストの数
		int list_cnt = 0;

		if (m_equipItemList != null) 
		{          
            // Sorting happens before filtering, and the filter is tested per row as the icons are
            // made.
            EquipSortFilterManager.SetEquipSort( ref m_equipItemList, m_equipSortState );

			// When m_listAsc is false, the builder walks the sorted list forward; when true, it
			// walks from the end. For example, with 3 rows, i = 0 reads row 2 and i = 2 reads row
			// 0.
			if( !m_listAsc)
			{
				for (int i = 0; i < m_equipItemList.Count; i++) 
				{
					if (IsEquipFilterOn (m_equipItemList [i])) 
					{
						// Counts the icons created, so the number text shows only rows that pass
						// the filter, e.g. 2 of 5.
						list_cnt++;
						GameObject icon = Instantiate(m_equipIcon) as GameObject;
						icon.GetComponent<EquipListIcon>().Init();
						icon.GetComponent<EquipListIcon>().SetData(m_equipItemList[i], false, true,true);
						GameObjectEx.SetParent(icon, m_listParent, false);
					}
				}
			}
			else
			{
				for (int i = 0; i < m_equipItemList.Count; i++) 
				{
					if (IsEquipFilterOn (m_equipItemList [m_equipItemList.Count - (i + 1)])) 
					{
						list_cnt++;
						GameObject icon = Instantiate(m_equipIcon) as GameObject;
						icon.GetComponent<EquipListIcon>().Init();
						icon.GetComponent<EquipListIcon>().SetData(m_equipItemList[m_equipItemList.Count - (i + 1)], false, true,true);
						GameObjectEx.SetParent(icon, m_listParent, false);
					}
				}
			}
		}

        m_sortText.text = "ソート/" + EquipSortFilterManager.SetEquipSortText( m_equipSortState );
			
		m_numText.text = list_cnt.ToString();

		SetEquipSortBtnSprite ();
		m_listOrderBtnImg.sprite = EquipSortFilterManager.OrderSprite;
	}

	private void SetElementList()
	{
		// 熟練度強化タブ
		m_coreTabImg.sprite = m_coreTabSprite[0];
		m_elementTabImg.sprite = m_elementTabSprite[1];

		m_listParent.DestroyChildObject ();
		m_numText.gameObject.SetActive (true);

		SetElementFilterBtnSprite();

		// The list is re-read from GlobalData on each rebuild. Only ANALIZE items that have a
		// positive count and pass the element filter are kept.
		List<GlobalData.ItemData> itemList = GlobalData.GetItemListData ();

		List<GlobalData.ItemData> materialList = new List<GlobalData.ItemData> ();

		if (itemList.Count > 0) 
		{
			for (int i = 0; i < itemList.Count; i++) 
			{
				//熟練度形式＋絞込み＋数が０じゃない場合は追加
				if(	itemList[i].item_type == GlobalData.ITEM_TYPE.ANALIZE && IsElementFilterOn(itemList[i]) && itemList[i].num > 0) 
				{
					materialList.Add(itemList[i]);
				}
			}
		}

		int list_cnt = 0;
		
		if (materialList.Count > 0) 
		{
			// Unlike the equipment list, filtering happens first here, and the sort runs only on
			// the kept items.
			EquipSortFilterManager.SetElementSort(materialList, m_elementSortState);

			if( !m_listAsc)
			{
				for(int i=0; i < materialList.Count ;i++){
					//Instantiate
					GameObject m_item = Instantiate(m_equipIcon) as GameObject;
					m_item.GetComponent<EquipListIcon>().Init();
					m_item.GetComponent<EquipListIcon>().SetItemData(materialList[i].item_id, materialList[i].num, false);

					GameObjectEx.SetParent(m_item, m_listParent, false);
					
					// This count adds up item quantities, not rows: two icons with counts 3 and 5
					// show 8.
					list_cnt += (int)materialList[i].num;
				}
			}
			else
			{
				for(int i=0; i < materialList.Count ;i++){
					//Instantiate
					GameObject m_item = Instantiate(m_equipIcon) as GameObject;
					m_item.GetComponent<EquipListIcon>().Init();
					m_item.GetComponent<EquipListIcon>().SetItemData(materialList[materialList.Count - (i + 1)].item_id, materialList[materialList.Count - (i + 1)].num, false);

					GameObjectEx.SetParent(m_item, m_listParent, false);
					
					list_cnt += (int)materialList[materialList.Count - (i + 1)].num;
				}
			}
        }

        m_sortText.text = "ソート/" + EquipSortFilterManager.SetElementSortText( m_elementSortState );

        m_numText.text = list_cnt.ToString();

		SetElementSortBtnSprite ();
		m_listOrderBtnImg.sprite = EquipSortFilterManager.OrderSprite;
	}

	/// <summary>
	/// Flips the shared ascending flag and this dialog's copy together, so anything reading
	/// s_isAscendingOrder sees the same order. It then rebuilds the current list and logs the new
	/// value.
	/// </summary>
	public void SetSortOrder()
	{
		EquipSortFilterManager.s_isAscendingOrder = m_listAsc = !EquipSortFilterManager.s_isAscendingOrder;

		if( isElement )
		{
			SetElementList();

			string action = "SetElementSortOrder" ;
			Dictionary<string,object> loggingParameter = new Dictionary<string, object> ();
			loggingParameter.Add("Ascending",EquipSortFilterManager.s_isAscendingOrder);
			loggingParameter.Add("From","MainItemDialog");

			EventLog.Log (action, loggingParameter) ;
		}
		else
		{
			SetEquipList();
			
			string action = "SetItemSortOrder" ;
			Dictionary<string,object> loggingParameter = new Dictionary<string, object> ();
			loggingParameter.Add("Ascending",EquipSortFilterManager.s_isAscendingOrder);
			loggingParameter.Add("From","MainItemDialog");

			EventLog.Log (action, loggingParameter) ;
		}
	}

	/// <summary>
	/// The sort and filter buttons take their sprite and sprite state from properties of
	/// EquipSortFilterManager, with one pair per list type.
	/// </summary>
	private void SetEquipSortBtnSprite()
	{
		m_sortBtn.GetComponent<Image> ().sprite = EquipSortFilterManager.EquipSortSprite;
		m_sortBtn.spriteState = EquipSortFilterManager.EquipSortSpriteState;
	}
	private void SetElementSortBtnSprite()
	{
		m_sortBtn.GetComponent<Image> ().sprite = EquipSortFilterManager.ElementSortSprite;
		m_sortBtn.spriteState = EquipSortFilterManager.ElementSortSpriteState;
	}

	private void SetEquipFilterBtnSprite()
	{
		m_filterBtn.GetComponent<Image> ().sprite = EquipSortFilterManager.EquipFilterSprite;
		m_filterBtn.spriteState = EquipSortFilterManager.EquipFilterSpriteState;
	}
	private void SetElementFilterBtnSprite()
	{
		m_filterBtn.GetComponent<Image> ().sprite = EquipSortFilterManager.ElementFilterSprite;
		m_filterBtn.spriteState = EquipSortFilterManager.ElementFilterSpriteState;
	}
}
