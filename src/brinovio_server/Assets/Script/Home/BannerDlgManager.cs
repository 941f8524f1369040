/*
 * Shows a banner's detail dialog. SetData opens it and starts an asynchronous load of the banner's
 * text resource, Update polls that load and writes the converted text into the text object, and
 * Init or DlgClose hide the dialog and clear it. Every path that drops the ResourceManager calls
 * ReleaseResource, then Finalization, then clears the field, so only one load is alive at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerDlgManager : MonoBehaviour
{
	//リソース情報
	private ResourceManager m_res = null;

	//表示する親オブジェクト
	public GameObject		m_bannerDlg;
	//表示するテキストオブジェクト
	public GameObject		m_bannerText;
	//管理するデータ
	private ServerData.BannerData m_bannerData = null;

	// Use this for initialization
	private void Start ()
	{
	}
	
	// Update is called once per frame
	private void Update ()
	{
		//バナーテキストのリソース取得
		if ( m_res != null && !m_res.IsLoading() )
		{
			// Reached once loading has ended; a null buffer leaves the text empty and only
			// releases the resource.
			byte[] buff = m_res.UpdateResource();
			if( buff == null )
			{
				m_res.ReleaseResource();
				m_res.Finalization();
				m_res = null;
				return;
			}

			//復号化
			m_bannerText.GetComponent<Text>().text = EncodeString.Encode( buff );

			m_res.ReleaseResource();
			m_res.Finalization();
			m_res = null;
		}
	}

	#region 表示設定
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		if ( null != m_res )
		{
			m_res.ReleaseResource();
			m_res.Finalization();
			m_res = null;
		}
		m_bannerDlg.SetActive( false );
		m_bannerText.GetComponent<Text>().text = string.Empty;
		// The Image on this object is enabled only while the dialog is open.
		GetComponent<Image>().enabled = false;
	}

	/// <summary>
	/// バナーの設定
	/// </summary>
	/// <param name="data"></param>
	/// <param name="img"></param>
	public void SetData( ServerData.BannerData data, Sprite img )
	{
		m_bannerDlg.SetActive( true );

		m_bannerData = data;

		//リソースの取得
		if ( null != m_res )
		{
			m_res.ReleaseResource();
			m_res.Finalization();
			m_res = null;
		}
		m_res = new ResourceManager();
		// The resource name is the banner id padded to three digits, so id 7 loads "007" from
		// "bannerdata".
		m_res.LoadResourceAsync( "bannerdata", m_bannerData.id.ToString( "D3" ), null, true, false, false, false );

		GetComponent<Image>().enabled = true;
	}
	#endregion

	#region イベント関連
	/// <summary>
	/// ダイアログ非アクティブ
	/// </summary>
	public void DlgClose()
	{
		if ( null != m_res )
		{
			m_res.ReleaseResource();
			m_res.Finalization();
			m_res = null;
		}

		m_bannerDlg.SetActive( false );
		m_bannerText.GetComponent<Text>().text = string.Empty;
		GetComponent<Image>().enabled = false;
	}
	#endregion
}
