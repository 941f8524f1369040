/*
 * Scene loader for the battle. It makes sure GlobalData exists and is loaded, then sets up the
 * lane manager and camera. It waits for DataLoadManager to create all battle data, then finishes
 * the lane view and quest info. Last, it changes to the PARTY_IN phase, which needs everything
 * above to be ready.
 */
using UnityEngine;
using System.Collections;
using Battle.Script.UIs.ActiveLanes;
using Battle.Script.Cameras;
using Battle.Script.GameManager.Phase;
using Battle.Script.Quest;

namespace Battle.Script.GameManager
{
	public class BattleData : SceneDataBase
	{
		[SerializeField] private DataLoadManager _DataLoadManager;
		[SerializeField] private BattleQuestInfo _QuestInfo;

		public override IEnumerator LoadDataUpdate()
		{
			Resources.UnloadUnusedAssets();

			// When there is no GlobalData, a holder object is created under this one. The code
			// waits until its instance registers and then loads the global data.
			if (GlobalData.IsInstance() == false)
			{
				GameObject gblData = new GameObject();
				gblData.AddComponent<GlobalData>();
				gblData.SetParent(transform.gameObject, false);

				while (GlobalData.IsInstance() == false)
				{
					yield return null;
				}
				yield return GlobalData.LoadGlobalData();
			}

			ActiveLaneManager.Instance().Init();
			BattleCamera.Instance().Initialize();
			// The lane view is set only after CreateData finishes, because that is where unit data
			// is created.
			yield return _DataLoadManager.CreateData();
			ActiveLaneManager.Instance().ViewSetting();
			_QuestInfo.DataSetting();

			PhaseManager.Instance().ChangePhase(PHASE.PARTY_IN);
		}

		void Start()
		{
			// Starts loading by itself only when SceneManager.IsCreateInstance returns false.
			if(!SceneManager.IsCreateInstance()){
				StartCoroutine(LoadDataUpdate());
			}
		}
	}
}
