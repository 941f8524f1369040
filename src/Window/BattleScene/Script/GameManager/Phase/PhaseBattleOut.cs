/*
 * Runs the transition after a wave that is not the last one has been cleared. Initialize runs a
 * fixed sequence: it turns off the menu command and battle timer and starts the treasure drop in
 * parallel. It then waits for the first sortie ally's bomb throw, starts the explosion and the
 * field-object hide, and walks every sortie ally off to the left. After a fade-in, buff clearing
 * and closing the phase map, it advances PhaseManager's wave count, waits behind a loading dialog
 * until that wave's map is created, and switches to PARTY_IN. The bomb's break point and the
 * explosion effect use the same world position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Battle.Script.Process;
using Battle.Script.Units;
using Battle.Script.Objects.Treasures;
using Battle.Script.Skills;
using Battle.Script.Bullets;
using Battle.Script.Effects;
using Battle.Script.Maps;
using Battle.Script.Anims;
using Battle.Script.ScriptableObjects;
using Battle.Script.UIs.Menus;

namespace Battle.Script.GameManager.Phase
{
    /// <summary>
    /// 戦闘終了フェイズ
    /// </summary>
    public class PhaseBattleOut : PhaseBattleBase
    {
        /// <summary>
        /// バトルプロセスプロバイダー
        /// </summary>
        [SerializeField]
        private BattleProsProvider _ProsProvider = null;
        /// <summary>
        /// マップデータプロバイダー
        /// </summary>
        [SerializeField]
        private MapDataProvider _MapProvider = null;
        /// <summary>
        /// ユニットテーブル
        /// </summary>
        [SerializeField]
        private Scriptable_Unit _TableUnit = null;
        /// <summary>
        /// メニュー
        /// </summary>
        [SerializeField]
        private MenuPresenter _MenuPresenter = null;

        /// <summary>
        /// 撤退したユニットの人数
        /// </summary>
        private int m_MoveEndUnit;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns>コルーチン</returns>
        public override IEnumerator Initialize()
        {
            // Menu command input and battle timer measuring are switched off for the whole
            // transition; nothing in this class switches them back on.
            _MenuPresenter.Model.SetIsMenuCmd(false);
            BATTLEMAIN.BattleTimer.IsMeasure = false;

            // 勝敗ボードのお宝獲得演出
            StartCoroutine(DropTreasure());
            // ボム投擲
            yield return ThrowBomb();

            // ステージ画像爆発演出
            StartCoroutine(RemoveDuringExplosion());

            // ObjectDestruction fires right after the bomb flight ends, at the moment
            // RemoveDuringExplosion starts its one-second wait, so the field object disappears
            // about when this wait ends and the units start walking.
            ObjectDestruction();
            yield return new WaitForSeconds(1.0f);

            // ユニット移動
            EndMoveAnimOrder();

            // フェードイン
            yield return FadeIn();
            SkillActivateManager.Instance().ClearBuffs(true);
            NoneDisplayMap();

            // NextWaveCount has to come before CurrentMapIsLoaded is read, because that property
            // indexes map_Created with the current wave count. For example, after wave 0 is
            // cleared the check reads map_Created[1].
            PhaseManager.Instance().NextWaveCount();
            if(!PhaseManager.CurrentMapIsLoaded) {
                // The loading dialog appears only when the next map is still being created; the
                // loop then yields one frame at a time until the flag becomes true.
                LoadWaitDlgManager.LoadStart(true, 0.5f);
                while(!PhaseManager.CurrentMapIsLoaded) {
                    yield return null;
                }
                LoadWaitDlgManager.LoadEnd();
            }
            // ChangePhase calls this phase's Final and then starts the Initialize coroutine of the
            // PARTY_IN phase object.
            PhaseManager.Instance().ChangePhase(PHASE.PARTY_IN);
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void Final() { }

        /// <summary>
        /// オブジェクト破壊
        /// </summary>
        private void ObjectDestruction()
        {
            // The land effect and land blast sound play only for TERRAIN.LAND; every other terrain
            // takes the sea branch. The position is the same as breakPos in ThrowBomb.
            if(_MapProvider.GetPhaseTerrain() == TERRAIN.LAND) {
                EffectManager.Instance().SetEffect(EFFECT_TYPE.EXP_LAND, new Vector3(-220.0f, 0.0f, -66.0f), string.Empty);
                AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.BLAST_LAND);
            } else {
                EffectManager.Instance().SetEffect(EFFECT_TYPE.EXP_SEA, new Vector3(-220.0f, 0.0f, -66.0f), string.Empty);
                AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.BLAST_SEA);
            }
            AudioMain.PlaySE_Atk_Effect(1, ATTACK_EFFECT_TYPE.HOUDAN);
        }

        /// <summary>
        /// 撤退時爆発演出
        /// </summary>
        /// <returns>コルーチン</returns>
        public IEnumerator RemoveDuringExplosion()
        {
            // This coroutine is started just before ObjectDestruction, so the one-second delay
            // counts from the explosion.
            yield return new WaitForSeconds(1.0f);
            // 撤退演出後にしか爆発演出はしないので、現在のウェーブカウントを利用する
            int waveValue = PhaseManager.Instance().NowPhaseValue;
            // NextWaveCount runs only after the fade-in later in Initialize, so this index is
            // still the wave that was just cleared.
            _MapProvider.GetMapDataAry[waveValue].fieldObjData.obj.SetActive(false);
        }

        /// <summary>
        /// ボム投擲
        /// </summary>
        /// <returns>コルーチン</returns>
        public IEnumerator ThrowBomb()
        {
            // Only the first sortie ally throws the bomb, so the sortie list must have at least
            // one unit.
            UnitCore unit = UnitDataManager.Instance().SoltieAllyList[0];
            yield return unit.Anim.ChangeAnim(MOTION_STATE.BOMB, false);
            BulletMoving bullet = BulletManager.Instance().GetInstanceBullet(ATTACK.TOUTEKI, TERRAIN.NONE);
            Vector3 breakPos = new Vector3(-220.0f, 0.0f, -66.0f);
            // BombThrowMotion runs alongside the bullet flight and returns the thrower to attack
            // posture once the bomb animation ends. This coroutine, and so Initialize, waits only
            // for MoveUpdate.
            StartCoroutine(BombThrowMotion(unit));
            // The bullet is moved with breakPos and the thrower's FingerBase position.
            yield return bullet.MoveUpdate(ATTACK.TOUTEKI, breakPos, unit.Model.FingerBase.transform.position, TERRAIN.NONE, false);
        }

        /// <summary>
        /// ボム投擲モーション
        /// </summary>
        /// <param name="unit">投擲ユニット</param>
        /// <returns>コルーチン</returns>
        private IEnumerator BombThrowMotion(UnitCore unit)
        {
            // Polls once per frame until the bomb motion reports that it has ended.
            while(!unit.Anim.IsAnimEnd) {
                yield return null;
            }
            yield return unit.Anim.ChangeAnim(MOTION_STATE.POSTUREATK, false);
        }

        /// <summary>
        /// ユニット移動
        /// </summary>
        public void EndMoveAnimOrder()
        {
            UnitDataManager manager = UnitDataManager.Instance();
            List<UnitCore> soltieList = manager.SoltieAllyList;
            // Each sortie ally gets its own coroutine, so all units walk at the same time and this
            // method returns without waiting for any of them.
            for(int i = 0; i < soltieList.Count; i++) {
                StartCoroutine(EndMoveUnit(soltieList[i]));
            }
        }

        /// <summary>
        /// ユニット移動の経過判定
        /// </summary>
        /// <param name="unit">対象ユニット</param>
        /// <returns>コルーチン</returns>
        private IEnumerator EndMoveUnit(UnitCore unit)
        {
            // ユニット移動開始
            yield return unit.Anim.ChangeAnim(MOTION_STATE.MOVEWAVE, false);
            // 移動距離
            float distX = _TableUnit.Victory_MoveOn;

            // The unit moves left by mapMoveSpeed each frame until Victory_MoveOn is used up. For
            // example, a distance of 300 and a speed of 10 give 30 frames. The last step is not
            // clipped, so a distance that is not a multiple of the speed overshoots by less than
            // one step. A distance of zero or less skips the walk.
            while(distX > 0.0f) {
                unit.AddPos(new Vector3(-_TableUnit.mapMoveSpeed, 0.0f, 0.0f));
                distX -= _TableUnit.mapMoveSpeed;
                yield return null;
            }
            yield return unit.Anim.ChangeAnim(MOTION_STATE.POSTUREATK, false);
            // Counts units that have finished the walk and returned to attack posture.
            m_MoveEndUnit++;
        }

        /// <summary>
        /// 獲得お宝処理
        /// </summary>
        /// <returns>コルーチン</returns>
        private IEnumerator DropTreasure()
        {
            GameObject obj = TreasureManager.Instance().GetInstTreasure();
            // When TreasureManager returns no treasure, the effect is skipped. Otherwise a clone
            // is instantiated and the returned object is left as it is.
            if(obj == null) {
                yield break;
            }
            obj = GameObject.Instantiate(obj) as GameObject;
            // Puts the clone and its children on the "3D" layer.
            GameObjectEx.SetLayerRecursively(obj, "3D");
            var anim = obj.GetComponent<Animator>();
            AudioMain.PlaySE_Battle(2, AudioMain.SE_BATTLE.TRESURE);

            // Waits until state 0 of the clone's Animator reaches 0.99 normalized time, then
            // destroys the clone.
            while(anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f) {
                yield return null;
            }

            Destroy(obj);
            yield return null;
            obj = null;
        }

        /// <summary>
        /// マップの非表示処理
        /// </summary>
        private void NoneDisplayMap()
        {
            _MapProvider.PhaseMapClose();
        }

        /// <summary>
        /// フェードイン
        /// </summary>
        /// <returns>コルーチン</returns>
        private IEnumerator FadeIn()
        {
            // Waits one second, starts the fade and then polls IsFading each frame, so Initialize
            // continues only after the fade has ended.
            yield return new WaitForSeconds(1.0f);
            FadeManager.FadeIn(0.05f);
            while(FadeManager.IsFading) {
                yield return null;
            }
        }
    }
}
