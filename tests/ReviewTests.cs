using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ReviewTests : IDisposable
{
	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	[Fact]
	public void FeedbackPanelSubmitsClosesAndThePromptStaysAway ()
	{
		string data = TestGame.NewData ();
		// The review schedule MainMenu keeps: armed, due at a use time already past.
		Directory.CreateDirectory (data);
		File.WriteAllText (Path.Combine (data, "PlayerPrefs.txt"), "Review1\t1 -10 3600\n");

		Scenes.Start (data);
		TestGame.Frames (() => TestGame.UIButton ("No") != null);
		TestGame.Click ("No");
		Assert.Null (TestGame.UIButton ("Yes"));
		TestGame.Frames (() => TestGame.UIButton ("Submit") != null);
		PlayerLoop.Active<InputField> () [0].text = "too hard to hover";
		TestGame.Click ("Submit");

		Assert.Null (TestGame.UIButton ("Submit"));
		TestGame.Frames (() => TestGame.Drawn ("Button", "Start"));
		for (int i = 0; i < 100; i++)
			PlayerLoop.Frame ();
		Assert.True (TestGame.Drawn ("Button", "Start"));
		Assert.Null (TestGame.UIButton ("Yes"));
		Assert.StartsWith ("0", PlayerPrefs.GetString ("Review1").Trim ());
	}
}
