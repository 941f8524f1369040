/*
 * Shows the player's header: name, level, stamina with its maximum and recovery countdown, gold,
 * experience gauge and VIP level, all read from GlobalData. Start zeroes the widgets unless
 * SetUserStatus has already filled them, which isInit tracks, and SetUserStatus refills everything
 * when called. Update runs every frame to redraw the countdown and the stamina numbers. The first
 * instance to start registers itself in s_instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Battle.Script.UIs.Numbers;

public class HomeUserStatusMng : MonoBehaviour
{
	// スタミナ
	public Text m_oil;
    // スタミナ最大値
    public Text m_oilMax;
	// ゴールド
	public Text m_gold;
	// ユーザネーム
	public Text m_UserName;
	// レベル
	public DisplayNumbers2D m_lvDisplay;
	// 経験値ゲージ
	public Image m_expGaugeImage;
	public Spine.Unity.SkeletonGraphic m_GraphicExp;
	// 経験値ゲージの画像の座標修正値
	public float[] m_posCorrection;
	// Vip数値表示
	public NumberDisplay _VipNumber;
	// Lv文字表示
	public Text _LvText;
	// スタミナ回復タイマー表示
	public Text m_oilTime;

	// シングルトンだけど、管理外
	public static HomeUserStatusMng s_instance;

	/// <summary>
	/// Last gauge tenth sent to the Spine animation; -1 matches no real tenth, so the first SetExp
	/// always sets an animation.
	/// </summary>
	private int m_PreExpInt = -1;

	// 初期化済みフラグ
	private bool isInit = false;

	void Start()
	{
		if( s_instance == null )
		{
			s_instance = this;
		}
		// Skipped when SetUserStatus ran before Start, so real values are not overwritten with
		// zeros.
		if( isInit == false )
		{
			m_lvDisplay.EnterNumbers( 0 );
			m_oil.text = 0.ToString();
			m_oilMax.text = 0.ToString();
			if( m_gold != null )
			{
				m_gold.text   = 0.ToString();
			}

			// ゲージを0にセット
			isInit = true;
			if( m_expGaugeImage != null )
			{
				m_expGaugeImage.fillAmount = 0.0f;
			}
		}
	}

	void Update()
	{
        // スタミナ回復タイマー表示
        UpdateOilRecovTime();
    }

    // ユーザステータスのセット
    public void SetUserStatus()
    {
        GlobalData.UserData userData = GlobalData.GetUserData();
        if ( m_UserName != null && userData != null )
        {
            m_UserName.text = userData.name;
        }
        m_lvDisplay.EnterNumbers( GlobalData.GetUserLv( userData.exp ), true );
        SetOil();

		if( m_gold != null )
		{
			m_gold.text = GlobalData.GetUserGoldString( userData.gold );
		}

		// 経験値ゲージをセット
		SetExp();

        if (SceneManager.IsScene(SceneManager.GAME_SCENE.HOME) == true)
        {
            // Vip
            SetVipLv();
        }

		isInit = true;
    }

    // スタミナ値の設定
    void SetOil()
    {
        GlobalData.UserData userData = GlobalData.GetUserData();
        m_oil.text = userData.oil.ToString();
        m_oilMax.text = GlobalData.GetUserOilMax(userData.exp).ToString();
    }

    // スタミナ回復タイマーの設定
    void UpdateOilRecovTime()
    {
        // Difference between the two GlobalData timestamps, treated as seconds: 125 becomes min 2
        // and sec 5, shown as 02:05.
        ulong OilTimer = (ulong)GlobalData.GetOilUpdateTime() - (ulong)GlobalData.GetOilCheckTime();
        ulong min = OilTimer / 60;
        ulong sec = OilTimer % 60;

        //スタミナ満タン時は０固定
        GlobalData.UserData userData = GlobalData.GetUserData();
        if (userData == null)
        {
            return;
        }
        // A full tank shows 00:00 instead of the running difference.
        if (userData.oil >= GlobalData.GetUserOilMax(userData.exp))
        {
            min = 0;
            sec = 0;
        }

        if ( m_oilTime != null )
        {
            m_oilTime.text = min.ToString("D2") + ':' + sec.ToString("D2");
        }

        // Refreshing stamina here keeps the counts current every frame, not only when
        // SetUserStatus is called.
        SetOil(); // ついでにスタミナも変動させる。
    }

	// 経験値ゲージの設定
	void SetExp()
	{
		uint next = 0;
		uint current = 0;

        GlobalData.UserData userData = GlobalData.GetUserData();
        GlobalData.UserGrowData[] userGrowData = GlobalData.GetUserGrowData();
        // Finds the first growth step whose exp threshold is above the player's exp; the step
        // before it, or 0 for the first, is the floor of the current level.
        for (int i = 0; i < userGrowData.Length; ++i)
        {
            if (userGrowData[i].exp > userData.exp)
            {
                current = i > 0 ? userGrowData[i-1].exp : 0;
                next = userGrowData[i].exp;
                break;
            }
        }

        // next stays 0 when no threshold is above the player's exp, and the gauge is then left as
        // it is.
        if ( next > 0 )
        {
            ulong e = userData.exp - current;
            ulong E = next - current;

            float rate = (float)e / (float)E;
            if ( m_expGaugeImage != null )
            {
                m_expGaugeImage.fillAmount = rate;
            }

            // Gauge in tenths: floor 100, next 200 and exp 175 give rate 0.75 and exp 7, which
            // plays roop_7; a 0 falls back to roop_1.
            int exp = (int)(rate * 10.0f);
            // The animation restarts only when the tenth changes, so repeated calls with the same
            // value don't reset it.
            if ( m_PreExpInt != exp )
            {
                m_PreExpInt = exp;
				
                // スパインにセット
                if ( m_GraphicExp != null )
                {
                    m_GraphicExp.AnimationState.ClearTrack(0);
                    if ( exp > 0 )
                    {    
                        m_GraphicExp.AnimationState.SetAnimation(0, "roop_" + exp.ToString() , true);
                    }
                    else
                    {
                        m_GraphicExp.AnimationState.SetAnimation(0, "roop_1", true);
                    }
                }
            }
        }
        else if( userData.exp >= userGrowData[userGrowData.Length-1].exp )
        {
        }
    }

	// Vip数値の設定
	void SetVipLv()
	{
		if (_VipNumber != null)
		{
			// Two-digit form, so VIP level 3 renders as 03.
			_VipNumber.Render( GlobalData.GetVipLv().ToString( "D2" ));
		}
	}
}
