/*
 * The menus run the way the player runs them: the game starts from its start scene up to the main
 * menu, a menu's level is loaded as its button does, and its buttons are clicked and keys pressed
 * with the player's commands (Program.Run).
 */
using System;
using UnityEngine;
using Xunit;

public class MenuTests : IDisposable
{
	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	// Escape on the home screen opens the exit page: its Back returns to the home screen, its
	// Quit ends the game.
	[Fact]
	public void HomeExitPageGoesBackOrQuits ()
	{
		TestGame.StartToMenu (TestGame.NewData ());
		Application.LoadLevel (Context.LEVEL_HOME);
		TestGame.Frames (() => TestGame.Drawn ("Button", "Planes"));
		Program.Run ("key Escape");
		Assert.False (TestGame.Drawn ("Button", "Planes"));
		TestGame.Click ("Back");
		Assert.True (TestGame.Drawn ("Button", "Planes"));

		Program.Run ("key Escape");
		TestGame.Click ("Quit");
		Assert.True (PlayerLoop.quitRequested);
	}
}
