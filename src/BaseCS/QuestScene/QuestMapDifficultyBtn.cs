/*
 * Forwards a UI click to QuestMapSelectMng.ChangeDifficulty on m_mng.
 */
using UnityEngine;

public class QuestMapDifficultyBtn : MonoBehaviour
{
    public QuestMapSelectMng m_mng;

    public void OnClick()
    {
        m_mng.ChangeDifficulty();
    }
}
