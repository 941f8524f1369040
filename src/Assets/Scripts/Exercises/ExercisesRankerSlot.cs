/*
 * Fills one row of an exercise ranking list from a ranker record. SetData draws the rank either as
 * a signed relative number or as medal and digit sprites, rebuilds unit data from the record's
 * parallel arrays to compute a formation score, places a leader unit icon and draws the player
 * level as sprite digits. Init must run before SetData because the rank sprites come from the
 * ExercisesData it stores. GetRank and GetPlayerID read back the stored record and return 0 before
 * any record is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExercisesRankerSlot : MonoBehaviour
{
    public Text m_userName;
    public Text m_bpText;
    public Text m_formationScoreText;
    public GameObject m_unitIconParent;
    public GameObject m_unitIcon;
    public GameObject m_userLvParent;
    public Sprite[] m_userLvSprite;
    public GameObject m_userIndex;

    public Image m_rankBg;
    public Image m_rankImg;
    public Image m_rankImgWorst;
    public GameObject m_rank1DigitObj;
    public GameObject m_rank2DigitObj;
    public GameObject m_rank3DigitObj;
    public GameObject m_rank4DigitObj;

    /// <summary>
    /// Text used only for relative ranks; hidden by Init and shown by SetData when isClampedOrder
    /// is true.
    /// </summary>
    [SerializeField]
    private Text m_relativeRankLabel;

    /// <summary>
    /// Record last passed to SetData; null until then.
    /// </summary>
    public ExercisesData.ExercisesRankerData m_rankerData;
    public ExercisesData m_exercisesData;

    /// <summary>
    /// 初期化設定
    /// </summary>
    public void Init(ExercisesData data)
    {
        m_exercisesData = data;
        m_relativeRankLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// データを設定する
    /// </summary>
    public void SetData(ExercisesData.ExercisesRankerData data, bool isUser, bool isClampedOrder = false)
    {
        // Stored so GetRank and GetPlayerID can report this row later.
        m_rankerData = data;
        // Relative mode: order is a difference from the player's rank, shown as text with a sign.
        // Example: 3 shows +3, -2 shows -2 and 0 shows 0. All rank images are hidden and the
        // background at index 4 is used.
        if (isClampedOrder)
        {
            if (data.order > 0)
            {
                m_relativeRankLabel.text = "+" + data.order;
            }
            else
            { 
                m_relativeRankLabel.text = data.order.ToString();
            }
            m_relativeRankLabel.gameObject.SetActive(true);
            m_rankBg.sprite = m_exercisesData.m_rankBgSprite[4];
            m_rankImg.enabled = false;
            m_rank1DigitObj.SetActive(false);
            m_rank2DigitObj.SetActive(false);
            m_rank3DigitObj.SetActive(false);
            m_rank4DigitObj.SetActive(false);
            m_rankImgWorst.enabled = false;
        }
        else
        {
            // Absolute mode turns on at most one display by range: 1 to 3 use a medal sprite, 4 to
            // 9 one digit, 10 to 99 two, 100 to 999 three and 1000 to 9999 four. Orders of 0 or
            // below show none of these.
            m_rankImg.enabled = (data.order <= 3 && data.order > 0);
            m_rank1DigitObj.SetActive(data.order > 3 && data.order < 10);
            m_rank2DigitObj.SetActive(data.order >= 10 && data.order < 100);
            m_rank3DigitObj.SetActive(data.order >= 100 && data.order < 1000);
            m_rank4DigitObj.SetActive(data.order >= 1000 && data.order < 10000);
            // Digits come from m_rankNumSprite indexed by digit value, most significant digit in
            // child 0. Example: 347 gives 347 / 100 = 3, (347 % 100) / 10 = 4 and 347 % 10 = 7.
            if (m_rank1DigitObj.activeSelf)
            {
                m_rank1DigitObj.GetChild(0).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[data.order];
            }
            else if (m_rank2DigitObj.activeSelf)
            {
                m_rank2DigitObj.GetChild(0).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[data.order / 10];
                m_rank2DigitObj.GetChild(1).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[data.order % 10];

            }
            else if (m_rank3DigitObj.activeSelf)
            {
                m_rank3DigitObj.GetChild(0).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[data.order / 100];
                m_rank3DigitObj.GetChild(1).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[(data.order % 100) / 10];
                m_rank3DigitObj.GetChild(2).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[data.order % 10];
            }
            else if (m_rank4DigitObj.activeSelf)
            {
                m_rank4DigitObj.GetChild(0).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[data.order / 1000];
                m_rank4DigitObj.GetChild(1).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[(data.order % 1000) / 100];
                m_rank4DigitObj.GetChild(2).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[(data.order % 100) / 10];
                m_rank4DigitObj.GetChild(3).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[data.order % 10];
            }
            // The worst image covers ranks of 10000 or more and the value -1; other orders of zero
            // or below show no rank graphic.
            m_rankImgWorst.enabled = (data.order >= 10000 || data.order == -1 );

            // Background follows the same ranges: indices 0 to 2 for the top three, 3 for 4 to
            // 9999 and 4 for everything else, including relative-free orders of 0 or below.
            if (data.order == 1)
            {
                m_rankBg.sprite = m_exercisesData.m_rankBgSprite[0];
                m_rankImg.sprite = m_exercisesData.m_rankNumSpecialSprite[0];
            }
            else if (data.order == 2)
            {
                m_rankBg.sprite = m_exercisesData.m_rankBgSprite[1];
                m_rankImg.sprite = m_exercisesData.m_rankNumSpecialSprite[1];
            }
            else if (data.order == 3)
            {
                m_rankBg.sprite = m_exercisesData.m_rankBgSprite[2];
                m_rankImg.sprite = m_exercisesData.m_rankNumSpecialSprite[2];
            }
            else if (data.order < 10000 && data.order >= 4)
            {
                m_rankBg.sprite = m_exercisesData.m_rankBgSprite[3];
            }
            else
            {
                m_rankBg.sprite = m_exercisesData.m_rankBgSprite[4];
            }
        }
        m_userIndex.SetActive(isUser);

        m_userName.text = data.name;

        //UnitDataを作って、FormationScore算出に渡す。
        if (data.form_exp != null && data.form_exp.Length > 0)
        {
            // form_exp sets the unit count; every other per-unit array is read at the same index
            // and must be at least as long.
            GlobalData.UnitData[] unitList = new GlobalData.UnitData[data.form_exp.Length];
            for (int i = 0; i < unitList.Length; i++)
            {
                unitList[i] = new GlobalData.UnitData
                {
                    name = data.unit_name[i],
                    pcard_id = data.pcard_id[i],
                    base_hp = data.form_hp[i],
                    base_atk = data.form_atk[i],
                    aks = data.form_spd[i],
                    base_def = data.form_def[i],
                    exp = data.form_exp[i],
                    rare = data.form_rare[i],
                    skill_lv0 = data.form_skill_0[i],
                    skill_lv_sp = data.form_skill_sp[i],
                    pitem_id0 = data.pitem_id0[i],
                    pitem_id1 = data.pitem_id1[i],
                    pitem_id2 = data.pitem_id2[i],
                    pitem_id3 = data.pitem_id3[i],
                    grow_id = data.form_grow[i]
                };
            }
            // The score is computed from these rebuilt units; a missing or empty formation shows 0
            // instead.
            m_formationScoreText.text = FormationScore.GetFormationScore(unitList).ToString();
        }
        else
        {
            m_formationScoreText.text = "0";
        }

        m_bpText.text = data.bp.ToString();
        m_unitIconParent.DestroyChildObject();
        if (data.unit != null)
        {
            var unitIcon = Instantiate(m_unitIcon, m_unitIconParent.transform, false).GetComponent<UnitIcon>();
            unitIcon.Init();
            unitIcon.SetData(
                data.unit,                  // 解析したUnitDataを渡す
                UnitIcon.INFO_TYPE.NORMAL,  // 表示タイプ
                false,                      // プレゼントBOXのアイコンかどうか
                false,                      // 編成画面のアイコンかどうか
                false);                     // 選択で枠を表示するかどうか

            // サイズが下のLvの表示を邪魔しているのでオフにする
            unitIcon.gameObject.FindGameObject("LockIcon").SetActive(false);
        }

        // The level is drawn with child i holding the 10^i digit, ones in child 0. Each child is
        // hidden first and shown only when the level reaches 10^i, so leading zeros never appear.
        // Example: level 47 shows 7 in child 0 and 4 in child 1, and child 2 stays hidden because
        // 47 < 100.
        var Lv = GlobalData.GetUserLv(data.exp);
        for (int i = 0; i < m_userLvParent.transform.childCount; i++)
        {
            m_userLvParent.GetChild(i).SetActive(false);
            if (Lv >= Math.Pow(10, i))
            {
                m_userLvParent.GetChild(i).SetActive(true);
                // Remainder by 10^(i+1) then division by 10^i isolates one digit: for i = 1, 47 %
                // 100 = 47 and 47 / 10 = 4.
                var digit = (uint)(Lv % Math.Pow(10, i + 1));
                digit = (uint)(digit / (uint)Math.Pow(10, i));
                m_userLvParent.GetChild(i).GetComponent<Image>().sprite = m_userLvSprite[digit];
            }
        }
    }

    /// <summary>
    /// 自身の順位を返す
    /// </summary>
    public int GetRank()
    {
        // Returns 0 before any SetData call; in relative mode this is the relative value the
        // caller stored, not the absolute rank.
        if (m_rankerData == null)
        {
            return 0;
        }

        return m_rankerData.order;
    }

    /// <summary>
    /// 自身のプレイヤーIDを返す
    /// </summary>
    public ulong GetPlayerID()
    {
        // Also returns 0 before SetData.
        if (m_rankerData == null)
        {
            return 0;
        }

        return m_rankerData.id;
    }
}
