/*
 * Fills a unit icon's four images from unit data. The portrait sprite uses card id, rarity and
 * equipped costume; rarity alone picks the background and frame, and the weapon type picks the
 * weapon badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaUnitIcon : MonoBehaviour
{
	private GachaResultMng m_gachaResultMng;

	public Image m_unitIcon;
	public Image m_unitFrame;
	public Image m_unitBg;
	public Image m_weaponIcon;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Init(GachaResultMng mng)
	{
		m_gachaResultMng = mng;
	}

	public void SetData(GachaData.GachaUnitData data)
	{
		m_unitIcon.sprite = GlobalData.GetUnitIconSprite(data.unit_data.card_id,data.unit_data.rare,data.unit_data.equip_pcostume_id,0);
		m_unitBg.sprite = GlobalData.GetUnitIconBgSprite(data.unit_data.rare);
		m_unitFrame.sprite = GlobalData.GetUnitIconFrameSprite(data.unit_data.rare);
		m_weaponIcon.sprite = GlobalData.GetUnitCardWeaponIconSprite(data.unit_data.weapon);
	}
}
