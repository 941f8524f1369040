/*
 * Holds the sprites for buff, debuff and status ailment icons and serves them through static
 * lookups. The first instance to wake is kept and later ones destroy their GameObjects. Both
 * lookups return null while no instance exists.
 */
using UnityEngine;

namespace Battle.Script.UIs.StatusBar
{
    public class StatusIconImages : MonoBehaviour
    {
        private static StatusIconImages s_instance;

        [SerializeField] private Sprite[] m_buffAttackIcons;
        [SerializeField] private Sprite[] m_buffDefenseIcons;
        [SerializeField] private Sprite[] m_buffAttackDefenseIcons;
        [SerializeField] private Sprite[] m_buffCritChanceIcons;
        [SerializeField] private Sprite[] m_buffCritDamageIcons;
        [SerializeField] private Sprite[] m_buffEvasionIcons;
        [SerializeField] private Sprite[] m_buffSpeedIcons;
        [Tooltip("Status Icons:\n0: 暴走 (status_bousou.png)\n1: 凍結 (status_frozen.png)\n2: 毒→酸化 (status_oxidation.png)\n3: 混乱→誤認 (status_confusion.png)\n4: 即死→時限 (status_period.png)\n5: 麻痺→感電 (status_electric.png)")]
        [SerializeField] private Sprite[] m_statusIcons;

        /// <summary>
        /// A duplicate removes its whole GameObject, not just this component.
        /// </summary>
        void Awake()
        {
            if (s_instance == null)
            {
                s_instance = this;
            }
            else if (s_instance != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Each buff array holds the buff icon at index 0 and the debuff icon at index 1. Statuses
        /// without an array, and a missing instance, give null.
        /// </summary>
        public static Sprite GetBuffIcon(Skills.BUFF_STATUS status, bool isBuff)
        {
            if (s_instance == null)
            {
                return null;
            }
            switch (status)
            {
                case Skills.BUFF_STATUS.ATK:
                    return s_instance.m_buffAttackIcons[isBuff ? 0 : 1];
                case Skills.BUFF_STATUS.DEF:
                    return s_instance.m_buffDefenseIcons[isBuff ? 0 : 1];
                case Skills.BUFF_STATUS.ATK_DEF:
                    return s_instance.m_buffAttackDefenseIcons[isBuff ? 0 : 1];
                case Skills.BUFF_STATUS.LUCK:
                    return s_instance.m_buffCritChanceIcons[isBuff ? 0 : 1];
                case Skills.BUFF_STATUS.CRITICAL:
                    return s_instance.m_buffCritDamageIcons[isBuff ? 0 : 1];
                case Skills.BUFF_STATUS.AVOID_RATE:
                    return s_instance.m_buffEvasionIcons[isBuff ? 0 : 1];
                case Skills.BUFF_STATUS.SPEED:
                    return s_instance.m_buffSpeedIcons[isBuff ? 0 : 1];
                default:
                    return null;
            }
        }

        public static Sprite GetStatusIcon(Units.ABNORMAL_STATE state)
        {
            if (s_instance == null)
            {
                return null;
            }
            // Enum values start at 1 for the first icon, so state value 1 reads element 0 and
            // value 6 reads element 5.
            return s_instance.m_statusIcons[((int)state) - 1];
        }
    }
}
