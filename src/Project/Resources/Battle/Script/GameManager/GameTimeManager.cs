/*
 * Keeps one scene-wide battle time controller that maps the speed settings to Unity's global time
 * scale and pauses by setting it to zero; resuming restores the speed chosen before the pause.
 */
using UnityEngine;

namespace Battle.Script.GameManager
{
	public class TimeManager : MonoBehaviour 
	{
		private static TimeManager s_Instance = null;
		public static TimeManager Instance()
		{
			return s_Instance;
		}
		private void OnDestroy() 
		{
			if (s_Instance == this)
			{
				s_Instance = null;
			}
		}

		TIME_SPEED m_PreSpeed;

		public void SetTimeSpeed(TIME_SPEED time)
		{
			switch(time)
			{
			case TIME_SPEED.SPEED1:
				Time.timeScale = 1.0f;
				break;
			case TIME_SPEED.SPEED2:
				Time.timeScale = 1.4f;
				break;
			case TIME_SPEED.SPEED3:
				Time.timeScale = 1.8f;
				break;
			}
			// Stored even for a value with no case, which leaves timeScale as it was, so
			// Pause(false) later reapplies whichever speed was requested last.
			m_PreSpeed		= time;
		}

		public void Pause(bool pause)
		{
			if(true == pause)
			{
				Time.timeScale					= 0.0f;
			}else{
				SetTimeSpeed(m_PreSpeed);
			}
		}

		private void Awake() 
		{
			if (!s_Instance)
			{
				s_Instance		= this;
			}else{
				Destroy(this);			
			}
		}
	}
}
