/*
 * Shows the remaining and maximum weekly challenge counts in two Text labels, kept current by a
 * listener registered on the user data while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestDayOfTheWeekCountLabel : MonoBehaviour
{
    [SerializeField] private Text m_remainingLabel;
    [SerializeField] private Text m_maxLabel;

    /// <summary>
    /// Guards against registering twice and against unregistering a listener never added. If user
    /// data is null at OnEnable, nothing registers until the next enable.
    /// </summary>
    private bool m_isEnabled = false;

    void OnEnable()
    {
        if (GlobalData.GetUserData() == null || m_isEnabled)
        {
            return;
        }

        byte value = GlobalData.GetUserData().RegisterDayOfTheWeekCountListener(UpdateLabel);
        m_isEnabled = true;
        UpdateLabel(value);
    }

    void OnDisable()
    {
        if (GlobalData.GetUserData() == null || !m_isEnabled)
        {
            return;
        }

        GlobalData.GetUserData().UnregisterDayOfTheWeekCountListener(UpdateLabel);
        m_isEnabled = false;
    }

    private void UpdateLabel(byte value)
    {
        // E.g. at VIP 9 the maximum is 12, so a count of 5 shows 7 remaining.
        m_remainingLabel.text = (QuestData.GetWeekCountMax() - value).ToString();
        m_maxLabel.text = QuestData.GetWeekCountMax().ToString();
    }
}
