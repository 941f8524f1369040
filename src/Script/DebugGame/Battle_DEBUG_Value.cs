/*
 * Writes unit names from UnitDataManager's sortie lists into a Text array, allies first and
 * enemies after.
 */
namespace Battle.Script.DebugGame
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using UniRx;
    using Battle.Script.Units;

    /// <summary>
    /// BattleDebug
    /// </summary>
    public class BattleDebug_Value : MonoBehaviour
    {
        /// <summary>
        /// Allies fill from index 0 and enemies from index 5, so the array needs room for five plus
        /// the enemy count.
        /// </summary>
        public Text[] _Names;

        /// <summary>
        /// データ出力
        /// </summary>
        public void OnDebugValue()
        {
            // 味方のデータリストを抜き出す
            for (int i = 0; i < UnitDataManager.Instance().SoltieAllyList.Count; i++)
            {
                UnitParameter l_param = UnitDataManager.Instance().SoltieAllyList[i].UnitParameter.Value;

                _Names[i].text = l_param.fix.name;
            }

            // 敵のデータリストを抜き出す
            for (int i = 0; i < UnitDataManager.Instance().SoltieEnemList.Count; i++)
            {
                UnitParameter l_param = UnitDataManager.Instance().SoltieEnemList[i].UnitParameter.Value;

                // Enemy i lands at index i+5; for example, the third enemy (i = 2) goes to
                // _Names[7].
                _Names[i+5].text = l_param.fix.name;
            }
        }
    }
}
