/*
 * Copies a sortie unit list from UnitDataManager into five fixed BattleDebug_CharaData slots, one
 * side per call. Both display methods write to the same slots, so the later call replaces what the
 * earlier one showed.
 */
namespace Battle.Script.DebugGame
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using UniRx;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Battle.Script.Units;

    /// <summary>
    /// BattleDebug
    /// </summary>
    public class BattleDebug_Info : MonoBehaviour
    {
        /// <summary>
        /// Must hold at least five entries, because both display methods write slots 0 to 4.
        /// </summary>
        public BattleDebug_CharaData[] _CharaData;

        #region データ表示
        /// <summary>
        /// 味方のユニットリストを表示
        /// </summary>
        public void DisplayAllyData()
        {
            List<Battle.Script.Units.UnitCore> l_dataList = UnitDataManager.Instance().GetSoltieUnitList(SIDE.ALLY);

            // All five slots are refreshed on each call. With three units, slots 0–2 show them and
            // slots 3–4 get null; units past the fifth are not shown.
            for (int i = 0; i < 5; i++)
            {
                if (i < l_dataList.Count)
                {
                    _CharaData[i].UpDate(l_dataList[i]);
                }
                else
                {
                    _CharaData[i].UpDate(null);
                }
            }
        }

        /// <summary>
        /// 敵のユニットリストを表示
        /// </summary>
        public void DisplayEnemData()
        {
            List<Battle.Script.Units.UnitCore> l_dataList = UnitDataManager.Instance().GetSoltieUnitList(SIDE.ENEM);

            for (int i = 0; i < 5; i++)
            {
                if (i < l_dataList.Count)
                {
                    _CharaData[i].UpDate(l_dataList[i]);
                }
                else
                {
                    _CharaData[i].UpDate(null);
                }
            }
        }
        #endregion
    }
}
