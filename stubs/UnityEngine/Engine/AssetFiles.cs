// Shared by the Resources and AssetBundle stand-ins: finds an asset, which is a file of a folder, by its name, and makes
// the engine object of the asked type from it. Text and binary data come from the file's bytes and images get the file's
// size; other art and media are blank placeholders, as nothing is drawn or played here. A model's file, where there is one,
// lists the parts the code looks for in it: one a line, the part's path under the model, its local position and the engine
// components it carries ("HEX/ally/0 40 0 -30", "Hit ParticleSystem"); '#' starts a comment.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	static class AssetFiles
	{
		// The file under folder named by name: its path relative to the folder, with or without the extension, or (byFileName)
		// its file name without the extension (case is ignored, as in Unity). null when there is none.
		public static string Find(string folder, string name, bool byFileName)
		{
			if (name == null || !Directory.Exists(folder)) return null;
			string want = name.Replace('\\', '/');
			string found = null;
			foreach (string file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
			{
				string rel = Path.GetRelativePath(folder, file).Replace('\\', '/');
				string relNoExt = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
				if (string.Equals(rel, want, StringComparison.OrdinalIgnoreCase) || string.Equals(relNoExt, want, StringComparison.OrdinalIgnoreCase))
					return file;
				if (byFileName && found == null && string.Equals(Path.GetFileNameWithoutExtension(file), want, StringComparison.OrdinalIgnoreCase))
					found = file;
			}
			return found;
		}

		// The asset of the given type from the file (null: no file). Without a file, art and media are blank placeholders
		// when placeholders is true; data (TextAsset) is null.
		public static Object Load(string file, string name, Type type, bool placeholders)
		{
			if (type == null) type = typeof(Object);
			Object asset = null;
			// Asked as Object, any file gives a TextAsset here, where Unity gives the asset as its
			// own type.
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				if (file != null) asset = new TextAsset(File.ReadAllBytes(file));
			}
			else if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				if (file != null || placeholders) asset = Image(file);
			}
			else if (type == typeof(Sprite))
			{
				if (file != null || placeholders)
				{
					Texture2D texture = Image(file);
					texture.name = Path.GetFileNameWithoutExtension(name);
					asset = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				}
			}
			else if (type == typeof(AudioClip))
			{
				if (file != null || placeholders) asset = file != null ? new AudioClip(name, File.ReadAllBytes(file)) : new AudioClip();
			}
			else if (type == typeof(GameObject))
			{
				if (file != null || placeholders) asset = Prefab(Path.GetFileNameWithoutExtension(name), file);
			}
			if (asset != null) asset.name = Path.GetFileNameWithoutExtension(name);
			return asset;
		}

		// A model (prefab) as an asset: in no scene until it is instantiated, with the renderer a model has (its material a
		// placeholder), and answering GetComponent<T>() with a new T; its parts as the file lists them.
		static GameObject Prefab(string name, string file)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<SkinnedMeshRenderer>();
			SceneManagement.SceneData.RemoveRoot(go);
			go.m_scene = null;
			go.m_sceneMade = true;
			if (file == null) return go;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] words = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				Transform part = go.transform;
				foreach (string partName in words[0].Split('/'))
				{
					Transform next = part.Find(partName);
					if (next == null)
					{
						GameObject child = new GameObject(partName);
						child.m_sceneMade = true;
						child.transform.SetParent(part, false);
						next = child.transform;
					}
					part = next;
				}
				float x, y, z;
				int at = 1;
				if (words.Length >= 4 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
					&& float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
				{
					part.localPosition = new Vector3(x, y, z);
					at = 4;
				}
				for (; at < words.Length; at++) part.gameObject.AddComponent(typeof(GameObject).Assembly.GetType("UnityEngine." + words[at], true));
			}
			return go;
		}

		// the image of the file, or a blank texture when there is no file
		static Texture2D Image(string file)
		{
			Texture2D texture = new Texture2D();
			if (file != null) texture.LoadImage(File.ReadAllBytes(file));
			return texture;
		}
	}
}
