/*
 * Shows one helper candidate in the quest friend list: user name, user level, rank badge, A-word,
 * last login time, the unit's icon, stats and limit break, and whether the user is a friend. A
 * QuestFriendSelectMng calls SetData to fill the slot. Clicking the slot or its unit button hands
 * the stored FriendData back to that manager. Sprites that come back null in SetData are requested
 * again by Update every frame until they load. OnDisable and OnDestroy release any held unit
 * render slot through UnitIconRenderObjects.
 */
using System;
using UnityEngine;

public class QuestFriendSlot : MonoBehaviour
{
	private QuestFriendSelectMng	m_mng;

	public UnityEngine.UI.Image		m_bg;
	public UnityEngine.UI.Image		m_unitImg;
	public UnityEngine.UI.Image		m_frameImg;
	public GameObject				m_frameHyperEvo;
	public UnityEngine.UI.Image		m_weaponImg;

	private GlobalData.FriendData	m_friendData;
	public GlobalData.FriendData	FriendData	{ get { return m_friendData; } }

	public UnityEngine.UI.Text		m_loginLog;
	public UnityEngine.UI.Text		m_userName;
	public UnityEngine.UI.Text		m_userLv;	// フェイスパネルの[Lv]表示用
	public DisplayNumbers2D			m_userLvDisplay;	// フェイスパネルの[Lv]表示用
	public UnityEngine.UI.Text		m_userAWord;// フェイスパネルの[A]表示用
	public UnityEngine.UI.Image		m_userDegree;// フェイスパネルの[階級]表示用

	public UnityEngine.UI.Text		m_unitName;
	public UnityEngine.UI.Text		m_hp;
	public UnityEngine.UI.Text		m_atk;
	public UnityEngine.UI.Text		m_def;
	public UnityEngine.UI.Text		m_luck;
	public UnityEngine.UI.Text		m_avoid;
	public UnityEngine.UI.Text		m_speed;
	public UnityEngine.UI.Image		m_limitBreakImage;
	public UnityEngine.Sprite[]		m_limitBreakSprite;
	public DisplayNumbers2D			m_levelDisplay;
	public UnityEngine.UI.Image		m_levelMaxImage;	

	public UnityEngine.UI.Image		m_type;
	public UnityEngine.Sprite		m_typeFriend;
	public UnityEngine.Sprite		m_typeFree;

	private GlobalData.UnitData		m_unitData = null;

	/// <summary>
	/// Index of a slot taken from UnitIconRenderObjects; -1 means none is held, and EndUseRenderObj
	/// depends on that value.
	/// </summary>
	private int						m_renderObjNo = -1;
	/// <summary>
	/// Set by SetData so Update only retries the unit icon once m_unitData has been assigned.
	/// </summary>
	private bool					m_dataIsSet = false;

	void Update()
	{
		// The retry below passes a fourth argument of 0, which the call in SetData does not pass.
		if (m_dataIsSet)
		{
			// 参照画像の準備ができたら
			if (m_unitImg.sprite == null)
			{
				m_unitImg.sprite = GlobalData.GetUnitIconSprite(m_unitData.card_id, m_unitData.rare, m_unitData.equip_pcostume_id, 0);
				m_unitImg.enabled = m_unitImg.sprite != null;
			}
		}
		// Weapon and rank sprites get the same per-frame retry; once a sprite is non-null these
		// lookups stop.
		if(m_friendData.unit != null)
		{
			if(m_weaponImg.sprite == null)
			{
				m_weaponImg.sprite = GlobalData.GetUnitCardWeaponIconSprite(m_friendData.unit.weapon);
				m_weaponImg.enabled = m_weaponImg.sprite != null;
			}
			
			if (m_userDegree.sprite == null)
			{
				// 階級画像の設定
				m_userDegree.sprite = GlobalData.GetDegreeImg((int)m_friendData.degree);
				m_userDegree.SetNativeSize();
				m_userDegree.gameObject.SetActive(m_userDegree.sprite != null);
			}
		}
	}

	void OnDestroy()
	{
		EndUseRenderObj();
	}

	void OnDisable()
	{
		EndUseRenderObj();
	}

	public void Init()
	{
		m_frameHyperEvo.SetActive(false);
		m_unitImg.enabled = false;
		m_frameImg.enabled = false;
		m_weaponImg.enabled = false;
		m_bg.enabled = false;

		m_renderObjNo = -1;
		m_unitData = null;
	}

	public void SetData(QuestFriendSelectMng mng, GlobalData.FriendData data, bool type_on = true)
	{
        m_dataIsSet = true;
		m_mng = mng;
		m_friendData = data;
		m_userName.text = m_friendData.user_name;
		// A pick-up entry shows level as zero-filled 0 and "000" instead of the level computed
		// from exp. The same entry also gets a blank login time further down.
		if (data.is_picup)
		{
            m_userLv.text = "000";
            m_userLvDisplay.m_isZeroFilled = true;
            m_userLvDisplay.EnterNumbers(0);
        }
		else
		{
            m_userLv.text = GlobalData.GetUserLv(m_friendData.exp).ToString();
            m_userLvDisplay.m_isZeroFilled = false;
            m_userLvDisplay.EnterNumbers(GlobalData.GetUserLv(m_friendData.exp));
        }

        m_unitData = data.unit;
		// レベルマックス判定
		ushort lv = GlobalData.GetUnitLv(m_friendData.unit.exp);
		m_levelDisplay.EnterNumbers(lv);
		int lv_max = GlobalData.GetUnitLvMax(m_friendData.unit.limit_break_lv);
		// At or above the cap for the current limit break level, the max badge replaces the level
		// digits. For example, if GetUnitLvMax returns 80 and the unit is level 80, the badge
		// shows and the digits are hidden.
		if (lv >= lv_max)
		{
			m_levelMaxImage.gameObject.SetActive(true);
			m_levelDisplay.gameObject.SetActive(false);
		}
		else
		{
			m_levelMaxImage.gameObject.SetActive(false);
			m_levelDisplay.gameObject.SetActive(true);
		}

		// Ａワード表示
		m_userAWord.text = String.IsNullOrEmpty(m_friendData.a_word) ? String.Empty : m_friendData.a_word;
		// 階級画像の設定
		m_userDegree.sprite = GlobalData.GetDegreeImg((int)m_friendData.degree);
		m_userDegree.SetNativeSize();
		m_userDegree.gameObject.SetActive(m_userDegree.sprite != null);
		if (m_friendData.unit.limit_break_lv > 0)
		{
			m_limitBreakImage.enabled = true;
			// Limit break level 1 uses sprite 0, so m_limitBreakSprite needs one entry per level
			// above zero.
			m_limitBreakImage.sprite = m_limitBreakSprite[(int)(m_friendData.unit.limit_break_lv - 1)];
		}
		else
		{
			m_limitBreakImage.enabled = false;
		}

		m_unitName.text = m_friendData.unit.name;
		m_hp.text = GlobalData.GetUnitHp(m_friendData.unit, GlobalData.GetUnitLv(m_friendData.unit.exp)).ToString();
		m_atk.text = GlobalData.GetUnitAtk(m_friendData.unit, GlobalData.GetUnitLv(m_friendData.unit.exp)).ToString();
		m_def.text = GlobalData.GetUnitDef(m_friendData.unit, GlobalData.GetUnitLv(m_friendData.unit.exp)).ToString();

		UseRenderObj(true);

		// 参照画像の設定
		m_unitImg.sprite = GlobalData.GetUnitIconSprite(data.unit.card_id, data.unit.rare, data.unit.equip_pcostume_id);
		m_frameImg.sprite = GlobalData.GetUnitIconFrameSprite(data.unit.rare);
		m_weaponImg.sprite = GlobalData.GetUnitCardWeaponIconSprite(data.unit.weapon);

		// アイコン背景画像の設定
		byte bg_num = data.unit.rare;
		// Background sprites only go up to rarity 5. Rarity 6 reuses background 5 and gets the
		// extra frame object shown a few lines below.
		if (bg_num > 5)
		{
			bg_num = 5;
		}
		m_bg.sprite = GlobalData.GetUnitIconBgSprite(bg_num);

		m_unitImg.enabled = m_unitImg.sprite != null;
		m_frameImg.enabled = m_frameImg.sprite != null;
		m_weaponImg.enabled = m_weaponImg.sprite != null;
		m_bg.enabled = m_bg.sprite != null;

		m_frameHyperEvo.SetActive(data.unit.rare == 6);

		//=========================================
		// 最終ログインを表示するか
		//=========================================
		uint timeLog = m_friendData.login_log;
		if(data.is_picup)
		{
            // Pick-up entries show no last-login text.
            m_loginLog.text = string.Empty;
        }
		else if (timeLog < 60)
		{
			// 分
			m_loginLog.text = "最終ログイン:" + timeLog.ToString() + "分前";
		}
		else if ((timeLog /= 60) < 24)
		{
			// 時間
			m_loginLog.text = "最終ログイン:" + timeLog.ToString() + "時間前";
		}
		else if ((timeLog /= 24) < 30)
		{
			// 日
			m_loginLog.text = "最終ログイン:" + timeLog.ToString() + "日前";
		}
		else if ((timeLog /= 30) < 12)
		{
			// ヶ月
			m_loginLog.text = "最終ログイン:" + timeLog.ToString() + "か月前";
		}
		else
		{
			// 年
			timeLog /= 12;
			// login_log is in minutes, and each else-if divides timeLog in place before it
			// compares. For example, 1500 is not below 60; dividing by 60 gives 25, which is not
			// below 24; dividing by 24 gives 1, which is below 30, so the text reads 1 day. Months
			// count as 30 days and years as 12 months.
			m_loginLog.text = "最終ログイン:" + timeLog.ToString() + "年前";
		}

		// フレンド表示
		m_type.enabled = (m_friendData.connection == GlobalData.FRIEND_CONNECTION_TYPE.FRIEND
				|| m_friendData.connection == GlobalData.FRIEND_CONNECTION_TYPE.PIC_UP);
		// The type icon shows only for FRIEND and PIC_UP connections. FRIEND uses m_typeFriend,
		// and PIC_UP, like any other connection, gets m_typeFree.
		m_type.sprite = (m_friendData.connection == GlobalData.FRIEND_CONNECTION_TYPE.FRIEND) ? m_typeFriend : m_typeFree;
	}

	public void OnClick()
	{
		if (m_mng != null)
		{
			m_mng.SelectFriend(m_friendData);
		}
	}

	public void ClickUnitDataBtn()
	{
		if (m_mng != null)
		{
			m_mng.OpenFriendCharInfoDlg(m_friendData);
		}
	}

	public void SetActiveIcon(bool on)
	{
		if (on)
		{
			UseRenderObj(false);
		}
		else
		{
			EndUseRenderObj();
		}
	}

	private void UseRenderObj(bool inAnime)
	{
		// フレンド選択では非表示
	}

	private void EndUseRenderObj()
	{
		// Resetting to -1 after release means the second call, when OnDisable is followed by
		// OnDestroy, does nothing.
		if (m_renderObjNo != -1)
		{
			UnitIconRenderObjects.EndUseUnit(m_renderObjNo);
			m_renderObjNo = -1;
		}
	}
}
