/*
 * Sets up the main battle phase: it initialises turn order, sets up the lane view for the wave,
 * updates target icon positions, advances the active lane and lets the battle timer run.
 * Initialize finishes after one frame.
 */
using UnityEngine;
using System.Collections;

using Battle.Script.UIs.ActiveLanes;
using Battle.Script.Maps;
using Battle.Script.Units;
using Battle.Script.Anims;

namespace Battle.Script.GameManager.Phase
{
	public class PhaseBattleMain : PhaseBattleBase
	{
		[SerializeField] private TargetIconManager _TargetMg;
		[SerializeField] private ActiveLaneView _ActiveView;

		public static bool m_IsFirstTime = false;

		public override IEnumerator Initialize()
		{
			UnitTurnManager.Instance().Init();
			_ActiveView.WaveStartSetting();

			_TargetMg.PostionUpdate();

			ActiveLaneManager.Instance().Model.OnNext();
			BATTLEMAIN.BattleTimer.IsMeasure = true;

			// Static flag: once the first main phase has run, it stays true for the rest of the
			// process.
			if (!m_IsFirstTime) {
				m_IsFirstTime = true;
			}
			yield return null;

		}
		public override void Final()
		{

		}
	}
}
