/*
 * Handles Spine Complete events for a render slot. ChangeAnime switches track 0 to the looping
 * animation named by m_changeAnimeName, and EndAnime clears the track. Each handler unsubscribes
 * itself, so it runs only once.
 */
using UnityEngine;

public class UnitIconRenderObjectsEndAnime : MonoBehaviour {

	public Spine.AnimationState m_state;
	public string m_changeAnimeName = string.Empty;

	public void Clear () {
		m_state = null;
		m_changeAnimeName = string.Empty;
	}

	public void ChangeAnime (Spine.TrackEntry trackIndex) {
		if (m_state != null) {
			m_state.SetAnimation (0, m_changeAnimeName, true);
			m_state.Complete -= new Spine.AnimationState.TrackEntryDelegate (ChangeAnime);
		}
	}

	public void EndAnime (Spine.TrackEntry trackIndex) {
		if (m_state != null) {
			m_state.SetEmptyAnimation (0, 0.0f);
			m_state.Complete -= new Spine.AnimationState.TrackEntryDelegate(EndAnime);
		}
	}
}
