/*
 * Static helpers on the partial GlobalData MonoBehaviour that read and change game state held by
 * the single s_instance: formations, costume possession and costume master data, tutorial tables,
 * skills, and items. Nearly every method first checks s_instance and returns a neutral value
 * (nothing, false, 0, null, a cleared object or a new ItemData) when it is missing. Lookups are
 * linear scans that return the first match. Update methods replace the first entry whose id
 * matches, or append when none does. UnitListSort reorders a caller's list in place, using the
 * unit stat getters of GlobalData as sort keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Battle.Script.Skills;

public partial class GlobalData : MonoBehaviour
{
    /// <summary>
    /// ユニットリストのソート処理
    /// </summary>
    /// <param name="list">ユニットリスト</param>
    /// <param name="state">ソートステータス</param>
    /// <param name="isAscendingOrder">昇順かどうか</param>
    public static void UnitListSort( List<UnitData> list, UnitListSortFirterDlg.SORT_STATE state, bool isAscendingOrder )
    {
        // With no instance the caller's list is left in its current order, because the comparers
        // rely on GlobalData stat getters.
        if( s_instance == null ) {
            return;
        }

        // Each case sorts the list in place with List.Sort, which is not stable, so units with
        // equal keys may come out in any order; only RARITY and RETIRE break ties by card_id.
        // Every comparer subtracts two keys, and the descending branch swaps the operands, so a
        // negative result puts a first.
        switch( state ) {
            //ソートなし
        case UnitListSortFirterDlg.SORT_STATE.NONE:
            //無し
            break;
            //手に入れた順
        case UnitListSortFirterDlg.SORT_STATE.NEW:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // Ascending puts the smaller pcard_id first: for pcard_id 3 and 5 the comparer
                    // returns -2, so 3 comes before 5; the descending branch gives 2 and reverses
                    // that.
                    return (int)a.pcard_id - (int)b.pcard_id;
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return (int)b.pcard_id - (int)a.pcard_id;
                }
                );
            }
            break;
            //レベル順
        case UnitListSortFirterDlg.SORT_STATE.LV:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // The level is derived from exp through GetUnitLv on every comparison rather
                    // than being stored on the unit.
                    return GlobalData.GetUnitLv( a.exp ) - GlobalData.GetUnitLv( b.exp );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitLv( b.exp ) - GlobalData.GetUnitLv( a.exp );
                }
                );
            }
            break;
            //HPが高い順
        case UnitListSortFirterDlg.SORT_STATE.HP:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // HP is computed at each unit's current level, derived from exp; the third
                    // argument false is passed through to GetUnitHp unchanged.
                    return GlobalData.GetUnitHp( a, GlobalData.GetUnitLv( a.exp ), false ) - GlobalData.GetUnitHp( b, GlobalData.GetUnitLv( b.exp ), false );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitHp( b, GlobalData.GetUnitLv( b.exp ), false ) - GlobalData.GetUnitHp( a, GlobalData.GetUnitLv( a.exp ), false );
                }
                );
            }
            break;
            //攻撃力が高い順
        case UnitListSortFirterDlg.SORT_STATE.ATK:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // Attack is computed the same way as HP, at the level derived from exp.
                    return GlobalData.GetUnitAtk( a, GlobalData.GetUnitLv( a.exp ), false ) - GlobalData.GetUnitAtk( b, GlobalData.GetUnitLv( b.exp ), false );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitAtk( b, GlobalData.GetUnitLv( b.exp ), false ) - GlobalData.GetUnitAtk( a, GlobalData.GetUnitLv( a.exp ), false );
                }
                );
            }
            break;
            //守備力が高い順
        case UnitListSortFirterDlg.SORT_STATE.DEF:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // Defence follows the same pattern as HP and attack.
                    return GlobalData.GetUnitDef( a, GlobalData.GetUnitLv( a.exp ), false ) - GlobalData.GetUnitDef( b, GlobalData.GetUnitLv( b.exp ), false );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitDef( b, GlobalData.GetUnitLv( b.exp ), false ) - GlobalData.GetUnitDef( a, GlobalData.GetUnitLv( a.exp ), false );
                }
                );
            }
            break;
            //回避力が高い順
        case UnitListSortFirterDlg.SORT_STATE.AVOID:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // GetUnitAvoid takes only the unit and its level, with no third argument.
                    return GlobalData.GetUnitAvoid( a, GlobalData.GetUnitLv( a.exp ) ) - GlobalData.GetUnitAvoid( b, GlobalData.GetUnitLv( b.exp ) );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitAvoid( b, GlobalData.GetUnitLv( b.exp ) ) - GlobalData.GetUnitAvoid( a, GlobalData.GetUnitLv( a.exp ) );
                }
                );
            }
            break;
        // LUCK and CRITICAL_PER share one comparer, so both choices give exactly the same order,
        // by GetUnitLuck.
        case UnitListSortFirterDlg.SORT_STATE.LUCK:
        case UnitListSortFirterDlg.SORT_STATE.CRITICAL_PER:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitLuck( a, GlobalData.GetUnitLv( a.exp ), false ) - GlobalData.GetUnitLuck( b, GlobalData.GetUnitLv( b.exp ), false );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitLuck( b, GlobalData.GetUnitLv( b.exp ), false ) - GlobalData.GetUnitLuck( a, GlobalData.GetUnitLv( a.exp ), false );
                }
                );
            }
            break;
        // ATK_SPEED and ACT_SPEED both sort by GetUnitSpeed, which is called without a level, so
        // the two choices give the same order.
        case UnitListSortFirterDlg.SORT_STATE.ATK_SPEED:
        case UnitListSortFirterDlg.SORT_STATE.ACT_SPEED:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitSpeed( a, false ) - GlobalData.GetUnitSpeed( b, false );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitSpeed( b, false ) - GlobalData.GetUnitSpeed( a, false );
                }
                );
            }
            break;
        // Sorts by GetUnitCritical, which, like GetUnitSpeed, takes no level.
        case UnitListSortFirterDlg.SORT_STATE.CRITICAL_DAMAGE:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitCritical( a, false ) - GlobalData.GetUnitCritical( b, false );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return GlobalData.GetUnitCritical( b, false ) - GlobalData.GetUnitCritical( a, false );
                }
                );
            }
            break;
            //レアリティ高い順
        case UnitListSortFirterDlg.SORT_STATE.RARITY:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // Rarity decides first and card_id breaks ties: two rare-3 units with card_id
                    // 10 and 7 compare as 0 on rarity, then 10 - 7 = 3, so card 7 comes first in
                    // ascending order.
                    int cmp = (int)a.rare - (int)b.rare;
                    //レア度が同じならIDで並び替え
                    return cmp != 0 ? cmp : (int)( a.card_id - b.card_id );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // Descending order reverses both keys, so on equal rarity the higher card_id
                    // also comes first.
                    int cmp = (int)b.rare - (int)a.rare;
                    //レア度が同じならIDで並び替え
                    return cmp != 0 ? cmp : (int)( b.card_id - a.card_id );
                }
                );
            }
            break;
            //武器属性が低い順
        case UnitListSortFirterDlg.SORT_STATE.WEAPON_KIND:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // The weapon values are cast to byte, so the difference lies between -255 and
                    // 255.
                    return (byte)a.weapon - (byte)b.weapon;
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return (byte)b.weapon - (byte)a.weapon;
                }
                );
            }
            break;
            //限界突破レベルが高い順
        case UnitListSortFirterDlg.SORT_STATE.LIMIT_BREAK:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // Sorts by limit_break_lv alone, with no tie-break.
                    return (int)a.limit_break_lv - (int)b.limit_break_lv;
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return (int)b.limit_break_lv - (int)a.limit_break_lv;
                }
                );
            }
            break;
            //ID順
        case UnitListSortFirterDlg.SORT_STATE.ID:
            if( isAscendingOrder ) {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    // The card_id difference is computed first and then cast to int.
                    return (int)( a.card_id - b.card_id );
                }
                );
            }
            else {
                list.Sort( delegate( UnitData a, UnitData b ) {
                    return (int)( b.card_id - a.card_id );
                }
                );
            }
            break;
            //引退値が高い順
        case UnitListSortFirterDlg.SORT_STATE.RETIRE:
            //ソートを昇順に強制
            //ソート
            list.Sort( delegate( UnitData a, UnitData b ) {
                // RETIRE ignores isAscendingOrder and always gives the same order as RARITY
                // ascending: lower rarity first, then lower card_id.
                int cmp = (int)a.rare - (int)b.rare;
                //レア度が同じならIDで並び替え
                return cmp != 0 ? cmp : (int)( a.card_id - b.card_id );
            }
            );
            break;
        }
    }


    #region ユニットデータ関連
    /// <summary>
    /// ユニットがメンバーにいるのかどうか
    /// </summary>
    public static bool IsUnitMember( ulong pcardId )
    {
        if(s_instance == null ) {
            return false;
        }
        // A pcardId of 0 is never a member; without this check it would match empty formation
        // slots, which hold 0, as GetFormationMemberCount shows.
        if( pcardId == 0 ) {
            return false;
        }

        // Checks every slot of every formation in m_formationData and stops at the first match.
        for( int i = 0; i < s_instance.m_formationData.Count; i++ ) {
            for( int j = 0; j < s_instance.m_formationData[i].pcard_id.Length; j++ ) {
                if( s_instance.m_formationData[i].pcard_id[j] == pcardId ) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// ユニットがハイパー進化可能かどうか
    /// </summary>
    public static bool IsUnitEnableHyperEvo( UnitData unit )
    {
        if( s_instance == null ) {
            return false;
        }
        bool ret = false;
        // All three conditions must hold: the level derived from exp is at least HYPER_EVO_LV,
        // skill_lv0 is at least 9 and skill_lv_sp is at least 4.
        ret = ( GlobalData.GetUnitLv( unit.exp ) >= HYPER_EVO_LV && unit.skill_lv0 >= 9 && unit.skill_lv_sp >= 4 );
        return ret;
    }
    /// <summary>
    /// ユニットの装備情報を更新
    /// </summary>
    public static void UpdateUnitEquip( ulong pcardId, ulong pitemId, EQUIP_TYPE type )
    {
        if( s_instance == null ) {
            return;
        }
        UnitData data = GlobalData.GetUnitData( pcardId );
        // If the unit is not found or its pcard_id is 0, nothing changes and UpdateUnitData is not
        // called.
        if( data != null && data.pcard_id != 0 ) {
            EquipItemData equip = GlobalData.GetEquipData( pitemId );
            // id stays 0 when the item is not found, has pitem_id 0, or is of a different type
            // than the slot asked for, so any of those cases clears that slot; passing pitemId 0
            // empties the slot of the given type.
            ulong id = 0;
            if( equip != null ) {
                if( equip.pitem_id != 0 ) {
                    if( equip.type == type ) {
                        id = equip.pitem_id;
                    }
                }
            }
            //装備
            switch( type ) {
            // Slot mapping: ATK goes to pitem_id0, GUARD to pitem_id1, BOOST to pitem_id2 and LIFE
            // to pitem_id3. Any other type changes no slot, but the unit is still passed to
            // UpdateUnitData.
            case EQUIP_TYPE.ATK:
                data.pitem_id0 = id;
                break;
            case EQUIP_TYPE.GUARD:
                data.pitem_id1 = id;
                break;
            case EQUIP_TYPE.BOOST:
                data.pitem_id2 = id;
                break;
            case EQUIP_TYPE.LIFE:
                data.pitem_id3 = id;
                break;
            }
            //ユニット情報の更新
            GlobalData.UpdateUnitData( data );
        }
    }
    #endregion



    #region コスチューム関連
    /// <summary>
    /// 指定した衣装を追加(既にある場合は置き換え)
    /// </summary>
    public static void AddCostume( CostumePossesionData costume )
    {
        if( s_instance == null ) {
            return;
        }
        bool isAdd = true;
        // Entries are matched by pcostume_id, the id of one owned copy rather than the costume
        // kind; the first match is replaced and the search stops, otherwise the costume is
        // appended.
        for( int i = 0; i < s_instance.m_costumePossession.Count; i++ ) {
            if( s_instance.m_costumePossession[i].pcostume_id == costume.pcostume_id ) {
                s_instance.m_costumePossession[i] = costume;
                isAdd = false;
                break;
            }
        }
        if( isAdd ) {
            s_instance.m_costumePossession.Add( costume );
        }
    }


    /// <summary>
    /// 指定した衣装IDを持っているかどうか
    /// </summary>
    public static bool IsHaveCostume( uint costume_id )
    {
        if( s_instance == null ) {
            return false;
        }
        // Returns true only when at least one copy of this costume_id has owner 0. A costume whose
        // every copy is worn by a unit gives false.
        for( int i = 0; i < s_instance.m_costumePossession.Count; i++ ) {
            //衣装を見付けた場合
            if( s_instance.m_costumePossession[i].costume_id == costume_id ) {
                //どのユニットも装備していない場合
                if( s_instance.m_costumePossession[i].owner == 0 ) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// ユニットが指定の衣装を装備しているかどうか
    /// </summary>
    public static bool IsWearingCostume( uint costume_id, ulong pcostume_id )
    {
        if( s_instance == null ) {
            return false;
        }
        // Returns true only when the copy with this pcostume_id has the given costume_id and owner
        // 0; a copy that some unit is wearing gives false.
        for( int i = 0; i < s_instance.m_costumePossession.Count; i++ ) {
            //衣装を見付けた場合
            if( s_instance.m_costumePossession[i].costume_id == costume_id ) {
                //同じIDの場合
                if( s_instance.m_costumePossession[i].pcostume_id == pcostume_id ) {
                    //どのユニットも装備していない場合
                    if( s_instance.m_costumePossession[i].owner == 0 ) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 指定した衣装のpcostume_idを取得
    /// </summary>
    public static ulong GetPCostumeID( uint costume_id )
    {
        if( s_instance == null ) {
            return 0;
        }
        // Returns the pcostume_id of the first copy of this costume that no unit wears, or 0 when
        // every copy is worn or none is owned.
        for( int i = 0; i < s_instance.m_costumePossession.Count; i++ ) {
            //どのユニットも装備していない場合
            if( s_instance.m_costumePossession[i].owner == 0 ) {
                //衣装を見付けた場合
                if( s_instance.m_costumePossession[i].costume_id == costume_id ) {
                    return s_instance.m_costumePossession[i].pcostume_id;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// 指定したコスチュームIDと指定したカードIDが入手条件を満たしているかどうか
    /// </summary>
    public static bool IsCostumeSatisfyTerms( uint costume_id, ulong pcard_id )
    {
        if( s_instance == null ) {
            return false;
        }

        //コスチュームデータ探す
        for( int i = 0; i < s_instance.m_costumeData.Length; i++ ) {
            //見付けた場合
            if( s_instance.m_costumeData[i].costume_id == costume_id ) {
                // The unit is fetched only when a costume with the given costume_id is found, and
                // it is read only for the HYPER_EVO term.
                UnitData unit = GlobalData.GetUnitData( pcard_id );
                // Terms other than NON and HYPER_EVO leave the switch without returning, so the
                // loop goes on to any later entry with the same costume_id and ends with false if
                // none returns. For HYPER_EVO the unit's rare must be at least 6.
                switch( s_instance.m_costumeData[i].equip_terms ) {
                    //条件なし
                case CostumeData.TERMS.NON:
                    return true;
                    //ハイパー進化
                case CostumeData.TERMS.HYPER_EVO:
                    return ( unit.rare >= 6 );
                }
            }
        }

        return false;
    }
    /// <summary>
    /// コスチュームの立ち絵名を返す
    /// </summary>
    public static string GetCostumeStandImageName( ulong pcostume_id )
    {
        if( s_instance == null ) {
            return null;
        }

        // costume_id stays 0 when no owned copy has this pcostume_id; the second loop then looks
        // for a master entry with costume_id 0 and returns null when there is none.
        uint costume_id = 0;
        //コスチュームデータのタブ状態を探す
        for( int i = 0; i < s_instance.m_costumePossession.Count; i++ ) {
            if( s_instance.m_costumePossession[i].pcostume_id == pcostume_id ) {
                costume_id = s_instance.m_costumePossession[i].costume_id;
                break;
            }
        }
        //コスチュームの立ち絵名探す
        for( int i = 0; i < s_instance.m_costumeData.Length; i++ ) {
            if( s_instance.m_costumeData[i].costume_id == costume_id ) {
                // The master data in m_costumeData is searched by the costume kind found in the
                // first loop.
                return s_instance.m_costumeData[i].stand_image;
            }
        }
        return null;
    }
    /// <summary>
    /// 衣装によって変化したSD数字を受け取る
    /// </summary>
    public static ulong GetCostumeSD_ID( ulong pcostume_id )
    {
        if( s_instance == null ) {
            return 0;
        }

        // Same two-step lookup as GetCostumeStandImageName: pcostume_id to costume_id through the
        // possession list, then costume_id to sd_id through the master data.
        uint costume_id = 0;
        //コスチュームデータのタブ状態を探す
        for( int i = 0; i < s_instance.m_costumePossession.Count; i++ ) {
            if( s_instance.m_costumePossession[i].pcostume_id == pcostume_id ) {
                costume_id = s_instance.m_costumePossession[i].costume_id;
                break;
            }
        }
        //コスチュームのSD数字を探す
        for( int i = 0; i < s_instance.m_costumeData.Length; i++ ) {
            if( s_instance.m_costumeData[i].costume_id == costume_id ) {
                return s_instance.m_costumeData[i].sd_id;
            }
        }
        //無かった場合は0を返す
        return 0;
    }
    #endregion


    #region チュートリアル関連
    public static TutorialStepData GetTutorialStepData( ushort step_id )
    {
        // A fresh object reset by Clear is what callers get when there is no instance or no step
        // matches, so they must test its fields rather than check for null.
        TutorialStepData ret = new TutorialStepData();
        ret.Clear();

        if( s_instance == null ) {
            return ret;
        }

        for( int i = 0; i < s_instance.m_tutorialStepData.Length; i++ ) {
            if( s_instance.m_tutorialStepData[i].tutorial_step_id == step_id ) {
                return s_instance.m_tutorialStepData[i];
            }
        }
        return ret;
    }
    /// <summary>
    /// チュートリアルの最終ステップIDを取得
    /// </summary>
    public static ushort GetTutorialStepLastID()
    {
        if( s_instance == null ) {
            return 0;
        }

        ushort ret = 0;
        // Returns the largest tutorial_step_id in the table, not the last row, and 0 for an empty
        // table.
        for( int i = 0; i < s_instance.m_tutorialStepData.Length; i++ ) {
            if( ret < s_instance.m_tutorialStepData[i].tutorial_step_id ) {
                ret = s_instance.m_tutorialStepData[i].tutorial_step_id;
            }
        }
        return ret;
    }

    /// <summary>
    /// The step_id argument is compared with tutorial_first_id; a miss returns a cleared object, as
    /// in GetTutorialStepData.
    /// </summary>
    public static TutorialFirstData GetTutorialFirstData( ushort step_id )
    {
        TutorialFirstData ret = new TutorialFirstData();
        ret.Clear();

        if( s_instance == null ) {
            return ret;
        }

        for( int i = 0; i < s_instance.m_tutorialFirstData.Length; i++ ) {
            if( s_instance.m_tutorialFirstData[i].tutorial_first_id == step_id ) {
                return s_instance.m_tutorialFirstData[i];
            }
        }
        return ret;
    }

    /// <summary>
    /// Looks up by unit_no and returns a cleared object when no entry matches.
    /// </summary>
    public static TutorialUnitData GetTutorialUnitData( byte no )
    {
        TutorialUnitData ret = new TutorialUnitData();
        ret.Clear();

        if( s_instance == null ) {
            return ret;
        }

        for( int i = 0; i < s_instance.m_tutorialUnitData.Length; i++ ) {
            if( s_instance.m_tutorialUnitData[i].unit_no == no ) {
                return s_instance.m_tutorialUnitData[i];
            }
        }
        return ret;
    }
    #endregion
    #region スキル情報関連
    /// <summary>
    /// Adds the skill or replaces it: the first entry with the same skill_id is replaced, otherwise
    /// the skill is appended.
    /// </summary>
    public static void UpdateSkillData( ActiveSkillData skill )
    {
        if( s_instance == null ) {
            return;
        }

        bool isAdd = true;
        for( int i = 0; i < s_instance.m_skillData.Count; i++ ) {
            if( skill.skill_id == s_instance.m_skillData[i].skill_id ) {
                s_instance.m_skillData[i] = skill;
                isAdd = false;
                break;
            }
        }
        if( isAdd ) {
            s_instance.m_skillData.Add( skill );
        }
    }

    /// <summary>
    /// Returns null when the skill is unknown; GetSkillWording and GetSkillTurn rely on this to
    /// fall back to an empty string or 0.
    /// </summary>
    public static ActiveSkillData GetSkillData( ushort skillId )
    {
        if( s_instance == null ) {
            return null;
        }

        for( int i = 0; i < s_instance.m_skillData.Count; i++ ) {
            if( skillId == s_instance.m_skillData[i].skill_id ) {
                return s_instance.m_skillData[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 指定した引数からスキル
    /// 詳細を取得
    /// </summary>
    public static string GetSkillWording( ushort skillid, ushort lv )
    {
        // No separate s_instance check is needed here, because GetSkillData returns null without
        // an instance and that gives string.Empty.
        ActiveSkillData data = GetSkillData( skillid );
        if( data == null ) {
            return ( string.Empty );
        }
        System.Text.StringBuilder str_b = new System.Text.StringBuilder();
        str_b.Append( data.skill_detail );

        // The values come from the first three core entries; an index past the end of datacoreAry
        // gives 0.
        int value1 = GetSkillCoreDataValue( data, lv, 0 );
        int value2 = GetSkillCoreDataValue( data, lv, 1 );
        int value3 = GetSkillCoreDataValue( data, lv, 2 );

        string value1Str = value1.ToString() + "%";
        string value2Str = value2.ToString() + "%";
        string value3Str = value3.ToString() + "%";

        // Each placeholder is replaced only when its value is above 0, so a 0 leaves the raw
        // marker in the text. StringBuilder.Replace changes every occurrence. For example, a value
        // of 130 turns each "%%" into "130%".
        if( value1 > 0 )
            str_b.Replace( "%%", value1Str );

        if( value2 > 0 )
            str_b.Replace( "**", value2Str );

        if( value3 > 0 )
            str_b.Replace( "&&", value3Str );

        return ( str_b.ToString() );
    }

    public static int GetSkillCoreDataValue( ActiveSkillData data, ushort lv, int no )
    {
        // This method does not check s_instance and reads only the data passed in; an index beyond
        // datacoreAry returns 0.
        if( data.datacoreAry.Length <= no ) {
            return 0;
        }

        if( data.datacoreAry[no].active_type == ACTIVE_TYPE.ATTACK ) {
            // ATTACK value = attack_rate + 100 + lv_effect_rate * lv. For example, attack_rate 20,
            // lv_effect_rate 5 and lv 2 give 20 + 100 + 10 = 130.
            return data.datacoreAry[no].attack_rate + 100 + data.datacoreAry[no].lv_effect_rate * lv;
        }
        else if( data.datacoreAry[no].active_type == ACTIVE_TYPE.STATUS ) {
            // For STATUS the first positive field wins, in this order: buff_currect, then
            // resuscitation, then abnormal_rate. Only buff_currect and abnormal_rate grow with the
            // level.
            if( data.datacoreAry[no].buff_currect > 0 ) {
                int ret = data.datacoreAry[no].buff_currect + data.datacoreAry[no].lv_effect_rate * lv;
                // Recovery buffs are capped at 100. For example, buff_currect 80, lv_effect_rate
                // 15 and lv 2 give 110, which becomes 100.
                if( data.datacoreAry[no].buff_status == Battle.Script.Skills.BUFF_STATUS.RECOVERY && ret > 100 ) {
                    ret = 100;
                }
                return ret;
            } else if( data.datacoreAry[no].resuscitation > 0 ) {
                // The resuscitation value is returned as stored, with no level scaling.
                return data.datacoreAry[no].resuscitation;
            } else if( data.datacoreAry[no].abnormal_rate > 0 ) {
                return data.datacoreAry[no].abnormal_rate + data.datacoreAry[no].lv_effect_rate * lv;
            }
        }

        // Any other active_type, or a STATUS entry whose three fields are all 0, gives 0.
        return 0;
    }

    public static ushort GetSkillTurn( ushort skillId )
    {
        if( s_instance == null ) {
            return 0;
        }

        //スキルの効果値取得
        ActiveSkillData skillData = GetSkillData( skillId );
        int ret;
        // The skill's charge_turn is returned; an unknown skill gives 0. The value is cast to
        // ushort on return.
        if( skillData != null ) {
            ret = skillData.charge_turn;
        }
        else {
            ret = 0;
        }

        return (ushort)ret;
    }

    /// <summary>
    /// スキルレベルテーブル取得
    /// </summary>
    public static SkillLvTable GetSkillLvTable( ushort skillLv )
    {
        if( s_instance == null ) {
            return null;
        }

        // Returns the first row whose skill_lv matches, or null when none does.
        for( int i = 0; i < s_instance.m_skillLvTable.Length; i++ ) {
            if( skillLv == s_instance.m_skillLvTable[i].skill_lv ) {
                return s_instance.m_skillLvTable[i];
            }
        }
        return null;
    }
    #endregion
    #region フォーメーション情報
    /// <summary>
    /// フォーメーションデータを更新
    /// </summary>
    public static void UpdateFormation( UserFormationData data, int index )
    {
        if( s_instance == null ) {
            return;
        }

        bool isAdd = true;
        // The loop only tests whether index is below Count. An index inside the list replaces that
        // entry; any other index, negative or too large, appends at the end. For example, with 3
        // formations and index 5, the data lands at position 3.
        for( int i = 0; i < s_instance.m_formationData.Count; i++ ) {
            if( i == index ) {
                s_instance.m_formationData[i] = data;
                isAdd = false;
                break;
            }
        }
        if( isAdd ) {
            s_instance.m_formationData.Add( data );
        }
    }
    /// <summary>
    /// ユーザーの全フォーメーションデータ取得
    /// </summary>
    public static List<UserFormationData> GetUserFormationData()
    {
        if( s_instance == null ) {
            return null;
        }
        // Returns the list itself, so changes made by the caller change the shared state.
        return s_instance.m_formationData;
    }
    /// <summary>
    /// ユーザーの前衛フォーメーションデータ取得
    /// </summary>
    public static UserFormationData GetUserFormationForwardData()
    {
        if( s_instance == null ) {
            return null;
        }

        // Reads the entry at the index stored by UpdateFormationForwardIndex.
        return s_instance.m_formationData[s_instance.m_formationForwardIndex];
    }
    /// <summary>
    /// ユーザーの練習用フォーメーションデータ取得
    /// </summary>
    public static UserFormationData GetUserFormationExercisesData()
    {
        if( s_instance == null ) {
            return null;
        }

        // Always returns the entry at fixed index 6.
        return s_instance.m_formationData[6];
    }
    /// <summary>
    /// ユニットがユーザーフォーメーションに属しているかどうか
    /// </summary>
    public static bool IsUnitPartOfUserFormation( ulong pcard_id )
    {
        if( s_instance == null ) {
            return false;
        }

        // Scans only indices 0 to 6, seven formations including the one at index 6, and skips
        // entries whose pcard_id array is null or empty. Unlike IsUnitMember, a pcard_id of 0 is
        // not rejected here.
        for( int index = 0; index < 7; index++ ) {
            if( s_instance.m_formationData[index].pcard_id != null &&
                s_instance.m_formationData[index].pcard_id.Length > 0 ) {
                for( int i = 0; i < s_instance.m_formationData[index].pcard_id.Length; i++ ) {
                    if( s_instance.m_formationData[index].pcard_id[i] == pcard_id ) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public static byte GetUserFormationForward()
    {
        if( s_instance == null ) {
            return 0;
        }
        return s_instance.m_formationForwardIndex;
    }
    /// <summary>
    /// フォーメーションの前衛インデックスを更新
    /// </summary>

    public static void UpdateFormationForwardIndex( byte index )
    {
        if( s_instance == null ) {
            return;
        }

        // The index is stored as given; GetUserFormationForwardData later uses it to index
        // m_formationData.
        s_instance.m_formationForwardIndex = index;
    }
    /// <summary>
    /// フォーメーション名を更新
    /// </summary>
    public static void UpdateFormationName( int index, string new_name )
    {
        // Accepts indices 0 to 7 and otherwise returns without a change.
        if( s_instance == null ||
            index < 0 ||
            index >= 8 ) {
            return;
        }

        s_instance.m_formationData[index].name = new_name;
    }
    /// <summary>
    /// フォーメーション名を取得
    /// </summary>

    public static string GetFormationName( int index )
    {
        // Same 0 to 7 range as UpdateFormationName; outside it, or with no instance, the result is
        // null.
        if( s_instance == null ||
        index < 0 ||
        index >= 8 ) {
            return null;
        }
        return s_instance.m_formationData[index].name;
    }

    /// <summary>
    /// フォーメーションメンバー数を取得
    /// </summary>

    public static int GetFormationMemberCount( int index )
    {
        if( s_instance == null ) {
            return 0;
        }
        int cnt = 0;
        // An index at or past Count gives 0. Otherwise only non-zero slots are counted: slots {12,
        // 0, 34} give 2.
        if( index < s_instance.m_formationData.Count ) {
            for( int i = 0; i < s_instance.m_formationData[index].pcard_id.Length; i++ ) {
                if( s_instance.m_formationData[index].pcard_id[i] != 0 ) {
                    cnt++;
                }
            }
        }

        return cnt;
    }

    /// <summary>
    /// フォーメーションにいるキャラの情報を取得
    /// </summary>
    public static UnitData GetFormationMember( int index, int cardIndex )
    {
        if( s_instance == null ) {
            return null;
        }
        // cardIndex picks a slot in the formation's pcard_id array, and GetUnitData resolves that
        // id; an index at or past Count gives null.
        if( index < s_instance.m_formationData.Count ) {
            return GlobalData.GetUnitData( s_instance.m_formationData[index].pcard_id[cardIndex] );
        }
        return null;
    }
    /// <summary>
    /// フォーメーション効果データ取得
    /// </summary>
    public static FormationEffectData[] GetFormationEffectDataArray()
    {
        if( s_instance == null ) {
            return null;
        }
        // Returns the shared array, not a copy made here.
        return s_instance.m_formationEffectData;
    }
    /// <summary>
    /// フォーメーション効果取得
    /// 現在のフォーメーション情報から種類毎に高い効果値を返す
    /// </summary>
    /// <param name="data">カードデータのリスト</param>
    public static FormationEffectBuff GetActiveFormationEffect( List<UnitData> data )
    {
        FormationEffectBuff retData = new FormationEffectBuff();
        if( s_instance == null ) {
            return retData;
        }

        // An effect is active when every card_id before its first 0 appears among the given units'
        // card_ids. For example, effect cards {101, 102, 0} against units with card_id 101, 102
        // and 205 match fully. An effect whose first card_id is 0, or whose card_id array is
        // empty, leaves isHit false and never applies.
        for( int i = 0; i < s_instance.m_formationEffectData.Length; i++ ) {
            bool isHit = false;
            for( int card = 0; card < s_instance.m_formationEffectData[i].card_id.Length; card++ ) {
                //0は空
                if( s_instance.m_formationEffectData[i].card_id[card] == 0 ) {
                    // A card_id of 0 ends the list of required cards for this effect.
                    break;
                }
                
                //入力したデータと比較
                isHit = false;
                for( int pcard = 0; pcard < data.Count; pcard++ ) {
                    //一致
                    if( s_instance.m_formationEffectData[i].card_id[card] == data[pcard].card_id ) {
                        isHit = true;
                        break;
                    }
                }
                //全てのキャラが揃っていなかったら処理を抜ける
                if( !isHit ) {
                    // One missing card rules the whole effect out, because isHit stays false after
                    // the loop.
                    break;
                }
            }

            // Each stat takes the largest value among all active effects on its own, so the result
            // can mix effects. For example, effect A with hp 10 and atk 0 plus effect B with hp 5
            // and atk 8 give hp 10 and atk 8.
            if( isHit ) {
                if( retData.hp < s_instance.m_formationEffectData[i].hp ) {
                    retData.hp = s_instance.m_formationEffectData[i].hp;
                }
                if( retData.atk < s_instance.m_formationEffectData[i].atk ) {
                    retData.atk = s_instance.m_formationEffectData[i].atk;
                }
                if( retData.def < s_instance.m_formationEffectData[i].def ) {
                    retData.def = s_instance.m_formationEffectData[i].def;
                }
                if( retData.speed < s_instance.m_formationEffectData[i].speed ) {
                    retData.speed = s_instance.m_formationEffectData[i].speed;
                }
                if( retData.avoid < s_instance.m_formationEffectData[i].avoid ) {
                    retData.avoid = s_instance.m_formationEffectData[i].avoid;
                }
                if( retData.luck < s_instance.m_formationEffectData[i].luck ) {
                    retData.luck = s_instance.m_formationEffectData[i].luck;
                }
            }
        }

        return retData;
    }

    /// <summary>
    /// フォーメーション効果取得
    /// 現在のフォーメーション情報から種類毎に高い効果値を返す
    /// </summary>
    /// <param name="idList">カードIDのリスト</param>
    public static FormationEffectBuff GetActiveFormationEffect( List<ulong> idList )
    {
        // This overload applies the same rules as the UnitData one but starts from pcard ids,
        // which it resolves to units.
        FormationEffectBuff retData = new FormationEffectBuff();
        if( s_instance == null ) {
            return retData;
        }

        for( int i = 0; i < s_instance.m_formationEffectData.Length; i++ ) {
            bool isHit = false;
            for( int card_id = 0; card_id < s_instance.m_formationEffectData[i].card_id.Length; card_id++ ) {
                //0は空
                if( s_instance.m_formationEffectData[i].card_id[card_id] == 0 ) {
                    break;
                }

                //入力したデータと比較
                isHit = false;
                for( int pcard = 0; pcard < idList.Count; pcard++ ) {
                    // Every id is resolved again through GetUnitData for each required card. Ids
                    // that resolve to null or to card_id 0 are skipped and can never satisfy a
                    // card.
                    GlobalData.UnitData unit = GlobalData.GetUnitData( idList[pcard] );
                    if( unit == null || unit.card_id == 0 ) {
                        continue;
                    }
                    //一致
                    if( s_instance.m_formationEffectData[i].card_id[card_id] == unit.card_id ) {
                        isHit = true;
                        break;
                    }
                }
                //全てのキャラが揃っていなかったら処理を抜ける
                if( !isHit ) {
                    break;
                }
            }


            // Same per-stat maximum as the other overload.
            if( isHit ) {
                if( retData.hp < s_instance.m_formationEffectData[i].hp ) {
                    retData.hp = s_instance.m_formationEffectData[i].hp;
                }
                if( retData.atk < s_instance.m_formationEffectData[i].atk ) {
                    retData.atk = s_instance.m_formationEffectData[i].atk;
                }
                if( retData.def < s_instance.m_formationEffectData[i].def ) {
                    retData.def = s_instance.m_formationEffectData[i].def;
                }
                if( retData.speed < s_instance.m_formationEffectData[i].speed ) {
                    retData.speed = s_instance.m_formationEffectData[i].speed;
                }
                if( retData.avoid < s_instance.m_formationEffectData[i].avoid ) {
                    retData.avoid = s_instance.m_formationEffectData[i].avoid;
                }
                if( retData.luck < s_instance.m_formationEffectData[i].luck ) {
                    retData.luck = s_instance.m_formationEffectData[i].luck;
                }
            }
        }

        return retData;
    }
    #endregion
    #region アイテム情報
    public static List<ItemData> GetItemListData()
    {
        if( s_instance == null ) {
            return null;
        }
        // Returns the live item list, so caller changes change shared state.
        return s_instance.m_itemData;
    }

    public static ItemData GetItemData( ushort item_id )
    {
        // A miss returns a new ItemData rather than null, unlike GetExpItemR1 and GetExpItemR2.
        if( s_instance == null ) {
            return new ItemData();
        }

        for( int i = 0; i < s_instance.m_itemData.Count; i++ ) {
            if( item_id == s_instance.m_itemData[i].item_id ) {
                return s_instance.m_itemData[i];
            }
        }
        return new ItemData();
    }

    /// <summary>
    /// 所持している元素があるかどうか
    /// </summary>
    public static bool IsElementPossession()
    {
        if( s_instance == null ) {
            return false;
        }

        // True when any ANALIZE item has a count above 0.
        for( int i = 0; i < s_instance.m_itemData.Count; i++ ) {
            if( s_instance.m_itemData[i].item_type == ITEM_TYPE.ANALIZE &&
                s_instance.m_itemData[i].num > 0 ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 指定したアイテムの所持数を取得
    /// </summary>
    public static uint GetItemCount( uint item_id )
    {
        if( s_instance == null ) {
            return 0;
        }

        // Returns the count of the first entry with this id, or 0 when none matches; this method
        // takes a uint id where the others take ushort.
        for( int i = 0; i < s_instance.m_itemData.Count; i++ ) {
            if( item_id == s_instance.m_itemData[i].item_id ) {
                return s_instance.m_itemData[i].num;
            }
        }
        return 0;
    }

    /// <summary>
    /// アイテム情報更新
    /// </summary>
    public static void UpdateItemData( ItemData item )
    {
        if( s_instance == null ) {
            return;
        }

        // The whole entry with the same item_id is replaced, so its count is overwritten, not
        // added to; use AddItem to add to it.
        bool isAdd = true;
        for( int i = 0; i < s_instance.m_itemData.Count; i++ ) {
            if( s_instance.m_itemData[i].item_id == item.item_id ) {
                s_instance.m_itemData[i] = item;
                isAdd = false;
                break;
            }
        }
        if( isAdd ) {
            s_instance.m_itemData.Add( item );
        }
    }

    /// <summary>
    /// アイテムを使用する場合
    /// </summary>
    public static void UseItem( ushort item_id, uint usenum )
    {
        if( s_instance == null ) {
            return;
        }
        for( int i = 0; i < s_instance.m_itemData.Count; i++ ) {
            // Every entry with this id whose count is at least usenum is reduced. When the count
            // is too small nothing is subtracted and nothing reports it, so the count never goes
            // below zero.
            if( item_id == s_instance.m_itemData[i].item_id &&
                s_instance.m_itemData[i].num >= usenum ) {
                s_instance.m_itemData[i].num -= usenum;
            }
        }
    }

    public static void AddItem( ItemData item )
    {
        if( s_instance == null ) {
            return;
        }

        bool isAdd = true;
        //同じアイテムを探す
        for( int i = 0; i < s_instance.m_itemData.Count; i++ ) {
            // For an existing item the incoming num is added to the stored count; other fields of
            // the incoming item are ignored.
            if( item.item_id == s_instance.m_itemData[i].item_id ) {
                s_instance.m_itemData[i].num += item.num;
                isAdd = false;
                break;
            }
        }
        //同じアイテムがない場合は追加
        if( isAdd ) {
            // UpdateItemData searches again, finds no match and appends the item.
            UpdateItemData( item );
        }
    }
    /// <summary>
    /// EXP進化個体を取得
    /// </summary>
    public static ItemData GetExpItemR1()
    {
        if( s_instance == null ) {
            return null;
        }
        for( int i = 0; i < s_instance.m_itemData.Count; i++ ) {
            // Returns the first EXP item with rare 1, or null when there is none.
            if( s_instance.m_itemData[i].item_type == ITEM_TYPE.EXP &&
                s_instance.m_itemData[i].rare == 1 ) {
                return s_instance.m_itemData[i];
            }
        }
        return null;
    }
    /// <summary>
    /// EXP強化個体を取得
    /// </summary>
    public static ItemData GetExpItemR2()
    {
        if( s_instance == null ) {
            return null;
        }
        for( int i = 0; i < s_instance.m_itemData.Count; i++ ) {
            // Same as GetExpItemR1 but for rare 2.
            if( s_instance.m_itemData[i].item_type == ITEM_TYPE.EXP &&
                s_instance.m_itemData[i].rare == 2 ) {
                return s_instance.m_itemData[i];
            }
        }
        return null;
    }

    #endregion
}
