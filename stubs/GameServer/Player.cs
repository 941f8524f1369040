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
	/// <summary>When each mission's reward was taken, and when its clearing was noted, by mission_id.</summary>
	public readonly Dictionary<int, DateTime> MissionRewards = new Dictionary<int, DateTime>(), MissionNoted = new Dictionary<int, DateTime>();

	// commander (user_data)
	public ulong Exp;
	public uint Oil;
	/// <summary>When the oil last changed or recovered a step: recovery counts from here.</summary>
	public DateTime OilTime = DateTime.Now;
	public uint Money;			// bought coins
	public uint MoneyBonus;		// free coins
	public uint MoneyTotal;		// coins ever bought
	public uint Gold;
	public uint Iron;
	public int UnitBoxLv;
	public ulong HomeChar;		// pcard_id of the unit on the home screen
	public ulong HelpChar;		// pcard_id of the unit lent to other players
	public string AWord = string.Empty;
	public ulong Degree;		// degree (title) shown
	public ushort TutorialStep;
	public uint TutorialFlg;
	public DateTime LastLogin = DateTime.Now;
	public uint ChargedThisMonth;
	public int Platinum;		// platinum coins, exchanged in the shop

	// possessions
	public readonly List<Unit> Units = new List<Unit>();
	public readonly SortedDictionary<int, uint> Items = new SortedDictionary<int, uint>();
	public readonly List<Equip> Equips = new List<Equip>();
	public readonly List<Present> Presents = new List<Present>();
	public readonly List<Costume> Costumes = new List<Costume>();
	public readonly List<int> Degrees = new List<int>();
	public readonly Formation[] Formations = new Formation[8];	// 0-5 quest teams, 6 exercises, 7 special exercises
	public byte FormationIndex;
	/// <summary>How many times the player bought each shop row (shop_id), for the rows with a limit.</summary>
	public readonly Dictionary<ulong, int> ShopBought = new Dictionary<ulong, int>();

	/// <summary>Other players and this player's connection to them (GlobalData.FRIEND_CONNECTION_TYPE).</summary>
	public readonly Dictionary<ulong, byte> Friends = new Dictionary<ulong, byte>();

	// daily things
	public int LoginCount;				// login bonus stamps: days % 100, plus 100 for each extra stamp bought
	public DateTime LoginDay;			// the last day a login stamp was given
	public int NewPlayerBonusDays;		// days of the new-player bonus received (of 14)
	public DateTime? NewPlayerBonusTime;	// when the last one was received
	public DateTime? PreRegistered;		// set for a player with a pre-registration reward to collect
	public int PackageDaysLeft;			// days left of a bought daily package
	public DateTime PackageDay;			// the last day the package was handed out
	public byte? DayOfTheWeekCount;		// weekday quests played in the week of DayOfTheWeekDay (its Sunday)
	public DateTime DayOfTheWeekDay;

	// exercises (PvP)
	public uint Bp;						// battle points
	public uint WinCount, LoseCount, WinStreak;
	public uint Stamina = GameServer.EXERCISES_STAMINA_MAX;	// sorties left
	public DateTime StaminaTime = DateTime.Now;		// when the sorties last recovered (or began to), while short
	public uint BpMax;						// the most points ever held
	public DateTime ExercisesWeekEnd;		// the end of the exercises week the player is in
	public uint BpPrevWeek;					// the points at the end of the last week
	public readonly List<ulong> Opponents = new List<ulong>();	// the opponents offered (player ids)
	public DateTime OpponentsTime;			// when they were drawn
	public bool OpponentsPaid;				// a change of opponents bought and not yet drawn
	public bool ExercisesStarted;			// a sortie spent, until its result
	public uint SpecialChallenges;			// the special exercises' results

	// collection
	public int TicketInUse;				// the exp ticket (item id) in use until TicketEnd
	public DateTime TicketEnd;
	public readonly HashSet<int> GroupRewards = new HashSet<int>();	// group sets whose reward was taken

	// events: the points in each event (event_id of data/events.json), which quest results add to
	public readonly Dictionary<int, ulong> EventPoints = new Dictionary<int, ulong>();

	// quests
	public readonly Dictionary<ulong, MapRecord> Maps = new Dictionary<ulong, MapRecord>();
	public readonly HashSet<int> ScenariosRead = new HashSet<int>();	// country_id of the company scenarios read
	public ulong QuestMapId, QuestFriendId;	// the quest started and its helper, until its result

	// gacha
	public readonly Dictionary<uint, DateTime> GachaDailyDay = new Dictionary<uint, DateTime>();	// gacha_id: the day of its last daily pull
	public readonly List<GachaDraw> GachaLog = new List<GachaDraw>();		// what each pull gave, oldest first
	public readonly Dictionary<uint, GachaKeep> GachaKeeps = new Dictionary<uint, GachaKeep>();	// keep gacha_id: its pull, until reset

	// equipment: the analysis slots under way by slot number, the disassembly gauges (R, SR, SSR) in percent
	public readonly Dictionary<int, Analysis> Analyses = new Dictionary<int, Analysis>();
	public readonly int[] DisassemblyGauges = new int[3];

	public Player(ulong id, int seed, string name)
	{
		Id = id;
		Seed = seed;
		Name = name;
		for (int i = 0; i < Formations.Length; i++)
		{
			Formations[i] = new Formation { Id = (ushort)(i + 1), Name = "第" + (i + 1) + "部隊" };
		}
	}

	public Unit FindUnit(ulong pcardId)
	{
		return Units.Find(u => u.PcardId == pcardId);
	}

	public uint ItemCount(int itemId)
	{
		uint n;
		return Items.TryGetValue(itemId, out n) ? n : 0;
	}

	public void AddItem(int itemId, uint num)
	{
		Items[itemId] = ItemCount(itemId) + num;
	}

	public sealed class Unit
	{
		public ulong PcardId;
		public uint CardId;
		public byte Rare;
		public ulong Exp;
		public ulong LimitBreakLv;
		public byte LockFlg;
		public byte NewFlg;
		public ulong EquipPcostumeId;
		public readonly ulong[] PitemId = new ulong[4];
		public ushort SkillLv0, SkillLv1, SkillLvSp;	// from 0 (Lv.1)
	}

	public sealed class Equip
	{
		public ulong PitemId;
		public ushort ItemId;
		public byte LockFlg;
		public ushort LimitBreakLv;
		public byte Bonus0, Bonus1, Bonus2;
	}

	public sealed class Present
	{
		public ulong PresentId;
		public byte Type;			// GlobalData.PRESENT_TYPE
		public uint Id;				// item_id, card_id, costume_id or degree_id
		public ulong Num;
		public byte Rare;
		public string Name;
		public string Info;
		public bool Received;
		public bool Shown;			// show_flg: the reward notice was shown
		public DateTime Upd = DateTime.Now;
	}

	public sealed class Costume
	{
		public ulong PcostumeId;
		public uint CostumeId;
	}

	public sealed class Formation
	{
		public ushort Id;
		public string Name;
		public readonly ulong[] PcardId = new ulong[5];	// 0: empty slot
	}

	public sealed class GachaDraw
	{
		public uint GachaId;
		public uint Id;				// card_id, or item_id of the equipment gacha
		public byte Rare;
		public string Name;
		public DateTime Time = DateTime.Now;
	}

	/// <summary>A keep gacha's pull: its units wait until they are bought (or the pull is reset).</summary>
	public sealed class GachaKeep
	{
		public readonly List<GachaDraw> Units = new List<GachaDraw>();
		public bool Bought;
	}

	/// <summary>An element under analysis: done at End.</summary>
	public sealed class Analysis
	{
		public int ItemId;
		public DateTime End;
	}

	public sealed class MapRecord
	{
		public uint ClearCount;
		public byte ExClear0, ExClear1, ExClear2;
		public ulong Score;
	}
}
