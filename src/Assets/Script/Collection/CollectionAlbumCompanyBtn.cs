/*
 * Holds one album company entry for a button. SetData stores the owning CollectionAlbumMng and the
 * company data, and writes the company name into the label.
 */
using UnityEngine;

public class CollectionAlbumCompanyBtn : MonoBehaviour {
	
	public UnityEngine.UI.Text m_companyName;
	public UnityEngine.UI.Image m_companyImg;
	public CollectionData.AlbumCompanyData m_companyData;

	private CollectionAlbumMng m_AlbumMng;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetData(CollectionAlbumMng mng,CollectionData.AlbumCompanyData data)
	{
		m_AlbumMng = mng;

		m_companyData = data;

		m_companyName.text = m_companyData.name;
	}

	public void OnClick()
	{
	}
}
