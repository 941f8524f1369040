/*
 * Maps an attacking weapon kind and a receiving weapon kind to a damage-style multiplier taken
 * from a fixed, hand-written table of pairs, with 1.0 for every pair the table does not list.
 */
namespace Battle.Script.Process {
	using UnityEngine;
	using UnityEngine.UI;
	using Battle.Script.Maps;
	using Battle.Script.Units;
	using Battle.Script.Effects;
	using Battle.Script.Skills;
	using Battle.Script.Anims;
	using Battle.Script.Cameras;
	using Battle.Script.UIs;
	
	public class ProsAttackBase : MonoBehaviour {
		/// <summary>
		/// Checks the attack kind first and then the receive kind inside that block, returning on
		/// the first match. The table is not symmetric: SENTOKI against BAKUGEKIKI gives 1.4, while
		/// BAKUGEKIKI against SENTOKI gives 0.6. No block lists its own kind as the receiver, so
		/// two units of the same kind always get 1.0.
		/// </summary>
		public float GetWeaponsComp(WEAPON_KIND attack, WEAPON_KIND receive) {
			if(attack == WEAPON_KIND.SENTOKI){
				if(receive == WEAPON_KIND.BAKUGEKIKI)		return 1.4f;
				if(receive == WEAPON_KIND.TAIKUSENSYA)		return 0.5f;
				if(receive == WEAPON_KIND.KUTHIKUKAN)		return 1.1f;
			}
			if(attack == WEAPON_KIND.BAKUGEKIKI){
				if(receive == WEAPON_KIND.SENTOKI)			return 0.6f;
				if(receive == WEAPON_KIND.SENSYA)			return 1.5f;
				if(receive == WEAPON_KIND.TAIKUSENSYA)		return 1.1f;
				if(receive == WEAPON_KIND.SENKAN)			return 1.2f;
				if(receive == WEAPON_KIND.KUBO)				return 1.2f;
				if(receive == WEAPON_KIND.KUTHIKUKAN)		return 1.5f;
				if(receive == WEAPON_KIND.SENSUIKAN)		return 1.3f;
			}
			// SENSYA has no entry for SENTOKI, KUTHIKUKAN or SENSUIKAN receivers, so those pairs
			// fall through to the neutral 1.0 below.
			if(attack == WEAPON_KIND.SENSYA){
				if(receive == WEAPON_KIND.BAKUGEKIKI)		return 0.5f;
				if(receive == WEAPON_KIND.TAIKUSENSYA)		return 1.5f;
				if(receive == WEAPON_KIND.SENKAN)			return 0.8f;
				if(receive == WEAPON_KIND.KUBO)				return 0.9f;
			}
			if(attack == WEAPON_KIND.TAIKUSENSYA){
				if(receive == WEAPON_KIND.SENTOKI)			return 1.5f;
				if(receive == WEAPON_KIND.BAKUGEKIKI)   	return 1.5f;
				if(receive == WEAPON_KIND.SENSYA)		  	return 0.5f;
				if(receive == WEAPON_KIND.SENKAN)		  	return 0.8f;
				if(receive == WEAPON_KIND.KUBO)			  	return 0.8f;
			}
			if(attack == WEAPON_KIND.SENKAN){
				if(receive == WEAPON_KIND.BAKUGEKIKI)		return 0.8f;
				if(receive == WEAPON_KIND.SENSYA)			return 1.2f;
				if(receive == WEAPON_KIND.TAIKUSENSYA)		return 1.2f;
				if(receive == WEAPON_KIND.KUBO)				return 1.3f;
				if(receive == WEAPON_KIND.KUTHIKUKAN)		return 1.5f;
			}
			if(attack == WEAPON_KIND.KUBO){
				if(receive == WEAPON_KIND.BAKUGEKIKI)		return 0.8f;
				if(receive == WEAPON_KIND.SENSYA)			return 1.1f;
				if(receive == WEAPON_KIND.TAIKUSENSYA)		return 1.1f;
				if(receive == WEAPON_KIND.SENKAN)			return 1.3f;
				if(receive == WEAPON_KIND.KUTHIKUKAN)		return 1.5f;
				if(receive == WEAPON_KIND.SENSUIKAN)		return 0.8f;
			}
			if(attack == WEAPON_KIND.KUTHIKUKAN){
				if(receive == WEAPON_KIND.SENTOKI)			return 0.9f;
				if(receive == WEAPON_KIND.BAKUGEKIKI)		return 0.5f;
				if(receive == WEAPON_KIND.SENKAN)			return 0.5f;
				if(receive == WEAPON_KIND.KUBO)				return 1.2f;
				if(receive == WEAPON_KIND.SENSUIKAN)		return 1.5f;
			}
			if(attack == WEAPON_KIND.SENSUIKAN){
				if(receive == WEAPON_KIND.BAKUGEKIKI)		return 0.7f;
				if(receive == WEAPON_KIND.SENKAN)			return 1.3f;
				if(receive == WEAPON_KIND.KUBO)				return 1.3f;
				if(receive == WEAPON_KIND.KUTHIKUKAN)		return 0.5f;
			}
			// Reached when the attack kind's block has no entry for the receive kind. For example,
			// SENTOKI against SENSYA is not listed, so it returns 1.0 and leaves the value
			// unchanged.
			return 1.0f;
		}
	}
}
