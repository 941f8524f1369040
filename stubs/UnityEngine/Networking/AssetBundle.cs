// Stand-in for UnityEngine.AssetBundle and AssetBundleRequest: a bundle is a folder where an asset is a file (see
// Engine/AssetFiles.cs: a TextAsset is the file's bytes, an image gets its size; a missing image, sound or model is a blank
// placeholder). Loading the same asset twice gives the same object, as Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly string m_folder;
		readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

		internal AssetBundle(string folder)
		{
			m_folder = folder;
			name = System.IO.Path.GetFileName(folder.TrimEnd('/', '\\'));
		}

		public Object LoadAsset(string name, Type type)
		{
			if (m_destroyed) throw new InvalidOperationException("The AssetBundle has been unloaded.");
			string key = type.FullName + ":" + name.ToLowerInvariant();
			Object asset;
			if (!m_loaded.TryGetValue(key, out asset) || asset == null)
			{
				asset = AssetFiles.Load(AssetFiles.Find(m_folder, name, true), name, type, true);
				if (asset != null) m_loaded[key] = asset;
			}
			return asset;
		}

		// the asset is read at once, so the request has finished when it is returned
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			return new AssetBundleRequest(LoadAsset(name, type));
		}

		// frees the bundle, and with unloadAllLoadedObjects the assets loaded from it as well
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in m_loaded.Values) DestroyImmediate(asset, true);
			m_loaded.Clear();
			DestroyImmediate(this, true);
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object m_asset;

		internal AssetBundleRequest(Object asset)
		{
			m_asset = asset;
			SetDone();
		}

		public Object asset { get { return m_asset; } }
	}
}
