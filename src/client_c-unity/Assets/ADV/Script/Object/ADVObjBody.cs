using UnityEngine;

public class ADVObjBody : MonoBehaviour
{

	// ボディセル
	public GameObject m_body;

	bool m_isInit;		// 初期化したかどうか
	ADVScriptAnime m_spriteAnime;		// アニメーション
	
	// Use this for initialization
	void Start ()
	{
		// m_body must be assigned; a missing ADVScriptAnime is tolerated.
		m_spriteAnime = m_body.GetComponent<ADVScriptAnime>();
		if (m_spriteAnime != null){
			// Kept off here and switched on in the first Update, one frame after Start.
			m_spriteAnime.enabled = false;
		}
		m_isInit = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!m_isInit){
			if( m_spriteAnime!=null ){
				m_spriteAnime.enabled = true;
			}
			m_isInit = true;
		}	
	}
}
