/*
 * Pooled general effect keyed by EFFECT_TYPE: Init stores the pool, and EndProcess queues this
 * object back into it.
 */
using UnityEngine;
namespace Battle.Script.Effects
{
	public class EffectObject : MonoBehaviour, IEffectPool
	{
		public EFFECT_TYPE type;
		private EffectObjPool pool;

		public void Init(EffectObjPool pool)
		{
			this.pool = pool;
		}

		public void EndProcess()
		{
			pool.QueueEffect(this);
		}

		public void SetActive(bool Is)
		{
			base.gameObject.SetActive(Is);
		}
		
	}
}
