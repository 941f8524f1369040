/*
 * A UI slot shows one participant in the exercises battle list: name, level, degree icon, battle
 * points, formation icons and formation score. SetData fills it from an opponent's
 * ExercisesPlayerData. SetPlayerData fills it from the local user's data and formation 6. Both
 * clear the icons under each child of m_unitIconParent before rebuilding them. Init must supply
 * the ExercisesMainMng before either click handler runs, because both call into it. ClickBattleBtn
 * checks that formation 6 holds a unit and that stamina remains, and only then hands the stored
 * opponent data to the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using Unit = GlobalData.UnitData;

public class ExercisesEnemySlot : MonoBehaviour
{
    public ExercisesMainMng m_exercisesMainMng;
    public GameObject       m_unitIconParent;
    public GameObject       m_unitIconPrefab;
    public Text             m_playerName;
    public Text             m_playerLv;
    public Text             m_bp;
    public Button           m_battleBtn;

    /// <summary>
    /// Set only by SetData and passed to the manager by ClickBattleBtn; SetPlayerData leaves it
    /// unchanged.
    /// </summary>
    public ExercisesData.ExercisesPlayerData m_exercisesPlayerData;

    public Text        m_formScoreText;
    public Button      m_formBtn;

    //Degreeアイコン
    public UnityEngine.UI.Image m_DegreeIcon;

    public Image     m_slotBg;
    public Sprite    m_playerBg;
    public Sprite    m_enemyBg;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Must run before ClickPlayerSlot or ClickBattleBtn, since both dereference
    /// m_exercisesMainMng.
    /// </summary>
    public void Init(ExercisesMainMng Mng)
    {
        m_exercisesMainMng = Mng;
    }

    /// <summary>
    /// The bp value comes from the caller; every other field is read from the local user's
    /// GlobalData.
    /// </summary>
    public void SetPlayerData(ulong bp)
    {
        m_slotBg.sprite                = m_enemyBg;
        m_DegreeIcon.sprite            = GlobalData.GetDegreeImg((int)GlobalData.GetUserData().degree);
        m_playerName.text              = GlobalData.GetUserData().name;
        m_playerLv.text                = GlobalData.GetUserLv(GlobalData.GetUserData().exp).ToString();
        m_bp.text                      = bp.ToString();
        // Each child of m_unitIconParent is one formation position; its existing icons are
        // destroyed so repeated calls don't stack new icons on old ones.
        for (int i = 0; i < m_unitIconParent.transform.childCount; i++)
        {
            m_unitIconParent.transform.GetChild(i).gameObject.DestroyChildObject();
        }

        int score = 0;
        int unit_num = 0;
        // Positions 0 to 4 of formation 6 map to children 0 to 4, so m_unitIconParent needs at
        // least five children.
        for (int i = 0; i < 5; i++)
        {
            Unit unit = GlobalData.GetFormationMember(6, i);

            // A card_id of 0 marks an empty position, which gets no icon and adds nothing to the
            // score.
            if (unit != null && unit.card_id != 0)
            {
                GameObject icon = Instantiate(m_unitIconPrefab);
                icon.GetComponent<UnitIcon>().Init();
                icon.GetComponent<UnitIcon>().SetData(unit, UnitIcon.INFO_TYPE.NORMAL, false, false, false);
                icon.SetParent(m_unitIconParent.transform.GetChild(i).gameObject, false);
                // Each unit is scored alone and the results are added, so units scoring 120 and 80
                // give 200.
                score += FormationScore.GetFormationScore(new[] { unit.pcard_id });
                unit_num++;
            }
        }
        // The formation button shows only when no position holds a unit.
        m_formBtn.gameObject.SetActive(unit_num == 0);
        m_formScoreText.text = score.ToString();
    }

    public void SetData( ExercisesData.ExercisesPlayerData data )
    {
        m_slotBg.sprite      = m_enemyBg;
        m_DegreeIcon.sprite  = GlobalData.GetAllDegreeImg((int)data.degree_id);
        m_formBtn.gameObject.SetActive(false);
        m_exercisesPlayerData = data;
        m_playerName.text     = m_exercisesPlayerData.name;
        m_playerLv.text       = GlobalData.GetUserLv(m_exercisesPlayerData.exp).ToString();
        m_bp.text             = m_exercisesPlayerData.bp.ToString();
        for (int i = 0; i < m_unitIconParent.transform.childCount; i++)
        {
            m_unitIconParent.transform.GetChild(i).gameObject.DestroyChildObject();
        }
        if (m_exercisesPlayerData.formation != null)
        {
            // form_index[i] names the child that receives formation[i]; with form_index {0, 3},
            // the second unit goes under the fourth child.
            for (int i = 0; i < m_exercisesPlayerData.formation.Length; i++)
            {
                GameObject icon = Instantiate(m_unitIconPrefab);
                icon.GetComponent<UnitIcon>().Init();
                icon.GetComponent<UnitIcon>().SetData(m_exercisesPlayerData.formation[i], UnitIcon.INFO_TYPE.NORMAL, false, false, false);
                icon.FindGameObject("LockIcon").SetActive(false);
                icon.SetParent(m_unitIconParent.transform.GetChild(m_exercisesPlayerData.form_index[i]).gameObject, false);
            }
        }

        // Unlike SetPlayerData, this scores the whole formation array in a single call.
        m_formScoreText.text = FormationScore.GetFormationScore(m_exercisesPlayerData.formation).ToString();
    }

    public void ClickPlayerSlot()
    {
        m_exercisesMainMng.ClickUserSlot();
    }
    
    public void ClickBattleBtn()
    {
        // Counts units in formation 6 the same way SetPlayerData does; an empty formation shows a
        // message asking the player to set one up, and stamina is not checked.
        int unit_num = 0;
        for (int i = 0; i < 5; i++)
        {
            Unit unit = GlobalData.GetFormationMember(6, i);

            if (unit != null && unit.card_id != 0)
            {
                unit_num++;
            }
        }
        if (unit_num > 0)
        {
            // With stamina at zero, the stamina dialog opens instead of the battle starting.
            if (m_exercisesMainMng.m_exercisesData.m_exercisesDataGroup.stamina > 0)
            {
                m_exercisesMainMng.ClickBattleBtn(m_exercisesPlayerData);
            }
            else
            {
                m_exercisesMainMng.m_exercisesMain.OpenStaminaDlg();
            }
        }
        else
        {
            StartCoroutine(MessageDlg.ViewMessage("編成を行ってください。"));
        }
    }
}
