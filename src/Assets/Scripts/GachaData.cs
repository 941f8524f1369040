/*
 * Fetches gacha listings, pull results and keep-unit lists from the server, holds the latest of
 * each in public fields, and merges the units, tables, skills, items and costumes that come back
 * into GlobalData. Each coroutine yields a ServerData enumerator, stops through LoadStop when
 * ErrorDialogManager reports a return, and then reads the reply from the enumerator's Current
 * after a type test or cast. LoadDataUpdate makes sure GlobalData exists and is loaded before the
 * first listing is requested. SendGachaData and SendKeepChangeData clear m_isdataLoded while they
 * run and set it again at the end, so callers can poll IsDataLoded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Skills;
using Battle.Script.Units;

public class GachaData : SceneDataBase
{
	// ========================================定数・構造体========================================
	// ガチャの種類
	public enum GACHA_TYPE : int
	{
		TICKET_BOX_ONCE	= 0,
		LIMITED			= 10,
		IRON			= 20,
		MONEY			= 30,
		MONEY_PAID		= 40,
		TICKET			= 100,
		EVENT			= 200,
		EQUIP			= 300,
		KEEP_NORMAL		= 400,
		KEEP_EVENT		= 500,
	}

	// ガチャデータ
	public struct GachaDataGroup
	{
		public GachaDataCell[] gacha_data;
	}

	// ガチャデータのセル
	public struct GachaDataCell
	{
		public string				name;
		public uint					gacha_type;
		public uint					gacha_id;
		public ulong				credit;
		public ulong				credit_bonus;
		public byte					daily;
		public byte					daily_end;
		public byte					box;
		public uint					normal_cost;
		public uint					daily_cost;
		public GachaInfoData[]		info_data;
		public GachaLogData[]		log_data;
		public byte					keep;
		public byte					complete;
		public DateTime				close;
	}

	// ガチャのラインナップログデータ
	public struct GachaInfoData
	{
		public uint id;
		public byte rare;
		public float par;
		public string name;
	}

	// ガチャのログデータ
	public struct GachaLogData
	{
		public string name;
		public byte rare;
		public string time;
	}

	// サーバーから返ってくるガチャ結果データ
	public struct GachaServerReplyData
	{
		public GachaDataGroup data_group;
		/// <summary>
		/// A pull counts as successful only when this equals 1; any other value takes the logging
		/// branch in SendGachaData.
		/// </summary>
		public byte sucess;
		public GachaUnitData[] unit_data;
		public GlobalData.UnitGrowTable[] unit_grow_table;
		public GlobalData.UnitEvolutionTable[] evo_table;
		public GlobalData.CostumePossesionData[] costume_data;
		public ActiveSkillData[] skill_data;
		public GlobalData.ItemData item_data;
		public GachaNewGetData[] new_get_unit;
		public GachaKeepUnitData[] keep_unit_data;
	}

	// ガチャの結果データ
	public struct GachaUnitData
	{
		public bool newcomer;
		/// <summary>
		/// Not taken from the reply: SendGachaData overwrites it for every unit with a random roll,
		/// and it only becomes true for rarity 4 or 5.
		/// </summary>
		public bool is_probabilly;
		public GlobalData.UnitData unit_data;
	}

	// ガチャの結果データ
	public struct GachaNewGetData
	{
		public uint id;
		public byte rare;
	}

	public struct ChangeKeepServerReplyData
	{
		public byte sucess;
		public ulong money;
		public GlobalData.UnitData[] unit_data;
		public GlobalData.UnitGrowTable[] unit_grow_table;
		public GlobalData.UnitEvolutionTable[] evo_table;
		public GlobalData.CostumePossesionData[] costume_data;
		public ActiveSkillData[] skill_data;
	}

	// キープユニットデータ
	public struct GachaKeepUnitData
	{
		public uint		card_id;
		public byte		rare;
		public WEAPON_KIND	weapon;
		public TERRAIN		terrain;
		public bool		is_probabilly;
		public uint		costume_id;
	}

	// ========================================変数========================================
	// データ
	private bool m_isdataLoded = false;
	// ガチャデータ
	public GachaDataGroup m_gachaDataGroup;
	// 新規ユニットデータ
	public GachaNewGetData[] m_gachaNewGetData;
	// ガチャ結果ユニットデータ
	public GachaUnitData[] m_gachaUnitData;
	// ガチャ取得アイテムデータ
	public GlobalData.ItemData m_gachaElementData;
	// キープユニットリスト
	public GachaKeepUnitData[] m_gachaKeepUnitData;
	// インスタンス
	public static GachaData s_instance;
	// ガチャを引いた回数
	public static int ElementGachaCount = 0;

	// ========================================アクセサ========================================
	public bool IsDataLoded{get{return m_isdataLoded;}}

	// ========================================関数========================================
	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start ()
	{
		// The first instance to run Start keeps the static slot, and later instances do not
		// replace it.
		if(s_instance==null)
		{
			s_instance = this;
		}
	}
	///////////////////////////////////////////////////////////////////////////////////
	///名前	：LoadDataUpdate()
	///概要	：初期化
	///引数	：無し
	///戻り値	：係員
	///説明	：サーバーデータが取得し終わるまで繰り返す
	///////////////////////////////////////////////////////////////////////////////////
	public override IEnumerator LoadDataUpdate()
	{
		SetState(STATE.NONE);

		// グローバルデータがなければ読み込む
		if(!GlobalData.IsInstance())
		{
			// GlobalData is created as a child of this object, and the loop waits one frame at a
			// time until it reports an instance before its data is loaded.
			var globalData = new GameObject();
			globalData.AddComponent<GlobalData>();
			GameObjectEx.SetParent(globalData, gameObject, false);
			while(!GlobalData.IsInstance()){yield return null;}
			yield return GlobalData.LoadGlobalData();
		}

		// Unity runs a yielded IEnumerator as a nested coroutine, so after this yield Current
		// holds the last value that ServerData yielded.
		var async = (IEnumerator)ServerData.GetGachaData();
		yield return async;
		if(ErrorDialogManager.IsReturn()){ LoadStop();	yield break;}

		// If the reply is of any other type, the listing from an earlier load is kept.
		if(async.Current is GachaDataGroup)
		{
			m_gachaDataGroup = (GachaDataGroup)async.Current;
		}

		SetState(STATE.LOADING);
	}
	///////////////////////////////////////////////////////////////////////////////////
	///名前		:SendGachaData
	///概要		:ガチャ情報さんプット
	///引数		:gachaId int ガチャを指定するId
	///			 box int いくつめを指定するか
	///			 daily int デイリーを選択しているか
	///戻り値	:係員
	///説明		:ガチャ引きます
	///			 成功時:1　失敗時:0
	///			 box　マジックナンバー
	///			 0-すべて,1,2,3,4
	///			 daily　マジックナンバー
	///			 0-ノーマル,1-デイリー
	///			 サーバーから得られる結果
	///			 ・自動生成のユニットデータ関連
	///			 ・アイテム情報
	///			 で役割が違う
	///////////////////////////////////////////////////////////////////////////////////
	public IEnumerator SendGachaData(uint gachaId, byte box, byte daily)
	{
		m_isdataLoded = false;
		int sucess = 0;

		var async = (IEnumerator)ServerData.SendGacha(
			gachaId,
			box,
			daily);
		yield return async;
		if(ErrorDialogManager.IsReturn()){ LoadStop();	yield break;}

		if(async.Current is GachaServerReplyData)
		{
			GachaServerReplyData reply_data = (GachaServerReplyData)async.Current;
			// On success the reply's listing replaces the stored one, and each optional array is
			// merged only when it is non-null.
			if(reply_data.sucess == 1)
			{
				sucess = 1;
				m_gachaDataGroup = reply_data.data_group;
				m_gachaUnitData = reply_data.unit_data;
				if(m_gachaUnitData != null)
				{
					for(int i = 0; i < m_gachaUnitData.Length; i++)
					{
						if(m_gachaUnitData[i].unit_data != null)
						{
							//確定演出用ランダム
							m_gachaUnitData[i].is_probabilly = false;
							// Rarity 5 needs a roll above 20 and rarity 4 a roll above 80; for
							// example, a roll of 50 sets the flag for a rarity 5 unit but not for
							// a rarity 4 one, and any other rarity keeps false.
							if(m_gachaUnitData[i].unit_data.rare == 5)
							{
								m_gachaUnitData[i].is_probabilly = RandManager.RandVal(100) > 20;
							}
							if(m_gachaUnitData[i].unit_data.rare == 4)
							{
								m_gachaUnitData[i].is_probabilly = RandManager.RandVal(100) > 80;
							}

							//確定演出用ランダム終わり
							GlobalData.UpdateUnitData(m_gachaUnitData[i].unit_data);
						}
					}
				}

				if(reply_data.unit_grow_table != null)
				{
					for(int i = 0; i < reply_data.unit_grow_table.Length; i++)
					{
						GlobalData.AddUnitGrowTable(reply_data.unit_grow_table[i]);
					}
				}

				if(reply_data.evo_table != null)
				{
					for(int i = 0; i < reply_data.evo_table.Length; i++)
					{
						GlobalData.AddUnitEvoTable(reply_data.evo_table[i]);
					}
				}

				if(reply_data.skill_data != null)
				{
					for(int i = 0; i < reply_data.skill_data.Length; i++)
					{
						GlobalData.UpdateSkillData(reply_data.skill_data[i]);
					}
				}

				if(reply_data.item_data != null)
				{
					GlobalData.UpdateItemData(reply_data.item_data);
					m_gachaElementData = reply_data.item_data;
				}

				if(reply_data.costume_data != null)
				{
					for(int i = 0; i < reply_data.costume_data.Length; i++)
					{
						GlobalData.AddCostume(reply_data.costume_data[i]);
					}
				}

				//ソート準備
				m_gachaNewGetData = null;
				if(reply_data.new_get_unit != null)
				{
					m_gachaNewGetData = reply_data.new_get_unit;
				}

				// Assigned even when null, which replaces any keep list loaded earlier by
				// GetKeepUnitData.
				m_gachaKeepUnitData = reply_data.keep_unit_data;
				if(m_gachaKeepUnitData != null)
				{
					for(int i = 0; i < m_gachaKeepUnitData.Length; i++)
					{
						//確定演出用ランダム
						m_gachaKeepUnitData[i].is_probabilly = false;
						// The same rarity rolls used for result units decide the flag here.
						if(m_gachaKeepUnitData[i].rare == 5)
						{
							m_gachaKeepUnitData[i].is_probabilly = RandManager.RandVal(100) > 20;
						}
						if(m_gachaKeepUnitData[i].rare == 4)
						{
							m_gachaKeepUnitData[i].is_probabilly = RandManager.RandVal(100) > 80;
						}
					}
				}
			}
			else
			{
				sucess = 0;
				Debug.LogError("GachaData SendGachaData() sucess != 1");
			}
		}
		// >>データロード

		// << チュートリアル中なら3ユニット消して, ロード//
		var user_data = GlobalData.GetUserData();
		// During the tutorial, each pass of the loop picks the smallest pcard_id that is not
		// already in id; for owned ids 7, 3, 9 and 5 the passes pick 3, then 5, then 7. With fewer
		// than three units the remaining slots stay 0.
		if(user_data.tutorial_step != 0)
		{
			if(m_gachaUnitData != null)
			{
				ulong[] id = new ulong[3];
				for(int i = 0; i < id.Length; i++)
				{
					// ユニットリストをとる
					var unit_list = GlobalData.GetUnitListData();
					id[i] = 0;
					// ループ
					for(int u = 0; u < unit_list.Count; u++)
					{
						// かぶっているなら繰り返し
						bool overlap = false;
						// The check covers all three slots, including slots filled by earlier
						// passes, which keeps the same unit from being picked twice.
						for(int check = 0; check < id.Length; check++)
						{
							if(id[check] == unit_list[u].pcard_id)
							{
								overlap = true;
								break;
							}
						}
						// 最小の値より小さいなら
						if(id[i] == 0ul ||
							id[i] > unit_list[u].pcard_id)
						{
							// かぶってないなら
							if(!overlap)
							{
								// 値を格納
								id[i] = unit_list[u].pcard_id;
							}
						}
					}
				}

				// A picked unit whose name matches the literal below is kept, because its slot is
				// reset to 0.
				for(int i = 0; i < id.Length; i++)
				{
					var unit_data = GlobalData.GetUnitData(id[i]);
					// ナナなら
					if(id[i] != 0 &&
						unit_data.name == "ナナ")
					{
						// 取り消し
						id[i] = 0;
					}
				}

				// ユニット消す
				yield return ServerData.SendRetire(0, id);
				// ユニット消す
				List<GlobalData.UserFormationData> form_data = GlobalData.GetUserFormationData();
				// 消したユニットを ユニット編成から削除
				for(int i = 0; i < id.Length; i++)
				{
					// Zero slots are skipped. The formation arrays are changed in place, so the
					// cleared slots are what SendFormationData sends afterwards.
					if(id[i] != 0)
					{
						// 繰り返し
						for(int l = 0; l < form_data.Count; l++)
						{
							// ユニット編成　＞　1列のユニット数
							for(int j = 0; j < form_data[l].pcard_id.Length; j++)
							{
								// 削除するユニットを見つけたら
								if(form_data[l].pcard_id[j] == id[i])
								{
									// 0で上書き
									form_data[l].pcard_id[j] = 0;
								}
							}
						}
						// global dataから削除
						GlobalData.DelUnitData(id[i]);
					}
				}
				// ユニット編成更新
				yield return ServerData.SendFormationData();
				// リロード
				yield return GlobalData.UpdateUnitSlotPartsSprite();
				yield return GlobalData.UpdateUnitSlotSprite();
			}
		}
		// >> チュートリアル中なら3ユニット消して, ロード//

		m_isdataLoded = true;
		// ソート準備終わり
		yield return sucess;
	}
	///////////////////////////////////////////////////////////////////////////////////
	///名前		:SendKeepChangeData
	///概要		:キープガチャ変更送信
	///引数		:uint 金
	///			 ガチャを変更
	///戻り値	:係員
	///説明		:キープガチャの変更をサーバーへ送る
	///////////////////////////////////////////////////////////////////////////////////
	public IEnumerator SendKeepChangeData(uint Credit, uint gachaId)
	{
		// Only gachaId goes to the server. The local money is reduced by the Credit argument once
		// the reply reports success.
		m_isdataLoded = false;

		var async = (IEnumerator)ServerData.SendGachaKeepChange(
			gachaId);
		yield return async;
		if(ErrorDialogManager.IsReturn()){ LoadStop();	yield break;}

		if(async.Current is ChangeKeepServerReplyData)
		{
			ChangeKeepServerReplyData reply_data = (ChangeKeepServerReplyData)async.Current;
			if(reply_data.sucess == 1)
			{
				// お金を変動それが入った結果も保持する
				GlobalData.UpdateUserMoney(GlobalData.GetUserData().money - Credit);
				// Result units are written into GlobalData before the growth, evolution, skill and
				// costume data that follow.
				for(int i = 0; i < reply_data.unit_data.Length; i++)
				{
					GlobalData.UpdateUnitData(reply_data.unit_data[i]);
				}

				if(reply_data.unit_grow_table != null)
				{
					for(int i = 0; i < reply_data.unit_grow_table.Length; i++)
					{
						GlobalData.AddUnitGrowTable(reply_data.unit_grow_table[i]);
					}
				}

				if(reply_data.evo_table != null)
				{
					for(int i = 0; i < reply_data.evo_table.Length; i++)
					{
						GlobalData.AddUnitEvoTable(reply_data.evo_table[i]);
					}
				}

				if(reply_data.skill_data != null)
				{
					for(int i = 0; i < reply_data.skill_data.Length; i++)
					{
						GlobalData.UpdateSkillData(reply_data.skill_data[i]);
					}
				}

				if(reply_data.costume_data != null)
				{
					for(int i = 0; i < reply_data.costume_data.Length; i++)
					{
						GlobalData.AddCostume(reply_data.costume_data[i]);
					}
				}
			}
		}
		// Set whenever the reply step finishes, whether or not the change succeeded.
		m_isdataLoded = true;
	}

	/// <summary>
	/// No error dialog check is made here. If the reply is a keep-unit array it replaces
	/// m_gachaKeepUnitData, and each unit's icon, frame, weapon, name and cut-in sprites are
	/// requested before the batch loads run.
	/// </summary>
	public IEnumerator GetKeepUnitData(uint gachaId)
	{
		var async = (IEnumerator)ServerData.GetGachaKeepUnitData(
			gachaId);
		yield return async;
		if(async.Current is GachaKeepUnitData[])
		{
			m_gachaKeepUnitData = (GachaKeepUnitData[])async.Current;

			for(int i = 0; i < m_gachaKeepUnitData.Length; i++)
			{
				// Return values are discarded here; the five load coroutines below start only
				// after every keep unit has gone through these calls.
				GlobalData.GetUnitIconSprite(
					m_gachaKeepUnitData[i].card_id,
					m_gachaKeepUnitData[i].rare,
					0,
					m_gachaKeepUnitData[i].costume_id);
				GlobalData.GetSpineUnitIconSprite(
					m_gachaKeepUnitData[i].card_id,
					m_gachaKeepUnitData[i].rare,
					0,
					m_gachaKeepUnitData[i].costume_id);
				GlobalData.GetUnitIconBgSprite(m_gachaKeepUnitData[i].rare);
				GlobalData.GetUnitIconFrameSprite(m_gachaKeepUnitData[i].rare);
				GlobalData.GetUnitCardWeaponIconSprite(m_gachaKeepUnitData[i].weapon);
				GlobalData.GetUnitCardNameSprite(m_gachaKeepUnitData[i].card_id);
				GlobalData.GetGachaUnitCutinSprite(
					m_gachaKeepUnitData[i].card_id,
					m_gachaKeepUnitData[i].rare,
					0,
					m_gachaKeepUnitData[i].costume_id);
			}
			// Each batch load is awaited in turn, so the method finishes only after the last one
			// completes.
			yield return GlobalData.LoadOnlyUnitIconSprite();
			yield return GlobalData.LoadOnlySpineUnitIconSprite();
			yield return GlobalData.LoadOnlyUnitIconPartsSprite();
			yield return GlobalData.LoadOnlyUnitCardNameSprite();
			yield return GlobalData.LoadGachaUnitCutinSprite();
		}
	}

	public IEnumerator ResetKeepGacha(uint gachaId, uint cost)
	{
		var async = (IEnumerator)ServerData.ResetKeepGacha(
			gachaId, cost);
		yield return async;
		if(ErrorDialogManager.IsReturn()){ LoadStop();	yield break;}

		// Unlike the other replies, Current is cast directly without a type test, and the node is
		// yielded again so the caller can read it from Current.
		SimpleJSON.JSONNode json = (SimpleJSON.JSONNode)async.Current;
		yield return json;
	}
}
