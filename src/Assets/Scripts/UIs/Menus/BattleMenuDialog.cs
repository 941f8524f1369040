/*
 * Withdraws from battle through the menu. It shows the mask, marks the current battle as cancelled
 * in the event log, and ends the phase through PhaseManager.Finish with DEFEAT.
 */
using UnityEngine;
using Battle.Script.GameManager.Phase;

namespace Battle.Script.UIs.Menus
{
    /// <summary>
    /// バトルメニューダイアログ
    /// </summary>
    public class BattleMenuDialog : MonoBehaviour
    {
        // ボタン・メニューの欄
        public GameObject m_MaskObj;

        /// <summary>
        /// 撤退ボタンが押された時の処理
        /// </summary>
        public void OnWithdrawal()
        {
            m_MaskObj.SetActive(true);
            if(EventLog.CurrentBattle != null) EventLog.CurrentBattle.Cancelled = true;
            StartCoroutine( PhaseManager.Instance().Finish(PHASE.DEFEAT) );
        }
    }
}
