// Game-server stand-in: the developer tools' data calls of GetData: every unit's SD model id (the card ids of data/units.json)
// and every field model of the quests' waves (the wave_bg0..2 of data/quest.json's maps).
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	void RegisterMenu()
	{
		m_dataCalls["GetAllUnitIds"] = () => new JsonArray(m_master["units"].AsArray().Select(u => (JsonNode)(uint)u["card_id"]).ToArray());
		m_dataCalls["GetAllTerrainIds"] = () => new JsonArray(m_master["quest"]["maps"].AsArray()
			.SelectMany(m => new[] { (int)m["wave_bg0"], (int)m["wave_bg1"], (int)m["wave_bg2"] }).Distinct()
			.Select(bg => (JsonNode)new JsonObject { ["wave_bg"] = bg }).ToArray());
	}
}
