/*
 * Button for one photo company. SetData keeps the album manager and the company data and shows the
 * name. OnClick asks that manager to open the photo list for this company, so SetData must run
 * before any click.
 */
using UnityEngine;

public class CollectionPhotoCompanyBtn : MonoBehaviour
{
	
	public UnityEngine.UI.Text m_companyName;
	public UnityEngine.UI.Image m_companyImg;
	public CollectionData.PhotoCompanyData m_companyData;

	private CollectionAlbumMng m_photoMng;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetData(CollectionAlbumMng mng,CollectionData.PhotoCompanyData data)
	{
		m_photoMng = mng;

		m_companyData = data;

		m_companyName.text = m_companyData.name;
	}

	public void OnClick()
	{
		m_photoMng.OpenPhotoList(m_companyData);
	}
}
