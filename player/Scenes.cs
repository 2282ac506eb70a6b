/*
 * The engine's part of the start: the scenes the game's levels are built from (each level's objects,
 * from the names its scripts look up), the input axes the game's input settings define, and the
 * data folders. Scenes.Start builds level 0 (the Context object), which leads on to the menu.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	// The axes the game reads: the calibration channels X1..X20 and the keyboard/gamepad sticks.
	static readonly string[] axes = { "Aileron1", "Elevator1", "Elevator1NG", "Throttle1", "Throttle1NG", "Rudder1" };

	public static void Start (string dataDir)
	{
		PlayerLoop.Reset ();
		Application.dataPath = FindAssets ();
		Application.persistentDataPath = Path.GetFullPath (dataDir);
		Directory.CreateDirectory (Application.persistentDataPath);
		for (int i = 1; i <= 20; i++)
			Input.SetAxis ("X" + i, 0);
		foreach (string a in axes)
			Input.SetAxis (a, 0);

		PlayerLoop.RegisterLevel (Context.LEVEL_START, StartLevel);
		PlayerLoop.RegisterLevel (Context.LEVEL_MENU, () => {
			Make ("Camera", typeof(Camera), typeof(MainMenu));
			Make ("DirectionalLight");
		});
		PlayerLoop.RegisterLevel (Context.LEVEL_PLAY, Play);
		PlayerLoop.RegisterLevel (Context.LEVEL_PURCHASE, () => {
			Make ("Camera", typeof(Camera), typeof(PurchaseMenu));
			// a cube primitive: mesh, renderer and its default material, which shows the item's image
			Make ("Cube", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer> ().material = new Material (Shader.Find ("Standard"));
		});
		PlayerLoop.RegisterLevel (Context.LEVEL_HOME, () => Make ("Camera", typeof(Camera), typeof(HomeMenu)));
		PlayerLoop.RegisterLevel (Context.LEVEL_CONTROLLER_SETUP, () => {
			Make ("Camera", typeof(Camera), typeof(ControllerMenu));
			Make ("Controller", typeof(Controller));
			Sticks ();
		});
		PlayerLoop.RegisterLevel (Context.LEVEL_IMPORT, () => {
			Make ("Camera", typeof(Camera), typeof(ImportMenu));
			Make ("DirectionalLight");
		});
		PlayerLoop.RegisterLevel (Context.LEVEL_SIGNIN, () => Make ("Camera", typeof(Camera), typeof(SignInMenu)));
		PlayerLoop.LoadLevelNow (Context.LEVEL_START);
	}

	// The Context object, with the default floor its scene hands it.
	static void StartLevel ()
	{
		Make ("Context", typeof(Context)).GetComponent<Context> ().floorObject1 = (GameObject)Resources.Load ("landscapes/Common/FloorObject");
	}

	static void Play ()
	{
		Make ("GameCamera", typeof(Camera), typeof(LookAtCamera), typeof(ScreenShot));
		Make ("CloseUpCam", typeof(Camera), typeof(CloseUpCam));
		Make ("Controller", typeof(Controller), typeof(LevelMenu), typeof(SwipeControl));
		Sticks ();
		Make ("CamLJS", typeof(Camera), typeof(CamStickControl));
		Make ("CamRJS", typeof(Camera), typeof(CamStickControl));
		Make ("DirectionalLight");
		Context ctx = Context.getContext ();
		if (ctx != null && (ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR))
			Make ("WorldControl", typeof(WorldControl));
	}

	static void Sticks ()
	{
		Make ("LStickBase", typeof(GUITexture));
		Make ("RStickBase", typeof(GUITexture));
		Make ("LStick", typeof(GUITexture), typeof(Joystick));
		Make ("RStick", typeof(GUITexture), typeof(Joystick));
	}

	static GameObject Make (string name, params Type[] components)
	{
		GameObject go = new GameObject (name);
		foreach (Type t in components)
			go.AddComponent (t);
		return go;
	}

	// The repository's Assets folder, above the program's own folder.
	static string FindAssets ()
	{
		for (DirectoryInfo d = new DirectoryInfo (AppContext.BaseDirectory); d != null; d = d.Parent)
			if (Directory.Exists (Path.Combine (d.FullName, "Assets", "Resources")))
				return Path.Combine (d.FullName, "Assets");
		throw new DirectoryNotFoundException ("Assets/Resources not found above " + AppContext.BaseDirectory);
	}
}
