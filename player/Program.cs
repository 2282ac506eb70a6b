/*
 * The start: runs the game from its first scene, frame by frame, and answers commands read from
 * standard input (or --script FILE), one a line:
 *   frames N | click TEXT | key KEYCODE | axis NAME VALUE | type TEXT | slider N VALUE | show | state | quit
 * The game's log goes to standard error; standard output holds only the answers.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main (string[] args)
	{
		string data = Path.Combine (Path.GetTempPath (), "rcsim-data"), script = null;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args [i] == "--data")
				data = args [i + 1];
			else if (args [i] == "--script")
				script = args [i + 1];
		}
		Scenes.Start (data);
		PlayerLoop.realTime = true;
		TextReader input = script != null ? new StreamReader (script) : Console.In;
		string line;
		while (!PlayerLoop.quitRequested && (line = input.ReadLine ()) != null) {
			line = line.Trim ();
			if (line.Length == 0 || line.StartsWith ("#"))
				continue;
			if (line == "quit")
				break;
			Console.WriteLine (Run (line));
		}
		return 0;
	}

	static float Num (string s) { return float.Parse (s, CultureInfo.InvariantCulture); }

	public static string Run (string line)
	{
		string[] w = line.Split (new[] { ' ' }, 2);
		string rest = w.Length > 1 ? w [1].Trim () : "";
		switch (w [0]) {
		case "frames":
			int n = int.Parse (rest);
			for (int i = 0; i < n && !PlayerLoop.quitRequested; i++)
				PlayerLoop.Frame ();
			return "ok";
		case "click":
			GUI.QueueClick (rest);
			PlayerLoop.Frame ();
			if (GUI.clickTaken) {
				// the page the click leads to is drawn in the next frame
				PlayerLoop.Frame ();
				return "clicked " + rest;
			}
			foreach (Button b in PlayerLoop.Active<Button> ())
				if (Label (b) == rest) {
					b.onClick.Invoke ();
					PlayerLoop.Frame ();
					return "clicked " + rest;
				}
			return "no control " + rest;
		case "key":
			Input.PressKey (rest);
			PlayerLoop.Frame ();
			// a level the key loads is drawn in the next frame
			PlayerLoop.Frame ();
			return "ok";
		case "axis":
			string[] a = rest.Split (' ');
			Input.SetAxis (a [0], Num (a [1]));
			return "ok";
		case "type":
			InputField[] fields = PlayerLoop.Active<InputField> ();
			if (fields.Length > 0)
				fields [0].text = rest;
			else
				GUI.QueueText (rest);
			return "ok";
		case "slider":
			string[] s = rest.Split (' ');
			GUI.QueueSlider (int.Parse (s [0]), Num (s [1]));
			return "ok";
		case "show":
			return Show ();
		case "state":
			return State ();
		}
		return "unknown command " + w [0];
	}

	static string Label (Button b)
	{
		Text t = b.GetComponentInChildren<Text> ();
		return t != null ? t.text : b.name;
	}

	static string Show ()
	{
		var o = new System.Text.StringBuilder ("level " + Application.loadedLevel);
		foreach (GUI.Control c in GUI.controls)
			o.Append ("\n" + c.kind + " " + c.text + (c.value != null ? " = " + c.value : ""));
		foreach (Button b in PlayerLoop.Active<Button> ())
			o.Append ("\nUIButton " + Label (b));
		foreach (InputField f in PlayerLoop.Active<InputField> ())
			o.Append ("\nUIInputField " + f.name + " = " + f.text);
		return o.ToString ();
	}

	static string State ()
	{
		Context ctx = Context.getContext ();
		if (ctx == null)
			return "no context";
		var o = new System.Text.StringBuilder ();
		GameItem m = ctx.modelItems != null ? ctx.getModelGameItem (ctx.curModel) : null;
		GameItem f = ctx.landItems != null ? ctx.getLandGameItem (ctx.curLandscape) : null;
		o.Append ("model " + (m != null ? m.title : "-") + "\nfield " + (f != null ? f.title : "-"));
		GameObject model = ctx.model;
		if (model != null) {
			Rigidbody rb = model.GetComponent<Rigidbody> ();
			o.Append ("\nposition " + F (model.transform.position));
			o.Append ("\nvelocity " + (rb != null ? F (rb.velocity) : "-"));
			ModelControl mc = model.GetComponent<ModelControl> ();
			if (mc != null)
				o.Append ("\nrpm " + mc.rpm.ToString ("0.0", CultureInfo.InvariantCulture));
			o.Append ("\nwind " + Air (ctx, model.transform.position));
		} else
			o.Append ("\nwind " + Air (ctx, Vector3.zero));
		return o.ToString ();
	}

	// The air's velocity at p. The game's wind vector points where the wind comes from (the physics
	// parts add it to their own speed to get the airflow; WindCurve turns a rising wind's vector down).
	static string Air (Context ctx, Vector3 p)
	{
		return ctx.wind != null ? F (Vector3.zero - ctx.wind.getWindVect (p)) : "-";
	}

	static string F (Vector3 v)
	{
		return string.Format (CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###}", v.x, v.y, v.z);
	}
}
