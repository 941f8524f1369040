/*
 * A singleton that holds the wave counter and moves the battle between phase objects. Init stores
 * the wave count and, outside exercise and special battles, rolls the drop items into itemData.
 * ChangePhase finalises the current phase object and starts the new one's Initialize coroutine.
 * NextWaveProcess sends the last wave to VICTORY and others to PARTY_OUT, whose phase advances the
 * count with NextWaveCount. Finish records the result and the three goals, logs the battle, rolls
 * campaign gold, adds the result scene and waits for its dialog. The static load properties read
 * DataLoadManager flags using the current wave index.
 */
using UnityEngine;
using System.Collections;
using Battle.Script.GameManager.Phase;
using Battle.Script.Maps;
using Battle.Script.Process;
using System.Collections.Generic;
using Battle.Script.UIs.Menus;
using Battle.Script.Result;
using Battle.Script.Units;
using Battle.Script.UIs.ActiveUnit;
using Battle.Script.Objects.Treasures;
using Battle.Script.UIs.Waves;
using Battle.Script.UIs;

namespace Battle.Script.GameManager.Phase
{
    public class PhaseManager : MonoBehaviour
    {
        #region Serialize variables

        /// <summary>
        /// 敵登場フェイズ
        /// </summary>
        [SerializeField]
        private PhaseBattleIn _PartyIn = null;
        /// <summary>
        /// 敵撤退フェイズ
        /// </summary>
        [SerializeField]
        private PhaseBattleOut _PartyOut = null;
        /// <summary>
        /// 戦闘メインフェイズ
        /// </summary>
        [SerializeField]
        private PhaseBattleMain _BattleMain = null;
        /// <summary>
        /// 勝利
        /// </summary>
        [SerializeField]
        private PhaseBattleVictory _Victory = null;
        /// <summary>
		/// マップ
		/// </summary>
        [SerializeField]
        private MapDataProvider _MapProvider = null;
        /// <summary>
        /// リザルト
        /// </summary>
        [SerializeField]
        private MvpElection _MvpElection = null;
        /// <summary>
        /// 指揮官スキル設定UIプレゼンター
        /// </summary>
        [SerializeField]
        private ActiveUnitView _ActiveUnitView = null;
        #endregion Serialize variables

        /// <summary>
        /// 戦闘メインフェイズへ移行した際に呼ばれる関数デリゲート
        /// </summary>
        public delegate void PhaseHandler();

        /// <summary>
        /// 戦闘開始デリゲート
        /// </summary>
        public static PhaseHandler OnBattleStart;

        /// <summary>
        /// 戦闘ウェーブカウント
        /// </summary>
        private ushort m_NowPhaseValue = 0;
        /// <summary>
        /// 戦闘ウェーブ上限
        /// </summary>
        private ushort m_PhaseValueMax = 0;

        /// <summary>
        /// 現在のフェイズ
        /// </summary>
        private PHASE m_NowPhase = PHASE.NONE;
        /// <summary>
        /// 現フェイズの実体
        /// </summary>
        private PhaseBattleBase m_NowBase = null;

        /// <summary>
        /// ドロップアイテム
        /// </summary>
        public GlobalData.ItemData[] itemData = new GlobalData.ItemData[0];

        /// <summary>
        /// シングルトン
        /// </summary>
        private static PhaseManager s_Instance = null;

        /// <summary>
        /// 今のマップのロードが終了しているか?
        /// </summary>
        public static bool CurrentMapIsLoaded{
            get{
                if(s_Instance == null){
                    return false;
                }
                // Returns false until the singleton exists; otherwise it reports whether the map
                // for the current wave index has been created.
                return DataLoadManager.s_Loads.map_Created[s_Instance.m_NowPhaseValue];
            }
        }
        
        /// <summary>
        /// 今のマップのカットインスプライトシートがロード終了しているか?
        /// </summary>
        public static bool CurrentCutInSpritesAreLoaded{
            get{
                if(s_Instance == null){
                    return false;
                }
                //フェーズ1(ソルティ指揮)なら
                if(s_Instance.m_NowPhaseValue == 0){
                    // Wave 0 uses the single cut-in flag. Later waves need every delayed cut-in
                    // flag to be true, and a null or empty array counts as loaded. For example,
                    // {true, false} gives false.
                    return DataLoadManager.s_Loads.cutInSprites_Created;
                }
                //遅延ロード対象がなければロード済み
                if(DataLoadManager.s_Loads.delayedCutInSprites_Created == null || DataLoadManager.s_Loads.delayedCutInSprites_Created.Length == 0  ){
                    return true;
                }
                bool ret = true;
                // The loop does not stop at the first false entry, but the result is the same.
                for(int i=0;i<DataLoadManager.s_Loads.delayedCutInSprites_Created.Length;i++){
                    if(!DataLoadManager.s_Loads.delayedCutInSprites_Created[i]){
                        ret = false;
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        /// <returns></returns>
        public static PhaseManager Instance()
        {
            return s_Instance;
        }


        /// <summary>
        /// 戦闘ウェーブ現在のカウント
        /// </summary>
        public ushort NowPhaseValue
        {
            get{ return m_NowPhaseValue; }
        }

        /// <summary>
        /// 戦闘ウェーブ上限数取得
        /// </summary>
        public ushort PhaseValueMax
        {
            get { return m_PhaseValueMax; }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(ushort maxPhase)
        {
            // Resets the counter to wave 0 and sends the same maximum to WaveManager for the wave
            // display.
            m_PhaseValueMax = maxPhase;
            m_NowPhaseValue = 0;
            //UI用のウェーブ数設定
            WaveManager.Instance().SetMax(maxPhase);
            //ミッション戦はドロップ処理を行わない
            if(!GlobalData.m_PreBattleData.is_exercises && !GlobalData.m_PreBattleData.is_special ){
                // The drop roll happens once here, before any phase runs. Finish later passes the
                // resulting itemData to the result dialog.
                MapRewardDrop();
            }
        }

        /// <summary>
        /// フェイズ移行処理
        /// </summary>
        /// <param name="phase">切り替える位相</param>
        public void ChangePhase(PHASE phase)
        {
            m_NowPhase = phase;
            if(m_NowBase != null){
                // The previous phase object's Final runs before the new phase object is chosen.
                m_NowBase.Final();
            }
            // Only these four values assign a phase object; for any other value m_NowBase keeps
            // its previous value.
            switch(phase)
            {
                case PHASE.PARTY_IN:
                {
                    m_NowBase = _PartyIn;
                }
                break;

                case PHASE.BATTLEMAIN:
                {
                    //戦闘開始前の準備処理
                    if (OnBattleStart != null)
                    {
                        // OnBattleStart subscribers run synchronously, before the main battle
                        // phase's Initialize starts.
                        OnBattleStart.Invoke();
                    } // !デリゲート呼び出し

                    m_NowBase = _BattleMain;
                }
                break;

                case PHASE.PARTY_OUT:
                {
                    m_NowBase = _PartyOut;
                }
                break;

                case PHASE.VICTORY:
                {
                    m_NowBase = _Victory;
                }
                break;
            }

            if(m_NowBase != null){
                // Initialize runs as a coroutine on this manager, so ChangePhase returns before
                // the phase sequence has finished. Phases such as PhaseBattleOut call ChangePhase
                // from inside their own Initialize to chain to the next phase.
                StartCoroutine(m_NowBase.Initialize());
            }
        }

        /// <summary>
        /// フェイズを移す処理
        /// </summary>
        public void NextWaveProcess()
        {
            // The sum is computed as int, so the ushort counter cannot wrap here. For example,
            // with three waves, counts 0 and 1 lead to PARTY_OUT and count 2 leads to VICTORY.
            if(m_NowPhaseValue + 1 == m_PhaseValueMax)
            {
                //勝利画面
                ChangePhase(PHASE.VICTORY);
            }
            else
            {
                //撤退フェイズ
                ChangePhase(PHASE.PARTY_OUT);
            }
        }

        /// <summary>
        /// 次のウェーブへのカウントを進める
        /// </summary>
        public void NextWaveCount()
        {
            // Called by PhaseBattleOut before the map-load check; there is no upper bound check
            // here.
            m_NowPhaseValue += 1;
        }


        /// <summary>
        /// 勝敗確定
        /// </summary>
        /// <returns></returns>
        public IEnumerator Defeat(){
            yield return Finish(PHASE.DEFEAT);
        }

        /// <summary>
        /// リザルト出現
        /// </summary>
        /// <param name="result">勝敗</param>
        public IEnumerator Finish(PHASE result)
        {
            // When SceneManager has no instance, nothing is recorded and no result screen opens.
            if(SceneManager.IsCreateInstance())
            {
                _ActiveUnitView.IsActiveSpineCmd(false);
                //負けたかどうか
                if(result == PHASE.DEFEAT){
                    //ボス指揮官を先頭に
                    UnitCore unit;
                    // On defeat the voice comes from the first fallen ally if any ally has fallen,
                    // otherwise from the first sortie ally.
                    if(UnitDataManager.Instance().FallOutAllyList.Count > 0){
                        unit = UnitDataManager.Instance().FallOutAllyList[0];
                    }
                    else{
                        unit = UnitDataManager.Instance().SoltieAllyList[0];
                    }
                    AudioManager.VOICE_TYPE type = AudioManager.VOICE_TYPE.VOICE_15;
                    UnitParameter para = unit.UnitParameter.Value;
                    AudioMain.PlayVoice(type, para.fix.card_id);
                }
                //終り値格納
                ServerData.QuestResult q_result = SceneManager.GetDataManager().QuestResult;
                // Stored as 1 for VICTORY and 0 for any other phase value.
                q_result.result = (byte)(result == PHASE.VICTORY ? 1 : 0);

                //勝利条件の達成状況
                bool[] combatTarget = new bool[3];
                // The goals are evaluated only on victory; on defeat all three entries stay false.
                if(result == PHASE.VICTORY) {
                    combatTarget[0] = CombatTarget(GlobalData.m_PreBattleData.goal0);
                    combatTarget[1] = CombatTarget(GlobalData.m_PreBattleData.goal1);
                    combatTarget[2] = CombatTarget(GlobalData.m_PreBattleData.goal2);
                }
                //経過時間取得
                float timer = BATTLEMAIN.BattleTimer.Timer;
                //戦闘情報送信
                if(EventLog.CurrentBattle != null) {
                    EventLog.CurrentBattle.Victory = result == PHASE.VICTORY;
                    EventLog.CurrentBattle.Duration = timer;
                    // PVP battles still get Victory and Duration set, but achievements are not
                    // filled in and LogBattleResult is not called.
                    if(EventLog.CurrentBattle.Type != "PVP") {
                        EventLog.CurrentBattle.Achievements = new bool[] {
                            combatTarget[0], combatTarget[1], combatTarget[2]
                        };
                        EventLog.LogBattleResult();
                    }						
                }

                //キャンペーン獲得ゴールド量
                uint drop_gold = 0;
                //ミッションでは該当アイテムは手に入らない
                if(!GlobalData.m_PreBattleData.is_exercises){
                    // Gold drops only on a win when drop_gold is greater than 0, with chance
                    // drop_gold_per. For example, with a value of 30, the gold is granted when
                    // RandVal(100) returns less than 30.
                    if(q_result.result == 1){//勝利時のみ
                        if(GlobalData.m_PreBattleData.drop_gold > 0){
                            int rand = GlobalData.m_PreBattleData.drop_gold_per;
                            if(RandManager.RandVal(100) < rand){
                                drop_gold = GlobalData.m_PreBattleData.drop_gold;
                            }
                        }
                    }else{//敗北時はなし
                        // On a loss every item slot is reset to id 0 and count 0, but the array
                        // keeps its length.
                        for(int i = 0;i < itemData.Length;i++) {
                            itemData[i] = new GlobalData.ItemData();
                            itemData[i].item_id = 0;
                            itemData[i].num = 0;
                        }
                    }
                }
                else{
                    // Exercise battles pass an empty item array. This branch tests only
                    // is_exercises, while Init also skipped the roll for special battles.
                    itemData = new GlobalData.ItemData[]{};
                }

                SceneManager.SetSceneAdd(SceneManager.GAME_SCENE.RESULT, SceneManager.TRANS_EFFECT.NONE);
                MenuMain.m_isSceneResult = true;
                MenuMain.NoDisplay();
                // Yields one frame after adding the result scene, then polls each frame until
                // ResultDlgMng returns the dialog. There is no timeout.
                yield return null;
                //リザルトのロードが終わるまで
                ResultDlg resultDlg = null;
                while(resultDlg == null){
                    resultDlg = ResultDlgMng.GetResultDlg();
                    yield return null;
                }
                resultDlg.Init();
                ulong mvpNo = 0;
                // When the sortie has a boss, the MVP comes from BossBreakNo; otherwise it comes
                // from SetLastAttackNo.
                if(UnitDataManager.Instance().IsSoltieBoss()) {
                    mvpNo = _MvpElection.BossBreakNo();
                }
                else {
                    mvpNo = _MvpElection.SetLastAttackNo();//MVP選出
                }
                bool isBossMap = true;//ボスマップかの判定
                ushort bossLV = GlobalData.GetUnitLv(GlobalData.m_PreBattleData.boss_exp);
                SceneManager.IsMainCamera(true);
                // The current wave index is passed along with the rolled items and gold, and the
                // coroutine waits until the dialog finishes opening.
                yield return resultDlg.OpenResultDlg(GlobalData.m_PreBattleData.map_id, q_result.result, m_NowPhaseValue, combatTarget, itemData, mvpNo, isBossMap, bossLV, timer, drop_gold);
                if(GlobalData.GetUserData().tutorial_step != 0){
                    // The tutorial advances only when tutorial_step is not 0.
                    TuatrialManager.StaticGoNextTutorialStep(-1);
                }
            }
        }

        /// <summary>
        /// 勝利条件取得
        /// </summary>
        /// <param name="kind">勝利条件種類</param>
        /// <returns></returns>
        private bool CombatTarget(GlobalData.GOAL_KIND kind)
        {
            // Each goal kind checks either a PerformanceTarget flag or the ally formation in
            // UnitAllyAry. The "includes" kinds return true on the first unit with that terrain.
            // The "only" kinds return false on the first unit without it, so an empty formation
            // fails the "includes" kinds and passes the "only" kinds. NONE and any unlisted kind
            // give false.
            switch(kind) {
                //初期達成
                case GlobalData.GOAL_KIND.INTTIAL_ACHIEVEMENT:
                return true;
                //誰も落とされてはいけない
                case GlobalData.GOAL_KIND.NO_ONE_CAN_FALL:
                return !PerformanceTarget.Instance().IsWhoDead;
                //スキル使用禁止
                case GlobalData.GOAL_KIND.WITHOUT_USING_SKILL_MOVES:
                return !PerformanceTarget.Instance().Use_Skill;
                //必殺技使用禁止
                case GlobalData.GOAL_KIND.WITHOUT_USING_SPECIAL_MOVES:
                return !PerformanceTarget.Instance().Use_SpecialSkill;
                //飛行物含める
                case GlobalData.GOAL_KIND.ORGANIZE_SKY_WEAPONS:
                for(int i = 0;i < UnitDataManager.Instance().UnitAllyAry.Length;i++) {
                    if(UnitDataManager.Instance().UnitAllyAry[i].fix.terrain == TERRAIN.SKY) {
                        return true;
                    }
                }
                return false;

                //全部飛行物
                case GlobalData.GOAL_KIND.ORGANIZED_WITH_SKY_WEAPONS_ONLY:
                for(int i = 0;i < UnitDataManager.Instance().UnitAllyAry.Length;i++) {
                    if(UnitDataManager.Instance().UnitAllyAry[i].fix.terrain != TERRAIN.SKY) {
                        return false;
                    }
                }
                return true;

                //地上物含める
                case GlobalData.GOAL_KIND.ORGANIZED_LAND_WEAPONS:
                for(int i = 0;i < UnitDataManager.Instance().UnitAllyAry.Length;i++) {
                    if(UnitDataManager.Instance().UnitAllyAry[i].fix.terrain == TERRAIN.LAND) {
                        return true;
                    }
                }
                return false;

                //全部地上物
                case GlobalData.GOAL_KIND.ORGANIZED_ONLY_WITH_LAND_WEAPONS:
                for(int i = 0;i < UnitDataManager.Instance().UnitAllyAry.Length;i++) {
                    if(UnitDataManager.Instance().UnitAllyAry[i].fix.terrain != TERRAIN.LAND) {
                        return false;
                    }
                }
                return true;


                //海含める
                case GlobalData.GOAL_KIND.ORGANIZED_SEA_WEAPONS:
                for(int i = 0;i < UnitDataManager.Instance().UnitAllyAry.Length;i++) {
                    if(UnitDataManager.Instance().UnitAllyAry[i].fix.terrain == TERRAIN.OCEAN) {
                        return true;
                    }
                }
                return false;

                //全部海のユニット
                case GlobalData.GOAL_KIND.ORGANIZED_WITH_MARINE_VESSELS_ONLY:
                for(int i = 0;i < UnitDataManager.Instance().UnitAllyAry.Length;i++) {
                    if(UnitDataManager.Instance().UnitAllyAry[i].fix.terrain != TERRAIN.OCEAN) {
                        return false;
                    }
                }
                return true;

                //編成上限
                case GlobalData.GOAL_KIND.FIVE_UNITS:
                // Passes only with exactly five units; the next kind passes with four or fewer.
                if(UnitDataManager.Instance().UnitAllyAry.Length == 5) {
                    return true;
                }
                return false;
                //編成枠
                case GlobalData.GOAL_KIND.FOUR_UNITS_LESS:
                if(UnitDataManager.Instance().UnitAllyAry.Length <= 4) {
                    return true;
                }
                return false;
                //フレンド不在
                case GlobalData.GOAL_KIND.NONE_FRIENDS:
                for(int i = 0;i < UnitDataManager.Instance().UnitAllyAry.Length;i++) {
                    // Any unit with a nonzero friend_user_id fails this goal.
                    if(UnitDataManager.Instance().UnitAllyAry[i].friend_user_id != 0) {
                        return false;
                    }
                }
                return true;

                //条件なし
                case GlobalData.GOAL_KIND.NONE:
                return false;
            }
            return false;
        }

        #region Monobehaviourから継承
        private void Awake()
        {
            // The first instance registers itself. Later ones destroy only this component, not
            // their GameObject.
            if(s_Instance == null){
                s_Instance = this;
            }
            else{
                GameObject.Destroy(this);
            }
        }

        void OnDestroy()
        {
            // The static reference is cleared only if this object is the registered instance.
            if (s_Instance == this) s_Instance = null;
        }

        #endregion Monobehaviourから継承

        /// <summary>
        /// ドロップアイテム算出
        /// </summary>
        private void MapRewardDrop()
        {
            // レア度の初期化
            for(int i = 0;i < _MapProvider.GetServerMapData.drop_tresure_rare.Length;++i){
                // Resets the highest rarity recorded for each enemy group to 0 before rolling.
                _MapProvider.GetServerMapData.drop_tresure_rare[i] = 0;
            }
            if(_MapProvider.GetServerMapData.drop_item_no != null) {
                // Length of a two-dimensional array counts all of its elements. For example, a 3×4
                // drop table gives 12 slots, which is enough for every roll to succeed.
                itemData = new GlobalData.ItemData[_MapProvider.GetServerMapData.drop_item_no.Length];
            }
            else {
                itemData = new GlobalData.ItemData[0];
            }

            for(int i = 0;i < itemData.Length;i++) {
                itemData[i] = new GlobalData.ItemData();
                itemData[i].item_id = 0;
                itemData[i].num = 0;
            }
            int count = 0;
            // Every group rolls each of its drop_wave_num entries independently.
            if(itemData.Length != 0) {

                //敵グループ
                for(int i = 0;i < _MapProvider.GetServerMapData.drop_wave_num.Length;i++) {
                    //ドロップ判定
                    int dropNum = _MapProvider.GetServerMapData.drop_wave_num[i];
                    for(int k = 0;k < dropNum;k++) {
                        int itemNo = _MapProvider.GetServerMapData.drop_item_no[i, k];
                        int dropRand = 0;
                        // Sets a base percent by rarity: 1→65, 2→25, 3→9, 4→1, and any other
                        // value→0. The bonus is then added. For example, rarity 2 with a bonus of
                        // 5 gives 30, so the item drops when RandVal(100) returns less than 30.
                        switch(GlobalData.m_PreBattleData.item_rare[itemNo])
						{
							//銅
							case 1:
								dropRand = 65;
								break;

							//銀
							case 2:
								dropRand = 25;
								break;

							//金
							case 3:
								dropRand = 9;
								break;

							//ダイヤ
							case 4:
								dropRand = 1;
								break;
                        }
                        dropRand += GlobalData.m_PreBattleData.bonus_plus_drop_per;
                        int dropVal = RandManager.RandVal(100);
                        if(dropVal < dropRand) {
                            //お宝設定
                            ushort rare = 0;
                            // The treasure colour is chosen by item slot number: slots 0 and 1
                            // give 1, slot 2 gives 2 and slot 3 gives 3. Any other slot gives 0,
                            // so it never raises the group's recorded rarity.
                            switch(itemNo) {
                                //経験値は緑
                                case 0:rare = 1;
                                break;
                                case 1:rare = 1;
                                break;
                                //スキルアイテムは青
                                case 2:rare = 2;
                                break;
                                //ダイヤモンド
                                case 3:rare = 3;
                                break;
                            }
                            //上限補正
                            if(rare > 3) {
                                rare = 3;
                            }

                            ushort idx = (ushort)i;
                            //レア度格納
                            if(rare > _MapProvider.GetServerMapData.drop_tresure_rare[idx]) {
                                _MapProvider.GetServerMapData.drop_tresure_rare[idx] = rare;
                            }
                            // Successful drops are packed at the front of itemData in roll order;
                            // unused slots keep id 0 and count 0.
                            int index = _MapProvider.GetServerMapData.drop_item_no[i, k];
                            //ドロップアイテム算出
                            itemData[count].item_id = GlobalData.m_PreBattleData.item_id[index];
                            itemData[count].num = GlobalData.m_PreBattleData.item_num[index];
                            itemData[count].rare = (byte)GlobalData.m_PreBattleData.item_rare[index];
                            count++;
                        }
                    }

                }
            }
        }
    }
}
