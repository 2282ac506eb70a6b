// Stand-in for the Unity engine's PlayerPrefs, Resources, TextAsset, AssetBundle, WWW and WWWForm.
// PlayerPrefs live in a file under Application.persistentDataPath. Resources are files under
// Application.dataPath/Resources: text and .bytes give a TextAsset, images a blank Texture2D, a .prefab
// placeholder a GameObject built from its lines, any other file a blank object of the asked type.
// WWW reads file:// URLs and fetches http:// ones through the proxy that http_proxy names; without it
// the network is out of reach. A request is done when it is constructed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string> ();
		static string loadedFrom;

		static string File { get { return Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt"); } }

		// Read again whenever the data folder changes.
		static Dictionary<string, string> Values {
			get {
				if (loadedFrom != File) {
					loadedFrom = File;
					values.Clear ();
					if (System.IO.File.Exists (File))
						foreach (string line in System.IO.File.ReadAllLines (File)) {
							int tab = line.IndexOf ('\t');
							if (tab > 0)
								values [Unescape (line.Substring (0, tab))] = Unescape (line.Substring (tab + 1));
						}
				}
				return values;
			}
		}
		static string Escape (string s) { return s.Replace ("\\", "\\\\").Replace ("\t", "\\t").Replace ("\n", "\\n").Replace ("\r", "\\r"); }
		static string Unescape (string s)
		{
			var b = new StringBuilder ();
			for (int i = 0; i < s.Length; i++) {
				if (s [i] == '\\' && i + 1 < s.Length) {
					char c = s [++i];
					b.Append (c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				} else
					b.Append (s [i]);
			}
			return b.ToString ();
		}

		public static void Save ()
		{
			Directory.CreateDirectory (Application.persistentDataPath);
			var lines = new List<string> ();
			foreach (var kv in Values)
				lines.Add (Escape (kv.Key) + "\t" + Escape (kv.Value));
			System.IO.File.WriteAllLines (File, lines);
		}
		/// <summary>
		/// Every change writes the whole file at once; Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		static void Set (string key, string value) { Values [key] = value; Save (); }

		public static void SetString (string key, string value) { Set (key, value); }
		public static void SetFloat (string key, float value) { Set (key, value.ToString ("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetInt (string key, int value) { Set (key, value.ToString ()); }
		public static string GetString (string key) { return GetString (key, ""); }
		public static string GetString (string key, string defaultValue)
		{
			string v;
			return Values.TryGetValue (key, out v) ? v : defaultValue;
		}
		public static float GetFloat (string key) { return GetFloat (key, 0); }
		public static float GetFloat (string key, float defaultValue)
		{
			string v;
			float f;
			return Values.TryGetValue (key, out v) && float.TryParse (v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		public static void DeleteKey (string key) { Values.Remove (key); Save (); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
		public string text { get { return Encoding.UTF8.GetString (bytes); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object> ();
		static readonly string[] textKinds = { ".txt", ".bytes", ".xml", ".csv", ".json", ".html", ".htm", ".yaml", ".fnt" };

		public static Object Load (string path) { return Load (path, null); }
		public static T Load<T> (string path) where T : Object { return Load (path, typeof(T)) as T; }
		public static Object Load (string path, Type type)
		{
			string dir = Path.Combine (Application.dataPath, "Resources", Path.GetDirectoryName (path) ?? "");
			string name = Path.GetFileName (path);
			if (!Directory.Exists (dir))
				return null;
			foreach (string file in Directory.GetFiles (dir, name + ".*")) {
				if (Path.GetFileNameWithoutExtension (file) != name)
					continue;
				string key = file + "|" + type;
				Object o;
				if (!loaded.TryGetValue (key, out o)) {
					o = Make (file, type);
					if (o == null)
						continue;
					o.name = name;
					loaded [key] = o;
				}
				return o;
			}
			return null;
		}

		static Object Make (string file, Type type)
		{
			string ext = Path.GetExtension (file).ToLowerInvariant ();
			byte[] data = File.ReadAllBytes (file);
			if (type == null)
				type = ext == ".prefab" ? typeof(GameObject) : ext == ".png" || ext == ".jpg" ? typeof(Texture2D) : Array.IndexOf (textKinds, ext) >= 0 ? typeof(TextAsset) : null;
			if (type == null)
				return null;
			if (type == typeof(TextAsset))
				return new TextAsset { bytes = data };
			if (type == typeof(GameObject))
				return ext == ".prefab" ? Prefab.Build (Path.GetFileNameWithoutExtension (file), Encoding.UTF8.GetString (data)) : null;
			return Blank (type);
		}

		internal static Object Blank (Type type)
		{
			try {
				return (Object)Activator.CreateInstance (type, true);
			} catch (MissingMethodException) {
				return (Object)RuntimeHelpers.GetUninitializedObject (type);
			}
		}
	}

	// A placeholder prefab: one line an object, "PATH: Type Type ... = label", PATH "." being the root;
	// the label is the text of the last component that has one (UI Text, InputField), for a MeshFilter "X Y Z",
	// the size of the box mesh it holds, centred on the node, else the values of the component's fields
	// ("center 0 1 0 size 2 2 2" for a BoxCollider, "clip crash1" for an AudioSource). '#' starts a comment.
	internal static class Prefab
	{
		internal static GameObject Build (string name, string lines)
		{
			GameObject root = new GameObject (name);
			PlayerLoop.objects.Remove (root);
			root.selfActive = false;
			foreach (string raw in lines.Split ('\n')) {
				string line = raw.Trim ();
				if (line.Length == 0 || line.StartsWith ("#"))
					continue;
				string label = null;
				int eq = line.IndexOf ('=');
				if (eq >= 0) {
					label = line.Substring (eq + 1).Trim ();
					line = line.Substring (0, eq).Trim ();
				}
				int colon = line.IndexOf (':');
				string path = (colon >= 0 ? line.Substring (0, colon) : line).Trim ();
				GameObject go = path == "." ? root : Node (root, path);
				Component last = null;
				if (colon >= 0)
					foreach (string tn in line.Substring (colon + 1).Split (new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
						last = go.AddComponent (FindType (tn));
				if (label != null && last is MeshFilter)
					((MeshFilter)last).sharedMesh = Box (label);
				else if (label != null && last != null) {
					var p = last.GetType ().GetProperty ("text");
					FieldInfo f = last.GetType ().GetField ("text");
					if (p != null)
						p.SetValue (last, label);
					else if (f != null)
						f.SetValue (last, label);
					else
						SetFields (last, label);
				}
			}
			root.selfActive = true;
			return root;
		}

		static Mesh Box (string size)
		{
			string[] s = size.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			Vector3 h = new Vector3 (Num (s [0]), Num (s [1]), Num (s [2])) * 0.5f;
			Vector3[] v = new Vector3[8];
			for (int i = 0; i < 8; i++)
				v [i] = new Vector3 ((i & 4) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 1) != 0 ? h.z : -h.z);
			Mesh m = new Mesh ();
			m.vertices = v;
			m.triangles = new int[] { 0, 1, 3, 0, 3, 2, 4, 6, 7, 4, 7, 5, 0, 4, 5, 0, 5, 1, 2, 3, 7, 2, 7, 6, 0, 2, 6, 0, 6, 4, 1, 5, 7, 1, 7, 3 };
			return m;
		}

		// "name x y z name v ...": each named field of c gets the numbers that follow, a Vector3 or a float;
		// a field that holds an engine object gets a blank one of that name ("clip crash1").
		static void SetFields (Component c, string label)
		{
			string[] w = label.Split (new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < w.Length;) {
				FieldInfo f = c.GetType ().GetField (w [i]);
				if (typeof(Object).IsAssignableFrom (f.FieldType)) {
					Object o = Resources.Blank (f.FieldType);
					o.name = w [i + 1];
					f.SetValue (c, o);
					i += 2;
				} else if (f.FieldType == typeof(Vector3)) {
					f.SetValue (c, new Vector3 (Num (w [i + 1]), Num (w [i + 2]), Num (w [i + 3])));
					i += 4;
				} else {
					f.SetValue (c, Num (w [i + 1]));
					i += 2;
				}
			}
		}

		static float Num (string s) { return float.Parse (s, CultureInfo.InvariantCulture); }

		static GameObject Node (GameObject root, string path)
		{
			Transform t = root.transform;
			foreach (string part in path.Split ('/')) {
				Transform next = t.Find (part);
				if (next == null) {
					GameObject go = new GameObject (part);
					PlayerLoop.objects.Remove (go);
					go.transform.parentT = t;
					t.children.Add (go.transform);
					next = go.transform;
				}
				t = next;
			}
			return t.gameObject;
		}

		static Type FindType (string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies ())
				foreach (Type t in asm.GetTypes ())
					if ((t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom (t))
						return t;
			throw new ArgumentException ("prefab placeholder: no component type " + name);
		}
	}

	// A bundle's bytes are placeholder sections: "== Name" starts one; the lines after it are a prefab.
	public class AssetBundle : Object
	{
		readonly Dictionary<string, string> sections = new Dictionary<string, string> ();
		string first;

		internal AssetBundle (string text)
		{
			string cur = null;
			foreach (string line in text.Split ('\n')) {
				if (line.StartsWith ("== ")) {
					cur = line.Substring (3).Trim ();
					first = first ?? cur;
					sections [cur] = "";
				} else if (cur != null)
					sections [cur] += line + "\n";
			}
		}
		/// <summary>
		/// Each read builds a fresh object from the first section.
		/// </summary>
		public Object mainAsset { get { return first == null ? null : LoadAsset (first, typeof(GameObject)); } }
		public Object LoadAsset (string name, Type type)
		{
			string body;
			if (!sections.TryGetValue (name, out body))
				return null;
			// Each call builds a new object from the section's text, so two loads of one name give
			// two objects; Unity hands back the same loaded asset.
			Object o = type == typeof(GameObject) ? Prefab.Build (name, body) : Resources.Blank (type);
			o.name = name;
			return o;
		}
		/// <summary>
		/// Does nothing here; Unity frees the bundle's data and, with true, also destroys the
		/// objects loaded from it.
		/// </summary>
		public void Unload (bool all) { }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		public void AddField (string name, string value) { fields.Add (new KeyValuePair<string, string> (name, value)); }
		public void AddField (string name, int value) { AddField (name, value.ToString ()); }
	}

	public class WWW : IDisposable
	{
		static HttpClient client;
		static string clientProxy;
		public readonly string url;
		public byte[] bytes = new byte[0];
		public string error;
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
		public string text { get { return Encoding.UTF8.GetString (bytes); } }

		public WWW (string url) : this (url, (WWWForm)null) { }
		public WWW (string url, WWWForm form)
		{
			this.url = url;
			try {
				if (url.StartsWith ("file://"))
					bytes = File.ReadAllBytes (url.Substring (7));
				else if (string.IsNullOrEmpty (Environment.GetEnvironmentVariable ("http_proxy")))
					error = "Cannot resolve destination host";
				else {
					string proxy = Environment.GetEnvironmentVariable ("http_proxy");
					if (client == null || clientProxy != proxy) {
						client = new HttpClient (new HttpClientHandler { Proxy = new System.Net.WebProxy (proxy), UseProxy = true }) { Timeout = TimeSpan.FromSeconds (20) };
						clientProxy = proxy;
					}
					// The constructor blocks until the reply arrives or the 20-second timeout
					// fails it, and an error status still keeps the reply's body in bytes; Unity's
					// WWW works in the background and is polled through isDone.
					HttpResponseMessage r = form == null ? client.GetAsync (url).Result
						: client.PostAsync (url, new FormUrlEncodedContent (form.fields)).Result;
					bytes = r.Content.ReadAsByteArrayAsync ().Result;
					if (!r.IsSuccessStatusCode)
						error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			} catch (Exception e) {
				error = (e.InnerException ?? e).Message;
			}
		}

		public AssetBundle assetBundle { get { return error == null ? new AssetBundle (text) : null; } }
		/// <summary>
		/// The image is not decoded, so the texture stays 2 by 2 whatever the bytes hold; Unity
		/// sizes it to the decoded image.
		/// </summary>
		public Texture2D texture { get { Texture2D t = new Texture2D (2, 2); t.LoadImage (bytes); return t; } }
		public void LoadImageIntoTexture (Texture2D t) { t.LoadImage (bytes); }
		// A blank clip named after the file.
		public AudioClip GetAudioClip (bool threeD)
		{
			AudioClip c = (AudioClip)Resources.Blank (typeof(AudioClip));
			c.name = Path.GetFileNameWithoutExtension (url);
			return c;
		}
		/// <summary>
		/// Spaces come out as "%20" here; Unity's EscapeURL writes them as '+'.
		/// </summary>
		public static string EscapeURL (string s) { return Uri.EscapeDataString (s); }
		public void Dispose () { }
	}
}
