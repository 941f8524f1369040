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
		// 0 while no code is set: the client then makes one and sends it (InheritingDlgMng)
		m_api["GetInheritingCode"] = req => new JsonObject { ["inheriting_code"] = req.Player.InheritingCodeSet ? req.Player.InheritingCode : 0 };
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
		m_api["ajax_session_start"] = req => { req.Player.LastLogin = DateTime.Now; return Ok(); };
		m_api["GetNewsAutoOpenFlag"] = req => new JsonObject
		{
			["CheckTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
			["NewsAutoOpenFlag"] = req.Player.NewsStopDay != DateTime.Today ? 1 : 0,	// read with AsInt
		};
		m_api["SetAutoNewsStop"] = req => { req.Player.NewsStopDay = DateTime.Today; return Ok(); };
		m_api["GetPlayerWarning"] = req => Ok();
		m_api["GetMissionLog"] = req =>
		{
			NoteClearedMissions(req.Player);
			var log = new JsonArray(req.Player.MissionLog.Select(l => (JsonNode)l.DeepClone()).ToArray());
			req.Player.MissionLog.Clear();
			return new JsonObject { ["log"] = log };
		};
	}

	static JsonObject Ok() { return new JsonObject { ["result"] = "ok" }; }

	/// <summary>A refused call: the client takes a connection_error as no result.</summary>
	static JsonObject Refuse(string why) { return new JsonObject { ["connection_error"] = why }; }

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
					string news = Path.Combine(DataDir, "news");
					Directory.CreateDirectory(news);
					answer[call] = new JsonObject
					{
						["newsPath"] = new Uri(news + Path.DirectorySeparatorChar).AbsoluteUri,
						["bundlePath"] = new Uri(Path.Combine(DataDir, "bundles") + Path.DirectorySeparatorChar).AbsoluteUri,
						["bundleCrcs"] = m_bundles.DeepClone(),
					};
					break;
				default: answer[call] = m_dataCalls.ContainsKey(call) ? m_dataCalls[call]() : Master(call); break;
			}
		}
		return answer;
	}

	/// <summary>The bundles of data/assets.json as GetAssetData lists them: {name, fileno, crc}.</summary>
	JsonArray m_bundles;

	/// <summary>
	/// Makes data/bundles as the client reads it (ResourceManager): a folder NAME.FILENO for each bundle of assets.json, where an
	/// asset is a file, and for each bundle name the list file NAME naming its assets with their file numbers. A bundle's assets
	/// are the files in its folder and the names its "assets" gives (models and sounds, which the engine stand-in makes blank when
	/// the file is missing). The CRC of a bundle is computed from its files, so that a changed bundle is downloaded again.
	/// </summary>
	void BuildBundles()
	{
		string root = Path.Combine(DataDir, "bundles");
		var lists = new Dictionary<string, List<KeyValuePair<string, int>>>();
		m_bundles = new JsonArray();
		foreach (JsonNode bundle in Master("assets")["bundles"].AsArray())
		{
			string name = (string)bundle["name"];
			int fileNo = (int)bundle["fileno"];
			string folder = Path.Combine(root, name + "." + fileNo);
			Directory.CreateDirectory(folder);
			// the bundle's data and images kept as plain files under data/bundle_files/NAME.FILENO, coded as the client reads them
			string plain = Path.Combine(DataDir, "bundle_files", name + "." + fileNo);
			foreach (string file in Directory.Exists(plain) ? Directory.GetFiles(plain) : new string[0])
			{
				WriteIfChanged(Path.Combine(folder, Path.GetFileName(file)), Code(File.ReadAllBytes(file)));
			}
			// a bundle made like another ("like": its model file): the same model under the bundle's own number (the battlefields)
			if (bundle["like"] != null)
			{
				WriteIfChanged(Path.Combine(folder, fileNo + ".txt"), File.ReadAllBytes(Path.Combine(root, (string)bundle["like"])));
			}
			var assets = new SortedSet<string>(StringComparer.Ordinal);
			uint crc = 2166136261;
			foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				if (Path.GetFileName(file).StartsWith(".")) continue;
				assets.Add(Path.GetFileNameWithoutExtension(file));
				crc = Fnv(crc, System.Text.Encoding.UTF8.GetBytes(Path.GetRelativePath(folder, file)));
				crc = Fnv(crc, File.ReadAllBytes(file));
			}
			if (bundle["assets"] != null)
			{
				foreach (JsonNode asset in bundle["assets"].AsArray()) assets.Add((string)asset);
			}
			List<KeyValuePair<string, int>> list;
			if (!lists.TryGetValue(name, out list)) lists[name] = list = new List<KeyValuePair<string, int>>();
			foreach (string asset in assets) list.Add(new KeyValuePair<string, int>(asset, fileNo));
			m_bundles.Add(new JsonObject { ["name"] = name, ["fileno"] = fileNo, ["crc"] = crc });
		}
		foreach (var pair in lists)
		{
			// a count, then each asset: name length, name (ASCII), file number; all coded as the client's code.cs
			var bytes = new List<byte> { (byte)pair.Value.Count, (byte)(pair.Value.Count >> 8) };
			foreach (var asset in pair.Value)
			{
				bytes.Add((byte)asset.Key.Length);
				bytes.AddRange(System.Text.Encoding.ASCII.GetBytes(asset.Key));
				bytes.Add((byte)asset.Value);
				bytes.Add((byte)(asset.Value >> 8));
			}
			WriteIfChanged(Path.Combine(root, pair.Key), Code(bytes.ToArray()));
		}
	}

	static void WriteIfChanged(string path, byte[] data)
	{
		if (!File.Exists(path) || !File.ReadAllBytes(path).SequenceEqual(data)) File.WriteAllBytes(path, data);
	}

	/// <summary>The bytes coded as the client's code.cs decodes a bundle's data.</summary>
	static byte[] Code(byte[] data)
	{
		byte[] key = System.Text.Encoding.ASCII.GetBytes("MoeSteel");
		for (int i = 0; i < data.Length; i++) data[i] ^= (byte)(key[i % key.Length] + i / key.Length);
		return data;
	}

	/// <summary>FNV-1a, continued from hash over bytes.</summary>
	static uint Fnv(uint hash, byte[] bytes)
	{
		foreach (byte b in bytes) hash = (hash ^ b) * 16777619;
		return hash;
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
		return new JsonObject { ["success"] = true, ["account_seed"] = player.Seed };
	}
}
