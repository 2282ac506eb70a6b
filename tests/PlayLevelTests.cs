/*
 * The play level's overlay (LevelMenu) run the way the player runs it: the small heli of
 * tests/models lies in the data folder as an imported model, the game starts from its start
 * scene with the gamepad/keyboard controller chosen, the model is picked and the play level is
 * loaded; the overlay's buttons are clicked with the player's "click" command (Program.Run).
 * The rotor's rpm tells whether the motor drives it.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayLevelTests : IDisposable
{
	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	static void Throttle (float v)
	{
		Program.Run ("axis Throttle1 " + v);
		Program.Run ("axis Throttle1NG " + v);
	}

	[Fact]
	public void AutopilotPresetFromTheOverlayReachesTheReceiver ()
	{
		ModelControl mc = TestGame.FlyImported ("TestHeli", null);
		SimReceiver rx = mc.getReceivers () [0];
		Throttle (-1);
		Program.Run ("frames 50");
		Assert.Equal (-1, rx.getControlData (3), 3);
		Assert.True (mc.rpm < 0.05f, "rotor rpm " + mc.rpm);

		// The heli page opens, with the time stopped; the Beginner preset holds the height, so the
		// receiver gives full throttle whatever the stick says.
		Assert.Equal ("clicked AP:Off", Program.Run ("click AP:Off"));
		Assert.Equal (0, Time.timeScale);
		Assert.Equal ("clicked Beginner", Program.Run ("click Beginner"));
		Assert.Equal ("clicked Set On", Program.Run ("click Set On"));
		Assert.Equal (1, Time.timeScale);
		Program.Run ("frames 100");
		Assert.Equal (1, rx.getControlData (3), 3);
		Assert.True (mc.rpm > 0.9f, "rotor rpm " + mc.rpm);
		Assert.Equal ("1 0 1 100 100 1 0 0 0 0", PlayerPrefs.GetString ("AutoPilotTestHeli"));
	}

	[Fact]
	public void ThrottleHoldThroughTheTransmitterStopsTheRotor ()
	{
		ModelControl mc = TestGame.FlyImported ("TestHeli", "throttleCurveThrottleHold -1 -1 -1 -1 -1");
		SimPart tx = mc.getReceivers () [0].controllingPart;
		Throttle (1);
		Program.Run ("frames 100");
		Assert.True (mc.rpm > 0.9f, "rotor rpm " + mc.rpm);

		Assert.Equal ("clicked ThrHld:Off", Program.Run ("click ThrHld:Off"));
		Assert.Equal (1, mc.ctx.throttleHold);
		Assert.Equal (1, tx.getControlData (56));
		Assert.Equal (-1, tx.getControlData (3), 3);
		Program.Run ("frames 100");
		Assert.True (mc.rpm < 0.5f, "rotor rpm " + mc.rpm);

		Assert.Equal ("clicked ThrHld:On", Program.Run ("click ThrHld:On"));
		Assert.Equal (1, tx.getControlData (3), 3);
	}

	// An imported model that is neither heli nor plane (a boat: modelType 2, conentType 3) has no
	// autopilot screen, so its AP button leaves the time running.
	[Fact]
	public void AutopilotButtonOfABoatDoesNotFreezeThePlay ()
	{
		string data = TestGame.NewData ();
		TestGame.ImportModel (data, "TestHeli", null);
		string p = Path.Combine (data, "TestHeli", "params.txt");
		File.WriteAllText (p, File.ReadAllText (p).Replace ("modelType 0", "modelType 2\nconentType 3"));
		Context ctx = TestGame.StartToMenu (data);
		Assert.Equal (Context.M_BOAT, ctx.getModelGameItem (ctx.curModel).mType);
		TestGame.Click ("Start");
		TestGame.Frames (() => TestGame.Drawn ("Button", "AP:Off"));
		TestGame.Click ("AP:Off");
		Assert.Equal (1, Time.timeScale);
		Assert.True (TestGame.Drawn ("Button", "AP:Off"));
	}

	// L saves a picture of the game camera (ScreenShot) into the screenshots folder beside Assets:
	// a PNG of ScreenShot's size, which the test removes again.
	[Fact]
	public void LKeyWritesAScreenshotOfItsSize ()
	{
		TestGame.FlyImported ("TestHeli", null);
		string dir = Path.Combine (Application.dataPath, "..", "screenshots");
		var before = new HashSet<string> (Directory.GetFiles (dir));
		Program.Run ("key l");
		string[] made = Array.FindAll (Directory.GetFiles (dir), f => !before.Contains (f));
		try {
			Assert.Single (made);
			Assert.StartsWith ("screen_2550x3300_", Path.GetFileName (made [0]));
			byte[] png = File.ReadAllBytes (made [0]);
			Assert.Equal ("\x89PNG", System.Text.Encoding.Latin1.GetString (png, 0, 4));
			Assert.Equal (2550, BinaryPrimitives.ReadInt32BigEndian (png.AsSpan (16)));
			Assert.Equal (3300, BinaryPrimitives.ReadInt32BigEndian (png.AsSpan (20)));
		} finally {
			foreach (string f in made)
				File.Delete (f);
		}
	}
}
