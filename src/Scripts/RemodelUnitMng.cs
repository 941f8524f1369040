/*
 * Holds the unit chosen for remodeling and drives the card display plus the sub-panel (training,
 * evolution, limit break, skill or SP skill) that matches RemodelMain's state. OpenUnitUI switches
 * on the matching panel and hides the card. The coroutines SelectUnit and UpdateUnitData then
 * fetch the unit from GlobalData, request next-rarity data through CreateUnitRare, load images
 * through LoadCardImg, and finally tell the active panel to refresh. m_selectUnit and
 * m_selectUnitRare are the shared state those panels and RemodelUnitListMng's material filters
 * read. The loading dialog is opened and closed around each load, with LoadCardImg's own pair
 * nested inside its caller's.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class RemodelUnitMng : MonoBehaviour {

    public RemodelMain m_remodelMain;

    /// <summary>
    /// This is null after Init until SelectUnit runs, and the list's material filters read it.
    /// </summary>
    public GlobalData.UnitData m_selectUnit;

    /// <summary>
    /// Combines the selected unit's own fields (ids, items, exp, limit break) with the server's
    /// stats for the next rarity up. It is null after Init.
    /// </summary>
    public GlobalData.UnitData m_selectUnitRare;

    public GameObject m_trainingUI;

    public GameObject m_evolutionUI;

    public GameObject m_limitBreakUI;

    public GameObject m_skillSpUI;

    public GameObject m_skillUI;

    public GameObject m_charSelectBtn;

    public Image m_cardBgImg;

    public Image m_cardFrameImg;

    public Image m_cardImg;

    public Image m_cardNameImg;

    public StandCharacter m_standChar;

    public Image m_cardWeaponIconImg;

    public Image m_killIconImg;

    //インフォメーションデータ箇所の、選択しているキャラクターの画像
    public Image m_unitSelMesImg;

    public RemodelTrainingMng m_trainingMng;

    /// <summary>
    /// Holds the next-rarity costume only when the unit has no costume equipped; otherwise it is 0.
    /// </summary>
    public uint m_evo_costume_id = 0;

    /// <summary>
    /// This is the button scale while no card is shown, and BIG_SCALE replaces it once LoadCardImg
    /// has run.
    /// </summary>
    private Vector3 NORMAL_SCALE = new Vector3(0.9F, 0.9F, 0.9F);

    private Vector3 BIG_SCALE = new Vector3(3.0F, 3.0F, 3.0F);

    /// <summary>
    /// Set to true once LoadCardImg finishes; nothing in this class sets it back to false.
    /// </summary>
    private bool m_isEndCharaChange = false;

    public bool IsEndCharaChange
    {
        get { return m_isEndCharaChange; }
        set { m_isEndCharaChange = value; }
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Puts the select button back into its empty look and forgets the selected unit, its rarity
    /// data and the evolution costume.
    /// </summary>
    public void Init()
    {
        //キャラクター選択ボタンのキャラクター画像表示をリセット
        m_charSelectBtn.GetComponent<RemodelUnitSelectBtn>().Init();

        m_charSelectBtn.GetComponent<Image>().enabled = true;
        m_charSelectBtn.GetComponent<Image>().color = Color.white;
        m_charSelectBtn.GetComponent<RectTransform>().localScale = NORMAL_SCALE;

        //キャラクター表示位置のキャラクター画像表示をリセット
        m_unitSelMesImg.gameObject.SetActive(true);

        m_selectUnit = null;

        m_selectUnitRare = null;

        m_evo_costume_id = 0;
    }

    /// <summary>
    /// Hides the card images and the standing character, clears the rarity stars by passing 0, and
    /// then turns on and initialises the panel that matches the current state.
    /// </summary>
    public void OpenUnitUI()
    {
        m_cardBgImg.enabled = false;
        m_cardFrameImg.enabled = false;
        m_cardImg.enabled = false;
        m_cardNameImg.enabled = false;
        m_cardWeaponIconImg.enabled = false;
        m_standChar.gameObject.SetActive(false);

        RemodelMain.STATE state = m_remodelMain.RemodelState();

        m_charSelectBtn.GetComponent<RemodelUnitSelectBtn>().SetData(false, 0);
        // Each panel is compared against a different state, so at most one is active; in other
        // states none is.
        m_trainingUI.SetActive(state == RemodelMain.STATE.UNIT_TRAINING);
        m_evolutionUI.SetActive(state == RemodelMain.STATE.UNIT_EVOLUTION);
        m_limitBreakUI.SetActive(state == RemodelMain.STATE.UNIT_LIMIT_BREAK);
        m_skillUI.SetActive(state == RemodelMain.STATE.UNIT_SKILL);
        m_skillSpUI.SetActive(state == RemodelMain.STATE.UNIT_SKILL_SP);

        if (state == RemodelMain.STATE.UNIT_TRAINING)
        {
            m_trainingUI.GetComponent<RemodelTrainingMng>().Init();
        }
        if (state == RemodelMain.STATE.UNIT_EVOLUTION)
        {
            m_evolutionUI.GetComponent<RemodelEvolutionMng>().Init();
        }
        if (state == RemodelMain.STATE.UNIT_LIMIT_BREAK)
        {
            m_limitBreakUI.GetComponent<RemodelLimitBreakMng>().Init();
        }
        if (state == RemodelMain.STATE.UNIT_SKILL)
        {
            m_skillUI.GetComponent<RemodelSkillMng>().Init();
        }
        if (state == RemodelMain.STATE.UNIT_SKILL_SP)
        {
            m_skillSpUI.GetComponent<RemodelSkillSPMng>().Init();
        }
    }

    //キャラ選択ボタンを押した時
    public void ClickCharSelectBtn()
    {
        m_remodelMain.OpenUnitList();
    }

    /// <summary>
    /// The order matters here. m_selectUnit is set first because CreateUnitRare reads it, and the
    /// active panel's SetData runs last so that it sees both the new unit and its rarity data.
    /// </summary>
    public IEnumerator SelectUnit(UInt64 pcard_id)
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);
        

        m_selectUnit = GlobalData.GetUnitData(pcard_id);
        // One star is shown per point of rare, and the critical icon stays off.
        m_charSelectBtn.GetComponent<RemodelUnitSelectBtn>().SetData(false, m_selectUnit.rare);

        yield return CreateUnitRare();
        
        yield return LoadCardImg(m_selectUnit);

        if (m_trainingUI.activeInHierarchy)
        {
            m_trainingUI.GetComponent<RemodelTrainingMng>().SetData();
        }
        if (m_limitBreakUI.activeInHierarchy)
        {
            m_limitBreakUI.GetComponent<RemodelLimitBreakMng>().SetData();
        }
        if (m_evolutionUI.activeInHierarchy)
        {
            m_evolutionUI.GetComponent<RemodelEvolutionMng>().SetData();
        }
        if (m_skillUI.activeInHierarchy)
        {
            m_skillUI.GetComponent<RemodelSkillMng>().SetData();
        }
        if (m_skillSpUI.activeInHierarchy)
        {
            m_skillSpUI.GetComponent<RemodelSkillSPMng>().SetData();
        }
        
        LoadWaitDlgManager.LoadEnd();
    }

    /// <summary>
    /// Forwards the material pick to whichever of the limit break or SP panels is active.
    /// </summary>
    public void SelectMaterialUnit()
    {
        List<GlobalData.UnitData> select = m_remodelMain.GetMaterialUnitList();
        if (m_limitBreakUI.activeInHierarchy)
        {
            m_limitBreakUI.GetComponent<RemodelLimitBreakMng>().SelectMaterial();
        }
        if (m_skillSpUI.activeInHierarchy)
        {
            m_skillSpUI.GetComponent<RemodelSkillSPMng>().SelectMaterial();
        }
    }

    /// <summary>
    /// Reads the unit again by the same pcard_id so its changed stats show. preUnit is kept so the
    /// evolution panel can compare before and after.
    /// </summary>
    public IEnumerator UpdateUnitData()
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        GlobalData.UnitData preUnit = m_selectUnit;
        m_selectUnit = GlobalData.GetUnitData(m_selectUnit.pcard_id);
        yield return CreateUnitRare();
        yield return LoadCardImg(m_selectUnit);
        m_charSelectBtn.GetComponent<RemodelUnitSelectBtn>().SetData(false, m_selectUnit.rare);

        if (m_trainingUI.activeInHierarchy)
        {
            m_trainingUI.GetComponent<RemodelTrainingMng>().UnitUpdate();
        }
        if (m_limitBreakUI.activeInHierarchy)
        {
            m_limitBreakUI.GetComponent<RemodelLimitBreakMng>().DataUpdate();
        }
        if (m_evolutionUI.activeInHierarchy)
        {
            m_evolutionUI.GetComponent<RemodelEvolutionMng>().UnitUpdate(preUnit, m_selectUnit);
        }
        if (m_skillUI.activeInHierarchy)
        {
            m_skillUI.GetComponent<RemodelSkillMng>().UnitUpdate();
        }
        if (m_skillSpUI.activeInHierarchy)
        {
            m_skillSpUI.GetComponent<RemodelSkillSPMng>().UnitUpdate();
        }
        LoadWaitDlgManager.LoadEnd();
    }

    /// <summary>
    /// Restores the button's empty look and hides the standing character but keeps m_selectUnit.
    /// </summary>
    public void CharaClear()
    {
        m_charSelectBtn.GetComponent<Image>().color = Color.white;
        m_charSelectBtn.GetComponent<RectTransform>().localScale = NORMAL_SCALE;
        m_standChar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the card sprites from the unit's rare, terrain, card_id, equipped costume and weapon.
    /// The select button is then made transparent and enlarged, the "select a character" image is
    /// hidden, and the standing character is loaded.
    /// </summary>
    public IEnumerator LoadCardImg(GlobalData.UnitData unit)
    {
        LoadWaitDlgManager.LoadStart(true, 0.5f);

        m_cardBgImg.enabled = false;
        m_cardFrameImg.enabled = false;
        m_cardImg.enabled = false;
        m_cardNameImg.enabled = false;
        m_cardWeaponIconImg.enabled = false;


        m_cardBgImg.enabled = true;
        m_cardFrameImg.enabled = true;
        m_cardImg.enabled = true;
        m_cardNameImg.enabled = true;
        m_cardWeaponIconImg.enabled = true;

        m_cardBgImg.sprite = GlobalData.GetUnitCardBgSprite(unit.rare, unit.terrain);
        m_cardFrameImg.sprite = GlobalData.GetUnitCardFrameSprite(unit.rare);
        m_cardImg.sprite = GlobalData.GetUnitCardSprite(unit.card_id, unit.rare, unit.equip_pcostume_id);
        m_cardNameImg.sprite = GlobalData.GetUnitCardNameSprite(unit.card_id);
        m_cardWeaponIconImg.sprite = GlobalData.GetUnitCardWeaponIconSprite(unit.weapon);
        // Resizes the card image to the new sprite's own pixel size.
        m_cardImg.SetNativeSize();



        m_charSelectBtn.GetComponent<Image>().color = Color.clear;
        m_charSelectBtn.GetComponent<RectTransform>().localScale = BIG_SCALE;
        m_unitSelMesImg.gameObject.SetActive(false);
        m_standChar.gameObject.SetActive(true);



        // Waits until the standing image, with the costume's image name, has finished loading.
        yield return m_standChar.StartLoadData(unit.stand_img, 0, GlobalData.GetCostumeStandImageName(unit.equip_pcostume_id));


        LoadWaitDlgManager.LoadEnd();



        IsEndCharaChange = true;


        // In the training state, levelling up begins only after the images are ready.
        if (m_remodelMain.RemodelState() == RemodelMain.STATE.UNIT_TRAINING)
        {
            m_trainingMng.StartLvUp(unit.card_id);
        }

    }


    /// <summary>
    /// Does nothing without a selected unit. It asks the server for the card's data one rarity up;
    /// for example, rare 4 requests rare 5. If the error dialog reports a return, or the result is
    /// not a UnitRare, m_selectUnitRare and m_evo_costume_id keep their earlier values.
    /// </summary>
    private IEnumerator CreateUnitRare()
    {
        
        if (m_selectUnit == null)
        {
            yield break;
        }

        IEnumerator e = ServerData.UnitRare(m_selectUnit.card_id, m_selectUnit.rare + 1u);
        yield return e;
        if (ErrorDialogManager.IsReturn())
        {
            yield break;
        }

        // The coroutine's last yielded value carries the server result.
        if (e.Current is GlobalData.UnitRare)
        {
            GlobalData.UnitRare unit_rare = (GlobalData.UnitRare)e.Current;

            m_selectUnitRare = new GlobalData.UnitData();

            m_selectUnitRare.pcard_id = m_selectUnit.pcard_id;
            m_selectUnitRare.pitem_id0 = m_selectUnit.pitem_id0;
            m_selectUnitRare.pitem_id1 = m_selectUnit.pitem_id1;
            m_selectUnitRare.pitem_id2 = m_selectUnit.pitem_id2;
            m_selectUnitRare.pitem_id3 = m_selectUnit.pitem_id3;
            m_selectUnitRare.exp = m_selectUnit.exp;
            m_selectUnitRare.limit_break_lv = m_selectUnit.limit_break_lv;
            m_selectUnitRare.grow_id = unit_rare.grow_id;
            m_selectUnitRare.base_hp = unit_rare.hp;
            m_selectUnitRare.base_def = unit_rare.def;
            m_selectUnitRare.critical = unit_rare.critical;
            m_selectUnitRare.base_atk = unit_rare.atk;
            m_selectUnitRare.base_luck = unit_rare.luck;
            m_selectUnitRare.aks = unit_rare.aks;
            m_selectUnitRare.card_id = unit_rare.card_id;
            m_selectUnitRare.rare = unit_rare.rare;
            m_selectUnitRare.terrain = unit_rare.terrain;
            m_selectUnitRare.weapon = unit_rare.weapon;
            m_selectUnitRare.passive_skill_id1 = unit_rare.passive_skill_id1;

            // Growth rows from the response are added to the global grow table so that the
            // next-rarity unit's growth can be looked up.
            if (unit_rare.unit_grow_table != null)
            {
                for (int i = 0; i < unit_rare.unit_grow_table.Length; ++i)
                {
                    GlobalData.AddUnitGrowTable(unit_rare.unit_grow_table[i]);
                }
            }
            
            if (m_selectUnit.equip_pcostume_id == 0)
            {
                m_evo_costume_id = unit_rare.costume_id;
            }
            else
            {
                m_evo_costume_id = 0;
            }
        }
    }


}
