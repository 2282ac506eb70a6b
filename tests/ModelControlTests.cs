/*
 * Flies the small models of tests/models (TestHeli, TestPlane: boxes in AC3D and a params.txt)
 * the way a player does: the folder lies in the data folder as an imported model, the game starts
 * from its start scene with the gamepad/keyboard controller chosen, the model is picked and the
 * play level is loaded, where LevelMenu builds it through Context.instantiateModel and
 * instantiateModelEvneRo. The sticks are the input axes the Controller reads, which reach the
 * model through GamePadControl and SimTransmiter.
 * The engine stand-in has no ground contact: a model falls from its start, so heights and speeds
 * are compared after the rotor or prop has spun up, and against a run with the throttle low.
 */
using System;
using UnityEngine;
using Xunit;

public class ModelControlTests : IDisposable
{
	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	// The Controller reads the throttle from "Throttle1NG" in stick modes 2 and 4, from "Throttle1"
	// in modes 1 and 3. A positive "Aileron1" is the stick to the right.
	static void Sticks (float throttle, float aileron)
	{
		Input.SetAxis ("Throttle1", throttle);
		Input.SetAxis ("Throttle1NG", throttle);
		Input.SetAxis ("Aileron1", aileron);
	}

	static void Run (float seconds)
	{
		int n = (int)Math.Round (seconds / PlayerLoop.frameTime);
		for (int i = 0; i < n; i++)
			PlayerLoop.Frame ();
	}

	[Fact]
	public void HeliThrottleSpinsTheRotorAndLifts ()
	{
		ModelControl mc = TestGame.FlyImported ("TestHeli", null);
		Assert.Equal (0, mc.modelType);
		Assert.Equal (Context.M_HELI, mc.ctx.mType);
		Sticks (1, 0);
		Run (2);
		float y2 = mc.transform.position.y;
		Run (2);
		float high = mc.transform.position.y;
		Assert.True (mc.rpm > 0.9f, "rotor rpm " + mc.rpm);
		Assert.True (mc.body.velocity.y > 1, "climb " + mc.body.velocity.y);
		Assert.True (high > y2 + 2, "height " + y2 + " -> " + high);

		mc = TestGame.FlyImported ("TestHeli", null);
		Sticks (-1, 0);
		Run (2);
		y2 = mc.transform.position.y;
		Run (2);
		float low = mc.transform.position.y;
		Assert.True (mc.rpm < 0.05f, "rotor rpm " + mc.rpm);
		Assert.True (mc.body.velocity.y < -10, "fall " + mc.body.velocity.y);
		Assert.True (low < y2 - 10, "height " + y2 + " -> " + low);
		Assert.True (high > low + 20, "throttle high " + high + ", low " + low);
	}

	[Fact]
	public void PlaneThrottleDrivesItForwardAndAileronRollsIt ()
	{
		// Forward: the speed over the ground along the heading the model started with.
		ModelControl mc = TestGame.FlyImported ("TestPlane", null);
		Assert.Equal (1, mc.modelType);
		Assert.Equal (Context.M_PLANE, mc.ctx.mType);
		Vector3 heading = Vector3.Scale (mc.transform.forward, new Vector3 (1, 0, 1)).normalized;
		Sticks (1, 0);
		Run (2);
		float fast = Vector3.Dot (mc.body.velocity, heading);
		Assert.True (mc.rpm > 0.9f, "prop rpm " + mc.rpm);
		Assert.True (fast > 5, "forward speed " + fast);

		mc = TestGame.FlyImported ("TestPlane", null);
		heading = Vector3.Scale (mc.transform.forward, new Vector3 (1, 0, 1)).normalized;
		Sticks (-1, 0);
		Run (2);
		float slow = Vector3.Dot (mc.body.velocity, heading);
		Assert.True (mc.rpm < 0.3f, "prop rpm " + mc.rpm);
		Assert.True (slow < 2, "forward speed " + slow);

		// Unity turns a positive angle about the forward axis from right towards up: a roll to the
		// left. The stick to the right must roll the model right (right wing down).
		mc = TestGame.FlyImported ("TestPlane", null);
		Sticks (1, 1);
		Run (2);
		Assert.True (-mc.localAngularVelocity.z > 1, "roll rate " + mc.localAngularVelocity.z);
		Assert.True (-mc.transform.right.y > 0.3f, "right wing height " + mc.transform.right.y);
	}
}
