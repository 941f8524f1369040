// Stand-in for UnityEngine.Caching: the cache of asset bundles that WWW.LoadFromCacheOrDownload fills, a folder per URL
// and version under Application.persistentDataPath/UnityCache.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Caching
	{
		// the cache is a plain folder, usable at once
		public static bool ready { get { return true; } }

		static string Root { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }

		// the folder of a URL's bundle at a version
		internal static string Folder(string url, int version)
		{
			string key = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
			return Path.Combine(Root, key, version.ToString());
		}

		public static bool IsVersionCached(string url, int version) { return Directory.Exists(Folder(url, version)); }

		// removes every cached bundle
		public static bool CleanCache()
		{
			if (Directory.Exists(Root)) Directory.Delete(Root, true);
			return true;
		}
	}
}
