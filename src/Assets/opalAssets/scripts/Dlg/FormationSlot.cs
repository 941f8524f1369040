/*
 * Shows one formation member as a slot: unit picture, rarity frame and badge, weapon and terrain
 * images, a two-digit level, and HP, attack and defence values. Init binds the slot to its
 * FormationSlotGroup and member index and empties it. SetData fills it from UnitData, and Clear
 * empties it again. Update retries the unit picture each frame while it is missing, and a click
 * reports the member index back to the group.
 */
using UnityEngine;
using UnityEngine.UI;

public class FormationSlot : MonoBehaviour
{

    FormationSlotGroup m_formationSlotGroup;
    /// <summary>
    /// Replaced by the index given to Init.
    /// </summary>
    public int      m_memberIndex = 268435455;

    //ユニット画像
    public Image    m_unitImg;
    //レア度枠画像
    public Image    m_frameImg;
    //武器画像
    public Image    m_weaponImg;
    //地形画像
    public Image    m_bg;

    //ステータスまとめ
    public GameObject   m_statusParent;
    //HP
    public Text     m_hp;
	//AP
    public Text     m_atk;
    public Text     m_def;
    
    //長押し用
    private bool    m_isTap;
    private float   m_tapCnt;
    //ユニットクラス
    public GlobalData.UnitData m_unitData;


    //レベルの十の位
    public Image m_lv10;
    //レベルの一の位
    public Image m_lv1;

    //レベルスプライトの配列
    public Sprite[] m_lvNum;

    //レアリティ
    //レア度枠画像
    public Image m_rare;
    
    //レアリティスプライト
    public Sprite m_rarelity_N;
    public Sprite m_rarelity_HN;
    public Sprite m_rarelity_R;
    public Sprite m_rarelity_SR;
    public Sprite m_rarelity_SSR;


    // Use this for initialization
    void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Retries each frame while the unit has a nonzero card_id and no picture, and enables the
        // image once a sprite is returned.
        if (m_unitData != null && m_unitData.card_id != 0 && m_unitImg.sprite == null)
        {
            m_unitImg.sprite = GlobalData.GetUnitSlotSprite(m_unitData.card_id, m_unitData.rare, m_unitData.equip_pcostume_id);
            m_unitImg.enabled = m_unitImg.sprite != null;
        }
    }

    public void Init(int index , FormationSlotGroup group)
    {
        m_formationSlotGroup = group;

        m_unitImg.enabled = false;            //ユニット画像
        m_frameImg.enabled = false;           //レア度枠画像

        m_weaponImg.enabled = false;          //武器画像
        
        m_statusParent.SetActive(false);    //ステータスまとめ

        m_bg.enabled = false;          //地形画像

        m_tapCnt = 0;
        m_isTap  = false;

        m_memberIndex = index;

        // An empty slot holds an empty UnitData with pcard_id 0 rather than null; Clear does the
        // same.
        m_unitData = new GlobalData.UnitData();
        m_unitData.pcard_id = 0;

    }

    public void SetData(GlobalData.UnitData data)
    {
        m_unitData = data;
        // Stats are shown only for a real unit (pcard_id nonzero). Images are still taken from the
        // data, and each is enabled only if its sprite is not null.
        m_statusParent.SetActive(m_unitData.pcard_id != 0);


        // The level is split into digits, so 57 uses m_lvNum[5] and m_lvNum[7]. The level must be
        // below 10 times the array length for the tens index to stay in range.
        m_lv10.sprite = m_lvNum[GlobalData.GetUnitLv(data.exp) / 10];
        m_lv1.sprite = m_lvNum[GlobalData.GetUnitLv(data.exp) % 10];

        // Rare values outside 1 to 5 leave the badge sprite from the previous unit.
        switch (m_unitData.rare)
        {
            case 1: m_rare.sprite = m_rarelity_N; break;
            case 2: m_rare.sprite = m_rarelity_HN; break;
            case 3: m_rare.sprite = m_rarelity_R; break;
            case 4: m_rare.sprite = m_rarelity_SR; break;
            case 5: m_rare.sprite = m_rarelity_SSR; break;
        }

        m_hp.text = GlobalData.GetUnitHp(m_unitData, GlobalData.GetUnitLv(m_unitData.exp), false).ToString();
        m_atk.text = GlobalData.GetUnitAtk(m_unitData, GlobalData.GetUnitLv(m_unitData.exp), false).ToString();
        m_def.text = GlobalData.GetUnitDef(m_unitData, GlobalData.GetUnitLv(m_unitData.exp), false).ToString();

        m_unitImg.sprite    = GlobalData.GetUnitSlotSprite(m_unitData.card_id, m_unitData.rare, m_unitData.equip_pcostume_id);
        m_frameImg.sprite   = GlobalData.GetUnitSlotFrameSprite(m_unitData.rare);
        m_weaponImg.sprite  = GlobalData.GetUnitSlotWeaponIconSprite(m_unitData.weapon);
        m_bg.sprite = GlobalData.GetUnitSlotBgSprite(m_unitData.rare, m_unitData.terrain);

        m_unitImg.enabled = m_unitImg.sprite != null;           //ユニット画像
        m_frameImg.enabled = m_frameImg.sprite != null;         //レア度枠画像

        m_weaponImg.enabled = m_weaponImg.sprite != null;       //武器画像

        m_bg.enabled = m_bg.sprite != null;                     //地形画像


    }

    public void Clear()
    {
        m_unitImg.enabled = false;            //ユニット画像
        m_frameImg.enabled = false;           //レア度枠画像

        m_weaponImg.enabled = false;          //武器画像

        m_statusParent.SetActive(false);    //ステータスまとめ

        m_bg.enabled = false;          //地形画像

        m_tapCnt = 0;
        m_isTap = false;

        m_unitData = new GlobalData.UnitData();
        m_unitData.pcard_id = 0;
    }

    /// <summary>
    /// Init must have run first so that the group is set.
    /// </summary>
    public void OnClick()
    {
        m_formationSlotGroup.SlotClick(m_memberIndex);
    }
}
