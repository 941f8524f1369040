/*
 * Wraps individual server requests as static coroutines for exercises, shop purchases, cards, VIP,
 * news and notices. Nearly every method follows one path: it yields the enumerator returned by
 * FuncBase, treats a null Current on that enumerator as no reply, casts the reply to a SimpleJSON
 * node, copies the fields it needs into game structs or arrays, and yields that object last so the
 * caller can read it as the coroutine's final Current. The special-exercises request can be
 * started early through PreloadSpecialExercisesData; the preload flag and the stored result are
 * static state, and GetSpecialExercisesData waits on that flag and then consumes the stored
 * result. A few methods also change shared state directly, such as ItemUse updating user oil and
 * box level, and LoadNotice raising OnNewsUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using Battle;
using Battle.Script;
using Battle.Script.Maps;
using Battle.Script.Units;


public partial class ServerData : UnityEngine.MonoBehaviour
{
	/**
	 *	VSデータ（GetVsUserData の応答）
	 */
	public struct VsData
	{
		/// <summary>
		/// Filled by GetVsData from the exercises_data object, where the JSON keys differ from
		/// these names: vs_point comes from bp, vs_lanking from rank and winning_count from
		/// cv_count.
		/// </summary>
		public uint vs_point;		// 勝利ポイント
		public uint vs_lanking;		// 順位
		public uint win_count;		// 勝利数
		public uint lose_count;		// 敗北数
		public uint winning_count;	// 連勝数
	}

//=========================================================================================================
//サーバコネクタ部分
//=========================================================================================================
	
	/**
	 *	装備分解サーバ交通データ
	 */
	public static IEnumerator GetEquipDisassembly()
	{
		IEnumerator result = null;
		// Assigning inside the yield keeps the request enumerator in result, so its Current can be
		// read as the reply once the coroutine driver has run it.
		yield return result = FuncBase (new FuncBaseParams ("type", "GetEquipDisassembly"));
		// With no reply the coroutine stops without yielding data, so the last value it yielded is
		// the request enumerator rather than an EquipDisassemblyData.
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		// Yielded even when the reply has no disassembly group, in which case the three counts
		// stay at their default of zero.
		EquipDisassemblyMng.EquipDisassemblyData	data = new EquipDisassemblyMng.EquipDisassemblyData();
		if(json != null)
		{
			if(json.Count > 0)
			{
				if(json["equip_disassembly_data"].Count > 0)
				{
					data.count_r = json["equip_disassembly_data"]["count_r"].AsUShort;
					data.count_sr = json["equip_disassembly_data"]["count_sr"].AsUShort;
					data.count_ssr = json["equip_disassembly_data"]["count_ssr"].AsUShort;
					// The five rates are not stored in the returned data; they go straight to
					// EquipDisassemblyMng in the order n, hn, r, sr, ssr.
					EquipDisassemblyMng.SetDisassemblyRates(json["equip_disassembly_data"]["rate_n"].AsInt, json["equip_disassembly_data"]["rate_hn"].AsInt,
						json["equip_disassembly_data"]["rate_r"].AsInt, json["equip_disassembly_data"]["rate_sr"].AsInt, json["equip_disassembly_data"]["rate_ssr"].AsInt);
				}
			}
		}
		// This final value is what callers read from Current as the parsed reply.
		yield return data;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}


	/**
	 *	装備分解サーバ交通データ
	 */
	public static IEnumerator SendEquipDisassembly(UInt64[] pitemId, byte rarity)
	{
		// The ids are sent as one comma-joined string, so {5, 9, 12} becomes "5,9,12".
		string pitemIdArray = RodCoreExtensions.ToCSV(pitemId, ",");
		IEnumerator result = null;
		// Rarity is sent as its decimal text, for example 3 becomes "3".
		yield return result = FuncBase (new FuncBaseParams ("type", "EquipDisassembly"), new FuncBaseParams ("pitemId", pitemIdArray), new FuncBaseParams ("rarity", rarity.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		// If the reply lacks the disassembly group, the counts inside equip_disassembly_data keep
		// their defaults while is_special and present_data are still read.
		EquipDisassemblyMng.DisassemblyServerReply	data = new EquipDisassemblyMng.DisassemblyServerReply();
		if(json != null)
		{
			if(json.Count > 0)
			{
				if(json["equip_disassembly_data"].Count > 0)
				{
					data.equip_disassembly_data.count_r = json["equip_disassembly_data"]["count_r"].AsUShort;
					data.equip_disassembly_data.count_sr = json["equip_disassembly_data"]["count_sr"].AsUShort;
					data.equip_disassembly_data.count_ssr = json["equip_disassembly_data"]["count_ssr"].AsUShort;
				}
				// Read outside the group check, so it is filled whenever the reply itself is
				// non-empty.
				data.is_special = json["is_special"].AsBool;
				// present_data stays null rather than an empty array when the reply carries no
				// presents, so callers must test for null.
				data.present_data = null;
				if(json["present_data"].Count > 0)
				{
					// One element per entry in the reply's present_data array, each constructed
					// before its fields are set.
					data.present_data = new GlobalData.PresentData[json["present_data"].Count];
					for(int i = 0; i < data.present_data.Length; i++)
					{
						data.present_data[i] = new GlobalData.PresentData();
						data.present_data[i].present_id 	= json["present_data"][i]["present_id"].AsULong;
						data.present_data[i].received 		= json["present_data"][i]["received"].AsByte;
						// The type arrives as a byte and is cast straight to PRESENT_TYPE without
						// a range check.
						data.present_data[i].type 			= (GlobalData.PRESENT_TYPE)json["present_data"][i]["type"].AsByte;
						data.present_data[i].name 			= (string)json["present_data"][i]["name"];
						data.present_data[i].info 			= (string)json["present_data"][i]["info"];
						data.present_data[i].id 			= json["present_data"][i]["id"].AsUInt;
						data.present_data[i].rare 			= json["present_data"][i]["rare"].AsByte;
						data.present_data[i].show_flg 		= json["present_data"][i]["show_flg"].AsByte;
						data.present_data[i].num 			= json["present_data"][i]["num"].AsULong;
						// ParseExact throws FormatException unless upd matches the pattern
						// exactly; the null provider means the current culture is used.
						data.present_data[i].upd 			= DateTime.ParseExact(json["present_data"][i]["upd"], "yyyy-MM-dd HH:mm:ss", null);
					}
				}
			}
		}
		yield return data;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}

	/**
	 * 特殊演習マップデータ プリロードサーバ交通
	 * ・プリロードで実行後Mng側で同文字実行時に使用される
	 */
	public static void PreloadSpecialExercisesData()
	{
		// Returns without doing anything when there is no instance to run a coroutine on or a
		// preload is already running, so at most one preload is in flight at a time.
		if(s_Instance == null || preloadGetSpecialExercisesDataActive )
			return;	//nop

		// A static method cannot start a coroutine itself, so the request runs on the single
		// stored instance.
		s_Instance.StartCoroutine( s_Instance.PreloadGetSpecialExercisesData() );
	}

	/// <summary>
	/// Instance coroutine behind PreloadSpecialExercisesData; it leaves the request enumerator in
	/// preloadedSpecialExercisesResult for GetSpecialExercisesData to pick up.
	/// </summary>
	IEnumerator PreloadGetSpecialExercisesData()
	{
		// Set before the request so a GetSpecialExercisesData call made meanwhile waits instead of
		// sending a second request.
		preloadGetSpecialExercisesDataActive = true;
		// The stored enumerator is the same object GetSpecialExercisesData later reads its reply
		// from.
		yield return preloadedSpecialExercisesResult = FuncBase (new FuncBaseParams ("type", "GetSpecialExercisesData"));
		// Cleared only after the nested request has been run, which releases the waiting loop in
		// GetSpecialExercisesData.
		preloadGetSpecialExercisesDataActive = false;
	}

	/**
	 * 特殊演習マップデータ サーバ交通データ
	 */
	public static IEnumerator GetSpecialExercisesData()
	{
		
		// Waits one frame per pass while a preload is still running so its result is used rather
		// than duplicated.
		while(preloadGetSpecialExercisesDataActive)
			yield return null;

		// Takes the preloaded request and clears the field, so each preload is consumed once and a
		// later call sends its own request.
		IEnumerator result = preloadedSpecialExercisesResult;
		preloadedSpecialExercisesResult = null;
		// With no preloaded result the request is sent here, so the method works whether or not
		// PreloadSpecialExercisesData ran.
		if(null == result)	//Preloadが実行されていない
			yield return result = FuncBase (new FuncBaseParams ("type", "GetSpecialExercisesData"));//そのまま通信
			
		// This check covers both the preloaded and the direct request.
		if(result.Current == null)
		{
			yield break;
		}

		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		SpecialExercisesData.SpecialExercisesDataGroup	data = new SpecialExercisesData.SpecialExercisesDataGroup();
		if(json != null)
		{
			if(json.Count > 0)
			{
				if(json["special_exercises_data_group"].Count > 0)
				{
					data.map_id 		= json["special_exercises_data_group"]["map_id"].AsULong;
					data.map_name 		= (string)json["special_exercises_data_group"]["map_name"];
					data.country_id 	= json["special_exercises_data_group"]["country_id"].AsUShort;
					// battle_type and the three enemy kinds arrive as bytes and are cast straight
					// to their enums.
					data.battle_type 	= (Battle.Script.Maps.BATTLEFIELD)json["special_exercises_data_group"]["battle_type"].AsByte;
					data.form_index0 	= json["special_exercises_data_group"]["form_index0"].AsUShort;
					data.form_index1 	= json["special_exercises_data_group"]["form_index1"].AsUShort;
					data.enemy0 		= (Battle.Script.Units.WEAPON_KIND)json["special_exercises_data_group"]["enemy0"].AsByte;
					data.enemy1 		= (Battle.Script.Units.WEAPON_KIND)json["special_exercises_data_group"]["enemy1"].AsByte;
					data.enemy2 		= (Battle.Script.Units.WEAPON_KIND)json["special_exercises_data_group"]["enemy2"].AsByte;
					data.challenge_count= json["special_exercises_data_group"]["challenge_count"].AsULong;

					// item_data stays null rather than an empty array when the map lists no items.
					data.item_data = null;
					if(json["special_exercises_data_group"]["item_data"].Count > 0)
					{
						data.item_data = new GlobalData.ItemData[json["special_exercises_data_group"]["item_data"].Count];
						for(int i = 0; i < data.item_data.Length; i++)
						{
							data.item_data[i] = new GlobalData.ItemData();
							data.item_data[i].item_id = json["special_exercises_data_group"]["item_data"][i]["item_id"].AsUShort;
							data.item_data[i].item_type = (GlobalData.ITEM_TYPE)json["special_exercises_data_group"]["item_data"][i]["item_type"].AsByte;
							// The JSON keys differ from the field names: item_name fills name,
							// item_detail fills data, item_num fills num and item_value fills
							// value.
							data.item_data[i].name = (string)json["special_exercises_data_group"]["item_data"][i]["item_name"];
							data.item_data[i].data = (string)json["special_exercises_data_group"]["item_data"][i]["item_detail"];
							data.item_data[i].num = json["special_exercises_data_group"]["item_data"][i]["item_num"].AsUInt;
							data.item_data[i].value = json["special_exercises_data_group"]["item_data"][i]["item_value"].AsUInt;
							data.item_data[i].rare = json["special_exercises_data_group"]["item_data"][i]["rare"].AsByte;
						}
					}

				}
			}
		}
		yield return data;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}

	/**
	 *	デモタッププロダクト_サーバ交通データ
	 */
	public static IEnumerator GetProductListData()
	{
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "GetProductList"));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		// Unlike most methods here, the yielded value is null, not an empty object, when the reply
		// has no products.
		IAPButtonManager.ProductItemData[]	data = null;
		if(json != null)
		{
			if(json.Count > 0)
			{
				//ここから、お返事データの取得・格納を行っていくよ。
				if(json["productData"].Count > 0)
				{
					// One element per entry in the reply's productData array.
					data = new IAPButtonManager.ProductItemData[json["productData"].Count];
					for(int i = 0; i < data.Length; i++)
					{
						data[i].product_id = (string)json["productData"][i]["product_id"];
						data[i].price = json["productData"][i]["price"].AsUInt;
						data[i].product_type = (IAPButtonManager.PRODUCT_TYPE)json["productData"][i]["product_type"].AsByte;
						data[i].info = (string)json["productData"][i]["info"];
						data[i].isEnable = json["productData"][i]["isEnable"].AsBool;
						data[i].isX2Flag = json["productData"][i]["isX2Flag"].AsBool;
					}
				}
			}
		}
		yield return data;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}


	/**
	 * 課金成功時のレシート検証
	 * サーバーがレシートを認めたときだけ、購入後の所持数を返す
	 */
	public static IEnumerator PurchaseSuccess( string productId, string receipt, string transactionId, bool isX2Flag )
	{
		IEnumerator result = null;
		// The boolean is sent as "1" or "0".
		yield return result = FuncBase (new FuncBaseParams ("type", "PurchaseSuccess"),
			new FuncBaseParams ("productId", productId),
			new FuncBaseParams ("receipt", receipt),
			new FuncBaseParams ("transactionId", transactionId),
			new FuncBaseParams ("isX2Flag", isX2Flag ? "1" : "0"));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		// A null or empty reply, or one whose success is false, ends the coroutine without
		// yielding purchase data, so callers can only treat a yielded ProductPurchaseData as an
		// accepted receipt.
		if(json == null || json.Count == 0 || !json["success"].AsBool)
		{
			// レシートが認められなかった
			yield break;
		}

		IAPButtonManager.ProductPurchaseData data = new IAPButtonManager.ProductPurchaseData();
		data.money = json["money"].AsUInt;
		data.money_bonus = json["money_bonus"].AsUInt;
		data.money_total = json["money_total"].AsUInt;
		data.gold = json["gold"].AsUInt;
		// Purachina is read as a signed int, unlike the unsigned money and gold fields.
		data.Purachina = json["Purachina"].AsInt;
		// item_data stays null when the purchase grants no items.
		data.item_data = null;
		if(json["item_data"].Count > 0)
		{
			data.item_data = new GlobalData.ItemData[json["item_data"].Count];
			for(int i = 0; i < data.item_data.Length; i++)
			{
				data.item_data[i] = new GlobalData.ItemData();
				data.item_data[i].item_id = json["item_data"][i]["item_id"].AsUShort;
				data.item_data[i].item_type = (GlobalData.ITEM_TYPE)json["item_data"][i]["item_type"].AsByte;
				data.item_data[i].name = (string)json["item_data"][i]["item_name"];
				data.item_data[i].data = (string)json["item_data"][i]["item_detail"];
				data.item_data[i].num = json["item_data"][i]["item_num"].AsUInt;
				data.item_data[i].value = json["item_data"][i]["item_value"].AsUInt;
				data.item_data[i].rare = json["item_data"][i]["rare"].AsByte;
			}
		}
		// Yielded only on the success path above.
		yield return data;
	}


	/**
	 * ホームキャラ変更時のサーバリクエスト
	 */
	public static IEnumerator	ChangeHomeChara( ulong pcardId)
	{
		IEnumerator result = null;
		// Sends the card id as decimal text; nothing from the reply is yielded, so callers get no
		// parsed result.
		yield return result = FuncBase (new FuncBaseParams ("type", "ChangeHomeChara"), new FuncBaseParams ("pcardId", pcardId.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
	}


	/**
	 * カードロックのフラグの送信
	 */
	public static IEnumerator	SendCardLock( ulong pcardId )
	{
		
		IEnumerator result = null;
		// Only the card id is sent; the request carries no lock value of its own.
		yield return result = FuncBase (new FuncBaseParams ("type", "SendCardLock"), new FuncBaseParams ("pcardId", pcardId.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
	}

	/**
	 * サポートキャラ変更時のサーバリクエスト
	 */
	public static IEnumerator	ChangeHelpChara( ulong pcardId)
	{
		IEnumerator result = null;
		// Sends the card id only; nothing is yielded after the request.
		yield return result = FuncBase (new FuncBaseParams ("type", "ChangeHelpChara"), new FuncBaseParams ("pcardId", pcardId.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
	}

	/**
	 * new フラグの消去
	 */
	public static IEnumerator	SendCardNew( ulong  pcardId)
	{
		IEnumerator result = null;
		// Sends the card id only; nothing is yielded after the request.
		yield return result = FuncBase (new FuncBaseParams ("type", "SendCardNew"), new FuncBaseParams ("pcardId", pcardId.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
	}
	
	/**
	 * コスチューム更新
	 */
	public static IEnumerator ChangeCostume( ulong pcardId, ulong pcostumeId)
	{
		IEnumerator result = null;
		// Both ids are sent as decimal text; nothing is yielded after the request.
		yield return result = FuncBase (new FuncBaseParams ("type", "ChangeCostume"), new FuncBaseParams ("pcardId", pcardId.ToString()), new FuncBaseParams ("pcostumeId", pcostumeId.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
	}

	/**
	 * 復活の証を使用する
	 */
	public static IEnumerator UseRevivalTicket()
	{
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "UseRevivalTicket"));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;

		// Stays 0 when the cast reply is null; otherwise it takes the reply's item value.
		uint num = 0;
		if(json != null)
		{
			num = json["item"].AsUInt;
		}
		yield return num;
	}

	/**
	 * 復活の証を購入する
	 */
	public static IEnumerator BuyRevivalTicket()
	{
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "BuyRevivalTicket"));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;

		// Yielded with default fields when the cast reply is null.
		GlobalData.ItemData item_data = new GlobalData.ItemData();
		if(json != null)
		{
			item_data.item_id = json["item_id"].AsUShort;
			item_data.item_type = (GlobalData.ITEM_TYPE)json["item_type"].AsByte;
			item_data.name = (string)json["item_name"];
			item_data.data = (string)json["item_detail"];
			item_data.num = json["item_num"].AsUInt;
			item_data.value = json["item_value"].AsUInt;
			item_data.rare = json["rare"].AsByte;
			item_data.num = json["item_num"].AsUInt;
		}
		yield return item_data;
	}
	
	
	/**
	 * 兵舎Lvの購入・更新
	 */
	public static IEnumerator BuyUnitBoxLv()
	{
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "BuyUnitBoxLv"));
		// Unlike the other methods, this one yields a reply object on every path, so callers
		// always get a BuyUnitBoxLvServerReply to inspect.
		BuyDlg.BuyUnitBoxLvServerReply	reply = new BuyDlg.BuyUnitBoxLvServerReply();
		if(result.Current == null)
		{
			// No reply is reported as level 0, nothing spent, and a fixed error text.
			reply.currentBoxLevel	= 0;
			reply.moneyUsed			= 0;
			reply.moneyBonusUsed	= 0;
			reply.error = "Server reply is null";
		}
		else
		{
			SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
			if(json != null)
			{
				if(json.Count > 0)
				{
					// When the reply is non-empty, every field including error is taken from it.
					reply.currentBoxLevel	= json["box_lv"].AsInt;
					reply.moneyUsed			= json["money_used"].AsUInt;
					reply.moneyBonusUsed	= json["money_bonus_used"].AsUInt;
					reply.error				= json["error"];
				}
			}
		}
		yield return reply;
	}

	/**
	 *	装備のロックのフラグの送信
	 */
	public static IEnumerator	SendEquipLock( ulong	pitemId )
	{
		
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "SendEquipLock"), new FuncBaseParams ("pitemId", pitemId.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
	}

	/**
	 *	プレイヤーのひとこと送信
	 */
	public static IEnumerator	SendPlayerAWord( string word )
	{
		IEnumerator result = null;
		// The word is sent as given.
		yield return result = FuncBase (new FuncBaseParams ("type", "SendPlayerAWord"), new FuncBaseParams ("playerAWord", word));
		if(result.Current == null)
		{
			yield break;
		}
		// Yields null after a reply, so the last value is null on success and the request
		// enumerator when there was no reply.
		yield return null;
	}

	/**
	 *	プレイヤー称号送信
	 */
	public static IEnumerator	SendPlayerDegree( ulong degree )
	{
		IEnumerator result = null;
		// Yields null after a reply, so the last value is null on success and the request
		// enumerator when there was no reply.
		yield return result = FuncBase (new FuncBaseParams ("type", "SendPlayerDegree"), new FuncBaseParams ("playerDegree", degree.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		yield return null;
	}

	/**
	 *	プレイヤーチュートリアルデータ送信
	 */
	public static IEnumerator	SendPlayerTutorialData( ushort tutorial_step, uint tutorial_flg )
	{
		IEnumerator result = null;
		// Both tutorial values are sent as decimal text.
		yield return result = FuncBase (new FuncBaseParams ("type", "SendPlayerTutorialData"), new FuncBaseParams ("tutorial_step", tutorial_step.ToString()), new FuncBaseParams ("tutorial_flg", tutorial_flg.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		yield return null;
	}

	/**
	 *	プレイヤーゴールド購入データ送信
	 */
	public static IEnumerator	SendBuyGold( UInt32 nextMoney, UInt32 nextMoneyBonus, UInt32 nextGold )
	{
		IEnumerator result = null;
		// Sends the three amounts as decimal text; the yield pattern matches SendPlayerAWord, with
		// null last on success.
		yield return result = FuncBase (new FuncBaseParams ("type", "SendBuyGold"), new FuncBaseParams ("nextMoney", nextMoney.ToString()), new FuncBaseParams ("nextMoneyBonus", nextMoneyBonus.ToString()), new FuncBaseParams ("nextGold", nextGold.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		yield return null;
	}

	/**
	 * VSデータ取得
	 */
	public static IEnumerator GetVsData()
	{
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "GetVsUserData"));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		// Yielded with all counts at zero when the reply lacks exercises_data.
		VsData data = new VsData();
		if(json != null)
		{
			if(json.Count > 0)
			{
				if(json["exercises_data"].Count > 0)
				{
					data.vs_point = json["exercises_data"]["bp"].AsUInt;
					data.vs_lanking = json["exercises_data"]["rank"].AsUInt;
					data.win_count = json["exercises_data"]["win_count"].AsUInt;
					data.lose_count = json["exercises_data"]["lose_count"].AsUInt;
					data.winning_count = json["exercises_data"]["cv_count"].AsUInt;
				}
			}
		}
		yield return data;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}

	/**
	 * 友情支援情報取得
	 */
	public static IEnumerator GetFriendSupportData()
	{
		IEnumerator result = null;
		// Sends the request and yields null last whenever a reply arrives; no field of the reply
		// is kept.
		yield return result = FuncBase (new FuncBaseParams ("type", "GetFriendSupportData"));
		if(result.Current == null)
		{
			yield break;
		}

		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		if(json != null)
		{
			if(json.Count > 0)
			{
				if(json["event_data"].Count > 0)
				{
				}
			}
		}
		yield return null;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}


	/*
	 * VIPLvのチェックと報酬の請求
	 */
	public static IEnumerator VipLevelCheckSendReward()
	{
		IEnumerator result = null;
		// Yields the raw reply node unparsed, so the caller must cast and read it itself.
		yield return result = FuncBase( new FuncBaseParams("type", "SendVipFirstReward"));
		if(result.Current == null)
		{
			yield break;
		}
		yield return result.Current;
	}
	
	/*
	 * VIP説明文データの提供
	 */
	public static IEnumerator GetVipLevelDescription()
	{
		// Created before the request, but only yielded when a reply arrives; with no reply the
		// coroutine ends at the request enumerator.
		VipDlg.VipLevelDescriptionDataList Data = new VipDlg.VipLevelDescriptionDataList();
		
		IEnumerator result = null;
		yield return result = FuncBase( new FuncBaseParams("type", "GetVipLevelDescription"));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		if(json != null)
		{
			if(json.Count > 0)
			{
				Data.VipLevelDescription = null;
				// One entry per top-level element of the reply; a reply of three elements gives an
				// array of length 3, and num always equals VipLevel, so element k is read from
				// reply element k.
				Data.VipLevelDescription = new VipDlg.VipLevelDescriptionData[json.Count];
				int num = 0;
				for(int VipLevel = 0; VipLevel < Data.VipLevelDescription.Length; ++VipLevel)
				{
					Data.VipLevelDescription[num] = new VipDlg.VipLevelDescriptionData();
					Data.VipLevelDescription[num].VipLevel = json[VipLevel]["VipLevel"].AsUInt;
					// First, FirstBonus and Daily are taken as the nodes' string values.
					Data.VipLevelDescription[num].First = json[VipLevel]["First"];
					Data.VipLevelDescription[num].FirstBonus = json[VipLevel]["FirstBonus"];
					Data.VipLevelDescription[num].Daily = json[VipLevel]["Daily"];
					num++;
				}
			}
		}
		
		yield return Data;
	}

	/*
	 *	姫装備データ 取得
	 */
	public static IEnumerator GetPlayerCostumeInfo()
	{

		IEnumerator result = null;
		// The player id is sent explicitly along with the request type.
		yield return result = FuncBase( new FuncBaseParams("type", "GetPlayerCostumeInfo"), new FuncBaseParams("userId", GlobalData.playerId.ToString()) );
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;

		// Sized to the number of top-level reply elements, one costume each.
		CollectionItemListMng.CostumeData[] costume_data = new CollectionItemListMng.CostumeData[json.Count];
		List<CollectionItemListMng.CostumeData> costume_list = new List<CollectionItemListMng.CostumeData>(json.Count);
		if(json != null)
		{
			if(json.Count > 0)
			{
				// Each element is constructed first, and the second loop fills and appends it.
				for(int i = 0; i < json.Count; i++)
				{
					costume_data[i] = new CollectionItemListMng.CostumeData();
				}

				for(int i = 0; i < json.Count; i++)
				{
					//ここから、お返事データの取得・格納を行っていくよ。

					costume_data[i].costume_id = json[i]["costume_id"].AsUInt;
					costume_data[i].costume_name = (string)json[i]["costume_name"];
					costume_data[i].count = json[i]["count"].AsUInt;
					costume_list.Add(costume_data[i]);
				}
			}
		}
		// Yields the List, not the array, so callers get a List of CostumeData.
		yield return costume_list;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}

	/*
	 *	ブーストアイテム使用
	 */
	public static IEnumerator ItemUse( ushort item_id )
	{
		IEnumerator result = null;
		yield return result = FuncBase( new FuncBaseParams("type", "ItemUse"), new FuncBaseParams("itemId", item_id.ToString()) );
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;

		// Defaults to Available; only the CLEAR item reads a status from the reply, so other items
		// are always treated as available.
		ExercisesData.ServerStatuses serverStatus = ExercisesData.ServerStatuses.Available;
		if(json != null)
		{
			if(json.Count > 0)
			{
				if(item_id == (ushort)GlobalData.ITEMID.CLEAR)
				{
					serverStatus = (ExercisesData.ServerStatuses)json["server_status"].AsByte;
				}
				if(serverStatus == ExercisesData.ServerStatuses.Available)
				{
					// doil is an amount added to the current oil: with oil 30 and doil 10,
					// UpdateUserOil receives 40, and the update time and check time are refreshed
					// only when doil is non-zero.
					uint oil = json["doil"].AsUInt;
					if(oil != 0)
					{
						GlobalData.UpdateUserOil(GlobalData.GetUserData().oil + oil);
						GlobalData.GetUserData().update_time_oil = DateTime.ParseExact(json["update_time_oil"], "yyyy-MM-dd HH:mm:ss", null);
						GlobalData.SetUserOilCheckTime();
					}
					
					// A unit_box_lv of 0 leaves the stored box level unchanged.
					int lv = json["unit_box_lv"].AsInt;
					if(lv != 0)
					{
						GlobalData.UpdateUnitBoxLv(lv);
					}
				}
			}
		}
		// Callers read this status to decide whether the item took effect.
		yield return serverStatus;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}

	/**
	 * 事前登録チェック
	 */
	public static IEnumerator PreRegistrationCheck()
	{
		
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "PreRegistrationCheck"));
		if(result.Current == null)
		{
			// Unlike most methods, every failure path here yields null last, so callers can test
			// Current for null.
			yield return null;
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		if(json != null)
		{
			if(json.Count > 0)
			{
				// Yields the PreRegistrationTime node itself, not a parsed string or time.
				yield return json["PreRegistrationTime"];
			}
			else
			{
				yield return null;
			}
		}
		else
		{
			yield return null;
		}
	}
	
	/**
	 * 事前登録報酬
	 */
	public static IEnumerator SendPreRegistrationReward()
	{
		
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "SendPreRegistrationReward"));
		if(result.Current == null)
		{
			// Every failure path yields null last, matching PreRegistrationCheck.
			yield return null;
			yield break;
		}
		
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		if(json != null)
		{
			if(json.Count > 0)
			{
				// Yields the RewardReceiveTime node itself.
				yield return json["RewardReceiveTime"];
			}
			else
			{
				yield return null;
			}
		}
		else
		{
			yield return null;
		}
	}

	/**
	 *	プレイヤーの新規ボーナス送信
	 */
	public static IEnumerator	SendNewPlayerBonus( int dDate )
	{
		IEnumerator result = null;
		// dDate is sent as decimal text; null is yielded last once a reply arrives.
		yield return result = FuncBase (new FuncBaseParams ("type", "SendNewPlayerBonus"), new FuncBaseParams ("dDate", dDate.ToString()));
		if(result.Current == null)
		{
			yield break;
		}
		yield return null;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}

	/**
	 *	プレイヤーの新規ボーナス再受け取りチェック
	 */
	public static IEnumerator	NewPlayerBonusCheckDoubleGet()
	{
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "NewPlayerBonusCheckDoubleGet"));
		if(result.Current == null)
		{
			// Every failure path yields null last.
			yield return null;
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		if(json != null)
		{
			if(json.Count > 0)
			{
				// Yields the whole reply node rather than any one field.
				yield return result.Current;
			}
			else
			{
				yield return null;
			}
		}
		else
		{
			yield return null;
		}
	}

	/**
	 * お知らせサーバ交通
	 */
	public static IEnumerator NewsLoad()
	{
		IEnumerator iter;
		// The request enumerator is passed to _newsCache.Load together with BannerPath and
		// HomeBannerMng.NewsCrc rather than being yielded here, and the value yielded next is
		// whatever Load's enumerator ended on.
		yield return iter = _newsCache.Load(GlobalData.s_instance, FuncBase(new FuncBaseParams("type", "GetNewsInfo")), BannerPath, HomeBannerMng.NewsCrc);
		yield return iter.Current;
	}
	
	/**
	 *	プラチナ所持数取得
	 */
	public static IEnumerator LoadPurachinaPossession()
	{
		
		IEnumerator result = null;
		// An empty reply yields nothing after the request, so the last value is then the request
		// enumerator, not a node.
		yield return result = FuncBase (new FuncBaseParams ("type", "LoadPurachina"), new FuncBaseParams("userId", GlobalData.playerId.ToString()) );
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		if(json != null)
		{
			if(json.Count > 0)
			{
				// Yields the Possession node itself.
				yield return json["Possession"];
			}
		}
	}

	/**
	 * プラチナ交換データ
	 */
	public static IEnumerator PurachinaExchange( int shop_id )
	{
		IEnumerator result = null;
		yield return result = FuncBase( new FuncBaseParams("type", "PurachinaExchange"), new FuncBaseParams("shop_id", shop_id.ToString()) );
		if(result.Current == null)
		{
			yield break;
		}
		
		// Stays null when the exchange returns no items.
		GlobalData.ItemData[]	item_data = null;
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		if(json != null)
		{
			if(json.Count > 0)
			{
				//ここから、提供データの取得・格納を行っていくよ。

				if(json["item_data"].Count > 0)
				{
					item_data = new GlobalData.ItemData[json["item_data"].Count];
					for(int i = 0; i < item_data.Length; i++)
					{
						item_data[i] = new GlobalData.ItemData();
						item_data[i].item_id = json["item_data"][i]["item_id"].AsUShort;
						item_data[i].item_type = (GlobalData.ITEM_TYPE)json["item_data"][i]["item_type"].AsByte;
						item_data[i].name = (string)json["item_data"][i]["item_name"];
						item_data[i].data = (string)json["item_data"][i]["item_detail"];
						item_data[i].num = json["item_data"][i]["item_num"].AsUInt;
						item_data[i].value = json["item_data"][i]["item_value"].AsUInt;
						item_data[i].rare = json["item_data"][i]["rare"].AsByte;
					}
				}
			}
		}
		yield return item_data;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}

	/**
	 * プラチナ報酬請求
	 */
	public static IEnumerator SendPurachina( int PurachinaNum )
	{
		IEnumerator result = null;
		// The count is sent as decimal text, and the reply's PurachinaNum is yielded as a boxed
		// int.
		yield return result = FuncBase( new FuncBaseParams("type", "SendPurachina"), new FuncBaseParams("PurachinaNum", PurachinaNum.ToString()) );
		if(result.Current == null)
		{
			yield break;
		}
		
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		yield return json["PurachinaNum"].AsInt;
	}

	/**
	 * お知らせサーバ交通
	 */
	public static IEnumerator LoadNotice()
	{
		IEnumerator result = null;
		yield return result = FuncBase(new FuncBaseParams("type", "GetNoitce"));
		
		// The as-cast gives null both when there is no reply and when the reply is not a JSON
		// node, and both end the coroutine.
		SimpleJSON.JSONNode json = result.Current as SimpleJSON.JSONNode;
		if(json == null)
		{
			// 通信失敗
			yield break;
		}
		
		List<NoticeMng.NoticeData> noticeList = new List<NoticeMng.NoticeData>(json.Count);
		string newsCrc = string.Empty;
		for (int i = 0; i < json.Count; ++i)
		{
			var item = json[i];
			// An entry carrying newsCrc is a change marker, not a notice; with several such
			// entries the last value wins, so [notice, {newsCrc: "x"}] gives one notice and
			// newsCrc "x".
			if(item["newsCrc"] != null)
			{
				newsCrc = item["newsCrc"];
			}
			else
			{
				var info = new NoticeMng.NoticeData()
				{
					Type = item["Type"].AsUShort,
					PlayerName = item["PlayerName"],
					UnitName = item["UnitName"],
					Rare = item["Rare"].AsUShort,
					Ins = DateTime.ParseExact(item["Ins"], "yyyy-MM-dd HH:mm:ss", null)
				};
				
				noticeList.Add(info);
			}
		}

		// The list is yielded only when it has notices; with none, the last value is the request
		// enumerator.
		if(noticeList.Count > 0)
			yield return noticeList;

		// 変更検知のみ行う
		if(!string.IsNullOrEmpty(newsCrc) && OnNewsUpdated != null)
			OnNewsUpdated(newsCrc);

	}


	/**
	 * カード情報
	 */
	public static IEnumerator GetCardInfo( uint card_id)
	{
		
		// Created before the request and yielded with default fields when the reply is empty.
		GlobalData.UnitInfoData data = new GlobalData.UnitInfoData();
		IEnumerator result = null;
		// Sends the player id and card id as decimal text.
		yield return result = FuncBase (new FuncBaseParams ("type", "GetCardInfo"), new FuncBaseParams("userId", GlobalData.playerId.ToString()), new FuncBaseParams("cardId", card_id.ToString()) );
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		if(json != null)
		{
			if(json.Count > 0)
			{
				data.card_id = json["card_id"].AsUInt;
				data.card_name = (string)json["card_name"];
				data.weapon_name = (string)json["weapon_name"];
				data.Info_txt = (string)json["Info_txt"];
				data.cv = (string)json["cv"];
				data.ill = (string)json["ill"];
			}
		}
		yield return data;//PM上で定義してある関数の末尾に必ずつける(emit_yield_return())。
	}
	
	/**
	 * 保持している称号一覧取得
	 */
	public static IEnumerator GetDegreeId()
	{
		IEnumerator result = null;
		yield return result = FuncBase (new FuncBaseParams ("type", "GetUserDegree"));
		if(result.Current == null)
		{
			yield break;
		}
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)result.Current;
		
		GlobalData.DegreeGada Data = new GlobalData.DegreeGada();
		
		// Both arrays stay null when the reply lists no degrees, and Data then keeps its default
		// arrays.
		int[] id_arys  = null;
		string[] name_arys  = null;
		if(json != null)
		{
			if(json.Count > 0)
			{
				//ここから、お返事データの取得・格納を行っていくよ。
				if(json["degree_id"].Count > 0)
				{
					id_arys = new int[json["degree_id"].Count];
					name_arys = new string[json["degree_id"].Count];
					// The arrays are parallel and index-aligned: degree_id [3, 7] with degree_name
					// ["a", "b"] gives degreeIdx {3, 7} and degreeName {"a", "b"}, with the length
					// set by degree_id.
					for(int i = 0; i < id_arys.Length; i++)
					{
						id_arys[i] = json["degree_id"][i].AsInt;
						name_arys[i] = (string)json["degree_name"][i];
					}
					Data.degreeIdx = id_arys;
					Data.degreeName = name_arys;
				}
				// all is read from idx whenever the reply is non-empty, even when no degrees are
				// listed.
				Data.all = json["idx"].AsInt;
			}
		}
		yield return Data;
	}
}
