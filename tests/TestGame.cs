/*
 * What the tests that run the game share: a data folder of their own, the start from the
 * player's scene table up to the main menu, and an imported model of tests/models flown the way
 * a player does (picked in the menu, then its "Start").
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public static class TestGame
{
	static readonly List<string> dataDirs = new List<string> ();

	// A new data folder's path; DeleteData deletes it.
	public static string NewData ()
	{
		string data = Path.Combine (Path.GetTempPath (), "testgame-" + Path.GetRandomFileName ());
		dataDirs.Add (data);
		return data;
	}

	public static void DeleteData ()
	{
		foreach (string d in dataDirs)
			Directory.Delete (d, true);
		dataDirs.Clear ();
	}

	// Starts the game from its start scene on the data folder and runs it up to the main menu.
	public static Context StartToMenu (string data)
	{
		Scenes.Start (data);
		Assert.Equal (Context.LEVEL_START, Application.loadedLevel);
		// The content loads on a thread; then the start scene goes on to the menu.
		Frames (() => Application.loadedLevel == Context.LEVEL_MENU && Drawn ("Button", "Start"));
		Assert.Equal (Context.LEVEL_MENU, Application.loadedLevel);
		Assert.True (Drawn ("Button", "Start"));
		return Context.getContext ();
	}

	// Lays the folder tests/models/model in the data folder as an imported model; paramsAdd, when
	// given, goes into the transmitter block of its params.txt.
	public static void ImportModel (string data, string model, string paramsAdd)
	{
		string dir = Path.Combine (data, model);
		Directory.CreateDirectory (dir);
		foreach (string f in Directory.GetFiles (Path.Combine (AppContext.BaseDirectory, "models", model)))
			File.Copy (f, Path.Combine (dir, Path.GetFileName (f)));
		// Context.loadDownloadedModels lists an imported folder only when it has a picture.
		File.WriteAllBytes (Path.Combine (dir, "image.jpg"), new byte[0]);
		if (paramsAdd != null) {
			string p = Path.Combine (dir, "params.txt");
			File.WriteAllText (p, File.ReadAllText (p).Replace ("#begin transmitter.tx", "#begin transmitter.tx\n" + paramsAdd));
		}
	}

	// Imports the model into a new data folder, starts the game with the gamepad/keyboard
	// controller chosen, picks the model in the menu, clicks "Start" and waits for the play level
	// to build it.
	public static ModelControl FlyImported (string model, string paramsAdd)
	{
		string data = NewData ();
		ImportModel (data, model, paramsAdd);
		// The main menu saves this choice: 2 reads the gamepad/keyboard axes "Aileron1", "Throttle1" ...
		Application.persistentDataPath = data;
		PlayerPrefs.SetFloat ("controllerType", 2);
		PlayerPrefs.Save ();

		Context ctx = StartToMenu (data);
		Assert.Equal (2, ctx.controllerType);

		int found = -1;
		for (int i = 0; i < ctx.modelItems.Length; i++)
			if (ctx.modelItems [i].loadMethod == 1 && ctx.modelItems [i].modelDirName == model)
				found = i;
		Assert.True (found >= 0, model + " is not in the model list");
		ctx.curModel = found;
		GameObject menuModel = ctx.model;
		Assert.Equal ("clicked Start", Program.Run ("click Start"));
		for (int i = 0; i < 50 && (Application.loadedLevel != Context.LEVEL_PLAY || ctx.model == null || ctx.model == menuModel); i++)
			PlayerLoop.Frame ();
		Assert.Equal (Context.LEVEL_PLAY, Application.loadedLevel);
		Assert.NotNull (ctx.ctl);
		ModelControl mc = ctx.model.GetComponent<ModelControl> ();
		Assert.NotNull (mc);
		Assert.Equal (model, mc.modelDirName);
		Assert.False (mc.body.isKinematic);
		return mc;
	}

	// Frames until done holds, at most 20 seconds.
	public static void Frames (Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew ();
		while (!done () && clock.Elapsed.TotalSeconds < 20) {
			PlayerLoop.Frame ();
			Thread.Sleep (5);
		}
	}

	// Clicks the control drawn with this text (IMGUI or uGUI) as the player's "click" does; the
	// frame after draws the page the click leads to.
	public static void Click (string text)
	{
		Assert.Equal ("clicked " + text, Program.Run ("click " + text));
	}

	public static bool Drawn (string kind, string text)
	{
		foreach (GUI.Control c in GUI.controls)
			if (c.kind == kind && c.text == text)
				return true;
		return false;
	}

	public static Button UIButton (string text)
	{
		foreach (Button b in PlayerLoop.Active<Button> ()) {
			Text t = b.GetComponentInChildren<Text> ();
			if (t != null && t.text == text)
				return b;
		}
		return null;
	}
}
