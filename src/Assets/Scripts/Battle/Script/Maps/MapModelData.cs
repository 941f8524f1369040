/*
 * Loads one 3D field model per battle wave and turns each into a MapData of anchor positions and
 * scene objects. Init must run first with the waves' BATTLEFIELD list. CreateMap then loads wave 0
 * at once and starts CreateRemainingMaps, which waits until another component sets
 * releaseDelayedMapLoad to true before it loads waves 1 onward. Each model is instantiated hidden
 * under this transform and appended to Map3dWaveList, and its MapData is stored at the same index
 * in MapDatas, which MapDataProvider reads by phase number. DestroyProcess destroys the instances,
 * while OnDestroy only drops the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Script.Maps
{
    public class MapModelData : MonoBehaviour
    {
        /// <summary> ロード中にだす宝リスト </summary>
        private byte[] m_WaveTreasures;

        /// <summary> 必要なマップデーター </summary>
        private MapData[] m_MapDatas;

        /// <summary> バトル場所データ[wave] </summary>
        private BATTLEFIELD[] m_Firlds;

        /// <summary> 敵陣リソースマップ[Wave] </summary>
        private List<GameObject> m_Map3dWaveList;

        public byte[] WaveTreasures
        {
            get { return m_WaveTreasures; }
        }

        public MapData[] MapDatas
        {
            get { return m_MapDatas; }
        }

        public List<GameObject> Map3dWaveList
        {
            get { return m_Map3dWaveList; }
        }

        /// <summary>
        /// Only drops the references; destroying the instantiated models is left to DestroyProcess.
        /// </summary>
        private void OnDestroy()
        {
            if (m_Map3dWaveList != null)
            {
                for (int i = 0; i < m_Map3dWaveList.Count; i++)
                {
                    m_Map3dWaveList[i] = null;
                }
                m_Map3dWaveList = null;
            }
        }

        /// <summary>
        /// Destroys each instantiated wave model, but the list keeps its entries afterwards. Init
        /// must have run, because the list is read directly.
        /// </summary>
        public void DestroyProcess()
        {
            for (int i = 0; i < m_Map3dWaveList.Count; i++)
            {
                Destroy(m_Map3dWaveList[i]);
            }
        }

        /// <summary>
        /// Must be called before CreateMap: it stores the field list whose length sizes MapDatas
        /// and starts an empty Map3dWaveList.
        /// </summary>
        public void Init(BATTLEFIELD[] fields)
        {
            m_Firlds = fields;
            m_Map3dWaveList = new List<GameObject>();
        }

        /// <summary>バトル場所作る、データも生成</summary>
        public IEnumerator CreateMap()
        {
			//MapDatas初期化
            m_MapDatas = new MapData[m_Firlds.Length];

            GameObject map = null;

			// Reset on every call, so the remaining waves wait until some other code sets
			// releaseDelayedMapLoad to true again.
			releaseDelayedMapLoad = false;

			// Only wave 0 is loaded in this coroutine; waves 1 and later are left to
			// CreateRemainingMaps.
			int i = 0;

				ResourceManager res = new ResourceManager();
				// The asset name is the numeric value of the field enum, so a field value of 12
				// loads "12" from the fieldmodel group.
				if (res.LoadResourceAsync("fieldmodel", ((int)m_Firlds[i]).ToString(), (uint)m_Firlds[i], true)) {
					while (res.IsLoading()) { yield return null; }
					map = res.UpdateAssetResource();
				}
				// The loader is released right after the prefab is taken; the instantiated copy is
				// what is kept.
				res.ReleaseResource();
				res.Finalization();
				res = null;


				// Instantiated under this transform at y -14, so the anchor positions read later
				// are world positions that include that offset.
				GameObject instanceMap = Instantiate(map, new Vector3(0, -14, 0), Quaternion.identity, this.transform) as GameObject;
				instanceMap.AddComponent<AutoDestroyMaterials>();

				// Kept hidden until MapDataProvider.PhaseMapOpen activates it for its wave.
				instanceMap.SetActive(false);
				instanceMap.SetLayerRecursively(GameObjectEx.GetParent(this.gameObject).layer);

				//シェーダー反映
				Renderer[] renderer = instanceMap.GetComponentsInChildrenWithoutSelf<Renderer>();
				for (int j = 0; j < renderer.Length; j++) {
					// Each shared material's shader is looked up again by its own name and
					// assigned back, so materials use the shader that Shader.Find returns in the
					// running player.
					var shaderName = renderer[j].sharedMaterial.shader.name;
					renderer[j].sharedMaterial.shader = Shader.Find(shaderName);
				}

				// Waves are appended in order, wave 0 first, so the list index equals the wave
				// index that MapDataProvider uses.
				Map3dWaveList.Add(instanceMap);

				m_MapDatas[i] = GetMapDataResult(instanceMap);

			// Runs as a separate coroutine, so whoever waits on CreateMap continues once wave 0 is
			// ready.
			this.StartCoroutine(CreateRemainingMaps());
            yield break;
        }

		public bool releaseDelayedMapLoad;
		private IEnumerator CreateRemainingMaps()
		{
			// Polls once per frame until releaseDelayedMapLoad becomes true.
			while(!releaseDelayedMapLoad)
			{
				yield return null;
			}

			GameObject map = null;
			for (int i = 1; i < m_Firlds.Length; i++)
			{
				ResourceManager res = new ResourceManager();
				if (res.LoadResourceAsync("fieldmodel", ((int)m_Firlds[i]).ToString(), (uint)m_Firlds[i], true))
				{
					while (res.IsLoading()) { yield return null; }
					map = res.UpdateAssetResource();
				}
				res.ReleaseResource();
				res.Finalization();
				res = null;
			
				GameObject instanceMap = Instantiate(map, new Vector3(0, -14, 0), Quaternion.identity, this.transform) as GameObject;
				instanceMap.AddComponent<AutoDestroyMaterials>();
			
				instanceMap.SetActive(false);
				instanceMap.SetLayerRecursively(GameObjectEx.GetParent(this.gameObject).layer);
			
				//シェーダー反映
				Renderer[] renderer = instanceMap.GetComponentsInChildrenWithoutSelf<Renderer>();
				for (int j = 0; j < renderer.Length; j++)
				{
					var shaderName = renderer[j].sharedMaterial.shader.name;
					renderer[j].sharedMaterial.shader = Shader.Find(shaderName);
				}
			
				Map3dWaveList.Add(instanceMap);
			
				m_MapDatas[i] = GetMapDataResult(instanceMap);

				// Marks wave i as ready in DataLoadManager's shared load state once its MapData is
				// stored.
				Battle.Script.GameManager.DataLoadManager.s_Loads.map_Created[i] = true;
			}
		}

        /// <summary>マップデータ生成</summary>
        MapData GetMapDataResult(GameObject map)
        {
            // Builds positions and object references from named children of the instantiated map;
            // if there is no HEX child, the MapData comes back with default contents.
            MapData result = new MapData();

            //  マップ3Dデータと座標取得
            GameObject hexPos = map.FindGameObject("HEX");
            if (hexPos != null) {
                var enemPos = hexPos.FindGameObject("enemy");
                var allyPos = hexPos.FindGameObject("ally");
				var bossPos = hexPos.FindGameObject("boss");

                var eGlobaMap = enemPos.GetComponentInChildren<Renderer>();
                var aGlobaMap = allyPos.GetComponentInChildren<Renderer>();
                
				// Each child of the ally anchor becomes one slot in child order, so form_id n in
				// GetHexPosition is the n-th child.
				GameObject[] chil = allyPos.GetChildren();
				result.fieldPosData.allyAry = new Vector3[chil.Length];
				for (int i = 0; i < chil.Length; i++) {
					result.fieldPosData.allyAry[i] = chil[i].transform.position;
				}
				//孟将
				chil = enemPos.GetChildren();
				result.fieldPosData.enemAry = new Vector3[chil.Length];
				for (int i = 0; i < chil.Length; i++) {
					result.fieldPosData.enemAry[i] = chil[i].transform.position;
				}
				//ボス
				if (bossPos != null) {
					chil = bossPos.GetChildren();
					result.fieldPosData.bossEnemAry = new Vector3[chil.Length];
					for (int i = 0; i < chil.Length; i++) {
						result.fieldPosData.bossEnemAry[i] = chil[i].transform.position;
					}
				}

                result.fieldObjData.obj = map.FindGameObject("obj");
                result.fieldObjData.obj_break = map.FindGameObject("break");
				result.fieldPosData.explosion = map.FindGameObject("explosion").transform.position;
				result.fieldObjData.hexParent = hexPos;
				result.fieldObjData.hex_enemy = hexPos.FindGameObject("enemy");
				result.fieldObjData.hex_bossEnemy = hexPos.FindGameObject("boss");
				
				// Victory positions come from a child named Vectory, when one exists.
				GameObject setPostion = map.FindGameObject("Vectory");
				if (setPostion != null) {
					chil = setPostion.GetChildren();
					result.fieldPosData.victoryPosAry = new Vector3[chil.Length];
					for (int i = 0; i < chil.Length; i++) {
						result.fieldPosData.victoryPosAry[i] = chil[i].transform.position;
					}
				}

				GameObject deathBlowPos = map.FindGameObject("DeathblowPosition");
				// The effect and special anchors are filled only when a DeathblowPosition child
				// exists; otherwise GetSkillEffectPosition and GetSpecialPosition return defaults.
				if (deathBlowPos) {
					result.fieldPosData.forward_effect_p	= deathBlowPos.FindGameObject("p1").transform.position;
					result.fieldPosData.center_effect_p		= deathBlowPos.FindGameObject("p2").transform.position;
					result.fieldPosData.rearguard_effect_p	= deathBlowPos.FindGameObject("p3").transform.position;
					result.fieldPosData.forward_effect_e	= deathBlowPos.FindGameObject("e1").transform.position;
					result.fieldPosData.center_effect_e		= deathBlowPos.FindGameObject("e2").transform.position;
					result.fieldPosData.rearguard_effect_e	= deathBlowPos.FindGameObject("e3").transform.position;
					result.fieldPosData.special_pos_p		= deathBlowPos.FindGameObject("Position_p").transform.position;
					result.fieldPosData.special_pos_e		= deathBlowPos.FindGameObject("Position_e").transform.position;
				}
            }

			return result;
        }
    }

    /// <summary>
    /// Per-wave pair of anchor positions and scene objects, produced by GetMapDataResult.
    /// </summary>
    public class MapData
    {
        public MapPosData fieldPosData;
        public MapObjectData fieldObjData;
    }
}
