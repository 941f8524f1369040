using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picture Book Screen
/// </summary>
public class CollectionPictureBookMng : BaseMain
{
    /// <summary>
    /// Collection UI status
    /// </summary>
    protected  enum STATE
    {
        NONE = 0,
        INIT,                   // Initial State
		LOAD_WAIT,              // Load Standby
		MENU_WAIT,              // Inventory operation wait
		PLAYER_CONTROL_WAIT,    // Player Controls
		UNIT_LIST_WAIT,         // Unit List Display
        YUNIT_RETIRE_WAIT,      // Character discharge
        CHECK_FORMATION_EFFECT, // Organization Type Check
    }

	public CollectionData m_collectionData;

	public GameObject m_PictureBookUI;

	public StandCharacter m_standCharacter;	// stand character

	public GameObject m_unitSelectMng;						// Character list screen
	public CollectionUnitIconList m_unitIconList;			// Character Icon Manager
	public GameObject m_unitListSortFilterDlg;				    // Order filter dialog
	public CollectionUnitListSortFirterDlg.SORT_STATE m_unitListSortState;				// Sort status in character list
	public CollectionUnitListSortFirterDlg.FILTER_STATE[] m_unitListFilterState;		// figure list filter state
	public Text m_sortText;					    // Sort button text
	public Text m_numDisplay;						// Number display of acquired characters
	public Button m_orderBtn;						// Order switching button
	public Sprite m_ascendingOrderSprite;			// Ascending button sprite
	public Sprite m_descendingOrderSprite;			// Descending button sprite
	private bool  m_isAscendingOrder;				// true:ascending, false:descending

    /// <summary>
    /// This value is a sentinel for "no formation slot selected". Every formation-only branch
    /// compares against it, so any change must be made everywhere at once.
    /// </summary>
    private int m_selectMember = 268435455;				// Members to be replaced


	public Image m_testCharaImg;					// prototype drawing

	// Status setting.
    protected override string GetStateName(byte state)
	{
		// A byte with no matching STATE member is returned as its number.
		return ((STATE)state).ToString();
	}

	// Initialization
	void Start () {
	}

	// update

	void Update () {

        // The updater is whatever the last SetState installed. MENU_WAIT installs null, so that
        // state does no per-frame work.
        if (GetUpdater != null)
			GetUpdater();
	}

	public override void Active()
	{
        SetState(Init, (byte)STATE.INIT);
	}

	// Initialization
	void Init()
	{
		m_isAscendingOrder = true;
        m_orderBtn.GetComponent<Image>().sprite = m_isAscendingOrder ? m_ascendingOrderSprite : m_descendingOrderSprite;

        m_unitIconList.Init();

		m_unitSelectMng.SetActive(false);
		m_unitListSortFilterDlg.SetActive(false);
		m_selectMember = 268435455;

		SetState( LoadWait, (byte)STATE.LOAD_WAIT );
		m_unitListSortState = CollectionUnitListSortFirterDlg.SORT_STATE.NEW;
		m_unitListFilterState = null;
	}

	// Load Standby
	void LoadWait()
	{
		m_selectMember = 268435455;
		m_unitSelectMng.SetActive(false);

		// stand character initialization
		m_standCharacter.Init();
        // Read your favorite characters

        var homeUnit = GlobalData.GetUserHomeUnit();



        if (homeUnit != null) {

		    StartCoroutine( m_standCharacter.StartLoadData( homeUnit.stand_img, 0, GlobalData.GetCostumeStandImageName( homeUnit.equip_pcostume_id ) ) );
        }

		SetState( null, (byte)STATE.MENU_WAIT );

	}

	/// <summary>
	/// Display unit list
	/// </summary>
	public void OpenUI()
	{
		m_unitSelectMng.SetActive(true);
        m_isAscendingOrder = true;
        m_orderBtn.GetComponent<Image>().sprite = m_ascendingOrderSprite;
        m_unitIconList.SetData( m_collectionData.m_collectionDataGroup.PictureBookUnitList, PictureBookUnitIcon.INFO_TYPE.NORMAL, m_isAscendingOrder );
        SetUnitList();
        
        SetState( UnitListWait, (byte)STATE.UNIT_LIST_WAIT );

    }

    public void TestLoadStandChara() {

        StartCoroutine(LoadChara(1));
    }

    public IEnumerator LoadChara(ulong no)
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        ResourceManager resMag = null;
        resMag = new ResourceManager();

        if (!resMag.LoadResourceAsync("picture_book", no.ToString("D3"), null, true, false, false, false)) {
            LoadWaitDlgManager.LoadEnd();
            resMag = null;
            yield break;
        }


        // This waits one frame after starting the load before polling it.
        yield return null;

        byte[] texBytes = null;
        while (true)
        {
            if (!resMag.IsLoading())
            {
                texBytes = resMag.UpdateResource();
                break;
            }

            yield return null;
        }

        if (texBytes != null)
        {
            Texture2D texture = new Texture2D(1, 1);
            texture.LoadImage(texBytes);

            m_testCharaImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

            var w = texture.width;
            var h = texture.height;

            m_testCharaImg.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
            m_testCharaImg.SetNativeSize();
        }

        // The resource is released before Finalization. The references are dropped before
        // GC.Collect so the byte buffer can be reclaimed.
        resMag.ReleaseResource();
        resMag.Finalization();
        resMag = null;
        texBytes = null;

     
        GC.Collect();
        LoadWaitDlgManager.LoadEnd();
    }

    // Unit List Display Standby
    void UnitListWait()
	{
        // Character Information Dialog
        if (m_unitIconList.m_iconPressed)
        {
            // The flag is cleared before opening so that one press opens the dialog only once.
            m_unitIconList.m_iconPressed = false;
            
            OpenCharInfoDlg( m_unitIconList.m_pressUnit );
        }
        else
		{
            if (m_unitIconList.m_iconSelected) {
                OpenCharInfoDlg(m_unitIconList.m_selectUnit);
                m_unitIconList.SelectReset();
            }
		}
	
	}


	public void OpenCharInfoDlg( CollectionData.PictureBookUnit data )
	{
        StartCoroutine(CollectionPictureBookCharDlg.OpenInfoDlg(data));
	}

    /// <summary>
    /// Open filter sort dialog
    /// </summary>
    public void OpenUnitListSortFilterDlg( bool isSort )
	{
		m_unitListSortFilterDlg.SetActive(true);
        m_unitListSortFilterDlg.GetComponent<CollectionUnitListSortFirterDlg>().OpenDlg(m_unitListSortState, m_unitListFilterState, isSort);
	}
    /// <summary>
    /// Close Filter Sort Dialog
    /// </summary>
    public void CloseUnitListSortFilterDlg()
	{
		m_unitListSortFilterDlg.SetActive(false);

        m_unitListSortState = m_unitListSortFilterDlg.GetComponent<CollectionUnitListSortFirterDlg>().m_sortState;
        m_unitListFilterState  = m_unitListSortFilterDlg.GetComponent<CollectionUnitListSortFirterDlg>().m_filterState;
		SetUnitList();

		m_unitIconList.ChangeFilterBtnSprite( false );
		// The filter button is marked when any filter state is nonzero. A null state leaves it
		// unmarked.
		if( m_unitListFilterState != null ) {
			for(int i = 0;i < m_unitListFilterState.Length; ++ i) {
				if( m_unitListFilterState[ i ] != 0 ) {
					m_unitIconList.ChangeFilterBtnSprite( true );
					break;
				}
			}
		}
	}

	/// <summary>
	/// Change sort order
    /// true:ascending, false:descending.
    /// </summary>
	public void ChangeAscendingOrder()
	{

		m_isAscendingOrder = !m_isAscendingOrder;
        m_orderBtn.GetComponent<Image>().sprite = m_isAscendingOrder ? m_ascendingOrderSprite : m_descendingOrderSprite;
        SetUnitList();
    }

    /// <summary>
    /// Sort the character icon list
    /// </summary>
    public void SetUnitList()
	{
        m_sortText.text = UnitListSortFirterDlg.SORT_STATE_STRING[(int)m_unitListSortState];

        List<CollectionData.PictureBookUnit> sort = m_collectionData.m_collectionDataGroup.PictureBookUnitList;
        CollectionData.PictureBookUnitListSort( m_unitListSortState, m_isAscendingOrder );
        // The list is read after the sort call, so the loop sees whatever order that call leaves.
        List<CollectionData.PictureBookUnit> filter = m_collectionData.m_collectionDataGroup.PictureBookUnitList;
        List<CollectionData.PictureBookUnit> new_unitData = new List<CollectionData.PictureBookUnit>();
		GlobalData.UserFormationData fomation =  GlobalData.GetUserFormationForwardData();
        int total = 0;		// Number of units output by the chart
        int exists = 0;		// Number of units possessed
        for (int i = 0; i < filter.Count; ++i )
        {
            if (CheckUnitListEnableFilter(filter[i]))
            {
                // only for formation changes
                if (m_selectMember != 268435455)
                {
					// The unit in the selected slot goes to the front of the list. All others keep
					// the sorted order.
					if( filter[i].pcard_id != fomation.pcard_id[ m_selectMember ] ) {
                        new_unitData.Add(filter[i]);
					}
					else {
						new_unitData.Insert( 0, filter[i] );
					}
				}
				else
                {
                    new_unitData.Add(filter[i]);
                }
                ++total;
                if (filter[i].possession_unit == 1)
                {
                    ++exists;
                }
            }
        }

        // For example, 12 owned out of 40 shown gives "12/40". Only units that pass the filter are
        // counted.
        m_numDisplay.text = exists.ToString() + "/" + total.ToString();
        m_unitIconList.SetData( new_unitData, PictureBookUnitIcon.INFO_TYPE.NORMAL, m_isAscendingOrder );
    }


    /// <summary>
    /// Check if the unit can be displayed in the unit list
    /// </summary>
    public bool CheckUnitListEnableFilter(CollectionData.PictureBookUnit unit)
    {
		// Sort/filter dialog's filter (the same states as the unit list's)
		GlobalData.UnitData filterUnit = new GlobalData.UnitData { weapon = unit.weapon, rare = unit.rare, terrain = unit.terrain, company_id = unit.company_id };
		// A null filter state lets every unit pass. Otherwise each state is converted to the unit
		// list dialog's enum value by value.
		bool is_enable = m_unitListFilterState == null || UnitListSortFilterDlgManager.CheckUnitListEnableFilter(filterUnit,
			System.Array.ConvertAll(m_unitListFilterState, f => (UnitListSortFirterDlg.FILTER_STATE)f));

		// only for formation changes
        if (m_selectMember != 268435455)
        {
            GlobalData.UserFormationData fomation = GlobalData.GetUserFormationForwardData();

            // If the same unit is not set up
            for (int i = 0; i < fomation.pcard_id.Length; ++i )
            {
                if (fomation.pcard_id[i] != 0)
                {
                    GlobalData.UnitData data = GlobalData.GetUnitData( fomation.pcard_id[ i ] );
                    if( data.card_id == unit.card_id )	{
						is_enable = false;
                        break;
					}
                }
            }

			// If you already have the character you are looking for
			if( unit.pcard_id == fomation.pcard_id[ m_selectMember ] ) {
				is_enable = true;
			}
        }

        return is_enable;
    }

}
