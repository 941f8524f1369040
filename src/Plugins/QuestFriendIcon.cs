/*
 * Displays one friend unit's icon, background, frame and weapon sprites taken from GlobalData.
 * Init hides all four images and clears the unit, and SetData fills them for a given unit.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestFriendIcon : MonoBehaviour {

    public Image m_iconBg;
    public Image m_iconFrame;
    public Image m_icon;
    public Image m_weaponIcon;

    public GlobalData.UnitData m_unitData;
    public void Init() {
        m_icon.enabled = false;
        m_iconBg.enabled = false;
        m_iconFrame.enabled = false;
        m_weaponIcon.enabled = false;
        m_unitData = null;
    }

    public void SetData( GlobalData.UnitData data )
    {
        m_unitData = data;

        m_icon.sprite = GlobalData.GetUnitIconSprite(data.card_id, data.rare, data.equip_pcostume_id, 0);
        m_iconBg.sprite = GlobalData.GetUnitIconBgSprite(data.rare);
        m_iconFrame.sprite = GlobalData.GetUnitIconFrameSprite(data.rare);
        m_weaponIcon.sprite = GlobalData.GetUnitCardWeaponIconSprite(data.weapon);

        // Each image shows only if GlobalData returned a sprite for it, so a missing sprite hides
        // that part instead of drawing an empty image.
        m_icon.enabled      = (m_icon.sprite      != null);
        m_iconFrame.enabled = (m_iconFrame.sprite != null);
        m_weaponIcon.enabled = (m_weaponIcon.sprite != null);
        m_iconBg.enabled = (m_iconBg.sprite != null);

    }




}
