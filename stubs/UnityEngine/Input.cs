// Stand-in for the Unity engine's Input and Screen: axes, keys and touches are what the start program (player/) sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, K = 107, L = 108 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
	}

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();
		static readonly HashSet<string> queuedKeys = new HashSet<string> (), keysDown = new HashSet<string> ();
		public static readonly List<Touch> touches = new List<Touch> ();
		public static Vector3 acceleration;

		public static void SetAxis (string name, float value) { axes [name] = value; }
		public static void PressKey (string key) { queuedKeys.Add (key.ToLowerInvariant ()); }

		internal static void Reset ()
		{
			axes.Clear ();
			queuedKeys.Clear ();
			keysDown.Clear ();
			touches.Clear ();
			acceleration = Vector3.zero;
		}
		internal static void BeginFrame ()
		{
			keysDown.Clear ();
			keysDown.UnionWith (queuedKeys);
			queuedKeys.Clear ();
		}
		internal static void EndFrame () { }

		// An axis that was never set is not set up, and Unity throws for it.
		public static float GetAxis (string name)
		{
			float v;
			if (!axes.TryGetValue (name, out v))
				throw new ArgumentException ("Input Axis " + name + " is not setup.");
			return v;
		}
		public static bool GetKeyDown (string key) { return keysDown.Contains (key.ToLowerInvariant ()); }
		public static bool GetKeyDown (KeyCode key) { return GetKeyDown (key.ToString ()); }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch (int i) { return touches [i]; }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static float dpi = 160;
	}
}
