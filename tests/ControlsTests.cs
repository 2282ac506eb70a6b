/*
 * The touch controls of the play level, fed the way a touch screen feeds them: the touches are set
 * in the engine stand-in's Input and frames are run.
 */
using System;
using UnityEngine;
using Xunit;

public class ControlsTests : IDisposable
{
	public void Dispose ()
	{
		Input.touches.Clear ();
		TestGame.DeleteData ();
	}

	static Touch Finger (int id, float x, float y)
	{
		return new Touch { fingerId = id, position = new Vector2 (x, y) };
	}

	// A drag goes on being measured from where its finger came down while a second finger rests on
	// the screen, and is reported as a swipe.
	[Fact]
	public void SwipeFollowsTheDragWhileASecondFingerRests ()
	{
		TestGame.FlyImported ("TestHeli", null);
		SwipeControl swipe = PlayerLoop.Active<SwipeControl> () [0];
		Input.touches.Add (Finger (0, 200, 300));
		Input.touches.Add (Finger (1, 1000, 500));
		PlayerLoop.Frame ();
		for (int x = 250; x <= 520; x += 30) {
			Input.touches [0] = Finger (0, x, 300);
			PlayerLoop.Frame ();
		}
		Assert.Equal (320f / Screen.width, swipe.position.x, 3);
		Assert.Equal (0, swipe.position.y, 3);
		Assert.Equal (SwipeControl.SWIPE_RIGHT, swipe.getSwipe ());
	}
}
