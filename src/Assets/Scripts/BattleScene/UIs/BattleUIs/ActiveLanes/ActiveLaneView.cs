/*
 * Shows the turn order lane. On each ActiveLaneModel update it fills the lane slots with unit
 * icons and ally or enemy frames, prepares the active unit's portrait, background and name plate,
 * and plays the lane Animator. Init must be called with the model first; it gathers the
 * ActiveLaneChild slots and subscribes to the model's update subject. LineUpdate retriggers the
 * move animation, waits for it to finish, then swaps in the prepared portrait and raises
 * LaneAnimationEnd, which ActiveUnitPresenter uses to show its command panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UniRx;
using Battle.Script.Units;

namespace Battle.Script.UIs.ActiveLanes
{
    /// <summary>
    /// アクティブレーンビュー
    /// </summary>
    public class ActiveLaneView : MonoBehaviour
    {
		[SerializeField] private GameObject _ActiveLaneObject = default(GameObject);

        /// <summary>
        /// アクティブレーン　画像　親
        /// </summary>
		[SerializeField] private GameObject _ActiveLaneParent = default(GameObject);

        /// <summary>
        /// アクティブ　キャラ
        /// </summary>
		[SerializeField] private Image _ActiveChara = default(Image);

        /// <summary>
        /// アクティブ　背景
        /// </summary>
		[SerializeField] private Image _ActiveBg_Neutral = default(Image);

        /// <summary>
        /// 青チームのlaneのスプライト
        /// </summary>
		[SerializeField] private Sprite _ActiveLane_Blue = default(Sprite);

        /// <summary>
        /// 赤チームのlaneのスプライト
        /// </summary>     
		[SerializeField] private Sprite _ActiveLane_Red = default(Sprite);

        /// <summary>
        /// 青チームのメタリックのスプライト
        /// </summary>
		[SerializeField] private Sprite _ActiveBg_Blue = default(Sprite);

        /// <summary>
        /// 赤チームのメタリックのスプライト
        /// </summary>
		[SerializeField] private Sprite _ActibeBg_Red = default(Sprite);

        /// <summary>
        /// データなしのスプライト
        /// </summary>
		[SerializeField] private Sprite NoneActive = default(Sprite);//ぜんぶ

        /// <summary>
        /// データなしのENEMYキャラ背景スプライト
        /// </summary>
		[SerializeField] private Sprite NoneActiveBg = default(Sprite);//Enemy

        /// <summary>
        /// 名前オブジェクト
        /// </summary>
		[SerializeField] private GameObject _NamePlateObj = default(GameObject);

        /// <summary>
        /// 名前テキスト
        /// </summary>
		[SerializeField] private Text _NamePlateText = default(Text);
        private string m_CharaName = string.Empty;//ネームプレートの名前

        private const ushort MAX_LANE_NUM = 11;

        /// <summary>
        /// アニメーター
        /// </summary>
        private Animator m_LaneAnim = null;

        /// <summary>
        /// レーンの親なので、レーンの子を入れる
        /// </summary>
        private ActiveLaneChild[] m_SlotAry = null;

        /// <summary>
        /// スプラインのアニメーション
        /// </summary>
        private SkeletonAnimation m_ActiveLaneAnim = null;

        /// <summary>
        /// アクティブスプライト
        /// </summary>
        private Sprite m_ActiveUnitSprite = null;

        /// <summary>
        /// アクティブ背景スプライト
        /// </summary>
        private Sprite m_ActiveUnitSpriteBg = null;

        /// <summary>
        /// ラインのアニメが終わったかどうか
        /// </summary>
        private bool m_IsAnimNeutral = false;

        /// <summary>
        /// モデル
        /// </summary>
        private ActiveLaneModel m_Model = null;

        /// <summary>
        /// スプラインのフラグ
        /// </summary>
        private bool m_Trg = true;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="model">モデル</param>
        public void Init(ActiveLaneModel model)
        {
            m_Model = model;
            // The Animator sits on the lane parent; AnimOn drives it through the MoveOn and
            // MoveOff triggers.
            m_LaneAnim = _ActiveLaneParent.GetComponent<Animator>();

            //持ち替え可能の数だけ入れる
            _ActiveLaneParent.GetComponents<ActiveLaneChild>();
            // Slots are the ActiveLaneChild components under the lane parent in hierarchy order,
            // and LaneUnitSetting indexes them by lane position.
            m_SlotAry = _ActiveLaneParent
                .GetComponentsInChildren<ActiveLaneChild>();

            //モデルの更新イベントが呼ばれたら呼ばれる
            model.UpdateSubJect.Subscribe(_ =>
            {
                // Each update refills the lane before showing it, so the lane is visible only
                // after the first update.
                LaneUnitSetting(model);
                IsActiveLane(true);
            });

            // Hidden until the model first publishes an update.
            IsActiveLane(false);
        }

        /// <summary>
        /// アクティブレーンのアクティブ　
        /// </summary>
        /// <param name="Is">アクティブにするか</param>
        private void IsActiveLane(bool Is)
        {
            _ActiveLaneObject.SetActive(Is);
        }

        /// <summary>
        /// 戦闘開始時のセットアップ
        /// SaveUI.ActiveBgに移管
        /// SaveUI.ActiveCharaとネームプレートを初期化
        /// </summary>
        public void WaveStartSetting()
        {
            // Shows the no-data sprites from wave start until the next LineUpdate finishes and
            // swaps in a real portrait.
            _ActiveChara.sprite = NoneActive;
            _ActiveBg_Neutral.sprite = NoneActiveBg;
        }

        /// <summary>
        /// レーンのゲームオブジェクトが行動不可になる時に使う
        /// レーンの変更可能な数だけおかれた子の処理
        /// </summary>
        /// <param name="model">モデル</param>
        public void LaneUnitSetting(ActiveLaneModel model)
        {
            var itr = model.LaneCharaList;
            int i = 0;
            int index = 0;

            // LaneCharaList must hold at least one entry and no more entries than there are slots.
            // This loop indexes m_SlotAry by i, and the modulo and itr[0] below need a non-empty
            // list.
            for (; i < itr.Count; ++i)
            {
                //キャラクターコアを取得
                var core = itr[i].unit;

                //特定にレーンにキャラ設定
                Image u = m_SlotAry[i]._Chara;
                u.sprite
                    = GlobalData.GetUnitBattleSlotIconSprite(core.UnitParameter.Value.fix.card_id,
                        core.UnitParameter.Value.fix.rare,
                        core.UnitParameter.Value.fix.equip_pcostume_id);
                //枠を味方か敵かの設定
                m_SlotAry[i]._SideBg.sprite = (itr[i].is_Ally) ? _ActiveLane_Blue : _ActiveLane_Red;
            }

            // Leftover slots repeat the list from its start. Example: with 3 units and 5 slots,
            // slot 3 copies slot 0 and slot 4 copies slot 1, so no slot is left blank.
            for (; i < m_SlotAry.Length; ++i)
            {
                index = i % itr.Count;
                //画像もらう
                m_SlotAry[i]._Chara.sprite = m_SlotAry[index]._Chara.sprite;
                m_SlotAry[i]._SideBg.sprite = m_SlotAry[index]._SideBg.sprite;
            }

            //今持ってるスキルのスプライトをする
            var Core = itr[0].unit;
            // The portrait comes from the first list entry, while the background side comes from
            // model.GetFirstUnit; both sprites are only stored here and are displayed when
            // LineUpdate ends.
            m_ActiveUnitSprite
                = GlobalData.GetBattleSkillUnitSprite(Core.UnitParameter.Value.fix.card_id,
                    Core.UnitParameter.Value.fix.rare,
                    Core.UnitParameter.Value.fix.equip_pcostume_id);

            var TopUnitCore = model.GetFirstUnit;

            //アクティブユニットの背景設定
            m_ActiveUnitSpriteBg
                = TopUnitCore.Side == SIDE.ALLY ? _ActiveBg_Blue : _ActibeBg_Red;


            //ネームの名前設定
            _NamePlateText.text = Core.UnitParameter.Value.fix.name;
            // The ?? keeps the length check working for a null name. Names over five characters
            // are drawn at half width, so a six-character name gets an x scale of 0.5.
            m_CharaName = Core.UnitParameter.Value.fix.name ?? string.Empty;
            if (m_CharaName.Length > 5)
            {
                _NamePlateObj.transform.localScale = new Vector3(0.5f, 1.0f, 1.0f);
            }
            else
            {
                _NamePlateObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }

            //アニメーション処理
            StartCoroutine(LineUpdate());
        }

        /// <summary>
        /// アニメーションを再生
        /// </summary>
        /// <param name="Is">再生予定</param>
        private void AnimOn(bool Is)
        {
            // Only a change of state fires a trigger. m_IsAnimNeutral starts false, so on the
            // first run AnimOn(false) does nothing and only MoveOn fires; later runs fire MoveOff
            // and then MoveOn.
            if (m_IsAnimNeutral == Is) return;
            else m_IsAnimNeutral = Is;

            if (Is)
            {
                m_LaneAnim.SetTrigger("MoveOn");
            }
            else
            {
                m_LaneAnim.SetTrigger("MoveOff");
            }
        }

        /// <summary>
        /// レーンの動きのコルーチン
        /// </summary>
        private IEnumerator LineUpdate()
        {
            //「End」に移行する。
            AnimOn(false);

            // Leaves one frame between the MoveOff and MoveOn triggers.
            yield return null;

            //「Neutral」に行ってください
            AnimOn(true);

            yield return null;

            //Neutralに移行後、最大キャラ終了まで何もしないで終わる。

            while (true)
            {
                // Polls layer 0 every frame and stops once its current state has passed 0.99 of
                // its normalized time.
                if (m_LaneAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f)
                {
                    break;
                }

                yield return null;
            }

            //完了したら、切り替え前のスプライトにするのをやめて、
            //これから来るスプライトを既に設定しちゃって
            _ActiveChara.sprite = m_ActiveUnitSprite;
            // The prepared sprites replace the previous portrait only after the lane has moved;
            // the LaneAnimationEnd that follows lets ActiveUnitPresenter show its command panel.
            _ActiveBg_Neutral.sprite = m_ActiveUnitSpriteBg;

            //レーンのアニメーションが終わったのを知らせる
            m_Model.LaneAnimationEnd.OnNext(0);
        }

        public void SetActiveLoopAnim()
        {
        }

        /// <summary>
        /// スラインの再生
        /// </summary>
        /// <returns>終わり</returns>
        private IEnumerator PlayAnimation()
        {
            // Restarts the one-shot "rotation" animation from a cleared state and plays the lane
            // sound effect.
            m_ActiveLaneAnim.ClearState();
            m_ActiveLaneAnim.AnimationState.SetAnimation(0, "rotation", false);
            m_Trg = true;
            AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.ACTIVE＿LANE);

            // Waits frame by frame until m_Trg is cleared, then loops "roop_skil" and raises
            // LaneAnimationEnd as LineUpdate does.
            while (m_Trg)
            {
                yield return null;
            }

            m_ActiveLaneAnim.AnimationState.SetAnimation(0, "roop_skil", true);

            //レーンのアニメーションが終わったのを知らせる
            m_Model.LaneAnimationEnd.OnNext(0);
        }
    }
}
