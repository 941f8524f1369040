/*
 * Confirms spending 10 coins on a revival ticket after a defeat. It previews the paid, free and
 * total balances before and after the purchase. The coins are deducted free ones first, the ticket
 * is bought from the server in a coroutine, and control then passes back to BattleDefeatDlg.
 * Surrendering instead reports the team death and starts the defeat phase. IsActive refreshes the
 * figures and buttons and then shows or hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle.Script.UIs.Dialogs
{
    public class BattleDefeatCoinDialog : MonoBehaviour
    {
        [SerializeField] private BattleDefeatDlg _BattleDefeatDlg = default(BattleDefeatDlg);
        [SerializeField] private Button _YesBtn = default(Button);
        [SerializeField] private Button _NoBtn = default(Button);
        [SerializeField] private Button _BackBtn = default(Button);

        public Text m_totalCoinPrev;
        public Text m_totalCoinNext;
        public Text m_coinPrev;
        public Text m_coinNext;
        public Text m_freeCoinPrev;
        public Text m_freeCoinNext;

        /// <summary>
        /// Price of one ticket; the preview, the deduction loop and the Yes threshold of 10 all use
        /// this amount.
        /// </summary>
        public const int COIN_USE_NUM = 10;

        void InitData()
        {
            var userData = GlobalData.GetUserData();
            int total = (int)(userData.money + userData.money_bonus);
            m_totalCoinPrev.text = total.ToString();
            m_totalCoinNext.text = (total - COIN_USE_NUM).ToString();

            // num is the free balance left after paying, and a negative num is the shortfall taken
            // from paid coins. Example: paid 30 and free 4 give num -6, so paid previews 24 and
            // free previews 0. Free 15 gives num 5, and paid stays unchanged.
            int num = (int)userData.money_bonus - COIN_USE_NUM;
            m_coinPrev.text = userData.money.ToString();
            m_coinNext.text = (num >= 0) ? userData.money.ToString() : (userData.money + num).ToString();
            m_freeCoinPrev.text = userData.money_bonus.ToString();
            m_freeCoinNext.text = (num >= 0) ? num.ToString() : 0.ToString();

            // Here Yes is only switched off when the total is below 10; IsActive is the method
            // that can turn it back on.
            if(userData.money + userData.money_bonus < 10)
            {
                _YesBtn.interactable = false;
            }
        }

        /// <summary>
        /// 復活チケット購入コイン消費
        /// </summary>
        public void ClickCoinBtn()
        {
            // All three buttons are locked before spending, so a second tap cannot start another
            // purchase; IsActive unlocks them again.
            _YesBtn.interactable = false;
            _NoBtn.interactable = false;
            _BackBtn.interactable = false;

            var userData = GlobalData.GetUserData();
            _BattleDefeatDlg.paidCoins = 0;
            _BattleDefeatDlg.freeCoins = 0;
            // Spends one coin per step, free coins first. Each step takes a free coin while the
            // bonus balance read from userData is above zero, otherwise a paid coin. The counts
            // are tallied into BattleDefeatDlg.paidCoins and freeCoins, which were zeroed just
            // above.
            for (int i = 0; i < COIN_USE_NUM; i++)
            {
                if (userData.money_bonus > 0)
                {
                    _BattleDefeatDlg.freeCoins++;
                    GlobalData.UpdateUserMoneyBonus(userData.money_bonus - 1);
                }
                else
                {
                    _BattleDefeatDlg.paidCoins++;
                    GlobalData.UpdateUserMoney(userData.money - 1);
                }
            }

            StartCoroutine(BuyTicket());
        }

        /// <summary>
        /// 撤退ボタン押下
        /// </summary>
        public void OnSurrender()
        {
            // 強制勝利用にFinish()しておく
            if (EventLog.CurrentBattle != null)
            {
                // Records the team death with the current phase value plus one. The TeamDied log
                // that follows states that no ticket was used or bought and no coins were spent.
                EventLog.CurrentBattle.OnTeamDeath(GameManager.Phase.PhaseManager.Instance().NowPhaseValue + 1);
            }
            EventLog.Log("TeamDied",
                new System.Collections.Generic.Dictionary<string, object>
                {
                    { "UseReviveTicket", false },
                    { "BoughtReviveTicket", false },
                    { "PaidMoeCoins", 0 },
                    { "FreeMoeCoins", 0 }
                });

            _YesBtn.interactable = false;
            _NoBtn.interactable = false;
            _BackBtn.interactable = false;
            StartCoroutine(GameManager.Phase.PhaseManager.Instance().Defeat());
        }

        private System.Collections.IEnumerator BuyTicket()
        {
            if (SceneManager.IsCreateInstance())
            {
                // The main camera flag is raised only when a SceneManager instance exists, and it
                // is lowered again under the same check after the request.
                SceneManager.IsMainCamera(true);
            }

            LoadWaitDlgManager.LoadStart(true, 0.5f);

            var async = ServerData.BuyRevivalTicket();
            // Waits for the server purchase. A non-null Current is cast to the updated item data
            // and stored; a null Current leaves item data untouched.
            yield return async;

            if (async.Current != null)
            {
                GlobalData.ItemData data = (GlobalData.ItemData)async.Current;
                GlobalData.UpdateItemData(data);
            }

            LoadWaitDlgManager.LoadEnd();

            if (SceneManager.IsCreateInstance())
            {
                SceneManager.IsMainCamera(false);
            }

            // Hides this dialog through IsActive, which also refreshes its figures and unlocks its
            // buttons, then reopens the defeat dialog.
            IsActive(false);
            _BattleDefeatDlg.IsActive(true);
        }

        public void IsActive(bool Is)
        {
            var userData = GlobalData.GetUserData();
            int total = (int)(userData.money + userData.money_bonus);
            m_totalCoinPrev.text = total.ToString();
            m_totalCoinNext.text = (total - COIN_USE_NUM).ToString();

            int num = (int)userData.money_bonus - COIN_USE_NUM;
            m_coinPrev.text = userData.money.ToString();
            m_coinNext.text = (num >= 0) ? userData.money.ToString() : (userData.money + num).ToString();
            m_freeCoinPrev.text = userData.money_bonus.ToString();
            m_freeCoinNext.text = (num >= 0) ? num.ToString() : 0.ToString();

            if (userData.money + userData.money_bonus < 10)
            {
                _YesBtn.interactable = false;
            }
            else
            {
                _YesBtn.interactable = true;
            }
            _NoBtn.interactable = true;
            _BackBtn.interactable = true;
            // Texts and buttons are refreshed before the active state changes; on activation,
            // OnEnable runs InitData and recomputes the same figures.
            gameObject.SetActive(Is);
        }

        void OnEnable()
        {
            InitData();
        }
    }
}
