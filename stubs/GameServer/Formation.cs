// Game-server stand-in: the teams (formations), retiring units for core cubes, and what the character info dialog asks: a
// card's profile (data/card_info.json), a unit's new mark, lock and costume.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// GlobalData.Item_ID.CORE_CUBE: what retired units give
	const int ITEM_CORE_CUBE = 6;
	// the quest teams (formation_formard_index 0-5); 6 and 7 are the exercises' teams
	const int QUEST_TEAMS = 6;

	void RegisterFormation()
	{
		// the client keeps the teams of GetGlobalData and only waits for this answer
		m_api["GetFormationData"] = req => new JsonObject { ["formation_formard_index"] = req.Player.FormationIndex, ["formation"] = FormationsJson(req.Player) };
		m_api["SendFormationData"] = SendFormationData;
		m_api["SendRetire"] = SendRetire;
		m_api["GetCardInfo"] = GetCardInfo;
		m_api["SendCardNew"] = req =>
		{
			Player.Unit unit = req.Player.FindUnit(req.ULong("pcardId"));
			if (unit != null) unit.NewFlg = 0;
			return Ok();
		};
		m_api["SendCardLock"] = req =>
		{
			Player.Unit unit = req.Player.FindUnit(req.ULong("pcardId"));
			if (unit != null) unit.LockFlg = (byte)(unit.LockFlg == 0 ? 1 : 0);
			return new JsonObject { ["lock_flg"] = unit?.LockFlg };
		};
		m_api["ChangeCostume"] = ChangeCostume;
	}

	JsonArray FormationsJson(Player p)
	{
		var formations = new JsonArray();
		foreach (Player.Formation f in p.Formations)
		{
			formations.Add(new JsonObject { ["id"] = f.Id, ["name"] = f.Name, ["pcard_id"] = new JsonArray(f.PcardId.Select(id => (JsonNode)id).ToArray()) });
		}
		return formations;
	}

	/// <summary>The team of formation_index (a quest team becomes the one sent out): its name and members, each a unit of the
	/// player's or 0, no unit twice.</summary>
	JsonObject SendFormationData(Request req)
	{
		Player p = req.Player;
		long index = req.Long("formation_index");
		if (index < 0 || index >= p.Formations.Length)
		{
			return Refuse("no formation " + index);
		}
		// the exercises team is not changed while the season is closed
		if (index == EXERCISES_TEAM && ExercisesStatus != EXERCISES_AVAILABLE) return new JsonObject { ["server_status"] = ExercisesStatus };
		Player.Formation team = p.Formations[index];
		string name = (req["formation_name"] ?? "").Trim();
		if (name.Length > 0) team.Name = name;
		var members = req["formation_id"]?.Split(',') ?? new string[0];
		for (int i = 0; i < team.PcardId.Length; i++)
		{
			ulong id;
			ulong.TryParse(i < members.Length ? members[i].Trim() : "0", out id);
			bool taken = Array.IndexOf(team.PcardId, id, 0, i) >= 0;
			team.PcardId[i] = id != 0 && p.FindUnit(id) != null && !taken ? id : 0;
		}
		if (index < QUEST_TEAMS) p.FormationIndex = (byte)index;
		return new JsonObject { ["server_status"] = 0 };
	}

	/// <summary>Retires the units given, for core cubes by rarity (data/config.json retire_core_cubes); a locked unit, the home
	/// or help unit and a member of a quest or exercises team (as GlobalData.IsUnitPartOfUserFormation) stay.</summary>
	JsonObject SendRetire(Request req)
	{
		Player p = req.Player;
		JsonArray cubes = m_master["config"]["retire_core_cubes"].AsArray();
		uint reward = 0;
		foreach (ulong id in req.Ids("retire_id"))
		{
			Player.Unit unit = p.FindUnit(id);
			if (unit == null || unit.LockFlg != 0 || id == p.HomeChar || id == p.HelpChar || p.Formations.Take(QUEST_TEAMS + 1).Any(f => f.PcardId.Contains(id))) continue;
			reward += (uint)cubes[Math.Min(unit.Rare, cubes.Count - 1)];
			p.Units.Remove(unit);
		}
		p.AddItem(ITEM_CORE_CUBE, reward);
		return new JsonObject { ["success"] = ItemJson(ITEM_CORE_CUBE, p.ItemCount(ITEM_CORE_CUBE)) };
	}

	/// <summary>A card's profile: its name (data/units.json) with its weapon, text, voice actor and illustrator.</summary>
	JsonObject GetCardInfo(Request req)
	{
		long cardId = req.Long("cardId");
		JsonObject card = Row("units", "card_id", cardId);
		JsonObject info = Row("card_info", "card_id", cardId);
		if (card == null || info == null) return new JsonObject();
		return new JsonObject
		{
			["card_id"] = cardId, ["card_name"] = (string)card["name"], ["weapon_name"] = (string)info["weapon_name"],
			["Info_txt"] = (string)info["info_txt"], ["cv"] = (string)info["cv"], ["ill"] = (string)info["ill"],
		};
	}

	/// <summary>Puts a costume of the player's on a unit (0 takes it off): one made for that card, whose terms the unit meets
	/// (equip_terms 1: hyper evolution), worn by no other unit.</summary>
	JsonObject ChangeCostume(Request req)
	{
		Player p = req.Player;
		Player.Unit unit = p.FindUnit(req.ULong("pcardId"));
		ulong pcostumeId = req.ULong("pcostumeId");
		Player.Costume costume = p.Costumes.Find(c => c.PcostumeId == pcostumeId);
		JsonObject row = costume == null ? null : Row("costumes", "costume_id", costume.CostumeId);
		bool fits = row != null && (uint)row["card_id"] == unit?.CardId && ((int)row["equip_terms"] == 0 || unit.Rare >= 6)
			&& !p.Units.Any(u => u != unit && u.EquipPcostumeId == pcostumeId);
		if (unit != null && (pcostumeId == 0 || fits)) unit.EquipPcostumeId = pcostumeId;
		return new JsonObject { ["equip_pcostume_id"] = unit?.EquipPcostumeId };
	}
}
