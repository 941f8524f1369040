/*
 * Pools special attack effect objects, keyed by effect type and by ally or enemy side. Init must
 * be called before Pop or Queue because it creates the backing list. Pop takes the first parked
 * object with the same type and side and reactivates it. If there is none, Pop instantiates the
 * side's prefab from EffectManager's special attack tables and adds an EffectAtkSpObject tied to
 * this pool. Queue hides an object and parks it again.
 */
namespace Battle.Script.Effects
{
    using System.Collections.Generic;
    using UnityEngine;

    public class EffectAtkSpObjPool : MonoBehaviour
    {
        /// <summary>
        /// Contains only objects returned through Queue and not yet taken by Pop.
        /// </summary>
        private List<EffectAtkSpObject> m_EffectParticles;

        public void Init()
        {
            m_EffectParticles = new List<EffectAtkSpObject>();
        }


        /// <summary>
        /// エフェクトを取得し、リストから削除
        /// </summary>
        /// <param name="type"></param>
        /// <param name="is_enem"></param>
        /// <returns></returns>
        public EffectAtkSpObject Pop(ATTACK_EFFECT_TYPE type, bool is_enem)
        {
            // 再利用出来るか検索
            EffectAtkSpObject l_obj = m_EffectParticles.Find((a) =>
            {
                // Type and side both have to match, because the enemy variants use a separate
                // prefab table.
                return (a.type == type) && (a.is_enem == is_enem);
            });

            if (l_obj != null)
            {
                // Taken out of the list so a second Pop cannot return the same object while it is
                // in use.
                m_EffectParticles.Remove(l_obj);

                l_obj.SetActive(true);

                return l_obj;
            }

            // 未検出の場合

            // 生成
            if (is_enem)
            {
                GameObject l_ob = EffectManager.Instance().Data.SpecialAttackEffectParticles_e[type];
                l_ob = GameObject.Instantiate(l_ob) as GameObject;

                // オブジェクトの生成
                l_obj = l_ob.AddComponent<EffectAtkSpObject>();

                l_obj.is_enem = true;
            }
            else
            {
                GameObject l_ob = EffectManager.Instance().Data.SpecialAttackEffectParticles[type];
                l_ob = GameObject.Instantiate(l_ob) as GameObject;

                // オブジェクトの生成
                l_obj = l_ob.AddComponent<EffectAtkSpObject>();

                l_obj.is_enem = false;
            }

            // Newly built objects receive this pool here; recycled ones already hold it from their
            // first creation.
            l_obj.Init(this);

            l_obj.type = type;

            return l_obj;

        }


        /// <summary>
        /// リストに入れる
        /// </summary>
        /// <param name="obj"></param>
        public void Queue(EffectAtkSpObject obj)
        {
            obj.SetActive(false);

            m_EffectParticles.Add(obj);
        }
    }
}
