/*
 * Uses the same digit extraction as the UI version but on SpriteRenderers, with index 0 showing
 * the ones digit. When m_isZeroFilled is false, renderers above the highest nonzero digit are
 * disabled, but never the ones slot. Renderers are not moved, and their GameObjects are not
 * toggled.
 */
using UnityEngine;

public class DisplayNumbers3D : MonoBehaviour {
	
	public Sprite[] m_numberSprite;
	public SpriteRenderer[] m_numberSRenderer;
	public bool m_isZeroFilled = true;

	private bool m_isInit;
	private byte[] m_numbers;

	
	public void EnterNumbers( ulong number )
	{
		Init();

		for( int j = 0; j < m_numbers.Length; j++ )
		{
			m_numberSRenderer[j].enabled = true;
			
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
				m_numberSRenderer[j].sprite = m_numberSprite[mod];
			}

			if( !m_isZeroFilled )
			{
				ulong sur2 = 1;
				for( int i = 0; i < j + 1; i++ )
				{

					sur2 = sur2 * 10;
				}
			
				bool sur3 = number / sur2 == 0;

				if( sur3 && mod == 0 && j > 0 )
				{
					m_numberSRenderer[j].enabled = false;
				}
			}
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

		// The renderer count fixed here sets how many digits EnterNumbers writes.
		m_numbers = new byte[m_numberSRenderer.Length];

		for( int i = 0; i < m_numbers.Length; i++ )
		{
			m_numbers[i] = 0;
		}
	}
}
