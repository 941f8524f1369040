// Game-server stand-in: the help scene's categories and their pages, from data/help.json; the ADV story player's table of the
// stand characters' expressions and their voices (GetAdvData), from data/adv.json.
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	void RegisterHelp()
	{
		m_api["GetHelpCategoryData"] = req => Master("help")["categories"];
		m_api["GetHelpContentData"] = req => Master("help")["contents"];
		m_api["GetAdvData"] = req => Master("adv");
	}
}
