using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class StartTests
{
	// The start job: level 0 (the Context object) loads the content on a background thread and then
	// leads on to the main menu, built from the player's scene table.
	[Fact]
	public void StartReachesTheMainMenu ()
	{
		string data = Path.Combine (Path.GetTempPath (), "starttest-" + Path.GetRandomFileName ());
		Scenes.Start (data);
		Assert.Equal (Context.LEVEL_START, Application.loadedLevel);

		Stopwatch clock = Stopwatch.StartNew ();
		while (!(Application.loadedLevel == Context.LEVEL_MENU && Drawn ("Start")) && clock.Elapsed.TotalSeconds < 20) {
			PlayerLoop.Frame ();
			Thread.Sleep (5);
		}

		Assert.Equal (Context.LEVEL_MENU, Application.loadedLevel);
		Assert.True (Drawn ("Start"));
		Assert.True (Drawn ("Model: Trainer Heli"));
		Assert.True (Drawn ("Field: Flying Field"));
	}

	static bool Drawn (string text)
	{
		foreach (GUI.Control c in GUI.controls)
			if (c.kind == "Button" && c.text == text)
				return true;
		return false;
	}
}
