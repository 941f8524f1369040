/*
 * Reveals a talk one character at a time in the attached Text, fading in the newest character.
 * SetTalk joins the lines with newlines, works out how long the full reveal takes, stamps the
 * start time and raises STATE_MSG_RUN in ADVMain. Each Update works out from elapsed time how many
 * characters are due and how opaque the last one is, and FadeIn renders that prefix.
 * endOfSentence, FullView and GoNext let ADVBtn and clicks finish the reveal early. WaitEnd
 * releases ADVMain's message wait.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

//---------------------------
// 会話文切り替えクラス
//---------------------------
public class ADVSwitchTalk : MonoBehaviour {
	public ADVMain					m_ADVMain;					// ADVメイン
	public ADVCharaControl			m_ADVCharaControl;			// AVDキャラ制御.

	/// <summary>
	/// Holds the Time.time at which the current talk started, not a duration; FullView moves it
	/// back to fake elapsed time.
	/// </summary>
	private float					m_timeElapsed = 1f;			// もろもろの経過時間
	private string					m_talkString;				// 会話文
	private string					m_shareString;				// 表示する一時文章
	private int						m_stringWordNum;			// 文字数
	private float					m_timeUntilDisplay;			// 全文表示に必要な時間
	private int						m_stringNum;				// 表示する文字数
	private float					m_lastWordAlphaPar;			// 最後尾の文字のα値
	/// <summary>
	/// Per-line waits in seconds, compared with the time since the talk began; FadeIn hides text
	/// beyond the first line whose wait has not passed.
	/// </summary>
	private int[]					m_waitSentenceTime;			// 文章を表示するのを待つ時間
	private uint[]					m_colorARGB;				// 文字の色
	public const float				m_referenceTime = 0.04f;	// 文字送りを行う基準時間
	private float					m_fadeInterval;				// 文字を表示していく時間
	private bool					m_isNowWait;				// 待ち時間
	private bool					m_isOnceFullView;			// Full表示中かどうか//

	//---------------------------
	// 初期化/解放
	//---------------------------
	void Start () {
		m_talkString = string.Empty;
		m_shareString = string.Empty;

		GetComponent<Text>().text =  string.Empty;
		m_isNowWait = false;

		if (SceneManager.GetDataManager().GetSystemData() != null) {
			SystemData.SystemDataStruct SystemDataProperty = SceneManager.GetDataManager ().GetSystemData ().SystemDataProperty;
			// Seconds per character: 0.04 × adv_mes_speed, so a speed of 0.5 gives 0.02 s; Update
			// recomputes it every frame, so a settings change applies mid-sentence.
			m_fadeInterval = ADVSwitchTalk.m_referenceTime * SystemDataProperty.adv_mes_speed;
		} else {
			m_fadeInterval = 0.02f;
		}
	}

	//---------------------------
	// 更新
	//---------------------------
	void Update () {
		if (SceneManager.GetDataManager().GetSystemData() != null) {
			SystemData.SystemDataStruct SystemDataProperty = SceneManager.GetDataManager ().GetSystemData ().SystemDataProperty;
			m_fadeInterval = ADVSwitchTalk.m_referenceTime * SystemDataProperty.adv_mes_speed;
		} else {
			m_fadeInterval = 0.02f;
		}

		float currentTime = Time.time;
		// One character at once, plus one per full interval: with 0.02 s per character and 0.05 s
		// elapsed, count is 3 and f is 0.01, so the third character is drawn at half opacity.
		int count = 1 + (int)((currentTime - m_timeElapsed) / m_fadeInterval);
		float f = currentTime - m_timeElapsed;
		f %= m_fadeInterval;

		//最後から２番目までの文字数を表示中は常にα値を設定
		if (Time.time <= m_timeElapsed + m_timeUntilDisplay + m_fadeInterval) {
			m_lastWordAlphaPar = f / m_fadeInterval;
		} else {
			// 最後尾までいったら1.0
			m_lastWordAlphaPar = 1f;
		}

		if (m_stringNum != count) {			
			m_stringNum = count;
		}

		FadeIn();
	}

	//---------------------------
	// テキストの表示(文字送り)
	//---------------------------
	private void FadeIn(){
		// Does nothing once the Text already holds the whole talk string.
		if (m_talkString != null && m_stringNum != -1 && GetComponent<Text>().text != m_talkString) {
			// 文字列前後の「改行」「ヌル文字」をトリム
			m_shareString = m_talkString.Trim( new Char[] { '\n' } ).Trim( new Char[] { '\0' } );
			// データ上が存在しない場合表示しない
			if (m_shareString == string.Empty){
				return;
			}

			// 文字列に含まれている改行を数える
			int count = 0;
			// Newlines use no reveal time: each one met in the prefix lengthens it by one, so for
			// the talk ab, newline, cd with 3 characters due the prefix is ab, newline, c.
			for(int i=0;i<=m_stringNum;i++){
				if(m_talkString.Length > (i+count) &&
					m_talkString[i+count] == '\n'){
					count++;
				}
			}
			// 文字数分表示する
			if (m_talkString.Length >= (m_stringNum+count)) {
				m_shareString = m_talkString.Substring (0, m_stringNum+count);
			} else {
				// 全文超えてたら配列外アクセスなので
				m_shareString = m_talkString;
			}

			int	index = count;
			// 配列外アクセスしないようにガード
			if (index > m_waitSentenceTime.Length - 1) {
				index = m_waitSentenceTime.Length - 1;
			}

			// 最後尾の文字について、透明度を設定
			if (0 < m_shareString.Length) {
				int wordIndex = m_shareString.Length - 1;
				if(m_shareString[wordIndex] == '\n') {
					wordIndex--;
				}
				
				// The fraction becomes a two-digit hex alpha appended to black, so 0.5 yields 127
				// and the tag color=#0000007f; a trailing newline is dropped and the character
				// before it is wrapped instead.
				int	alpha = (int)( (float)(255) * m_lastWordAlphaPar );
				if( alpha >= 255 ) {
					alpha = 255;
				}
				
				if( 1 < m_shareString.Length ) {
					char	tmpChar = m_shareString[wordIndex];
					m_shareString = m_shareString.Substring (0, wordIndex);
					m_shareString += "<color=#000000"+alpha.ToString("x2")+">"+tmpChar+"</color>";
				}
				else {
					char	tmpChar = m_shareString[wordIndex];
					m_shareString = "<color=#000000"+alpha.ToString("x2")+">"+tmpChar+"</color>";
				}

			}

			//------------------------------
			// 文章を表示するのを待つ時間。
			//------------------------------
			if(m_waitSentenceTime != null){
				// Finds the first line up to the current one whose wait has not passed; if there
				// is one, the text is cut at the newline GetFoundIndex returns for it, or emptied
				// when it returns -1.
				int indexRecord = 0;
				for (indexRecord = 0; indexRecord <= index; indexRecord++) {
					if( (Time.time - m_timeElapsed) < m_waitSentenceTime[indexRecord] ) {
						break;
					}
				}

				// int indexは「改行」を覗いてあるので、「改行」込みで見直す
				if (indexRecord <= index) {
					int searchIndex = GetFoundIndex(m_shareString, '\n', indexRecord);
					if( searchIndex == -1 ) {
						searchIndex = 0;
					}
					m_shareString = m_shareString.Remove (searchIndex);
				}
			}

			GetComponent<Text>().text = m_shareString;

		}

		return;
	}

	//---------------------------
	// 終端に達しているか
	//---------------------------
	public bool endOfSentence(){
		// Adds one interval after the reveal time so the last character's fade completes: 0.4 s of
		// reveal at 0.02 s per character ends 0.42 s after the start.
		return ( Time.time > m_timeElapsed + m_timeUntilDisplay + m_fadeInterval );
	}

	//---------------------------
	// 全文表示に切り替え
	//---------------------------
	public void FullView(){
		// 全文表示に切り替え

		// 経過時間を書き換え
		m_timeElapsed -= m_timeUntilDisplay;
	}

	/// <summary>
	/// Makes the next SetTalk start fully shown; the flag stays set until a non-empty talk consumes
	/// it.
	/// </summary>
	public void FullViewNext()
	{
		m_isOnceFullView = true;
	}

	//---------------------------
	// 次のセリフへ
	//---------------------------
	public void GoNext(){

		// While the message window is hidden clicks do nothing; otherwise the first click
		// completes the reveal and a click after endOfSentence releases the wait.
		if(m_ADVMain.IsADVState(ADVMain.ADV_STATE.STATE_MSGWIN_HIDE)){
			return;
		}

		if( endOfSentence()==false  ){
			// 表示中なら全表示に
			FullView();
		}
		else {
			// 表示終了してるなら読み終了
			WaitEnd();
		}
	}
	
	//-----------------------------------
	// 文章を表示するのを待つ時間。
	//-----------------------------------
	public void SetSentenceWaitTime(List<int> time){
		// Copies the values, so later changes to the caller's list do not affect this talk.
		m_waitSentenceTime = new int [time.Count];
		for (int i = 0; i < time.Count; i++) {
			m_waitSentenceTime[i] = time[i];
		}
	}

	//---------------------------
	// 会話文の設定
	//---------------------------
	public void SetTalk( List<string> TalkSentence ){
		int				m_tmpNum = 0;

		// ----------- 会話文の設定 -----------
		m_talkString = string.Empty;

		// MessageScriptに受け取った文章を格納
		if (TalkSentence != null) {
			for (int i = 0; i < TalkSentence.Count; i++) {
				// Embedded newlines are removed and each line is cut at its first null character,
				// then a single newline ends every line.
				string m_str = TalkSentence [i].Replace ("\n", string.Empty);
				int index = m_str.IndexOf('\0');
				if(index>=0){
					m_str = m_str.Remove( index );
				}
				// 文中の改行を\nに直し、改行に換える。
				m_talkString += m_str + '\n';
			}
			m_tmpNum = TalkSentence.Count;
		} else {
			m_tmpNum = 0;
		}

		// 文章1行数つける
		m_stringWordNum = m_talkString.Length -1;
		// 全文表示を行う時間 空行の時は0
		m_timeUntilDisplay = (m_talkString.Trim (new Char[] {  '\n' }).Trim (new Char[] { '\0' }) != string.Empty) ? (m_stringWordNum - m_tmpNum) * m_fadeInterval : 0f;
		
		// The clock starts now; m_stringNum stays -1 until the next Update computes the count.
		m_timeElapsed = Time.time;
		m_stringNum = -1;

		if(m_isOnceFullView == true && m_timeUntilDisplay != 0f){
			FullView();
			m_isOnceFullView = false;
		}

		WaitStart();
	}

	// セリフ取得
	public string GetTalk(){
		return m_talkString;
	}

	// セリフ初期化
	public void InitTalk(){
		m_talkString = string.Empty;
		m_shareString = string.Empty;
		
		GetComponent<Text>().text = string.Empty;
	}
	

	//---------------------------
	// セリフ中の待ち終了
	//---------------------------
	public void WaitEnd()
	{
		// セリフ中の待ち
		m_ADVMain.SetADVState(ADVMain.ADV_STATE.STATE_MSG_RUN, false);
		// Clears both the message-run state and ADVMain's click wait.
		m_ADVMain.SetClickWait(false);
	}

	//-----------------------
	// セリフ中の待ち開始
	//-----------------------
	public void WaitStart()
	{
		// セリフ中の待ち
		m_ADVMain.SetADVState(ADVMain.ADV_STATE.STATE_MSG_RUN, true);
	}

	//------------------------------------
	// ○目の検索
	// 使用方法:GetFoundIndex(string s, char searchWord, int num);
	// 検索対象の文字列:s
	// サーチワード:searchWord
	// 何番目か:num
	//------------------------------------
	public int GetFoundIndex(string s, char searchWord, int num) {
		// The first IndexOf finds the first occurrence and each of the num + 1 loop passes moves
		// to the next, so num 0 returns the second occurrence; an absent character gives -1.
		int	index = s.IndexOf(searchWord);
		for(int i=0; i<=num; i++){
			var startAt = index+1;
			if(startAt < s.Length){
				index = s.IndexOf(searchWord, startAt);
			}else{
				break;
			}
		}
		
		return index;
	}
}
