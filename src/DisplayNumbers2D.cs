/*
 * Shows a non-negative integer as digit sprites on UI Images, with index 0 holding the ones digit.
 * Init caches each image's starting anchored position once. EnterNumbers then resets every image
 * to that home position before choosing its sprite, hiding leading zeros and, if asked, shifting
 * the visible digits toward the last slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayNumbers2D : MonoBehaviour {

	public Sprite[] m_numberSprite;
	public Image[] m_numberImage;
	public bool m_isZeroFilled = true;
	public bool m_isLeftFilled;

	private bool m_isInit;
	private byte[] m_numbers;
	private Vector2[] m_poss;


	public void EnterNumbers( ulong number, bool disableUnusedGameObjects = false )
	{
		Init();

		for( int j = 0; j < m_numbers.Length; j++ )
		{
			if( !m_numberImage[j].gameObject.activeSelf )
			{
				m_numberImage[j].gameObject.SetActive( true );
			}

			m_numberImage[j].enabled = true;
			
			// Digit j is (number mod 10^(j+1)) / 10^j: for 305 and j = 1 that is 5 / 10 = 0.
			ulong powCnt = 1;
			for( int i = 0; i < j + 1; i++ )
			{
				powCnt = powCnt * 10;
			}
			ulong mod = number % powCnt;
			
			powCnt = 1;
			for( int i = 0; i < j; i++ )
			{
				powCnt = powCnt * 10;
			}

			mod = mod / powCnt;
			if( ( ulong )m_numberSprite.Length > mod )
			{
				m_numberImage[j].sprite = m_numberSprite[mod];
			}

			if( !m_isZeroFilled )
			{
				ulong sur2 = 1;
				for( int i = 0; i < j + 1; i++ )
				{

					sur2 = sur2 * 10;
				}
			
				// A zero is hidden only when no higher digits remain: for 305, slot 3 hides but
				// slot 1 stays. Slot 0 always shows, so the number zero prints as a single 0.
				bool sur3 = number / sur2 == 0;

				if( sur3 && mod == 0 && j != 0 )
				{
					m_numberImage[j].enabled = false;

					if( disableUnusedGameObjects )
					{
						m_numberImage[j].gameObject.SetActive( false );
					}
				}
			}
			
			m_numberImage[j].GetComponent<RectTransform>().anchoredPosition = m_poss[j];
		}

		if( m_isLeftFilled )
		{
			int find = -1;
			for( int i = m_numbers.Length - 1; i >= 0; i-- )
			{
				if( m_numberImage[i].enabled )
				{
					find = i;
					break;
				}
			}

			if( find != -1 )
			{
				// With 4 images and 305, find = 2 and sa = 1, so slots 2..0 move to positions
				// 3..1.
				int sa = m_numbers.Length - 1 - find;
				
				for( int i = find; i >= 0; i-- )
				{
					m_numberImage[i].GetComponent<RectTransform>().anchoredPosition = m_poss[i + sa];
				}
			}
		}
	}

	public void ChangeColor( Color col )
	{
		for( int i = 0; i < m_numberImage.Length; i++ )
		{
			m_numberImage[i].color = col;
		}
	}

	void Start()
	{
		Init();
	}
	
	void Init()
	{
		if( m_isInit )
		{
			return;
		}
		m_isInit = true;
	
		m_numbers = new byte[m_numberImage.Length];
		m_poss = new Vector2[m_numberImage.Length];

		for( int i = 0; i < m_numbers.Length; i++ )
		{
			m_numbers[i] = 0;
			m_poss[i] = m_numberImage[i].GetComponent<RectTransform>().anchoredPosition;
		}
	}
}
