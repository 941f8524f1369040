/*
 * Switches the enemy-list refresh button between a free label and a paid label with a countdown,
 * by comparing Time.realtimeSinceStartup against GlobalData.ExercisesEnemyUpdateReleaseTime every
 * frame. The State setter touches the labels only when the state actually changes, and the
 * countdown text is rewritten only when the whole-second value changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExercisesEnemyUpdateButton : MonoBehaviour
{
    [SerializeField] private GameObject m_freeLabel;
    [SerializeField] private GameObject m_paidLabel;
    [SerializeField] private Text       m_paidTimeRemaining;

    private int    m_currentRemainingSeconds;
    /// <summary>
    /// Starts at NotSet, the enum default, so the first Update always differs from it and sets the
    /// labels.
    /// </summary>
    private States m_state;

    private States State
    {
        get { return m_state; }
        set
        {
            if (m_state != value)
            {
                m_state = value;
                m_freeLabel.SetActive(m_state == States.Free);
                m_paidLabel.SetActive(m_state == States.Paid);
                m_paidTimeRemaining.gameObject.SetActive(m_state == States.Paid);
            }
        }
    }

    private void Update()
    {
        if(Time.realtimeSinceStartup >= GlobalData.ExercisesEnemyUpdateReleaseTime)
        {
            State = States.Free;
        }
        else
        {
            State = States.Paid;
            UpdateTimeLabel();
        }
    }

    private void UpdateTimeLabel()
    {
        var totalSeconds = (int)(GlobalData.ExercisesEnemyUpdateReleaseTime - Time.realtimeSinceStartup);
        if(totalSeconds == m_currentRemainingSeconds) { return; }

        m_currentRemainingSeconds = totalSeconds;
        var timeSpan = TimeSpan.FromSeconds(m_currentRemainingSeconds);
        // Only minutes and seconds are shown; 3725 seconds gives 02:05 because TimeSpan.Minutes
        // excludes whole hours.
        m_paidTimeRemaining.text = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
    }

    private enum States
    {
        NotSet,
        Free,
        Paid,
    }
}
