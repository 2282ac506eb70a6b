// Stand-in for the Unity engine's immediate-mode GUI: nothing is drawn. Each frame records the controls drawn
// (kind, text, rect, value); a click, typed text or slider value that the start program (player/) queued
// is answered by the control it names in the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextClipping { Overflow, Clip }
	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIStyleState
	{
		public Color textColor = Color.white;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState (), hover = new GUIStyleState (), active = new GUIStyleState ();
		public TextAnchor alignment;
		public TextClipping clipping;
		public Font font;
		public float fixedHeight, fixedWidth;
		public Vector2 contentOffset;
		public RectOffset border = new RectOffset (), overflow = new RectOffset (), padding = new RectOffset ();
		public ImagePosition imagePosition;
		public GUIStyle () { }
		/// <summary>
		/// Only the states, alignment, clipping, font, fixed size and content offset are copied
		/// here, while border, overflow, padding and imagePosition keep the new style's defaults;
		/// Unity's copy constructor copies every setting of the style.
		/// </summary>
		public GUIStyle (GUIStyle other)
		{
			name = other.name;
			normal = Copy (other.normal);
			hover = Copy (other.hover);
			active = Copy (other.active);
			alignment = other.alignment;
			clipping = other.clipping;
			font = other.font;
			fixedHeight = other.fixedHeight;
			fixedWidth = other.fixedWidth;
			contentOffset = other.contentOffset;
		}
		static GUIStyleState Copy (GUIStyleState s) { return new GUIStyleState { textColor = s.textColor, background = s.background }; }
	}

	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle> ();
		public Font font;
		/// <summary>
		/// A name the skin lacks makes and keeps a new default style here, matched without regard
		/// to case; Unity's GetStyle instead logs an error for a style the skin does not have and
		/// returns GUIStyle.none.
		/// </summary>
		public GUIStyle GetStyle (string name)
		{
			GUIStyle s;
			if (!styles.TryGetValue (name.ToLowerInvariant (), out s)) {
				s = new GUIStyle ();
				s.name = name;
				styles [name.ToLowerInvariant ()] = s;
			}
			return s;
		}
		public GUIStyle button { get { return GetStyle ("button"); } }
		public GUIStyle label { get { return GetStyle ("label"); } }
		public GUIStyle toggle { get { return GetStyle ("toggle"); } }
		public GUIStyle box { get { return GetStyle ("box"); } }
	}

	public static class GUI
	{
		// One control drawn in the last frame.
		public class Control
		{
			public string kind, text, value;
			public Rect rect;
		}

		public static readonly List<Control> controls = new List<Control> ();
		public static GUISkin skin = new GUISkin ();
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;

		static string queuedClick, click;
		public static bool clickTaken;
		static readonly List<string> queuedTexts = new List<string> ();
		static List<string> texts = new List<string> ();
		static readonly Dictionary<int, float> queuedSliders = new Dictionary<int, float> ();
		static Dictionary<int, float> sliders = new Dictionary<int, float> ();
		static int textIndex, sliderIndex;

		public static void QueueClick (string text) { queuedClick = text; }
		public static void QueueText (string text) { queuedTexts.Add (text); }
		public static void QueueSlider (int index, float value) { queuedSliders [index] = value; }

		internal static void Reset ()
		{
			controls.Clear ();
			queuedClick = click = null;
			queuedTexts.Clear ();
			queuedSliders.Clear ();
			skin = new GUISkin ();
			matrix = Matrix4x4.identity;
		}

		internal static void BeginFrame ()
		{
			controls.Clear ();
			click = queuedClick;
			queuedClick = null;
			clickTaken = false;
			texts = new List<string> (queuedTexts);
			queuedTexts.Clear ();
			sliders = new Dictionary<int, float> (queuedSliders);
			queuedSliders.Clear ();
			textIndex = sliderIndex = 0;
		}

		public static string Plain (string s) { return (s ?? "").Replace ("\r", "").Replace ("\n", " ").Trim (); }

		static Control Record (string kind, Rect r, string text, string value)
		{
			Control c = new Control { kind = kind, rect = r, text = Plain (text), value = value };
			controls.Add (c);
			return c;
		}

		static bool Clicked (string text)
		{
			if (click == null || clickTaken || Plain (text) != Plain (click))
				return false;
			clickTaken = true;
			return true;
		}

		static string Text (Texture t) { return t == null ? "" : t.name; }

		public static bool Button (Rect r, string text) { Record ("Button", r, text, null); return Clicked (text); }
		/// <summary>
		/// The style argument is ignored here, as in every overload below that takes one, so it has
		/// no effect on what is recorded or returned; in Unity it decides how the control looks and
		/// where it takes clicks.
		/// </summary>
		public static bool Button (Rect r, string text, GUIStyle style) { return Button (r, text); }
		public static bool Button (Rect r, Texture image) { return Button (r, Text (image)); }
		public static bool Button (Rect r, Texture image, GUIStyle style) { return Button (r, Text (image)); }

		public static void Label (Rect r, string text) { Record ("Label", r, text, null); }
		public static void Label (Rect r, string text, GUIStyle style) { Label (r, text); }
		public static void Label (Rect r, Texture image) { Label (r, Text (image)); }
		public static void Label (Rect r, Texture image, GUIStyle style) { Label (r, Text (image)); }
		public static void Box (Rect r, string text) { Record ("Box", r, text, null); }
		public static void Box (Rect r, string text, GUIStyle style) { Box (r, text); }

		public static bool Toggle (Rect r, bool value, string text)
		{
			if (Clicked (text))
				value = !value;
			Record ("Toggle", r, text, value ? "on" : "off");
			return value;
		}
		public static bool Toggle (Rect r, bool value, string text, GUIStyle style) { return Toggle (r, value, text); }
		public static bool Toggle (Rect r, bool value, Texture image, GUIStyle style) { return Toggle (r, value, Text (image)); }

		public static float HorizontalSlider (Rect r, float value, float min, float max)
		{
			float v;
			if (sliders.TryGetValue (sliderIndex, out v))
				value = Mathf.Clamp (v, Mathf.Min (min, max), Mathf.Max (min, max));
			Record ("Slider", r, "#" + sliderIndex++, value.ToString ("0.###"));
			return value;
		}
		public static float HorizontalSlider (Rect r, float value, float min, float max, GUIStyle slider, GUIStyle thumb) { return HorizontalSlider (r, value, min, max); }

		public static string TextField (Rect r, string text)
		{
			if (textIndex < texts.Count)
				text = texts [textIndex];
			Record ("TextField", r, "#" + textIndex++, text);
			return text;
		}
		public static string TextField (Rect r, string text, int maxLength) { string t = TextField (r, text); return t.Length > maxLength ? t.Substring (0, maxLength) : t; }
		public static string TextField (Rect r, string text, GUIStyle style) { return TextField (r, text); }
		public static string TextField (Rect r, string text, int maxLength, GUIStyle style) { return TextField (r, text, maxLength); }
		// A text field drawn masked: the queued text is the password as edited, the recorded value its mask.
		public static string PasswordField (Rect r, string password, char maskChar, int maxLength)
		{
			if (textIndex < texts.Count)
				password = texts [textIndex];
			if (password.Length > maxLength)
				password = password.Substring (0, maxLength);
			Record ("TextField", r, "#" + textIndex++, new string (maskChar, password.Length));
			return password;
		}
	}
}
