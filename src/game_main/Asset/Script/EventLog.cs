/*
 * Wraps Unity Analytics custom events. GameStart sends version, platform, server and user details,
 * and the Log overloads forward a name with or without arguments. During a fight, callers fill a
 * BattleInfo held in CurrentBattle. LogBattleResult or LogPVPBattleResult turns it into one event
 * and clears CurrentBattle, so a second call does nothing until a new BattleInfo is assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using RodUtility;

public static class EventLog
{
    /// <summary>
    /// Mutable record of one battle. The friend fields and the death and revive counters have
    /// private setters and change only through the methods below.
    /// </summary>
    public class BattleInfo
    {
        public int Country { get; set; }
        public int Chapter { get; set; }
        public int Map { get; set; }
        public bool DifficultyNormal { get; set; }
        public string Type { get; set; }

        public bool StrategyTicketUsed { get; set; }
        public bool CoinUsed { get; set; }
        public bool FormationChanged { get; set; }
        public int FormationUsed { get; set; }

        /// <summary>
        /// CancelFriend resets the friend fields to false, 0 and 0, the same values a fresh
        /// instance has.
        /// </summary>
        public bool FriendUnitUsed { get; private set; }
        public ulong FriendId { get; private set; }
        public int FriendSlot { get; private set; }

        public int UserScore { get; set; }
        public int EnemyScore { get; set; }

        public string[] UserTeamNames { get; set; }
        public string[] EnemyTeamNames { get; set; }

        /// <summary>
        /// Holds the wave of the latest team death. For example, OnTeamDeath(2) then OnTeamDeath(4)
        /// leaves DiedInWave 4 and TeamDeaths 2.
        /// </summary>
        public int DiedInWave { get; private set; }
        public int TeamDeaths { get; private set; }
        public int Revives { get; private set; }

        public bool Cancelled { get; set; }
        public bool Victory { get; set; }
        public float Duration { get; set; }
        /// <summary>
        /// LogBattleResult reads indices 0 to 2, so this must hold at least three entries by then.
        /// </summary>
        public bool[] Achievements { get; set; }

        /// <summary>
        /// Only LogPVPBattleResult reports these two values.
        /// </summary>
        public ulong BattlePoints { get; set; }
        public ulong BattlePointsTotal { get; set; }

        public void SetFriend(ulong friendId, int slot)
        {
            FriendUnitUsed = true;
            FriendId = friendId;
            FriendSlot = slot;
        }

        public void CancelFriend()
        {
            FriendUnitUsed = false;
            FriendId = 0;
            FriendSlot = 0;
        }

        public void OnTeamDeath(int waveNr)
        {
            DiedInWave = waveNr;
            TeamDeaths++;
        }

        public void OnRevival()
        {
            Revives++;
        }
    }

    /// <summary>
    /// Shared by both result methods; null means there is no battle to report.
    /// </summary>
    public static BattleInfo CurrentBattle { get; set; }

    public static void GameStart()
    {
        string eventName = "GameStart";
        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("Version", GameInfo.VersionName);
        args.Add("VersionDate", GameInfo.VersionDate);
        args.Add("Platform", Application.platform);
        args.Add("ServerConnection", ServerData.ServerCall.ServerCode);
        args.Add("UserId", GlobalData.GetUserData().id);
        args.Add("UserName", GlobalData.GetUserData().name);
        args.Add("DebugModeActive", GameInfo.IsDebugON);

        Log(eventName, args);
    }

    public static void Log(string eventName)
    {
        Analytics.CustomEvent(eventName);
    }

    public static void Log(string eventName, Dictionary<string, object> args)
    {
        Analytics.CustomEvent(eventName, args);
    }

    public static void LogBattleResult()
    {
        if (CurrentBattle == null)
        {
            return;
        }

        string eventName = "BattleResult";
        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("Country", CurrentBattle.Country);
        args.Add("Chapter", CurrentBattle.Chapter);
        args.Add("Map", CurrentBattle.Map);
        // The bool is sent as the text "Normal" or "Hard", not as true or false.
        args.Add("Difficulty", CurrentBattle.DifficultyNormal ? "Normal" : "Hard");
        args.Add("Type", CurrentBattle.Type);

        args.Add("UserScore", CurrentBattle.UserScore);
        args.Add("EnemyScore", CurrentBattle.EnemyScore);
        args.Add("Victory", CurrentBattle.Victory);
        args.Add("Duration", CurrentBattle.Duration);
        // A null or short Achievements array throws here, before Log runs, and CurrentBattle is
        // left set.
        args.Add("Star1", CurrentBattle.Achievements[0]);
        args.Add("Star2", CurrentBattle.Achievements[1]);
        args.Add("Star3", CurrentBattle.Achievements[2]);
        args.Add("DiedInWave", CurrentBattle.DiedInWave);
        args.Add("TeamDeaths", CurrentBattle.TeamDeaths);
        args.Add("Revives", CurrentBattle.Revives);
        args.Add("Cancelled", CurrentBattle.Cancelled);

        args.Add("StrategyTicketUsed", CurrentBattle.StrategyTicketUsed);
        args.Add("CoinUsed", CurrentBattle.CoinUsed);
        args.Add("FormationChanged", CurrentBattle.FormationChanged);
        args.Add("FormationUsed", CurrentBattle.FormationUsed);
        args.Add("FriendUnitUsed", CurrentBattle.FriendUnitUsed);
        args.Add("FriendId", CurrentBattle.FriendId);
        args.Add("FriendUnitSlot", CurrentBattle.FriendSlot);

        Log(eventName, args);

        // Clearing after logging turns a repeated call into a no-op.
        CurrentBattle = null;
    }

    public static void LogPVPBattleResult()
    {
        if (CurrentBattle == null)
        {
            return;
        }

        string userTeamNames = string.Empty;
        string enemyTeamNames = string.Empty;

        // Joins names with ", " and no trailing separator: {"A","B","C"} becomes "A, B, C". A null
        // or empty array leaves string.Empty.
        if (CurrentBattle.UserTeamNames != null && CurrentBattle.UserTeamNames.Length > 0)
        {
            using (var sb = StringBuilderCache.Use())
            {
                for (int i = 0; i < CurrentBattle.UserTeamNames.Length; i++)
                {
                    if (i == CurrentBattle.UserTeamNames.Length - 1)
                    {
                        sb.Append(CurrentBattle.UserTeamNames[i]);
                    }
                    else
                    {
                        sb.Append(CurrentBattle.UserTeamNames[i] + ", ");
                    }
                }
                userTeamNames = sb.ToString();
            }
        }

        if (CurrentBattle.EnemyTeamNames != null && CurrentBattle.EnemyTeamNames.Length > 0)
        {
            using (var sb = StringBuilderCache.Use())
            {
                for (int i = 0; i < CurrentBattle.EnemyTeamNames.Length; i++)
                {
                    if (i == CurrentBattle.EnemyTeamNames.Length - 1)
                    {
                        sb.Append(CurrentBattle.EnemyTeamNames[i]);
                    }
                    else
                    {
                        sb.Append(CurrentBattle.EnemyTeamNames[i] + ", ");
                    }
                }
                enemyTeamNames = sb.ToString();
            }
        }

        // Unlike BattleResult, this event has no country, chapter, map or achievement fields.
        string eventName = "PVPBattleResult";
        Dictionary<string, object> args = new Dictionary<string, object>();

        args.Add("UserScore", CurrentBattle.UserScore);
        args.Add("EnemyScore", CurrentBattle.EnemyScore);
        args.Add("Victory", CurrentBattle.Victory);
        args.Add("BattlePoints", CurrentBattle.BattlePoints);
        args.Add("BattlePointsTotal", CurrentBattle.BattlePointsTotal);
        args.Add("Duration", CurrentBattle.Duration);
        args.Add("Cancelled", CurrentBattle.Cancelled);

        args.Add("UserTeamNames", userTeamNames);
        args.Add("EnemyTeamNames", enemyTeamNames);

        Log(eventName, args);

        CurrentBattle = null;
    }


}
