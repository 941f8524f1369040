/*
 * Holds the chosen sort key for the equipment list and for the element list and keeps the sort
 * dialog buttons in step with them. Opening a dialog activates one of the two dialog objects and
 * deactivates the other, seeds the state from the caller's current key and repaints the buttons;
 * each button handler then replaces the key and repaints. The keys are read back through EquipSort
 * and ElementSort, while the confirm, cancel and reset handlers pass control to static calls on
 * EquipSortFilterManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class EquipSortManager : MonoBehaviour {
	/// <summary>
	/// The values after NONE follow the order of m_equipSortImg, because SetSortBtnSprite lights
	/// button i when the state equals i + 1.
	/// </summary>
	public enum EquipSortState
	{
		NONE,
		NEW,
		KIND,
		RARE,
		LV,
		SHAPE,
		HP,
		ATK,
		DEF,
		SPEED,
		LUCK,
		CRITICAL,
	}

	/// <summary>
	/// The same ordering rule applies against m_elementSortImg: NEW is button 0, RARE button 1 and
	/// KIND button 2.
	/// </summary>
	public enum ElementSortState
	{
		NONE,
		NEW,
		RARE,
		KIND,
	}

	//ダイアログ
	public GameObject m_equipSortDlg;
	public GameObject m_elementSortDlg;

	//現在の状態
	EquipSortState m_equipSortState;
	public EquipSortState EquipSort{ get {return m_equipSortState;} }
	ElementSortState m_elementSortState;
	public ElementSortState ElementSort{ get {return m_elementSortState;} }


	//ソートボタン
	public Image[] m_equipSortImg;
	/// <summary>
	/// Each sprite array must be at least as long as its matching Image array, since the image
	/// arrays set the loop bounds.
	/// </summary>
	public Sprite[] m_equipSortSpriteOn;
	public Sprite[] m_equipSortSpriteOff;
	public Image[] m_elementSortImg;
	public Sprite[] m_elementSortSpriteOn;
	public Sprite[] m_elementSortSpriteOff;

	void Start () {
	
	}
	
	void Update () {
	
	}

	/// <summary>
	/// NONE matches no button, so a dialog opened with this state shows every button off.
	/// </summary>
	public void Init()
	{
		m_elementSortState = ElementSortState.NONE;
		m_equipSortState = EquipSortState.NONE;
	}

	//エレメント用ソート画面を開く
	public void OpenElementSortDlg(ElementSortState preState)
	{
		m_elementSortState = preState;
		m_elementSortDlg.SetActive (true);
		m_equipSortDlg.SetActive (false);
		SetSortBtnSprite ();
	}

	//装備用ソート画面を開く
	public void OpenEquipSortDlg(EquipSortState preState)
	{
		m_equipSortState = preState;
		m_elementSortDlg.SetActive (false);
		m_equipSortDlg.SetActive (true);
		SetSortBtnSprite ();
	}


	//ソートボタン類
	//新着
	public void ClickEquipNewSortBtn()
	{
		m_equipSortState = EquipSortState.NEW;
		SetSortBtnSprite ();
	}

	//種類
	public void ClickEquipKindSortBtn()
	{
		m_equipSortState = EquipSortState.KIND;
		SetSortBtnSprite ();
	}
	
	//レアリティ
	public void ClickEquipRareSortBtn()
	{
		m_equipSortState = EquipSortState.RARE;
		SetSortBtnSprite ();
	}
	
	//レベル
	public void ClickEquipLvSortBtn()
	{
		m_equipSortState = EquipSortState.LV;
		SetSortBtnSprite ();
	}
	
	//形状
	public void ClickEquipShapeSortBtn()
	{
		m_equipSortState = EquipSortState.SHAPE;
		SetSortBtnSprite ();
	}
	
	//HP
	public void ClickEquipHPSortBtn()
	{
		m_equipSortState = EquipSortState.HP;
		SetSortBtnSprite ();
	}
	
	//Atk
	public void ClickEquipAtkSortBtn()
	{
		m_equipSortState = EquipSortState.ATK;
		SetSortBtnSprite ();
	}

	//Def
	public void ClickEquipDefSortBtn()
	{
		m_equipSortState = EquipSortState.DEF;
		SetSortBtnSprite ();
	}
	
	//Speed
	public void ClickEquipSpeedSortBtn()
	{
		m_equipSortState = EquipSortState.SPEED;
		SetSortBtnSprite ();
	}

	//Luck
	public void ClickEquipLuckSortBtn()
	{
		m_equipSortState = EquipSortState.LUCK;
		SetSortBtnSprite ();
	}
	
	//Critical
	public void ClickEquipCriticalSortBtn()
	{
		m_equipSortState = EquipSortState.CRITICAL;
		SetSortBtnSprite ();
	}

	//新着(エレメント)
	public void ClickElementNewSortBtn()
	{
		m_elementSortState = ElementSortState.NEW;
		SetSortBtnSprite ();
	}
	
	//レアリティ(エレメント)
	public void ClickElementRareSortBtn()
	{
		m_elementSortState = ElementSortState.RARE;
		SetSortBtnSprite ();
	}
	
	//種類(エレメント)
	public void ClickElementKindSortBtn()
	{
		m_elementSortState = ElementSortState.KIND;
		SetSortBtnSprite ();
	}

	//しぼり込みボタン
	public void ClickSortUpdate()
	{
		EquipSortFilterManager.SortUpdate ();
	}

	//キャンセルボタン
	public void ClickSortCansel()
	{
		EquipSortFilterManager.CloseDlg (false);
	}

	//リセットボタン
	public void ClickSortReset()
	{
		// Reset sets the defaults for both lists at once, LV for equipment and RARE for elements,
		// before the resort is requested.
		m_equipSortState = EquipSortState.LV;
		m_elementSortState = ElementSortState.RARE;
		EquipSortFilterManager.SortUpdate ();
	}

	void SetSortBtnSprite()
	{
		for(int i=0;i<m_equipSortImg.Length;++i)
		{
			// For example, RARE has the value 3, so only m_equipSortImg[2] gets its on sprite,
			// while NONE (0) lights none.
			if((int)m_equipSortState == i+1)
			{
				m_equipSortImg[i].sprite = m_equipSortSpriteOn[i];
			}
			else
			{
				m_equipSortImg[i].sprite = m_equipSortSpriteOff[i];
			}
		}

		for(int i=0;i<m_elementSortImg.Length;++i)
		{
			if((int)m_elementSortState == i+1)
			{
				m_elementSortImg[i].sprite = m_elementSortSpriteOn[i];
			}
			else
			{
				m_elementSortImg[i].sprite = m_elementSortSpriteOff[i];
			}
		}
	}
}
