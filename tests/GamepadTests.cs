using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class GamepadTests
{
	// The calibration job: a new gamepad is sent to the calibration level, its four stages record the
	// axes held, Save stores the mapping, the next start reads it back, and getAxis maps raw axes.
	[Fact]
	public void CalibratedMappingIsSavedReadBackAndUsed ()
	{
		string data = Path.Combine (Path.GetTempPath (), "gamepadtest-" + Path.GetRandomFileName ());
		StartToMenu (data);
		Assert.Equal (0, Context.getContext ().controllerDataExist);
		Click ("Controls Setup");
		Click ("Controls: Touch");
		Click ("GamePad");
		Assert.Equal (Context.LEVEL_CONTROLLER_SETUP, Application.loadedLevel);

		Click ("Start");
		Hold ("X3", 1, "2. Hold LEFT stick full RIGHT");	// left forward: throttle
		Hold ("X4", -1, "3. Hold RIGHT stick full FORWARD");	// left right: rudder, inverted
		Hold ("X2", -0.8f, "4. Hold RIGHT stick full RIGHT");	// right forward: elevator, inverted
		Hold ("X1", 1, "Save");	// right right: aileron
		Click ("Save");
		Assert.Equal (Context.LEVEL_MENU, Application.loadedLevel);

		// The next start, from a fresh folder holding only the saved preferences.
		string data2 = data + "-2";
		Directory.CreateDirectory (data2);
		File.Copy (Path.Combine (data, "PlayerPrefs.txt"), Path.Combine (data2, "PlayerPrefs.txt"));
		StartToMenu (data2);
		Context ctx = Context.getContext ();
		Assert.Equal (1, ctx.controllerDataExist);
		Assert.Equal (new[] { "X1", "X2", "X3", "X4" }, ctx.cd.ctlChanName);
		Assert.Equal (new[] { 1f, -1f, 1f, -1f }, ctx.cd.ctlChanDir);

		Click ("Controls Setup");
		Click ("Controls: Touch");
		Click ("GamePad");
		Click ("Use Saved Controls");
		Click ("Accept");
		Click ("Start");
		Assert.Equal (Context.LEVEL_PLAY, Application.loadedLevel);

		Input.SetAxis ("X3", 0.5f);
		Input.SetAxis ("X2", -0.8f);
		Input.SetAxis ("X4", 1);
		Assert.Equal (0.5f, ctx.ctl.getAxis (3), 3);
		Assert.Equal (1f, ctx.ctl.getAxis (2), 3);
		Assert.Equal (-1f, ctx.ctl.getAxis (4), 3);
	}

	static void StartToMenu (string data)
	{
		Scenes.Start (data);
		Stopwatch clock = Stopwatch.StartNew ();
		while (!(Application.loadedLevel == Context.LEVEL_MENU && Drawn ("Start")) && clock.Elapsed.TotalSeconds < 20) {
			PlayerLoop.Frame ();
			Thread.Sleep (5);
		}
		Assert.True (Drawn ("Controls Setup"));
	}

	// Holds one axis until the wizard moves on to the next stage, then centres it.
	static void Hold (string axis, float v, string next)
	{
		Input.SetAxis (axis, v);
		for (int i = 0; i < 200 && !Drawn (next); i++)
			PlayerLoop.Frame ();
		Assert.True (Drawn (next));
		Input.SetAxis (axis, 0);
	}

	static void Click (string text)
	{
		GUI.QueueClick (text);
		PlayerLoop.Frame ();
		Assert.True (GUI.clickTaken, text);
		PlayerLoop.Frame ();
	}

	static bool Drawn (string text)
	{
		foreach (GUI.Control c in GUI.controls)
			if (c.text == text)
				return true;
		return false;
	}
}
