/*
 * Shows one album in the album list. Tapping its thumbnail loads the album's large image
 * asynchronously into the sibling AlbumView panel, fills in the detail text and shows the panel.
 * m_album_id is 1-based: it indexes the manager's AlbumCGName list at m_album_id-1, so id 1 uses
 * the first name.
 */
using UnityEngine;
using System.Collections;

//######################
//アルバム一覧スロット
//######################

public class CollectionAlbumListSlot : MonoBehaviour
{

	public GameObject m_AlbumUI;

	public uint m_album_id;
	public string m_Detail;

	public UnityEngine.UI.Text[] m_objText;

	public CollectionData.Album m_Album;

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

	public void OnClickThumbnail()
	{
		StartCoroutine(LoadAlbumCG());
	}

	private IEnumerator LoadAlbumCG()
	{
		ResourceManager res = new ResourceManager();

		// If the load cannot start, the coroutine ends here and the view is left untouched.
		if (!res.LoadResourceAsync("album_cg_big", (string)m_AlbumUI.GetComponent<CollectionAlbumMng>().AlbumCGName[m_album_id-1]))
		{
			yield break;
		}	

		while (res.IsLoading())
		{
			yield return null;
		}

		byte[] bytes = res.UpdateResource();
		
		if(bytes != null)
		{
			// The 1x1 size is only a starting point, because LoadImage resizes the texture to the
			// decoded image. The sprite then covers the whole texture with its pivot at the
			// bottom-left.
			Texture2D tex = new Texture2D(1,1);
			tex.LoadImage(bytes);
			GameObjectEx.FindGameObject(GameObjectEx.GetParent(m_AlbumUI),"AlbumView/CG").GetComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(tex, new Rect(0f, 0f, (float)tex.width, (float)tex.height), Vector2.zero);
		}
		// The resource is released whether or not bytes came back, and the detail text and panel
		// below are shown even when no image was set.
		res.Finalization();
		res = null;

		GameObjectEx.FindGameObject(GameObjectEx.GetParent(m_AlbumUI),"AlbumView/Detail").GetComponent<UnityEngine.UI.Text>().text = m_Detail; 

		GameObjectEx.FindGameObject(GameObjectEx.GetParent(m_AlbumUI),"AlbumView").SetActive(true);
	}

}
