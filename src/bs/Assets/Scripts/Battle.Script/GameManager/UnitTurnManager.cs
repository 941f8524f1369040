/*
 * Runs the turn loop of a battle. Each update from the active-lane model starts a coroutine that
 * takes the lane's first unit, applies curse, poison, freeze or paralysis and ticks its buffs. It
 * then waits for the player to pick a command and a target, or chooses one automatically, and
 * plays out a normal attack or a skill. Normal attacks chain pre-attack passives, follow-up,
 * assist and counter strikes and on-hit reactions, while skills run each data core as damage or
 * status and then play death cut-ins. Every action ends in a check that starts defeat, the next
 * wave or a lane update. The acting unit, its target and the self-hit flag m_CRAZY are shared
 * fields that these coroutines set, read and reset in sequence.
 */
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Anims;
using Battle.Script.Effects;
using Battle.Script.GameManager.Phase;
using Battle.Script.Maps;
using Battle.Script.Process;
using Battle.Script.Result;
using Battle.Script.Skills;
using Battle.Script.UIs.ActiveLanes;
using Battle.Script.UIs.ActiveUnit;
using Battle.Script.UIs.Menus;
using Battle.Script.UIs.Numbers;
using Battle.Script.UIs.Dialogs;
using Battle.Script.Units;
using UniRx;
using UnityEngine;

namespace Battle.Script.GameManager
{
    /// <summary>
    /// Scene-wide component reached through Instance(); Init must run before turns flow, since it
    /// binds the UI streams and subscribes TurnStart to lane updates.
    /// </summary>
    public class UnitTurnManager : MonoBehaviour
    {
        /// <summary>
        /// Command menu for the acting unit; its model supplies SelectCmd, LongSelectCmd, the
        /// skill-window state and the stand-character number used below.
        /// </summary>
        [SerializeField] private ActiveUnitPresenter _ActiveUnitPresenter;
        /// <summary>
        /// Target picker: shows selectable units, reports the tapped index through SelectHexId and
        /// keeps the chosen side in SelectSide.
        /// </summary>
        [SerializeField] private TargetObjCollider _TargetObjCollider;
        /// <summary>
        /// Gives access to the Attack, Skill and SkillAttack processors that roll hits, compute
        /// damage and play attack and skill flows.
        /// </summary>
        [SerializeField] public BattleProsProvider _ProsProvider;
        /// <summary>
        /// Defeat dialog, opened when IsRevivalTicket or IsDefeatCoin reports true.
        /// </summary>
        [SerializeField] private BattleDefeatDlg m_iDefeatDlg;
        [SerializeField] private BattleDefeatCoinInfoDialog m_iDefeatCoinInfoDialog;
        /// <summary>
        /// Menu whose model holds the auto-battle toggles read when choosing between manual and
        /// automatic actions.
        /// </summary>
        [SerializeField] private MenuPresenter _MenuPresenter;
        [SerializeField] private MapDataProvider _MapProvider;
        [SerializeField] private PlayableEffect _PlayableEffect;
        /// <summary>
        /// Told the last attacker after every action, and the boss breaker when IsDeadSurvivalBoss
        /// reports true.
        /// </summary>
        [SerializeField] private MvpElection _MvpElection;
        /// <summary>
        /// Target icons, hidden while the skill info window is open and shown again when it closes.
        /// </summary>
        [SerializeField] private TargetIconManager _TargetIconManager;

        //! 全体共通/*==========================================================================*/
        public bool m_CRAZY;
        /// <summary>
        /// Set by the first Awake and cleared only by that same instance's OnDestroy.
        /// </summary>
        private static UnitTurnManager s_Instance;
        /// <summary>
        /// Turn limit: when the counter reaches this value TurnStart starts a defeat instead of a
        /// turn.
        /// </summary>
        private readonly int END_TURN = 150;

        //! 非共通/*==========================================================================*/
        public UnitCore m_AttackTurnUnit = null;
        /// <summary>
        /// Null until a target is picked; UnitSelectProcess and AutoStep set it, CmdWait polls it,
        /// and BattleEndProcess clears it for the next turn.
        /// </summary>
        public UnitCore m_TargetUnit = null;
        /// <summary>
        /// Guards Init so bindings and the lane subscription are made once.
        /// </summary>
        private bool m_IsInit;
        /// <summary>
        /// Incremented at each TurnStart; TurnCalc turns it into a multiplier.
        /// </summary>
        private int m_TurnCount;

        /// <summary>
        /// Set when CmdDispRootProcess has already ended the turn because the unit was frozen,
        /// paralyzed or killed by a status effect, so TurnStart skips the command wait.
        /// </summary>
        private bool m_AtkRouteEnd;

        /*========================================================================================*/
        public static UnitTurnManager Instance()
        {
            return s_Instance;
        }

        /// <summary>
        /// A second instance destroys only this component, leaving its GameObject, and the existing
        /// singleton stays.
        /// </summary>
        private void Awake()
        {
            if (s_Instance == null)
                s_Instance = this;
            else
                Destroy(this);
        }

        /// <summary>
        /// Frees the singleton slot only if this instance holds it, so a destroyed duplicate cannot
        /// clear the live one.
        /// </summary>
        private void OnDestroy()
        {
            m_AttackTurnUnit = null;
            m_TargetUnit = null;
            if (s_Instance == this) s_Instance = null;
        }

        /// <summary>
        /// Returns 1 up to turn 40, then 2 doubled once per full ten turns past 40: turn 45 gives
        /// 2, turn 50 gives one doubling so 4, turn 75 gives three doublings so 16.
        /// </summary>
        public ushort TurnCalc()
        {
            var _turncount = m_TurnCount;
            ushort magnif = 1;
            if (_turncount <= 40)
                return magnif;
            magnif = 2;

            // Integer division counts only complete blocks of ten turns.
            var turn = _turncount - 40;
            turn = turn / 10;

            for (var i = 0; i < turn; i++)
                magnif *= 2;

            return magnif;
        }

        private void Start()
        {
            // Hides the command animation until an ally's manual turn shows it.
            _ActiveUnitPresenter.View.IsActiveSpineCmd(false);
        }

        public void Init()
        {
            // The counter resets on every call, even when the rest is skipped, so a new battle
            // restarts from turn zero without binding or subscribing twice.
            m_TurnCount = 0;
            if (m_IsInit) return;

            m_IsInit = true;

            m_CRAZY = false;

            _ActiveUnitPresenter.Initialize();
            _TargetObjCollider.Initialize();
            _PlayableEffect.Initialize();

            Bind();

            // Each emission of the lane model's update subject starts a new TurnStart coroutine,
            // which is what drives the turn loop.
            ActiveLaneManager.Instance().Model.UpdateSubJect.Subscribe(_ => { StartCoroutine(TurnStart()); });
        }

        /// <summary>
        /// Handles a tapped command: index 1 is the normal attack and highlights the opposing side
        /// for a single target; indices 2 and 4 use the first skill or the special skill and
        /// highlight targets by that skill's first data core, passing whether the core is a
        /// resuscitation.
        /// </summary>
        private void CmdSelectProcess(int idx)
        {
            // Turns tap reporting on; UnitSelectProcess turns it off once a unit is picked.
            _TargetObjCollider.IsTargetTapUpdate = true;
            if (idx == 1)
            {
                var side = m_AttackTurnUnit.Side == SIDE.ALLY ? SIDE.ENEM : SIDE.ALLY;
                _TargetObjCollider.SetTargetDisplay(m_AttackTurnUnit, side, TARGET_ACTIVATION.ONCE, false);
            }
            else
            {
                ActiveSkillData skill = null;
                if (idx == 2)
                {
                    var Current = m_AttackTurnUnit.UnitParameter.Value;
                    skill = GlobalData.GetSkillData(Current.fluct.skill_id0);
                }
                else if (idx == 4)
                {
                    var current = m_AttackTurnUnit.UnitParameter.Value;
                    skill = GlobalData.GetSkillData(current.fluct.skill_id_sp);
                }

                _TargetObjCollider.SetTargetDisplay(m_AttackTurnUnit, skill.datacoreAry[0].side,
                    skill.datacoreAry[0].target_act,
                    skill.datacoreAry[0].status_sys == STATUS_SYS.RESUSCITATION);
            }
        }

        /// <summary>
        /// Long press shows details: index 0 closes the info window and restores the target icons;
        /// 1 shows the attack-kind texts from UnitDefinition tables indexed by the fixed attack
        /// value; 2 and 4 show the first or special skill's name and level-based wording. Other
        /// indices open the window without changing its text.
        /// </summary>
        private void CmdLongSelectProcess(int idx)
        {
            if (idx == 0)
            {
                _ActiveUnitPresenter.Model.SetIsSkillWindow(false);
                _TargetIconManager.IsActive(true);
                return;
            }
            else if (idx == 1)
            {
                _ActiveUnitPresenter.View.SKillName =
                    UnitDefinition.ATTACK_KIND[(int)m_AttackTurnUnit.UnitParameter.Value.fix.attack];
                _ActiveUnitPresenter.View.SkillInfo =
                    UnitDefinition.ATTACK_KIND_INFO[(int)m_AttackTurnUnit.UnitParameter.Value.fix.attack];
            }
            else if (idx == 2)
            {
                var skill = GlobalData.GetSkillData(m_AttackTurnUnit.UnitParameter.Value.fluct.skill_id0);
                _ActiveUnitPresenter.View.SKillName = skill.skill_name;
                _ActiveUnitPresenter.View.SkillInfo = GlobalData.GetSkillWording(
                    m_AttackTurnUnit.UnitParameter.Value.fluct.skill_id0,
                    m_AttackTurnUnit.UnitParameter.Value.fluct.skill_lv0);
            }
            else if (idx == 4)
            {
                var skill = GlobalData.GetSkillData(m_AttackTurnUnit.UnitParameter.Value.fluct.skill_id_sp);
                _ActiveUnitPresenter.View.SKillName = skill.skill_name;
                _ActiveUnitPresenter.View.SkillInfo = GlobalData.GetSkillWording(
                    m_AttackTurnUnit.UnitParameter.Value.fluct.skill_id_sp,
                    m_AttackTurnUnit.UnitParameter.Value.fluct.skill_lv_sp);
            }

            _ActiveUnitPresenter.Model.SetIsSkillWindow(true);
            _TargetIconManager.IsActive(false);
        }

        /// <summary>
        /// Resolves the tapped index on the selected side to a sortie unit, falling back to
        /// GetFalloutUnitCore when that returns null, then closes targeting; setting m_TargetUnit
        /// releases the wait loop in CmdWait.
        /// </summary>
        private void UnitSelectProcess(int idx)
        {
            var unitCore = UnitDataManager.Instance().GetSoltieUnitCore(_TargetObjCollider.SelectSide, idx);
            if (unitCore == null)
                unitCore = UnitDataManager.Instance().GetFalloutUnitCore(_TargetObjCollider.SelectSide, idx);
            _TargetObjCollider.IsTargetTapUpdate = false;
            _TargetObjCollider.ObjDisplayClear();
            m_TargetUnit = unitCore;


            _ActiveUnitPresenter.View.IsActiveSpineCmd(false);
            ActiveLaneManager.Instance().View.SetActiveLoopAnim();
        }

        /// <summary>
        /// Wires the UI streams once from Init; command index 0 and hex id -1 are filtered out, so
        /// only real selections play a sound and get processed.
        /// </summary>
        private void Bind()
        {
            _ActiveUnitPresenter.Model.SelectCmd.Where(idx => idx != 0).Subscribe(idx =>
            {
                CmdSelectProcess(idx);
                AudioMain.PlaySE_Generic(1, AudioMain.SE_GENERIC.BATTLE_BTN_CLICK);
            });

            _ActiveUnitPresenter.Model.LongSelectCmd.Subscribe(idx => { CmdLongSelectProcess(idx); });

            _TargetObjCollider.SelectHexId.Where(idx => idx != -1).Subscribe(idx =>
            {
                AudioMain.PlaySE_Battle(1, AudioMain.SE_BATTLE.SELECT);
                UnitSelectProcess(idx);
            });
        }

        /*ターンが回ってきたキャラを示す演出表示*/
        private void SetTurnUnitPlayableEffect()
        {
            // Marks the acting unit's position; the effect stays on until BattleEndProcess hides
            // it.
            _PlayableEffect.SetPos(m_AttackTurnUnit.Pos.Value);
            _PlayableEffect.SetActive(true);

            // The command menu appears only for allies in manual mode; enemy turns and auto battle
            // hide it.
            if (m_AttackTurnUnit.Side == SIDE.ALLY && !_MenuPresenter.Model.IsAuto.Value)
            {
                _ActiveUnitPresenter.SetActive(true);
                _ActiveUnitPresenter.View.IsActiveSpineCmd(true);
                _ActiveUnitPresenter.View.IsActiveSpineCmdParent(true);
            }
            else
            {
                _ActiveUnitPresenter.SetActive(false);
                _ActiveUnitPresenter.View.IsActiveSpineCmd(false);
                _ActiveUnitPresenter.View.IsActiveSpineCmdParent(false);
            }
        }


        /*先頭キャラクターに関して*/
        /*1.状態異常による行動阻害に関して*/
        /*2.バフ、デバフの効果時間切れ確認*/
        /*3.行動機会の確認*/
        private IEnumerator CmdDispRootProcess(UnitCore unit)
        {
            // Only the first matching state in the chain below acts this turn, checked in the
            // order curse, frozen, paralysis, poison.
            var activeInst = SkillActivateManager.Instance();
            // Captured up front and passed to SetStandCharaNumber after all status effects.
            var firstNumber = unit.MyNumber;

            // Becomes true when the unit loses its action: frozen, paralyzed, or killed by curse
            // or poison damage.
            var skipTurn = false;
            //! 状態異常による効果
            if (activeInst.CheckAbnormalState(unit, ABNORMAL_STATE.CURSE))
            {
                // Curse deals damage only when its turn count reads 1; at other counts the unit
                // acts normally.
                var turn = activeInst.CatchAbnormalTurn(unit, ABNORMAL_STATE.CURSE);
                if (turn == 1)
                {
                    var actCore = activeInst.CatchAbnormalActivateNumber(unit, ABNORMAL_STATE.CURSE);
                    var correct = activeInst.CatchAbnormalCorrect(unit, ABNORMAL_STATE.CURSE);
                    // Damage is a percentage of the max HP of the unit returned by
                    // CatchAbnormalActivateNumber, floored at 1: MaxHp 5000 with correct 20 gives
                    // 5000 × 0.20 = 1000.
                    var dmg = (ushort)(actCore.MaxHp * (correct * 0.01f));
                    if (dmg < 1) dmg = 1;
                    unit.Damage(dmg);
                    StartCoroutine(NumberSpineManager.Instance().CreatePop(NumberSpineManager.TYPE.HIT, unit.Pos.Value,
                        dmg));
                    if (!unit.IsSurvival.Value)
                    {
                        // The death process is awaited here before the turn is skipped.
                        yield return UnitProcessFacade.Instance().DeadProcess(unit); //!< ターン終了後に死亡演出開始
                        skipTurn = true;
                    }
                }
            }
            else if (activeInst.CheckAbnormalState(unit, ABNORMAL_STATE.FROZEN))
            {
                // Frozen and paralysis skip the action without damage; buffs still tick below.
                skipTurn = true;
            }
            else if (activeInst.CheckAbnormalState(unit, ABNORMAL_STATE.PARALYSIS))
            {
                skipTurn = true;
            }
            else if (activeInst.CheckAbnormalState(unit, ABNORMAL_STATE.POISON))
            {
                var correct = activeInst.CatchAbnormalCorrect(unit, ABNORMAL_STATE.POISON);
                // A poison correct of 0 falls back to 10 percent.
                if (correct == 0)
                    correct = 10;
                // Poison uses the victim's own max HP: MaxHp 3000 at 10 percent deals 300, and the
                // floor keeps tiny results at 1.
                var dmg = (ushort)(unit.MaxHp * (correct * 0.01f));
                if (dmg < 1) dmg = 1;
                unit.Damage(dmg);
                StartCoroutine(NumberSpineManager.Instance().CreatePop(NumberSpineManager.TYPE.HIT, unit.Pos.Value,
                    dmg));
                if (!unit.IsSurvival.Value)
                {
                    yield return UnitProcessFacade.Instance().DeadProcess(unit); //!< ターン終了後に死亡演出開始
                    skipTurn = true;
                }
            }

            /*バフデバフのターン経過処理*/
            activeInst.TurnUpdate(unit);

            // Only a unit that still acts gets the turn marker, the charge-turn update, the
            // turn-start gauge charge and any SPECIAL_VALUE_UP passive total.
            if (!skipTurn)
            {
                /*演出表示*/
                SetTurnUnitPlayableEffect();
                /*スペシャルスキルゲージチャージ*/
                ActiveSkillManager.Instance().ChargeTurnUpdate(unit);

                ActiveSkillManager.Instance()
                    .ChargeSpecialGauge(unit, SKILL_GAUGE_UP_STATE.TURN_START, 0);
                var addValue = SkillActivateManager.Instance().Effects.GetTotalValue(unit,
                    ATTACK_TIMING.PRE_UNDER_ATTACK, ABILITY.SPECIAL_VALUE_UP, true);
                if (addValue > 0)
                    ActiveSkillManager.Instance()
                        .ChargeSpecialGauge(unit, SKILL_GAUGE_UP_STATE.PASSIVE, addValue);
            }

            // Runs for skipped turns too, before they end.
            _ActiveUnitPresenter.Model.SetStandCharaNumber(firstNumber);
            // A skipped turn goes straight to the end-of-action check, and m_AtkRouteEnd tells
            // TurnStart not to wait for a command.
            if (skipTurn)
            {
                yield return BattleEndProcess();
                m_AtkRouteEnd = true;
            }
        }

        /// <summary>
        /// Ally turns wait here for input; enemy turns are decided at once through AutoStep(false).
        /// </summary>
        private IEnumerator CmdWait()
        {
            if (m_AttackTurnUnit.Side == SIDE.ALLY)
            {
                var user = GlobalData.GetUserData();
                // The summon voice plays only when tutorial_step is 0, the same guard every voice
                // in this class uses.
                if (user.tutorial_step == 0)
                    AudioMain.PlayVoice(AudioManager.VOICE_TYPE.SUMMON,
                        m_AttackTurnUnit.UnitParameter.Value.fix.card_id);

                // Auto mode acts immediately without showing targets.
                if (_MenuPresenter.Model.IsAuto.Value)
                {
                    AutoStep(true);
                    yield break;
                }

                // Polls each frame until UnitSelectProcess sets a target; switching auto on
                // mid-wait hides the command menu and hands over to AutoStep.
                while (m_TargetUnit == null)
                {
                    if (_MenuPresenter.Model.IsAuto.Value)
                    {
                        _ActiveUnitPresenter.View.IsActiveSpineCmd(false);
                        _ActiveUnitPresenter.View.IsActiveSpineCmdParent(false);
                        AutoStep(true);
                        yield break;
                    }

                    yield return null;
                }

                // The last selected command value is cast to SkillMg.SKILL_INDEX to pick the
                // action; the coroutine is started, not awaited, so CmdWait ends at once.
                StartCoroutine(ActionEndWait((SkillMg.SKILL_INDEX)_ActiveUnitPresenter.Model.SelectCmd.Value, true));
                _TargetObjCollider.SelectClear();
            }
            else
            {
                AutoStep(false);
            }
        }

        /// <summary>
        /// Picks an action for enemies and auto-played allies. SkillMg.GetCommand proposes a plan,
        /// but a skill is tried only when the roll is 55 or more and, for allies, the matching
        /// auto-skill toggle is on; enemies ignore the toggles.
        /// </summary>
        private void AutoStep(bool PlayerFlag)
        {
            _TargetObjCollider.ObjDisplayClear();
            var skInst = ActiveSkillManager.Instance();

            /*スキルのプランを選択*/
            var atkPlan = SkillMg.GetCommand(m_AttackTurnUnit, m_TargetUnit);
            ushort tgt_skill = 0;
            var value = RandManager.RandVal(0, 100);
            if (value >= 55)
            {
                if (atkPlan == SkillMg.SKILL_INDEX.SKILL_1)
                {
                    if (_MenuPresenter.Model.IsAuto_OnSkill.Value || m_AttackTurnUnit.Side != SIDE.ALLY)
                        tgt_skill = m_AttackTurnUnit.UnitParameter.Value.fluct.skill_id0;
                }
                else if (atkPlan == SkillMg.SKILL_INDEX.SKILL__SP)
                {
                    if (_MenuPresenter.Model.IsAuto_OnSpecialSkill.Value || m_AttackTurnUnit.Side != SIDE.ALLY)
                        tgt_skill = m_AttackTurnUnit.UnitParameter.Value.fluct.skill_id_sp;
                }
            }

            // Falls back to a normal attack on GetRandomEnemy's choice when no skill was chosen or
            // IsActivate rejects it.
            if (tgt_skill != 0)
            {
                if (skInst.IsActivate(tgt_skill, m_AttackTurnUnit))
                {
                    // Enemy-side skills take a random target from the skill manager; other skills
                    // use the unit the skill needs, or GetRandomAlly when none is returned.
                    if (skInst.SkillTargetSide(tgt_skill, m_AttackTurnUnit) == SIDE.ENEM)
                    {
                        m_TargetUnit = skInst.SkillAttackRandomTarget(tgt_skill, m_AttackTurnUnit);
                    }
                    else
                    {
                        m_TargetUnit = skInst.GetNeedTargetUnit(tgt_skill, m_AttackTurnUnit);
                        // 対象なしならランダムで味方を対象にする
                        if (m_TargetUnit == null)
                        {
                            m_TargetUnit = GetRandomAlly();
                        }
                    }
                }
                else
                {
                    atkPlan = SkillMg.SKILL_INDEX.ATTACK;
                    m_TargetUnit = GetRandomEnemy();
                }
            }
            else
            {
                atkPlan = SkillMg.SKILL_INDEX.ATTACK;
                m_TargetUnit = GetRandomEnemy();
            }

            // PlayerFlag is true for ally decisions, so ActionEndWait records skill use with
            // PerformanceTarget only for them.
            StartCoroutine(ActionEndWait(atkPlan, PlayerFlag));
        }

        /********************************************************************************************/
        private IEnumerator TurnStart()
        {
            // Cleared each turn so a skip from an earlier turn does not suppress this one's
            // command wait.
            m_AtkRouteEnd = false;

            m_TurnCount++;
            // The counter is advanced before the check, so with END_TURN at 150 turn 149 is the
            // last one played.
            if (m_TurnCount >= END_TURN)
            {
                StartCoroutine(PhaseManager.Instance().Defeat());
                yield break;
            }

            // The acting unit is whichever unit the lane model holds first.
            m_AttackTurnUnit = ActiveLaneManager.Instance().Model.GetFirstUnit;

            // チュートリアル時味方の場合は次のチュートリアル情報の開始を準備
            if (m_AttackTurnUnit.Side == SIDE.ALLY && GlobalData.GetUserData().tutorial_step != 0)
            {
                // During a tutorial each ally turn advances the tutorial step with argument -1.
                TuatrialManager.StaticGoNextTutorialStep(-1);
            }

            yield return CmdDispRootProcess(m_AttackTurnUnit);

            if (!m_AtkRouteEnd)
            {
                yield return CmdWait();
            }
        }

        /// <summary>
        /// Plays the chosen action of m_AttackTurnUnit against m_TargetUnit, then always finishes
        /// with BattleEndProcess.
        /// </summary>
        private IEnumerator ActionEndWait(SkillMg.SKILL_INDEX idx, bool PlayerFlag)
        {
            var activeInst = ActiveSkillManager.Instance();
            var skillAct = SkillActivateManager.Instance();

            _ActiveUnitPresenter.SetActive(false);

            {// ボイス
                var user = GlobalData.GetUserData();

                if (user.tutorial_step == 0)
                    AudioMain.PlayVoice(AudioManager.VOICE_TYPE.ATTACK,
                    m_AttackTurnUnit.UnitParameter.Value.fix.card_id);
            }

            /*spineアニメ再生*/
            if (idx == SkillMg.SKILL_INDEX.ATTACK)
            {
                // A confused attacker has a 50 percent chance to target itself; m_CRAZY then
                // disables the passives, assists, counter and on-hit reactions in NormalAtk and
                // forces the hit.
                if (SkillActivateManager.Instance()
                    .CheckAbnormalState(m_AttackTurnUnit, ABNORMAL_STATE.CONFUSION))
                {
                    if (_ProsProvider.Skill.ProbabilityCalc(50))
                    {
                        m_TargetUnit = m_AttackTurnUnit;
                        m_CRAZY = true;
                    }
                }

                yield return NormalAtk(m_AttackTurnUnit, m_TargetUnit);

                /*士気UP効果のように、戦闘前に行われる処理*/
                if (skillAct.Effects.IsAbilityTriggered(m_AttackTurnUnit, ATTACK_TIMING.PRE_ACTIVATE,
                    ABILITY.SPECIAL_VALUE_UP))
                {
                    // After the attack, a triggered PRE_ACTIVATE SPECIAL_VALUE_UP ability
                    // activates its passive skill against the target.
                    var skill = SkillActivateManager.Instance().GetBuffSkillId(m_AttackTurnUnit,
                        ABILITY.SPECIAL_VALUE_UP);
                    PassiveSkillManager.Instance().PassiveActivate(m_AttackTurnUnit, skill, m_TargetUnit);
                }
            }
            else if (idx == SkillMg.SKILL_INDEX.SKILL_1 || idx == SkillMg.SKILL_INDEX.SKILL__SP)
            {
                // The menu is hidden while the skill plays and restored afterwards.
                _MenuPresenter.View.IsMenuCmd(false);
                ushort skill_id = 0;
                ushort skill_lv = 0;
                if (idx == SkillMg.SKILL_INDEX.SKILL_1)
                {
                    skill_id = m_AttackTurnUnit.UnitParameter.Value.fluct.skill_id0;
                    skill_lv = m_AttackTurnUnit.UnitParameter.Value.fluct.skill_lv0;
                    // Only the first skill calls ActiveSkillTurnSet; the special skill instead
                    // empties the attacker's SP gauge.
                    activeInst.ActiveSkillTurnSet(m_AttackTurnUnit);
                    if (PlayerFlag)
                    {
                        PerformanceTarget.Instance().OnUseSkill();
                    }
                }
                else if (idx == SkillMg.SKILL_INDEX.SKILL__SP)
                {
                    skill_id = m_AttackTurnUnit.UnitParameter.Value.fluct.skill_id_sp;
                    skill_lv = m_AttackTurnUnit.UnitParameter.Value.fluct.skill_lv_sp;
                    m_AttackTurnUnit.ResetSkillSPGauge();
                    if (PlayerFlag)
                    {
                        PerformanceTarget.Instance().OnUseSpecialSkill();
                    }
                }

                // Passing an explicit level makes SkillAtk play the voice and cast animation
                // first.
                yield return SkillAtk(m_AttackTurnUnit, m_TargetUnit, skill_id, skill_lv);
                _MenuPresenter.View.IsMenuCmd(true);
            }

            /*行動終了チェック*/
            yield return BattleEndProcess();
        }

/***********************************************************************************************/

        private IEnumerator BattleEndProcess()
        {
            // Every action credits its attacker as last attacker, whether or not it ends the
            // battle.
            _MvpElection.SetLastAttackNo(m_AttackTurnUnit.UnitParameter.Value.pcard_id);
            if (UnitDataManager.Instance().IsDeadSurvivalBoss())
            {
                _MvpElection.SetBossBreakNo(m_AttackTurnUnit.UnitParameter.Value.pcard_id);
            }

            // Clears turn state so the next turn starts with no target, no marker and reset
            // command buttons.
            _PlayableEffect.SetActive(false);
            m_TargetUnit = null;
            _ActiveUnitPresenter.Model.SetSelectBtnInit();

            // When IsSoltieGroupSurvival is true for the ally side the defeat path runs: exercises
            // lose at once; otherwise the dialog offers a revival ticket, then a defeat coin, else
            // the coin info dialog opens.
            if (UnitProcessFacade.Instance().IsSoltieGroupSurvival(SIDE.ALLY)) //!< バトル失敗
            {
                if (GlobalData.m_PreBattleData.is_exercises)
                {
                    StartCoroutine(PhaseManager.Instance().Defeat());
                }
                else if (m_iDefeatDlg.IsRevivalTicket())
                {
                    m_iDefeatDlg.IsActive(true);
                }
                else if (m_iDefeatDlg.IsDefeatCoin())
                {
                    m_iDefeatDlg.IsDefeatCoinActive(true);
                }
                else
                {
                    m_iDefeatCoinInfoDialog.IsActive(true);
                }
            }
            else if (UnitProcessFacade.Instance().IsSoltieGroupSurvival(SIDE.ENEM)) //!< バトル成功
            {
                // The same check on the enemy side moves to the next wave and clears the stand
                // character with -1.
                PhaseManager.Instance().NextWaveProcess();
                _ActiveUnitPresenter.Model.SetStandCharaNumber(-1);
            }
            else
            {
                // With neither check true, the lane model advances.
                ActiveLaneManager.Instance().Model.LaneUpdate();
            }

            yield return null;
        }

/***********************************************************************************************/

        private UnitCore GetRandomEnemy()
        {
            // Picks a unit from the opposite side's sortie list; the surviving unit with the
            // highest fluct.attack is chosen when the roll exceeds 50 or during a tutorial,
            // otherwise another index is drawn.
            List<UnitCore> enemList = null;
            if (m_AttackTurnUnit.Side == SIDE.ALLY)
                enemList = UnitDataManager.Instance().SoltieEnemList;
            else
                enemList = UnitDataManager.Instance().SoltieAllyList;

            // A list of one returns its only unit without a roll.
            if (enemList.Count <= 1)
                return enemList[0];
            // 攻撃力の高いユニットを優先
            var a0total = 0;
            // Stays 0 when no survivor has attack above 0.
            var inecessaryEnemyIndex = 0;
            for (var i = 0; i < enemList.Count; i++)
            {
                if (enemList[i].IsSurvival.Value == false) continue;
                if (enemList[i].UnitParameter.Value.fluct.attack > a0total)
                {
                    a0total = enemList[i].UnitParameter.Value.fluct.attack;
                    inecessaryEnemyIndex = i;
                }
            }

            var choice = RandManager.RandVal(0, 100);
            if (choice > 50 || GlobalData.GetUserData().tutorial_step != 0)
            {
                return enemList[inecessaryEnemyIndex];
            }

            // ランダム対象
            var random = RandManager.RandVal(0, enemList.Count - 2);
            if (random >= inecessaryEnemyIndex)
            {
                random++;
            }

            return enemList[random];
        }

        /// <summary>
        /// Returns the surviving unit on the attacker's own side with the highest EnemPriority, or
        /// null when none survives; randomness enters only through EnemPriority's RandVal term.
        /// </summary>
        private UnitCore GetRandomAlly()
        {
            List<UnitCore> allyList = null;
            if (m_AttackTurnUnit.Side == SIDE.ALLY)
                allyList = UnitDataManager.Instance().SoltieAllyList;
            else
                allyList = UnitDataManager.Instance().SoltieEnemList;

            UnitCore target = null;
            if (allyList != null)
            {
                for (var i = 0; i < allyList.Count; i++)
                {
                    if (allyList[i].IsSurvival.Value)
                    {
                        if (target == null)
                        {
                            target = allyList[i];
                        }
                        else
                        {
                            // Both priorities are recomputed at each comparison, so the random
                            // term is drawn anew each time.
                            if (EnemPriority(target) < EnemPriority(allyList[i]))
                            {
                                target = allyList[i];
                            }
                        }
                    }
                }
            }

            return target;
        }

        /// <summary>
        /// Scores a unit: form_id 0 to 2 adds 300, 3 to 5 adds 150, a set special skill with
        /// SpecialChargeValue exactly 100 adds 180, plus RandVal(5). A form_id 1 unit with a full
        /// special gauge scores 480 plus the random term.
        /// </summary>
        private int EnemPriority(UnitCore enem)
        {
            var pri = 0;
            if (enem.UnitParameter.Value.form_id == 0 || enem.UnitParameter.Value.form_id == 1 ||
                enem.UnitParameter.Value.form_id == 2)
            {
                pri += 300;
            }

            if (enem.UnitParameter.Value.form_id == 3 || enem.UnitParameter.Value.form_id == 4 ||
                enem.UnitParameter.Value.form_id == 5)
            {
                pri += 150;
            }

            if (enem.UnitParameter.Value.fluct.skill_id_sp != 0 && enem.SpecialChargeValue.Value == 100)
            {
                pri += 180;
            }

            pri += RandManager.RandVal(5);
            return pri;
        }

        /********************************************************************************************/
        private IEnumerator NormalAtk(UnitCore ally, UnitCore enem)
        {
            // One passive data object is passed to every strike in this method.
            var atkPassive = new GlobalData.PassiveSkillData();
            var unitPros = UnitProcessFacade.Instance();
            var skillMg = PassiveSkillManager.Instance();
            var skillAct = SkillActivateManager.Instance();

            // DamageTaken is reset before each strike so OnHit reacts only to the hit just dealt.
            ally.DamageTaken = false;
            /*攻撃前に行われるパッシブ効果*/
            ally.ClearPendingAbilities();

            // 【攻撃前】連撃
            if (!m_CRAZY && skillAct.IsAbilityTriggered(ally,
                ABILITY.ATTACK_AGAIN))
            {
                // ATTACK_AGAIN activates now and is marked pending; the second strike runs after
                // the main hit.
                var skill = skillAct.GetBuffSkillId(ally,
                    ABILITY.ATTACK_AGAIN);
                skillMg.PassiveActivate(ally, skill, enem);
                ally.AddPendingAbility(ABILITY.ATTACK_AGAIN);
            }

            // 【攻撃前】与えたダメージ一定割合回復
            if (!m_CRAZY && !ally.IsMaxHp())
            {
                // HEAL_FOR_DMG_DEALT is checked only when the attacker is below max HP.
                if (skillAct.IsAbilityTriggered(ally,
                        ABILITY.HEAL_FOR_DMG_DEALT))
                {
                    var skill = skillAct.GetBuffSkillId(
                        ally, ABILITY.HEAL_FOR_DMG_DEALT);
                    skillMg.PassiveActivate(ally, skill, enem);
                    ally.AddPendingAbility(ABILITY.HEAL_FOR_DMG_DEALT);
                }
            }

            // A copy of the attacker's side list, so removing the attacker leaves the source list
            // untouched; every other unit on that side may assist.
            var chaseList = new List<UnitCore>(
                UnitDataManager.Instance().CatchSideUnitList(ally.Side, false)
            );
            chaseList.Remove(ally);

            // Each teammate's pending abilities are cleared first, then non-paralyzed teammates
            // whose ASSIST_ATTACK triggers are marked to strike after the main hit.
            for (var i = chaseList.Count - 1; i >= 0; --i)
            {
                var chase_ = chaseList[i];
                chase_.ClearPendingAbilities();

                // 【攻撃前】追撃
                if (!m_CRAZY && !skillAct.CheckAbnormalState(
                        chase_,
                        ABNORMAL_STATE.PARALYSIS))
                {
                    if (skillAct.IsAbilityTriggered(
                        chase_, ABILITY.ASSIST_ATTACK))
                    {
                        var skill = skillAct.GetBuffSkillId(
                            chase_, ABILITY.ASSIST_ATTACK);
                        skillMg.PassiveActivate(chase_, skill, enem);
                        chase_.AddPendingAbility(ABILITY.ASSIST_ATTACK);
                    }
                }
            }

            /*通常攻撃*/
            bool hit;
            // The hit roll uses the target's avoid plus its AVOID_RATE buff total; a self-hit
            // under m_CRAZY always lands.
            if (!m_CRAZY)
                hit = _ProsProvider.Attack.IsAvoidCalc(m_TargetUnit.UnitParameter.Value.fluct.avoid +
                                                       skillAct.GetTotalCurrent(m_TargetUnit,
                                                           BUFF_STATUS.AVOID_RATE));
            else
                hit = true;
            enem.DamageTaken = false;
            // Each strike waits for the attack flow, the end-of-attack process, the processor's
            // end flag and all number pops, so strikes never overlap.
            yield return _ProsProvider.Attack.NormalAtk(ally, enem, PASSIVE_SKILL.NONE, atkPassive, hit);
            yield return unitPros.AttackEndProcess(ally);

            while (!_ProsProvider.Attack.AttackProcessEnd)
            {
                yield return null;
            }

            while (NumberSpineManager.Instance().IsUsing())
            {
                yield return null;
            }

            // A self-hit triggers no on-hit reactions.
            if (!m_CRAZY)
            {
                yield return OnHit(enem, ally);
            }

            // 【攻撃後】与えたダメージ一定割合回復
            if (ally.IsPendingAbility(ABILITY.HEAL_FOR_DMG_DEALT))
            {
                ally.RemovePendingAbility(ABILITY.HEAL_FOR_DMG_DEALT);
                var value = skillAct.GetBuffAbilityValue(ally, ABILITY.HEAL_FOR_DMG_DEALT);
                // Drain is a percentage of the last normal hit, and the pop shows it capped at
                // missing HP: damage 800 at value 25 gives 200, and with 150 HP missing the pop
                // reads 150. Nothing happens if either is 0.
                var totalHPDrain = (ushort)(_ProsProvider.Attack.NormalDmgValue * value / 100f);
                var recoveredHP = (ushort)System.Math.Min(totalHPDrain, ally.MaxHp - ally.Hp.Value);
                if (totalHPDrain > 0 && recoveredHP > 0)
                {
                    ally.Recovery(totalHPDrain);
                    StartCoroutine(NumberSpineManager.Instance().CreatePop(
                        NumberSpineManager.TYPE.HEAL, ally.Pos.Value, recoveredHP));
                }
            }

            // 【攻撃後】連撃発動
            if (ally.IsPendingAbility(ABILITY.ATTACK_AGAIN))
            {
                // The pending mark is consumed even when the target has died and no second strike
                // follows.
                ally.RemovePendingAbility(ABILITY.ATTACK_AGAIN);
                // 対象が生きていたらの条件
                if (enem.IsSurvival.Value)
                {
                    hit = _ProsProvider.Attack.IsAvoidCalc(m_TargetUnit.UnitParameter.Value.fluct.avoid +
                                                           skillAct.GetTotalCurrent(m_TargetUnit,
                                                               BUFF_STATUS.AVOID_RATE));
                    enem.DamageTaken = false;
                    yield return _ProsProvider.Attack.NormalAtk(ally, enem, PASSIVE_SKILL.NONE, atkPassive, hit);
                    yield return unitPros.AttackEndProcess(ally);
                    while (!_ProsProvider.Attack.AttackProcessEnd)
                    {
                        yield return null;
                    }

                    while (NumberSpineManager.Instance().IsUsing())
                    {
                        yield return null;
                    }

                    yield return OnHit(enem, ally);
                }
            }
            // 【攻撃後】追撃発動
            for (var i = 0; i < chaseList.Count; i++)
            {
                // Assists run in list order, each only while the target still lives.
                var chaser = chaseList[i];

                if (chaser.IsPendingAbility(ABILITY.ASSIST_ATTACK))
                {
                    chaser.RemovePendingAbility(ABILITY.ASSIST_ATTACK);
                    // 対象が生きていたらの条件
                    if (enem.IsSurvival.Value)
                    {
                        hit = _ProsProvider.Attack.IsAvoidCalc(
                            m_TargetUnit.UnitParameter.Value.fluct.avoid +
                            skillAct.GetTotalCurrent(m_TargetUnit,
                                BUFF_STATUS.AVOID_RATE));
                        enem.DamageTaken = false;
                        yield return _ProsProvider.Attack.NormalAtk(chaser, enem, PASSIVE_SKILL.NONE, atkPassive, hit);
                        yield return unitPros.AttackEndProcess(chaser);
                        while (!_ProsProvider.Attack.AttackProcessEnd)
                        {
                            yield return null;
                        }

                        while (NumberSpineManager.Instance().IsUsing())
                        {
                            yield return null;
                        }

                        yield return OnHit(enem, chaser);
                    }
                }
            }

            /*カウンター攻撃*/
            if (!m_CRAZY && enem.IsSurvival.Value)
                if (!skillAct.CheckAbnormalState(enem, ABNORMAL_STATE.PARALYSIS) &&
                    skillAct.IsAbilityTriggered(enem, ABILITY.COUNTER_ATTACK))
                {
                    // The counter activates the defender's passive on itself, rolls against the
                    // attacker's avoid plus its buff, and strikes back with the same wait
                    // sequence.
                    var skill = skillAct.GetBuffSkillId(enem, ABILITY.COUNTER_ATTACK);
                    skillMg.PassiveActivate(enem, skill, enem);
                    hit = _ProsProvider.Attack.IsAvoidCalc(ally.UnitParameter.Value.fluct.avoid +
                                                           skillAct.GetTotalCurrent(ally,
                                                               BUFF_STATUS.AVOID_RATE));
                    ally.DamageTaken = false;
                    yield return _ProsProvider.Attack.NormalAtk(enem, ally, PASSIVE_SKILL.NONE, atkPassive, hit);
                    yield return unitPros.AttackEndProcess(enem);
                    while (!_ProsProvider.Attack.AttackProcessEnd)
                    {
                        yield return null;
                    }

                    while (NumberSpineManager.Instance().IsUsing())
                    {
                        yield return null;
                    }

                    yield return OnHit(ally, enem);
                }

            /*ダメージ更新および死亡演出開始*/
            if (!ally.IsSurvival.Value)
            {
                // A counter can kill the attacker; its death process runs alongside while its
                // damage cut-in is awaited.
                StartCoroutine(unitPros.DeadProcess(ally));
                yield return SpineAnimManager.Instance()
                    .DamageCutWait(ally.UnitParameter.Value.fix.card_id, ally.UnitParameter.Value.fix.rare,
                        ally.UnitParameter.Value.fix.equip_pcostume_id);
            }

            // The enem != ally check keeps a self-hit from running the death process twice.
            if (enem != ally && !enem.IsSurvival.Value)
            {
                StartCoroutine(unitPros.DeadProcess(enem));
                yield return SpineAnimManager.Instance()
                    .DamageCutWait(enem.UnitParameter.Value.fix.card_id, enem.UnitParameter.Value.fix.rare,
                        enem.UnitParameter.Value.fix.equip_pcostume_id);
            }

            /*攻撃後に行われるパッシブ効果*/
            //! シールドチャージ
            if (!m_CRAZY)
            {
                // A surviving attacker gains its end-of-turn shield as a BUFF passive.
                if (ally.IsSurvival.Value && skillAct.IsAbilityTriggered(ally, ABILITY.SHIELD_END_OF_TURN))
                {
                    var skill = skillAct.GetBuffSkillId(ally, ABILITY.SHIELD_END_OF_TURN);
                    skillMg.PassiveActivate(ally, skill, enem, ABILITY.BUFF);
                }

                // Runs at most one pass because of the break: if units are not ready, it waits a
                // frame and one second, then calls UnitStaticClear.
                while (!UnitDataManager.Instance().UnitNextTurnReady())
                {
                    yield return null;
                    yield return new WaitForSeconds(1.0f);
                    UnitDataManager.Instance().UnitStaticClear();
                    break;
                }
            }

            while (NumberSpineManager.Instance().IsUsing())
            {
                yield return null;
            }

            // m_CRAZY is cleared only after the whole sequence, here and at the end of SkillAtk.
            if (m_CRAZY)
            {
                m_CRAZY = false;

                UnitDataManager.Instance().UnitStaticClear();
            }
        }

        /// <summary>
        /// Reactions to a hit that did damage and left the target alive: the attacker's
        /// STUN_TARGET_ON_HIT, then the target's SHIELD_ON_HIT, HEAL_ON_HIT_FRONT and
        /// HEAL_ON_HIT_SAME, in that order.
        /// </summary>
        private IEnumerator OnHit(
            UnitCore hitUnit,
            UnitCore attackingUnit)
        {
            var skillAct = SkillActivateManager.Instance();
            var skillMg = PassiveSkillManager.Instance();
            if (hitUnit.DamageTaken && hitUnit.IsSurvival.Value)
            {
                // 【被弾時】スタンさせる
                if (skillAct.IsAbilityTriggered(attackingUnit, ABILITY.STUN_TARGET_ON_HIT))
                {
                    ushort skillId = skillAct.GetBuffSkillId(attackingUnit, ABILITY.STUN_TARGET_ON_HIT);
                    skillMg.PassiveActivate(attackingUnit, skillId, null, ABILITY.STUN_TARGET_ON_HIT);
                    // Fixed skill ids run through SkillAtk at the default level, which skips the
                    // voice and cast animation.
                    yield return SkillAtk(attackingUnit, hitUnit, 106);
                }

                // 【被弾時】シールドを発生させる
                if (skillAct.IsAbilityTriggered(hitUnit, ABILITY.SHIELD_ON_HIT))
                {
                    var skill = skillAct.GetBuffSkillId(hitUnit, ABILITY.SHIELD_ON_HIT);
                    skillMg.PassiveActivate(hitUnit, skill, hitUnit, ABILITY.BUFF);
                }

                // 【被弾時】反撃(前列)
                if (skillAct.IsAbilityTriggered(hitUnit, ABILITY.HEAL_ON_HIT_FRONT))
                {
                    ushort skillId = skillAct.GetBuffSkillId(hitUnit, ABILITY.HEAL_ON_HIT_FRONT);
                    skillMg.PassiveActivate(hitUnit, skillId, null, ABILITY.HEAL_ON_HIT_FRONT);
                    // The two HEAL_ON_HIT abilities run a skill from the hit unit back at the
                    // attacker.
                    yield return SkillAtk(hitUnit, attackingUnit, 107);
                }

                // 【被弾時】反撃(同列)
                if (skillAct.IsAbilityTriggered(hitUnit, ABILITY.HEAL_ON_HIT_SAME))
                {
                    ushort skillId = skillAct.GetBuffSkillId(hitUnit, ABILITY.HEAL_ON_HIT_SAME);
                    skillMg.PassiveActivate(hitUnit, skillId, null, ABILITY.HEAL_ON_HIT_SAME);
                    yield return SkillAtk(hitUnit, attackingUnit, 108);
                }
            }
        }

        /// <summary>
        /// Runs a skill's data cores against target, then handles deaths and end effects. skillLv
        /// left at ushort.MaxValue skips the voice and cast animation; ids above 1000 take the
        /// special-skill presentation, level and end flow.
        /// </summary>
        private IEnumerator SkillAtk(
            UnitCore ally,
            UnitCore target,
            ushort skillId,
            ushort skillLv = ushort.MaxValue)
        {
            var skill = GlobalData.GetSkillData(skillId);
            var skillMg = PassiveSkillManager.Instance();
            var skillAct = SkillActivateManager.Instance();
            var unitPros = UnitProcessFacade.Instance();
            /*演出が挟まらない処理を行わせるための暫定対応*/
            if (skillLv < ushort.MaxValue)
            {
                /*演出の場合分け*/
                //! スペシャルスキル
                if (skillId > 1000)
                {
                    AudioMain.PlaySE_Battle(0, AudioMain.SE_BATTLE.SP_SKILL);
                    yield return _ProsProvider.Skill.SpecialSkillPreFlow(ally, target, skill);
                }
                //! 通常スキル
                else
                {
                    AudioMain.PlayVoice(AudioManager.VOICE_TYPE.SKILL,
                        ally.UnitParameter.Value.fix.card_id);

                    AudioMain.PlaySE_Battle(0, AudioMain.SE_BATTLE.SKILL);

                    yield return SpineAnimManager.Instance().SkillAnimEndWait(ally.UnitParameter.Value.fix.card_id,
                        ally.UnitParameter.Value.fix.rare,
                        ally.UnitParameter.Value.fix.equip_pcostume_id, skill);
                }
            }

            // Skills with hp_decrease cost the user a share of current HP: 1000 HP at
            // attenuation_rate 30 leaves 700.
            if (skill.hp_decrease == 1)
            {
                var rDamage = 0.01f * (100 - skill.attenuation_rate);
                ally.SetHp((ushort)(ally.Hp.Value * rDamage));
            }

            // Damage targets come from the first data core only and are reused for every ATTACK
            // core and for the death checks below.
            var dmgList = UnitDataManager.Instance().GetTargetList(ally, target,
                skill.datacoreAry[0].side, skill.datacoreAry[0].target_act,
                skill.datacoreAry[0].status_sys == STATUS_SYS.RESUSCITATION);

            var dmgOtherList = new List<UnitCore>();
            // ATTACK_TARGET cores also gather the units GetUnitOtherList returns for dmgList;
            // otherwise that list stays empty.
            if (skill.datacoreAry[0].target_other == TARGET_OTHER.ATTACK_TARGET)
            {
                dmgOtherList = UnitDataManager.Instance().GetUnitOtherList(dmgList, false);
            }

            for (var i = 0; i < skill.datacoreAry.Length; i++)
            {
                var core = skill.datacoreAry[i];

                // ATTACK cores deal damage with the skill's occurrence count and level rate,
                // flagged as special for ids above 1000.
                if (core.active_type == ACTIVE_TYPE.ATTACK) //! 攻撃
                {
                    yield return _ProsProvider.SkillAttack.SkillAtk(
                        ally, dmgList, dmgOtherList, true, core,
                        skill.occurrence_times,
                        core.lv_effect_rate,
                        skillId > 1000);
                    yield return unitPros.AttackEndProcess(ally, skillId > 1000);
                }
                else if (core.active_type == ACTIVE_TYPE.STATUS) //! 補助
                {
                    // STATUS cores pick their own targets from the core's side and target act.
                    var targetList = UnitDataManager.Instance().GetTargetList(ally, target,
                        core.side, core.target_act,
                        core.status_sys == STATUS_SYS.RESUSCITATION);
                    if (core.status_sys == STATUS_SYS.DEBUFF)
                    {
                        // Iterating backwards keeps indices valid while RemoveAt shrinks the list.
                        for (var t = targetList.Count - 1; t >= 0; --t)
                        {
                            var isDebuffImmune = skillAct.Effects.IsDebuffImmune(targetList[t]);
                            if (isDebuffImmune)
                            {
                                targetList.RemoveAt(t);
                            }
                        }
                    }

                    // A unit stays if its kind equals target_weapon, or it is SENTOKI or
                    // BAKUGEKIKI under ALL_SKY, SENSYA or TAIKUSENSYA under ALL_LAND, or one of
                    // the five kinds listed under ALL_OCEAN; all others drop.
                    if (core.target_weapon != WEAPON_KIND.NONE)
                    {
                        for (var j = targetList.Count - 1; j >= 0; j--)
                        {
                            var isDel = true;
                            if (targetList[j].UnitParameter.Value.fix.kind == core.target_weapon)
                            {
                                isDel = false;
                            }
                            else if (targetList[j].UnitParameter.Value.fix.kind == WEAPON_KIND.SENTOKI ||
                                     targetList[j].UnitParameter.Value.fix.kind == WEAPON_KIND.BAKUGEKIKI)
                            {
                                if (core.target_weapon == WEAPON_KIND.ALL_SKY)
                                {
                                    isDel = false;
                                }
                            }
                            else if (targetList[j].UnitParameter.Value.fix.kind == WEAPON_KIND.SENSYA ||
                                     targetList[j].UnitParameter.Value.fix.kind == WEAPON_KIND.TAIKUSENSYA)
                            {
                                if (core.target_weapon == WEAPON_KIND.ALL_LAND)
                                {
                                    isDel = false;
                                }
                            }
                            else if (targetList[j].UnitParameter.Value.fix.kind == WEAPON_KIND.SENKAN ||
                                     targetList[j].UnitParameter.Value.fix.kind == WEAPON_KIND.KUBO ||
                                     targetList[j].UnitParameter.Value.fix.kind == WEAPON_KIND.SENSUIKAN ||
                                     targetList[j].UnitParameter.Value.fix.kind == WEAPON_KIND.KUTHIKUKAN ||
                                     targetList[j].UnitParameter.Value.fix.kind == WEAPON_KIND.HOKYUKAN)
                            {
                                if (core.target_weapon == WEAPON_KIND.ALL_OCEAN)
                                {
                                    isDel = false;
                                }
                            }

                            if (isDel)
                            {
                                targetList.RemoveAt(j);
                            }
                        }
                    }

                    yield return _ProsProvider.Skill.SkillEffectFlow(ally, targetList, core);

                    // The level comes from the unit's own special or first-skill level, not from
                    // skillLv.
                    var bf_lv = skillId > 1000
                        ? ally.UnitParameter.Value.fluct.skill_lv_sp
                        : ally.UnitParameter.Value.fluct.skill_lv0;


                    // Per-level bonus: lv_effect_rate 2 at level 5 gives 10.
                    var bf_per = (byte)(core.lv_effect_rate * bf_lv);

                    // Abnormal statuses other than RECOVERY land only on units not already
                    // abnormal and not debuff immune, each passing a roll of bf_per plus
                    // abnormal_rate: 10 plus 30 gives a 40 roll.
                    if (core.status_sys == STATUS_SYS.ABNORMAL && core.buff_status != BUFF_STATUS.RECOVERY)
                    {
                        for (var j = targetList.Count - 1; j >= 0; j--)
                        {
                            var isDel = true;
                            if (!skillAct.CheckAbnormal(targetList[j]) &&
                                !skillAct.Effects.IsDebuffImmune(targetList[j]))
                            {
                                byte value = bf_per;
                                value += core.abnormal_rate;
                                if (_ProsProvider.Skill.ProbabilityCalc(value))
                                    isDel = false;
                            }

                            if (isDel)
                            {
                                targetList.RemoveAt(j);
                            }
                        }
                    }

                    // Applies the core's status to the targets left after all filters.
                    ActiveSkillManager.Instance()
                        .ActivateStatusProcess(ally, skill, core, targetList, bf_per);
                }
            }

            //! 死亡逃げ
            var deadNum = 0;
            var deadInTarget = false;
            // Every dead unit in the damage list starts its death process; deadNum counts them and
            // deadInTarget notes, by MyNumber, whether the chosen target is among them.
            for (var i = 0; i < dmgList.Count; i++)
            {
                if (!dmgList[i].IsSurvival.Value)
                {
                    StartCoroutine(unitPros.DeadProcess(dmgList[i]));
                    deadNum++;
                    if (target.MyNumber == dmgList[i].MyNumber)
                    {
                        deadInTarget = true;
                    }
                }
            }

            // Extra units also start death processes but do not count toward the cut-in.
            for (var i = 0; i < dmgOtherList.Count; i++)
            {
                if (!dmgOtherList[i].IsSurvival.Value)
                {
                    StartCoroutine(unitPros.DeadProcess(dmgOtherList[i]));
                }
            }

            //! 一人死亡の演出
            if (deadInTarget)
            {
                // The cut-in is the target's if it died, otherwise that of the first dead unit in
                // the damage list; only one plays.
                var user = GlobalData.GetUserData();

                if (user.tutorial_step == 0)
                    AudioMain.PlayVoice(AudioManager.VOICE_TYPE.DEATH_ENEM,
                        target.UnitParameter.Value.fix.card_id);

                yield return SpineAnimManager.Instance()
                    .DamageCutWait(target.UnitParameter.Value.fix.card_id, target.UnitParameter.Value.fix.rare,
                        target.UnitParameter.Value.fix.equip_pcostume_id);
            }
            else if (deadNum > 0)
            {
                for (var i = 0; i < dmgList.Count; i++)
                {
                    if (!dmgList[i].IsSurvival.Value)
                    {
                        var user = GlobalData.GetUserData();

                        if (user.tutorial_step == 0)
                            AudioMain.PlayVoice(AudioManager.VOICE_TYPE.DEATH_ENEM,
                                dmgList[i].UnitParameter.Value.fix.card_id);

                        yield return SpineAnimManager.Instance()
                            .DamageCutWait(dmgList[i].UnitParameter.Value.fix.card_id,
                                dmgList[i].UnitParameter.Value.fix.rare,
                                dmgList[i].UnitParameter.Value.fix.equip_pcostume_id);
                        break;
                    }
                }
            }

            // Blocks until every death process started above has finished.
            while (unitPros.DeadProcessingNum() > 0)
            {
                yield return null;
            }

            /*スペシャルスキル終了時演出*/
            if (skillId > 1000)
            {
                // Started without waiting, unlike the pre-flow.
                _ProsProvider.Skill.SpecialSkillEndFlow(ally, target, skill);
            }

            /*攻撃後に行われるパッシブ効果*/
            if (!m_CRAZY)
            {
                // Same tail as NormalAtk, except the end-of-turn shield targets the user itself.
                if (ally.IsSurvival.Value && skillAct.IsAbilityTriggered(ally, ABILITY.SHIELD_END_OF_TURN))
                {
                    var skill2 = skillAct.GetBuffSkillId(ally, ABILITY.SHIELD_END_OF_TURN);
                    skillMg.PassiveActivate(ally, skill2, ally, ABILITY.BUFF);
                }

                while (!UnitDataManager.Instance().UnitNextTurnReady())
                {
                    yield return null;
                    yield return new WaitForSeconds(1.0f);
                    UnitDataManager.Instance().UnitStaticClear();
                    break;
                }
            }

            while (NumberSpineManager.Instance().IsUsing())
            {
                yield return null;
            }

            if (m_CRAZY)
            {
                m_CRAZY = false;
                UnitDataManager.Instance().UnitStaticClear();
            }
        }
    }
}
