/*
 * Fills one reward slot on the exercises reward screen in one of three modes: a cumulative BP
 * threshold, a weekly BP threshold, or a ranker range. Init must run first, because the BP modes
 * read the rank class from m_exercisesData and ranker mode takes its background and digit sprites
 * from it. Each mode writes two item panels, m_itemObj0 and m_itemObj1, through fixed child
 * indices: 0 icon, 2 number display, 3 and 4 status markers, 5 name, 6 count text, 7 description.
 * The click handlers copy a panel's icon and texts into the shared item detail object and show it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ExecisesRewardSlot : MonoBehaviour {

    /// <summary>
    /// The coin and cube names and descriptions are fixed texts used by both BP modes. Ranker mode
    /// takes its item names from GetItemData or from the ticket fields instead.
    /// </summary>
    private const string ITEM_COIN_NAME = "萌えコイン（無償）";
    private const string ITEM_COIN_DESC = "各アイテムの購入やガチャを引く時に使用します。";

    private const string ITEM_CUBE_NAME = "コアキューブ";
    private const string ITEM_CUBE_DESC = "ユニットの進化素材。";

    public GameObject m_ItemDetailObj;

    /// <summary>
    /// Item id used for the second panel's icon in both BP modes.
    /// </summary>
    public const int CORE_CUBE_ID = 6;

    /// <summary>
    /// One background per mode, swapped onto this object's own Image by the matching Set method.
    /// </summary>
    public Sprite m_slotBgTotalBP;
    public Sprite m_slotBgWeeklyBP;
    public Sprite m_slotBgRanker;

    public Image m_classImg;
    public GameObject m_rankObj;

    public Image m_rankBg;
    public Image m_rankImg;

    /// <summary>
    /// Shown only in ranker mode for ranks 4 and below, where the range is drawn digit by digit
    /// under m_rankStartObj and m_rankEndObj.
    /// </summary>
    public GameObject m_rankMultiObj;
    public GameObject m_rankStartObj;
    public GameObject m_rankEndObj;

    public ExercisesData.TotalBPRewardData m_totalBPRewardData;
    public ExercisesData.WeeklyBPRewardData m_weeklyBPRewardData;
    public ExercisesData.RankerRewardData m_rankerBPRewardData;

    public GameObject m_itemObj0;
    public GameObject m_itemObj1;

    public Text m_bpText;

    public UnityEngine.Sprite[] m_classSprite;

    public ExercisesData m_exercisesData;

    //パッドチケット
    public Sprite m_icon_ticket_gacha_r;
    public Sprite m_icon_ticket_gacha_sr;
    public Sprite m_icon_ticket_gacha_ssr;

    /// <summary>
    /// These names, the descriptions below and the ticket sprites above fill a ranker panel when
    /// GetItemData returns item_id 0 for item id 1, 2 or 3, one tier per id.
    /// </summary>
    public string m_name_ticket_gacha_r;
    public string m_name_ticket_gacha_sr;
    public string m_name_ticket_gacha_ssr;

    public string m_data_ticket_gacha_r;
    public string m_data_ticket_gacha_sr;
    public string m_data_ticket_gacha_ssr;

    /// <summary>
    /// Returns this so the call can be chained onto creation. It must come before any of the Set
    /// methods.
    /// </summary>
    public ExecisesRewardSlot Init(ExercisesData data, GameObject itemDetailObject)
    {
        m_exercisesData = data;
        m_ItemDetailObj = itemDetailObject;
        return this;
    }

    /// <summary>
    /// Every reward count goes through here, always passing true as the second argument of
    /// EnterNumbers.
    /// </summary>
    private void SetNumbers(DisplayNumbers2D num, ulong value)
    {
        num.EnterNumbers(value, true);
    }

    public void SetTotalBPData(ExercisesData.TotalBPRewardData slotData, ExercisesData.ExercisesDataGroup userData)
    {
        m_rankObj.SetActive(false);

        GetComponent<Image>().sprite = m_slotBgTotalBP;
        m_classImg.enabled = true;
        // The rank ID is treated as 1-based: ID 1 selects m_classSprite[0].
        m_classImg.sprite = m_classSprite[m_exercisesData.GetExercisesRankID(slotData.bp)-1];
        m_itemObj0.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetMoneyIconSprite(false);
        SetNumbers(m_itemObj0.GetChild(2).GetComponent<DisplayNumbers2D>(), slotData.money);
        m_itemObj0.GetChild(5).GetComponent<Text>().text = ITEM_COIN_NAME;
        m_itemObj0.GetChild(6).GetComponent<Text>().text = slotData.money.ToString();
        m_itemObj0.GetChild(7).GetComponent<Text>().text = ITEM_COIN_DESC;

        // Both status markers on the coin panel follow only whether the best BP, bp_max, has
        // reached this slot's threshold.
        bool isInReceived = (userData.bp_max >= slotData.bp) ? true : false;

        m_itemObj0.GetChild(3).gameObject.SetActive(isInReceived);
        m_itemObj0.GetChild(4).gameObject.SetActive(isInReceived);

        m_itemObj1.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(CORE_CUBE_ID, false);
        SetNumbers(m_itemObj1.GetChild(2).GetComponent<DisplayNumbers2D>(), slotData.core);
        m_itemObj1.GetChild(5).GetComponent<Text>().text = ITEM_CUBE_NAME;
        m_itemObj1.GetChild(6).GetComponent<Text>().text = slotData.core.ToString();
        m_itemObj1.GetChild(7).GetComponent<Text>().text = ITEM_CUBE_DESC;

        // Example with slot bp 500, bp 600, bp_max_prev_week 700 and bp_max_after_reset 400:
        // received_fix is true, fall_fix is false, border is true and touch is false, so virtual
        // is true and both markers 3 and 4 show. With bp_max_after_reset 500, touch becomes true,
        // so virtual is false and only marker 3 shows. Marker 4 can show only when marker 3 does,
        // because virtual requires received_fix.
        if (isInReceived)
        {
            bool is_received_fix = (userData.bp >= slotData.bp) ? true : false;

            bool is_fall_fix = (userData.bp_max_prev_week < slotData.bp) ? true : false;
            bool is_border = (slotData.bp >= userData.bp_max_after_reset) ? true : false;
            bool is_touch_border = (slotData.bp == userData.bp_max_after_reset) ? true : false;
            bool is_virtual_received = (is_border && is_received_fix && (is_fall_fix == false) && (is_touch_border == false)) ? true : false;

            bool is_received = ((is_virtual_received != false) || (is_received_fix != false) != false) ? true : false;

            m_itemObj1.GetChild(3).gameObject.SetActive(is_received);
            m_itemObj1.GetChild(4).gameObject.SetActive(is_virtual_received);
        }
        else
        {
            //項目非表示で未受取にする
            m_itemObj1.GetChild(3).gameObject.SetActive(true);
            m_itemObj1.GetChild(4).gameObject.SetActive(false);
        }

        m_bpText.text = slotData.bp.ToString();
    }

    /// <summary>
    /// Ranks 1 to 3 use their own background and a single special number sprite. Every other rank
    /// hides that image and draws a start-to-border range from digit sprites.
    /// </summary>
    public void SetRankRewardData(ExercisesData.RankerRewardData data)
    {
        m_rankObj.SetActive(true);

        GetComponent<Image>().sprite = m_slotBgRanker;
        m_classImg.enabled = false;


        if (data.rank == 1)
        {
            m_rankBg.sprite = m_exercisesData.m_rankBgSprite[0];
            m_rankImg.enabled = true;
            m_rankMultiObj.SetActive(false);
            m_rankImg.sprite = m_exercisesData.m_rankNumSpecialSprite[0];
        }
        else if (data.rank == 2)
        {
            m_rankBg.sprite = m_exercisesData.m_rankBgSprite[1];
            m_rankImg.enabled = true;
            m_rankMultiObj.SetActive(false);
            m_rankImg.sprite = m_exercisesData.m_rankNumSpecialSprite[1];
        }
        else if (data.rank == 3)
        {
            m_rankBg.sprite = m_exercisesData.m_rankBgSprite[2];
            m_rankImg.enabled = true;
            m_rankMultiObj.SetActive(false);
            m_rankImg.sprite = m_exercisesData.m_rankNumSpecialSprite[2];
        }
        else
        {
            m_rankBg.sprite = m_exercisesData.m_rankBgSprite[3];
            m_rankImg.enabled = false;

            m_rankMultiObj.SetActive(true);
            for (int i = 0; i < m_rankStartObj.transform.childCount; i++)
            {
                m_rankStartObj.GetChild(i).SetActive(false);

                // Child i holds the 10^i digit, so child 0 is the units. For rank 125: child 0
                // gets 125 % 10 = 5, child 1 gets 125 % 100 = 25 divided by 10 = 2, child 2 gets
                // 1, and child 3 stays hidden because 125 < 1000. The child count caps how many
                // digits can appear.
                if (data.rank >= System.Math.Pow(10, i))
                {
                    m_rankStartObj.GetChild(i).SetActive(true);
                    uint num = (uint)(data.rank % System.Math.Pow(10, i + 1));
                    num /= (uint)(System.Math.Pow(10, i));

                    m_rankStartObj.GetChild(i).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[num];
                }
            }

            // Same digit layout for rank_border, the end of the range.
            for (int i = 0; i < m_rankEndObj.transform.childCount; i++)
            {
                m_rankEndObj.GetChild(i).SetActive(false);

                if (data.rank_border >= System.Math.Pow(10, i))
                {
                    m_rankEndObj.GetChild(i).SetActive(true);
                    uint num = (uint)(data.rank_border % System.Math.Pow(10, i + 1));
                    num /= (uint)(System.Math.Pow(10, i));

                    m_rankEndObj.GetChild(i).GetComponent<Image>().sprite = m_exercisesData.m_rankNumSprite[num];
                }
            }
        }
        // 報酬を設定する
        SetNumbers(m_itemObj0.GetChild(2).GetComponent<DisplayNumbers2D>(), data.item_num0);
        // The count is written both to the number display and to the text child that the detail
        // popup reads back.
        m_itemObj0.GetChild(6).GetComponent<Text>().text = data.item_num0.ToString();

        GlobalData.ItemData itemData0 = GlobalData.GetItemData(data.item_id0);


        // An item_id of 0 from GetItemData is taken as no catalog entry. In that case ids 1, 2 and
        // 3 pick a ticket tier. Any other id leaves the icon, name and description as they already
        // were.
        if (itemData0.item_id != 0)
        {
            m_itemObj0.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(data.item_id0, false);
            m_itemObj0.GetChild(5).GetComponent<Text>().text = itemData0.name;
            m_itemObj0.GetChild(7).GetComponent<Text>().text = itemData0.data;
        }
        else{
            switch (data.item_id0)
            {
                case(1):
                    m_itemObj0.GetChild(0).GetComponent<Image>().sprite = m_icon_ticket_gacha_r;
                    m_itemObj0.GetChild(5).GetComponent<Text>().text = m_name_ticket_gacha_r;
                    m_itemObj0.GetChild(7).GetComponent<Text>().text = m_data_ticket_gacha_r;
                break;

                case (2):
                    m_itemObj0.GetChild(0).GetComponent<Image>().sprite = m_icon_ticket_gacha_sr;
                    m_itemObj0.GetChild(5).GetComponent<Text>().text = m_name_ticket_gacha_sr;
                    m_itemObj0.GetChild(7).GetComponent<Text>().text = m_data_ticket_gacha_sr;
                    break;

                case (3):
                    m_itemObj0.GetChild(0).GetComponent<Image>().sprite = m_icon_ticket_gacha_ssr;
                    m_itemObj0.GetChild(5).GetComponent<Text>().text = m_name_ticket_gacha_ssr;
                    m_itemObj0.GetChild(7).GetComponent<Text>().text = m_data_ticket_gacha_ssr;
                    break;
               }
        }

        // In ranker mode both status markers are hidden on both panels, so no received state is
        // shown.
        m_itemObj0.GetChild(3).gameObject.SetActive(false);
        m_itemObj0.GetChild(4).gameObject.SetActive(false);

        SetNumbers(m_itemObj1.GetChild(2).GetComponent<DisplayNumbers2D>(), data.item_num1);
        m_itemObj1.GetChild(6).GetComponent<Text>().text = data.item_num1.ToString();

        GlobalData.ItemData itemData1 = GlobalData.GetItemData(data.item_id1);
        if (itemData1.item_id != 0)
        {
            m_itemObj1.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(data.item_id1, false);
            m_itemObj1.GetChild(5).GetComponent<Text>().text = itemData1.name;
            m_itemObj1.GetChild(7).GetComponent<Text>().text = itemData1.data;
        }
        else
        {
            switch (data.item_id1)
            {
                case (1):
                    m_itemObj1.GetChild(0).GetComponent<Image>().sprite = m_icon_ticket_gacha_r;
                    m_itemObj1.GetChild(5).GetComponent<Text>().text = m_name_ticket_gacha_r;
                    m_itemObj1.GetChild(7).GetComponent<Text>().text = m_data_ticket_gacha_r;
                    break;
                case (2):
                    m_itemObj1.GetChild(0).GetComponent<Image>().sprite = m_icon_ticket_gacha_sr;
                    m_itemObj1.GetChild(5).GetComponent<Text>().text = m_name_ticket_gacha_sr;
                    m_itemObj1.GetChild(7).GetComponent<Text>().text = m_data_ticket_gacha_sr;
                    break;
                case (3):
                    m_itemObj1.GetChild(0).GetComponent<Image>().sprite = m_icon_ticket_gacha_ssr;
                    m_itemObj1.GetChild(5).GetComponent<Text>().text = m_name_ticket_gacha_ssr;
                    m_itemObj1.GetChild(7).GetComponent<Text>().text = m_data_ticket_gacha_ssr;
                    break;
            }
        }

        m_itemObj1.GetChild(3).gameObject.SetActive(false);
        m_itemObj1.GetChild(4).gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the same coin and cube layout as SetTotalBPData, but with no received state: all four
    /// markers are hidden.
    /// </summary>
    public void SetWeeklyBPRewardData(ExercisesData.WeeklyBPRewardData data)
    {
        m_rankObj.SetActive(false);

        GetComponent<Image>().sprite = m_slotBgWeeklyBP;
        m_classImg.enabled = true;
        // Same 1-based rank ID to sprite index mapping as in the cumulative mode.
        m_classImg.sprite = m_classSprite[m_exercisesData.GetExercisesRankID(data.bp) - 1];
        m_itemObj0.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetMoneyIconSprite(false);
        SetNumbers(m_itemObj0.GetChild(2).GetComponent<DisplayNumbers2D>(), data.money);
        m_itemObj0.GetChild(5).GetComponent<Text>().text = ITEM_COIN_NAME;
        m_itemObj0.GetChild(6).GetComponent<Text>().text = data.money.ToString();
        m_itemObj0.GetChild(7).GetComponent<Text>().text = ITEM_COIN_DESC;

        m_itemObj0.GetChild(3).gameObject.SetActive(false);
        m_itemObj0.GetChild(4).gameObject.SetActive(false);

        m_itemObj1.GetChild(0).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(CORE_CUBE_ID, false);
        SetNumbers(m_itemObj1.GetChild(2).GetComponent<DisplayNumbers2D>(), data.core);
        m_itemObj1.GetChild(5).GetComponent<Text>().text = ITEM_CUBE_NAME;
        m_itemObj1.GetChild(6).GetComponent<Text>().text = data.core.ToString();
        m_itemObj1.GetChild(7).GetComponent<Text>().text = ITEM_CUBE_DESC;

        m_itemObj1.GetChild(3).gameObject.SetActive(false);
        m_itemObj1.GetChild(4).gameObject.SetActive(false);

        m_bpText.text = data.bp.ToString();
    }

    /// <summary>
    /// Reads back the texts that the last Set method wrote into panel 0, so the popup reflects
    /// whichever mode most recently filled this slot.
    /// </summary>
    public void ClickRewardItem1()
    {
        m_ItemDetailObj.GetComponent<ExercisesItemDetail>().m_itemIcon.sprite = m_itemObj0.FindGameObject("Icon").GetComponent<Image>().sprite;
        m_ItemDetailObj.GetComponent<ExercisesItemDetail>().m_itemNameText.text = m_itemObj0.FindGameObject("Name").GetComponent<Text>().text;
        m_ItemDetailObj.GetComponent<ExercisesItemDetail>().m_itemNumText.text = m_itemObj0.FindGameObject("Number").GetComponent<Text>().text;
        m_ItemDetailObj.GetComponent<ExercisesItemDetail>().m_itemDataText.text = m_itemObj0.FindGameObject("Description").GetComponent<Text>().text;

        m_ItemDetailObj.SetActive(true);
    }

    /// <summary>
    /// Same as ClickRewardItem1, but for panel 1.
    /// </summary>
    public void ClickRewardItem2()
    {
        m_ItemDetailObj.GetComponent<ExercisesItemDetail>().m_itemIcon.sprite = m_itemObj1.FindGameObject("Icon").GetComponent<Image>().sprite;
        m_ItemDetailObj.GetComponent<ExercisesItemDetail>().m_itemNameText.text = m_itemObj1.FindGameObject("Name").GetComponent<Text>().text;
        m_ItemDetailObj.GetComponent<ExercisesItemDetail>().m_itemNumText.text = m_itemObj1.FindGameObject("Number").GetComponent<Text>().text;
        m_ItemDetailObj.GetComponent<ExercisesItemDetail>().m_itemDataText.text = m_itemObj1.FindGameObject("Description").GetComponent<Text>().text;

        m_ItemDetailObj.SetActive(true);
    }
}
