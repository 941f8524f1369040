/*
 * Adds a thin 0.3 × 0.1 × 0.3 box collider centred 0.1 above the unit's origin.
 */
using UnityEngine;

namespace Battle.Script.Units
{
	public class UnitTouchCollider : MonoBehaviour
	{
		public void Init(byte otome_flag)
		{
			BoxCollider col = gameObject.AddComponent<BoxCollider>();
			col.center	= new Vector3(0.0f, 0.1f, 0.0f);
			col.size	= new Vector3(0.3f, 0.1f, 0.3f);
		}
	}
}
