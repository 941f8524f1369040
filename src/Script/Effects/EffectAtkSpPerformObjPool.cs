/*
 * Pools special performance effect objects keyed only by effect type, with no ally or enemy split.
 * Init must run before Pop or Queue to create the list. Pop reactivates the first parked object of
 * that type, or instantiates the prefab from Special_p_Effects and attaches an
 * EffectAtkSpPerformObject bound to this pool. Queue deactivates an object and parks it for reuse.
 */
namespace Battle.Script.Effects
{
    using System.Collections.Generic;
    using UnityEngine;

    public class EffectAtkSpPerformObjPool : MonoBehaviour
    {
        private List<EffectAtkSpPerformObject> m_EffectParticles;

        public void Init()
        {
            m_EffectParticles = new List<EffectAtkSpPerformObject>();
        }


        /// <summary>
        /// エフェクトを取得し、リストから削除
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public EffectAtkSpPerformObject Pop(ATTACK_EFFECT_TYPE type)
        {
            // 再利用出来るか検索
            EffectAtkSpPerformObject l_obj = m_EffectParticles.Find((a) =>
            {
                // Matches on type alone, since this pool draws from a single prefab table.
                return (a.type == type);
            });

            if (l_obj != null)
            {
                // Removed so the object is not handed out again until it is queued back.
                m_EffectParticles.Remove(l_obj);

                l_obj.SetActive(true);

                return l_obj;
            }

            // 未検出の場合

            // 生成
            GameObject l_ob = EffectManager.Instance().Data.Special_p_Effects[type];
            l_ob = GameObject.Instantiate(l_ob) as GameObject;

            // オブジェクトの生成
            l_obj = l_ob.AddComponent<EffectAtkSpPerformObject>();

            // Unlike the other two pools, the type is assigned here before Init is called.
            l_obj.type = type;

            l_obj.Init(this);

            return l_obj;
        }


        /// <summary>
        /// リストに入れる
        /// </summary>
        /// <param name="obj"></param>
        public void Queue(EffectAtkSpPerformObject obj)
        {
            obj.SetActive(false);

            m_EffectParticles.Add(obj);
        }
    }
}
