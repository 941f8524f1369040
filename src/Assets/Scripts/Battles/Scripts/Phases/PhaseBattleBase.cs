/*
 * Contract for a battle phase: a coroutine Initialize that the phase runs through, plus a Final
 * hook.
 */
using UnityEngine;
using System.Collections;

namespace Battle.Script.GameManager.Phase
{
	public abstract class PhaseBattleBase : MonoBehaviour
	{
		public abstract IEnumerator Initialize();
		public abstract void Final();
	}
}
