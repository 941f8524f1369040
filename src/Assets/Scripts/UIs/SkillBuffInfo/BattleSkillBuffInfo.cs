/*
 * Plays a pooled Spine popup for a stat buff or debuff. It sets the skin for the TYPE, plays "up"
 * for AGI, ATK and DEF or "down" otherwise, and hides itself when Spine reports Complete. IsMove
 * marks it busy for the manager.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Battle.Script.Anims;

namespace Battle.Script.UIs.SkillBuffInfo
{
    public class BattleSkillBuffInfo : MonoBehaviour
    {
        Spine.Unity.SkeletonAnimation m_Animation;
        bool m_IsMove = false;
        bool mAnimEndTrg;

        public bool IsMove
        {
            get { return m_IsMove; }
            set { m_IsMove = value; }
        }


        public System.Collections.IEnumerator AnimStart(BattleSkillBuffInfoManager.TYPE type)
        {
            // The skeleton is fetched once, on first use.
            if (m_Animation == null)
            {
                m_Animation = GetComponent<Spine.Unity.SkeletonAnimation>();
            }

            IsMove = true;
            m_Animation.skeleton.SetSkin(BattleSkillBuffInfoManager.Instance().AnimSkin[(int)type]);
            m_Animation.Skeleton.SetSlotsToSetupPose();

            string animName;
            // Only the three buff values play "up"; every debuff value plays "down".
            if (type == BattleSkillBuffInfoManager.TYPE.AGI ||
        type == BattleSkillBuffInfoManager.TYPE.ATK ||
        type == BattleSkillBuffInfoManager.TYPE.DEF)
            {
                animName = "up";
            }
            else
            {
                animName = "down";
            }
            m_Animation.AnimationState.ClearTrack(0);
            m_Animation.AnimationState.SetAnimation(0, animName, false);
            mAnimEndTrg = true;
            m_Animation.AnimationState.Complete += AnimatonEnd;

            // Default layer first, then UI after the 0.05 s wait that lets Spine start the
            // animation.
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
            // Removing the handler keeps repeated runs of this pooled object from stacking
            // subscriptions.
            m_Animation.AnimationState.Complete -= AnimatonEnd;

            IsMove = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// アニメが終了したときに呼ぶコールバック
        /// </summary>
        void AnimatonEnd(Spine.TrackEntry trackIndex)
        {
            mAnimEndTrg = false;
        }
    }
}
