/*
 * Plays one AudioSource when the pointer enters the object and another when a press on it is
 * released; either source may be left unassigned, and that event then stays silent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ADVDlgBtnSE : MonoBehaviour,
IPointerEnterHandler, IPointerUpHandler{
	public AudioSource m_clickSE;// クリック音
	public AudioSource m_onSE;// カーソルを乗せた時の音

	public void OnPointerEnter(PointerEventData eventData)
	{
		if(m_onSE != null){
			m_onSE.Play();// マウスが重なった時の音を鳴らす
		}
	}

	public void OnPointerUp(PointerEventData eventData) 
	{
		if(m_clickSE != null){
			m_clickSE.Play();// クリック時の音を鳴らす
		}
	}
}
