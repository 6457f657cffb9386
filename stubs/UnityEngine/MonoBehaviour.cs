// Part of the Unity engine stand-in: MonoBehaviour with coroutines and Invoke; yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _onEnabled, _started;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal readonly List<StandInEngine.InvokeEntry> _invokes = new List<StandInEngine.InvokeEntry>();

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) => StandInEngine.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = StandInEngine.FindMethod(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = StandInEngine.Invoke(this, m, value) as IEnumerator;
			return routine == null ? null : StandInEngine.StartCoroutine(this, routine);
		}
		public void StopAllCoroutines() { foreach (var c in _coroutines.ToArray()) c.Stop(); }

		// Invoke by method name after time seconds of scaled time.
		public void Invoke(string methodName, float time) => _invokes.Add(new StandInEngine.InvokeEntry(methodName, Time.time + time));
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A running coroutine: a stack of iterators (nested IEnumerators) and what the top one waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _wait;          // null = next frame; otherwise a Coroutine, WWW, AsyncOperation, WaitForEndOfFrame
		internal float _resumeAt = -1f; // WaitForSeconds: scaled time to resume at
		internal int _startedFrame;
		internal bool _done;

		internal void Stop()
		{
			_done = true;
			_owner?._coroutines.Remove(this);
		}
	}
}
