// Stand-in for the game's server: HTTP on 127.0.0.1. The client posts a form whose field `type` (or `script` for
// ajax_session_start) names the API function; each answer is a JSON object with the keys the client reads, computed from the
// request, the master data under data/ and the players' state kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

public sealed partial class GameServer : IDisposable
{
	readonly HttpListener m_listener = new HttpListener();
	readonly Thread m_thread;
	// an answer is a JSON object, or an array for the functions whose reply is a list (GetNewsInfo, GetNoitce...)
	readonly Dictionary<string, Func<Request, JsonNode>> m_api = new Dictionary<string, Func<Request, JsonNode>>();
	// the GetData calls computed from the master data (the others answer a data file by their name)
	readonly Dictionary<string, Func<JsonNode>> m_dataCalls = new Dictionary<string, Func<JsonNode>>();
	readonly Dictionary<ulong, Player> m_players = new Dictionary<ulong, Player>();
	readonly object m_lock = new object();
	// the servers of one process (tests) share data/bundles
	static readonly object s_bundlesLock = new object();

	// Japanese text is written as it is, not as \u escapes
	static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public string Url { get; private set; }
	public string DataDir { get; private set; }

	/// <summary>The maintenance the server announces (maintenance_data), or null when it is open.</summary>
	public JsonObject Maintenance { get; set; }

	/// <summary>Each function called, in order (what the client asked).</summary>
	public List<string> CallLog { get; } = new List<string>();

	/// <summary>A player's state by id, or null: for a test to read or arrange it between frames.</summary>
	public Player FindPlayer(ulong id)
	{
		lock (m_lock)
		{
			Player p;
			return m_players.TryGetValue(id, out p) ? p : null;
		}
	}

	public GameServer(int port = 0, string dataDir = null)
	{
		DataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
		LoadMaster();
		lock (s_bundlesLock) BuildBundles();
		RegisterBoot();
		RegisterGlobal();
		RegisterFormation();
		RegisterHome();
		RegisterGacha();
		RegisterQuest();
		RegisterShop();
		RegisterRemodel();
		RegisterCollection();
		RegisterHelp();
		RegisterMenu();
		RegisterEvent();
		RegisterEquip();
		RegisterExercises();
		RegisterBattle();
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Url = "http://127.0.0.1:" + port + "/";
		m_listener.Prefixes.Add(Url);
		m_listener.Start();
		m_thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
		m_thread.Start();
	}

	/// <summary>Writes the client's server setting (StreamingAssets/detour.txt): url, code, name.</summary>
	public void WriteDetour(string streamingAssetsDir)
	{
		Directory.CreateDirectory(streamingAssetsDir);
		File.WriteAllText(Path.Combine(streamingAssetsDir, "detour.txt"), Url + "\nlocal\nLocal stand-in\n");
	}

	public void Dispose()
	{
		try { m_listener.Stop(); m_listener.Close(); } catch (ObjectDisposedException) { }
	}

	void Serve()
	{
		while (m_listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = m_listener.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
		}
	}

	void Answer(HttpListenerContext ctx)
	{
		string body;
		using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
		{
			body = reader.ReadToEnd();
		}
		var form = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
		form.Add(HttpUtility.ParseQueryString(body));
		JsonNode answer;
		lock (m_lock)
		{
			try
			{
				answer = Handle(new Request(form));
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("game server: " + e);
				ctx.Response.StatusCode = 500;
				answer = new JsonObject { ["connection_error"] = e.Message };
			}
		}
		byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString(s_jsonOptions));
		ctx.Response.ContentType = "application/json; charset=utf-8";
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}

	JsonNode Handle(Request req)
	{
		string func = req["type"] ?? req["script"] ?? "";
		CallLog.Add(func);
		if (Maintenance != null && func != "none")
		{
			return new JsonObject { ["maintenance_data"] = Maintenance.DeepClone() };
		}
		Func<Request, JsonNode> api;
		if (!m_api.TryGetValue(func, out api))
		{
			return new JsonObject { ["connection_error"] = "unknown function " + func };
		}
		if (!s_openFunctions.Contains(func))
		{
			m_players.TryGetValue(req.UserId, out req.Player);
			if (req.Player == null)
			{
				return new JsonObject { ["connection_error"] = "unknown user " + req.UserId };
			}
			if (req.Player.Seed != req.UserSeed)
			{
				// another device took the account over
				return new JsonObject { ["user_status"] = USER_STATUS_DISABLED };
			}
		}
		return api(req);
	}

	/// <summary>Functions that a client without an account may call.</summary>
	static readonly HashSet<string> s_openFunctions = new HashSet<string>
	{
		"none", "CheckVersion", "GetData", "FirstContact", "DoesPlayerNameExist", "CreateAccount",
		"SendInheritingCodeCheck", "UserID_InheritingCodeCheck",
	};

	public sealed class Request
	{
		readonly NameValueCollection m_form;
		public Player Player;

		public Request(NameValueCollection form) { m_form = form; }

		/// <summary>A field's value; a field sent twice counts with its last value.</summary>
		public string this[string name]
		{
			get
			{
				string[] values = m_form.GetValues(name);
				return values == null ? null : values[values.Length - 1];
			}
		}

		public ulong UserId { get { ulong v; ulong.TryParse(this["userId"], out v); return v; } }
		public int UserSeed { get { int v; int.TryParse(this["userSeed"], out v); return v; } }
		public long Long(string name) { long v; long.TryParse(this[name], out v); return v; }
		public ulong ULong(string name) { ulong v; ulong.TryParse(this[name], out v); return v; }

		/// <summary>The numbers of a comma-separated field (presentId=1,2,3).</summary>
		public List<ulong> Ids(string name)
		{
			var ids = new List<ulong>();
			foreach (string part in (this[name] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				ulong v;
				if (ulong.TryParse(part.Trim(), out v)) ids.Add(v);
			}
			return ids;
		}
	}

	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
		using (var server = new GameServer(port, args.Length > 1 ? args[1] : null))
		{
			if (args.Length > 2)
			{
				server.WriteDetour(args[2]);
			}
			Console.WriteLine("game server stand-in on " + server.Url + " (data: " + server.DataDir + "); Ctrl+C ends it");
			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.WaitOne();
		}
	}
}
