/*
 * Flies the small models of tests/models (TestHeli, TestPlane: boxes in AC3D and a params.txt)
 * the way a player does: the folder lies in the data folder as an imported model, the game starts
 * from its start scene with the gamepad/keyboard controller chosen, the model is picked and the
 * play level is loaded, where LevelMenu builds it through Context.instantiateModel and
 * instantiateModelEvneRo. The sticks are the input axes the Controller reads, which reach the
 * model through GamePadControl and SimTransmiter. The model starts on the field's floor, which
 * holds it through its colliders (the plane's wheels through their gear).
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ModelControlTests : IDisposable
{
	static readonly List<string> variants = new List<string> ();

	public void Dispose ()
	{
		TestGame.DeleteData ();
		foreach (string v in variants)
			Directory.Delete (v, true);
		variants.Clear ();
	}

	// Writes a variant of the model of tests/models under the name given, each pair of strings
	// replaced in its params.txt (its .ac files too when ac is set), and gives its folder.
	static string Variant (string model, string name, bool ac, params string[] replace)
	{
		string from = Path.Combine (AppContext.BaseDirectory, "models", model);
		string dir = Path.Combine (AppContext.BaseDirectory, "models", name);
		Directory.CreateDirectory (dir);
		variants.Add (dir);
		foreach (string f in Directory.GetFiles (from)) {
			string text = File.ReadAllText (f);
			if (ac || f.EndsWith ("params.txt"))
				for (int i = 0; i + 1 < replace.Length; i += 2)
					text = text.Replace (replace [i], replace [i + 1]);
			File.WriteAllText (Path.Combine (dir, Path.GetFileName (f)), text);
		}
		return dir;
	}

	// Flies such a variant.
	public static ModelControl FlyVariant (string model, string name, bool ac, params string[] replace)
	{
		Variant (model, name, ac, replace);
		return TestGame.FlyImported (name, null);
	}

	// The Controller reads the throttle from "Throttle1NG" in stick modes 2 and 4, from "Throttle1"
	// in modes 1 and 3, the elevator likewise. A positive "Aileron1" is the stick to the right.
	static void Sticks (float throttle, float aileron, float elevator)
	{
		Input.SetAxis ("Throttle1", throttle);
		Input.SetAxis ("Throttle1NG", throttle);
		Input.SetAxis ("Aileron1", aileron);
		Input.SetAxis ("Elevator1", elevator);
		Input.SetAxis ("Elevator1NG", elevator);
	}

	static void Run (float seconds)
	{
		int n = (int)Math.Round (seconds / PlayerLoop.frameTime);
		for (int i = 0; i < n; i++)
			PlayerLoop.Frame ();
	}

	// Resting on the field, full throttle lifts the heli; with the throttle off it comes back down
	// onto the field and stops there. The time it flew counts as use.
	[Fact]
	public void HeliLiftsOffTheFieldAndLandsBackOnIt ()
	{
		ModelControl mc = TestGame.FlyImported ("TestHeli", null);
		Assert.Equal (0, mc.modelType);
		Assert.Equal (Context.M_HELI, mc.ctx.mType);
		Sticks (-1, 0, 0);
		Run (1);
		float ground = mc.transform.position.y;
		Run (1);
		Assert.Equal (ground, mc.transform.position.y, 3);
		Assert.Equal (0, mc.body.velocity.y, 3);

		Sticks (1, 0, 0);
		Run (4);
		Assert.True (mc.rpm > 0.9f, "rotor rpm " + mc.rpm);
		Assert.True (mc.transform.position.y > ground + 2, "height " + ground + " -> " + mc.transform.position.y);
		Assert.True (mc.ctx.getTotalUseTime () > 0);

		Sticks (-1, 0, 0);
		Run (6);
		Assert.True (mc.rpm < 0.05f, "rotor rpm " + mc.rpm);
		Assert.Equal (ground, mc.transform.position.y, 1);
		Assert.Equal (0, mc.body.velocity.magnitude, 2);
		Assert.Equal (0, mc.ctx.crashFlag);
	}

	// Rolled over onto its rotor (aileron held), the heli crashes: the rotor stops, the crash sound
	// has played, and three seconds on the play level freezes.
	[Fact]
	public void HeliRolledOntoItsRotorCrashes ()
	{
		ModelControl mc = TestGame.FlyImported ("TestHeli", null);
		Sticks (0, 1, 0);
		Run (2);
		Assert.NotEqual (0, mc.ctx.crashFlag);
		Assert.Equal (1, mc.mainRotorCrash);
		Assert.Equal (3, mc.modelCrash);
		Assert.True (mc.rpm < 0.05f, "rotor rpm " + mc.rpm);
		Run (4);
		Assert.Equal (0, Time.timeScale);
	}

	[Fact]
	public void PlaneThrottleDrivesItForwardAndAileronRollsIt ()
	{
		// With the throttle low the plane stays where it stands on its wheels.
		ModelControl mc = TestGame.FlyImported ("TestPlane", null);
		Assert.Equal (1, mc.modelType);
		Assert.Equal (Context.M_PLANE, mc.ctx.mType);
		Vector3 start = mc.transform.position;
		Sticks (-1, 0, 0);
		Run (2);
		Assert.True (mc.rpm < 0.3f, "prop rpm " + mc.rpm);
		Assert.True (Vector3.Distance (start, mc.transform.position) < 0.05f, "moved " + start + " -> " + mc.transform.position);

		// Full throttle and up elevator: it rolls along the field on its wheels and takes off.
		mc = TestGame.FlyImported ("TestPlane", null);
		start = mc.transform.position;
		Vector3 heading = mc.transform.forward;
		Sticks (1, 0, 1);
		Run (2);
		Assert.True (mc.rpm > 0.7f, "prop rpm " + mc.rpm);
		Assert.True (Vector3.Dot (mc.body.velocity, heading) > 3, "forward speed " + mc.body.velocity);
		Assert.Equal (start.y, mc.transform.position.y, 1);
		Run (3);
		Assert.True (mc.transform.position.y > start.y + 2, "height " + start.y + " -> " + mc.transform.position.y);

		// Unity turns a positive angle about the forward axis from right towards up: a roll to the
		// left. The stick to the right must roll the model right (right wing down).
		Sticks (1, 1, 0);
		Run (1);
		Assert.True (-mc.localAngularVelocity.z > 1, "roll rate " + mc.localAngularVelocity.z);
		Assert.True (-mc.transform.right.y > 0.3f, "right wing height " + mc.transform.right.y);
	}

	// The plane rests on its main gear (maingear1, maingear2) and its nose gear (nosegear); each
	// takes the spring of its own kind, so a stiffer spring holds its own gear higher.
	[Fact]
	public void PlaneGearTakesTheSpringOfItsKind ()
	{
		float[] main = new float[3];
		float[] nose = new float[3];
		string[][] springs = {
			new string[0],
			new string[] {"mainGearSpring 300", "mainGearSpring 1000"},
			new string[] {"noseGearSpring 300", "noseGearSpring 1000"}
		};
		for (int i = 0; i < springs.Length; i++) {
			ModelControl mc = FlyVariant ("TestPlane", "TestPlaneGear" + i, false, springs [i]);
			Sticks (-1, 0, 0);
			Run (4);
			main [i] = mc.transform.Find ("fmodel/gearL_mov/gearL_rot/maingear1").position.y;
			nose [i] = mc.transform.Find ("fmodel/nose_mov/nose_rot/nosegear").position.y;
		}
		Assert.True (main [1] > main [0] + 0.002f, "main gear 300: " + main [0] + ", 1000: " + main [1]);
		Assert.True (nose [2] > nose [0] + 0.002f, "nose gear 300: " + nose [0] + ", 1000: " + nose [2]);
	}

	// A plane on wheels made of lift surfaces (advanced 2, jointCreate 1: a node whose name holds
	// "wheel", found in body.ac too): at rest with the throttle low its wheels brake; with the
	// throttle open they let go, so the plane rolls and its wheels turn.
	[Fact]
	public void PlaneWheelBrakesLetGoWhenTheThrottleOpens ()
	{
		string wheel = "advanced 2\njointCreate 1\njointCreateAxis 1\njointAttachToName fuse\n" +
			"wheelRadiusCoef 2\nwheelSuspCoef 2\nwheelSpring 300\nwheelDamping 0.6\n";
		string dir = Variant ("TestPlane", "TestPlaneWheels", true,
			"gearL.", "wheelL.", "gearR.", "wheelR.", "nose.", "wheelN.",
			"#begin gear.gearL\nmainGearSpring 300\nmainGearBounce 0.6\n#end gearL", "#begin liftsurface.wheelL\n" + wheel + "#end wheelL",
			"#begin gear.gearR\nmainGearSpring 300\nmainGearBounce 0.6\n#end gearR", "#begin liftsurface.wheelR\n" + wheel + "#end wheelR",
			"#begin gear.nose\nnoseGearSpring 300\n#end nose", "#begin liftsurface.wheelN\n" + wheel + "#end wheelN");
		File.Move (Path.Combine (dir, "body.ac"), Path.Combine (dir, "colbody.ac"));
		File.Copy (Path.Combine (dir, "fmodel.ac"), Path.Combine (dir, "body.ac"));
		ModelControl mc = TestGame.FlyImported ("TestPlaneWheels", null);
		Transform w = mc.transform.Find ("body/wheelL_mov/wheelL_rot/maingear1");
		Vector3 start = mc.transform.position;
		Sticks (-1, 0, 0);
		Run (1);
		Assert.True (Vector3.Distance (start, mc.transform.position) < 0.05f, "moved " + start + " -> " + mc.transform.position);

		Sticks (1, 0, 0);
		Run (2);
		Assert.True (mc.body.velocity.magnitude > 3, "speed " + mc.body.velocity);
		Assert.True (Vector3.Angle (w.localRotation * Vector3.up, Vector3.up) > 10, "wheel turned " + w.localEulerAngles);
	}
}
