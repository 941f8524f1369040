/*
 * Drives the special-skill awakening panel, where the level rises by consuming another unit as
 * material. Init builds two columns of five level slots and resets the labels and the material
 * icon. SetData fills them from skill_id_sp and skill_lv_sp and enables the material button.
 * SelectMaterial takes the first unit in RemodelMain's material list, shows it, and stores in
 * nextLv the level the skill will reach. CheckMaterialUnitLv either opens a warning dialog or
 * calls SkillLvUp, which writes the result text from nextLv before RemodelMain applies the
 * upgrade. UnitUpdate then reloads the unit and plays the Spine animation.
 */
using Battle;
using Battle.Script.Skills;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RemodelSkillSPMng : MonoBehaviour
{
    public RemodelUnitMng m_unitMng;

    public Button m_SkillBtn;
    public GameObject m_skillObj;

    public GameObject m_materialObj;
    public Sprite m_materialNonSelSprite;

    public Text m_skillNameBefore;

    public GameObject m_skillSlotPrefab;
    public GameObject m_skillSlotParent;

    public DisplayNumbers2D m_prevSkillLv;
    public DisplayNumbers2D m_nextSkillLv;

    public Button m_materialBtn;

    public GameObject m_dlg;

    public GameObject m_dlgSkillSlotParent;
    public Text m_dlgSkillText;
    public Text m_dlgText;

    public GameObject m_confirmationDlg;
    public UnitIcon m_confirmationUnitIcon;

    public GameObject m_materialLvConfirmationDlg;

    public GameObject m_animationObj;
    public SkeletonGraphic m_spineAnim1;
    private Spine.AnimationState m_spineState1;

    private const string SPAIN_ANIME_NAME1 = "in";
    private const string SPAIN_ANIME_NAME2 = "roop";

    /// <summary>
    /// Slot i sits at x 0, y -180*i, so the five slots span y 0 to -720.
    /// </summary>
    private const int m_skillSlotX = 0;
    private const int m_skillSlotYInterval = -180;

    private const int CHECK_MATERIAL_LV = 1;    //素材の必殺技Lvがこれ以上だと警告ダイアログを表示する

    /// <summary>
    /// Pieces of the result message, joined around the old level and nextLv.
    /// </summary>
    private const string m_resultString1 = "必殺技がLv.";
    private const string m_resultString2 = "からLV.";
    private const string m_resultString3 = "に覚醒しました。";

    /// <summary>
    /// The one-based level the skill will reach. SelectMaterial sets it and ResulDlgUpdate reads
    /// it, so the result text depends on a material having been selected.
    /// </summary>
    ulong nextLv;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Disables both buttons, rebuilds the slot columns and clears the material icons. The null
    /// check below binds the Spine Complete handler only once.
    /// </summary>
    public void Init()
    {
        m_SkillBtn.interactable = false;
        m_materialBtn.interactable = false;

        //skillSlotクリア
        for (int i = 0; i < m_skillSlotParent.transform.childCount; i++)
        {
            Destroy(m_skillSlotParent.GetChild(i));
        }
        for (int i = 0; i < m_dlgSkillSlotParent.transform.childCount; i++)
        {
            Destroy(m_dlgSkillSlotParent.GetChild(i));
        }

        //skillSlot表示
        for (int i = 0; i < 5; i++)
        {
            GameObject skillSlot = Instantiate(m_skillSlotPrefab);
            skillSlot.SetParent(m_skillSlotParent, false);

            Vector2 pos = new Vector2(m_skillSlotX, m_skillSlotYInterval * i);
            skillSlot.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        //skillSlot（ダイアログ用）表示
        for (int i = 0; i < 5; i++)
        {
            GameObject skillSlot = Instantiate(m_skillSlotPrefab);
            skillSlot.SetParent(m_dlgSkillSlotParent, false);

            Vector2 pos = new Vector2(m_skillSlotX, m_skillSlotYInterval * i);
            skillSlot.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        m_skillNameBefore.text = "必殺技名";
        m_prevSkillLv.EnterNumbers(0, false);
        m_nextSkillLv.gameObject.SetActive(true);
        m_nextSkillLv.EnterNumbers(0, false);

        Vector2 parentPos = Vector2.zero;
        parentPos.x = m_skillSlotParent.GetComponent<RectTransform>().anchoredPosition.x;
        m_skillSlotParent.GetComponent<RectTransform>().anchoredPosition = parentPos;

        for (int i = 0; i < m_materialObj.transform.childCount; i++)
        {
            m_materialObj.GetChild(i).GetComponent<Image>().sprite = m_materialNonSelSprite;
            // Resets the material button's unit icon; this happens once for each material child.
            m_materialBtn.transform.GetChild(0).GetComponent<UnitIcon>().Init();
        }

        if (m_spineState1 == null)
        {
            m_spineState1 = m_spineAnim1.AnimationState;
            m_spineState1.Complete += ChangeAnime;
        }
    }

    /// <summary>
    /// Fills the panel from the unit's skill_id_sp and its zero-based skill_lv_sp. The skill button
    /// stays disabled here and only SelectMaterial enables it.
    /// </summary>
    public void SetData()
    {
        m_SkillBtn.interactable = false;
        m_materialBtn.interactable = false;
        //必要素材の取得
        ActiveSkillData skillData = GlobalData.GetSkillData(m_unitMng.m_selectUnit.skill_id_sp);
        if (skillData != null && skillData.skill_id != 0)
        {
            m_skillNameBefore.text = skillData.skill_name;

            //説明テキスト
            for (int i = 0; i < m_skillSlotParent.transform.childCount; i++)
            {
                GameObject w = m_skillSlotParent.GetChild(i);
                w.GetChild(0).GetComponent<Text>().text = GlobalData.GetSkillWording(m_unitMng.m_selectUnit.skill_id_sp, (ushort)i);
                w.GetChild(1).GetComponent<Text>().text = (i + 1).ToString();
                // Child 2 shows on slots above the current level and child 3 on the current one;
                // child 4 is used only in the result dialog.
                w.GetChild(2).SetActive(i > m_unitMng.m_selectUnit.skill_lv_sp);
                w.GetChild(3).SetActive(i == m_unitMng.m_selectUnit.skill_lv_sp);
                w.GetChild(4).SetActive(false);
            }

            //説明位置
            Vector2 pos = m_skillSlotParent.GetComponent<RectTransform>().anchoredPosition;
            // The scroll puts the current slot at the top up to index 3 (y 540). At index 4 it
            // stays at 540, so the last two slots remain in view.
            if (m_unitMng.m_selectUnit.skill_lv_sp < 4)
            {
                pos.y = Mathf.Abs(m_unitMng.m_selectUnit.skill_lv_sp * m_skillSlotYInterval);
            }
            else
            {
                pos.y = Mathf.Abs(3 * m_skillSlotYInterval);
            }
            m_skillSlotParent.GetComponent<RectTransform>().anchoredPosition = pos;

            //覚醒回数
            m_prevSkillLv.EnterNumbers((ulong)(m_unitMng.m_selectUnit.skill_lv_sp + 1), false);
            // Shown one-based: skill_lv_sp 1 shows Lv.2 with Lv.3 as next. The next number is
            // hidden at index 4, the highest of five levels.
            if (m_unitMng.m_selectUnit.skill_lv_sp < 4)
            {
                m_nextSkillLv.gameObject.SetActive(true);
                m_nextSkillLv.EnterNumbers((ulong)(m_unitMng.m_selectUnit.skill_lv_sp + 2), false);
            }
            else
            {
                m_nextSkillLv.gameObject.SetActive(false);
            }
            // True only when skill_lv_sp is at most 3. The selected-material icon stays hidden
            // until SelectMaterial shows it.
            m_materialBtn.interactable = ((m_unitMng.m_selectUnit.skill_lv_sp < 5) && (m_unitMng.m_selectUnit.skill_lv_sp +1 < 5));
            m_materialBtn.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Uses only the first unit in the material list. An empty list hides the icon and disables the
    /// skill button.
    /// </summary>
    public void SelectMaterial()
    {
        List<GlobalData.UnitData> materialUnitList = m_unitMng.m_remodelMain.GetMaterialUnitList();

        if (materialUnitList.Count > 0)
        {
            GlobalData.UnitData data = materialUnitList[0];
            m_SkillBtn.interactable = ( m_unitMng.m_selectUnit.skill_lv_sp < 5);

            m_materialBtn.transform.GetChild(0).gameObject.SetActive(true);

            m_materialBtn.transform.GetChild(0).GetComponent<UnitIcon>().SetData(data, UnitIcon.INFO_TYPE.SKILL_SP, false, false, false);
            m_confirmationUnitIcon.SetData(data, UnitIcon.INFO_TYPE.SKILL_SP, false, false, false);

            // The next level is one-based: current level, plus one for the step, plus the
            // material's own skill_lv_sp, capped at 5. For example, skill_lv_sp 1 with a material
            // at 1 gives 2+1+1 = 4.
            nextLv = (ulong)(m_unitMng.m_selectUnit.skill_lv_sp + 2);
            nextLv += data.skill_lv_sp;
            if (nextLv > 5)
            {
                nextLv = 5;
            }

            // Replaces the next-level number that SetData wrote with the total that includes the
            // material.
            m_nextSkillLv.EnterNumbers(nextLv, false);
        }
        else
        {
            m_materialBtn.transform.GetChild(0).gameObject.SetActive(false);
            m_SkillBtn.interactable = false;
        }
    }

    public void OpenConfirmationDlg()
    {
        m_confirmationDlg.SetActive(true);
    }

    /// <summary>
    /// Indexes the material list at 0, so at least one material must be selected. A material at or
    /// above the threshold opens the warning dialog instead of upgrading straight away.
    /// </summary>
    public void CheckMaterialUnitLv()
    {
        ulong lv = m_unitMng.m_remodelMain.GetMaterialUnitList()[0].skill_lv_sp;
        if (lv >= CHECK_MATERIAL_LV)
        {
            m_materialLvConfirmationDlg.SetActive(true);
        }
        else
        {
            SkillLvUp();
        }
    }

    public void ClickMaterialUnitBtn()
    {
        m_unitMng.m_remodelMain.OpenUnitListMaterial();
    }

    public void SkillLvUp()
    {
        // ResulDlgUpdate reads the pre-upgrade skill_lv_sp, so it must run before RemodelMain
        // applies the upgrade.
        ResulDlgUpdate();
        m_unitMng.m_remodelMain.SkillSPLvUp(m_unitMng.m_selectUnit.pcard_id);
    }

    /// <summary>
    /// Reloads the unit by pcard_id so that SetData shows the new level, then opens the result
    /// dialog and plays the animation.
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

    void ChangeAnime(Spine.TrackEntry trackIndex)
    {
        m_spineState1.SetAnimation(0, SPAIN_ANIME_NAME2, true);
    }
    public void EndAnime()
    {
        m_animationObj.SetActive(false);
    }

    /// <summary>
    /// Builds the result from the old level and nextLv rather than a fixed one-level step:
    /// skill_lv_sp 1 with nextLv 4 reads Lv.2 to Lv.4.
    /// </summary>
    void ResulDlgUpdate()
    {
        ActiveSkillData skillData = GlobalData.GetSkillData(m_unitMng.m_selectUnit.skill_id_sp);
        m_dlgSkillText.text = skillData.skill_name;
        m_dlgText.text = m_resultString1 + (m_unitMng.m_selectUnit.skill_lv_sp + 1).ToString() + m_resultString2 + nextLv.ToString() + m_resultString3;

        //説明テキスト
        for (int i = 0; i < m_dlgSkillSlotParent.transform.childCount; i++)
        {
            GameObject w = m_dlgSkillSlotParent.GetChild(i);
            w.GetChild(0).GetComponent<Text>().text = GlobalData.GetSkillWording(m_unitMng.m_selectUnit.skill_id_sp, (ushort)i);
            w.GetChild(1).GetComponent<Text>().text = (i + 1).ToString();
            // nextLv is one-based, so slot nextLv-1 marks the new level: nextLv 4 marks slot 3,
            // labelled 4.
            w.GetChild(2).SetActive(i > (int)nextLv - 1);
            w.GetChild(3).SetActive(i == (int)nextLv - 1);
            w.GetChild(4).SetActive(i == (int)nextLv - 1);
        }

        //説明位置
        Vector2 pos = m_dlgSkillSlotParent.GetComponent<RectTransform>().anchoredPosition;
        // Puts the slot just before the new level at the top: nextLv 4 gives y 360. SelectMaterial
        // always sets nextLv to at least 2.
        pos.y = Mathf.Abs((float)(nextLv  - 2) * m_skillSlotYInterval);
        m_dlgSkillSlotParent.GetComponent<RectTransform>().anchoredPosition = pos;
    }
}
