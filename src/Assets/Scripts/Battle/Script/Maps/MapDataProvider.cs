/*
 * Answers position, terrain and map-object queries for the battle's current wave. Each per-wave
 * query reads PhaseManager's NowPhaseValue and uses it as the index into MapModelData's MapDatas
 * and Map3dWaveList, or into the server map's field list, so those lists must already hold an
 * entry for the running phase. Unit placement comes from the HEX anchor arrays, and skill and
 * special effects come from the deathblow anchors. PhaseMapOpen and PhaseMapClose show or hide the
 * wave's field model.
 */
using UnityEngine;

namespace Battle.Script.Maps
{
	/// <summary> マップ提供 </summary>
	public class MapDataProvider : MonoBehaviour
	{
		[SerializeField]
		private MapModelData _ModelData;
		[SerializeField]
		private MapServerData _ServerData;
		[SerializeField]
		private GameObject _MaPParent;

		/// <summary>
		/// Offset of 60 units along X that OpponentFrontCoordinnate adds or subtracts so a point
		/// lands in front of a unit.
		/// </summary>
		Vector3 DISTANCE = new Vector3(60, 0, 0);
		

		public MapData[] GetMapDataAry {
			get { return _ModelData.MapDatas; }
		}

		public GlobalData.BattleMapData GetServerMapData {
			get { return _ServerData.MapData; }
		}


		/// <summary>
		/// Each BATTLEFIELD value listed in the switch maps to LAND; any value not listed falls
		/// through to OCEAN.
		/// </summary>
		static public Battle.Script.Units.TERRAIN GetTerrain(BATTLEFIELD field) {
			switch (field) {
				case BATTLEFIELD.SOGEN1:
				case BATTLEFIELD.SOGEN2:
				case BATTLEFIELD.SOGEN3:
				case BATTLEFIELD.SOGEN4:
				case BATTLEFIELD.SOGEN5:
				case BATTLEFIELD.SABAKU1:
				case BATTLEFIELD.SABAKU2:
				case BATTLEFIELD.SABAKU3:
				case BATTLEFIELD.SABAKU4:
				case BATTLEFIELD.SABAKU5:
				case BATTLEFIELD.SHINRIN1:
				case BATTLEFIELD.SHINRIN2:
				case BATTLEFIELD.SHINRIN3:
				case BATTLEFIELD.SHINRIN4:
				case BATTLEFIELD.SHINRIN5:
				case BATTLEFIELD.SIGAITHI1:
				case BATTLEFIELD.SIGAITHI2:
				case BATTLEFIELD.SIGAITHI3:
				case BATTLEFIELD.SIGAITHI4:
				case BATTLEFIELD.SIGAITHI5:
				case BATTLEFIELD.KUKO1:
				case BATTLEFIELD.KUKO2:
				case BATTLEFIELD.KUKO3:
				case BATTLEFIELD.KUKO4:
				case BATTLEFIELD.KUKO5:
				case BATTLEFIELD.SIGAITHI2_1:
				case BATTLEFIELD.SIGAITHI2_2:
				case BATTLEFIELD.SIGAITHI2_3:
				case BATTLEFIELD.SIGAITHI2_4:
				case BATTLEFIELD.SIGAITHI2_5:
				case BATTLEFIELD.JYANGURU1:
				case BATTLEFIELD.JYANGURU2:
				case BATTLEFIELD.JYANGURU3:
				case BATTLEFIELD.JYANGURU4:
				case BATTLEFIELD.JYANGURU5:
				case BATTLEFIELD.ASIA1:
				case BATTLEFIELD.ASIA2:
				case BATTLEFIELD.ASIA3:
				case BATTLEFIELD.ASIA4:
				case BATTLEFIELD.ASIA5:
				case BATTLEFIELD.SIGAITHI3_1:
				case BATTLEFIELD.SIGAITHI3_2:
				case BATTLEFIELD.SIGAITHI3_3:
				case BATTLEFIELD.SIGAITHI3_4:
				case BATTLEFIELD.SIGAITHI3_5:
					return Battle.Script.Units.TERRAIN.LAND;
			}
			return Battle.Script.Units.TERRAIN.OCEAN;
		}

		/// <summary>現在のマップから指定位置</summary>
		/// <param name="side">自分陣地か相手か</param>
		/// <param name="form_id">陣形の何番地かFORM_DISPOSITION_XX</param>
		/// <returns>position</returns>
		public Vector3 GetHexPosition(Battle.Script.Units.SIDE side, int form_id) {
			// Wave index into MapDatas; the arrays read below were filled from the HEX anchors of
			// that wave's model.
			int phase_num = Battle.Script.GameManager.Phase.PhaseManager.Instance().NowPhaseValue;
			
			// 陣地選択
			Vector3[] m_Ary;
			if (side == Battle.Script.Units.SIDE.ALLY) {
				m_Ary = _ModelData.MapDatas[phase_num].fieldPosData.allyAry;
			}
			else {
				// When IsSoltieBoss is true, the enemy side uses the boss anchor set instead of
				// the regular enemy set.
				if (Battle.Script.Units.UnitDataManager.Instance().IsSoltieBoss()) {
					m_Ary = _ModelData.MapDatas[phase_num].fieldPosData.bossEnemAry;
				}
				else {
					m_Ary = _ModelData.MapDatas[phase_num].fieldPosData.enemAry;
				}
			}

			// A form_id at or past the end of the chosen array gives Vector3.zero instead of
			// throwing, e.g. form_id 6 on an array of five anchors.
			if (form_id >= m_Ary.Length) { return default(Vector3); }
			
			return m_Ary[form_id];
		}

		public Vector3 GetSpecialPosition(Battle.Script.Units.SIDE mySide)
		{
			int nPhaseNum = Battle.Script.GameManager.Phase.PhaseManager.Instance().NowPhaseValue;

			Vector3 retPosition;
			// Any side other than ALLY reads the enemy-side anchor. Both values stay at their
			// default when the map had no DeathblowPosition object.
			if (mySide == Battle.Script.Units.SIDE.ALLY)
			{
				retPosition = _ModelData.MapDatas[nPhaseNum].fieldPosData.special_pos_p;
			}
			else
			{
				retPosition = _ModelData.MapDatas[nPhaseNum].fieldPosData.special_pos_e;
			}

			return retPosition;
		}

		/// <summary> つかいたいポジション種類を取得指定</summary>
		/// <param name="Side"></param>
		/// <param name="id">1:前 2:中 3:後</param>
		/// <returns></returns>
		public Vector3 GetSkillEffectPosition(Battle.Script.Units.SIDE Side, byte id) {
			int phase_num = Battle.Script.GameManager.Phase.PhaseManager.Instance().NowPhaseValue;
			// id 1, 2 and 3 pick the forward, center and rearguard anchor; any other id, such as
			// 0, falls through to Vector3.zero.
			if (Side == Battle.Script.Units.SIDE.ALLY) {
				if (id == 1) { return _ModelData.MapDatas[phase_num].fieldPosData.forward_effect_p; }
				if (id == 2) { return _ModelData.MapDatas[phase_num].fieldPosData.center_effect_p; }
				if (id == 3) { return _ModelData.MapDatas[phase_num].fieldPosData.rearguard_effect_p; }
			}
			else {
				if (id == 1) { return _ModelData.MapDatas[phase_num].fieldPosData.forward_effect_e; }
				if (id == 2) { return _ModelData.MapDatas[phase_num].fieldPosData.center_effect_e; }
				if (id == 3) { return _ModelData.MapDatas[phase_num].fieldPosData.rearguard_effect_e; }
			}
			return default(Vector3);
		}

		/// <summary>
		/// Gives a point 60 units along X from the target's hex: for an ALLY hex at (100,0,5) this
		/// is (40,0,5), and for an ENEM hex it is (160,0,5). A side that is neither keeps the hex
		/// position unchanged.
		/// </summary>
		public Vector3 OpponentFrontCoordinnate(Battle.Script.Units.SIDE opp_side, int opp_form_id)
		{
			Vector3 coordinnate = GetHexPosition(opp_side, opp_form_id);
			if (opp_side == Script.Units.SIDE.ALLY)
			{
				coordinnate -= DISTANCE;
			}
			else if (opp_side == Script.Units.SIDE.ENEM)
			{
				coordinnate += DISTANCE;
			}
			return coordinnate;
		}

		public Vector3 GetSideCenterPostion(Script.Units.SIDE my)
		{
			int phase_num = Battle.Script.GameManager.Phase.PhaseManager.Instance().NowPhaseValue;
			
			// The array belongs to the side opposite to my: ALLY reads the enemy anchors, and
			// every other side reads the ally anchors. Element 1 is returned, so that array needs
			// at least two entries.
			Vector3[] fomrationAry = (my == Battle.Script.Units.SIDE.ALLY)
			                         ? _ModelData.MapDatas[phase_num].fieldPosData.enemAry
									 : _ModelData.MapDatas[phase_num].fieldPosData.allyAry;

			return fomrationAry[1];
		}


		/// <summary>現在のバトル地形を取得</summary>
		public Battle.Script.Units.TERRAIN GetPhaseTerrain() {
			int phase_num = Battle.Script.GameManager.Phase.PhaseManager.Instance().NowPhaseValue;
			// Terrain comes from the server's field list, not from the loaded model, and is mapped
			// through GetTerrain.
			return GetTerrain(_ServerData.MapData.field[phase_num]);
		}

		public GameObject GetPhaseMap() {
			int phase_num = Battle.Script.GameManager.Phase.PhaseManager.Instance().NowPhaseValue;
			return _ModelData.Map3dWaveList[phase_num];
		}

		public void PhaseMapOpen() {
			int phase_num = Battle.Script.GameManager.Phase.PhaseManager.Instance().NowPhaseValue;
			// MapModelData instantiates each model inactive, so this call is what makes the wave
			// visible.
			_ModelData.Map3dWaveList[phase_num].SetActive(true);
			// Only one of the boss and regular enemy hex groups is left active, matching the
			// anchor set GetHexPosition picks for the enemy side.
			if (Battle.Script.Units.UnitDataManager.Instance().IsSoltieBoss()) {
				_ModelData.MapDatas[phase_num].fieldObjData.hex_bossEnemy.SetActive(true);
				_ModelData.MapDatas[phase_num].fieldObjData.hex_enemy.SetActive(false);
			}
			else {
				// The boss hex exists only on maps with a boss child under HEX, so it is checked
				// before being hidden.
				if (_ModelData.MapDatas[phase_num].fieldObjData.hex_bossEnemy != null) {
					_ModelData.MapDatas[phase_num].fieldObjData.hex_bossEnemy.SetActive(false);
				}
				_ModelData.MapDatas[phase_num].fieldObjData.hex_enemy.SetActive(true);
			}
		}
		public void PhaseMapClose() {
			// Uses the phase value at call time, so it has to run before the phase advances to
			// hide the wave that was opened.
			int phase_num = Battle.Script.GameManager.Phase.PhaseManager.Instance().NowPhaseValue;
			_ModelData.Map3dWaveList[phase_num].SetActive(false);
		}
	}
}
