using System;
using UnityEngine;

namespace BATTLEMAIN
{
	/// <summary>
	/// エフェクトのアニメーションの当たりのタイミングを知らせる.
	/// 当たりのフレームで HitTiming が呼ばれ、登録された m_HitAction を実行する.
	/// 表示されてから m_HitTime 秒たっても呼ばれていなければ、その時点を当たりとする.
	/// </summary>
	public class EffectAnimTiming : MonoBehaviour
	{
		/// <summary>当たりの時に呼ぶ処理</summary>
		public Action m_HitAction;

		/// <summary>表示されてから当たりまでの秒数</summary>
		[SerializeField]
		private float m_HitTime = 0.3f;

		private float m_Elapsed;
		private bool m_IsHit;

		void OnEnable()
		{
			m_Elapsed = 0f;
			m_IsHit = false;
		}

		void Update()
		{
			if (m_IsHit)
			{
				return;
			}
			m_Elapsed += Time.deltaTime;
			if (m_Elapsed >= m_HitTime)
			{
				HitTiming();
			}
		}

		/// <summary>
		/// 当たりのタイミング (アニメーションイベント)
		/// </summary>
		public void HitTiming()
		{
			if (m_IsHit)
			{
				return;
			}
			m_IsHit = true;
			if (m_HitAction != null)
			{
				m_HitAction();
			}
		}
	}
}
