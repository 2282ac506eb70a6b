// Stand-in for the Unity engine's player loop, Time, Debug and Application.
// PlayerLoop is the hook the start program (player/) and the tests drive: one call to Frame() is one rendered frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Object> toDestroy = new List<Object> ();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();
		static readonly Dictionary<int, Action> levels = new Dictionary<int, Action> ();
		static int pendingLevel = -1;
		static int frame;
		static float fixedAccumulator;
		public static bool quitRequested;

		// The time one frame advances, unscaled; with realTime a frame also takes that long on the clock,
		// so that work the game leaves to other threads keeps pace with the frames.
		public static float frameTime = 1f / 50f;
		public static bool realTime;
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew ();

		public static void RegisterLevel (int level, Action build) { levels [level] = build; }

		// Destroys every object and sets the clock back, for a fresh start.
		public static void Reset ()
		{
			foreach (GameObject go in objects.ToArray ())
				go.DestroyNow ();
			objects.Clear ();
			toDestroy.Clear ();
			coroutines.Clear ();
			pendingLevel = -1;
			fixedAccumulator = 0;
			quitRequested = false;
			Time.Reset ();
			Input.Reset ();
			GUI.Reset ();
			Application.loadedLevel = 0;
		}

		// The components of type T on active objects, for the start program's commands.
		public static T[] Active<T> ()
		{
			var l = new List<T> ();
			foreach (Component c in AllComponents ())
				if (c is T && !c.destroyed && c.gameObject.activeInHierarchy)
					l.Add ((T)(object)c);
			return l.ToArray ();
		}

		public static void LoadLevelNow (int level)
		{
			foreach (GameObject go in objects.ToArray ())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
					go.DestroyNow ();
			Application.loadedLevel = level;
			Action build;
			if (levels.TryGetValue (level, out build))
				build ();
			foreach (Component c in AllComponents ())
				if (c is MonoBehaviour && c.gameObject.activeInHierarchy)
					Call (c, "OnLevelWasLoaded", level);
		}
		internal static void RequestLevel (int level) { pendingLevel = level; }

		public static void Frame ()
		{
			if (realTime) {
				int wait = (int)(frameTime * 1000 - clock.ElapsedMilliseconds);
				if (wait > 0)
					System.Threading.Thread.Sleep (wait);
				clock.Restart ();
			}
			frame++;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;

			StartNew ();
			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0) {
				fixedAccumulator -= Time.fixedDeltaTime;
				float dt = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast ("FixedUpdate");
				foreach (Component c in AllComponents ())
					if (c is Rigidbody && c.gameObject.activeInHierarchy)
						((Rigidbody)c).Step (Time.fixedDeltaTime);
				Time.deltaTime = dt;
				StartNew ();
			}
			Input.BeginFrame ();
			Broadcast ("Update");
			RunCoroutines ();
			Broadcast ("LateUpdate");
			// OnPreCull goes here to every started MonoBehaviour; Unity sends it only to scripts
			// on the same object as a camera.
			Broadcast ("OnPreCull");
			GUI.BeginFrame ();
			// OnGUI runs once a frame here; Unity calls it at least twice a frame, once for each
			// GUI event such as layout and repaint.
			Broadcast ("OnGUI");
			Input.EndFrame ();

			foreach (Object o in toDestroy.ToArray ())
				o.DestroyNow ();
			toDestroy.Clear ();
			coroutines.RemoveAll (co => co.done);
			if (pendingLevel >= 0) {
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevelNow (level);
			}
		}

		static List<Component> AllComponents ()
		{
			var l = new List<Component> ();
			foreach (GameObject go in objects.ToArray ())
				l.AddRange (go.components);
			return l;
		}

		static bool Live (Component c)
		{
			return !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled);
		}

		static void StartNew ()
		{
			for (bool any = true; any;) {
				any = false;
				foreach (Component c in AllComponents ())
					if (c is MonoBehaviour && !c.started && c.awoken && Live (c)) {
						c.started = any = true;
						object r = Invoke (c, "Start", null);
						if (r is IEnumerator)
							((MonoBehaviour)c).StartCoroutine ((IEnumerator)r);
					}
			}
		}

		static void Broadcast (string method)
		{
			foreach (Component c in AllComponents ())
				if (c is MonoBehaviour && c.started && Live (c))
					Call (c, method, null);
		}

		internal static void Awake (Component c)
		{
			if (c.awoken)
				return;
			c.awoken = true;
			if (c is MonoBehaviour)
				Call (c, "Awake", null);
		}

		static MethodInfo Find (Type t, string name)
		{
			string key = t.FullName + ":" + name;
			MethodInfo m;
			if (!methods.TryGetValue (key, out m)) {
				for (Type ty = t; m == null && ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
					foreach (MethodInfo mi in ty.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters ().Length <= 1) {
							m = mi;
							break;
						}
				methods [key] = m;
			}
			return m;
		}

		internal static object Invoke (Component c, string name, object arg)
		{
			MethodInfo m = Find (c.GetType (), name);
			if (m == null)
				return null;
			try {
				return m.Invoke (c, m.GetParameters ().Length == 0 ? null : new object[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogError (c.GetType ().Name + "." + name + ": " + e.InnerException);
				return null;
			}
		}

		internal static bool Call (Component c, string name, object arg)
		{
			if (Find (c.GetType (), name) == null)
				return false;
			Invoke (c, name, arg);
			return true;
		}

		static void RunCoroutines ()
		{
			foreach (Coroutine co in coroutines.ToArray ())
				if (!co.done && co.frame != frame && Time.time >= co.waitUntil)
					Advance (co);
		}

		// Runs a coroutine to its next yield; nested enumerators run to their end first.
		// As in Unity, a coroutine resumes in a later frame than the one it was started or resumed in.
		internal static void Advance (Coroutine co)
		{
			co.frame = frame;
			while (!co.done) {
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) {
					co.done = true;
					return;
				}
				IEnumerator e = co.stack.Peek ();
				bool more;
				try {
					more = e.MoveNext ();
				} catch (Exception ex) {
					Debug.LogError ("coroutine: " + ex);
					more = false;
				}
				if (!more) {
					co.stack.Pop ();
					if (co.stack.Count == 0)
						co.done = true;
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator) {
					co.stack.Push ((IEnumerator)y);
					continue;
				}
				if (y is Coroutine) {
					Coroutine inner = (Coroutine)y;
					if (!inner.done) {
						co.stack.Push (WaitFor (inner));
					}
					return;
				}
				if (y is WaitForSeconds)
					co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		static IEnumerator WaitFor (Coroutine inner)
		{
			while (!inner.done)
				yield return null;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		internal static float time;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
		internal static void Reset ()
		{
			deltaTime = time = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1;
		}
	}

	public static class Debug
	{
		public static void Log (object message) { Console.Error.WriteLine (message); }
		public static void LogError (object message) { Console.Error.WriteLine ("ERROR: " + message); }
		/// <summary>
		/// Nothing is drawn here; in Unity the line shows in the Scene view.
		/// </summary>
		public static void DrawLine (Vector3 start, Vector3 end, Color color) { }
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer, Android, IPhonePlayer }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>
		/// A fixed relative path here; in Unity it is the full path of the game's data folder.
		/// </summary>
		public static string dataPath = "Assets";
		public static string persistentDataPath = Path.Combine (Path.GetTempPath (), "rcsim");
		public static int targetFrameRate = -1;
		public static int loadedLevel;
		/// <summary>
		/// Always LinuxPlayer here, whatever the machine; Unity reports the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		// Reachable only when the proxy setting points the game at the server stand-in.
		public static NetworkReachability internetReachability {
			get { return string.IsNullOrEmpty (Environment.GetEnvironmentVariable ("http_proxy")) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void LoadLevel (int level) { PlayerLoop.RequestLevel (level); }
		/// <summary>
		/// Only raises a flag for whatever drives the frames to read; Unity shuts the player down.
		/// </summary>
		public static void Quit () { PlayerLoop.quitRequested = true; }
		/// <summary>
		/// Only logs the address; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL (string url) { Debug.Log ("OpenURL " + url); }
		// Nothing is rendered: the file is a blank PNG of the screen's size times superSize; a relative
		// name is taken under persistentDataPath, as on a phone.
		public static void CaptureScreenshot (string file, int superSize)
		{
			File.WriteAllBytes (Path.Combine (persistentDataPath, file), Texture2D.BlankPNG (Screen.width * superSize, Screen.height * superSize));
		}
	}
}
