// Stand-in for iTween: each call adds an iTween component to the target that waits "delay", then
// runs "time" seconds over Time.deltaTime (the real-time clock where "ignoretimescale" is true),
// eases, applies the value to the transform ("islocal" picks local or world space) and sends
// "onstart", "onupdate" (ValueTo: with the current value) and "oncomplete" (with
// "oncompleteparams") by SendMessage to "on...target", by default the tweened object. As in iTween,
// keys are read lower-cased and int/double values become float. A new running tween of the same
// kind on an object replaces the older one, except ValueTo.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only a subset of iTween's ease types, in another order, so the enum's numeric values differ
	/// from those of iTween's EaseType.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeInOutQuad,
		easeInSine,
		easeOutSine,
		easeInExpo,
		easeOutExpo,
		easeInCirc,
		easeOutQuart,
		easeInOutQuart,
		easeInBack,
		easeOutBack,
		easeInOutBack
	}

	string type;
	string method;
	Hashtable args;
	string tweenName;
	float delayLeft;
	float duration;
	EaseType easeType;
	bool realTime;
	bool isLocal;
	bool running;
	bool finished;
	float elapsed;
	float lastRealTime;
	object from;
	object to;
	object current;
	Vector3[] path;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash: odd number of arguments");
			return null;
		}
		for (int i = 0; i < args.Length; i += 2)
		{
			table.Add(args[i], args[i + 1]);
		}
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scale", "from"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch", "scale"); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		PunchScale(target, Hash("amount", amount, "time", time));
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), "shake", "position");
	}

	/// <summary>Places the object at a fraction (0..1) along the curve through the nodes.</summary>
	public static void PutOnPath(GameObject target, Vector3[] path, float percent)
	{
		target.transform.position = PointOnPath(path, percent);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.Halt();
		}
	}

	public static void Stop(GameObject target, bool includeChildren)
	{
		Stop(target);
		if (includeChildren)
		{
			foreach (Transform child in target.transform)
			{
				Stop(child.gameObject, true);
			}
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween.tweenName == name)
			{
				tween.Halt();
			}
		}
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			object value = entry.Value;
			if (value is int)
			{
				value = (float)(int)value;
			}
			else if (value is double)
			{
				value = (float)(double)value;
			}
			clean[entry.Key.ToString().ToLowerInvariant()] = value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.Setup(type, method, clean);
	}

	void Setup(string tweenType, string tweenMethod, Hashtable cleanArgs)
	{
		type = tweenType;
		method = tweenMethod;
		args = cleanArgs;
		tweenName = args["name"] as string;
		delayLeft = args.Contains("delay") ? (float)args["delay"] : 0f;
		duration = args.Contains("time") ? (float)args["time"] : 1f;
		realTime = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		isLocal = args.Contains("islocal") && (bool)args["islocal"];
		easeType = EaseType.easeOutExpo;
		object ease = args["easetype"];
		if (ease is EaseType)
		{
			easeType = (EaseType)ease;
		}
		else if (ease is string && !Enum.TryParse((string)ease, out easeType))
		{
			easeType = EaseType.easeOutExpo;
		}
		lastRealTime = Time.realtimeSinceStartup;
	}

	void Halt()
	{
		finished = true;
		Destroy(this);
	}

	protected void Update()
	{
		if (finished)
		{
			return;
		}
		if (args == null)
		{
			Halt();	// a copy made by Instantiate: its tween stays with the original
			return;
		}
		float dt = Time.deltaTime;
		if (realTime)
		{
			dt = Time.realtimeSinceStartup - lastRealTime;
			lastRealTime = Time.realtimeSinceStartup;
		}
		if (!running)
		{
			delayLeft -= dt;
			if (delayLeft > 0f)
			{
				return;
			}
			dt = -delayLeft;
			Begin();
			if (finished)
			{
				return;
			}
		}
		elapsed += dt;
		float percent = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		Apply(percent);
		if (type == "value")
		{
			Send("onupdate", current, true);
		}
		else
		{
			Send("onupdate", null, false);
		}
		if (percent >= 1f)
		{
			finished = true;
			Destroy(this);
			Send("oncomplete", null, false);
		}
	}

	void Begin()
	{
		running = true;
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other.running && !other.finished && type != "value" && other.type == type && other.method == method)
			{
				other.Halt();
			}
		}
		Transform t = transform;
		switch (type)
		{
			case "value":
				from = args["from"];
				to = args["to"];
				break;
			case "move":
				Vector3 position = isLocal ? t.localPosition : t.position;
				from = position;
				if (args["path"] is Vector3[])
				{
					Vector3[] nodes = (Vector3[])args["path"];
					bool moveToPath = !args.Contains("movetopath") || (bool)args["movetopath"];
					path = new Vector3[nodes.Length + (moveToPath ? 1 : 0)];
					if (moveToPath)
					{
						path[0] = position;
					}
					nodes.CopyTo(path, moveToPath ? 1 : 0);
				}
				else if (method == "to")
				{
					to = Axes(args["position"] is Vector3 ? (Vector3)args["position"] : position, true);
				}
				else
				{
					to = position + Axes(args["amount"] is Vector3 ? (Vector3)args["amount"] : Vector3.zero, false);
				}
				break;
			case "scale":
				Vector3 target = Axes(args["scale"] is Vector3 ? (Vector3)args["scale"] : t.localScale, true);
				from = method == "from" ? target : t.localScale;
				to = method == "from" ? t.localScale : target;
				t.localScale = (Vector3)from;
				break;
			case "rotate":
				Vector3 angles = isLocal ? t.localEulerAngles : t.eulerAngles;
				from = angles;
				if (method == "to")
				{
					to = Axes(args["rotation"] is Vector3 ? (Vector3)args["rotation"] : angles, true);
				}
				else
				{
					// RotateBy amounts are whole turns.
					to = angles + Axes(args["amount"] is Vector3 ? (Vector3)args["amount"] : Vector3.zero, false) * 360f;
				}
				break;
			case "punch":
				from = t.localScale;
				to = args["amount"] is Vector3 ? (Vector3)args["amount"] : Vector3.zero;
				break;
			case "shake":
				from = isLocal ? t.localPosition : t.position;
				to = args["amount"] is Vector3 ? (Vector3)args["amount"] : Vector3.zero;
				break;
		}
		Send("onstart", null, false);
	}

	// "x", "y", "z" replace (absolute) or add to (relative) the given vector.
	Vector3 Axes(Vector3 v, bool absolute)
	{
		return new Vector3(Axis("x", v.x, absolute), Axis("y", v.y, absolute), Axis("z", v.z, absolute));
	}

	float Axis(string key, float value, bool absolute)
	{
		if (!(args[key] is float))
		{
			return value;
		}
		return absolute ? (float)args[key] : value + (float)args[key];
	}

	void Apply(float percent)
	{
		float eased = Ease(easeType, percent);
		Transform t = transform;
		switch (type)
		{
			case "value":
				current = Lerp(from, to, eased);
				break;
			case "move":
				Vector3 position = path != null ? PointOnPath(path, eased) : (Vector3)Lerp(from, to, eased);
				if (isLocal)
				{
					t.localPosition = position;
				}
				else
				{
					t.position = position;
				}
				break;
			case "scale":
				t.localScale = (Vector3)Lerp(from, to, eased);
				break;
			case "rotate":
				Vector3 angles = (Vector3)Lerp(from, to, eased);
				if (isLocal)
				{
					t.localEulerAngles = angles;
				}
				else
				{
					t.eulerAngles = angles;
				}
				break;
			// iTween's punch is an exponentially decaying sine with its own period. This wobble,
			// sin(3πp)·(1 − p), differs from it in shape and overshoot, though both end at the
			// starting scale.
			case "punch":
				// A decaying wobble that ends back at the starting scale.
				t.localScale = (Vector3)from + (Vector3)to * (Mathf.Sin(percent * Mathf.PI * 3f) * (1f - percent));
				break;
			case "shake":
				Vector3 amount = (Vector3)to * (1f - percent);
				Vector3 offset = percent >= 1f ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z));
				if (isLocal)
				{
					t.localPosition = (Vector3)from + offset;
				}
				else
				{
					t.position = (Vector3)from + offset;
				}
				break;
		}
	}

	// a * (1 - p) + b * p, so that p = 1 gives b exactly.
	static object Lerp(object a, object b, float p)
	{
		if (a is float)
		{
			return (float)a * (1f - p) + (float)b * p;
		}
		if (a is Vector2)
		{
			return (Vector2)a * (1f - p) + (Vector2)b * p;
		}
		if (a is Color)
		{
			return (Color)a * (1f - p) + (Color)b * p;
		}
		return (Vector3)a * (1f - p) + (Vector3)b * p;
	}

	void Send(string callback, object value, bool withValue)
	{
		string methodName = args[callback] as string;
		if (string.IsNullOrEmpty(methodName))
		{
			return;
		}
		GameObject receiver = args.Contains(callback + "target") ? args[callback + "target"] as GameObject : gameObject;
		if (receiver == null)
		{
			return;
		}
		if (!withValue && args.Contains(callback + "params"))
		{
			withValue = true;
			value = args[callback + "params"];
		}
		if (withValue)
		{
			receiver.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			receiver.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Catmull-Rom curve through the nodes, evenly split between segments.
	static Vector3 PointOnPath(Vector3[] nodes, float percent)
	{
		if (nodes.Length == 1)
		{
			return nodes[0];
		}
		int segments = nodes.Length - 1;
		float t = Mathf.Clamp01(percent) * segments;
		int i = Mathf.Min((int)t, segments - 1);
		float u = t - i;
		// Clamping the index repeats the first and last node as the outer control points. iTween
		// instead mirrors the neighbouring node (2·p0 − p1) when it builds a path, so near the
		// ends this curve leaves and reaches the nodes in another direction, though it passes
		// through the same nodes.
		Vector3 p0 = nodes[Mathf.Max(i - 1, 0)];
		Vector3 p1 = nodes[i];
		Vector3 p2 = nodes[i + 1];
		Vector3 p3 = nodes[Mathf.Min(i + 2, segments)];
		return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}

	static float Ease(EaseType ease, float t)
	{
		const float s = 1.70158f;
		switch (ease)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8f * Mathf.Pow(t, 4f) : 1f - 8f * Mathf.Pow(1f - t, 4f);
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: return 1f + (s + 1f) * Mathf.Pow(t - 1f, 3f) + s * Mathf.Pow(t - 1f, 2f);
			case EaseType.easeInOutBack:
				const float s2 = s * 1.525f;
				return t < 0.5f
					? 2f * t * t * ((s2 + 1f) * 2f * t - s2)
					: 0.5f * ((2f * t - 2f) * (2f * t - 2f) * ((s2 + 1f) * (2f * t - 2f) + s2) + 2f);
			default: return t;
		}
	}
}
