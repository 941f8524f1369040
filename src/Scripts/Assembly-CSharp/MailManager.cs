/*
 * Builds mail subjects and bodies holding the player id plus either the app version or an
 * inheriting code, and opens them as a mailto link through Application.OpenURL.
 */
using UnityEngine;

/// <summary>
/// メールアプリの起動(お問い合わせ、引継ぎコードの送信)
/// </summary>
public class MailManager : MonoBehaviour
{
	// お問い合わせ先
	public string m_inquiryAddress;

	/// <summary>
	/// お問い合わせメールを作成する
	/// </summary>
	public void OpenInquiryMailer(InquiryDlg.InquiryKind kind)
	{
		string subject = "お問い合わせ(" + kind.ToString() + ")";
		string body = "ユーザーID: " + GlobalData.playerId
			+ "\nバージョン: " + GameInfo.Version
			+ "\n\nお問い合わせ内容をご記入ください。\n";
		OpenMailer(m_inquiryAddress, subject, body);
	}

	/// <summary>
	/// 引継ぎコードを記したメールを作成する(宛先はプレイヤーが入れる)
	/// </summary>
	public static void SendInhertingCodeMail(ulong inheritingCode)
	{
		string subject = "引継ぎコード";
		string body = "ユーザーID: " + GlobalData.playerId
			+ "\n引継ぎコード: " + inheritingCode.ToString()
			+ "\n\nデータ引継ぎの際にタイトル画面の「引継ぎ」から入力してください。\n";
		OpenMailer(string.Empty, subject, body);
	}

	private static void OpenMailer(string address, string subject, string body)
	{
		// Subject and body are percent-encoded, so line breaks and Japanese text survive inside
		// the URL; the address is inserted as it is.
		Application.OpenURL("mailto:" + address
			+ "?subject=" + System.Uri.EscapeDataString(subject)
			+ "&body=" + System.Uri.EscapeDataString(body));
	}
}
