using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;

/// <summary>
/// One start of the game as a player's device runs it: the game, the engine stand-in and the host are loaded afresh (a new
/// process's static state), pointed at the device's folders and at a server stand-in, and driven through the host.
/// </summary>
sealed class Game : IDisposable
{
	/// <summary>
	/// Only these names load into the game's own context; every other assembly, the framework
	/// included, comes from the default context, so values such as string and bool mean the same
	/// type on both sides.
	/// </summary>
	static readonly string[] s_own = { "Assembly-CSharp", "UnityEngine", "Host" };

	readonly AssemblyLoadContext m_context;
	readonly object m_host;
	readonly StringWriter m_out = new StringWriter();

	public readonly Device Device;

	public Game(Device device)
	{
		Device = device;
		// A new collectible context for each game, so every static field of the game and the
		// engine starts unset, as after a fresh launch.
		m_context = new Process();
		Assembly host = m_context.LoadFromAssemblyName(new AssemblyName("Host"));
		// The host writes into m_out, which is what Output returns.
		m_host = Activator.CreateInstance(host.GetType("GameHost"), m_out);
		// Both folders are set before Start, the first call that drives the game.
		Set(m_host, "StreamingAssetsPath", device.StreamingAssets);
		Set(m_host, "PersistentDataPath", device.Data);
		Call(m_host, "Start");
	}

	public void Frames(int n) { Call(m_host, "RunFrames", n); }

	/// <summary>Runs frames until the condition holds; false if it did not within the limit.</summary>
	public bool RunUntil(Func<bool> done, int maxFrames = 6000)
	{
		// The condition is checked every 10 frames, so a wait ends up to 10 frames after it first
		// holds. A limit that is not a multiple of 10 rounds up: 125 runs 130 frames.
		for (int i = 0; i < maxFrames; i += 10)
		{
			if (done()) return true;
			Frames(10);
		}
		// One last check after the final batch, so a condition met in its last frames still
		// counts.
		return done();
	}

	public void Tap(string typeAndMethod, string arg = null) { Call(m_host, "Tap", typeAndMethod, arg); }
	public void Type(string text) { Call(m_host, "Type", text); }

	/// <summary>What the player reads: the loaded scenes and every active text.</summary>
	public string Screen() { return (string)Call(m_host, "Screen"); }

	/// <summary>What the host and the game printed.</summary>
	public string Output { get { return m_out.ToString(); } }

	public bool Shows(string text) { return Screen().Contains(text); }

	/// <summary>A static member of a game or engine type: "GlobalData.playerId", "ServerData+AssetBundles.Assets".</summary>
	public object Static(string typeAndMember)
	{
		// The member is what follows the last dot, and nested types use '+', so
		// "UnityEngine.Application.openedURL" splits into the type "UnityEngine.Application" and
		// "openedURL". A name without a dot gives -1 and Substring throws.
		int dot = typeAndMember.LastIndexOf('.');
		System.Type type = null;
		foreach (Assembly asm in m_context.Assemblies)
		{
			// The first assembly of the context that defines the type wins.
			type = asm.GetType(typeAndMember.Substring(0, dot));
			if (type != null) break;
		}
		return Member(null, type, typeAndMember.Substring(dot + 1));
	}

	/// <summary>A member of an object of the game (a field or a property, public or not).</summary>
	public static object Member(object target, string name) { return Member(target, target.GetType(), name); }

	static object Member(object target, System.Type type, string name)
	{
		const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		// Private members of a base type are not returned through the derived type, so each base
		// is searched in turn. On each level a field is tried before a property.
		for (System.Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, all);
			if (f != null) return f.GetValue(target);
			PropertyInfo p = t.GetProperty(name, all);
			if (p != null) return p.GetValue(target);
		}
		throw new MissingMemberException(type.Name, name);
	}

	/// <summary>
	/// Only a public instance property is looked up here.
	/// </summary>
	static void Set(object target, string name, object value) { target.GetType().GetProperty(name).SetValue(target, value); }

	/// <summary>An active component of the game by its type's name.</summary>
	public object Find(string typeName)
	{
		System.Type engineObject = null, type = null;
		foreach (Assembly asm in m_context.Assemblies)
		{
			// One pass finds both types; ??= keeps the first assembly that defines each.
			engineObject ??= asm.GetType("UnityEngine.Object");
			type ??= asm.GetType(typeName);
		}
		return engineObject.GetMethod("FindObjectOfType", new[] { typeof(System.Type) }).Invoke(null, new object[] { type });
	}

	/// <summary>Every active component of a game or engine type by its name (FindObjectsOfType).</summary>
	public List<object> FindAll(string typeName)
	{
		System.Type engineObject = null, type = null;
		foreach (Assembly asm in m_context.Assemblies)
		{
			engineObject ??= asm.GetType("UnityEngine.Object");
			type ??= asm.GetType(typeName);
		}
		var found = (Array)engineObject.GetMethod("FindObjectsOfType", new[] { typeof(System.Type) }).Invoke(null, new object[] { type });
		// The cast to IEnumerable<object> holds because the result is an array of a reference
		// type, and such arrays convert through array covariance.
		return new List<object>((IEnumerable<object>)found);
	}

	/// <summary>No server call is in flight, so that the game's buttons answer a tap (ServerData.ServerAccess is off).</summary>
	public bool Idle { get { return !(bool)Static("ServerData.ServerAccess"); } }

	public static object Call(object target, string name, params object[] args)
	{
		try
		{
			// The method is looked up by name alone, so an overloaded name throws
			// AmbiguousMatchException.
			return target.GetType().GetMethod(name).Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			// The game's own exception reaches the test in place of the reflection wrapper.
			throw e.InnerException;
		}
	}

	public void Dispose()
	{
		// The host is told to quit before the context starts to unload.
		Call(m_host, "Execute", "quit");
		m_context.Unload();
	}

	/// <summary>The game's own assemblies, loaded afresh as in a new process; the framework's are shared.</summary>
	sealed class Process : AssemblyLoadContext
	{
		/// <summary>
		/// true makes the context collectible; without it Unload throws.
		/// </summary>
		public Process() : base("game", true) { }

		protected override Assembly Load(AssemblyName name)
		{
			// Null sends every other name to the default context.
			return Array.IndexOf(s_own, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}
}

/// <summary>A player's device: its streaming assets (the server setting) and its persistent data, kept between starts.</summary>
sealed class Device : IDisposable
{
	/// <summary>
	/// Each device has its own temporary root. Its data stays across Start calls on the same
	/// device, as a player's storage does across launches.
	/// </summary>
	public readonly string Root = Directory.CreateTempSubdirectory("GameTests").FullName;
	public string StreamingAssets { get { return Path.Combine(Root, "StreamingAssets"); } }
	public string Data { get { return Path.Combine(Root, "Data"); } }

	public Device(GameServer server)
	{
		// The server setting is written once, before any start of the game.
		server.WriteDetour(StreamingAssets);
	}

	public Game Start() { return new Game(this); }

	public void Dispose()
	{
		// An IOException, such as a file still held open, leaves the folder behind but does not
		// fail the test.
		try { Directory.Delete(Root, true); } catch (IOException) { }
	}
}
