/*
 * Loads and caches what the collection screen shows. LoadDataUpdate first makes sure GlobalData
 * exists and is loaded, then fetches the collection group from the server. It starts the degree,
 * member card icon, emblem and weapon icon loaders side by side and waits on a flag per loader;
 * the two unit-icon loaders start only after the emblems finish. GetEmblemSprite and GetCardIcon
 * search the resulting sprite arrays by id, while ReadScenario and GetMemberReward send a request
 * and then patch the cached group in place. A static instance lets the static sort reorder the
 * cached unit list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Effects;
using Battle.Script.Units;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class CollectionData : SceneDataBase
{
	public static uint SCENARIO_TYPE = 0u;

	public static uint SCENARIO_COUNTRY = 1u;

	public static uint SALBUM_COUNTRY = 1u;

	public static uint SALBUM_DIFFICULTY = 0u;

	/// <summary>
	/// Holds the last emblem sprite built by an emblem loader; GetPhoto and GetAlbum return it
	/// whatever id they are given.
	/// </summary>
	public Sprite m_testAlbum;

	/// <summary>
	/// Set by the first instance whose Start runs; later instances never replace it, and the static
	/// sort does nothing while it is null.
	/// </summary>
	public static CollectionData s_instance;

	public CollectionDataGroup m_collectionDataGroup;

	public Sprite[] AlbumThumbnail;

	public Sprite[] AlbumCG;

	public Sprite[] MemberCardWeapon;

	/// <summary>
	/// One entry per distinct card id found across all members, filled by LoadMemberCardSprite; an
	/// entry's sprite stays null when its face icon could not be loaded.
	/// </summary>
	public MemberCardSprite[] m_MemberCardSprite;

	/// <summary>
	/// Each of these load flags is cleared just before its loader starts and set when that loader
	/// completes; LoadDataUpdate polls them once per frame.
	/// </summary>
	public bool m_isLoadedMemberCardSprite;

	/// <summary>
	/// The size of its EM_EMBLEM_LIST, minus one, decides how many emblem slots are built.
	/// </summary>
	public CompetitionRecord m_CompetitionRecord;

	/// <summary>
	/// Slot i holds emblem id i + 1, so ids start at 1 and run without gaps.
	/// </summary>
	public EmblemSprite[] m_EmblemSprite;

	public bool m_isLoadedEmblemSprite;

	public bool m_isLoadedWeaponIconSprite;

	public bool m_icon_chara_created;

	public bool m_spine_icon_chara_created;

	public GlobalData.DegreeGada m_DegreeId;

	public Image m_userDegree;

	public bool m_isLoadedDegree;

	public static GlobalData.UnitData unit_data = new GlobalData.UnitData();

	public static List<GlobalData.UnitData> unit_list = new List<GlobalData.UnitData>();

	private void Start()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	/// <summary>
	/// Coroutine that ends only once every loader flag is set. If the error dialog asks to return
	/// after the collection request, it calls LoadStop and ends before any loader starts.
	/// </summary>
	public override IEnumerator LoadDataUpdate()
	{
		SetState(STATE.NONE);
		// With no GlobalData yet, one is created under this object, and the coroutine waits frame
		// by frame until it registers before loading the global data.
		if (!GlobalData.IsInstance())
		{
			GameObject globalData = new GameObject();
			globalData.AddComponent<GlobalData>();
			GameObjectEx.SetParent(globalData, base.transform.gameObject, worldPositionStays: false);
			while (!GlobalData.IsInstance())
			{
				yield return null;
			}
			yield return GlobalData.LoadGlobalData();
		}
		IEnumerator async = ServerData.GetCollectionData();
		yield return async;
		if (ErrorDialogManager.IsReturn())
		{
			LoadStop();
			yield break;
		}
		// A reply of another type leaves m_collectionDataGroup as it was (a default struct on
		// first load), so the member loader then finds no Member array and builds an empty sprite
		// array.
		if (async.Current is CollectionDataGroup)
		{
			CollectionDataGroup collection = (CollectionDataGroup)async.Current;
			m_collectionDataGroup = collection;
		}
		SetState(STATE.LOADING);
		// Runs as a plain coroutine; it clears m_isLoadedDegree on its first step, before this
		// line returns, and sets it at its end.
		StartCoroutine(LoadDegree());
		SetState(STATE.LOADING);
		m_isLoadedMemberCardSprite = false;
		// FromCoroutine runs the loader and the subscriber raises the flag when it completes;
		// AddTo disposes the subscription together with this GameObject.
		Observable.FromCoroutine(LoadMemberCardSprite).Subscribe(delegate
		{
			m_isLoadedMemberCardSprite = true;
		}).AddTo(base.gameObject);
		SetState(STATE.LOADING);
		m_isLoadedEmblemSprite = false;
		Observable.FromCoroutine(LoadStartEmblemSprite).Subscribe(delegate
		{
			m_isLoadedEmblemSprite = true;
		}).AddTo(base.gameObject);
		// Requests the weapon icon for each kind value 1 through 12 before the batch load of
		// weapon icons begins.
		for (int N = 1; N < 13; N++)
		{
			GlobalData.GetUnitCardWeaponIconSprite((WEAPON_KIND)N);
		}
		m_isLoadedWeaponIconSprite = false;
		Observable.FromCoroutine(GlobalData.LoadUnitWeaponIconSprite, false).Subscribe(delegate
		{
			m_isLoadedWeaponIconSprite = true;
		}).AddTo(base.gameObject);
		// The unit-icon loaders below must not start until the emblem load has completed.
		while (true)
		{
			if (!m_isLoadedEmblemSprite)
			{
				yield return null;
				continue;
			}
			break;
		}
		m_icon_chara_created = false;
		Observable.FromCoroutine(GlobalData.LoadUnitIconDataSprite, false).Subscribe(delegate
		{
			m_icon_chara_created = true;
		}).AddTo(base.gameObject);
		m_spine_icon_chara_created = false;
		Observable.FromCoroutine(GlobalData.LoadSpineUnitIconDataSprite, false).Subscribe(delegate
		{
			m_spine_icon_chara_created = true;
		}).AddTo(base.gameObject);
		// Each pass yields one frame on the first unset flag and re-checks from the top, so the
		// order of the checks does not change when the loop ends.
		while (true)
		{
			if (!m_isLoadedDegree)
			{
				yield return null;
				continue;
			}
			if (!m_isLoadedWeaponIconSprite)
			{
				yield return null;
				continue;
			}
			if (!m_isLoadedMemberCardSprite)
			{
				yield return null;
				continue;
			}
			if (!m_icon_chara_created)
			{
				yield return null;
				continue;
			}
			if (!m_spine_icon_chara_created)
			{
				yield return null;
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// Loads all emblems in one batch. A first ResourceManager reads only the em_emblem list, and a
	/// second loads every listed asset into a name-to-bytes map. Slots are then built for ids 1 to
	/// EM_EMBLEM_LIST.Count - 1, each looked up under "emblem" + id; e.g. a list of 5 gives 4
	/// slots, ids 1 to 4, keys emblem1 to emblem4. If the batch request is refused, the coroutine
	/// ends with no slots built, yet the subscriber still raises the loaded flag.
	/// </summary>
	private IEnumerator LoadStartEmblemSprite()
	{
		ResourceManager res = null;
		res = new ResourceManager();
		res.LoadListAsync("em_emblem", false);
		ResourceManager.ResourceList itemList = res.UpdatList();
		res.ReleaseResource();
		res.Finalization();
		res = null;
		res = new ResourceManager();
		if (!res.LoadResourceAllAsync("em_emblem", 0, itemList, true))
		{
			yield break;
		}
		while (res.IsLoading())
		{
			yield return null;
		}
		Dictionary<string, byte[]> bytes = res.UpdateAssetAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;
		int EmblemCount = m_CompetitionRecord.EM_EMBLEM_LIST.Count - 1;
		m_EmblemSprite = new EmblemSprite[EmblemCount];
		for (int i = 0; i < EmblemCount; i++)
		{
			m_EmblemSprite[i] = default(EmblemSprite);
			m_EmblemSprite[i].EmblemID = (uint)(i + 1);
			m_EmblemSprite[i].EmblemIcon = null;
			// An id missing from the map leaves that slot's icon null, which GetEmblemSprite then
			// returns for it.
			if (bytes.ContainsKey("emblem" + m_EmblemSprite[i].EmblemID))
			{
				// The 1x1 size is only a starting size; LoadImage resizes the texture to the
				// decoded image, and the sprite spans the whole texture with its pivot at the
				// bottom-left corner.
				Texture2D texture = new Texture2D(1, 1);
				texture.LoadImage(bytes["emblem" + m_EmblemSprite[i].EmblemID]);
				m_EmblemSprite[i].EmblemIcon = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
				m_testAlbum = m_EmblemSprite[i].EmblemIcon;
			}
		}
	}

	/// <summary>
	/// Collects each card id once across all members' card arrays, in first-seen order, then starts
	/// one LoadMemberCardSpriteSub per id; each writes only its own index of m_MemberCardSprite.
	/// </summary>
	private IEnumerator LoadMemberCardSprite()
	{
		List<uint> cardId = new List<uint>();
		if (m_collectionDataGroup.Member != null)
		{
			for (int i = 0; i < m_collectionDataGroup.Member.Length; i++)
			{
				for (int j = 0; j < m_collectionDataGroup.Member[i].card.Length; j++)
				{
					// A card held by two members is listed, and so loaded, only once.
					if (cardId.IndexOf(m_collectionDataGroup.Member[i].card[j].card_id) == -1)
					{
						cardId.Add(m_collectionDataGroup.Member[i].card[j].card_id);
					}
				}
			}
		}
		m_MemberCardSprite = new MemberCardSprite[cardId.Count];
		IEnumerator[] memberCardSpriteLoads = new IEnumerator[cardId.Count];
		for (int N = 0; N < cardId.Count; N++)
		{
			memberCardSpriteLoads[N] = LoadMemberCardSpriteSub(N, cardId[N]);
			StartCoroutine(memberCardSpriteLoads[N]);
		}
		// Polls the loaders through MoveNext, waiting a frame after each pass, until a pass finds
		// none reporting a further step; with no card ids it ends after a single frame.
		bool allLoaded = false;
		while (!allLoaded)
		{
			allLoaded = true;
			for (int n = 0; n < memberCardSpriteLoads.Length; n++)
			{
				if (memberCardSpriteLoads[n].MoveNext())
				{
					allLoaded = false;
					break;
				}
			}
			yield return null;
		}
		m_isLoadedMemberCardSprite = true;
	}

	/// <summary>
	/// Stores a placeholder entry with a null sprite first, so the id is already present for
	/// GetCardIcon before the image arrives. It then loads the faceicon asset named by the id
	/// padded to three digits, e.g. card 7 becomes "007". If the request is refused, the entry
	/// keeps its null sprite.
	/// </summary>
	private IEnumerator LoadMemberCardSpriteSub(int index, uint cardId)
	{
		ResourceManager res = new ResourceManager();
		MemberCardSprite value = default(MemberCardSprite);
		value.card_id = cardId;
		value.card = null;
		m_MemberCardSprite[index] = value;
		if (res != null)
		{
			res.ReleaseResource();
			res.Finalization();
			res = null;
		}
		res = new ResourceManager();
		if (!res.LoadResourceAsync("faceicon", value.card_id.ToString("D3")))
		{
			yield break;
		}
		while (res.IsLoading())
		{
			yield return null;
		}
		byte[] bytes = res.UpdateResource();
		// A null result leaves the placeholder entry unchanged.
		if (bytes != null)
		{
			Texture2D texture = new Texture2D(1, 1);
			texture.LoadImage(bytes);
			value.card = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
			m_MemberCardSprite[index] = value;
		}
		res.Finalization();
		res = null;
	}

	/// <summary>
	/// Fills the same slots as LoadStartEmblemSprite, but requests each emblem asset one at a time
	/// with a fresh ResourceManager, and sets m_isLoadedEmblemSprite itself when done.
	/// </summary>
	private IEnumerator LoadEmblemSprite()
	{
		ResourceManager res2 = new ResourceManager();
		int EmblemCount = m_CompetitionRecord.EM_EMBLEM_LIST.Count - 1;
		m_EmblemSprite = new EmblemSprite[EmblemCount];
		for (int N = 0; N < EmblemCount; N++)
		{
			m_EmblemSprite[N] = default(EmblemSprite);
			m_EmblemSprite[N].EmblemID = (uint)(N + 1);
			m_EmblemSprite[N].EmblemIcon = null;
			if (res2 != null)
			{
				res2.ReleaseResource();
				res2.Finalization();
				res2 = null;
			}
			res2 = new ResourceManager();
			if (!res2.LoadResourceAsync("em_emblem", "emblem" + m_EmblemSprite[N].EmblemID))
			{
				// A refused request moves on to the next id and leaves this slot's icon null.
				continue;
			}
			while (res2.IsLoading())
			{
				yield return null;
			}
			byte[] bytes = res2.UpdateResource();
			if (bytes != null)
			{
				Texture2D texture = new Texture2D(1, 1);
				texture.LoadImage(bytes);
				m_EmblemSprite[N].EmblemIcon = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
			}
			res2.Finalization();
			res2 = null;
			m_testAlbum = m_EmblemSprite[N].EmblemIcon;
		}
		m_isLoadedEmblemSprite = true;
	}

	/// <summary>
	/// Linear search by id; returns null before any emblems are loaded, for an unknown id, or for
	/// an id whose image was missing.
	/// </summary>
	public Sprite GetEmblemSprite(uint EmblemID)
	{
		if (m_EmblemSprite == null)
		{
			return null;
		}
		for (int N = 0; N < m_EmblemSprite.Length; N++)
		{
			if (m_EmblemSprite[N].EmblemID == EmblemID)
			{
				return m_EmblemSprite[N].EmblemIcon;
			}
		}
		return null;
	}

	/// <summary>
	/// Tells the server the scenario was read, then sets is_read = 1 on every cached entry with
	/// that id. When the reply is a ScenarioViewDataGroup, the cached ScenarioView array is first
	/// replaced by a one-element array holding it. The marking pass needs ScenarioView to be set,
	/// either by this reply or by the earlier collection load.
	/// </summary>
	public IEnumerator ReadScenario(ushort ScenarioViewId)
	{
		IEnumerator async = ServerData.ReadScenario(ScenarioViewId);
		yield return async;
		if (async.Current is ScenarioViewDataGroup)
		{
			m_collectionDataGroup.ScenarioView = new ScenarioViewDataGroup[] { (ScenarioViewDataGroup)async.Current };
		}
		for (int N = 0; N < m_collectionDataGroup.ScenarioView.Length; N++)
		{
			if (m_collectionDataGroup.ScenarioView[N].ScenarioView_data == null)
			{
				continue;
			}
			for (int n = 0; n < m_collectionDataGroup.ScenarioView[N].ScenarioView_data.Length; n++)
			{
				if (m_collectionDataGroup.ScenarioView[N].ScenarioView_data[n].ScenarioView_id == ScenarioViewId)
				{
					m_collectionDataGroup.ScenarioView[N].ScenarioView_data[n].is_read = 1;
				}
			}
		}
	}

	/// <summary>
	/// On an error return it calls LoadStop and leaves the cache unchanged; otherwise every member
	/// with that id gets is_reward = 1.
	/// </summary>
	public IEnumerator GetMemberReward(ushort MemberId)
	{
		IEnumerator async = ServerData.GetMemberReward(MemberId);
		yield return async;
		if (ErrorDialogManager.IsReturn())
		{
			LoadStop();
			yield break;
		}
		// 受け取り済みにする(スロットはこのデータから作り直される)
		for (int N = 0; N < m_collectionDataGroup.Member.Length; N++)
		{
			if (m_collectionDataGroup.Member[N].Member_id == MemberId)
			{
				m_collectionDataGroup.Member[N].is_reward = 1;
			}
		}
	}

	/// <summary>
	/// The id is not used; the result is whatever m_testAlbum holds, possibly null.
	/// </summary>
	public Sprite GetPhoto(ushort photoId)
	{
		return m_testAlbum;
	}

	/// <summary>
	/// As in GetPhoto, the id is not used.
	/// </summary>
	public Sprite GetAlbum(ushort AlbumId)
	{
		return m_testAlbum;
	}

	/// <summary>
	/// Matches on cardId % 1000, so ids that differ only above their last three digits share one
	/// icon; e.g. 2007 and 7 both find the entry for card 7, in line with the three-digit faceicon
	/// names used when loading.
	/// </summary>
	public Sprite GetCardIcon(uint cardId)
	{
		if (m_MemberCardSprite == null)
		{
			return null;
		}
		for (int N = 0; N < m_MemberCardSprite.Length; N++)
		{
			if (m_MemberCardSprite[N].card_id == cardId % 1000)
			{
				return m_MemberCardSprite[N].card;
			}
		}
		return null;
	}

	/// <summary>
	/// Sends the code and calls LoadStop on an error return; the coroutine yields no result of its
	/// own.
	/// </summary>
	public IEnumerator SendInheritingCode(ulong code)
	{
		IEnumerator async = ServerData.SendInheritingCode(code);
		yield return async;
		if (ErrorDialogManager.IsReturn())
		{
			LoadStop();
			yield break;
		}
	}

	/// <summary>
	/// Fetches the player's degree data. When the reply is a DegreeGada it is cached and
	/// GetDegreeImg is called for each of its indexes, then the degree icons are loaded.
	/// m_isLoadedDegree is set at the end even when the reply was of another type.
	/// </summary>
	public IEnumerator LoadDegree()
	{
		m_isLoadedDegree = false;
		GlobalData.UserData userdat = GlobalData.GetUserData();
		IEnumerator async = ServerData.GetDegreeId();
		yield return async;
		if (async.Current is GlobalData.DegreeGada)
		{
			GlobalData.DegreeGada degree = (GlobalData.DegreeGada)async.Current;
			m_DegreeId = degree;
			for (int i = 0; i < m_DegreeId.degreeIdx.Length; i++)
			{
				GlobalData.GetDegreeImg(m_DegreeId.degreeIdx[i]);
			}
		}
		yield return GlobalData.LoadDegreeSpriteIcon();
		m_isLoadedDegree = true;
	}

	/// <summary>
	/// Runs the VIP reward check on this object, so it stops if the object is disabled or
	/// destroyed.
	/// </summary>
	public void VipCheck()
	{
		StartCoroutine(GlobalData.VipLevelCheckSendReward());
	}

	/// <summary>
	/// Sorts the cached PictureBookUnitList in place by the chosen key; each comparer returns the
	/// difference of the two keys, and the descending branch swaps the operands. NEW sorts by
	/// data_id * 1000 + pcard_id, so data_id leads and pcard_id breaks ties while it stays under
	/// 1000; e.g. (2, 5) gives 2005 and sorts after (1, 999) at 1999. List.Sort is not stable, so
	/// units with equal keys may change order, and a state without a case leaves the list as it is.
	/// </summary>
	public static void PictureBookUnitListSort(CollectionUnitListSortFirterDlg.SORT_STATE state, bool isAscendingOrder)
	{
		if (!(s_instance == null))
		{
			switch (state)
			{
			case CollectionUnitListSortFirterDlg.SORT_STATE.NONE:
				if (isAscendingOrder)
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (int)(a.data_id - b.data_id));
				}
				else
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (int)(b.data_id - a.data_id));
				}
				break;
			case CollectionUnitListSortFirterDlg.SORT_STATE.NEW:
				if (isAscendingOrder)
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (int)(a.data_id * 1000 + a.pcard_id - b.data_id * 1000 - b.pcard_id));
				}
				else
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (int)(b.data_id * 1000 + b.pcard_id - a.data_id * 1000 - a.pcard_id));
				}
				break;
			case CollectionUnitListSortFirterDlg.SORT_STATE.RARITY:
				if (isAscendingOrder)
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => a.rare - b.rare);
				}
				else
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => b.rare - a.rare);
				}
				break;
			case CollectionUnitListSortFirterDlg.SORT_STATE.WEAPON_KIND:
				if (isAscendingOrder)
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (byte)a.weapon - (byte)b.weapon);
				}
				else
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (byte)b.weapon - (byte)a.weapon);
				}
				break;
			case CollectionUnitListSortFirterDlg.SORT_STATE.LIMIT_BREAK:
				if (isAscendingOrder)
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (int)(a.limit_break_lv - b.limit_break_lv));
				}
				else
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (int)(b.limit_break_lv - a.limit_break_lv));
				}
				break;
			case CollectionUnitListSortFirterDlg.SORT_STATE.ID:
				if (isAscendingOrder)
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (int)(a.card_id - b.card_id));
				}
				else
				{
					s_instance.m_collectionDataGroup.PictureBookUnitList.Sort((PictureBookUnit a, PictureBookUnit b) => (int)(b.card_id - a.card_id));
				}
				break;
			}
		}
	}

	public class PictureBookUnit
	{
		public uint data_id;

		public string stand_img;

		public TERRAIN terrain;

		public WEAPON_KIND weapon;

		public ATTACK attack_kind;

		public ATTACK_EFFECT_TYPE attack_effect;

		public RANGE_TYPE range_type;

		public byte otome_flg;

		public byte lock_flg;

		public ulong pcard_id;

		public uint card_id;

		public uint ori_card_id;

		public ushort company_id;

		public string name;

		public byte rare;

		public ulong exp;

		public ulong limit_break_lv;

		public ushort base_hp;

		public ushort base_atk;

		public ushort base_def;

		public ushort base_hit;

		public ushort base_avoid;

		public ushort base_luck;

		public ushort aks;

		public ushort critical;

		public ulong pitem_id0;

		public ulong pitem_id1;

		public ulong pitem_id2;

		public ulong pitem_id3;

		public ulong grow_id;

		public ushort evo_id;

		public ushort skill_id0;

		public ushort skill_id1;

		public ushort skill_id_sp;

		public ushort skill_lv0;

		public ushort skill_lv1;

		public ushort skill_lv_sp;

		public ushort passive_skill_id0;

		public ushort passive_skill_id1;

		public int price;

		public ushort possession_unit;

		/// <summary>
		/// Copies every field from copy2 into copy1 except data_id and possession_unit, which keep
		/// copy1's values; the instance the method is called on is not touched.
		/// </summary>
		public void Copy(PictureBookUnit copy1, PictureBookUnit copy2)
		{
			copy1.stand_img = copy2.stand_img;
			copy1.terrain = copy2.terrain;
			copy1.weapon = copy2.weapon;
			copy1.attack_kind = copy2.attack_kind;
			copy1.attack_effect = copy2.attack_effect;
			copy1.range_type = copy2.range_type;
			copy1.otome_flg = copy2.otome_flg;
			copy1.lock_flg = copy2.lock_flg;
			copy1.pcard_id = copy2.pcard_id;
			copy1.card_id = copy2.card_id;
			copy1.ori_card_id = copy2.ori_card_id;
			copy1.company_id = copy2.company_id;
			copy1.name = copy2.name;
			copy1.rare = copy2.rare;
			copy1.exp = copy2.exp;
			copy1.limit_break_lv = copy2.limit_break_lv;
			copy1.base_hp = copy2.base_hp;
			copy1.base_atk = copy2.base_atk;
			copy1.base_def = copy2.base_def;
			copy1.base_hit = copy2.base_hit;
			copy1.base_avoid = copy2.base_avoid;
			copy1.base_luck = copy2.base_luck;
			copy1.aks = copy2.aks;
			copy1.critical = copy2.critical;
			copy1.pitem_id0 = copy2.pitem_id0;
			copy1.pitem_id1 = copy2.pitem_id1;
			copy1.pitem_id2 = copy2.pitem_id2;
			copy1.pitem_id3 = copy2.pitem_id3;
			copy1.grow_id = copy2.grow_id;
			copy1.evo_id = copy2.evo_id;
			copy1.skill_id0 = copy2.skill_id0;
			copy1.skill_id1 = copy2.skill_id1;
			copy1.skill_id_sp = copy2.skill_id_sp;
			copy1.skill_lv0 = copy2.skill_lv0;
			copy1.skill_lv1 = copy2.skill_lv1;
			copy1.skill_lv_sp = copy2.skill_lv_sp;
			copy1.passive_skill_id0 = copy2.passive_skill_id0;
			copy1.passive_skill_id1 = copy2.passive_skill_id1;
			copy1.price = copy2.price;
		}
	}

	public struct Album
	{
		public ushort company_id;

		public uint album_id;

		public ushort difficulty;

		public AlbumMap[] map_data;

		public ushort complete_bonus;

		public uint complete_effect;

		public string effect_detail;
	}

	public struct AlbumCompanyData
	{
		public ushort company_id;

		public string name;

		public AlbumData[] Album;
	}

	public struct AlbumData
	{
		public ushort album_id;

		public ServerData.MAP_DIFFICULTY difficulty;

		public AlbumMapData[] map_data;

		public string album_effect;

		public byte is_collect;
	}

	public struct AlbumList
	{
		public Album[] Album;

		public uint AlbumAllCount;

		public uint AlbumAllClearCount;

		public uint AlbumNormalCount;

		public uint AlbumNormalClearCount;

		public uint AlbumHardCount;

		public uint AlbumHardClearCount;
	}

	public struct AlbumMap
	{
		public ushort clear;
	}

	public struct AlbumMapData
	{
		public byte clear;
	}

	public enum COLLECTION_COUNTRY
	{
		Japan = 1,
		America = 2,
		Germany = 3
	}

	public enum COLLECTION_DIFFICULTY
	{
		NORMAL = 0,
		HARD = 1,
		ALL = 2
	}

	/// <summary>
	/// A value type, so assigning it copies it; changes still reach the cache through its arrays
	/// and list, which are shared references.
	/// </summary>
	public struct CollectionDataGroup
	{
		public PhotoCompanyData[] photo_company;

		public MemberData[] Member;

		public ScenarioViewDataGroup[] ScenarioView;

		public ReminiscenceDataGroup[] reminiscence;

		public List<PictureBookUnit> PictureBookUnitList;

		public int ticket_in_use;

		public byte day_of_the_week_count;

		public ushort stamina;
	}

	public struct EmblemSprite
	{
		public uint EmblemID;

		public Sprite EmblemIcon;
	}

	public struct MemberCardData
	{
		public byte collect;

		public uint card_id;

		public uint weapon;

		public string card_name;
	}

	public struct MemberCardSprite
	{
		public uint card_id;

		public Sprite card;
	}

	public struct MemberData
	{
		public ushort Member_id;

		public string Member_name;

		public ushort reward_item_id;

		public ushort reward_item_num;

		public string information;

		public byte is_collect;

		public byte is_reward;

		public MemberCardData[] card;
	}

	public struct PhotoCompanyData
	{
		public ushort company_id;

		public string name;

		public PhotoData[] photo;
	}

	public struct PhotoData
	{
		public ushort photo_id;

		public ServerData.MAP_DIFFICULTY difficulty;

		public PhotoMapData[] map_data;

		public string photo_effect;

		public byte is_collect;
	}

	public struct PhotoMapData
	{
		public byte clear;
	}

	public enum REMINISCENCE_TYPE
	{
		STORY = 1,
		CHARACTER = 2,
		EVENT = 3
	}

	public struct ReminiscenceData
	{
		public ushort reminiscence_id;

		public string name;

		public string label;

		public byte is_open;

		public byte is_read;
	}

	public struct ReminiscenceDataGroup
	{
		public string name;

		public ReminiscenceData[] reminiscence_data;

		public string stand_char;

		public REMINISCENCE_TYPE reminiscence_type;

		public uint card_id;

		public ushort company_id;
	}

	public enum SCENARIOVIEW_TYPE
	{
		STORY = 0,
		EVENT = 1,
		CHARACTER = 2
	}

	public struct ScenarioData
	{
		public ushort company_id;

		public uint map_id;

		public string scenario_name;

		public string scenario_name2;

		public ushort is_open;
	}

	public struct ScenarioList
	{
		public ScenarioData[] ScenarioData;
	}

	public struct ScenarioViewData
	{
		public ushort ScenarioView_id;

		public ushort ScenarioView_type;

		public uint card_id;

		public ushort country_id;

		public ushort love;

		public string title;

		public string label;

		public byte is_open;

		public byte is_read;
	}

	public struct ScenarioViewDataGroup
	{
		public string name;

		public string stand_char;

		public ScenarioViewData[] ScenarioView_data;
	}
}
