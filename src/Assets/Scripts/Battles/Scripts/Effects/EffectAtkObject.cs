/*
 * Pooled attack effect object: Init must store the owning pool before EndProcess runs, because
 * EndProcess returns this object to that pool's queue.
 */
using UnityEngine;
namespace Battle.Script.Effects
{
	public class EffectAtkObject : MonoBehaviour, IEffectPool
	{
		public ATTACK_EFFECT_TYPE type;
		public bool is_enem;

		private EffectAtkObjPool pool;

		public void Init(EffectAtkObjPool pool)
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
