/*
 * Computes a combat score for a formation and shows it on a number display. Ids are turned into
 * unit data, optionally swapping a friend unit into one slot, and the scores of all units are
 * summed.
 */
using UnityEngine;

public class FormationScore : MonoBehaviour
{
    public DisplayNumbers2D m_display2D;
    public void SetScore(int friendSlotNo = -1, GlobalData.UnitData friendUnit = null)
    {
        var formationData = GlobalData.GetUserFormationForwardData();

        m_display2D.EnterNumbers((ulong)GetFormationScore(friendSlotNo, friendUnit, formationData.pcard_id));
    }

    public void SetExercisesFormationScore()
    {
        var formationData = GlobalData.GetUserFormationExercisesData();

        m_display2D.EnterNumbers((ulong)GetFormationScore(formationData.pcard_id));
    }

    public static int GetFormationScore(params ulong[] unitIds)
    {
        return GetFormationScore(-1, null, unitIds);
    }

    /// <summary>
    /// A friendSlot of -1 matches no index, so every unit is read from GlobalData; any other index
    /// takes friendUnit instead of the id at that position.
    /// </summary>
    public static int GetFormationScore(int friendSlot, GlobalData.UnitData friendUnit, params ulong[] unitIds)
    {
        if (unitIds == null || unitIds.Length == 0)
        {
            return 0;
        }

        var units = new GlobalData.UnitData[unitIds.Length];
        for (int i = 0; i < unitIds.Length; i++)
        {
            units[i] = i == friendSlot ? friendUnit : GlobalData.GetUnitData(unitIds[i]);
        }

        return GetFormationScore(units);
    }

    public static int GetFormationScore(params GlobalData.UnitData[] units)
    {
        if (units == null || units.Length == 0)
        {
            return 0;
        }

        var sum = 0;
        var hp = 0f;
        var atk = 0f;
        var spd = 0f;
        var def = 0f;
        var cSkillLv = 0f;
        var lSkillLv = 0f;
        var rarityBonus = 0f;

        for (int i = 0; i < units.Length; i++)
        {
            hp = GlobalData.GetUnitHp(units[i], GlobalData.GetUnitLv(units[i].exp));
            atk = GlobalData.GetUnitAtk(units[i], GlobalData.GetUnitLv(units[i].exp));
            spd = GlobalData.GetUnitSpeed(units[i]);
            def = GlobalData.GetUnitDef(units[i], GlobalData.GetUnitLv(units[i].exp));
            cSkillLv = units[i].skill_lv0 + 1;
            lSkillLv = units[i].skill_lv_sp + 1;
            rarityBonus = units[i].rare > 4 ? 0.05f : 0f;

            // Each unit's score is rounded before summing. Example: hp 1000, atk 500, spd 120, def
            // 300, both skill levels 0 and rare 3 give (5000 + 1000 + 300) * 1 * 1 * 1 / 80 =
            // 78.75, which rounds to 79. At rare 5 the 1.05 bonus gives 82.6875, which rounds to
            // 83.
            sum += Mathf.RoundToInt((hp * 5 + atk * spd / 60 + def) * (0.9925f + cSkillLv * 0.0075f) * (0.985f + lSkillLv * 0.015f) * (1 + rarityBonus) / 80);
        }

        return sum;
    }
}
