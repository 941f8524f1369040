/*
 * Fills one friend-list row from a FriendData: name, greeting, level, title image, last-login age,
 * action-button sprite, and an instantiated unit icon with stats. FriendMng calls Init, SetData
 * and SetUnitData in that order, then reads GetConnection to decide whether the row is visible.
 * The surprise button hands the stored data back to FriendMng.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

public class HomeFriendSlotPrefab : MonoBehaviour
{

    /// <summary>
    /// Set by Init. SetData reads levels through it and ClickSurpriseBtn reports back to it, so
    /// Init must run first.
    /// </summary>
    private FriendMng           m_mng;
    public Image                m_cardIcon;       
    public Image                m_cardFrameIcon;
    public Text                 m_userName;
    public Text                 m_loginLog;
    public Text                 m_userAWord;
    public Image                m_userDegree;

    public Text                 m_userLv;
	public DisplayNumbers2D		m_userLvDisplay;  

    public Text                 m_unitName;
    public Text                 m_unitHp;
    public Text                 m_unitAtk;
    public Text                 m_unitDef;
    public Button               m_act1Btn;

    private GlobalData.FriendData   m_friendData;
    public GameObject           m_unitIcon;
    private GameObject          m_unitIconPointer;

    /// <summary>
    /// Thresholds for turning minutes into larger units: 60 minutes, 24 hours, 30 days and 12
    /// months.
    /// </summary>
    public const int			LOGIN_ORDAR_MINUTE	= 60;
    public const int            LOGIN_ORDAR_HOUR    = 24;
    public const int            LOGIN_ORDAR_DATE    = 30;
    public const int            LOGIN_ORDAR_MONTH   = 12;

    public const string         LOGIN_LOG			= "最終ログイン:";
    public const string			LOGIN_LOG_MINUTE	= "分前";
    public const string         LOGIN_LOG_HOUR      = "時間前";
    public const string         LOGIN_LOG_DATE      = "日前";
    public const string         LOGIN_LOG_MONTH     = "か月前";
    public const string         LOGIN_LOG_YEAR      = "年前";

    /// <summary>
    /// Action-button looks: the remove pair is used for FRIEND and REQUEST connections, and the
    /// default pair for all others.
    /// </summary>
    [SerializeField] private Sprite m_defaultSprite;
    [SerializeField] private SpriteState m_defaultSpriteState;
    [SerializeField] private Sprite m_removeSprite;
    [SerializeField] private SpriteState m_removeSpriteState;

    // Update is called once per frame
    void Update()
    {
        // データ取得後に画像をセットする
        if (m_friendData.unit != null && m_userDegree.sprite == null)
        {
            // Retries each frame while the title sprite is missing, because SetData may run before
            // the title sprites finish loading; it stops once a sprite is set.
            m_userDegree.sprite = GlobalData.GetDegreeImg((int)m_friendData.degree);
            m_userDegree.SetNativeSize();
            m_userDegree.gameObject.SetActive(m_userDegree.sprite != null);
        }
    }

    //
    // 初期化
    //
    public void Init(FriendMng mng)
    {
        m_mng = mng;

        m_cardIcon.enabled = false;
        m_cardFrameIcon.enabled = false;
        
        m_userName.text = String.Empty;
        m_loginLog.text = String.Empty;

        m_unitIconPointer = null;
        // A zero user_id together with a missing unit makes SetUnitData skip creating the icon.
        m_friendData.user_id = 0;
    }

    //
    // データセット
    //
    public void SetData(GlobalData.FriendData data)
    {
        m_friendData = data;

        SetActionButtonSprite(data.connection);
        m_userName.text = m_friendData.user_name;
        m_userAWord.text = m_friendData.a_word;

        // lv
		uint	userLv;

        userLv = m_mng.GetFriendLv(m_friendData.exp);
        m_userLv.text = userLv.ToString();
		m_userLvDisplay.EnterNumbers(userLv);

        // ログイン履歴
        m_loginLog.text = String.Empty;

        // マイルーム称号画像
        m_userDegree.sprite = GlobalData.GetDegreeImg((int)m_friendData.degree);
        m_userDegree.SetNativeSize();
        m_userDegree.gameObject.SetActive(m_userDegree.sprite != null);

        // login_log is treated as minutes and reduced with integer division. For example, 45 gives
        // 45 minutes and 200 gives 3 hours. 3000 gives 50 hours, which becomes 2 days. 100000
        // gives 1666 hours, then 69 days, which becomes 2 months.
        if (m_friendData.login_log < LOGIN_ORDAR_MINUTE)
        {
            m_loginLog.text = m_friendData.login_log.ToString() + LOGIN_LOG_MINUTE;
        }
        else
        {
            uint    time = m_friendData.login_log / (uint)LOGIN_ORDAR_MINUTE;

            if (time < LOGIN_ORDAR_HOUR)
            {
                m_loginLog.text = time.ToString() + LOGIN_LOG_HOUR;
            }
            else
            {
                time = time / (uint)LOGIN_ORDAR_HOUR;

                if (time < LOGIN_ORDAR_DATE)
                {
                    m_loginLog.text = time.ToString() + LOGIN_LOG_DATE;
                }
                else
                {
                    time = time / (uint)LOGIN_ORDAR_DATE;

                    if (time < LOGIN_ORDAR_MONTH)
                    {
                        m_loginLog.text = time.ToString() + LOGIN_LOG_MONTH;
                    }
                    else
                    {
                        // Anything of 12 months or more is shown in whole years.
                        time = time / (uint)LOGIN_ORDAR_MONTH;
                        m_loginLog.text = time.ToString() + LOGIN_LOG_YEAR;
                    }
                }
            }
        }
    }

    private void SetActionButtonSprite(GlobalData.FRIEND_CONNECTION_TYPE connection)
    {
        switch( connection)
        {
            case GlobalData.FRIEND_CONNECTION_TYPE.FRIEND:
            case GlobalData.FRIEND_CONNECTION_TYPE.REQUEST:
                m_act1Btn.GetComponent<Image>().sprite = m_removeSprite;
                m_act1Btn.spriteState = m_removeSpriteState;
            break;

            default:
                m_act1Btn.GetComponent<Image>().sprite = m_defaultSprite;
                m_act1Btn.spriteState = m_defaultSpriteState;
            break;
        }
    }

    /// <summary>
    /// Takes iByteSize bytes from the 1-based byte position iStart of the text encoded with the
    /// platform encoding. Null, empty or the literal "null" give an empty string. With one byte per
    /// character, MidB("abcdef", 2, 3) returns "bcd".
    /// </summary>
    public static string MidB(string stTarget, int iStart, int iByteSize)
    {
        if (stTarget == null || stTarget == "null" || stTarget == string.Empty)
        { return string.Empty; }
        //文字コード取得
        Encoding enc = RodCoreExtensions.GetPlatformEncoding();
        byte[] bData = enc.GetBytes(stTarget);
        int iGetByte;

        // The byte count is capped at the total encoded length.
        if (bData.Length < iByteSize)
        {
            iGetByte = bData.Length;
        }
        else
        {
            iGetByte = iByteSize;
        }

        //バイトから文字列
        return enc.GetString(bData, iStart - 1, iGetByte);
    }

    //
    // ユニットデータセット
    //
    public void SetUnitData()
    {
        // Skipped only when the ID is zero and no unit is present.
        if (m_friendData.user_id == 0 && m_friendData.unit == null)
        {
            return;
        }

        // Each call instantiates a new unit icon under this slot, with its LockIcon child hidden.
        m_unitIconPointer = GameObject.Instantiate(m_unitIcon) as GameObject;
        m_unitIconPointer.SetParent(this.gameObject, false);
        GameObject lockIcon = m_unitIconPointer.FindGameObject("LockIcon");
        lockIcon.SetActive(false);
        // Starts from the card icon's position, then overrides x and y.
        var t = m_cardIcon.transform.position;
        t.x = 14;
        t.y = -20;
        m_unitIconPointer.transform.position = t;


        // Stats use the level derived from the unit's own experience.
        if (m_friendData.unit != null)
        {
            m_unitIconPointer.GetComponent<UnitIcon>().SetData(m_friendData.unit, UnitIcon.INFO_TYPE.NORMAL, false, false);
            m_unitIconPointer.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f, 1);
            m_unitName.text = m_friendData.unit.name;
            m_unitHp.text = GlobalData.GetUnitHp(m_friendData.unit, GlobalData.GetUnitLv(m_friendData.unit.exp)).ToString();
            m_unitAtk.text = GlobalData.GetUnitAtk(m_friendData.unit, GlobalData.GetUnitLv(m_friendData.unit.exp)).ToString();
            m_unitDef.text = GlobalData.GetUnitDef(m_friendData.unit, GlobalData.GetUnitLv(m_friendData.unit.exp)).ToString();
        }

    }

	//
	// フレンド状態取得
	//
	public GlobalData.FRIEND_CONNECTION_TYPE GetConnection()
	{
		// FriendMng compares this value with the current tab to decide whether the slot is shown.
		return m_friendData.connection;
	}

    //
    // サプライズボタンが押された
    //
    public void ClickSurpriseBtn()
    {
        // Passes this slot's stored data to FriendMng, which opens the matching confirmation
        // dialog.
        m_mng.ClickSurpriseBtn(m_friendData);
    }
}
