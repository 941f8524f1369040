/*
 * Runs two tutorial flows through one text window: the new-user chain, whose current step id is
 * the user's tutorial_step, and first-time page chains, each shown once and marked read by a bit
 * in tutorial_flg. The static entry points act on s_Instance, the first instance to wake, and skip
 * display when there is none. A step advances from a screen tap in Update, from
 * StaticGoNextTutorialStep with a unit's formation number, or from a Spine animation hooked by
 * CreateSpine. InitProcess has to run after each scene change, since a step shows only in the
 * scene its scene_no names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine.Unity;

/// <summary>
/// チュートリアル管理
/// ・新規ユーザチュートリアル : UserData.tutorial_step が0以外の間、ステップデータ(TutorialStepData)を順に進める
/// ・初回チュートリアル       : 各画面の初回だけ TutorialFirstData を表示し、UserData.tutorial_flg のビットで既読にする
/// 進行状況はサーバーに送信する(SendPlayerTutorialData)
/// </summary>
public class TuatrialManager : MonoBehaviour
{
	/// <summary>
	/// 初回チュートリアルの種類(tutorial_flg のビット番号)
	/// 初回チュートリアルデータは tutorial_first_id = 種類 + 1 から next_id で続く
	/// </summary>
	public enum TUTORIAL_FIRST_LIST
	{
		PRESENT_LIST_OPEN,
		SHOP,
		UNIT_EVOLUTION,
		UNIT_LIMIT_BREAK,
		UNIT_SKILL,
		UNIT_SKILL_SP,
		EQUIP_DRILLING,
		EQUIP_SALE,
		EQUIP_DISASSEMBLY,
		SOUL_STEEL,
		YUNIT_RETIRE,
		SPECIAL_EXERCISES,
		INTERPERSONAL_FIGHT,
	}

	private static TuatrialManager s_Instance;

	public GameObject		m_tutorialWindow;	// テキストウィンドウ
	public Text				m_tutorialText;		// テキスト
	public GameObject		m_blackBg;			// 黒背景
	public TuatrialButton	m_tapBtn;			// 画面タップ

	// 現在のシーン
	private static SceneManager.GAME_SCENE s_nowScene = SceneManager.GAME_SCENE.MAIN;
	// 表示中の初回チュートリアル(無ければ0)
	private ushort m_firstId;

	void Awake()
	{
		DontDestroyOnLoad(this);
		if (s_Instance == null) {
			s_Instance = this;
		}
		m_tutorialWindow.SetActive(false);
		m_blackBg.SetActive(false);
	}

	void Update()
	{
		if (!m_tutorialWindow.activeSelf || !m_tapBtn.IsClick()) {
			return;
		}
		// 初回チュートリアルはタップでページ送り
		if (m_firstId != 0) {
			// A tap moves a first-time chain on to the current page's next_id and leaves the step
			// untouched.
			ShowFirst(GlobalData.GetTutorialFirstData(m_firstId).next_id);
			return;
		}
		// ボタン待ち、Spine待ちのステップはタップでは進まない
		GlobalData.TutorialStepData step = GetNowStep();
		// Steps naming a button or a Spine animation advance only through StaticGoNextTutorialStep
		// called elsewhere or through CreateSpine's completion.
		if (string.IsNullOrEmpty(step.button_name) && string.IsNullOrEmpty(step.wait_spine_name)) {
			StaticGoNextTutorialStep();
		}
	}

	/// <summary>
	/// シーン切り替え後の初期化、そのシーンのステップなら表示する
	/// </summary>
	public static IEnumerator InitProcess(SceneManager.GAME_SCENE scene)
	{
		s_nowScene = scene;
		if (s_Instance != null && IsPlayTutorialStep()) {
			s_Instance.ShowStep(GetNowStep());
		}
		yield return null;
	}

	/// <summary>
	/// 新規ユーザチュートリアル中か
	/// </summary>
	public static bool IsPlayTutorialStep()
	{
		GlobalData.UserData user = GlobalData.GetUserData();
		return user != null && user.tutorial_step != 0;
	}

	/// <summary>
	/// 初回チュートリアルを開始する(既読なら何もしない)
	/// </summary>
	public static void StartTutorialFirst(TUTORIAL_FIRST_LIST kind)
	{
		GlobalData.UserData user = GlobalData.GetUserData();
		uint bit = 1u << (int)kind;
		// While the new-user chain runs, nothing is marked, so the page can still appear after
		// that chain ends.
		if (user == null || user.tutorial_step != 0 || (user.tutorial_flg & bit) != 0) {
			return;
		}
		// The page is marked read and sent before it is shown; with no instance it is marked but
		// never shown or sent.
		user.tutorial_flg |= bit;
		if (s_Instance != null) {
			s_Instance.StartCoroutine(ServerData.SendPlayerTutorialData(user.tutorial_step, user.tutorial_flg));
			s_Instance.ShowFirst((ushort)((int)kind + 1));
		}
	}

	/// <summary>
	/// チュートリアルを次のステップへ進める
	/// </summary>
	/// <param name="formId">タップされたユニットの配置番号(-1:指定なし)</param>
	/// <returns>進めたらtrue、ステップが待っているユニットでなければfalse</returns>
	public static bool StaticGoNextTutorialStep(int formId = -1)
	{
		IEnumerator send = GoNextStep(formId);
		if (send == null) {
			return false;
		}
		if (s_Instance != null) {
			s_Instance.StartCoroutine(send);
		}
		return true;
	}

	/// <summary>
	/// チュートリアルを次のステップへ進め、サーバー送信の終わりまで待つ
	/// </summary>
	public static IEnumerator StaticGoNextTutorialStepCoroutine()
	{
		IEnumerator send = GoNextStep(-1);
		if (send != null) {
			yield return send;
		}
	}

	/// <summary>
	/// 戦闘中のSpine演出の登録、ステップが待っている演出なら終了時に次へ進める
	/// </summary>
	public static void CreateSpine(SkeletonAnimation anim, string name)
	{
		if (!IsPlayTutorialStep() || GetNowStep().wait_spine_name != name) {
			return;
		}
		// The step is captured so that a completion arriving after the step has moved on by other
		// means does not skip a further step.
		ushort waitStep = GlobalData.GetUserData().tutorial_step;
		Spine.AnimationState.TrackEntryDelegate onComplete = null;
		onComplete = (entry) => {
			// Removing itself on the first completion keeps a looping animation from advancing
			// more than once.
			anim.state.Complete -= onComplete;
			if (GlobalData.GetUserData().tutorial_step == waitStep) {
				StaticGoNextTutorialStep();
			}
		};
		anim.state.Complete += onComplete;
	}

	//--------------------

	private static GlobalData.TutorialStepData GetNowStep()
	{
		return GlobalData.GetTutorialStepData(GlobalData.GetUserData().tutorial_step);
	}

	/// <summary>
	/// ステップを進め、サーバー送信処理を返す(進めなければnull)
	/// </summary>
	private static IEnumerator GoNextStep(int formId)
	{
		if (!IsPlayTutorialStep()) {
			return null;
		}
		GlobalData.UserData user = GlobalData.GetUserData();
		GlobalData.TutorialStepData step = GetNowStep();
		// The formation number only matters when the step names one: with button_no 3, formId 2
		// returns null and nothing changes, while -1 or button_no 0 go on.
		if (formId >= 0 && step.button_no != 0 && step.button_no != formId) {
			return null;
		}
		// next_id が0なら終了
		user.tutorial_step = step.IsEnable() ? step.next_id : (ushort)0;
		if (s_Instance != null) {
			s_Instance.ShowStep(GetNowStep());
		}
		// The send is returned unstarted, so StaticGoNextTutorialStep can fire it off while the
		// coroutine variant waits for it to finish.
		return ServerData.SendPlayerTutorialData(user.tutorial_step, user.tutorial_flg);
	}

	/// <summary>
	/// ステップの表示(現在のシーンのステップでなければ隠す)
	/// </summary>
	private void ShowStep(GlobalData.TutorialStepData step)
	{
		m_firstId = 0;
		// A step meant for another scene stays current but hidden until InitProcess is called for
		// that scene.
		bool isShow = IsPlayTutorialStep() && step.IsEnable() && step.scene_no == (byte)s_nowScene;
		m_tutorialWindow.SetActive(isShow);
		m_blackBg.SetActive(isShow && step.black_bg_on == 1);
		if (isShow) {
			m_tutorialText.text = step.tutorial_text;
			PlayVoice(step.voice_name);
		}
	}

	/// <summary>
	/// 初回チュートリアルの表示(データが無ければ閉じる)
	/// </summary>
	private void ShowFirst(ushort firstId)
	{
		GlobalData.TutorialFirstData data = GlobalData.GetTutorialFirstData(firstId);
		// A chain ends when its next_id leads to data that is not enabled; m_firstId returns to 0
		// and the window closes.
		m_firstId = data.IsEnable() ? firstId : (ushort)0;
		m_tutorialWindow.SetActive(m_firstId != 0);
		m_blackBg.SetActive(m_firstId != 0 && data.black_bg_on == 1);
		if (m_firstId != 0) {
			m_tutorialText.text = data.tutorial_text;
			PlayVoice(data.voice_name);
		}
	}

	private static void PlayVoice(string voiceName)
	{
		if (!string.IsNullOrEmpty(voiceName)) {
			AudioMain.PlayVoice(voiceName);
		}
	}
}
