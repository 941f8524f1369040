using UnityEngine;
using UnityEngine.UI;

public class QuestTubBtn : MonoBehaviour
{
	public Button[]		m_tubBtn;
	public Sprite[]		m_tubNormalSprite;
	public Sprite[]		m_tubSelectedSprite;

	//=========================================================================
	//! Public method
	//=========================================================================

	public void ClickTubBtn(int no)
	{
		if(m_tubBtn != null && m_tubNormalSprite != null && m_tubSelectedSprite != null)
		{
			for(var loop = m_tubBtn.Length;--loop >= 0; ) {
				
				if (loop == no) {
					m_tubBtn[loop].GetComponent<Image>().sprite = m_tubSelectedSprite[loop];
				}
				else {
					m_tubBtn[loop].GetComponent<Image>().sprite = m_tubNormalSprite[loop];
				}
			}
		}
	}

	//=========================================================================
	//! MonoBehaviour message
	//=========================================================================

 	/*
	 *  コンポーネントの有効化
	 */
	private void OnEnable()
	{
		ClickTubBtn( QuestMain.RegisterTabSelectionListener(ClickTubBtn) );
	}
	
 	/*
	 *  コンポーネントの無効化
	 */
	private void OnDisable()
	{
		QuestMain.UnregisterTabSelectionListener( ClickTubBtn );
	}
}
