/*
 * Manages a growable pool of Spine number popups for hit, critical, counter, heal and miss
 * results. CreatePop takes an idle NumberSpine, or adds 15 more when none is idle. It places the
 * popup at the projected position with random jitter and a vertical clamp, then runs its animation
 * to the end. IsUsing lets callers wait until no popup is animating or a manual wait flag is
 * cleared. Start must run before any popup plays, because it fills the skin names the popups read.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

namespace Battle.Script.UIs.Numbers
{
    /// <summary>
    /// 3D数値の表示を管理する
    /// </summary>
    public class NumberSpineManager : MonoBehaviour
    {
        /// <summary>
        /// Order must match m_AnimSkin in Start, because NumberSpine indexes the skin array by this
        /// value; NUM has no skin.
        /// </summary>
        public enum TYPE
        {
            HIT,		//被攻撃
            CRITICAL,	//被会心攻撃
            COUNTER,	//反撃
            HEAL,		//回復
            MISS,		//miss
            NUM,
        }
        // animation skin
        string[] m_AnimSkin;
        public string[] AnimSkin
        {
            get { return m_AnimSkin; }
        }

        static NumberSpineManager s_Instance = null;

        [SerializeField]
        NumberSpine _NumberSpine;
        [SerializeField]
        Camera _3DCamera;

        /// <summary>
        /// 最大表示数
        /// </summary>
        const ushort MAX_VALUE = 15;

        /// <summary>
        /// 数値表示用リスト
        /// </summary>
        List<NumberSpine> m_NumberSpriteList = new List<NumberSpine>();

        /// <summary>
        /// Instance
        /// </summary>
        /// <returns></returns>
        public static NumberSpineManager Instance()
        {
            return s_Instance;
        }

        /// <summary>
        /// 表示可能か
        /// </summary>
        bool m_IsUseWait = false;
        /// <summary>
        /// While set, IsUsing reports busy even when no popup is animating.
        /// </summary>
        public void SetUseWait(bool Is)
        {
            m_IsUseWait = Is;
        }

        public bool IsUseWait
        {
            get { return m_IsUseWait; }
        }

        public void Init()
        {
            // オブジェクトプールを生成
            CreateObjectPool();
        }

        /// <summary>
        /// Destroys each pooled NumberSpine component; their GameObjects are left in place.
        /// </summary>
        void Destroy()
        {
            for (int i = 0; i < m_NumberSpriteList.Count; i++)
            {
                Destroy(m_NumberSpriteList[i]);
            }
        }

        /// <summary>
        /// num defaults to ushort.MaxValue, which NumberSpine plays as "miss".
        /// </summary>
        public System.Collections.IEnumerator CreatePop(TYPE type, Vector3 pos, ushort num = ushort.MaxValue)
        {
            // すでに使われていないGameObjectを探す
            NumberSpine popSpine = null;
            for (int i = 0; i < m_NumberSpriteList.Count; i++)
            {
                if (!m_NumberSpriteList[i].IsMove)
                {
                    popSpine = m_NumberSpriteList[i];
                    break;
                }
            }

            // なかったら追加
            if (popSpine == null)
            {
                // The pool only grows, by MAX_VALUE at a time; the rescan then finds one of the
                // new, idle entries.
                CreateObjectPool();
                for (int i = 0; i < m_NumberSpriteList.Count; i++)
                {
                    if (!m_NumberSpriteList[i].IsMove)
                    {
                        popSpine = m_NumberSpriteList[i];
                        break;
                    }
                }
            }

            var targetPos = Get3Dto2DPos(pos);
            // Jitter: ram is 300 on each axis, so half the spread, 150, is subtracted from the
            // random value on each axis.
            targetPos.x += RandManager.RandVal((int)ram.x) - ram.x / 2;
            targetPos.y += RandManager.RandVal((int)ram.y) - ram.y / 2;

            // Keeps popups between y = -500 and y = 440 in the main camera's space.
            if (targetPos.y > 440)
            {
                targetPos.y = 440;
            }
            else if (targetPos.y < -500)
            {
                targetPos.y = -500;
            }

            popSpine.gameObject.transform.position = targetPos;
            // 数値設定,StartAnim
            yield return popSpine.AnimStart(type, num);

            yield break;
        }

        /// <summary>
        /// True while the wait flag is set or any pooled popup is mid-animation.
        /// </summary>
        public bool IsUsing()
        {
            if (IsUseWait)
            {
                return true;
            }
            for (int i = 0; i < m_NumberSpriteList.Count; i++)
            {
                if (m_NumberSpriteList[i].IsMove)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Random spread used for x and y in CreatePop.
        /// </summary>
        Vector2 ram = new Vector2(300, 300);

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
            m_AnimSkin = new string[(int)TYPE.MISS + 1]
            {
                "hit",
                "critical",
                "counter",
                "heal",
                "miss",
            };
        }

        /// <summary>
        /// オブジェクトプールを生成
        /// </summary>
        void CreateObjectPool()
        {
            // Each clone is parented here and hidden. Its MeshRenderer gets sortingOrder 1, so the
            // prefab must carry a MeshRenderer.
            for (int i = 0; i < MAX_VALUE; i++)
            {
                var number = Instantiate(_NumberSpine);
                number.gameObject.SetParent(gameObject);
                number.gameObject.SetActive(false);
                m_NumberSpriteList.Add(number);
                var mesh = number.gameObject.GetComponent<MeshRenderer>();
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
            // Same viewport round trip as the other managers: 3D camera to viewport, then battle
            // main camera back to world, with z forced to 0.
            var basePos = _3DCamera.WorldToViewportPoint(pos);
            var basePos2 = BATTLEMAIN.BattleMain.MainCamera().ViewportToWorldPoint(basePos);
            return new Vector3(basePos2.x, basePos2.y, 0f);
        }
    }
}
