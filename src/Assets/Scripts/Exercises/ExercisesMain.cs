/*
 * Drives the exercises scene as a state machine in which each state is an updater method, stored
 * through BaseMain.SetState and called every frame from Update. Active starts Init, which
 * initializes the main, reward and formation managers and hides every panel. LoadWait then polls
 * until the exercises data reports it is finished, and LoadMainWait shows the main UI before
 * settling in MainWait. Button handlers switch between the main UI and the formation UI and open
 * the reward and stamina dialogs, and the return button acts according to the current state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExercisesMain : BaseMain
{
	public ExercisesData m_exercisesData;

	public GameObject m_exercisesMainUI;

	[SerializeField]
	private GameObject m_formationUI;

	[SerializeField]
	private GameObject m_totalRewardDlg;

	[SerializeField]
	private GameObject m_exercisesStaminaDlg;

	[SerializeField]
	private GameObject m_rankingRewardDlg;

	[SerializeField]
	private Image m_rankingRewardImage;

	[SerializeField]
	private Text m_rankingRewardName;

	[SerializeField]
	private Text m_rankingRewardNum;

	private int m_newDegreeId;

	private float m_dialogOpenTimer;

	/// <summary>
	/// The byte passed to SetState is the STATE ordinal, so the cast yields the state's name; e.g.
	/// 4 gives MAIN_WAIT.
	/// </summary>
	protected override string GetStateName(byte state)
	{
		return ((ExercisesMain.STATE)state).ToString();
	}

	private void Start()
	{
		AudioMain.PlayBGM(AudioMain.BGM.QUEST, true, 0U, true, 0f, false, false, false);
	}

	public override void Active()
	{
		base.SetState(new BaseMain.Updater(this.Init), 1);
	}

	private void Update()
	{
		if (base.GetUpdater != null)
		{
			base.GetUpdater();
		}
	}

	private void Init()
	{
		this.m_exercisesMainUI.GetComponent<ExercisesMainMng>().Init();
		this.m_totalRewardDlg.GetComponent<ExercisesRewardMng>().Init();
		this.m_formationUI.GetComponent<ExercisesFormationMng>().Init();
		this.m_exercisesMainUI.SetActive(false);
		this.m_totalRewardDlg.SetActive(false);
		this.m_formationUI.SetActive(false);
		this.m_exercisesStaminaDlg.SetActive(false);
		this.m_rankingRewardDlg.SetActive(false);
		base.SetState(new BaseMain.Updater(this.LoadWait), 2);
		TuatrialManager.StartTutorialFirst(TuatrialManager.TUTORIAL_FIRST_LIST.INTERPERSONAL_FIGHT);
	}

	private void LoadWait()
	{
		// Waits until the data reference is assigned, then until its load is finished.
		if (this.m_exercisesData == null)
		{
			return;
		}
		if (this.m_exercisesData.IsFinish())
		{
			this.m_exercisesMainUI.GetComponent<ExercisesMainMng>().SetData();
			base.SetState(new BaseMain.Updater(this.LoadMainWait), 3);
		}
	}

	private void LoadMainWait()
	{
		this.m_exercisesMainUI.SetActive(true);
		this.m_totalRewardDlg.SetActive(false);
		this.m_formationUI.SetActive(false);
		this.m_exercisesMainUI.GetComponent<ExercisesMainMng>().OpenUI(false);
		base.SetState(new BaseMain.Updater(this.MainWait), 4);
	}

	private void MainWait()
	{
	}

	private void LoadFormationWait()
	{
	}

	private void FormationWait()
	{
	}

	public void OpenTotalRewardDlg()
	{
		// Real time is used so the logged open time is not affected by the time scale;
		// CloseTotalRewardDlg logs the difference in seconds.
		this.m_dialogOpenTimer = Time.realtimeSinceStartup;
		EventLog.Log("OpenPVPRankingDialog");
		this.m_totalRewardDlg.SetActive(true);
		this.m_totalRewardDlg.GetComponent<ExercisesRewardMng>().OpenRankerDlg();
	}

	public void CloseTotalRewardDlg()
	{
		float num = Time.realtimeSinceStartup - this.m_dialogOpenTimer;
		EventLog.Log("ClosePVPRankingDialog", new Dictionary<string, object>
		{
			{
				"OpenTime",
				num
			}
		});
		this.m_totalRewardDlg.SetActive(false);
	}

	public void ClickReturnBtn()
	{
		// Only MAIN_WAIT and FORMATION_WAIT react, so the button does nothing in any other state.
		ExercisesMain.STATE state = (ExercisesMain.STATE)base.GetState();
		switch (state)
		{
		case ExercisesMain.STATE.MAIN_WAIT:
			// From the top screen it leaves for home, provided the scene manager exists; from a
			// sub-screen it returns to the top screen.
			if (this.m_exercisesMainUI.GetComponent<ExercisesMainMng>().IsTopOpen())
			{
				if (!SceneManager.IsCreateInstance())
				{
					return;
				}
				AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.HOME);
				SceneManager.SetScene(SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING);
			}
			else
			{
				this.m_exercisesMainUI.GetComponent<ExercisesMainMng>().OpenUI(true);
			}
			break;
		case ExercisesMain.STATE.FORMATION_WAIT:
			this.m_exercisesMainUI.SetActive(true);
			this.m_totalRewardDlg.SetActive(false);
			this.m_formationUI.SetActive(false);
			this.m_exercisesMainUI.GetComponent<ExercisesMainMng>().UpdatePlayerData();
			base.SetState(new BaseMain.Updater(this.MainWait), 4);
			break;
		}
	}

	public void ClickUserSlot()
	{
		this.m_formationUI.GetComponent<ExercisesFormationMng>().SetData();
		this.m_exercisesMainUI.SetActive(false);
		this.m_totalRewardDlg.SetActive(false);
		this.m_formationUI.SetActive(true);
		// FormationWait is entered with 6, the FORMATION_WAIT ordinal, which is what lets
		// ClickReturnBtn route back to the main UI.
		base.SetState(new BaseMain.Updater(this.FormationWait), 6);
	}

	public void OpenStaminaDlg()
	{
		this.m_exercisesStaminaDlg.SetActive(true);
		this.m_exercisesStaminaDlg.GetComponent<ExercisesStaminaDlg>().OpenExercisesStaminaDlg();
	}

	public void CloseStaminaDlg()
	{
		this.m_exercisesStaminaDlg.SetActive(false);
	}

	private IEnumerator ProcessRankingReward()
	{
		// Reward dialogs wait until the degree dialog closes, then one dialog is shown per reward
		// item, with money shown under item id 0. The reward is cleared afterwards so it is not
		// shown again.
		while (DegreeDlg.IsActive)
		{
			yield return null;
		}
		for (int i = 0; i < ExercisesData.rankUpReward.Items.Length; i++)
		{
			switch (ExercisesData.rankUpReward.Items[i].type)
			{
			case ExercisesData.RankUpReward.RankUpRewardType.Money:
				ItemDialog.Show(0, (ulong)ExercisesData.rankUpReward.Items[i].amount, ItemDialog.DialogTypes.FirstTimeClassReward, true);
				break;
			case ExercisesData.RankUpReward.RankUpRewardType.Item:
				ItemDialog.Show((ushort)ExercisesData.rankUpReward.Items[i].id, (ulong)ExercisesData.rankUpReward.Items[i].amount, ItemDialog.DialogTypes.RepeatClassReward, true);
				break;
			}
		}
		ExercisesData.rankUpReward = null;
		yield break;
	}

	/// <summary>
	/// Ordinals match the numbers passed to SetState and the names returned by GetStateName.
	/// </summary>
	public enum STATE
	{
		NONE,
		INIT,
		LOAD_WAIT,
		LOAD_MAIN_WAIT,
		MAIN_WAIT,
		LOAD_FORMATION_WAIT,
		FORMATION_WAIT
	}
}
