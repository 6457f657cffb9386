// Part of the Unity engine stand-in: attributes, WWW (no network: file:// URLs are read), Android Java bridge.
using System;
using System.Text;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	// No network here: file:// URLs are read at once, every other URL completes with an error.
	public sealed class WWW
	{
		readonly byte[] _bytes = new byte[0];
		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) _bytes = System.IO.File.ReadAllBytes(new Uri(url).LocalPath);
				else error = "Couldn't resolve host name";
			}
			catch (Exception e) { error = e.Message; }
		}
		public string url { get; }
		public bool isDone => true;
		public string error { get; }
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(_bytes); return t; } }
		public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(_bytes);
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace('+', ' '));
	}

	// There is no Java VM: every call fails as it would without the Android runtime.
	public class AndroidJavaObject
	{
		protected AndroidJavaObject() { }
		public T Call<T>(string methodName, params object[] args) => throw new Exception("AndroidJavaObject: no Java runtime");
		public T CallStatic<T>(string methodName, params object[] args) => throw new Exception("AndroidJavaObject: no Java runtime");
		public T GetStatic<T>(string fieldName) => throw new Exception("AndroidJavaObject: no Java runtime");
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) => throw new Exception("AndroidJavaClass: no Java runtime (" + className + ")");
	}
}
