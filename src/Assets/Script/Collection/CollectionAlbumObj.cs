/*
 * Fills a fixed row of five album slots from an array of album data. Slots past the array's end,
 * and slots whose album_id is 0, are hidden. Each visible slot gets its image from the manager's
 * GetAlbum, an on/off state for each map icon under that image, and its effect text.
 */
using UnityEngine;

//アルバムオブジェクト
public class CollectionAlbumObj : MonoBehaviour
{
	public const int ALBUM_OBJ_COUNT = 5;

	private CollectionAlbumMng m_AlbumMng;
	
	public GameObject[] m_obj;
	
	public UnityEngine.UI.Text[] m_objText;

	public UnityEngine.UI.Image[] m_Album;

	public CollectionData.AlbumData[] m_AlbumData;
	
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
	
	public void SetData(CollectionAlbumMng mng,CollectionData.AlbumData[] data)
	{
		m_AlbumMng = mng;
		m_AlbumData = data;


		for(int i = 0; i < ALBUM_OBJ_COUNT;i++)
		{
			if (m_AlbumData.Length <= i)
			{
				m_obj[i].SetActive(false);
				continue;
			}
			//アルバム情報
			m_obj[i].SetActive(m_AlbumData[i].album_id != 0);
			// activeInHierarchy is also false while a parent is inactive, so a slot under a hidden
			// parent is left unfilled.
			if (m_obj[i].activeInHierarchy)
			{
				
				//アルバム画像
				m_Album[i].sprite = m_AlbumMng.GetAlbum(m_AlbumData[i].album_id);
				//閲覧済みのマップアイコンは表示
				for (int j = 0; j < m_Album[i].transform.childCount ; j++)
				{
					// Child j of the image pairs with map_data[j], and its icon is shown when
					// clear is 0. map_data therefore needs at least as many entries as the image
					// has children.
					m_Album[i].transform.GetChild(j).gameObject.SetActive((m_AlbumData[i].map_data[j].clear==0));
				}
				
				//アルバム効果
				m_objText[i].text = m_AlbumData[i].album_effect;
			}
		}
	}
}
