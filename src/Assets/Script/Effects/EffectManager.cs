/*
 * Spawns, places and retires battle visual effects through a scene singleton. Awake registers the
 * first instance, and Init builds the EffectData prefab tables and initializes four pool
 * components that must sit on the same GameObject. The Get methods pop an instance and hand it to
 * the caller. The Set and RaiseEffect paths parent the instance under this manager, position and
 * layer it, refresh its shaders, and wait until every particle system has stopped. They then hand
 * the instance back through IEffectPool or destroy it. Pools read prefabs through Instance().Data
 * when empty, so Awake and Init must run before any effect is requested.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Units;
namespace Battle.Script.Effects
{
	public class EffectManager : MonoBehaviour
	{
		/// <summary>
		/// The pools are sibling components fetched in Init; until Init runs these fields are null
		/// and every Get or Set call fails.
		/// </summary>
		EffectObjPool		m_EffectPool;
		EffectAtkObjPool	m_AttackObjPool;
		EffectAtkSpObjPool	m_AtkSpObjPool;
		EffectAtkSpPerformObjPool	m_AtkSpPerformPool;
		EffectData			m_EffectData;

		/// <summary>
		/// Set by the first Awake and cleared only by that same instance in OnDestroy.
		/// </summary>
		static EffectManager s_Instance = null;
		public static EffectManager Instance(){ return s_Instance; }

		public EffectData Data { get { return m_EffectData; } }

		public void Init()
		{
			// Data is created before the pools because a pool with no idle instance looks up its
			// prefab through Instance().Data.
			m_EffectData = new EffectData();
			m_EffectData.Init();
			
			m_EffectPool 	= GetComponent<EffectObjPool>();
			m_AttackObjPool = GetComponent<EffectAtkObjPool>();
			m_AtkSpObjPool  = GetComponent<EffectAtkSpObjPool>();
			m_AtkSpPerformPool = GetComponent<EffectAtkSpPerformObjPool>();

			m_EffectPool.Init();
			m_AtkSpObjPool.Init();
			m_AttackObjPool.Init();
			m_AtkSpPerformPool.Init();
		}

		void OnDestroy()
		{
			// The check stops a destroyed duplicate from clearing the registered instance.
			if (s_Instance == this) s_Instance = null;
		}

		/// <summary>
		/// トータル何回ヒットするか表示
		/// 例:1回目2回目3回目→3
		/// </summary>
		/// <returns>トータルヒット数</returns>
		public int GetAtkCount(ATTACK_EFFECT_TYPE type)
		{
			// 隕石と自爆は特殊処理
			if( type == ATTACK_EFFECT_TYPE.KIJYU_TARENSYA )
			{
				return 1;
			}
			if( type == ATTACK_EFFECT_TYPE.MOB_BAKUGEKI )
			{
				return 1;
			}

			// The type's numeric value picks the count: below 200 gives 1, 200 to 299 gives 2, 300
			// to 399 gives 3, anything from 400 gives 0, so a value of 250 returns 2.
			if ((int)type < 200) return 1;
			if ((int)type < 300) return 2;
			if ((int)type < 400) return 3;
			return 0;
		}

		/// <summary>
		/// トータル何回ヒットするか表示
		/// 例:1回目2回目3回目→3
		/// ダメージ計算処理用
		/// </summary>
		/// <returns>トータルヒット数</returns>
		public int GetAtkCountCalc(ATTACK_EFFECT_TYPE type)
		{
			// 隕石は4回にならないと被ダメ値が足りない
			if( type == ATTACK_EFFECT_TYPE.KIJYU_TARENSYA ||
				type == ATTACK_EFFECT_TYPE.KOKUKI_KIJYU )
			{
				// This differs from GetAtkCount, which returns 1 for KIJYU_TARENSYA, so display
				// and damage calculation can use different hit counts for the same type.
				return 4;
			}
			if( type == ATTACK_EFFECT_TYPE.MOB_BAKUGEKI )
			{
				return 1;
			}

			if ((int)type < 200) return 1;
			if ((int)type < 300) return 2;
			if ((int)type < 400) return 3;
			return 0;
		}
		
		/// <summary>
		/// 超必トータル何回ヒットするか表示
		/// 例:1回目2回目3回目→3
		/// </summary>
		/// <returns>トータルヒット数</returns>
		public int GetSpecialAtkCount(ATTACK_EFFECT_TYPE type)
		{
			// The same numeric ranges as GetAtkCount apply with no special cases, so a negative
			// value also returns 1.
			if ((int)type < 200) return 1;
			if ((int)type < 300) return 2;
			if ((int)type < 400) return 3;
			return 0;
		}

		/// <summary>
		/// 攻撃エフェクト出力（必殺技を撃った後そのまま上に出力したり、ダメージを受けた後そのまま上に出力したり）
		/// </summary>
		public GameObject GetEffect( EFFECT_TYPE type )
		{
			EffectObject comp = m_EffectPool.PopEffect(type);
            // Parenting keeps local coordinates, and no end-wait is started, so placing the object
            // and returning it are left to the caller.
            GameObjectEx.SetParent(comp.gameObject,gameObject, false);
			EffectReShader(comp.gameObject);
			return comp.gameObject;
		}

		/// <summary>
		/// 移動エフェクト出力
		/// </summary>
		public GameObject GetMoveEffect( MOVETYPE type )
		{
			// This path is not pooled: each call instantiates a new copy of the prefab at index
			// (int)type.
			GameObject gO = GameObject.Instantiate(Data.MoveParticles[(int)type]) as GameObject;
			var children = GameObjectEx.GetChildren(gO);
			// Only the children are moved to the world origin; the root keeps its instantiated
			// position.
			foreach (var c in children) c.transform.position = new Vector3();

			EffectReShader(gO);
			return gO;
		}

		/// <summary>
		/// ダメエフ出力
		/// </summary>
		public GameObject GetDmgEffect(ATTACK_EFFECT_TYPE type)
		{
			// The _e variant differs only by passing true; neither variant parents the object or
			// refreshes shaders.
			EffectAtkObject comp = m_AttackObjPool.Pop(type, false);
			return comp.gameObject;
		}

		/// <summary>
		/// ダメエフ出力(味方)
		/// </summary>
		public GameObject GetDmgEffect_e(ATTACK_EFFECT_TYPE type)
		{
			EffectAtkObject comp = m_AttackObjPool.Pop(type, true);
			return comp.gameObject;
		}

		/// <summary>
		/// 超必ダメエフ出力
		/// </summary>
		public GameObject GetSpecialDmgEffect(ATTACK_EFFECT_TYPE type)
		{
			EffectAtkSpObject comp = m_AtkSpObjPool.Pop(type, false);
			return comp.gameObject;
		}

		/// <summary>
		/// 超必ダメエフ出力(味方)
		/// </summary>
		public GameObject GetSpecialDmgEffect_e(ATTACK_EFFECT_TYPE type)
		{
			EffectAtkSpObject comp = m_AtkSpObjPool.Pop(type, true);
			return comp.gameObject;
		}

		/// <summary>
		/// 超必準備エフェクト
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public GameObject GetSpecialPreEffect(ATTACK_EFFECT_TYPE type)
		{
			EffectAtkSpPerformObject comp = m_AtkSpPerformPool.Pop(type);
			// Unlike the damage variants, this path refreshes shaders before returning.
			EffectReShader(comp.gameObject);
			return comp.gameObject;
		}

		/// <summary>
		/// 超必４凸エフェクト
		/// </summary>
		public GameObject GetSpecial_p_Bg(int no)
		{
			EffectBgObject comp = m_EffectPool.PopSpecialBgEffect(no);
			EffectReShader(comp.gameObject);
			return comp.gameObject;
		}
		/// <summary>
		/// エフェクト出力
		/// </summary>
		public void SetEffect( EFFECT_TYPE type, Vector3 pos, string layer = "" )
		{
			EffectObject comp = m_EffectPool.PopEffect(type);
			// This is fire-and-forget; the coroutine runs on this manager and returns the instance
			// once its particles end.
			StartCoroutine( RaiseEffect( comp.gameObject, pos, layer ) );
		}

		/// <summary>
		/// エフェクト出力(到達待ち)
		/// </summary>
		public IEnumerator SetEffectWait( EFFECT_TYPE type, Vector3 pos )
		{
			EffectObject obj = m_EffectPool.PopEffect(type);
			// Yielding the inner enumerator lets the caller resume only after the effect has
			// finished and been handed back.
			yield return RaiseEffect( obj.gameObject, pos, string.Empty );
		}
		
		/// <summary>
		/// ステータス異常エフェクト呼び出し
		/// </summary>
		public void SetAbnormalEffect( ABNORMAL_STATE type, Vector3 pos )
		{
			EffectAbnormalObject comp = m_EffectPool.PopAbnormal(type);
			StartCoroutine( RaiseEffect( comp.gameObject, pos, string.Empty ) );
		}

		/// <summary>
		/// ステータス異常エフェクト呼び出し
		/// </summary>
		public IEnumerator SetAbnormalEffectWait( ABNORMAL_STATE type, Vector3 pos )
		{
			EffectAbnormalObject obj = m_EffectPool.PopAbnormal(type);
			yield return RaiseEffect( obj.gameObject, pos, string.Empty );
		}

		/// <summary>
		/// 特殊地形エフェクト呼び出し
		/// </summary>
		/// <param name="type"></param>
		/// <param name="pos"></param>
		/// <param name="multi"></param>
		public IEnumerator SetSpecialEffectWait( TERRAIN type, Vector3 pos, bool multi )
		{
			// multi is passed to the pool as its all flag, which selects the prefab column.
			EffectSpTerrainObject obj = m_EffectPool.PopEffectSpecialTerrain(type, multi);
			yield return RaiseEffect( obj.gameObject, pos, string.Empty );
		}

		/// <summary>
		/// エフェクト発動
		/// </summary>
		public IEnumerator RaiseEffect( GameObject obj, Vector3 pos, string layer = "" )
		{
			// The object is parented with local coordinates kept, so the world position set below
			// is the one that counts. An empty layer falls back to "3D".
			GameObjectEx.SetParent(obj, gameObject, false);
			if (layer.Length > 0)
				obj.SetLayerRecursively(layer);
			else
				obj.SetLayerRecursively("3D");
			{
				obj.transform.position = pos;
			}

            // MEMO : 隕石ヒットエフェクトだけ大きすぎるので調整
            if( obj.name == "153(Clone)" ||
                obj.name == "156(Clone)" )
            {
                Transform hit_trans = obj.FindGameObject("Hit").transform;
                // The Hit child is first moved to the world position and then shifted -20 along
                // its local z.
                hit_trans.position = pos;
                hit_trans.localPosition += new Vector3( 0, 0, -20 );
            }


			EffectReShader(obj);
			yield return WaitUntilEnd(obj);
			
			// An object carrying IEffectPool is handed back through EndProcess. Any other object
			// is destroyed, and one frame is yielded so the destroy completes before the coroutine
			// ends.
			var pool = obj.GetComponent<IEffectPool>();
			if (pool != null)
			{
				pool.EndProcess();
			}
			else
			{
				Destroy(obj);
			    yield return null;
			    obj = null;
			}
		}
		
		/// <summary>
		/// エフェクト発動(進行方向指定）
		/// </summary>
		public IEnumerator RaiseEffect( GameObject obj, Vector3 pos, Vector3 targetRotPos )
		{
			GameObjectEx.SetParent(obj, gameObject, false);
			obj.SetLayerRecursively("3D");

			obj.transform.position = pos;

			// LookAt turns the object's forward axis toward targetRotPos after it is placed.
			obj.transform.LookAt(targetRotPos);
						
			EffectReShader(obj);
			yield return WaitUntilEnd(obj);
			
			var pool = obj.GetComponent<IEffectPool>();
			if (pool != null)
			{
				pool.EndProcess();
			}
			else
			{
				Destroy(obj);
			    yield return null;
			    obj = null;
			}
		}
		
		/// <summary>
		/// パーティクルが全て完了する迄待機
		/// </summary>
		IEnumerator WaitUntilEnd( GameObject obj )
		{
			// The particle list is taken once, and then each frame counts the systems that are no
			// longer alive. With no particle systems the count is 0 == 0, so the wait ends without
			// yielding a frame.
			var particles = obj.GetComponentsInChildrenWithoutSelf<ParticleSystem>(false);
			while (true)
			{
				int counter = 0;
				for(int i=0;i<particles.Length;i++) { if(!particles[i].IsAlive()) counter++; }
				
				if (counter == particles.Length)
					break;
				yield return null;
			}
		}
		
		/// <summary>
		/// シェーダ再読込
		/// </summary>
		void EffectReShader(GameObject particle) {
			var particles = particle.GetComponentsInChildrenWithoutSelf<ParticleSystem>(false);
			for(int i=0; i<particles.Length; ++i)
			{
				var tes = particles[i].GetComponent<Renderer>();
				if (tes != null && tes.sharedMaterial != null)
				{
					// The shader is looked up again by its own name and assigned to the shared
					// material, so every renderer using that material sees the change.
					tes.sharedMaterial.shader = Shader.Find(tes.sharedMaterial.shader.name);
				}
			}

			// The MeshRenderer pass repeats the same lookup for mesh parts of the effect.
			var renders = particle.GetComponentsInChildrenWithoutSelf<MeshRenderer>(false);
			for(int i=0;i < renders.Length;i++)
			{
				var rend = renders[i].GetComponent<Renderer>();
				if (rend != null && rend.sharedMaterial != null)
				{
					rend.sharedMaterial.shader = Shader.Find(rend.sharedMaterial.shader.name);
				}
			}
		}

		/// <summary>
		/// シェーダ再読込
		/// </summary>
		void EffectReShader(ParticleSystem[] particles) {
			for(int i=0; i<particles.Length; ++i)
			{
				// Each renderer's shared-material shader is replaced with the one Shader.Find
				// returns for the same name.
				var shader = particles[i].GetComponent<Renderer>().sharedMaterial.shader;
				particles[i].GetComponent<Renderer>().sharedMaterial.shader = Shader.Find(shader.name);
			}
		}

		void Awake()
		{
			// Only the first instance registers; a later one destroys this component, not its
			// GameObject.
			if(s_Instance == null) {
				s_Instance = this;
			}
			else {
				//既に存在していたら自分を破棄
				Destroy(this);
			}
		}
	}
}
