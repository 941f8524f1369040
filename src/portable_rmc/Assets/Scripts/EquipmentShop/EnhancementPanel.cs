/*
 * Drives the equipment enhancement screen. Show looks up the target item, prices the next level
 * and fills the before and after slots, hiding the surrounding list UI. OnMaterialSelect opens a
 * picker of unlocked copies that share the target's item id, and WaitForMaterial polls that picker
 * each frame until a valid choice enables the confirm button. OnConfirm first asks, through the
 * warning dialog, to unequip the material from any unit; HandleEnhancement then sends the request,
 * applies the reply to local data and opens the result dialog. CloseEnhancement restores the
 * hidden panels from the states saved on open.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class EnhancementPanel : MonoBehaviour
{
  #region serialized fields
  [SerializeField] EquipItemConfirmationSlot m_itemSlotOld;
  [SerializeField] EquipItemConfirmationSlot m_itemSlotNew;
  [Space]
  [SerializeField] EnhancementResultDlg m_resultDlg;
  [SerializeField] EnhancementCharWarningDlg m_warningDlg;
  [Space]
  [SerializeField] Text m_goldLabelText;
  [SerializeField] Image m_materialIconImg;
  [SerializeField] Button m_confirmBtn;
  [Space]
  // For hiding
  [SerializeField] GameObject m_unitSortContainer;
  [SerializeField] GameObject m_itemSortContainer;
  [SerializeField] GameObject m_scrollList;
  [SerializeField] GameObject m_tabs;
  #endregion

  #region properties
  public bool IsOpen { get { return gameObject.activeSelf; } }
  #endregion

  #region public methods
  /// <summary>
  /// Order matters here: the icon is reset and the surrounding panels are hidden before the item
  /// lookup, so a missing item still goes through OnCancel and CloseEnhancement with saved panel
  /// states.
  /// </summary>
  public void Show(EquipItemManager manager, ulong pitemId, Action confirmedCallback, Action cancelledCallback)
  {
    // The first Show captures the icon's inspector sprite as the default. Later calls restore it,
    // because WaitForMaterial replaces it with the chosen material's icon.
    if (m_materialButtonDefaultSprite == null)
    {
      m_materialButtonDefaultSprite = m_materialIconImg.sprite;
    }
    else if (m_materialIconImg.sprite != m_materialButtonDefaultSprite)
    {
      m_materialIconImg.sprite = m_materialButtonDefaultSprite;
    }

    // Confirm stays disabled until WaitForMaterial accepts a material.
    SetConfirmButtonInactive();
    OpenEnhancement();

    m_manager = manager;
    m_confirmedCallback = confirmedCallback;
    m_cancelledCallback = cancelledCallback;

    m_currentItem = GlobalData.GetEquipData(pitemId);

    if (m_currentItem != null)
    {
      // The cost is for the next level; for example, an item at limit_break_lv 2 is priced for
      // level 3. The label turns red when the user's gold is below that cost.
      int gold = GlobalData.GetDrillingGold(m_currentItem.rare, m_currentItem.limit_break_lv + 1);
      m_goldLabelText.text = gold.ToString();
      if (GlobalData.GetUserData().gold < gold)
      {
        m_goldLabelText.color = Color.red;
      }
      else
      {
        m_goldLabelText.color = Color.white;
      }

      // Both slots show the same item with a different boolean flag, and each slot receives the
      // other slot's UpdateIcon as its callback.
      m_itemSlotOld.Set(m_manager, m_currentItem, false, m_itemSlotNew.UpdateIcon);
      m_itemSlotNew.Set(m_manager, m_currentItem, true, m_itemSlotOld.UpdateIcon);
    }
    else
    {
      // When there is no such item, the panel backs out through the cancel path, which also
      // restores the hidden panels.
      OnCancel();
    }
  }

  /// <summary>
  /// Saves each panel's active state before hiding it. CloseEnhancement reads these entries, so it
  /// needs an earlier OpenEnhancement. A fresh dictionary on each call keeps a second Show from
  /// throwing on duplicate keys.
  /// </summary>
  void OpenEnhancement()
  {
    // Hide the multiple panels that will interfere with Equipment Enhancement
    m_objectStates = new Dictionary<GameObject, bool>();
    m_objectStates.Add(m_unitSortContainer, m_unitSortContainer.activeSelf);
    m_objectStates.Add(m_itemSortContainer, m_itemSortContainer.activeSelf);
    m_objectStates.Add(m_scrollList, m_scrollList.activeSelf);
    m_objectStates.Add(m_tabs, m_tabs.activeSelf);

    m_unitSortContainer.SetActive(false);
    m_itemSortContainer.SetActive(false);
    m_scrollList.SetActive(false);
    m_tabs.SetActive(false);

    gameObject.SetActive(true);
  }

  /// <summary>
  /// Callbacks are cleared first so none outlives this session. Panels return to their saved states
  /// rather than being forced on, and then the manager refreshes its lists.
  /// </summary>
  public void CloseEnhancement()
  {
    m_confirmedCallback = null;
    m_cancelledCallback = null;

    gameObject.SetActive(false);

    // Show the panels that were active previously
    m_unitSortContainer.SetActive(m_objectStates[m_unitSortContainer]);
    m_itemSortContainer.SetActive(m_objectStates[m_itemSortContainer]);
    m_scrollList.SetActive(m_objectStates[m_scrollList]);
    m_tabs.SetActive(m_objectStates[m_tabs]);

    m_manager.RefreshContentPanel();
    m_manager.RefreshCharacterItems();
  }
  #endregion

  #region private methods
  void SetConfirmButtonInactive()
  {
    m_confirmBtn.interactable = false;
    m_confirmBtn.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.3f);
  }

  void SetConfirmButtonActive()
  {
    m_confirmBtn.interactable = true;
    m_confirmBtn.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1);
  }

  public void OnMaterialSelect()
  {
    // Picking a material needs a target item.
    if (m_currentItem == null)
    {
      return;
    }

    List<GlobalData.EquipItemData> source = new List<GlobalData.EquipItemData>();
    if (GlobalData.GetEquipListData() != null)
    {
      // We can only drill an item with another of the same item id, and we cannot be the same item instance.
      for (int i = 0; i < GlobalData.GetEquipListData().Count; i++)
      {
        // A candidate must be unlocked (lock_flg 0), be a different instance by reference, and
        // share item_id. For example, three unlocked copies of one item_id, including the target
        // itself, give a picker with two entries.
        if (
          GlobalData.GetEquipListData()[i].lock_flg == 0 &&
          GlobalData.GetEquipListData()[i] != m_currentItem && GlobalData.GetEquipListData()[i].item_id == m_currentItem.item_id
        )
        {
          source.Add(GlobalData.GetEquipListData()[i]);
        }
      }

      // The picker opens even when the candidate list is empty.
      EquipListDlgManager.OpenMaterialDlg(source);
      StartCoroutine(WaitForMaterial());
    }
  }

  /// <summary>
  /// Polls once per frame while the picker is open. A positive SelectpItemId means a choice was
  /// made; the picker is closed, which ends the loop after this frame, and the chosen item is
  /// checked.
  /// </summary>
  IEnumerator WaitForMaterial()
  {
    while (EquipListDlgManager.IsDlgOpen == true)
    {
      if (EquipListDlgManager.SelectpItemId > 0)
      {
        EquipListDlgManager.CloseDlg();

        m_currentMaterial = GlobalData.GetEquipData(EquipListDlgManager.SelectpItemId);

        // A material is accepted only if it is unlocked and the target is below limit_break_lv 5.
        // Otherwise the material is dropped and the confirm button keeps its previous state.
        if (m_currentMaterial.lock_flg == 0 && m_currentItem.limit_break_lv < 5)
        {
          int gold = GlobalData.GetDrillingGold(m_currentItem.rare, m_currentItem.limit_break_lv + 1);
          // Confirm is enabled only when the user can pay the cost.
          if (GlobalData.GetUserData().gold >= gold)
          {
            SetConfirmButtonActive();
            m_goldLabelText.color = Color.white;
          }
          else
          {
            SetConfirmButtonInactive();
            m_goldLabelText.color = Color.red;
          }
          m_goldLabelText.text = gold.ToString();

          m_materialIconImg.sprite = GlobalData.GetEquipItemIconSprite(m_currentMaterial.type, m_currentMaterial.shape, m_currentMaterial.rare);
        }
        else
        {
          m_currentMaterial = null;
        }
      }
      yield return null;
    }
  }

  /// <summary>
  /// Appended after the unit's name to ask the player to confirm taking the material off that unit.
  /// </summary>
  readonly string WARNING_MESSAGE = "の装備コアを\n外しますがよろしいですか？";
  public void OnConfirm()
  {
    // A non-zero unit id means the material is equipped. In that case HandleEnhancement starts
    // only from the warning dialog's confirm action.
    if (GlobalData.GetEquipUnit(m_currentMaterial.pitem_id) != 0)
    {
      var unit = GlobalData.GetUnitData(GlobalData.GetEquipUnit(m_currentMaterial.pitem_id));
      m_warningDlg.Show(unit.name + WARNING_MESSAGE, () =>
      {
        // Each of the unit's four slots (ATK, GUARD, BOOST, LIFE) that holds the material is
        // cleared to 0 locally.
        if (unit.pitem_id0 == m_currentMaterial.pitem_id)
        {
          GlobalData.UpdateUnitEquip(unit.pcard_id, 0, GlobalData.EQUIP_TYPE.ATK);
        }
        if (unit.pitem_id1 == m_currentMaterial.pitem_id)
        {
          GlobalData.UpdateUnitEquip(unit.pcard_id, 0, GlobalData.EQUIP_TYPE.GUARD);
        }
        if (unit.pitem_id2 == m_currentMaterial.pitem_id)
        {
          GlobalData.UpdateUnitEquip(unit.pcard_id, 0, GlobalData.EQUIP_TYPE.BOOST);
        }
        if (unit.pitem_id3 == m_currentMaterial.pitem_id)
        {
          GlobalData.UpdateUnitEquip(unit.pcard_id, 0, GlobalData.EQUIP_TYPE.LIFE);
        }

        // The unit is read again so HandleEnhancement sends the updated slot ids to the server.
        unit = GlobalData.GetUnitData(unit.pcard_id);

        StartCoroutine(HandleEnhancement(unit));
      });
    }
    else
    {
      StartCoroutine(HandleEnhancement());
    }
  }

  /// <summary>
  /// unit is non-null only when the material was just unequipped; its new slot layout is sent
  /// before the enhancement request.
  /// </summary>
  IEnumerator HandleEnhancement(GlobalData.UnitData unit = null)
  {
    // Cache the item
    var m_oldItem = m_currentItem.Clone();
    // The clone taken just above is what the result dialog compares against. If gold is short, the
    // coroutine ends without any request or loading indicator.
    uint goldRequirement = (uint)GlobalData.GetDrillingGold(m_currentItem.rare, m_currentItem.limit_break_lv + 1);
    if (GlobalData.GetUserData().gold < goldRequirement)
      yield break;


    LoadWaitDlgManager.LoadStart(true, 0.5f);
    // Update equipment on the character
    if (unit != null)
      yield return ServerData.UnitEquip(unit.pcard_id, unit.pitem_id0, unit.pitem_id1, unit.pitem_id2, unit.pitem_id3);

    // The returned enumerator is yielded to completion, and afterwards its Current holds the
    // server reply. The next level is sent as a byte.
    var async = ServerData.SendEquipDrilling(goldRequirement, m_currentItem.pitem_id, (byte)(m_currentItem.limit_break_lv + 1), m_currentMaterial.pitem_id);
    yield return async;
    LoadWaitDlgManager.LoadEnd();

    // An error dialog raised by the request ends the flow before any local data is changed.
    if (ErrorDialogManager.IsReturn())
      yield break;


    // Local state changes only on a successful DrillingServerReply: gold is deducted, the material
    // is deleted, the level rises by one and the three bonuses come from the reply. Any other
    // reply leaves the panel open and unchanged.
    if (async.Current is EquipDrillingMng.DrillingServerReply) {
      EquipDrillingMng.DrillingServerReply result = (EquipDrillingMng.DrillingServerReply)async.Current;
      if (result.success) {
        // Update the user's gold
        GlobalData.UpdateUserGold(GlobalData.GetUserData().gold - goldRequirement);
        // Delete the equipment used to enhance the item
        GlobalData.DelEquipData(m_currentMaterial.pitem_id);

        // Update the enhanced item
        m_currentItem.limit_break_lv += 1;
        m_currentItem.bonus0 = result.bonus0;
        m_currentItem.bonus1 = result.bonus1;
        m_currentItem.bonus2 = result.bonus2;
        GlobalData.UpdateEquipData(m_currentItem);

        {
          // Analytics event. The Bonus fields and MaterialLevel come from the consumed material,
          // not from the upgraded item.
          string eventName = "UpgradeItem";
          Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();
          parameters.Add("Name", m_currentItem.name);
          parameters.Add("Rare", m_currentItem.rare);
          parameters.Add("Type", m_currentItem.type);
          parameters.Add("Shape", m_currentItem.shape);
          parameters.Add("Level", m_currentItem.limit_break_lv);
          parameters.Add("Bonus0", m_currentMaterial.bonus0);
          parameters.Add("Bonus1", m_currentMaterial.bonus1);
          parameters.Add("Bonus2", m_currentMaterial.bonus2);
          parameters.Add("MaterialLevel", m_currentMaterial.limit_break_lv);
          EventLog.Log(eventName, parameters);
        }

        // The confirmed callback is passed on, so it runs when the result dialog closes rather
        // than here.
        m_resultDlg.Show(m_manager, m_oldItem, m_currentItem, m_confirmedCallback);
      }
    }
  }

  /// <summary>
  /// The callback runs before CloseEnhancement clears it.
  /// </summary>
  public void OnCancel()
  {
    if (m_cancelledCallback != null)
    {
      m_cancelledCallback();
    }
    CloseEnhancement();
  }
  #endregion

  #region private members
  #region globals
  GlobalData.EquipItemData m_currentItem;
  GlobalData.EquipItemData m_currentMaterial;

  Action m_confirmedCallback;
  Action m_cancelledCallback;

  EquipItemManager m_manager;

  Sprite m_materialButtonDefaultSprite;

  Dictionary<GameObject, bool> m_objectStates;
  #endregion
  #endregion
}
