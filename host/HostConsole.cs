// The start: typed command lines that stand in for the mouse, the keyboard and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProgrammingBlockHost
{
	/// <summary>
	/// All commands share one output buffer. Execute and RunFrames each clear it first, so the
	/// string they return holds only what that call printed. exceptionsSeen tracks how far into
	/// EngineLoop.Exceptions printing has reached.
	/// </summary>
	public static class HostConsole
	{
		/// <summary>
		/// Each simulated frame advances 1/60 s. Seconds given to wait or as a hold time turn into
		/// frames by dividing by this value, so 0.5 s becomes 30 frames.
		/// </summary>
		public const float FrameTime = 1f / 60f;
		/// <summary>
		/// These extra frames run after an action so that its effects have happened before the
		/// command returns and its output is read.
		/// </summary>
		const int SettleFrames = 5;
		static bool quitTyped;
		/// <summary>
		/// The index in EngineLoop.Exceptions of the first entry not yet printed. It only moves
		/// forward.
		/// </summary>
		static int exceptionsSeen;
		static StringBuilder output = new StringBuilder();

		public static bool ShouldQuit => EngineLoop.QuitRequested || quitTyped;

		public const string Help = "commands: click NAME [HOLDSECONDS] | drag NAME X Y [HOLDSECONDS] | drag NAME TONAME [HOLDSECONDS] | "
			+ "key KEYCODE[+KEYCODE...] | type NAME TEXT | select NAME INDEX | wait SECONDS | show [NAME] | quit; "
			+ "NAME is an object name or the tail of its path (a/b/c), #N picks the N-th match; "
			+ "click and drag also take X,Y (screen pixels from the bottom left) for NAME";

		/// <summary>
		/// Splits the line into words, dispatches on the first word, and turns any exception into
		/// an "error:" line. It then appends the engine exceptions recorded since the last report.
		/// A null, empty or blank line runs nothing, but still reports exceptions.
		/// </summary>
		public static string Execute(string line)
		{
			output.Clear();
			// A null line becomes empty. RemoveEmptyEntries keeps runs of spaces or tabs from
			// producing empty arguments.
			string[] a = (line ?? "").Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				// The whole trimmed line goes along so that "type" can recover its text with inner
				// spaces intact. When line is null, a has no words, so this Trim is never reached.
				if (a.Length > 0) Run(a, line.Trim());
			}
			catch (Exception e)
			{
				Print("error: " + e.Message);
			}
			// This runs after the catch, so exceptions raised by the engine are shown even when
			// the command itself failed.
			ReportExceptions();
			return output.ToString();
		}

		/// <summary>Runs n frames outside a command and returns what they printed (exceptions).</summary>
		public static string RunFrames(int n)
		{
			output.Clear();
			Frames(n);
			ReportExceptions();
			return output.ToString();
		}

		/// <summary>Runs n frames of 1/60 s; exceptions that reach the host are printed, and the loop goes on.</summary>
		static void Frames(int n)
		{
			// Stops early as soon as the engine requests quitting, so "wait 100" does not run on
			// past a quit.
			for (int i = 0; i < n && !EngineLoop.QuitRequested; i++)
			{
				try { EngineLoop.Frame(FrameTime); }
				catch (Exception e) { Print("exception: " + e.GetType().Name + ": " + e.Message); }
			}
		}

		/// <summary>
		/// The command word is matched case-insensitively. Argument checks throw, and Execute
		/// prints the result as an error.
		/// </summary>
		static void Run(string[] a, string line)
		{
			switch (a[0].ToLowerInvariant())
			{
			case "click":
				Need(a, 2);
				Press(a[1], null, a.Length > 2 ? Num(a[2]) : 0f);
				break;
			case "drag":
				Need(a, 3);
				// The X Y form is taken only when a fourth word exists and the third parses as a
				// number. So "drag blk 300 200 0.5" drags to (300,200) with a 0.5 s hold. "drag
				// blk target" drags to target's centre, and a lone "drag blk 300" treats 300 as a
				// name.
				if (a.Length >= 4 && float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
					Press(a[1], new Vector2(x, Num(a[3])), a.Length > 4 ? Num(a[4]) : 0f);
				else
					Press(a[1], At(a[2], out _), a.Length > 3 ? Num(a[3]) : 0f);
				break;
			case "key":
				Need(a, 2);
				Key(a[1]);
				break;
			case "type":
				Need(a, 2);
				// The group captures everything after the second word, minus one separating space.
				// "type inp  a b" gives " a b", and "type inp" gives an empty string.
				TypeText(a[1], Regex.Match(line, @"^\S+\s+\S+\s?(.*)$").Groups[1].Value);
				break;
			case "select":
				Need(a, 3);
				GameObject go = Find(a[1]);
				Dropdown dd = go.GetComponent<Dropdown>() ?? throw new Exception(a[1] + " has no Dropdown");
				// The cast truncates, so "select drp 2.7" sets value 2. The dropdown itself
				// decides what an out-of-range index does.
				dd.value = (int)Num(a[2]);
				Frames(SettleFrames);
				break;
			case "wait":
				Need(a, 2);
				// Rounds seconds to frames with a minimum of one. "wait 0.1" runs 6 frames and
				// "wait 0" runs 1.
				Frames(Mathf.Max(1, Mathf.RoundToInt(Num(a[1]) / FrameTime)));
				break;
			case "show":
				// With a NAME, only that object's subtree is printed; otherwise every root of
				// SceneBuilder.RootNames that exists is printed.
				Show(a.Length > 1 ? new List<GameObject> { Find(a[1]) } : Roots());
				break;
			case "quit":
				quitTyped = true;
				break;
			case "help":
				Print(Help);
				break;
			default:
				throw new Exception("unknown command " + a[0] + "; " + Help);
			}
		}

		static void Need(string[] a, int n)
		{
			if (a.Length < n) throw new Exception("missing argument; " + Help);
		}

		static float Num(string s)
		{
			// Invariant culture makes "0.5" parse the same on every system locale.
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) throw new Exception("not a number: " + s);
			return f;
		}

		static void Print(string s) => output.AppendLine(s);

		static void ReportExceptions()
		{
			// Advancing exceptionsSeen in the loop means each recorded exception is printed
			// exactly once across successive calls.
			for (; exceptionsSeen < EngineLoop.Exceptions.Count; exceptionsSeen++)
			{
				Exception e = EngineLoop.Exceptions[exceptionsSeen];
				Print("exception: " + e.GetType().Name + ": " + e.Message);
			}
		}

		/// <summary>
		/// Marks every exception recorded so far as already seen, so none from before the reset is
		/// ever printed.
		/// </summary>
		internal static void Reset()
		{
			quitTyped = false;
			exceptionsSeen = EngineLoop.Exceptions.Count;
		}

		// ---- objects

		static List<GameObject> Roots()
			=> SceneBuilder.RootNames.Select(n => GameObject.Find("/" + n)).Where(g => g != null).ToList();

		/// <summary>
		/// Depth-first and parent first. The starting object is always yielded, but an inactive
		/// child and its whole subtree are skipped.
		/// </summary>
		static IEnumerable<GameObject> Walk(GameObject go)
		{
			yield return go;
			foreach (Transform ch in go.transform)
				if (ch.gameObject.activeSelf)
					foreach (GameObject d in Walk(ch.gameObject)) yield return d;
		}

		/// <summary>
		/// Joins names from the scene root down, e.g. "Canvas/pnlDialog/btnOK".
		/// </summary>
		static string Path(GameObject go)
			=> go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

		/// <summary>The active object named NAME, or whose path ends with NAME ("a/b"); "NAME#N" takes the N-th match (from 1).</summary>
		public static GameObject Find(string spec)
		{
			// Only a '#' that is not the first character and is followed by an integer selects a
			// match. "btnOK#2" takes the second btnOK, while "#3" stays a plain name. A failed
			// TryParse zeroes nth, which is why the else branch resets it.
			int nth = 1;
			int hash = spec.LastIndexOf('#');
			if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out nth)) spec = spec.Substring(0, hash);
			else nth = 1;
			// The leading slash makes matches follow whole path segments: tail "/OK" does not
			// match ".../btnOK". Trimming lets "/a/b" and "a/b/" mean the same.
			string tail = "/" + spec.Trim('/');
			// Matches keep root order and then Walk order, and #N counts in that order.
			List<GameObject> hits = Roots().SelectMany(Walk).Where(g => ("/" + Path(g)).EndsWith(tail, StringComparison.Ordinal)).ToList();
			if (hits.Count == 0) throw new Exception("no active object " + spec);
			if (nth < 1 || nth > hits.Count) throw new Exception(spec + ": " + hits.Count + " match(es), no #" + nth);
			return hits[nth - 1];
		}

		/// <summary>
		/// Min and max over the four corners give a positive width and height even when the rect is
		/// rotated or flipped. An object without a RectTransform becomes a zero-size rect at its
		/// position.
		/// </summary>
		static Rect ScreenRect(GameObject go)
		{
			RectTransform rt = go.GetComponent<RectTransform>();
			if (rt == null) return new Rect(go.transform.position.x, go.transform.position.y, 0, 0);
			Vector3[] c = new Vector3[4];
			rt.GetWorldCorners(c);
			float x0 = c.Min(v => v.x), x1 = c.Max(v => v.x), y0 = c.Min(v => v.y), y1 = c.Max(v => v.y);
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		static Vector2 Center(GameObject go) => ScreenRect(go).center;

		// ---- input

		/// <summary>The screen point of "X,Y" or the centre of the object NAME.</summary>
		static Vector2 At(string spec, out GameObject go)
		{
			// go stays null for coordinates, which makes NoteHit report whatever is under the
			// point.
			go = null;
			string[] xy = spec.Split(',');
			// "300,200" becomes the point (300,200). Anything else, including "a,b", is looked up
			// as a name.
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
				&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
				return new Vector2(x, y);
			go = Find(spec);
			return Center(go);
		}

		/// <summary>
		/// Moves the pointer, waits a frame, presses, and waits a frame. It then holds if asked,
		/// moves along the drag path one frame per step, releases, and settles. The move gets its
		/// own frame before the press so the pointer is already over the target when the button
		/// goes down.
		/// </summary>
		static void Press(string spec, Vector2? to, float hold)
		{
			Vector2 p = At(spec, out GameObject go);
			NoteHit(go, p);
			Input.SetMousePosition(p);
			Frames(1);
			Input.SetMouseButton(0, true);
			Frames(1);
			// A 0.5 s hold adds 30 frames with the button down.
			if (hold > 0) Frames(Mathf.RoundToInt(hold / FrameTime));
			if (to.HasValue)
			{
				const int steps = 10;
				// A hand starts a drag with a small move just past the 10 px threshold, where begin-drag takes its point.
				float dist = Vector2.Distance(p, to.Value);
				// For a drag from (100,100) to (200,100), dist is 100, so the first move goes to
				// (112,100). Drags of 12 px or less skip this move.
				if (dist > 12)
				{
					Input.SetMousePosition(Vector2.Lerp(p, to.Value, 12 / dist));
					Frames(1);
				}
				// Ten equal steps, each in its own frame. Step 10 lands exactly on the target.
				for (int i = 1; i <= steps; i++)
				{
					Input.SetMousePosition(Vector2.Lerp(p, to.Value, i / (float)steps));
					Frames(1);
				}
			}
			Input.SetMouseButton(0, false);
			Frames(1 + SettleFrames);
		}

		/// <summary>Prints which object the pointer really lands on when that is not go or one of its children.</summary>
		static void NoteHit(GameObject go, Vector2 p)
		{
			// With no EventSystem, no ray is cast and nothing is noted.
			if (EventSystem.current == null) return;
			PointerEventData data = new PointerEventData(EventSystem.current) { position = p };
			List<RaycastResult> hits = new List<RaycastResult>();
			EventSystem.current.RaycastAll(data, hits);
			if (hits.Count == 0) { Print("note: nothing to hit at " + Fmt(p.x) + "," + Fmt(p.y)); return; }
			GameObject top = hits[0].gameObject;
			// RaycastAll returns results sorted with the topmost first. A hit on go itself or on
			// any of its descendants counts as landing on go.
			if (go == null || !top.transform.IsChildOf(go.transform)) Print("note: pointer lands on " + Path(top));
		}

		/// <summary>
		/// These keys produce characters for the input string. Keys missing from this table and
		/// from the letter and digit ranges produce none.
		/// </summary>
		static readonly Dictionary<KeyCode, string> typed = new Dictionary<KeyCode, string>
		{
			{ KeyCode.Space, " " }, { KeyCode.Period, "." }, { KeyCode.Minus, "-" }, { KeyCode.Comma, "," }, { KeyCode.Slash, "/" },
			{ KeyCode.KeypadPeriod, "." }, { KeyCode.KeypadMinus, "-" }, { KeyCode.KeypadPlus, "+" }, { KeyCode.Backspace, "\b" },
			{ KeyCode.Return, "\n" }, { KeyCode.KeypadEnter, "\n" },
		};

		static KeyCode ParseKey(string s)
		{
			// A lone digit becomes "Alpha5" and the like. Without the prefix, Enum.TryParse would
			// accept "5" as the numeric KeyCode value 5.
			if (s.Length == 1 && char.IsDigit(s[0])) s = "Alpha" + s;
			if (!Enum.TryParse(s, true, out KeyCode k)) throw new Exception("unknown key " + s);
			return k;
		}

		static string CharOf(KeyCode k)
		{
			// Uses the contiguous letter, top-row digit and keypad digit ranges of KeyCode, so
			// KeyCode.C gives "c". Letters always come out lowercase.
			if (k >= KeyCode.A && k <= KeyCode.Z) return ((char)('a' + (k - KeyCode.A))).ToString();
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return ((char)('0' + (k - KeyCode.Alpha0))).ToString();
			if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) return ((char)('0' + (k - KeyCode.Keypad0))).ToString();
			return typed.TryGetValue(k, out string s) ? s : "";
		}

		static void Key(string spec)
		{
			// "LeftControl+S" presses both keys in the same frame and releases them together one
			// frame later.
			KeyCode[] keys = spec.Split('+').Select(ParseKey).ToArray();
			bool ctrl = keys.Any(k => k == KeyCode.LeftControl || k == KeyCode.RightControl);
			Frames(1); // as a click moves first: a key right after a click is not within the keypad's 0.1 s repeat guard
			foreach (KeyCode k in keys) Input.SetKey(k, true);
			// When a control key is held, no characters are added, so ctrl+s types nothing. "A+B"
			// adds "ab".
			if (!ctrl) Input.AddInputString(string.Concat(keys.Select(CharOf)));
			Frames(1);
			foreach (KeyCode k in keys) Input.SetKey(k, false);
			Frames(1 + SettleFrames);
		}

		/// <summary>
		/// Clicks the target first so it has focus. It then finds the same object again to decide
		/// between setting an InputField directly and sending key presses.
		/// </summary>
		static void TypeText(string spec, string text)
		{
			Press(spec, null, 0);
			InputField inp = Find(spec).GetComponent<InputField>();
			if (inp != null)
			{
				if (!inp.IsInteractable()) throw new Exception(spec + " is disabled");
				inp.text = text;
				// Setting text does not raise onEndEdit, so it is invoked here to run the handlers
				// that a real edit would trigger on finish.
				inp.onEndEdit.Invoke(inp.text);
				Frames(SettleFrames);
				return;
			}
			// No InputField (e.g. the number input): the characters go in as key presses, 0.15 s apart.
			foreach (char ch in text)
			{
				// '.' and '-' map to their keys and letters and digits go through ParseKey. Any
				// other character presses Space, but the character itself still goes into the
				// input string.
				KeyCode k = ch == '.' ? KeyCode.Period : ch == '-' ? KeyCode.Minus : char.IsLetterOrDigit(ch) ? ParseKey(ch.ToString()) : KeyCode.Space;
				Input.SetKey(k, true);
				Input.AddInputString(ch.ToString());
				Frames(1);
				Input.SetKey(k, false);
				// One frame down plus eight frames up is 9 frames per character, 9 × 1/60 = 0.15
				// s.
				Frames(8);
			}
			Frames(SettleFrames);
		}

		// ---- screen

		static void Show(List<GameObject> tops)
		{
			foreach (GameObject top in tops)
			{
				int baseDepth = Depth(top);
				// Indents two spaces per level below the printed top, whatever depth that top has
				// in the scene.
				foreach (GameObject go in Walk(top)) Print(new string(' ', 2 * (Depth(go) - baseDepth)) + Describe(go));
			}
			// After the tree, the state of the current toio cube is printed when one is connected.
			toio.Cube cube = toio.Cube.Current;
			if (cube != null && cube.isConnected)
				Print("toio cube: x=" + cube.x + " y=" + cube.y + " angle=" + cube.angle + " led=" + cube.LedColor + (cube.LastSound != null ? " sound=" + cube.LastSound : ""));
		}

		static int Depth(GameObject go) => go.transform.parent == null ? 0 : 1 + Depth(go.transform.parent.gameObject);

		static string Fmt(float f) => Mathf.RoundToInt(f).ToString(CultureInfo.InvariantCulture);

		static string Quote(string s)
		{
			// Newlines become a literal \n so each object stays on one line. Text longer than 60
			// characters is cut to 57 plus "...", for 60 in all.
			s = (s ?? "").Replace("\n", "\\n");
			return "\"" + (s.Length > 60 ? s.Substring(0, 57) + "..." : s) + "\"";
		}

		/// <summary>
		/// Builds one line: the name, the screen rect when there is a RectTransform, then a
		/// fragment for each component that has something to show.
		/// </summary>
		static string Describe(GameObject go)
		{
			StringBuilder sb = new StringBuilder(go.name);
			if (go.GetComponent<RectTransform>() != null)
			{
				Rect r = ScreenRect(go);
				sb.Append(" [" + Fmt(r.x) + "," + Fmt(r.y) + "," + Fmt(r.width) + "," + Fmt(r.height) + "]");
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				string d = null;
				switch (c)
				{
				case Text t: d = Quote(t.text); break;
				case InputField f: d = "input=" + Quote(f.text); break;
				// The option text is added only when the index falls within the options list, so a
				// value of -1 or one past the end shows just the number.
				case Dropdown dd: d = "value=" + dd.value + (dd.value >= 0 && dd.value < dd.options.Count ? ":" + Quote(dd.options[dd.value].text) : ""); break;
				case Toggle tg: d = tg.isOn ? "on" : "off"; break;
				case Slider sl: d = "value=" + sl.value.ToString(CultureInfo.InvariantCulture); break;
				case Image im when im.sprite != null: d = "sprite=" + im.sprite.name; break;
				case AudioSource au:
					d = "audio=" + (au.clip != null ? au.clip.name : "-") + " pitch=" + au.pitch.ToString("0.###", CultureInfo.InvariantCulture)
						+ " vol=" + au.volume.ToString("0.###", CultureInfo.InvariantCulture) + (au.isPlaying ? " playing" : "");
					break;
				case UnityEngine.Video.VideoPlayer vp:
					d = "video=" + (vp.clip != null ? vp.clip.name : vp.url ?? "-") + " frame=" + vp.frame + "/" + vp.frameCount + " vol=" + vp.GetDirectAudioVolume(0)
						+ (vp.isPlaying ? " playing" : vp.isPaused ? " paused" : "");
					break;
				}
				if (c is Selectable s && !s.interactable) d = (d == null ? "" : d + " ") + "disabled";
				// The vertex count is shown only for graphics that build their own mesh, per
				// DrawsOwnMesh.
				if (c is Graphic g && DrawsOwnMesh(g.GetType())) d = (d == null ? "" : d + " ") + "vertices=" + g.DrawnVertices.Count;
				// Reports a disabled Graphic or Selectable component, since it still exists but
				// neither draws nor reacts.
				if (c is Behaviour b && !b.enabled && (c is Graphic || c is Selectable)) d = (d == null ? "" : d + " ") + "(" + c.GetType().Name + " off)";
				if (d != null) sb.Append(' ').Append(d);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Caches the reflection result per concrete type, so each type is inspected only once.
		/// </summary>
		static readonly Dictionary<System.Type, bool> ownMesh = new Dictionary<System.Type, bool>();

		static bool DrawsOwnMesh(System.Type t)
		{
			if (!ownMesh.TryGetValue(t, out bool own))
			{
				MethodInfo m = t.GetMethod("OnPopulateMesh", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(VertexHelper) }, null);
				// True only when an OnPopulateMesh(VertexHelper) method is found and it is
				// declared outside the assembly that holds Graphic. The built-in UI graphics, such
				// as Image and Text, are not counted.
				ownMesh[t] = own = m != null && m.DeclaringType.Assembly != typeof(Graphic).Assembly;
			}
			return own;
		}
	}
}
