/*
 * Drives the active unit's command panel: Initialize builds a fresh ActiveUnitModel, wires the
 * attack, skill and special buttons of ActiveUnitView into it, and hides the panel. Taps write
 * command ids 1, 2 and 4 into SelectCmd. Long presses write the same ids into LongSelectCmd, and
 * releasing resets it to 0. SelectCmd changes move the "roop_cursor" highlight between the Spine
 * buttons. Setting StandCharaNumber recomputes which commands the standing unit may use, locks
 * buttons, updates the skill turn icon and picks the skill button skin. The panel reappears each
 * time the active lane reports that its animation has ended.
 */
using Battle.Script.UIs.ActiveLanes;//アクティブレーンプレゼンターを取得するのに使ってる
using Battle.Script.UIs.Dialogs;
using Battle.Script.UIs.Menus;
using Battle.Script.UIs.SkillTurn;
using Battle.Script.Skills;
using UniRx;
using Battle.Script.Units;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Battle.Script.UIs.ActiveUnit
{
    /// <summary>
    /// 現時点では、コマンド実行以外は自インスタンスから生成して他でInstantiateを行わない限りは
    /// 恐らくActiveUnitPresenterが増える事はないと思う。→止めてねモデルを対応
    /// </summary>
    public class ActiveUnitPresenter : MonoBehaviour
    {
        /// <summary>
        /// ビュー
        /// </summary>
        [SerializeField]
        private ActiveUnitView _View = default(ActiveUnitView);

        /// <summary>
        /// ビュー
        /// </summary>
        public ActiveUnitView View
        {
            get{ return _View; }
        }

        /// <summary>
        /// スキルのスピードッブアイコンシュ
        /// </summary>
        [SerializeField] private UnitSkillTurn _SkillTurn = null;

        /// <summary>
        /// モデル
        /// </summary>
        private ActiveUnitModel _Model = default(ActiveUnitModel);

        /// <summary>
        /// モデル
        /// </summary>
        public ActiveUnitModel Model
        {
            get{ return _Model; }
        }

        /// <summary>
        /// 生成と初期化
        /// </summary>
        public void Initialize()
        {
            // The model is created before Bind because every listener and subscription there reads
            // or writes _Model; Model stays null until Initialize has run.
            this._Model = new ActiveUnitModel();
            this.Bind();
            // Starts hidden; the LaneAnimationEnd subscription in Bind is what shows the panel
            // again.
            SetActive(false);
        }

        /// <summary>
        /// バインドをして、変数に入っているものを情報が変わるたびに更新する
        /// </summary>
        private void Bind()
        {
            //追加されるとAddListenerを

            //おした時に瞬間を知らせる
            this._View.CmdBtnAttack.onClick.AddListener(
				()=>
				{
					// Tap ids are 1 for attack, 2 for skill and 4 for special; the long press
					// listeners and the SelectCmd subscription use the same three ids.
					this._Model.SetSelectCmd(1);
				}
			);
			this._View.CmdBtnSkill0.onClick.AddListener(
				()=>
				{
					this._Model.SetSelectCmd(2);
				}
			);
			this._View.CmdBtnSpecial.onClick.AddListener(
				()=>
				{
					this._Model.SetSelectCmd(4);
				}
			);

			//ボタン長押し処理を追加
			this._View.CmdBtnAttack.onLongPress.AddListener ( () => {

				// A UniRx ReactiveProperty notifies only when its value changes, so a second long
				// press on the same button without a release in between raises nothing new.
				this._Model.SetLongSelectCmd(1);
			});
			this._View.CmdBtnSkill0.onLongPress.AddListener ( () => {

				this._Model.SetLongSelectCmd(2);
			});
			this._View.CmdBtnSpecial.onLongPress.AddListener ( () => {

				this._Model.SetLongSelectCmd(4);
			});

			//指離した時に0にする
			this._View.CmdBtnAttack.onLongPressRelease = new UnityEvent();
			// The UnityEvent assigned just above drops any release listeners attached earlier, so
			// this reset is the only one that runs. Returning LongSelectCmd to 0 makes the next
			// long press a change that notifies again.
			this._View.CmdBtnAttack.onLongPressRelease.AddListener(() =>
				{
					this._Model.SetLongSelectBtnInit();
				});
			this._View.CmdBtnSkill0.onLongPressRelease = new UnityEvent();
			this._View.CmdBtnSkill0.onLongPressRelease.AddListener(() =>
				{
					this._Model.SetLongSelectBtnInit();
				});
			this._View.CmdBtnSpecial.onLongPressRelease = new UnityEvent();
			this._View.CmdBtnSpecial.onLongPressRelease.AddListener(() =>
				{
					this._Model.SetLongSelectBtnInit();
				});

            //選ぶコマンドの更新時に変更する
            this._Model.SelectCmd.Subscribe(a =>
            {
                // Subscribe fires once at once with the current value 0, which matches no branch.
                // The chosen button gets the looping cursor animation. Attack always goes back to
                // "roop", but skill and special do so only when usable, so an unusable button
                // keeps the "off" animation set in the StandCharaNumber handler.
                if (a == 1)
                {
                    this._View.CmdAtk.AnimationState.SetAnimation(0, "roop_cursor", true);
                    if (Model.IsWorkSkill)
                    {
                        this._View.CmdSkill.AnimationState.SetAnimation(0, "roop", true);
                    }
                    if (Model.IsworkSp)
                    {
                        this._View.CmdSp.AnimationState.SetAnimation(0, "roop", true);
                    }
                }
                else if (a == 2)
                {
                    this._View.CmdSkill.AnimationState.SetAnimation(0, "roop_cursor", true);
                    this._View.CmdAtk.AnimationState.SetAnimation(0, "roop", true);
                    if (Model.IsworkSp)
                    {
                        this._View.CmdSp.AnimationState.SetAnimation(0, "roop", true);
                    }
                }
                else if (a == 4)
                {
                    this._View.CmdSp.AnimationState.SetAnimation(0, "roop_cursor", true);
                    this._View.CmdAtk.AnimationState.SetAnimation(0, "roop", true);
                    if (Model.IsWorkSkill)
                    {
                        this._View.CmdSkill.AnimationState.SetAnimation(0, "roop", true);
                    }
                }
            });

            //毎回丸のボタンのアトタイムが変わらないように
            var alM = ActiveLaneManager.Instance().Model;
            // ActiveLaneView raises LaneAnimationEnd when its lane animation finishes; each time,
            // the panel is shown again, subject to the auto mode check in SetActive.
            alM.LaneAnimationEnd.Subscribe(_ =>
                {
                    //Eventの時にはNullになってるため入れない
                    SetActive(true);
                });

            //スキル説明のフラグ確認
            this._Model.IsSkillWindow.Subscribe(a => 
			{
				// The current value, false at first, is applied on subscribe, so the description
				// window starts closed and then follows SetIsSkillWindow.
				this._View.SkillWindow.SetActive(a);
            });

            //ビューとコントローラに移管
            //当然だが起動時このイベントすら発生しない
            //そのため、Controllerでは最初にこのイベントを通知する必要がある
            this._Model.StandCharaNumber.Subscribe(sel =>
            {
                //発生した時点でキャラクターコアを取得する
                var unitCore = UnitDataManager.Instance().GetSoltieUnitCore(sel);
                // Subscribe delivers the current value at once, -1 before any unit stands, and
                // afterwards only when the number changes, so setting the same number again does
                // not refresh the panel. When no unit core is found, nothing below changes.
                if (unitCore == null)
                    return;

                //スキルの設置
                this.Model.IsWorkSkill = (unitCore.UnitParameter.Value.fluct.skill_id0 != 0 && unitCore.ActiveChargeTurn == 0);
                //SPの使う設定
                this.Model.IsworkSp = (unitCore.UnitParameter.Value.fluct.skill_id_sp != 0 
                    && unitCore.SpecialChargeValue.Value == 100);

                // ベルセルク状態か確認する
                if (SkillActivateManager.Instance().CheckAbnormalState(
                        UnitDataManager.Instance().GetUnitCore(_Model.StandCharaNumber.Value), ABNORMAL_STATE.BESERK))
                {
                    // 使用不可にする
                    this.Model.IsWorkSkill = false;
                    // The berserk check comes after both flags are computed, so it overrides them
                    // even when the skill is charged and the gauge is full.
                    this.Model.IsworkSp = false;
                }

                //アクティブスキルが発動できるかどうか
                if (!ActiveSkillManager.Instance().IsActivate(unitCore.UnitParameter.Value.fluct.skill_id_sp, unitCore))
                {
                    // This step can only clear special, never set it. Example: special id set and
                    // gauge at 100 but IsActivate false gives IsworkSp false.
                    this.Model.IsworkSp = false;
                }

                //Enemyのところではアクティブスプラインがない
                if (this._View.CmdSkill.AnimationState == null)
                {
                    // A button whose Spine state is not built yet is initialized first, so that
                    // SetAnimation below has an AnimationState to use.
                    this._View.CmdSkill.Initialize(false);
                }

                if (this._View.CmdSp.AnimationState == null)
                {
                    this._View.CmdSp.Initialize(false);
                }

                // Runs after every flag step above, so the animations match the final values:
                // usable commands loop "roop" and unusable ones show "off".
                if (this.Model.IsWorkSkill)
                {
                    //cmdSkill
                    this._View.CmdSkill.AnimationState.SetAnimation(0, "roop", true);
                }
                else
                {
                    this._View.CmdSkill.AnimationState.SetAnimation(0, "off", true);
                }

                if (this.Model.IsworkSp)
                {
                    //sp
                    this._View.CmdSp.AnimationState.SetAnimation(0, "roop", true);
                }
                else
                {
                    this._View.CmdSp.AnimationState.SetAnimation(0, "off", true);
                }

                //ボタンの使用の確認
                //ボタン押すたび反応しないようにする
                this._View.CmdBtnSkill0.interactable = this.Model.IsWorkSkill;
                // Attack is never locked here; only skill and special follow the final flags.
                this._View.CmdBtnSpecial.interactable = this.Model.IsworkSp;

                //スキルのターンアイコン
                //行動完了のときはスキルは使えないのでターンが減らない
                if (unitCore.Side == SIDE.ALLY)
                {
                    // For allies the turn icon is visible exactly when the skill button is locked,
                    // with ActiveChargeTurn as its count; a charge of 2 shows the icon with 2. A
                    // berserk unit with charge 0 also gets a visible icon reading 0. Enemies never
                    // show it.
                    this._SkillTurn.SetActive(!this._View.CmdBtnSkill0.interactable);
                    this._SkillTurn.SetTurn(unitCore.ActiveChargeTurn);
                }
                else
                {
                    this._SkillTurn.SetActive(false);
                }

                //スキルの説明の文章設定
                if (unitCore.UnitParameter.Value.fluct.skill_id0 != 0)
                {
                    // The skin is chosen from the first datacoreAry entry only; a skill id of 0
                    // skips this lookup and uses "skill_attack".
                    var data = GlobalData.GetSkillData(unitCore.UnitParameter.Value.fluct.skill_id0);

                    //スキルスプライト
                    string name = string.Empty;

                    if (data != null && data.datacoreAry != null)
                    {
                        // For STATUS skills the checks run in order, so buff_status RECOVERY wins
                        // over any status_sys value. Debuff and abnormal share "skill_2", and
                        // recovery and resuscitation share "skill_3". ATTACK and every other
                        // active type both map to "skill_4".
                        switch (data.datacoreAry[0].active_type)
                        {
                            case ACTIVE_TYPE.ATTACK:
                                //enum SkillSpriteIndex.ATK
                                name = "skill_4";
                                break;
                            case ACTIVE_TYPE.STATUS:
                                if (data.datacoreAry[0].buff_status == BUFF_STATUS.RECOVERY)
                                {
                                    //enum SkillSpriteIndex.HEAL
                                    name = "skill_3";
                                }
                                else if (data.datacoreAry[0].status_sys == STATUS_SYS.BUFF)
                                {
                                    //enum SkillSpriteIndex.BUFF
                                    name = "skill_1";
                                }
                                else if (data.datacoreAry[0].status_sys == STATUS_SYS.DEBUFF)
                                {
                                    //enum SkillSpriteIndex.DEBUF
                                    name = "skill_2";
                                }
                                else if (data.datacoreAry[0].status_sys == STATUS_SYS.ABNORMAL)
                                {
                                    //enum SkillSpriteIndex.ABNORMAL
                                    name = "skill_2";
                                }
                                else if (data.datacoreAry[0].status_sys == STATUS_SYS.RESUSCITATION)
                                {
                                    //enum SkillSpriteIndex.HEAL
                                    name = "skill_3";
                                }
                                else
                                {
                                    //enum SkillSpriteIndex.DMG
                                    name = "skill_attack";
                                }
                                break;

                            default:
                                //enum SkillSpriteIndex.EX
                                name = "skill_4";
                                break;
                        }
                    }
                    // Applies the chosen skin to the skill button's skeleton, which ActiveUnitView
                    // then resets to its setup pose.
                    this._View.SetSpineCmdSkil(name);
                }
                else
                {
                    //enum SkillSpriteIndex.ATK
                    this._View.SetSpineCmdSkil(name: "skill_attack");
                }
            });
        }

        /// <param name="Is"></param>
        public void SetActive(bool Is)
        {
            // While ActiveUnitView.s_instance is set and the menu reports auto mode, calls are
            // ignored, so the panel is neither shown nor hidden and keeps its current state.
            // Otherwise this object and the command parent are toggled together.
            if (ActiveUnitView.s_instance != null)
            {
                if (_View.MenuPresenter.Model.IsAuto.Value)
                {
                    return;
                }
            }

            this.gameObject.SetActive(Is);
            _View.CmdParent.SetActive(Is);
        }

        /// <summary>
        /// 一度だけ呼ばれる
        /// </summary>
        private void Awake()
        {
            // Hides the panel as soon as the object wakes, before Initialize is called.
            SetActive(false);
        }

        /// <summary>
        /// スキルテキストのスプライトの名前
        /// </summary>
        private enum SkillSpriteIndex
        {
            /// <summary>
            /// データなし
            /// </summary>
            NONE,

            /// <summary>
            /// 攻撃
            /// </summary>
            ATK,

            /// <summary>
            /// ダメージ
            /// </summary>
            DMG,

            /// <summary>
            /// 回復
            /// </summary>
            HEAL,

            /// <summary>
            /// バフ
            /// </summary>
            BUFF,

            /// <summary>
            /// デバフ
            /// </summary>
            DEBUF,

            /// <summary>
            /// 状態異常
            /// </summary>
            ABNORMAL,
            
            /// <summary>
            /// 未使用
            /// </summary>
            EX,
        }
    }
}
