/*
 * Shows one material unit as an icon built from portrait, frame, weapon and background images.
 * Init stores a blank UnitData and hides all four images. SetData stores the given unit, looks up
 * each sprite from its card, rarity, costume and weapon, and shows only the images whose sprite
 * was found.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemodelMaterialUnitIcon : MonoBehaviour
{
    public Image m_unitImg = null;
    public Image m_frameImg = null;
    public Image m_weaponImg = null;
    public Image m_bg = null;

    /// <summary>
    /// Holds a blank UnitData after Init rather than null.
    /// </summary>
    public GlobalData.UnitData m_unitData = null;

    public RemodelUnitMng m_remodelUnitMng = null;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init()
    {
        m_unitData = new GlobalData.UnitData();

        m_unitImg.enabled = false;
        m_frameImg.enabled = false;
        m_weaponImg.enabled = false;
        m_bg.enabled = false;
    }

    public void SetData( GlobalData.UnitData data )
    {
        m_unitData = data;

        m_unitImg.sprite = GlobalData.GetUnitIconSprite( m_unitData.card_id, m_unitData.rare, m_unitData.equip_pcostume_id);
        m_frameImg.sprite = GlobalData.GetUnitIconFrameSprite( m_unitData.rare );
        m_weaponImg.sprite = GlobalData.GetUnitCardWeaponIconSprite( m_unitData.weapon );
        m_bg.sprite = GlobalData.GetUnitIconBgSprite( m_unitData.rare );

        // An image whose lookup found no sprite stays hidden instead of drawing empty.
        m_unitImg.enabled = ( m_unitImg.sprite != null );
        m_frameImg.enabled = ( m_frameImg.sprite != null );
        m_weaponImg.enabled = ( m_weaponImg.sprite != null );
        m_bg.enabled = ( m_bg.sprite != null );
    }
}
