/*
 * Fetches the quest-screen data from the server and parses the JSON reply into a QuestAllData
 * instance, yielding a frame whenever parsing has run for more than about a second. It also sends
 * requests to use a day-of-the-week count recovery ticket or coin, to mark a maker scenario as
 * read, and to start a quest. All requests go through FuncBase, and each result is read from the
 * nested enumerator's Current after it finishes. GetQuestData shares static state with a preload
 * path: it waits while preloadGetQuestDataActive is set, consumes preloadedQuestResult once, and
 * builds or refreshes the static s_cachedQuestMapData so later calls can skip map data.
 */
using UnityEngine;
using System;
using System.Collections;
using Battle.Script.Units;
using Battle.Script.Maps;

// サーバー関連のデータ
public partial class ServerData : MonoBehaviour {

	// -----------------------------------------------------------------
	// クエスト画面のデータ（GetQuestData の応答）
	public class QuestAllData
	{
		// 特効ドロップ
		public uint		bonus_item_id;
		public uint		bonus_item_value;
		/// <summary>
		/// Set as the current realtimeSinceStartup plus the server's remaining seconds; e.g. at
		/// 120.5 with 3600 remaining it holds 3720.5, so expiry is checked against the same clock
		/// without any date parsing.
		/// </summary>
		public float	bonus_item_expiration;			// 終了時刻(realtimeSinceStartup)
		public uint		bonus_item_type;

		// クエストマップのボーナス
		public uint		bonus_event_exp;
		public uint		bonus_event_gold;
		public uint		bonus_event_point;
		public uint		bonus_event_drop;
		/// <summary>
		/// Each of these four expirations is derived per bonus from its own remaining-seconds key,
		/// in the same way as bonus_item_expiration, so each bonus can end at a different moment.
		/// </summary>
		public float	bonus_event_exp_expiration;		// 終了時刻(realtimeSinceStartup)
		public float	bonus_event_gold_expiration;
		public float	bonus_event_points_expiration;
		public float	bonus_event_drops_expiration;

		// アルバムのボーナス
		public int		bonus_album_exp;
		/// <summary>
		/// Parsed with AsInt rather than AsUInt, unlike the quest map bonuses above, so these can
		/// hold negative values.
		/// </summary>
		public int		bonus_album_gold;
		public int		bonus_album_point;
		public int		bonus_album_drop;

		// VIPのボーナス
		public int		vip_bonus_gold;
		public int		vip_bonus_points;

		/// <summary>
		/// Left null rather than an empty array when the response has no entries; the same holds
		/// for stage_data, stage_data_open, friend_data, grow_table, skill_data and
		/// oil_supply_can_itemData.
		/// </summary>
		public QuestCountryData[]					country_data;		// 国家データ
		public QuestStageData[]						stage_data;			// ステージデータ
		public uint[]								stage_data_open;	// 開放済みステージID
		/// <summary>
		/// Filled either from s_cachedQuestMapData with refreshed clear flags, or parsed in full
		/// from the response; in the full case it also becomes the new cache.
		/// </summary>
		public QuestMapData[]						map_data;			// マップデータ
		public GlobalData.FriendData[]				friend_data;		// フレンドデータ
		public GlobalData.UnitGrowTable[]			grow_table;			// 成長テーブル
		public QuestData.BattleGaugeData			battle_gauge_data;	// バトルゲージ
		public Battle.Script.Skills.ActiveSkillData[] skill_data;		// スキルデータ
		public byte									day_of_the_week;	// 曜日
		public GlobalData.ItemData[]				oil_supply_can_itemData;	// 燃料補給缶
		public byte									goal_complete_get_coin_num;	// コイン取得数
	}

	// 国家データ
	public class QuestCountryData
	{
		/// <summary>
		/// Every field is copied from the JSON key of the same name in one country_data entry;
		/// scenario_data is built from the entry's scenario_name and scenario_read keys.
		/// </summary>
		public ushort	country_id;
		public byte		country_type;
		public byte		week_day;
		public ulong	map_id;
		public byte		is_select;
		public string	country_name;
		public ushort	cost_item_id;
		public QuestData.CompanyScenarioData scenario_data;		// メーカーシナリオ
	}

	// ステージデータ
	public class QuestStageData
	{
		/// <summary>
		/// Every field is copied from the JSON key of the same name in one stage_data entry.
		/// </summary>
		public uint		stage_id;
		public ushort	country_id;
		public string	stage_name;
		public uint		card_id_0;
		public uint		card_id_1;
		public ushort	stage_param0;
		public ushort	stage_param1;
		public ushort	stage_param2;
	}

	// -----------------------------------------------------------------
	// クエストデータ取得
	public static IEnumerator GetQuestData()
	{
		// プリロードが終わるまで待つ
		while (preloadGetQuestDataActive)
		{
			// Blocks one frame at a time while a preload request is in flight, so this call never
			// issues a second request alongside it.
			yield return null;
		}
		
		// プリロードしたデータがあるかチェック
		IEnumerator result = preloadedQuestResult;
		// Cleared right after it is taken, so a preloaded reply is consumed by exactly one
		// GetQuestData call.
		preloadedQuestResult = null;
		
		// プリロードしていない場合は現在の画面で開始
		if (result == null)
		{
			// データロード開始
			questDataLoadTimer = Time.realtimeSinceStartup;
			
			// map_dataをキャッシュしている場合は、クエストデータを取得するときにmap_dataは使わない
			if (s_cachedQuestMapData == null)
			{
				// The request enumerator is stored in preloadedQuestResult while it runs, and
				// yielding it makes Unity's coroutine runner finish it before this method resumes.
				yield return preloadedQuestResult = FuncBase(new FuncBaseParams("type", "GetQuestData"));
			}
			else
			{
				// With the map cache already built, the server is asked to leave out map_data;
				// only flag_data is then used to refresh clear counts below.
				yield return preloadedQuestResult = FuncBase(new FuncBaseParams("type", "GetQuestData"), new FuncBaseParams("ignoreMapData", "true"));
			}
			
			// 設定されるResultと同じ結果となるのでそのまま使い手続きを続ける
			result = preloadedQuestResult;
			// Cleared again so the field does not keep a finished request that a later call would
			// treat as a fresh preload.
			preloadedQuestResult = null;
		}
		
		// A null Current means the request produced no reply, so the method ends without yielding
		// any QuestAllData.
		if (result.Current == null)
		{
			// リザルト無し
			yield break;
		}
		
		// The reply is read as a SimpleJSON node; every key lookup below goes through it, and a
		// missing key reads as zero or an empty node.
		SimpleJSON.JSONNode node = (SimpleJSON.JSONNode)result.Current;
		
		// Time budget for parsing: e.g. started at 10.0 it holds 11.0, and the first loop step
		// after 11.0 yields one frame and moves it to the then-current time plus one.
		float breakTimer = Time.realtimeSinceStartup + 1;
		
		// データクラスの用意
		QuestAllData data = new QuestAllData();
		
		// With a null or empty node no field is filled, and the method still yields a QuestAllData
		// with every field at its default.
		if (node != null && node.Count > 0)
		{
			// 特効ドロップの取得
			data.bonus_item_id = node["bonus_item_id"].AsUInt;
			data.bonus_item_value = node["bonus_item_value"].AsUInt;
			// A missing bonus_item_remaining_time reads as 0, so the expiration equals the current
			// time and the bonus is already over.
			data.bonus_item_expiration = Time.realtimeSinceStartup + node["bonus_item_remaining_time"].AsFloat;
			data.bonus_item_type = node["bonus_item_type"].AsUInt;
			
			// クエストマップのボーナスロード
			data.bonus_event_exp = node["bonus_event_exp"].AsUInt;
			data.bonus_event_gold = node["bonus_event_gold"].AsUInt;
			data.bonus_event_point = node["bonus_event_point"].AsUInt;
			data.bonus_event_drop = node["bonus_event_drop"].AsUInt;		
			data.bonus_event_exp_expiration = Time.realtimeSinceStartup + node["event_bonus_exp_remaining"].AsFloat;
			data.bonus_event_gold_expiration = Time.realtimeSinceStartup + node["event_bonus_gold_remaining"].AsFloat;
			data.bonus_event_points_expiration = Time.realtimeSinceStartup + node["event_bonus_points_remaining"].AsFloat;
			data.bonus_event_drops_expiration = Time.realtimeSinceStartup + node["event_bonus_drops_remaining"].AsFloat;
			
			// アルバムのボーナスロード
			data.bonus_album_exp = node["bonus_album_exp"].AsInt;
			data.bonus_album_gold = node["bonus_album_gold"].AsInt;
			data.bonus_album_point = node["bonus_album_point"].AsInt;
			data.bonus_album_drop = node["bonus_album_drop"].AsInt;
			
			// VIPのボーナスロード
			data.vip_bonus_gold = node["vip_bonus_gold"].AsInt;
			data.vip_bonus_points = node["vip_bonus_points"].AsInt;
			
			// 国家データロード
			data.country_data = null;
			SimpleJSON.JSONNode countryData = node["country_data"];
			// Count is 0 for a missing key, so an absent country_data leaves the field null.
			if (countryData.Count > 0)
			{
				data.country_data = new QuestCountryData[countryData.Count];

				for (int i = 0; i < data.country_data.Length; ++i)
				{
					SimpleJSON.JSONNode countryDataI = countryData[i];
					data.country_data[i] = new QuestCountryData();
					data.country_data[i].country_id		= countryDataI["country_id"].AsUShort;
					data.country_data[i].country_type	= countryDataI["country_type"].AsByte;
					data.country_data[i].week_day		= countryDataI["week_day"].AsByte;
					data.country_data[i].map_id			= countryDataI["map_id"].AsULong;
					data.country_data[i].is_select		= countryDataI["is_select"].AsByte;
					// The JSON node converts to its string value; no numeric conversion is applied
					// to names.
					data.country_data[i].country_name	= countryDataI["country_name"];
					data.country_data[i].cost_item_id	= countryDataI["cost_item_id"].AsUShort;
					data.country_data[i].scenario_data	= new QuestData.CompanyScenarioData();
					data.country_data[i].scenario_data.scenario_name = countryDataI["scenario_name"];
					data.country_data[i].scenario_data.scenario_read = countryDataI["scenario_read"].AsByte;

					// Checked once per entry, so a single entry is never split across frames, only
					// the gaps between entries.
					if (Time.realtimeSinceStartup > breakTimer)
					{
						// 重くならないように更新頻度管理
						breakTimer = Time.realtimeSinceStartup + 1;
						yield return null;
					}
				}
			}
			
			// ステージデータロード
			data.stage_data = null;
			SimpleJSON.JSONNode stageData = node["stage_data"];
			if (stageData.Count > 0)
			{
				data.stage_data = new QuestStageData[stageData.Count];

				SimpleJSON.JSONNode stageDataI = null;
				for (int i = 0; i < data.stage_data.Length; ++i)
				{
					stageDataI = stageData[i];
					data.stage_data[i] = new QuestStageData();
					data.stage_data[i].stage_id		= stageDataI["stage_id"].AsUInt;
					data.stage_data[i].country_id	= stageDataI["country_id"].AsUShort;
					data.stage_data[i].stage_name	= stageDataI["stage_name"];
					data.stage_data[i].card_id_0	= stageDataI["card_id_0"].AsUInt;
					data.stage_data[i].card_id_1	= stageDataI["card_id_1"].AsUInt;
					data.stage_data[i].stage_param0	= stageDataI["stage_param0"].AsUShort;
					data.stage_data[i].stage_param1	= stageDataI["stage_param1"].AsUShort;
					data.stage_data[i].stage_param2	= stageDataI["stage_param2"].AsUShort;
					
					if (Time.realtimeSinceStartup > breakTimer)
					{
						// 重くならないように更新頻度管理
						breakTimer = Time.realtimeSinceStartup + 1;
						yield return null;
					}
				}
			}
			
			// ステージ開放データのロード
			data.stage_data_open = null;
			SimpleJSON.JSONNode stageDataOpen = node["stage_data_open"];
			if (stageDataOpen.Count > 0)
			{
				data.stage_data_open = new uint[stageDataOpen.Count];
				
				// No time check in this loop; it only copies unsigned IDs and is expected to be
				// short.
				for (int i = 0; i < stageDataOpen.Count; ++i)
				{
					data.stage_data_open[i] = stageDataOpen[i].AsUInt;
				}
			}
			
			// マップデータのロードとゲームのキャッシュデータ作成
			// キャッシュ内容を作成してないときは通してロードしてキャッシュを作る
			data.map_data = null;
			
			// Cache path: the map list comes from the cache and only the per-map progress is
			// updated from the reply.
			if (s_cachedQuestMapData != null)
			{
				data.map_data = new QuestMapData[s_cachedQuestMapData.Length];
				
				// クリア回数関連（フラグのみで取得可能なので解放状態もここでチェックする）
				SimpleJSON.JSONNode flagData = node["flag_data"];
				// Each flag entry is matched to cached maps by map_id, so one request refreshes
				// clear counts and EX clears without resending the static map rows.
				if (flagData.Count > 0)
				{
					for (int i = 0; i < flagData.Count; ++i)
					{
						SimpleJSON.JSONNode flagDataI = flagData[i];
						ulong mapId = flagDataI["map_id"].AsULong;
						
						// Scans the whole cache without breaking early, so every cached entry with
						// a matching map_id is updated; a flag entry with an unknown map_id
						// changes nothing.
						for (int j = 0; j < s_cachedQuestMapData.Length; ++j)
						{
							if (s_cachedQuestMapData[j].map_id == mapId)
							{
								s_cachedQuestMapData[j].clear_count		= flagDataI["clear_count"].AsUInt;
								s_cachedQuestMapData[j].ex_clear0		= flagDataI["ex_clear0"].AsByte;
								s_cachedQuestMapData[j].ex_clear1		= flagDataI["ex_clear1"].AsByte;
								s_cachedQuestMapData[j].ex_clear2		= flagDataI["ex_clear2"].AsByte;
							}
						}
					}
				}
				
				// キャッシュ内容で設定
				for (int i = 0; i < data.map_data.Length; ++i)
				{
					// Copies cache entries into the reply in cache order, so map_data has exactly
					// the cache's length and order.
					data.map_data[i] = s_cachedQuestMapData[i];
				}
			}
			else
			{
				// Full path, used when no cache exists; every map row is parsed and then stored as
				// the cache for later calls.
				SimpleJSON.JSONNode mapData = node["map_data"];
				
				if (mapData.Count > 0)
				{
					data.map_data = new QuestMapData[mapData.Count];

					for (int i = 0; i < data.map_data.Length; ++i)
					{
						SimpleJSON.JSONNode mapDataI = mapData[i];
						data.map_data[i] = new QuestMapData();
						data.map_data[i].map_id					= mapDataI["map_id"].AsULong;
						data.map_data[i].country_id				= mapDataI["country_id"].AsUShort;
						data.map_data[i].stage_id				= mapDataI["stage_id"].AsUInt;
						data.map_data[i].map_no					= mapDataI["map_no"].AsUShort;
						data.map_data[i].map_name				= mapDataI["map_name"];
						// Byte values are cast straight to the enums with no range check, so an
						// unknown number becomes an unnamed enum value.
						data.map_data[i].difficulty				= (MAP_DIFFICULTY)mapDataI["difficulty"].AsByte;		// ハード、ノーマル、ベリーハード
						data.map_data[i].battle_type			= (BATTLEFIELD)mapDataI["battle_type"].AsByte;
						data.map_data[i].necessity_oil			= mapDataI["necessity_oil"].AsUInt;
						data.map_data[i].clear_count			= mapDataI["clear_count"].AsUInt;
						data.map_data[i].LastMap				= mapDataI["LastMap"].AsUInt;
						data.map_data[i].mapScore				= mapDataI["map_score"].AsULong;

						// プレイ時に見るシナリオ情報
						data.map_data[i].scenario				= mapDataI["scenario"];
						data.map_data[i].scenario2				= mapDataI["scenario2"];
						data.map_data[i].scenario_timing		= mapDataI["scenario_timing"].AsByte;					// シナリオを見るタイミングのBIT制御か

						// EXクリア情報
						data.map_data[i].ex_clear0				= mapDataI["ex_clear0"].AsByte;
						data.map_data[i].ex_clear1				= mapDataI["ex_clear1"].AsByte;
						data.map_data[i].ex_clear2				= mapDataI["ex_clear2"].AsByte;
						
						// 敵情報
						data.map_data[i].exp					= mapDataI["exp"].AsUInt;
						data.map_data[i].iron					= mapDataI["iron"].AsUInt;
						data.map_data[i].gold					= mapDataI["gold"].AsUInt;
						
						data.map_data[i].enemy_id0				= mapDataI["enemy_id0"].AsUInt;
						data.map_data[i].enemy_id1				= mapDataI["enemy_id1"].AsUInt;
						data.map_data[i].enemy_id2				= mapDataI["enemy_id2"].AsUInt;
						data.map_data[i].enemy_id3				= mapDataI["enemy_id3"].AsUInt;
						data.map_data[i].enemy_id4				= mapDataI["enemy_id4"].AsUInt;
						data.map_data[i].enemy_id5				= mapDataI["enemy_id5"].AsUInt;
						data.map_data[i].enemy_exp0				= mapDataI["enemy_exp0"].AsUInt;
						data.map_data[i].enemy_exp1				= mapDataI["enemy_exp1"].AsUInt;
						data.map_data[i].enemy_exp2				= mapDataI["enemy_exp2"].AsUInt;
						data.map_data[i].enemy_exp3				= mapDataI["enemy_exp3"].AsUInt;
						data.map_data[i].enemy_exp4				= mapDataI["enemy_exp4"].AsUInt;
						data.map_data[i].enemy_exp5				= mapDataI["enemy_exp5"].AsUInt;
						data.map_data[i].enemy_rare0			= mapDataI["enemy_rare0"].AsByte;
						data.map_data[i].enemy_rare1			= mapDataI["enemy_rare1"].AsByte;
						data.map_data[i].enemy_rare2			= mapDataI["enemy_rare2"].AsByte;
						data.map_data[i].enemy_rare3			= mapDataI["enemy_rare3"].AsByte;
						data.map_data[i].enemy_rare4			= mapDataI["enemy_rare4"].AsByte;
						data.map_data[i].enemy_rare5			= mapDataI["enemy_rare5"].AsByte;
						
						// Wave行動背景情報
						data.map_data[i].wave_bg0				= (BATTLEFIELD)mapDataI["wave_bg0"].AsByte;
						data.map_data[i].wave_bg1				= (BATTLEFIELD)mapDataI["wave_bg1"].AsByte;
						data.map_data[i].wave_bg2				= (BATTLEFIELD)mapDataI["wave_bg2"].AsByte;
						data.map_data[i].goal0					= (GlobalData.GOAL_KIND)mapDataI["goal0"].AsByte;
						data.map_data[i].goal1					= (GlobalData.GOAL_KIND)mapDataI["goal1"].AsByte;
						data.map_data[i].goal2					= (GlobalData.GOAL_KIND)mapDataI["goal2"].AsByte;
						
						// Drop items always occupy four slots, filled from item_id0 to item_id3; a
						// missing key leaves that slot at 0.
						data.map_data[i].item_id				= new ushort[4];
						data.map_data[i].item_id[0]				= mapDataI["item_id0"].AsUShort;
						data.map_data[i].item_id[1]				= mapDataI["item_id1"].AsUShort;
						data.map_data[i].item_id[2]				= mapDataI["item_id2"].AsUShort;
						data.map_data[i].item_id[3]				= mapDataI["item_id3"].AsUShort;
						
						// Parallel to item_id: item_num[k] and item_rare[k] belong to the item in
						// item_id[k].
						data.map_data[i].item_num				= new uint[4];
						data.map_data[i].item_num[0]			= mapDataI["item_num0"].AsUInt;
						data.map_data[i].item_num[1]			= mapDataI["item_num1"].AsUInt;
						data.map_data[i].item_num[2]			= mapDataI["item_num2"].AsUInt;
						data.map_data[i].item_num[3]			= mapDataI["item_num3"].AsUInt;
						
						data.map_data[i].item_rare				= new ushort[4];
						data.map_data[i].item_rare[0]			= mapDataI["item_rare0"].AsUShort;
						data.map_data[i].item_rare[1]			= mapDataI["item_rare1"].AsUShort;
						data.map_data[i].item_rare[2]			= mapDataI["item_rare2"].AsUShort;
						data.map_data[i].item_rare[3]			= mapDataI["item_rare3"].AsUShort;
						
						data.map_data[i].photo_id				= mapDataI["photo_id"].AsUShort;
						data.map_data[i].photo_no				= mapDataI["photo_no"].AsByte;
						data.map_data[i].drop_gold				= mapDataI["drop_gold"].AsUInt;
						data.map_data[i].drop_gold_per			= mapDataI["drop_gold_per"].AsByte;

						data.map_data[i].complete_item_id		= mapDataI["complete_item_id"].AsUShort;
						data.map_data[i].complete_item_num		= mapDataI["complete_item_num"].AsUShort;

						data.map_data[i].complete_item_id2		= mapDataI["complete_item_id2"].AsUShort;
						data.map_data[i].complete_item_num2		= mapDataI["complete_item_num2"].AsUShort;
						
						data.map_data[i].boss_exp				= mapDataI["boss_exp"].AsULong;		// クエスト報告時に適用したバトルボスの特効倍率

						// Checked after each fully parsed map row, so the frame only yields
						// between rows.
						if (Time.realtimeSinceStartup > breakTimer)
						{
							// 重くならないように更新頻度管理
							breakTimer = Time.realtimeSinceStartup + 1;
							yield return null;
						}
					}
				}
				
				// データをキャッシュに作成
				s_cachedQuestMapData = new QuestMapData[data.map_data.Length];
				// The cache gets the same entries in the same order as data.map_data, so the cache
				// path can later copy it back by index.
				for (int i = 0; i < s_cachedQuestMapData.Length; ++i)
				{
					s_cachedQuestMapData[i] = data.map_data[i];

					if (Time.realtimeSinceStartup > breakTimer)
					{
						// 重くならないように更新頻度管理
						breakTimer = Time.realtimeSinceStartup + 1;
						yield return null;
					}
				}
			}
			
			// フレンドアイテムデータ取得
			SimpleJSON.JSONNode friendItemDataNode = node["friend_item_data"];
			// Friend equipment is not stored in QuestAllData; each entry is passed to
			// GlobalData.UpdateOtherEquipData as soon as it is parsed, and this loop has no time
			// check.
			if (friendItemDataNode.Count > 0)
			{
				for (int i = 0; i < friendItemDataNode.Count; ++i)
				{
					SimpleJSON.JSONNode friendItemDataINode = friendItemDataNode[i];
					
					GlobalData.EquipItemData friendItemDataI = new GlobalData.EquipItemData();
					
					// Holds the item's pitem_id; the friend units parsed below refer to equipment
					// by pitem_id0 to pitem_id3.
					friendItemDataI.pitem_id		= friendItemDataINode["pitem_id"].AsULong;
					friendItemDataI.item_id			= friendItemDataINode["item_id"].AsUShort;
					friendItemDataI.limit_break_lv	= friendItemDataINode["limit_break_lv"].AsUShort;
					friendItemDataI.lock_flg		= friendItemDataINode["lock_flg"].AsByte;
					friendItemDataI.bonus_id		= friendItemDataINode["bonus_id"].AsUShort;
					friendItemDataI.bonus0			= friendItemDataINode["bonus0"].AsByte;
					friendItemDataI.bonus1			= friendItemDataINode["bonus1"].AsByte;
					friendItemDataI.bonus2			= friendItemDataINode["bonus2"].AsByte;

					friendItemDataI.name			= friendItemDataINode["name"];
					friendItemDataI.detail			= friendItemDataINode["detail"];
					friendItemDataI.price			= friendItemDataINode["price"].AsUShort;
					friendItemDataI.rare			= friendItemDataINode["rare"].AsByte;
					friendItemDataI.shape			= (GlobalData.EQUIP_SHAPE)friendItemDataINode["shape"].AsByte;
					friendItemDataI.status			= friendItemDataINode["status"].AsInt;
					friendItemDataI.type			= (GlobalData.EQUIP_TYPE)friendItemDataINode["type"].AsByte;
					
					GlobalData.UpdateOtherEquipData(friendItemDataI);
				}
			}
				
			// フレンドデータ取得
			data.friend_data = null;
			SimpleJSON.JSONNode friendData = node["friend_data"];
			if (friendData.Count > 0)
			{
				// One FriendData per friend_data entry, in response order.
				data.friend_data = new GlobalData.FriendData[friendData.Count];
				
				SimpleJSON.JSONNode friendDataI = null;
				SimpleJSON.JSONNode friendDataIUnit = null;
				for (int i = 0; i < data.friend_data.Length; ++i)
				{
					friendDataI = friendData[i];
					data.friend_data[i] = new GlobalData.FriendData();
					// The server's player_id and player_name keys map to user_id and user_name
					// here.
					data.friend_data[i].user_id			= friendDataI["player_id"].AsULong;
					data.friend_data[i].user_name		= friendDataI["player_name"];
					data.friend_data[i].exp				= friendDataI["exp"].AsUInt;
					data.friend_data[i].login_log		= friendDataI["login_log"].AsUInt;
					data.friend_data[i].connection		= (GlobalData.FRIEND_CONNECTION_TYPE)friendDataI["connection"].AsByte;
					data.friend_data[i].a_word			= friendDataI["a_word"];
					data.friend_data[i].degree			= friendDataI["degree"].AsULong;
					// AsBool reads the JSON value as a boolean rather than a byte like the other
					// flags.
					data.friend_data[i].is_picup		= friendDataI["is_picup"].AsBool;
					
					data.friend_data[i].unit			= null;
					friendDataIUnit = friendDataI["unit"];
					// An empty or missing unit object leaves unit null, so consumers must handle
					// friends without a unit.
					if (friendDataIUnit.Count > 0)
					{
						data.friend_data[i].unit = new GlobalData.UnitData();
						
						data.friend_data[i].unit.stand_img			= friendDataIUnit["stand_img"];
						data.friend_data[i].unit.terrain			= (TERRAIN)friendDataIUnit["terrain"].AsByte;
						data.friend_data[i].unit.weapon				= (WEAPON_KIND)friendDataIUnit["weapon"].AsByte;
						data.friend_data[i].unit.attack_kind		= (Battle.Script.Units.ATTACK)friendDataIUnit["attack_kind"].AsByte;
						data.friend_data[i].unit.attack_effect		= (Battle.Script.Effects.ATTACK_EFFECT_TYPE)friendDataIUnit["attack_effect"].AsUShort;
						data.friend_data[i].unit.range_type			= (RANGE_TYPE)friendDataIUnit["range_type"].AsByte;
						data.friend_data[i].unit.otome_flg			= friendDataIUnit["otome_flg"].AsByte;
						data.friend_data[i].unit.lock_flg			= friendDataIUnit["lock_flg"].AsByte;

						// 他人のcard_idは6桁で送ってくるので、一旦16進数にして、そこに7と4をくっつけて10進数に戻す
						data.friend_data[i].unit.pcard_id		= GlobalData.UnitData.SetOtherUnit(friendDataIUnit["pcard_id"].AsULong);
						// Taken as sent, unlike pcard_id above, which goes through SetOtherUnit.
						data.friend_data[i].unit.card_id			= friendDataIUnit["card_id"].AsUInt;
						data.friend_data[i].unit.ori_card_id		= friendDataIUnit["ori_card_id"].AsUInt;
						data.friend_data[i].unit.rare				= friendDataIUnit["rare"].AsByte;
						data.friend_data[i].unit.company_id			= friendDataIUnit["company_id"].AsUShort;
						data.friend_data[i].unit.name				= friendDataIUnit["name"];
						data.friend_data[i].unit.exp				= friendDataIUnit["exp"].AsULong;
						data.friend_data[i].unit.limit_break_lv		= friendDataIUnit["limit_break_lv"].AsULong;
						data.friend_data[i].unit.equip_pcostume_id	= friendDataIUnit["equip_pcostume_id"].AsULong;
						data.friend_data[i].unit.base_hp			= friendDataIUnit["base_hp"].AsUShort;
						data.friend_data[i].unit.base_atk			= friendDataIUnit["base_atk"].AsUShort;
						data.friend_data[i].unit.base_def			= friendDataIUnit["base_def"].AsUShort;
						data.friend_data[i].unit.base_avoid			= friendDataIUnit["base_avoid"].AsUShort;
						data.friend_data[i].unit.base_luck			= friendDataIUnit["base_luck"].AsUShort;
						data.friend_data[i].unit.aks				= friendDataIUnit["aks"].AsUShort;
						data.friend_data[i].unit.critical			= friendDataIUnit["critical"].AsUShort;
						data.friend_data[i].unit.pitem_id0			= friendDataIUnit["pitem_id0"].AsULong;
						data.friend_data[i].unit.pitem_id1			= friendDataIUnit["pitem_id1"].AsULong;
						data.friend_data[i].unit.pitem_id2			= friendDataIUnit["pitem_id2"].AsULong;
						data.friend_data[i].unit.pitem_id3			= friendDataIUnit["pitem_id3"].AsULong;
						data.friend_data[i].unit.grow_id			= friendDataIUnit["grow_id"].AsULong;
						data.friend_data[i].unit.evo_id				= friendDataIUnit["evo_id"].AsUShort;
						data.friend_data[i].unit.skill_id0			= friendDataIUnit["skill_id0"].AsUShort;
						data.friend_data[i].unit.skill_lv0			= friendDataIUnit["skill_lv0"].AsUShort;
						data.friend_data[i].unit.skill_id1			= friendDataIUnit["skill_id1"].AsUShort;
						data.friend_data[i].unit.skill_lv1			= friendDataIUnit["skill_lv1"].AsUShort;
						data.friend_data[i].unit.skill_id_sp		= friendDataIUnit["skill_id_sp"].AsUShort;
						data.friend_data[i].unit.skill_lv_sp		= friendDataIUnit["skill_lv_sp"].AsUShort;
						data.friend_data[i].unit.passive_skill_id0	= friendDataIUnit["passive_skill_id0"].AsUShort;
						data.friend_data[i].unit.passive_skill_id1	= friendDataIUnit["passive_skill_id1"].AsUShort;
					}
					
					// Checked once per friend, after the optional unit is parsed.
					if (Time.realtimeSinceStartup > breakTimer)
					{
						// 重くならないように更新頻度管理
						breakTimer = Time.realtimeSinceStartup + 1;
						yield return null;
					}
				}
			}
			
			// 他のユーザーの衣装 所持衣装
			int costumePossesionCount = node["friend_costume_possesion"].Count;
			if (costumePossesionCount > 0)
			{
				SimpleJSON.JSONNode tmpNode = null;

				for (int i = 0; i < costumePossesionCount; ++i)
				{
					tmpNode = node["friend_costume_possesion"][i];

					GlobalData.CostumePossesionData data_costume_possesion =
						new GlobalData.CostumePossesionData() {
							owner		= GlobalData.CostumeOwnership.Friend,
							pcostume_id	= tmpNode["pcostume_id"].AsULong,
							costume_id	= tmpNode["costume_id"].AsUInt
						};

					// Every entry is registered with GlobalData marked as Friend ownership;
					// nothing from it is kept in QuestAllData.
					GlobalData.AddCostume(data_costume_possesion);
				}
			}

			// グローテーブルデータ取得
			data.grow_table = null;
			SimpleJSON.JSONNode growTable = node["grow_table"];
			if (growTable.Count > 0)
			{
				// One grow row per entry, each keyed by grow_id; friend units refer to their row
				// through their grow_id.
				data.grow_table = new GlobalData.UnitGrowTable[growTable.Count];
				
				SimpleJSON.JSONNode growTableI = null;
				
				for (int i = 0; i < data.grow_table.Length; ++i)
				{
					growTableI = growTable[i];
					data.grow_table[i] = new GlobalData.UnitGrowTable();
					data.grow_table[i].grow_id		= growTableI["grow_id"].AsULong;
					data.grow_table[i].hp			= growTableI["hp"].AsUShort;
					data.grow_table[i].atk			= growTableI["atk"].AsUShort;
					data.grow_table[i].def			= growTableI["def"].AsUShort;
					data.grow_table[i].hit			= growTableI["hit"].AsUShort;
					data.grow_table[i].avoid		= growTableI["avoid"].AsUShort;
					data.grow_table[i].luck			= growTableI["luck"].AsUShort;
					
					if (Time.realtimeSinceStartup > breakTimer)
					{
						// 重くならないように更新頻度管理
						breakTimer = Time.realtimeSinceStartup + 1;
						yield return null;
					}
				}
			}
			
			// バトルゲージデータ取得
			SimpleJSON.JSONNode battleGaugeData = node["battle_gauge_data"];
			// Only filled when the object has entries; otherwise battle_gauge_data keeps its
			// default value.
			if (battleGaugeData.Count > 0)
			{
				data.battle_gauge_data = new QuestData.BattleGaugeData();
				
				data.battle_gauge_data.base_hp				= battleGaugeData["base_hp"].AsUShort;
				data.battle_gauge_data.base_cost			= battleGaugeData["base_cost"].AsUShort;
				data.battle_gauge_data.gauge_start			= battleGaugeData["gauge_start"].AsUShort;
				data.battle_gauge_data.gauge_max			= battleGaugeData["gauge_max"].AsUShort;
			}
			
			// オリジナルスキルデータ取得
			data.skill_data = null;
			SimpleJSON.JSONNode skillData = node["skill_data"];
			if (skillData.Count > 0)
			{
				data.skill_data = new Battle.Script.Skills.ActiveSkillData[skillData.Count];
				for (int i = 0; i < data.skill_data.Length; ++i)
				{
					// Each skill entry's node is passed whole to the ActiveSkillData constructor,
					// which reads its own keys.
					data.skill_data[i] = new Battle.Script.Skills.ActiveSkillData(skillData[i]);
					
					if (Time.realtimeSinceStartup > breakTimer)
					{
						// 重くならないように更新頻度管理
						breakTimer = Time.realtimeSinceStartup + 1;
						yield return null;
					}
				}
			}

			// 曜日回数をセーブデータに置いてないときは取得時点で変更なし扱いになる
			if (node["day_of_the_week_count"] == "-1")
			{
				// The raw value is compared as the string "-1", which is turned into null instead
				// of a byte count.
				GlobalData.GetUserData().SetDayOfTheWeekCount(null);
			}
			else
			{
				// Any other value is parsed with AsByte and stored as the count.
				GlobalData.GetUserData().SetDayOfTheWeekCount(node["day_of_the_week_count"].AsByte);
			}

			// 曜日
			data.day_of_the_week = node["day_of_the_week"].AsByte;

			// 燃料補給缶データ取得
			data.oil_supply_can_itemData = null;
			SimpleJSON.JSONNode oilSupplyCan = node["oil_supply_can"];
			if (oilSupplyCan.Count > 0)
			{
				// One ItemData per oil_supply_can entry, in response order.
				data.oil_supply_can_itemData = new GlobalData.ItemData[oilSupplyCan.Count];
				
				SimpleJSON.JSONNode oilSupplyCanI = null;
				for (int i = 0; i < data.oil_supply_can_itemData.Length; ++i)
				{
					oilSupplyCanI = oilSupplyCan[i];

					data.oil_supply_can_itemData[i] = new GlobalData.ItemData();
					data.oil_supply_can_itemData[i].item_id			= oilSupplyCanI["item_id"].AsUShort;
					data.oil_supply_can_itemData[i].item_type		= (GlobalData.ITEM_TYPE)oilSupplyCanI["item_type"].AsByte;
					// The response keys item_name and item_detail fill name and data.
					data.oil_supply_can_itemData[i].name			= oilSupplyCanI["item_name"];
					data.oil_supply_can_itemData[i].data			= oilSupplyCanI["item_detail"];
					data.oil_supply_can_itemData[i].num				= oilSupplyCanI["item_num"].AsUInt;
					data.oil_supply_can_itemData[i].value			= oilSupplyCanI["item_value"].AsUInt;
					data.oil_supply_can_itemData[i].rare			= oilSupplyCanI["rare"].AsByte;
					
					if (Time.realtimeSinceStartup > breakTimer)
					{
						// 重くならないように更新頻度管理
						breakTimer = Time.realtimeSinceStartup + 1;
						yield return null;
					}
				}
			}

			// コイン取得数
			data.goal_complete_get_coin_num = node["goal_complete_get_coin_num"].AsByte;
		}
		
		// The parsed data becomes the coroutine's final Current, which the caller reads after
		// running this enumerator.
		yield return data;
	}
	
	/// <summary>
	/// <para>曜日回数の回復チケットの使用</para>
	/// <para>返り値：成功＝true  失敗＝false</para>
	/// </summary>
	public static IEnumerator SendResetDayOfTheWeekCountTicket()
	{
		// Sends only the request type; the reply is expected to carry a boolean result field.
		IEnumerator async = FuncBase
		(
			new FuncBaseParams("type", "SendResetDayOfTheWeekCountTicket")
		);

		yield return async;

		if (async.Current != null)
		{
			SimpleJSON.JSONNode node = (SimpleJSON.JSONNode)async.Current;
			// When the reply is missing or empty, no bool is yielded, so a caller checking for
			// true or false sees neither.
			if (node != null && node.Count > 0)
			{
				// 成功したかどうか
				yield return node["result"].AsBool;
				// Stops right after the result so nothing later replaces it as Current.
				yield break;
			}
		}
	}

	/// <summary>
	/// <para>曜日回数の回復コインの使用</para>
	/// </summary>
	public static IEnumerator SendResetDayOfTheWeekCountCoin()
	{
		// Like the ticket request, but the whole reply is wrapped in DayOfTheWeekCountCoinResult
		// instead of reduced to one flag.
		IEnumerator async = FuncBase
		(
			new FuncBaseParams("type", "SendResetDayOfTheWeekCountCoin")
		);

		yield return async;

		if (async.Current != null)
		{
			// The reply is handed to the constructor without an empty check; reading its fields is
			// left to that type.
			GlobalData.DayOfTheWeekCountCoinResult result =
				new GlobalData.DayOfTheWeekCountCoinResult((SimpleJSON.JSONNode)async.Current);

			yield return result;
			// Ends right after the result so it remains the last yielded value.
			yield break;
		}
	}

	/// <summary>
	/// メーカーシナリオ既読化
	/// </summary>
	public static IEnumerator SendCompanyScenarioRead(ushort companyId)
	{
		IEnumerator result = null;
		// The assignment inside yield return keeps a handle on the request so its Current can be
		// checked after it finishes.
		yield return result = FuncBase
		(
			new FuncBaseParams("type", "SendCompanyScenarioRead"),
			new FuncBaseParams("companyId", companyId.ToString())
		);
		
		// No reply ends the coroutine at once; a reply is not parsed, only its presence matters.
		if (result.Current == null)
		{
			yield break;
		}

		// Both paths end with no data for the caller; this method only sends the read request.
		yield return null;
	}

	// ---------------------------------------------
	// クエストスタート
	public static IEnumerator SendQuestStart(ulong map_id, ulong friend_user_id, byte useStrategyTicket, byte useCoin)
	{
		SimpleJSON.JSONNode node = null;
		
		// Every parameter is sent as its decimal string; useStrategyTicket and useCoin go as the
		// raw byte values given.
		IEnumerator result = FuncBase
		(
			new FuncBaseParams("type", "SendQuestStart"),
			new FuncBaseParams("mapId", map_id.ToString()),
			new FuncBaseParams("friendId", friend_user_id.ToString()),
			new FuncBaseParams("useStrategyTicket", useStrategyTicket.ToString()),
			new FuncBaseParams("useCoin", useCoin.ToString())
		);
		
		yield return result;
		
		// No reply means no state below is changed; oil, gold and the friend status keep their
		// previous values.
		if (result.Current == null)
		{
			// リザルト無し
			yield break;
		}
		
		node = (SimpleJSON.JSONNode)result.Current;
		if (node != null && node.Count > 0)
		{
			// Oil and gold are replaced with the server's values, not adjusted by a local cost.
			GlobalData.UpdateUserOil(node["oil"].AsUInt);
			GlobalData.UpdateUserGold(node["gold"].AsUInt);
			
			// 燃料回復時間は現在の燃料数から再計算させる
			GlobalData.GetUserData().update_time_oil = DateTime.ParseExact(node["update_time_oil"], "yyyy-MM-dd HH:mm:ss", null);
			// update_time_oil is assigned on the line above first, so this call runs after the
			// server's timestamp is in place; ParseExact throws if the text does not match the
			// format exactly.
			GlobalData.SetUserOilCheckTime();

			// 曜日回数をセーブデータに置いてないときは取得時点で変更なし扱いになる
			if (node["day_of_the_week_count"] == "-1")
			{
				GlobalData.GetUserData().SetDayOfTheWeekCount(null);
			}
			else
			{
				GlobalData.GetUserData().SetDayOfTheWeekCount(node["day_of_the_week_count"].AsByte);
			}

			// Stored on the pre-battle data so the battle flow can show whether a friend request
			// was sent; the byte is cast without a range check.
			GlobalData.m_PreBattleData.friend_status = (GlobalData.FriendConnectionStatus)node["send_friend_request_status"].AsByte;
		}
		
		// Ends with a null value, so callers cannot read a result from this method, only its side
		// effects.
		yield return null;
	}
}
