using System;
using UnityEngine;
using Xunit;

public class StartTests : IDisposable
{
	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	// The start job: level 0 (the Context object) loads the content on a background thread and then
	// leads on to the main menu, built from the player's scene table.
	[Fact]
	public void StartReachesTheMainMenu ()
	{
		TestGame.StartToMenu (TestGame.NewData ());
		Assert.Equal (Context.LEVEL_MENU, Application.loadedLevel);
		Assert.True (TestGame.Drawn ("Button", "Start"));
		Assert.True (TestGame.Drawn ("Button", "Model: Trainer Heli"));
		Assert.True (TestGame.Drawn ("Button", "Field: Flying Field"));
	}
}
