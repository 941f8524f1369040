/*
 * Sends game actions to the server through FuncBase and turns each JSON reply into result values
 * or into updates of the shared GlobalData state. Each request coroutine follows the same path. It
 * builds FuncBaseParams from a "type" name plus string-converted arguments and yields the FuncBase
 * enumerator. It stops with no result if that enumerator's final Current is null; otherwise it
 * casts Current to a SimpleJSON JSONNode and reads fields by key. Most readers fall back to a
 * default (zero, false, null or the cached GlobalData value) when the reply is empty. The preload
 * helpers start their coroutines on the shared s_Instance behaviour, and the gacha preload uses a
 * static flag so a second start is ignored while one request is in flight.
 */
using System;
using System.Collections;
using UnityEngine;
using Battle.Script.Units;
using Battle.Script.Effects;
using SimpleJSON;


/// <summary>
/// サーバーとの通信をまとめたデータ.
/// </summary>
public partial class ServerData : MonoBehaviour{

// ----------------------------
// クエスト結果の応答データ
// ----------------------------

	/// <summary>
	/// クエスト結果（GetQuestResult の応答）
	/// </summary>
	public struct QuestServerReply {
		/// <summary>
		/// Read first. When it equals Locked, every other field keeps its default and
		/// GetQuestResult changes nothing in GlobalData.
		/// </summary>
		public ExercisesData.ServerStatuses	server_status;	// 演習の受付状態
		public uint						exp_result;		// 取得経験値（総司令官）
		/// <summary>
		/// Treated as an increment: GetQuestResult adds it to the cached user gold, and does the
		/// same for iron and exp_result, while money_bonus is passed unchanged to
		/// UpdateUserMoneyBonus.
		/// </summary>
		public uint						gold;			// 取得金
		public uint						iron;			// 取得鉄
		public uint						money_bonus;	// 所持ボーナス資金
		public uint						unit_exp;		// 取得経験値（ユニット）
		/// <summary>
		/// Null when the reply's drop_item list is missing or empty; otherwise it holds one entry
		/// per list element, in reply order.
		/// </summary>
		public GlobalData.ItemData[]	drop_item;		// ドロップアイテム
		public QuestReply				quest_reply;	// クエスト（イベント）の結果
		public ExercisesReply			exercises_reply;// 演習の結果
		/// <summary>
		/// Read only when exercises_reply is non-empty, so it stays 0 for a reply without exercise
		/// data even though the key sits at the top level.
		/// </summary>
		public int						degree_id;		// 称号
		public SpecialExercisesReply	special_reply;	// 特別演習の結果
		/// <summary>
		/// Filled like drop_item, and each entry is also passed to GlobalData.UpdateItemData after
		/// the currency updates.
		/// </summary>
		public GlobalData.ItemData[]	perfect_item;	// 完全クリア報酬
		public byte						cg_complete;	// CGコンプリート
		public string					cg_complete_name;
	}

	/// <summary>
	/// クエスト（イベント）の結果
	/// </summary>
	public struct QuestReply {
		public byte		event_flg;				// イベント中か(1:イベント)
		/// <summary>
		/// The ex_clear bytes are copied only when quest_reply is non-empty, whatever event_flg
		/// holds.
		/// </summary>
		public byte		ex_clear0;
		public byte		ex_clear1;
		public byte		ex_clear2;
		/// <summary>
		/// This field and the ones below it are filled only when event_flg is exactly 1; for any
		/// other value they stay 0 and event_reward stays null.
		/// </summary>
		public ushort	event_item_id;
		public uint		event_item_num;
		public uint		get_event_item_num;
		public ulong	get_event_point;
		public ulong	event_point;
		public EventData.TotalRewardData[] event_reward;
	}

	/// <summary>
	/// 演習の結果
	/// </summary>
	public struct ExercisesReply {
		/// <summary>
		/// Both values stay 0 when the reply's exercises_reply object is missing or empty.
		/// </summary>
		public ulong	bp;				// 戦闘前のBP
		public ulong	bp_result;		// 獲得BP
	}

	/// <summary>
	/// 特別演習の結果（応答の special_reply には今は項目が無い）
	/// </summary>
	public struct SpecialExercisesReply {
	}

	/// <summary>
	/// 再生産画面のデータ（GetRemodelData の応答。今は項目が無い）
	/// </summary>
	public class RemodelAllData {
	}

// ----------------------------
// サーバーとの通信と結果処理
// ----------------------------
	
	public static IEnumerator GetQuestResult(
		ulong	map_id,
		byte	battle_result,
		int		exercises,
		int		special_exercises,
		byte	ex_clear0,
		byte	ex_clear1,
		byte	ex_clear2,
		ulong	enemy_player_id,
		ushort	now_wave,
		byte	expGetUnitNum,
		byte	friendSlotNo,
		ushort[]item_id,
		ushort[]item_num,
		byte	plus_exp_per,
		byte	plus_gold_per,
		byte	plus_point_per,
		byte	plus_interpersonal_point,
		ushort	photo_id,
		byte	photo_no,
		ulong	MVP_unit,
		bool	isBossMap,
		ushort	BossLv,
		uint	drop_gold,
		bool	isPicUp
	){
		// The id and count arrays go out as two separate comma-joined strings in the same order,
		// so each id is matched with the count at the same position.
		string itemIdArray = RodCoreExtensions.ToCSV<ushort>(item_id, ",");
		string itemNumArray = RodCoreExtensions.ToCSV<ushort>(item_num, ",");

		// Starts as an all-default struct, and that default is what the caller receives for an
		// empty reply.
		QuestServerReply data = new QuestServerReply();

		// サーバー通信
		IEnumerator result = FuncBase(
			new FuncBaseParams("type", "GetQuestResult"),
			new FuncBaseParams("map_id", map_id.ToString() ),
			new FuncBaseParams("result",battle_result.ToString() ),
			new FuncBaseParams("exercises",exercises.ToString()),
			new FuncBaseParams("special",special_exercises.ToString()),
			new FuncBaseParams("exClear0",ex_clear0.ToString()),
			new FuncBaseParams("exClear1",ex_clear1.ToString()),
			new FuncBaseParams("exClear2",ex_clear2.ToString()),
			new FuncBaseParams("enemyPlayerId",enemy_player_id.ToString()),
			new FuncBaseParams("now_wave", now_wave.ToString()),
			new FuncBaseParams("expGetUnitNum",expGetUnitNum.ToString() ),
			new FuncBaseParams("friendSlotNo",friendSlotNo.ToString() ),
			new FuncBaseParams("itemIdArray", itemIdArray),
			new FuncBaseParams("itemNumArray", itemNumArray),
			new FuncBaseParams("plus_exp_per",plus_exp_per.ToString() ),
			new FuncBaseParams("plus_gold_per",plus_gold_per.ToString() ),
			new FuncBaseParams("plus_point_per",plus_point_per.ToString() ),
			new FuncBaseParams("plus_interpersonal_point",plus_interpersonal_point.ToString() ),
			new FuncBaseParams("photo_id",photo_id.ToString() ),
			new FuncBaseParams("photo_no",photo_no.ToString() ),
			new FuncBaseParams("MVP_unit",MVP_unit.ToString() ),
			new FuncBaseParams("isBossMap",(isBossMap == true ? 1 : 0).ToString()),
			new FuncBaseParams("BossLv",BossLv.ToString()),
            new FuncBaseParams("drop_gold", drop_gold.ToString()),
            new FuncBaseParams("isPicUp", (isPicUp == true ? 1 : 0).ToString())
		);
		// After the nested request finishes, its last yielded value is the reply. A null Current
		// ends this coroutine without yielding any QuestServerReply, so callers must handle that
		// case separately from a Locked result.
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		if(json != null && json.Count >0){
			// The byte is cast straight to the enum. Any number other than Locked's therefore
			// takes the full parsing path below.
			data.server_status = (ExercisesData.ServerStatuses)json["server_status"].AsByte;

			if( data.server_status != ExercisesData.ServerStatuses.Locked ){
				data.exp_result = json["exp_result"].AsUInt;

				data.gold = json["gold"].AsUInt;
				data.iron = json["iron"].AsUInt;
				data.money_bonus = json["money_bonus"].AsUInt;
				data.unit_exp = json["unit_exp"].AsUInt;

				data.drop_item = null;
				// In SimpleJSON a missing key reports Count 0 just like an empty array, so both
				// cases leave drop_item null.
				if( json["drop_item"].Count > 0 ){
					data.drop_item = new GlobalData.ItemData[json["drop_item"].Count];
					for( int i=0; i<data.drop_item.Length; i++ ){
						data.drop_item[i] = new GlobalData.ItemData();
						// Keys in the reply differ from the ItemData field names: item_name goes
						// to name, item_detail to data, item_num to num and item_value to value.
						data.drop_item[i].item_id 			= json["drop_item"][i]["item_id"].AsUShort;
						data.drop_item[i].item_type 		= (GlobalData.ITEM_TYPE)json["drop_item"][i]["item_type"].AsByte;
						data.drop_item[i].name 				= json["drop_item"][i]["item_name"];
						data.drop_item[i].data 				= json["drop_item"][i]["item_detail"];
						data.drop_item[i].num 				= json["drop_item"][i]["item_num"].AsUInt;
						data.drop_item[i].value 			= json["drop_item"][i]["item_value"].AsUInt;
						data.drop_item[i].rare 				= json["drop_item"][i]["rare"].AsByte;
					}
				}

				// A fresh struct keeps every quest field at 0 when quest_reply is absent.
				data.quest_reply = new QuestReply();
				if( json["quest_reply"].Count > 0 ){
					data.quest_reply.event_flg			= json["quest_reply"]["event_flg"].AsByte;
					data.quest_reply.ex_clear0			= json["quest_reply"]["ex_clear0"].AsByte;
					data.quest_reply.ex_clear1			= json["quest_reply"]["ex_clear1"].AsByte;
					data.quest_reply.ex_clear2			= json["quest_reply"]["ex_clear2"].AsByte;

					// Event totals are read only for event quests. For example, event_flg 0
					// returns event_point 0 and event_reward null.
					if( data.quest_reply.event_flg == 1 ){
						data.quest_reply.event_item_id		= json["quest_reply"]["event_item_id"].AsUShort;
						data.quest_reply.event_item_num		= json["quest_reply"]["event_item_num"].AsUInt;
						data.quest_reply.get_event_item_num	= json["quest_reply"]["get_event_item_num"].AsUInt;
						data.quest_reply.get_event_point 	= json["quest_reply"]["get_event_point"].AsULong;
						data.quest_reply.event_point = json["quest_reply"]["event_point"].AsULong;

						data.quest_reply.event_reward		= null;
						if( json["quest_reply"]["event_reward"].Count > 0 ){
							// One TotalRewardData is created for each reward entry, copying its
							// event_point, name and achieve byte as sent.
							data.quest_reply.event_reward = new EventData.TotalRewardData[json["quest_reply"]["event_reward"].Count];
							for( int i=0; i<data.quest_reply.event_reward.Length; i++ ){
								data.quest_reply.event_reward[i] = new EventData.TotalRewardData();
								data.quest_reply.event_reward[i].event_point = json["quest_reply"]["event_reward"][i]["event_point"].AsULong;
								data.quest_reply.event_reward[i].name = json["quest_reply"]["event_reward"][i]["name"];
								data.quest_reply.event_reward[i].achieve = json["quest_reply"]["event_reward"][i]["achieve"].AsByte;
							}
						}
					}
				}

				data.exercises_reply = new ExercisesReply();
				if( json["exercises_reply"].Count > 0){
					// degree_id is taken here, inside the exercises branch, so it is only set
					// alongside BP data.
					data.degree_id = json["degree_id"].AsInt;
					data.exercises_reply.bp = json["exercises_reply"]["bp"].AsULong;
					data.exercises_reply.bp_result = json["exercises_reply"]["bp_result"].AsULong;

					// 昇進時の報酬アイテム作成
					if( json["reward_item_type1"].AsInt > 0 && json["reward_item_type2"].AsInt > 0 ){
						// アイテム×２
						ExercisesData.rankUpReward = new ExercisesData.RankUpReward();
						// Reached when reward_item_type1 and reward_item_type2 are both above 0. A
						// new RankUpReward replaces the shared ExercisesData.rankUpReward before
						// SetItem loads both items. When neither type is positive, the previous
						// shared value is left in place.
						ExercisesData.rankUpReward.SetItem(	json["reward_item_id1"].AsInt, 
															json["reward_item_desc1"],
															(ExercisesData.RankUpReward.RankUpRewardType)json["reward_item_type1"].AsInt,
															json["reward_item_amount1"].AsInt,
															json["reward_item_id2"].AsInt, 
															json["reward_item_desc2"],
															(ExercisesData.RankUpReward.RankUpRewardType)json["reward_item_type2"].AsInt,
															json["reward_item_amount2"].AsInt);
					}else if( json["reward_item_type1"].AsInt > 0 ){
						// アイテム×１
						ExercisesData.rankUpReward = new ExercisesData.RankUpReward();
						// Only type1 is positive, so only the id1, desc1, type1 and amount1 keys
						// are used, through the four-argument SetItem.
						ExercisesData.rankUpReward.SetItem(	json["reward_item_id1"].AsInt, json["reward_item_desc1"], (ExercisesData.RankUpReward.RankUpRewardType)json["reward_item_type1"].AsInt, json["reward_item_amount1"].AsInt);
					}else if( json["reward_item_type2"].AsInt > 0 ){
						// アイテム×１
						ExercisesData.rankUpReward = new ExercisesData.RankUpReward();
						// Only type2 is positive, so its item goes through the same four-argument
						// SetItem in the first slot.
						ExercisesData.rankUpReward.SetItem(	json["reward_item_id2"].AsInt, json["reward_item_desc2"], (ExercisesData.RankUpReward.RankUpRewardType)json["reward_item_type2"].AsInt, json["reward_item_amount2"].AsInt);
					}
				}

				// SpecialExercisesReply has no fields, so special_reply is always an empty struct.
				data.special_reply = new SpecialExercisesReply();
				if( json["special_reply"].Count > 0){
				}

				// Oil comes back as an absolute value from the server and replaces the cached
				// amount.
				GlobalData.UpdateUserOil(json["oil"].AsUInt);
				// update_time_oil must match "yyyy-MM-dd HH:mm:ss" exactly. Otherwise ParseExact
				// throws and the coroutine ends before gold, iron, exp and perfect items are
				// applied.
				GlobalData.GetUserData().update_time_oil = System.DateTime.ParseExact( json["update_time_oil"], "yyyy-MM-dd HH:mm:ss", null);
				// Runs after both oil and its update time are stored.
				GlobalData.SetUserOilCheckTime();
				data.perfect_item = null;
				if (json["perfect_item"].Count > 0) {
					data.perfect_item = new GlobalData.ItemData[json["perfect_item"].Count];
					for (int i = 0; i < data.perfect_item.Length; i++) {
						data.perfect_item[i] = new GlobalData.ItemData();
						data.perfect_item[i].item_id = json["perfect_item"][i]["item_id"].AsUShort;
						data.perfect_item[i].item_type = (GlobalData.ITEM_TYPE)json["perfect_item"][i]["item_type"].AsByte;
						data.perfect_item[i].name = json["perfect_item"][i]["item_name"];
						data.perfect_item[i].data = json["perfect_item"][i]["item_detail"];
						data.perfect_item[i].num = json["perfect_item"][i]["item_num"].AsUInt;
						data.perfect_item[i].value = json["perfect_item"][i]["item_value"].AsUInt;
						data.perfect_item[i].rare = json["perfect_item"][i]["rare"].AsByte;
					}
				}

				// cg_complete and its name are only copied into the result for the caller; nothing
				// in GlobalData changes for them here.
				data.cg_complete = json["cg_complete"].AsByte;
                data.cg_complete_name = json["cg_complete_name"];
				// Gold, iron and exp are added to the cached values. For example, cached gold 1000
				// and reply gold 250 call UpdateUserGold(1250).
				GlobalData.UpdateUserGold(GlobalData.GetUserData().gold + data.gold);
				GlobalData.UpdateUserIron(GlobalData.GetUserData().iron + data.iron);
				GlobalData.UpdateUserExp(GlobalData.GetUserData().exp + data.exp_result);
				GlobalData.UpdateUserMoneyBonus( data.money_bonus );

				// Perfect-clear items reach the inventory only after the currency updates, one
				// UpdateItemData call per entry; a null array skips this step.
				if (data.perfect_item != null) {

					for (int i = 0; i < data.perfect_item.Length; i++) {
						GlobalData.UpdateItemData(data.perfect_item[i]);
					}
				}
			}
		}

		// Final yielded value; callers read it from Current as a QuestServerReply.
		yield return data;
	}
	
	//-----------------------------
	// 演習開始時のスタミナ送信
	//-----------------------------
	public static IEnumerator SendExercisesStart(){
		IEnumerator result = FuncBase(
			new FuncBaseParams("type", "SendExercisesStart")
		);
		// A null Current from the request ends this coroutine with no status value.
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		ExercisesData.ServerStatuses server_reply = (ExercisesData.ServerStatuses)json["server_status"].AsByte;
		// The final Current is a StaminaResult only for Completed. Any other status is yielded as
		// the ServerStatuses value itself, so callers must check the type of Current before
		// casting it.
		if (server_reply == (ExercisesData.ServerStatuses.Completed)){
			yield return new StaminaResult(json);
		}
		else{
			yield return server_reply;
		}
	}

	//-----------------------------
	// スタミナの回復値を更新
	//-----------------------------
	public static IEnumerator UpdateStamina(){
		IEnumerator result = FuncBase(
			new FuncBaseParams("type", "UpdateStamina")
		);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		ExercisesData.ServerStatuses server_reply = (ExercisesData.ServerStatuses)json["server_status"].AsByte;
		// Same result contract as SendExercisesStart: a StaminaResult built from the whole reply
		// on Completed, otherwise the raw status.
		if (server_reply == ExercisesData.ServerStatuses.Completed){
			yield return new StaminaResult(json);
		}
		else{
			yield return server_reply;
		}
	}


	//-----------------------------
	// 特別演習の派遣時送信
	//-----------------------------
	public static IEnumerator SendSpecialExercisesStart(){
		IEnumerator result = FuncBase(
			new FuncBaseParams("type", "SendSpecialExercisesStart")
		);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		// The final yielded value is null, so no reply data reaches the caller.
		yield return null;
	}

	//-----------------------------
	// 石油回復
	//-----------------------------
	public static IEnumerator SendOilRecov(uint plusOil, uint nextMoney, uint nextMoneyBonus, uint nextGold){
		// サーバー通信
		IEnumerator result = FuncBase(
			new FuncBaseParams("type", "SendOilRecov"),
			new FuncBaseParams("plusOil", plusOil.ToString() ),
			new FuncBaseParams("nextMoney", nextMoney.ToString() ),
			new FuncBaseParams("nextMoneyBonus", nextMoneyBonus.ToString() ),
			new FuncBaseParams("nextGold", nextGold.ToString() )
		);
		yield return result; if( result.Current==null ) yield break;

		// Oil and its update time are stored exactly as the server returns them, not computed from
		// plusOil. An empty reply leaves both unchanged.
		JSONNode json = (JSONNode)result.Current;
		if(json != null && json.Count >0){
			GlobalData.UpdateUserOil(json["oil"].AsUInt);
			GlobalData.GetUserData().update_time_oil = System.DateTime.ParseExact( json["update_time_oil"], "yyyy-MM-dd HH:mm:ss", null);
			GlobalData.SetUserOilCheckTime();
		}
		// Yields null, so callers read the new oil state from GlobalData rather than from Current.
		yield return null;
	}

	
	//=========================================================================
	//=========================================================================
	#region UITest

	public static void PreloadRemodelData(){
		// s_Instance is a Unity object, so a missing or destroyed instance converts to false and
		// nothing starts. The flag also skips a start while a remodel preload is marked active.
		if( !s_Instance || preloadGetRemodelDataActive ){
			return;
		}

		// The coroutine runs on the shared instance because this static method has no behaviour of
		// its own to run it on.
		s_Instance.StartCoroutine(s_Instance.PreloadGetRemodelData());
	}

	//-----------------------------
	// 再生産データ取得
	//-----------------------------
	private IEnumerator PreloadGetRemodelData(){
		yield return null;
	}
	//-----------------------------
	// 再生産データ取得
	//-----------------------------
	public static IEnumerator GetRemodelData(){
		// Returns an empty RemodelAllData without contacting the server.
		yield return new RemodelAllData();
	}
	
	//-----------------------------
	// 強化コマンド
	//-----------------------------
	public static IEnumerator UnitTraining(
		ulong	pcard_id,
		ushort[]item_id,
		ushort[]item_num
	){
		// Ids and counts are sent as two comma-joined strings in matching order.
		string itemIdArray = RodCoreExtensions.ToCSV<ushort>(item_id, ",");
		string itemNumArray = RodCoreExtensions.ToCSV<ushort>(item_num, ",");

		IEnumerator result = FuncBase(
			 new FuncBaseParams("type", "UnitTraining")
			,new FuncBaseParams("pcardId", pcard_id.ToString())
			,new FuncBaseParams("itemIdArray", itemIdArray)
			,new FuncBaseParams("itemNumArray", itemNumArray)
		);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		// The cached exp is read first as a fallback, so an empty reply yields the unit's current
		// exp. For example, cached 500 and reply exp 800 yield 800.
		ulong exp = GlobalData.GetUnitData(pcard_id).exp;
		if(json != null && json.Count >0){
			exp = json["exp"].AsULong;
		}

		yield return exp;
	}
	
	//-----------------------------
	// 進化コマンド
	//-----------------------------
	public static IEnumerator UnitEvolution(
		ulong	pcard_id,
		uint	money
	){
		IEnumerator result = FuncBase(
			 new FuncBaseParams("type", "UnitEvolution")
			,new FuncBaseParams("pcardId", pcard_id.ToString())
			,new FuncBaseParams("money", money.ToString())
		);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		// An empty reply returns this default ReceiveEvolution with nothing filled.
		RemodelData.ReceiveEvolution data = new RemodelData.ReceiveEvolution();
		if(json != null && json.Count >0){
			// unit stays null unless the unit_data object has at least one key.
			data.unit = null;
			if( json["unit_data"].Count > 0 ){
				data.unit = new GlobalData.UnitData();
				data.unit.stand_img 		= json["unit_data"]["stand_img"];
				data.unit.name 				= json["unit_data"]["name"];
				// Enum fields are cast directly from the numeric values in the reply;
				// attack_effect is read as a ushort and the others as bytes.
				data.unit.terrain 			= (TERRAIN)	json["unit_data"]["terrain"].AsByte;
				data.unit.weapon 			= (WEAPON_KIND)json["unit_data"]["weapon"].AsByte;
				data.unit.attack_kind 		= (ATTACK)	json["unit_data"]["attack_kind"].AsByte;
				data.unit.attack_effect 	= (ATTACK_EFFECT_TYPE)json["unit_data"]["attack_effect"].AsUShort;
				data.unit.range_type 		= (RANGE_TYPE)json["unit_data"]["range_type"].AsByte;

				data.unit.otome_flg 		= json["unit_data"]["otome_flg"].AsByte;
				data.unit.lock_flg 			= json["unit_data"]["lock_flg"].AsByte;

				data.unit.pcard_id 			= json["unit_data"]["pcard_id"].AsULong;
				data.unit.card_id 			= json["unit_data"]["card_id"].AsUInt;
				data.unit.ori_card_id 		= json["unit_data"]["ori_card_id"].AsUInt;
				data.unit.rare 				= json["unit_data"]["rare"].AsByte;
				data.unit.company_id 		= json["unit_data"]["company_id"].AsUShort;
				
				data.unit.exp				= json["unit_data"]["exp"].AsULong;
				data.unit.limit_break_lv 	= json["unit_data"]["limit_break_lv"].AsULong;
				data.unit.equip_pcostume_id = json["unit_data"]["equip_pcostume_id"].AsULong;
				
				data.unit.base_hp 			= json["unit_data"]["base_hp"].AsUShort;
				data.unit.base_atk 			= json["unit_data"]["base_atk"].AsUShort;
				data.unit.base_def 			= json["unit_data"]["base_def"].AsUShort;
				data.unit.base_avoid 		= json["unit_data"]["base_avoid"].AsUShort;
				data.unit.base_luck 		= json["unit_data"]["base_luck"].AsUShort;
				data.unit.aks 				= json["unit_data"]["aks"].AsUShort;
				data.unit.critical 			= json["unit_data"]["critical"].AsUShort;

				data.unit.pitem_id0 		= json["unit_data"]["pitem_id0"].AsULong;	
				data.unit.pitem_id1 		= json["unit_data"]["pitem_id1"].AsULong;	
				data.unit.pitem_id2 		= json["unit_data"]["pitem_id2"].AsULong;
				data.unit.pitem_id3 		= json["unit_data"]["pitem_id3"].AsULong;
				
				data.unit.grow_id 			= json["unit_data"]["grow_id"].AsULong;
				data.unit.evo_id 			= json["unit_data"]["evo_id"].AsUShort;
				data.unit.skill_id0 		= json["unit_data"]["skill_id0"].AsUShort;
				data.unit.skill_lv0 		= json["unit_data"]["skill_lv0"].AsUShort;
				data.unit.skill_id1 		= json["unit_data"]["skill_id1"].AsUShort;
				data.unit.skill_lv1 		= json["unit_data"]["skill_lv1"].AsUShort;
				data.unit.skill_id_sp		= json["unit_data"]["skill_id_sp"].AsUShort;
				data.unit.skill_lv_sp		= json["unit_data"]["skill_lv_sp"].AsUShort;
				data.unit.passive_skill_id0 = json["unit_data"]["passive_skill_id0"].AsUShort;
				data.unit.passive_skill_id1 = json["unit_data"]["passive_skill_id1"].AsUShort;
				data.unit.price 			= json["unit_data"]["price"].AsInt;
			}

			
			
			// grow is never null after a non-empty reply: it starts as an empty table and is
			// filled only when grow_table has keys; evo below works the same way.
			data.grow = new GlobalData.UnitGrowTable();
			if( json["grow_table"].Count > 0 ){
				data.grow = new GlobalData.UnitGrowTable();
				data.grow.grow_id = json["grow_table"]["grow_id"].AsULong;
				data.grow.hp = json["grow_table"]["hp"].AsUShort;
				data.grow.atk = json["grow_table"]["atk"].AsUShort;
				data.grow.def = json["grow_table"]["def"].AsUShort;
				data.grow.hit = json["grow_table"]["hit"].AsUShort;
				data.grow.avoid = json["grow_table"]["avoid"].AsUShort;
				data.grow.luck = json["grow_table"]["luck"].AsUShort;
			}
			
			data.evo = new GlobalData.UnitEvolutionTable();
			if( json["evo_table"].Count > 0 ){
				data.evo = new GlobalData.UnitEvolutionTable();
				data.evo.evo_id = json["evo_table"]["evo_id"].AsUShort;
				data.evo.item_id = null;
				data.evo.item_num = null;
				data.evo.gold = json["evo_table"]["gold"].AsUInt;

				// Both arrays take their length from item_id, so item_num is read at the same
				// indexes. For example, two ids read item_num[0] and item_num[1].
				if( json["evo_table"]["item_id"].Count > 0 ){
					data.evo.item_id = new ushort[json["evo_table"]["item_id"].Count];
					data.evo.item_num = new uint[json["evo_table"]["item_id"].Count];

					for( int i=0; i<data.evo.item_id.Length; i++ ){
						data.evo.item_id[i] = json["evo_table"]["item_id"][i].AsUShort;
						data.evo.item_num[i] = json["evo_table"]["item_num"][i].AsUInt;
					}
				}
			}

			// cosp always exists after a non-empty reply; owner becomes User only when the costume
			// object is present.
			data.cosp = new GlobalData.CostumePossesionData();
			if(json["costume"].Count > 0){
				data.cosp.owner = GlobalData.CostumeOwnership.User;
				data.cosp.pcostume_id = json["costume"]["pcostume_id"].AsUShort;
				data.cosp.costume_id = json["costume"]["costume_id"].AsUShort;
			}
		}

		yield return data;
	}

	//-----------------------------
	// 再誕
	//-----------------------------
	public static IEnumerator UnitRare(
		ulong	card_id,
		uint	rare
	){
		IEnumerator result = FuncBase(
			 new FuncBaseParams("type", "UnitRare")
			,new FuncBaseParams("cardId", card_id.ToString())
			,new FuncBaseParams("rare", rare.ToString())
		);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		GlobalData.UnitRare data = new GlobalData.UnitRare();
		// Unlike the other unit commands, this only checks for null, so an empty object still runs
		// every read and gives zero values.
		if(json != null ){
			data.grow_id = json["grow_id"].AsULong;
			data.hp 	 = json["hp"].AsUShort;
			data.atk 	 = json["atk"].AsUShort;
			data.def 	 = json["def"].AsUShort;
			data.aks 	 = json["aks"].AsUShort;
			data.critical= json["critical"].AsUShort;
			data.luck 	 = json["luck"].AsUShort;
			data.card_id = json["card_id"].AsUInt;
			data.rare 	 = json["rare"].AsByte;
			data.terrain = (TERRAIN)json["terrain"].AsByte;
			data.weapon  = (WEAPON_KIND)json["weapon"].AsByte;
			data.passive_skill_id1 = json["passive_skill_id1"].AsUShort;

			data.unit_grow_table = null;
			if( json["grow_table"].Count > 0 ){
				// One UnitGrowTable is built per array element, and the field stays null when
				// grow_table is empty.
				data.unit_grow_table = new GlobalData.UnitGrowTable[json["grow_table"].Count];
				for( int i=0; i<data.unit_grow_table.Length; i++ ){
					data.unit_grow_table[i] = new GlobalData.UnitGrowTable();
					data.unit_grow_table[i].grow_id = json["grow_table"][i]["grow_id"].AsULong;
					data.unit_grow_table[i].hp = json["grow_table"][i]["hp"].AsUShort;
					data.unit_grow_table[i].atk = json["grow_table"][i]["atk"].AsUShort;
					data.unit_grow_table[i].def = json["grow_table"][i]["def"].AsUShort;
					data.unit_grow_table[i].hit = json["grow_table"][i]["hit"].AsUShort;
					data.unit_grow_table[i].avoid = json["grow_table"][i]["avoid"].AsUShort;
					data.unit_grow_table[i].luck = json["grow_table"][i]["luck"].AsUShort;
				}
			}

			data.costume_id = json["costume_id"].AsUInt;
		}

		yield return data;
	}

	//-----------------------------
	// リミットブレーク
	//-----------------------------
	public static IEnumerator UnitLimitBreak(
		ulong	pcard_id,
		uint	itemnum1,
		uint	itemnum2,
		uint	money,
		ushort itemid1,
		ushort itemid2
	){
		IEnumerator result = FuncBase(
			 new FuncBaseParams("type", "UnitLimitBreak")
			,new FuncBaseParams("pcardId", pcard_id.ToString())
			,new FuncBaseParams("itemnum1", itemnum1.ToString())
			,new FuncBaseParams("itemnum2", itemnum2.ToString())
			,new FuncBaseParams("itemid1", itemid1.ToString())
			,new FuncBaseParams("itemid2", itemid2.ToString())
			,new FuncBaseParams("money", money.ToString())
		);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		// Same fallback as UnitTraining: the cached limit_break_lv is returned when the reply is
		// empty.
		ulong limit_break_lv = GlobalData.GetUnitData(pcard_id).limit_break_lv;
		if(json != null && json.Count >0){
			limit_break_lv = json["limit_break_lv"].AsULong;
		}

		yield return limit_break_lv;
	}

	//-----------------------------
	// スキルレベルアップ
	//-----------------------------
	public static IEnumerator UnitSkillLvUp(
		ulong	pcard_id
	){
		IEnumerator result = FuncBase(
			new FuncBaseParams("type", "UnitSkillLvUp"),
			new FuncBaseParams("pcardId", pcard_id.ToString())
		);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		// Starts false, so an empty reply reads as failure.
		bool success = false;
		if(json != null && json.Count >0){
			success = json["success"].AsBool;
		}

		yield return success;
	}

	//-----------------------------
	// SPスキルレベルアップ
	//-----------------------------
	public static IEnumerator UnitSkillSpLvUp(
		ulong	pcard_id,
		ulong	material_id
	){
		IEnumerator result = FuncBase(
			 new FuncBaseParams("type", "UnitSkillSPLvUp")
			,new FuncBaseParams("pcardId", pcard_id.ToString())
			,new FuncBaseParams("materialId", material_id.ToString())
	 	);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		// Same rule as UnitSkillLvUp: an empty reply returns false.
		bool success = false;
		if(json != null && json.Count >0){
			success = json["success"].AsBool;
		}

		yield return success;
	}

	//-----------------------------
	// パーツの売却
	//-----------------------------
	public static IEnumerator EquipItemSale(ulong[] pitem_id){
		bool callSucceeded = false;
		// All selected part ids travel in one comma-joined string.
		string idArray = RodCoreExtensions.ToCSV<ulong>(pitem_id, ",");
		IEnumerator result = FuncBase(
			new FuncBaseParams("type", "EquipItemSale"),
			new FuncBaseParams("pitemId", idArray)
		);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		if(json != null && json.Count >0){
			// Success means only that a non-empty reply arrived. The gold value is passed to
			// UpdateUserGold as the new total, unlike GetQuestResult, which adds its gold to the
			// cached value.
			callSucceeded = true;
			GlobalData.UpdateUserGold(json["gold"].AsUInt);
		}

		yield return callSucceeded;
	}

	//-----------------------------
	// アイテムの売却
	//-----------------------------
	public static IEnumerator ElementItemSale(ushort[] item_id, int[] saleCount, uint gold)
	{
		uint receive_gold = 0;

		string idArray = RodCoreExtensions.ToCSV<ushort>(item_id, ",");
		string saleCountArray = RodCoreExtensions.ToCSV<int>(saleCount, ",");

		IEnumerator result = FuncBase(
			 new FuncBaseParams("type", "ElementItemSale")
			,new FuncBaseParams("itemId", idArray)
			,new FuncBaseParams("saleCount", saleCountArray)
			,new FuncBaseParams("gold", gold.ToString())
		);
		yield return result; if( result.Current==null ) yield break;

		JSONNode json = (JSONNode)result.Current;
		if(json != null && json.Count >0){
			// The server's gold value is returned to the caller and not written to GlobalData
			// here; the result is 0 when the reply is empty.
			receive_gold = json["gold"].AsUInt;
		}

		yield return receive_gold;
	}
	#endregion // UITest


	//-----------------------------
	// ガチャのプリロード.
	//-----------------------------
	public static void PreloadGatchaData(){
		// Same guards as PreloadRemodelData, using the gacha flag.
		if( !s_Instance || preloadGetGatchaDataActive ){
			return;
		}

		s_Instance.StartCoroutine(s_Instance.PreloadGetGatchaData());
	}

	//-----------------------------
	// ガチャの結果を取得
	//-----------------------------
	private IEnumerator PreloadGetGatchaData(){
		// Set before the first yield, so the flag is already true when StartCoroutine returns and
		// a repeated PreloadGatchaData call is ignored.
		preloadGetGatchaDataActive = true;
		// preloadedGatchaResult stores the FuncBase enumerator itself, so its reply is read later
		// from that enumerator's Current.
		yield return preloadedGatchaResult = FuncBase(
			new FuncBaseParams("type", "GetGachaData")
		);
		// Cleared only after the request has finished, which allows a new preload again.
		preloadGetGatchaDataActive = false;
	}


}
