// Stand-in for the Unity engine's uGUI types (UnityEngine.UI, UnityEngine.Events, RectTransform).
// Nothing is drawn; each object keeps what is set on it. A Button's onClick calls its listeners for real
// when invoked (the start program invokes it for "click TEXT").
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction> ();
		public void AddListener (UnityAction call) { listeners.Add (call); }
		public void Invoke ()
		{
			foreach (UnityAction a in listeners.ToArray ())
				a ();
		}
	}
}

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 offsetMin, offsetMax;
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic { }

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Selectable : MonoBehaviour { }

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent ();
	}

	public class InputField : Selectable
	{
		public string text = "";
	}
}
