// Part of the Unity engine stand-in: Resources.Load (text assets from files, prefabs from the host's table, blank art) and TextAsset.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text => Encoding.UTF8.GetString(_bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? _bytes.Skip(3).ToArray() : _bytes);
		public byte[] bytes => _bytes;
		public override string ToString() => text;
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Fixed at true, so every operation counts as finished at once, unlike Unity, where it
		/// turns true only when the work completes.
		/// </summary>
		public bool isDone => true;
	}

	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			var type = systemTypeInstance ?? typeof(Object);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				var file = s_textExtensions.Select(e => Path.Combine(StandInEngine.ResourcesFolder, path + e)).FirstOrDefault(File.Exists);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(path) };
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
			{
				if (!StandInEngine.s_prefabs.TryGetValue(path, out var prefab) || !Object.Alive(prefab))
				{
					prefab = StandInEngine.BuildTemplate(path);
					if (prefab != null) StandInEngine.s_prefabs[path] = prefab;
				}
				if (prefab == null) return null;
				return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
			}
			// Missing art is a blank placeholder of the asked type.
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				var o = (Object)Activator.CreateInstance(type, true);
				o.name = Path.GetFileName(path);
				return o;
			}
			return null;
		}
		/// <summary>
		/// Unloads nothing here, unlike Unity, and hands back an operation that is already done.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}
}
