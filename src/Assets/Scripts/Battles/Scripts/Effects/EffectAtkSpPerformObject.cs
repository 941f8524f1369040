/*
 * Pooled special-attack performance effect: Init must store the owning pool first, since
 * EndProcess queues this object back into that pool.
 */
using UnityEngine;
namespace Battle.Script.Effects
{
	public class EffectAtkSpPerformObject : MonoBehaviour, IEffectPool
	{
		public ATTACK_EFFECT_TYPE type;
		public bool is_enem;

		private EffectAtkSpPerformObjPool pool;

		public void Init(EffectAtkSpPerformObjPool pool)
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
