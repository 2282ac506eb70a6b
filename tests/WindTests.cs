using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class WindTests : IDisposable
{
	readonly string oldDataPath = Application.dataPath;

	public void Dispose ()
	{
		Application.dataPath = oldDataPath;
		TestGame.DeleteData ();
	}

	[Fact]
	public void SteadyWindTurnsWithItsDirection ()
	{
		string dir = WindDir ();
		File.WriteAllLines (Path.Combine (dir, "Breeze.sc.txt"), new[] { ">script", ">name Breeze", ">desc", "steady breeze", "<desc", ">windef", "steady", "<windef" });
		File.WriteAllLines (Path.Combine (dir, "steady.df.txt"), new[] { ">rotation 0 0 0", ">position 0 0 0", ">windGen 4", "flat 1 1 10 1 1", "<windGen" });
		File.WriteAllLines (Path.Combine (dir, "flat.txt"), new[] { "0", "0 1", "1 1" });

		WindScript ws = WindCurve.loadScript ("wind", "Breeze");
		Assert.Equal ("Breeze", ws.name);
		Assert.Single (ws.winDef);

		Wind wind = new Wind (null);
		wind.windPath = "wind";
		wind.windScriptName = "Breeze";
		wind.loadFlag = 1;
		wind.calcWind (0.02f);

		Vector3 east = wind.getWindVect (new Vector3 (0, 1, 0));
		Assert.True (east.x > 0.1f);
		Assert.Equal (0, east.y, 3);
		Assert.Equal (0, east.z, 3);

		wind.windDir = 90;
		Vector3 turned = wind.getWindVect (new Vector3 (0, 1, 0));
		Assert.Equal (0, turned.x, 3);
		Assert.Equal (-east.x, turned.z, 3);
	}

	// A stream only 1 m wide (a mask across it) blows along itself, also when the wind's direction
	// or the definition's own rotation turns it: 5 m downwind the wind is the same, 5 m aside none.
	[Fact]
	public void TurnedStreamBlowsAlongItself ()
	{
		string dir = WindDir ();
		File.WriteAllLines (Path.Combine (dir, "Stream.sc.txt"), new[] { ">script", ">name Stream", ">desc", "a stream", "<desc", ">windef", "stream", "<windef" });
		File.WriteAllLines (Path.Combine (dir, "TurnedStream.sc.txt"), new[] { ">script", ">name Turned", ">desc", "a turned stream", "<desc", ">windef", "stream 2 0 45 0", "<windef" });
		File.WriteAllLines (Path.Combine (dir, "stream.df.txt"), new[] { ">rotation 0 0 0", ">position 0 0 0", ">windGen 2", "flat 0 1 10 0 0", "<windGen",
			">windMask", "flat 0 1 10 0 0", "flat 0 1 10 0 0", "bump 0 1 10 0 0 5 1", "<windMask" });
		File.WriteAllLines (Path.Combine (dir, "flat.txt"), new[] { "0", "0 1", "1 1" });
		File.WriteAllLines (Path.Combine (dir, "bump.txt"), new[] { "0", "0 0.45 0.5 0.55 1", "0 0 1 0 0" });

		foreach (string script in new[] { "Stream", "TurnedStream" }) {
			Wind wind = new Wind (null);
			wind.windScriptName = script;
			wind.loadFlag = 1;
			wind.calcWind (0.02f);
			wind.windDir = script == "Stream" ? 45 : 0;
			Vector3 at = new Vector3 (0, 1, 0);
			Vector3 w = wind.getWindVect (at);
			Assert.True (w.magnitude > 1, script + " " + w);
			Vector3 along = w.normalized * 5, aside = Vector3.Cross (w.normalized, Vector3.up) * 5;
			Assert.Equal (w.magnitude, wind.getWindVect (at + along).magnitude, 3);
			Assert.Equal (0, wind.getWindVect (at + aside).magnitude, 3);
		}
	}

	// A compound curve ramps from its start to its end level over its whole time (here 0 to 1 over
	// 4 s, its child 4 s long), and numbers with a decimal point read the same in any culture.
	[Fact]
	public void CompoundCurveRampsOverItsTimeInAnyCulture ()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
			string dir = WindDir ();
			File.WriteAllLines (Path.Combine (dir, "Ramp.sc.txt"), new[] { ">script", ">name Ramp", ">desc", "a rising wind", "<desc", ">windef", "ramp", "<windef" });
			File.WriteAllLines (Path.Combine (dir, "ramp.df.txt"), new[] { ">rotation 0 0 0", ">position 0 0 0", ">windGen 2.5", "rise 1 1 4 0 1 0 1", "<windGen" });
			File.WriteAllLines (Path.Combine (dir, "rise.txt"), new[] { "1", "half 0.5 4 0 0" });
			File.WriteAllLines (Path.Combine (dir, "half.txt"), new[] { "0", "0 0.5 1", "0.5 0.5 0.5" });

			Wind wind = new Wind (null);
			wind.windScriptName = "Ramp";
			wind.loadFlag = 1;
			wind.calcWind (2);
			// Half way up the ramp (0.5) plus the child's 0.5 x 0.5, times 2.5 m/s.
			Assert.Equal (2.5f * 0.75f, wind.getWindVect (Vector3.zero).x, 3);
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	// A wind folder under a new data folder that Resources reads.
	static string WindDir ()
	{
		string data = TestGame.NewData ();
		string dir = Path.Combine (data, "Resources", "wind");
		Directory.CreateDirectory (dir);
		Application.dataPath = data;
		return dir;
	}

	// The Trainer's fuselage drag carries it with the wind: the same climb drifts downwind in
	// Steady Wind and not in No Wind. Steady Wind's vector (4, 0, 0) is where the wind comes from,
	// so the air moves towards -x.
	[Fact]
	public void SteadyWindDriftsTheTrainer ()
	{
		Vector3 windy = Climb ("Steady Wind"), calm = Climb (null);
		Assert.True (windy.x < -2, "drift " + windy);
		Assert.True (new Vector2 (calm.x, calm.z).magnitude < 0.01f, "drift " + calm);
	}

	// Starts the game with the gamepad/keyboard controller chosen, picks the wind in the menu (null:
	// the first start's No Wind) and gives where the Trainer is after three seconds at full throttle.
	static Vector3 Climb (string wind)
	{
		string data = TestGame.NewData ();
		Application.persistentDataPath = data;
		PlayerPrefs.SetFloat ("controllerType", 2);
		PlayerPrefs.Save ();
		TestGame.StartToMenu (data);
		if (wind != null) {
			TestGame.Click ("Wind: No Wind");
			TestGame.Click (wind);
			TestGame.Click ("Select");
		}
		TestGame.Click ("Start");
		Program.Run ("axis Throttle1 1");
		Program.Run ("axis Throttle1NG 1");
		Program.Run ("frames 150");
		return Context.getContext ().model.transform.position;
	}
}
