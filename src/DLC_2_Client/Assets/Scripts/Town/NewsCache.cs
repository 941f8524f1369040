/*
 * Builds the news list from server JSON and keeps it, with its sprites, in memory until the news
 * CRC changes. Load takes an enumerator that produces the JSON and downloads banner textures
 * through FileRequest under the "news" cache group. It yields a list of NewsMng.NewsData as its
 * last value. The _isNewsLoading flag makes a concurrent call wait for the load in progress and
 * then reuse its result.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewsCache {
	public const string NEWS_CACHE_GROUP = "news";

	public static Sprite EventMenuImage { get; private set; }

	private NewsMng.NewsData[] _cachedNewsData;
	private bool _isNewsLoading;

	/// <summary>
	/// Yields a Sprite as its last value; textures are reused by URL within one Load through
	/// texDict, but each call makes a new Sprite over the whole texture with a bottom-left pivot.
	/// </summary>
	private static IEnumerator NewsLoadSprite(string url, int width, int height, IDictionary<string, Texture2D> texDict, MonoBehaviour owner) {
		Texture2D tex;
		if (!texDict.TryGetValue(url, out tex)) {
			var lf = FileRequest.GetFile(owner, NEWS_CACHE_GROUP, url, null);
			yield return lf.Wait();
			texDict[url] = tex = lf.CreateTexture(width, height, TextureFormat.DXT1, false);
		}
		yield return Sprite.Create(tex, new Rect(0, 0, width, height), Vector2.zero);
	}

	public IEnumerator Load(MonoBehaviour owner, IEnumerator funcBase, string bannerPath, string crc) {
		while(_isNewsLoading) {
			yield return new WaitForEndOfFrame();
		}
		// A new CRC purges the group's stored files so the banners are downloaded again.
		var versionChanged = FileRequest.IsNewVersion(NEWS_CACHE_GROUP, crc);
		if (versionChanged) {
			PurgeCache();
		}
		if (versionChanged || _cachedNewsData == null) {
			try {
				_isNewsLoading = true;
				var loadAsync = funcBase;
				yield return loadAsync;
				var result = loadAsync.Current;
				var nodes = result as JSONNode;
				// For a non-JSON result the caller gets an empty list, nothing is cached, and the
				// finally block still clears the loading flag.
				if (nodes == null) {
					yield return new List<NewsMng.NewsData>();
					yield break;
				}
				var texDict = new Dictionary<string, Texture2D>();
				// Sprites from the previous load are destroyed before the new set replaces
				// _cachedNewsData.
				if (_cachedNewsData != null) {
					foreach (var nd in _cachedNewsData) {
						if (nd.BannerBig) {
							UnityEngine.Object.DestroyObject(nd.BannerBig);
						}
						if (nd.BannerSmall) {
							UnityEngine.Object.DestroyObject(nd.BannerSmall);
						}
						if (nd.HomeBanner) {
							UnityEngine.Object.DestroyObject(nd.HomeBanner);
						}
					}
				}
				var retval = new NewsMng.NewsData[nodes.Count];
				if (nodes.Count > 0) {
					var bannerNewsid = 0;
					for (var i = 0; i < nodes.Count; i++) {
						NewsMng.NewsData data;
						SimpleJSON.JSONNode node;
						retval[i] = data = new NewsMng.NewsData();
						node = nodes[i];
						data.id = node["id"].AsInt;
						data.TextNewsFlag = node["TextNewsFlag"].AsInt == 1;
						data.Title = node["Title"];
						data.Text = node["Text"];
						data.BannerBigFilename = node["BannerBig"];
						data.BannerSmallFilename = node["BannerSmall"];
						data.HomeBannerFlag = false;
						if (data.BannerBigFilename != null) {
							// Image sizes: 1484x364 for big banners, 812x288 for home banners
							// (matching HomeBannerMng's default width) and 300x124 for small
							// banners (matching NewsMng's).
							var texAsync = NewsLoadSprite(bannerPath + data.BannerBigFilename, 1484, 364, texDict, owner);
							yield return texAsync;
							data.BannerBig = texAsync.Current as Sprite;
							if(data.TextNewsFlag == false)
							{
								data.BannerNewsid = bannerNewsid;
								bannerNewsid++;
							}
							// The home banner is a companion file named by replacing "top" with
							// "info" in the big banner's name.
							if(data.TextNewsFlag == false && data.BannerBigFilename != "top_banner_0000.png")
							{
								texAsync = NewsLoadSprite(bannerPath + data.BannerBigFilename.Replace("top","info"), 812, 288, texDict, owner);
								yield return texAsync;
								data.HomeBanner = texAsync.Current as Sprite;
								data.HomeBannerFlag = true;
							}
						}
						
						if (data.BannerSmallFilename != null) {
							var texAsync = NewsLoadSprite(bannerPath + data.BannerSmallFilename, 300, 124, texDict, owner);
							yield return texAsync;
							data.BannerSmall = texAsync.Current as Sprite;
						}
					}
				}
				if (EventMenuImage) {
					UnityEngine.Object.DestroyObject(EventMenuImage);
				}
				var texAsync2 = NewsLoadSprite(bannerPath + "event_menu.jpg", 864, 652, texDict, owner);
				yield return texAsync2;
				EventMenuImage = texAsync2.Current as Sprite;
				// The new CRC is recorded only after all images are loaded, so if this pass stops
				// earlier the next call still treats the version as new.
				if (versionChanged) {
					FileRequest.SaveVersion(NEWS_CACHE_GROUP, crc);
				}
				_cachedNewsData = retval;
			} finally {
				_isNewsLoading = false;
			}
		}
		// A new list over the cached array, so callers can change the list without touching the
		// cache; the NewsData objects themselves are shared.
		yield return new List<NewsMng.NewsData>(_cachedNewsData);
	}
	public static void PurgeCache() {
		FileRequest.PurgeGroup(NEWS_CACHE_GROUP);
	}
}
