/*
 * Runs a unit's special-skill attack as Unity coroutines. SkillAtk stores the attacker, the two
 * target lists and the skill rates in one shared struct, then takes one of three paths: a direct
 * damage path when isSpecial is set, otherwise a melee path or a ranged bullet path chosen by the
 * attacker's range type. The melee and ranged paths drive attacker and target motions and hand
 * SkillDmg to an effect's hit callback. SkillDmg checks each target's shield, starts damage or
 * miss handling, plays sound effects and starts the receive motions, while the special path
 * applies every hit over successive frames through SkillDmgSkipProcess. Each hit's number comes
 * from SkillDmgProcess: buffs, skill rates, weapon matchup, a luck-based critical, then division
 * by the effect's hit count. A sound counter that cycles 0 to 3 and a one-time voice flag sit in
 * fields that every running coroutine reads and updates.
 */
namespace Battle.Script.Process {
    using System.Collections;
    using System.Collections.Generic;
    using Battle.Script.Bullets;
    using Battle.Script.Effects;
    using Battle.Script.GameManager;
    using Battle.Script.Maps;
    using Battle.Script.Skills;
    using Battle.Script.UIs.Numbers;
    using Battle.Script.Units;
    using UnityEngine;
    using NumberSpineManager = Battle.Script.UIs.Numbers.NumberSpineManager;

    /// <summary>
    /// 傷を与える処理
    /// </summary>
    public class ProsSkillAtk : ProsAttackBase {
        /// <summary>
        /// Map source for the effect positions used when a skill hits more than one target, and for
        /// the phase terrain that bullets are created and moved with.
        /// </summary>
        [SerializeField] private MapDataProvider _MapProvider;

        /// <summary>
        /// State of the skill now running, filled by SkillAtk and read live by every coroutine
        /// started from here, not as a per-call snapshot. Because it is a struct field, writing its
        /// members updates the field in place. The lists inside it are the caller's own list
        /// objects.
        /// </summary>
        private SKILL_DMG_CALC  m_SkillDmgCalc;
        private bool            m_IsReceiveMotionEnd;
        private bool            m_AttackProcessEnd;
        /// <summary>
        /// Counts finished DAMAGE motions, one per DmgMotion run. SkillAtk_Short waits on it
        /// between repeated attacks and sets it back to 0 after each wait.
        /// </summary>
        private int             m_ReceiveMotionNum;//受けモーションに偏りが出ないように
        /// <summary>
        /// Set true at the start of every SkillAtk and cleared the first time a voice check passes,
        /// so at most one hit-reaction voice plays per skill.
        /// </summary>
        private bool            m_IsVoice;//ボイスは一回だけ


        public bool AttackProcessEnd {
            get { return this.m_AttackProcessEnd; }
        }

        /// <summary>
        /// 必殺技の回避
        /// </summary>
        /// <param name="core"></param>
        /// <returns></returns>
        private IEnumerator MissProcess(UnitCore core) {
            // Shows a dodge for one shielded target. The MISS pop is started without waiting, the
            // escape motion follows, and once the target reports AnimChange it goes back to attack
            // posture.
            this.StartCoroutine(NumberSpineManager.Instance().CreatePop(NumberSpineManager.TYPE.MISS, core.Pos.Value, 65535));
            var unitParam = this.m_SkillDmgCalc.attack.UnitParameter.Value;
            // The escape motion depends on the attacker's range type, not the target's: LONG picks
            // ESCAPE_1, every other range type picks ESCAPE_0.
            if (unitParam.fix.range_type == RANGE_TYPE.LONG) {
                yield return core.Anim.ChangeAnim(MOTION_STATE.ESCAPE_1, false);
            } else {
                yield return core.Anim.ChangeAnim(MOTION_STATE.ESCAPE_0, false);
            }

            // Polls once per frame until the escape motion reports AnimChange, so the posture
            // change below does not cut the escape short.
            while (true) {
                if (core.Anim.AnimChange) {
                    break;
                }
                yield return null;
            }
            // Started rather than yielded, so MissProcess can end before the target has settled
            // back into posture.
            this.StartCoroutine(core.Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREATK));
        }

        /// <summary>
        /// 必殺技攻撃呼び出し
        /// </summary>
        public void SkillDmg() {
            //攻撃力に対しダメージ
            var skillAct = SkillActivateManager.Instance();
            // Hit callback for the melee and ranged paths, assigned to
            // EffectAnimTiming.m_HitAction. Each target in dmgList is handled first, then each one
            // in dmgOtherList. For every target it either dodges or takes damage, and it plays two
            // sounds. After both lists it starts the receive motions once. It is called again for
            // every hit effect that fires, so a multi-bullet attack runs it several times.
            for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                // A shielded target dodges and its shield is used up here; every other target gets
                // SkillDmgProcess with the main rate.
                if (skillAct.IsShielded(this.m_SkillDmgCalc.dmgList[i])) {
                    this.StartCoroutine(MissProcess(this.m_SkillDmgCalc.dmgList[i]));
                    skillAct.UsedMuteki(this.m_SkillDmgCalc.dmgList[i]);
                } else {
                    this.StartCoroutine(SkillDmgProcess(this.m_SkillDmgCalc.dmgList[i], false));
                }

                // The effect SE uses the counter's current value, and the counter then moves on
                // one place within 0..3. The battle SE below uses the next value, so one target
                // advances the counter by two. Starting from 3: effect SE on 3, battle SE on 0,
                // counter left at 1.
                int seCounter = this.m_SkillDmgCalc.seCounter;
                var unitParam = this.m_SkillDmgCalc.attack.UnitParameter.Value;
                AudioMain.PlaySE_SpecialAtk_Effect(seCounter, unitParam.fix.attackEffect);
                this.m_SkillDmgCalc.seCounter++;
                this.m_SkillDmgCalc.seCounter %= 4;

                // One target in total picks the KO sound variants; two or more pick the ALL
                // variants. The sound family follows the attacker's weapon kind: SENTOKI or
                // BAKUGEKIKI use SKY, TAIKUSENSYA or SENSYA use LAND, SENKAN, HOKYUKAN, KUBO or
                // SENSUIKAN use OCEAN.
                if (this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count == 1) {
                    if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_SKY_KO);
                    } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.TAIKUSENSYA || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSYA) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_LAND_KO);
                    } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENKAN || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.HOKYUKAN || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.KUBO || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSUIKAN) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_OCEAN_KO);
                    } else {
                        // Any weapon kind outside the listed groups falls back to the LAND sound.
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_LAND_KO);
                    }
                    // The counter moves on again after the battle SE, so the next target's sounds
                    // start two places further on.
                    this.m_SkillDmgCalc.seCounter += 1;
                    this.m_SkillDmgCalc.seCounter %= 4;
                } else {
                    if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_SKY_ALL);
                    } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.TAIKUSENSYA || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSYA) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_LAND_ALL);
                    } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENKAN || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.HOKYUKAN || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.KUBO || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSUIKAN) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_OCEAN_ALL);
                    } else {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_LAND_ALL);
                    }
                    this.m_SkillDmgCalc.seCounter += 1;
                    this.m_SkillDmgCalc.seCounter %= 4;
                }
            }

            // Same handling for the second target group. The only difference is isOther = true,
            // which makes SkillDmgProcess add dmg_other_rate instead of dmg_rate.
            for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                if (skillAct.IsShielded(this.m_SkillDmgCalc.dmgOtherList[i])) {
                    this.StartCoroutine(MissProcess(this.m_SkillDmgCalc.dmgOtherList[i]));
                    skillAct.UsedMuteki(this.m_SkillDmgCalc.dmgOtherList[i]);
                } else {
                    this.StartCoroutine(SkillDmgProcess(this.m_SkillDmgCalc.dmgOtherList[i], true));
                }

                int seCounter = this.m_SkillDmgCalc.seCounter;
                var unitParam = this.m_SkillDmgCalc.attack.UnitParameter.Value;
                AudioMain.PlaySE_SpecialAtk_Effect(seCounter, unitParam.fix.attackEffect);
                this.m_SkillDmgCalc.seCounter++;
                this.m_SkillDmgCalc.seCounter %= 4;

                if (this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count == 1) {
                    if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_SKY_KO);
                    } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.TAIKUSENSYA || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSYA) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_LAND_KO);
                    } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENKAN || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.HOKYUKAN || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.KUBO || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSUIKAN) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_OCEAN_KO);
                    } else {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_LAND_KO);
                    }
                    this.m_SkillDmgCalc.seCounter += 1;
                    this.m_SkillDmgCalc.seCounter %= 4;
                } else {
                    if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_SKY_ALL);
                    } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.TAIKUSENSYA || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSYA) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_LAND_ALL);
                    } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENKAN || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.HOKYUKAN || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.KUBO || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSUIKAN) {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_OCEAN_ALL);
                    } else {
                        AudioMain.PlaySE_Battle(this.m_SkillDmgCalc.seCounter, AudioMain.SE_BATTLE.HISATU_LAND_ALL);
                    }
                    this.m_SkillDmgCalc.seCounter += 1;
                    this.m_SkillDmgCalc.seCounter %= 4;
                }
            }
            // Started once after both lists, so every SkillDmg call adds one more DmgMotion per
            // target and raises m_ReceiveMotionNum for each of them.
            this.StartCoroutine(this.ReceiveSkillAtkProcess());
        }

        /// <summary>
        /// 必殺技の攻撃処理
        /// </summary>
        /// <param name="attack"></param>
        /// <param name="dmgList"></param>
        /// <param name="isHit"></param>
        /// <returns></returns>
        public IEnumerator SkillAtk(UnitCore attack, List<UnitCore> dmgList, List<UnitCore> dmgOtherList, bool isHit, ActiveSkillDataCore core , byte atkCount, short lv_atk_rate, bool isSpecial) {

            // スキルゲージ上昇決定処理
            ActiveSkillManager skillManager = ActiveSkillManager.Instance();
            // Entry point for one special-skill use. It resets the damage-gauge list, loads every
            // input into m_SkillDmgCalc, and then yields on one path coroutine. Coroutines started
            // inside that path (effects, damage pops, motions) may still be running after SkillAtk
            // returns. seCounter is not reset here, so the sound rotation carries over from the
            // previous skill.
            skillManager.InitDmgGaugeUpperList();

            // Re-arms the one-time hit voice for this skill.
            this.m_IsVoice = true;
            this.m_SkillDmgCalc.attack = attack;
            // These store references to the caller's lists. SkillAtk_DmgProcess removes shielded
            // units from them, and those removals are visible to the caller.
            this.m_SkillDmgCalc.dmgList = dmgList;
            this.m_SkillDmgCalc.dmg_rate = core.attack_rate;
            this.m_SkillDmgCalc.dmgOtherList = dmgOtherList;
            this.m_SkillDmgCalc.dmg_other_rate = core.attack_other_rate;
            this.m_SkillDmgCalc.atkCount = atkCount;
            this.m_SkillDmgCalc.target_act = core.target_act;
            this.m_SkillDmgCalc.target_other = core.target_other;
            this.m_SkillDmgCalc.isSpecial = isSpecial;
            // Stored once; later code compares against it even after units are removed from the
            // lists.
            this.m_SkillDmgCalc.targetNum = this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count;
            // The special path uses the unit's skill_lv_sp level and the other paths use
            // skill_lv0. SkillDmgProcess multiplies the chosen level by lv_add_rate.
            this.m_SkillDmgCalc.skillLv = isSpecial ? attack.UnitParameter.Value.fluct.skill_lv_sp : attack.UnitParameter.Value.fluct.skill_lv0;
            this.m_SkillDmgCalc.lv_add_rate = lv_atk_rate;

            // isSpecial skips every attacker motion and goes straight to the damage path.
            // Otherwise SHORT range runs the melee sequence and every other range type runs the
            // bullet sequence.
            if (isSpecial) {
                yield return this.SkillAtk_DmgProcess();
            } else {
                if (attack.UnitParameter.Value.fix.range_type == RANGE_TYPE.SHORT) {
                    yield return this.SkillAtk_Short();
                } else {
                    yield return this.SkillAtk_Long();
                }
            }
        }


        /// <summary>
        /// 特殊やられ処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator SkillAtk_DmgProcess() {
            // Damage path for isSpecial skills. All targets take defence posture. After they
            // settle, the skill effect is raised and shields are resolved: shielded units dodge
            // and leave the lists, the rest play DAMAGE. All hits are then applied by
            // SkillDmgSkipProcess without waiting, and every original target is returned to attack
            // posture once the remaining ones report AnimChange.
            for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false));
            }
            for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false));
            }

            // Polls each frame until every target reports AnimChange for the defence posture, so
            // the effect and damage motions start from a settled pose.
            while (true) {
                if (TargetAnimChangeCheck()) {
                    break;
                }
                yield return null;
            }

            // エフェクト発動
            if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.range_type == RANGE_TYPE.SHORT) {
                // Melee attackers get the full attack effect plus the high-power effect. The
                // position comes from GetEffectActivatePos, which uses the stored targetNum.
                GameObject attackEffect = this.GetAttackEffect();
                var timing = attackEffect.GetComponent<BATTLEMAIN.EffectAnimTiming>();
                Vector3 targetPos = this.GetEffectActivatePos(this.m_SkillDmgCalc.targetNum);
                if (this.m_SkillDmgCalc.isSpecial) { this.StartCoroutine(EffectManager.Instance().SetSpecialEffectWait(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.terrain, targetPos, this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count > 1)); }
                this.StartCoroutine(EffectManager.Instance().RaiseEffect(attackEffect, targetPos, string.Empty));
            } else {
                Vector3 targetPos;
                // Ranged attackers only get the high-power effect. Its position is the single
                // target's position when there is one target in total. Otherwise
                // GetSkillEffectPosition is called with index 1 for FORWORD, 3 for REARGAURD and 2
                // for every other activation.
                if (this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count == 1) {
                    targetPos = this.m_SkillDmgCalc.dmgList[0].Pos.Value;
                } else if (this.m_SkillDmgCalc.target_act == TARGET_ACTIVATION.FORWORD) {
                    targetPos = this._MapProvider.GetSkillEffectPosition(this.m_SkillDmgCalc.attack.Side, 1);
                } else if (this.m_SkillDmgCalc.target_act == TARGET_ACTIVATION.REARGAURD) {
                    targetPos = this._MapProvider.GetSkillEffectPosition(this.m_SkillDmgCalc.attack.Side, 3);
                } else {
                    targetPos = this._MapProvider.GetSkillEffectPosition(this.m_SkillDmgCalc.attack.Side, 2);
                }
                this.StartCoroutine(EffectManager.Instance().SetSpecialEffectWait(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.terrain, targetPos, this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count > 1));

            }
            // A copy of all targets taken before shielded units are removed, so dodging units are
            // also returned to attack posture at the end.
            List<UnitCore> restoreList = new List<UnitCore>();
            restoreList.AddRange(this.m_SkillDmgCalc.dmgList);
            // Walks backwards so RemoveAt does not move an unvisited unit onto an index the loop
            // has already passed. With three units where index 1 is shielded, index 2 is handled
            // first and removing index 1 leaves index 0 unaffected.
            for (var i = this.m_SkillDmgCalc.dmgList.Count - 1; i >= 0; i--) {
                if (SkillActivateManager.Instance().IsShielded(this.m_SkillDmgCalc.dmgList[i])) {
                    SkillActivateManager.Instance().UsedMuteki(this.m_SkillDmgCalc.dmgList[i]);
                    if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.range_type == RANGE_TYPE.LONG) {
                        this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.ESCAPE_1, false));
                    } else {
                        this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.ESCAPE_0, false));
                    }

                    // From here on, the damage, the voice and the final wait see only units that
                    // were not shielded.
                    this.m_SkillDmgCalc.dmgList.RemoveAt(i);
                } else {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.DAMAGE, false));
                }
            }
            restoreList.AddRange(this.m_SkillDmgCalc.dmgOtherList);
            for (var i = this.m_SkillDmgCalc.dmgOtherList.Count - 1; i >= 0; i--) {
                if (SkillActivateManager.Instance().IsShielded(this.m_SkillDmgCalc.dmgOtherList[i])) {
                    SkillActivateManager.Instance().UsedMuteki(this.m_SkillDmgCalc.dmgOtherList[i]);
                    if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.range_type == RANGE_TYPE.LONG) {
                        this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.ESCAPE_1, false));
                    } else {
                        this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.ESCAPE_0, false));
                    }

                    this.m_SkillDmgCalc.dmgOtherList.RemoveAt(i);
                } else {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.DAMAGE, false));
                }
            }


            // The count check covers the case where every unit in dmgList dodged. The voice
            // belongs to the first remaining unit, and only when its Anim is not IsHeiki.
            if (this.m_SkillDmgCalc.dmgList.Count > 0) {
                if (this.m_SkillDmgCalc.dmgList[0].Anim.IsHeiki == false) {
                    if (this.m_IsVoice == true) {
                        var userData = GlobalData.GetUserData();
                        // The voice plays only when tutorial_step is 0, but the flag is cleared
                        // either way, so no later check in this skill plays it.
                        if (userData.tutorial_step == 0) {
                            AudioMain.PlayVoice((AudioManager.VOICE_TYPE)5, (int)this.m_SkillDmgCalc.dmgList[0].UnitParameter.Value.fix.card_id);
                        }
                        this.m_IsVoice = false;
                    }
                }
            }

            //ダメージを与える処理
            this.StartCoroutine(SkillDmgSkipProcess());

            // SkillDmgSkipProcess runs alongside this wait. The wait only covers the DAMAGE or
            // escape motion changes of the units still in the lists.
            while (true) {
                if (TargetAnimChangeCheck()) {
                    break;
                }
                yield return null;
            }

            // Uses restoreList so units that dodged also return to attack posture.
            for (var i = 0; i < restoreList.Count; i++) {
                this.StartCoroutine(restoreList[i].Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREATK));
            }
        }

        /// <summary>
        /// 近距離処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator SkillAtk_Short() {
            // Melee sequence. The attacker charges, moves forward (next to the single target, or
            // to a skill position when there are several), then repeats the attack atkCount times.
            // Each pass puts targets in defence posture, raises the hit effect whose callback is
            // SkillDmg, plays ATTACK, then drives the targets through DAMAGE. Targets return to
            // attack posture at the end.
            yield return this.m_SkillDmgCalc.attack.Anim.ChangeAnim(MOTION_STATE.CHARGE_ATK, false);


            //前進処理
            yield return this.m_SkillDmgCalc.attack.Anim.ChangeAnim(MOTION_STATE.MOVE_ATK, false);
            // Only one target in total moves the attacker next to dmgList[0]; any other count uses
            // MoveSpecialBefore.
            if (this.m_SkillDmgCalc.targetNum == 1) {
                yield return UnitProcessFacade.Instance().MoveHexBefore(this.m_SkillDmgCalc.attack, this.m_SkillDmgCalc.dmgList[0]);
            } else {
                yield return UnitProcessFacade.Instance().MoveSpecialBefore(this.m_SkillDmgCalc.attack);
            }

            //特殊攻撃回数
            for (var num = 0; num < this.m_SkillDmgCalc.atkCount; num++) {
                // From the second pass on, waits until the DmgMotion coroutines of the previous
                // pass have finished. The test uses less-than, so extra increments from repeated
                // SkillDmg calls do not stall it. Example: targetNum 3 means waiting for at least
                // three finished DAMAGE motions.
                if (num > 0) {
                    while (this.m_ReceiveMotionNum < this.m_SkillDmgCalc.targetNum) {
                        yield return null;
                    }
                    // Reset so the next pass counts only its own DAMAGE motions.
                    this.m_ReceiveMotionNum = 0;
                }
                for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false));
                }
                for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false));
                }
                var effectObject = this.GetAttackEffect();
                var timing = effectObject.GetComponent<BATTLEMAIN.EffectAnimTiming>();
                // Damage, sounds and receive motions start when this effect reaches its hit
                // timing, not when the attacker's ATTACK motion is entered.
                timing.m_HitAction = this.SkillDmg;
                Vector3 effectPos = this.GetEffectActivatePos(this.m_SkillDmgCalc.targetNum);
                if (this.m_SkillDmgCalc.isSpecial) { this.StartCoroutine(EffectManager.Instance().SetSpecialEffectWait(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.terrain, effectPos, this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count > 1)); }
                this.StartCoroutine(EffectManager.Instance().RaiseEffect(effectObject, effectPos, string.Empty));
                // From the second pass on, the attacker goes back to attack posture before
                // swinging again, so ATTACK replays from that pose.
                if (num > 0) {
                    yield return this.m_SkillDmgCalc.attack.Anim.ChangeAnim(MOTION_STATE.POSTUREATK, false);
                }
                // Yielded, so the target motions below begin only after the attacker's ATTACK
                // change has run.
                yield return this.m_SkillDmgCalc.attack.Anim.ChangeAnim(MOTION_STATE.ATTACK, false);
                for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false));
                }
                for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false));
                }


                // Waits for the defence posture to take on every target before switching them to
                // DAMAGE.
                while (true) {
                    if (TargetAnimChangeCheck()) {
                        break;
                    }
                    yield return null;
                }


                // Visual DAMAGE motion for this pass. The receive motions counted by
                // m_ReceiveMotionNum come separately from SkillDmg.
                for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.DAMAGE, false));
                }
                for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.DAMAGE, false));
                }
                // Waits until every target reports AnimChange for DAMAGE before the voice check
                // and the next pass.
                while (true) {
                    if (TargetAnimChangeCheck()) {
                        break;
                    }
                    yield return null;
                }
                // Only the first unit of dmgList can trigger the voice, and only while m_IsVoice
                // is still set.
                if (this.m_SkillDmgCalc.dmgList[0].Anim.IsHeiki == false) {
                    if (this.m_IsVoice == true) {
                        AudioMain.PlayVoice((AudioManager.VOICE_TYPE)5, (int)this.m_SkillDmgCalc.dmgList[0].UnitParameter.Value.fix.card_id);
                        this.m_IsVoice = false;
                    }
                }

            }

            //後退処理
            for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                // Started without waiting, so SkillAtk_Short ends while targets are still changing
                // posture.
                this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREATK));
            }
            for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREATK));
            }
        }

        /// <summary>
        /// 長距離処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator SkillAtk_Long() {
            // Ranged sequence. The attacker turns toward the effect position and charges, then
            // fires atkCount volleys. Each volley sets defence posture, plays ATTACK, waits for
            // the model's fire timing, fires the bullets, and then waits through the targets'
            // damage reaction. After one more frame all targets return to attack posture.
            Vector3 targetPos = this.GetEffectActivatePos(this.m_SkillDmgCalc.targetNum);
            // The facing point is the same position the bullets are later aimed at: the single
            // target, or the map skill position for several targets.
            this.m_SkillDmgCalc.attack.SetTargetRot(targetPos);

            yield return this.m_SkillDmgCalc.attack.Anim.ChangeAnim(MOTION_STATE.CHARGE_ATK, false);
            //特殊攻撃回数
            for (var num = 0; num < this.m_SkillDmgCalc.atkCount; num++) {

                // Uses the wait variant of the posture change, as in the final restore, unlike the
                // melee path's ChangeAnim.
                for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREDEF));
                }
                for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                    this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREDEF));
                }

                yield return this.m_SkillDmgCalc.attack.Anim.ChangeAnim(MOTION_STATE.ATTACK, false);
                // Bullets must leave at the model's firing moment, so emission waits for
                // AttackLongTimingWait after ATTACK starts.
                yield return this.m_SkillDmgCalc.attack.Model.AttackLongTimingWait();

                //エフェクト生成
                yield return SkillEmitBullet(BulletManager.Instance().BulletInterval(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect));

                //受けモーションに変わるまで待機
                yield return WaitDmgMotion();
                this.m_IsReceiveMotionEnd = false;
            }
            // Gives one frame between the last volley's reaction and the posture restore.
            yield return null;
            for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREATK));
            }
            for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnimWaitOn(MOTION_STATE.POSTUREATK));
            }
        }

        /// <summary>
        /// ターゲットのモーションか変わるまで待つ
        /// </summary>
        /// <returns></returns>
        private bool TargetAnimChangeCheck() {
            // Single poll that returns true when every unit in both lists reports AnimChange;
            // callers repeat it once per frame. With both lists empty the count 0 equals the total
            // 0, so it returns true at once.
            while (true) {
                int moveCount = 0;
                for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                    if (this.m_SkillDmgCalc.dmgList[i].Anim.AnimChange == true) {
                        moveCount++;
                    }
                }
                for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                    if (this.m_SkillDmgCalc.dmgOtherList[i].Anim.AnimChange == true) {
                        moveCount++;
                    }
                }
                // Compares against the current list sizes, so after SkillAtk_DmgProcess removes
                // shielded units only the units left are awaited.
                if (this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count == moveCount) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 受けモーションに変わるまで待つ
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitDmgMotion() {

            // Waits through one volley's reaction on the ranged path. Targets are set to defence
            // posture and awaited, then switched to DAMAGE with the one-time voice check, and
            // awaited again. It finishes only when every unit is in DAMAGE and its animation has
            // ended.
            for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false));
            }
            for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREDEF, false));
            }

            while (true) {
                if (TargetAnimChangeCheck()) {
                    break;
                }
                yield return null;
            }

            for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                this.StartCoroutine(this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.DAMAGE, false));
            }
            for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                this.StartCoroutine(this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.DAMAGE, false));
            }

            // Same voice rule as the special path: the first unit of dmgList must not be IsHeiki,
            // the voice plays only at tutorial_step 0, and the flag is cleared either way.
            if (this.m_SkillDmgCalc.dmgList[0].Anim.IsHeiki == false) {
                if (this.m_IsVoice == true) {
                    var userData = GlobalData.GetUserData();
                    if (userData.tutorial_step == 0) {
                        AudioMain.PlayVoice((AudioManager.VOICE_TYPE)5, (int)this.m_SkillDmgCalc.dmgList[0].UnitParameter.Value.fix.card_id);
                    }
                    this.m_IsVoice = false;
                }
            }

            while (true) {
                if (TargetAnimChangeCheck()) {
                    break;
                }
                yield return null;
            }


            // AnimChange alone is not enough here: each unit must be in DAMAGE and at its
            // animation end, counted separately per list. With two main and one other target, both
            // counts must reach 2 and 1 in the same frame.
            while (true) {
                int dmglistCount = 0;
                int dmgOtherCount = 0;
                for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                    if (this.m_SkillDmgCalc.dmgList[i].Anim.IsState(MOTION_STATE.DAMAGE) && this.m_SkillDmgCalc.dmgList[i].Anim.IsAnimEnd) {
                        dmglistCount++;
                    }
                }
                for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                    if (this.m_SkillDmgCalc.dmgOtherList[i].Anim.IsState(MOTION_STATE.DAMAGE) && this.m_SkillDmgCalc.dmgOtherList[i].Anim.IsAnimEnd) {
                        dmgOtherCount++;
                    }
                }
                if (dmglistCount == this.m_SkillDmgCalc.dmgList.Count && dmgOtherCount == this.m_SkillDmgCalc.dmgOtherList.Count) {
                    break;
                }

                yield return null;
            }

        }

        /// <summary>
        /// 必殺技のビット
        /// </summary>
        /// <param name="interval"></param>
        private IEnumerator SkillEmitBullet(float interval) {
            // Fires one ranged volley. It prepares one hidden hit effect per bullet, fixes the aim
            // point, spawns the bullets one interval apart, and then polls each frame. Every
            // bullet that reports HIT takes one prepared effect, wires SkillDmg as that effect's
            // hit callback and raises it at the aim point. It returns only once every bullet has
            // reported HIT.
            int bulletCount = EffectManager.Instance().GetAtkCount(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
            Queue<GameObject> dmgEffect = new Queue<GameObject>();
            // Builds exactly bulletCount effects, special or normal by isSpecial, and keeps them
            // inactive. The queue therefore has one effect for each bullet that can hit, and each
            // HIT removes one.
            if (this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count == 1) {
                for (var i = 0; i < bulletCount; i++) {
                    GameObject dmg;
                    if (this.m_SkillDmgCalc.isSpecial) {
                        dmg = EffectManager.Instance().GetSpecialDmgEffect(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
                    } else {
                        dmg = EffectManager.Instance().GetDmgEffect(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
                    }

                    dmg.SetActive(false);
                    dmgEffect.Enqueue(dmg);
                }
            } else {
                for (var i = 0; i < bulletCount; i++) {
                    GameObject dmg;
                    if (this.m_SkillDmgCalc.isSpecial) {
                        dmg = EffectManager.Instance().GetSpecialDmgEffect(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
                    } else {
                        dmg = EffectManager.Instance().GetDmgEffect(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
                    }

                    dmg.SetActive(false);
                    dmgEffect.Enqueue(dmg);
                }
            }

            //ターゲットの位置を保存
            Vector3 targetPos;
            // The aim point is fixed once for the whole volley. It is the single target's position
            // when there is one target in total; otherwise it is the map skill position chosen by
            // target_act (1 FORWORD, 3 REARGAURD, 2 otherwise).
            if (this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count == 1) {
                targetPos = this.m_SkillDmgCalc.dmgList[0].Pos.Value;
            } else if (this.m_SkillDmgCalc.target_act == TARGET_ACTIVATION.FORWORD) {
                targetPos = this._MapProvider.GetSkillEffectPosition(this.m_SkillDmgCalc.attack.Side, 1);
            } else if (this.m_SkillDmgCalc.target_act == TARGET_ACTIVATION.REARGAURD) {
                targetPos = this._MapProvider.GetSkillEffectPosition(this.m_SkillDmgCalc.attack.Side, 3);
            } else {
                targetPos = this._MapProvider.GetSkillEffectPosition(this.m_SkillDmgCalc.attack.Side, 2);
            }
            //大威力エフェクト
            if (this.m_SkillDmgCalc.isSpecial) { this.StartCoroutine(EffectManager.Instance().SetSpecialEffectWait(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.terrain, targetPos, this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count > 1)); }
            List<BulletMoving> bulletList = new List<BulletMoving>();

            // Each bullet plays its hit SE at spawn with the current counter, then moves the
            // counter one place within 0..3.
            for (var i = 0; i < bulletCount; i++) {
                //SEは弾が生成されたタイミングで１回だけ鳴る
                int counter = this.m_SkillDmgCalc.seCounter;
                AudioMain.PlaySE_Hit_Effect(counter, this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
                this.m_SkillDmgCalc.seCounter++;
                this.m_SkillDmgCalc.seCounter %= 4;

                //弾生成
				BulletMoving bullet = BulletManager.Instance().GetInstanceBullet(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attack, this._MapProvider.GetPhaseTerrain());
                bulletList.Add(bullet);

				// Each bullet flies from the attacker model's AttackObj position to the shared aim
				// point, on the map's current phase terrain.
				StartCoroutine(bullet.MoveUpdate(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attack, targetPos, this.m_SkillDmgCalc.attack.Model.AttackObj.transform.position , this._MapProvider.GetPhaseTerrain(), false));

                // No wait after the last bullet. Three bullets with a 0.2 s interval give two
                // waits, 0.4 s from first to last spawn.
                if ((i + 1) != bulletCount) {
                    yield return new WaitForSeconds(interval);
                }
            }

            // Walks backwards so RemoveAt does not skip a bullet that reports HIT in the same
            // frame.
            while (bulletList.Count != 0) {
                for (int i = bulletList.Count - 1; i >= 0; i--) {
                    if (bulletList[i].HitFlow == HITUP_TOFLOW.HIT) {
                        bulletList.RemoveAt(i);
                        // Hits are matched to effects in queue order, not per bullet; any effect
                        // fits because all were built for the same attack effect type.
                        GameObject dmg = dmgEffect.Dequeue();
                        dmg.SetActive(true);
                        var timing = dmg.GetComponent<BATTLEMAIN.EffectAnimTiming>();
                        timing.m_HitAction = this.SkillDmg;
                        // Points the hit effect along the line from the attacker to the aim point.
                        dmg.transform.forward = (targetPos - this.m_SkillDmgCalc.attack.Pos.Value).normalized;
                        this.StartCoroutine(EffectManager.Instance().RaiseEffect(dmg, targetPos, string.Empty));
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// 必殺技のやられ処理
        /// </summary>
        /// <returns></returns>
        public IEnumerator ReceiveSkillAtkProcess() {
            // Starts a DmgMotion coroutine for every target and then runs the one-time voice
            // check. Nothing here is awaited, so the coroutine returns after the starts.
            bool hit = true;
            if (hit == false) {
                if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.range_type == RANGE_TYPE.LONG) {
                    for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                        yield return this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.ESCAPE_1, false);
                    }
                    for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                        yield return this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.ESCAPE_1, false);
                    }
                } else {
                    for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                        yield return this.m_SkillDmgCalc.dmgList[i].Anim.ChangeAnim(MOTION_STATE.ESCAPE_0, false);
                    }
                    for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                        yield return this.m_SkillDmgCalc.dmgOtherList[i].Anim.ChangeAnim(MOTION_STATE.ESCAPE_0, false);
                    }
                }
            } else {
                // Each DmgMotion runs in parallel and raises m_ReceiveMotionNum when its DAMAGE
                // wait ends. SkillAtk_Short relies on that count between passes.
                for (int i = 0; i < this.m_SkillDmgCalc.dmgList.Count; i++) {
                    this.StartCoroutine(this.DmgMotion(this.m_SkillDmgCalc.dmgList[i]));
                }
                for (int i = 0; i < this.m_SkillDmgCalc.dmgOtherList.Count; i++) {
                    this.StartCoroutine(this.DmgMotion(this.m_SkillDmgCalc.dmgOtherList[i]));
                }
                // Reads dmgList[0] directly, without the count check used in SkillAtk_DmgProcess.
                // Same voice and tutorial rule as elsewhere.
                if (this.m_SkillDmgCalc.dmgList[0].Anim.IsHeiki == false) {
                    if (this.m_IsVoice == true) {
                        var userData = GlobalData.GetUserData();
                        if (userData.tutorial_step == 0) {
                            AudioMain.PlayVoice((AudioManager.VOICE_TYPE)5, (int)this.m_SkillDmgCalc.dmgList[0].UnitParameter.Value.fix.card_id);
                        }
                        this.m_IsVoice = false;
                    }
                }
            }
        }

        /// <summary>
        /// やられモーション
        /// </summary>
        /// <param name="core">やられ相手</param>
        /// <returns></returns>
        private IEnumerator DmgMotion(UnitCore core) {
            // Raises the shared counter only after the DAMAGE change-and-wait completes, so the
            // count reflects finished receive motions.
            yield return core.Anim.ChangeAnimWait(MOTION_STATE.DAMAGE);
            this.m_ReceiveMotionNum++;
        }

        /// <summary>
        /// Picks the attack effect object. isSpecial chooses between the special and normal
        /// getters. An enemy-side attacker whose attackEffect is KEN, KAMA, KEN_KAITEN or RYOTEKEN
        /// gets the _e variant of that getter; every other case gets the plain one.
        /// </summary>
        private GameObject GetAttackEffect() {
            GameObject attackEffect = null;
            if (this.m_SkillDmgCalc.isSpecial) {
                // Every alternative repeats the enemy-side test, so the _e variant needs SIDE.ENEM
                // together with one of the four listed effect types.
                if (this.m_SkillDmgCalc.attack.Side == SIDE.ENEM && (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect == Effects.ATTACK_EFFECT_TYPE.KEN ||
                    this.m_SkillDmgCalc.attack.Side == SIDE.ENEM && this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect == Effects.ATTACK_EFFECT_TYPE.KAMA ||
                    this.m_SkillDmgCalc.attack.Side == SIDE.ENEM && this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect == Effects.ATTACK_EFFECT_TYPE.KEN_KAITEN ||
                    this.m_SkillDmgCalc.attack.Side == SIDE.ENEM && this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect == Effects.ATTACK_EFFECT_TYPE.RYOTEKEN)) {
                    attackEffect = EffectManager.Instance().GetSpecialDmgEffect_e(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
                } else {
                    attackEffect = EffectManager.Instance().GetSpecialDmgEffect(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
                }
            } else {
                if (this.m_SkillDmgCalc.attack.Side == SIDE.ENEM && (
                this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect == Effects.ATTACK_EFFECT_TYPE.KEN ||
                this.m_SkillDmgCalc.attack.Side == SIDE.ENEM && this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect == Effects.ATTACK_EFFECT_TYPE.KAMA ||
                this.m_SkillDmgCalc.attack.Side == SIDE.ENEM && this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect == Effects.ATTACK_EFFECT_TYPE.KEN_KAITEN ||
                this.m_SkillDmgCalc.attack.Side == SIDE.ENEM && this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect == Effects.ATTACK_EFFECT_TYPE.RYOTEKEN)) {
                    attackEffect = EffectManager.Instance().GetDmgEffect_e(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
                } else {
                    attackEffect = EffectManager.Instance().GetDmgEffect(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
                }
            }
            return attackEffect;
        }

        /// <summary>
        /// Effect anchor: with targetNum 1 it is dmgList[0]'s position. Otherwise the attacker's
        /// side and target_act pick a map position: index 1 for FORWORD, 3 for REARGAURD, 2 for any
        /// other activation.
        /// </summary>
        private Vector3 GetEffectActivatePos(int targetNum) {
            Vector3 effectPos;
            if (targetNum == 1) {
                effectPos = this.m_SkillDmgCalc.dmgList[0].Pos.Value;
            } else if (this.m_SkillDmgCalc.target_act == TARGET_ACTIVATION.FORWORD) {
                effectPos = this._MapProvider.GetSkillEffectPosition(this.m_SkillDmgCalc.attack.Side, 1);
            } else if (this.m_SkillDmgCalc.target_act == TARGET_ACTIVATION.REARGAURD) {
                effectPos = this._MapProvider.GetSkillEffectPosition(this.m_SkillDmgCalc.attack.Side, 3);
            } else {
                effectPos = this._MapProvider.GetSkillEffectPosition(this.m_SkillDmgCalc.attack.Side, 2);
            }
            return effectPos;
        }

        /// <summary>
        /// スキルダメージ処理
        /// </summary>
        /// <param name="receive"></param>
        /// <param name="isOther"></param>
        /// <returns></returns>
        public IEnumerator SkillDmgProcess(UnitCore receive, bool isOther) {
            // ダメージ計算式仕様
            // ダメージ = 攻撃力 - 防御力 
            // 攻撃力 =  パラ値 + バフ１ + バフ２　＋　アビリティ
            // => 攻撃力 =  パラ値 + ステータスバフ(攻撃,攻防)　＋　他バフ１　＋　他バフ２　＋　クリティカルバフ　＋　アビリティ

            SkillActivateManager skillAct = SkillActivateManager.Instance();

            // Works out and applies one hit on one target, then shows its number. Percent bonuses
            // are summed and scaled by 0.01 for attack and for defence. NormalDmg turns them into
            // a base value, which then goes through the weapon matchup, a possible critical, the
            // exercises factor and division by the effect's hit count. The shield is checked again
            // at apply time: a shielded target uses up its shield and shows MISS; otherwise damage
            // is applied at once and the number pops one second later.
            UnitCore attack = this.m_SkillDmgCalc.attack;
            float atkBuff = skillAct.GetTotalCurrent(attack, BUFF_STATUS.ATK);
            float atk_defBuff = skillAct.GetTotalCurrent(attack, BUFF_STATUS.ATK_DEF);
            // ATK_DEF buffs count toward attack here and toward defence below.
            atkBuff += atk_defBuff;


            // Targets of the second group use the skill's other rate; the main group uses the main
            // rate.
            if (isOther == true) {
                atkBuff += this.m_SkillDmgCalc.dmg_other_rate;
            } else {
                atkBuff += this.m_SkillDmgCalc.dmg_rate;
            }

            // Skill level bonus: lv_add_rate times the chosen skill level, in the same percent
            // units as the buffs.
            atkBuff += this.m_SkillDmgCalc.lv_add_rate * this.m_SkillDmgCalc.skillLv;

            // The percent sum becomes a fraction. Example: ATK 10, ATK_DEF 5, dmg_rate 50 and
            // lv_add_rate 5 at skillLv 3 give 80, then 0.8; an attack stat of 200 becomes 360.
            atkBuff *= 0.01f;

            float atk = attack.UnitParameter.Value.fluct.attack;
            atk += atk * atkBuff;


            // Defence uses the receiver's DEF and ATK_DEF buffs, in the same percent form.
            // Example: 20 + 5 = 25 gives 0.25, so a defence stat of 100 becomes 125.
            float defBuff = skillAct.GetTotalCurrent(receive, BUFF_STATUS.DEF);
            defBuff += skillAct.GetTotalCurrent(receive, BUFF_STATUS.ATK_DEF);
            if (skillAct.Effects.IsAbnormal(receive, ABNORMAL_STATE.PARALYSIS) &&
                skillAct.IsAbilityTriggered(receive, ABILITY.PARALYSIS_DEFENSELESS)) {
                // A paralysed receiver with PARALYSIS_DEFENSELESS triggered loses 0.01 times that
                // ability's total from its defence sum, before the sum is scaled by 0.01.
                defBuff -= 0.01f * skillAct.GetTotalCurrent(receive, ABILITY.PARALYSIS_DEFENSELESS);
            }
            defBuff *= 0.01f;

            // Attack is clamped to at least 1 before NormalDmg, for example when negative buffs
            // take it to zero or below.
            if (atk < 1) {
                atk = 1;
            }

            float def = receive.UnitParameter.Value.fluct.defence;
            def += def * defBuff;

            ushort dmg = this.NormalDmg(atk, def);
            //最低ダメージ
            if (dmg < 1) {
                // Minimum of 1 before the weapon matchup factor is applied.
                dmg = 1;
            }

            //属性相性
            float cor = GetWeaponsComp(attack.UnitParameter.Value.fix.kind, receive.UnitParameter.Value.fix.kind);
            // Matchup factor from the attacker's and receiver's weapon kinds; the product is
            // truncated to a whole number.
            dmg = (ushort)(dmg * cor);

            //クリティカル
            bool cri = false;
			// Critical roll: the attacker's luck plus its LUCK buff must beat RandVal(100) + 1.
			// Example: luck 30 with no buff succeeds whenever RandVal(100) + 1 is at most 29.
			if (attack.UnitParameter.Value.fluct.luck + skillAct.GetTotalCurrent(attack, BUFF_STATUS.LUCK) > (RandManager.RandVal(100) + 1)) {
                float critical = skillAct.GetTotalCurrent(attack, BUFF_STATUS.CRITICAL) * 0.01f;
                float lucky = 1.0f;
                // Multiplier = 1 + 0.01 × critical stat + 0.01 × CRITICAL buff. Example: critical
                // 50 and buff 20 give 1.7, so 258 becomes 438.
                lucky += 0.01f * attack.UnitParameter.Value.fluct.critical + critical;
                dmg = (ushort)(lucky * dmg);
                cri = true;
            }
            if (GlobalData.m_PreBattleData.is_exercises) {
                // Applied only when the pre-battle data marks an exercises battle.
                dmg *= UnitTurnManager.Instance().TurnCalc();
            }

            //特殊攻撃根性回数で割る
            var atkCount = EffectManager.Instance().GetSpecialAtkCount(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
            // One skill use lands as several hits of the effect's special hit count, so each hit
            // carries a share. Example: 438 split over 3 hits is 146 each by integer division. A
            // share that rounds to 0 is raised to 1.
            dmg = (ushort)(dmg / atkCount);
            if (dmg < 1) {
                dmg = 1;
            }

            NumberSpineManager numMgr = NumberSpineManager.Instance();
            // Checked again when the hit lands, so a shield gained after the attack started still
            // blocks the hit and is used up.
            if (skillAct.IsShielded(receive)) {
                skillAct.UsedMuteki(receive);
                this.StartCoroutine(numMgr.CreatePop(NumberSpineManager.TYPE.MISS, receive.Pos.Value, 65535));
            } else {
                // The damage is applied before the one-second wait; only the number pop is
                // delayed, as CRITICAL or HIT.
                receive.Damage(dmg);
                yield return new WaitForSeconds(1.0f);
                if (cri) {
                    yield return numMgr.CreatePop(NumberSpineManager.TYPE.CRITICAL, receive.Pos.Value, dmg);
                } else {
                    yield return numMgr.CreatePop(NumberSpineManager.TYPE.HIT, receive.Pos.Value, dmg);
                }
            }
        }


        /// <summary>
        /// スキル攻撃にともなう音再生
        /// </summary>
        private void SKillAtkSoundOn() {
            // Plays one target's sounds for the skip path, in the same pattern as SkillDmg. The
            // effect SE is played on the current counter value and the KO or ALL battle SE on the
            // next one, leaving the counter two places further on within 0..3.
            var seCounter = this.m_SkillDmgCalc.seCounter;
            AudioMain.PlaySE_SpecialAtk_Effect(seCounter, this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
            this.m_SkillDmgCalc.seCounter++;

            this.m_SkillDmgCalc.seCounter %= 4;
            if (this.m_SkillDmgCalc.dmgList.Count + this.m_SkillDmgCalc.dmgOtherList.Count == 1) {
                if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI) {
                    AudioMain.PlaySE_Battle((this.m_SkillDmgCalc.seCounter), AudioMain.SE_BATTLE.HISATU_SKY_KO);
                } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.TAIKUSENSYA || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSYA) {
                    AudioMain.PlaySE_Battle((this.m_SkillDmgCalc.seCounter), AudioMain.SE_BATTLE.HISATU_LAND_KO);
                } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENKAN ||
                           this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.HOKYUKAN ||
                           this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.KUBO ||
                           this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSUIKAN) {
                    AudioMain.PlaySE_Battle((this.m_SkillDmgCalc.seCounter), AudioMain.SE_BATTLE.HISATU_OCEAN_KO);
                }
                this.m_SkillDmgCalc.seCounter += 1;
                this.m_SkillDmgCalc.seCounter %= 4;
            } else {
                if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI) {
                    AudioMain.PlaySE_Battle((this.m_SkillDmgCalc.seCounter), AudioMain.SE_BATTLE.HISATU_SKY_ALL);
                } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.TAIKUSENSYA || this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSYA) {
                    AudioMain.PlaySE_Battle((this.m_SkillDmgCalc.seCounter), AudioMain.SE_BATTLE.HISATU_LAND_ALL);
                } else if (this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENKAN ||
                           this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.HOKYUKAN ||
                           this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.KUBO ||
                           this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.kind == WEAPON_KIND.SENSUIKAN) {
                    AudioMain.PlaySE_Battle((this.m_SkillDmgCalc.seCounter), AudioMain.SE_BATTLE.HISATU_OCEAN_ALL);
                }
                this.m_SkillDmgCalc.seCounter += 1;
                this.m_SkillDmgCalc.seCounter %= 4;
            }
        }

        /// <summary>
        /// スキルダメージのSkip専用処理
        /// </summary>
        /// <returns></returns>
        public IEnumerator SkillDmgSkipProcess() {
            // Applies all hits without waiting for effects or motions. It runs
            // m_SkillDmgCalc.atkCount × (effect hit count) passes, one per frame, and each pass
            // starts SkillDmgProcess and plays sounds for every target. Example: atkCount 2 and an
            // effect hit count of 3 give six passes per target, each carrying a third of a full
            // hit.
            var atkCount = EffectManager.Instance().GetSpecialAtkCount(this.m_SkillDmgCalc.attack.UnitParameter.Value.fix.attackEffect);
            // Turned on for the whole burst and off after the last pass.
            NumberSpineManager.Instance().SetUseWait(true);
            for (var i = 0; i < this.m_SkillDmgCalc.atkCount; i++) {
                for (var j = 0; j < atkCount; j++) {
                    for (int k = 0; k < this.m_SkillDmgCalc.dmgList.Count; k++) {
                        this.StartCoroutine(this.SkillDmgProcess(this.m_SkillDmgCalc.dmgList[k], false));
                        this.SKillAtkSoundOn();
                    }
                    for (int k = 0; k < this.m_SkillDmgCalc.dmgOtherList.Count; k++) {
                        this.StartCoroutine(this.SkillDmgProcess(this.m_SkillDmgCalc.dmgOtherList[k], true));
                        this.SKillAtkSoundOn();
                    }
                    // One frame between passes spreads the six example hits over six frames
                    // instead of one.
                    yield return null;
                }
            }
            NumberSpineManager.Instance().SetUseWait(false);
        }


        /// <summary>
        /// 必殺攻撃ダメージ
        /// </summary>
        /// <param name="atk"></param>
        /// <param name="def"></param>
        /// <returns></returns>
        private ushort NormalDmg(float atk, float def) {
            // Base damage = atk/2 − def/4 + (atk/5 + 1) × (1 + rand), where rand is RandVal(1, 10)
            // scaled by 0.1. Results under 1 become 1.
            float damage = 0.0f;
            // Random bonus scale drawn once per call.
            float rand = RandManager.RandVal(1, 10) * 0.1f;
            float vairable = (atk / 5) + 1;
            // Example: atk 360, def 125, rand 0.5 gives 180 − 31.25 + 73 × 1.5 = 258.25.
            damage = (atk / 2) - (def / 4) + (vairable * (1 + rand));
            if (damage < 1.0f) {
                damage = 1.0f;
            }
            // The cast drops the fraction, so 258.25 returns 258.
            return (ushort)damage;
        }

        /// <summary>
        /// Per-skill data shared by all the coroutines above; SkillAtk overwrites it at the start
        /// of each use.
        /// </summary>
        private struct SKILL_DMG_CALC {
            /// <summary>
            /// How many passes the melee and ranged loops make, and how many outer rounds
            /// SkillDmgSkipProcess makes.
            /// </summary>
            public byte atkCount;
            public UnitCore attack;//攻撃者
            public List<UnitCore> dmgList; //攻撃される相手
            /// <summary>
            /// Percent added to the attack bonus for targets in dmgList; dmg_other_rate does the
            /// same for dmgOtherList.
            /// </summary>
            public float dmg_rate;
            public List<UnitCore> dmgOtherList; //攻撃される相手(別)
            public float dmg_other_rate;
            public List<UnitCore> MissList; //攻撃が外れる相手
            public ushort skillLv;
            /// <summary>
            /// Percent per skill level; SkillDmgProcess adds lv_add_rate × skillLv to the attack
            /// bonus.
            /// </summary>
            public short lv_add_rate;
            /// <summary>
            /// Sound rotation index, always left in 0..3 by the modulo after each advance. Not
            /// reset between skills.
            /// </summary>
            public int seCounter;
            public TARGET_ACTIVATION target_act;
            public TARGET_OTHER target_other;
            public bool isSpecial;
            /// <summary>
            /// Fixed at SkillAtk time, so it stays unchanged when shielded units are later removed
            /// from the lists.
            /// </summary>
            public int targetNum;// dmgList.Count + dmgOtherList.Count
        }
    }
}
