/*
 * Shows the daily login-bonus stamp card and lets the player spend coins on an extra login.
 * DlgOpen takes the server's bonus data and decodes its login count into stamped days and
 * remaining extra logins. It then stamps the icons and, when animation is on, reveals the newly
 * earned reward in a second popup. ClickAddLoginBonusBtn previews the coin cost, and
 * StartAddLoginBonus sends the raised count through HomeMain. StartAddLoginBonus reads the
 * login_bonus stored by DlgOpen, so DlgOpen must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoginBonusMng : MonoBehaviour {
    public HomeMain m_homeMain;

    public GameObject m_loginDlg;
    public GameObject m_loginGetDlg;
    public GameObject m_loginAddDlg;
    public LoginBonusIconMng m_getLoginBonusIcon;
    public Text m_getLoginBonusGetName;
    public Text m_getLoginBonusGetNum;
    public Text m_beforeCoinTotalText;
    public Text m_afterCoinTotalText;
    public DisplayNumbers2D m_totalNum;
    public DisplayNumbers2D m_remainNum;
    public Button m_addLoginBtn;

    public const int REMAIN_MAX = 5;
    /// <summary>
    /// Each extra login adds this to login_count, so login_count / ADD_DIGIT counts extra logins
    /// used and the remainder counts normal logins.
    /// </summary>
    public const int ADD_DIGIT = 100;
    public const int USE_MOE_COIN = 1;//使用するコインの数
    private const int LOGIN_BONUS_MAX = 28;

    public PreRegistrationDlgMng m_PreRegistDlg;

    private Animator m_stumpAnime;

    private int last_no;
    private ServerData.LoginBonus login_bonus;

    [SerializeField]
    LoginBonusIconMng[] m_loginBonusIcons = null;
    public LoginBonusIconMng m_itemIconRepeat = null;
    // Use this for initialization
    public void Init () {
        m_loginDlg.SetActive(false);
        m_loginGetDlg.SetActive(false);
        m_loginAddDlg.SetActive(false);
    }
	

	public IEnumerator DlgOpen(ServerData.LoginBonus data, bool b_anime = true)
	{
		// Only NORMAL bonus data drives this card; any other type ends the coroutine without
		// opening anything.
		if (data.type != ServerData.LOGINBONUS_TYPE.NORMAL)
		{
			yield break;
		}

		// Kept so that StartAddLoginBonus can build the next login count from it.
		login_bonus = data;

		m_loginDlg.SetActive(true);

		// ログイン回数の加算
		last_no = data.login_count % ADD_DIGIT + data.login_count / ADD_DIGIT;
		// Stamped days are normal logins plus extra logins: login_count 203 gives 3 + 2 = 5, and
		// the result is capped at 99.
		if (last_no > 99)
		{
			last_no = 99;
		}

		// Icons with index below last_no show as stamped, so last_no 5 stamps icons 0 to 4;
		// data.item needs one entry per icon plus one more for the repeating reward.
		for (int i = 0; i < m_loginBonusIcons.Length; ++i)
		{
			m_loginBonusIcons[i].SetData(data.item[i], i < last_no);
		}
		m_itemIconRepeat.CheckIcon.SetActive(false);
		// The entry after the last card icon is the repeating reward, shown with its check hidden
		// until it is earned.
		m_itemIconRepeat.SetData(data.item[m_loginBonusIcons.Length], true);

		// 残りアドログ
		GlobalData.UserData user = GlobalData.GetUserData();
		bool isHaveMoeCoin = user.money >= USE_MOE_COIN;
		// Extra logins left: with login_count 203 this is 5 - 2 = 3.
		int add_remain = REMAIN_MAX - data.login_count / ADD_DIGIT;

		// The extra-login button is offered only while unstamped icons remain and the player holds
		// at least USE_MOE_COIN coins.
		if (last_no < m_loginBonusIcons.Length && isHaveMoeCoin)
		{
			// Placed over the first unstamped icon, which is the slot an extra login would fill.
			m_addLoginBtn.transform.position = m_loginBonusIcons[last_no].transform.position;

			m_addLoginBtn.gameObject.SetActive(add_remain > 0);
			// Marks up to add_remain following icons as reachable by extra logins, stopping at the
			// end of the card.
			for (int i = 0; i < add_remain; ++i)
			{
				if (m_loginBonusIcons.Length > last_no + i)
				{
					m_loginBonusIcons[last_no + i].SetAddIcon(true);
				}
			}
		}
		else
		{
			m_addLoginBtn.gameObject.SetActive(false);
		}

		m_totalNum.EnterNumbers((ulong)last_no, false);
		m_remainNum.EnterNumbers((ulong)add_remain, false);

		// With no animator set, ClickWindow closes the card at once.
		m_stumpAnime = null;

		if (b_anime)
		{
            bool activateRepeatingReward = false;
			// The day just earned is last_no - 1; once that is past the card's end, the repeating
			// reward icon is animated instead.
			if (last_no - 1 < m_loginBonusIcons.Length)
			{
				m_loginBonusIcons[last_no - 1].CheckIcon.SetActive(false);

				yield return new WaitForSeconds(1.0f); // アニメとの兼ね合いで長さ調整

				m_loginBonusIcons[last_no - 1].CheckIcon.SetActive(true);
			}
			else
			{
				m_itemIconRepeat.CheckIcon.SetActive(false);

				yield return new WaitForSeconds(1.0f); // アニメとの兼ね合いで長さ調整

				m_itemIconRepeat.CheckIcon.SetActive(true);
                activateRepeatingReward = true;
			}


			yield return new WaitForSeconds(1.0f); // アニメとの兼ね合いで長さ調整

			// ２つ目のポップアップ
			m_loginGetDlg.SetActive(true);

            ServerData.LoginItem activatedItem;
            // Picks the reward that was just stamped, matching the icon animated above.
            if (activateRepeatingReward)
            {
                activatedItem = data.item[m_loginBonusIcons.Length];
            }
            else
            {
                activatedItem = data.item[last_no - 1];
            }

            m_getLoginBonusIcon.SetData(activatedItem, false);

            // The label follows the first nonzero field in the order coins, gold, points, then
            // item; when the item definition is missing, the name text is left unchanged.
            if (activatedItem.money > 0)
            {
                m_getLoginBonusGetName.text = "萌えコイン";
                m_getLoginBonusGetNum.text = activatedItem.money.ToString();
            }
            else if(activatedItem.gold > 0)
            {
                m_getLoginBonusGetName.text = "ゴールド";
                m_getLoginBonusGetNum.text = activatedItem.gold.ToString();
            }
            else if (activatedItem.iron > 0)
            {
                m_getLoginBonusGetName.text = "萌えポイント";
                m_getLoginBonusGetNum.text = activatedItem.iron.ToString();
            }
            else
            {
                GlobalData.ItemData item = GlobalData.GetDefaultItemData(activatedItem.item_id);
                if (item != null)
                {
                    m_getLoginBonusGetName.text = item.name;
                }
                m_getLoginBonusGetNum.text = activatedItem.item_num.ToString();
            }

		}
	}

    /// <summary>
    /// ウインドウクリックイベント
    /// </summary>
    public void ClickWindow()
    {
        // When a stamp animator exists, the card closes only after layer 0's current state has
        // played through once (normalizedTime reaches 1).
        if (m_stumpAnime != null)
        {
            if (m_stumpAnime.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                m_loginDlg.SetActive(false);
            }
        }
        else
        {
            m_loginDlg.SetActive(false);
        }



        GlobalData.UserData user = GlobalData.GetUserData();
        // The new-player bonus check runs on every click while tutorial_step is 0, whether or not
        // the card closed.
        if (user.tutorial_step == 0)
        {
            // 新規リワードで入るチェックが入っているかチェック
            m_PreRegistDlg.NewPlayerBonusCheck();
        }
    }

    /// <summary>
    /// アドログボタンのクリックイベント
    /// </summary>
    public void ClickAddLoginBonusBtn()
    {
        GlobalData.UserData userData = GlobalData.GetUserData();
        // A player with no coins gets no confirmation popup.
        if (userData.money <= 0) { return; }


        int use_coins = 0;
        // use_coins ends equal to USE_MOE_COIN, and the popup shows the balance before and after
        // that spend, for example 10 then 9.
        for (int i = 0; i < USE_MOE_COIN; i++) { use_coins++; }

        m_loginAddDlg.SetActive(true);
        m_beforeCoinTotalText.text = userData.money.ToString();
        m_afterCoinTotalText.text = (userData.money - use_coins).ToString();
    }
	public void StartAddLoginBonus()
	{
		EventLog.Log("AddLoginBonus");

        GlobalData.UserData user = GlobalData.GetUserData();

        // The deduction is applied to local copies. The new balances go to SendAddLoginBonus
        // rather than into the user data, and money_bonus passes through unchanged.
        uint money = user.money;
        uint money_bonus = user.money_bonus;
		for (int i = 0; i < USE_MOE_COIN; i++)
		{
			money -= 1;
		}

		// One extra login raises the count by ADD_DIGIT, so 203 becomes 303, which DlgOpen reads
		// as 6 days with 2 extra logins left.
		ushort login_count = (ushort)(login_bonus.login_count + ADD_DIGIT);
		StartCoroutine(m_homeMain.SendAddLoginBonus(login_count, money, money_bonus));
	}
}
