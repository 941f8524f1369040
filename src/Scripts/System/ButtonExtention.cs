/*
 * Extends Button with a long press: pointer-down records the unscaled start time, Update fires
 * onLongPress once the button has been held for m_longPressTime seconds, pointer-up then fires
 * onLongPressRelease, and the click Unity sends after that release is dropped so onClick does not
 * run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 長押しに対応したボタン
/// 押し続けると onLongPress、長押し後に離すと onLongPressRelease、長押しの時は onClick は呼ばない
/// </summary>
public class ButtonExtention : Button
{
	// 長押しと判定するまでの時間(秒)
	public float m_longPressTime = 0.5f;

	public UnityEvent onLongPress = new UnityEvent();
	public UnityEvent onLongPressRelease = new UnityEvent();

	private bool	m_isPressing = false;
	private bool	m_isLongPressed = false;
	private float	m_pressTime;

	void Update()
	{
		if (!m_isPressing || m_isLongPressed) {
			return;
		}
		if (Time.realtimeSinceStartup - m_pressTime >= m_longPressTime) {
			m_isLongPressed = true;
			// The flag is set even when the button is not interactable, so the click is still
			// dropped and onLongPressRelease still fires on release.
			if (IsInteractable()) {
				onLongPress.Invoke();
			}
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		m_isPressing = true;
		m_isLongPressed = false;
		m_pressTime = Time.realtimeSinceStartup;
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		m_isPressing = false;
		if (m_isLongPressed && onLongPressRelease != null) {
			onLongPressRelease.Invoke();
		}
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		// 長押しした時はクリックにしない
		if (m_isLongPressed) {
			m_isLongPressed = false;
			return;
		}
		base.OnPointerClick(eventData);
	}
}
