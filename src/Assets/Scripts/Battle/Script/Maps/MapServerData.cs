/*
 * Fills the battle map description that MapDataProvider and the treasure code read. SetMapData is
 * a coroutine with three paths. An exercise battle is built locally from one random field and the
 * exercise opponent's formation. Otherwise the data is fetched through ServerData for the
 * pre-battle map id, or for debug_map_id when that id is 0. On a fetched result, skill data and
 * growth tables are pushed into GlobalData. MapData should only be read after the coroutine has
 * finished.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary> 現在のマップデータをサーバーから取得するクラス </summary>
namespace Battle.Script.Maps
{
	public class MapServerData : MonoBehaviour
	{
		private GlobalData.BattleMapData m_MapData;

		/// <summary>
		/// Map id that is fetched when GlobalData's pre-battle map id is 0; set in the Inspector.
		/// </summary>
		[SerializeField]
		private int debug_map_id = 1;

		public GlobalData.BattleMapData MapData
		{
			get { return m_MapData; }
		}

		public IEnumerator SetMapData(bool is_exercises)
		{
            // Exercise path: one wave, one field and clear weather, built without a server call.
            if (is_exercises == true) {
                // 練習
                m_MapData.map_id = 0;    // 0は演習を意味する
                m_MapData.wave = 1;
                // A single field entry, matching the one wave, which phase lookups read as index
                // 0.
                m_MapData.field = new BATTLEFIELD[1];
                // ミスタイプまずいのでセッティングにうねうね野原(35)たちを使ってないものを定義
                List<int> killerBattleFieldNumbers = new List<int> {
					35,36,37,38,39,40
				};
                // Random.Range with int arguments excludes the upper bound, so this picks from 1
                // up to the enum's value count minus one; with 50 enum values the range is 1 to
                // 49. The number is then cast directly to BATTLEFIELD.
                int randomBattleField = UnityEngine.Random.Range(1, Enum.GetValues(typeof(BATTLEFIELD)).Length);
                // Any draw found in the excluded list is drawn again until it falls outside the
                // list.
                while (killerBattleFieldNumbers.Contains(randomBattleField)) {
                    randomBattleField = UnityEngine.Random.Range(1, Enum.GetValues(typeof(BATTLEFIELD)).Length);
                }
                m_MapData.field[0] = (BATTLEFIELD)randomBattleField;
                m_MapData.weather = new WEATHERTYPE[1];
                m_MapData.weather[0] = WEATHERTYPE.SEITEN;
                // The opponent's formation and form_index arrays are read in parallel, so
                // form_index must be at least as long as formation.
                ExercisesData.ExercisesPlayerData exercises_enemy_data = GlobalData.GetExercisesEnemyData();
                // 相手格納
                m_MapData.enem_unit = new GlobalData.EnemUnitData[exercises_enemy_data.formation.Length];
                for (int i = 0; i < m_MapData.enem_unit.Length; ++i) {
                    m_MapData.enem_unit[i] = new GlobalData.EnemUnitData();
                    m_MapData.enem_unit[i].unit_data = new GlobalData.UnitData();
                    m_MapData.enem_unit[i].unit_data.pcard_id = exercises_enemy_data.formation[i].pcard_id;
					m_MapData.enem_unit[i].unit_data.equip_pcostume_id = exercises_enemy_data.formation[i].equip_pcostume_id;
                    m_MapData.enem_unit[i].unit_data.pitem_id0 = exercises_enemy_data.formation[i].pitem_id0;
                    m_MapData.enem_unit[i].unit_data.pitem_id1 = exercises_enemy_data.formation[i].pitem_id1;
                    m_MapData.enem_unit[i].unit_data.pitem_id2 = exercises_enemy_data.formation[i].pitem_id2;
                    m_MapData.enem_unit[i].unit_data.pitem_id3 = exercises_enemy_data.formation[i].pitem_id3;
                    m_MapData.enem_unit[i].unit_data.card_id = exercises_enemy_data.formation[i].card_id;
                    // enem_index takes the formation slot from form_index, not from the loop
                    // position.
                    m_MapData.enem_unit[i].enem_index = exercises_enemy_data.form_index[i];
                    m_MapData.enem_unit[i].wave = 0;
                    m_MapData.enem_unit[i].unit_data.attack_kind = exercises_enemy_data.formation[i].attack_kind;
                    m_MapData.enem_unit[i].unit_data.terrain = exercises_enemy_data.formation[i].terrain;
                    m_MapData.enem_unit[i].unit_data.weapon = exercises_enemy_data.formation[i].weapon;
                    m_MapData.enem_unit[i].unit_data.base_hp = exercises_enemy_data.formation[i].base_hp;
                    m_MapData.enem_unit[i].unit_data.base_atk = exercises_enemy_data.formation[i].base_atk;
                    m_MapData.enem_unit[i].unit_data.base_def = exercises_enemy_data.formation[i].base_def;
                    m_MapData.enem_unit[i].unit_data.base_avoid = exercises_enemy_data.formation[i].base_avoid;
                    m_MapData.enem_unit[i].unit_data.base_luck = exercises_enemy_data.formation[i].base_luck;
                    m_MapData.enem_unit[i].unit_data.aks = exercises_enemy_data.formation[i].aks;
                    m_MapData.enem_unit[i].unit_data.critical = exercises_enemy_data.formation[i].critical;
                    m_MapData.enem_unit[i].unit_data.skill_id0 = exercises_enemy_data.formation[i].skill_id0;
                    m_MapData.enem_unit[i].unit_data.skill_id1 = exercises_enemy_data.formation[i].skill_id1;
                    m_MapData.enem_unit[i].unit_data.skill_lv0 = exercises_enemy_data.formation[i].skill_lv0;
                    m_MapData.enem_unit[i].unit_data.skill_lv1 = exercises_enemy_data.formation[i].skill_lv1;
                    m_MapData.enem_unit[i].unit_data.skill_id_sp = exercises_enemy_data.formation[i].skill_id_sp;
                    m_MapData.enem_unit[i].unit_data.skill_lv_sp = exercises_enemy_data.formation[i].skill_lv_sp;
					m_MapData.enem_unit[i].unit_data.passive_skill_id0 = exercises_enemy_data.formation[i].passive_skill_id0;
					m_MapData.enem_unit[i].unit_data.passive_skill_id1 = exercises_enemy_data.formation[i].passive_skill_id1;
                    m_MapData.enem_unit[i].unit_data.rare = exercises_enemy_data.formation[i].rare;
                    m_MapData.enem_unit[i].unit_data.grow_id = exercises_enemy_data.formation[i].grow_id;
                    m_MapData.enem_unit[i].unit_data.exp = exercises_enemy_data.formation[i].exp;
                    m_MapData.enem_unit[i].unit_data.attack_effect = exercises_enemy_data.formation[i].attack_effect;
                    m_MapData.enem_unit[i].unit_data.rare = exercises_enemy_data.formation[i].rare;
                    m_MapData.enem_unit[i].unit_data.company_id = exercises_enemy_data.formation[i].company_id;
                    m_MapData.enem_unit[i].unit_data.name = exercises_enemy_data.formation[i].name;
                    m_MapData.enem_unit[i].unit_data.range_type = exercises_enemy_data.formation[i].range_type;
                    // Every exercise enemy gets otome_flg 1.
                    m_MapData.enem_unit[i].unit_data.otome_flg = 1;
                }
                yield break;
            }

			// A non-zero pre-battle map id fetches that map, with is_special sent as 1 or 0.
			if (GlobalData.m_PreBattleData.map_id != 0)
			{
				IEnumerator battleData = ServerData.GetBattleData(GlobalData.m_PreBattleData.map_id, GlobalData.m_PreBattleData.is_special ? 1 : 0);
				// Yielding the inner enumerator makes Unity run it as a nested coroutine; its last
				// yielded value, Current, is expected to be the map data.
				yield return battleData;
				// If the result is anything else, m_MapData keeps whatever it held before.
				if (battleData.Current is GlobalData.BattleMapData)
				{
					m_MapData = (GlobalData.BattleMapData)battleData.Current;
					if ((m_MapData).skill_data != null)
					{
						// Each skill entry goes to GlobalData.UpdateSkillData, and each grow table
						// entry below goes to AddUnitGrowTable.
						for (int i = 0; i < (m_MapData).skill_data.Length; i++)
						{
							GlobalData.UpdateSkillData((m_MapData).skill_data[i]);
						}
					}
					if ((m_MapData).grow_table != null)
					{
						for (int i = 0; i < (m_MapData).grow_table.Length; i++)
						{
							GlobalData.AddUnitGrowTable((m_MapData).grow_table[i]);
						}
					}
				}
				// Stops here, so the debug fetch below runs only when the pre-battle map id is 0.
				yield break;
			}

			// Same fetch as above, but with the Inspector's debug_map_id.
			IEnumerator debugBattleData = ServerData.GetBattleData((ulong)this.debug_map_id, GlobalData.m_PreBattleData.is_special ? 1 : 0);
			yield return debugBattleData;
			if (debugBattleData.Current is GlobalData.BattleMapData)
			{
				m_MapData = (GlobalData.BattleMapData)debugBattleData.Current;
				if ((m_MapData).skill_data != null)
				{
					for (int i = 0; i < (m_MapData).skill_data.Length; i++)
					{
						GlobalData.UpdateSkillData((m_MapData).skill_data[i]);
					}
				}
				if ((m_MapData).grow_table != null)
				{
					for (int i = 0; i < (m_MapData).grow_table.Length; i++)
					{
						GlobalData.AddUnitGrowTable((m_MapData).grow_table[i]);
					}
				}
			}
		}
	}
}
