/*
 * Drives one icon cell in an equipment or element list: it fills the cell from either equipment
 * data or an item id with a count, toggles overlay objects for equipped, selected, locked and
 * level, and records taps as flags. SetData, SetItemData and SetDrillingData each reset every
 * overlay they touch, so one icon object can be refilled by any of them in any order. Start wires
 * the button's click and long press to IconClick and IconPress, which only raise IsSelect and
 * IsTap for other code to read; nothing in this class clears them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EquipListIcon : MonoBehaviour
{
	/// <summary>
	/// Assigned by SetData and SetDrillingData only; SetItemData leaves it as it was, so GetPitemID
	/// and IsLock keep reporting the earlier equipment.
	/// </summary>
	public GlobalData.EquipItemData m_equipItemData;
	public ButtonExtention m_iconBtn;
	public Image m_iconImg;
	public GameObject m_equipedObj;
	public GameObject m_selectedObj;
	public GameObject m_equipedIconObj;
	public ushort m_itemId;
	public uint m_itemNum;
	public bool IsSelect = false;
	public bool IsTap = false;

	//レベルアイコン
	public Image m_lvIcon;
	public Image m_RockIcon;
	public Sprite[] m_lvSprite;

	//数字スプライト(エレメント用)
	public GameObject m_numberObj;
	public Sprite[] m_numberSprite;

	//選択時に売却フラグを立てる(エレメント用)
	bool m_isSaleElement = false;
	
	// Use this for initialization
	void Start () {
		m_iconBtn.onClick.AddListener(() => IconClick());
		m_iconBtn.onLongPress.AddListener(() => IconPress());

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init()
	{
	}

	/// <summary>
	/// isClick enables the button, isList allows the owned-equipment marker, and isSelected shows
	/// the selection frame; the selection frame's first child and the count digits are always
	/// hidden.
	/// </summary>
	public void SetData(GlobalData.EquipItemData data , bool isequiped = false, bool isClick = false, bool isList = false, bool isSelected = false)
	{
		m_isSaleElement = false;

		m_equipItemData = data;
		m_equipedObj.SetActive(isequiped);
		m_selectedObj.SetActive(isSelected);
		m_equipedIconObj.SetActive(false);
		m_iconImg.sprite = GlobalData.GetEquipItemIconSprite(data.type,data.shape,data.rare);

		//ロック
		if(data.lock_flg == 1)
		{
			m_RockIcon.enabled = true;
		}
		else
		{
			m_RockIcon.enabled = false;
		}
		//レベル
		if(data.limit_break_lv > 0)
		{
			m_lvIcon.enabled = true;
			// The sprite index is limit_break_lv minus one, so level 1 uses m_lvSprite[0]; the
			// array needs one entry per level from 1 upward.
			m_lvIcon.sprite = m_lvSprite[data.limit_break_lv-1];
		}
		else
		{
			m_lvIcon.enabled = false;
		}

		//装備のアイテムを削除できないように
		if(isClick == true)
		{
			m_iconBtn.enabled = true;
		}
		else
		{
			m_iconBtn.enabled = false;
		}

		m_numberObj.SetActive(false);

		//所持している場合はアイコン表示
		if(isList == true && GlobalData.IsEquipItem(data.pitem_id) == true)
		{
			m_equipedIconObj.SetActive(true);
		}

		if (m_selectedObj.transform.childCount > 0) {
			m_selectedObj.transform.GetChild (0).gameObject.SetActive (false);
		}
	}

	public void SetItemData(ushort itemId, uint itemNum , bool isSaleElement )
	{
		m_itemId = itemId;
		m_itemNum = itemNum;

		m_equipedObj.SetActive(false);
		m_selectedObj.SetActive(false);
		m_equipedIconObj.SetActive(false);
		m_iconImg.sprite = GlobalData.GetItemIconSprite(itemId, true);

		m_RockIcon.enabled = false;
		m_lvIcon.enabled = false;

		//数量設定
		m_numberObj.SetActive (itemNum != 0);

		// Child i of m_numberObj shows digit i counted from the right and appears only when
		// itemNum has that many digits; for 305, children 0, 1 and 2 get 5, 0 and 3, and any
		// higher child stays hidden.
		for(int i=0;i<m_numberObj.transform.childCount;++i)
		{
			m_numberObj.transform.GetChild(i).gameObject.SetActive(false);
			//数量の桁数分だけ表示する
			if(itemNum >= System.Math.Pow(10,i))
			{
				m_numberObj.transform.GetChild(i).gameObject.SetActive(true);
				//該当する桁の数字でスプライトを決める
				uint amari = (uint)(itemNum % System.Math.Pow(10,i+1));
				amari /= (uint)System.Math.Pow(10,i);
				m_numberObj.transform.GetChild(i).GetComponent<Image>().sprite = m_numberSprite[amari];
			}
		}

		//売却フラグ
		m_isSaleElement = isSaleElement;

		if (m_selectedObj.transform.childCount > 0) {
			// Here the first child of the selection frame marks a sale element; it stays unseen
			// while m_selectedObj itself is inactive.
			m_selectedObj.transform.GetChild (0).gameObject.SetActive (m_isSaleElement);
		}
	}

	//穴開け用の装備ボタン作成
	public void SetDrillingData(GlobalData.EquipItemData data)
	{
		m_isSaleElement = false;

		m_equipItemData = data;
		m_equipedObj.SetActive(false);
		m_selectedObj.SetActive(false);
		m_equipedIconObj.SetActive(false);
		m_iconImg.sprite = GlobalData.GetEquipItemIconSprite(data.type,data.shape,data.rare);
		
		//ロック
		if(data.lock_flg == 1)
		{
			m_RockIcon.enabled = true;
		}
		else
		{
			m_RockIcon.enabled = false;
		}

		//穴開けは常にレベルアイコンを表示
		m_lvIcon.enabled = true;
		// Unlike SetData, the level indexes the array directly, so level 0 uses m_lvSprite[0] and
		// level 1 uses m_lvSprite[1].
		m_lvIcon.sprite = m_lvSprite[data.limit_break_lv];

		m_iconBtn.enabled = false;
		
		m_numberObj.SetActive(false);

		if (m_selectedObj.transform.childCount > 0) {
			m_selectedObj.transform.GetChild (0).gameObject.SetActive (false);
		}
	}

	public void IconClick()
	{
		IsSelect = true;
	}

	public void IconPress()
	{
		IsTap = true;
	}

	//選択したときの表示
	public void SetSelected( bool selected = true )
	{
		m_selectedObj.SetActive(selected);
	}

	//ロック状態になった場合のアイコン更新
	public void LockUpdate()
	{
		if (m_equipItemData.lock_flg == 1) {
			m_RockIcon.enabled = true;		
		} else {
			m_RockIcon.enabled = false;		
		}
	}

	public void SetSelectedCount(int cnt)
	{
		//選択表示の子オブジェクトがあれば選択数を表示する
		if (m_selectedObj.transform.childCount > 0) {
			// The first child must carry a Text component; it is the same child SetItemData shows
			// for sale elements.
			m_selectedObj.transform.GetChild(0).GetComponent<Text>().text = cnt.ToString();
		}
	}

	public ulong GetPitemID()
	{
		// Without assigned equipment data there is no id, so 0 is returned.
		if (m_equipItemData == null)
						return 0;
		else
			return m_equipItemData.pitem_id;
	}

	public bool IsLock()
	{
		if (m_equipItemData == null)
						return false;
		else
			return (m_equipItemData.lock_flg == 1);
	}
}
