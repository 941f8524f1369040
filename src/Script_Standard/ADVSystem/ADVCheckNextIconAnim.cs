/*
 * Each frame, copies the sentence-end, auto-mode and skip-mode states into the Animator's GoNext,
 * Auto and Skip booleans.
 */
using UnityEngine;

public class ADVCheckNextIconAnim : MonoBehaviour {
	public Animator		m_animator;
	public ADVSwitchTalk	m_TalkSwitch;
	public ADVBtn 	m_ADVButtons;		
	public ADVMain 	m_ADVMain;			

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		m_animator.SetBool ("GoNext", m_TalkSwitch.endOfSentence ());
		m_animator.SetBool ("Auto", m_ADVMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_AUTO));
		m_animator.SetBool ("Skip", m_ADVMain.IsADVState(ADVMain.ADV_STATE.MSGRUN_STATE_SKIP));
	}
}
