/*
 * Shows buff and debuff popups for active skills from a pool of BattleSkillBuffInfo objects. The
 * pool holds 5 entries and grows by 5 whenever none is idle. CreatePop projects the unit's
 * position to the main camera, offsets it by side and maps the skill's status type and stat to a
 * popup TYPE. It then runs the popup to completion. Start registers the static instance and fills
 * the skin names, so it must run before any popup plays; IsUsing reports whether any popup is
 * still animating.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

namespace Battle.Script.UIs.SkillBuffInfo
{
    /// <summary>
    /// スキル効果の表示を管理する
    /// </summary>
    public class BattleSkillBuffInfoManager : MonoBehaviour
    {
        /// <summary>
        /// Order must match m_AnimSkin in Start, which popups index by this value; NUM doubles as
        /// "no popup".
        /// </summary>
        public enum TYPE
        {
            AGI,		//buff up agility
            AGI_DE,		//buff down agility
            ATK,		//buff up attack
            ATK_DE,		//buff down attack
            DEF,		//buff up defence
            DEF_DE,		//buff down defence
            NUM,
        }

        // animation skin
        string[] m_AnimSkin;
        public string[] AnimSkin
        {
            get { return m_AnimSkin; }
        }

        static BattleSkillBuffInfoManager s_Instance = null;

        [SerializeField]
        BattleSkillBuffInfo _SkillBuffInfo;
        [SerializeField]
        Camera _3DCamera;
        [SerializeField]
        Camera _MainCamera;

        /// <summary>
        /// 最大表示数
        /// </summary>
        const ushort MAX_VALUE = 5;

        /// <summary>
        /// 効果表示用リスト
        /// </summary>
        List<BattleSkillBuffInfo> m_BattleSkillBuffInfo = new List<BattleSkillBuffInfo>();

        /// <summary>
        /// Instance
        /// </summary>
        /// <returns></returns>
        public static BattleSkillBuffInfoManager Instance()
        {
            return s_Instance;
        }

        public void Init()
        {
            // オブジェクトプールを生成
            CreateObjectPool();
        }


        /// <summary>
        /// An idle popup is reserved before the skill is checked. If the skill maps to no TYPE, the
        /// popup is only moved and is never marked busy.
        /// </summary>
        public System.Collections.IEnumerator CreatePop(Skills.ActiveSkillDataCore core, Units.SIDE side, Vector3 pos)
        {
            // すでに使われていないGameObjectを探す
            BattleSkillBuffInfo popSpine = null;
            for (int i = 0; i < m_BattleSkillBuffInfo.Count; i++)
            {
                if (!m_BattleSkillBuffInfo[i].IsMove)
                {
                    popSpine = m_BattleSkillBuffInfo[i];
                    break;
                }
            }

            // なかったら追加
            if (popSpine == null)
            {
                // Grows the pool by MAX_VALUE (5), then takes the first idle entry.
                CreateObjectPool();
                for (int i = 0; i < m_BattleSkillBuffInfo.Count; i++)
                {
                    if (!m_BattleSkillBuffInfo[i].IsMove)
                    {
                        popSpine = m_BattleSkillBuffInfo[i];
                        break;
                    }
                }
            }

            // Raised 170 units; allies shift +200 on x and others -200, so for a projected point
            // (0, 0) an ally gets (200, 170).
            var targetPos = Get3Dto2DPos(pos);

            targetPos.y += 170;
            if (side == Units.SIDE.ALLY)
            {
                targetPos.x += 200;
            }
            else
            {
                targetPos.x -= 200;
            }

            popSpine.gameObject.transform.position = targetPos;

            // BUFF or DEBUFF combined with ATK, DEF or SPEED picks one of six types, SPEED mapping
            // to AGI. Any other combination leaves NUM.
            TYPE type = TYPE.NUM;
            if (core.status_sys == Script.Skills.STATUS_SYS.BUFF)
            {
                if (core.buff_status == Script.Skills.BUFF_STATUS.ATK)
                {
                    type = TYPE.ATK;
                }
                else if (core.buff_status == Script.Skills.BUFF_STATUS.DEF)
                {
                    type = TYPE.DEF;
                }
                else if (core.buff_status == Script.Skills.BUFF_STATUS.SPEED)
                {
                    type = TYPE.AGI;
                }
            }
            else if (core.status_sys == Script.Skills.STATUS_SYS.DEBUFF)
            {
                if (core.buff_status == Script.Skills.BUFF_STATUS.ATK)
                {
                    type = TYPE.ATK_DE;
                }
                else if (core.buff_status == Script.Skills.BUFF_STATUS.DEF)
                {
                    type = TYPE.DEF_DE;
                }
                else if (core.buff_status == Script.Skills.BUFF_STATUS.SPEED)
                {
                    type = TYPE.AGI_DE;
                }
            }
            // Unmapped skills end the coroutine without showing anything.
            if (type == TYPE.NUM)
            {
                yield break;
            }

            yield return popSpine.AnimStart(type);
        }

        /// <summary>
        /// True while any pooled popup is mid-animation.
        /// </summary>
        public bool IsUsing()
        {
            for (int i = 0; i < m_BattleSkillBuffInfo.Count; i++)
            {
                if (m_BattleSkillBuffInfo[i].IsMove)
                {
                    return true;
                }
            }
            return false;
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
            // animsetneme
            m_AnimSkin = new string[(int)TYPE.NUM]
            {
                "agi",
                "agi_de",
                "atk",
                "atk_de",
                "def",
                "def_de",
            };
        }

        /// <summary>
        /// オブジェクトプールを生成
        /// </summary>
        void CreateObjectPool()
        {
            // Each clone needs a MeshRenderer; sortingOrder 1 is set on every one.
            for (int i = 0; i < MAX_VALUE; i++)
            {
                var SkillBuffInfo = Instantiate(_SkillBuffInfo);
                SkillBuffInfo.gameObject.SetParent(gameObject);
                SkillBuffInfo.gameObject.SetActive(false);
                m_BattleSkillBuffInfo.Add(SkillBuffInfo);
                var mesh = SkillBuffInfo.gameObject.GetComponent<MeshRenderer>();
                mesh.sortingOrder = 1;
            }
        }

        /// <summary>
        /// 3d座標を2d座標に変換
        /// </summary>
        /// <param name="pos">The position.</param>
        /// <returns>変換済み座標</returns>
        Vector3 Get3Dto2DPos(Vector3 pos)
        {
            // Uses this manager's own serialized main camera for the second step of the viewport
            // projection.
            var basePos = _3DCamera.WorldToViewportPoint(pos);
            var basePos2 = _MainCamera.ViewportToWorldPoint(basePos);
            return new Vector3(basePos2.x, basePos2.y, 0f);
        }

    }
}
