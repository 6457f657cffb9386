// Part of the Unity engine stand-in. StandInEngine is the stand-in's OWN class, not Unity API:
// it steps frames, resets everything between tests, and lets the host plug in its scene builder,
// prefab table, script execution order, persistent data folder, input and application events.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class StandInEngine
	{
		/// <summary>
		/// Every frame lasts exactly this long, unlike Unity, where frame times follow the wall
		/// clock. deltaTime is this value times Time.timeScale, and realtimeSinceStartup also
		/// advances by this fixed step.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		// ---- host configuration (kept by Reset) ----
		// Called with the scene name when a level loads; objects it creates get Awake/OnEnable when it returns.
		public static Action<string> SceneBuilder;
		// Builds the prefab for a Resources path (or returns null). Everything it creates is a template:
		// outside the live registry, no lifecycle calls; Instantiate makes live copies.
		public static Func<string, GameObject> PrefabFactory;
		// Script execution order by type (lower first, default 0); applies to Awake/OnEnable of a build, Start, Update, LateUpdate.
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();
		// Scenes in build order: Application.loadedLevel is the index here (-1 when not listed).
		public static readonly List<string> SceneNames = new List<string>();
		// Folder of Resources.Load text assets (default <AppContext.BaseDirectory>/Resources).
		public static string ResourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static int ScreenWidth = 640, ScreenHeight = 960;
		public static bool LogToConsole = true;
		// Every Debug.Log*: (message, stack trace, type).
		public static event Action<string, string, LogType> LogWritten;

		// ---- what the game did (cleared by Reset) ----
		public static readonly List<Exception> LoggedExceptions = new List<Exception>();
		public static bool QuitRequested { get; internal set; }
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<(string Kind, string Id, double Value)> SocialReports = new List<(string, string, double)>();

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<(Object Obj, float At)> s_destroyQueue = new List<(Object, float)>();
		static readonly List<GameObject> s_built = new List<GameObject>();
		static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
		internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		static int s_buildDepth, s_templateDepth;
		static string s_pendingLevel;

		// ---- frames ----
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}
		public static void RunSeconds(float seconds)
		{
			// Time moves in whole fixed frames. For 0.5 s, 0.5 * 60 gives 30, minus 1e-4 and
			// rounded up it stays 30 frames. For 0.02 s, 1.2 rounds up to 2 frames. For 0 s,
			// Math.Max still runs 1 frame. The small subtraction keeps float error from adding a
			// frame.
			Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));
		}
		// Thread-safe: the action runs on the main thread at the start of the next frame.
		public static void PostToMainThread(Action action) => s_posted.Enqueue(action);

		/// <summary>
		/// Sends only Start, Update, LateUpdate and a key-down OnGUI. Unlike Unity, there is no
		/// FixedUpdate call and no physics step.
		/// </summary>
		static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += FrameTime;
			Time.realtimeSinceStartup += FrameTime;
			while (s_posted.TryDequeue(out var a)) Guard(a);

			for (int pass = 0; pass < 10; pass++)
			{
				var pending = Ordered().Where(b => b._awoken && !b._started && b._onEnabled).ToList();
				if (pending.Count == 0) break;
				foreach (var b in pending)
				{
					if (b._destroyed || b._started || !b._onEnabled) continue;
					b._started = true;
					if (Call(b, "Start") is IEnumerator e && !b._destroyed && b._go.activeInHierarchy) StartCoroutine(b, e);
				}
			}
			foreach (var b in Ordered()) if (b._started && b._onEnabled && !b._destroyed) Call(b, "Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (var b in Ordered()) if (b._started && b._onEnabled && !b._destroyed) Call(b, "LateUpdate");
			RunCoroutines(true);
			// OnGUI: a key-down event for each key pressed in this frame (nothing is drawn, so no layout or repaint).
			foreach (var key in Input.s_down.Where(k => k < KeyCode.Mouse0).ToList())
			{
				Event.current = new Event
				{
					type = EventType.KeyDown, keyCode = key,
					shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift),
					control = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl),
					alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt),
					command = Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand),
				};
				foreach (var b in Ordered()) if (b._started && b._onEnabled && !b._destroyed) Call(b, "OnGUI");
				Event.current = new Event();
			}

			foreach (var d in s_destroyQueue.ToList())
				if (d.At <= Time.time) { s_destroyQueue.Remove(d); DestroyNow(d.Obj); }
			if (s_pendingLevel != null)
			{
				var level = s_pendingLevel;
				s_pendingLevel = null;
				LoadScene(level);
			}
			Input.EndFrame();
		}

		// Loads a scene now (Application.LoadLevel does it at the end of the frame): destroys the roots not
		// kept by DontDestroyOnLoad, sets loadedLevelName/loadedLevel, builds the scene through SceneBuilder,
		// then sends OnLevelWasLoaded(index).
		public static void LoadScene(string name) => LoadScene(name, true);
		// The game's first scene, as at start-up: nothing is destroyed and no OnLevelWasLoaded is sent (Unity sends none then).
		public static void LoadFirstScene(string name) => LoadScene(name, false);
		static void LoadScene(string name, bool levelWasLoaded)
		{
			foreach (var root in LiveObjects().Where(g => g.transform._parent == null && !g._dontDestroy)) DestroyNow(root);
			int index = SceneNames.IndexOf(name);
			Application.s_loadedLevelName = name;
			Application.s_loadedLevel = index;
			Build(() => SceneBuilder?.Invoke(name));
			if (levelWasLoaded)
				foreach (var b in Behaviours(true).ToList())
					if (!b._destroyed && b._awoken && b._go.activeInHierarchy) CallWith(b, "OnLevelWasLoaded", index);
		}
		internal static void RequestLoad(string name)
		{
			// With an empty SceneNames every name is accepted, unlike Unity, which refuses any
			// level missing from the build settings.
			if (SceneNames.Count > 0 && !SceneNames.Contains(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_pendingLevel = name;
		}

		// Objects created inside build() get Awake/OnEnable only when it returns (as a scene's serialized
		// objects do), in script execution order; Start follows in the next frame.
		public static void Build(Action build)
		{
			s_buildDepth++;
			try { build(); }
			finally
			{
				if (--s_buildDepth == 0)
				{
					var built = s_built.ToList();
					s_built.Clear();
					foreach (var g in built) g._pending = false;
					foreach (var b in Order(built.Where(g => !g._destroyed).SelectMany(g => g._components).OfType<MonoBehaviour>()).ToList())
						Refresh(b);
				}
			}
		}

		public static void SendApplicationPause(bool paused)
		{
			foreach (var b in Behaviours(false).ToList()) if (!b._destroyed && b._awoken) CallWith(b, "OnApplicationPause", paused);
			if (paused) PlayerPrefs.Save();
		}
		public static void SendApplicationQuit()
		{
			foreach (var b in Behaviours(false).ToList()) if (!b._destroyed && b._awoken) Call(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// Sets Application.persistentDataPath (created if missing) and loads the PlayerPrefs saved there.
		public static void SetPersistentDataPath(string path)
		{
			System.IO.Directory.CreateDirectory(path);
			Application.s_persistentDataPath = path;
			PlayerPrefs.LoadFile();
		}

		// ---- input for the next frame (down/up and touches last one frame; held keys stay until released) ----
		public static void KeyDown(KeyCode key) { Input.s_down.Add(key); Input.s_held.Add(key); }
		public static void KeyUp(KeyCode key) { Input.s_up.Add(key); Input.s_held.Remove(key); }
		public static void PressKey(KeyCode key) { Input.s_down.Add(key); Input.s_up.Add(key); }
		public static void MouseButtonDown(int button) => KeyDown(KeyCode.Mouse0 + button);
		public static void MouseButtonUp(int button) => KeyUp(KeyCode.Mouse0 + button);
		public static void MoveMouse(Vector3 position) => Input.s_mouse = position;
		public static void AddTouch(Vector2 position) => Input.s_touches.Add(new Touch { m_Position = position });
		// Finishes the open TouchScreenKeyboard with this text (done = true).
		public static void FinishKeyboard(string text) => TouchScreenKeyboard.Finish(text);

		// Destroys every object (with OnDisable/OnDestroy) and clears time, coroutines, invokes, pending level,
		// prefab templates, PlayerPrefs in memory, input, log handler and records. Host configuration stays.
		public static void Reset()
		{
			foreach (var root in LiveObjects().Where(g => g.transform._parent == null)) DestroyNow(root);
			s_objects.Clear();
			s_destroyQueue.Clear();
			s_built.Clear();
			s_buildDepth = s_templateDepth = 0;
			s_pendingLevel = null;
			s_prefabs.Clear();
			while (s_posted.TryDequeue(out _)) { }
			Time.ResetAll();
			Input.ResetAll();
			PlayerPrefs.Clear();
			TouchScreenKeyboard.ResetAll();
			Social.ResetAll();
			Application.s_loadedLevelName = "";
			Application.s_loadedLevel = -1;
			Application.s_logCallback = null;
			Camera.s_main = null;
			QuitRequested = false;
			LoggedExceptions.Clear();
			OpenedUrls.Clear();
			SocialReports.Clear();
		}

		// ---- registry and lifecycle (internal) ----
		internal static List<GameObject> LiveObjects() => s_objects.Where(g => !g._destroyed).ToList();

		internal static void Register(GameObject go)
		{
			if (s_templateDepth > 0) { go._template = true; return; }
			if (s_buildDepth > 0) { go._pending = true; s_built.Add(go); }
			s_objects.Add(go);
		}

		internal static GameObject BuildTemplate(string path)
		{
			if (PrefabFactory == null) return null;
			s_templateDepth++;
			try { return PrefabFactory(path); }
			finally { s_templateDepth--; }
		}

		static IEnumerable<MonoBehaviour> Behaviours(bool includeInactive) =>
			LiveObjects().Where(g => !g._pending && (includeInactive || g.activeInHierarchy)).SelectMany(g => g._components.ToList()).OfType<MonoBehaviour>();
		static List<MonoBehaviour> Ordered() => Order(Behaviours(false)).ToList();
		static IEnumerable<MonoBehaviour> Order(IEnumerable<MonoBehaviour> list) => ExecutionOrder.Count == 0 ? list : list.OrderBy(b => OrderOf(b.GetType()));
		static int OrderOf(Type t)
		{
			for (; t != null; t = t.BaseType) if (ExecutionOrder.TryGetValue(t, out int o)) return o;
			return 0;
		}

		// Brings a behaviour's lifecycle in line with its state: Awake once when its object is active,
		// OnEnable/OnDisable when active-and-enabled changes; coroutines stop when the object is inactive.
		internal static void Refresh(MonoBehaviour b)
		{
			var go = b._go;
			if (b._destroyed || go == null || go._template || go._pending || go._destroyed || go._dying) return;
			bool act = go.activeInHierarchy;
			if (act && !b._awoken)
			{
				b._awoken = true;
				Call(b, "Awake");
				if (b._destroyed || go._destroyed || go._dying) return;
				act = go.activeInHierarchy;
			}
			bool want = act && b._enabled;
			if (want && !b._onEnabled) { b._onEnabled = true; Call(b, "OnEnable"); }
			else if (!want && b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
			if (!go.activeInHierarchy && b._coroutines.Count > 0) b.StopAllCoroutines();
		}
		internal static void RefreshTree(GameObject go)
		{
			if (go._template || go._pending) return;
			foreach (var t in go.transform.Subtree().ToList())
				foreach (var c in t._go._components.ToList())
					if (c is MonoBehaviour mb) Refresh(mb);
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!s_destroyQueue.Any(d => ReferenceEquals(d.Obj, obj))) s_destroyQueue.Add((obj, Time.time + t));
		}
		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			switch (obj)
			{
				case GameObject go:
					if (go._dying) return;
					var all = go.transform.Subtree().Select(t => t._go).ToList();
					foreach (var g in all) g._dying = true;
					foreach (var b in all.SelectMany(g => g._components).OfType<MonoBehaviour>().ToList())
						if (b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable"); }
					foreach (var b in all.SelectMany(g => g._components).OfType<MonoBehaviour>().ToList())
					{
						b.StopAllCoroutines();
						b._invokes.Clear();
						if (b._awoken) Call(b, "OnDestroy");
					}
					go.transform._parent?._children.Remove(go.transform);
					go.transform._parent = null;
					foreach (var g in all)
					{
						g._destroyed = true;
						foreach (var c in g._components) c._destroyed = true;
					}
					s_objects.RemoveAll(g => g._destroyed);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component of a GameObject is not allowed.");
					break;
				case Component c:
					if (c is MonoBehaviour mb)
					{
						if (mb._onEnabled) { mb._onEnabled = false; Call(mb, "OnDisable"); }
						mb.StopAllCoroutines();
						mb._invokes.Clear();
						if (mb._awoken) Call(mb, "OnDestroy");
					}
					c._destroyed = true;
					c._go?._components.Remove(c);
					break;
				default:
					obj._destroyed = true;
					break;
			}
		}

		// ---- Instantiate: clone of the hierarchy; fields copied as Unity serializes them, references into the
		// cloned hierarchy remapped to the clones; Awake/OnEnable of the clone run when the copy is complete. ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?._go;
			if (srcGo == null) return original.CloneAsset();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component Src, Component Dst)>();
			GameObject root = null;
			Build(() =>
			{
				root = CloneTree(srcGo, null, map, pairs);
				root.name = srcGo.name + "(Clone)";
				if (position.HasValue) root.transform.localPosition = position.Value;
				if (rotation.HasValue) root.transform.localRotation = rotation.Value;
				foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
			});
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			g._activeSelf = src._activeSelf;
			map[src] = g;
			map[src.transform] = g.transform;
			var t = g.transform;
			if (parent != null) { t._parent = parent; parent._children.Add(t); }
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (var c in src._components.ToList())
			{
				if (c is Transform || c._destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc._go = g;
				g._components.Add(nc);
				map[c] = nc;
				pairs.Add((c, nc));
			}
			foreach (var child in src.transform._children.ToList()) CloneTree(child._go, t, map, pairs);
			return g;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
		{
			for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && !(IsSerializedField(f) && IsSerializableType(f.FieldType))) continue;
					f.SetValue(dst, engine ? Remap(f.GetValue(src), map) : CopyValue(f.GetValue(src), map, depth));
				}
			}
			if (src is Behaviour sb) ((Behaviour)dst)._enabled = sb._enabled;
		}
		static bool IsSerializedField(FieldInfo f) => ((int)f.Attributes & 0x80) == 0 /* not [NonSerialized] */ && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}
		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			return v;
		}
		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string) return v;
			if (v is Object) return Remap(v, map);
			var t = v.GetType();
			if (t.IsValueType) return v;
			if (depth >= 7) return v;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (v is IList list && t.IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in list) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			var copy = RuntimeHelpers.GetUninitializedObject(t);
			for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, IsSerializedField(f) && IsSerializableType(f.FieldType) ? CopyValue(f.GetValue(v), map, depth + 1) : f.GetValue(v));
			return copy;
		}

		// ---- coroutines and invokes ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner._go == null || owner._destroyed || !owner._go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = owner };
			co._stack.Push(routine);
			owner._coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co._startedFrame = Time.frameCount;
			while (!co._done)
			{
				var top = co._stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { LogException(e); co.Stop(); return; }
				if (co._done) return;
				if (!moved)
				{
					co._stack.Pop();
					if (co._stack.Count == 0) { co.Stop(); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { co._stack.Push(nested); continue; }
				// Any other yield value, WaitForFixedUpdate included, resumes in the next frame's
				// normal pass like null. Unity resumes WaitForFixedUpdate after the next fixed
				// update.
				co._wait = y is Coroutine || y is WWW || y is AsyncOperation || y is WaitForEndOfFrame ? y : null;
				co._resumeAt = y is WaitForSeconds w ? Time.time + w._seconds : -1f;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			var all = LiveObjects().SelectMany(g => g._components.ToList()).OfType<MonoBehaviour>().SelectMany(b => b._coroutines.ToList()).ToList();
			bool progress = true;
			for (int pass = 0; progress && pass < 20; pass++)
			{
				progress = false;
				foreach (var co in all)
				{
					if (co._done || (!endOfFrame && co._startedFrame == Time.frameCount)) continue;
					bool ready = co._wait switch
					{
						WaitForEndOfFrame _ => endOfFrame,
						Coroutine c => c._done,
						WWW www => www.isDone,
						AsyncOperation op => op.isDone,
						_ => !endOfFrame && (co._resumeAt < 0 || Time.time >= co._resumeAt),
					};
					if (!ready) continue;
					Advance(co);
					progress = true;
				}
				if (endOfFrame) break;
			}
		}

		public sealed class InvokeEntry
		{
			internal readonly string Method;
			internal readonly float At;
			internal InvokeEntry(string method, float at) { Method = method; At = at; }
		}

		static void RunInvokes()
		{
			foreach (var b in LiveObjects().SelectMany(g => g._components.ToList()).OfType<MonoBehaviour>().Where(b => b._invokes.Count > 0).ToList())
				foreach (var inv in b._invokes.ToList())
				{
					if (b._destroyed || !b._invokes.Contains(inv) || Time.time < inv.At) continue;
					b._invokes.Remove(inv);
					var m = FindMethod(b.GetType(), inv.Method, null, true);
					if (m == null) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + inv.Method + " couldn't be called.");
					else CallMethod(b, m, null);
				}
		}

		// ---- calls by method name ----
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<(Type, string), MethodInfo> s_noArg = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo[] Methods(Type type, string name)
		{
			if (s_methods.TryGetValue((type, name), out var ms)) return ms;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
			return s_methods[(type, name)] = list.ToArray();
		}
		// Without a value the method without parameter is preferred, with one the method whose parameter takes it
		// (a number is converted to the parameter's number type, see Fits); else the other kind.
		internal static MethodInfo FindMethod(Type type, string name, object value, bool noArgOnly = false)
		{
			if (!s_noArg.TryGetValue((type, name), out var none))
				s_noArg[(type, name)] = none = Methods(type, name).FirstOrDefault(m => m.GetParameters().Length == 0);
			if (noArgOnly || (value == null && none != null)) return none;
			var ms = Methods(type, name);
			return ms.FirstOrDefault(m => m.GetParameters().Length == 1 && Fits(m.GetParameters()[0].ParameterType, value)) ?? none;
		}
		// Numbers are converted between number types (iTween hands floats to methods declared with int).
		static bool IsNumber(Type t) => t.IsPrimitive && t != typeof(bool) && t != typeof(char) && t != typeof(IntPtr) && t != typeof(UIntPtr);
		static bool Fits(Type p, object value) =>
			value == null ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null : p.IsInstanceOfType(value) || (IsNumber(p) && IsNumber(value.GetType()));
		static object[] Args(MethodInfo m, object value)
		{
			if (m.GetParameters().Length == 0) return null;
			var p = m.GetParameters()[0].ParameterType;
			return new[] { value != null && !p.IsInstanceOfType(value) ? Convert.ChangeType(value, p, System.Globalization.CultureInfo.InvariantCulture) : value };
		}

		internal static object Call(MonoBehaviour b, string name)
		{
			var m = FindMethod(b.GetType(), name, null, true);
			return m == null ? null : CallMethod(b, m, null);
		}
		static void CallWith(MonoBehaviour b, string name, object arg)
		{
			var m = Methods(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
			if (m != null) CallMethod(b, m, new[] { arg });
		}
		internal static object Invoke(object target, MethodInfo m, object value) => CallMethod(target, m, Args(m, value));
		static object CallMethod(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return null; }
		}

		// SendMessage to the scripts of one object; false when none has the method.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!Object.Alive(go) || !go.activeInHierarchy) return false;
			bool found = false;
			foreach (var c in go._components.ToList())
			{
				if (c._destroyed || !(c is MonoBehaviour mb)) continue;
				var ms = Methods(c.GetType(), name);
				if (ms.Length == 0) continue;
				found = true;
				var m = FindMethod(c.GetType(), name, value);
				if (m == null) { Debug.LogError("SendMessage " + name + ": " + c.GetType().Name + "." + name + " does not take a parameter of type " + (value?.GetType().Name ?? "null")); continue; }
				CallMethod(mb, m, Args(m, value));
			}
			return found;
		}

		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (s_types.TryGetValue(name, out var t)) return t;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
				if (t != null) break;
			}
			return s_types[name] = t;
		}

		static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { LogException(e); }
		}
		static void LogException(Exception e) => Debug.LogException(e);

		internal static void Log(string message, string stackTrace, LogType type, Exception e)
		{
			if (e != null) LoggedExceptions.Add(e);
			if (LogToConsole)
			{
				if (type == LogType.Log) Console.WriteLine(message);
				else Console.WriteLine(type + ": " + message + (e != null ? Environment.NewLine + e.StackTrace : ""));
			}
			LogWritten?.Invoke(message, stackTrace, type);
			var cb = Application.s_logCallback;
			if (cb != null) { try { cb(message, stackTrace, type); } catch (Exception ex) { Console.WriteLine("Log callback failed: " + ex.Message); } }
		}
	}
}
