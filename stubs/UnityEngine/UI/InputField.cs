// Stand-in for UnityEngine.UI.InputField: keeps the text typed into it (the host types into the open field).
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
}
