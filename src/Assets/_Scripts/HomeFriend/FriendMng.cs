/*
 * Drives the home-screen friend list. It builds one slot per entry of the home user's friend data
 * and shows only the slots whose connection matches the selected tab. Slot button presses go
 * through a confirmation dialog to a server connection change. Three fields carry shared state:
 * m_listState is the current tab, m_actDlgState is the action the confirmation performs, and
 * m_selectFriendData is the user being acted on. Init resets everything, OpenDlg builds the list,
 * and every SendPlayerConnection rebuilds the list and then shows a result message. Searching by
 * ID replaces the list with a single slot and sets search mode, so the next tab change rebuilds
 * the full list.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Collections;

// マイルーム・戦友一覧
public class FriendMng : MonoBehaviour
{
    /// <summary>
    /// Chooses both the text OpenActDlg shows and the connection ClickActDlgBtn sends; SEARCH is
    /// set only when a searched user has no connection yet.
    /// </summary>
    public enum ACT_DLG_STATE
    {
        FRIEND,
        ENTRY,
        REQUEST,
        SEARCH,
    }

    /// <summary>
    /// Stored in m_resultDlgState whenever a result dialog opens, naming which outcome it reports.
    /// </summary>
    public enum RESULT_DLG_STATE
    {
        FRIEND,
        REQUEST,
        NO_USER,
        FRIEND_OVER_MYSELF,
        FRIEND_OVER_YOURSELF,
		ALREADY_FRIEND,
		ALREADY_REQUEST,
		ALREADY_ENTRY,
    }

	/// <summary>
	/// Cap on accepted friends. ClickAct2Btn refuses to approve an incoming request once this many
	/// FRIEND entries exist: 40 friends blocks approval, while 39 allows it.
	/// </summary>
	public const int FRIEND_MAX = 40;

	public HomeData		m_homeData;
	public HomeMain		m_homeMain;
    public GameObject   m_friendDlg;
    [SerializeField]
    private ScrollRect  m_scrollRect;
    public GameObject   m_friendListParent;
    public GameObject   m_friendSlotPrefab;
    public GameObject   m_friendSeachDlg;
    public InputField   m_friendIdField;
    public Text         m_friendSearchText;
    public Button       m_friendSearchRunBtn;
    public GameObject   m_friendActDlg;
    public Text         m_actDlgText;
	public GameObject	m_friendResultDlg;
	public Text			m_friendResultErrMes;
	public Sprite[]		m_userLvSprite;
	public Sprite[]		m_cardLvSprite;
	/// <summary>
	/// Connection type of the tab being shown; a slot is visible only when its connection equals
	/// this value.
	/// </summary>
	public GlobalData.FRIEND_CONNECTION_TYPE	m_listState;
	/// <summary>
	/// The user the open dialogs act on. Slot button handlers or a search set it, and
	/// SendPlayerConnection and SearchPlayer replace it with the server's reply.
	/// </summary>
	public GlobalData.FriendData    		   	m_selectFriendData;
    /// <summary>
    /// Empty-list messages indexed by the connection type cast to int in ChangeListState, so that
    /// value must lie between 0 and 3; OpenDlg always uses index 1.
    /// </summary>
    private string[] NON_SLOT_STRIG = { "", "現在戦友はいません。", "現在承認待ちの戦友はいません。", "現在申請中の戦友はいません。" };
    TouchScreenKeyboard                         m_keyboard;

	public GameObject                           m_entryTabObj;

    public HomeFriendListStateBtn[]             m_homeFriendListStateBtn;

    public Text                                 m_nonSlotText;

    private ulong                               m_searchID;
    /// <summary>
    /// True while the list holds only a search-result slot; ChangeListState then rebuilds the full
    /// list before switching tabs.
    /// </summary>
    private bool                                m_isSearchMode; 

    /// <summary>
    /// The pending confirmation action, read by OpenActDlg, ClickActDlgBtn, ClickActDlgCalsel and
    /// the result-message step of SendPlayerConnection.
    /// </summary>
    public ACT_DLG_STATE                        m_actDlgState;
    public RESULT_DLG_STATE                     m_resultDlgState;
	// Use this for initialization
    void Start()
    {
    }

	// Update is called once per frame
	void Update()
    {
        // Once the touch keyboard reports done, its text becomes the search ID and is echoed to
        // the search field. Clearing m_keyboard makes this block run only once per keyboard.
        if(m_keyboard != null && m_keyboard.done)
        {
            ulong id = uint.Parse(m_keyboard.text);

            m_searchID = id;
            m_friendSearchText.text = m_keyboard.text;

            if(m_friendSearchText.text != string.Empty)
            {
                // The run button is enabled only for non-empty input; ClickSearchBtn disables it
                // each time the search dialog opens.
                m_friendSearchRunBtn.interactable = true;
            }

            m_keyboard = null;
        }
    }

	//
	// 初期化
	//
	public void Init()
    {
        // Puts the panel in its closed state: background image off, friend tab selected, all slots
        // destroyed, every dialog hidden and the search input cleared.
        GetComponent<Image>().enabled = false;

        m_listState = GlobalData.FRIEND_CONNECTION_TYPE.FRIEND;
        m_actDlgState = ACT_DLG_STATE.FRIEND;

	    int		cnt;

	    // Unity defers Destroy to the end of the frame, so childCount stays fixed while this loop
	    // runs and each old slot is visited once.
	    for(cnt = 0;cnt < m_friendListParent.transform.childCount;cnt++)
	    {
		    GameObject.Destroy(m_friendListParent.GetChild(cnt));
	    }

	    // Moves the scroll content back to its start so the rebuilt list begins at the top.
	    m_friendListParent.transform.localPosition = Vector3.zero;

	    m_friendDlg.SetActive(false);
	    m_friendActDlg.SetActive(false);
	    m_friendResultDlg.SetActive(false);
		m_entryTabObj.SetActive(false);

        m_keyboard = null;
        m_friendSeachDlg.SetActive(false);
        m_friendSearchText.text = string.Empty;
        m_searchID = 0;
        m_isSearchMode = false;

        m_nonSlotText.gameObject.SetActive(false);
    }

    //
    // OPEN
    //
    public void OpenDlg()
    {
        // Shows the panel and rebuilds the whole list from m_homeData.m_homeUserData.friend_data;
        // a null array gives an empty list with the empty-list message.
        GetComponent<Image>().enabled = true;
        m_friendDlg.SetActive(true);
	    m_friendActDlg.SetActive(false);
	    int		cnt;

	    for(cnt = 0;cnt < m_friendListParent.transform.childCount;cnt++)
	    {
		    GameObject.Destroy(m_friendListParent.GetChild(cnt));
	    }

	    m_friendListParent.transform.localPosition = Vector3.zero;

	    // フレンドスロット設定
	    int			entryCnt = 0;
        int         listStateCnt = 0;
	    if(m_homeData.m_homeUserData.friend_data != null)
	    {
		    int			num;

		    for(num = 0;num < m_homeData.m_homeUserData.friend_data.Length;num++)
		    {
			    GameObject	slotObj;

			    // Each slot needs Init before SetData, because SetData reads the level through
			    // this manager; SetUnitData then relies on the data SetData stored.
			    slotObj = GameObject.Instantiate(m_friendSlotPrefab);

			    slotObj.GetComponent<HomeFriendSlotPrefab>().Init(this);
			    slotObj.GetComponent<HomeFriendSlotPrefab>().SetData(m_homeData.m_homeUserData.friend_data[num]);
			    slotObj.GetComponent<HomeFriendSlotPrefab>().SetUnitData();
                slotObj.SetActive((slotObj.GetComponent<HomeFriendSlotPrefab>().GetConnection() == m_listState));
                slotObj.SetParent(m_friendListParent,false);
				// Incoming requests are counted over every entry, not only the visible tab, so the
				// entry tab appears whenever at least one request exists.
				if(m_homeData.m_homeUserData.friend_data[num].connection == GlobalData.FRIEND_CONNECTION_TYPE.ENTRY)
				{
					entryCnt++;
				}

                // Counts the slots shown in the current tab; a count of zero switches on the
                // empty-list text.
                if(m_homeData.m_homeUserData.friend_data[num].connection == m_listState)
                {
                    listStateCnt++;
                }
                
		    }
	    }

		m_entryTabObj.SetActive(entryCnt > 0);
        // Lets HomeMain refresh its new-request marker after the list changes.
        m_homeMain.SetNewFriendEntryObjActive();
        m_nonSlotText.gameObject.SetActive(listStateCnt == 0);
        // Always shows the friend-list message, whatever tab m_listState names.
        m_nonSlotText.text = NON_SLOT_STRIG[1];

        // Icon, parts and title sprites load as coroutines, so slots may first appear without
        // them; each slot's Update fills in its title image once the sprite is available.
        StartCoroutine(GlobalData.UpdateUnitIconSprite());
	    StartCoroutine(GlobalData.LoadOnlyUnitIconPartsSprite());
	    StartCoroutine(GlobalData.LoadDegreeSpriteIcon());
        ListBtnImageChange(m_listState);
    }

    //
    // CLOSE
    //
    public void CloseDlg()
    {
        // Resets to the friend tab so the next OpenDlg starts there, clears the list, hides every
        // dialog and asks HomeMain to refresh the user status.
        GetComponent<Image>().enabled = false;
        m_listState = GlobalData.FRIEND_CONNECTION_TYPE.FRIEND;
        m_actDlgState = ACT_DLG_STATE.FRIEND;

        int cnt;

        for (cnt = 0; cnt < m_friendListParent.transform.childCount; cnt++)
        {
            GameObject.Destroy(m_friendListParent.GetChild(cnt));
        }

        m_friendListParent.transform.localPosition = Vector3.zero;

        m_homeMain.SetNewFriendEntryObjActive();
        m_friendDlg.SetActive(false);
        m_friendActDlg.SetActive(false);
        m_friendResultDlg.SetActive(false);

        m_keyboard = null;

        m_homeMain.UserStatusUpdate();
	}

    /// <summary>
    /// Switches the visible tab by toggling existing slots instead of rebuilding them. The
    /// exception is after a search, where OpenDlg first restores the full list using the new state.
    /// </summary>
    public void ChangeListState(GlobalData.FRIEND_CONNECTION_TYPE state)
    {
		m_listState = state;
        if(m_isSearchMode)
        {
            OpenDlg();
            m_isSearchMode = false;
        }

        int listStateCnt = 0;
        for (int i = 0; i < m_friendListParent.transform.childCount; i++)
        {
            m_friendListParent.GetChild(i).SetActive(m_friendListParent.GetChild(i).GetComponent<HomeFriendSlotPrefab>().GetConnection() == m_listState);
            if (m_friendListParent.GetChild(i).GetComponent<HomeFriendSlotPrefab>().GetConnection() == m_listState)
            {
                listStateCnt++;
            }
        }

        ListBtnImageChange(state);

        m_nonSlotText.gameObject.SetActive(listStateCnt == 0);
        // The message is picked by the state's integer value, so a value of 0 shows the empty
        // string.
        m_nonSlotText.text = NON_SLOT_STRIG[(int)state];
        // Scrolls back to the top, since 1 is the top end of a vertical ScrollRect.
        m_scrollRect.verticalNormalizedPosition = 1;
        
    }

	/// <summary>
	/// Delegates to GlobalData so that slots show the level derived from experience.
	/// </summary>
	public uint GetFriendLv(uint exp)
	{
		return GlobalData.GetUserLv(exp);
	}

    public Sprite GetCardIcon(uint cardId)
    {
        return null;
    }

    public Sprite GetCardFrameIcon(byte rare)
    {
        return null;
    }

    //
    // 個別ボタンが押された
    //
    public void ClickSurpriseBtn(GlobalData.FriendData data)
    {
        // Maps the slot's connection to the matching confirmation action. For NONE or any other
        // value, m_actDlgState keeps its previous value when the dialog opens.
        m_selectFriendData = data;


        switch (data.connection)
        {
            case GlobalData.FRIEND_CONNECTION_TYPE.FRIEND:
                m_actDlgState = ACT_DLG_STATE.FRIEND;
                break;
            case GlobalData.FRIEND_CONNECTION_TYPE.ENTRY:
                m_actDlgState = ACT_DLG_STATE.ENTRY;
                break;
            case GlobalData.FRIEND_CONNECTION_TYPE.REQUEST:
                m_actDlgState = ACT_DLG_STATE.REQUEST;
                break;
            case GlobalData.FRIEND_CONNECTION_TYPE.NONE:
                break;
            default:
                break;
        }

        OpenActDlg();
    }

    //
    // 戦友から解除ボタンが押された
    //
    public void ClickAct1Btn(GlobalData.FriendData data)
    {
        // Removing an accepted friend asks for confirmation first; any other connection is set to
        // NONE at once, without a dialog.
        m_selectFriendData = data;

        switch(data.connection)
        {
            case GlobalData.FRIEND_CONNECTION_TYPE.FRIEND:
                m_actDlgState = ACT_DLG_STATE.FRIEND;
                OpenActDlg();
                break;

            default:
                StartCoroutine(SendPlayerConnection(m_selectFriendData.user_id,GlobalData.FRIEND_CONNECTION_TYPE.NONE));
                break;
        }

    }

	//
	// 戦友申請を承認ボタンが押された
	//
	public void ClickAct2Btn(GlobalData.FriendData data)
    {
        // Only incoming requests can be approved, and other connections are ignored. Approval is
        // refused before the dialog opens if the user already has FRIEND_MAX accepted friends.
        m_selectFriendData = data;

		switch(data.connection)
		{

			case GlobalData.FRIEND_CONNECTION_TYPE.ENTRY:
                {
                    int friendCount = 0;
                    for (int i = 0; i < m_homeData.m_homeUserData.friend_data.Length; i++)
                    {
                        if (m_homeData.m_homeUserData.friend_data[i].connection == GlobalData.FRIEND_CONNECTION_TYPE.FRIEND)
                        {
                            friendCount++;
                        }
                    }

                    if (friendCount >= FriendMng.FRIEND_MAX)
                    {
                        m_resultDlgState = RESULT_DLG_STATE.FRIEND_OVER_MYSELF;
                        OpenResultDlg("自身の戦友数が上限に達しています。");
                    }
                    else
                    {
                        m_actDlgState = ACT_DLG_STATE.ENTRY;
                        OpenActDlg();
                    }
                }
				break;

			default:
				break;
		}

    }

    /// <summary>
    /// 検索ボタンが押された
    /// </summary>
    public void ClickSearchBtn()
    {
        // Opens the search dialog with an empty ID. The run button stays disabled until
        // StartEnterSearchID or the keyboard supplies a valid ID.
        m_friendSearchText.text = string.Empty;
        m_searchID = 0;

        m_friendSeachDlg.SetActive(true);
        m_friendSearchRunBtn.interactable = false;
    }

    /// <summary>
    /// アクションダイアログを開く
    /// </summary>
    public void OpenActDlg()
    {
        // The text is cleared first, so a state with no case shows an empty dialog rather than a
        // stale message.
        m_friendActDlg.SetActive(true);

        m_actDlgText.text = string.Empty;

        switch(m_actDlgState)
        {
            
            case ACT_DLG_STATE.FRIEND:
                m_actDlgText.text = m_selectFriendData.user_name + "さんを\n戦友から解除します。";
                break;
            case ACT_DLG_STATE.ENTRY:
                m_actDlgText.text = m_selectFriendData.user_name + "さんからの\n戦友の申請を承認します。";
                break;
            case ACT_DLG_STATE.REQUEST:
                m_actDlgText.text = m_selectFriendData.user_name + "さんへの\n戦友の申請を取り消します。";
                break;
            case ACT_DLG_STATE.SEARCH:
                m_actDlgText.text = m_selectFriendData.user_name + "さんに\n戦友の申請を送ります。";
                break;
            default:
                break;
            
        }
    }

    /// <summary>
    /// アクションダイアログのアクションボタンが押された
    /// </summary>
    public void ClickActDlgBtn()
    {
        // Every confirmed action logs an event with the friend's name and ID and then sends a new
        // connection. Removal and withdrawal send NONE, approval sends FRIEND, and a search result
        // sends REQUEST.
        Dictionary<string, object> logParam;

        switch (m_actDlgState)
        {
            case ACT_DLG_STATE.FRIEND:
            case ACT_DLG_STATE.REQUEST:
                {
                    string eventName = m_actDlgState == ACT_DLG_STATE.FRIEND ? "CancelFriend" : "CancelFriendRequest";
                    logParam = new Dictionary<string, object>();
                    logParam.Add("FriendName", m_selectFriendData.user_name);
                    logParam.Add("FriendId", m_selectFriendData.user_id);
                    EventLog.Log(eventName, logParam);
                }
                StartCoroutine(SendPlayerConnection(m_selectFriendData.user_id, GlobalData.FRIEND_CONNECTION_TYPE.NONE));
                break;
            case ACT_DLG_STATE.ENTRY:
                logParam = new Dictionary<string, object>();
                logParam.Add("FriendName", m_selectFriendData.user_name);
                logParam.Add("FriendId", m_selectFriendData.user_id);
                EventLog.Log("AcceptIncomingFriendRequest", logParam);
                StartCoroutine(SendPlayerConnection(m_selectFriendData.user_id,GlobalData.FRIEND_CONNECTION_TYPE.FRIEND));
                break;
            case ACT_DLG_STATE.SEARCH:
                logParam = new Dictionary<string, object>();
                logParam.Add("FriendName", m_selectFriendData.user_name);
                logParam.Add("FriendId", m_selectFriendData.user_id);
                EventLog.Log("FriendRequest", logParam);
                StartCoroutine(SendPlayerConnection(m_selectFriendData.user_id,GlobalData.FRIEND_CONNECTION_TYPE.REQUEST));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// アクションダイアログアクション取消ボタンが押された
    /// </summary>
    public void ClickActDlgCalsel()
    {
        // For an incoming request, the cancel button rejects it by sending NONE; in every other
        // state it only closes the dialog.
        if (m_actDlgState == ACT_DLG_STATE.ENTRY)
        {
            Dictionary<string, object> logParam = new Dictionary<string, object>();
            logParam.Add("FriendName", m_selectFriendData.user_name);
            logParam.Add("FriendId", m_selectFriendData.user_id);
            EventLog.Log("DenyIncomingFriendRequest", logParam);
            StartCoroutine(SendPlayerConnection(m_selectFriendData.user_id, GlobalData.FRIEND_CONNECTION_TYPE.NONE));
        }
        else
        {
            CloseActDlg();
        }
    }

    /// <summary>
    /// アクションダイアログを閉じる
    /// </summary>
    public void CloseActDlg()
    {
        m_friendActDlg.SetActive(false);
    }

	//
	// リザルトダイアログを開く
	//
	public void OpenResultDlg(string mes)
	{
		m_friendResultDlg.SetActive(true);

		m_friendResultErrMes.text = mes;
	}

	//
	// リザルトダイアログを閉じる
	//
	public void CloseResultDlg()
	{
		m_friendResultDlg.SetActive(false);
	}

    //
    // フレンド接続状態送信
    //
    public IEnumerator SendPlayerConnection(ulong id,GlobalData.FRIEND_CONNECTION_TYPE connection)
    {
        // The server call is created before m_selectFriendData is reset, so the request uses the
        // ID already captured in id.
        IEnumerator async = m_homeData.SendPlayerConnection(id, connection);

        m_selectFriendData = new GlobalData.FriendData();
        m_selectFriendData.user_id = 0;

        // Yielding the nested enumerator inside a Unity coroutine waits for it to finish; its last
        // yielded value is then available in async.Current.
        yield return async;

        // Only a FriendData reply replaces the placeholder whose user_id is 0.
        if (async.Current is GlobalData.FriendData)
        {
            m_selectFriendData = (GlobalData.FriendData)async.Current;
        }

        CloseActDlg();

        int     cnt;

        // Rebuilds the list from friend_data as it stands after the call, keeping the current
        // tab's visibility rule.
        for (cnt = 0; cnt < m_friendListParent.transform.childCount; cnt++)
        {
            GameObject.Destroy(m_friendListParent.GetChild(cnt));
        }

        m_friendListParent.transform.localPosition = Vector3.zero;

        // フレンドスロット設定
        int     entryCnt = 0;

        if (m_homeData.m_homeUserData.friend_data != null)
        {
            int     num;

            for (num = 0; num < m_homeData.m_homeUserData.friend_data.Length; num++)
            {
                GameObject  slotObj;

                slotObj = GameObject.Instantiate(m_friendSlotPrefab);

                slotObj.GetComponent<HomeFriendSlotPrefab>().Init(this);
                slotObj.GetComponent<HomeFriendSlotPrefab>().SetData(m_homeData.m_homeUserData.friend_data[num]);
                slotObj.GetComponent<HomeFriendSlotPrefab>().SetUnitData();
                slotObj.SetActive((slotObj.GetComponent<HomeFriendSlotPrefab>().GetConnection() == m_listState));
                slotObj.SetParent(m_friendListParent,false);

                if (m_homeData.m_homeUserData.friend_data[num].connection == GlobalData.FRIEND_CONNECTION_TYPE.ENTRY)
                {
                    entryCnt++;
                }
            }
        }

        m_entryTabObj.SetActive(entryCnt > 0);
        
        StartCoroutine(GlobalData.LoadOnlyUnitIconPartsSprite());
        StartCoroutine(GlobalData.LoadDegreeSpriteIcon());

        // The message follows the pending action. In ENTRY, the sent connection tells a rejection
        // (NONE) from an approval (FRIEND), and SEARCH shows no message.
        switch (m_actDlgState)
        {
            case ACT_DLG_STATE.FRIEND:
                yield return MessageDlg.ViewMessage("戦友から解除しました。");
                break;
            case ACT_DLG_STATE.ENTRY:
                if (connection == GlobalData.FRIEND_CONNECTION_TYPE.NONE)
                {
                    yield return MessageDlg.ViewMessage("戦友の申請を取り消しました。");
                }
                if (connection == GlobalData.FRIEND_CONNECTION_TYPE.FRIEND)
                {
                    yield return MessageDlg.ViewMessage("戦友の申請を承認しました。");
                }
                break;
            case ACT_DLG_STATE.REQUEST:
                yield return MessageDlg.ViewMessage("戦友の申請を取り消しました。");
                break;
            default:
                break;
        }

        // Tab highlighting is restored last, after any message has been shown.
        ListBtnImageChange(m_listState);
    }

    //
    // 指定IDのプレイヤー存在チェック（なかったらエラーを出す、あったらダイアログを開く)
    //
    public IEnumerator SearchPlayer(ulong id)
    {
        // The placeholder with user_id 0 stays if no FriendData comes back, which is how a missing
        // ID is detected below.
        IEnumerator async = m_homeData.SearchPlayer(id);
        m_selectFriendData = new GlobalData.FriendData();
        m_selectFriendData.user_id = 0;

        yield return async;

        if (async.Current is GlobalData.FriendData)
        {
            m_selectFriendData = (GlobalData.FriendData)async.Current;
        }

        if (m_selectFriendData.user_id == 0)
        {
            m_resultDlgState = RESULT_DLG_STATE.NO_USER;
            OpenResultDlg("存在しないIDです。");
            yield break;
        }
        else if (m_selectFriendData.connection == GlobalData.FRIEND_CONNECTION_TYPE.NONE)
        {
            // A user with no connection yet is the only result that can be requested. It is shown
            // as a single slot, and confirming sends REQUEST.
            m_actDlgState = ACT_DLG_STATE.SEARCH;
            OpenSerchSlot(m_selectFriendData);
        }
		else if(m_selectFriendData.connection == GlobalData.FRIEND_CONNECTION_TYPE.FRIEND)
		{
			m_resultDlgState = RESULT_DLG_STATE.ALREADY_FRIEND;
			OpenResultDlg("すでにフレンドです。");
			yield break;
		}
		else if(m_selectFriendData.connection == GlobalData.FRIEND_CONNECTION_TYPE.REQUEST)
		{
			m_resultDlgState = RESULT_DLG_STATE.ALREADY_REQUEST;
			OpenResultDlg("申請中のユーザーです。");
			yield break;
		}
		else if(m_selectFriendData.connection == GlobalData.FRIEND_CONNECTION_TYPE.ENTRY)
		{
			m_resultDlgState = RESULT_DLG_STATE.ALREADY_ENTRY;
			OpenResultDlg("承認待ちのユーザーです。");
			yield break;
		}
    }

    /// <summary>
    /// Opens the character information view for the selected user's unit.
    /// </summary>
    public void OpenCharInfoDlg()
    {
        CharInformationDlgManager.OpenCharInformationDlg(m_selectFriendData.unit, null, true);
    }
    //
    // 戦友IDを入力済み
    //
    public void StartEnterSearchID()
    {
        // Non-numeric or empty input leaves m_searchID at 0, which disables the run button.
        if (!ulong.TryParse(m_friendIdField.text, out m_searchID))
        {
            m_searchID = 0;
        }

        // Searching is allowed only for a non-zero ID that is not the player's own; typing your
        // own ID keeps the button disabled.
        m_friendSearchRunBtn.interactable = !(m_searchID == 0) & !(m_searchID == GlobalData.GetUserData().id);
    }

    /// <summary>
    /// 検索結果ダイアログの検索ボタンが押された
    /// </summary>
    public void ClickSearchRunBtn()
    {
        // Does nothing when no valid ID has been entered.
        if (m_searchID != 0)
        {
            StartCoroutine(SearchPlayer(m_searchID));
        }
    }

    /// <summary>
    /// サーチIDをきめてスロットを開く
    /// </summary>
    /// <param name="friendData">Friend data.</param>
    private void OpenSerchSlot(GlobalData.FriendData friendData)
    {
        // Replaces the list with one slot for the found user and enters search mode, so the next
        // tab click rebuilds the full list.
        for (int i = 0; i < m_friendListParent.transform.childCount; i++)
        {
            GameObject.Destroy(m_friendListParent.GetChild(i));
        }

        m_friendListParent.transform.localPosition = Vector3.zero;

        GameObject slotObj;

        slotObj = GameObject.Instantiate(m_friendSlotPrefab);

        slotObj.GetComponent<HomeFriendSlotPrefab>().Init(this);
        slotObj.GetComponent<HomeFriendSlotPrefab>().SetData(friendData);
        slotObj.GetComponent<HomeFriendSlotPrefab>().SetUnitData();
        slotObj.SetActive(true);
        slotObj.SetParent(m_friendListParent, false);

        m_isSearchMode = true;

        StartCoroutine(GlobalData.UpdateUnitIconSprite());
        StartCoroutine(GlobalData.LoadOnlyUnitIconPartsSprite());
        StartCoroutine(GlobalData.LoadDegreeSpriteIcon());

        // Passing NONE leaves no tab highlighted, unless some button is itself set to NONE.
        ListBtnImageChange(GlobalData.FRIEND_CONNECTION_TYPE.NONE);
        m_nonSlotText.gameObject.SetActive(false);
    }

    private void ListBtnImageChange(GlobalData.FRIEND_CONNECTION_TYPE state)
    {
        for (int i = 0; i < m_homeFriendListStateBtn.Length; i++)
        {
            // Only buttons whose m_listState equals state are shown as selected.
            m_homeFriendListStateBtn[i].SetImage(state == m_homeFriendListStateBtn[i].m_listState);
        }
    }
}
