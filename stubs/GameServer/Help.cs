// Game-server stand-in: the help scene's categories and their pages, from data/help.json.
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	void RegisterHelp()
	{
		m_api["GetHelpCategoryData"] = req => Master("help")["categories"];
		m_api["GetHelpContentData"] = req => Master("help")["contents"];
	}
}
