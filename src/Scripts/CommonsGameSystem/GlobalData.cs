/*
 * Acts as a static lookup and cache layer over one GlobalData instance in s_instance, covering
 * item, equipment, evolution, present, voice, costume and passive-skill data, and Unity sprites
 * for unit cards, slots, icons and marks. Most methods check s_instance first and return null, 0,
 * false, an empty string or a default value when it is missing. They then scan one list or array
 * in stored order, so the first match wins. Update methods replace entries by id or append new
 * ones. Sprite getters append a key-only cache entry on a miss. GetEquipStatus combines four
 * equipment slots, bonus tables and shape set bonuses.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Battle.Script.Units;


public partial class GlobalData : MonoBehaviour
{
    /// <summary>
    /// レアリティ３の経験値アイテムを返す
    /// </summary>
    public static GlobalData.ItemData GetExpItemR3()
    {
        if (s_instance == null)
        {
            return null;
        }

        // Returns the first EXP item with rare 3 in m_itemData order, so later duplicates are
        // never returned.
        for (int i = 0; i < s_instance.m_itemData.Count; i++)
        {
            if (s_instance.m_itemData[i].item_type == GlobalData.ITEM_TYPE.EXP)
            {
                if (s_instance.m_itemData[i].rare == 3)
                {
                    return s_instance.m_itemData[i];
                }
            }
        }
        // Null here means no item matched both type and rarity.
        return null;
    }

    /// <summary>
    /// レアリティ１の限界突破アイテムを返す
    /// </summary>
    public static GlobalData.ItemData GetLimitBreakItemR1()
    {
        if (s_instance == null)
        {
            return null;
        }

        // Same first-match scan, for LIMIT_BREAK items with rare 1.
        for (int i = 0; i < s_instance.m_itemData.Count; i++)
        {
            if (s_instance.m_itemData[i].item_type == GlobalData.ITEM_TYPE.LIMIT_BREAK)
            {
                if (s_instance.m_itemData[i].rare == 1)
                {
                    return s_instance.m_itemData[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// レアリティ２の限界突破アイテムを返す
    /// </summary>
    public static GlobalData.ItemData GetLimitBreakItemR2()
    {
        if (s_instance == null)
        {
            return null;
        }

        // Same first-match scan, for LIMIT_BREAK items with rare 2.
        for (int i = 0; i < s_instance.m_itemData.Count; i++)
        {
            if (s_instance.m_itemData[i].item_type == GlobalData.ITEM_TYPE.LIMIT_BREAK)
            {
                if (s_instance.m_itemData[i].rare == 2)
                {
                    return s_instance.m_itemData[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 装備データを返す
    /// </summary>
    public static List<GlobalData.EquipItemData> GetEquipListData()
    {
        if (s_instance == null)
        {
            return null;
        }
        // Returns the stored list reference itself, so any addition or removal by the caller
        // changes the data the other equipment methods read.
        return s_instance.m_equipData;
    }

    /// <summary>
    /// pitem_id指定で装備データを返す
    /// </summary>
    public static GlobalData.EquipItemData GetEquipData(ulong pitem_id)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Only the first entry with a matching pitem_id is reachable here, although
        // UpdateEquipData overwrites every entry that shares that id.
        for (int i = 0; i < s_instance.m_equipData.Count; i++)
        {
            if (pitem_id == s_instance.m_equipData[i].pitem_id)
            {
                return s_instance.m_equipData[i];
            }
        }
        // Null means the id is not in the player's own equipment list.
        return null;
    }

    /// <summary>
    /// 他人の装備データを返す
    /// </summary>
    public static List<GlobalData.EquipItemData> GetOtherEquipListData()
    {
        if (s_instance == null)
        {
            return null;
        }
        // This list is kept separate from the player's own equipment, so lookups for another
        // player's unit do not mix with owned items.
        return s_instance.m_otherEquipData;
    }

    /// <summary>
    /// pitem_id指定で他人の装備データを返す
    /// </summary>
    public static GlobalData.EquipItemData GetOtherEquipData(ulong pitem_id)
    {
        if (s_instance == null)
        {
            return null;
        }

        // First entry with the pitem_id wins, in the same way as GetEquipData but against
        // m_otherEquipData.
        for (int i = 0; i < s_instance.m_otherEquipData.Count; i++)
        {
            if (pitem_id == s_instance.m_otherEquipData[i].pitem_id)
            {
                return s_instance.m_otherEquipData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 装備によるステータス値を返す
    /// </summary>
    public static int GetEquipStatus(GlobalData.UnitData unit, GlobalData.EQUIP_STATUS status, ulong newItem = 0)
    {
        // A null unit yields 0 for every status.
        if (s_instance == null || unit == null)
        {
            return 0;
        }
        // Each of the four slots is resolved from the other-player list when unit.IsOther is set,
        // otherwise from the own list. An id with no matching entry leaves that slot null, and a
        // null slot contributes nothing.
        GlobalData.EquipItemData equip1 = unit.IsOther ? GetOtherEquipData(unit.pitem_id0) : GetEquipData(unit.pitem_id0);
        GlobalData.EquipItemData equip2 = unit.IsOther ? GetOtherEquipData(unit.pitem_id1) : GetEquipData(unit.pitem_id1);
        GlobalData.EquipItemData equip3 = unit.IsOther ? GetOtherEquipData(unit.pitem_id2) : GetEquipData(unit.pitem_id2);
        GlobalData.EquipItemData equip4 = unit.IsOther ? GetOtherEquipData(unit.pitem_id3) : GetEquipData(unit.pitem_id3);

        // newItem previews a replacement in the slot tied to the requested status: ATK uses slot
        // 0, DEF slot 1, SPEED slot 2 and HP slot 3. For CRITICAL, LUCK or any other status the
        // switch does nothing, so newItem is ignored. Example: status DEF with newItem 77 uses
        // item 77 in place of pitem_id1's item, and the slot becomes null if 77 is not found.
        switch (status)
        {
            case GlobalData.EQUIP_STATUS.ATK:
                if (newItem > 0UL)
                    equip1 = unit.IsOther ? GetOtherEquipData(newItem) : GetEquipData(newItem);
                break;

            case GlobalData.EQUIP_STATUS.DEF:
                if (newItem > 0UL)
                    equip2 = unit.IsOther ? GetOtherEquipData(newItem) : GetEquipData(newItem);
                break;

            case GlobalData.EQUIP_STATUS.SPEED:
                if (newItem > 0UL)
                    equip3 = unit.IsOther ? GetOtherEquipData(newItem) : GetEquipData(newItem);
                break;

            case GlobalData.EQUIP_STATUS.HP:
                if (newItem > 0UL)
                    equip4 = unit.IsOther ? GetOtherEquipData(newItem) : GetEquipData(newItem);
                break;
        }

        // value accumulates the result. The three counters tally slot shapes across all four
        // non-null slots, whatever status was asked for, and feed the set bonuses at the end.
        int value = 0;
        int circleCount = 0;
        int hexagonCount = 0;
        int squareCount = 0;
        if (equip1 != null)
        {
            if (equip1.shape == GlobalData.EQUIP_SHAPE.CIRCLE)
            {
                circleCount++;
            }
            else if (equip1.shape == GlobalData.EQUIP_SHAPE.HEXAGONAL)
            {
                hexagonCount++;
            }
            else if (equip1.shape == GlobalData.EQUIP_SHAPE.SQUARE)
            {
                squareCount++;
            }

            // A slot's own base status counts only toward that slot's fixed stat, which is ATK for
            // slot 0. It is passed with limit_break_lv as the level and true as the third
            // argument; the bonus lines below pass false.
            if (status == GlobalData.EQUIP_STATUS.ATK)
            {
                value += GetEquipLvStatus(equip1.status, equip1.limit_break_lv, true, GlobalData.EQUIP_STATUS.ATK);
            }

            // A bonus_id of 0 returns null without a search, so the slot then adds no bonus lines.
            GlobalData.EquipBonusData equipBonusData = GetEquipBonusData(equip1.bonus_id);
            if (equipBonusData != null)
            {
                // Each of the three bonus lines adds only when its level (bonus0 to bonus2) is
                // above zero and the table names the requested status for that line. Several lines
                // naming the same status all add.
                if (equip1.bonus0 > 0 && equipBonusData.status0 == status)
                {
                    value += GetEquipLvStatus(equipBonusData.status0_param, equip1.bonus0, false, equipBonusData.status0);
                }
                if (equip1.bonus1 > 0 && equipBonusData.status1 == status)
                {
                    value += GetEquipLvStatus(equipBonusData.status1_param, equip1.bonus1, false, equipBonusData.status1);
                }
                if (equip1.bonus2 > 0 && equipBonusData.status2 == status)
                {
                    value += GetEquipLvStatus(equipBonusData.status2_param, equip1.bonus2, false, equipBonusData.status2);
                }
            }
        }
        // Slot 1 follows the same steps as slot 0, but its base status counts toward DEF.
        if (equip2 != null)
        {
            if (equip2.shape == GlobalData.EQUIP_SHAPE.CIRCLE)
            {
                circleCount++;
            }
            else if (equip2.shape == GlobalData.EQUIP_SHAPE.HEXAGONAL)
            {
                hexagonCount++;
            }
            else if (equip2.shape == GlobalData.EQUIP_SHAPE.SQUARE)
            {
                squareCount++;
            }

            if (status == GlobalData.EQUIP_STATUS.DEF)
            {
                value += GetEquipLvStatus(equip2.status, equip2.limit_break_lv, true, GlobalData.EQUIP_STATUS.DEF);
            }

            GlobalData.EquipBonusData equipBonusData2 = GetEquipBonusData(equip2.bonus_id);
            if (equipBonusData2 != null)
            {
                if (equip2.bonus0 > 0 && equipBonusData2.status0 == status)
                {
                    value += GetEquipLvStatus(equipBonusData2.status0_param, equip2.bonus0, false, equipBonusData2.status0);
                }
                if (equip2.bonus1 > 0 && equipBonusData2.status1 == status)
                {
                    value += GetEquipLvStatus(equipBonusData2.status1_param, equip2.bonus1, false, equipBonusData2.status1);
                }
                if (equip2.bonus2 > 0 && equipBonusData2.status2 == status)
                {
                    value += GetEquipLvStatus(equipBonusData2.status2_param, equip2.bonus2, false, equipBonusData2.status2);
                }
            }
        }
        // Slot 2 follows the same steps, with its base status counting toward SPEED.
        if (equip3 != null)
        {
            if (equip3.shape == GlobalData.EQUIP_SHAPE.CIRCLE)
            {
                circleCount++;
            }
            else if (equip3.shape == GlobalData.EQUIP_SHAPE.HEXAGONAL)
            {
                hexagonCount++;
            }
            else if (equip3.shape == GlobalData.EQUIP_SHAPE.SQUARE)
            {
                squareCount++;
            }

            if (status == GlobalData.EQUIP_STATUS.SPEED)
            {
                value += GetEquipLvStatus(equip3.status, equip3.limit_break_lv, true, GlobalData.EQUIP_STATUS.SPEED);
            }

            GlobalData.EquipBonusData equipBonusData3 = GetEquipBonusData(equip3.bonus_id);
            if (equipBonusData3 != null)
            {
                if (equip3.bonus0 > 0 && equipBonusData3.status0 == status)
                {
                    value += GetEquipLvStatus(equipBonusData3.status0_param, equip3.bonus0, false, equipBonusData3.status0);
                }
                if (equip3.bonus1 > 0 && equipBonusData3.status1 == status)
                {
                    value += GetEquipLvStatus(equipBonusData3.status1_param, equip3.bonus1, false, equipBonusData3.status1);
                }
                if (equip3.bonus2 > 0 && equipBonusData3.status2 == status)
                {
                    value += GetEquipLvStatus(equipBonusData3.status2_param, equip3.bonus2, false, equipBonusData3.status2);
                }
            }
        }
        // Slot 3 follows the same steps, with its base status counting toward HP.
        if (equip4 != null)
        {
            if (equip4.shape == GlobalData.EQUIP_SHAPE.CIRCLE)
            {
                circleCount++;
            }
            else if (equip4.shape == GlobalData.EQUIP_SHAPE.HEXAGONAL)
            {
                hexagonCount++;
            }
            else if (equip4.shape == GlobalData.EQUIP_SHAPE.SQUARE)
            {
                squareCount++;
            }

            if (status == GlobalData.EQUIP_STATUS.HP)
            {
                value += GetEquipLvStatus(equip4.status, equip4.limit_break_lv, true, GlobalData.EQUIP_STATUS.HP);
            }

            GlobalData.EquipBonusData equipBonusData4 = GetEquipBonusData(equip4.bonus_id);
            if (equipBonusData4 != null)
            {
                if (equip4.bonus0 > 0 && equipBonusData4.status0 == status)
                {
                    value += GetEquipLvStatus(equipBonusData4.status0_param, equip4.bonus0, false, equipBonusData4.status0);
                }
                if (equip4.bonus1 > 0 && equipBonusData4.status1 == status)
                {
                    value += GetEquipLvStatus(equipBonusData4.status1_param, equip4.bonus1, false, equipBonusData4.status1);
                }
                if (equip4.bonus2 > 0 && equipBonusData4.status2 == status)
                {
                    value += GetEquipLvStatus(equipBonusData4.status2_param, equip4.bonus2, false, equipBonusData4.status2);
                }
            }
        }

        // Set bonuses depend on how many slots share a shape and are checked from the higher
        // threshold down, so only one tier applies: CRITICAL from hexagons, LUCK from squares,
        // SPEED from circles. Example: three hexagonal slots and one square slot give CRITICAL
        // +15, but nothing for LUCK because one square is below the threshold of 2.
        if (status == GlobalData.EQUIP_STATUS.CRITICAL)
        {
            if (hexagonCount >= 4)
            {
                // Four hexagons add the constant GlobalData.UNIT_LV_MAX instead of a literal.
                value += GlobalData.UNIT_LV_MAX;
            }
            else if (hexagonCount >= 2)
            {
                value += 15;
            }
        }

        if (status == GlobalData.EQUIP_STATUS.LUCK)
        {
            if (squareCount >= 4)
            {
                value += 25;
            }
            else if (squareCount >= 2)
            {
                value += 10;
            }
        }
        // The circle tier adds on top of the SPEED base and bonus lines summed above: 4 circles
        // add 15, and 2 or 3 circles add 5.
        if (status == GlobalData.EQUIP_STATUS.SPEED)
        {
            if (circleCount >= 4)
            {
                value += 15;
            }
            else if (circleCount >= 2)
            {
                value += 5;
            }
        }

        // Example: asking for ATK with only slot 0 filled and no matching bonus lines returns just
        // GetEquipLvStatus of that slot's status and limit_break_lv.
        return value;
    }

    /// <summary>
    /// Bonus_id指定による装備ボーナスデータを返す
    /// </summary>
    public static GlobalData.EquipBonusData GetEquipBonusData(ushort bonusId)
    {
        // A bonusId of 0 means no bonus and returns null before m_equipBonusTable is scanned.
        if (s_instance == null || bonusId == 0)
        {
            return null;
        }

        for (int i = 0; i < s_instance.m_equipBonusTable.Length; i++)
        {
            if (s_instance.m_equipBonusTable[i].bonus_id == bonusId)
            {
                return s_instance.m_equipBonusTable[i];
            }
        }
        return null;
    }

    /// <summary>
    ///	pitemIdによるユニットのpcardIdを返す
    /// </summary>
    public static ulong GetEquipUnit(ulong pitem_id)
    {
        // result stays 0 when no unit holds the item, so 0 covers both "not equipped" and rejected
        // input.
        ulong result = 0UL;
        if (s_instance == null || pitem_id == 0UL)
        {
            return 0UL;
        }

        // Only the own m_unitData is searched. Each unit's four slot ids are checked in order, and
        // the first unit holding the item ends the loop.
        for (int i = 0; i < s_instance.m_unitData.Count; i++)
        {
            if (pitem_id == s_instance.m_unitData[i].pitem_id0)
            {
                result = s_instance.m_unitData[i].pcard_id;
                break;
            }

            if (pitem_id == s_instance.m_unitData[i].pitem_id1)
            {
                result = s_instance.m_unitData[i].pcard_id;
                break;
            }

            if (pitem_id == s_instance.m_unitData[i].pitem_id2)
            {
                result = s_instance.m_unitData[i].pcard_id;
                break;
            }

            if (pitem_id == s_instance.m_unitData[i].pitem_id3)
            {
                result = s_instance.m_unitData[i].pcard_id;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// 装備データ更新
    /// </summary>
    public static void UpdateEquipData(GlobalData.EquipItemData data)
    {
        if (s_instance == null)
        {
            return;
        }

        // The loop does not stop at the first match, so every entry sharing the pitem_id is
        // overwritten with data; data is appended only when nothing matched. data must be non-null
        // once the list has entries, because its pitem_id is read.
        bool isNew = true;
        for (int i = 0; i < s_instance.m_equipData.Count; i++)
        {
            if (data.pitem_id == s_instance.m_equipData[i].pitem_id)
            {
                s_instance.m_equipData[i] = data;
                isNew = false;
            }
        }

        if (isNew)
        {
            s_instance.m_equipData.Add(data);
        }
    }

    /// <summary>
    /// 他人の装備データ更新
    /// </summary>
    public static void UpdateOtherEquipData(GlobalData.EquipItemData data)
    {
        if (s_instance == null)
        {
            return;
        }

        // Same overwrite-all-or-append rule, applied to m_otherEquipData.
        bool isNew = true;
        for (int i = 0; i < s_instance.m_otherEquipData.Count; i++)
        {
            if (data.pitem_id == s_instance.m_otherEquipData[i].pitem_id)
            {
                s_instance.m_otherEquipData[i] = data;
                isNew = false;
            }
        }

        if (isNew)
        {
            s_instance.m_otherEquipData.Add(data);
        }
    }

    /// <summary>
    /// pitem_id指定により装備済みのものかどうかを判定する
    /// </summary>
    public static bool IsEquipItem(ulong pitemId)
    {
        if (s_instance == null)
        {
            return false;
        }

        // An item counts as equipped only when it exists in the own equipment list and some own
        // unit references it in one of its four slots. Items found only in the other-player list
        // return false.
        if (GetEquipData(pitemId) != null)
        {
            bool equipped = false;
            if (s_instance.m_unitData.Count > 0)
            {
                for (int i = 0; i < s_instance.m_unitData.Count; i++)
                {
                    if (s_instance.m_unitData[i].pitem_id0 == pitemId || s_instance.m_unitData[i].pitem_id1 == pitemId || s_instance.m_unitData[i].pitem_id2 == pitemId || s_instance.m_unitData[i].pitem_id3 == pitemId)
                    {
                        equipped = true;
                        break;
                    }
                }
            }
            return equipped;
        }
        return false;
    }

    /// <summary>
    /// 削進に必要なゴールドを取得する
    /// </summary>
    public static int GetDrillingGold(byte rare, int postLv)
    {
        // Clamping keeps both table indexes between 0 and 4, so rare 0 is costed as rarity 1 and
        // postLv 9 as level 5.
        rare = (byte)Mathf.Clamp((int)rare, 1, 5);
        postLv = Mathf.Clamp(postLv, 1, 5);

        // Gold is the int product of the rarity factor, the level factor and DRILLING_BASE_COST.
        // This method does not read s_instance.
        return DRILLING_RARITY_COST[rare - 1] * DRILLING_LEVEL_COST[postLv - 1] * DRILLING_BASE_COST;
    }

    /// <summary>
    /// 装備データ削除
    /// </summary>
    public static void DelEquipData(ulong pitemId)
    {
        // A pitemId of 0 is rejected before any search.
        if (s_instance == null || pitemId == 0UL)
        {
            return;
        }

        int i = 0;
        while (i < s_instance.m_equipData.Count)
        {
            // Only the first entry with the id is removed. The method returns right after
            // RemoveAt, so the index shift caused by the removal never reaches the loop.
            if (pitemId == s_instance.m_equipData[i].pitem_id)
            {
                s_instance.m_equipData.RemoveAt(i);
                return;
            }
            i++;
        }
    }

    /// <summary>
    /// ユニット進化テーブルを返す
    /// </summary>
    public static GlobalData.UnitEvolutionTable GetUnitEvoTable(ushort evo_id)
    {
        if (s_instance == null)
        {
            // The type's default is returned both when there is no instance and when evo_id is
            // unknown, so the return value alone cannot tell these cases apart.
            return default(GlobalData.UnitEvolutionTable);
        }

        for (int i = 0; i < s_instance.m_unitEvoTable.Count; i++)
        {
            if (evo_id == s_instance.m_unitEvoTable[i].evo_id)
            {
                return s_instance.m_unitEvoTable[i];
            }
        }
        return default(GlobalData.UnitEvolutionTable);
    }

    /// <summary>
    /// ユニット進化テーブルを更新する
    /// </summary>
    public static void AddUnitEvoTable(GlobalData.UnitEvolutionTable table)
    {
        if (s_instance == null)
        {
            return;
        }

        bool isNew = true;
        // Unlike UpdateEquipData, this loop stops at the first match, so only one entry per evo_id
        // is replaced.
        for (int i = 0; i < s_instance.m_unitEvoTable.Count; i++)
        {
            if (table.evo_id == s_instance.m_unitEvoTable[i].evo_id)
            {
                s_instance.m_unitEvoTable[i] = table;
                isNew = false;
                break;
            }
        }

        if (isNew)
        {
            s_instance.m_unitEvoTable.Add(table);
        }
    }

    //-------------------------------------------------------------------------------
    // プレゼント用の定義

    /// <summary>
    /// プレゼント所持数取得
    /// </summary>
    public static int GetPresentMax()
    {
        if (s_instance == null)
        {
            return 0;
        }
        // Returns the stored maximum, or 0 when there is no instance.
        return s_instance.m_presentMax;
    }

    /// <summary>
    /// プレゼント 期限取得
    /// </summary>
    public static double GetPresentLimitDays()
    {
        if (s_instance == null)
        {
            return 0;
        }
        // Returns 0 days when there is no instance.
        return s_instance.m_presentLimitDays;
    }

    /// <summary>
    /// プレゼントデータ取得
    /// </summary>
    public static List<GlobalData.PresentData> GetPresentData()
    {
        if (s_instance == null)
        {
            return null;
        }
        // Returns the live list reference, so the caller sees later updates and clears.
        return s_instance.m_presentData;
    }

    /// <summary>
    /// プレゼントデータクリア
    /// </summary>
    public static void ClearPresentData()
    {
        if (s_instance == null)
        {
            return;
        }

        // Clears the list in place, so a reference obtained earlier from GetPresentData also
        // becomes empty.
        s_instance.m_presentData.Clear();
    }

    /// <summary>
    /// プレゼントデータ更新
    /// </summary>
    public static void UpdatePresentData(GlobalData.PresentData data)
    {
        if (s_instance == null)
        {
            return;
        }

        bool isNew = true;
        // Entries are matched by present_id. The first match is replaced and the loop stops;
        // otherwise data is appended.
        for (int i = 0; i < s_instance.m_presentData.Count; i++)
        {
            if (s_instance.m_presentData[i].present_id == data.present_id)
            {
                s_instance.m_presentData[i] = data;
                isNew = false;
                break;
            }
        }

        if (isNew)
        {
            s_instance.m_presentData.Add(data);
        }
    }

    /// <summary>
    /// プレゼントを受け取る
    /// </summary>
    public static void ReceivePresent(ulong present_id)
    {
        if (s_instance == null)
        {
            return;
        }

        // Marks every entry with this present_id as received (1); an unknown id changes nothing.
        // IsReceivePresent checks this flag.
        for (int i = 0; i < s_instance.m_presentData.Count; i++)
        {
            if (present_id == s_instance.m_presentData[i].present_id)
            {
                s_instance.m_presentData[i].received = 1;
            }
        }
    }

    /// <summary>
    /// 受取可能なプレゼントがあるか
    /// </summary>
    public static bool IsReceivePresent()
    {
        if (s_instance == null)
        {
            return false;
        }

        for (int i = 0; i < s_instance.m_presentData.Count; i++)
        {
            // A present counts as receivable only if it is not one of the three rank-reward types,
            // has received == 0 and has show_flg == 0. The first such entry returns true.
            if (s_instance.m_presentData[i].type != GlobalData.PRESENT_TYPE.RANK_REWARD_TOP && 
                s_instance.m_presentData[i].type != GlobalData.PRESENT_TYPE.RANK_REWARD_PERSONAL_MONEY &&
                s_instance.m_presentData[i].type != GlobalData.PRESENT_TYPE.RANK_REWARD_PERSONAL_ITEM &&
                s_instance.m_presentData[i].received == 0 && s_instance.m_presentData[i].show_flg == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ポップアップフラグ設定
    /// </summary>
    public static void SetShowFlgPresent(ulong present_id)
    {
        if (s_instance == null)
        {
            return;
        }

        // Setting show_flg to 1 drops the present from what IsReceivePresent counts, even while
        // received stays 0.
        for (int i = 0; i < s_instance.m_presentData.Count; i++)
        {
            if (present_id == s_instance.m_presentData[i].present_id)
            {
                s_instance.m_presentData[i].show_flg = 1;
            }
        }
    }

    //-------------------------------------------------------------------------------

    /// <summary>
    /// ボイスデータ取得
    /// </summary>
    public static GlobalData.VoiceData GetVoiceData(uint card_id)
    {
        if (s_instance == null)
        {
            return default(GlobalData.VoiceData);
        }

        for (int i = 0; i < s_instance.m_voiceData.Length; i++)
        {
            // The first entry with this card_id wins; otherwise the default VoiceData is returned.
            if (s_instance.m_voiceData[i].card_id == card_id)
            {
                return s_instance.m_voiceData[i];
            }
        }
        return default(GlobalData.VoiceData);
    }

    /// <summary>
    /// コスチュームデータ取得
    /// </summary>
    public static GlobalData.CostumeData[] GetCostumeDataS(uint card_id)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Works in two passes: the first counts matches so the result array has exactly that size,
        // and the second fills it in stored order.
        int count = 0;
        for (int i = 0; i < s_instance.m_costumeData.Length; i++)
        {
            if (s_instance.m_costumeData[i].card_id == card_id)
            {
                count++;
            }
        }

        if (count == 0)
        {
            // No match returns null rather than an empty array, so callers must check for null.
            return null;
        }

        GlobalData.CostumeData[] costumes = new GlobalData.CostumeData[count];
        count = 0;
        for (int j = 0; j < s_instance.m_costumeData.Length; j++)
        {
            if (s_instance.m_costumeData[j].card_id == card_id)
            {
                costumes[count] = s_instance.m_costumeData[j];
                count++;
            }
        }
        return costumes;
    }

    /// <summary>
    /// Returns the name of the first costume with costumeId, or an empty string when nothing
    /// matches or there is no instance.
    /// </summary>
    public static string GetCostumeName(uint costumeId)
    {
        if (s_instance == null)
        {
            return string.Empty;
        }

        for (int j = 0; j < s_instance.m_costumeData.Length; j++)
        {
            if (s_instance.m_costumeData[j].costume_id == costumeId)
            {
                return s_instance.m_costumeData[j].costume_name;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// パッシブスキル情報取得
    /// </summary>
    public static Battle.Script.Skills.PassiveSkillData GetPassiveSkillData(ushort skill_id)
    {
        if (s_instance == null)
        {
            // Every failure path returns a new PassiveSkillData instead of null, so callers can
            // read fields without a null check.
            return new Battle.Script.Skills.PassiveSkillData();
        }

        if (s_instance.m_passiveSkillData == null)	// サーバー通信でまだとれていない時
        {
            return new Battle.Script.Skills.PassiveSkillData();
        }

        // The first entry whose skill_id matches is returned as stored.
        for (int i = 0; i < s_instance.m_passiveSkillData.Length; i++)
        {
            if (skill_id == s_instance.m_passiveSkillData[i].skill_id)
            {
                return s_instance.m_passiveSkillData[i];
            }
        }

        return new Battle.Script.Skills.PassiveSkillData();
    }

    //-------------------------------------------------------------------------------
    // バトルスキル名grpの取得.

    public static bool IsInstance() { return (s_instance != null); }

    /// <summary>
    /// 通常スキル名グラフィック情報
    /// </summary>
    public static int BattleSkillNameImgCount { get { return s_instance.m_battleSkillNameImg.Count; } }

    /// <summary>
    /// 特殊スキル名グラフィック情報
    /// </summary>
    public static int BattleSpecialSkillNameImgCount { get { return s_instance.m_battleSpecialSkillNameImg.Count; } }

    /// <summary>
    /// 通常スキルユニット名グラフィック情報
    /// </summary>
    public static int BattleSkillUnitImgCount { get { return s_instance.m_battleSkillUnitImg.Count; } }

    /// <summary>
    /// 特殊スキルユニット名グラフィック情報
    /// </summary>
    public static int BattleSkillSpecialUnitImgCount { get { return s_instance.m_battleSpecialSkillUnitImg.Count; } }

    /// <summary>
    /// ダメージカットイン
    /// </summary>
    public static int BattleDmgCutin { get { return s_instance.m_BattleDmgCutin.Count;  } }


    //-------------------------------------------------------------------------------
    // ユニットカードの素材の取得

    // カード
    // -------------

    public static Sprite GetUnitCardSprite(uint cardId, byte rare, ulong pcostume_id, uint costumeId = 0)
    {
        if (s_instance == null)
        {
            return null;
        }

        // cards is the cache key. It starts as the base card id and is replaced by a costume's
        // sd_id when a costume applies.
        uint cards = cardId;

        // An owned costume id (pcostume_id) takes priority over costumeId, and GetCostumeSD_ID's
        // result replaces the key only when it is nonzero. Example: with pcostume_id 0 and
        // costumeId 12, whose entry has sd_id 345, the key becomes 345; if costumeId 12 has no
        // entry, cardId is kept.
        if(pcostume_id > 0){
            uint sd_id = (uint)GetCostumeSD_ID(pcostume_id);
            if(sd_id != 0){
                cards = sd_id;
            }
        }
        else if(costumeId > 0){
            for (int i = 0; i < s_instance.m_costumeData.Length; i++)
            {
                if (s_instance.m_costumeData[i].costume_id == costumeId)
                {
					cards = (uint)s_instance.m_costumeData[i].sd_id;
                    break;
                }
            }

        }

        // m_unitCardImg is shared with GetUnitCardNameSprite, and both look entries up by card_id.
        for (int i = 0; i < s_instance.m_unitCardImg.Count; i++)
        {
            if (s_instance.m_unitCardImg[i].card_id == cards)
            {
                return s_instance.m_unitCardImg[i].card;
            }
        }
        // On a miss, an entry with only card_id set is appended and its card field is returned as
        // the new object holds it. Later calls with the same key find this entry and do not add
        // another.
        UnitCardImg img = new UnitCardImg();
        img.card_id = cards;
        s_instance.m_unitCardImg.Add(img);

        return img.card;
    }

    public static Sprite GetUnitCardNameSprite(uint cardId)
    {
        if (s_instance == null)
        {
            return null;
        }

        // The raw cardId is the key, with no costume substitution, so an entry created by
        // GetUnitCardSprite under an sd_id is found here only when that same id is passed.
        for (int i = 0; i < s_instance.m_unitCardImg.Count; i++)
        {
            if (s_instance.m_unitCardImg[i].card_id == cardId)
            {
                return s_instance.m_unitCardImg[i].card_name;
            }
        }
        UnitCardImg img = new UnitCardImg();
        img.card_id = cardId;
        s_instance.m_unitCardImg.Add(img);

        return img.card_name;
    }

    public static Sprite GetUnitCardFrameSprite(byte rare)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Frame sprites are cached per rarity byte in m_unitFrameCardImg, and a miss appends an
        // entry with only rare set.
        for (int i=0; i<s_instance.m_unitFrameCardImg.Count; i++)
        {
            if (s_instance.m_unitFrameCardImg[i].rare == rare)
            {
                return s_instance.m_unitFrameCardImg[i].card;
            }
        }
        UnitFrameCardImg img = new UnitFrameCardImg();
        img.rare = rare;
        s_instance.m_unitFrameCardImg.Add(img);

        return img.card;
    }

    System.Collections.IEnumerator LoadAllUnitWeaponSprites()
    {
        // Calls the weapon icon getter for every WEAPON_KIND value, so each kind has an entry in
        // m_weaponCardImg before LoadUnitCardPartsSprite runs. The returned sprites are discarded.
        foreach (var kind in (WEAPON_KIND[])Enum.GetValues(typeof(WEAPON_KIND)))
        {
            GetUnitCardWeaponIconSprite(kind);
        }

        // As an iterator this method runs as a coroutine and yields whatever
        // LoadUnitCardPartsSprite returns.
        yield return LoadUnitCardPartsSprite();
    }

    public static Sprite GetUnitCardWeaponIconSprite(WEAPON_KIND weapon)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Entries are keyed by weapon kind, and a miss appends an entry with only kind set.
        for (int i = 0; i < s_instance.m_weaponCardImg.Count; i++)
        {
            if (s_instance.m_weaponCardImg[i].kind == weapon)
            {
                return s_instance.m_weaponCardImg[i].card;
            }
        }
        WeaponCardImg img = new WeaponCardImg();
        img.kind = weapon;
        s_instance.m_weaponCardImg.Add(img);

        return img.card;
    }

    public static Sprite GetUnitCardBgSprite(byte rare, TERRAIN terrain)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Rarity 4 and above selects a terrain-specific background (sky, land or ocean), while
        // lower rarities use the single card sprite. At rarity 4 or more, a terrain other than
        // these three ends in null.
        for (int i = 0; i < s_instance.m_unitBgCardImg.Count; i++)
        {
            if (s_instance.m_unitBgCardImg[i].rare == rare)
            {
                if (rare >= 4)
                {
                    if (terrain == TERRAIN.SKY)
                    {
                        return s_instance.m_unitBgCardImg[i].card_sky;
                    }
                    else if (terrain == TERRAIN.LAND)
                    {
                        return s_instance.m_unitBgCardImg[i].card_land;
                    }
                    else if (terrain == TERRAIN.OCEAN)
                    {
                        return s_instance.m_unitBgCardImg[i].card_ocean;
                    }
                }
                else
                {
                    return s_instance.m_unitBgCardImg[i].card;
                }
            }
        }
        // On a miss the new entry's sprite is picked by the same rarity and terrain rule as in the
        // loop.
        UnitBgCardImg img = new UnitBgCardImg();
        img.rare = rare;
        s_instance.m_unitBgCardImg.Add(img);

        if (img.rare < 4)
        {
            return img.card;
        }
        else
        {
            if (terrain == TERRAIN.SKY)
            {
                return img.card_sky;
            }
            else if (terrain == TERRAIN.LAND)
            {
                return img.card_land;
            }
            else if (terrain == TERRAIN.OCEAN)
            {
                return img.card_ocean;
            }
        }
        return null;
    }

    //-------------------------------------------------------------------------------
    // ユニットカードの素材の取得

    // スロットカード
    // -------------

    public static Sprite GetUnitSlotSprite(uint cardId, byte rare, ulong pcostume_id, uint costumeId = 0)
    {
        if (s_instance == null)
        {
            return null;
        }

		// Resolves the key the same way as GetUnitCardSprite but caches in m_unitSlotImg, so the
		// card and slot sprites for one id are separate entries.
		uint cards = cardId;

		if(pcostume_id > 0){
			uint sd_id = (uint)GetCostumeSD_ID(pcostume_id);
			if(sd_id != 0){
				cards = sd_id;
			}
		}
		else if(costumeId > 0){
			for (int i = 0; i < s_instance.m_costumeData.Length; i++)
			{
				if (s_instance.m_costumeData[i].costume_id == costumeId)
				{
					cards = (uint)s_instance.m_costumeData[i].sd_id;
					break;

				}
			}
			
		}


        // The first m_unitSlotImg entry with the resolved id supplies the slot sprite.
        for (int i = 0; i < s_instance.m_unitSlotImg.Count; i++)
        {
            if (s_instance.m_unitSlotImg[i].card_id == cards)
            {
                return s_instance.m_unitSlotImg[i].slot;
            }
        }
        UnitSlotImg img = new UnitSlotImg();
        img.card_id = cards;
        s_instance.m_unitSlotImg.Add(img);

        return img.slot;
    }

    public static Sprite GetUnitSlotFrameSprite(byte rare)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Slot frames are cached per rarity, separately from the card frames in
        // m_unitFrameCardImg.
        for (int i = 0; i < s_instance.m_unitFrameSlotImg.Count; i++)
        {
            if (s_instance.m_unitFrameSlotImg[i].rare == rare)
            {
                return s_instance.m_unitFrameSlotImg[i].slot;
            }
        }
        UnitFrameSlotImg img = new UnitFrameSlotImg();
        img.rare = rare;
        s_instance.m_unitFrameSlotImg.Add(img);

        return img.slot;
    }

    public static Sprite GetUnitSlotWeaponIconSprite(WEAPON_KIND weapon)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Weapon slot icons use their own cache, m_weaponSlotImg, keyed by kind.
        for (int i = 0; i < s_instance.m_weaponSlotImg.Count; i++)
        {
            if (s_instance.m_weaponSlotImg[i].kind == weapon)
            {
                return s_instance.m_weaponSlotImg[i].slot;
            }
        }
        WeaponSlotImg img = new WeaponSlotImg();
        img.kind = weapon;
        s_instance.m_weaponSlotImg.Add(img);

        return img.slot;
    }

    public static Sprite GetUnitSlotBgSprite(byte rare, TERRAIN terrain)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Applies the same rarity and terrain rule as GetUnitCardBgSprite, using the slot_ fields
        // and m_unitBgSlotImg.
        for (int i = 0; i < s_instance.m_unitBgSlotImg.Count; i++)
        {
            if (s_instance.m_unitBgSlotImg[i].rare == rare)
            {
                if (rare >= 4)
                {
                    if (terrain == TERRAIN.SKY)
                    {
                        return s_instance.m_unitBgSlotImg[i].slot_sky;
                    }
                    else if (terrain == TERRAIN.LAND)
                    {
                        return s_instance.m_unitBgSlotImg[i].slot_land;
                    }
                    else if (terrain == TERRAIN.OCEAN)
                    {
                        return s_instance.m_unitBgSlotImg[i].slot_ocean;
                    }
                }
                else
                {
                    return s_instance.m_unitBgSlotImg[i].slot;
                }
            }
        }
        UnitBgSlotImg img = new UnitBgSlotImg();
        img.rare = rare;
        s_instance.m_unitBgSlotImg.Add(img);

        if (img.rare < 4)
        {
            return img.slot;
        }
        else
        {
            if (terrain == TERRAIN.SKY)
            {
                return img.slot_sky;
            }
            else if (terrain == TERRAIN.LAND)
            {
                return img.slot_land;
            }
            else if (terrain == TERRAIN.OCEAN)
            {
                return img.slot_ocean;
            }
        }
        return null;
    }

    //-------------------------------------------------------------------------------
    // ユニットカードの素材の取得

    // 属性マーク
    // -------------

    public static Sprite GetDegreeImg(int degree_id)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Attribute marks are cached by degree_id in m_DegreeData, and a miss appends an entry
        // with only degree_id set.
        for (int i = 0; i < s_instance.m_DegreeData.Count; i++)
        {
            if (s_instance.m_DegreeData[i].degree_id == degree_id)
            {
                return s_instance.m_DegreeData[i].img;
            }
        }
        DegreeData img = new DegreeData();
        img.degree_id = degree_id;
        s_instance.m_DegreeData.Add(img);

        return img.img;
    }

    public static Sprite GetAllDegreeImg(int degree_id)
    {
        if (s_instance == null)
        {
            return null;
        }

        // Uses the same DegreeData type in a separate list, m_AllDegreeData, so one degree_id can
        // have an entry in each cache.
        for (int i = 0; i < s_instance.m_AllDegreeData.Count; i++)
        {
            if (s_instance.m_AllDegreeData[i].degree_id == degree_id)
            {
                return s_instance.m_AllDegreeData[i].img;
            }
        }
        DegreeData img = new DegreeData();
        img.degree_id = degree_id;
        s_instance.m_AllDegreeData.Add(img);

        return img.img;
    }
    //-------------------------------------------------------------------------------
    // ユニットアイコン

    public static Sprite GetUnitIconSprite(uint cardId, byte rare = 0, ulong equip_pcostume_id = 0, uint costumeId = 0)
    {
        if (s_instance == null)
        {
            return null;
        }

        uint cards = cardId;

        // Unlike the card and slot getters, this resolves an owned costume inline: pcostume_id
        // maps to costume_id through m_costumePossession, and costume_id maps to sd_id through
        // m_costumeData.
        if (equip_pcostume_id != 0)
        {
            // Stays 0 when no possession entry matches, and the second loop then searches with
            // that value.
            uint equip_costume_id = 0;

            // コスチュームポゼッション参照.
            for (int i = 0; i < s_instance.m_costumePossession.Count; i++)
            {
                if (s_instance.m_costumePossession[i].pcostume_id == equip_pcostume_id)
                {
                    equip_costume_id = s_instance.m_costumePossession[i].costume_id;
                    break;
                }
            }

            // コスチュームデータ参照.
            for (int i = 0; i < s_instance.m_costumeData.Length; i++)
            {
                if (s_instance.m_costumeData[i].costume_id == equip_costume_id)
                {
                    cards = (uint)s_instance.m_costumeData[i].sd_id;
                    break;
                }
            }
        }
        else if (costumeId != 0)
        {
            // costumeId is used only when equip_pcostume_id is 0.
            for (int i = 0; i < s_instance.m_costumeData.Length; i++)
            {
                if (s_instance.m_costumeData[i].costume_id == costumeId)
                {
                    cards = (uint)s_instance.m_costumeData[i].sd_id;
                    break;
                }
            }
        }


        // m_unitIconImg is keyed by the resolved id, so a costumed unit and its base card keep
        // separate icon entries.
        for (int i = 0; i < s_instance.m_unitIconImg.Count; i++)
        {
            if (s_instance.m_unitIconImg[i].card_id == cards)
            {
                return s_instance.m_unitIconImg[i].icon;
            }
        }
        UnitIconImg img = new UnitIconImg();
        img.card_id = cards;
        s_instance.m_unitIconImg.Add(img);

        return img.icon;
    }
}
