/*
 * Keeps a word list, masks its words in text, and checks whether a name or comment uses only
 * letters, digits and punctuation. LoadNGWordList replaces the whole list and drops null and empty
 * entries, so masking never searches for an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// NGワード(起動時にサーバーから受け取る)と、名前・コメントに使えない文字のチェック
/// </summary>
public static class NgWord
{
	private static string[] s_ngWordList = new string[0];

	/// <summary>
	/// NGワードの伏せ字
	/// </summary>
	private const char CENSOR_MARK = '*';

	/// <summary>
	/// NGワードを登録する
	/// </summary>
	public static void LoadNGWordList(string[] list)
	{
		List<string> words = new List<string>();
		foreach (string word in list) {
			if (!string.IsNullOrEmpty(word)) {
				words.Add(word);
			}
		}
		s_ngWordList = words.ToArray();
	}

	/// <summary>
	/// NGワードを同じ文字数の「*」に置き換える
	/// </summary>
	public static string CensorString(string text)
	{
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		StringBuilder sb = new StringBuilder(text);
		foreach (string word in s_ngWordList) {
			// Matching ignores case with ordinal rules and always searches the original text, so
			// overlapping words are each masked: for "abcd" with the words "abc" and "bcd", all
			// four characters become '*'.
			int index = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
			while (index >= 0) {
				for (int i = 0; i < word.Length; i++) {
					sb[index + i] = CENSOR_MARK;
				}
				index = text.IndexOf(word, index + word.Length, StringComparison.OrdinalIgnoreCase);
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// 名前に使えるか(絵文字・特殊文字・空白・NGワードの伏せ字を含まない)
	/// </summary>
	public static bool IsValidName(string name)
	{
		if (string.IsNullOrEmpty(name)) {
			return false;
		}
		foreach (char c in name) {
			// '*' is OtherPunctuation and would pass IsValidChar, so it is rejected here.
			if (char.IsWhiteSpace(c) || c == CENSOR_MARK || !IsValidChar(c)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// コメントに使えるか(絵文字・特殊文字を含まない、空白は可)
	/// </summary>
	public static bool IsValidText(string text)
	{
		if (text == null) {
			return false;
		}
		foreach (char c in text) {
			// Only the ASCII space and the ideographic space are allowed as whitespace; tabs and
			// line breaks fail IsValidChar.
			if (c != ' ' && c != '\u3000' && !IsValidChar(c)) {
				return false;
			}
		}
		return true;
	}

	// 文字・数字・句読点だけ使える(絵文字はサロゲートペアか記号)
	private static bool IsValidChar(char c)
	{
		// Symbols such as '+' or '$' and surrogate halves fall outside these categories, so any
		// character outside the Basic Multilingual Plane fails.
		switch (char.GetUnicodeCategory(c)) {
		case UnicodeCategory.UppercaseLetter:
		case UnicodeCategory.LowercaseLetter:
		case UnicodeCategory.TitlecaseLetter:
		case UnicodeCategory.ModifierLetter:
		case UnicodeCategory.OtherLetter:
		case UnicodeCategory.DecimalDigitNumber:
		case UnicodeCategory.LetterNumber:
		case UnicodeCategory.ConnectorPunctuation:
		case UnicodeCategory.DashPunctuation:
		case UnicodeCategory.OpenPunctuation:
		case UnicodeCategory.ClosePunctuation:
		case UnicodeCategory.InitialQuotePunctuation:
		case UnicodeCategory.FinalQuotePunctuation:
		case UnicodeCategory.OtherPunctuation:
			return true;
		default:
			return false;
		}
	}
}
