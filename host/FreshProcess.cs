// Each boot starts from the static state a new process has (tests boot the game many times in one process).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Host
{
	static class FreshProcess
	{
		// Static fields of the game's types (and its stand-ins') with their values before the first boot.
		static List<(FieldInfo Field, object Value, bool EmptyCollection)> snapshot;

		public static void Restore()
		{
			if (snapshot == null)
			{
				snapshot = new List<(FieldInfo, object, bool)>();
				foreach (Type t in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsLiteral)
						{
							continue;
						}
						object value = f.GetValue(null);
						snapshot.Add((f, value, value is ICollection c && c.Count == 0 && !(value is Array)));
					}
				}
				return;
			}
			foreach ((FieldInfo f, object value, bool emptyCollection) in snapshot)
			{
				object current = f.GetValue(null);
				if (emptyCollection && current != null)
				{
					// A collection that started empty starts empty again.
					current.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(current, null);
				}
				if (!f.IsInitOnly && !ReferenceEquals(current, value))
				{
					f.SetValue(null, value);
				}
			}
		}
	}
}
