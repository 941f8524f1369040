/*
 * Validates and censors a player name, entered either through the touch keyboard, which Update
 * polls, or through an InputField. It enables the create button only for a non-empty valid name.
 * CreateAccount then asks the server whether the name is already taken, and only when it is not
 * does it hand the name to TitleMain.CreateUser.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// ユーザーアカウント作成ダイアログ
/// </summary>
public class UserCreateDlg : MonoBehaviour {

	/// <summary>
	/// 名前の最大文字数
	/// </summary>
	public	const	int	NAME_MAX_LENGTH              = 8;

	public TitleMain m_titleMain;

	public Button m_createBtn;
	public InputField m_userNameField;

	public Text	m_name;

	TouchScreenKeyboard		m_keyboard = null;
	bool	m_isOpenKeyBoard = false;

    /// <summary>
    /// Polls every frame, since the touch keyboard reports completion only through its done
    /// property.
    /// </summary>
    void Update(){
        InputKeyboardUpdate();
    }

    /////////////////////////
    // キーボード入力
    /////////////////////////
    void InputKeyboardUpdate(){
		if( m_isOpenKeyBoard ){
			if( m_keyboard != null && m_keyboard.done ){
				// The raw keyboard text is checked first and is only censored when it passes;
				// InputUserName instead censors first and then checks.
				m_name.text	= m_keyboard.text;
				m_isOpenKeyBoard = false;

				//指定文字数が超えていたら
				int length = m_name.text.Length;
				// For example, a 10-character name keeps its first 8 characters and the message is
				// shown.
				if(length > NAME_MAX_LENGTH)
				{
					m_name.text = m_name.text.Remove(NAME_MAX_LENGTH);
					StartCoroutine( MessageDlg.ViewMessage("文字制限を越えています。") );
				}
				//使用できない文字列が含まれていたら
				else if (!NgWord.IsValidName(m_name.text))
				{
					StartCoroutine( MessageDlg.ViewMessage("絵文字、特殊文字は使用できません。") );
				}
				else
				{
					InputName(m_name.text);
					m_isOpenKeyBoard = false;
				}

				// Runs on every outcome, so a truncated or invalid name leaves the create button
				// in step with the text now in m_name.
				UpdateUi();
			}
		}
    }

	/// <summary>
	/// ユーザーネームを入力
	/// </summary>
	public void InputUserName() {
		// Censoring comes before the length and validity checks, so they apply to the censored
		// text.
		m_name.text = NgWord.CensorString(m_userNameField.text);

		//指定文字数が超えていたら
		int length = m_name.text.Length;
		if(length > NAME_MAX_LENGTH)
		{
			m_name.text = m_name.text.Remove(NAME_MAX_LENGTH);
			StartCoroutine( MessageDlg.ViewMessage("文字制限を越えています。") );
		}
		//使用できない文字列が含まれていたら
		else if (!NgWord.IsValidName(m_name.text))
		{
			StartCoroutine( MessageDlg.ViewMessage("絵文字、特殊文字は使用できません。") );
		}
		else
		{
			InputName(m_name.text);
			m_isOpenKeyBoard = false;
		}

		UpdateUi();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init() {
		m_isOpenKeyBoard = false;
		m_name.text = string.Empty;
		m_createBtn.interactable = false;
	}

	/// <summary>
	/// 「名前を入力」ボタン押下イベント
	/// </summary>
	public void ClickNameBtn() {
		m_keyboard = TouchScreenKeyboard.Open( m_name.text, TouchScreenKeyboardType.Default);
		m_isOpenKeyBoard = true;
	}
	
	/// <summary>
	/// 操作可能状態を更新
	/// </summary>
	void UpdateUi() {
		// Enabled only when the name is non-empty and passes IsValidName.
		m_createBtn.interactable = string.IsNullOrEmpty(m_name.text) == false && NgWord.IsValidName(m_name.text);
	}

	//renameを使いやすくする
	/// <summary>
	/// ユーザーネームを入力
	/// </summary>
	public void InputName(string name) {
		m_name.text = NgWord.CensorString(name);
	}

	/// <summary>
	/// 「アカウント作成」ボタン押下イベント
	/// </summary>
	public void CreateAccount() {
		// Checked again here because m_name can change after the button was enabled.
		if (NgWord.IsValidName(m_name.text) == false) {
			return;
		}
		StartCoroutine(CheckPlayerName(m_name.text));
	}


	/// <summary>
	/// プレイヤー名の重複チェック
	/// </summary>
	private IEnumerator CheckPlayerName(string playerName){
		LoadWaitDlgManager.LoadStart(true, 0.5f);
		var async = ServerData.DoesPlayerNameExist(playerName);
		yield return async;

		var nameExists = false;
		// A result that is not a bool is treated as "name not taken", so account creation goes
		// ahead.
		if (async.Current is bool) {
			nameExists = (bool)async.Current;
		}

		LoadWaitDlgManager.LoadEnd();

		if(nameExists) {
			StartCoroutine( MessageDlg.ViewMessage("既に登録されている名前です") );
		} else {
			// Runs the coroutine on this component, so it stops if this dialog object is
			// deactivated.
			StartCoroutine( m_titleMain.CreateUser(playerName) );
		}
	}
}
