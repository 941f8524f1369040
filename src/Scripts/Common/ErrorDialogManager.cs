using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 通信・読み込みエラー時の「リトライ / 戻る」ダイアログ
/// エラーを出した側が AddError し、PlayerAnswer でプレイヤーの選択を待って Answer を見る
/// 「戻る」を選ぶとタイトルへ戻り、それまでの読み込みは IsReturn を見て中断する
/// </summary>
public static class ErrorDialogManager
{
	public enum USER_SELECT
	{
		NONE,		// 未選択
		RETURN,		// 戻る(処理を中断)
		RETRY,		// リトライ
	}

	// 読み込みがこの時間(秒)で終わらなければエラー扱いで待ちを抜ける
	private const float WAIT_TIME_OUT = 30f;

	// エラーを出しているオブジェクト
	private static List<object> s_errorList = new List<object>();

	private static USER_SELECT s_answer = USER_SELECT.NONE;

	/// <summary>
	/// プレイヤーの選択
	/// </summary>
	public static USER_SELECT Answer
	{
		get { return s_answer; }
	}

	/// <summary>
	/// エラーを登録してダイアログを出す
	/// </summary>
	/// <param name="obj">エラーを出したオブジェクト</param>
	/// <param name="isQuestion">trueならリトライするかの問い合わせ、falseならエラー通知</param>
	/// <param name="label">エラー内容</param>
	public static void AddError(object obj, bool isQuestion, string label)
	{
		if (!s_errorList.Contains(obj)) {
			s_errorList.Add(obj);
		}
		s_answer = USER_SELECT.NONE;

		string message = isQuestion
			? label + "\nリトライしますか？"
			: "エラーが発生しました。\n" + label + "\nリトライしますか？";

		// はい:リトライ いいえ:戻る (ダイアログが無い時は戻るになる)
		ConfirmationDlg.OpenConfirmationDlg(message,
			() => { s_answer = USER_SELECT.RETRY; },
			() => { Return(isQuestion); });
	}

	/// <summary>
	/// 「戻る」の選択
	/// エラー通知ならタイトルへ戻る(タイトルの開始ボタンで AnswerInit されるまで IsReturn のまま)
	/// </summary>
	private static void Return(bool isQuestion)
	{
		s_answer = USER_SELECT.RETURN;
		if (!isQuestion && SceneManager.IsCreateInstance() && !SceneManager.IsScene(SceneManager.GAME_SCENE.TITLE)) {
			SceneManager.SetScene(SceneManager.GAME_SCENE.TITLE, SceneManager.TRANS_EFFECT.NONE, SceneManager.GAME_SCENE.MENU);
		}
	}

	/// <summary>
	/// プレイヤーが選択するまで待つ
	/// </summary>
	public static IEnumerator PlayerAnswer()
	{
		while (!PlayerAnswerSync()) {
			yield return null;
		}
	}

	/// <summary>
	/// プレイヤーが選択したか
	/// </summary>
	public static bool PlayerAnswerSync()
	{
		return s_answer != USER_SELECT.NONE;
	}

	/// <summary>
	/// 選択を未選択に戻す
	/// </summary>
	public static void AnswerInit()
	{
		s_answer = USER_SELECT.NONE;
	}

	/// <summary>
	/// エラーの終了、出しているエラーが無くなればダイアログを閉じる
	/// </summary>
	public static void EndError(object obj)
	{
		s_errorList.Remove(obj);
		if (s_errorList.Count == 0) {
			ConfirmationDlg.CloseConfirmationDlg();
		}
	}

	/// <summary>
	/// プレイヤーが「戻る」を選んで処理が中断されたか
	/// </summary>
	public static bool IsReturn()
	{
		return s_answer == USER_SELECT.RETURN;
	}

	/// <summary>
	/// 非同期処理の終了を待つ(時間切れで抜ける、呼び出し側でisDone/progressを見る)
	/// </summary>
	public static IEnumerator GenerateWait(AsyncOperation async)
	{
		return WaitDone(() => async == null || async.isDone);
	}

	/// <summary>
	/// ダウンロードの終了を待つ(時間切れで抜ける、呼び出し側でisDone/errorを見る)
	/// </summary>
	public static IEnumerator GenerateWait(WWW www)
	{
		return WaitDone(() => www == null || www.isDone);
	}

	private static IEnumerator WaitDone(System.Func<bool> isDone)
	{
		float startTime = Time.realtimeSinceStartup;
		while (!isDone() && Time.realtimeSinceStartup - startTime < WAIT_TIME_OUT) {
			yield return null;
		}
	}
}
