/*
 * Runs the equipment drilling screen. The player picks a piece of equipment, either from a unit's
 * equipped slots or from a list of loose items, then picks a same-item material, and pays gold for
 * the next limit_break_lv. Update polls the list, left-panel and dialog selections each frame and
 * moves m_state forward. SetDrillingData draws the before/after preview, and SelectMaterial
 * enables the drilling button when the player can pay. The EquipDrilling coroutine calls the
 * server, applies the reply to the local data, shows the result dialog and waits for it to close,
 * then rebuilds the screen through OpenUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipDrillingMng : MonoBehaviour
{
	/// <summary>
	/// Provides m_statusSprite. Main stats index it directly (LIFE 0, ATK 1, GUARD 2, BOOST 3), and
	/// sub stats index it by status value minus one.
	/// </summary>
	public EquipMultiUIMng m_equipMultiUIMng;

	public Button m_materialBtn;
	public Sprite m_materialBtnDefault;

	public Text m_goldText;
	public Button m_drillingBtn;

	public GameObject m_listObj;
	public EquipLeftObjMng m_equipLeftObjMng;

	/// <summary>
	/// pitem id of the equipment being drilled, where 0 means nothing is chosen. ClickMaterialBtn
	/// returns early on 0, and SetDrillingData and EquipDrilling look it up through
	/// GlobalData.GetEquipData.
	/// </summary>
	public ulong m_selectpItemId;
	/// <summary>
	/// pitem id of the consumed material. SelectMaterial sets it only for an unlocked material, and
	/// it is deleted from GlobalData after a successful drill.
	/// </summary>
	public ulong m_selectMaterialItemId;

	/// <summary>
	/// Preview panel: the pre* objects show the equipment at its current level and the post*
	/// objects show the next level. SetDrillingData fills both.
	/// </summary>
	public GameObject m_drillingObj;
	public GameObject m_preItemIcon;
	public Text m_preItemName;
	public GameObject m_preMainStatusObj;
	public GameObject m_preSubStatusObj1;
	public GameObject m_preSubStatusObj2;
	public GameObject m_preSubStatusObj3;

	public GameObject m_postItemIcon;
	public Text m_postItemName;
	public GameObject m_postMainStatusObj;
	public GameObject m_postSubStatusObj1;
	public GameObject m_postSubStatusObj2;
	public GameObject m_postSubStatusObj3;

	/// <summary>
	/// Result dialog filled by SetResultDlgStatus. EquipDrilling stays suspended until this object
	/// is no longer active in the hierarchy.
	/// </summary>
	public GameObject m_drillingResultDlg;
	public GameObject m_resultPreItemIcon;
	public Text m_resultPreItemName;
	public GameObject m_resultPreMainStatusObj;
	public GameObject m_resultPreSubStatusObj1;
	public GameObject m_resultPreSubStatusObj2;
	public GameObject m_resultPreSubStatusObj3;

	public GameObject m_resultPostItemIcon;
	public Text m_resultPostItemName;
	public GameObject m_resultPostMainStatusObj;
	public GameObject m_resultPostSubStatusObj1;
	public GameObject m_resultPostSubStatusObj2;
	public GameObject m_resultPostSubStatusObj3;

	//選択保管用
	public GlobalData.UnitData m_selectUnitData;

	/// <summary>
	/// NONE, which Init sets, matches no branch in Update, so the screen ignores input until OpenUI
	/// sets SELECT_UNIT_EQUIP.
	/// </summary>
	public enum STATE
	{
		NONE,
		SELECT_UNIT_EQUIP,
		SELECT_EQUIP,
		SELECT_MATERIAL,
		DRILLING_EQUIP,
	}

	/// <summary>
	/// Drives both Update's polling and ClickReturnBtn's back navigation.
	/// </summary>
	STATE m_state;

	/// <summary>
	/// Shown on a post-drill sub-stat slot that the equipment does not have yet, together with "?%"
	/// text.
	/// </summary>
	public Sprite m_secretStatusSprite;

	void Start () {
	
	}
	

	/// <summary>
	/// Polls selections instead of receiving events, so each branch must clear its input or change
	/// m_state, or else it fires again on the next frame.
	/// </summary>
	void Update ()
	{
		// Reads the EquipMultiUIMng on this same GameObject, so nothing here runs unless that
		// manager is in its DRILLING state.
		if (GetComponent<EquipMultiUIMng>().State != EquipMultiUIMng.STATE.DRILLING)
		{
			return;
		}

		// A selected unit wins over a selected item. The unit list is cleared after reading so it
		// is handled once, while an item selection ends polling by moving the state to
		// SELECT_MATERIAL.
		if (m_state == STATE.SELECT_UNIT_EQUIP)
		{
			//キャラが選択されたら
			if (m_listObj.GetComponent<EquipListMng>().m_selectUnitIdList.Count > 0)
			{
				if (m_listObj.GetComponent<EquipListMng>().m_selectUnitIdList.Count > 0)
				{
					//ユニット詳細へ
					SelectUnit(m_listObj.GetComponent<EquipListMng>().m_selectUnitIdList[0]);
					// Without this clear, the same unit id would be found again next frame and
					// SelectUnit would run repeatedly.
					m_listObj.GetComponent<EquipListMng>().SelectClear();
				}
			}
			else if (m_listObj.GetComponent<EquipListMng>().m_selectItemIdList.Count > 0)
			{
				//持たない装備をここ選択したとき

				if (m_listObj.GetComponent<EquipListMng>().m_selectItemIdList.Count > 0)
				{
					// The item id list is not cleared here; SelectEquip's state change to
					// SELECT_MATERIAL keeps this branch from running again.
					SelectEquip(m_listObj.GetComponent<EquipListMng>().m_selectItemIdList[0]);
				}
			}

		}
		else if (m_state == STATE.SELECT_EQUIP)
		{
			// A slot picked on the left panel takes priority over picking another unit.
			// SelectUnitEquip leaves the state unchanged when that slot is empty.
			if (m_equipLeftObjMng.m_selectType != GlobalData.EQUIP_TYPE.NONE)
			{
				SelectUnitEquip(m_equipLeftObjMng.m_selectType);
			}else if (m_listObj.GetComponent<EquipListMng>().m_selectUnitIdList.Count > 0)
			{
				//ユニット詳細へ
				SelectUnit(m_listObj.GetComponent<EquipListMng>().m_selectUnitIdList[0]);
				m_listObj.GetComponent<EquipListMng>().SelectClear();
			}

		}
		else if (m_state == STATE.SELECT_MATERIAL)
		{
			// Only a nonzero id counts as a choice. The dialog is closed before SelectMaterial
			// runs, so the id is read while the dialog is still open.
			if (EquipListDlgManager.IsDlgOpen && EquipListDlgManager.SelectpItemId != 0)
			{
				EquipListDlgManager.CloseDlg();
				SelectMaterial(EquipListDlgManager.SelectpItemId);
			}
		}

	}

	/// <summary>
	/// Returns the screen to idle: m_state is NONE, no unit is held, no material is chosen, the
	/// cost shows 0, and both the preview and the result dialog are hidden.
	/// </summary>
	public void Init()
	{
		//リスト初期化
		m_listObj.GetComponent<EquipListMng>().Init();
		m_state = STATE.NONE;
		m_selectUnitData = null;

		//強化ボタン
		m_drillingBtn.interactable = false;

		//選択素材アイテムID
		m_selectMaterialItemId = 0;

		//ゴールド
		m_goldText.text = 0.ToString();

		//強化結果
		m_drillingObj.SetActive(false);

		//強化後ダイアログ
		m_drillingResultDlg.SetActive(false);

	}

	/// <summary>
	/// Enters the first step, SELECT_UNIT_EQUIP, and rebuilds the selection list from current data.
	/// EquipDrilling and ClickReturnBtn also call this to restart the flow.
	/// </summary>
	public void OpenUI()
	{
		m_state = STATE.SELECT_UNIT_EQUIP;

		m_listObj.SetActive(true);
		m_listObj.GetComponent<EquipListMng>().Init();

		//強化ボタン
		m_drillingBtn.interactable = false;

		//強化結果
		m_drillingObj.SetActive(false);

		m_drillingResultDlg.SetActive(false);

		//素材ボタン
		m_materialBtn.GetComponent<UnityEngine.UI.Image>().sprite = m_materialBtnDefault;
			
		// Units go into targetChara and loose equipment goes into targetEquip. Both lists are
		// handed to EquipListMng.SetMultiList.
		var charaDataList = GlobalData.GetUnitListData();
		var equipDataList = GlobalData.GetEquipListData();

		List<GlobalData.UnitData> targetChara = new List<GlobalData.UnitData>();
		List<GlobalData.EquipItemData> targetEquip = new List<GlobalData.EquipItemData>();

		m_selectMaterialItemId = 0;

		// A unit qualifies when at least one of its four slots holds an item that GlobalData can
		// find and whose limit_break_lv is below 5. For example, slots at levels 5, 5 and 3
		// qualify because of the 3, while a unit whose only slot id is unknown to GetEquipData
		// does not qualify.
		for (int i = 0; i < charaDataList.Count; i++)
		{
			//装備を持っている
			if (charaDataList[i].pitem_id0 != 0
				|| charaDataList[i].pitem_id1 != 0
				|| charaDataList[i].pitem_id2 != 0
				|| charaDataList[i].pitem_id3 != 0
			)
			{
				//装備にピンぼけ可能装備がいるか
				bool hasDrillingEquip = false;
				if (charaDataList[i].pitem_id0 != 0)
				{
					var data = GlobalData.GetEquipData(charaDataList[i].pitem_id0);
					if (data != null)
					{
						if (data.limit_break_lv < 5)
						{
							hasDrillingEquip = true;
						}
					}
				}

				if (charaDataList[i].pitem_id1 != 0)
				{
					var data = GlobalData.GetEquipData(charaDataList[i].pitem_id1);
					if (data != null)
					{
						if (data.limit_break_lv < 5)
						{
							hasDrillingEquip = true;
						}
					}
				}

				if (charaDataList[i].pitem_id2 != 0)
				{
					var data = GlobalData.GetEquipData(charaDataList[i].pitem_id2);
					if (data != null)
					{
						if (data.limit_break_lv <5)
						{
							hasDrillingEquip = true;
						}
					}
				}

				if (charaDataList[i].pitem_id3 != 0)
				{
					var data = GlobalData.GetEquipData(charaDataList[i].pitem_id3);
					if (data != null)
					{	
						if (data.limit_break_lv < 5)
						{
							hasDrillingEquip = true;
						}
					}
				}

				if (hasDrillingEquip)
				{
					targetChara.Add(charaDataList[i]);
				}
			}

		}

		//上記のキャラの選択されていない装備一覧
		for (int i = 0; i < equipDataList.Count; i++)
		{
			// Takes every item in the equipment list whose limit_break_lv is below 5, whether it
			// is equipped or not.
			if (equipDataList[i].limit_break_lv < 5)
			{
				targetEquip.Add (equipDataList [i]);
			}
		}

		//ゴールド
		m_goldText.text = 0.ToString();

		//リスト初期化
		m_listObj.GetComponent<EquipListMng>().Init();

		// Shows the filtered units and items together. Update then reads whichever the player
		// taps.
		m_listObj.GetComponent<EquipListMng>().SetMultiList(targetChara, targetEquip);

		//左
		m_equipLeftObjMng.Init(true);
	}


	/// <summary>
	/// Entry point for equipment picked straight from the list. It goes directly to material
	/// selection, resets the material button icon and disables drilling until a material is chosen.
	/// </summary>
	public void SelectEquip(ulong pitemId)
	{
		//ゴールド
		m_goldText.text = 0.ToString();

		m_selectpItemId = pitemId;

		// Moving to SELECT_MATERIAL stops Update from re-reading the item selection list.
		m_state = STATE.SELECT_MATERIAL;

		//素材ボタン
		m_materialBtn.interactable = true;
		//素材選択
		//ボタン表示をMaterialBtnにもどす
		m_materialBtn.GetComponent<UnityEngine.UI.Image>().sprite = m_materialBtnDefault;

		//強化ボタン
		m_drillingBtn.interactable = false;

		SetDrillingData();

	}

	/// <summary>
	/// Holds the unit and shows its slots on the left panel, then waits in SELECT_EQUIP. An unknown
	/// pcardId leaves the state unchanged.
	/// </summary>
	public void SelectUnit(ulong pcardId)
	{
		var data = GlobalData.GetUnitData(pcardId);
		if (data != null)
		{
			//选中装备
			m_state = STATE.SELECT_EQUIP;
			m_selectUnitData = data;

			m_equipLeftObjMng.SetData(m_selectUnitData, true);
		}
		else
		{
		}
	}

	/// <summary>
	/// Maps the slot type to the unit's pitem id (ATK to pitem_id0, GUARD to pitem_id1, BOOST to
	/// pitem_id2, LIFE to pitem_id3), the same order OpenUI scans. Any other type, or an empty
	/// slot, leaves m_selectpItemId at 0 and does nothing more.
	/// </summary>
	public void SelectUnitEquip(GlobalData.EQUIP_TYPE type)
	{
		m_selectpItemId = 0;

		switch(type)
		{
		case GlobalData.EQUIP_TYPE.ATK:
			{
				m_selectpItemId = m_selectUnitData.pitem_id0;
				break;
			}
		case GlobalData.EQUIP_TYPE.GUARD:
			{
				m_selectpItemId = m_selectUnitData.pitem_id1;
				break;
			}
		case GlobalData.EQUIP_TYPE.BOOST:
			{
				m_selectpItemId = m_selectUnitData.pitem_id2;
				break;
			}
		case GlobalData.EQUIP_TYPE.LIFE:
			{
				m_selectpItemId = m_selectUnitData.pitem_id3;
				break;
			}

		}

		//装備が選択された
		if (m_selectpItemId != 0)
		{
			//ゴールド
			m_goldText.text = 0.ToString();

			// Same setup as SelectEquip, then the left panel marks the chosen slot.
			m_state = STATE.SELECT_MATERIAL;

			//素材ボタン
			m_materialBtn.interactable = true;
			//素材選択
			//ボタン表示をMaterialBtnにもどす
			m_materialBtn.GetComponent<UnityEngine.UI.Image>().sprite = m_materialBtnDefault;

			//強化ボタン
			m_drillingBtn.interactable = false;

			SetDrillingData();

			m_equipLeftObjMng.SetEquipSelected(type);
		}
	}

	/// <summary>
	/// Draws the preview of m_selectpItemId at its current level and the next one. If the id is not
	/// found, nothing changes and the list stays visible.
	/// </summary>
	void SetDrillingData()
	{
		var select = GlobalData.GetEquipData(m_selectpItemId);

		if (select != null)
		{
			m_drillingObj.SetActive (true);
			m_listObj.SetActive (false);

			//強化値段更新
			int drillingGold = GlobalData.GetDrillingGold(select.rare, (byte)(select.limit_break_lv + 1));
			// The price is for the next level. For example, limit_break_lv 2 asks GetDrillingGold
			// for rarity and level 3. The text turns red when the user's gold is below that price.
			m_goldText.text = drillingGold.ToString();

			if ((long)GlobalData.GetUserData ().gold >= drillingGold)
			{
				m_goldText.color = Color.white;
			}
			else
			{
				//赤文字
				m_goldText.color = Color.red;
			}

			//画像
			Sprite mainStatusSprite = null;
			GlobalData.EQUIP_STATUS type = GlobalData.EQUIP_STATUS.NONE;
			// The equipment type picks both the main-stat sprite and the EQUIP_STATUS passed to
			// GetEquipLvStatus. An unlisted type leaves the sprite null and the status NONE.
			switch (select.type)
			{
			case GlobalData.EQUIP_TYPE.ATK:
				{
					mainStatusSprite = m_equipMultiUIMng.m_statusSprite [1];
					type = GlobalData.EQUIP_STATUS.ATK;
					break;
				}
			case GlobalData.EQUIP_TYPE.GUARD:
				{
					mainStatusSprite = m_equipMultiUIMng.m_statusSprite [2];
					type = GlobalData.EQUIP_STATUS.DEF;
					break;
				}
			case GlobalData.EQUIP_TYPE.BOOST:
				{
					mainStatusSprite = m_equipMultiUIMng.m_statusSprite [3];
					type = GlobalData.EQUIP_STATUS.SPEED;
					break;
				}
			case GlobalData.EQUIP_TYPE.LIFE:
				{
					mainStatusSprite = m_equipMultiUIMng.m_statusSprite [0];
					type = GlobalData.EQUIP_STATUS.HP;
					break;
				}

			}

			//前
			//アイテム
			m_preItemIcon.transform.GetChild(0).GetComponent<EquipListIcon>().SetData(select, false, false, false, false);
			// The post icon uses SetDrillingData rather than SetData, unlike the pre icon.
			m_postItemIcon.transform.GetChild(0).GetComponent<EquipListIcon>().SetDrillingData(select);

			m_preItemName.text = select.name;
			m_postItemName.text = select.name;


			//メインステータス
			m_preMainStatusObj.GetComponent<Image>().sprite = mainStatusSprite;
			m_preMainStatusObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(select.status, (byte)(select.limit_break_lv),true, type).ToString() + "%";

			m_postMainStatusObj.GetComponent<Image>().sprite = mainStatusSprite;
			// The same base status as the pre side, evaluated at limit_break_lv + 1, so the two
			// texts show the main-stat change.
			m_postMainStatusObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(select.status, (byte)(select.limit_break_lv+1),true ,type).ToString() + "%";

			//サブステータス
			m_preSubStatusObj1.SetActive(select.bonus0 != 0);
			// A sub-stat slot is shown only when its bonus level is nonzero. The post side starts
			// with the same visibility and is adjusted below.
			m_preSubStatusObj2.SetActive(select.bonus1 != 0);
			m_preSubStatusObj3.SetActive(select.bonus2 != 0);

			m_postSubStatusObj1.SetActive(select.bonus0 != 0);
			m_postSubStatusObj2.SetActive(select.bonus1 != 0);
			m_postSubStatusObj3.SetActive(select.bonus2 != 0);

			// Sub-stat sprites are assigned to all three slots, hidden or not, using index status
			// - 1. For example, status value 1 uses m_statusSprite[0].
			var bonusData = GlobalData.GetEquipBonusData(select.bonus_id);
			if (bonusData != null)
			{
				//装備前
				//画像
				m_preSubStatusObj1.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status0 - 1];
				m_preSubStatusObj2.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status1 - 1];
				m_preSubStatusObj3.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status2 - 1];

				//数値
				if (m_preSubStatusObj1.activeSelf)
				{

					// Pre values use the current bonus level. The false argument separates sub
					// stats from the main-stat calls above.
					m_preSubStatusObj1.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status0_param, (byte)(select.bonus0), false, bonusData.status0).ToString() + "%";
				}
				if (m_preSubStatusObj2.activeSelf)
				{
					m_preSubStatusObj2.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status1_param, (byte)(select.bonus1), false, bonusData.status1).ToString() + "%";
				}

				if (m_preSubStatusObj3.activeSelf)
				{
					m_preSubStatusObj3.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status2_param, (byte)(select.bonus2), false, bonusData.status2).ToString() + "%";
				}

				//装備後
				//画像
				m_postSubStatusObj1.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status0 - 1];
				m_postSubStatusObj2.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status1 - 1];
				m_postSubStatusObj3.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status2 - 1];

				//数値
				if (m_postSubStatusObj1.activeSelf)
				{
					m_postSubStatusObj1.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status0_param, (byte)(select.bonus0), false, bonusData.status0).ToString() + "%";
					// An existing post slot keeps its computed value only at bonus level 5 or
					// more. Below that, the text is replaced with "?%".
					if (select.bonus0 < 5)
					{
						m_postSubStatusObj1.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "?%";
					}
				}
				else
				{
					// A post slot 1 with no bonus is forced visible as a secret slot. Slots 2 and
					// 3 do this only when the slot before them has a bonus. Example: bonus0 3,
					// bonus1 0, bonus2 0 gives slot 1 "?%" (3 is below 5), slot 2 secret "?%", and
					// slot 3 hidden.
					m_postSubStatusObj1.GetComponent<Image>().sprite = m_secretStatusSprite;
					m_postSubStatusObj1.SetActive(true);
					m_postSubStatusObj1.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "?%";

				}
				if (m_postSubStatusObj2.activeSelf)
				{
					m_postSubStatusObj2.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status1_param, (byte)(select.bonus1), false, bonusData.status1).ToString() + "%";
					if (select.bonus1 < 5)
					{
						m_postSubStatusObj2.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "?%";
					}
				}
				else if (select.bonus0 > 0)
				{
					m_postSubStatusObj2.GetComponent<Image>().sprite = m_secretStatusSprite;
					m_postSubStatusObj2.SetActive(true);
					m_postSubStatusObj2.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "?%";

				}

				if (m_postSubStatusObj3.activeSelf)
				{
					m_postSubStatusObj3.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status2_param, (byte)(select.bonus2), false, bonusData.status2).ToString() + "%";
					if (select.bonus2 < 5)
					{
						m_postSubStatusObj3.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "?%";
					}
				}
				else if (select.bonus1 > 0)
				{
					m_postSubStatusObj3.GetComponent<Image>().sprite = m_secretStatusSprite;
					m_postSubStatusObj3.SetActive(true);
					m_postSubStatusObj3.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "?%";
				}
			}
		}
	}

	/// <summary>
	/// Records a material, shows its icon on the material button and refreshes the cost. Drilling
	/// is enabled whenever the user has enough gold.
	/// </summary>
	public void SelectMaterial(ulong pitemId)
	{
		//素材として選択できるのは同名装備のみ
		var materialData = GlobalData.GetEquipData(pitemId);
		if (materialData != null)
		{
			// Nothing is updated if the target equipment can no longer be found.
			var select = GlobalData.GetEquipData(m_selectpItemId);
			if (select != null)
			{
				//ロック中以外、強化上限未満
				if (materialData.lock_flg == 0 
					&& select.limit_break_lv < 5)
				{
					// A locked material, or a target already at level 5, leaves
					// m_selectMaterialItemId at its previous value.
					m_selectMaterialItemId = pitemId;
				}

				//強化値段更新
				int drillingGold = GlobalData.GetDrillingGold(select.rare, (byte)(select.limit_break_lv + 1));
				// Only gold affects the button here; the lock and level checks above decide only
				// whether the id is recorded.
				m_drillingBtn.interactable = (long)GlobalData.GetUserData().gold >= drillingGold;
				m_goldText.text = drillingGold.ToString();

				//ボタンアイコンを装備にする
				m_materialBtn.GetComponent<UnityEngine.UI.Image>().sprite = GlobalData.GetEquipItemIconSprite(materialData.type, materialData.shape, materialData.rare);
			}
		}
		else
		{
			// An unknown material id disables drilling without changing the stored material.
			m_drillingBtn.interactable = false;
		}

	}

	//強化ボタン
	public void ClickDrillingBtn()
	{
		// Runs the drilling as a coroutine so it can wait for the server and then for the result
		// dialog.
		StartCoroutine(EquipDrilling());
	}

	//サーバー返信
	public struct DrillingServerReply
	{
		/// <summary>
		/// Read from the last value the server coroutine yields. The three bonus fields replace the
		/// equipment's sub-stat levels when success is true.
		/// </summary>
		public bool success;
		public byte bonus0;
		public byte bonus1;
		public byte bonus2;
	}


	//強化
	public IEnumerator EquipDrilling()
	{
		//読み込み開始
		LoadWaitDlgManager.LoadStart(true, 0.5f);

		// The wait dialog is started before these lookups; every path below ends it with LoadEnd.
		GlobalData.EquipItemData select = GlobalData.GetEquipData(m_selectpItemId);
		GlobalData.EquipItemData data = GlobalData.GetEquipData(m_selectMaterialItemId);
		// A copy taken before any change, so the result dialog can compare old and new values
		// after select is modified.
		GlobalData.EquipItemData pre = select.Clone();


		// The same price as the preview: rarity with limit_break_lv + 1.
		uint gold = (uint)GlobalData.GetDrillingGold(select.rare, (byte)(select.limit_break_lv + 1));

		//資金チェック
		if (gold <= GlobalData.GetUserData().gold)
		{
			//サーバー処理
			IEnumerator serverRequest = ServerData.SendEquipDrilling(gold, m_selectpItemId, (byte)(select.limit_break_lv + 1), m_selectMaterialItemId);
			// Yielding the enumerator makes Unity run the request to completion, which leaves its
			// final yielded value in Current.
			yield return serverRequest;

			LoadWaitDlgManager.LoadEnd();

			// LoadEnd has already run, so an early return here leaves no wait dialog open and
			// skips OpenUI.
			if (ErrorDialogManager.IsReturn ()) {
				//エラー時リターン
				yield break;
			}

			//サーバー返信
			if (serverRequest.Current is DrillingServerReply) {
				// The type check means any other final value, or none, skips the local update
				// while still rebuilding the screen.
				DrillingServerReply reply = (DrillingServerReply)serverRequest.Current;
					
				if (reply.success)
				{
					// Gold is read again and the price computed before the request is subtracted.
					uint postGold = GlobalData.GetUserData().gold - gold;
					GlobalData.UpdateUserGold(postGold);

					//消費装備をデータ削除
					GlobalData.DelEquipData(m_selectMaterialItemId);

					//パラメータ書き換え
					select.limit_break_lv += 1;
					// The server's bonus levels overwrite the local ones, and the level rises by
					// exactly one.
					select.bonus0 = reply.bonus0;
					select.bonus1 = reply.bonus1;
					select.bonus2 = reply.bonus2;

					// This turns the result dialog on, which the wait loop below depends on.
					SetResultDlgStatus(pre, select);

					// Yields one frame before checking, then stays suspended until the dialog is
					// no longer active in the hierarchy.
					yield return null;
					while (m_drillingResultDlg.activeInHierarchy)
					{
						yield return null;
					}

					// The changed equipment is written back only after the dialog closes.
					GlobalData.UpdateEquipData(select);

				}
			}
			// Runs after success, failure, or an unrecognised reply, so the candidate lists
			// reflect the new level and the removed material.
			OpenUI();
		}
		else
		{
			//読み込み終了
			LoadWaitDlgManager.LoadEnd();
		}
	}

	/// <summary>
	/// Fills the result dialog from the clone taken before drilling and the changed equipment. Main
	/// stats use each side's own level; sub-stat sprites and parameters come from pre.bonus_id for
	/// both sides.
	/// </summary>
	void SetResultDlgStatus(GlobalData.EquipItemData pre, GlobalData.EquipItemData post)
	{
		m_drillingResultDlg.SetActive(true);
		Sprite mainStatusSprite = null;
		GlobalData.EQUIP_STATUS type = GlobalData.EQUIP_STATUS.NONE;
		// The same mapping as SetDrillingData; post uses pre.type for its main stat too.
		switch (pre.type)
		{
		case GlobalData.EQUIP_TYPE.ATK:
			{
				mainStatusSprite = m_equipMultiUIMng.m_statusSprite [1];
				type = GlobalData.EQUIP_STATUS.ATK;
				break;
			}
		case GlobalData.EQUIP_TYPE.GUARD:
			{
				mainStatusSprite = m_equipMultiUIMng.m_statusSprite [2];
				type = GlobalData.EQUIP_STATUS.DEF;
				break;
			}
		case GlobalData.EQUIP_TYPE.BOOST:
			{
				mainStatusSprite = m_equipMultiUIMng.m_statusSprite [3];
				type = GlobalData.EQUIP_STATUS.SPEED;
				break;
			}
		case GlobalData.EQUIP_TYPE.LIFE:
			{
				mainStatusSprite = m_equipMultiUIMng.m_statusSprite [0];
				type = GlobalData.EQUIP_STATUS.HP;
				break;
			}

		}

		//アイテム
		m_resultPreItemIcon.transform.GetChild(0).GetComponent<EquipListIcon>().SetData(pre, false, false, false, false);
		m_resultPostItemIcon.transform.GetChild(0).GetComponent<EquipListIcon>().SetData(post, false, false, false, false);

		m_resultPreItemName.text = pre.name;
		// Both names come from pre; drilling does not change the name field.
		m_resultPostItemName.text = pre.name;


		//メインステータス
		m_resultPreMainStatusObj.GetComponent<Image>().sprite = mainStatusSprite;
		m_resultPreMainStatusObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(pre.status, (byte)(pre.limit_break_lv), true, type).ToString() + "%";

		m_resultPostMainStatusObj.GetComponent<Image>().sprite = mainStatusSprite;
		// The post main stat uses post.limit_break_lv, which EquipDrilling has already raised by
		// one.
		m_resultPostMainStatusObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(post.status, post.limit_break_lv, true, type).ToString() + "%";

		//サブステータス
		m_resultPreSubStatusObj1.SetActive(pre.bonus0 != 0);
		m_resultPreSubStatusObj2.SetActive(pre.bonus1 != 0);
		m_resultPreSubStatusObj3.SetActive(pre.bonus2 != 0);

		// Unlike the preview, there are no "?%" or secret slots here: a post slot shows only if
		// its new bonus level is nonzero.
		m_resultPostSubStatusObj1.SetActive(post.bonus0 != 0);
		m_resultPostSubStatusObj2.SetActive(post.bonus1 != 0);
		m_resultPostSubStatusObj3.SetActive(post.bonus2 != 0);

		var bonusData = GlobalData.GetEquipBonusData(pre.bonus_id);
		if (bonusData != null)
		{
			//装備前
			//画像
			m_resultPreSubStatusObj1.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status0 - 1];
			m_resultPreSubStatusObj2.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status1 - 1];
			m_resultPreSubStatusObj3.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status2 - 1];

			//数値 
			if (m_resultPreSubStatusObj1.activeSelf)
			{
				m_resultPreSubStatusObj1.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status0_param, (byte)(pre.bonus0), false, bonusData.status0).ToString() + "%";
			}

			if (m_resultPreSubStatusObj2.activeSelf)
			{
				m_resultPreSubStatusObj2.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status1_param, (byte)(pre.bonus1), false, bonusData.status1).ToString() + "%";
			}

			if (m_resultPreSubStatusObj3.activeSelf)
			{
				m_resultPreSubStatusObj3.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status2_param, (byte)(pre.bonus2), false, bonusData.status2).ToString() + "%";
			}


			//画像
			m_resultPostSubStatusObj1.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status0 - 1];
			m_resultPostSubStatusObj2.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status1 - 1];
			m_resultPostSubStatusObj3.GetComponent<Image>().sprite = m_equipMultiUIMng.m_statusSprite[(int)bonusData.status2 - 1];

			//数値 
			if (m_resultPostSubStatusObj1.activeSelf)
			{
				m_resultPostSubStatusObj1.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status0_param, (byte)(post.bonus0), false, bonusData.status0).ToString() + "%";
			}

			if (m_resultPostSubStatusObj2.activeSelf)
			{
				m_resultPostSubStatusObj2.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status1_param, (byte)(post.bonus1), false, bonusData.status1).ToString() + "%";
			}

			if (m_resultPostSubStatusObj3.activeSelf)
			{
				m_resultPostSubStatusObj3.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = GlobalData.GetEquipLvStatus(bonusData.status2_param, (byte)(post.bonus2), false, bonusData.status2).ToString() + "%";
			}



			//前後比較 
			if (pre.bonus0 < post.bonus0)
			{
				// Wraps a risen sub-stat value in a rich-text red colour tag. It must run after
				// the value text is written above, since it wraps that text.
				string temp = "<color=#ff0000>" + m_resultPostSubStatusObj1.transform.GetChild(0).GetChild(0).GetComponent<Text>().text + "</color>";
				m_resultPostSubStatusObj1.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = temp;
			}

			if (pre.bonus1 < post.bonus1)
			{
				string temp = "<color=#ff0000>" + m_resultPostSubStatusObj2.transform.GetChild(0).GetChild(0).GetComponent<Text>().text + "</color>";
				m_resultPostSubStatusObj2.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = temp;
			}

			if (pre.bonus2 < post.bonus2)
			{
				string temp = "<color=#ff0000>" + m_resultPostSubStatusObj3.transform.GetChild(0).GetChild(0).GetComponent<Text>().text + "</color>";
				m_resultPostSubStatusObj3.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = temp;
			}

		}



	}

	//素材ボタン
	public void ClickMaterialBtn()
	{
		//装備されていない
		if (m_selectpItemId == 0)
		{
			// Material selection needs a chosen target first.
			return;
		}

		//同名装備
		GlobalData.EquipItemData data = GlobalData.GetEquipData(m_selectpItemId);
		// If the target can no longer be found, no dialog opens and the state stays unchanged.
		if (data != null)
		{
			// 選択可能な装備
			var target = new List<GlobalData.EquipItemData>();

			var equipList = GlobalData.GetEquipListData();
			if (equipList != null)
			{
				//ロック装備と自分選択装備を覗いた同じ装備
				for (int i = 0; i < equipList.Count; i++)
				{
					// Candidates are unlocked items with the same item_id as the target, excluding
					// the target's own pitem id. An empty list still opens the dialog.
					if (equipList[i].lock_flg == 0 
						&& equipList[i].pitem_id != m_selectpItemId
						&& data.item_id == equipList[i].item_id)
					{
						target.Add(equipList[i]);
					}
				}

				// Update's SELECT_MATERIAL branch picks up the dialog's choice.
				m_state = STATE.SELECT_MATERIAL;
				EquipListDlgManager.OpenMaterialDlg(target);
			}
		}
	}

	/// <summary>
	/// Returns true only from the first step, after resetting with Init, which lets the caller
	/// leave the screen. The later steps go back to the first step through OpenUI and return false.
	/// In NONE nothing happens and false is returned.
	/// </summary>
	public bool ClickReturnBtn()
	{
		if (m_state == STATE.SELECT_UNIT_EQUIP)
		{
			Init(); 
			return true;
		}
		if (m_state == STATE.SELECT_EQUIP)
		{
			// OpenUI sets SELECT_UNIT_EQUIP, so the checks below no longer match and the rebuild
			// happens only once.
			OpenUI();
		}

		if (m_state == STATE.SELECT_MATERIAL)
		{
			OpenUI();
		}

		if (m_state == STATE.DRILLING_EQUIP)
		{
			OpenUI();
		}

		return false;
	}


}
