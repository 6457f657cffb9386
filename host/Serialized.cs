// Fills what a scene's or prefab's serialized data would hold, as Unity's loader does before Awake.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Each null public or [SerializeField] field of a Component or GameObject type, declared on a game
	/// type, gets: the scene's own component of that type (the table's objects, the persistent root),
	/// else the live singleton of that type, else the component on an enclosing object, else a new child
	/// object named after the field with that component, filled the same way to a small depth.
	/// Null arrays become empty ones, or take the size the scene holds them at (Inspector.ArraySizes); null lists
	/// become empty ones; arrays and lists with null slots get them filled.
	/// </summary>
	public sealed class Serialized
	{
		const int MaxDepth = 8;
		static readonly Assembly GameAssembly = typeof(GameManager).Assembly;

		readonly List<Component> shared;
		readonly bool prefab;

		// shared: the components a reference of their type resolves to; prefab: a prefab references only itself.
		public Serialized(IEnumerable<Component> shared, bool prefab)
		{
			this.shared = shared.ToList();
			this.prefab = prefab;
		}

		/// <summary>Game code, not the engine's or a third-party stand-in's (2D Toolkit, iTween, web view).</summary>
		public static bool IsGameType(Type t)
		{
			return t.Assembly == GameAssembly && !t.Name.StartsWith("tk2d") && !t.Name.StartsWith("iTween") && t != typeof(WebViewObject);
		}

		public void Fill(GameObject go, int depth = 0)
		{
			foreach (Component c in go.GetComponents<Component>().ToList())
			{
				FillComponent(c, depth);
			}
		}

		void FillComponent(Component c, int depth)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				if (!IsGameType(t))
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || Scenes.Unset.Contains(t.Name + "." + f.Name))
					{
						continue;
					}
					FillField(c, f, depth);
				}
			}
		}

		void FillField(Component owner, FieldInfo f, int depth)
		{
			Type ft = f.FieldType;
			object value = f.GetValue(owner);
			if (IsReference(ft))
			{
				if (IsNull(value))
				{
					object found = Resolve(ft, f.Name, owner, depth);
					if (found != null)
					{
						f.SetValue(owner, found);
					}
				}
			}
			else if (ft.IsArray && ft.GetArrayRank() == 1)
			{
				Type elem = ft.GetElementType();
				if (value == null)
				{
					value = Array.CreateInstance(elem, Inspector.ArraySizes.TryGetValue(f.DeclaringType.Name + "." + f.Name, out int size) ? size : 0);
					f.SetValue(owner, value);
				}
				if (IsReference(elem))
				{
					Array array = (Array)value;
					for (int i = 0; i < array.Length; i++)
					{
						if (IsNull(array.GetValue(i)))
						{
							array.SetValue(Resolve(elem, f.Name + i, owner, depth), i);
						}
					}
				}
			}
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type elem = ft.GetGenericArguments()[0];
				if (value == null)
				{
					f.SetValue(owner, Activator.CreateInstance(ft));
				}
				else if (IsReference(elem))
				{
					IList list = (IList)value;
					for (int i = 0; i < list.Count; i++)
					{
						if (IsNull(list[i]))
						{
							list[i] = Resolve(elem, f.Name + i, owner, depth);
						}
					}
				}
			}
		}

		static bool IsReference(Type t)
		{
			return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
		}

		static bool IsNull(object value)
		{
			return value == null || (value is UnityEngine.Object o && o == null);
		}

		object Resolve(Type type, string name, Component owner, int depth)
		{
			if (type != typeof(GameObject) && type != typeof(Transform))
			{
				Component existing = Existing(type, owner);
				if (existing != null)
				{
					return existing;
				}
			}
			if (name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				// A prefab asset, not a part of the scene: built as the prefab table's templates are.
				return Resources.Load(Scenes.PrefabFieldPath + type.FullName + "/" + owner.GetType().Name + "." + name, type);
			}
			if (depth >= MaxDepth)
			{
				return null;
			}
			GameObject child = NewChild(owner.transform, name, type == typeof(GameObject) || type == typeof(Transform) ? null : Concrete(type));
			Fill(child, depth + 1);
			if (type == typeof(GameObject))
			{
				return child;
			}
			return type == typeof(Transform) ? child.transform : child.GetComponent(type);
		}

		Component Existing(Type type, Component owner)
		{
			Component own = shared.FirstOrDefault(c => c != null && type.IsInstanceOfType(c));
			if (own != null)
			{
				return own;
			}
			if (!IsGameType(type))
			{
				return null;
			}
			if (!prefab)
			{
				// The singleton's own static field (not its Instance getter, which may create one).
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.FieldType == type && f.GetValue(null) is Component instance && instance != null)
					{
						return instance;
					}
				}
			}
			for (Transform t = owner.transform.parent; t != null; t = t.parent)
			{
				Component above = t.gameObject.GetComponent(type);
				if (above != null)
				{
					return above;
				}
			}
			return null;
		}

		/// <summary>A new child object with the component and what its code needs beside it.</summary>
		public static GameObject NewChild(Transform parent, string name, Type component)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent, false);
			if (component == typeof(tk2dUIItem))
			{
				// A button: its picture and its touch item.
				Add(child, typeof(tk2dSlicedSprite));
			}
			if (component != null)
			{
				Add(child, component);
				if (typeof(PopupController).IsAssignableFrom(component))
				{
					// A popup is hidden until shown (PopupController.Show activates it).
					child.SetActive(false);
				}
			}
			else if (name.IndexOf("Button", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				// A button object: a sprite and a tk2d UI item (e.g. ShareButton, kickOffButton).
				Add(child, typeof(tk2dSlicedSprite));
				Add(child, typeof(tk2dUIItem));
			}
			else if (name.IndexOf("Sprite", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				// A sprite object (e.g. MatchTimerController.ProgressSprite, whose renderer's material is set).
				Add(child, typeof(tk2dSprite));
			}
			return child;
		}

		public static Component Add(GameObject go, Type component)
		{
			Component c = go.GetComponent(component);
			if (c == null)
			{
				c = go.AddComponent(component);
				if (Scenes.Companions.TryGetValue(component, out Type[] companions))
				{
					foreach (Type companion in companions)
					{
						Add(go, companion);
					}
				}
				if (ClipEvents.Table.ContainsKey(component.Name))
				{
					Add(go, typeof(ClipEvents));
				}
				Inspector.Set(c);
			}
			return c;
		}

		static Type Concrete(Type type)
		{
			if (type == typeof(tk2dBaseSprite))
			{
				return typeof(tk2dSprite);
			}
			if (!type.IsAbstract)
			{
				return type;
			}
			if (type == typeof(Renderer))
			{
				return typeof(MeshRenderer);
			}
			if (type == typeof(Collider))
			{
				return typeof(BoxCollider);
			}
			return type.Assembly.GetTypes().First(t => type.IsAssignableFrom(t) && !t.IsAbstract);
		}
	}
}
