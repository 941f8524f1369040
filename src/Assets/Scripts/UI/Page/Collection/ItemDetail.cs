/*
 * Confirmation dialog for a collection item. SetData stores the slot that opened it; the use
 * button forwards to that slot's ItemUseDlgUseClick and hides the dialog, so SetData must come
 * first.
 */
using UnityEngine;

public class ItemDetail : MonoBehaviour
{
	// ここで表示するデータ
	public UnityEngine.UI.Image m_itemIcon;
	public UnityEngine.UI.Text m_itemNameText;
	public UnityEngine.UI.Text m_itemNumText;
	public UnityEngine.UI.Text m_itemNumUsedText;
	public UnityEngine.UI.Text m_itemDataText;
	public UnityEngine.UI.Text m_itemUseText;

	public ushort m_item_id;
	public ushort m_item_type;

	// ここで表示するデータ
	public GlobalData.ItemData m_itemData;

	private CollectionItemSlot m_itemSlot;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData(CollectionItemSlot slot)
	{
		m_itemSlot = slot;
	}

	public void ConfirmDlgCloseClick()
	{
		this.gameObject.SetActive(false);
	}

	public void UseConfirmDlgCloseClick()
	{
		this.gameObject.SetActive(false);
	}

	public void UseConfirmUseClick()
	{
		m_itemSlot.ItemUseDlgUseClick();
		this.gameObject.SetActive(false);
	}
}
