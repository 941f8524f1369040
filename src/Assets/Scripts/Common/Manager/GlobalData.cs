/*
 * Keeps the player's data on the singleton s_instance and exposes it through static methods: the
 * player's own stats, the list of owned units, the unit info and grow tables, and the level
 * tables. Every method checks s_instance first and returns 0, null, a fresh empty object or the
 * unchanged input when it is missing. Lookups scan the lists in order, matching on an id. The Add
 * methods skip an id that is already stored, while UpdateUnitData replaces the entry. Unit stat
 * getters combine a base value, per-level growth from the grow table and an equipment bonus from
 * GetEquipStatus, and UnitListSort reorders the stored unit list in place using those same
 * getters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class GlobalData : MonoBehaviour
{
    /// <summary>
    /// Returns the oil cap for the exp bracket the player is in, plus a VIP bonus. m_userGrowData
    /// must be non-empty and sorted by ascending exp for the bracket search to work.
    /// </summary>
    public static uint GetUserOilMax( ulong exp )
    {
        if ( s_instance == null )
        {
            return 0;
        }

        // VIP tiers: levels 4–7 give 1, 8–10 give 2, 11–13 give 3, and 14 or higher give 4.
        // Anything below 4 gives no bonus.
        int vip = GetVipLv();
        uint plus = 0;
        if ( 14 <= vip ){
            plus = 4;
        } else if ( 11 <= vip ){
            plus = 3;
        } else if ( 8 <= vip ){
            plus = 2;
        } else if ( 4 <= vip ) {
            plus = 1;
        }
        // Each tier is worth 10 oil. For example, VIP 12 gives tier 3, which is 30 extra oil.
        plus *= 10;
        // The loop stops one short of the end so that i + 1 stays in range. Each bracket is
        // half-open: [exp of row i, exp of row i + 1).
        for ( int i = 0; i < s_instance.m_userGrowData.Length - 1; i++ )
        {
            if ( s_instance.m_userGrowData[i].exp <= exp && s_instance.m_userGrowData[i + 1].exp > exp )
            {
                return s_instance.m_userGrowData[i].oil + plus;
            }
        }
        // Reached when exp is at or past the last row's threshold, so the top row's oil applies.
        return s_instance.m_userGrowData[s_instance.m_userGrowData.Length - 1].oil + plus;
    }

    /// <summary>
    /// Above GOLD_DISPLAY_MAX, the text is the cap followed by "+". A value exactly at the cap
    /// prints as a plain number. With no instance there is no cap at all.
    /// </summary>
    public static string GetUserGoldString( uint gold )
    {
        if ( s_instance == null )
        {
            return gold.ToString();
        }
        if ( GOLD_DISPLAY_MAX < gold )
        {
            return GOLD_DISPLAY_MAX.ToString() + "+";
        }
        return gold.ToString();
    }

    /// <summary>
    /// Returns the stored array itself, not a copy, so any change a caller makes to it changes the
    /// table used by GetUserOilMax.
    /// </summary>
    public static UserGrowData[] GetUserGrowData()
    {
        if ( s_instance == null )
        {
            return null;
        }
        return s_instance.m_userGrowData;
    }

    /// <summary>
    /// Only sets the home unit when the lookup finds a unit with a nonzero card_id. GetUnitData
    /// hands back a fresh empty object for unknown ids, and this check skips those.
    /// </summary>
    public static void UpdateHomeUnit( ulong pcardId )
    {
        if ( s_instance == null )
        {
            return;
        }
        var unit = GetUnitData( pcardId );
        if ( unit != null && 0 != unit.card_id )
        {
            // The event is logged only when the home unit actually changes. Setting the same unit
            // again just rewrites the field.
            if ( s_instance.m_userData.home_char != pcardId )
            {
                var eventName = "UpdatedHomeUnit";
                var parameters = new Dictionary<string, object>
                    {
                        { "Name" , unit.name },
                        { "Id" , unit.card_id },
                    };
                EventLog.Log( eventName, parameters );
            }
            s_instance.m_userData.home_char = pcardId;
        }
    }
    public static UnitData GetUserHomeUnit()
    {
        if ( s_instance == null )
        {
            return null;
        }
        return GetUnitData( s_instance.m_userData.home_char );
    }
    /// <summary>
    /// Works like UpdateHomeUnit, but the event also records rarity and the level that GetUnitLv
    /// derives from the unit's exp.
    /// </summary>
    public static void UpdateHelpUnit( ulong pcardId )
    {
        if ( s_instance == null )
        {
            return;
        }
        var unit = GetUnitData( pcardId );
        if ( unit != null && 0 != unit.card_id )
        {
            if ( s_instance.m_userData.help_char != pcardId )
            {
                var eventName = "UpdatedHelpUnit";
                var parameters = new Dictionary<string, object>
                    {
                        { "Name" , unit.name },
                        { "Id" , unit.card_id },
                        { "Rare" , unit.rare },
                        { "Level" , GetUnitLv( unit.exp ) },
                    };
                EventLog.Log( eventName, parameters );
            }
            s_instance.m_userData.help_char = pcardId;
        }
    }
    public static UnitData GetUserHelpUnit()
    {
        if ( s_instance == null )
        {
            return null;
        }
        return GetUnitData( s_instance.m_userData.help_char );
    }
    /// <summary>
    /// Takes the new total exp, not an amount to add. The gain passed to the level-up dialog is the
    /// difference from the stored total.
    /// </summary>
    public static void UpdateUserExp( ulong exp )
    {
        if ( s_instance == null )
        {
            return;
        }
        // The old level must be read before the field is overwritten. Otherwise both readings
        // would be equal and no level-up would show.
        uint befLv = GetUserLv( s_instance.m_userData.exp );
        ulong addExp = exp - s_instance.m_userData.exp;
        s_instance.m_userData.exp = exp;

        uint nowLv = GetUserLv( s_instance.m_userData.exp );
        // Example: with a level threshold at 1000, going from 900 to 1200 exp gives addExp 300 and
        // opens LevelUpDlg. A change that stays within one level opens nothing.
        if ( befLv < nowLv )
        {
            LevelUpDlg.LevelUp( addExp );
        }
    }
    /// <summary>
    /// Sets m_oilCheckTime to the seconds elapsed since the last oil update, using local time from
    /// DateTime.Now.
    /// </summary>
    public static void SetUserOilCheckTime()
    {
        if ( s_instance == null )
        {
            return;
        }
        var nowTime = System.DateTime.Now;
        var oilTime = nowTime - s_instance.m_userData.update_time_oil;
        // TotalMinutes is truncated and already includes hours, and Seconds adds the 0–59
        // remainder, so fractions of a second are dropped. Example: 1 h 3 min 20.7 s gives 63 × 60
        // + 20 = 3800.
        int minutes = (int)oilTime.TotalMinutes;
        int seconds = oilTime.Seconds;
        s_instance.m_oilCheckTime = (float)( minutes * 60 + seconds );
    }
    /// <summary>
    /// Stores the new oil and resets the elapsed-time counter, so timing restarts from this update.
    /// </summary>
    public static void UpdateUserOil( uint oil )
    {
        if ( s_instance == null )
        {
            return;
        }
        s_instance.m_userData.oil = (uint)oil;
        s_instance.m_oilCheckTime = 0f;
    }
    /// <summary>
    /// This setter and the ones after it, up to UpdatePlayerAWord, each overwrite a single
    /// m_userData field with no validation and no event log.
    /// </summary>
    public static void UpdateUserMoney( uint money )
    {
        if ( s_instance == null )
        {
            return;
        }
        s_instance.m_userData.money = money;
    }
    public static void UpdateUserMoneyBonus( uint money_bonus )
    {
        if ( s_instance == null )
        {
            return;
        }
        s_instance.m_userData.money_bonus = money_bonus;
    }
    public static void UpdateUserMoneyTotal( uint money_total )
    {
        if ( s_instance == null )
        {
            return;
        }
        s_instance.m_userData.money_total = money_total;
    }
    public static void UpdateUserDegree( uint degree )
    {
        if ( s_instance == null )
        {
            return;
        }
        s_instance.m_userData.degree = degree;
    }
    public static void UpdateUserGold( uint gold )
    {
        if ( s_instance == null )
        {
            return;
        }
        s_instance.m_userData.gold = gold;
    }
    public static void UpdateUserIron( uint iron )
    {
        if ( s_instance == null )
        {
            return;
        }
        s_instance.m_userData.iron = iron;
    }
    public static void UpdateUserName( string name )
    {
        if ( s_instance == null )
        {
            return;
        }
        s_instance.m_userData.name = name;
    }
    public static void UpdatePlayerAWord( string aword )
    {
        if ( s_instance == null )
        {
            return;
        }
        s_instance.m_userData.a_word = aword;
    }
    /// <summary>
    /// Upserts by pcard_id: the first match is replaced by the given object, otherwise the unit is
    /// appended to the end.
    /// </summary>
    public static void UpdateUnitData( UnitData unit )
    {
        if ( s_instance == null )
        {
            return;
        }
        bool isNew = true;
        for ( int i = 0; i < s_instance.m_unitData.Count; i++ )
        {
            if ( s_instance.m_unitData[i].pcard_id == unit.pcard_id )
            {
                s_instance.m_unitData[i] = unit;
                isNew = false;
                break;
            }
        }
        if ( isNew )
        {
            s_instance.m_unitData.Add( unit );
        }
    }

    /// <summary>
    /// Adds exp to a unit with this pcard_id and clamps it to the level-cap exp from GetUnitExpMax.
    /// Unknown ids change nothing.
    /// </summary>
    public static void AddUnitExp( ulong pcard_id, UInt32 exp )
    {
        if ( s_instance == null )
        {
            return;
        }
        for ( int i = 0; i < s_instance.m_unitData.Count; i++ )
        {
            if ( s_instance.m_unitData[i].pcard_id == pcard_id )
            {
                s_instance.m_unitData[i].exp += exp;
                if ( s_instance.m_unitData[i].exp > GetUnitExpMax( s_instance.m_unitData[i] ) )
                {
                    s_instance.m_unitData[i].exp = GetUnitExpMax( s_instance.m_unitData[i] );
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes only the first unit with this pcard_id. Breaking right after RemoveAt also avoids
    /// reading indices that have just shifted.
    /// </summary>
    public static void DelUnitData( ulong pcard_id )
    {
        if ( s_instance == null )
        {
            return;
        }
        for ( int i = 0; i < s_instance.m_unitData.Count; i++ )
        {
            if ( s_instance.m_unitData[i].pcard_id == pcard_id )
            {
                s_instance.m_unitData.RemoveAt( i );
                break;
            }
        }
    }
    /// <summary>
    /// Returns the stored list itself, so its holders see later upserts, removals and the
    /// reordering done by UnitListSort.
    /// </summary>
    public static List<UnitData> GetUnitListData()
    {
        if ( s_instance == null )
        {
            return null;
        }
        return s_instance.m_unitData;
    }
    /// <summary>
    /// Never returns null. A missing instance or an unknown id gives a new UnitData, so callers
    /// tell a real unit apart by its fields, as the card_id check in UpdateHomeUnit does.
    /// </summary>
    public static UnitData GetUnitData( ulong pcard_id )
    {
        if ( s_instance == null )
        {
            return new GlobalData.UnitData();
        }
        for ( int i = 0; i < s_instance.m_unitData.Count; i++ )
        {
            if ( s_instance.m_unitData[i].pcard_id == pcard_id )
            {
                return s_instance.m_unitData[i];
            }
        }
        return new GlobalData.UnitData();
    }

    /// <summary>
    /// Adds only if no entry has this card_id. Unlike UpdateUnitData, an existing entry is kept and
    /// the new one is dropped.
    /// </summary>
    public static void AddUnitInfoData( UnitInfoData info )
    {
        if ( s_instance == null )
        {
            return;
        }
        bool isNotExists = true;
        for ( int i = 0; i < s_instance.m_unitInfoData.Count; i++ )
        {
            if ( s_instance.m_unitInfoData[i].card_id == info.card_id )
            {
                isNotExists = false;
                break;
            }
        }
        if ( isNotExists )
        {
            s_instance.m_unitInfoData.Add( info );
        }
    }

    /// <summary>
    /// A card_id that is not found gives a new UnitInfoData rather than null.
    /// </summary>
    public static UnitInfoData GetUnitInfoData( UInt32 card_id )
    {
        if ( s_instance == null )
        {
            return new UnitInfoData();
        }
        for ( int i = 0; i < s_instance.m_unitInfoData.Count; i++ )
        {
            if ( s_instance.m_unitInfoData[i].card_id == card_id )
            {
                return s_instance.m_unitInfoData[i];
            }
        }

        return new UnitInfoData();
    }

    /// <summary>
    /// Finds the row whose exp threshold is at or below exp while the next row's threshold is above
    /// it. The last row matches any exp at or past its threshold. Example with rows (1, 0), (2,
    /// 100), (3, 250): exp 180 gives 2 and exp 300 gives 3. An empty table, or exp below the first
    /// threshold, gives 0.
    /// </summary>
    public static ushort GetUnitLv( ulong exp )
    {
        if ( s_instance == null )
        {
            return 0;
        }
        ushort lv = 0;
        for ( int i = 0; i < s_instance.m_unitExpTable.Length; i++ )
        {
            if ( i == s_instance.m_unitExpTable.Length - 1 )
            {
                if ( s_instance.m_unitExpTable[i].exp <= exp )
                {
                    lv = s_instance.m_unitExpTable[i].lv;
                }
            }
            else if ( s_instance.m_unitExpTable[i].exp <= exp && s_instance.m_unitExpTable[i + 1].exp > exp )
            {
                lv = s_instance.m_unitExpTable[i].lv;
            }
        }
        return lv;
    }
    /// <summary>
    /// The level cap is 40 plus 5 per limit break, and the result is that level's exp threshold.
    /// Example: limit_break_lv 2 gives level 50, so the value is the exp of the level-50 row. It
    /// returns 0 if no row has that level.
    /// </summary>
    public static ulong GetUnitExpMax( UnitData unit )
    {
        if ( s_instance == null || unit == null || unit.card_id == 0 )
        {
            return 0;
        }
        int goalLv = (int)( 40 + unit.limit_break_lv * 5 );
        for ( int i = 0; i < s_instance.m_unitExpTable.Length; i++ )
        {
            if ( goalLv == s_instance.m_unitExpTable[i].lv )
            {
                return s_instance.m_unitExpTable[i].exp;
            }
        }
        return 0;
    }
    /// <summary>
    /// Same cap formula as GetUnitExpMax but without reading the table, so it works even with no
    /// instance. Example: limit_break_lv 1 gives 45.
    /// </summary>
    public static int GetUnitLvMax( ulong limit_break_lv )
    {
        int goalLv = (int)(40 + limit_break_lv * 5 );
        return goalLv;
    }

    /// <summary>
    /// Returns the exp at which the current level's gauge starts, which is the threshold of the
    /// matching row.
    /// </summary>
    public static ulong GetUnitExpGaugeStart( ulong exp )
    {
        ulong gaugeStart = 0;
        if ( s_instance == null )
        {
            return 0;
        }
        for ( int i = 0; i < s_instance.m_unitExpTable.Length; i++ )
        {
            if ( i == s_instance.m_unitExpTable.Length - 1 )
            {
                // When exp lands exactly on the final threshold, the start is the previous row's
                // threshold, so the last gauge spans the final two rows. This reads i - 1 and
                // needs at least two rows.
                if ( s_instance.m_unitExpTable[i].exp == exp )
                {
                    gaugeStart = s_instance.m_unitExpTable[i - 1].exp;
                }
            }   
            else if ( s_instance.m_unitExpTable[i].exp <= exp && s_instance.m_unitExpTable[i + 1].exp > exp )
            {
                gaugeStart = s_instance.m_unitExpTable[i].exp;
            }
        }
        return gaugeStart;
    }

    /// <summary>
    /// Returns the exp at which the current gauge is full, which is the next row's threshold.
    /// </summary>
    public static ulong GetUnitExpGaugeGoal( ulong exp )
    {
        ulong gaugeGoal = 0;
        if ( s_instance == null )
        {
            return 0;
        }
        for ( int i = 0; i < s_instance.m_unitExpTable.Length; i++ )
        {
            if ( i == s_instance.m_unitExpTable.Length - 1 )
            {
                // At the final threshold the goal equals exp itself. Example with final rows 100
                // and 250: exp 250 gives start 100 and goal 250, so the gauge shows full.
                if ( s_instance.m_unitExpTable[i].exp == exp )
                {
                    gaugeGoal = s_instance.m_unitExpTable[i].exp;
                }
            }
            else if ( s_instance.m_unitExpTable[i].exp <= exp && s_instance.m_unitExpTable[i + 1].exp > exp )
            {
                gaugeGoal = s_instance.m_unitExpTable[i + 1].exp;
            }
        }
        return gaugeGoal;
    }

    /// <summary>
    /// Adds only if no stored table has this grow_id. The first table stored for an id is kept.
    /// </summary>
    public static void AddUnitGrowTable( UnitGrowTable table )
    {
        if ( s_instance == null )
        {
            return;
        }
        bool isNotExists = true;
        for ( int i = 0; i < s_instance.m_unitGrowTable.Count; i++ )
        {
            if ( s_instance.m_unitGrowTable[i].grow_id == table.grow_id )
            {
                isNotExists = false;
                break;
            }
        }
        if ( isNotExists )
        {
            s_instance.m_unitGrowTable.Add( table );
        }
    }

    /// <summary>
    /// An unknown grow_id gives a new UnitGrowTable. The stat getters check for a nonzero grow_id
    /// to tell whether a table was found.
    /// </summary>
    public static UnitGrowTable GetUnitGrowTable( UInt64 grow_id )
    {
        if ( s_instance == null )
        {
            return new UnitGrowTable();
        }
        for ( int i = 0; i < s_instance.m_unitGrowTable.Count; i++ )
        {
            if ( s_instance.m_unitGrowTable[i].grow_id == grow_id )
            {
                return s_instance.m_unitGrowTable[i];
            }
        }
        return new UnitGrowTable();
    }

    /// <summary>
    /// HP is the base plus hp growth for each level above 1, scaled by 25, then raised by the
    /// equipment percentage. Example: base 10, growth 2, level 5 gives (10 + 8) × 25 = 450. With a
    /// 20% bonus that becomes 450 + 90 = 540.
    /// </summary>
    public static ushort GetUnitHp( UnitData unit, ushort lv, bool isBase = false )
    {
        if ( s_instance == null )
        {
            return 0;
        }

        ushort status = unit.base_hp;
        UnitGrowTable growTable = GetUnitGrowTable( unit.grow_id );
        // With no matching grow table the level is ignored, so only the scaled base is returned.
        if ( 0 != growTable.grow_id )
        {
            status += (ushort)( growTable.hp * ( lv - 1 ) );
        }
        status *= 25; // ステータスは保存時に4バイトに変換する必要があるので25倍で保存する

        // isBase returns the value before equipment is applied, which gives the unequipped stat.
        if( isBase ) { return status; }

        // The percentage applies to the already scaled value, and integer division truncates.
        // Example: 20% of 449 adds 89.
        status += (ushort)( status * GetEquipStatus( unit, EQUIP_STATUS.HP ) / 100 );
        return status;
    }

    /// <summary>
    /// Same steps as GetUnitHp with a scale of 8. Example: base 5, growth 1, level 11 gives 15 × 8
    /// = 120. A 10% bonus makes it 132.
    /// </summary>
    public static ushort GetUnitAtk( UnitData unit, ushort lv, bool isBase = false )
    {
        if ( s_instance == null )
        {
            return 0;
        }

        ushort status = unit.base_atk;
        UnitGrowTable growTable = GetUnitGrowTable( unit.grow_id );
        if ( 0 != growTable.grow_id )
        {
            status += (ushort)( growTable.atk * ( lv - 1 ) );
        }
        status *= 8; // ステータスは保存時に4バイトに変換する必要があるので8倍で保存する

        if( isBase ) { return status; }

        status += (ushort)( status * GetEquipStatus( unit, EQUIP_STATUS.ATK ) / 100 );
        return status;
    }

    /// <summary>
    /// Same steps as GetUnitAtk but using the def fields and the DEF equipment bonus.
    /// </summary>
    public static ushort GetUnitDef( UnitData unit, ushort lv, bool isBase = false )
    {
        if ( s_instance == null )
        {
            return 0;
        }

        ushort status = unit.base_def;
        UnitGrowTable growTable = GetUnitGrowTable( unit.grow_id );
        if ( 0 != growTable.grow_id )
        {
            status += (ushort)( growTable.def * ( lv - 1 ) );
        }
        status *= 8; // ステータスは保存時に4バイトに変換する必要があるので8倍で保存する

        if( isBase ) { return status; }

        status += (ushort)( status * GetEquipStatus( unit, EQUIP_STATUS.DEF ) / 100 );
        return status;
    }

    /// <summary>
    /// Same steps as the other stats but with no scaling factor, so luck keeps its raw size.
    /// </summary>
    public static ushort GetUnitLuck( UnitData unit, ushort lv, bool isBase = false )
    {        
        if ( s_instance == null )
        {
            return 0;
        }

        ushort status = unit.base_luck;
        UnitGrowTable growTable = GetUnitGrowTable( unit.grow_id );
        if ( 0 != growTable.grow_id )
        {
            status += (ushort)( growTable.luck * ( lv - 1 ) );
        }

        if( isBase ) { return status; }

        status += (ushort)( status * GetEquipStatus( unit, EQUIP_STATUS.LUCK ) / 100 );
        return status;
    }

    /// <summary>
    /// Returns base_avoid unchanged. lv is not used and no equipment bonus is added.
    /// </summary>
    public static ushort GetUnitAvoid( UnitData unit, ushort lv )
    {
        // 回避率には+の補正はかからない

        if ( s_instance == null )
        {
            return 0;
        }

        ushort status = unit.base_avoid;
        return status;
    }

    /// <summary>
    /// Speed comes from aks, and equipment adds a flat amount rather than a percentage of the base.
    /// </summary>
    public static ushort GetUnitSpeed( UnitData unit, bool isBase = false )
    {
        if ( s_instance == null )
        {
            return 0;
        }

        ushort status = unit.aks;

        if( isBase ) { return status; }

        status += (ushort)GetEquipStatus( unit, EQUIP_STATUS.SPEED );
        return status;
    }

    /// <summary>
    /// Critical also takes a flat equipment amount, added to the unit's critical field.
    /// </summary>
    public static ushort GetUnitCritical( UnitData unit, bool isBase = false )
    {
        if ( s_instance == null )
        {
            return 0;
        }

        ushort status = unit.critical;

        if( isBase ) { return status; }

        status += (ushort)GetEquipStatus( unit, EQUIP_STATUS.CRITICAL );
        return status;
    }


    // ユニットをソートする
    public static void UnitListSort( UnitListSortFirterDlg.SORT_STATE state, bool isAscendingOrder )
    {
        // Sorts the stored unit list in place, so the list from GetUnitListData shows the new
        // order. Descending mode swaps the two operands in each comparer instead of reversing the
        // result. List.Sort is not stable, so units with equal keys may change order.
        if ( s_instance == null )
        {
            return;
        }
        switch ( state )
        {
            // NONE leaves the current order as it is.
            case UnitListSortFirterDlg.SORT_STATE.NONE:
                
                break;

            // Orders by pcard_id. Ascending puts the lowest pcard_id first.
            case UnitListSortFirterDlg.SORT_STATE.NEW:
                if( isAscendingOrder ){
                    s_instance.m_unitData.Sort( (a, b) =>
                    {
                        return (int)(a.pcard_id - b.pcard_id);
                    } );
                }else{
                    s_instance.m_unitData.Sort( (a, b) =>
                    {
                        return (int)(b.pcard_id - a.pcard_id);
                    } );

                }
                break;

            // Compares the levels GetUnitLv derives from exp. The ushort values widen to int, so
            // the difference can be negative.
            case UnitListSortFirterDlg.SORT_STATE.LV:
                if( isAscendingOrder ){
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitLv( a.exp ) - GetUnitLv( b.exp );
                    } );
                }else{

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitLv( b.exp ) - GetUnitLv( a.exp );
                    } );

                }
                break;

            // Compares HP at each unit's own level, including equipment, since isBase is left
            // false.
            case UnitListSortFirterDlg.SORT_STATE.HP:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitHp( a, GetUnitLv( a.exp ) ) - GetUnitHp( b, GetUnitLv( b.exp ) );
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitHp( b, GetUnitLv( b.exp ) ) - GetUnitHp( a, GetUnitLv( a.exp ) );
                    } );

                }
                break;

            // Compares attack at each unit's current level with equipment applied.
            case UnitListSortFirterDlg.SORT_STATE.ATK:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitAtk( a, GetUnitLv( a.exp ) ) - GetUnitAtk( b, GetUnitLv( b.exp ) );
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitAtk( b, GetUnitLv( b.exp ) ) - GetUnitAtk( a, GetUnitLv( a.exp ) );
                    } );

                }
                break;

            // Compares defense at each unit's current level with equipment applied.
            case UnitListSortFirterDlg.SORT_STATE.DEF:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitDef( a, GetUnitLv( a.exp ) ) - GetUnitDef( b, GetUnitLv( b.exp ) );
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitDef( b, GetUnitLv( b.exp ) ) - GetUnitDef( a, GetUnitLv( a.exp ) );
                    } );

                }
                break;

            // GetUnitAvoid ignores the level argument, so this ends up comparing base_avoid alone.
            case UnitListSortFirterDlg.SORT_STATE.AVOID:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitAvoid( a, GetUnitLv( a.exp ) ) - GetUnitAvoid( b, GetUnitLv( b.exp ) );
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitAvoid( b, GetUnitLv( b.exp ) ) - GetUnitAvoid( a, GetUnitLv( a.exp ) );
                    } );

                }
                break;

            case UnitListSortFirterDlg.SORT_STATE.LUCK:
            case UnitListSortFirterDlg.SORT_STATE.CRITICAL_PER: // クリティカル率はPで指定されてるため運でソートする
                if( isAscendingOrder ){

                    // Compares luck with equipment applied. Both the LUCK and CRITICAL_PER states
                    // arrive here.
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitLuck( a, GetUnitLv( a.exp ) ) - GetUnitLuck( b, GetUnitLv( b.exp ) );
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitLuck( b, GetUnitLv( b.exp ) ) - GetUnitLuck( a, GetUnitLv( a.exp ) );
                    } );

                }
                break;

            // Both speed states sort on one key: aks plus flat equipment speed.
            case UnitListSortFirterDlg.SORT_STATE.ATK_SPEED:
            case UnitListSortFirterDlg.SORT_STATE.ACT_SPEED:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitSpeed( a ) - GetUnitSpeed( b );
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitSpeed( b ) - GetUnitSpeed( a );
                    } );

                }
                break;

            // Sorts on critical plus flat equipment critical.
            case UnitListSortFirterDlg.SORT_STATE.CRITICAL_DAMAGE:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitCritical( a ) - GetUnitCritical( b );
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return GetUnitCritical( b ) - GetUnitCritical( a );
                    } );

                }
                break;

            case UnitListSortFirterDlg.SORT_STATE.RARITY:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        // Rarity goes first. Example: rare 5 against rare 3 gives 2, so in
                        // ascending order the first unit sorts after the second.
                        int dif  = a.rare - b.rare;
                        return (0 != dif)? dif : (int)(a.card_id - b.card_id); // レアリティが同じだったらidで昇順にする
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        int dif  = b.rare - a.rare;
                        return (0 != dif)? dif : (int)(b.card_id - a.card_id); // レアリティが同じだったらidで降順にする
                    } );

                }
                break;

            // Compares the weapon values cast to byte, so the order follows their numeric values.
            case UnitListSortFirterDlg.SORT_STATE.WEAPON_KIND:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return (byte)a.weapon - (byte)b.weapon;
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return (byte)b.weapon - (byte)a.weapon;
                    } );

                }
                break;

            // limit_break_lv is cast to int before subtracting, so lower limit breaks come first
            // when ascending.
            case UnitListSortFirterDlg.SORT_STATE.LIMIT_BREAK:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return (int)a.limit_break_lv - (int)b.limit_break_lv;
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return (int)b.limit_break_lv - (int)a.limit_break_lv;
                    } );

                }
                break;

            // Orders by card_id, so copies of the same card end up next to each other.
            case UnitListSortFirterDlg.SORT_STATE.ID:
                if( isAscendingOrder ){

                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return (int)(a.card_id - b.card_id);
                    } );

                }else{
                    s_instance.m_unitData.Sort( ( a, b ) =>
                    {
                        return (int)(b.card_id - a.card_id);
                    } );

                }
                break;
        }
    }

}
