/*
 * Shows the details of one unit card and lets the player act on it. OpenInfoDlg fetches the card
 * info from the server, sets up the lock, home and help buttons for the player's own units, loads
 * the stand image, card sprite and SD model, and clears the card's new flag. It then fills the
 * status, skill, data and equip tabs, all behind a wait overlay. The lock, home and help clicks
 * each run a coroutine that sends a server request, updates local state and shows a message. A
 * costume mode swaps the info view for a costume window and reloads the art. Closing refreshes the
 * UnitIcon the dialog was opened from and hands off to CharInformationDlgManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class CharInformationDlg : MonoBehaviour 
{
	public GameObject m_statusObj;
	public GameObject m_skillObj;
	public GameObject m_dataObj;
	public GameObject m_equipObj;

    public Image m_cardWeaponIconImg = null;
    public Image m_cardNameImg = null;
    public Image m_cardRarityImg = null;
    /// <summary>
    /// Indexed by data.rare - 1, so rarity 1 uses element 0, and rare must lie between 1 and the
    /// array length.
    /// </summary>
    public Sprite[] m_rarityIconSprite = null;
	
	public Button m_statusBtn = null;
	public Button m_skillBtn = null;
	public Button m_dataBtn = null;
	public Button m_equipBtn = null;
	
	/// <summary>
	/// Set to !friend near the end of OpenInfoDlg; UpdateEquip refreshes only while this is true.
	/// </summary>
	public bool m_isUser = false;
    public GameObject m_standCharacter = null;
    public GameObject m_standCharParent = null;

    public GameObject m_userCharObj = null;
    public Button m_rockBtn = null;
    public Button m_homeBtn = null;
    public Button m_helpBtn = null;
    /// <summary>
    /// In each of these three arrays, element 0 marks the active state and element 1 the inactive
    /// one. Locked uses rock 0. A unit that is already the home or help character has its button
    /// disabled and uses element 0.
    /// </summary>
    public Sprite[] m_rockIconSprite = null;
    public Sprite[] m_homeIconSprite = null;
    public Sprite[] m_helpIconSprite = null;

    public GameObject m_costumeWindow = null;
    public GameObject m_chaInfoObj = null;
    public GameObject m_charInfo = null; // 一応承認者の画面隠しておく用
    public CharInfoCostume charInfoCostume = null;

    [SerializeField] GameObject _BlackWindow = null;
    [SerializeField] Text _BlackWin_Name     = null;
    [SerializeField] Text _BlackWin_Info     = null;

    /// <summary>
    /// Kept so that CloseInfoDlg can redraw the icon the dialog was opened from with the unit's
    /// updated data.
    /// </summary>
    UnitIcon m_unitIcon = null;
    float m_Reflash_timer = 0.0f;
    /// <summary>
    /// Update adds frame time to m_Reflash_timer and unloads unused assets once it passes this many
    /// seconds.
    /// </summary>
    float REFLESH_TIME = 30.0f;
	
	/// <summary>
	/// A struct replaced on every OpenInfoDlg call; its unit field is what every later button, tab
	/// and costume action reads.
	/// </summary>
	public InfomatinData	m_infomationData;

    /// <summary>
    /// Holds the waiting coroutine until it has subscribed to the unit's lock event, then is set to
    /// null. UnRegisterLockSprite uses that null to choose between unsubscribing and stopping the
    /// coroutine.
    /// </summary>
    private IEnumerator LockSpriteRegistration = null;
	
	void OnEnable()
    {
		// Each enable restarts the unload countdown and starts a fresh lock-sprite subscription.
		m_Reflash_timer = 0.0f;
        RegisterLockSprite();
	}

    void OnDisable()
    {
        UnRegisterLockSprite();
    }

	void Update()
    {
		m_Reflash_timer += Time.deltaTime;
		// The leftover beyond the limit is dropped. At 60 fps the sum passes 30 at about 30.0167
		// s, and the timer restarts at 0 rather than at 0.0167.
		if(m_Reflash_timer > REFLESH_TIME){
			m_Reflash_timer = 0.0f;
			Resources.UnloadUnusedAssets();
		}
    }

    /// <summary>
    /// Hides the name image until OpenInfoDlg sets its sprite, forces the info view, resets all
    /// four tabs and removes any stand character left from a previous opening.
    /// </summary>
    public void Init()
    {
        m_cardNameImg.enabled = false;
        ChangeInfoOrCostume(true);
		m_statusObj.GetComponent<CharInfoStatus>().Init();
		m_skillObj.GetComponent<CharInfoSkill>().Init();
		m_dataObj.GetComponent<CharInfoData>().Init();
		m_equipObj.GetComponent<CharInfoEquip>().Init();
        GameObjectEx.DestroyChildObject(m_standCharParent);
    }
	
	/// <summary>
	/// Each yield waits for one load or server call before the next starts, so the tabs are filled
	/// only after the art, the new-flag request and the card info have finished. The wait overlay
	/// stays up from LoadStart to LoadEnd at the end.
	/// </summary>
	public IEnumerator OpenInfoDlg(GlobalData.UnitData data, UnitIcon icon, bool friend = false)
    {
        if (data != null)
        {
            // EventLog
            string logName = "OpenCharacterInfoDialog";
            Dictionary<string, object> logDict = new Dictionary<string, object> {
                {"Name",    data.name},
                {"Id",      data.card_id},
                {"New",     data.new_flg},
                {"IsFriend",friend}
            };

            EventLog.Log(logName, logDict);
        }

        LoadWaitDlgManager.LoadStart(true, 0.5f);

        Init();
        
        m_infomationData = new InfomatinData();

        m_infomationData.unit = data;

        IEnumerator async = ServerData.GetCardInfo( data.card_id );
        yield return async; 
        // If the enumerator finishes on anything other than a UnitInfoData, info keeps its default
        // null value.
        if(async.Current is GlobalData.UnitInfoData){
            m_infomationData.info = (GlobalData.UnitInfoData)async.Current;
        }

        m_unitIcon = icon;

        // Default NormalCharInfo
        
        m_userCharObj.SetActive(!GlobalData.UnitData.IsOtherUnit(data.pcard_id));

        // The lock, home and help buttons are configured only for the player's own units, where
        // IsOtherUnit returned false.
        if(m_userCharObj.activeSelf == true)
        {
            // ロック
            if (data.lock_flg==1)
            {
                m_rockBtn.GetComponent<Image>().sprite = m_rockIconSprite[0];
            }
            else
            {
                m_rockBtn.GetComponent<Image>().sprite = m_rockIconSprite[1];
            }
            
            // ホーム
            m_homeBtn.interactable = (data.pcard_id != GlobalData.GetUserData().home_char);
            // A unit that is already home makes interactable false, which selects sprite 0. Any
            // other unit selects sprite 1.
            m_homeBtn.GetComponent<Image>().sprite = m_homeIconSprite[m_homeBtn.interactable ? 1 : 0];

            // ヘルプ
            m_helpBtn.interactable = (data.pcard_id != GlobalData.GetUserData().help_char);
            m_helpBtn.GetComponent<Image>().sprite = m_helpIconSprite[m_helpBtn.interactable ? 1 : 0];
        }

        // レア度
        m_cardRarityImg.sprite = m_rarityIconSprite[data.rare - 1];
        
        // 立ち絵
        GameObjectEx.DestroyChildObject( m_standCharParent );
        // The old children were just destroyed, so only one stand character instance lives under
        // m_standCharParent.
        GameObject standChar = GameObject.Instantiate(m_standCharacter) as GameObject;
        GameObjectEx.SetParent( standChar, m_standCharParent, false );
        standChar.GetComponent<StandCharacter>().Init();
        // The stand image is chosen by the unit's stand_img and the image name of its equipped
        // costume.
        yield return standChar.GetComponent<StandCharacter>().StartLoadData( data.stand_img, 0, GlobalData.GetCostumeStandImageName( data.equip_pcostume_id ) );
        yield return GlobalData.UpdateUnitCardSprite( data );
        GlobalData.GetSDModel(data.card_id, data.rare, data.equip_pcostume_id, 0);
        // GetSDModel is called with card, rarity and equipped costume before UpdateSDModel is
        // awaited; ChangeCostumeATime uses the same pair.
        yield return GlobalData.UpdateSDModel();

        // 自武将orフレンド
        m_isUser = !friend;

        // new_flgを0に
        yield return ServerData.SendCardNew( data.pcard_id );
        // The local flag is cleared only after SendCardNew finishes. The icon redraw in
        // CloseInfoDlg then shows the card as no longer new.
        data.new_flg = 0;

        // Param
        m_cardWeaponIconImg.gameObject.SetActive( true );
        m_cardWeaponIconImg.sprite = GlobalData.GetUnitCardWeaponIconSprite( m_infomationData.unit.weapon );
        
        // Status data is filled before OpenStatusTab, so the status tab is the one visible when
        // loading ends.
        m_statusObj.GetComponent<CharInfoStatus>().SetData();
        OpenStatusTab();

        // 名前
        m_cardNameImg.sprite = GlobalData.GetUnitCardNameSprite( m_infomationData.unit.card_id );
        m_cardNameImg.enabled = true;

        // スキル
        m_skillObj.GetComponent<CharInfoSkill>().SetData();

        // データ
        m_dataObj.GetComponent<CharInfoData>().SetData();

        // 装備
        m_equipObj.GetComponent<CharInfoEquip>().SetData();

        // The black window gets the unit name but starts hidden. Each of the three button handlers
        // hides it again.
        _BlackWin_Name.text = data.name;
        SetActive_BlackWindow(false);

        LoadWaitDlgManager.LoadEnd();
	}
	
	// マステロードでの装備変更確認用
	public void UpdateEquip()
    {
        // Only the player's own units are refreshed. The unit is re-read from GlobalData by
        // pcard_id, and only the status and equip tabs are rebuilt.
        if( m_isUser == true )
        {
			GlobalData.UnitData unit = GlobalData.GetUnitData( m_infomationData.unit.pcard_id );
			m_infomationData.unit = unit;
		
			m_statusObj.GetComponent<CharInfoStatus>().SetData();
			m_equipObj.GetComponent<CharInfoEquip>().SetData();
		}
	}
	
	/// <summary>
	/// While the costume window is open, the first close runs ChangeCostumeRun(false). That sends
	/// the current equip_pcostume_id, returns to the info view with no message and stops here. A
	/// second close then shuts the dialog.
	/// </summary>
	public void CloseInfoDlg()
    {
        if(m_costumeWindow.activeSelf == true)
        {
            StartCoroutine(ChangeCostumeRun(false));
            return;
        }

        if( null != m_unitIcon ) {
            m_unitIcon.ResetUnitIcon();
            // Redraws the source icon from m_infomationData.unit, so lock and new-flag changes
            // made here appear in the list.
            m_unitIcon.SetData( m_infomationData.unit, m_unitIcon.m_curInfoType, false, false, false );
        }

        ReleaseResource();
        
		// The manager destroys this dialog object, so nothing in this instance should run after
		// this call.
		CharInformationDlgManager.CloseCharInformationDlg();
	}
	
	/// <summary>
	/// Each Open*Tab method shows one panel and hides the other three. It also hides the button for
	/// its own tab and shows the other three buttons.
	/// </summary>
	public void OpenStatusTab()
    {
        m_statusObj.SetActive(true);
        m_skillObj.SetActive(false);
        m_dataObj.SetActive(false);
        m_equipObj.SetActive(false);

        m_statusBtn.transform.gameObject.SetActive(false);
        m_skillBtn.transform.gameObject.SetActive(true);
        m_dataBtn.transform.gameObject.SetActive(true);
        m_equipBtn.transform.gameObject.SetActive(true);
	}
	
	public void OpenSkillTab()
    {
        m_statusObj.SetActive(false);
        m_skillObj.SetActive(true);
        m_dataObj.SetActive(false);
        m_equipObj.SetActive(false);

        m_statusBtn.transform.gameObject.SetActive(true);
        m_skillBtn.transform.gameObject.SetActive(false);
        m_dataBtn.transform.gameObject.SetActive(true);
        m_equipBtn.transform.gameObject.SetActive(true);
	}
	
	public void OpenDataTab()
    {
        m_statusObj.SetActive(false);
        m_skillObj.SetActive(false);
        m_dataObj.SetActive(true);
        m_equipObj.SetActive(false);

        // The data tab calls OpenTab every time it is shown; the other tabs are set up only in
        // OpenInfoDlg.
        m_dataObj.GetComponent<CharInfoData>().OpenTab();

        m_statusBtn.transform.gameObject.SetActive(true);
        m_skillBtn.transform.gameObject.SetActive(true);
        m_dataBtn.transform.gameObject.SetActive(false);
        m_equipBtn.transform.gameObject.SetActive(true);
	}

	public void OpenEquipTab()
    {
        m_statusObj.SetActive(false);
        m_skillObj.SetActive(false);
        m_dataObj.SetActive(false);
        m_equipObj.SetActive(true);

        m_statusBtn.transform.gameObject.SetActive(true);
        m_skillBtn.transform.gameObject.SetActive(true);
        m_dataBtn.transform.gameObject.SetActive(true);
        m_equipBtn.transform.gameObject.SetActive(false);
    }

    public void ClickRockBtn()
    {
        // 「再確認」を表示しないように
        SetActive_BlackWindow(false);

        StartCoroutine( CardLock() );
    }

    public void ClickHomeBtn()
    {
        // 「再確認」を表示しないように
        SetActive_BlackWindow(false);

        StartCoroutine( ChangeHomeChara() );
    }

    public void ClickHelpBtn()
    {
        // 「再確認」を表示しないように
        SetActive_BlackWindow(false);

        StartCoroutine( ChangeHelpChara() );
    }

    /// <summary>
    /// Waits for the server call, then flips lock_flg locally. For example, 1 becomes 0 and the
    /// unlock message is shown. 0 becomes 1 and the lock message is shown.
    /// </summary>
    public IEnumerator CardLock()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        yield return ServerData.SendCardLock(m_infomationData.unit.pcard_id);

        // Any value other than 0 becomes 0.
        m_infomationData.unit.lock_flg = m_infomationData.unit.lock_flg==0 ? (byte)1 : (byte)0;

        LoadWaitDlgManager.LoadEnd();

        if (m_infomationData.unit.lock_flg == 0) {
            yield return MessageDlg.ViewMessage(m_infomationData.unit.name + "\nアンロックしました。");
        } else {
            yield return MessageDlg.ViewMessage(m_infomationData.unit.name + "\nロックしました。");
        }
    }

    private void RegisterLockSprite()
    {
        LockSpriteRegistration = HandleLockSpriteRegistration();
        StartCoroutine(LockSpriteRegistration);
    }

    /// <summary>
    /// Waits one frame at a time until OpenInfoDlg has assigned the unit. It then sets the icon
    /// from lock_flg and subscribes, so later lock changes on that unit update the button.
    /// </summary>
    private IEnumerator HandleLockSpriteRegistration()
    {
        while (m_infomationData.unit == null) yield return null;

        SetLockSprite(m_infomationData.unit.lock_flg == 1);
        m_infomationData.unit.OnLockStatusChanged += SetLockSprite;

        LockSpriteRegistration = null;
    }

    private void UnRegisterLockSprite()
    {
        // A null field means the subscription is already done, so the handler is removed.
        // Otherwise the wait is still running and is stopped instead.
        if (LockSpriteRegistration == null) m_infomationData.unit.OnLockStatusChanged -= SetLockSprite;
        else {
            StopCoroutine(LockSpriteRegistration);
            LockSpriteRegistration = null;
        }
    }

    private void SetLockSprite(bool isLocked)
    {
        // Uses the same index rule as OpenInfoDlg: 0 for locked, 1 for unlocked.
        m_rockBtn.GetComponent<Image>().sprite = m_rockIconSprite[isLocked ? 0 : 1];
    }

    /// <summary>
    /// After the server call and GlobalData.UpdateHomeUnit, the button is disabled and shows sprite
    /// 0, matching what OpenInfoDlg shows for the current home unit. The message reports
    /// registration.
    /// </summary>
    public IEnumerator ChangeHomeChara()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        yield return ServerData.ChangeHomeChara( m_infomationData.unit.pcard_id );

        GlobalData.UpdateHomeUnit( m_infomationData.unit.pcard_id );

        // 解除
        m_homeBtn.interactable = false;
        m_homeBtn.GetComponent<Image>().sprite = m_homeIconSprite[m_homeBtn.interactable ? 1 : 0];

        LoadWaitDlgManager.LoadEnd();

        if (m_homeBtn.interactable==false) {
            yield return MessageDlg.ViewMessage(m_infomationData.unit.name + "\nお気に入りに登録しました。");
        } else {
            yield return MessageDlg.ViewMessage(m_infomationData.unit.name + "\nお気に入りを解除しました。");
        }
    }

    /// <summary>
    /// Works like ChangeHomeChara for the help character, using the help request,
    /// GlobalData.UpdateHelpUnit and the help icons.
    /// </summary>
    public IEnumerator ChangeHelpChara()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        yield return ServerData.ChangeHelpChara( m_infomationData.unit.pcard_id );

        GlobalData.UpdateHelpUnit( m_infomationData.unit.pcard_id );

        // 解除
        m_helpBtn.interactable = false;
        m_helpBtn.GetComponent<Image>().sprite = m_helpIconSprite[m_helpBtn.interactable ? 1 : 0];

        LoadWaitDlgManager.LoadEnd();

        if (m_helpBtn.interactable==false) {
            yield return MessageDlg.ViewMessage(m_infomationData.unit.name + "\n戦友リーダーに登録しました。");
        } else {
            yield return MessageDlg.ViewMessage(m_infomationData.unit.name + "\n戦友リーダーから解除しました。");
        }
    }

    // 他の画面を隠して、コスチューム変更画面へ映る処理
    public void ChangeCostume()
    {
        // Hides the info view and shows the costume window. The costume panel is then loaded with
        // the unit's equipped costume id and the unit data.
        charInfoCostume.Init();
        ChangeInfoOrCostume(false);

        // 初期化
        charInfoCostume.Init();
        charInfoCostume.SetPCostumeID(m_infomationData.unit.equip_pcostume_id);
        charInfoCostume.SetData(m_infomationData.unit, true);
    }

    // 立ち絵やSDの更新
    public IEnumerator ChangeCostumeATime(ulong pcostume_id)
    {
        // Reloads the stand image, card sprite and SD model for pcostume_id without contacting the
        // server. Unlike OpenInfoDlg, it uses standImgBase for the stand image.
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        // 立ち絵
        var data = m_infomationData.unit;
        GameObjectEx.DestroyChildObject(m_standCharParent);
        GameObject standChar = GameObject.Instantiate(m_standCharacter) as GameObject;
        GameObjectEx.SetParent(standChar, m_standCharParent, false);
        standChar.GetComponent<StandCharacter>().Init();
        yield return standChar.GetComponent<StandCharacter>().StartLoadData( data.standImgBase, 0, GlobalData.GetCostumeStandImageName( pcostume_id ) );
        yield return GlobalData.UpdateUnitCardSprite(data);
        GlobalData.GetSDModel(data.card_id, data.rare, pcostume_id, 0);
        yield return GlobalData.UpdateSDModel();

        // 表情花丸
        GlobalData.GetUnitSlotSprite(data.card_id, data.rare, data.equip_pcostume_id, 0);
        // The slot sprite is requested for the unit's equipped costume, then loaded before the SD
        // image on the data tab is refreshed.
        yield return GlobalData.LoadUnitSlotSprite();

        // SD画像
        m_dataObj.GetComponent<CharInfoData>().ChangeSD();

        LoadWaitDlgManager.LoadEnd();
    }

    public IEnumerator ChangeCostumeRun(bool runChange)
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        // Sends the unit's current equip_pcostume_id to the server, then redraws the art for that
        // costume before returning to the info view.
        yield return ServerData.ChangeCostume( m_infomationData.unit.pcard_id, m_infomationData.unit.equip_pcostume_id);
        yield return ChangeCostumeATime(m_infomationData.unit.equip_pcostume_id);

        LoadWaitDlgManager.LoadEnd();

        ChangeInfoOrCostume(true);

        if (runChange)
        {
            // The message runs as a separate coroutine, so this coroutine ends without waiting for
            // it to be dismissed.
            StartCoroutine(MessageDlg.ViewMessage("コスチュームを変更しました"));
        }

    }

    // 情報とコスチューム変更の切り替え
    void ChangeInfoOrCostume(bool isInfo)
    {
        // Does nothing when no costume window is assigned. Otherwise the costume window and the
        // three info objects are shown in opposite states.
        if (m_costumeWindow == null)    return;
        m_costumeWindow.SetActive(!isInfo);
        m_chaInfoObj.SetActive(isInfo);

        m_userCharObj.SetActive(isInfo);
        m_charInfo.SetActive(isInfo);
    }

    void SetActive_BlackWindow(bool Is)
    {
        _BlackWindow.SetActive(Is);
    }

    public void ReleaseResource()
    {
        // Only the stand prefab reference is cleared; the instance already created under
        // m_standCharParent is left alone.
        m_standCharacter = null;
    }
	
	/// <summary>
	/// A value type that pairs the unit list data with the detailed info fetched from the server.
	/// </summary>
	public struct InfomatinData
    {
		public	GlobalData.UnitData		unit;
		public	GlobalData.UnitInfoData	info;
	}
}
