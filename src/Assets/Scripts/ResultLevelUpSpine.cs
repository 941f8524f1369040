/*
 * When an animation completes, switches the Spine animation state to a looping named animation on
 * track 0, then removes itself from Complete so it fires only once.
 */
using UnityEngine;

public class ResultLevelUpSpine : MonoBehaviour {

	public Spine.AnimationState m_state = null;
	public string m_changeAnimeName = string.Empty;

	public void Clear() {

		m_state = null;
		m_changeAnimeName = string.Empty;
	}

	public void ChangeAnime( Spine.TrackEntry trackIndex ) {

		if( m_state != null ) {
			m_state.SetAnimation( 0, m_changeAnimeName, true );
			m_state.Complete -= ChangeAnime;
		}
	}
}
