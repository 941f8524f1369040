/*
 * Keeps idle effect instances in four lists, one per effect kind, so they can be reused instead of
 * instantiated again. A Pop takes the first idle instance whose key matches, removes it from the
 * list and reactivates it. When none matches, it instantiates the prefab from
 * EffectManager.Instance().Data, adds the matching effect component, and gives that component this
 * pool and its key. A Queue deactivates an instance and appends it. Instances in use are not
 * tracked. Init must run first because the lists are null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle.Script.Units;

namespace Battle.Script.Effects
{
	/// <summary>
	/// エフェクトオブジェクトプール
	/// </summary>
    public class EffectObjPool : MonoBehaviour
    {
		List<EffectObject> m_EffectParticles;
		List<EffectBgObject> m_SpecialBgParticles;
		List<EffectAbnormalObject> m_AbnormalParticles;
		List<EffectSpTerrainObject> m_SpecialTerrainParticles;

		public void Init()
		{
			m_EffectParticles 			= new List<EffectObject>();
			m_SpecialBgParticles		= new List<EffectBgObject>();
			m_AbnormalParticles 		= new List<EffectAbnormalObject>();
			m_SpecialTerrainParticles	= new List<EffectSpTerrainObject>();
		}

		/// <summary>
		/// 通常エフェクト処理呼出し
		/// </summary>
		public EffectObject PopEffect(EFFECT_TYPE type)
		{
			// Find returns the first match in list order; Remove then takes out that same
			// reference.
			var obj = m_EffectParticles.Find(a => a.type == type);
			if (obj != null)
			{
				m_EffectParticles.Remove(obj);
				obj.SetActive(true);
				return obj;
			}else {
				// The prefab index is the type's numeric value, and each miss adds a fresh
				// component to the new copy.
				GameObject gO = EffectManager.Instance().Data.EffectParticles[(int)type];
				gO = Instantiate(gO) as GameObject;
				obj = gO.AddComponent<EffectObject>();
				obj.Init(this);
				obj.type = type;
				return obj;
			}
		}
			
		/// <summary>
		/// 通常エフェクトをプールに格納
		/// </summary>
		public void QueueEffect( EffectObject effect )
		{
			// Deactivating before storing keeps idle instances hidden until a Pop reactivates
			// them.
			effect.SetActive(false);
			m_EffectParticles.Add( effect );
		}


		/// <summary>
		/// 超必背景エフェクト処理呼出し
		/// </summary>
		public EffectBgObject PopSpecialBgEffect(int type)
		{
			var obj = m_SpecialBgParticles.Find(a => a.type == type);
			if (obj != null)
			{
				m_SpecialBgParticles.Remove(obj);
				obj.SetActive(true);
				return obj;
			}else {
				// Background prefabs come from a dictionary keyed by the int number rather than an
				// indexed array.
				GameObject gO = EffectManager.Instance().Data.Special_p_BgDict[type];
				gO = Instantiate(gO) as GameObject;
				obj = gO.AddComponent<EffectBgObject>();
				obj.Init(this);
				obj.type = type;
				return obj;
			}
		}

		/// <summary>
		/// 超必背景エフェクトをプールに格納
		/// </summary>
		public void QueueSpecialBg( EffectBgObject effect )
		{
			effect.SetActive(false);
			m_SpecialBgParticles.Add( effect );
		}

		/// <summary>
		/// 状態異常エフェクト
		/// </summary>
		public EffectAbnormalObject PopAbnormal(ABNORMAL_STATE type)
		{
			var obj = m_AbnormalParticles.Find(a => a.type == type);
			if (obj != null)
			{
				m_AbnormalParticles.Remove(obj);
				obj.SetActive(true);
				return obj;
			}else {
				GameObject gO = EffectManager.Instance().Data.AbnormalParticles[(int)type];
				gO = Instantiate(gO) as GameObject;
				obj = gO.AddComponent<EffectAbnormalObject>();
				obj.type = type;
				obj.Init(this);
				return obj;
			}
		}

		/// <summary>
		/// 状態異常エフェクトをプールに格納
		/// </summary>
		public void QueueEffectAbnormal( EffectAbnormalObject effect )
		{
			effect.SetActive(false);
			m_AbnormalParticles.Add( effect );
		}


		/// <summary>
		/// 特殊地形エフェクト
		/// </summary>
		/// <param name="type"></param>
		/// <param name="all"></param>
		/// <returns></returns>
		public EffectSpTerrainObject PopEffectSpecialTerrain(TERRAIN type, bool all)
		{
			// Terrain instances match only when both the type and the all flag agree, since each
			// pair uses a different prefab.
			var obj = m_SpecialTerrainParticles.Find(a => a.type == type && a.all == all);
			if (obj != null)
			{
				m_SpecialTerrainParticles.Remove(obj);
				obj.SetActive(true);
				return obj;
			}else {
				int i0 = all ? 1 : 0;
				// The column is 1 for all and 0 otherwise, and the row is the type value minus
				// one, so value 3 with all true reads SpecialEffect[2,1]. A type value of 0
				// therefore has no row.
				int i1 = (int)type - 1;
				GameObject gO = EffectManager.Instance().Data.SpecialEffect[i1, i0];
				gO = Instantiate(gO) as GameObject;
				obj = gO.AddComponent<EffectSpTerrainObject>();
				obj.type = type;
				obj.all = all;
				obj.Init(this);
				return obj;
			}
		}

		/// <summary>
		/// 特殊地形エフェクトをプールに格納
		/// </summary>
		public void QueueSpecialTerrain( EffectSpTerrainObject effect )
		{
			effect.SetActive(false);
			m_SpecialTerrainParticles.Add( effect );
		}
    }
}
