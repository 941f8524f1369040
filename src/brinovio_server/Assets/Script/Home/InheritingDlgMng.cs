/*
 * Shows and manages the account transfer code dialog. Opening it fetches the player's code from
 * ServerData and, when the server returns 0, generates a new code and sends it; the re-issue
 * button always generates and sends a new one. The code is kept in m_inheritingCode and shared by
 * the mail and clipboard buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Security.Cryptography;

public class InheritingDlgMng : MonoBehaviour {

	public GameObject m_inheritingDlg = null;
	public Text m_userIdText = null;
	public Text m_inheritingCodeText = null;
	public ulong m_inheritingCode;
	
	public bool IsActive
	{
		get{ return m_inheritingDlg.activeSelf; }
	}

	/// <summary>
	/// ダイアログ初期化
	/// </summary>
	public void Init()
	{
		m_inheritingDlg.SetActive( false );
	}

	/// <summary>
	/// 引継ぎコードダイアログ開く
	/// </summary>
	public void OpenInheritingDlg()
	{
		EventLog.Log("ConfigDialogOpenInheritingDialog");
		m_inheritingDlg.SetActive( true );
		StartCoroutine( GetInheritingCode() );
	}

	/// <summary>
	/// 引継ぎコードダイアログ閉じる
	/// </summary>
	public void CloseInheritingDlg()
	{
		m_inheritingDlg.SetActive( false );
	}

	/// <summary>
	/// 引き継ぎコードを取得、未発行だったらランダムで生成
	/// </summary>
	/// <returns>The inheriting code.</returns>
	public IEnumerator GetInheritingCode()
	{
		LoadWaitDlgManager.LoadStart( true, 0.5f );

		IEnumerator async = ServerData.GetInheritingCode();
		yield return async;

		// The wait dialog closes before the result is checked; if the result is not a ulong, the
		// code text stays as it was and only the user id is filled in.
		LoadWaitDlgManager.LoadEnd();

		if( async.Current is ulong )
		{
			m_inheritingCode = (ulong)async.Current;
			// A value of 0 makes the dialog create a code and send it before showing it.
			if( m_inheritingCode == 0 )
			{
				m_inheritingCode = CreateInheritingCode();
				IEnumerator async2 = ServerData.SendInheritingCode( m_inheritingCode );
				yield return async2;
				// The code is shown once the send finishes; the send's result is not checked.
				m_inheritingCodeText.text = m_inheritingCode.ToString();
			}
			else
			{
				m_inheritingCodeText.text = m_inheritingCode.ToString();
			}
		}
		m_userIdText.text = GlobalData.playerId.ToString();
	}

	/// <summary>
	/// 引き継ぎコード再生成
	/// </summary>
	/// <returns>The inheriting code.</returns>
	public IEnumerator SendInheritingCode()
	{
		// The new code is stored before the request, so mail and copy use it even while the send
		// is running.
		m_inheritingCode = CreateInheritingCode();

		LoadWaitDlgManager.LoadStart( true, 0.5f );

		IEnumerator async = ServerData.SendInheritingCode( m_inheritingCode );
		yield return async;

		LoadWaitDlgManager.LoadEnd();

		m_inheritingCodeText.text = m_inheritingCode.ToString();
	}

	/// <summary>
	/// 再発行ボタンが押された時
	/// </summary>
	public void ClickInheritingBtn()
	{
		EventLog.Log("ConfigDialogInheritingDialogReset");
		StartCoroutine( SendInheritingCode() );
	}

	/// <summary>
	/// メール送信ボタンが押されたら、メールアプリを起動
	/// </summary>
	public void ClickMailBtn()
	{
		EventLog.Log("ConfigDialogInheritingDialogMail");
		MailManager.SendInhertingCodeMail(m_inheritingCode);
	}

	/// <summary>
	/// 引継ぎコードコピーボタン
	/// </summary>
	public void ClickCopyBtn()
	{
		EventLog.Log("ConfigDialogInheritingDialogCopy");
		// The clipboard text holds both the player id and the current code, on two lines.
		UniClipboard.SetText( "UserId:" + GlobalData.playerId + "\n引継ぎコード:" + m_inheritingCode );

		StartCoroutine( CopyMessageView() );
	}

	// コピー通知
	private IEnumerator CopyMessageView()
	{
		yield return MessageDlg.ViewMessage( "コピー完了" );
	}

	//ランダムでコードを生成
	private ulong CreateInheritingCode()
	{
		RandomNumberGenerator rng = RandomNumberGenerator.Create();
		// Builds a 16-digit number from four random values in 1000..9999 scaled by 10^12, 10^8,
		// 10^3 and 1; values 1234, 5678, 2345 and 6789 give 1,234,567,802,351,789.
		ulong code = (ulong)(CodeRandVal( rng, 9000 ) + 1000) * 1000000000000;
		code += (ulong)( CodeRandVal( rng, 9000 ) + 1000) * 100000000;
		code += (ulong)( CodeRandVal( rng, 9000 ) + 1000) * 1000;
		code += (ulong)( CodeRandVal( rng, 9000 ) + 1000);

		return code;
	}

	// 0以上max未満の値を一様に返す
	private static int CodeRandVal( RandomNumberGenerator rng, int max )
	{
		byte[] buf = new byte[4];
		// limit is the largest multiple of max not above uint.MaxValue, so every remainder is
		// equally likely; for max 9000, uint.MaxValue % 9000 is 5295 and limit is 4,294,962,000,
		// and draws at or above it are repeated. max must be greater than 0, or the modulo throws.
		uint limit = uint.MaxValue - ( uint.MaxValue % (uint)max );
		uint val;
		do
		{
			rng.GetBytes( buf );
			val = BitConverter.ToUInt32( buf, 0 );
		} while ( val >= limit );
		return (int)( val % (uint)max );
	}
}
