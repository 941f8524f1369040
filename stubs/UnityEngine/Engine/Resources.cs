// Stand-in for UnityEngine.Resources: assets built into the player, read from a folder where an asset is a file
// (host/Resources of this repository unless the host or a test names another). A path that names no file gives null, as Unity.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		static string s_folder;

		public static string folder
		{
			get
			{
				if (s_folder == null) s_folder = Application.RepoFolder(System.IO.Path.Combine("host", "Resources"));
				return s_folder;
			}
			set { s_folder = value; }
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			// A path with the extension finds it too, unlike Unity.
			string file = AssetFiles.Find(folder, path, false);
			return file == null ? null : AssetFiles.Load(file, path, systemTypeInstance, false);
		}

		// Nothing is held apart from what the game references (the garbage collector frees the rest), so the operation ends at once.
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.SetDone();
			return op;
		}
	}
}
