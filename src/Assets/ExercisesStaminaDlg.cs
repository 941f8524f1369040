/*
 * Shows a stamina-recovery dialog for exercise battles and carries out the chosen recovery.
 * OpenExercisesStaminaDlg resets every label through Init, then picks one of three paths: the
 * ticket panel if the player holds the stamina item, the coin panel if combined coins cover
 * USE_MONEY, or otherwise a purchase prompt run by MoneyDlgWait. The confirm buttons start
 * ItemUseWait or MoneyUseWait, which call the server, refill the local stamina to
 * EXERCISES_STAMINA_MAX and finish through CloseDlg. The two event flags are set by those
 * coroutines and then read and cleared by CloseDlg, so they must be set before it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExercisesStaminaDlg : MonoBehaviour
{
	public ExercisesMain m_exercisesMain;
    public GameObject m_ticketDlg;

    public Text m_preTicketText;
    public Text m_postTicketText;

    public GameObject m_moneyDlg;

    public Button m_moneyConfirmBtn;
    public Button m_ticketConfirmBtn;

    public Text m_preTotalMoneyText;
    public Text m_postTotalMoneyText;

    public Text m_preMoneyText;
    public Text m_postMoneyText;

    public Text m_preMoneyBonusText;
    public Text m_postMoneyBonusText;

    /// <summary>
    /// Coins spent per recovery; compared against money plus money_bonus and subtracted in the
    /// preview.
    /// </summary>
    private const uint USE_MONEY = 10;
    /// <summary>
    /// Inventory id of the ticket consumed by the ticket path.
    /// </summary>
    private const int EXERCISES_STAMINA_ITEM_ID = 42;
    /// <summary>
    /// Stamina value written locally after either recovery succeeds.
    /// </summary>
    private const int EXERCISES_STAMINA_MAX = 5;

    /// <summary>
    /// Event-log flag reported by CloseDlg; set after a ticket or a coin recovery succeeds.
    /// </summary>
    private bool m_pvpTicketUsed;
    /// <summary>
    /// Set only after a coin recovery succeeds.
    /// </summary>
    private bool m_pvpTicketBought;

	// Use this for initialization
	public void Init ()
    {
        // Clears both preview panels and hides them, so a reopened dialog shows no figures from an
        // earlier opening; only the panel chosen by OpenExercisesStaminaDlg, if any, is shown
        // again.
        m_preTicketText.text = "0";
        m_postTicketText.text = "0";

        m_preTotalMoneyText.text = 0.ToString();
        m_postTotalMoneyText.text = 0.ToString();

        m_preMoneyText.text = 0.ToString();
        m_postMoneyText.text = 0.ToString();

        m_preMoneyBonusText.text = 0.ToString();
        m_postMoneyBonusText.text = 0.ToString();

        m_ticketDlg.SetActive(false);
        m_moneyDlg.SetActive(false);

        // Flags are cleared here as well as in CloseDlg, so each opening starts with nothing to
        // report.
        m_pvpTicketUsed = false;
        m_pvpTicketBought = false;
    }

    /// <summary>
    /// ダイアログを開く
    /// </summary>
    public void OpenExercisesStaminaDlg()
    {
        Init();
        GlobalData.UserData userData = GlobalData.GetUserData();

        // Tickets take priority: while at least one is held, the coin panel is not offered even if
        // coins would suffice.
        if (GlobalData.GetItemCount(EXERCISES_STAMINA_ITEM_ID) > 0)
        {
            m_ticketDlg.SetActive(true);
            m_preTicketText.text = GlobalData.GetItemCount(EXERCISES_STAMINA_ITEM_ID).ToString();
            // Preview of the count after using one, e.g. 3 held shows 3 then 2.
            m_postTicketText.text = (GlobalData.GetItemCount(EXERCISES_STAMINA_ITEM_ID) - 1).ToString();
        }
        else if(GlobalData.GetUserData().money + GlobalData.GetUserData().money_bonus >= USE_MONEY)
        {
            m_moneyDlg.SetActive(true);
            m_preTotalMoneyText.text = (userData.money_bonus + userData.money).ToString();
            m_postTotalMoneyText.text = ((userData.money_bonus + userData.money) - USE_MONEY).ToString();

            m_preMoneyText.text = userData.money.ToString();
            m_preMoneyBonusText.text = userData.money_bonus.ToString();

            // 消費コインの取得
            var needMoney = USE_MONEY;
            // Bonus coins are spent first and paid coins cover only the rest. Example with bonus 4
            // and money 20: bonus is short, so bonus shows 0, needMoney becomes 10 - 4 = 6 and
            // money shows 14. With bonus 15 the bonus shows 5, needMoney becomes 0 and money stays
            // unchanged.
            if (userData.money_bonus >= needMoney)
            {
                m_postMoneyBonusText.text = (userData.money_bonus - USE_MONEY).ToString();
                needMoney = 0;
            }
            else
            {
                m_postMoneyBonusText.text = "0";
                needMoney -= userData.money_bonus;
            }
            m_postMoneyText.text = (userData.money - needMoney).ToString();

            // Yellow marks the paid balance when it will drop; black when only bonus coins are
            // used.
            if (needMoney > 0)
            {
                m_postMoneyText.color = Color.yellow;
            }
            else
            {
                m_postMoneyText.color = Color.black;
            }

            // The bonus line is yellow whenever any bonus exists, since in that case some bonus is
            // consumed.
            if (userData.money_bonus > 0)
            {
                m_postMoneyBonusText.color = Color.yellow;
            }
            else
            {
                m_postMoneyBonusText.color = Color.black;
            }
        }
        else
        {
            // 手持ちコインが足りない
            StartCoroutine(MoneyDlgWait());
        }
    }

    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public void CloseDlg()
    {
        // Logs which recovery, if any, happened during this opening, then clears the flags before
        // handing the close to ExercisesMain; closing without recovering logs both as false.
        var event_name = "PVPNoStamina";
        var properties = new Dictionary<string, object>()
        {
            {"UsePVPTicket",m_pvpTicketUsed },
            {"PVPTicketBought",m_pvpTicketBought },
        };
        EventLog.Log(event_name, properties);

        m_pvpTicketUsed = false;
        m_pvpTicketBought = false;

        m_exercisesMain.CloseStaminaDlg();
    }

    /// <summary>
    /// アイテム利用
    /// </summary>
    public void ClickTicketUseBtn()
    {
        // Disabled while the request runs so a second tap cannot start another use.
        m_ticketConfirmBtn.interactable = false;
        StartCoroutine(ItemUseWait());
    }

    /// <summary>
    /// コインで回復
    /// </summary>
    public void ClickMoneyUseBtn()
    {
        m_moneyConfirmBtn.interactable = false;
        StartCoroutine(MoneyUseWait());
    }

    /// <summary>
    /// Ticket recovery: any result other than a Success status, including a result that is not a
    /// status at all, closes the dialog, ends the loading overlay and cancels the exercise. On
    /// success the local stamina display is reset and a message is shown and awaited; only then is
    /// one ticket removed locally and stamina set to the maximum.
    /// </summary>
    IEnumerator ItemUseWait()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);
        var async = ServerData.ItemUse(EXERCISES_STAMINA_ITEM_ID); 
		yield return async;
        if (!(async.Current is ExercisesData.ServerStatuses) || (ExercisesData.ServerStatuses)async.Current != ExercisesData.ServerStatuses.Success)
		{
            m_exercisesMain.CloseStaminaDlg();
            LoadWaitDlgManager.LoadEnd();
            ExercisesData.CancelExercises(ExercisesData.ExercisesCancelTypes.Normal);
            yield break;
		}
		else
		{
            // Set before CloseDlg, which reads and then clears it.
            m_pvpTicketUsed = true;
            m_exercisesMain.m_exercisesMainUI.GetComponent<ExercisesMainMng>().LocalStaminaReset();
            LoadWaitDlgManager.LoadEnd();
            yield return MessageDlg.ViewMessage("対戦ポイントが回復しました。");

            GlobalData.UseItem(EXERCISES_STAMINA_ITEM_ID, 1);
            m_exercisesMain.m_exercisesData.m_exercisesDataGroup.stamina = EXERCISES_STAMINA_MAX;

            CloseDlg();
		}
        m_ticketConfirmBtn.interactable = true;
    }

    /// <summary>
    /// Coin recovery follows the same steps as ticket recovery except that no item is removed
    /// locally. Its failure test differs: only a status other than Success cancels, so a null or
    /// non-status result takes the success branch.
    /// </summary>
    IEnumerator MoneyUseWait()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);
        var async = ServerData.SendExercisesStaminaHealMoney(); 
		yield return async;
		if(async.Current != null && async.Current is ExercisesData.ServerStatuses && (ExercisesData.ServerStatuses)async.Current != ExercisesData.ServerStatuses.Success)
		{
            m_exercisesMain.CloseStaminaDlg();
            LoadWaitDlgManager.LoadEnd();
            ExercisesData.CancelExercises(ExercisesData.ExercisesCancelTypes.Normal);
            yield break;
		}
		else
		{
            m_pvpTicketBought = true;              //Event Log用
            m_pvpTicketUsed = true;
            m_exercisesMain.m_exercisesMainUI.GetComponent<ExercisesMainMng>().LocalStaminaReset();
            LoadWaitDlgManager.LoadEnd();
            yield return MessageDlg.ViewMessage("対戦ポイントが回復しました。");

            m_exercisesMain.m_exercisesData.m_exercisesDataGroup.stamina = EXERCISES_STAMINA_MAX;

            CloseDlg();
		}
        m_moneyConfirmBtn.interactable = true;
    }

    /// <summary>
    /// コイン購入のダイアログが閉じるまで待機
    /// </summary>
    IEnumerator MoneyDlgWait()
    {
        // The prompt names USE_MONEY as the coin price; only a confirm leads on to the shop.
        ConfirmationDlg.OpenConfirmationDlg(string.Format("対戦ポイントを回復するには「対戦\nチケット」もしくは「萌えコイン{0}個」が\n必要です。\n\n萌えコインを購入しますか？", USE_MONEY));

        // Polls once per frame until the confirmation dialog reports either confirm or cancel.
        while (!ConfirmationDlg.IsComplete && !ConfirmationDlg.IsCancel)
        {
            yield return null;
        }

        if(ConfirmationDlg.IsComplete)
        {
            ConfirmationDlg.CloseConfirmationDlg();
            // Confirm closes the prompt first, then logs and opens the purchase dialog.
            ClickMoneyPurchaseBtn();
        }
        else if(ConfirmationDlg.IsCancel)
        {
            ConfirmationDlg.CloseConfirmationDlg();
        }
        yield break;
    }

    /// <summary>
    /// Logs the shop opening with this dialog as its source, then opens the purchase dialog.
    /// </summary>
    private void ClickMoneyPurchaseBtn()
    {
        var event_name = "OpenMoeCoinShop";
        var properties = new Dictionary<string, object>()
        {
            {"From","PVPStamina"},
        };
        EventLog.Log(event_name, properties);

        IAPButtonManager.OpenPurchaseDlg();
    }
}
