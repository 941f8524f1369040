/*
 * Builds battle units from a UnitParameter. It instantiates the character model prefab and parents
 * it under the ally or enemy root. UnitSettting then attaches the unit's component set, the core
 * is initialized with the parameter, and a status UI is registered for it. One instance is exposed
 * through Instance(), registered in Awake. Every created unit, ally or enemy, takes the next value
 * of one shared counter as its MyNumber.
 */
using System;
using UnityEngine;
using Battle.Script.Maps;
using Battle.Script.UIs.StatusBar;

namespace Battle.Script.Units
{
	public class UnitFactory : MonoBehaviour
	{
		[SerializeField] GameObject _AllyParentObject = null;
		[SerializeField] GameObject _EnemyParentObject = null;
		[SerializeField] MapDataProvider _MapProvider = null;
		int m_CreateUnitCounterIdx = 0;

		static UnitFactory s_Instance = null;
		
		public static UnitFactory Instance()
		{
			return s_Instance;
		}
		
		void Start()
		{
			
		}
		
		public UnitCore Create(UnitParameter param)
		{
			GameObject prefub = GlobalData.GetSDModel(param.fix.card_id, param.	fix.rare, param.pcostume_id, 0);
			// A null prefab stops creation here, with card, rarity and costume in the message,
			// instead of failing later inside Instantiate.
			if(prefub == null) throw new Exception("GetSDModel failed to find name-"+param.fix.name+" cardid-"+param.fix.card_id+" rare-"+param.fix.rare+" pcostume_id-"+param.pcostume_id);
			
			GameObject instance = (GameObject)GameObject.Instantiate(prefub);
			instance.AddComponent<AutoDestroyMaterials>();
			instance.SetParent(_AllyParentObject, false);

			//関数化
			UnitCore core = UnitSettting(instance, SIDE.ALLY, param.fix.unit_flag, (WEAPON_KIND)param.fix.kind);

			// Runs after UnitSettting, so the side, rotation, number and components are already in
			// place.
			core.Initialize(param);
			UnitStatusUIFactory.Instance().SetStatusUI(core);
			return core;
		}

		public UnitCore CreateEnemy(UnitParameter param)
		{
			GameObject prefub = GlobalData.GetSDModel(param.fix.card_id, param.	fix.rare, param.pcostume_id, 0);
			GameObject instance = (GameObject)GameObject.Instantiate(prefub);
			instance.AddComponent<AutoDestroyMaterials>();
			instance.SetParent(_EnemyParentObject, false);

			//関数化
			UnitCore core = UnitSettting(instance, SIDE.ENEM, param.fix.unit_flag, (WEAPON_KIND)param.fix.kind);

			core.Initialize(param);
			UnitStatusUIFactory.Instance().SetStatusUI(core);
			return core;
		}
		
		public void MeshNormal(UnitCore core)
		{
			// Writes to sharedMesh, so the averaged normals reach every renderer that uses the
			// same mesh asset. Shadow casting is also turned off for each skinned renderer.
			SkinnedMeshRenderer[] skinnedMeshRenderers = core.Model.SDModel.GetComponentsInChildren<SkinnedMeshRenderer>();
			
			for(int i = 0; i < skinnedMeshRenderers.Length; i++){
				Mesh mesh = skinnedMeshRenderers[i].sharedMesh;
				
				Utility.MeshNormalAverage(mesh);
				skinnedMeshRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
		}
		
		UnitCore UnitSettting( GameObject instance, 
							   SIDE side, 
							   byte unit_flag, 
							   WEAPON_KIND kind )
		{
			UnitCore core = instance.AddComponent<UnitCore>();
			Unit3DModel model = instance.AddComponent<Unit3DModel>();
			UnitAnimation anim = instance.AddComponent<UnitAnimation>();
			UnitShadow shadow = instance.AddComponent<UnitShadow>();
			UnitTouchCollider touch = instance.AddComponent<UnitTouchCollider>();
			UnitMoveEffect move = instance.AddComponent<UnitMoveEffect>();
			
			UnitStatusEffect status = instance.AddComponent<UnitStatusEffect>();
			
			//プレイヤーとエネミーの情報設定
			core.SetSide(side);

			// The facing is derived from the side, so SetSide must run first.
			core.SetRot(Utility.GetRot(core.Side));

			//Unitの通し番号設定
			core.MyNumber = m_CreateUnitCounterIdx++;

			//初期化
			shadow.Init(core);

			model.Initialize(core, instance, unit_flag);

			anim.Initialize(instance, unit_flag);
			anim.SetFacialModel(model);

			touch.Init(unit_flag);
			// The movement effects are chosen from the current phase terrain and the weapon kind.
			move.Init(_MapProvider.GetPhaseTerrain(), kind);

			return core;
		}

		void Awake()
		{
			if(s_Instance == null) {
				s_Instance = this;
			} else {
				Destroy(this);
			}
		}

		void OnDestroy()
		{
			if(s_Instance == this) s_Instance = null;
		}
	}
}
