/*
 * Pooled special background effect: Init stores the shared effect pool, and EndProcess returns
 * this object through its special-background queue.
 */
using UnityEngine;
namespace Battle.Script.Effects
{
	public class EffectBgObject : MonoBehaviour, IEffectPool
	{
		public int type;
		public GameObject obj;

		private EffectObjPool pool;

		public void Init(EffectObjPool pool)
		{
			this.pool = pool;
		}

		public void EndProcess()
		{
			pool.QueueSpecialBg(this);
		}

		public void SetActive(bool Is)
		{
			base.gameObject.SetActive(Is);
		}
	}
}
