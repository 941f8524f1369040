/*
 * Flies a bullet object from a start point to a target along a quadratic Bezier curve, one step
 * per frame, as a coroutine. Callers poll HitFlow: it becomes MOVE when the flight starts and HIT
 * on arrival, just before the object is destroyed.
 */
using System.Collections;
using UnityEngine;
using Battle.Script.Units;

namespace Battle.Script.Bullets
{
	/// <summary>
	/// 弾の移動
	/// 撃った位置から目標までゲーム時間で飛び、着いたら HitFlow を HIT にして消える
	/// </summary>
	public class BulletMoving : MonoBehaviour
	{
		/// <summary>速さ（1秒の移動量）</summary>
		[SerializeField]
		float m_Speed = 1500f;

		/// <summary>曲射の高さ（距離に対する割合）</summary>
		[SerializeField]
		float m_ArcRate = 0.3f;

		/// <summary>落下の加速度</summary>
		[SerializeField]
		float m_Gravity = 3000f;

		HITUP_TOFLOW m_HitFlow = HITUP_TOFLOW.NONE;

		/// <summary>弾の状態（着弾したら HIT）</summary>
		public HITUP_TOFLOW HitFlow
		{
			get { return m_HitFlow; }
		}

		/// <summary>
		/// 弾を飛ばす
		/// </summary>
		/// <param name="attack">攻撃種別（投擲曲射は投げると山なりに飛ぶ）</param>
		/// <param name="target">目標の位置</param>
		/// <param name="from">撃つ位置</param>
		/// <param name="terrain">地形（地形ごとの違いは GetInstanceBullet で選んだ弾が持つ）</param>
		/// <param name="isDrop">落とす弾か（止まった状態から加速して落ちる）</param>
		public IEnumerator MoveUpdate(ATTACK attack, Vector3 target, Vector3 from, TERRAIN terrain, bool isDrop)
		{
			m_HitFlow = HITUP_TOFLOW.MOVE;
			transform.position = from;
			gameObject.SetActive(true);

			float distance = Vector3.Distance(from, target);
			// 投げた弾は山なり、落とした弾はまっすぐ（2次ベジェの制御点は頂点の2倍の高さ）
			float height = (attack == ATTACK.TOUTEKI && !isDrop) ? distance * m_ArcRate : 0f;
			// The control point sits at twice the wanted apex height, because a quadratic Bezier
			// reaches half the control point's height at its midpoint: distance 1000 with rate 0.3
			// gives a control height of 600 and an apex of 300.
			Vector3 ctrlPt = (from + target) * 0.5f + Vector3.up * (height * 2f);

			float speed = isDrop ? 0f : m_Speed;
			float moved = 0f;
			Vector3 prev = from;
			// When from equals target the distance is 0, the loop is skipped and the bullet hits
			// at once.
			while (moved < distance)
			{
				if (isDrop)
				{
					// A dropped bullet starts at speed 0 and gains m_Gravity units per second each
					// second.
					speed += m_Gravity * Time.deltaTime;
				}
				moved += speed * Time.deltaTime;

				// moved / distance is used directly as the curve parameter, so progress is even in
				// t rather than in arc length.
				Vector3 pos = Utility.BezierCurve(from, target, ctrlPt, moved / distance);
				// 進行方向を向く
				if (pos != prev)
				{
					transform.rotation = Quaternion.LookRotation(pos - prev);
				}
				transform.position = pos;
				prev = pos;
				yield return null;
			}

			transform.position = target;
			m_HitFlow = HITUP_TOFLOW.HIT;
			Destroy(gameObject);
		}
	}
}
