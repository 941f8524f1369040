/*
 * Tracks whether the pointer is over a button and plays the linked ADVBtn's cursor sound on enter
 * and its click sound on release. ADVBtn.IsOnCurSor polls the hover flag through IsOnBtn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//-------------------------
// ボタンにカーソルが重なった時に停止させる
//-------------------------

public class ADVBtnOncursor : MonoBehaviour , IPointerEnterHandler , IPointerExitHandler , IPointerUpHandler {
	// プレハブ
	public ADVBtn	m_Btn;

	private bool	m_isOnBtn = false;

	public void OnPointerEnter(PointerEventData eventData)
	{
		if( m_Btn != null ){
			m_Btn.OnCurSor();
		}
		m_isOnBtn = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		m_isOnBtn = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if( m_Btn != null ){
			m_Btn.ClickBtn();
		}
	}

	public bool IsOnBtn()
	{
		return m_isOnBtn;
	}
}
