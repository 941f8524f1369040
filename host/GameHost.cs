// The host's player: registers the scene table, points the player's folders, loads scene 0 and runs frames, and carries
// out the player's commands (frames, tap, touch, type, screen, quit). Program.Main and the tests use it.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

public sealed class GameHost
{
	// where the commands' answers and messages go
	readonly TextWriter m_out;

	// the player's folders; null keeps the engine stand-in's own (host/StreamingAssets, ./PersistentData)
	public string StreamingAssetsPath { get; set; }
	public string PersistentDataPath { get; set; }

	public bool HasQuit { get { return PlayerLoop.HasQuit; } }

	public GameHost(TextWriter output = null)
	{
		m_out = output ?? Console.Out;
	}

	// the scene table, the folders, then scene 0 (MAIN), loaded at the start of the first frame
	public void Start()
	{
		PlayerLoop.Reset();
		if (StreamingAssetsPath != null) Application.streamingAssetsPath = StreamingAssetsPath;
		if (PersistentDataPath != null) Application.persistentDataPath = PersistentDataPath;
		Application.version = GameInfo.Version;
		SceneTable.Register();
		UnitySceneManager.LoadSceneAsync((int)SceneManager.GAME_SCENE.MAIN);
	}

	public void RunFrames(int count)
	{
		for (int i = 0; i < count && !PlayerLoop.HasQuit; i++) {
			PlayerLoop.RunFrame();
		}
	}

	// the commands, one a line, until the input ends, `quit` or Application.Quit
	public void Run(TextReader commands)
	{
		string line;
		while (!PlayerLoop.HasQuit && (line = commands.ReadLine()) != null) {
			if (!Execute(line)) break;
		}
		PlayerLoop.Quit();
	}

	// one command; false once the run should end
	public bool Execute(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
		switch (command) {
		case "frames":
			int n;
			if (!int.TryParse(rest, out n) || n < 0) { m_out.WriteLine("frames: a count is needed"); return true; }
			RunFrames(n);
			break;
		case "tap":
			int sp = rest.IndexOf(' ');
			try {
				Tap(sp < 0 ? rest : rest.Substring(0, sp), sp < 0 ? null : rest.Substring(sp + 1).Trim());
			}
			catch (HostException e) { m_out.WriteLine("tap: " + e.Message); }
			break;
		case "touch":
			string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float x, y;
			if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
				m_out.WriteLine("touch: a point X Y (pixels from the bottom left) is needed");
				return true;
			}
			Touch(x, y);
			break;
		case "type":
			try { Type(rest); }
			catch (HostException e) { m_out.WriteLine("type: " + e.Message); }
			break;
		case "screen":
			m_out.Write(Screen());
			break;
		case "quit":
			PlayerLoop.Quit();
			return false;
		default:
			m_out.WriteLine("unknown command: " + command + " (frames N, tap Type.Method [arg], touch X Y, type TEXT, screen, quit)");
			break;
		}
		return !PlayerLoop.HasQuit;
	}

	// ---- tap ----

	// Calls the public method on the active component of the type, as a button wired to it in the editor would: a method
	// that returns IEnumerator is started as a coroutine of that component. "Button.onClick" taps the button itself. "Object/Type.Method" names the object too, where
	// several carry the type (the menu's MenuSceneBtn). A public static method is called as it is: "Application.Quit" (the player
	// closes the app), "GUILayout.Click LABEL" (a click on a button of the immediate-mode GUI), "SceneManager.SetScene MODEL_DEBUG"
	// (the developer opens a scene, as from the editor). A pointer's handler, "ADVSelectBtn.OnPointerDown", gets the pointer's event
	// as the event system hands it. Returns the method's result.
	public object Tap(string typeAndMethod, string arg = null)
	{
		int dot = typeAndMethod.LastIndexOf('.');
		if (dot <= 0) throw new HostException("Type.Method is needed: " + typeAndMethod);
		string typeName = typeAndMethod.Substring(0, dot), objectName = null;
		int slash = typeName.LastIndexOf('/');
		if (slash >= 0) { objectName = typeName.Substring(0, slash); typeName = typeName.Substring(slash + 1); }
		System.Type type = FindType(typeName);
		string methodName = typeAndMethod.Substring(dot + 1);
		// a button's (or toggle's) event itself, "Button.onClick": what the player's tap on it sets off (a field too, as
		// "ButtonExtention.onLongPress", what a long press sets off)
		MemberInfo evt = (MemberInfo)type.GetProperty(methodName) ?? type.GetField(methodName);
		bool isEvent = evt != null && typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(evt is PropertyInfo ? ((PropertyInfo)evt).PropertyType : ((FieldInfo)evt).FieldType);
		MethodInfo method = isEvent ? null : FindMethod(type, methodName, arg != null);
		Component target = null;
		if (isEvent || !method.IsStatic) {
			target = FindActive(type, objectName);
			if (target == null) throw new HostException("no active " + type.Name + (objectName != null ? " on " + objectName : "") + " on screen");
		}
		if (isEvent) {
			Selectable selectable = target as Selectable;
			if (selectable != null && !selectable.IsInteractable()) throw new HostException(Path(target.transform) + " is not interactable");
			object e = evt is PropertyInfo ? ((PropertyInfo)evt).GetValue(target) : ((FieldInfo)evt).GetValue(target);
			MethodInfo invoke = e.GetType().GetMethod("Invoke");
			ParameterInfo[] eps = invoke.GetParameters();
			try { return invoke.Invoke(e, eps.Length == 0 ? null : new[] { Convert(arg, eps[0].ParameterType) }); }
			catch (TargetInvocationException ex) {
				PlayerLoop.LogException(ex);
				return null;
			}
		}
		ParameterInfo[] ps = method.GetParameters();
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++) {
			args[i] = i == 0 && arg != null ? Convert(arg, ps[0].ParameterType, target)
				: ps[i].ParameterType == typeof(PointerEventData) ? new PointerEventData(EventSystem.current) : System.Type.Missing;
		}
		object result;
		try { result = method.Invoke(target, args); }
		catch (TargetInvocationException e) {
			PlayerLoop.LogException(e);
			return null;
		}
		IEnumerator routine = result as IEnumerator;
		if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
		return result;
	}

	// a type of the game (Assembly-CSharp) or of the engine stand-in, by its name or full name
	static System.Type FindType(string name)
	{
		foreach (Assembly asm in new[] { typeof(SceneManager).Assembly, typeof(GameObject).Assembly }) {
			System.Type t = asm.GetType(name);
			if (t != null) return t;
			foreach (System.Type c in asm.GetTypes()) {
				if (c.Name == name || c.FullName.Replace('+', '.') == name) return c;
			}
		}
		throw new HostException("no type " + name);
	}

	// the component of that type on an active object (of that name) of the loaded scenes, the enabled one first; "Name[N]"
	// names the Nth of several objects of one name (a list's slots), counted from 1 in the order `screen` lists them
	static Component FindActive(System.Type type, string objectName)
	{
		if (!typeof(Component).IsAssignableFrom(type)) throw new HostException(type.Name + " is not a component");
		int place = Place(ref objectName), seen = 0;
		Component found = null;
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(type)) {
			Component c = (Component)o;
			if (objectName != null && c.gameObject.name != objectName || place > 0 && ++seen != place) continue;
			Behaviour b = c as Behaviour;
			if (b == null || b.enabled) return c;
			if (found == null) found = c;
		}
		return found;
	}

	// the place N of "Name[N]" (the name keeps the rest), or 0 without one
	static int Place(ref string name)
	{
		int open = name == null || !name.EndsWith("]") ? -1 : name.LastIndexOf('[');
		int place;
		if (open < 0 || !int.TryParse(name.Substring(open + 1, name.Length - open - 2), out place) || place < 1) return 0;
		name = name.Substring(0, open);
		return place;
	}

	static MethodInfo FindMethod(System.Type type, string name, bool withArg)
	{
		MethodInfo found = null;
		foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)) {
			if (m.Name != name || m.IsGenericMethodDefinition) continue;
			ParameterInfo[] ps = m.GetParameters();
			bool fits = withArg ? ps.Length >= 1 && Optional(ps, 1) : Optional(ps, 0);
			if (fits && (found == null || ps.Length < found.GetParameters().Length)) found = m;
		}
		if (found == null) throw new HostException("no public method " + type.Name + "." + name + (withArg ? " taking one argument" : " without arguments"));
		return found;
	}

	static bool Optional(ParameterInfo[] ps, int from)
	{
		for (int i = from; i < ps.Length; i++) if (!ps[i].IsOptional && ps[i].ParameterType != typeof(PointerEventData)) return false;
		return true;
	}

	// the argument as the parameter's type (an enum by name or number; a component by the name of its object under the target,
	// as a button wired in the editor hands its own label)
	static object Convert(string arg, System.Type type, Component target = null)
	{
		if (target != null && typeof(Component).IsAssignableFrom(type)) {
			string name = arg;
			int place = Place(ref name), seen = 0;
			foreach (Component c in target.GetComponentsInChildren(type, true)) if (c.name == name && (place == 0 || c.gameObject.activeInHierarchy && ++seen == place)) return c;
			throw new HostException("no " + type.Name + " " + arg + " under " + Path(target.transform));
		}
		try {
			if (type == typeof(string)) return arg;
			if (type.IsEnum) return Enum.Parse(type, arg, true);
			if (type == typeof(bool)) return arg == "1" || bool.Parse(arg);
			return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
		}
		catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) {
			throw new HostException("'" + arg + "' is no " + type.Name);
		}
	}

	// ---- touch ----

	// A tap on the screen at a point (pixels from the bottom left), where the game looks for it itself (Input): the mouse
	// button goes down there for a frame, then up.
	public void Touch(float x, float y)
	{
		UnityEngine.Input.mousePosition = new Vector3(x, y, 0f);
		UnityEngine.Input.SetMouseButton(0, true);
		RunFrames(1);
		UnityEngine.Input.SetMouseButton(0, false);
	}

	// ---- type ----

	// The text goes to the open on-screen keyboard (Done pressed), else into the first empty input field on screen (the last
	// one when all are filled), else into the text field of the immediate-mode GUI; the method the field's end-edit would call in
	// the editor's wiring is then tapped.
	public void Type(string text)
	{
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.current;
		if (keyboard != null) {
			keyboard.Submit(text);
			return;
		}
		// the player fills a dialog's fields in order: the first empty one, else the last
		InputField field = null;
		foreach (InputField f in UnityEngine.Object.FindObjectsOfType<InputField>()) {
			if (!f.IsInteractable()) continue;
			if (field == null || field.text.Length > 0) field = f;
		}
		if (field == null) {
			foreach (string drawn in GUILayout.drawn) {
				if (drawn.StartsWith("TextField: ")) { GUILayout.Type(text); return; }
			}
			throw new HostException("no keyboard open and no input field on screen");
		}
		field.text = text;
	}

	// ---- screen ----

	// the loaded scenes, and the text of every active Text by scene, as the player reads them
	public string Screen()
	{
		var sb = new StringBuilder();
		sb.Append("scenes:");
		for (int i = 0; i < UnitySceneManager.sceneCount; i++) {
			var s = UnitySceneManager.GetSceneAt(i);
			sb.Append(' ').Append(s.name).Append('(').Append(s.buildIndex).Append(')');
		}
		sb.AppendLine();
		string scene = null;
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>()) {
			if (!t.isActiveAndEnabled || string.IsNullOrEmpty(t.text)) continue;
			string name = t.gameObject.scene.name;
			if (name != scene) { scene = name; sb.Append('[').Append(name).AppendLine("]"); }
			sb.Append("  ").Append(Path(t.transform)).Append(": ").AppendLine(t.text.Replace("\r", "").Replace("\n", " / "));
		}
		// what the immediate-mode GUI drew in this frame (the debug scenes' OnGUI)
		if (GUILayout.drawn.Count > 0) sb.AppendLine("[OnGUI]");
		foreach (string drawn in GUILayout.drawn) {
			if (!drawn.EndsWith("Horizontal")) sb.Append("  ").AppendLine(drawn.Replace("\n", " / "));
		}
		return sb.ToString();
	}

	static string Path(Transform t)
	{
		string p = t.name;
		for (t = t.parent; t != null; t = t.parent) p = t.name + "/" + p;
		return p;
	}
}

// a command that cannot be carried out (printed, the run goes on)
public sealed class HostException : Exception
{
	public HostException(string message) : base(message) { }
}
