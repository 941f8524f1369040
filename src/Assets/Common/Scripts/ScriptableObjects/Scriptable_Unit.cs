/*
 * Unity asset that holds movement tuning for units: the standby offset from the hex at start, the
 * wave and battle move speeds, and the post-battle advance.
 */
namespace Battle.Script.ScriptableObjects {
	using UnityEngine;

    public class Scriptable_Unit: ScriptableObject {
		//Public
		[SerializeField]
		[Tooltip("スタート時にhexから下がる量")]
		public float standby_distance;
		[SerializeField]
		[Tooltip("wave移動速度")]
		public float mapMoveSpeed;
		[SerializeField]
		[Tooltip("battle移動速度")]
		public float battleMoveSpeed;
		[SerializeField]
		[Tooltip("戦闘終了後移動量")]
		public float Victory_MoveOn;
    }
}
