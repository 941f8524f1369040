/*
 * Runs the special-exercise screen as a small state machine. Update calls whatever updater
 * SetState installed, moving from Init to LoadWait to PlayerControlWait. LoadWait polls the
 * SpecialExercisesData component until it finishes, then fills two formation panels from the user
 * formations picked by form_index0 and form_index1. The player can then toggle the formation panel
 * with an animation, start the battle by copying the map and formation indices into
 * GlobalData.m_PreBattleData, or return home.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特別訓練メイン
/// </summary>
public class SpecialExercisesMain : BaseMain
{
	/// <summary>
	/// Numeric ids passed to SetState with each updater; ClickReturnBtn reads them back through
	/// GetState.
	/// </summary>
	public enum STATE
	{
		NONE = 0, // 何もなし.
		INIT, // 初期.
		LOAD_WAIT, // ロード待ち.
		PLAYER_CONTROL_WAIT, // プレイヤーの操作待ち.
	}

	[SerializeField]
	SpecialExercisesData m_exercisesData; // 特別訓練データ.
	[SerializeField]
	GameObject m_formationObj;
	[SerializeField]
	Text m_userName;
	[SerializeField]
	Image m_mapName;
	[SerializeField]
	Image m_mapTypeIcon;
	[SerializeField]
	GameObject m_firstFormParent;
	[SerializeField]
	GameObject m_secondFormParent;

	// 編成画面アニメーションフラグ
	private bool m_isFormationObjAnimFlg = false;
	/// <summary>
	/// Turns true only after the open animation finishes and false only after the close animation,
	/// so it lags behind the click.
	/// </summary>
	private bool m_isFormOpen = false;

	// Use this for initialization
	void Start ()
	{
		AudioMain.PlayBGM(AudioMain.BGM.QUEST, true);
	}

	// Update is called once per frame
	void Update ()
	{
		if (GetUpdater != null)
		{
			GetUpdater();
		}
	}

	/// <summary>
	/// アクティブ.
	/// </summary>
	public override void Active()
	{
		// 初期.
		SetState(Init, (int)STATE.INIT);
	}

	/// <summary>
	/// 初期.
	/// </summary>
	void Init()
	{
		m_userName.text = GlobalData.GetUserData().name;

		m_mapName.enabled = false;

		// ロード待ち.
		SetState(LoadWait, (int)STATE.LOAD_WAIT);

		TuatrialManager.StartTutorialFirst(TuatrialManager.TUTORIAL_FIRST_LIST.SPECIAL_EXERCISES);
	}

	/// <summary>
	/// ロード待ち.
	/// </summary>
	void LoadWait()
	{
		if(m_exercisesData == null)
		{
			return;
		}

		if (m_exercisesData.IsFinish())
		{
			SetState(PlayerControlWait, (int)STATE.PLAYER_CONTROL_WAIT);

			// 編成データにいれる.
			List<GlobalData.UserFormationData> formation = GlobalData.GetUserFormationData();
			// form_index0 and form_index1 index the user's formation list directly, so each must
			// be below the list's count.
			GlobalData.UserFormationData firstForm = formation[m_exercisesData.m_specialExercisesDataGroup.form_index0];
			GlobalData.UserFormationData secondForm = formation[m_exercisesData.m_specialExercisesDataGroup.form_index1];

			// 編成データ.
			for (int i = 0; i < m_firstFormParent.transform.childCount; ++i)
			{
				// 有効状態変更.
				m_firstFormParent.GetChild(i).SetActive(firstForm.pcard_id[i] != 0);

				// A slot is shown only for a nonzero card id that resolves to a unit with card_id
				// above 0; otherwise it stays hidden. Each panel must have no more children than
				// pcard_id has entries.
				if (m_firstFormParent.GetChild(i).activeSelf)
				{
					// ユーザーデータ取得.
					GlobalData.UnitData unitData = GlobalData.GetUnitData(firstForm.pcard_id[i]);
					if (unitData != null && unitData.card_id > 0)
					{
						m_firstFormParent.GetChild(i).GetComponent<UnitIcon>().SetData(unitData, UnitIcon.INFO_TYPE.NORMAL, false, false);
					}
					else
					{
						// ダミーデータはアクティブをみとおす.
						m_firstFormParent.GetChild(i).SetActive(false);
					}
				}
			}

			// 編成データ.
			for (int i = 0; i < m_secondFormParent.transform.childCount; ++i)
			{
				// 有効状態変更.
				m_secondFormParent.GetChild(i).SetActive(secondForm.pcard_id[i] != 0);

				if (m_secondFormParent.GetChild(i).activeSelf)
				{
					// ユーザーデータ取得.
					GlobalData.UnitData unitData = GlobalData.GetUnitData(secondForm.pcard_id[i]);
					if (unitData != null && unitData.card_id > 0)
					{
						m_secondFormParent.GetChild(i).GetComponent<UnitIcon>().SetData(unitData, UnitIcon.INFO_TYPE.NORMAL, false, false);
					}
					else
					{
						// ダミーデータはアクティブをみとおす.
						m_secondFormParent.GetChild(i).SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// プレイヤー介入待ち.
	/// </summary>
	void PlayerControlWait()
	{

	}

	/// <summary>
	/// 編成ボタン押下.
	/// </summary>
	public void ClickFormBtn()
	{
		// Asks for the opposite of the current state. A click while an animation is running is
		// dropped by the flag check.
		StartCoroutine(FormationObjOpenAnimWait(!m_isFormOpen));
	}

	/// <summary>
	/// 編成オブジェクトを開く閉じるのアニメーションを再生
	/// </summary>
	/// <param name="open">表情オブジェクトを開くかどうか</param>
	/// <returns>処理完了を返すコルーチン</returns>
	IEnumerator FormationObjOpenAnimWait(bool open)
	{
		if (m_isFormationObjAnimFlg == true)
		{
			yield break;
		}

		// アニメーターを取得
		Animator anim = m_formationObj.GetComponent<Animator>();

		if (anim != null)
		{
			if (open == true)
			{
				// Opening starts only from the Default state and closing only from Open, so a
				// request that does not match the animator's current state does nothing.
				if ((anim.GetCurrentAnimatorStateInfo(0).IsName("Default")) == true)
				{
					// アニメーションを開始する
					m_isFormationObjAnimFlg = true;
					anim.SetTrigger("Open");

					while ((anim.GetCurrentAnimatorStateInfo(0).IsName("Open")) == false)
					{
						yield return null;
					}

					// Waits until the new state is entered, then until normalizedTime passes 1.0,
					// one full play, before clearing the busy flag.
					while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
					{
						yield return null;
					}
					m_isFormationObjAnimFlg = false;
					m_isFormOpen = true;
					yield break;
				}
			}
			else if (open == false)
			{
				if ((anim.GetCurrentAnimatorStateInfo(0).IsName("Open")) == true)
				{
					// アニメーションを開始する
					m_isFormationObjAnimFlg = true;
					anim.SetTrigger("Close");

					while ((anim.GetCurrentAnimatorStateInfo(0).IsName("Close")) == false)
					{
						yield return null;
					}

					while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
					{
						yield return null;
					}
					m_isFormationObjAnimFlg = false;
					m_isFormOpen = false;
				}
			}
		}
	}

	public void StartSpecialExercises()
	{
		GlobalData.m_PreBattleData.map_id = m_exercisesData.m_specialExercisesDataGroup.map_id;
		// Marks the battle as special rather than a normal exercise and clears any friend unit
		// before the scene changes.
		GlobalData.m_PreBattleData.is_exercises = false;
		GlobalData.m_PreBattleData.is_special = true;
		GlobalData.m_PreBattleData.friend_unit = null;
		GlobalData.m_PreBattleData.special_formation_index0 = m_exercisesData.m_specialExercisesDataGroup.form_index0;
		GlobalData.m_PreBattleData.special_formation_index1 = m_exercisesData.m_specialExercisesDataGroup.form_index1;

		// バトル開始.
		SceneManager.SetScene(SceneManager.GAME_SCENE.BATTLE, SceneManager.TRANS_EFFECT.LOADING);
	}

	/// <summary>
	/// 戻ボタンが押されたとき
	/// </summary>
	public void ClickReturnBtn()
	{
		// プレイヤー介入待ちでないと戻れない.
		if (GetState() != (int)STATE.PLAYER_CONTROL_WAIT)
		{
			return;
		}

        // シーンマネージャーが生成されていないと戻れない.
        if (!SceneManager.IsCreateInstance())
		{
			return;
		}

		// Reached only in PLAYER_CONTROL_WAIT with a SceneManager instance, so the screen cannot
		// be left while data is still loading.
		AudioMain.CheckFadeOutBgm(SceneManager.GAME_SCENE.HOME);

		// ホームシーンに戻る.
		SceneManager.SetScene(SceneManager.GAME_SCENE.HOME, SceneManager.TRANS_EFFECT.LOADING);
	}
}
