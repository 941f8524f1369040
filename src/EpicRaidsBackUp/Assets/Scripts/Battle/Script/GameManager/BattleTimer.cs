/*
 * Keeps one battle-wide elapsed-time counter behind static accessors. The first instance to wake
 * becomes the shared one, and while IsMeasure is true each frame adds Time.deltaTime to it.
 */
using UnityEngine;

namespace BATTLEMAIN
{
	public class BattleTimer : MonoBehaviour
	{
		static BattleTimer m_Instance = null;

		float m_Timer;
		bool m_IsMeasure;

		/// <summary>
		/// 中身を返す
		/// </summary>
		public static float Timer
		{
			get { return m_Instance.m_Timer; }
		}
		
		/// <summary>
		/// 計測するかどうか
		/// </summary>
		public static bool IsMeasure
		{
			get { return m_Instance.m_IsMeasure; }
			set { m_Instance.m_IsMeasure = value; }
		}

		void Awake()
		{
			if(m_Instance == null){
				m_Instance = this;
				Init();
			}else{
				Destroy(this);
			}
		}

		void OnDestroy()
		{
			if(m_Instance == this) m_Instance = null;
		}
		
		/// <summary>
		/// Needs a live instance, because m_Instance is dereferenced directly.
		/// </summary>
		public static void Init()
		{
			m_Instance.m_Timer = 0.0f;
		}
		
		void Update()
		{
			if(m_IsMeasure) m_Timer += Time.deltaTime;
		}
	}
}
