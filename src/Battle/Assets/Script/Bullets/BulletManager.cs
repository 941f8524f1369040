/*
 * Loads the bullet prefabs from one asset list into a name-keyed dictionary, then creates hidden
 * bullet objects on demand for BulletMoving to fly. LoadObject is a coroutine; until it has
 * finished, lookups miss and GetInstanceBullet makes bare objects. The first instance registers
 * itself in Awake and clears the static reference in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle.Script.Units;
using Battle.Script.Effects;

namespace Battle.Script.Bullets
{
	/// <summary>
	/// 射出物（弾）の管理
	/// 攻撃種別ごとの弾のプレハブを読み込んでおき、撃つたびに弾を作る
	/// </summary>
	public class BulletManager : MonoBehaviour
	{
		/// <summary>弾のプレハブのアセット</summary>
		const string BULLET_ASSET = "atk_bullet_obj";

		static BulletManager s_Instance = null;
		public static BulletManager Instance() { return s_Instance; }

		/// <summary>1回の攻撃の弾を撃ち切るまでの秒数（多段ヒットはこの間に連射する）</summary>
		[SerializeField]
		float m_BulletInterval = 0.3f;

		/// <summary>弾のプレハブ（ファイル名 → プレハブ）</summary>
		Dictionary<string, GameObject> m_BulletPrefabs = new Dictionary<string, GameObject>();

		/// <summary>
		/// 弾のプレハブを読み込む
		/// ファイル名は攻撃種別の値（地形別のものは "攻撃種別_地形"）
		/// </summary>
		public IEnumerator LoadObject()
		{
			// The first manager only reads the asset's resource list; it is released before a
			// second manager loads the actual resources using that list.
			ResourceManager res = new ResourceManager();
			res.LoadListAsync(BULLET_ASSET, false);
			ResourceManager.ResourceList list = res.UpdatList();
			res.ReleaseResource();
			res.Finalization();

			res = new ResourceManager();
			if (res.LoadResourceAllAsync(BULLET_ASSET, 0, list, true, true, false, false))
			{
				//読み込み完了まで待つ
				while (res.IsLoading())
				{
					yield return null;
				}
				m_BulletPrefabs = res.UpdateGameAryResource();
			}
			res.ReleaseResource();
			res.Finalization();
			res = null;
		}

		/// <summary>
		/// 連射の間隔
		/// </summary>
		/// <param name="type">攻撃エフェクト（ヒット数が連射の数）</param>
		public float BulletInterval(ATTACK_EFFECT_TYPE type)
		{
			int count = EffectManager.Instance().GetAtkCount(type);
			// Spreads the fixed interval over the hit count: with 0.3 s and 3 hits each shot
			// follows 0.1 s after the last, while counts of 0 or 1 keep the full 0.3 s.
			return count > 1 ? m_BulletInterval / count : m_BulletInterval;
		}

		/// <summary>
		/// 弾を作る（MoveUpdate で飛ばすまで非表示）
		/// 地形別の弾があればそれを、なければ攻撃種別の弾を使う。どちらもなければ見た目なしの弾
		/// </summary>
		public BulletMoving GetInstanceBullet(ATTACK attack, TERRAIN terrain)
		{
			string name = ((int)attack).ToString();
			GameObject prefab;
			// Example: attack 5 on terrain 2 looks up "5_2" first, then falls back to "5"; when
			// both miss, prefab stays null.
			if (!m_BulletPrefabs.TryGetValue(name + "_" + (int)terrain, out prefab))
			{
				m_BulletPrefabs.TryGetValue(name, out prefab);
			}

			GameObject obj = prefab != null ? Instantiate(prefab) : new GameObject(name);
			GameObjectEx.SetParent(obj, gameObject, false);
			obj.SetLayerRecursively("3D");
			obj.SetActive(false);

			// A prefab without a BulletMoving component gets one added, so the return value is
			// never null.
			BulletMoving bullet = obj.GetComponent<BulletMoving>();
			if (bullet == null)
			{
				bullet = obj.AddComponent<BulletMoving>();
			}
			return bullet;
		}

		void Awake()
		{
			if (s_Instance == null)
			{
				s_Instance = this;
			}
			else
			{
				Destroy(this);
			}
		}

		void OnDestroy()
		{
			if (s_Instance == this)
			{
				s_Instance = null;
			}
		}
	}
}
