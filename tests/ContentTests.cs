/*
 * Content and loading: an item's settings, the product id files written from the product lists,
 * and an imported model's sounds, each through the game's own classes.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class ContentTests : IDisposable
{
	public void Dispose ()
	{
		TestGame.DeleteData ();
	}

	// A field's params.txt as the game reads it into its item, on a device with a comma-decimal
	// locale: decimal points still give their numbers, and a field that names no land flag is
	// open to every kind of model (all four flags 1).
	[Fact]
	public void ItemSettingsReadDecimalPointsAndMissingLandFlags ()
	{
		CultureInfo old = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
		try {
			GameItem field = new GameItem ();
			field.paramLines = new[] { "conentType 3", "windCoef 0.75", "modelStartPos 0.5 -1.25 3" };
			Assert.Equal (0.75f, field.getParamNum ("windCoef"));
			Assert.Equal (new Vector3 (0.5f, -1.25f, 3), field.getParamVect (Vector3.zero, "modelStartPos", 0));
			Assert.Equal (new[] { 1f, 1f, 1f, 1f }, new[] { field.landHeliFlag, field.landPlaneFlag, field.landBoatFlag, field.landCarFlag });
		} finally {
			CultureInfo.CurrentCulture = old;
		}
	}

	// The product lists under Assets/Resources/ProductID give each listed field its productId.txt
	// in the field's own folder.
	[Fact]
	public void ProductIdsLandInTheListedFieldFolders ()
	{
		Context ctx = TestGame.StartToMenu (TestGame.NewData ());
		string root = TestGame.NewData (), cwd = Directory.GetCurrentDirectory ();
		string res = Path.Combine (root, "Assets", "Resources");
		Directory.CreateDirectory (Path.Combine (res, "ProductID"));
		Directory.CreateDirectory (Path.Combine (res, "landscapes", "Lake"));
		File.WriteAllText (Path.Combine (res, "ProductID", ctx.landscapeList), "land.lake common/Landscapes/Lake\n");
		try {
			Directory.SetCurrentDirectory (root);
			new UpdateProducts ().update (ctx);
		} finally {
			Directory.SetCurrentDirectory (cwd);
		}
		Assert.Equal ("land.lake", File.ReadAllLines (Path.Combine (res, "landscapes", "Lake", "productId.txt")) [0]);
	}

	// An imported heli whose wavdata folder holds only its blade sound: the blade plays, though
	// the other four sounds failed to load.
	[Fact]
	public void ImportedModelPlaysTheSoundsItHas ()
	{
		ModelControl first = TestGame.FlyImported ("TestHeli", null);
		string wav = Path.Combine (Application.persistentDataPath, "TestHeli", "wavdata");
		Directory.CreateDirectory (wav);
		File.WriteAllBytes (Path.Combine (wav, "blade.wav"), new byte[0]);
		// Back to the menu and flown again, so the model is built with its sound.
		TestGame.Click ("Menu");
		TestGame.Frames (() => TestGame.Drawn ("Button", "Start"));
		TestGame.Click ("Start");
		Context ctx = Context.getContext ();
		TestGame.Frames (() => Application.loadedLevel == Context.LEVEL_PLAY && ctx.model != null
			&& ctx.model.GetComponent<ModelControl> () != first && BladePlaying (ctx.model));
		Assert.Equal (Context.LEVEL_PLAY, Application.loadedLevel);
		Assert.True (BladePlaying (ctx.model));
	}

	static bool BladePlaying (GameObject model)
	{
		foreach (AudioSource a in model.GetComponentsInChildren<AudioSource> ())
			if (a.clip != null && a.clip.name == "blade" && a.isPlaying)
				return true;
		return false;
	}
}
