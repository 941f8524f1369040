/*
 * Drives the defeat dialog. Each time it is enabled, it reads the count of item 63 to fill the
 * current and after-use labels and to enable or disable the revival button. The revival button
 * only opens BattleDefeatItemDlg for confirmation. Surrendering instead logs a TeamDied event with
 * the coin counts, zeroes them, locks the buttons and runs PhaseManager's Defeat coroutine.
 * paidCoins and freeCoins are shared with BattleDefeatItemDlg, which reports and zeroes them on
 * the revival path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Battle.Script.Units;
using Battle.Script.GameManager.Phase;

namespace Battle.Script.UIs.Dialogs
{
    /// <summary>
    /// 敗北ダイアログ
    /// </summary>
    public class BattleDefeatDlg : MonoBehaviour
    {
        [SerializeField]
        private BattleDefeatItemDlg _defeatItemDlg;

        [SerializeField]
        private BattleDefeatCoinDialog _defeatCoinDlg;

        // 復活ボタン
        [SerializeField]
        private Button _RevivalBtn;

        // 断念ボタン
        [SerializeField]
        private Button _SurrenderBtn;

        // 閉じるボタン
        [SerializeField]
        private Button _CloseBtn;

        // 使用ボタン
        [SerializeField]
        private Button _UseBtn;

        // ユニットの処理
        [SerializeField]
        private UnitProcessFacade _UnitFacade;

        // 現在の復活チケット数
        [SerializeField]
        private Text _PreNum;

        // 消費後の復活チケット数
        [SerializeField]
        private Text _UseNum;

        /// <summary>
        /// 復活ボタンが押された時のイベント
        /// </summary>
        public void OnRevival()
        {
            // Only opens the confirmation dialog; the ticket is used later by
            // BattleDefeatItemDlg.OnAgree.
            _defeatItemDlg.IsActive(true);
        }

        /// <summary>
        /// 敗北ボタンが押された時のイベント
        /// </summary>
        public void OnSurrender()
        {
            // The wave is reported 1-based: phase value 0 is passed as 1.
            if(EventLog.CurrentBattle != null) EventLog.CurrentBattle.OnTeamDeath(PhaseManager.Instance().NowPhaseValue + 1);
            // BoughtReviveTicket is true when either coin count is positive, e.g. paid 0 and free
            // 5 gives true.
            EventLog.Log("TeamDied", new Dictionary<string,object>(){
                                    {"UseReviveTicket", false},
                                    {"BoughtReviveTicket", (paidCoins > 0 || freeCoins > 0)},
                                    {"PaidMoeCoins", paidCoins},
                                    {"FreeMoeCoins", freeCoins}
                                    });
            // Zeroed after logging, so a later log reads 0 unless the fields are set again.
            paidCoins = 0;
            freeCoins = 0;
            // These stay locked until OnEnable runs again, and OnEnable restores Surrender and
            // Close but not Use.
            _UseBtn.interactable = false;
            _SurrenderBtn.interactable = false;
            _CloseBtn.interactable = false;
            // フェーズの終了
            StartCoroutine( PhaseManager.Instance().Defeat() );
        }

        public int paidCoins;
        public int freeCoins;

        /// <summary>
        /// アクティブのオン・オフ
        /// </summary>
        public void IsActive( bool IsObj )
        {
            this.gameObject.SetActive( IsObj );
        }

        /// <summary>
        /// MoeCoinあり
        /// </summary>
        public void IsDefeatCoinActive( bool isObj)
        {
            _defeatCoinDlg.IsActive( isObj );
        }

        /// <summary>
        /// 復活チケットの有無
        /// </summary>
        public bool IsRevivalTicket()
        {
            GlobalData.ItemData data = GlobalData.GetItemData(63);
            return data.num != 0;
        }

        public bool IsDefeatCoin()
        {
            GlobalData.UserData data = GlobalData.GetUserData();
            // The sum must exceed 10 strictly: 6 + 5 = 11 returns true, while 5 + 5 = 10 returns
            // false.
            return (data.money + data.money_bonus) > 10;
        }

        /// <summary>
        /// 復活チケットの数の確認
        /// </summary>
        private void RevivalBtnCheck()
        {
            GlobalData.ItemData data = GlobalData.GetItemData(63) as GlobalData.ItemData;
            
            // A missing item entry counts as zero tickets.
            int num = data != null ? (int)data.num : 0;
            _PreNum.text = num.ToString();
            // The after-use label never goes below 0: with 3 tickets it shows 3 and 2, with 0 it
            // shows 0 and 0.
            if( num > 0)
            {
                _UseNum.text = ( num - 1 ).ToString();
            }
            else
            {
                _UseNum.text = 0.ToString();
            }

            if(data != null && num > 0)
            {
                _RevivalBtn.interactable = true;
            }
            else
            {
                _RevivalBtn.interactable = false;
            }
        }
        private void OnEnable()
        {
            // Recomputed on every enable, so the labels and the revival button match the count at
            // that moment.
            RevivalBtnCheck();
            _SurrenderBtn.interactable = true;
            _CloseBtn.interactable = true;
        }
    }
}
