// Game-server stand-in: start-up and account functions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	/// <summary>GlobalData.USER_STATUS.DISABLED: the account is used on another device.</summary>
	const int USER_STATUS_DISABLED = 1;

	JsonObject m_master;
	readonly Random m_random = new Random(20161201);
	ulong m_nextPlayerId = 100000001;

	void LoadMaster()
	{
		m_master = new JsonObject();
		foreach (string file in Directory.GetFiles(DataDir, "*.json"))
		{
			m_master[Path.GetFileNameWithoutExtension(file)] = JsonNode.Parse(File.ReadAllText(file));
		}
	}

	/// <summary>A copy of a master table from data/NAME.json.</summary>
	JsonNode Master(string name)
	{
		JsonNode node;
		return m_master.TryGetPropertyValue(name, out node) && node != null ? node.DeepClone() : new JsonArray();
	}

	void RegisterBoot()
	{
		m_api["none"] = req => new JsonObject { ["server"] = Url, ["code"] = "local", ["name"] = "Local stand-in" };
		m_api["CheckVersion"] = req => new JsonObject { ["result"] = "ok" };
		m_api["FirstContact"] = req => new JsonObject { ["result"] = "ok" };
		m_api["GetData"] = GetData;
		m_api["DoesPlayerNameExist"] = req => new JsonObject { ["name_exists"] = FindByName(req["playerName"]) != null };
		m_api["CreateAccount"] = CreateAccount;
		m_api["SendPlayerName"] = req => { req.Player.Name = req["playerName"] ?? req.Player.Name; return Ok(); };
		m_api["GetInheritingCode"] = req => new JsonObject { ["inheriting_code"] = req.Player.InheritingCode };
		m_api["SendInheritingCode"] = req =>
		{
			ulong code;
			if (ulong.TryParse(req["inheritingCode"], out code) && code != 0)
			{
				req.Player.InheritingCode = code;
				req.Player.InheritingCodeSet = true;
			}
			return new JsonObject { ["success"] = req.Player.InheritingCodeSet };
		};
		m_api["UserID_InheritingCodeCheck"] = UserIdInheritingCodeCheck;
		m_api["SendInheritingCodeCheck"] = SendInheritingCodeCheck;
		m_api["ajax_session_start"] = req => Ok();
		m_api["GetNewsAutoOpenFlag"] = req => new JsonObject
		{
			["CheckTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
			["NewsAutoOpenFlag"] = req.Player.NewsStopDay != DateTime.Today,
		};
		m_api["SetAutoNewsStop"] = req => { req.Player.NewsStopDay = DateTime.Today; return Ok(); };
		m_api["GetPlayerWarning"] = req => Ok();
		m_api["GetMissionLog"] = req =>
		{
			var log = new JsonArray(req.Player.MissionLog.Select(l => (JsonNode)l.DeepClone()).ToArray());
			req.Player.MissionLog.Clear();
			return new JsonObject { ["log"] = log };
		};
	}

	static JsonObject Ok() { return new JsonObject { ["result"] = "ok" }; }

	JsonObject GetData(Request req)
	{
		var answer = new JsonObject();
		foreach (string call in (req["data_calls"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			switch (call)
			{
				case "GetDefaultItemData": answer[call] = Master("items"); break;
				case "GetNGWordData": answer[call] = new JsonArray(Master("ngwords").AsArray().Select(w => (JsonNode)new JsonObject { ["name"] = w.GetValue<string>() }).ToArray()); break;
				case "GetSoundData": answer[call] = Master("sounds"); break;
				case "GetAssetData":
					var assets = Master("assets").AsObject();
					assets["bundlePath"] = new Uri(Path.Combine(DataDir, "bundles") + Path.DirectorySeparatorChar).AbsoluteUri;
					answer[call] = assets;
					break;
				default: answer[call] = Master(call); break;
			}
		}
		return answer;
	}

	Player FindByName(string name)
	{
		return m_players.Values.FirstOrDefault(p => p.Name == name);
	}

	JsonObject CreateAccount(Request req)
	{
		string name = (req["playerName"] ?? "").Trim();
		if (name.Length == 0 || FindByName(name) != null)
		{
			return new JsonObject { ["player_id"] = 0 };
		}
		var player = new Player(m_nextPlayerId++, m_random.Next(1, int.MaxValue), name);
		player.InheritingCode = (ulong)m_random.NextInt64(1000000000000000L, 9999999999999999L);
		NewPlayer(player);
		m_players[player.Id] = player;
		return new JsonObject { ["player_id"] = player.Id, ["account_seed"] = player.Seed };
	}

	/// <summary>The player whose transfer code this is, or null.</summary>
	Player CheckCode(string userId, string code)
	{
		ulong id, value;
		Player player;
		if (!ulong.TryParse(userId, out id) || !ulong.TryParse(code, out value) || !m_players.TryGetValue(id, out player))
		{
			return null;
		}
		return player.InheritingCodeSet && player.InheritingCode == value ? player : null;
	}

	/// <summary>Answers the id of an account that has a transfer code, and the code when the one given matches it.</summary>
	JsonObject UserIdInheritingCodeCheck(Request req)
	{
		ulong id;
		Player player;
		if (!ulong.TryParse(req["userId"], out id) || !m_players.TryGetValue(id, out player) || !player.InheritingCodeSet)
		{
			return new JsonObject { ["player_id"] = 0, ["inheriting_code"] = 0 };
		}
		return new JsonObject { ["player_id"] = id, ["inheriting_code"] = CheckCode(req["userId"], req["InheritingCode"]) != null ? player.InheritingCode : 0 };
	}

	JsonObject SendInheritingCodeCheck(Request req)
	{
		Player player = CheckCode(req["userId"], req["inheritingCode"]);
		if (player == null)
		{
			return new JsonObject { ["success"] = false };
		}
		// the account moves to the new device: a new seed, and the code is used up
		player.Seed = m_random.Next(1, int.MaxValue);
		player.InheritingCodeSet = false;
		player.InheritingCode = (ulong)m_random.NextInt64(1000000000000000L, 9999999999999999L);
		return new JsonObject { ["success"] = true, ["account_seed"] = player.Seed };
	}
}
