/*
 * Presents the outcome of an enhancement as a before-and-after comparison of one item. Show stores
 * the completion action, activates the dialog and fills the old column from the pre-upgrade data
 * and the new column from the upgraded item. It then binds both buttons to Close. The new column
 * colours each value by comparing it with the old one, using the manager's positive, negative and
 * default stat colours. Close hides the dialog, runs the stored action and rebinds the buttons to
 * a plain hide, so later presses skip the action.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class EnhancementResultDlg : MonoBehaviour
{
  #region serialized fields
  [SerializeField] Button m_xButton;
  [SerializeField] Button m_closeButton;
  [Header("Old Item")]
  [SerializeField] EquipListIcon m_oldIcon;
  [SerializeField] Text m_oldName;
  [Space]
  [SerializeField] Image m_oldMainImg;
  [SerializeField] Text m_oldMainTxt;
  [SerializeField] GameObject m_oldSub1Obj;
  [SerializeField] Image m_oldSub1Img;
  [SerializeField] Text m_oldSub1Txt;
  [SerializeField] GameObject m_oldSub2Obj;
  [SerializeField] Image m_oldSub2Img;
  [SerializeField] Text m_oldSub2Txt;
  [SerializeField] GameObject m_oldSub3Obj;
  [SerializeField] Image m_oldSub3Img;
  [SerializeField] Text m_oldSub3Txt;
  [Header("New Item")]
  [SerializeField] EquipListIcon m_newIcon;
  [SerializeField] Text m_newName;
  [Space]
  [SerializeField] Image m_newMainImg;
  [SerializeField] Text m_newMainTxt;
  [SerializeField] GameObject m_newSub1Obj;
  [SerializeField] Image m_newSub1Img;
  [SerializeField] Text m_newSub1Txt;
  [SerializeField] GameObject m_newSub2Obj;
  [SerializeField] Image m_newSub2Img;
  [SerializeField] Text m_newSub2Txt;
  [SerializeField] GameObject m_newSub3Obj;
  [SerializeField] Image m_newSub3Img;
  [SerializeField] Text m_newSub3Txt;
  /// <summary>
  /// Main stats use index 0 for LIFE, 1 for ATK, 2 for GUARD and 3 for BOOST. A bonus with status
  /// value n uses index n - 1.
  /// </summary>
  [Header("Sprites")]
  [SerializeField] Sprite[] m_statusSprites;
  #endregion

  /// <summary>
  /// Set by Show and invoked by the first Close after it.
  /// </summary>
  Action m_callback;

  public void Show(EquipItemManager manager, GlobalData.EquipItemData oldItem, GlobalData.EquipItemData newItem, Action callback)
  {
    m_callback = callback;
    gameObject.SetActive(true);

    SetOld(oldItem);
    SetNew(manager, newItem, oldItem);

    #region button setup
    // Old listeners are removed before adding Close so that repeated calls to Show don't stack
    // handlers.
    EquipItemManager.RemoveListenersAudioSafe(m_xButton);
    EquipItemManager.RemoveListenersAudioSafe(m_closeButton);
    m_xButton.onClick.AddListener(Close);
    m_closeButton.onClick.AddListener(Close);
    #endregion
  }

  void SetOld(GlobalData.EquipItemData item)
  {
    m_oldIcon.SetData(item, false);
    m_oldName.text = item.name;

    // The sprite and the level-scaled main value depend on the equipment type. BOOST shows a plain
    // number, and the other types show a percentage.
    switch (item.type)
    {
      case GlobalData.EQUIP_TYPE.ATK:
        m_oldMainImg.sprite = m_statusSprites[1];
        m_oldMainTxt.text = GlobalData.GetEquipLvStatus(item.status, item.limit_break_lv, true, GlobalData.EQUIP_STATUS.ATK) + "%";
        break;
      case GlobalData.EQUIP_TYPE.GUARD:
        m_oldMainImg.sprite = m_statusSprites[2];
        m_oldMainTxt.text = GlobalData.GetEquipLvStatus(item.status, item.limit_break_lv, true, GlobalData.EQUIP_STATUS.DEF) + "%";
        break;
      case GlobalData.EQUIP_TYPE.BOOST:
        m_oldMainImg.sprite = m_statusSprites[3];
        m_oldMainTxt.text = GlobalData.GetEquipLvStatus(item.status, item.limit_break_lv, true, GlobalData.EQUIP_STATUS.SPEED).ToString();
        break;
      case GlobalData.EQUIP_TYPE.LIFE:
        m_oldMainImg.sprite = m_statusSprites[0];
        m_oldMainTxt.text = GlobalData.GetEquipLvStatus(item.status, item.limit_break_lv, true, GlobalData.EQUIP_STATUS.HP) + "%";
        break;
    }
    // A bonus row is shown only when the item's bonus definition exists and that bonus value is
    // non-zero. Its sprite is taken at status - 1, so a status of 2 uses m_statusSprites[1].
    GlobalData.EquipBonusData bonus0 = GlobalData.GetEquipBonusData(item.bonus_id);
    if (bonus0 != null)
    {
      if (item.bonus0 != 0)
      {
        m_oldSub1Obj.SetActive(true);
        m_oldSub1Img.sprite = m_statusSprites[(int)bonus0.status0 - 1];
        m_oldSub1Txt.text = GlobalData.GetEquipLvStatusStr(bonus0.status0_param, item.bonus0, false, bonus0.status0);
      }
      else
      {
        m_oldSub1Obj.SetActive(false);
      }
      if (item.bonus1 != 0)
      {
        m_oldSub2Obj.SetActive(true);
        m_oldSub2Img.sprite = m_statusSprites[(int)bonus0.status1 - 1];
        m_oldSub2Txt.text = GlobalData.GetEquipLvStatusStr(bonus0.status1_param, item.bonus1, false, bonus0.status1);
      }
      else
      {
        m_oldSub2Obj.SetActive(false);
      }
      if (item.bonus2 != 0)
      {
        m_oldSub3Obj.SetActive(true);
        m_oldSub3Img.sprite = m_statusSprites[(int)bonus0.status2 - 1];
        m_oldSub3Txt.text = GlobalData.GetEquipLvStatusStr(bonus0.status2_param, item.bonus2, false, bonus0.status2);
      }
      else
      {
        m_oldSub3Obj.SetActive(false);
      }
    }
    else
    {
      // With no bonus definition, all three rows are hidden.
      m_oldSub1Obj.SetActive(false);
      m_oldSub2Obj.SetActive(false);
      m_oldSub3Obj.SetActive(false);
    }
  }

  void SetNew(EquipItemManager manager, GlobalData.EquipItemData item, GlobalData.EquipItemData oldItem)
  {
    m_newIcon.SetData(item, false);
    m_newName.text = item.name;
    // Both values start at 0, so a type outside the switch compares as equal and gets the default
    // colour.
    ushort oldValue = 0;
    ushort newValue = 0;
    switch (item.type)
    {
      case GlobalData.EQUIP_TYPE.ATK:
        m_newMainImg.sprite = m_statusSprites[1];
        oldValue = GlobalData.GetEquipLvStatus(oldItem.status, oldItem.limit_break_lv, true, GlobalData.EQUIP_STATUS.ATK);
        newValue = GlobalData.GetEquipLvStatus(item.status, item.limit_break_lv, true, GlobalData.EQUIP_STATUS.ATK);
        break;
      case GlobalData.EQUIP_TYPE.GUARD:
        m_newMainImg.sprite = m_statusSprites[2];
        oldValue = GlobalData.GetEquipLvStatus(oldItem.status, oldItem.limit_break_lv, true, GlobalData.EQUIP_STATUS.DEF);
        newValue = GlobalData.GetEquipLvStatus(item.status, item.limit_break_lv, true, GlobalData.EQUIP_STATUS.DEF);
        break;
      case GlobalData.EQUIP_TYPE.BOOST:
        m_newMainImg.sprite = m_statusSprites[3];
        oldValue = GlobalData.GetEquipLvStatus(oldItem.status, oldItem.limit_break_lv, true, GlobalData.EQUIP_STATUS.SPEED);
        newValue = GlobalData.GetEquipLvStatus(item.status, item.limit_break_lv, true, GlobalData.EQUIP_STATUS.SPEED);
        break;
      case GlobalData.EQUIP_TYPE.LIFE:
        m_newMainImg.sprite = m_statusSprites[0];
        oldValue = GlobalData.GetEquipLvStatus(oldItem.status, oldItem.limit_break_lv, true, GlobalData.EQUIP_STATUS.HP);
        newValue = GlobalData.GetEquipLvStatus(item.status, item.limit_break_lv, true, GlobalData.EQUIP_STATUS.HP);
        break;
    }
    // BOOST values are shown without a percent sign, the same as in SetOld.
    if (item.type == GlobalData.EQUIP_TYPE.BOOST)
    {
      m_newMainTxt.text = newValue.ToString();
    }
    else
    {
      m_newMainTxt.text = newValue.ToString() + "%";
    }
    // The colour shows the direction of change: old 12 and new 15 give StatColorPositive, and
    // equal values give the default colour.
    if (oldValue < newValue)
    {
      m_newMainTxt.color = manager.StatColorPositive;
    }
    else if (oldValue > newValue)
    {
      m_newMainTxt.color = manager.StatColorNegative;
    }
    else
    {
      m_newMainTxt.color = manager.StatColorDefault;
    }

    // Each bonus row compares the raw old and new bonus values, not the formatted strings. A row
    // whose new value is 0 is hidden even if the old value was not 0.
    GlobalData.EquipBonusData bonus1 = GlobalData.GetEquipBonusData(item.bonus_id);
    if (bonus1 != null)
    {
      if (item.bonus0 != 0)
      {
        m_newSub1Obj.SetActive(true);
        m_newSub1Img.sprite = m_statusSprites[(int)bonus1.status0 - 1];
        m_newSub1Txt.text = GlobalData.GetEquipLvStatusStr(bonus1.status0_param, item.bonus0, false, bonus1.status0);
        if (oldItem.bonus0 < item.bonus0)
        {
          m_newSub1Txt.color = manager.StatColorPositive;
        }
        else if (oldItem.bonus0 > item.bonus0)
        {
          m_newSub1Txt.color = manager.StatColorNegative;
        }
        else
        {
          m_newSub1Txt.color = manager.StatColorDefault;
        }
      }
      else
      {
        m_newSub1Obj.SetActive(false);
      }
      if (item.bonus1 != 0)
      {
        m_newSub2Obj.SetActive(true);
        m_newSub2Img.sprite = m_statusSprites[(int)bonus1.status1 - 1];
        m_newSub2Txt.text = GlobalData.GetEquipLvStatusStr(bonus1.status1_param, item.bonus1, false, bonus1.status1);
        if (oldItem.bonus1 < item.bonus1)
        {
          m_newSub2Txt.color = manager.StatColorPositive;
        }
        else if (oldItem.bonus1 > item.bonus1)
        {
          m_newSub2Txt.color = manager.StatColorNegative;
        }
        else
        {
          m_newSub2Txt.color = manager.StatColorDefault;
        }
      }
      else
      {
        m_newSub2Obj.SetActive(false);
      }
      if (item.bonus2 != 0)
      {
        m_newSub3Obj.SetActive(true);
        m_newSub3Img.sprite = m_statusSprites[(int)bonus1.status2 - 1];
        m_newSub3Txt.text = GlobalData.GetEquipLvStatusStr(bonus1.status2_param, item.bonus2, false, bonus1.status2);
        if (oldItem.bonus2 < item.bonus2)
        {
          m_newSub3Txt.color = manager.StatColorPositive;
        }
        else if (oldItem.bonus2 > item.bonus2)
        {
          m_newSub3Txt.color = manager.StatColorNegative;
        }
        else
        {
          m_newSub3Txt.color = manager.StatColorDefault;
        }
      }
      else
      {
        m_newSub3Obj.SetActive(false);
      }
    }
    else
    {
      m_newSub1Obj.SetActive(false);
      m_newSub2Obj.SetActive(false);
      m_newSub3Obj.SetActive(false);
    }
  }

  /// <summary>
  /// Hides the dialog first and then runs the completion action. After that, both buttons only hide
  /// the dialog, so the action cannot fire again until Show rebinds them.
  /// </summary>
  public void Close()
  {
    gameObject.SetActive(false);

    if (m_callback != null)
    {
      m_callback();
    }

    EquipItemManager.RemoveListenersAudioSafe(m_xButton);
    EquipItemManager.RemoveListenersAudioSafe(m_closeButton);
    m_xButton.onClick.AddListener(() =>
    {
      gameObject.SetActive(false);
    });
    m_closeButton.onClick.AddListener(() =>
    {
      gameObject.SetActive(false);
    });
  }
}
