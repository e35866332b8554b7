// Stand-in for the Unity engine: Input, whose state the host sets; Down and Up last the first frame after a change.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly HashSet<string> buttons = new HashSet<string>();
		static readonly HashSet<string> buttonsDown = new HashSet<string>();
		static readonly HashSet<string> buttonsUp = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 acceleration { get; private set; }

		public static void SetKey(KeyCode key, bool held)
		{
			if (held ? keys.Add(key) : keys.Remove(key))
				(held ? keysDown : keysUp).Add(key);
		}

		public static void SetButton(string name, bool held)
		{
			if (held ? buttons.Add(name) : buttons.Remove(name))
				(held ? buttonsDown : buttonsUp).Add(name);
		}

		public static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		public static void SetTouches(params Touch[] touches)
		{
			touchList = touches;
		}

		public static void SetAcceleration(Vector3 a)
		{
			acceleration = a;
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			keysUp.Clear();
			buttonsDown.Clear();
			buttonsUp.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			keys.Clear();
			buttons.Clear();
			axes.Clear();
			touchList = new Touch[0];
			acceleration = Vector3.zero;
			multiTouchEnabled = true;
		}

		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool anyKey
		{
			get { return keys.Count > 0; }
		}

		public static float GetAxis(string axisName)
		{
			// An axis that was never set gives 0 here; Unity throws an ArgumentException for an
			// axis not set up in the Input Manager.
			return axes.TryGetValue(axisName, out float v) ? v : 0f;
		}

		public static bool GetButton(string buttonName)
		{
			// The same holds for buttons: an unknown name is simply not held here, where Unity
			// throws.
			return buttons.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return buttonsDown.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return buttonsUp.Contains(buttonName);
		}

		public static int touchCount
		{
			get { return touchList.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}
	}
}
