/*
 * Fills a fixed row of five photo slots from an array of photo data. Slots past the array's end,
 * and slots whose photo_id is 0, are hidden. Each visible slot gets its image from the manager's
 * GetPhoto, an on/off state for each map icon under that image, and its effect text.
 */
using UnityEngine;

//写真オブジェクト
public class CollectionPhotoObj : MonoBehaviour
{
	public const int PHOTO_OBJ_COUNT = 5;

	private CollectionAlbumMng m_photoMng;
	
	public GameObject[] m_obj;
	
	public UnityEngine.UI.Text[] m_objText;

	public UnityEngine.UI.Image[] m_photo;

	public CollectionData.PhotoData[] m_photoData = null;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Init()
	{
	}

	public void SetData(CollectionAlbumMng mng,CollectionData.PhotoData[] data)
	{
		m_photoMng = mng;
		m_photoData = data;

		for(int i = 0; i < PHOTO_OBJ_COUNT;i++)
		{
			if (m_photoData.Length <= i)
			{
				m_obj[i].SetActive(false);
				continue;
			}
			//写真情報
			m_obj[i].SetActive(m_photoData[i].photo_id != 0);
			// activeInHierarchy is also false while a parent is inactive, so a slot under a hidden
			// parent is left unfilled.
			if (m_obj[i].activeInHierarchy)
			{
				
				//写真画像
				m_photo[i].sprite = m_photoMng.GetPhoto(m_photoData[i].photo_id);
				//閲覧済みのマップアイコンは表示
				for (int j = 0; j < m_photo[i].transform.childCount ; j++)
				{
					// Child j pairs with map_data[j], and its icon is shown when clear is 0.
					// map_data therefore needs at least as many entries as the image has children.
					m_photo[i].transform.GetChild(j).gameObject.SetActive((m_photoData[i].map_data[j].clear==0));
				}
				
				//写真効果
				m_objText[i].text = m_photoData[i].photo_effect;
			}
		}
	}
}
