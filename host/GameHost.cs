// The host: boots the game on the engine stand-in as Unity would start it, builds its scenes and prefabs,
// steps frames, and turns typed commands into a player's touches and keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Owns one boot of the game: Boot starts it, Step, RunSeconds, RunUntil and RunCommand drive
	/// it, and Dispose quits and puts back the static state that was in place before Boot, so
	/// several hosts can run one after another in one process.
	/// </summary>
	public sealed class GameHost : IDisposable
	{
		/// <summary>
		/// Where the host writes its "[host]" reports; Boot replaces it when it is given an output.
		/// </summary>
		public TextWriter Out = Console.Out;
		public bool HasQuit { get; private set; }

		/// <summary>
		/// The static fields' values taken before FreshProcess.Restore changed them; Dispose puts
		/// these back.
		/// </summary>
		List<(System.Reflection.FieldInfo Field, object Value)> before;
		/// <summary>
		/// Components of the persistent root made with the first scene; each later scene starts its
		/// reference table from them, so its objects can point at the managers.
		/// </summary>
		readonly List<Component> persistent = new List<Component>();
		/// <summary>
		/// Root objects the host made, kept because the engine's search does not find inactive
		/// ones; destroyed ones are dropped at each scene build.
		/// </summary>
		readonly List<GameObject> built = new List<GameObject>();
		/// <summary>
		/// The popups seen at the last report; each report replaces the set, so each appearance or
		/// disappearance is printed once.
		/// </summary>
		HashSet<GameObject> shownPopups = new HashSet<GameObject>();

		/// <summary>Starts the game as a fresh process would: the first scene, SplashScreenScene, with the persistent root.
		/// serverUrl: the backend (null: none); friends: the Facebook stand-in's friends.</summary>
		public static GameHost Boot(string saveFolder, string serverUrl = null, IEnumerable<FB.StandInFriend> friends = null, TextWriter output = null)
		{
			GameHost host = new GameHost();
			if (output != null)
			{
				host.Out = output;
			}
			// Taken before Restore, so Dispose returns to the caller's state and not to the first
			// boot's snapshot.
			host.before = FreshProcess.Take();
			FreshProcess.Restore();
			StandInEngine.Reset();
			StandInEngine.SceneNames.Clear();
			StandInEngine.SceneNames.AddRange(Scenes.BuildOrder);
			// From here on every scene load calls back into this host's BuildScene.
			StandInEngine.SceneBuilder = host.BuildScene;
			StandInEngine.PrefabFactory = Scenes.BuildPrefab;
			// Cleared so a previous boot's script order does not carry over.
			StandInEngine.ExecutionOrder.Clear();
			// Script order: the services are wired in NetworkManagerUnity.Start before SharedManager.Start uses them;
			// HUDManager.Awake reads the state managers, so they wake first.
			StandInEngine.ExecutionOrder[typeof(NetworkManagerUnity)] = -100;
			StandInEngine.ExecutionOrder[typeof(HUDManager)] = 100;
			// AudioManager.Awake asks SettingsManager whether music is on.
			StandInEngine.ExecutionOrder[typeof(SettingsManager)] = -50;
			// Read by Inspector.Set when the first scene's server controller is filled, so it must
			// be set before LoadFirstScene.
			Inspector.ServerUrl = serverUrl;
			FB.StandInFriends = friends != null ? friends.ToList() : new List<FB.StandInFriend>();
			// A relative save folder is fixed against the current directory at boot time.
			StandInEngine.SetPersistentDataPath(Path.GetFullPath(saveFolder));
			StandInEngine.LoadFirstScene(Scenes.BuildOrder[0]);
			return host;
		}

		void BuildScene(string name)
		{
			Out.WriteLine("[host] scene " + name);
			// Unity's null test: components and objects destroyed since the last scene build
			// compare equal to null and are removed.
			persistent.RemoveAll(c => c == null);
			built.RemoveAll(g => g == null);
			List<Component> shared = new List<Component>(persistent);
			List<GameObject> roots = new List<GameObject>();
			// Only the first scene in build order makes the persistent "Managers" root; later
			// scenes reach its components through the persistent list.
			if (name == Scenes.BuildOrder[0])
			{
				GameObject root = new GameObject("Managers");
				root.AddComponent<DontDestroyOnLoad>();
				foreach (Type[] entry in Scenes.PersistentRoot)
				{
					shared.Add(NewEntry(root.transform, entry));
				}
				persistent.AddRange(shared);
				roots.Add(root);
			}
			Type[][] entries;
			// A scene with no entry in Scenes.Roots gets only what is carried over in the
			// persistent list.
			if (Scenes.Roots.TryGetValue(name, out entries))
			{
				foreach (Type[] entry in entries)
				{
					Component c = NewEntry(null, entry);
					shared.Add(c);
					roots.Add(c.gameObject);
				}
			}
			// ToList because roots changes inside the loop; each new entry whose type has a parent
			// type goes under the first shared component of that type, and it is removed from
			// roots so it is not walked again as a root of its own.
			foreach (Component c in shared.Where(c => roots.Contains(c.gameObject) && Scenes.Parents.ContainsKey(c.GetType())).ToList())
			{
				c.transform.SetParent(shared.First(p => p.GetType() == Scenes.Parents[c.GetType()]).transform, false);
				roots.Remove(c.gameObject);
			}
			Serialized filler = new Serialized(shared, false);
			// The objects that carry a table entry; depth below is counted from the nearest one of
			// these.
			HashSet<GameObject> tableObjects = new HashSet<GameObject>(shared.Select(c => c.gameObject));
			foreach (GameObject root in roots)
			{
				foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				{
					// Depth below the table's object it belongs to.
					int depth = 0;
					// Example: an entry's own object gives depth 0, its child 1, the child's child
					// 2.
					for (Transform p = t; p != null && !tableObjects.Contains(p.gameObject); p = p.parent)
					{
						depth++;
					}
					filler.Fill(t.gameObject, depth);
				}
			}
			// Kept so these roots stay visible to Roots even while inactive.
			built.AddRange(roots);
		}

		static Component NewEntry(Transform parent, Type[] entry)
		{
			// The object takes the name of the first type; its other types are added to the same
			// object.
			GameObject go = new GameObject(entry[0].Name);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			Component first = null;
			foreach (Type t in entry)
			{
				Component c = Serialized.Add(go, t);
				// The first component Serialized.Add returns that is not null is the one the table
				// uses to stand for the entry.
				first = first ?? c;
			}
			return first;
		}

		// ---- frames ----

		public void Step(int frames = 1)
		{
			StandInEngine.Step(frames);
			// Every frame-running call ends with a popup report, so the output follows what the
			// frames changed.
			ReportPopups();
		}

		public void RunSeconds(float seconds)
		{
			StandInEngine.RunSeconds(seconds);
			ReportPopups();
		}

		/// <summary>Runs frames until the condition holds or the time (simulated seconds) is up; true if it holds.</summary>
		public bool RunUntil(Func<bool> condition, float seconds)
		{
			// Truncated: for example, seconds 1 with a frame time of 0.02 gives 50 frames; the
			// condition is checked before each frame, so a condition that already holds runs none.
			int frames = (int)(seconds / StandInEngine.FrameTime);
			for (int i = 0; i < frames && !condition(); i++)
			{
				StandInEngine.Step(1);
			}
			ReportPopups();
			// Checked again after the loop, so a condition met by the last frame still counts as
			// met.
			return condition();
		}

		/// <summary>Quits as the engine does at the end: OnApplicationQuit to every script, PlayerPrefs saved.</summary>
		public void Quit()
		{
			// Makes Quit run once; Dispose calls it again without sending a second
			// OnApplicationQuit.
			if (!HasQuit)
			{
				HasQuit = true;
				StandInEngine.SendApplicationQuit();
				Out.WriteLine("[host] quit");
			}
		}

		/// <summary>Ends the game (quitting first if it has not), takes the host's scenes, prefabs and script order out
		/// of the engine stand-in and puts the static state back as it was before the boot.</summary>
		public void Dispose()
		{
			// Quits first so the scripts receive OnApplicationQuit while the boot's statics are
			// still in place, then resets the engine and puts the earlier statics back.
			Quit();
			StandInEngine.Reset();
			FreshProcess.Put(before);
			StandInEngine.SceneNames.Clear();
			StandInEngine.SceneBuilder = null;
			StandInEngine.PrefabFactory = null;
			StandInEngine.ExecutionOrder.Clear();
		}

		// The popups on screen: the host's only view of what is shown.
		void ReportPopups()
		{
			// The PopupController objects the engine finds now, compared with the previous set.
			HashSet<GameObject> now = new HashSet<GameObject>(UnityEngine.Object.FindObjectsOfType<PopupController>().Select(p => p.gameObject));
			foreach (GameObject g in now.Where(g => !shownPopups.Contains(g)))
			{
				Out.WriteLine("[host] shown " + g.name);
			}
			// Destroyed popups (null in Unity's sense) are skipped, because their names can no
			// longer be read.
			foreach (GameObject g in shownPopups.Where(g => g != null && !now.Contains(g)))
			{
				Out.WriteLine("[host] hidden " + g.name);
			}
			shownPopups = now;
		}

		// ---- commands ----

		public const string Help =
			"commands (an object is a name or a/b/c path, then optionally {field=value,...} to pick among the objects\n" +
			"of that name (any name if none is given) by their components' fields, and #n for the n-th match):\n" +
			"  click|press|release|hover|unhover <item>   a finger on a tk2d item (tk2dUIItem)\n" +
			"  drag <item> <item> ...                     press the first, move over the others, release\n" +
			"  tap                                        a touch / left mouse button anywhere\n" +
			"  mouse <object>                             the left mouse button clicked where the main camera shows the object\n" +
			"  set <object> <field> <value>               a public field of the object's component, as the Inspector sets it\n" +
			"  send <object> <method> [argument]          a message to an object's scripts\n" +
			"  key <KeyCode> ...                          keys pressed together for one frame (e.g. Escape; I S)\n" +
			"  type <text>                                the on-screen keyboard's text, finished\n" +
			"  push <json>                                a Swrve push the player opens, e.g. {\"action\":\"goto=ShopBuilding\"}\n" +
			"  message <custom action>                    a Swrve campaign message with one button of that action (tap presses it)\n" +
			"  background | foreground                    the app sent to the background and back (OnApplicationPause)\n" +
			"  frames <n> | wait <seconds>                run the game\n" +
			"  tree [object] [depth]                      the objects (roots, or all below one), components, active state\n" +
			"  scene | help | quit";

		/// <summary>Runs one command line; false when it asks to quit.</summary>
		public bool RunCommand(string line)
		{
			line = line.Trim();
			// Blank lines and lines starting with "#" are comments; returning true keeps the
			// command loop going.
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return true;
			}
			string[] words = Split(line);
			// Only the verb is lowercased, so the commands ignore case while names and values keep
			// theirs.
			string verb = words[0].ToLowerInvariant();
			try
			{
				switch (verb)
				{
					case "quit":
					case "exit":
						Quit();
						return false;
					case "help":
						Out.WriteLine(Help);
						break;
					case "scene":
						Out.WriteLine("[host] scene " + Application.loadedLevelName + " (" + Application.loadedLevel + ")");
						break;
					case "frames":
						// A missing or malformed count throws IndexOutOfRange or Format
						// exceptions, which the catch below prints.
						Step(int.Parse(words[1], CultureInfo.InvariantCulture));
						break;
					case "wait":
						RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
						break;
					case "click":
					case "press":
					case "release":
					case "hover":
					case "unhover":
						Touch(verb, Item(words[1]));
						// No frame has run, but the touch may have opened or closed a popup.
						ReportPopups();
						break;
					case "drag":
						Drag(words.Skip(1).Select(Item).ToList());
						break;
					case "tap":
						// One frame with the button down and a touch at the screen's centre, then
						// one frame with the button up.
						StandInEngine.MouseButtonDown(0);
						StandInEngine.AddTouch(new Vector2(StandInEngine.ScreenWidth / 2f, StandInEngine.ScreenHeight / 2f));
						Step(1);
						StandInEngine.MouseButtonUp(0);
						Step(1);
						break;
					case "mouse":
						GameObject clicked = Find(words[1]) ?? throw new ArgumentException("no object " + words[1]);
						// The object's world position, as the main camera shows it on screen,
						// becomes the mouse position before the click.
						StandInEngine.MoveMouse(Camera.main.WorldToScreenPoint(clicked.transform.position));
						StandInEngine.MouseButtonDown(0);
						Step(1);
						StandInEngine.MouseButtonUp(0);
						Step(1);
						break;
					case "set":
						// As the Inspector sets it: the first of the object's components with a public field of that name holding
						// a plain value (a toggle, a number, a text, an enum).
						GameObject owner = Find(words[1]) ?? throw new ArgumentException("no object " + words[1]);
						// A component with no public field of that name gives typeof(object),
						// which is not IConvertible, so it is skipped; a bool or int field
						// qualifies, a GameObject field does not.
						Component holder = owner.GetComponents<Component>().FirstOrDefault(c => typeof(IConvertible).IsAssignableFrom(c.GetType().GetField(words[2], BindingFlags.Public | BindingFlags.Instance)?.FieldType ?? typeof(object)))
							?? throw new ArgumentException("no plain field " + words[2] + " on " + words[1]);
						FieldInfo field = holder.GetType().GetField(words[2], BindingFlags.Public | BindingFlags.Instance);
						// Enums are parsed by name, ignoring case; other values go through Convert
						// with the invariant culture, so "0.5" gives a float 0.5 whatever the
						// machine's locale.
						field.SetValue(holder, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, words[3], true) : Convert.ChangeType(words[3], field.FieldType, CultureInfo.InvariantCulture));
						break;
					case "send":
						GameObject target = Find(words[1]) ?? throw new ArgumentException("no object " + words[1]);
						if (words.Length > 3)
						{
							target.SendMessage(words[2], Argument(words[3]));
						}
						else
						{
							target.SendMessage(words[2]);
						}
						ReportPopups();
						break;
					case "key":
						foreach (string key in words.Skip(1))
						{
							// All the keys are pressed before the single frame, so they count as
							// held together; an unknown key name throws an ArgumentException,
							// which the catch below prints.
							StandInEngine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), key, true));
						}
						Step(1);
						break;
					case "background":
					case "foreground":
						StandInEngine.SendApplicationPause(verb == "background");
						Step(1);
						break;
					case "type":
						StandInEngine.FinishKeyboard(line.Substring(line.IndexOf(' ') + 1));
						Step(1);
						break;
					// Swrve's platform part: a push the player opens (held until the SDK runs), a campaign message.
					case "push":
						SwrveSDK.StandInOpenPush(line.Substring(line.IndexOf(' ') + 1));
						Step(1);
						break;
					case "message":
						if (!SwrveSDK.StandInShowMessage(line.Substring(line.IndexOf(' ') + 1)))
						{
							throw new ArgumentException("no Swrve SDK running to show a message");
						}
						Step(1);
						break;
					case "tree":
						// With a depth given, that depth; with only an object, its whole subtree
						// (99 levels); with neither, the roots and their direct children.
						int depth = words.Length > 2 ? int.Parse(words[2]) : words.Length > 1 ? 99 : 1;
						if (words.Length > 1)
						{
							Print(Find(words[1]) ?? throw new ArgumentException("no object " + words[1]), 0, depth);
						}
						else
						{
							Out.WriteLine("[host] scene " + Application.loadedLevelName);
							foreach (GameObject root in Roots())
							{
								Print(root, 1, depth);
							}
						}
						break;
					default:
						Out.WriteLine("[host] unknown command '" + verb + "' (help lists them)");
						break;
				}
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
			{
				Out.WriteLine("[host] " + e.Message);
			}
			return true;
		}

		static void Touch(string verb, tk2dUIItem item)
		{
			// Any verb other than the first four gets a hover-out; RunCommand sends only "unhover"
			// down that branch.
			bool taken = verb == "click" ? item.SimulateClick()
				: verb == "press" ? item.SimulatePress()
				: verb == "release" ? item.SimulateRelease()
				: verb == "hover" ? item.SimulateHoverOver()
				: item.SimulateHoverOut();
			if (!taken)
			{
				throw new ArgumentException(item.name + " takes no touch now (disabled, inactive or not pressed)");
			}
		}

		void Drag(List<tk2dUIItem> items)
		{
			// Each step runs its own frame; the release goes to the first item, where the finger
			// went down.
			Touch("press", items[0]);
			Step(1);
			foreach (tk2dUIItem item in items.Skip(1))
			{
				Touch("hover", item);
				Step(1);
			}
			Touch("release", items[0]);
			Step(1);
		}

		static object Argument(string text)
		{
			// Order matters: "3" becomes an int, "3.5" a float, "true" a bool, anything else stays
			// text.
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
			{
				return i;
			}
			if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
			{
				return f;
			}
			if (bool.TryParse(text, out bool b))
			{
				return b;
			}
			return text;
		}

		static string[] Split(string line)
		{
			// Words, with {...} kept whole (it may hold spaces).
			List<string> words = new List<string>();
			int start = 0;
			int braces = 0;
			// Runs one step past the end so the last word is closed; for example "set a{x=1, y=2}
			// f 3" gives set, a{x=1, y=2}, f, 3.
			for (int i = 0; i <= line.Length; i++)
			{
				if (i == line.Length || line[i] == ' ' && braces == 0)
				{
					// Repeated spaces leave start equal to i, so no empty words are added.
					if (i > start)
					{
						words.Add(line.Substring(start, i - start));
					}
					start = i + 1;
				}
				else if (line[i] == '{')
				{
					braces++;
				}
				else if (line[i] == '}')
				{
					braces--;
				}
			}
			return words.ToArray();
		}

		// ---- objects ----

		/// <summary>The root objects: the active ones the engine finds, and those the host built (also inactive).</summary>
		public IEnumerable<GameObject> Roots()
		{
			// The root of every transform the engine finds, after the host's own roots, with
			// duplicates removed.
			IEnumerable<GameObject> active = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => Root(t).gameObject);
			return built.Where(g => g != null).Concat(active).Distinct().ToList();
		}

		static Transform Root(Transform t)
		{
			while (t.parent != null)
			{
				t = t.parent;
			}
			return t;
		}

		IEnumerable<GameObject> AllObjects()
		{
			// true includes inactive children, so hidden objects below a root can be selected too.
			return Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).Distinct();
		}

		tk2dUIItem Item(string selector)
		{
			List<GameObject> found = FindAll(selector);
			// An item that takes input now is preferred; otherwise any item is returned, so Touch
			// can report why it refuses.
			tk2dUIItem item = found.Select(g => g.GetComponent<tk2dUIItem>()).FirstOrDefault(i => i != null && i.AcceptsInput)
				?? found.Select(g => g.GetComponent<tk2dUIItem>()).FirstOrDefault(i => i != null);
			return item ?? throw new ArgumentException("no tk2d item " + selector);
		}

		/// <summary>The object named by a selector: name or a/b/c path, {field=value,...}, #n; active ones first.</summary>
		public GameObject Find(string selector)
		{
			return FindAll(selector).FirstOrDefault();
		}

		public List<GameObject> FindAll(string selector)
		{
			int index = -1;
			// hash > 0 means a selector that is only "#3" is not read as an index; n counts from
			// 0.
			int hash = selector.LastIndexOf('#');
			if (hash > 0 && int.TryParse(selector.Substring(hash + 1), out int n))
			{
				index = n;
				selector = selector.Substring(0, hash);
			}
			Dictionary<string, string> filter = new Dictionary<string, string>();
			int brace = selector.IndexOf('{');
			if (brace >= 0)
			{
				// Example: "Button{name=Buy, enabled=true}#1" gives the filter name=Buy and
				// enabled=true, the index 1, and the path Button; a key with no "=" must match an
				// empty string.
				foreach (string pair in selector.Substring(brace + 1).TrimEnd('}').Split(','))
				{
					string[] kv = pair.Split('=');
					filter[kv[0].Trim()] = kv.Length > 1 ? kv[1].Trim() : "";
				}
				selector = selector.Substring(0, brace);
			}
			string[] path = selector.Trim('/').Split('/');
			List<GameObject> matches = AllObjects().Where(g => PathMatches(g.transform, path) && filter.All(f => HasValue(g, f.Key, f.Value)))
				.OrderBy(g => g.activeInHierarchy ? 0 : 1).ToList();
			if (index >= 0)
			{
				// An index past the end gives an empty list, so Find returns null and the commands
				// report "no object".
				return index < matches.Count ? new List<GameObject> { matches[index] } : new List<GameObject>();
			}
			return matches;
		}

		static bool PathMatches(Transform t, string[] path)
		{
			// Matches from the end upward: "a/b/c" is an object named c under b under a, with any
			// ancestors above a; an empty segment, as in "a//c", matches any name.
			for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
			{
				if (t == null || path[i].Length > 0 && t.name != path[i])
				{
					return false;
				}
			}
			return true;
		}

		static bool HasValue(GameObject g, string member, string value)
		{
			foreach (Component c in g.GetComponents<Component>())
			{
				Type t = c.GetType();
				// A public field is checked first, then a property; a component with neither, or
				// with a null value, gives no match.
				object v = t.GetField(member, BindingFlags.Public | BindingFlags.Instance)?.GetValue(c)
					?? t.GetProperty(member, BindingFlags.Public | BindingFlags.Instance)?.GetValue(c);
				// Compared as invariant text, ignoring case, so a bool field true matches "true".
				if (v != null && string.Equals(Convert.ToString(v, CultureInfo.InvariantCulture), value, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		void Print(GameObject g, int indent, int depth)
		{
			IEnumerable<string> components = g.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
			// Transform is left out of the component list; inactive means the object's own flag,
			// not its parents'.
			Out.WriteLine(new string(' ', indent * 2) + g.name + " [" + string.Join(", ", components) + "]" + (g.activeSelf ? "" : " (inactive)"));
			// Depth 0 prints only this line; each level down uses one unit of depth.
			if (depth > 0)
			{
				foreach (Transform child in g.transform)
				{
					Print(child.gameObject, indent + 1, depth - 1);
				}
			}
		}
	}
}
