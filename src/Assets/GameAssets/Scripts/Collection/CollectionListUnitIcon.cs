/*
 * Holds one picture-book unit icon inside a list cell and greys it out when the unit is not owned.
 * Init stores the owning CollectionUnitIconList and replaces any existing child with a fresh icon
 * instance. SetData fills that icon and sets the mask. Update polls the icon's IsTap and IsSelect
 * flags each frame and forwards the unit data to the list's IconPress or IconSelect.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 図鑑ホーム画面でユニットアイコンの設定を担うスクリプト
/// </summary>
public class CollectionListUnitIcon : MonoBehaviour {
	private CollectionUnitIconList m_unitIconList;
	public GameObject m_unitIconPrefab;
	public GameObject m_unitIconParent;
	private GameObject m_unitIcon;
	public Text m_sortText;
	public Text m_sortNum;
	public GameObject m_mask;
	public GameObject m_possession;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if( m_unitIcon != null )
		{
			if( m_unitIcon.GetComponent<PictureBookUnitIcon>() != null &&
				m_unitIcon.GetComponent<PictureBookUnitIcon>().IsTap )
			{
				// Each flag is cleared before forwarding, so a tap or selection reaches the list
				// once. A tap wins when both flags are set in the same frame, and the selection is
				// then handled on a later frame.
				m_unitIcon.GetComponent<PictureBookUnitIcon>().IsTap = false;
				m_unitIconList.IconPress( m_unitIcon.GetComponent<PictureBookUnitIcon>().m_unitData );
			}
			else if( m_unitIcon.GetComponent<PictureBookUnitIcon>() != null &&
				m_unitIcon.GetComponent<PictureBookUnitIcon>().IsSelect )
			{
				m_unitIcon.GetComponent<PictureBookUnitIcon>().IsSelect = false;
				m_unitIconList.IconSelect( m_unitIcon.GetComponent<PictureBookUnitIcon>().m_unitData );
			}
		}
	}
	public void Init(CollectionUnitIconList iconList)
	{
		m_unitIconList = iconList;
		for (int i = 0; i < m_unitIconParent.transform.childCount; ++i) {
			GameObject icon = GameObjectEx.GetChild(m_unitIconParent, i);
			Destroy(icon);
		}
		GameObject unitIcon = Instantiate (m_unitIconPrefab) as GameObject;
		m_unitIcon = unitIcon;
		m_unitIcon.SetParent(m_unitIconParent);
		m_unitIcon.transform.localPosition = Vector3.zero;
		m_unitIcon.GetComponent<PictureBookUnitIcon>().Init();
	}
	public void SetData(CollectionData.PictureBookUnit data, PictureBookUnitIcon.INFO_TYPE info_type)
	{
		if( m_unitIcon != null &&
			m_unitIcon.GetComponent<PictureBookUnitIcon>() != null )
		{
			m_unitIcon.GetComponent<PictureBookUnitIcon>().SetData(data, info_type);
		}
			
		bool is_check=false;
		// The unit counts as owned only when some entry with the same card_id has possession_unit
		// equal to 1. The mask and the possession overlay show when no entry matches.
		for(int i = 0; i < CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList.Count ; i++)
		{
			if (CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].card_id == data.card_id && CollectionData.s_instance.m_collectionDataGroup.PictureBookUnitList[i].possession_unit == 1)
			{
				is_check = true;
				break;
			}
		}
		m_possession.SetActive(!is_check);
		m_mask.SetActive(!is_check);
	}
}
