/*
 * Logs an event, then calls IAPButtonManager.HomeVip when the VIP trigger fires.
 */
using UnityEngine;

public class HomeVip : MonoBehaviour
{
	bool m_PushTrg = false;

	public void OnVipTrg()
	{
		EventLog.Log( "OpenVIPInfoDialog" );

		IAPButtonManager.HomeVip();
	}
}
