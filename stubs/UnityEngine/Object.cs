// Part of the Unity engine stand-in: UnityEngine.Object with Unity's fake null, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

	public class Object
	{
		static int s_nextId;
		internal int _id = ++s_nextId;
		internal bool _destroyed;
		string _name;

		public virtual string name { get => _name ?? ""; set => _name = value; }

		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
		public override int GetHashCode() => _id;

		internal static bool Alive(Object o) => (object)o != null && !o._destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);

		// Destroy: at the end of the frame (or after t seconds of scaled time).
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			StandInEngine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) => StandInEngine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go._dontDestroy = true;   // effective on root objects
		}

		public static Object Instantiate(Object original) => StandInEngine.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => StandInEngine.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)StandInEngine.Clone(original, null, null);

		// Only objects on active GameObjects are found, as in Unity.
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in StandInEngine.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go._components)
					if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		// Shallow copy for plain assets (materials, textures, ...); GameObjects and components go through StandInEngine.Clone.
		internal virtual Object CloneAsset()
		{
			var o = (Object)MemberwiseClone();
			o._id = ++s_nextId;
			o._destroyed = false;
			o._name = name + "(Clone)";
			return o;
		}
	}
}
