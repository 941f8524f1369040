// Game-server stand-in: friends between players. A request puts REQUEST on the sender's side and ENTRY on the other's; an
// accepted one FRIEND on both; removing, cancelling or denying clears both. Each side holds at most FRIEND_MAX friends.
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
	// GlobalData.FRIEND_CONNECTION_TYPE
	const byte CONNECTION_NONE = 0, CONNECTION_ENTRY = 2, CONNECTION_REQUEST = 3;
	// GlobalData.FriendConnectionStatus
	const byte STATUS_AVAILABLE = 1, STATUS_IS_FRIEND = 2, STATUS_PENDING = 3, STATUS_USER_MAX = 4, STATUS_FRIEND_MAX = 5;
	// FriendMng.FRIEND_MAX
	const int FRIEND_MAX = 40;

	void RegisterFriends()
	{
		m_api["SendPlayerConnection"] = SendPlayerConnection;
		m_api["SearchPlayer"] = req =>
		{
			Player other;
			if (!m_players.TryGetValue(req.ULong("friendId"), out other) || other == req.Player) return new JsonObject { ["player_id"] = 0 };
			return OtherPlayerJson(req.Player, other);
		};
	}

	byte Connection(Player p, Player other)
	{
		byte c;
		return p.Friends.TryGetValue(other.Id, out c) ? c : CONNECTION_NONE;
	}

	static int FriendCount(Player p)
	{
		int n = 0;
		foreach (byte c in p.Friends.Values) if (c == CONNECTION_FRIEND) n++;
		return n;
	}

	/// <summary>A request (REQUEST), an acceptance (FRIEND) or a removal (NONE) of the connection to another player.</summary>
	JsonObject SendPlayerConnection(Request req)
	{
		Player p = req.Player, other;
		if (!m_players.TryGetValue(req.ULong("friendId"), out other) || other == p) return new JsonObject { ["player_id"] = 0 };
		byte mine = Connection(p, other), status = STATUS_AVAILABLE;
		switch ((byte)req.Long("connection"))
		{
			case CONNECTION_REQUEST:
			case CONNECTION_FRIEND:
				bool accept = mine == CONNECTION_ENTRY;
				if (mine == CONNECTION_FRIEND) status = STATUS_IS_FRIEND;
				else if (mine != CONNECTION_NONE && !accept) status = STATUS_PENDING;
				else if (FriendCount(p) >= FRIEND_MAX) status = STATUS_USER_MAX;
				else if (FriendCount(other) >= FRIEND_MAX) status = STATUS_FRIEND_MAX;
				else if (accept) p.Friends[other.Id] = other.Friends[p.Id] = CONNECTION_FRIEND;
				else if ((byte)req.Long("connection") == CONNECTION_REQUEST)
				{
					p.Friends[other.Id] = CONNECTION_REQUEST;
					other.Friends[p.Id] = CONNECTION_ENTRY;
				}
				break;
			default:
				p.Friends.Remove(other.Id);
				other.Friends.Remove(p.Id);
				break;
		}
		JsonObject answer = OtherPlayerJson(p, other);
		answer["send_friend_request_status"] = status;
		return answer;
	}

	/// <summary>Another player as the search and the connection answer him (F, with the unit as a list).</summary>
	JsonObject OtherPlayerJson(Player p, Player other)
	{
		JsonObject json = FriendJson(other, Connection(p, other), new JsonArray(), new JsonArray());
		JsonNode unit = json["unit"];
		if (unit != null)
		{
			json.Remove("unit");
			json["unit"] = new JsonArray(unit);
		}
		return json;
	}
}
