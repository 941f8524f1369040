/*
 * Downloads files by URL into a disk cache under the app's persistent data folder and reuses
 * cached copies when their MD5 still matches. Each cached file is named "<group prefix><MD5 of
 * URL>.<MD5 of contents>", and a static index rebuilt from those names at startup maps the name
 * hash to its entry. GetFile starts a coroutine on the owner that checks the index, reads the
 * local copy or downloads afresh, then sets Data, IsError and IsDone. Callers wait on IsDone or
 * Wait() before reading Data, and Dispose stops a request still running.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using UnityEngine;

public class FileRequest : IDisposable {
	public const string DISK_SOURCE = "file:///";
	public const string VERSION_FILE_NAME = "vers";

	private static readonly string s_cacheDirectory;
	/// <summary>
	/// Keyed by FileNameCrc, so one group and URL pair holds at most one cached file.
	/// </summary>
	private static readonly Dictionary<string, CacheEntry> s_entriesByNameCrc;
	private static readonly byte[] s_emptyData = new byte[0];

	public string Group { get; private set; }
	public string Url { get; private set; }
	public string FileNameCrc { get; private set; }
	public string ContentsCrc { get; private set; }
	public string LocalFileNameNoPath { get; private set; }

	public bool IsDone { get; private set; }
	public bool IsError { get; private set; }
	public string ErrorDescription { get; private set; }
	public byte[] Data { get; private set; }

	/// <summary>
	/// Data starts as the shared empty array, so a request still running also counts as empty.
	/// </summary>
	public bool IsEmpty { get { return IsError || Data.Length == 0; } }

	private MonoBehaviour _owner;
	private Coroutine _coroutine;

	private string _groupPrefix;

	/// <summary>
	/// Rebuilds the index from file names alone, without reading contents; a second file whose name
	/// hash is already indexed is deleted.
	/// </summary>
	static FileRequest() {
		s_entriesByNameCrc = new Dictionary<string, CacheEntry>();
		s_cacheDirectory = Application.persistentDataPath + "/ssa_cache/";
		DirectoryInfo cacheDi = GetCacheDirectoryInfo();
		foreach (FileInfo fi in cacheDi.GetFiles("*.*")) {
			string fileNameCrc = Path.GetFileNameWithoutExtension(fi.Name);
			string crc = fi.Extension;
			if (crc.StartsWith(".")) crc = crc.Remove(0, 1);
			// Version files have no extension, so they are skipped here and never enter the index.
			if (string.IsNullOrEmpty(fileNameCrc) || string.IsNullOrEmpty(crc)) continue;
			if (s_entriesByNameCrc.ContainsKey(fileNameCrc)) {
				SafeFileDelete(fi);
			} else {
				s_entriesByNameCrc[fileNameCrc] = new CacheEntry {
					ContentsCrc = crc, FileNameCrc = fileNameCrc, LocalFileNameNoPath = fi.Name,
				};
			}
		}
	}

	private FileRequest() {
	}

	public override string ToString() {
		return " Url " + Url + " : " + (!IsDone ? "Running" : !IsError ? "Data size = " + Data.Length : "Error " + ErrorDescription);
	}

	/// <summary>
	/// Group "ui_icons" becomes "uiicons", prefix "uiicons_", so FileNameCrc is "uiicons_" plus the
	/// URL's MD5. The coroutine starts at once, so every field it reads is set first.
	/// </summary>
	public static FileRequest GetFile(MonoBehaviour owner, string group, string exactUrl, string crc) {
		FileRequest result = new FileRequest {
			Group = FixGroupName(group), Url = exactUrl, ContentsCrc = crc ?? string.Empty,
			Data = s_emptyData, _owner = owner,
		};
		result._groupPrefix = CreateGroupPrefix(result.Group);
		result.FileNameCrc = result._groupPrefix + CreateHashCode(exactUrl);
		result._coroutine = owner.StartCoroutine(result.GetFile());
		return result;
	}

	private IEnumerator GetFile() {
		try {
			CacheEntry entry;
			if (s_entriesByNameCrc.TryGetValue(FileNameCrc, out entry)) {
				LocalFileNameNoPath = entry.LocalFileNameNoPath;
				string localPathName = Path.Combine(s_cacheDirectory, LocalFileNameNoPath);
				// A caller CRC that differs from the one recorded in the file name forces a fresh
				// download without reading the stale file.
				if (ContentsCrc.Length > 0 && !string.Equals(ContentsCrc, entry.ContentsCrc)) {
					SafeFileDelete(new FileInfo(localPathName));
					s_entriesByNameCrc.Remove(entry.FileNameCrc);
				} else {
					byte[] bytes;
					using (WWW www = new WWW(DISK_SOURCE + localPathName)) {
						yield return www;
						if (!string.IsNullOrEmpty(www.error)) {
							IsError = true;
							ErrorDescription = www.error;
							yield break;
						}
						bytes = www.bytes;
					}
					// The local copy is reused only if its real hash matches the one recorded in
					// its name and, when given, the caller's CRC; otherwise it is deleted and the
					// code falls through to download.
					string crc = CreateHashCode(bytes);
					if (ContentsCrc.Length == 0 || string.Equals(crc, ContentsCrc)) {
						if (string.Equals(crc, entry.ContentsCrc)) {
							Data = bytes;
							yield break;
						}
					}
					SafeFileDelete(new FileInfo(localPathName));
					s_entriesByNameCrc.Remove(entry.FileNameCrc);
				}
			}
			// By this point any stale entry is gone, so a failed download leaves nothing cached
			// for this URL.
			using (WWW www = new WWW(Url)) {
				yield return www;

				if (!string.IsNullOrEmpty(www.error)) {
					IsError = true;
					ErrorDescription = www.error;
					yield break;
				}

				Data = www.bytes;
				// ContentsCrc is replaced by the hash of what arrived and is not compared with the
				// CRC the caller passed.
				ContentsCrc = CreateHashCode(Data);

				string fn = FileNameCrc + "." + ContentsCrc;
				LocalFileNameNoPath = Path.Combine(s_cacheDirectory, fn);
				File.WriteAllBytes(LocalFileNameNoPath, Data);
				s_entriesByNameCrc[FileNameCrc] = new CacheEntry {
					ContentsCrc = ContentsCrc, FileNameCrc = FileNameCrc, LocalFileNameNoPath = fn
				};
			}
		} finally {
			_coroutine = null;
			IsDone = true;
		}
	}

	/// <summary>
	/// A missing version file reads as an empty string, so any non-empty newVersion counts as new.
	/// </summary>
	public static bool IsNewVersion(string group, string newVersion) {
		string groupPrefix = CreateGroupPrefix(FixGroupName(group));

		string oldVersion = string.Empty;
		FileInfo versFile = new FileInfo(Path.Combine(s_cacheDirectory, groupPrefix + VERSION_FILE_NAME));
		if (versFile.Exists) {
			using (StreamReader sr = versFile.OpenText()) {
				oldVersion = sr.ReadLine() ?? string.Empty;
			}
		}
		bool isNewVersion = !string.Equals(oldVersion, newVersion);
		return isNewVersion;
	}

	public static void SaveVersion(string group, string version) {
		string groupPrefix = CreateGroupPrefix(FixGroupName(group));
		string fileName = Path.Combine(s_cacheDirectory, groupPrefix + VERSION_FILE_NAME);
		using (StreamWriter sw = new StreamWriter(fileName)) {
			sw.WriteLine(version ?? string.Empty);
		}
	}

	public IEnumerator Wait() {
		yield return new WaitUntil(() => IsDone);
	}

	/// <summary>
	/// Width and height size only the placeholder; LoadImage resizes the 4x4 texture to the image.
	/// </summary>
	public Texture2D CreateTexture(int width, int height, TextureFormat format, bool mipmap = false) {
		if (IsEmpty) {
			return CreatePinkTexture(width, height);
		}
		Texture2D texture = new Texture2D(4, 4, format, mipmap);
		texture.LoadImage(Data);
		return texture;
	}

	public string CreateString() {
		return Data == null ? string.Empty : Encoding.UTF8.GetString(Data);
	}

	/// <summary>
	/// An empty group gives the pattern "*.*", which spans the whole cache directory.
	/// </summary>
	public static void PurgeGroup(string group) {
		group = CreateGroupPrefix(FixGroupName(group));
		DirectoryInfo cacheDi = GetCacheDirectoryInfo();
		foreach (FileInfo fi in cacheDi.GetFiles(group + "*.*")) {
			SafeFileDelete(fi);
			s_entriesByNameCrc.Remove(Path.GetFileNameWithoutExtension(fi.Name));
		}
	}

	public static DirectoryInfo GetCacheDirectoryInfo() {
		DirectoryInfo cacheDi = new DirectoryInfo(s_cacheDirectory);
		if (!cacheDi.Exists) cacheDi.Create();
		return cacheDi;
	}

	/// <summary>
	/// Underscores are stripped so the "_" that CreateGroupPrefix appends is the only one in the
	/// prefix.
	/// </summary>
	private static string FixGroupName(string group) {
		return (group ?? string.Empty).Replace("_", string.Empty);
	}

	private static string CreateGroupPrefix(string group) {
		return string.IsNullOrEmpty(group) ? string.Empty : group + "_";
	}

	public static string CreateHashCode(string text) {
		return CreateHashCode(Encoding.UTF8.GetBytes(text));
	}

	/// <summary>
	/// Yields 32 uppercase hex digits, because the dashes BitConverter puts between bytes are
	/// removed.
	/// </summary>
	public static string CreateHashCode(byte[] bytes) {
		return BitConverter.ToString(((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(bytes)).Replace("-", string.Empty);
	}

	/// <summary>
	/// Returns false instead of throwing when deletion fails; callers here ignore the result.
	/// </summary>
	public static bool SafeFileDelete(FileInfo file) {
		try {
			if (file.Exists) file.Delete();
		} catch (Exception) {
			return false;
		}
		return true;
	}

	public static Texture2D CreatePinkTexture(int width = 4, int height = 4) {
		Texture2D newTexture = new Texture2D(width, height);
		Color defaultColor = new Color(0xff / 255f, 0x69 / 255f, 0xb4 / 255f);
		Color[] pixels = newTexture.GetPixels();
		for (int ii = 0; ii < pixels.Length; ++ii) {
			pixels[ii] = defaultColor;
		}
		newTexture.SetPixels(pixels);
		newTexture.Apply();
		return newTexture;
	}

	/// <summary>
	/// Calls are dropped at compile time unless BUILD_D_TO_QA is defined.
	/// </summary>
	[Conditional("BUILD_D_TO_QA")]
	public static void Log(string text) {
	}

	[Conditional("BUILD_D_TO_QA")]
	public static void Log(Action action) {
	}

	/// <summary>
	/// Only a request whose coroutine is still running is marked as an error; IsDone is set either
	/// way so Wait() ends.
	/// </summary>
	public void Dispose() {
		if (_owner != null && _coroutine != null) {
			_owner.StopCoroutine(_coroutine);
			IsError = true;
			ErrorDescription = "Disposed before completion";
		}
		IsDone = true;
		_coroutine = null;
	}

	private class CacheEntry {
		public string FileNameCrc;
		public string ContentsCrc;
		public string LocalFileNameNoPath;
	}
}
