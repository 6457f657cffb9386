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
		const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static List<(FieldInfo Field, object Value)> snapshot;
		// A data table's text as read from the store: a new process reads it again.
		static readonly FieldInfo DataCache = typeof(JSONFileDataManager).GetField("_dataCache", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>The static fields' values (and the contents of read-only lists and sets), to put back with Put.</summary>
		public static List<(FieldInfo Field, object Value)> Take()
		{
			List<(FieldInfo, object)> taken = new List<(FieldInfo, object)>();
			foreach (Type t in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			{
				foreach (FieldInfo f in t.GetFields(Statics).Where(f => !f.IsLiteral))
				{
					object value = f.GetValue(null);
					taken.Add((f, f.IsInitOnly && IsRecords(value) ? ((IEnumerable)value).Cast<object>().ToList() : value));
					if (value is JSONFileDataManager data)
					{
						taken.Add((DataCache, (data, DataCache.GetValue(data))));
					}
				}
			}
			return taken;
		}

		public static void Put(List<(FieldInfo Field, object Value)> taken)
		{
			foreach ((FieldInfo f, object value) in taken)
			{
				if (f == DataCache)
				{
					(JSONFileDataManager data, object text) = ((JSONFileDataManager, object))value;
					DataCache.SetValue(data, text);
				}
				else if (!f.IsInitOnly)
				{
					f.SetValue(null, value);
				}
				else if (IsRecords(f.GetValue(null)))
				{
					object records = f.GetValue(null);
					records.GetType().GetMethod("Clear").Invoke(records, null);
					foreach (object item in (List<object>)value)
					{
						records.GetType().GetMethod("Add").Invoke(records, new[] { item });
					}
				}
			}
		}

		static bool IsRecords(object value)
		{
			return value != null && value.GetType().IsGenericType && (value.GetType().GetGenericTypeDefinition() == typeof(List<>) || value.GetType().GetGenericTypeDefinition() == typeof(HashSet<>));
		}

		/// <summary>The game's and its stand-ins' static fields as the process had them at its first boot (a new
		/// process's values cannot be had again: a type's initializer runs once), with the record lists and sets
		/// emptied and the flags the game keeps for its first scene cleared.</summary>
		public static void Restore()
		{
			if (snapshot == null)
			{
				snapshot = Take();
			}
			Put(snapshot);
			foreach ((FieldInfo f, object value) in snapshot)
			{
				if (f == DataCache)
				{
					DataCache.SetValue((((JSONFileDataManager, object))value).Item1, null);
					continue;
				}
				object records = f.GetValue(null);
				if (f.IsInitOnly && IsRecords(records))
				{
					records.GetType().GetMethod("Clear").Invoke(records, null);
				}
			}
			typeof(DontDestroyOnLoad).GetField("isExist", Statics).SetValue(null, false);
			typeof(SceneChangeManager).GetField("transitionStarted", Statics).SetValue(null, false);
		}
	}
}
