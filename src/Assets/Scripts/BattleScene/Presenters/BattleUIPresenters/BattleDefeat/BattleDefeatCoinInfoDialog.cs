/*
 * Shows the current paid, free and total coin balances after a defeat without offering a purchase.
 * Its only action is surrender, which records the team death, logs TeamDied with no ticket or
 * coins, locks both buttons and starts the defeat phase. IsActive rewrites the balances, unlocks
 * the buttons and then shows or hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle.Script.UIs.Dialogs
{
    public class BattleDefeatCoinInfoDialog : MonoBehaviour
    {
        [SerializeField] private Button _NoBtn = default(Button);
        [SerializeField] private Button _BackBtn = default(Button);

        public Text m_totalCoinPrev;
        public Text m_coinPrev;
        public Text m_freeCoinPrev;

        public const int COIN_USE_NUM = 10;

        void InitData()
        {
            var userData = GlobalData.GetUserData();
            int total = (int)(userData.money + userData.money_bonus);
            m_totalCoinPrev.text = total.ToString();
            m_coinPrev.text = userData.money.ToString();
            m_freeCoinPrev.text = userData.money_bonus.ToString();
        }

        /// <summary>
        /// 撤退ボタン押下
        /// </summary>
        public void OnSurrender()
        {
            // 強制勝利用にFinish()しておく
            if (EventLog.CurrentBattle != null)
            {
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

            _NoBtn.interactable = false;
            _BackBtn.interactable = false;
            StartCoroutine(GameManager.Phase.PhaseManager.Instance().Defeat());
        }

        /// <summary>
        /// Balances are written before the object is shown, and OnEnable then writes the same
        /// values again; both buttons are unlocked here after a surrender has locked them.
        /// </summary>
        public void IsActive(bool Is)
        {
            var userData = GlobalData.GetUserData();
            int total = (int)(userData.money + userData.money_bonus);
            m_totalCoinPrev.text = total.ToString();
            m_coinPrev.text = userData.money.ToString();
            m_freeCoinPrev.text = userData.money_bonus.ToString();

            _NoBtn.interactable = true;
            _BackBtn.interactable = true;
            gameObject.SetActive(Is);
        }

        void OnEnable()
        {
            InitData();
        }
    }
}
