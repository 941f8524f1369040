/*
 * Holds the world positions a battle map provides: unit placement arrays per side indexed by
 * form_id (with a separate enemy layout for boss battles), victory and explosion points, and
 * per-row skill effect and special move positions, where the _p fields serve the ally side and the
 * _e fields the enemy side.
 */
using UnityEngine;

namespace Battle.Script.Maps
{
	/// <summary>
	/// マップの座標データ (MapModelData.GetMapDataResult でフィールドモデルから読む)
	/// </summary>
	public struct MapPosData
	{
		/// <summary>味方の配置座標[form_id]</summary>
		public Vector3[] allyAry;
		/// <summary>敵の配置座標[form_id]</summary>
		public Vector3[] enemAry;
		/// <summary>ボスがいる時の敵の配置座標[form_id]</summary>
		public Vector3[] bossEnemAry;
		/// <summary>勝利時の座標</summary>
		public Vector3[] victoryPosAry;
		/// <summary>オブジェクト破壊の爆発位置</summary>
		public Vector3 explosion;

		/// <summary>味方側の前衛・中央・後衛のスキルエフェクト位置</summary>
		public Vector3 forward_effect_p;
		public Vector3 center_effect_p;
		public Vector3 rearguard_effect_p;
		/// <summary>敵側の前衛・中央・後衛のスキルエフェクト位置</summary>
		public Vector3 forward_effect_e;
		public Vector3 center_effect_e;
		public Vector3 rearguard_effect_e;

		/// <summary>必殺技の位置(味方・敵)</summary>
		public Vector3 special_pos_p;
		public Vector3 special_pos_e;
	}
}
