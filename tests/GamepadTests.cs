using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GamepadTests : IDisposable
{
	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	// The calibration job: a new gamepad is sent to the calibration level, its four stages record the
	// axes held, Save stores the mapping, the next start reads it back, and getAxis maps raw axes.
	[Fact]
	public void CalibratedMappingIsSavedReadBackAndUsed ()
	{
		string data = TestGame.NewData ();
		TestGame.StartToMenu (data);
		Assert.True (TestGame.Drawn ("Button", "Controls Setup"));
		Assert.Equal (0, Context.getContext ().controllerDataExist);
		TestGame.Click ("Controls Setup");
		TestGame.Click ("Controls: Touch");
		TestGame.Click ("GamePad");
		Assert.Equal (Context.LEVEL_CONTROLLER_SETUP, Application.loadedLevel);

		TestGame.Click ("Start");
		Hold ("X3", 1, "Label", "2. Hold LEFT stick full RIGHT");	// left forward: throttle
		Hold ("X4", -1, "Label", "3. Hold RIGHT stick full FORWARD");	// left right: rudder, inverted
		Hold ("X2", -0.8f, "Label", "4. Hold RIGHT stick full RIGHT");	// right forward: elevator, inverted
		Hold ("X1", 1, "Button", "Save");	// right right: aileron
		TestGame.Click ("Save");
		Assert.Equal (Context.LEVEL_MENU, Application.loadedLevel);

		// The next start, from a fresh folder holding only the saved preferences.
		string data2 = TestGame.NewData ();
		Directory.CreateDirectory (data2);
		File.Copy (Path.Combine (data, "PlayerPrefs.txt"), Path.Combine (data2, "PlayerPrefs.txt"));
		TestGame.StartToMenu (data2);
		Assert.True (TestGame.Drawn ("Button", "Controls Setup"));
		Context ctx = Context.getContext ();
		Assert.Equal (1, ctx.controllerDataExist);
		Assert.Equal (new[] { "X1", "X2", "X3", "X4" }, ctx.cd.ctlChanName);
		Assert.Equal (new[] { 1f, -1f, 1f, -1f }, ctx.cd.ctlChanDir);

		TestGame.Click ("Controls Setup");
		TestGame.Click ("Controls: Touch");
		TestGame.Click ("GamePad");
		TestGame.Click ("Use Saved Controls");
		TestGame.Click ("Accept");
		TestGame.Click ("Start");
		Assert.Equal (Context.LEVEL_PLAY, Application.loadedLevel);

		Input.SetAxis ("X3", 0.5f);
		Input.SetAxis ("X2", -0.8f);
		Input.SetAxis ("X4", 1);
		Assert.Equal (0.5f, ctx.ctl.getAxis (3), 3);
		Assert.Equal (1f, ctx.ctl.getAxis (2), 3);
		Assert.Equal (-1f, ctx.ctl.getAxis (4), 3);
	}

	// An axis that rests away from the centre (here at -1) takes its direction from the move away
	// from its rest position: moved up from -1 to 0, it is assigned forward.
	[Fact]
	public void CalibrationTakesTheDirectionFromTheRestPosition ()
	{
		TestGame.StartToMenu (TestGame.NewData ());
		TestGame.Click ("Controls Setup");
		TestGame.Click ("Controls: Touch");
		TestGame.Click ("GamePad");
		Input.SetAxis ("X3", -1);
		TestGame.Click ("Start");
		Hold ("X3", 0, "Label", "2. Hold LEFT stick full RIGHT");
		Context ctx = Context.getContext ();
		Assert.Equal ("X3", ctx.cd.ctlChanName [2]);
		Assert.Equal (-1f, ctx.cd.ctlChanCenter [2]);
		Assert.Equal (1f, ctx.cd.ctlChanDir [2]);
	}

	// Holds one axis until the wizard moves on to the next stage, then centres it.
	static void Hold (string axis, float v, string kind, string next)
	{
		Input.SetAxis (axis, v);
		for (int i = 0; i < 200 && !TestGame.Drawn (kind, next); i++)
			PlayerLoop.Frame ();
		Assert.True (TestGame.Drawn (kind, next));
		Input.SetAxis (axis, 0);
	}
}
