/*
 * Draws one unit's icon from its portrait, rarity frame and background, weapon, limit-break mark,
 * level, and, depending on the info type, an equipment count or a skill or SP level badge. SetData
 * fills it from a UnitData, and SetKeepUnitData fills it from gacha keep data without one. Update
 * keeps retrying to load the portrait or weapon sprite while either is missing. The lock icon
 * follows the current unit through a subscription to its OnLockStatusChanged event, which is moved
 * on every SetData and removed on destroy. Clicks and long presses only set the IsSelect and IsTap
 * flags for other code to read, and both are ignored while m_disableObj is active.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnitIcon : MonoBehaviour {
	/// <summary>
	/// SetData adds badges only for EQUIPMENT, SKILL and SKILL_SP. The other values just get stored
	/// in m_curInfoType.
	/// </summary>
	public enum INFO_TYPE {
		NORMAL,
		EQUIPMENT,
		SKILL,
		SKILL_SP,
		SELECT_EQUIP,		// 装備画面の装備中ユニット
		ENABLE_DESELECT,	// 装備画面の未装備ユニット
	}

	public ButtonExtention			m_iconBtn;				// ボタン.
	public RawImage					m_unitImg;				// ユニット画像
	public Image					m_frameImg;				// 枠画像
	public GameObject				m_frameHyperEvo;		// 枠画像
	public GameObject				m_effectSSR;			// SSR光エフェクト.
	public Image					m_weaponImg;			// 武器画像
	public Image					m_limitBreakLv;			// 限界突破回数
	public DisplayNumbers2D			m_lvDisplay;            // レベル表示
	public Image					m_lvMax;				// 最大.
	public Image					m_skillSpLvBase;     // スキル・SPレベル表示ベース
	public DisplayNumbers2D			m_skillSpLvDisplay;		// スキル・SPレベル表示文字
	public Image					m_equipBase;			// 装備品数
	public DisplayNumbers2D			m_equipNumDisplay;		// 装備品数表示文字
	public Image					m_lockIcon;				// ロックアイコン
	/// <summary>
	/// IsTap is set by a long press and IsSelect by a click. Init and SetData clear both; nothing
	/// here clears them after they are read.
	/// </summary>
	public bool						IsTap;					// タップしたか.
	public bool						IsSelect;				// 選ばれたか.

	public Image					m_bg;
	
	public GlobalData.UnitData		m_unitData = null;
	
	/// <summary>
	/// Indexed directly by limit_break_lv, so it needs an entry for every limit-break level a unit
	/// can have.
	/// </summary>
	public Sprite[]					m_limitBreakLvSprite;		// 限界突破.
	public Sprite					m_skillEnhancementSprite;	// スキル強化アイコン.
	public Sprite					m_skillWeakening;			// スキル弱体化アイコン.
	public Sprite					m_skillRecovery;			// スキル回復アイコン.
	public Sprite					m_skillAttack;				// スキル攻撃アイコン.
	public Sprite					m_skillSP;					// SPアイコン.
	public Image					m_new2Icon;
	public GameObject				m_disableObj = null;
	public INFO_TYPE				m_curInfoType = INFO_TYPE.NORMAL;

	[SerializeField] private GameObject	m_selectionObject;
	public enum SKILL_KIND_FOR_UNIT_ICON {
		NON,
		ENCHANCEMENT,				// 強化スキル.
		WEAKENING,					// 弱体化スキル.
		RECOVERY,					// 回復スキル.
		ATTACK,						// 攻撃スキル.
	}
	
	public static string[]			skinName = { "n", "hn", "r", "sr", "ssr"};
	public static string[]			animeName = { "brightly", "cursor", "in", "push"};
	private int						m_renderObjNo = -1;
	private const bool				m_isSpineIcon = false;
	private const int				m_normalSize = 200;
	private const int				m_spineSize = 240;

	private float WaitTime;
	/// <summary>
	/// Zero means show the unit's equipped costume (equip_pcostume_id). A nonzero value set by
	/// SetCostume overrides it, and Update reloads with the same choice.
	/// </summary>
	private uint m_costume_id = 0;
	/// <summary>
	/// Records whether SetLockSprite is subscribed to m_unitData's event, so it is unsubscribed
	/// only once and only from the object it was added to.
	/// </summary>
	private bool LockSpriteRegistered = false;
	
	void Start () {
		// Both listeners go through IconClick and IconPress, so the disable-overlay check applies
		// to every tap.
		m_iconBtn.onClick.AddListener( () => { IconClick(); } );
		m_iconBtn.onLongPress.AddListener( () => { IconPress(); } );
	}
	
	void Update () {
		// Loading is retried each frame while the texture is null, for example after a failed
		// lookup or after ResetUnitIcon. Units with card_id 0 are skipped.
		if(m_unitData != null){
			if(m_unitData.card_id != 0){
				if( m_unitImg.texture == null ){
					Sprite tex = null;
					// Uses the same costume rule as SetData and SetCostume: the equipped costume
					// when there is no override, otherwise the override with the equipped costume
					// passed as 0.
					if(m_costume_id == 0){
						tex = GlobalData.GetUnitIconSprite( m_unitData.card_id, m_unitData.rare, m_unitData.equip_pcostume_id, 0 );
					}else{
						tex = GlobalData.GetUnitIconSprite( m_unitData.card_id, m_unitData.rare, 0, m_costume_id );
					}

					if( tex != null ){
						m_unitImg.texture = tex.texture;
					}
					
					m_unitImg.enabled = ( m_unitImg.texture != null );
				}
				if( m_weaponImg.sprite == null ){
					m_weaponImg.sprite = GlobalData.GetUnitCardWeaponIconSprite( m_unitData.weapon );
					m_weaponImg.enabled = ( m_weaponImg.sprite != null );
				}
			}
		}
	}

	/// <summary>
	/// Also unsubscribes from the unit's lock event, so the UnitData no longer holds this icon's
	/// handler after it is destroyed.
	/// </summary>
	void OnDestroy(){
		EndUseRenderObj();
		UnRegisterLockSprite();
	}
	
	/// <summary>
	/// Only the render object is released here; the lock subscription stays while the icon is
	/// disabled.
	/// </summary>
	void OnDisable(){
		EndUseRenderObj();
	}
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init(){
		m_unitImg.enabled = false;
		m_frameImg.enabled = false;
		if( m_frameHyperEvo != null ){
			m_frameHyperEvo.SetActive( false );
		}
		m_weaponImg.enabled = false;
		m_limitBreakLv.enabled = false;
		m_bg.enabled = false;

		m_lvDisplay.gameObject.SetActive(false);
		m_lvMax.enabled = false;
		
		m_skillSpLvBase.enabled = false;
		m_skillSpLvDisplay.gameObject.SetActive(false);
		
		m_equipBase.enabled = false;
		m_equipNumDisplay.gameObject.SetActive(false);
		
		m_lockIcon.enabled = false;

		IsSelect = false;
		IsTap = false;
		if( m_iconBtn != null ){ m_iconBtn.interactable = false; }
		if( null != m_disableObj ){ m_disableObj.SetActive(false); }

		m_costume_id = 0;
		SetSelection(false);
	}
	
	/// <summary>
	/// isGacheScene takes the NEW badge from is_new_get instead of the unit's new_flg. is_form
	/// shows m_disableObj, which blocks clicks and long presses.
	/// </summary>
	public void SetData( GlobalData.UnitData data, INFO_TYPE info_type = INFO_TYPE.NORMAL, bool isGacheScene = false, bool is_new_get = false, bool is_form = false ){
		if( m_frameHyperEvo != null ){
			m_frameHyperEvo.SetActive( false );
		}
		IsSelect = false;
		IsTap = false;
		
		// The handler is moved from the previous unit to the new one, so the old unit's lock
		// changes no longer toggle this icon. RegisterLockSprite also shows the new unit's current
		// lock state at once.
		UnRegisterLockSprite();
		m_unitData = data;
		RegisterLockSprite();

		m_iconBtn.interactable = true;
		m_costume_id = 0;
		
		if( m_unitData != null){

			Sprite tex = GlobalData.GetUnitIconSprite( m_unitData.card_id, m_unitData.rare, m_unitData.equip_pcostume_id, 0 );
			if( tex != null ){
				m_unitImg.texture = tex.texture;
			}

			m_frameImg.sprite = GlobalData.GetUnitIconFrameSprite(m_unitData.rare);
			if( m_frameHyperEvo != null ){
				// Rarity 6 shows the extra frame and rarity 5 shows the SSR effect.
				m_frameHyperEvo.SetActive( m_unitData.rare == 6 );
			}
			if( m_effectSSR != null ){
				m_effectSSR.SetActive( m_unitData.rare == 5 );
			}
			// The background lookup is capped at 5, so a rarity 6 unit gets the rarity 5
			// background while the frame still uses 6.
			byte rare = m_unitData.rare;
			if (rare > 5){
				rare = 5;
			}
			m_bg.sprite = GlobalData.GetUnitIconBgSprite(rare);
			m_weaponImg.sprite = GlobalData.GetUnitCardWeaponIconSprite( m_unitData.weapon );
			m_limitBreakLv.sprite = m_limitBreakLvSprite[m_unitData.limit_break_lv];

			// The icon is at max when the level derived from exp reaches the cap for its
			// limit-break count. The MAX image then replaces the number, although the number is
			// still entered.
			m_lvMax.enabled = ( GlobalData.GetUnitLv( m_unitData.exp ) >= GlobalData.GetUnitLvMax( m_unitData.limit_break_lv ) );
			m_lvDisplay.gameObject.SetActive(!m_lvMax.enabled);
			m_lvDisplay.EnterNumbers( GlobalData.GetUnitLv( m_unitData.exp ) );
			
			m_skillSpLvBase.enabled = false;
            m_skillSpLvDisplay.gameObject.SetActive(false);
			
			m_equipBase.enabled = false;
			m_equipNumDisplay.gameObject.SetActive(false);


			if( m_new2Icon != null ){
				if( isGacheScene ){
					m_new2Icon.enabled = is_new_get;
				}else{
					m_new2Icon.enabled = ( m_unitData.new_flg == 1 );
				}
			}
			
			switch( info_type ){
			case INFO_TYPE.EQUIPMENT:
				m_equipBase.enabled = true;
				// Counts the four item slots that hold a positive id; ids 12, 0, 7, 0 give 2.
				int num=0;
				if( 0 < m_unitData.pitem_id0){
					num++;
				}
				if( 0 < m_unitData.pitem_id1){
					num++;
				}
				if( 0 < m_unitData.pitem_id2){
					num++;
				}
				if( 0 < m_unitData.pitem_id3){
					num++;
				}
				m_equipNumDisplay.gameObject.SetActive( true );
				m_equipNumDisplay.EnterNumbers( (uint)num );
				if( m_new2Icon != null ){ m_new2Icon.enabled = false; }

				break;
			case INFO_TYPE.SKILL:
				m_skillSpLvBase.enabled = true;
				// The kind comes from the first core of skill_id0's data. NON falls through to the
				// default case and uses the enhancement sprite.
				Battle.Script.Skills.ActiveSkillData sSkillData = GlobalData.GetSkillData( m_unitData.skill_id0 );

                switch ( GetSkillKindforUnitIcon(sSkillData) ){
				case SKILL_KIND_FOR_UNIT_ICON.ENCHANCEMENT:
					m_skillSpLvBase.sprite = m_skillEnhancementSprite;
					break;
				case SKILL_KIND_FOR_UNIT_ICON.WEAKENING:
					m_skillSpLvBase.sprite = m_skillWeakening;
					break;
				case SKILL_KIND_FOR_UNIT_ICON.RECOVERY:
					m_skillSpLvBase.sprite = m_skillRecovery;
					break;
				case SKILL_KIND_FOR_UNIT_ICON.ATTACK:
					m_skillSpLvBase.sprite = m_skillAttack;
					break;
				default:
					m_skillSpLvBase.sprite = m_skillEnhancementSprite;
					break;
				}
				m_skillSpLvDisplay.gameObject.SetActive( true );
				// Levels are stored from zero and shown one higher: skill_lv0 0 displays 1.
				m_skillSpLvDisplay.EnterNumbers( (uint)(m_unitData.skill_lv0 + 1) );
				if( m_new2Icon != null ){ m_new2Icon.enabled = false; }
                if (m_effectSSR != null)
                {
                    m_effectSSR.SetActive(false);
                }

				break;
			case INFO_TYPE.SKILL_SP:
				m_skillSpLvBase.enabled = true;
				m_skillSpLvBase.sprite = m_skillSP;
				m_skillSpLvDisplay.gameObject.SetActive(true);
				m_skillSpLvDisplay.EnterNumbers( (uint)(m_unitData.skill_lv_sp + 1) );
				if( m_new2Icon != null ){ m_new2Icon.enabled = false; }
                if(m_effectSSR != null)
                {
                    m_effectSSR.SetActive(false);
                }
				break;
			}
		}else{
			m_unitImg.texture = null;
			m_frameImg.sprite = null;
			if( m_frameHyperEvo != null ){
				m_frameHyperEvo.SetActive( false );
			}
			m_weaponImg.sprite = null;
			m_bg.sprite = null;
			m_limitBreakLv.sprite = null;
			
			m_lvMax.enabled = false;
			m_lvDisplay.gameObject.SetActive(false);
			m_lvDisplay.EnterNumbers( 0 );
			
			m_skillSpLvBase.enabled = false;
			m_skillSpLvDisplay.gameObject.SetActive(false);
			
			m_equipBase.enabled = false;
			m_equipNumDisplay.gameObject.SetActive(false);
			
			m_lockIcon.enabled = false;
		}
		// Each part is shown only if its sprite or texture was found, so a missing asset hides
		// that part.
		m_weaponImg.enabled = ( m_weaponImg.sprite != null );
		m_limitBreakLv.enabled = ( m_limitBreakLv.sprite != null );
		m_bg.enabled = ( m_bg.sprite != null );
		m_unitImg.enabled = ( m_unitImg.texture != null );
		m_frameImg.enabled = ( m_frameImg.sprite != null );
		if( m_frameHyperEvo != null ){
			m_frameHyperEvo.SetActive( m_unitData != null && m_unitData.rare == 6 );
		}

		m_curInfoType = info_type;

		// The overlay shown for is_form is what IconClick and IconPress check before setting their
		// flags.
		if( null != m_disableObj ){ m_disableObj.SetActive(is_form); }

		SetSelection(false);
	}

	public void SetSelection(bool isSelected)
    {
		// The selection object is optional; without it, selection is simply not shown.
		if (m_selectionObject == null)
        {
			return;
		}

		if (m_selectionObject.activeSelf != isSelected)
        {
			m_selectionObject.SetActive(isSelected);
		}
	}
	
	public void UpdateSelection(List<GlobalData.UnitData> selectedUnits)
    {
		// Shows the selection only when the list contains this icon's m_unitData; a null list
		// clears it.
		SetSelection (selectedUnits != null && selectedUnits.Contains (m_unitData));
	}

	/// <summary>
	/// With no unit, nothing is subscribed and the flag stays false. A lock_flg of 1 means locked.
	/// </summary>
	private void RegisterLockSprite()
    {
		if (m_unitData == null)
        {
			return;
		}
		SetLockSprite(m_unitData.lock_flg == 1);
		m_unitData.OnLockStatusChanged += SetLockSprite;
		LockSpriteRegistered = true;
	}
	private void UnRegisterLockSprite()
    {
		if (LockSpriteRegistered)
        {
			// SetData and SetKeepUnitData call this before they replace m_unitData, so the handler
			// is removed from the object it was added to.
			m_unitData.OnLockStatusChanged -= SetLockSprite;
		}
		LockSpriteRegistered = false;
	}
	private void SetLockSprite(bool isLocked)
    {
		m_lockIcon.enabled = isLocked;
	}


	/// <summary>
	/// Overrides the equipped costume by passing 0 for it. Clearing the texture first means Update
	/// retries with m_costume_id if this lookup finds nothing.
	/// </summary>
	public void SetCostume(uint costume_id)
    {
        if (m_unitData != null)
        {
            m_unitImg.texture = null;
            m_costume_id = costume_id;
            Sprite tex = GlobalData.GetUnitIconSprite(m_unitData.card_id, m_unitData.rare, 0, m_costume_id);
            if (tex != null)
            {
                m_unitImg.texture = tex.texture;
            }
        }
	}
	
	// データセット
	public void SetKeepUnitData( GachaData.GachaKeepUnitData data ){
		m_iconBtn.interactable = true;
		UnRegisterLockSprite();
		m_unitData = null;
		m_limitBreakLv.sprite = null;

		Sprite tex = GlobalData.GetUnitIconSprite( data.card_id, data.rare, 0, data.costume_id );
		if( tex != null ){
			m_unitImg.texture = tex.texture;
		}
		
		m_frameImg.sprite = GlobalData.GetUnitIconFrameSprite(data.rare);
		if( m_frameHyperEvo != null ){
			m_frameHyperEvo.SetActive( data.rare == 6 );
		}
		if( m_effectSSR != null ){
			m_effectSSR.SetActive( data.rare == 5 );
		}
		byte rare = data.rare;
		if (rare > 5){
			rare = 5;
		}
		m_bg.sprite = GlobalData.GetUnitIconBgSprite(rare);
		m_weaponImg.sprite = GlobalData.GetUnitCardWeaponIconSprite( data.weapon );
		
		m_lvMax.enabled = false;
		m_lvDisplay.gameObject.SetActive(!m_lvMax.enabled);
		m_lvDisplay.EnterNumbers( 1 );

		m_skillSpLvBase.enabled = false;
		m_skillSpLvDisplay.gameObject.SetActive(false);

		m_equipBase.enabled = false;
		m_equipNumDisplay.gameObject.SetActive(false);

		if( m_new2Icon != null ){ m_new2Icon.enabled = false; }

		m_lockIcon.enabled = false;

		m_weaponImg.enabled = ( m_weaponImg.sprite != null );
		m_limitBreakLv.enabled = ( m_limitBreakLv.sprite != null );
		m_bg.enabled = ( m_bg.sprite != null );
		m_unitImg.enabled = ( m_unitImg.texture != null );
		m_frameImg.enabled = ( m_frameImg.sprite != null );
		if( m_frameHyperEvo != null ){
			m_frameHyperEvo.SetActive( data.rare == 6 );
		}

		m_curInfoType = INFO_TYPE.NORMAL;
	}

	public void SetActiveIcon(bool on){
		
	}
	
	/// <summary>
	/// Raises the icon click event.
	/// </summary>
	public void IconClick(){
		// Clicks are ignored while the disable overlay is active in the hierarchy.
		if (null != m_disableObj && m_disableObj.activeInHierarchy) { return; }

		IsSelect = true;
		IconClickRenderObj();
	}

	/// <summary>
	/// Raises the icon press event.
	/// </summary>
	public void IconPress(){
		if (null != m_disableObj && m_disableObj.activeInHierarchy) { return; }

		IsTap = true;
	}



	/// <summary>
	/// Reads only datacoreAry[0], so skillData must be non-null with at least one core. ATTACK
	/// gives ATTACK. A STATUS buff gives RECOVERY when buff_status is RECOVERY and ENCHANCEMENT
	/// otherwise. DEBUFF or ABNORMAL gives WEAKENING, RESUSCITATION gives RECOVERY, and anything
	/// else gives NON.
	/// </summary>
	public SKILL_KIND_FOR_UNIT_ICON GetSkillKindforUnitIcon( Battle.Script.Skills.ActiveSkillData skillData ){
		Battle.Script.Skills.ActiveSkillDataCore core = skillData.datacoreAry[0];
		if( core.active_type == Battle.Script.Skills.ACTIVE_TYPE.ATTACK ){
			return SKILL_KIND_FOR_UNIT_ICON.ATTACK;
		}
		if( core.active_type == Battle.Script.Skills.ACTIVE_TYPE.STATUS ){
			if( core.status_sys == Battle.Script.Skills.STATUS_SYS.BUFF ){
				if( core.buff_status == Battle.Script.Skills.BUFF_STATUS.RECOVERY ){
					return SKILL_KIND_FOR_UNIT_ICON.RECOVERY;
				}else{
					return SKILL_KIND_FOR_UNIT_ICON.ENCHANCEMENT;
				}
			}
			if( core.status_sys == Battle.Script.Skills.STATUS_SYS.DEBUFF ){
				return SKILL_KIND_FOR_UNIT_ICON.WEAKENING;
			}
			if( core.status_sys == Battle.Script.Skills.STATUS_SYS.RESUSCITATION ){
				return SKILL_KIND_FOR_UNIT_ICON.RECOVERY;
			}
			if( core.status_sys == Battle.Script.Skills.STATUS_SYS.ABNORMAL ){
				return SKILL_KIND_FOR_UNIT_ICON.WEAKENING;
			}
		}

		return SKILL_KIND_FOR_UNIT_ICON.NON;
	}

	// アイコンのユニット画像を消す（リストビューの高速スクロール用）
	public void ResetUnitIcon(){
		m_unitImg.texture = null;
		m_unitImg.enabled = false;
	}

	private void UseRenderObj( bool inAnime ){
		if( m_unitData != null && m_renderObjNo == -1 ){
		}
	}
	
	private void EndUseRenderObj(){
		if( m_renderObjNo != -1 ){
		}
	}
	
	private void IconClickRenderObj(){
		if( m_renderObjNo != -1 && m_unitData != null ){
		}
	}
}
