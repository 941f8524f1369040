/*
 * Fills the battle quest panel from GlobalData.m_PreBattleData. Each of the three goals becomes
 * text through GOAL_KIND_STRING, indexed by the goal kind's integer value, and each star shows
 * only when its ex_clear flag equals 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle.Script.Quest
{
    public class BattleQuestInfo : MonoBehaviour
    {
        [SerializeField]
        private Text _quest1;
        [SerializeField]
        private Text _quest2;
        [SerializeField]
        private Text _quest3;

        [SerializeField]
        private GameObject _Star1;
        [SerializeField]
        private GameObject _Star2;
        [SerializeField]
        private GameObject _Star3;

        public void DataSetting()
        {
            _quest1.text = QuestData(GlobalData.m_PreBattleData.goal0);
            _quest2.text = QuestData(GlobalData.m_PreBattleData.goal1);
            _quest3.text = QuestData(GlobalData.m_PreBattleData.goal2);

            // Any ex_clear value other than 1, including 0, hides the star.
            _Star1.SetActive(GlobalData.m_PreBattleData.ex_clear0 == 1);
            _Star2.SetActive(GlobalData.m_PreBattleData.ex_clear1 == 1);
            _Star3.SetActive(GlobalData.m_PreBattleData.ex_clear2 == 1);
        }

        private string QuestData(GlobalData.GOAL_KIND kind)
        {
            return GlobalData.GOAL_KIND_STRING[(int)kind];
        }
    }
}
