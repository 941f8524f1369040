/*
 * Shows a confirmation dialog for spending COIN_USE_NUM coins to reset a kept gacha, with total,
 * paid and bonus coin balances shown before and after the spend. When the dialog is enabled, and
 * again through IsActive, it reads the user data, fills those texts and disables Yes if the
 * balance is short. ClickCoinBtn locks all three buttons, deducts the coins, then starts
 * KeepReset, which refreshes the texts and restores the buttons through IsActive(true).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//-------------------------------------------------
// 決定キャンセルダイアログ
//-------------------------------------------------

public class KeepResetMoecoinDlg : MonoBehaviour {
    //-------------------------------------------------
    // PrivateMember
    
    [SerializeField]
	private		Button		_YesBtn;
	[SerializeField]
	private		Button		_NoBtn;
	[SerializeField]
	private		Button		_BackBtn;

	public		Text		m_totalCoinPrev;
	public		Text		m_totalCoinNext;
	public		Text		m_coinPrev;
	public		Text		m_coinNext;
	public		Text		m_freeCoinPrev;
	public		Text		m_freeCoinNext;
    public const int COIN_USE_NUM = 30;

    public static KeepResetMoecoinDlg s_instance = null;

    private void Start()
    {
        // Only the first instance to start keeps the static reference; later ones never replace
        // it.
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    private void InitData()
	{
		var userData = GlobalData.GetUserData();

		int totalCoin = (int)(userData.money + userData.money_bonus);
		m_totalCoinPrev.text = totalCoin.ToString();
		m_totalCoinNext.text = (totalCoin - COIN_USE_NUM).ToString();
		
		// Bonus coins are spent first. With 10 bonus, dif is -20, so paid money shows 20 lower and
		// bonus shows 0. With 50 bonus, dif is 20, so paid money is unchanged and bonus shows 20.
		int dif = (int)userData.money_bonus - COIN_USE_NUM;
		m_coinPrev.text = userData.money.ToString();
		m_coinNext.text = (dif >= 0) ? userData.money.ToString() : (userData.money + dif).ToString();		
		m_freeCoinPrev.text = userData.money_bonus.ToString();
		m_freeCoinNext.text = (dif >= 0) ? dif.ToString() : (0).ToString();	
		
		// InitData never re-enables Yes; only IsActive can turn it back on.
		if (userData.money + userData.money_bonus < COIN_USE_NUM)
		{
			_YesBtn.interactable = false;
		}
	}

	public void ClickCoinBtn()
	{
        _YesBtn.interactable = false;
        _NoBtn.interactable = false;
        _BackBtn.interactable = false;

        var userData = GlobalData.GetUserData();
        // Deducts one coin per pass, from the bonus balance while it reads positive and otherwise
        // from paid money.
        for (uint i = 0; i < COIN_USE_NUM; ++i)
        {
            if (userData.money_bonus > 0)
            {
                GlobalData.UpdateUserMoneyBonus(userData.money_bonus - 1);
            }
            else
            {
                GlobalData.UpdateUserMoney(userData.money - 1);
            }
        }

        StartCoroutine(KeepReset());
    }

    public void OnSurrender()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator KeepReset()
    {
        // The reset coroutine is not waited for, so the refresh below runs as soon as this call
        // returns.
        StartCoroutine(GachaMng.s_instance.ResetKeepGacha(30));

        // 最後の更新
        IsActive(true);
        yield return null;
    }

    public void IsActive(bool Is)
    {
        var userData = GlobalData.GetUserData();

        int totalCoin = (int)(userData.money + userData.money_bonus);
        m_totalCoinPrev.text = totalCoin.ToString();
        m_totalCoinNext.text = (totalCoin - COIN_USE_NUM).ToString();

        int dif = (int)userData.money_bonus - COIN_USE_NUM;
        m_coinPrev.text = userData.money.ToString();
        m_coinNext.text = (dif >= 0) ? userData.money.ToString() : (userData.money + dif).ToString();
        m_freeCoinPrev.text = userData.money_bonus.ToString();
        m_freeCoinNext.text = (dif >= 0) ? dif.ToString() : (0).ToString();
        if (userData.money + userData.money_bonus < COIN_USE_NUM)
        {
            _YesBtn.interactable = false;
        }
        else
        {
            _YesBtn.interactable = true;
        }

        _NoBtn.interactable = true;
        _BackBtn.interactable = true;

        // If the object was inactive, activating it also triggers OnEnable, which runs InitData
        // again.
        gameObject.SetActive(Is);
    }

	private void OnEnable()
	{
        InitData();
	}
}
