/*
 * Fills one present-list row from a present record: the icon by type, the name, the info, an
 * expiry date, a per-digit count and a receive button shown only while unreceived. Init binds the
 * dialog manager that ClickReceiveBtn forwards to. SetData clears sprites and digits first, so a
 * row can be refilled with another present.
 */
using UnityEngine;

public class HomePresentSlot : MonoBehaviour
{
	public HomePresentDlgMng m_homePresentDlgMng;

	public UnityEngine.UI.Image m_iconImg;

	public UnityEngine.UI.Image m_iconBgImg;

	public UnityEngine.UI.Image m_iconFrameImg;

	public UnityEngine.UI.Text m_nameText;

	public UnityEngine.UI.Text m_infoText;

	public UnityEngine.UI.Text m_limitText;

	public GameObject m_countObjParent;

	public Sprite[] m_countNumberSprite;

	public GlobalData.PresentData m_presentData;

	public UnityEngine.UI.Button m_receiveBtn;

	public Sprite m_costumeIconSprite;

    void Start()
	{

    }
	
	void Update()
	{

    }

	public void Init( HomePresentDlgMng mng )
	{
		m_homePresentDlgMng = mng;

		for ( int ii = 0; ii < m_countObjParent.transform.childCount; ii++ )
		{
			m_countObjParent.GetChild( ii ).SetActive( false );
		}
	}
	
	public void SetData( GlobalData.PresentData data )
	{
		// Cleared so a refilled row drops the old sprites; any image left null here is disabled
		// below.
		m_iconImg.sprite = null;
		m_iconBgImg.sprite = null;
		m_iconFrameImg.sprite = null;

		if( data.type == GlobalData.PRESENT_TYPE.MONEY )
		{
			m_iconImg.sprite = GlobalData.GetMoneyIconSprite( true );
		}
		if( data.type == GlobalData.PRESENT_TYPE.GOLD )
		{
			m_iconImg.sprite = GlobalData.GetGoldIconSprite( true );
		}
		if( data.type == GlobalData.PRESENT_TYPE.IRON )
		{
			m_iconImg.sprite = GlobalData.GetIronIconSprite( true );
		}
		if( data.type == GlobalData.PRESENT_TYPE.ITEM )
		{
			m_iconImg.sprite = GlobalData.GetItemIconSprite( (ushort)data.id, true );
		}
		if( data.type == GlobalData.PRESENT_TYPE.UNIT )
		{
			// Only units get a background and a frame, both chosen by rarity.
			m_iconImg.sprite = GlobalData.GetUnitIconSprite( data.id, data.rare, 0, 0 );
			m_iconBgImg.sprite = GlobalData.GetUnitIconBgSprite( data.rare );
			m_iconFrameImg.sprite = GlobalData.GetUnitIconFrameSprite( data.rare );
		}
		if( data.type == GlobalData.PRESENT_TYPE.UNIT_COSTUME )
		{
			m_iconImg.sprite = m_costumeIconSprite;
		}

		m_presentData = data;

		m_nameText.text = m_presentData.name;
		// The expiry is upd plus the configured limit in days.
		m_limitText.text = m_presentData.upd.AddDays( GlobalData.GetPresentLimitDays() ).ToString( "yyyy-MM-dd" );
		m_infoText.text = m_presentData.info;

		// The button hides once the present is received, so the receive click only comes from
		// unreceived rows.
		m_receiveBtn.gameObject.SetActive( m_presentData.received == 0 );

		m_iconImg.enabled = ( m_iconImg.sprite != null );
		m_iconBgImg.enabled = ( m_iconBgImg.sprite != null );
		m_iconFrameImg.enabled = ( m_iconFrameImg.sprite != null );

		for ( int ii = 0; ii < m_countObjParent.transform.childCount; ii++ )
		{
			m_countObjParent.GetChild( ii ).SetActive( false );
		}

		// Units and costumes show no count. Child ii holds the digit at 10^ii and is lit when that
		// digit is nonzero or num exceeds 10^ii: for num 305 and four children, children 0 to 2
		// show 5, 0 and 3, and child 3 stays hidden.
		if( m_presentData.type != GlobalData.PRESENT_TYPE.UNIT && m_presentData.type != GlobalData.PRESENT_TYPE.UNIT_COSTUME )
		{
			for ( int ii = 0; ii < m_countObjParent.transform.childCount; ii++ )
			{
				m_countObjParent.GetChild( ii ).SetActive( (int)( ( m_presentData.num % (System.Math.Pow(10, ii+1)) ) / (System.Math.Pow(10, ii)) ) > 0 || m_presentData.num > (System.Math.Pow(10, ii)) );
				if( m_countObjParent.GetChild( ii ).activeSelf == true )
				{
					// The digit value 0 to 9 indexes m_countNumberSprite, which needs ten sprites
					// in digit order.
					m_countObjParent.GetChild( ii ).GetComponent<UnityEngine.UI.Image>().sprite = m_countNumberSprite[(int)((m_presentData.num%(System.Math.Pow(10, ii+1)))/(System.Math.Pow(10, ii)))];
				}
			}
		}

		// Overrides the name already set from the record.
		if( m_presentData.type == GlobalData.PRESENT_TYPE.UNIT_COSTUME )
		{
			m_nameText.text = GlobalData.GetCostumeName( m_presentData.id );
		}
	}

	public void ClickReceiveBtn()
	{
		EventLog.Log( "PresentListReceive" );

		m_homePresentDlgMng.ClickReceiveBtn( m_presentData );
	}
}
