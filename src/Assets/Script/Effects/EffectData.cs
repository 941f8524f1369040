using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Units;

namespace Battle.Script.Effects
{
	/// <summary>
	/// エフェクトデータ類
	/// </summary>
	public class EffectData
	{
		/// <summary>
		/// Second dimension of SpecialEffect. Each terrain loads assets
		/// "1".."SPECIAL_EFFECT_COUNT", which become column 0 (single) and 1 (all).
		/// </summary>
		const int SPECIAL_EFFECT_COUNT = 2;	// 特殊フィールド、晴れor水中

		/// <summary>
		/// ダメエフ（アルテマブリザックなど）
		/// </summary>
		public Dictionary<ATTACK_EFFECT_TYPE, GameObject> AttackEffectParticles { get; private set; }

		/// <summary>
		/// ダメエフ（アルテマブリザックなど）
		/// </summary>
		public Dictionary<ATTACK_EFFECT_TYPE, GameObject> AttackEffectParticles_e { get; private set; }

		/// <summary>
		/// 超必ダメエフ（アルテマブリザックなど）
		/// </summary>
		public Dictionary<ATTACK_EFFECT_TYPE, GameObject> SpecialAttackEffectParticles { get; private set; }

		/// <summary>
		/// 超必ダメエフ（アルテマブリザックなど）
		/// </summary>
		public Dictionary<ATTACK_EFFECT_TYPE, GameObject> SpecialAttackEffectParticles_e { get; private set; }

		/// <summary>
		/// 能力チェンジエフェクト
		/// </summary>
		public Dictionary<ATTACK_EFFECT_TYPE, GameObject> Special_p_Effects { get; private set; }

		/// <summary>
		/// バフエフェクト
		/// </summary>
		public GameObject[] AbnormalParticles { get; private set; }

		/// <summary>
		/// 移動エフェクト(地、水、空)
		/// </summary>
		public GameObject[] MoveParticles { get; private set; }

		/// <summary>
		/// エフェクト(死亡:DEAD,HP回復:RECOVERY)
		/// </summary>
		public GameObject[] EffectParticles { get; private set; }

		/// <summary>
		/// 影
		/// </summary>
		public GameObject UnitShadow { get; private set; }

		/// <summary>
		/// 特殊条件エフェクト
		/// </summary>
		public GameObject[,] SpecialEffect { get; private set; }

		/// <summary>
		/// 移動エフェクト名(地、水、空)
		/// </summary>
		public static string[] move_type =
		{
			"Sea_Move", 
			"Sand_Move",
			"Chara_Move"
		};

		/// <summary>
		/// エフェクト名(死亡:DEAD,HP回復:RECOVERY)
		/// </summary>
		public static string[] effect_type = 
		{
			"Dead", 
			"Recovery", 
			"BarrierStart", 
			"Barrier",
			"BarrierDebStart",
			"BarrierDeb",
			"Passive",
			"Buff_skill",
			"DeBuff_skill",
			"Buff_Ball",
			"Debuff_Ball",
			"AtkBuffEff",
			"Atk_DeBuffEff",
			"DefBuffEff",
			"Def_DeBuffEff",
			"SpdBuffEff",
			"Spd_DeBuffEff",
			"Resurrection",
			"hex_effect",
			"Exp_land",
			"Exp_sea",
			"DottedLine",
			"syukuho",
		};

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			// Only slots 1..6 are filled by CreateAbnormalEffect (assets "1".."6"). Slot 0 stays
			// null.
			AbnormalParticles = new GameObject[7];
			// Indexed by (int)MOVETYPE in GetMoveEffect. Length must match move_type.
			MoveParticles = new GameObject[3];
			// Must equal effect_type.Length, since CreateEffect writes one slot per name. Slot i
			// holds the prefab named effect_type[i], and PopEffect indexes this array by
			// (int)EFFECT_TYPE, so the name order must follow the enum order.
			EffectParticles = new GameObject[23];
			AttackEffectParticles = new Dictionary<ATTACK_EFFECT_TYPE, GameObject>();
			AttackEffectParticles_e = new Dictionary<ATTACK_EFFECT_TYPE, GameObject>();
			SpecialAttackEffectParticles = new Dictionary<ATTACK_EFFECT_TYPE, GameObject>();
			SpecialAttackEffectParticles_e = new Dictionary<ATTACK_EFFECT_TYPE, GameObject>();
			Special_p_Effects = new Dictionary<ATTACK_EFFECT_TYPE, GameObject>();
			// Rows are filled as 0 sky, 1 land, 2 ocean. Columns 0 and 1 hold assets "1" and "2".
			// PopEffectSpecialTerrain reads row (int)TERRAIN - 1 and column 1 when the effect
			// covers all targets, otherwise 0.
			SpecialEffect = new GameObject[3, SPECIAL_EFFECT_COUNT];
			// CreateSpecial_p_Bg appends to this list and the pool reads it by position, so it
			// must be empty before loading.
			Special_p_BgDict = new List<GameObject>();
		}

		/// <summary>
		/// エフェクト生成
		/// </summary>
		public IEnumerator CreateEffectBattlePreObjects()
		{
			yield return CreateMoveTypeEffect();
			yield return CreateShadow();
		}

		/// <summary>
		/// エフェクト生成
		/// </summary>
		public IEnumerator CreateEffectObjects()
		{
			// Init must run first: these coroutines fill the collections it creates.
			yield return CreateDmgEffect();
			yield return CreateSpecialDmgEffect();
			yield return CreateAbnormalEffect();
			yield return CreateEffect();
			yield return CreateSpecialEffect();
			yield return CreateSpecial_p_Bg();
			yield return CreateSpecial_p_Effect();
		}

		/// <summary>
		/// 移動エフェクト生成
		/// </summary>
		IEnumerator CreateMoveTypeEffect()
		{
			for(int i=0; i<MoveParticles.Length; ++i)
			{
				// A fresh ResourceManager per asset, released even when the request fails. A
				// failed load leaves that MoveParticles slot null.
				ResourceManager res = new ResourceManager();
				if (res.LoadResourceAsync("move_type", move_type[i], null, true, true))
				{
					//読み込み完了まで待つ
            		while(res.IsLoading())
            		{
                		yield return null;
            		}
					MoveParticles[i] = res.UpdateAssetResource();
					MoveParticles[i].SetLayerRecursively("3D");
				}
				res.ReleaseResource();
				res.Finalization();
				res = null;
			}
		}
		
		/// <summary>
		/// ダメエフ生成
		/// </summary>
		IEnumerator CreateDmgEffect()
		{
			// One entry per distinct attackEffect across allies and enemies. If the load request
			// fails, the dictionaries stay empty and callers get no entry for these ids.
			List<int> attackDmgList = new List<int>();
			var allys = UnitDataManager.Instance().UnitAllyAry;
			//味方のユニットから一応存在しているエフェクトのリストを作る
			for (int i = 0; i < allys.Length; i++)
			{
				if(!attackDmgList.Contains((int)allys[i].fix.attackEffect))
				{
					attackDmgList.Add((int)allys[i].fix.attackEffect);
				}
			}

			var enems = UnitDataManager.Instance().UnitEnemAry;
			//敵のユニットから一応存在しているエフェクトのリストを作る
			for (int i = 0; i < enems.Length; i++)
			{
				if(!attackDmgList.Contains((int)enems[i].fix.attackEffect))
				{
					attackDmgList.Add((int)enems[i].fix.attackEffect);
				}
			}
			
			ResourceManager.ResourceList iList = new ResourceManager.ResourceList("atk_effect_type");
			for (int i = 0; i < attackDmgList.Count; i++)
			{
				int id = attackDmgList[i];
				string n = id.ToString();

				iList.list.Add(new ResourceManager.AssetInfo(n));
				// Ids 101, 104, 108 and 109 also need an "<id>e" asset, e.g. 104 loads "104" and
				// "104e". This list must match the switch that reads eDict below, or the lookup
				// throws KeyNotFoundException.
				switch (id)
				{
					case 101:
					case 104:
					case 108:
					case 109:
						//自分側と敵側で作る必要があるもの
						iList.list.Add(new ResourceManager.AssetInfo(n + "e"));
						break;
				}
			}
			
			var res = new ResourceManager();
			if (res.LoadResourceAllAsync("atk_effect_type", 0, iList, true, true, false, false))
			{
				//読み込み完了まで待つ
				while (res.IsLoading())
				{
					yield return null;
				}

				Dictionary<string, GameObject> eDict = res.UpdateGameAryResource();

				for (int i = 0; i < attackDmgList.Count; i++)
				{
					// Dictionary.Add throws on a repeated key, which is why the id list is
					// de-duplicated above. Calling this twice without Init throws for the same
					// reason. eDict's indexer throws if an asset did not come back.
					AttackEffectParticles.Add((ATTACK_EFFECT_TYPE)attackDmgList[i], eDict[attackDmgList[i].ToString()]);
					switch (attackDmgList[i])
					{
						case 101:
						case 104:
						case 108:
						case 109:
							//自分側と敵側で作る必要があるもの
							AttackEffectParticles_e.Add((ATTACK_EFFECT_TYPE)attackDmgList[i], eDict[attackDmgList[i].ToString() + "e"]);
							break;
					}
				}
			}

			res.ReleaseResource();
			res.Finalization();
			res = null;
		}

		/// <summary>
		/// 超必ダメエフ生成
		/// </summary>
		IEnumerator CreateSpecialDmgEffect()
		{
			List<int> attackDmgList = new List<int>();
			var allys = UnitDataManager.Instance().UnitAllyAry;
			for (int i = 0; i < allys.Length; i++)
			{
				if(!attackDmgList.Contains((int)allys[i].fix.attackEffect))
				{
					attackDmgList.Add((int)allys[i].fix.attackEffect);
				}
			}

			var enems = UnitDataManager.Instance().UnitEnemAry;
			for (int i = 0; i < enems.Length; i++)
			{
				if(!attackDmgList.Contains((int)enems[i].fix.attackEffect))
				{
					attackDmgList.Add((int)enems[i].fix.attackEffect);
				}
			}

			ResourceManager.ResourceList iList = new ResourceManager.ResourceList("special_effect_type");
			for (int i = 0; i < attackDmgList.Count; i++)
			{
				int id = attackDmgList[i];
				string n = id.ToString();

				iList.list.Add(new ResourceManager.AssetInfo(n));
				switch (id)
				{
					case 101:
					case 104:
					case 108:
					case 109:
						//自分側と敵側で作る必要があるもの
						iList.list.Add(new ResourceManager.AssetInfo(n + "e"));
						break;
				}
			}

			var res = new ResourceManager();
			if (res.LoadResourceAllAsync("special_effect_type", 0, iList, true, true, false, false))
			{
				//読み込み完了まで待つ
				while (res.IsLoading())
				{
					yield return null;
				}

				var asa = res.UpdateGameAryResource();

				for (int i = 0; i < attackDmgList.Count; i++)
				{
					SpecialAttackEffectParticles.Add((ATTACK_EFFECT_TYPE)attackDmgList[i], asa[attackDmgList[i].ToString()]);
					switch (attackDmgList[i])
					{
						case 101:
						case 104:
						case 108:
						case 109:
							//自分側と敵側で作る必要があるもの
							SpecialAttackEffectParticles_e.Add((ATTACK_EFFECT_TYPE)attackDmgList[i], asa[attackDmgList[i].ToString() + "e"]);
							break;
					}
				}
			}

			res.ReleaseResource();
			res.Finalization();
			res = null;
		}

		/// <summary>
		/// バフエフ生成
		/// </summary>
		IEnumerator CreateAbnormalEffect()
		{
			ResourceManager res = null;
			res = new ResourceManager();
			// The asset list comes from the bundle's own listing, so the abnormal assets loaded
			// are whatever that listing names.
			res.LoadListAsync( "abnormal_type", false );
			ResourceManager.ResourceList itemList = res.UpdatList();
			res.ReleaseResource();
			res.Finalization();
			res = null;

			res = new ResourceManager();
			if (res.LoadResourceAllAsync("abnormal_type", 0, itemList, true, true, false, false))
			{
				//読み込み完了まで待つ
                while(res.IsLoading())
                {
                	yield return null;
                }
				var getRes = res.UpdateGameAryResource();
				// Starts at 1: assets are numbered "1".."6" and slot 0 is left unset. getRes
				// throws if any numbered asset is missing.
				for( int i = 1, max = AbnormalParticles.Length;i < max;i++) {
					AbnormalParticles[i] = getRes[i.ToString()];
					AbnormalParticles[i].gameObject.SetLayerRecursively("3D");
				}
			}
			res.ReleaseResource();
			res.Finalization();
			res = null;
		}

		/// <summary>
		/// エフェクト生成
		/// </summary>
		IEnumerator CreateEffect()
		{
			ResourceManager.ResourceList iList = new ResourceManager.ResourceList("effect_type");
			for(int i=0; i<effect_type.Length; ++i)
			{
				iList.list.Add(new ResourceManager.AssetInfo(effect_type[i]));
			}
			ResourceManager res = new ResourceManager();
			if (res.LoadResourceAllAsync("effect_type", 0, iList, true, true, false, false))
			{
				//読み込み完了まで待つ
            	while(res.IsLoading()) { yield return null; }
				var getRes = res.UpdateGameAryResource();
				for(int i=0;i<effect_type.Length;i++) {
					EffectParticles[i] = getRes[effect_type[i]];
					EffectParticles[i].gameObject.SetLayerRecursively("3D");
				}
			}
			res.ReleaseResource();
			res.Finalization();
			res = null;
		}
		
		/// <summary>
		/// 影生成
		/// </summary>
		public IEnumerator CreateShadow()
		{
			ResourceManager res = new ResourceManager();
			if (res.LoadResourceAsync("model_public", "c_Shadow", null, true, true))
			{
				//読み込み完了まで待つ
            	while(res.IsLoading())
            	{
                	yield return null;
            	}
				UnitShadow = res.UpdateAssetResource();
				UnitShadow.SetLayerRecursively("3D");
				
				var renderer = UnitShadow.GetComponent<Renderer>();
				// This assignment changes the shared material, so every shadow instance using it
				// is affected. Shader.Find returns null when the shader is not included in the
				// build.
				renderer.sharedMaterial.shader = Shader.Find("Unlit/Transparent");
			}
			res.ReleaseResource();
			res.Finalization();
			res = null;
		}

		/// <summary>
		/// 特殊条件エフェクト生成
		/// </summary>
		IEnumerator CreateSpecialEffect()
		{
			{
				for (int i = 0; i < SpecialEffect.GetLength(1); ++i)
				{
					ResourceManager res = new ResourceManager();
					// Land goes to row 1, ocean to row 2, sky to row 0. The block order does not
					// match the row order.
					if (res.LoadResourceAsync("special_land_effect", (i+1).ToString(), null, true, true))
					{
						//読み込み完了まで待つ
						while (res.IsLoading())
						{
							yield return null;
						}
						var obj = res.UpdateAssetResource();
						obj.SetLayerRecursively("3D");
						SpecialEffect[1, i] = obj;
					}
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
			}
			{
				for (int i = 0; i < SpecialEffect.GetLength(1); ++i)
				{
					ResourceManager res = new ResourceManager();
					if (res.LoadResourceAsync("special_ocean_effect", (i+1).ToString(), null, true, true))
					{
						//読み込み完了まで待つ
						while (res.IsLoading())
						{
							yield return null;
						}
						var obj = res.UpdateAssetResource();
						obj.SetLayerRecursively("3D");
						SpecialEffect[2, i] = obj;
					}
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
			}
			{
				for (int i = 0; i < SpecialEffect.GetLength(1); ++i)
				{
					ResourceManager res = new ResourceManager();
					if (res.LoadResourceAsync("special_sky_effect", (i+1).ToString(), null, true, true))
					{
						//読み込み完了まで待つ
						while (res.IsLoading())
						{
							yield return null;
						}
						var obj = res.UpdateAssetResource();
						obj.SetLayerRecursively("3D");
						SpecialEffect[0, i] = obj;
					}
					res.ReleaseResource();
					res.Finalization();
					res = null;
				}
			}
		}

		public List<GameObject> Special_p_BgDict;
		IEnumerator CreateSpecial_p_Bg()
		{
			// Assets "1".."4" end up at list index 0..3, so PopSpecialBgEffect(no) expects no =
			// asset number - 1.
			int MAX = 4;
			ResourceManager.ResourceList bust = new ResourceManager.ResourceList("special_p_bg");
			for (int i = 0; i < MAX; i++)
			{
				bust.list.Add(new ResourceManager.AssetInfo((i+1).ToString()));
			}
			var res = new ResourceManager();
			if (res.LoadResourceAllAsync("special_p_bg",0, bust, true, true, false, false))
			{
				//読み込み完了まで待つ
				while (res.IsLoading())
				{
					yield return null;
				}

				var asa = res.UpdateGameAryResource();
				for (int i = 0; i < MAX; i++)
				{
					Special_p_BgDict.Add(asa[(i+1).ToString()]);
					Special_p_BgDict[i].SetLayerRecursively("3D");
				}
			}

			res.ReleaseResource();
			res.Finalization();
			res = null;
		}
		private IEnumerator CreateSpecial_p_Effect()
		{
			List<int> attackDmgList = new List<int>();
			//味方で使われる能力アップエフェクトを抜き出す
			var allys = UnitDataManager.Instance().UnitAllyAry;
			for (int i = 0; i < allys.Length; i++)
			{
				if(!attackDmgList.Contains((int)allys[i].fix.attackEffect))
				{
					attackDmgList.Add((int)allys[i].fix.attackEffect);
				}
			}

			//敵で使われる能力アップエフェクトを抜き出す
			var enemys = UnitDataManager.Instance().EnemySaveData;
			for (int i = 0; i < enemys.Length; i++)
			{
				// Enemies whose card_id is 10000 or more add no ids here. This list is built from
				// EnemySaveData, not UnitEnemAry, so it can differ from the damage-effect ids.
				if(enemys[i].UnitParameter.Value.fix.card_id >= 10000) continue;

				if(!attackDmgList.Contains((int)enemys[i].UnitParameter.Value.fix.attackEffect))
				{
					attackDmgList.Add((int)enemys[i].UnitParameter.Value.fix.attackEffect);
				}
			}
			
			ResourceManager.ResourceList iList = new ResourceManager.ResourceList("special_p_effect");
			for(int i=0; i<attackDmgList.Count; ++i)
			{
				iList.list.Add(new ResourceManager.AssetInfo(attackDmgList[i].ToString()));
			}
			ResourceManager res = new ResourceManager();
			if (res.LoadResourceAllAsync("special_p_effect",0, iList, true, true, false, false))
			{
				//読み込み完了まで待つ
				while (res.IsLoading())
				{
					yield return null;
				}
				var asa= res.UpdateGameAryResource();
				for (int i = 0; i < attackDmgList.Count; i++)
				{
					// Same duplicate-key rule as the damage dictionaries: ids are unique only
					// because of the Contains checks above.
					Special_p_Effects.Add((ATTACK_EFFECT_TYPE)attackDmgList[i], asa[attackDmgList[i].ToString()]);
				}
			}
			res.ReleaseResource();
			res.Finalization();
			res = null;
		}
	}
}
