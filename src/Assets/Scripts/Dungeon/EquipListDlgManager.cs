/*
 * Keeps one scene-wide host that creates and destroys an EquipListDlg on demand and exposes its
 * result through static fields. The first instance to run Start becomes s_instance. The static
 * open methods clear any old dialog, instantiate the prefab as a child and open it in one mode.
 * While the dialog is open, Update copies nonzero selection ids into the statics every frame. Once
 * nothing is selected and the dialog is hidden, it destroys the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipListDlgManager : MonoBehaviour
{
	public static EquipListDlgManager s_instance = null;

	public GameObject		m_equipListDlgObj;

	private EquipListDlg	m_equipListDlg;

	/// <summary>
	/// Static copies of the dialog's selection, reset to 0 by Init and therefore by each open.
	/// </summary>
	public static ulong 	SelectpItemId;	//!< 選択したアイテムのPitemID
	public static ushort 	SelectItemId;	//!< 選択したアイテムのItemID

	public bool 			m_isDlgOpen = false;

	public static bool IsDlgOpen { get { return (s_instance) ? s_instance.m_isDlgOpen : false; } }

	/*!
	  * \brief
	  * 初期化処理
	 */
	void Start()
	{
		// Only the first instance registers itself and clears its children; later ones leave
		// s_instance as it is.
		if (!s_instance)
		{
			gameObject.DestroyChildObject();

			s_instance = this;			
		}
	}

	/*!
	  * \brief
	  * 更新処理
	 */
	void Update()
	{
		if (m_isDlgOpen && gameObject.transform.childCount > 0 && m_equipListDlg != null) 
		{
			// Nonzero ids are mirrored every frame. EquipListDlg.CloseDlg resets both ids, so a
			// closed dialog falls through to the else branch.
			if ((m_equipListDlg.SelectItemId != 0) || (m_equipListDlg.SelectpItemId != 0)) 
			{
				SelectpItemId = m_equipListDlg.SelectpItemId;
				SelectItemId = m_equipListDlg.SelectItemId;
			} 
			else if (!m_equipListDlg.IsActive) 
			{
				CloseDlg ();
			}
		}
	}


	/*!
	  * \brief
	  * リセット処理
	  * シーンが跨ぐ時用
	 */
	public void Init()
	{
		// Does nothing until a singleton exists. Otherwise it drops the open flag, the selection
		// and any dialog child.
		if (!s_instance) return;

		m_isDlgOpen = false;
		SelectItemId = 0;
		SelectpItemId = 0;
		gameObject.DestroyChildObject();
	}

	public static void OpenDlg()
	{
		if (!s_instance) return;

		// Each open first destroys the previous dialog, so at most one exists at a time.
		s_instance.Init();

		s_instance.m_isDlgOpen = true;
		GameObject dlgObj = Instantiate (s_instance.m_equipListDlgObj)as GameObject;
		dlgObj.SetParent(s_instance.gameObject, false);
		s_instance.m_equipListDlg = dlgObj.GetComponent<EquipListDlg>();
		s_instance.m_equipListDlg.OpenEquipList();
	}

	public static void OpenMaterialDlg(List<GlobalData.EquipItemData> data)
	{
		if (!s_instance) return;
		
		s_instance.Init();
		
		s_instance.m_isDlgOpen = true;
		GameObject dlgObj = Instantiate (s_instance.m_equipListDlgObj)as GameObject;
		dlgObj.SetParent(s_instance.gameObject, false);
		s_instance.m_equipListDlg = dlgObj.GetComponent<EquipListDlg>();
		s_instance.m_equipListDlg.OpenMaterialListDlg(data);
	}

	public static void OpenElementDlg()
	{
		if (!s_instance) return;

		s_instance.Init();

		s_instance.m_isDlgOpen = true;
		GameObject dlgObj = Instantiate (s_instance.m_equipListDlgObj)as GameObject;
		dlgObj.SetParent(s_instance.gameObject, false);
		s_instance.m_equipListDlg = dlgObj.GetComponent<EquipListDlg>();
		s_instance.m_equipListDlg.OpenElementListDlg();
	}

	public static void CloseDlg()
	{
		if (!s_instance) return;

		s_instance.m_equipListDlg = null;
		// The reference is cleared before the child is destroyed, so Update stops polling it.
		s_instance.gameObject.DestroyChildObject();
		s_instance.m_isDlgOpen = false;
	}
}
