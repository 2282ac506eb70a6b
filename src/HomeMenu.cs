/*
 * Draws the home screen's menus with Unity's immediate-mode GUI and moves the player between them.
 * Update watches Escape and the exit flag, while OnGUI scales a 600x400 design canvas to the real
 * screen and calls one screen-drawing method chosen by menuState. Each screen's buttons either
 * write a choice into the shared Context object (control mode, skill, land object, crash test) and
 * change menuState, or load another level. Layout positions are written as fractions of the design
 * canvas and turned into canvas units by getX and getY.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
public class HomeMenu : MonoBehaviour {
	/// <summary>
	/// Shared settings object from Context.getContext; Start and OnGUI both return early while it
	/// is null.
	/// </summary>
	Context ctx;
	public GameObject landscape;
	/// <summary>
	/// Set by the exit screen's buttons during OnGUI and read by Update on a later frame.
	/// </summary>
	bool exitFlag;
	/// <summary>
	/// Starts on the home screen; Escape switches it to the exit screen, and the sub-screens set it
	/// to LEVEL_MENU or LEVEL_RESTRICTED.
	/// </summary>
	float menuState = Context.LEVEL_HOME;

	/// <summary>
	/// Design canvas size in GUI units; OnGUI's matrix scales it to the screen, so on a 1200x800
	/// screen each unit covers 2 pixels.
	/// </summary>
	float natWidth = 600.0f;
	float natHeight = 400.0f;
	
	void Awake() {

	}
	
	
	/// <summary>
	/// Spawns the landscape prefab at the origin with no rotation and turns this object to face the
	/// point (0,0,4), straight ahead along +Z.
	/// </summary>
	void Start() {
		ctx = Context.getContext ();
		if (ctx==null) return;
		
		GameObject.Instantiate (landscape,new Vector3 (0, 0,0 ), Quaternion.identity);
		transform.LookAt(new Vector3 (0,0,4));
	}


	void Update () {
		
		// Escape does not quit directly; it opens the exit screen, where Quit or the ad button set
		// exitFlag.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			menuState = Context.LEVEL_EXIT;
		}
		// The exit screen's Quit (and its ad button, after opening the ad's page) ends the app.
		if (exitFlag) {
			Application.Quit ();
		}
	}



	void OnGUI () 
	{
		ctx = Context.getContext ();
		if (ctx==null) return;
		// Scales the design canvas to the screen; on a 1920x1080 screen the factors are (3.2,
		// 2.7), so getX(0.5) = 300 lands at pixel 960.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(Screen.width / natWidth, Screen.height / natHeight, 1));
		ctx.updateResolution ();

		string tmpStr=String.Empty;
		string tmpText=String.Empty;

		// Only one screen is drawn per GUI pass, and a state that matches none of these branches
		// draws nothing.
		if (menuState == Context.LEVEL_HOME) {
			OnGUI_Main();
		}
		else if (menuState == Context.LEVEL_CTLMODE) {
			OnGUI_Controls();
		}
		else if (menuState == Context.LEVEL_CTLHELP) {
			OnGUI_ControlsHelp();
		}
		else if (menuState == Context.LEVEL_SKILL) {
			OnGUI_Skill();
		}
		else if (menuState == Context.LEVEL_EXIT) {
			OnGUI_Exit();
		}
	}

	void OnGUI_Main() {

		// Each button here leaves this scene by loading Context.LEVEL_MENU through
		// Application.LoadLevel.
		if (GUI.Button(new Rect(getX (0.1f), getY (0.65f), getX (0.2f), getY (0.05f)), "Planes")) {
			Application.LoadLevel(Context.LEVEL_MENU);
		}

		if (GUI.Button(new Rect(getX (0.4f), getY (0.65f), getX (0.2f), getY (0.05f)), "Helis")) {
			Application.LoadLevel(Context.LEVEL_MENU);
		}

		if (GUI.Button(new Rect(getX (0.7f), getY (0.65f), getX (0.2f), getY (0.05f)), "Boats")) {
			Application.LoadLevel(Context.LEVEL_MENU);
		}

	}

	/// <summary>
	/// Boats get two choices, stored in controlModeBoat as 6 for throttle on the left and 5 for
	/// throttle on the right, and the method returns early. Other models get controller Modes 1 to
	/// 4 in controlMode. Any choice sets menuState to LEVEL_MENU.
	/// </summary>
	void OnGUI_Controls() {
		
		if (ctx.mType == Context.M_BOAT) {
			if (GUI.Button (new Rect (getX (0.1f), getY (0.45f), getX (0.3f), getY (0.1f)), "Throttle on Left")) {
				ctx.controlModeBoat = 6;
				menuState = Context.LEVEL_MENU;
			}
			
			if (GUI.Button (new Rect (getX (0.6f), getY (0.45f), getX (0.3f), getY (0.1f)), "Throttle on Right")) {
				ctx.controlModeBoat = 5;
				menuState = Context.LEVEL_MENU;
			}

			return;
		}
		
		if (GUI.Button(new Rect(getX (0.15f), getY (0.2f), getX (0.3f), getY (0.1f)), "Controller: Mode1")) {
			ctx.controlMode = 1;
			menuState = Context.LEVEL_MENU;
		}
		
		if (GUI.Button(new Rect(getX (0.15f), getY (0.4f), getX (0.3f), getY (0.1f)), "Controller: Mode2")) {
			ctx.controlMode = 2;
			menuState = Context.LEVEL_MENU;
		}
		
		if (GUI.Button(new Rect(getX (0.55f), getY (0.2f), getX (0.3f), getY (0.1f)), "Controller: Mode3")) {
			ctx.controlMode = 3;
			menuState = Context.LEVEL_MENU;
		}
		
		if (GUI.Button(new Rect(getX (0.55f), getY (0.4f), getX (0.3f), getY (0.1f)), "Controller: Mode4")) {
			ctx.controlMode = 4;
			menuState = Context.LEVEL_MENU;
		}
	}
	
	/// <summary>
	/// Explains each half of the screen as large buttons, and pressing any of them or Go Back sets
	/// LEVEL_MENU. c1 is the left text and c2 the right. For boats, mode 5 puts the rudder on the
	/// left and the throttle on the right, and mode 6 swaps them. For modes 1 to 4, the stick roles
	/// are filled in below. Any other mode value leaves both texts empty.
	/// </summary>
	void OnGUI_ControlsHelp() {

		string c1=string.Empty;
		string c2=string.Empty;
		string c3=string.Empty;
		
		if (ctx.mType == Context.M_BOAT) {
			if (ctx.controlModeBoat == 5) {
				c1="Rudder Control Area\n\nSlide sideways controls steering";
				c2="Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}
			if (ctx.controlModeBoat == 6) {
				c2="Rudder Control Area\n\nSlide sideways controls steering";
				c1="Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}
			c3 = "RC Boats use Throttle and Rudder.";
			
			if (GUI.Button (new Rect (getX (0.2f), getY (0.1f), getX (0.6f), getY (0.2f)), c3)) {
				menuState = Context.LEVEL_MENU;
			}
			
			if (GUI.Button (new Rect (getX (0.01f), getY (0.39f), getX (0.4f), getY (0.6f)), c1)) {
				menuState = Context.LEVEL_MENU;
			}
			
			if (GUI.Button (new Rect (getX (0.59f), getY (0.39f), getX (0.4f), getY (0.6f)), c2)) {
				menuState = Context.LEVEL_MENU;
			}
			if (GUI.Button (new Rect (getX (0.42f), getY (0.89f), getX (0.16f), getY (0.1f)), "Go Back")) {
				menuState = Context.LEVEL_MENU;
			}
			return;
		}

		if (ctx.controlMode == 1) {
			c1="Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Elevator\nSideways - Rudder";
			c2="Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
		}	
		if (ctx.controlMode == 2) {
			c1="Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Throttle\nSideways - Rudder";
			c2="Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
		}	
		if (ctx.controlMode == 3) {
			c1="Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
			c2="Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Throttle\nSideways - Rudder";
		}	
		if (ctx.controlMode == 4) {
			c1="Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
			c2="Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Elevator\nSideways - Rudder";
		}	
		
		if (ctx.mType == Context.M_BOAT) {
			c3 = "RC Boats use only Throttle and Rudder.\nUse controller Mode1 or Mode4 for 2 stick control,\nor use controller Mode2 or Mode3 for 1 stick control.";

			if (GUI.Button (new Rect (getX (0.2f), getY (0.1f), getX (0.6f), getY (0.2f)), c3)) {
				menuState = Context.LEVEL_MENU;
			}
		}
		
		if (GUI.Button (new Rect (getX (0.01f), getY (0.39f), getX (0.4f), getY (0.6f)), c1)) {
			menuState = Context.LEVEL_MENU;
		}
		
		if (GUI.Button (new Rect (getX (0.59f), getY (0.39f), getX (0.4f), getY (0.6f)), c2)) {
			menuState = Context.LEVEL_MENU;
		}
		if (GUI.Button (new Rect (getX (0.42f), getY (0.89f), getX (0.16f), getY (0.1f)), "Go Back")) {
			menuState = Context.LEVEL_MENU;
		}
	}
	
	/// <summary>
	/// Skill levels 1 and 2 can always be chosen. Level 3 is saved only when ctx.version is
	/// VER_PAID; otherwise the state moves to LEVEL_RESTRICTED and curSkill stays unchanged.
	/// </summary>
	void OnGUI_Skill() {
		if (GUI.Button(new Rect(getX (0.35f), getY (0.2f), getX (0.3f), getY (0.1f)), ctx.sName1)) {
			ctx.curSkill=1;
			menuState = Context.LEVEL_MENU;
		}
		
		if (GUI.Button(new Rect(getX (0.35f), getY (0.4f), getX (0.3f), getY (0.1f)), ctx.sName2)) {
			ctx.curSkill=2;
			menuState = Context.LEVEL_MENU;
		}
		
		if (GUI.Button(new Rect(getX (0.35f), getY (0.6f), getX (0.3f), getY (0.1f)), ctx.sName3)) {
			if (ctx.version == Context.VER_PAID) {
				ctx.curSkill=3;
				menuState = Context.LEVEL_MENU;
			}
			else {
				menuState = Context.LEVEL_RESTRICTED;
			}
		}
	}
	
	/// <summary>
	/// Works like the skill screen, but for land objects. Index 0 is open to every version, and
	/// indexes 1 and 2 need VER_PAID. These indexes start at 0, while skill levels start at 1.
	/// </summary>
	void OnGUI_LandObjects() {
		
		if (GUI.Button(new Rect(getX (0.35f), getY (0.2f), getX (0.3f), getY (0.1f)), ctx.oName1)) {
			ctx.curLandobject=0;
			menuState = Context.LEVEL_MENU;
		}
		
		if (GUI.Button(new Rect(getX (0.35f), getY (0.4f), getX (0.3f), getY (0.1f)), ctx.oName2)) {
			if (ctx.version == Context.VER_PAID) {
				ctx.curLandobject=1;
				menuState = Context.LEVEL_MENU;
			}
			else {
				menuState = Context.LEVEL_RESTRICTED;
			}
		}
		
		if (GUI.Button(new Rect(getX (0.35f), getY (0.6f), getX (0.3f), getY (0.1f)), ctx.oName3)) {
			if (ctx.version == Context.VER_PAID) {
				ctx.curLandobject=2;
				menuState = Context.LEVEL_MENU;
			}
			else {
				menuState = Context.LEVEL_RESTRICTED;
			}
		}
		

		
		// The label is built from the value before this pass; GUI.Toggle returns the possibly
		// flipped value, which is stored straight back in ctx.crashTest.
		string s8=string.Empty;
		if (ctx.crashTest) {
			s8="Blades Crash Test On";
		}
		else {
			s8="Blades CrashTest Off";
		}
		
		ctx.crashTest = GUI.Toggle(new Rect(getX (0.42f), getY (0.9f), getX (0.3f), getY (0.1f)), ctx.crashTest, s8);

		
		
	}
	


	
	/// <summary>
	/// The ad button opens ctx.addURL and sets exitFlag. Back returns to the home screen and Quit
	/// sets exitFlag, and when the version is not VER_PAID, both first open the other link held in
	/// Context.
	/// </summary>
	void OnGUI_Exit () {
		
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(Screen.width / natWidth, Screen.height / natHeight, 1));
		
		ctx=Context.getContext();

		if (GUI.Button (new Rect (getX (0.2f), getY (0.2f), getX (0.6f), getY (0.4f)), ctx.addText)) {
			Application.OpenURL (ctx.addURL);
			Debug.Log ("add url "+ctx.addURL);
			exitFlag = true;
		}
		
		if (GUI.Button (new Rect (getX (0.2f), getY (0.7f), getX (0.2f), getY (0.1f)), "Back")) {
			if (ctx.version != Context.VER_PAID) {
				Application.OpenURL (ctx.evneroAndroidURL);
			}
			menuState = Context.LEVEL_HOME;
		}

		if (GUI.Button (new Rect (getX (0.6f), getY (0.7f), getX (0.2f), getY (0.1f)), "Quit")) {
			if (ctx.version != Context.VER_PAID) {
				Application.OpenURL (ctx.evneroAndroidURL);
			}
			exitFlag = true;
		}
	}


	
	/// <summary>
	/// Copies the skin's Label style before setting white text, so the shared skin is left as it
	/// was.
	/// </summary>
	private GUIStyle getLabelStyle() {
		GUIStyle style = GUI.skin.GetStyle("Label");
		return new GUIStyle(style) {
			normal = {textColor = new Color(1.0f,1.0f,1.0f,1.0f)},
			hover = {textColor = new Color(1.0f,1.0f,1.0f,1.0f)}
		};
	}
	

	

	/// <summary>
	/// Clamps the fraction to 0..1 before scaling, so getX(1.5) gives 600 and getX(-0.2) gives 0.
	/// </summary>
	private float getX(float f) {
		if (f < 0) f=0;
		if (f > 1.0f) f=1.0f;
		return natWidth*f;
	}
	/// <summary>
	/// Same clamp for height; getY(0.65) gives 260 of the 400 units.
	/// </summary>
	private float getY(float f) {
		if (f < 0) f=0;
		if (f > 1.0f) f=1.0f;
		return natHeight*f;
	}

}
