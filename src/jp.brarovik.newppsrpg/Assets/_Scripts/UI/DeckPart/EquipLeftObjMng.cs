// @file	EquipLeftObjMng.cs
// @brief	装備画面ユニットエリアマネージャ


using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


/// <summary>
/// Unit panel of the equip screen. Init blanks it, SetData fills it from one unit and its four
/// equipped items, and the ClickXxxCore handlers record which slot was picked in m_selectType.
/// </summary>
public class EquipLeftObjMng : MonoBehaviour {

	/// <summary>
	/// Null after Init. SetData stores the shown unit here, and the name text is read back from it.
	/// </summary>
	public GlobalData.UnitData		m_unitData;		// ユニットデータ
	public GameObject				m_unitIcon;		// ユニットアイコン
	public Text						m_unitName;		// ユニット名
	/// <summary>
	/// Each slot button's child at index 1 is a frame highlight, toggled by Init and
	/// SetEquipSelected. Its Image sprite is swapped between the plain and Plus variants depending
	/// on the drilling mode.
	/// </summary>
	public Button					m_atkCoreBtn;	// ATKノコ
	public Button					m_guardCoreBtn;	// GUARDノコ
	public Button					m_accelCoreBtn;	// ACCELノコ
	public Button					m_staminaCoreBtn;	// STAMINAノコ
	/// <summary>
	/// The base stat texts show the values computed with the trailing flag true. The Equip texts
	/// below show the false value minus that true value.
	/// </summary>
	public Text						m_hpText;		// ユニットHP
	public Text						m_atkText;		// ユニット攻撃力
	public Text						m_defText;		// ユニット防御力
	public Text						m_luckText;		// ユニット運
	public Text						m_criticalText;		// ユニットクリティカル
	public Text						m_speedText;	// ユニットスピード
	public Text						m_hpEquipText;		// ユニットHP
	public Text						m_atkEquipText;		// ユニット攻撃力
	public Text						m_defEquipText;		// ユニット防御力
	public Text						m_luckEquipText;	// ユニット運
	public Text						m_criticalEquipText;	// ユニットクリティカル
	public Text						m_speedEquipText;	// ユニットスピード
	/// <summary>
	/// Slot most recently clicked. Both Init and SetData reset it to NONE, so a newly shown unit
	/// never keeps an earlier selection.
	/// </summary>
	public GlobalData.EQUIP_TYPE	m_selectType;		// 選択タイプ
	/// <summary>
	/// The plain sprites are used when isDrilling is true and the Plus variants otherwise, both in
	/// Init and in SetData.
	/// </summary>
	public Sprite					m_atkCoreSprite;	// ATKノコ
	public Sprite					m_guardCoreSprite;	// GUARDノコ
	public Sprite					m_staminaCoreSprite;// STAMINAノコ
	public Sprite					m_accelCoreSprite;	// ACCELノコ
	public Sprite					m_atkCoreSpritePlus;	// ATKノコ
	public Sprite					m_guardCoreSpritePlus;	// GUARDノコ
	public Sprite					m_staminaCoreSpritePlus;// STAMINAノコ
	public Sprite					m_accelCoreSpritePlus;	// ACCELノコ

	/// <summary>
	/// Each parent is shown only when its slot's pitem id is nonzero. Its child 0 carries the
	/// EquipListIcon that SetData fills.
	/// </summary>
	public GameObject				m_atkCoreIconParent;	// ATKノコアイコン親
	public GameObject				m_guardCoreIconParent;	// GUARDノコアイコン親
	public GameObject				m_staminaCoreIconParent;// STAMINAノコアイコン親
	public GameObject				m_accelCoreIconParent;	// ACCELノコアイコン親

	/// <summary>
	/// Set through RegisterEquipListMng. While it is null, SetData skips the tab switch at its end.
	/// </summary>
	private EquipListMng m_equipListMng;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	//=============================================
	// @brief 初期化
	//=============================================
	public void Init (bool isDrilling = false) {

		// ユニットデータ情報をクリア
		m_unitData = null;

		// アイコンを非表示にする
		m_unitIcon.SetActive(false);

		// 名前はクリア
		m_unitName.text = string.Empty;

		// 各パラメータはクリア
		m_hpText.text = 0.ToString();
		// Every stat text reads "0" until SetData is called.
		m_atkText.text = 0.ToString();
		m_defText.text = 0.ToString();
		m_luckText.text = 0.ToString();
		m_criticalText.text = 0.ToString();
		m_speedText.text = 0.ToString();

		// パラメータ変動もクリア
		m_hpEquipText.text = 0.ToString();
		m_atkEquipText.text = 0.ToString();
		m_defEquipText.text = 0.ToString();
		m_luckEquipText.text = 0.ToString();
		m_criticalEquipText.text = 0.ToString();
		m_speedEquipText.text = 0.ToString();

		// 選択タイプをクリア
		m_selectType = GlobalData.EQUIP_TYPE.NONE;

		// アイコンのscale戻しておく
		m_unitIcon.GetComponent<RectTransform>().localScale = new Vector3 (1, 1, 1);

		// ボタンのハイライトを掛けておく
		m_atkCoreBtn.GetComponent<Image>().sprite = isDrilling ? m_atkCoreSprite : m_atkCoreSpritePlus;
		// Init applies the same mode rule as SetData, so the buttons already have the right look
		// before any unit is set.
		m_guardCoreBtn.GetComponent<Image>().sprite = isDrilling ? m_guardCoreSprite : m_guardCoreSpritePlus;
		m_accelCoreBtn.GetComponent<Image>().sprite = isDrilling ? m_accelCoreSprite : m_accelCoreSpritePlus;
		m_staminaCoreBtn.GetComponent<Image>().sprite = isDrilling ? m_staminaCoreSprite : m_staminaCoreSpritePlus;

		// 枠のハイライトを切る
		m_atkCoreBtn.transform.GetChild(1).gameObject.SetActive(false);
		// Turns off the selection frame of all four buttons, so no slot appears chosen until
		// SetEquipSelected is called.
		m_guardCoreBtn.transform.GetChild(1).gameObject.SetActive(false);
		m_accelCoreBtn.transform.GetChild(1).gameObject.SetActive(false);
		m_staminaCoreBtn.transform.GetChild(1).gameObject.SetActive(false);

		// 装備アイコンを非表示にする
		m_atkCoreIconParent.SetActive(false);
		// Empty equip slots stay hidden until SetData shows the slots that hold an id.
		m_guardCoreIconParent.SetActive(false);
		m_accelCoreIconParent.SetActive(false);
		m_staminaCoreIconParent.SetActive(false);
	}

	//=============================================
	// @brief データの設定
	//=============================================
	public void SetData (GlobalData.UnitData data, bool isDrilling) {

		// Becomes true only when a slot holds an id that GetEquipData resolves. It decides which
		// list tab is selected at the end.
		bool hasAnyEquip = false;

		// ユニットデータを保存しておく
		m_unitData = data;

		// ユニットアイコンを設定
		m_unitIcon.SetActive(true);
		m_unitIcon.GetComponent<UnitIcon>().SetData(data, UnitIcon.INFO_TYPE.NORMAL, false, false, false);
		// The icon is shrunk to 0.65 while a unit is shown; Init scales it back to 1.
		m_unitIcon.GetComponent<RectTransform>().localScale = new Vector3 (0.65f, 0.65f, 0.65f);

		// 名前を設定
		m_unitName.text = m_unitData.name;

		// 各パラメータを設定
		m_hpText.text = (GlobalData.GetUnitHp(data, GlobalData.GetUnitLv(data.exp), true)).ToString();
		// The level is derived from exp again on each call. The Equip texts below subtract this
		// same true-flag value from the false-flag value.
		m_atkText.text = (GlobalData.GetUnitAtk(data, GlobalData.GetUnitLv(data.exp), true)).ToString();
		m_defText.text = (GlobalData.GetUnitDef(data, GlobalData.GetUnitLv(data.exp), true)).ToString();
		m_luckText.text = (GlobalData.GetUnitLuck(data, GlobalData.GetUnitLv(data.exp), true)).ToString();
		// Critical and speed take no level argument, unlike the four stats above.
		m_criticalText.text = (GlobalData.GetUnitCritical(data, true)).ToString();
		m_speedText.text = (GlobalData.GetUnitSpeed(data, true)).ToString();

		// パラメータ変動をセット
		m_hpEquipText.text = (GlobalData.GetUnitHp(data, GlobalData.GetUnitLv(data.exp), false) - GlobalData.GetUnitHp(data, GlobalData.GetUnitLv(data.exp), true)).ToString();
		// Example for ATK: if the false-flag value is 57 and the true-flag value is 50, the text
		// shows 7. If the false-flag value is smaller, the text shows a negative number such as
		// -3.
		m_atkEquipText.text = (GlobalData.GetUnitAtk(data, GlobalData.GetUnitLv(data.exp), false) - GlobalData.GetUnitAtk(data, GlobalData.GetUnitLv(data.exp), true)).ToString();
		m_defEquipText.text = (GlobalData.GetUnitDef(data, GlobalData.GetUnitLv(data.exp), false) - GlobalData.GetUnitDef(data, GlobalData.GetUnitLv(data.exp), true)).ToString();
		m_luckEquipText.text = (GlobalData.GetUnitLuck(data, GlobalData.GetUnitLv(data.exp), false) - GlobalData.GetUnitLuck(data, GlobalData.GetUnitLv(data.exp), true)).ToString();
		m_criticalEquipText.text = (GlobalData.GetUnitCritical(data, false) - GlobalData.GetUnitCritical(data, true)).ToString();
		m_speedEquipText.text = (GlobalData.GetUnitSpeed(data, false) - GlobalData.GetUnitSpeed(data, true)).ToString();

		// 選択タイプをクリア
		m_selectType = GlobalData.EQUIP_TYPE.NONE;

		// In drilling mode a slot button is clickable only if its slot has an id that resolves to
		// an item whose limit_break_lv is below 5. An empty slot, an unresolved id or a level of 5
		// or more disables the button.
		if (isDrilling) {
			// 各ボタンの入力可否をセット
			if (data.pitem_id0 != 0) {
				var equip = GlobalData.GetEquipData(data.pitem_id0);
				// A null equip also falls into the else branch, so the button is disabled.
				if (equip != null && equip.limit_break_lv < 5) {
					m_atkCoreBtn.interactable = true;
				} else {
					m_atkCoreBtn.interactable = false;
				}
			} else {
				m_atkCoreBtn.interactable = false;
			}
			if (data.pitem_id1 != 0) {
				var equip = GlobalData.GetEquipData(data.pitem_id1);
				if (equip != null && equip.limit_break_lv < 5) {
					m_guardCoreBtn.interactable = true;
				} else {
					m_guardCoreBtn.interactable = false;
				}
			} else {
				m_guardCoreBtn.interactable = false;
			}
			if (data.pitem_id2 != 0) {
				var equip = GlobalData.GetEquipData(data.pitem_id2);
				if (equip != null && equip.limit_break_lv < 5) {
					m_accelCoreBtn.interactable = true;
				} else {
					m_accelCoreBtn.interactable = false;
				}
			} else {
				m_accelCoreBtn.interactable = false;
			}
			if (data.pitem_id3 != 0) {
				var equip = GlobalData.GetEquipData(data.pitem_id3);
				if (equip != null && equip.limit_break_lv < 5) {
					m_staminaCoreBtn.interactable = true;
				} else {
					m_staminaCoreBtn.interactable = false;
				}
			} else {
				m_staminaCoreBtn.interactable = false;
			}
		} else {
			// Outside drilling mode all four buttons are enabled, empty slots included.
			m_atkCoreBtn.interactable = true;
			m_guardCoreBtn.interactable = true;
			m_accelCoreBtn.interactable = true;
			m_staminaCoreBtn.interactable = true;
		}

		// ボタンのハイライトを掛けておく
		m_atkCoreBtn.GetComponent<Image>().sprite = isDrilling ? m_atkCoreSprite : m_atkCoreSpritePlus;

		// 装備アイコンを設定
		m_atkCoreIconParent.SetActive(data.pitem_id0 != 0);
		// The parent is shown for any nonzero id, but the icon is filled and hasAnyEquip is set
		// only when the id resolves to equip data.
		if (data.pitem_id0 != 0) {
			var equip = GlobalData.GetEquipData(data.pitem_id0);
			if (equip != null) {
				hasAnyEquip = true;
				m_atkCoreIconParent.GetChild (0).GetComponent<EquipListIcon> ().SetData (equip, false, false, false, false);
			}
		}

		// The other three slots follow the ATK pattern: sprite, parent visibility, then icon data.
		m_guardCoreBtn.GetComponent<Image>().sprite = isDrilling ? m_guardCoreSprite : m_guardCoreSpritePlus;
		m_guardCoreIconParent.SetActive(data.pitem_id1 != 0);
		if (data.pitem_id1 != 0) {
			var equip = GlobalData.GetEquipData(data.pitem_id1);
			if (equip != null) {
				hasAnyEquip = true;
				m_guardCoreIconParent.GetChild (0).GetComponent<EquipListIcon> ().SetData (equip, false, false, false, false);

			}
		}

		m_accelCoreBtn.GetComponent<Image>().sprite = isDrilling ? m_accelCoreSprite : m_accelCoreSpritePlus;
		m_accelCoreIconParent.SetActive(data.pitem_id2 != 0);
		if (data.pitem_id2 != 0) {
			var equip = GlobalData.GetEquipData(data.pitem_id2);
			if (equip != null) {
				hasAnyEquip = true;
				m_accelCoreIconParent.GetChild (0).GetComponent<EquipListIcon> ().SetData (equip, false, false, false, false);
			}
		}

		m_staminaCoreBtn.GetComponent<Image>().sprite = isDrilling ? m_staminaCoreSprite : m_staminaCoreSpritePlus;
		m_staminaCoreIconParent.SetActive(data.pitem_id3 != 0);
		if (data.pitem_id3 != 0) {
			var equip = GlobalData.GetEquipData(data.pitem_id3);
			if (equip != null) {
				hasAnyEquip = true;
				m_staminaCoreIconParent.GetChild (0).GetComponent<EquipListIcon> ().SetData (equip, false, false, false, false);
			}
		}

		// Switches the registered list to the equipped tab when at least one item resolved, and to
		// the free tab otherwise. The click is made only when m_inEquippedTab differs, so a tab
		// that already matches is left alone.
		if (m_equipListMng != null) {
			if (m_equipListMng.m_inEquippedTab != hasAnyEquip) {
				if (hasAnyEquip) {
					m_equipListMng.ClickEquipedTab ();
				} else {
					m_equipListMng.ClickFreeTab ();
				}
			}
		}
	}

	//=============================================
	// @brief ATKノコを選択状態にする
	//=============================================
	public void ClickAtkCore () {
		// Only records the slot; the frame highlight is drawn separately by SetEquipSelected.
		m_selectType = GlobalData.EQUIP_TYPE.ATK;
	}

	//=============================================
	// @brief GUARDノコを選択状態にする
	//=============================================
	public void ClickGuardCore () {
		m_selectType = GlobalData.EQUIP_TYPE.GUARD;
	}
	
	//=============================================
	// @brief ACCELノコを選択状態にする
	//=============================================
	public void ClickAccelCore () {
		// The ACCEL button maps to EQUIP_TYPE.BOOST.
		m_selectType = GlobalData.EQUIP_TYPE.BOOST;
	}
	
	//=============================================
	// @brief STAMINAノコを選択状態にする
	//=============================================
	public void ClickStaminaCore () {
		// The STAMINA button maps to EQUIP_TYPE.LIFE.
		m_selectType = GlobalData.EQUIP_TYPE.LIFE;
	}

	//=============================================
	// @brief 現在選択中のノコを示す
	//=============================================
	public void SetEquipSelected (GlobalData.EQUIP_TYPE type) {
		// Lights the child-1 frame of at most one matching button. NONE, or any type other than
		// these four, turns all four frames off.
		m_atkCoreBtn.transform.GetChild(1).gameObject.SetActive(type == GlobalData.EQUIP_TYPE.ATK);
		m_guardCoreBtn.transform.GetChild(1).gameObject.SetActive(type == GlobalData.EQUIP_TYPE.GUARD);
		m_accelCoreBtn.transform.GetChild(1).gameObject.SetActive(type == GlobalData.EQUIP_TYPE.BOOST);
		m_staminaCoreBtn.transform.GetChild(1).gameObject.SetActive(type == GlobalData.EQUIP_TYPE.LIFE);
	}

	//=============================================
	// @brief 装備リストマネージャ登録処理
	//=============================================
	public void RegisterEquipListMng (EquipListMng equipListMng) {
		// Later SetData calls use this to switch tabs; passing null stops that.
		m_equipListMng = equipListMng;
	}
}
