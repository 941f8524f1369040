// Game-server stand-in: one player's state, kept in memory.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

public sealed class Player
{
	public readonly ulong Id;
	public int Seed;
	public string Name;
	public ulong InheritingCode;
	public bool InheritingCodeSet;
	public DateTime Created = DateTime.Now;
	public DateTime NewsStopDay;

	/// <summary>Mission progress notes not yet shown (GetMissionLog).</summary>
	public readonly List<JsonObject> MissionLog = new List<JsonObject>();

	public Player(ulong id, int seed, string name)
	{
		Id = id;
		Seed = seed;
		Name = name;
	}
}
