/*
 * Confirmation dialog for an item: it keeps the CollectionItemSlot passed to SetData and closes
 * itself on any button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExercisesItemDetail : MonoBehaviour
{
	public Image m_itemIcon;

	public Text m_itemNameText;

	public Text m_itemNumText;

	public Text m_itemNumUsedText;

	public Text m_itemDataText;

	public Text m_itemUseText;

	public ushort m_item_id;

	public ushort m_item_type;

	public GlobalData.ItemData m_itemData;

	private CollectionItemSlot m_itemSlot;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetData(CollectionItemSlot slot)
	{
		this.m_itemSlot = slot;
	}

	public void ConfirmDlgCloseClick()
	{
		base.gameObject.SetActive(false);
	}

	public void UseConfirmDlgCloseClick()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Using the item is handed to the stored slot, so SetData must have run before this button is
	/// pressed.
	/// </summary>
	public void UseConfirmUseClick()
	{
		this.m_itemSlot.ItemUseDlgUseClick();
		base.gameObject.SetActive(false);
	}
}
