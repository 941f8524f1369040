/*
 * Pooled special terrain effect: Init stores the shared effect pool, and EndProcess returns this
 * object through that pool's special-terrain queue.
 */
using UnityEngine;
using Battle.Script.Units;

namespace Battle.Script.Effects
{
	public class EffectSpTerrainObject : MonoBehaviour, IEffectPool
	{
		public TERRAIN type;
		public bool all;
		public GameObject obj;

		private EffectObjPool pool;

		public void Init(EffectObjPool pool)
		{
			this.pool = pool;
		}

		public void EndProcess()
		{
			pool.QueueSpecialTerrain(this);
		}

		public void SetActive(bool Is)
		{
			base.gameObject.SetActive(Is);
		}
	}
}
