/*
 * Lets the player choose how many of one item to sell, bounded by both the owned count and a
 * remaining selection budget. OpenDlg copies the incoming entry as a snapshot. The plus, minus and
 * max buttons then edit the live entry's count and recompute which buttons can be used. Sell hands
 * the edited entry to the callback and cancel hands back the snapshot; in both cases the callback
 * is cleared and the dialog hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EquipElementSaleDlg : MonoBehaviour {
  public Text m_selectCountText;
  public EquipListMng.SaleElementData m_saleData;
  EquipListMng.SaleElementData m_oldData = null;
  const string TEXT = "「{0}」を売却する\n個数を選択してください。";
  public Text m_saleText;
  public EquipListIcon m_icon;
  int m_currentSelectionCount = 0;
  int m_selectionMax = 0;

  public Button m_plusBtn;
  public Button m_minBtn;
  public Button m_maxBtn;

  public void OpenDlg(EquipListMng.SaleElementData item, int currentSelectionCount, int selectionMax, Action<EquipListMng.SaleElementData> callback)
  {
    gameObject.SetActive(true);

    m_callback = callback;

    m_saleText.text = string.Format(TEXT, GlobalData.GetItemData(item.itemId).name);
    m_saleData = item;
    // The snapshot is a separate object because m_saleData is edited in place.
    m_oldData = new EquipListMng.SaleElementData();
    m_oldData.itemId = m_saleData.itemId;
    m_oldData.count = m_saleData.count;
    m_currentSelectionCount = currentSelectionCount;
    m_selectionMax = selectionMax;

    m_icon.SetItemData(m_saleData.itemId, GlobalData.GetItemData(item.itemId).num, true);
    m_selectCountText.text = m_saleData.count.ToString();

    SetBtnInteractable();
  }

  void SetBtnInteractable()
  {
    m_maxBtn.interactable = true;
    m_minBtn.interactable = m_saleData.count > 0;
    // Plus stays enabled while count + currentSelectionCount < selectionMax and count is below the
    // owned num. For example, a max of 10, a current count of 7 and 5 owned allow counts up to 3.
    m_plusBtn.interactable = m_saleData.count + m_currentSelectionCount < m_selectionMax && m_saleData.count < GlobalData.GetItemData(m_saleData.itemId).num;
  }

  public void ClickPlusBtn()
  {
    m_saleData.count++;
    SetBtnInteractable();

    m_selectCountText.text = m_saleData.count.ToString();
  }

  public void ClickMinBtn()
  {
    m_saleData.count--;
    SetBtnInteractable();

    m_selectCountText.text = m_saleData.count.ToString();
  }

  public void ClickMaxBtn()
  {
    // Max picks the smaller of the owned num and the remaining budget. With a max of 10, a current
    // count of 7 and 5 owned, the count becomes 3.
    if (GlobalData.GetItemData(m_saleData.itemId).num >= (m_selectionMax - m_currentSelectionCount))
    {
      m_saleData.count = (int)(m_selectionMax - m_currentSelectionCount);
    }
    else
    {
      m_saleData.count = (int)GlobalData.GetItemData(m_saleData.itemId).num;
    }
    SetBtnInteractable();

    m_selectCountText.text = m_saleData.count.ToString();
  }

  Action<EquipListMng.SaleElementData> m_callback;
  public void ClickSaleBtn()
  {
    if (m_callback != null)
    {
      m_callback(m_saleData);
    }

    CloseDlg();
  }

  public void ClickCancelBtn()
  {
    if (m_callback != null)
    {
      m_callback(m_oldData);
    }

    CloseDlg();
  }

  void CloseDlg()
  {
    m_callback = null;
    gameObject.SetActive(false);
  }
}
