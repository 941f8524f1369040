// Stand-in for UnityEngine.WWW: a web request that runs in the background; a coroutine that yields it waits until the
// answer has come (isDone). An http(s) URL is a real GET, or a POST of a WWWForm; a file:// URL or a plain path reads the
// file. A path naming a folder is an asset bundle (see AssetBundle.cs); LoadFromCacheOrDownload copies such a folder into
// the cache (Caching.cs) once per version. Bundle CRCs are not checked: the folders have no Unity CRC.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly string m_url;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_isDone;
		byte[] m_bytes = new byte[0];
		string m_error;
		string m_folder;			// the bundle's folder, when the URL names one
		AssetBundle m_assetBundle;

		// GET
		public WWW(string url) : this(url, (WWWForm)null) { }

		// POST of the form's fields (a GET when form is null)
		public WWW(string url, WWWForm form)
		{
			m_url = url;
			Run(() => Fetch(form));
		}

		WWW(string url, int version)
		{
			m_url = url;
			Run(() => FetchToCache(version));
		}

		// the asset bundle at url, from the cache when that version is there, else fetched and kept in the cache
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
		{
			return new WWW(url, version);
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_isDone ? 1f : 0f; } }
		public override bool keepWaiting { get { return !m_isDone; } }

		// null when the request succeeded (and while it runs)
		public string error { get { return m_isDone ? m_error : null; } }

		public byte[] bytes { get { Ready(); return m_bytes; } }

		// the answer read as UTF-8 (or as its byte-order mark says)
		public string text
		{
			get
			{
				Ready();
				using (var reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}

		// the bundle the URL names; null (with an error printed, as Unity) when the answer is not one
		public AssetBundle assetBundle
		{
			get
			{
				Ready();
				if ((object)m_assetBundle == null)
				{
					if (m_folder == null)
					{
						Debug.LogError("The AssetBundle '" + m_url + "' can't be loaded because it is not a valid AssetBundle.");
						return null;
					}
					m_assetBundle = new AssetBundle(m_folder);
				}
				return m_assetBundle;
			}
		}

		// stops the request if it still runs
		public void Dispose()
		{
			if (!m_isDone) m_cancel.Cancel();
		}

		void Ready()
		{
			if (!m_isDone) throw new UnityException("WWW is not ready downloading yet");
		}

		static int s_inFlight;

		// requests whose answer has not come yet; the player loop waits for them before a frame, so that runs repeat exactly
		public static int requestsInFlight { get { return Volatile.Read(ref s_inFlight); } }

		void Run(Func<Task> work)
		{
			Interlocked.Increment(ref s_inFlight);
			Task.Run(async () =>
			{
				try { await work(); }
				catch (Exception e) { m_error = e is OperationCanceledException ? "Request aborted" : e.Message; }
				finally { m_isDone = true; Interlocked.Decrement(ref s_inFlight); }
			});
		}

		async Task Fetch(WWWForm form)
		{
			string path = LocalPath(m_url);
			if (path != null)
			{
				if (Directory.Exists(path)) m_folder = path;
				else if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
				else m_error = "Couldn't open file " + path;
				return;
			}
			using (var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, m_url))
			{
				if (form != null)
				{
					request.Content = new ByteArrayContent(form.data);
					foreach (var h in form.headers) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token))
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync(m_cancel.Token);
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
		}

		Task FetchToCache(int version)
		{
			string cached = Caching.Folder(m_url, version);
			if (!Directory.Exists(cached))
			{
				string path = LocalPath(m_url);
				if (path == null || !Directory.Exists(path))
				{
					m_error = path != null && !File.Exists(path) ? "Couldn't open file " + path
						: "The AssetBundle '" + m_url + "' can't be loaded because it is not a valid AssetBundle.";
					return Task.CompletedTask;
				}
				// copied beside the cache entry, then moved into place, so that a half copy is never taken for the bundle
				string part = cached + "." + Guid.NewGuid().ToString("N");
				CopyFolder(path, part);
				try { Directory.Move(part, cached); }
				catch (IOException) { Directory.Delete(part, true); }
			}
			m_folder = cached;
			return Task.CompletedTask;
		}

		static void CopyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
		}

		// the file path a file:// URL or a plain path names; null for an http(s) URL
		static string LocalPath(string url)
		{
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				return null;
			if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return url;
			string path = Uri.UnescapeDataString(url.Substring("file://".Length));
			// "file:///x" and "file:////x" both name /x; "file:///C:/x" names C:/x
			path = "/" + path.TrimStart('/');
			if (path.Length > 2 && path[2] == ':') path = path.Substring(1);
			return path;
		}
	}
}
