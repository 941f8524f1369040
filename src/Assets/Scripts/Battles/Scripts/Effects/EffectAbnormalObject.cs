/*
 * Pooled effect object for an abnormal state: Init stores the owning pool, and EndProcess returns
 * this object through that pool's abnormal-effect queue.
 */
using UnityEngine;
using Battle.Script.Units;

namespace Battle.Script.Effects
{
	public class EffectAbnormalObject : MonoBehaviour, IEffectPool
	{
		public ABNORMAL_STATE type;
		public GameObject obj;

		private EffectObjPool pool;

		public void Init(EffectObjPool pool)
		{
			this.pool = pool;
		}

		public void EndProcess()
		{
			pool.QueueEffectAbnormal(this);
		}

		public void SetActive(bool Is)
		{
			base.gameObject.SetActive(Is);
		}
	}
}
