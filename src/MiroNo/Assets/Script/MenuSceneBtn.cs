/*
 * Button handler that moves to the configured scene. It does nothing while a server request runs,
 * when no destination is set or when no SceneManager exists; otherwise it plays a click sound and
 * logs the destination first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// MenuSceneBtnクラス
/// </summary>
/// <remarks>
/// メニューシーンボタン
/// </remarks>
public class MenuSceneBtn : MonoBehaviour {

	[SerializeField]
	private SceneManager.GAME_SCENE	m_iScene;		//遷移先シーン	
	[SerializeField]
	private MenuMain				m_main;			//メニューデータ


	/// <summary>
	/// シーン遷移
	/// </summary>
	public void SceneChange()
	{
		//通信状態の時はメニュー使用不可
		if (ServerData.ServerAccess)
		{
			return;
		}

		//遷移先不明時は遷移しない
		if (m_iScene == SceneManager.GAME_SCENE.SCENE_MAX)
		{
			return;
		}

		//シーンマネージャがなかったら何もしない
		if (!SceneManager.IsCreateInstance())
		{
			return;
		}
		
		// The BGM fade check runs before the click SE and the scene request.
		AudioMain.CheckFadeOutBgm(m_iScene);
		//ボタンSE
		AudioMain.PlaySE_Generic(0, AudioMain.SE_GENERIC.BTN_CLICK);

		//Eventログ送信
		string eventName = "MainMenu";
		Dictionary<string,object> properties = new Dictionary<string,object>();
		properties.Add("Goto",m_iScene.ToString());
		// Logs a MainMenu event whose Goto property is the destination's enum name, then clears
		// EventLog's current battle.
		EventLog.Log(eventName, properties);
		EventLog.CurrentBattle = null;

		SceneManager.SetScene(m_iScene, SceneManager.TRANS_EFFECT.LOADING);
	}
}
