/*
 * Drives the active-skill awakening panel of the remodel screen for the unit held in
 * m_unitMng.m_selectUnit. Init builds two columns of ten level slots, one on the panel and one in
 * the result dialog, and resets the labels. SetData then fills the slots, the level numbers and
 * the required materials from GlobalData, and records in m_haveItem whether every material is
 * owned in the needed amount. OpenConfirmationDlg uses that flag to choose between the
 * confirmation dialog and the shortage dialog. SkillLvUp writes the result text from the
 * pre-upgrade level before handing off to RemodelMain. UnitUpdate then reloads the unit, refreshes
 * the panel and plays the Spine intro, which the Complete handler turns into a loop.
 */
using Battle;
using Battle.Script.Skills;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class RemodelSkillMng : MonoBehaviour
{
    public RemodelMain m_main;
    public RemodelUnitMng m_unitMng;

    public Button m_SkillBtn;
    public GameObject m_skillObj;

    public GameObject m_materialItemParent;
    public Sprite m_materialNonSelSprite;

    public Text m_skillBeforeName;

    public GameObject m_skillSlotPrefab;
    public GameObject m_skillSlotParent;

    public DisplayNumbers2D m_prevSkillLv;
    public DisplayNumbers2D m_nextSkillLv;

    public GameObject m_dlg;

    public GameObject m_dlgSkillSlotParent;
    public Text m_dlgSkillText;
    public Text m_dlgText;

    public GameObject m_confirmationDlg;

    public GameObject m_blueBackParent;

    public GameObject m_animationObj;
    public SkeletonGraphic m_spineAnim1;
    private Spine.AnimationState m_spineState1;

    /// <summary>
    /// Spine animation names: the first plays once from StartAnime, and the second loops after the
    /// first completes.
    /// </summary>
    private const string SPAIN_ANIME_NAME1 = "in";
    private const string SPAIN_ANIME_NAME2 = "roop";

    /// <summary>
    /// Slot i sits at x 26, y -180*i, so slot 3 is at y -540; the parent is scrolled in steps of
    /// 180 to bring a given level to the top.
    /// </summary>
    private const int m_skillSlotX = 26;
    private const int m_skillSlotYInterval = -180;

    /// <summary>
    /// Pieces of the result message, joined around the old and new one-based level numbers in
    /// ResulDlgUpdate.
    /// </summary>
    private const string m_resultString1 = "アクティブスキルがLv.";
    private const string m_resultString2 = "からLV.";
    private const string m_resultString3 = "に覚醒しました。";

    /// <summary>
    /// Set by SetData and true only when a level table was found and every shown material is owned
    /// in at least the required amount; OpenConfirmationDlg reads it.
    /// </summary>
    bool m_haveItem = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Puts the panel back into an empty state, and on its first run binds the Spine Complete
    /// handler.
    /// </summary>
    public void Init()
    {
        m_haveItem = false;
        m_SkillBtn.interactable = false;

        //skillSlotクリア
        for (int i = 0; i < m_skillSlotParent.transform.childCount; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
            // while these loops run.
            Destroy(m_skillSlotParent.GetChild(i));
        }
        for (int i = 0; i < m_dlgSkillSlotParent.transform.childCount; i++)
        {
            Destroy(m_dlgSkillSlotParent.GetChild(i));
        }

        //skillSlot表示
        for (int i = 0; i < 10; i++)
        {
            // Ten slots, one per skill level, stacked downward at 180-unit steps; the dialog
            // column below uses the same layout.
            GameObject skillSlot = Instantiate(m_skillSlotPrefab);
            skillSlot.SetParent(m_skillSlotParent, false);

            Vector2 pos = new Vector2(m_skillSlotX, m_skillSlotYInterval * i);
            skillSlot.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        //skillSlot（ダイアログ用）表示
        for (int i = 0; i < 10; i++)
        {
            GameObject skillSlot = Instantiate(m_skillSlotPrefab);
            skillSlot.SetParent(m_dlgSkillSlotParent, false);

            Vector2 pos = new Vector2(m_skillSlotX, m_skillSlotYInterval * i);
            skillSlot.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        m_skillBeforeName.text = "スキル名";
        m_prevSkillLv.EnterNumbers(0, false);
        m_nextSkillLv.gameObject.SetActive(true);
        m_nextSkillLv.EnterNumbers(0, false);

        // Scrolls the slot column back to y 0 and keeps its x.
        Vector2 parentPos = Vector2.zero;
        parentPos.x = m_skillSlotParent.GetComponent<RectTransform>().anchoredPosition.x;
        m_skillSlotParent.GetComponent<RectTransform>().anchoredPosition = parentPos;

        for (int i = 0; i < m_materialItemParent.transform.childCount; i++)
        {
            // Children 1 and 2 of each material entry hold number displays; both go back to 0 and
            // white.
            m_materialItemParent.GetChild(i).GetComponent<Image>().sprite = m_materialNonSelSprite;
            m_materialItemParent.GetChild(i).GetChild(1).GetComponent<DisplayNumbers2D>().EnterNumbers(0, false);
            m_materialItemParent.GetChild(i).GetChild(1).GetComponent<DisplayNumbers2D>().ChangeColor(Color.white);
            m_materialItemParent.GetChild(i).GetChild(2).GetComponent<DisplayNumbers2D>().EnterNumbers(0, false);
            m_materialItemParent.GetChild(i).GetChild(2).GetComponent<DisplayNumbers2D>().ChangeColor(Color.white);
        }

        // The null check makes the Complete subscription happen once, so calling Init again does
        // not add a second handler.
        if (m_spineState1 == null)
        {
            m_spineState1 = m_spineAnim1.AnimationState;
            m_spineState1.Complete += ChangeAnime;
        }
    }

    /// <summary>
    /// Fills the panel from the unit's skill_id0 and its zero-based skill_lv0. If the skill lookup
    /// fails or its id is not positive, nothing changes except that the button stays disabled.
    /// </summary>
    public void SetData()
    {
        m_SkillBtn.interactable = false;
        //必要素材の取得
        ActiveSkillData skillData = GlobalData.GetSkillData(m_unitMng.m_selectUnit.skill_id0);
        if (skillData != null && skillData.skill_id > 0)
        {
            m_skillBeforeName.text = skillData.skill_name;

            //説明テキスト
            for (int i = 0; i < m_skillSlotParent.transform.childCount; i++)
            {
                GameObject w = m_skillSlotParent.GetChild(i);
                w.GetChild(0).GetComponent<Text>().text = GlobalData.GetSkillWording(m_unitMng.m_selectUnit.skill_id0, (ushort)i);
                w.GetChild(1).GetComponent<Text>().text = (i + 1).ToString();
                // Child 2 shows on slots above the current level and child 3 only on the current
                // one. With skill_lv0 2, slot 2 (labelled 3) is current and slots 3 to 9 show
                // child 2.
                w.GetChild(2).SetActive(i > m_unitMng.m_selectUnit.skill_lv0);
                w.GetChild(3).SetActive(i == m_unitMng.m_selectUnit.skill_lv0);
                w.GetChild(4).SetActive(false);
            }

            //説明位置
            Vector2 pos = m_skillSlotParent.GetComponent<RectTransform>().anchoredPosition;
            // Scrolls so the current level's slot sits at the top: skill_lv0 4 gives y 720. From
            // index 9 on, the scroll stays at 1620, the last slot.
            if (m_unitMng.m_selectUnit.skill_lv0 < 9)
            {
                pos.y = Mathf.Abs(m_unitMng.m_selectUnit.skill_lv0 * m_skillSlotYInterval);
            }
            else
            {
                pos.y = Mathf.Abs(9 * m_skillSlotYInterval);
            }
            m_skillSlotParent.GetComponent<RectTransform>().anchoredPosition = pos;

            //覚醒回数
            m_prevSkillLv.EnterNumbers((ulong)(m_unitMng.m_selectUnit.skill_lv0 + 1), false);
            // Levels are stored from 0 and shown from 1: skill_lv0 0 shows Lv.1 with Lv.2 as next.
            // At index 9 the next number is hidden.
            if (m_unitMng.m_selectUnit.skill_lv0 < 9)
            {
                m_nextSkillLv.gameObject.SetActive(true);
                m_nextSkillLv.EnterNumbers((ulong)(m_unitMng.m_selectUnit.skill_lv0 + 2), false);
            }
            else
            {
                m_nextSkillLv.gameObject.SetActive(false);
            }

            //必要素材
            GlobalData.SkillLvTable skillLvTable = GlobalData.GetSkillLvTable((ushort)(m_unitMng.m_selectUnit.skill_lv0 + 1));
            // The table is looked up by the one-based level being left, so skill_lv0 2 reads entry
            // 3. Only in this branch is the skill button enabled, and only for skill_lv0 up to 8.
            // A material shortage does not disable the button; OpenConfirmationDlg handles it
            // instead.
            if (skillLvTable != null)
            {
                //必要素材
                m_haveItem = true;
                for (int i = 0; i < m_materialItemParent.transform.childCount; i++)
                {
                    // Only as many entries as the table has item ids are shown; the rest are
                    // hidden and skipped.
                    m_materialItemParent.GetChild(i).SetActive(skillLvTable.item_id.Length > i);

                    if (m_materialItemParent.GetChild(i).activeSelf)
                    {
                        m_materialItemParent.GetChild(i).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(skillLvTable.item_id[i], true);
                        m_materialItemParent.GetChild(i).GetChild(1).GetComponent<DisplayNumbers2D>().EnterNumbers(skillLvTable.item_num[i], false);
                        GlobalData.ItemData itemData = GlobalData.GetItemData(skillLvTable.item_id[i]);
                        // A missing item counts as 0 owned. Any short material, for example 5
                        // needed and 3 owned, turns its required number red and clears m_haveItem.
                        m_materialItemParent.GetChild(i).GetChild(2).GetComponent<DisplayNumbers2D>().EnterNumbers(itemData != null ? itemData.num : 0, false);
                        //所持数チェック
                        if (itemData != null && itemData.num >= skillLvTable.item_num[i])
                        {
                            m_materialItemParent.GetChild(i).GetChild(1).GetComponent<DisplayNumbers2D>().ChangeColor(Color.white);
                        }
                        else
                        {
                            m_haveItem = false;
                            m_materialItemParent.GetChild(i).GetChild(1).GetComponent<DisplayNumbers2D>().ChangeColor(Color.red);
                        }
                    }
                }

                //ボタンon/off
                m_SkillBtn.interactable = (m_unitMng.m_selectUnit.skill_lv0 + 1 < 10);

                //確認ダイアログ
                for (int i = 0; i < m_blueBackParent.transform.childCount && i < skillLvTable.item_id.Length; i++)
                {
                    // Confirmation rows stop at whichever is shorter, the row count or the item
                    // list. Each row shows owned and owned minus required: 7 owned and 5 needed
                    // gives 7 and 2. A missing icon falls back to the empty-material sprite.
                    m_blueBackParent.GetChild(i).GetChild(0).GetComponent<Image>().sprite = GlobalData.GetItemIconSprite(skillLvTable.item_id[i], true);
                    if (m_blueBackParent.GetChild(i).GetChild(0).GetComponent<Image>().sprite == null)
                    {
                        m_blueBackParent.GetChild(i).GetChild(0).GetComponent<Image>().sprite = m_materialNonSelSprite;
                    }
                    GlobalData.ItemData itemData = GlobalData.GetItemData(skillLvTable.item_id[i]);
                    m_blueBackParent.GetChild(i).GetChild(1).GetComponent<Text>().text = itemData.num.ToString();
                    m_blueBackParent.GetChild(i).GetChild(2).GetComponent<Text>().text = (itemData.num - skillLvTable.item_num[i]).ToString();
                }
            }
            else
            {
                // With no table for this level, every material entry is reset to the empty sprite
                // and zero counts.
                for (int i = 0; i < m_materialItemParent.transform.childCount; i++)
                {
                    m_materialItemParent.GetChild(i).GetComponent<Image>().sprite = m_materialNonSelSprite;
                    m_materialItemParent.GetChild(i).GetChild(1).GetComponent<DisplayNumbers2D>().EnterNumbers(0, false);
                    m_materialItemParent.GetChild(i).GetChild(1).GetComponent<DisplayNumbers2D>().ChangeColor(Color.white);
                    m_materialItemParent.GetChild(i).GetChild(2).GetComponent<DisplayNumbers2D>().EnterNumbers(0, false);
                }
            }
        }
    }

    /// <summary>
    /// Relies on m_haveItem from the latest SetData call.
    /// </summary>
    public void OpenConfirmationDlg()
    {
        if (m_haveItem)
        {
            m_confirmationDlg.SetActive(true);
        }
        else
        {
            m_main.DisplayShortnessItemDlg(true);
        }
    }

    public void SkillLvUp()
    {
        // ResulDlgUpdate must run first, because it builds the message from skill_lv0 while that
        // value still holds the old level.
        ResulDlgUpdate();
        m_unitMng.m_remodelMain.SkillLvUp(m_unitMng.m_selectUnit.pcard_id);
    }

    /// <summary>
    /// Reloads the selected unit from GlobalData by pcard_id so that SetData sees the new level. It
    /// then opens the result dialog and starts the animation.
    /// </summary>
    public void UnitUpdate()
    {
        GlobalData.UnitData unit = GlobalData.GetUnitData(m_unitMng.m_selectUnit.pcard_id);
        m_unitMng.m_selectUnit = unit;

        SetData();

        m_dlg.SetActive(true);

        //アニメ再生
        StartAnime();
    }

    public void StartAnime()
    {
        m_animationObj.SetActive(true);
        //SEはアニメの動画音
        m_spineState1.SetAnimation(0, SPAIN_ANIME_NAME1, false);
    }

    /// <summary>
    /// Complete handler bound in Init: when the track finishes, track 0 is switched to the looping
    /// animation.
    /// </summary>
    void ChangeAnime(Spine.TrackEntry trackIndex)
    {
        m_spineState1.SetAnimation(0, SPAIN_ANIME_NAME2, true);
    }
    public void EndAnime()
    {
        m_animationObj.SetActive(false);
    }

    /// <summary>
    /// Fills the result dialog for a one-level step from the current skill_lv0. With skill_lv0 2
    /// the text reads Lv.3 to Lv.4, and slot 3 (labelled 4) shows children 3 and 4 to mark the new
    /// level.
    /// </summary>
    void ResulDlgUpdate()
    {
        ActiveSkillData skillData = GlobalData.GetSkillData(m_unitMng.m_selectUnit.skill_id0);
        m_dlgSkillText.text = skillData.skill_name;
        m_dlgText.text = m_resultString1 + (m_unitMng.m_selectUnit.skill_lv0 + 1).ToString() + m_resultString2 + (m_unitMng.m_selectUnit.skill_lv0 + 2).ToString() + m_resultString3;

        //説明テキスト
        for (int i = 0; i < m_dlgSkillSlotParent.transform.childCount; i++)
        {
            GameObject w = m_dlgSkillSlotParent.GetChild(i);
            w.GetChild(0).GetComponent<Text>().text = GlobalData.GetSkillWording(m_unitMng.m_selectUnit.skill_id0, (ushort)i);
            w.GetChild(1).GetComponent<Text>().text = (i + 1).ToString();
            w.GetChild(2).SetActive(i > m_unitMng.m_selectUnit.skill_lv0 + 1);
            w.GetChild(3).SetActive(i == m_unitMng.m_selectUnit.skill_lv0 + 1);
            w.GetChild(4).SetActive(i == m_unitMng.m_selectUnit.skill_lv0 + 1);
        }

        //説明位置
        Vector2 pos = m_dlgSkillSlotParent.GetComponent<RectTransform>().anchoredPosition;
        // Scrolls by the old level at 180 per level: skill_lv0 2 gives y 360, which puts the old
        // slot at the top and the new one directly below it.
        pos.y = Mathf.Abs(m_unitMng.m_selectUnit.skill_lv0 * m_skillSlotYInterval);
        m_dlgSkillSlotParent.GetComponent<RectTransform>().anchoredPosition = pos;
    }
}
