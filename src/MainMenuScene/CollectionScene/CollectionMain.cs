/*
 * Drives the collection screen as a state machine on top of BaseMain: Active sets Init, Init hides
 * everything and moves to LoadWait, and LoadWait runs every frame until CollectionData reports it
 * is finished. After loading, the menu or a page is shown by hiding all pages and enabling one,
 * with null passed as the state method, so further changes come only from button handlers. When
 * the static LoadInAlbum is set, the finished load opens the album instead of the menu and clears
 * the flag, so this happens once.
 */
using UnityEngine;

/// <summary>
/// コレクション画面のメイン
/// メニューから各画面(アイテム、グループ、ソウルスチール、回想、シナリオ、アルバム、図鑑、戦歴、設定)を開く
/// </summary>
public class CollectionMain : BaseMain
{
	protected enum STATE
	{
		NONE,
		INIT,
		LOAD_WAIT,
		MENU,
		ITEM,
		GROUP,
		SOUL_STEEL,
		REMINISCENCE,
		SCENARIO_VIEW,
		ALBUM,
		PICTURE_BOOK,
		MILITARY_HISTORY,
		CONFIG,
	}

	// 戦闘結果でアルバムが解放された時、アルバムを開いた状態で始める
	public static bool LoadInAlbum = false;

	public CollectionData m_collectionData;

	[SerializeField]
	GameObject m_menuUI;
	[SerializeField]
	CollectionItemListMng m_itemListMng;
	[SerializeField]
	CollectionGroupMng m_groupMng;
	[SerializeField]
	CollectionSoulSteelMng m_soulSteelMng;
	[SerializeField]
	CollectionReminiscenceMng m_reminiscenceMng;
	[SerializeField]
	CollectionScenarioViewMng m_scenarioViewMng;
	[SerializeField]
	CollectionAlbumMng m_albumMng;
	[SerializeField]
	CollectionPictureBookMng m_pictureBookMng;
	[SerializeField]
	MilitaryHistory m_militaryHistory;
	[SerializeField]
	CollectionConfigMng m_configMng;

	/// <summary>
	/// Maps a stored byte state to its STATE name.
	/// </summary>
	protected override string GetStateName(byte state)
	{
		return ((STATE)state).ToString();
	}

	void Update()
	{
		// Update only calls GetUpdater when it is not null; the menu and page states pass null to
		// SetState.
		if (GetUpdater != null) {
			GetUpdater();
		}
	}

	/// <summary>
	/// 処理開始
	/// </summary>
	public override void Active()
	{
		SetState(Init, (byte)STATE.INIT);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Init()
	{
		CloseAll();
		m_menuUI.SetActive(false);
		SetState(LoadWait, (byte)STATE.LOAD_WAIT);
	}

	/// <summary>
	/// データロード待ち
	/// </summary>
	void LoadWait()
	{
		// A null CollectionData counts as not yet loaded.
		if (m_collectionData == null || !m_collectionData.IsFinish()) {
			return;
		}
		if (LoadInAlbum) {
			LoadInAlbum = false;
			ClickAlbumBtn();
		} else {
			OpenMenu();
		}
	}

	public void ClickItemBtn()
	{
		// OpenPage runs first, so the page is active before its Init and OpenUI are called.
		OpenPage(m_itemListMng.gameObject, STATE.ITEM);
		m_itemListMng.Init();
		m_itemListMng.OpenUI();
	}

	public void ClickGroupBtn()
	{
		OpenPage(m_groupMng.gameObject, STATE.GROUP);
		m_groupMng.Init();
		m_groupMng.OpenUI();
	}

	public void ClickSoulSteelBtn()
	{
		OpenPage(m_soulSteelMng.gameObject, STATE.SOUL_STEEL);
		m_soulSteelMng.Init();
		m_soulSteelMng.OpenUI();
	}

	public void ClickReminiscenceBtn()
	{
		OpenPage(m_reminiscenceMng.gameObject, STATE.REMINISCENCE);
		m_reminiscenceMng.Init();
		// These pages also load their data between Init and OpenUI.
		m_reminiscenceMng.SetData();
		m_reminiscenceMng.OpenUI();
	}

	public void ClickScenarioViewBtn()
	{
		OpenPage(m_scenarioViewMng.gameObject, STATE.SCENARIO_VIEW);
		m_scenarioViewMng.Init();
		m_scenarioViewMng.SetData();
		m_scenarioViewMng.OpenUI();
	}

	public void ClickAlbumBtn()
	{
		OpenPage(m_albumMng.gameObject, STATE.ALBUM);
		m_albumMng.Init();
		m_albumMng.SetData();
		m_albumMng.OpenUI();
	}

	public void ClickPictureBookBtn()
	{
		OpenPage(m_pictureBookMng.gameObject, STATE.PICTURE_BOOK);
		m_pictureBookMng.OpenUI();
	}

	public void ClickMilitaryHistoryBtn()
	{
		OpenPage(m_militaryHistory.gameObject, STATE.MILITARY_HISTORY);
		m_militaryHistory.OpenMilitaryHistoryMenu();
	}

	public void ClickConfigBtn()
	{
		OpenPage(m_configMng.gameObject, STATE.CONFIG);
		m_configMng.Init();
		m_configMng.OpenConfigMenu();
	}

	/// <summary>
	/// 戻るボタン、画面の中で戻れなければメニューへ、メニューならホームへ
	/// </summary>
	public void ClickReturnBtn()
	{
		// In MENU the button leaves for HOME. The reminiscence, scenario and album pages return to
		// the menu only when their IsReturn is true. Item, soul steel and config close their UI
		// first, while group, picture book and military history go straight back. Any other state,
		// such as INIT or LOAD_WAIT, ignores the button.
		switch ((STATE)GetState()) {
		case STATE.MENU:
			SceneManager.SetScene(SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING);
			return;
		case STATE.REMINISCENCE:
			if (!m_reminiscenceMng.IsReturn()) {
				return;
			}
			break;
		case STATE.SCENARIO_VIEW:
			if (!m_scenarioViewMng.IsReturn()) {
				return;
			}
			break;
		case STATE.ALBUM:
			if (!m_albumMng.IsReturn()) {
				return;
			}
			break;
		case STATE.ITEM:
			m_itemListMng.CloseUI();
			break;
		case STATE.SOUL_STEEL:
			m_soulSteelMng.CloseUI();
			break;
		case STATE.CONFIG:
			m_configMng.CloseConfigMenu();
			break;
		case STATE.GROUP:
		case STATE.PICTURE_BOOK:
		case STATE.MILITARY_HISTORY:
			break;
		default:
			return;
		}
		OpenMenu();
	}

	//--------------------

	private void OpenMenu()
	{
		CloseAll();
		m_menuUI.SetActive(true);
		// メニュー、各画面はボタン待ちなので更新処理なし
		SetState(null, (byte)STATE.MENU);
	}

	private void OpenPage(GameObject page, STATE state)
	{
		CloseAll();
		m_menuUI.SetActive(false);
		page.SetActive(true);
		SetState(null, (byte)state);
	}

	/// <summary>
	/// Hides every page but leaves the menu UI to the caller.
	/// </summary>
	private void CloseAll()
	{
		m_itemListMng.gameObject.SetActive(false);
		m_groupMng.gameObject.SetActive(false);
		m_soulSteelMng.gameObject.SetActive(false);
		m_reminiscenceMng.gameObject.SetActive(false);
		m_scenarioViewMng.gameObject.SetActive(false);
		m_albumMng.gameObject.SetActive(false);
		m_pictureBookMng.gameObject.SetActive(false);
		m_militaryHistory.gameObject.SetActive(false);
		m_configMng.gameObject.SetActive(false);
	}
}
