/*
 * Shows the user's money in a Text and keeps it current by listening for money changes while the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserMoneyLabel : MonoBehaviour {

	[SerializeField]
	private Text m_moneyLabel;

	/// <summary>
	/// Guards against registering or unregistering the listener twice.
	/// </summary>
	private bool m_isEnabled;
	void OnEnable()
	{
		if (GlobalData.GetUserData() == null || m_isEnabled)
			return;

		// The value returned by registration seeds the label right away.
		var fakeValue = GlobalData.GetUserData().RegisterMoneyListener(UpdateLabel);
		m_isEnabled = true;
		UpdateLabel(fakeValue);
	}

	void OnDisable()
	{
		if (GlobalData.GetUserData () == null || !m_isEnabled)
			return;

		GlobalData.GetUserData ().UnregisterMoneyListener (UpdateLabel);
		m_isEnabled = false;
	}

	void UpdateLabel(uint value)
	{
		m_moneyLabel.text = value.ToString();
	}
}
