/*
 * Displays one equipment entry as a slot with a rarity frame, icon, stars, name and six stat
 * values, or "---" placeholders when empty. Init resets the slot to the empty look. SetData fills
 * it from an EquipItemData and sets whether it can be pressed, is highlighted or is greyed out. A
 * press only sets the onClick flag, which SetData and Init clear.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 装備品スロットクラス
/// </summary>
public class EquipItemSlot : MonoBehaviour
{
    public Sprite[] m_frameSprite;
    public Sprite[] m_bgSprite;
    public Button   m_slot;
    public GameObject m_iconObj;
    public Image    m_frame;
    public Image    m_core;
    public Image    m_bg;
    public Image    m_selectImage;
    public Image    m_disableImage;
    public Text     m_name;
    public Text     m_hp;
    public Text     m_atk;
    public Text     m_def;
    public Text     m_luck;
    public Text     m_avoid;
    public Text     m_speed;
    public GameObject m_starParent;

    public GlobalData.EquipItemData m_equipItemData;

    private bool m_onClick;
    
    public bool onClick
    {
        get { return m_onClick; }
        set { m_onClick = value; }
    }

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	    
	}

    public void Init()
    {
        m_onClick = false;

        m_selectImage.enabled = false;
        m_disableImage.enabled = false;

        m_iconObj.SetActive(false);
        for(int i = 0; i < m_starParent.transform.childCount; i++)
        {
            GameObjectEx.GetChild(m_starParent, i).SetActive(false);
        }


        m_name.text  = "---";
        m_hp.text = "---";
        m_atk.text = "---";
        m_def.text = "---";
        m_luck.text = "---";
        m_avoid.text = "---";
        m_speed.text = "---";
    }

    /// <summary>
    /// isSelect enables the button and selected shows the highlight. The greyed overlay appears
    /// only when the slot is not selectable and list is true. Data that is null or has item_id 0 is
    /// shown as empty.
    /// </summary>
    public void SetData(GlobalData.EquipItemData data ,bool isSelect, bool list,bool selected)
    {
        m_onClick            = false;
        m_equipItemData      = data;

        m_slot.enabled = isSelect;
        m_selectImage.enabled = selected;
        m_disableImage.enabled = !isSelect && list;

        if(data != null && data.item_id != 0)
        {
            m_iconObj.SetActive(true);
            // The frame sprite is indexed by rare directly, not rare minus one, so the array needs
            // rare + 1 entries.
            m_frame.sprite  = m_frameSprite[data.rare];
            m_core.sprite = GlobalData.GetEquipItemIconSprite(data.type, data.shape,data.rare);

            m_name.text = data.name;

            if(data.limit_break_lv > 0)
            {
                // The limit break level is appended, so level 2 gives "Name+2"; level 0 adds
                // nothing.
                m_name.text += "+" + data.limit_break_lv.ToString();
            }
            m_hp.text = GlobalData.GetEquipStatusParam(data, GlobalData.EQUIP_STATUS.HP).ToString();
            m_atk.text = GlobalData.GetEquipStatusParam(data, GlobalData.EQUIP_STATUS.ATK).ToString();
            m_def.text = GlobalData.GetEquipStatusParam(data, GlobalData.EQUIP_STATUS.DEF).ToString();
            m_luck.text = GlobalData.GetEquipStatusParam(data, GlobalData.EQUIP_STATUS.LUCK).ToString();
            // The avoid text shows the CRITICAL status value.
            m_avoid.text = GlobalData.GetEquipStatusParam(data, GlobalData.EQUIP_STATUS.CRITICAL).ToString();
            m_speed.text = GlobalData.GetEquipStatusParam(data, GlobalData.EQUIP_STATUS.SPEED).ToString();

            for (int i = 0; i < m_starParent.transform.childCount; i++)
            {
                // Shows as many stars as the rarity: rare 3 lights children 0 to 2 and hides the
                // rest. Rarity beyond the child count is ignored.
                GameObjectEx.GetChild(m_starParent, i).SetActive(data.rare > i);
            }
        }
        else
        {
            m_iconObj.SetActive(false);
            for (int i = 0; i < m_starParent.transform.childCount; i++)
            {
                GameObjectEx.GetChild(m_starParent, i).SetActive(false);
            }
            m_name.text = "---";
            m_hp.text = "---";
            m_atk.text = "---";
            m_def.text = "---";
            m_luck.text = "---";
            m_avoid.text = "---";
            m_speed.text = "---";
        }
    }

    /// <summary>
    /// Unlike SetData, the greyed overlay here follows only isSelect, with no list condition.
    /// </summary>
    public void SetIsSelect(bool isSelect)
    {
        m_slot.enabled = isSelect;
        m_disableImage.enabled = !isSelect;
    }

    public void SetSelected(bool selected)
    {
        m_selectImage.enabled = selected;
    }

    public void OnClick()
    {
        m_onClick = true;
    }
}
