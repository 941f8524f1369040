using UnityEngine;

namespace Battle.Script.Maps
{
	/// <summary>
	/// マップのオブジェクトデータ (MapModelData.GetMapDataResult でフィールドモデルから探す)
	/// </summary>
	public struct MapObjectData
	{
		/// <summary>破壊前のオブジェクト</summary>
		public GameObject obj;
		/// <summary>破壊後のオブジェクト</summary>
		public GameObject obj_break;
		/// <summary>HEX の親</summary>
		public GameObject hexParent;
		/// <summary>敵の HEX</summary>
		public GameObject hex_enemy;
		/// <summary>ボスがいる時の敵の HEX</summary>
		public GameObject hex_bossEnemy;
	}
}
