// Part of the Unity engine stand-in: GameObject with its components, activation, lookups and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _dontDestroy;
		internal bool _template;   // prefab template: outside the live registry, no lifecycle calls
		internal bool _dying;      // being destroyed (OnDisable/OnDestroy running)
		internal bool _pending;    // built inside StandInEngine.Build: lifecycle waits for the build's end
		readonly Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = new Transform { _go = this };
			_components.Add(_transform);
			StandInEngine.Register(this);
			if (components != null)
				foreach (var t in components) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => _transform;
		/// <summary>
		/// Any string can be set as the tag here, unlike Unity, which rejects a tag that is not
		/// defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here, unlike Unity, which refuses layers outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent._go.activeInHierarchy);
		public void SetActive(bool value)
		{
			// A destroyed object silently ignores the call here, whereas Unity throws
			// MissingReferenceException for a destroyed GameObject.
			if (_activeSelf == value || _destroyed) return;
			_activeSelf = value;
			StandInEngine.RefreshTree(this);
		}
		// Legacy shortcuts (Unity 4).
		public Renderer renderer => GetComponent<Renderer>();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string className)
		{
			var t = StandInEngine.FindType(className);
			if (t == null || !typeof(Component).IsAssignableFrom(t))
			{
				Debug.LogError("AddComponent: script class '" + className + "' not found");
				return null;
			}
			return AddComponent(t);
		}
		public Component AddComponent(Type t)
		{
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(t, true);
			c._go = this;
			_components.Add(c);
			if (c is MonoBehaviour mb) StandInEngine.Refresh(mb);
			return c;
		}

		IEnumerable<Component> Live() => _components.Where(c => !c._destroyed);

		public T GetComponent<T>() { foreach (var c in Live()) if (c is T t) return t; return default; }
		public Component GetComponent(Type type) => Live().FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => Live().OfType<T>().ToArray();

		IEnumerable<GameObject> Below(bool includeInactive) =>
			_transform.Subtree().Select(t => t._go).Where(g => includeInactive || g.activeInHierarchy);
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Below(includeInactive).SelectMany(g => g.Live()).OfType<T>().ToArray();

		// Messages by method name to every script on the object (any access level, 0 or 1 argument).
		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!StandInEngine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Find by name (or by path "a/b/c" from a root); active objects only.
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var path = name.TrimStart('/');
				int i = path.IndexOf('/');
				foreach (var root in StandInEngine.LiveObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == path.Substring(0, i)))
				{
					var t = root.transform.Find(path.Substring(i + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return StandInEngine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
	}
}
