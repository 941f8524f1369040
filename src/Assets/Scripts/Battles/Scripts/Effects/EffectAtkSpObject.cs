/*
 * Pooled special-attack effect object: Init stores the owning pool, and EndProcess hands this
 * object back to that pool's queue.
 */
using UnityEngine;
namespace Battle.Script.Effects
{
	public class EffectAtkSpObject : MonoBehaviour, IEffectPool
	{
		public ATTACK_EFFECT_TYPE type;
		public bool is_enem;

		private EffectAtkSpObjPool pool;

		public void Init(EffectAtkSpObjPool pool)
		{
			this.pool = pool;
		}

		public void EndProcess()
		{
			pool.Queue(this);
		}

		public void SetActive(bool Is)
		{
			base.gameObject.SetActive(Is);
		}
	}
}
