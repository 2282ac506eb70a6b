/*
 * The play level's overlay (LevelMenu) run the way the player runs it: the small heli of
 * tests/models lies in the data folder as an imported model, the game starts from its start
 * scene with the gamepad/keyboard controller chosen, the model is picked and the play level is
 * loaded; the overlay's buttons are clicked with the player's "click" command (Program.Run).
 * The engine stand-in has no ground contact: the model falls from its start, so the rotor's
 * rpm tells whether the motor drives it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class PlayLevelTests : IDisposable
{
	readonly List<string> dataDirs = new List<string> ();

	public void Dispose ()
	{
		foreach (string d in dataDirs)
			Directory.Delete (d, true);
	}

	// paramsAdd goes into the transmitter block of params.txt.
	ModelControl Fly (string model, string paramsAdd)
	{
		string data = Path.Combine (Path.GetTempPath (), "playtest-" + Path.GetRandomFileName ());
		dataDirs.Add (data);
		string dir = Path.Combine (data, model);
		Directory.CreateDirectory (dir);
		foreach (string f in Directory.GetFiles (Path.Combine (AppContext.BaseDirectory, "models", model)))
			File.Copy (f, Path.Combine (dir, Path.GetFileName (f)));
		File.WriteAllBytes (Path.Combine (dir, "image.jpg"), new byte[0]);
		if (paramsAdd != null) {
			string p = Path.Combine (dir, "params.txt");
			File.WriteAllText (p, File.ReadAllText (p).Replace ("#begin transmitter.tx", "#begin transmitter.tx\n" + paramsAdd));
		}
		Application.persistentDataPath = data;
		PlayerPrefs.SetFloat ("controllerType", 2);
		PlayerPrefs.Save ();

		Scenes.Start (data);
		Context ctx = Context.getContext ();
		Stopwatch sw = Stopwatch.StartNew ();
		while (Application.loadedLevel != Context.LEVEL_MENU && sw.Elapsed.TotalSeconds < 30) {
			PlayerLoop.Frame ();
			Thread.Sleep (1);
		}
		for (int i = 0; i < ctx.modelItems.Length; i++)
			if (ctx.modelItems [i].loadMethod == 1 && ctx.modelItems [i].modelDirName == model)
				ctx.curModel = i;
		Assert.Equal ("clicked Start", Program.Run ("click Start"));
		Program.Run ("frames 5");
		Assert.Equal (Context.LEVEL_PLAY, Application.loadedLevel);
		return ctx.model.GetComponent<ModelControl> ();
	}

	static void Throttle (float v)
	{
		Program.Run ("axis Throttle1 " + v);
		Program.Run ("axis Throttle1NG " + v);
	}

	[Fact]
	public void AutopilotPresetFromTheOverlayReachesTheReceiver ()
	{
		ModelControl mc = Fly ("TestHeli", null);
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
		ModelControl mc = Fly ("TestHeli", "throttleCurveThrottleHold -1 -1 -1 -1 -1");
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
}
