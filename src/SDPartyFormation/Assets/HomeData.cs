/*
 * Loads and holds the home scene's data. LoadDataUpdate first creates the global data object if
 * none exists, waits for its global load and icon preloads, then fetches the home payload from the
 * server, stores its presents and growth tables, and starts the rank-badge and emblem-sprite
 * loads, which report completion through m_isLoadedDegree and m_isLoadedEmblemSprite. The other
 * coroutines each wrap one server request (player search, friend connection, missions, mission
 * reward, present receipt, login bonus), yield on it and call LoadStop if an error dialog
 * returned; otherwise they merge the reply into m_homeUserData or GlobalData.
 * GetMissionData(ulong) and GetEmblemSprite read the cached arrays synchronously.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Battle.Script.Skills;

public class HomeData : SceneDataBase
{
	/// <summary>
	/// Home screen UI; after present, mission or login-bonus changes the coroutines below call
	/// SetNewPresentObjActive and UserStatusUpdate on it.
	/// </summary>
	public HomeMain				m_homeMain;
	/// <summary>
	/// Home payload from the server; later coroutines replace its mission, friend_data and
	/// login_bonus arrays.
	/// </summary>
	public ServerData.HomeDataGroup m_homeUserData;
	/// <summary>
	/// Its EM_EMBLEM_LIST count, minus one, sizes the emblem sprite array.
	/// </summary>
	public HomeCompetitionRecord m_CompetitionRecord;
	/// <summary>
	/// Filled by LoadDegree from the server's degree reply; each degreeIdx entry is passed to
	/// GlobalData.GetDegreeImg.
	/// </summary>
	public GlobalData.DegreeGada m_DegreeId;
	public Image m_userDegree;
	/// <summary>
	/// Set false at the start of LoadDegree and true only after LoadDegreeSpriteIcon has been
	/// awaited.
	/// </summary>
	public bool m_isLoadedDegree; //Loadが終了したかどうか

	/// <summary>
	/// Index ii holds emblem ID ii+1; EmblemIcon stays null when no image was found for that ID.
	/// </summary>
	public EmblemSprite[] m_EmblemSprite;
	/// <summary>
	/// Cleared in LoadDataUpdate before the emblem load starts and set true when that coroutine
	/// completes.
	/// </summary>
	public bool m_isLoadedEmblemSprite; //Loadが終了したかどうか


	/// <summary>
	/// ログインボーナス受け取りのレスポンス.
	/// </summary>
	public struct LoginAddBonusData
	{
		public uint		 money;		// 所持金
		public uint		 money_bonus;		// 所持ボーナス資金
		public ServerData.LoginBonus[]	login_bonus;		// ログインボーナス配列
		public GlobalData.PresentData[]	present_data;		// プレゼント配列
	}

	/// <summary>
	/// Mission reward reply; exp and oil go to GlobalData and mission replaces the cached list.
	/// </summary>
	public struct MissionReplyData
	{
		public ulong	      exp;		// 取得経験値
		public uint	      oil;		// 取得原油
		public ServerData.MissionStatusData[] mission;		// ミッション配列
		public GlobalData.PresentData[]	present_data;		// プレゼント配列
	}

	/// <summary>
	/// Present receipt reply; SendPresentReceive applies each non-null array to GlobalData entry by
	/// entry.
	/// </summary>
	public struct PresentReceiveDataGroup
	{
		public uint		money_bonus;		// 所持ボーナス資金
		public uint		gold;		// 金
		public uint		iron;		// 鉄
		public GlobalData.UnitData[]	unit_data;		// ユニットデータ
		public GlobalData.ItemData[]	item_data;		// アイテムデータ
		public GlobalData.UnitGrowTable[]	unit_grow_table;		// ユニット成長データ
		public GlobalData.UnitEvolutionTable[]	unit_evo_table;		// ユニット進化データ
		public ActiveSkillData[]   skill_data;         // 確定スキルデータ
		public GlobalData.CostumePossesionData[] costume_possesion;         // コスチューム取得データ
		public ulong[]	receive_present_id;		// 受け取り済みプレゼントID
		public int[]	degree_id;		// 受け取った階級バッジ
	}

	/// <summary>
	/// エンブレムIDとアイコン.
	/// </summary>
	public struct EmblemSprite
	{
		public uint EmblemID;
		public Sprite    EmblemIcon;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// LoadDataUpdate this instance.
	/// </summary>
	public override IEnumerator LoadDataUpdate()
	{
		SetState(STATE.NONE);

		// グローバルデータ取得用オブジェクトを作成する.
		if(!GlobalData.IsInstance())
		{
			// Only reached when no GlobalData instance exists, so the global load and all icon
			// preloads in this block run only then.
			GameObject	obj = new GameObject();
			obj.AddComponent<GlobalData>();
			GameObjectEx.SetParent(obj, transform.gameObject, false);

			// GlobalDataの初期化完了を待つ.
			while(!GlobalData.IsInstance() )
			{
				// Polls once per frame until the new component reports an instance.
				yield return null;
			}

			// グローバルデータの取得を待つ.
			yield return GlobalData.LoadGlobalData();

			// A player ID of 0 skips every preload below.
			if(GlobalData.playerId != 0)
			{
				// 編成効果のデータ取得.
				GlobalData.FormationEffectData[]	data = GlobalData.GetFormationEffectDataArray();
				if(data != null && data.Length > 0)
				{
					GlobalData.GetUnitIconFrameSprite(1);
					for(int i=0; i<data.Length; i++)
					{
						for(int j=0; j<data[i].card_id.Length; j++)
						{
							// Only positive card IDs are requested; these icon requests come
							// before the UpdateUnitIconSprite wait below.
							if(data[i].card_id[j] > 0)
							{
								GlobalData.GetUnitIconSprite(data[i].card_id[j], 1, 0, 0);
							}
						}
					}
				}
				// SDキャラモデルを編成しているデータ分すべて取得;
				yield return GlobalData.UpdateSDModel();
				// ユニットアイコンを全て取得.
				yield return GlobalData.UpdateUnitIconSprite();
				// ユニットのアタッチメントパーツアイコンを全て取得.
				yield return GlobalData.UpdateUnitIconPartsSprite();
				// アイテムを全て取得.
				yield return GlobalData.LoadEquipItemIcon();

				// ユーザーのホームに表示している派遣兵を取得する.
				GlobalData.UnitData	unit = GlobalData.GetUserHomeUnit();
				// スタンドキャラデータを取得.
				yield return GlobalData.LoadStandCharacterData(unit.stand_img);
				//アイコンを取得
				yield return GlobalData.LoadItemIcon();
				// 搭乗兵アイコンを全て取得.
				yield return GlobalData.UpdateUnitSlotSprite();
				// 搭乗兵パーツアイコンを全て取得.
				yield return GlobalData.UpdateUnitSlotPartsSprite();
			}
		}
		
		// ホーム情報取得.
		IEnumerator 	async = ServerData.GetHomeUserData();
		// After the server enumerator finishes, its Current holds the reply, which is checked by
		// type below.
		yield return async;
		if(ErrorDialogManager.IsReturn())
		{
			// 読み込みをストップする.
			LoadStop();
			// On error nothing below runs, so the badge and emblem loads are never started.
			yield break;
		}

		// ホーム取得結果を格納.
		if(async.Current is ServerData.HomeDataGroup)
		{
			m_homeUserData = (ServerData.HomeDataGroup)async.Current;

			// プレゼントがあるならユニットアイコンも取得する.
			if(m_homeUserData.present_data != null)
			{
				for(int i=0; i<m_homeUserData.present_data.Length; i++)
				{
					// プレゼントをグローバルデータに格納.
					GlobalData.UpdatePresentData(m_homeUserData.present_data[i]);
					// プレゼントがユニットならアイコンを取得.
					if(m_homeUserData.present_data[i].type == GlobalData.PRESENT_TYPE.UNIT)
					{
						// Only UNIT presents get an icon request, keyed by the present's id and
						// rare; UpdateUnitIconSprite then waits for them.
						GlobalData.GetUnitIconSprite(m_homeUserData.present_data[i].id, m_homeUserData.present_data[i].rare);
					}
				}
				// ユニット・アイテムアイコンを全て取得.
				yield return GlobalData.UpdateUnitIconSprite();
			}
			// 成長リストがあるならデータテーブルに格納.
			if(m_homeUserData.grow_table != null)
			{
				for(int i=0; i<m_homeUserData.grow_table.Length; i++)
				{
					// ユニット成長リストを更新.
					GlobalData.AddUnitGrowTable(m_homeUserData.grow_table[i]);
				}
			}
			// Runs only when the reply was a HomeDataGroup.
			m_homeMain.SetNewPresentObjActive();
		}

		//-----------------------------------------
		// 階級バッジ画像データ取得
		SetState(STATE.LOADING);
		// Runs as its own coroutine; LoadDataUpdate does not wait for it, so readiness must be
		// read from m_isLoadedDegree.
		StartCoroutine(LoadDegree());

		// エンブレムデータの取得
		SetState(STATE.LOADING);
		m_isLoadedEmblemSprite = false;
		// FromCoroutine emits once the coroutine ends, including an early yield break, so the flag
		// becomes true even when no sprites were built; AddTo disposes the subscription with this
		// GameObject.
		Observable.FromCoroutine(LoadStartEmblemSprite)
				.Subscribe( _ =>
				{
					// Load完了
					m_isLoadedEmblemSprite = true;
				})
				.AddTo(this.gameObject);

		SetState(STATE.LOADING);
	}

	/// <summary>
	/// SearchPlayer.
	/// </summary>
	public IEnumerator SearchPlayer(ulong userId)
	{
		LoadWaitDlgManager.LoadStart(true, 0.5f);

		// フレンド情報取得.
		IEnumerator 	async = ServerData.SearchPlayer(userId);
		// Returned unchanged when the reply is not a FriendData, so callers can test user_id == 0
		// for no result.
		GlobalData.FriendData data = new GlobalData.FriendData() {user_id = 0};
		yield return async;
		if(ErrorDialogManager.IsReturn())
		{
			// 読み込みをストップする.
			LoadStop();
			yield break;
		}

		if(async.Current is GlobalData.FriendData)
		{
			data = (GlobalData.FriendData)async.Current;
		}

		LoadWaitDlgManager.LoadEnd();

		// The coroutine's last yielded value is its result; the caller reads Current after it
		// finishes.
		yield return data;
	}

	/// <summary>
	/// SendPlayerConnection.
	/// </summary>
	public IEnumerator SendPlayerConnection(ulong userId, GlobalData.FRIEND_CONNECTION_TYPE connection)
	{
		// 接続情報送信.
		IEnumerator 	async = ServerData.SendPlayerConnection(userId, connection);
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		yield return async;
		// Closed before the error check, so the wait dialog is closed on both paths.
		LoadWaitDlgManager.LoadEnd();
		if(ErrorDialogManager.IsReturn())
		{
			// 読み込みをストップする.
			LoadStop();
			yield break;
		}

		// フレンド取得結果を格納.
		GlobalData.FriendData data = new GlobalData.FriendData(){user_id = 0, user_name = string.Empty};
		if(async.Current is GlobalData.FriendData)
		{
			data = (GlobalData.FriendData)async.Current;

			// Stays true unless an existing friend has the reply's user_id.
			bool	add = true;
			// フレンドデータを更新する.
			if(m_homeUserData.friend_data != null)
			{
				for(int i=0; i<m_homeUserData.friend_data.Length; i++)
				{
					// A matching user_id replaces that entry in place, so one reply never creates
					// two entries for the same user.
					if(m_homeUserData.friend_data[i].user_id == data.user_id)
					{
						add = false;
						m_homeUserData.friend_data[i] = data;
						break;
					}
				}
				if(add)
				{
					GlobalData.FriendData[]	newData = m_homeUserData.friend_data;
					// Grows by copy: with 3 friends, a new array of 4 is made, entries 0-2 are
					// copied and the reply goes into index 3.
					m_homeUserData.friend_data = new GlobalData.FriendData[m_homeUserData.friend_data.Length+1];
					for(int i=0; i<newData.Length; i++)
					{
						m_homeUserData.friend_data[i] = newData[i];
					}
					m_homeUserData.friend_data[m_homeUserData.friend_data.Length-1] = data;
				}
			}
			else
			{
				// With no existing list the reply becomes a one-element array.
				m_homeUserData.friend_data = new GlobalData.FriendData[1];
				m_homeUserData.friend_data[0] = data;
			}
		}

		// フレンド情報を返す
		yield return data;
	}

	/// <summary>
	/// ミッション情報取得処理.
	/// </summary>
	public IEnumerator GetMissionData()
	{
		// mission is cleared before the request, so after an error or a non-array reply it stays
		// null and GetMissionData(ulong) returns empty results.
		LoadWaitDlgManager.LoadStart(true, 0.5f);

		// ミッションデータを初期化.
		m_homeUserData.mission = null;
		// ミッション情報取得.
		IEnumerator 	async = ServerData.GetMissionData();
		yield return async;
		if(ErrorDialogManager.IsReturn())
		{
			// 読み込みをストップする.
			LoadStop();
			yield break;
		}

		// ミッション取得結果を格納.
		if(async.Current is ServerData.MissionStatusData[])
		{
			m_homeUserData.mission = (ServerData.MissionStatusData[])async.Current;
		}

		// Reached only when no error dialog returned.
		LoadWaitDlgManager.LoadEnd();
	}

	/// <summary>
	/// ミッション受け取り処理.
	/// </summary>
	public IEnumerator GetMissionReward(ulong missionId)
	{
		// mission is cleared here too and is restored only from a MissionReplyData reply.
		LoadWaitDlgManager.LoadStart(true, 0.5f);

		// ミッションデータを初期化.
		m_homeUserData.mission = null;
		// ミッション報酬受け取り.
		IEnumerator 	async = ServerData.GetMissionReward(missionId);
		yield return async;
		if(ErrorDialogManager.IsReturn())
		{
			// 読み込みをストップする.
			LoadStop();
			yield break;
		}

		if(async.Current is MissionReplyData)
		{
			MissionReplyData	data = (MissionReplyData)async.Current;
			// ミッションデータを格納.
			m_homeUserData.mission = data.mission;
			// プレゼントがあるならユニットアイコンも取得する.
			if(data.present_data != null)
			{
				for(int i=0; i<data.present_data.Length; i++)
				{
					// プレゼントをグローバルデータに格納.
					GlobalData.UpdatePresentData(data.present_data[i]);
					// プレゼントがユニットならアイコンを取得.
					if(data.present_data[i].type == GlobalData.PRESENT_TYPE.UNIT)
					{
						GlobalData.GetUnitIconSprite(data.present_data[i].id, data.present_data[i].rare);
					}
				}
				// ロード完了まで待つ.
				yield return GlobalData.UpdateUnitIconSprite();
			}
			// ユーザー情報を更新.
			GlobalData.UpdateUserExp(data.exp);
			// Exp and oil are applied only for a MissionReplyData reply.
			GlobalData.UpdateUserOil(data.oil);
		}

		// ホームのユーザー情報アイコンを更新.
		m_homeMain.UserStatusUpdate();
		// The status and present-indicator refreshes run whatever the reply type was.
		m_homeMain.SetNewPresentObjActive();

		LoadWaitDlgManager.LoadEnd();

		yield return null;
	}

	/// <summary>
	/// プレゼント受け取り処理.
	/// </summary>
	public IEnumerator SendPresentReceive(List<ulong> presentId)
	{
		// An empty list sends no request and the coroutine ends at once.
		if(presentId.Count > 0)
		{
			IEnumerator 	async = ServerData.SendPresentReceive(presentId);
			yield return async;
			if(ErrorDialogManager.IsReturn())
			{
				// 読み込みをストップする.
				LoadStop();
				yield break;
			}

			if(async.Current is PresentReceiveDataGroup)
			{
				// money_bonus, gold and iron are always applied; each array below is applied only
				// when non-null.
				PresentReceiveDataGroup data = (PresentReceiveDataGroup)async.Current;
				// 所持ボーナス資金取得.
				GlobalData.UpdateUserMoneyBonus(data.money_bonus);
				// 金取得.
				GlobalData.UpdateUserGold(data.gold);
				// 鉄取得.
				GlobalData.UpdateUserIron(data.iron);
				// ユニットがあるならグローバルデータを更新.
				if(data.unit_data != null)
				{
					for(int i=0; i<data.unit_data.Length; i++)
					{
						GlobalData.UpdateUnitData(data.unit_data[i]);
					}
				}
				// アイテムがあるならグローバルデータを更新.
				if(data.item_data != null)
				{
					for(int i=0; i<data.item_data.Length; i++)
					{
						GlobalData.UpdateItemData(data.item_data[i]);
					}
				}

				// ユニット成長リストがあるならデータテーブルに格納.
				if(data.unit_grow_table != null)
				{
					for(int i=0; i<data.unit_grow_table.Length; i++)
					{
						// ユニット成長リストを更新.
						GlobalData.AddUnitGrowTable(data.unit_grow_table[i]);
					}
				}
				
				// ユニット進化リストがあるならデータテーブルに格納.
				if(data.unit_evo_table != null)
				{
					for(int i=0; i<data.unit_evo_table.Length; i++)
					{
						// ユニット進化リストを更新.
						GlobalData.AddUnitEvoTable(data.unit_evo_table[i]);
					}
				}

				// 受け取り済みプレゼントを格納.
				if(data.receive_present_id != null)
				{
					for(int i=0; i<data.receive_present_id.Length; i++)
					{
						// Marks each listed present as received in GlobalData.
						GlobalData.ReceivePresent(data.receive_present_id[i]);
					}
				}

				// 確定スキル取得.
				if(data.skill_data != null)
				{
					for(int i=0; i<data.skill_data.Length; i++)
					{
						GlobalData.UpdateSkillData(data.skill_data[i]);
					}
				}
				// コスチューム取得.
				if(data.costume_possesion != null)
				{
					for(int i=0; i<data.costume_possesion.Length; i++)
					{
						GlobalData.AddCostume(data.costume_possesion[i]);
					}
				}

				if(data.degree_id != null)
				{
					for(int i=0; i<data.degree_id.Length; i++)
					{
						// Requests each badge image; unlike LoadDegree, no LoadDegreeSpriteIcon
						// wait follows here.
						GlobalData.GetDegreeImg(data.degree_id[i]);
					}
				}
			}
		}
	}

	public ServerData.MissionStatusData GetMissionData(ulong missionId)
	{
		// A null mission list yields a freshly constructed MissionStatusData.
		if(m_homeUserData.mission == null)
			return new ServerData.MissionStatusData();

		for (int ii=0; ii<m_homeUserData.mission.Length; ++ii)
		{
			if (m_homeUserData.mission[ii].mission_id == missionId)
			{
				return m_homeUserData.mission[ii];
			}
		}
		// An unmatched ID also yields a freshly constructed MissionStatusData.
		return new ServerData.MissionStatusData();
	}

	/// <summary>
	/// ログインボーナス受け取り処理.
	/// </summary>
	/// <param name="newcount">逐次登録カウント値</param>
	/// <param name="newmoney">逐次登録時所持資金額</param>
	/// <param name="newmoneybonus">逐次登録時所持ボーナス資金</param>
	public IEnumerator SendAddLoginBonus(ushort newcount, uint newmoney, uint newmoneybonus)
	{
		IEnumerator 	async = ServerData.SendAddLoginBonus(newcount, newmoney, newmoneybonus);
		yield return async;
		if(ErrorDialogManager.IsReturn())
		{
			// 読み込みをストップする.
			LoadStop();
			yield break;
		}

		if(async.Current is LoginAddBonusData)
		{
			// The reply's money and money_bonus are applied first, then replaced by newmoney and
			// newmoneybonus below: reply money 500 with newmoney 520 leaves the user's money at
			// 520.
			LoginAddBonusData	data = (LoginAddBonusData)async.Current;
			// 所持資金反映.
			GlobalData.UpdateUserMoney(data.money);
			// 所持ボーナス資金反映.
			GlobalData.UpdateUserMoneyBonus(data.money_bonus);

			// ログインボーナスデータを格納.
			if(data.login_bonus != null)
			{
				m_homeUserData.login_bonus = null;
				// Fresh array of the reply's length; entries are copied one by one into it.
				m_homeUserData.login_bonus = new ServerData.LoginBonus[data.login_bonus.Length];
				for(int i=0; i<data.login_bonus.Length; i++)
				{
					m_homeUserData.login_bonus[i] = data.login_bonus[i];
				}
			}
			// プレゼントをグローバルデータに格納する.
			if(data.present_data != null)
			{
				for(int i=0; i<data.present_data.Length; i++)
				{
					// プレゼントをグローバルデータに格納.
					GlobalData.UpdatePresentData(data.present_data[i]);
				}
			}

			// サーバー保存
			GlobalData.UpdateUserMoney(newmoney);
			GlobalData.UpdateUserMoneyBonus(newmoneybonus);
		}
		// Runs even when the reply was not LoginAddBonusData.
		m_homeMain.SetNewPresentObjActive();
	}

	// エンブレムsprite取得
	private IEnumerator LoadEmblemSprite()
	{
		ResourceManager res = new ResourceManager();

		// Builds Count-1 entries with IDs 1 to Count-1: a Count of 5 gives 4 entries, IDs 1-4. A
		// Count of 0 gives a negative length and the array allocation throws.
		int EmblemCount = m_CompetitionRecord.EM_EMBLEM_LIST.Count - 1;
		m_EmblemSprite = new EmblemSprite[EmblemCount];

		for (int ii = 0; ii < EmblemCount; ++ii)
		{
			m_EmblemSprite[ii] = new EmblemSprite();
			m_EmblemSprite[ii].EmblemID = (uint)ii+1;
			m_EmblemSprite[ii].EmblemIcon = null;

			if(res!=null)
			{
				// Each iteration releases the previous manager before creating a new one,
				// including one left over when a load could not start.
				res.ReleaseResource();
				res.Finalization();
				res = null;
			}
			// The resource name is "emblem" followed by the ID, e.g. emblem3; if the load cannot
			// start the entry keeps a null icon.
			res = new ResourceManager();

			// LoadPath取得
			if (!res.LoadResourceAsync("em_emblem", "emblem" + m_EmblemSprite[ii].EmblemID.ToString(), null))
			{
				// ファイルが無い場合は処理しない
				continue;
			}

			while (res.IsLoading()) { yield return null; }

			byte[]		bytes = res.UpdateResource();

			if (bytes != null)
			{
				// LoadImage resizes the 1x1 texture to the decoded image, so the sprite rect
				// covers the whole image with its pivot at the bottom-left corner.
				Texture2D _text = new Texture2D(1, 1);
				_text.LoadImage(bytes);
				m_EmblemSprite[ii].EmblemIcon = Sprite.Create(
					_text,
					new Rect(0, 0, _text.width, _text.height),
					Vector2.zero
					);
			}
			res.Finalization();
			res = null;
		}
		// Sets the flag itself, with no subscription involved.
		m_isLoadedEmblemSprite = true;
	}

	// 階級バッジを持ってくる
	public IEnumerator LoadDegree()
	{
		// データ待ち処理
		m_isLoadedDegree = false;

		GlobalData.UserData		data = GlobalData.GetUserData();

		// 階級バッジ情報取得.
		IEnumerator 	async = ServerData.GetDegreeId();
		yield return async;
		// If the reply is not a DegreeGada, no badge images are requested, but the sprite load is
		// still awaited and the flag still set true.
		if(async.Current is GlobalData.DegreeGada)
		{
			m_DegreeId = (GlobalData.DegreeGada)async.Current;
			for (int x = 0; x < m_DegreeId.degreeIdx.Length; x++)
			{
				GlobalData.GetDegreeImg(m_DegreeId.degreeIdx[x]);
			}
		}
		yield return GlobalData.LoadDegreeSpriteIcon();
		m_isLoadedDegree = true;
	}

	private IEnumerator LoadStartEmblemSprite()
	{
		ResourceManager res = null;
		//------------------------------------------
		// リストアップ
		res = new ResourceManager();
		// LoadPath取得
		res.LoadListAsync("em_emblem", false);
		// The listing of em_emblem is passed to the bulk load below.
		ResourceManager.ResourceList  itemList = res.UpdatList();
		res.ReleaseResource();
		res.Finalization();
		res = null;

		//---------------------------------
		// プレハブ情報
		//---------------------------------
		res = new ResourceManager();

		// LoadPath取得
		if(!res.LoadResourceAllAsync("em_emblem", 0, itemList, true, false, false, false))
		{
			// If the bulk load cannot start, m_EmblemSprite is left as it was, possibly null.
			yield break;
		}

		while(res.IsLoading()) { yield return null; }

		// Loaded asset bytes keyed by resource name, e.g. emblem3.
		System.Collections.Generic.Dictionary<string, byte[]>		bytes = res.UpdateAssetAryResource();
		res.ReleaseResource();
		res.Finalization();
		res = null;

		// Same sizing as in LoadEmblemSprite: IDs 1 to Count-1, and a Count of 0 throws.
		int EmblemCount = m_CompetitionRecord.EM_EMBLEM_LIST.Count - 1;
		m_EmblemSprite = new EmblemSprite[EmblemCount];

		for (int ii = 0; ii < EmblemCount; ++ii)
		{
			m_EmblemSprite[ii] = new EmblemSprite();
			m_EmblemSprite[ii].EmblemID = (uint)ii + 1;
			m_EmblemSprite[ii].EmblemIcon = null;

			// An ID without a matching key keeps a null icon.
			if (bytes.ContainsKey("emblem" + m_EmblemSprite[ii].EmblemID.ToString()))
			{
				Texture2D _text = new Texture2D(1, 1);
				_text.LoadImage(bytes["emblem" + m_EmblemSprite[ii].EmblemID.ToString()]);
				m_EmblemSprite[ii].EmblemIcon = Sprite.Create(
					_text,
					new Rect(0, 0, _text.width, _text.height),
					Vector2.zero
					);
			}
		}
	}

	/// <summary>
	/// Linear search by ID; returns null when the array is not built, the ID is outside 1 to
	/// Count-1, or that emblem had no image.
	/// </summary>
	public Sprite GetEmblemSprite(uint EmblemID)
	{
		if (m_EmblemSprite == null)
		{
			return null;
		}
		for (int ii = 0; ii < m_EmblemSprite.Length; ++ii)
		{
			if (m_EmblemSprite[ii].EmblemID == EmblemID)
			{
				return m_EmblemSprite[ii].EmblemIcon;
			}
		}
		return null;
	}
}
