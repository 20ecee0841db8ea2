// Stand-in of the Unity engine (see README.md): input read from the state that the host sets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only these keys exist here, and their numeric values are not Unity's, where Escape is 27 and
	/// A is 97.
	/// </summary>
	public enum KeyCode
	{
		Escape,
		A, N, P, R,
		UpArrow, DownArrow,
		F1, F2, F3, F4, F5,
		LeftShift
	}

	public enum TouchPhase { Began, Moved }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> buttonsSet = new HashSet<string>();
		static readonly HashSet<KeyCode> keysSet = new HashSet<KeyCode>();
		static HashSet<string> buttonsNow = new HashSet<string>(), buttonsBefore = new HashSet<string>();
		static HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		static Touch[] touchesSet = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get { return (Touch[])touchesSet.Clone(); } }
		public static int touchCount { get { return touchesSet.Length; } }
		public static Touch GetTouch(int index) { return touchesSet[index]; }

		// Host calls: the state that the next frames read.
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetButton(string name, bool down) { if (down) buttonsSet.Add(name); else buttonsSet.Remove(name); }
		public static void SetKey(KeyCode key, bool down) { if (down) keysSet.Add(key); else keysSet.Remove(key); }
		public static void SetMouse(Vector3 position) { mousePosition = position; }
		public static void SetTouches(params Touch[] touches) { touchesSet = touches ?? new Touch[0]; }

		internal static void BeginFrame()
		{
			buttonsBefore = buttonsNow;
			buttonsNow = new HashSet<string>(buttonsSet.Concat(axes.Where(a => a.Value != 0f).Select(a => a.Key)));
			keysBefore = keysNow;
			keysNow = new HashSet<KeyCode>(keysSet);
		}

		internal static void ResetState()
		{
			axes.Clear();
			buttonsSet.Clear();
			keysSet.Clear();
			buttonsNow = new HashSet<string>();
			buttonsBefore = new HashSet<string>();
			keysNow = new HashSet<KeyCode>();
			keysBefore = new HashSet<KeyCode>();
			touchesSet = new Touch[0];
			mousePosition = Vector3.zero;
		}

		public static float GetAxisRaw(string name)
		{
			if (axes.TryGetValue(name, out float v)) return v;
			return buttonsSet.Contains(name) ? 1f : 0f;
		}
		/// <summary>
		/// Unity smooths keyboard axes and throws for an axis that is not set up; this stub gives
		/// the set value clamped to [-1, 1], else 1 or 0 from the button set.
		/// </summary>
		public static float GetAxis(string name)
		{
			if (axes.TryGetValue(name, out float v)) return Mathf.Clamp(v, -1f, 1f);
			return buttonsSet.Contains(name) ? 1f : 0f;
		}
		public static bool GetButton(string name) { return buttonsNow.Contains(name); }
		public static bool GetButtonDown(string name) { return buttonsNow.Contains(name) && !buttonsBefore.Contains(name); }
		public static bool GetButtonUp(string name) { return !buttonsNow.Contains(name) && buttonsBefore.Contains(name); }
		public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
		public static bool anyKeyDown
		{
			get { return keysNow.Any(k => !keysBefore.Contains(k)) || buttonsNow.Any(b => !buttonsBefore.Contains(b)); }
		}
	}
}
