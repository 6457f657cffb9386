// Part of the Unity engine stand-in: Input (keys, mouse, touches the host sets for one frame), KeyCode, Event, TouchScreenKeyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

	public struct Touch
	{
		internal Vector2 m_Position;
		public Vector2 position => m_Position;
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>(), s_held = new HashSet<KeyCode>();
		internal static readonly List<Touch> s_touches = new List<Touch>();
		internal static Vector3 s_mouse;

		public static bool GetKey(KeyCode key) => s_held.Contains(key) || s_down.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static Vector3 mousePosition => s_mouse;
		public static Touch[] touches => s_touches.ToArray();

		internal static void EndFrame() { s_down.Clear(); s_up.Clear(); s_touches.Clear(); }
		internal static void ResetAll() { EndFrame(); s_held.Clear(); s_mouse = Vector3.zero; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

	// OnGUI gets one key-down event for each key pressed in a frame (StandInEngine); otherwise Event.current is
	// an empty layout event.
	public class Event
	{
		public EventType type { get; set; } = EventType.Layout;
		public KeyCode keyCode { get; set; }
		public bool shift { get; set; }
		public bool control { get; set; }
		public bool alt { get; set; }
		public bool command { get; set; }
		public static Event current { get; set; } = new Event();
		// The key, after the modifier signs: & alt, ^ control, % command, # shift.
		public static Event KeyboardEvent(string key)
		{
			var e = new Event { type = EventType.KeyDown };
			int i = 0;
			for (; i < key.Length && "&^%#".IndexOf(key[i]) >= 0; i++)
			{
				e.alt |= key[i] == '&';
				e.control |= key[i] == '^';
				e.command |= key[i] == '%';
				e.shift |= key[i] == '#';
			}
			// The rest is matched only against KeyCode names in any case, so "a" gives A, but
			// Unity's short names such as "up" give None here instead of UpArrow.
			e.keyCode = Enum.TryParse(key.Substring(i), true, out KeyCode k) ? k : KeyCode.None;
			return e;
		}
		// Key events are equal when their key and modifiers are.
		public override bool Equals(object obj) => obj is Event e && e.type == type && e.keyCode == keyCode
			&& e.shift == shift && e.control == control && e.alt == alt && e.command == command;
		public override int GetHashCode() => (int)type * 397 ^ (int)keyCode;
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	// The on-screen keyboard: open until the host calls StandInEngine.FinishKeyboard(text).
	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard s_open;
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; private set; }
		public static bool visible => s_open != null && s_open.active;

		/// <summary>
		/// Only the text is kept and nothing is shown; the keyboard type, autocorrection, multiline
		/// and secure arguments are ignored, unlike Unity's native on-screen keyboard.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) =>
			s_open = new TouchScreenKeyboard { text = text ?? "", active = true };

		internal static void Finish(string text)
		{
			if (s_open == null) return;
			s_open.text = text;
			s_open.done = true;
			s_open.active = false;
		}
		internal static void ResetAll() => s_open = null;
	}
}
