/*
 * Plays one pooled Spine number popup. It picks the skin for the popup type, attaches one digit
 * region per decimal digit and plays the animation named after the digit count. It waits for the
 * Spine Complete event before hiding itself. IsMove marks the object busy for the whole run;
 * NumberSpineManager reads it to find a free popup.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Battle.Script.Anims;

namespace Battle.Script.UIs.Numbers
{
    public class NumberSpine : MonoBehaviour
    {
        Spine.Unity.SkeletonAnimation _Number;
        List<string> m_NumberStr = new List<string>();

        bool m_IsMove = false;
        bool mAnimEndTrg;
        /// <summary>
        /// Fetched together with the skeleton on the first AnimStart; being null means neither
        /// component has been looked up yet.
        /// </summary>
        SpineRegionData m_RegionAtlas;

        public bool IsMove
        {
            get { return m_IsMove; }
            set { m_IsMove = value; }
        }

        void OnDestroy()
        {
            m_NumberStr = null;
        }

        public System.Collections.IEnumerator AnimStart(NumberSpineManager.TYPE type, ushort value)
        {
            // Component lookups happen only on the first run of this object.
            if (m_RegionAtlas == null)
            {
                _Number = GetComponent<Spine.Unity.SkeletonAnimation>();
                m_RegionAtlas = GetComponent<SpineRegionData>();
            }

            IsMove = true;
            // The skin array comes from NumberSpineManager and is indexed by the enum value, so
            // the manager's Start must have run before any popup plays.
            _Number.skeleton.SetSkin(NumberSpineManager.Instance().AnimSkin[(int)type]);
            _Number.Skeleton.SetSlotsToSetupPose();

            string animName;
            // ushort.MaxValue means no value and plays the "miss" animation instead of digits. For
            // 0 the digit loop adds nothing, so the count is 0 and the animation name falls back
            // to "0".
            if (value != ushort.MaxValue)
            {
                // 数字設定
                var digit = SetSpriteAttach(value, type);
                animName = GetAnimationName(digit);
            }
            else
            {
                animName = "miss";
            }
            _Number.AnimationState.ClearTrack(0);
            _Number.AnimationState.SetAnimation(0, animName, false);
            // Set before subscribing so the wait loop below cannot exit early; AnimatonEnd clears
            // it on Complete.
            mAnimEndTrg = true;
            _Number.AnimationState.Complete += AnimatonEnd;

            // Starts on the Default layer and moves to UI after a short delay, per the note below.
            gameObject.SetLayerRecursively("Default");
            gameObject.SetActive(true);
            // NOTE: Spineだと最初にAnimationが動いていないから少し待つ必要がある
            yield return new WaitForSeconds(0.05f);

            gameObject.SetLayerRecursively("UI");

            // アニメ終了待ち
            while (mAnimEndTrg)
            {
                yield return null;
            }
            // Unsubscribing keeps handlers from piling up each time this pooled object is reused.
            _Number.AnimationState.Complete -= AnimatonEnd;

            IsMove = false;
            gameObject.SetActive(false);
        }

        int Digit(int num)
        {
            // Decimal digit count: 0 gives 1, and 345 gives (int)2.53 + 1 = 3.
            return num == 0 ? 1 : (int)Mathf.Log10(num) + 1;
        }
        string GetAnimationName(int digit)
        {
            string animName = "0";
            // Only counts 1 to 5 have animations; a ushort has at most five digits (65535). Any
            // other count yields "0".
            switch (digit)
            {
                case 1: animName = "1digits"; break;
                case 2: animName = "2digits"; break;
                case 3: animName = "3digits"; break;
                case 4: animName = "4digits"; break;
                case 5: animName = "5digits"; break;
            }
            return animName;
        }

        void AnimatonEnd(Spine.TrackEntry trackIndex)
        {
            mAnimEndTrg = false;
        }

        int SetSpriteAttach(ushort nbr, NumberSpineManager.TYPE type)
        {
            m_NumberStr.Clear();
            var typeStr = string.Empty;
            switch (type)
            {
                case NumberSpineManager.TYPE.HIT:
                    typeStr = "count_hit_";
                    break;
                case NumberSpineManager.TYPE.COUNTER:
                    typeStr = "count_counter_";
                    break;
                case NumberSpineManager.TYPE.HEAL:
                    typeStr = "count_heal_";
                    break;
                case NumberSpineManager.TYPE.CRITICAL:
                    typeStr = "count_critical_";
                    break;
                default:
                    typeStr = string.Empty;
                    break;
            }
            // Peels digits from the lowest up, then reverses the list. For 345 with HIT the
            // attachments become count_hit_3, count_hit_4 and count_hit_5, and the method returns
            // 3. MISS and other types get no prefix.
            for (; nbr > 0; nbr /= 10)
            {
                var val = nbr % 10;
                m_NumberStr.Add(typeStr + val);
            }

            m_NumberStr.Reverse();
            // テクスチャ割り当て
            m_RegionAtlas.SetAttackment(m_NumberStr);
            return m_NumberStr.Count;
        }
    }
}
