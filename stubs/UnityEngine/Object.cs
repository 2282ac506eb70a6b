// Stand-in for the Unity engine's scene graph: Object, GameObject, Component, Behaviour, MonoBehaviour.
// Objects live in one world list; destroyed objects compare equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Objects register in PlayerLoop's world list. Destruction, cloning, search and messaging all
	/// walk that list and each object's transform tree.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		internal bool keepOnLoad;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value; } }

		public static bool operator == (Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn)
				return an && bn;
			return ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return !(o is null) && !o.destroyed; }
		public override bool Equals (object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode () { return base.GetHashCode (); }
		public override string ToString () { return name + " (" + GetType ().Name + ")"; }

		public static void Destroy (Object o) { Destroy (o, 0); }
		/// <summary>
		/// The delay t is ignored and the object joins PlayerLoop's destroy queue at once, while
		/// Unity waits t seconds.
		/// </summary>
		public static void Destroy (Object o, float t)
		{
			if (o)
				PlayerLoop.toDestroy.Add (o);
		}
		public static void DestroyImmediate (Object o)
		{
			if (o)
				o.DestroyNow ();
		}
		public static void DestroyObject (Object o) { Destroy (o); }
		internal virtual void DestroyNow () { destroyed = true; }

		public static void DontDestroyOnLoad (Object o)
		{
			GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
			if (go)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate (Object original) { return Clone (original, null, null); }
		public static T Instantiate<T> (T original) where T : Object { return (T)Clone (original, null, null); }
		public static Object Instantiate (Object original, Vector3 pos, Quaternion rot) { return Clone (original, pos, rot); }

		static Object Clone (Object original, Vector3? pos, Quaternion? rot)
		{
			// Only GameObjects and Components can be cloned here, and any other Object throws,
			// while Unity also copies assets such as a Mesh.
			GameObject src = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object> ();
			GameObject copy = CopyTree (src, null, map);
			foreach (Object o in map.Values)
				if (o is Component)
					Remap (o, map);
			if (pos.HasValue) {
				copy.transform.position = pos.Value;
				copy.transform.rotation = rot.Value;
			}
			copy.name = src.name + "(Clone)";
			copy.keepOnLoad = false;
			foreach (Object o in map.Values)
				if (o is Component && ((Component)o).gameObject.activeInHierarchy)
					PlayerLoop.Awake ((Component)o);
			return original is GameObject ? copy : map [original];
		}

		static GameObject CopyTree (GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject (src.name);
			go.layer = src.layer;
			go.tag = src.tag;
			go.selfActive = src.selfActive;
			map [src] = go;
			foreach (Component c in src.components) {
				// MemberwiseClone copies every field, private and unserialized ones included,
				// whereas Unity copies only serialized data.
				Component k = c is Transform ? go.transform : (Component)c.MemberwiseClone ();
				if (!(c is Transform)) {
					k.gameObject = go;
					k.awoken = k.started = false;
					go.components.Add (k);
				}
				map [c] = k;
			}
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null) {
				t.parentT = parent;
				parent.children.Add (t);
			}
			foreach (Transform ch in src.transform.children)
				CopyTree (ch.gameObject, t, map);
			return go;
		}

		// Fields that point into the copied hierarchy point to the copies, as Unity's Instantiate does.
		static void Remap (Object o, Dictionary<Object, Object> map)
		{
			for (Type ty = o.GetType (); ty != typeof(Component); ty = ty.BaseType)
				foreach (FieldInfo f in ty.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					Object v = f.GetValue (o) as Object;
					Object n;
					if (!(v is null) && map.TryGetValue (v, out n))
						f.SetValue (o, n);
				}
		}

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType (typeof(T)); }
		public static Object FindObjectOfType (Type t)
		{
			foreach (GameObject go in PlayerLoop.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (t.IsInstanceOfType (c))
							return c;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool selfActive = true;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform ();
			transform.gameObject = this;
			components.Add (transform);
			PlayerLoop.objects.Add (this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive (value); } }
		/// <summary>
		/// Only Awake is sent to components that become active here, while Unity also calls
		/// OnEnable and OnDisable.
		/// </summary>
		public void SetActive (bool value)
		{
			bool was = activeInHierarchy;
			selfActive = value;
			if (!was && activeInHierarchy)
				foreach (Component c in GetComponentsInChildren<Component> ())
					if (!c.awoken)
						PlayerLoop.Awake (c);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof(T)); }
		public Component AddComponent (Type t)
		{
			Component c = (Component)Activator.CreateInstance (t);
			c.gameObject = this;
			components.Add (c);
			c.Added ();
			if (activeInHierarchy)
				PlayerLoop.Awake (c);
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent (typeof(T)); }
		public Component GetComponent (Type t)
		{
			foreach (Component c in components)
				if (t.IsInstanceOfType (c) && !c.destroyed)
					return c;
			return null;
		}
		public Component GetComponent (string type)
		{
			foreach (Component c in components)
				if (c.GetType ().Name == type && !c.destroyed)
					return c;
			return null;
		}
		public Component[] GetComponents (Type t)
		{
			return components.FindAll (c => t.IsInstanceOfType (c) && !c.destroyed).ToArray ();
		}
		public T[] GetComponents<T> ()
		{
			var l = new List<T> ();
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					l.Add ((T)(object)c);
			return l.ToArray ();
		}
		public T GetComponentInChildren<T> () { T[] a = GetComponentsInChildren<T> (); return a.Length > 0 ? a [0] : default(T); }
		/// <summary>
		/// Includes inactive children by default, unlike Unity, whose parameterless form skips
		/// them, and GetComponentInChildren inherits this.
		/// </summary>
		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T> (true); }
		public T[] GetComponentsInChildren<T> (bool includeInactive)
		{
			var l = new List<T> ();
			Collect (transform, l, includeInactive);
			return l.ToArray ();
		}
		static void Collect<T> (Transform t, List<T> l, bool inactive)
		{
			if (!inactive && !t.gameObject.activeSelf)
				return;
			l.AddRange (t.gameObject.GetComponents<T> ());
			foreach (Transform ch in t.children)
				Collect (ch, l, inactive);
		}

		public void SendMessage (string method) { SendMessage (method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string method, object value) { SendMessage (method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string method, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in components.ToArray ())
				if (c is MonoBehaviour)
					found |= PlayerLoop.Call (c, method, value);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + method + " has no receiver!");
		}
		public void SendMessageUpwards (string method, object value, SendMessageOptions options)
		{
			// Each ancestor is asked with DontRequireReceiver, so options is ignored and no error
			// is logged when nothing answers, unlike Unity.
			for (Transform t = transform; t != null; t = t.parent)
				t.gameObject.SendMessage (method, value, SendMessageOptions.DontRequireReceiver);
		}

		internal override void DestroyNow ()
		{
			if (destroyed)
				return;
			destroyed = true;
			foreach (Transform ch in transform.children.ToArray ())
				ch.gameObject.DestroyNow ();
			foreach (Component c in components.ToArray ())
				c.DestroyNow ();
			if (!(transform.parentT is null))
				transform.parentT.children.Remove (transform);
			PlayerLoop.objects.Remove (this);
		}

		public static GameObject Find (string name)
		{
			string[] path = name.TrimStart ('/').Split (new char[] { '/' }, 2);
			foreach (GameObject go in PlayerLoop.objects)
				if (go.name == path [0] && go.activeInHierarchy) {
					if (path.Length == 1)
						return go;
					Transform t = go.transform.Find (path [1]);
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag (string tag)
		{
			return PlayerLoop.objects.FindAll (go => go.tag == tag && go.activeInHierarchy).ToArray ();
		}
	}

	public class Component : Object
	{
		internal bool awoken, started;
		internal virtual void Added () { }
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public Component GetComponent (Type t) { return gameObject.GetComponent (t); }
		public Component GetComponent (string t) { return gameObject.GetComponent (t); }
		public T[] GetComponents<T> () { return gameObject.GetComponents<T> (); }
		public Component[] GetComponents (Type t) { return gameObject.GetComponents (t); }
		public T GetComponentInChildren<T> () { return gameObject.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return gameObject.GetComponentsInChildren<T> (); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return gameObject.GetComponentsInChildren<T> (includeInactive); }
		public void SendMessage (string method, object value) { gameObject.SendMessage (method, value); }
		public void SendMessageUpwards (string method) { gameObject.SendMessageUpwards (method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards (string method, object value, SendMessageOptions options) { gameObject.SendMessageUpwards (method, value, options); }
		internal override void DestroyNow ()
		{
			if (this is Transform) {
				destroyed = true;
				gameObject.DestroyNow ();
				return;
			}
			if (this is MonoBehaviour && awoken)
				PlayerLoop.Call (this, "OnDestroy", null);
			gameObject.components.Remove (this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field, so changing it calls no OnEnable or OnDisable, as Unity's
		/// property does.
		/// </summary>
		public bool enabled = true;
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal MonoBehaviour owner;
		internal float waitUntil;
		internal int frame;
		internal bool done;
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine (IEnumerator routine)
		{
			Coroutine co = new Coroutine ();
			co.owner = this;
			co.stack.Push (routine);
			PlayerLoop.coroutines.Add (co);
			PlayerLoop.Advance (co);
			return co;
		}
		public Coroutine StartCoroutine (string method) { return StartCoroutine ((IEnumerator)PlayerLoop.Invoke (this, method, null)); }
		public static void print (object message) { Debug.Log (message); }
	}
}
