/*
 * The flight model's inputs: a user airfoil file read as a physics part reads it (Airfoil.readAirfoils
 * on the model's folder), the parameter files read under a comma-decimal locale, and the rotor's
 * damping settings on the flown TestHeli of tests/models.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class FlightModelTests : IDisposable
{
	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	// The built-in user-airfoil tables: positive lift angles, lift, drag angles, drag.
	const string LiftAngles = "0 5 10 16 20 25 30 45 50 60 80 90 100 120 130 135 150 155 160 164 170 175 180";
	const string Lift = "0 0.49 0.80 0.7 0.75 0.85 1 1.1 1.05 0.9 0.35 0 0.35 0.9 1.05 1.1 1.0 0.85 0.75 0.7 0.8 0.49 0";
	const string DragAngles = "0 10 11 20 25 30 50 60 70 80 90 100 110 120 130 150 155 160 169 170 180";
	const string Drag = "0 0.02 0.11 0.30 0.40 0.6 1.30 1.5 1.7 1.8 1.81 1.8 1.7 1.5 1.30 0.6 0.40 0.30 0.11 0.02 0";

	// Writes DATA/Foil/NAME.txt and reads it as PhysicsProp.Init does for airfoilDataName NAME.
	static Airfoil ReadAirfoil (string data, string name, params string[] lines)
	{
		Directory.CreateDirectory (Path.Combine (data, "Foil"));
		File.WriteAllLines (Path.Combine (data, "Foil", name + ".txt"), lines);
		Airfoil af = new Airfoil ();
		af.readAirfoils (data, "Foil", name);
		Assert.Equal (3, af.getAirfoilIndex ());
		return af;
	}

	// A lift line shorter than its angle line, or angles that do not start at 0, break the table's
	// rules: the file's table is refused and the built-in one stays (lift 0.645 at 7.5 degrees).
	[Fact]
	public void UserAirfoilTableThatBreaksItsRulesIsRefused ()
	{
		string data = TestGame.NewData ();
		Airfoil af = ReadAirfoil (data, "short", "// lift line one value short", LiftAngles, Lift.Substring (0, Lift.LastIndexOf (' ')));
		Assert.Equal (0.645f, af.computeLiftCoef (7.5f), 3);

		af = ReadAirfoil (data, "from5", "5 10 180", "0.5 0.8 0");
		Assert.Equal (0.196f, af.computeLiftCoef (2), 3);
		Assert.Equal (0.645f, af.computeLiftCoef (7.5f), 3);
	}

	// A wing and a tail that name different user airfoils each fly on their own table.
	[Fact]
	public void UserAirfoilsOfTwoPartsKeepTheirOwnTables ()
	{
		string data = TestGame.NewData ();
		Airfoil wing = ReadAirfoil (data, "wing", "0 5 180", "0 0.6 0");
		Airfoil tail = ReadAirfoil (data, "tail", "0 5 180", "0 0.3 0");
		Assert.Equal (0.6f, wing.computeLiftCoef (5), 3);
		Assert.Equal (0.3f, tail.computeLiftCoef (5), 3);
	}

	// Parameter files and airfoil files write a decimal point; a device whose locale writes a comma
	// reads them the same.
	[Fact]
	public void ParametersAndAirfoilReadTheSameUnderACommaLocale ()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
		try {
			// The model's parts read their blocks through ParamsRecord.
			ModelControl mc = TestGame.FlyImported ("TestHeli", null);
			Assert.Equal (0.05f, mc.body.inertiaTensor.x, 4);
			Assert.Equal (0.05f, mc.body.inertiaTensor.z, 4);

			ModelParams mp = new ModelParams ();
			mp.loadParams (File.ReadAllLines (Path.Combine (AppContext.BaseDirectory, "models", "TestHeli", "params.txt")));
			Assert.Equal (0.1f, mp.getParamNum ("mainrotor", "rotor", "propMass"), 4);
			Assert.Equal (new Vector3 (0.05f, 0.05f, 0.05f), mp.getParamVect ("params", "params", "inertiaTensor", 0));

			Airfoil af = ReadAirfoil (TestGame.NewData (), "foil", LiftAngles, Lift, DragAngles, Drag);
			Assert.Equal (0.645f, af.computeLiftCoef (7.5f), 3);
			Assert.Equal (0.194f, af.computeDragCoef (15), 3);
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	// The heli's rotor damps its turning with propDampCoef, so a roll stops soon after the aileron is
	// let go; a positive dampRotDegSec fades that down to propDampCoef1 (here 0) while the model turns
	// faster than that many degrees a second, so the roll goes on.
	[Fact]
	public void RotorDampingFadesOutAboveDampRotDegSec ()
	{
		float damped = TurnRateAfterARoll ("");
		float faded = TurnRateAfterARoll ("dampRotDegSec 10\n");
		Assert.True (damped < 0.5f, "turn rate, damped " + damped);
		Assert.True (faded > 1.5f, "turn rate, faded " + faded);
	}

	// The turn rate after a lift-off at full throttle, 0.2 s of aileron and 0.1 s with the stick let
	// go, with propDampCoef 2, propDampCoef1 0 and rotorAdd in the rotor's block.
	static float TurnRateAfterARoll (string rotorAdd)
	{
		// paramsAdd goes into the transmitter block: close it, add a second mainrotor.rotor block
		// (loadParams merges it into the first), and open the transmitter block again.
		ModelControl mc = TestGame.FlyImported ("TestHeli", "#end tx\n#begin mainrotor.rotor\npropDampCoef 2\npropDampCoef1 0\n" + rotorAdd + "#end rotor\n#begin transmitter.tx");
		Input.SetAxis ("Throttle1", 1);
		Input.SetAxis ("Throttle1NG", 1);
		Frames (100);
		Input.SetAxis ("Aileron1", 1);
		Frames (10);
		Input.SetAxis ("Aileron1", 0);
		Frames (5);
		return mc.localAngularVelocity.magnitude;
	}

	static void Frames (int n)
	{
		for (int i = 0; i < n; i++)
			PlayerLoop.Frame ();
	}
}
