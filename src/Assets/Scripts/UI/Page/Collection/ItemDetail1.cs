/*
 * One unit icon cell. SetData fills the portrait, frame, weapon and background sprites from the
 * unit data and enables each image only if its sprite exists. Init empties the cell and disables
 * its button. A click sets IsSelect and a long press sets IsTap; this class never clears these
 * flags after setting them.
 */
using UnityEngine;

public class ItemDetail1 : MonoBehaviour
{
	public ButtonExtention	m_iconBtn;
	public UnityEngine.UI.Image	m_unitImg;
	public UnityEngine.UI.Image	m_frameImg;
	public UnityEngine.UI.Image	m_weaponImg;

	public bool IsTap = false;		// 長押しの判定用
	public bool IsSelect = false;

	public UnityEngine.UI.Image m_bg;
	
	// ユニットデータ
	public GlobalData.UnitData	m_unitData;
	
	// Use this for initialization
	void Start ()
	{
		m_iconBtn.onClick.AddListener(()=>{
			IconClick();
		});
		
		m_iconBtn.onLongPress.AddListener(()=>{
			IconPress();
		});
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Tries the portrait sprite again each frame while a real unit is set but no sprite is
		// assigned yet, and shows the image once one is found.
		if( m_unitData != null && m_unitData.card_id != 0 && m_unitImg.sprite == null )
		{
			m_unitImg.sprite = GlobalData.GetUnitIconSprite(m_unitData.card_id, m_unitData.rare, m_unitData.equip_pcostume_id);
			m_unitImg.enabled = m_unitImg.sprite != null;
		}
	}
	
	public void Init()
	{
		m_unitData = null;
		m_unitImg.enabled = false;
		m_frameImg.enabled = false;
		m_weaponImg.enabled = false;
		m_bg.enabled = false;
		IsSelect = false;
		IsTap = false;
		m_iconBtn.interactable = false;
	}
	
	public void SetData(GlobalData.UnitData data)
	{
		m_unitData = data;
		
		// The button becomes clickable even when data is null. In that case the sprites from
		// before stay in place and decide which images are visible.
		m_iconBtn.interactable = true;
		
		if( m_unitData != null )
		{
			m_unitImg.sprite = GlobalData.GetUnitIconSprite(m_unitData.card_id, m_unitData.rare, m_unitData.equip_pcostume_id);
			m_frameImg.sprite = GlobalData.GetUnitIconFrameSprite(m_unitData.rare);
			m_weaponImg.sprite = GlobalData.GetUnitCardWeaponIconSprite(m_unitData.weapon);
			m_bg.sprite = GlobalData.GetUnitIconBgSprite(m_unitData.rare);
		}
		
		m_unitImg.enabled = m_unitImg.sprite != null;
		m_frameImg.enabled = m_frameImg.sprite != null;
		m_weaponImg.enabled = m_weaponImg.sprite != null;
		m_bg.enabled = m_bg.sprite != null;
	}
	
	public void IconClick()
	{
		IsSelect = true;
	}
	
	public void IconPress()
	{
		IsTap = true;
	}
}
