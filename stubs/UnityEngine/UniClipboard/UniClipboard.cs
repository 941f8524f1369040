// Stand-in for the UniClipboard plug-in: the clipboard is kept in memory.
public class UniClipboard
{
	static string s_Text = "";

	public static void SetText(string str)
	{
		s_Text = str ?? "";
	}

	public static string GetText()
	{
		return s_Text;
	}
}
