/*
 * Shows one gacha entry in a selection list. SetData starts an async load of the entry's banner
 * image, keyed by its id padded to three digits (7 becomes "007"). Update polls until the load is
 * done, turns the bytes into a sprite, and releases the loader. A click passes the entry back to
 * the menu manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaSelectPrefab : MonoBehaviour
{
	private GachaMenuMng m_mng;
	private GachaData.GachaDataCell m_gachaData;
	
	public Image m_image;
	private ResourceManager m_res;

	private bool m_isLoading;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_isLoading)
		{
			if(m_res != null)
			{
			 	// The loader is released as soon as loading stops, whether or not it returned any
			 	// bytes.
			 	if(!m_res.IsLoading())
				{
					byte[] data = m_res.UpdateResource();
					m_res.ReleaseResource();
					m_res.Finalization();
					m_res = null;

					if(data == null)
					{
						return;
					}

					m_isLoading = false;

					// The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded
					// image.
					Texture2D texture = new Texture2D(1,1);
					texture.LoadImage(data);
					m_image.sprite = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),Vector2.zero);
					m_image.enabled = true;
				}
			}
		}
	}

	public void SetData(GachaMenuMng mng,GachaData.GachaDataCell data)
	{
		m_mng = mng;
		m_gachaData = data;

		// Any load still running for a previous entry is released, so a reused row never shows an
		// older image.
		if(m_res != null)
		{
			m_res.ReleaseResource();
			m_res.Finalization();
			m_res = null;
		}
		m_isLoading = false;

		m_isLoading = true;
		m_res = new ResourceManager();
		m_res.LoadResourceAsync("gacha_ad_min",m_gachaData.gacha_id.ToString("D3"),null,true,false,false,false);
	}
	
	public void OnClick()
	{
		m_mng.SelectGacha(m_gachaData);
	}
}
