/*
 * Holds the event data fetched from the server and three sprite lookup tables for unit icons,
 * frames and weapon icons. LoadDataUpdate runs the server request as a coroutine, stores the
 * returned EventDataGroup in m_eventDataGroup and moves the load state from NONE to LOADING. Other
 * scene classes read m_eventDataGroup directly, and they use GetNextPoint and the sprite getters
 * for derived values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle;
using Battle.Script;
using Battle.Script.Units;

// data class sample
public class EventData : SceneDataBase
{
	#region Enum
	public enum EVENT_REWARD_TYPE
	{
		NONE,
		MONEY,
		IRON,
		GOLD,
		ITEM,
		ITEM_LOVE,
		ITEM_CORE,
		ITEM_EQUIP,
		ITEM_EVO,
		UNIT
	}
	#endregion
	#region Structure
	public struct EventDataGroup
	{
		public byte is_session;
		public EventCompanyData event_data;
	}

	// イベント企画
	public struct EventCompanyData
	{
		public ushort event_id;								//enevt_id
		public ushort company_id;							//企画ID
		public string start_time;							//イベント開始日付
		public string end_time;								//イベント終了日時
		public ulong total_event_point;						//企画合計ポイント
		public ulong event_point;							//ユーザー獲得ポイント
		public ulong rank;									//ユーザー順位
		public byte rank_flg;								//他ユーザーランキング表示
		public byte gacha_flg;								//ガチャ表示
		public byte shop_flg;								//ショップ表示
		public TotalRewardData[] total_reward;				//累計報酬
		public RankRewardData[] rank_reward;				//累計途中報酬
		public EventUserData[] top_rank;					//上位ランキング
		public EventUserData[] user_rank;					//ユーザーランキング
	}

	// 累計報酬
	public struct TotalRewardData
	{
		public ulong event_point;							//獲得ポイント
		public string name;									//報酬名
		public byte achieve;								//達成度
	}

	// 累計途中報酬
	public struct RankRewardData
	{
		public ulong top_rank;								//上位順位
		public ulong under_rank;							//下位順位
		public string name;									//報酬名
	}

	// ランキングユーザー情報
	public struct EventUserData
	{
		public ulong user_id;									//ユーザーID
		public string user_name;								//ユーザーネーム
		public ulong pcard_id;								//ユニットユニークID
		public uint card_id;									//ユニットID
		public byte rare;									//レアリティ
		public WEAPON_KIND weapon_type;						//武器種
		public ushort cost;									//コスト
		public ulong event_point;								//獲得ポイント
		public ulong rank;									//順位
	}

	// 報酬詳細テーブル
	public struct EventRewardData
	{
		public EVENT_REWARD_TYPE reward_type;
		public byte rare;                                 //レア度
		public byte type;                                 //アイテム種別1（エレメント）、2（エコ１）、3（エコ２）、4（ガチャ半額券）
		public uint value;                                //↑に追加で必要なデータ
	}

	// ユニット画像
	public struct UnitIconSprite
	{
		public uint card_id;								// ユニットID
		public Sprite icon;									// ユニットアイコン
	}

	// ユニット枠
	public struct UnitFrameSprite
	{
		public byte rare;									// ユニットレア
		public Sprite frame;								// ユニット枠
	}

	// ユニット武器アイコン
	public struct UnitWeaponIconSprite
	{
		public Battle.Script.Units.WEAPON_KIND weapon_type;	// ユニット武器
		public Sprite icon;									// ユニット武器アイコン
	}
	#endregion

	/// <summary>
	/// Filled only by LoadDataUpdate; until then it is a default struct whose arrays are null.
	/// EventMainMng.OpenUI reads it directly.
	/// </summary>
	public EventDataGroup m_eventDataGroup;

    /// <summary>
    /// The Get methods below search these arrays linearly. A null array makes its lookup return
    /// null.
    /// </summary>
    public UnitIconSprite[] m_unitIconSprite;
    public UnitFrameSprite[] m_unitFrameSprite;
    public UnitWeaponIconSprite[] m_unitWeaponIconSprite;

    void Start()
	{

	}

	/// <summary>
	/// The server request is yielded as a nested coroutine, so async.Current holds its final value
	/// once the yield resumes. If an error dialog asked to return, LoadStop is called and the state
	/// stays NONE.
	/// </summary>
	public override IEnumerator LoadDataUpdate()
	{
		SetState(STATE.NONE);
        IEnumerator async = ServerData.GetEventData();

        yield return async;

        if (ErrorDialogManager.IsReturn())
        {
            LoadStop();
            yield break;
        }

        // Any other result type leaves the previous m_eventDataGroup unchanged, and the state
        // still moves on to LOADING.
        if (async.Current is EventDataGroup)
		{
			m_eventDataGroup = (EventDataGroup)async.Current;
		}

		SetState(STATE.LOADING);
		yield break;
	}

	#region Get
	/// <summary>
	/// Returns the points still missing for the first total_reward entry, in array order, whose
	/// threshold is above the user's points. For example, thresholds 100, 300 and 600 with 250
	/// points give 300 - 250 = 50. It gives 0 when the array is null or every threshold is already
	/// reached, and the result is the nearest goal only if the array is in ascending order.
	/// </summary>
	public ulong GetNextPoint()
	{
		ulong _point = 0;
		if (m_eventDataGroup.event_data.total_reward != null)
		{
			for (int i = 0; i < m_eventDataGroup.event_data.total_reward.Length; ++i)
			{
				if (m_eventDataGroup.event_data.total_reward[i].event_point > m_eventDataGroup.event_data.event_point)
				{
					_point = m_eventDataGroup.event_data.total_reward[i].event_point - m_eventDataGroup.event_data.event_point;
					break;
				}
			}
		}
		return _point;
	}

	/// <summary>
	/// The first matching entry wins, so a duplicate weapon_type later in the array is never
	/// returned. It returns null when nothing matches.
	/// </summary>
	public Sprite GetUnitWeaponIconSprite(Battle.Script.Units.WEAPON_KIND weapon)
	{
		if (m_unitWeaponIconSprite == null)
		{
			return null;
		}

		for (int i = 0; i < m_unitWeaponIconSprite.Length; ++i)
		{
			if (weapon == m_unitWeaponIconSprite[i].weapon_type)
			{
				return m_unitWeaponIconSprite[i].icon;
			}
		}
		return null;
	}

	/// <summary>
	/// Same first-match linear search as the weapon lookup, keyed by card_id.
	/// </summary>
	public Sprite GetUnitIconSprite(uint cardId)
	{
		if (m_unitIconSprite == null)
		{
			return null;
		}

		for (int i = 0; i < m_unitIconSprite.Length; ++i)
		{
			if (cardId == m_unitIconSprite[i].card_id)
			{
				return m_unitIconSprite[i].icon;
			}
		}
		return null;
	}

	/// <summary>
	/// Same first-match linear search, keyed by rarity.
	/// </summary>
	public Sprite GetUnitFrameSprite(byte rare)
	{
		if (m_unitFrameSprite == null)
		{
			return null;
		}

		for (int i = 0; i < m_unitFrameSprite.Length; ++i)
		{
			if (rare == m_unitFrameSprite[i].rare)
			{
				return m_unitFrameSprite[i].frame;
			}
		}
		return null;
	}
	#endregion
}
