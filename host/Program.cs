// The host program: starts the game (scene 0) and reads the player's commands from standard input or a file.
//   dotnet run --project host -- [--server] [--data DIR] [COMMANDFILE]
//   --server     starts the game-server stand-in in this process, on the port of host/StreamingAssets/detour.txt
//   --data DIR   the game's persistent data (account, PlayerPrefs, bundle cache); default: a folder in the user's local
//                data, or with --server a fresh folder for the run (the server stand-in keeps its players in memory only)
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		bool server = false;
		string data = null, commandFile = null;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--server") server = true;
			else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i].StartsWith("--")) { Console.Error.WriteLine("usage: Host [--server] [--data DIR] [COMMANDFILE]"); return 2; }
			else commandFile = args[i];
		}

		string runData = null;
		if (data == null && server) data = runData = Directory.CreateTempSubdirectory("GameClientHost").FullName;
		var host = new GameHost();
		host.PersistentDataPath = data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameClientHost");

		GameServer gameServer = null;
		if (server) {
			string detour = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "detour.txt"))[0];
			gameServer = new GameServer(new Uri(detour).Port);
			Console.Out.WriteLine("server stand-in: " + gameServer.Url);
		}
		try {
			host.Start();
			using (TextReader commands = commandFile != null ? new StreamReader(commandFile) : Console.In) {
				host.Run(commands);
			}
		}
		finally {
			if (gameServer != null) gameServer.Dispose();
			if (runData != null) Directory.Delete(runData, true);
		}
		return 0;
	}
}
