/*
 * Runs the start of a wave. It places allies and enemies and shows the map. It waits for loading
 * flags in DataLoadManager, fades the screen in and walks the allies onto their hexes. On the
 * first wave it plays the opening animation and starts the battle timer, and on the last wave it
 * plays the boss warning. At the end it switches to BATTLEMAIN. Coroutines started here report
 * back through the m_MoveEndUnit counter.
 */
using UnityEngine;
using System.Collections;

using Battle.Script.UIs;
using Battle.Script.UIs.ActiveLanes;
using Battle.Script.UIs.Waves;
using Battle.Script.Units;
using Battle.Script.Maps;
using Battle.Script.Anims;
using Battle.Script.UIs.Numbers;
using Battle.Script.UIs.SkillBuffInfo;
using Battle.Script.UIs.Menus;
using Battle.Script.Skills;
using Battle.Script.ScriptableObjects;

namespace Battle.Script.GameManager.Phase
{
	public class PhaseBattleIn : PhaseBattleBase
	{
		[SerializeField] private MapDataProvider _MapProvider;
		[SerializeField] private Scriptable_Unit _TableUnit;
		[SerializeField] private MenuPresenter _MenuPresenter;

		/// <summary>
		/// Static, so it stays true across waves once set, and the one-time UI inits further down
		/// run only once per process.
		/// </summary>
		public static bool m_IsFirstTime = false;
		int m_MoveEndUnit;

		public override IEnumerator Initialize()
		{
			// Waits until any scene switch has finished before touching units or the camera.
			while (SceneManager.IsSwitchScene())
			{
				yield return null;
			}

			SceneManager.IsMainCamera(false);

			// Both sides are deployed before AfterAllDeployed, so each unit's AfterAddToBattle
			// runs with both lists already filled.
			DeploymentUnitAlly();
			DeploymentUnitEnemy();
			AfterAllDeployed();

			SkillActivateManager.Instance().Effects.PassiveEffectRefresh();
			DisplayMap();

			// The loop body runs once: it waits for the skill-name sprites and then breaks.
			while (true) {
				yield return new WaitUntil(() => DataLoadManager.s_Loads.skillName_Created);//BGが出現するまで一旦待つ
				break;
			}

			// The wave number shown is one-based, so phase value 0 shows as 1.
			WaveManager.Instance().SetNum(PhaseManager.Instance().NowPhaseValue + 1);
			ActiveLaneManager.Instance().Model.TurnClear();
			ActiveLaneManager.Instance().Model.SpeedSort();

			// The fade runs on its own and is not awaited; the unit walk-in starts at the same
			// time.
			StartCoroutine(FadeOut());

			// The counter is reset before the walk coroutines start. Each one adds 1 when it
			// finishes, and the loop below waits until the count reaches the number of allies.
			m_MoveEndUnit = 0;
			BATTLEMAIN.BattleTimer.IsMeasure = false;
			StartMoveAnimOrder();
			while (m_MoveEndUnit < UnitDataManager.Instance().SoltieAllyList.Count)
			{
				yield return null;
			}

			// First wave only: plays the wave sound and combat animation, and the battle timer is
			// reset and started only after that animation ends.
			if (PhaseManager.Instance().NowPhaseValue == 0) {
				AudioMain.PlaySE_Battle(AudioMain.SE_BATTLE.WAVE_ON);
				StartCoroutine(SpineAnimManager.Instance().ComBatWait());

				GlobalData.UserData user = GlobalData.GetUserData();
				if (user.tutorial_step == 0)
				{
					int type;
					type = (int)AudioManager.VOICE_TYPE.BATTLE_OH;
					// Uses the first ally's card id for the voice, so at least one ally must be
					// present when tutorial_step is 0.
					UnitParameter unit = UnitDataManager.Instance().SoltieAllyList[0].UnitParameter.Value;
					AudioMain.PlayVoice((AudioManager.VOICE_TYPE)type, unit.fix.card_id);
				}

				yield return SpineAnimManager.Instance().AnimEndWait(SPINE_TYPE.COMBAT, 3);
				BATTLEMAIN.BattleTimer.Init();
				BATTLEMAIN.BattleTimer.IsMeasure = true;
			}

			// Last wave check. For example, with PhaseValueMax 3 this is true when NowPhaseValue
			// is 2.
			if (PhaseManager.Instance().NowPhaseValue + 1 == PhaseManager.Instance().PhaseValueMax)
			{

				AudioMain.PlaySE_Battle(AudioMain.SE_BATTLE.WARRNING);
				yield return SpineAnimManager.Instance().AnimEndWait(SPINE_TYPE.BOSS, 2);
			}

			// Also runs once: it waits for effects and then bullets before the menu is enabled and
			// the phase changes.
			while (true) {
				yield return new WaitUntil(() => DataLoadManager.s_Loads.effect_Created);//エフェクトが表示される前に一旦待つ
				yield return new WaitUntil(() => DataLoadManager.s_Loads.bullet_Created);//射出Objがとぶまで一旦待つ
				break;
			}

			if (!m_IsFirstTime) {
				NumberSpineManager.Instance().Init();
				BattleSkillBuffInfoManager.Instance().Init();
				m_IsFirstTime = true;
			}
				
			_MenuPresenter.Model.SetIsMenuCmd(true);
			PhaseManager.Instance().ChangePhase(PHASE.BATTLEMAIN);
		}

		public override void Final()
		{

		}

		/// <summary>
		/// Calls AfterAddToBattle on every ally, then on every enemy.
		/// </summary>
		void AfterAllDeployed()
		{
			UnitDataManager udm = UnitDataManager.Instance();
			for (var i = 0; i < udm.SoltieAllyList.Count; i++)
			{
				udm.SoltieAllyList[i].AfterAddToBattle();
			}
			for (var i = 0; i < udm.SoltieEnemList.Count; i++)
			{
				udm.SoltieEnemList[i].AfterAddToBattle();
			}
		}

		private void DeploymentUnitAlly()
		{
			UnitDataManager udm = UnitDataManager.Instance();
			var allyList = udm.SoltieAllyList;
			for (var i = 0; i < allyList.Count; i++)
			{
				// Each ally is placed at its formation hex, with a standby offset along x taken
				// from the unit table; StartMoveUnit later walks it back onto the hex.
				allyList[i].AddAllyToBattle(_MapProvider.GetHexPosition(SIDE.ALLY, allyList[i].UnitParameter.Value.form_id), new Vector3(_TableUnit.standby_distance,0f,0f));
			}
		}

		public void StartMoveAnimOrder()
		{
			UnitDataManager udm = UnitDataManager.Instance();
			// Start delays are indexed by the ally's list position, so this table covers up to
			// five allies.
			float[] delayList = new float[5]{ 0f, 0.6f, 0.3f, 0.8f, 0.7f};
			var allyList = udm.SoltieAllyList;
			for (var i = 0; i < allyList.Count; i++)
			{
				StartCoroutine(StartMoveUnit (allyList[i], delayList [i]));
			}
		}

		/// <summary>
		/// Waits for the delay, then steps the unit toward its hex by mapMoveSpeed each frame. The
		/// step count is capped at the distance divided by the speed. For example, a distance of 10
		/// at speed 0.5 allows up to 20 steps. The loop stops once count drops to 1 or the unit is
		/// within one step of the hex. SetPos then snaps the unit exactly onto the hex.
		/// </summary>
		IEnumerator StartMoveUnit(UnitCore unit, float delayTime)
		{
			yield return new WaitForSeconds (delayTime);
			yield return unit.Anim.ChangeAnim (MOTION_STATE.MOVEWAVE);
			float distX = unit.Model.transform.position.x - _MapProvider.GetHexPosition(SIDE.ALLY, unit.UnitParameter.Value.form_id).x;
			int count = (int)(distX / _TableUnit.mapMoveSpeed);
			while (count > 1 && unit.Pos.Value.x > _MapProvider.GetHexPosition (SIDE.ALLY, unit.UnitParameter.Value.form_id).x + _TableUnit.mapMoveSpeed) 
			{
				unit.AddPos (new Vector3(-_TableUnit.mapMoveSpeed,0f, 0f));
				count--;
				yield return null;
			}
			unit.SetPos (_MapProvider.GetHexPosition (SIDE.ALLY, unit.UnitParameter.Value.form_id));
			yield return unit.Anim.ChangeAnim (MOTION_STATE.POSTUREATK);
			// Signals Initialize that this ally has arrived and is in attack pose.
			m_MoveEndUnit ++;
		}
	

		/// <summary>
		/// Replaces the enemy roster with the units saved for the current wave. It then places each
		/// one on its formation hex and sets its form.
		/// </summary>
		private void DeploymentUnitEnemy()
		{
			UnitDataManager udm = UnitDataManager.Instance();
			int wave = PhaseManager.Instance().NowPhaseValue;
			var enemyList = udm.SoltieEnemList;
			// Goes from the last index down, so the remaining indices stay valid if deleting
			// shrinks the list.
			for (var i = enemyList.Count - 1; i >= 0; --i)
			{
				udm.DeleteSoltieUnit(enemyList[i]);
			}
			udm.DeleteFallOutUnits();
			for (var i = 0; i < udm.EnemySaveData.Length; i++)
			{
				// 登場wave一緒なら出撃
				// SoltieWaveは0始まり
				if (udm.EnemySaveData[i].SoltieWave == wave)
				{
					udm.RegistSoltieUnit(udm.EnemySaveData[i]);
					udm.EnemySaveData[i].IsDisplay(true);
				}
			}

			// In a boss wave, form_id 0 gets ALL and every other enemy FORWARD. Otherwise form_id
			// 0 to 2 is FORWARD and 3 or more is REARGUARD; for example, form_id 4 gives
			// REARGUARD.
			for (var i = 0; i < enemyList.Count; i++)
			{
				enemyList[i].Hex_Id = enemyList[i].UnitParameter.Value.form_id;
				enemyList[i].SetPos(_MapProvider.GetHexPosition(SIDE.ENEM, enemyList[i].UnitParameter.Value.form_id));
				if(UnitDataManager.Instance().IsSoltieBoss())
				{
					if(enemyList[i].UnitParameter.Value.form_id == 0)
					{
						enemyList[i].Form = FORM_POSITION.ALL;
					}
					else
					{
						enemyList[i].Form = FORM_POSITION.FORWARD;
					}
				}
				else if (enemyList[i].UnitParameter.Value.form_id < 3)
				{
					enemyList[i].Form = FORM_POSITION.FORWARD;
				}
				else if (enemyList[i].UnitParameter.Value.form_id > 2)
				{
					enemyList[i].Form = FORM_POSITION.REARGUARD;
				}
				// The pose animation starts without being awaited, so all enemies switch at the
				// same time.
				StartCoroutine(enemyList[i].Anim.ChangeAnim(MOTION_STATE.POSTUREATK));
			}
		}

		private void DisplayMap()
		{
			_MapProvider.PhaseMapOpen();
		}

		/// <summary>
		/// Starts a fade-out with a step of 0.05 alpha per frame, about 20 frames from full
		/// opacity, and finishes when FadeManager reports the fade done.
		/// </summary>
		private IEnumerator FadeOut()
		{
			FadeManager.FadeOut(0.05f);
			while(FadeManager.IsFading)
			{
				yield return null;
			}
		}
	}
}
