// Stand-in for UnityEngine.Application: the player's folders, platform, version, frame rate, reachability and quit request.
// The host and the tests set the folders; by default the persistent data is a folder under the current directory and the
// streaming assets are host/StreamingAssets of this repository.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public static class Application
	{
		static string s_persistentDataPath;
		static string s_streamingAssetsPath;
		static string s_madeFolder;		// the persistent data folder last made

		// where the game keeps its files (and PlayerPrefs); made when first asked for
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
					s_persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				if (s_persistentDataPath != s_madeFolder)
				{
					Directory.CreateDirectory(s_persistentDataPath);
					s_madeFolder = s_persistentDataPath;
				}
				return s_persistentDataPath;
			}
			set { s_persistentDataPath = value; }
		}

		// read-only files shipped with the game: host/StreamingAssets unless the host or a test names another folder
		public static string streamingAssetsPath
		{
			get
			{
				if (s_streamingAssetsPath == null)
					s_streamingAssetsPath = RepoFolder(Path.Combine("host", "StreamingAssets"));
				return s_streamingAssetsPath;
			}
			set { s_streamingAssetsPath = value; }
		}

		// The game stand-in plays the Android player, as the game asks its server for Android bundles.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; } }
		public static bool isPlaying { get { return true; } }

		// the bundle version of the player settings (Unity's default until the host sets the game's)
		public static string version { get; set; } = "1.0";

		// -1: the platform's default rate
		public static int targetFrameRate { get; set; } = -1;

		// the server stand-in runs on this machine, so the network is the local one unless a test cuts it
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		// True from Quit until the player loop has ended the run, or until an OnApplicationQuit handler cancels it.
		// As in Unity the run does not end inside Quit: the player loop sends OnApplicationQuit at the end of the frame.
		public static bool quitRequested { get; private set; }

		public static void Quit()
		{
			quitRequested = true;
		}

		// called from OnApplicationQuit to keep the game running
		public static void CancelQuit()
		{
			quitRequested = false;
		}

		// There is no browser or mailer here: the URL is printed and kept (openedURL) for the host and the tests.
		public static void OpenURL(string url)
		{
			openedURL = url;
			Console.Out.WriteLine("OpenURL: " + url);
		}
		public static string openedURL { get; private set; }

		// The folder of this repository (the one holding GameClient.slnx) joined with the relative path;
		// the path under the current directory when the program runs outside the repository.
		internal static string RepoFolder(string relative)
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					if (File.Exists(Path.Combine(d.FullName, "GameClient.slnx")))
						return Path.Combine(d.FullName, relative);
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), relative);
		}
	}
}
