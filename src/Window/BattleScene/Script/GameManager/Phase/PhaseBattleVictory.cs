/*
 * Plays the victory sequence after the last wave. Initialize shows the treasure drop (except in
 * exercise and special battles), clears buffs and hides the UI, spine and lane objects through
 * VictoryCameraPreparation. It then switches BattleCamera to victory mode and poses each sortie
 * ally at the map's victory positions with a WIN then IDLE animation. A victory voice plays when
 * tutorial_step is 0. Finally it starts the spine victory wait, the victory sound and
 * PhaseManager.Finish(VICTORY), which opens the result screen; these last two are started, not
 * awaited, so Initialize ends right away.
 */
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Anims;
using Battle.Script.Cameras;
using Battle.Script.Maps;
using Battle.Script.Skills;
using Battle.Script.Units;
using UnityEngine;
using Battle.Script.Objects.Treasures;

namespace Battle.Script.GameManager.Phase
{
    public class PhaseBattleVictory : PhaseBattleBase
    {
        #region Serialize variables

        /// <summary>
        /// マッププロバイダ
        /// </summary>
        [SerializeField]
        private MapDataProvider _MapProvider = null;
        /// <summary>
        /// UIオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject _UIObject = null;
        /// <summary>
        /// スパインオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject _SpineObject = null;
        /// <summary>
        /// 味方側ユニット親オブジェクト
        /// </summary>
        [SerializeField]
        private GameObject _AllyObject = null;
        /// <summary>
        /// ボスバトレーン
        /// </summary>
        [SerializeField]
        private GameObject _ActiveLaneObject = null;

        #endregion Serialize variables

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns>コルーチン</returns>
        public override IEnumerator Initialize()
        {
            //勝利条件達成演出
            if(!GlobalData.m_PreBattleData.is_exercises && !GlobalData.m_PreBattleData.is_special){
                // The treasure coroutine runs in parallel. The one-second wait is added whenever
                // the battle type allows the drop, even when no treasure object exists.
                StartCoroutine(DropTreasure());
                yield return new WaitForSeconds(1.0f);
            }

            //スキルを終了する
            SkillActivateManager.Instance().ClearBuffs(false);

            // 勝利フェイズ前処理
            yield return VictoryCameraPreparation();
            //勝利風カメラ
            BattleCamera.Instance().IsActiveVictoryCamera(true);
            //指揮官の勝利アニメーション
            VictoryUnitAnimation();

            GlobalData.UserData user = GlobalData.GetUserData();
            // The voice of the first sortie ally's card plays only when tutorial_step is 0.
            if(user.tutorial_step == 0){
                AudioManager.VOICE_TYPE type = AudioManager.VOICE_TYPE.VOICE_14;
                UnitParameter para = UnitDataManager.Instance().SoltieAllyList[0].UnitParameter.Value;
                AudioMain.PlayVoice(type, para.fix.card_id);
            }
            yield return new WaitForSeconds(0.5f);

            // タッチ待機
            StartCoroutine(SpineAnimManager.Instance().AnimEndWait(SPINE_TYPE.VICTORY));
            AudioMain.PlaySE_Battle(0, AudioMain.SE_BATTLE.VICTORY);

            // Finish is started as a coroutine on PhaseManager, so the result flow runs on there
            // after this Initialize returns.
            StartCoroutine(PhaseManager.Instance().Finish(PHASE.VICTORY));
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void Final() { }

        /// <summary>
        /// 勝利時カメラの準備
        /// </summary>
        /// <returns>コルーチン</returns>
        private IEnumerator VictoryCameraPreparation()
        {
            // Time speed returns to SPEED1 and the battle timer stops before the one-second pause.
            // Unit shadows are hidden and the ally parent is tilted 25 degrees on Z only after the
            // pause.
            TimeManager.Instance().SetTimeSpeed(TIME_SPEED.SPEED1);
            _SpineObject.SetActive(false);
            _UIObject.SetActive(false);
            _ActiveLaneObject.SetActive(false);
            BATTLEMAIN.BattleTimer.IsMeasure = false;
            yield return new WaitForSeconds(1.0f);
            UnitShadowParent.SetActive(false);
            _AllyObject.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 25.0f);
        }

        /// <summary>
        /// 勝利フェイズのユニットアニメーション
        /// </summary>
        private void VictoryUnitAnimation()
        {
            //勝利したウェーブのソルティを取得
            int waveValue = PhaseManager.Instance().NowPhaseValue;
            //ヘックスオブジェクトの非表示
            _MapProvider.GetMapDataAry[waveValue].fieldObjData.hexParent.SetActive(false);
            // Each sortie ally i is placed at victory position i with its height set to 0, so the
            // array needs at least as many entries as there are sortie allies.
            Vector3[] posAry = _MapProvider.GetMapDataAry[waveValue].fieldPosData.victoryPosAry;
            List<UnitCore> soltieList = UnitDataManager.Instance().SoltieAllyList;
            //指揮官の勝利ポーズ
            for(int i = 0;i < soltieList.Count;i++){
                posAry[i].y = 0.0f;
                soltieList[i].SetPos(posAry[i]);
                soltieList[i].Model.SetFacial(FACIAL_MODE.SMILIING);
                soltieList[i].SetRot(Utility.GetRotVictory());
                // Each unit animates in its own coroutine, so all allies pose at once.
                StartCoroutine(UnitAnimation(soltieList[i]));
            }
        }

        private IEnumerator UnitAnimation(UnitCore unit)
        {
            // ChangeAnimWait waits for WIN before switching to IDLE.
            yield return unit.Anim.ChangeAnimWait(MOTION_STATE.WIN);
            yield return unit.Anim.ChangeAnimWait(MOTION_STATE.IDLE);
        }

        /// <summary>
        /// 獲得お宝処理
        /// </summary>
        /// <returns>コルーチン</returns>
        private IEnumerator DropTreasure()
        {
            GameObject obj = TreasureManager.Instance().GetInstTreasure();
            // When there is no treasure to show the coroutine ends at once. Otherwise a clone
            // plays until state 0 of its Animator reaches 0.99 normalized time and is then
            // destroyed.
            if(obj == null) {
                yield break;
            }
            obj = GameObject.Instantiate(obj) as GameObject;
            GameObjectEx.SetLayerRecursively(obj, "3D");
            var anim = obj.GetComponent<Animator>();

            AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.TRESURE);

            while(anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f) {
                yield return null;
            }

            GameObject.Destroy(obj);
            yield return null;
            obj = null;
        }
    }
}
