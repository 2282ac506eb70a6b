/*
 * The radio's parts (SimMixer, SimReceiver) in a flown model: TestPlane of tests/models, or a
 * variant of it written by ModelControlTests.FlyVariant, flown the way a player does. Their
 * outputs reach the motor and surfaces as the model's parameter blocks join them, and the
 * autopilot is set from the play level's overlay.
 */
using System;
using UnityEngine;
using Xunit;

public class RadioTests : IDisposable
{
	public void Dispose ()
	{
		new ModelControlTests ().Dispose ();
	}

	static void Sticks (float throttle, float aileron, float elevator, float rudder)
	{
		Input.SetAxis ("Throttle1", throttle);
		Input.SetAxis ("Throttle1NG", throttle);
		Input.SetAxis ("Aileron1", aileron);
		Input.SetAxis ("Elevator1", elevator);
		Input.SetAxis ("Elevator1NG", elevator);
		Input.SetAxis ("Rudder1", rudder);
	}

	// A mixer in speed mode (controlMode 1) feeds the motor: its window runs from 0 to 10 mph and
	// its ratio -1 turns it into a throttle that is full at rest and closed at 10 mph (4.47 m/s),
	// so at full stick the plane rolls along the field but stays under 10 mph.
	[Fact]
	public void SpeedModeMixerWindowIsInMilesPerHour ()
	{
		ModelControl mc = ModelControlTests.FlyVariant ("TestPlane", "TestPlaneMixer", false,
			"#begin motor.motor\ninputThrotName rx\ninputThrotType receiver\ninputThrotChanel 3",
			"#begin mixer.mix\ninput1Name rx\ninput1Type receiver\ninput1Chanel 3\ncontrolMode 1\n" +
			"mode1LowSpeedMPH 0\nmode1HighSpeedMPH 10\nmode1LinkRatio -1\n#end mix\n\n" +
			"#begin motor.motor\ninputThrotName mix\ninputThrotType mixer\ninputThrotChanel 1");
		Sticks (1, 0, 0, 0);
		float top = 0;
		for (int i = 0; i < 250; i++) {
			PlayerLoop.Frame ();
			top = Math.Max (top, mc.body.velocity.magnitude);
		}
		Assert.True (mc.body.velocity.magnitude > 1, "speed " + mc.body.velocity.magnitude);
		Assert.True (top < 4.47f, "top speed " + top);
	}

	// The plane autopilot's auto ailerons and auto hover each have their own loop: with the plane
	// held in a nose-high attitude, turning hover on leaves the aileron output as it was, and
	// turning the ailerons on leaves the hover's rudder output as it was.
	[Fact]
	public void PlaneAutopilotLoopsDoNotShareState ()
	{
		float[] both = HeldAttitude (50, 100), ailerons = HeldAttitude (50, 0), hover = HeldAttitude (0, 100);
		Assert.NotEqual (0, ailerons [0], 3);
		Assert.NotEqual (0, hover [1], 3);
		Assert.Equal (ailerons [0], both [0], 4);
		Assert.Equal (hover [1], both [1], 4);
	}

	// Sets the autopilot on the overlay's plane page (sliders: auto ailerons, auto elevator, auto
	// hover, prop damping, 3D gyro), holds the plane still in the air with its local -x axis
	// tilted up, and gives the receiver's aileron and rudder outputs a second later.
	static float[] HeldAttitude (float autoAilerons, float autoHover)
	{
		ModelControl mc = TestGame.FlyImported ("TestPlane", null);
		Sticks (0, 0, 0, 0);
		TestGame.Click ("AP:Off");
		float[] sliders = {autoAilerons, 0, autoHover, 0, 0};
		for (int i = 0; i < sliders.Length; i++)
			Program.Run ("slider " + i + " " + sliders [i]);
		PlayerLoop.Frame ();
		TestGame.Click ("Set On");
		Vector3 up = new Vector3 (-0.8f, 0.5f, 0.3f).normalized;
		mc.body.isKinematic = true;
		mc.transform.position += new Vector3 (0, 3, 0);
		mc.transform.rotation = Quaternion.AngleAxis (Vector3.Angle (up, Vector3.up), Vector3.Cross (up, Vector3.up));
		for (int i = 0; i < 50; i++)
			PlayerLoop.Frame ();
		SimReceiver rx = mc.getReceivers () [0];
		return new float[] {rx.getControlData (1), rx.getControlData (4)};
	}
}
