/*
 * Shows damage, critical and healing numbers at world positions using three pools of 15
 * NumberDisplay objects each. Start registers the first manager as the static instance and builds
 * the pools. Each Create coroutine takes an inactive entry from its pool and moves it to the
 * position projected from the 3D camera into the battle main camera. It renders the value, waits
 * until the entry reports its animation finished, then deactivates it. Activity of an entry's
 * GameObject is the only record of whether it is in use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Script.UIs.Numbers
{
    /// <summary>
    /// 数の表示を管理する
    /// </summary>
    public class NumberDisplayManager : MonoBehaviour
    {
        // Instance
        static NumberDisplayManager s_Instance = null;

        /// <summary>
        /// Prefab cloned MAX_VALUE times into the damage pool; the next two prefabs fill the
        /// critical and healing pools the same way.
        /// </summary>
        [SerializeField]
        NumberDisplay m_iNumberObject = null;
        [SerializeField]
        NumberDisplay m_iCriNumberObject = null;
        [SerializeField]
        NumberDisplay m_iHealingNumberObject = null;
        /// <summary>
        /// Camera whose view defines the world positions passed to the Create coroutines;
        /// Get3Dto2DPos reads it.
        /// </summary>
        [SerializeField]
        Camera m_i3DCamera = null;

        /// <summary>
        /// 最大表示数
        /// </summary>
        const ushort MAX_VALUE = 15;

        /// <summary>
        /// ダメージ用リスト
        /// </summary>
        List<NumberDisplay> m_NumList = new List<NumberDisplay>();

        /// <summary>
        /// クリティカルダメージ用リスト
        /// </summary>
        List<NumberDisplay> m_CriticalNumList = new List<NumberDisplay>();

        /// <summary>
        /// 回復数値用リスト
        /// </summary>
        List<NumberDisplay> m_HealingNumList = new List<NumberDisplay>();

        /// <summary>
        /// Instance
        /// </summary>
        /// <returns></returns>
        public static NumberDisplayManager Instance()
        {
            return s_Instance;
        }

        /// <summary>
        /// Destroyed
        /// </summary>
        void OnDestroy()
        {
            for (int i = 0; i < m_NumList.Count; i++)
            {
                m_NumList[i] = null;
            }
            for (int i = 0; i < m_CriticalNumList.Count; i++)
            {
                m_CriticalNumList[i] = null;
            }
            for (int i = 0; i < m_HealingNumList.Count; i++)
            {
                m_HealingNumList[i] = null;
            }
            m_NumList = null;
            m_CriticalNumList = null;
            m_HealingNumList = null;
            if (s_Instance == this) s_Instance = null;
        }

        /// <summary>
        /// 数値表示作成
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="num"></param>
        public System.Collections.IEnumerator CreateNumber(Vector3 pos, ushort num)
        {
            // The three public coroutines differ only in the pool they draw from. They produce
            // nothing unless run, for example with StartCoroutine.
            yield return s_Instance.CreateNumberAsync(m_NumList, pos, num);
        }
        public System.Collections.IEnumerator CreateCriticalNumber(Vector3 pos, ushort num)
        {
            yield return s_Instance.CreateNumberAsync(m_CriticalNumList, pos, num);
        }
        public System.Collections.IEnumerator CreateHealingNumber(Vector3 pos, ushort num)
        {
            yield return s_Instance.CreateNumberAsync(m_HealingNumList, pos, num);
        }
        private System.Collections.IEnumerator CreateNumberAsync(List<NumberDisplay> list, Vector3 pos, ushort num)
        {
            // すでに使われていない子GameObjectを探す
            var number = null as NumberDisplay;
            // An entry is free exactly when its GameObject is inactive. The first inactive one in
            // list order is taken.
            for (int i = 0; i < list.Count; ++i)
            {
                if (!list[i].gameObject.activeSelf)
                {
                    number = list[i];
                    break;
                }
            }
            // When all 15 entries of this pool are still showing, the value is dropped; the pool
            // is not grown and the request is not queued.
            if (number == null)
            {
                yield break;
            }

            number.gameObject.SetActive(true);
            var targetPos = Get3Dto2DPos(pos);
            number.gameObject.transform.position = targetPos;
            // The number is passed as its decimal text, so 1200 renders as "1200".
            number.Render(num.ToString());

            // アニメ終了待ち
            while (!number.IsAnimEnd)
            {
                // Polls once per frame. The entry stays active, and so unavailable to other calls,
                // until IsAnimEnd turns true.
                yield return null;
            }
            // Deactivating returns the entry to the pool for the next request.
            number.gameObject.SetActive(false);
        }

        /// <summary>
        /// オブジェクトプールを生成
        /// </summary>
        void CreateObjectPool()
        {
            {
                // Each clone is parented under this object and deactivated before Init, so every
                // pool entry starts out free.
                for (int i = 0; i < MAX_VALUE; i++)
                {
                    var number = Instantiate(m_iNumberObject);
                    number.gameObject.SetParent(gameObject);
                    number.gameObject.SetActive(false);
                    m_NumList.Add(number);
                    number.Init();
                }
            }
            {
                for (int i = 0; i < MAX_VALUE; i++)
                {
                    var target = Instantiate(m_iCriNumberObject);
                    target.gameObject.SetParent(gameObject);
                    target.gameObject.SetActive(false);
                    m_CriticalNumList.Add(target);
                    target.Init();
                }
            }
            {
                for (int i = 0; i < MAX_VALUE; i++)
                {
                    var target = Instantiate(m_iHealingNumberObject);
                    target.gameObject.SetParent(gameObject);
                    target.gameObject.SetActive(false);
                    m_HealingNumList.Add(target);
                    target.Init();
                }
            }
        }

        /// <summary>
        /// 3d座標を2d座標に変換
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        Vector3 Get3Dto2DPos(Vector3 pos)
        {
            // Converts the point to the 3D camera's viewport coordinates (0 to 1 across the view).
            // It then maps that back out through the battle main camera, so the number sits over
            // the same screen spot in the main camera's space. Depth is flattened to 0.
            var basePos = m_i3DCamera.WorldToViewportPoint(pos);
            var basePos2 = BATTLEMAIN.BattleMain.MainCamera().ViewportToWorldPoint(basePos);
            return new Vector3(basePos2.x, basePos2.y, 0f);
        }

        /// <summary>
        /// 始まり
        /// </summary>
        void Start()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
            }
            else
            {
                Destroy(this);
            }
            // オブジェクトプールを生成
            CreateObjectPool();
        }
    }
}
