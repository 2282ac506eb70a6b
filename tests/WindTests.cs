using System;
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
		string data = TestGame.NewData ();
		string dir = Path.Combine (data, "Resources", "wind");
		Directory.CreateDirectory (dir);
		File.WriteAllLines (Path.Combine (dir, "Breeze.sc.txt"), new[] { ">script", ">name Breeze", ">desc", "steady breeze", "<desc", ">windef", "steady", "<windef" });
		File.WriteAllLines (Path.Combine (dir, "steady.df.txt"), new[] { ">rotation 0 0 0", ">position 0 0 0", ">windGen 4", "flat 1 1 10 1 1", "<windGen" });
		File.WriteAllLines (Path.Combine (dir, "flat.txt"), new[] { "0", "0 1", "1 1" });
		Application.dataPath = data;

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
