/*
 * Confirms use of a revival ticket from the defeat dialog. OnAgree locks the buttons and raises a
 * tap blocker, then starts Revival. Revival waits for UseRevivalTicket's server call, hides this
 * dialog and the parent BattleDefeatDlg, drops the blocker and calls
 * UnitProcessFacade.Resurrection. UseRevivalTicket logs the team death and the revival, reports
 * and zeroes the parent's coin counts, and stores any ticket count the server returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Units;
using Battle.Script.GameManager.Phase;

namespace Battle.Script.UIs.Dialogs
{
    public class BattleDefeatItemDlg : MonoBehaviour
    {
        [SerializeField]
        private BattleDefeatDlg _dlg;

        // ユニットの処理
        [SerializeField]
        private UnitProcessFacade _UnitFacade;
        [SerializeField]
        private GameObject _TapBlock;

        // 使用ボタン
        [SerializeField]
        private Button _UseBtn;

        // 敗北ボタン
        [SerializeField]
        private Button _SurrenderBtn;

        // 閉じるボタン
        [SerializeField]
        private Button _CloseBtn;

        /// <summary>
        /// 条件付きで復活させる
        /// </summary>
        public void OnAgree()
        {
            _UseBtn.interactable = false;
            _SurrenderBtn.interactable = false;
            _CloseBtn.interactable = false;
            // The blocker stays up until the coroutine finishes, so taps are held off while the
            // server call is pending.
            _TapBlock.SetActive( true );
            StartCoroutine(Revival());
        }
        private IEnumerator Revival()
        {
            yield return UseRevivalTicket();
            // Runs only after UseRevivalTicket has completed, so the dialogs close and
            // Resurrection is called after the ticket request returns.
            IsActive(false);
            _dlg.IsActive(false);

            _TapBlock.SetActive(false);
            // フラグを立てる
            _UnitFacade.Resurrection();
        }

        /// <summary>
        /// ほたるのかけらを使用しない場合
        /// </summary>
        public void OnNotAgree()
        {
            IsActive(false);
        }

        /// <summary>
        /// アクティブのオン・オフ
        /// </summary>
        public void IsActive( bool IsObj )
        {
            this.gameObject.SetActive( IsObj );
        }
        private void OnEnable()
        {
           // Clears the lock left by OnAgree, so the dialog is usable each time it is reopened.
           _TapBlock.SetActive( false );
           _UseBtn.interactable = true;
           _SurrenderBtn.interactable = true;
           _CloseBtn.interactable = true;
        }

        private IEnumerator UseRevivalTicket()
        {
            // Looked up before the server call; its count is replaced below only when the call
            // yields a value.
            GlobalData.ItemData ticket = GlobalData.GetItemData( 63 );
            var async = ServerData.UseRevivalTicket();
            yield return async;
            if(EventLog.CurrentBattle != null) EventLog.CurrentBattle.OnTeamDeath(PhaseManager.Instance().NowPhaseValue + 1);
            if(EventLog.CurrentBattle != null) EventLog.CurrentBattle.OnRevival();
            EventLog.Log("TeamDied", new Dictionary<string,object>(){
                        {"UseReviveTicket", true},
                        {"BoughtReviveTicket", (_dlg.paidCoins > 0 || _dlg.freeCoins > 0)},
                        {"PaidMoeCoins", _dlg.paidCoins},
                        {"FreeMoeCoins", _dlg.freeCoins}
                        });
            _dlg.paidCoins = 0;
            _dlg.freeCoins = 0;
            if( async.Current != null)
            {
                // The yielded object is cast to uint and written back to GlobalData as the new
                // ticket count.
                ticket.num = (uint)(async.Current);
                GlobalData.UpdateItemData( ticket );
            }

        }
    }
}
