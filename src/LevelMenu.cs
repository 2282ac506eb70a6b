/*
 * Runs the in-play overlay of a level. Update sets the scene up once the shared Context and its
 * controller exist, advances the challenge clocks, handles crashes and maps Escape to leaving.
 * OnGUI scales drawing to the design resolution and picks a screen from ctx.gType. The screens
 * share fields: start holds the challenge phase, balTot and balPop count targets through addBaloon
 * and popBaloon, and menuState1 swaps the normal panel for an autopilot page. Autopilot values go
 * from the model's GameItem into fields through getAPValues, are edited there, then saved and sent
 * to the receivers by setAPValues.
 */
using UnityEngine;


public class LevelMenu : MonoBehaviour
{
	Context ctx;
	/// <summary>
	/// Copied from ctx.gType every Update and used by OnGUI to choose a screen; it starts at the
	/// default game type, so an OnGUI before the first Update draws the normal panel.
	/// </summary>
	float menuState = Context.G_DEFAULT;
	/// <summary>
	/// Starts at 1 and is only ever set to 0 in this class, so once the stick help panels are
	/// dismissed they stay hidden for the life of this component.
	/// </summary>
	float showStickHelp = 1;
	Quaternion rot;
	Vector3 pos;
	ScreenShot pic = new ScreenShot();
	bool stickMoved = false;
	/// <summary>
	/// Seconds since init, advanced in Update; the challenge screens reset it to 0 on setup and
	/// read it for the three-second countdown.
	/// </summary>
	float time1;
	/// <summary>
	/// Seconds since the last handled crash, with -1 meaning no crash yet. handleModelCrash sets it
	/// to 0 and grows it, and OnGUI_Default shows the crash panel once it passes 2.
	/// </summary>
	float time = -1;
	/// <summary>
	/// Recording steps run only when enableRecording is set; isMyRecording is 1 when this instance
	/// started the shared recording, so only that instance stops it.
	/// </summary>
	bool enableRecording=false;
	float isMyRecording;
	/// <summary>
	/// Stays 0 until init has finished, and Update calls init while it is 0.
	/// </summary>
	float inited = 0;
	WorldControl wc;
	int i;
	
	float menuState1; // Menu state of main selection
	Texture2D bg1; // The autopilot screens' box background, made once
	/// <summary>
	/// Values of menuState1 that open the heli and plane autopilot pages; 0 shows the normal panel.
	/// </summary>
	public static int M_APSETTINGS1 = 1; // Heli AP Settings
	public static int M_APSETTINGS2 = 2; // Plane AP Settings
	float apLevel = 1; 
	float skill;
	float cam = 1;
	float bShift;
	int balPop;
	int balTot;
	int timeSec;
	/// <summary>
	/// Challenge clock in seconds; timeSec is its whole-second truncation, set at the end of every
	/// Update.
	/// </summary>
	float timeSecF;
	float lapTime;
	/// <summary>
	/// Static, so the best lap survives the scene reloads that Reset causes; 999 is the no-time-yet
	/// value and hides the best-time text.
	/// </summary>
	static float bestTime = 999;
	float autoPilotOn;
	float cyclicGyroCoef;
	float levelCoef;
	float stopCoef;
	float autoHeight;
	float autoAileronCoef;
	float autoElevatorCoef;
	float planeHoverCoef;
	float propDampingCoef;
	/// <summary>
	/// Last freeze state passed to modelFreese; the call only acts when the requested state differs
	/// from it.
	/// </summary>
	bool frState;

	/// <summary>
	/// Challenge phase: 0 not set up, 5 counting down, 1 running, 2 finished.
	/// </summary>
	float start;
	int lev;
	/// <summary>
	/// Toggled between 0 and 1 by the Jstk/Tilt buttons; 0 selects control source 0 and 1 selects
	/// control source 2.
	/// </summary>
	float ctrlMode;
	/// <summary>
	/// Counts this scene load for the ad manager and sets the game camera to clear nothing until
	/// init switches it to skybox. The real setup waits for init, which Update runs once the
	/// context and controller exist.
	/// </summary>
	void Start ()
	{
		inited = 0;
		ctx = Context.getContext ();
		ctx.addMan.loadCount++;
		GameObject.Find ("GameCamera").GetComponent<Camera> ().clearFlags = CameraClearFlags.Nothing;
		Debug.Log ("====>>>>showingAdds=" + ctx.addMan.showingAdds + " totalPurch=" + ctx.totalPurchased + " addFreq=" + ctx.addMan.addFreq + " loadCount=" + ctx.addMan.loadCount + " TotalUseTime=" + ctx.getTotalUseTime ());
	}

	/// <summary>
	/// One-time level setup called from Update. If the context is missing it returns with inited
	/// still 0, so a later Update retries. It resets the lake level, creates the model and
	/// landscape, zeroes both clocks, loads the stored autopilot values and writes them straight
	/// back, which also saves them and pushes them to the model's receivers. The ad manager gets
	/// one update with its last argument true before inited is set to 1.
	/// </summary>
	void init ()
	{
		start = 0;
		// The camera switches to skybox before the null check, so this also happens on a call that
		// then returns early.
		GameObject.Find ("GameCamera").GetComponent<Camera> ().clearFlags = CameraClearFlags.Skybox;
		ctx = Context.getContext ();
		if (ctx == null) {// Not ready yet
			return;
		}
		ctx.lakeLevel = ctx.lakeLevelStart;
		ctx.instantiateModel ();
		ctx.instantiateLandscape ();
		timeSecF = 0;
		time1 = 0;
		ctx.showControlSticks = ctx.showInplaySticks;
		// Loading and then saving at once makes the receivers get the stored autopilot settings at
		// level start.
		getAPValues ();
		setAPValues ();
		RenderSettings.ambientLight = new Color (0.5f, 0.5f, 0.5f);
		if (enableRecording) {
			// Only one recording runs at a time: if ctx.isRecording is already 1, this instance
			// leaves it alone and will not stop it.
			if (ctx.isRecording == 0) {
				isMyRecording = 1;
				ctx.isRecording = 1;
				Everyplay.StartRecording ();
			} else {
				isMyRecording = 0;
			}
		}
		ctx.addMan.Update (Time.deltaTime, Context.LEVEL_PLAY, true);
		inited = 1;
	}

	/// <summary>
	/// Hides the on-screen control sticks when the level object goes away; init turned them on from
	/// showInplaySticks.
	/// </summary>
	void OnDestroy ()
	{
		ctx.showControlSticks = 0;
	}
	
	/// <summary>
	/// Per-frame driver. It fetches the context, does nothing until the controller exists, and lets
	/// the ad manager run first; while the ad is in ADD_STATE3 the rest is skipped, so neither init
	/// nor any clock advances. It then runs init once, caches the world control, advances time1,
	/// checks for a crash and handles Escape before updating the challenge timers.
	/// </summary>
	void Update ()
	{		
		ctx = Context.getContext ();
		if (ctx == null) {
			return;
		}
		if (ctx.ctl == null) {
			return;
		}
		ctx.addMan.Update (Time.deltaTime, Context.LEVEL_PLAY, false);
		if (ctx.addMan.addState == ctx.addMan.ADD_STATE3) {// In ad show state
			return; // don't progress time
		}
		if (inited == 0) {
			init ();
		}
		if (wc == null) {
			// Cached once found; OnGUI_Balpop2 also tries to fill it, and target mode waits while
			// it is null.
			wc = ctx.getGX ().getWorldControl ();
		}
		time1 += Time.deltaTime;
		handleModelCrash ();
		// Escape stops this instance's recording first, then leaves: the boats app goes to the
		// purchase screen, every other app to the main menu.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (enableRecording) {
				if (isMyRecording == 1) {
					isMyRecording = 0;
					ctx.isRecording = 0;
					Everyplay.StopRecording ();
				}
			}
			if (ctx.modelType == Context.APP_BOATS1) {
				Application.LoadLevel (Context.LEVEL_PURCHASE);
			} else {
				Application.LoadLevel (Context.LEVEL_MENU);
			}
		}
		{
			// Read every frame, so a change of ctx.gType switches the screen on the next OnGUI.
			menuState = ctx.gType;
		}
		// Balloon mode: the clock runs only while start is 1 and balloons remain. When the last
		// one pops the phase becomes 2 and the lap is kept; with 10 added and 10 popped, 0 remain
		// and the run ends at the current timeSecF.
		if (menuState == Context.G_BALPOP1) {
			if (start == 1 && balTot - balPop > 0) {
				timeSecF += Time.deltaTime;
			}
			if (start == 1 && balTot - balPop <= 0) {
				start = 2;
				lapTime = timeSecF;
				if (lapTime < bestTime) {
					bestTime = lapTime;
				}
			}
		}
		// Target mode: the clock runs every frame whatever the phase, and the start button or
		// countdown resets it to 0. Clearing all targets marks the current sector completed on
		// each frame; only when the world control then reports the whole level completed does the
		// run finish and the lap get compared with the best.
		if (menuState == Context.G_BALPOP2) {
			if (wc == null) {
				return;
			}
			timeSecF += Time.deltaTime;

			if (start == 1 && balTot - balPop <= 0) {
				wc.curLevel.curSector.sectorCompleted = true;
				if (wc.curLevel.levelCompleted) {
					start = 2;
					lapTime = timeSecF;
					if (lapTime < bestTime) {
						bestTime = lapTime;
					}
				}
			}
		}
		// Truncates toward zero, so 12.9 seconds reads as 12.
		timeSec = (int)timeSecF;
	}

	/// <summary>
	/// Draws the overlay. It moves top widgets down by 9% of design height while a banner shows,
	/// handles the tap-to-exit replay mode, scales the GUI matrix so all coordinates below are in
	/// design units, then dispatches on menuState.
	/// </summary>
	void OnGUI ()
	{
		if (ctx == null) {// Not ready yet
			return;
		}
		if (ctx.addMan.bannerShown == 1) {
			bShift = getY (0.09f);
		} else {
			bShift = 0;
		}
		// In replay mode 3 only a tap in the top-left corner is handled: touch y is measured from
		// the screen bottom, so y above height minus 100 means the top 100 pixels. Any exception
		// from reading the touch is ignored, and the return skips all other drawing.
		if (ctx.demoMode == 3) { // tap replay
			try {
				Touch touch = Input.GetTouch (0);
				if (touch.position.x < 100) {
					if (touch.position.y > Screen.height - 100) {
						Application.LoadLevel (Context.LEVEL_MENU);
					} 
				}
			} catch (System.Exception ex) {
			}
			return;
		}
		// Scales x by Screen.width over the design width and y likewise, so every getX/getY
		// rectangle below is in design units and stretches to the real screen.
		GUI.matrix = Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, 
			new Vector3 (Screen.width / Context.getDesignWidth (), Screen.height / Context.getDesignHeight (), 1f));
		ctx.updateResolution ();
		ctx.setGUIStyle ();
		// Non-boat models in target mode get the plain panel while Update still times the targets,
		// so that test has to come before the plain Balpop2 branch.
		if (menuState == Context.G_DEFAULT) {
			OnGUI_Default ();
		} else if (ctx.mType != Context.M_BOAT && menuState == Context.G_BALPOP2) { // Off road allow now
			OnGUI_Default ();
		} else if (menuState == Context.G_BALPOP1) {
			OnGUI_Balpop1 ();
		} else if (menuState == Context.G_BALPOP2) {
			OnGUI_Balpop2 ();
		}
	}

	/// <summary>
	/// Counts one more target; the index is not used, so only the tally is kept and the targets
	/// left are balTot minus balPop.
	/// </summary>
	public void addBaloon (int i)
	{
		balTot = balTot + 1;
	}

	/// <summary>
	/// Counts one pop; a repeated call for the same index counts again.
	/// </summary>
	public void popBaloon (int i)
	{
		balPop = balPop + 1;
	}

	/// <summary>
	/// Zeroes both tallies so the remaining count starts again from 0.
	/// </summary>
	public void resetBaloons ()
	{
		balPop = 0;
		balTot = 0;
	}

	/// <summary>
	/// Returns a copy of the skin's label style with white normal and hover text, so callers can
	/// change alignment without touching the shared skin.
	/// </summary>
	GUIStyle getLabelStyle ()
	{ // White text
		GUIStyle gs = GUI.skin.GetStyle ("Label");
		return new GUIStyle (gs) {
			normal = { textColor = new Color (1, 1, 1, 1) },
			hover = { textColor = new Color (1, 1, 1, 1) },
		};
	}

	/// <summary>
	/// Sets one text color for the normal, hover and active states so a button keeps its color when
	/// pointed at or pressed.
	/// </summary>
	void setBColor (GUIStyle gs, Color c)
	{
		gs.normal.textColor = c;
		gs.hover.textColor = c;
		gs.active.textColor = c;
	}

	/// <summary>
	/// Copies the current model's autopilot settings into this component's fields after asking the
	/// GameItem to initialise them. With no GameItem for the current model the fields keep their
	/// old values.
	/// </summary>
	void getAPValues ()
	{
		GameItem gi = ctx.getModelGameItem (ctx.curModel);
		if (gi == null) {
			return;
		}
		gi.initAutoPilotValues ();
		autoPilotOn = gi.autoPilotOn;
		cyclicGyroCoef = gi.cyclicGyroCoef;
		apLevel = gi.apLevel;
		levelCoef = gi.levelCoef;
		stopCoef = gi.stopCoef;
		autoHeight = gi.autoHeight;
		autoAileronCoef = gi.autoAileronCoef;
		autoElevatorCoef = gi.autoElevatorCoef;
		planeHoverCoef = gi.planeHoverCoef;
		propDampingCoef = gi.propDampingCoef;
	}

	/// <summary>
	/// Reverse of getAPValues: writes the fields to the model's GameItem, saves them, then sends
	/// them to each receiver of the model. Heli models (modelType 0) get level, stop, gyro and auto
	/// height; plane models (1) get aileron, elevator, hover, prop damping and gyro. Percent values
	/// are divided by 100, so a levelCoef of 50 is sent as 0.5, while autoHeight and autoPilotOn go
	/// unscaled.
	/// </summary>
	void setAPValues ()
	{
		GameItem gi = ctx.getModelGameItem (ctx.curModel);
		if (gi == null) {
			return;
		}
		gi.autoPilotOn = autoPilotOn;
		gi.cyclicGyroCoef = cyclicGyroCoef;
		gi.apLevel = apLevel;
		gi.levelCoef = levelCoef;
		gi.stopCoef = stopCoef;
		gi.autoHeight = autoHeight;
		gi.autoAileronCoef = autoAileronCoef;
		gi.autoElevatorCoef = autoElevatorCoef;
		gi.planeHoverCoef = planeHoverCoef;
		gi.propDampingCoef = propDampingCoef;
		gi.saveAutoPilotValues ();
		// Send to model control if OK
		ModelControl mc = ctx.model.GetComponent<ModelControl> ();
		if (mc != null) {
			SimReceiver[] srs = mc.getReceivers();
			if (srs != null) {
				for(int i=0; i<srs.Length; i++) {
		        	if (mc.modelType == 0) { // Heli ap
						srs [i].setHeliAP (gi.autoPilotOn, gi.levelCoef / 100, gi.stopCoef / 100, gi.cyclicGyroCoef / 100, gi.autoHeight);
		        	}
		        	if (mc.modelType == 1) { // Plane ap
						srs [i].setPlaneAP (gi.autoPilotOn, gi.autoAileronCoef / 100, 
			               	gi.autoElevatorCoef / 100, gi.planeHoverCoef/100, 
							gi.propDampingCoef/100, gi.cyclicGyroCoef/100);
		        	}
				}
			}
		}	
	}

	/// <summary>
	/// Draws the heli autopilot page over a translucent box. Set On and Set Off close the page,
	/// unfreeze the model, push the values straight to the receivers and then save them through
	/// setAPValues. The preset buttons fill four values at once and mark their level yellow; the
	/// sliders and the Auto Height toggle then edit the fields frame by frame.
	/// </summary>
	void OnGUI_HeliAPSettings ()
	{
		float cWidth;
		cWidth = getX (0.01f);
		GUIStyle labelStyle = getLabelStyle ();
		labelStyle.alignment = TextAnchor.MiddleLeft;
		// These are the skin's own slider styles, not copies, so the sizes set here apply wherever
		// the skin's sliders are drawn.
		GUIStyle hSliderStyle = GUI.skin.GetStyle ("horizontalSlider");
		GUIStyle hSliderThumbStyle = GUI.skin.GetStyle ("horizontalSliderThumb");
		hSliderThumbStyle.fixedHeight = getY (0.03f);
		hSliderThumbStyle.fixedWidth = getX (0.03f);
		hSliderStyle.fixedHeight = getY (0.03f);

		GUIStyle s = GUI.skin.GetStyle ("Box");
		// Make a background box
		if (bg1 == null) bg1 = new Texture2D (1, 1, TextureFormat.ARGB32, false);
		bg1.SetPixel (0, 0, new Color (0.2f, 0.2f, 0.2f, 0.7f));
		bg1.Apply ();
		s.normal.background = bg1;

		GUI.Box (new Rect (getX (0.01f), getY (0.01f), getX (0.98f), getY (0.98f)), string.Empty, s);
		// Setting menuState1 to 0 closes the page, so OnGUI_Default draws the normal panel on the
		// next pass.
		if (GUI.Button (new Rect (getX (0.01f), getY (0.01f), getX (0.1f), getY (0.1f)), "Set On")) {
			menuState1 = 0;
			modelFreese (false);
			autoPilotOn = 1;
			ModelControl mc = ctx.model.GetComponent<ModelControl> ();
			SimReceiver[] srs = mc.getReceivers();
			if (srs != null) {
				for(int i=0; i<srs.Length; i++) {
		        	srs [i].setHeliAP (autoPilotOn, levelCoef / 100, stopCoef / 100, cyclicGyroCoef / 100, autoHeight);
				}
			}
			setAPValues ();
		}
		if (GUI.Button (new Rect (getX (0.01f), getY (0.12f), getX (0.1f), getY (0.1f)), "Set Off")) {
			menuState1 = 0;
			modelFreese (false);
			autoPilotOn = 0;
			ModelControl mc = ctx.model.GetComponent<ModelControl> ();
			SimReceiver[] srs = mc.getReceivers();
			if (srs != null) {
				for(int i=0; i<srs.Length; i++) {
		        	srs [i].setHeliAP (autoPilotOn, levelCoef / 100, stopCoef / 100, cyclicGyroCoef / 100, autoHeight);
				}
			}
			setAPValues ();
		}
		GUI.Label (new Rect (getX (0.200f), getY (0.040f), getX (0.7f), getY (0.2f)), 
			"Helicopter Auto Pilot (AP) will help you learn flying. " +
			"Use preset AP levels or set exact AP values as needed.", labelStyle);

		float yShift0 = getY (0.52f);
		float yShift0s = getY (0.010f);
		GUIStyle bs0 = GUI.skin.GetStyle ("Button");
		GUIStyle bs0a = new GUIStyle (bs0);
		setBColor (bs0a, Color.white);
		// Each preset button is drawn with the shared style recolored just before it: yellow when
		// apLevel matches that preset, white otherwise.
		if (apLevel == 1) {
			setBColor (bs0a, Color.yellow);
		} else {
			setBColor (bs0a, Color.white);
		}
		// Buttons step by 27% of design width from 10%, landing at 10%, 37% and 64%, each 25% wide
		// with 2% gaps.
		float xShift = 10.0f * cWidth;
		// Levels
		if (GUI.Button (new Rect (xShift, getY (0.30f), getX (0.25f), getY (0.1f)), "Beginner", bs0a)) {
			// Beginner gives full auto level and auto stop with auto height on; Intermediate
			// halves level and stop; Expert uses 25 each with full 3D gyro. None of the presets
			// changes autoPilotOn.
			apLevel = 1;
			levelCoef = 100;
			stopCoef = 100;
			cyclicGyroCoef = 0;
			autoHeight= 1;
		}
		if (apLevel == 2) {
			setBColor (bs0a, Color.yellow);
		} else {
			setBColor (bs0a, Color.white);
		}
		xShift += 27.0f * cWidth;
		if (GUI.Button (new Rect (xShift, getY (0.30f), getX (0.25f), getY (0.1f)), "Intermediate", bs0a)) {
			apLevel = 2;
			levelCoef = 50;
			stopCoef = 50;
			cyclicGyroCoef = 0;
			autoHeight= 0;
		}
		if (apLevel == 3) {
			setBColor (bs0a, Color.yellow);
		} else {
			setBColor (bs0a, Color.white);
		}
		xShift += 27.0f * cWidth;
		if (GUI.Button (new Rect (xShift, getY (0.30f), getX (0.25f), getY (0.1f)), "Expert", bs0a)) {
			apLevel = 3;
			levelCoef = 25;
			stopCoef = 25;
			cyclicGyroCoef = 100;
			autoHeight= 0;
		}
		setBColor (bs0a, Color.white);

		// Rows start at 52% of design height and step by 12%, each caption 6% above its slider, so
		// the sliders sit at 52%, 64% and 76% and the auto height row comes 8% later at 84%.
		GUI.Label (new Rect (getX (0.100f), yShift0 - 6 * yShift0s, getX (0.3f), getY (0.1f)), "Auto Level : " + (int)(levelCoef), labelStyle);
		GUI.Label (new Rect (getX (0.300f), yShift0 - 6 * yShift0s, getX (0.7f), getY (0.1f)), "Levels the model when sticks are released", labelStyle);
		// Slider range is 0 to 100; the caption shows the value truncated to an int.
		levelCoef = GUI.HorizontalSlider (new Rect (getX (0.100f), yShift0, getX (0.8f), getY (0.1f)), levelCoef, 0.0f, 100.0f, hSliderStyle, hSliderThumbStyle);
		yShift0 += 12 * yShift0s;
		GUI.Label (new Rect (getX (0.100f), yShift0 - 6 * yShift0s, getX (0.3f), getY (0.1f)), "Auto Stop : " + (int)(stopCoef), labelStyle);
		GUI.Label (new Rect (getX (0.300f), yShift0 - 6 * yShift0s, getX (0.7f), getY (0.1f)), "Stops the model when sticks are released", labelStyle);
		stopCoef = GUI.HorizontalSlider (new Rect (getX (0.100f), yShift0, getX (0.8f), getY (0.1f)), stopCoef, 0f, 100f, hSliderStyle, hSliderThumbStyle);
		yShift0 += 12 * yShift0s;
		GUI.Label (new Rect (getX (0.100f), yShift0 - 6 * yShift0s, getX (0.3f), getY (0.1f)), "3D Gyro : " + (int)(cyclicGyroCoef), labelStyle);
		GUI.Label (new Rect (getX (0.300f), yShift0 - 6 * yShift0s, getX (0.7f), getY (0.1f)), "From for flybar to 3D gyro head control (0-100)", labelStyle);
		cyclicGyroCoef = GUI.HorizontalSlider (new Rect (getX (0.100f), yShift0, getX (0.8f), getY (0.1f)), cyclicGyroCoef, 0.0f, 100.0f, hSliderStyle, hSliderThumbStyle);
		yShift0 += 8 * yShift0s;
		string astr = string.Empty;
		// autoHeight works as a flag: 0 shows Off, any other value shows On, and the button flips
		// it between 0 and 1.
		if (autoHeight == 0) {
			astr = "Off";
		} else {
			astr = "On";
		}
		labelStyle.alignment = TextAnchor.LowerLeft;
		GUI.Label (new Rect (getX (0.100f), yShift0, getX (0.2f), getY (0.1f)), "Auto Height:", labelStyle);
		if (GUI.Button (new Rect (getX (0.300f), yShift0, getX (0.1f), getY (0.1f)), astr)) {
			if (autoHeight == 0) {
				autoHeight = 1;
			} else {
				autoHeight = 0;
			}
		}
		GUI.Label (new Rect (getX (0.400f), yShift0, getX (0.6f), getY (0.1f)), "Keeps constant height at mid stick", labelStyle);
	}
	/// <summary>
	/// Plane version of the autopilot page, with five sliders and the same Set On, Set Off and
	/// preset behaviour as the heli page. Set On and Set Off also adjust the damping of each prop.
	/// </summary>
	void OnGUI_PlaneAPSettings ()
	{
		GUIStyle labelStyle = getLabelStyle ();
		labelStyle.alignment = TextAnchor.MiddleLeft;
		GUIStyle hSliderStyle = GUI.skin.GetStyle ("horizontalSlider");
		GUIStyle hSliderThumbStyle = GUI.skin.GetStyle ("horizontalSliderThumb");
		hSliderThumbStyle.fixedHeight = getY (0.03f);
		hSliderThumbStyle.fixedWidth = getX (0.03f);
		hSliderStyle.fixedHeight = getY (0.03f);
		GUIStyle s = GUI.skin.GetStyle ("Box");
		// Make a background box
		if (bg1 == null) bg1 = new Texture2D (1, 1, TextureFormat.ARGB32, false);
		bg1.SetPixel (0, 0, new Color (0.2f, 0.2f, 0.2f, 0.7f));
		bg1.Apply ();
		s.normal.background = bg1;
		GUI.Box (new Rect (getX (0.01f), getY (0.01f), getX (0.98f), getY (0.98f)), string.Empty, s);
		if (GUI.Button (new Rect (getX (0.01f), getY (0.01f), getX (0.1f), getY (0.1f)), "Set On")) {
			menuState1 = 0;
			modelFreese (false);
			autoPilotOn = 1;
			ModelControl mc = ctx.model.GetComponent<ModelControl> ();
			SimReceiver[] srs = mc.getReceivers();
			if (srs != null) {
				for(int i=0; i<srs.Length; i++) {
	        		srs [i].setPlaneAP (autoPilotOn, autoAileronCoef / 100, 
		               	autoElevatorCoef / 100, planeHoverCoef/100, 
						propDampingCoef/100, cyclicGyroCoef/100);
				}
			}
			// Prop damping adjustment runs from 1 at 0 to 5 at 100; the Expert preset's 25 gives 1
			// + 4 × 0.25 = 2.
			PhysicsProp[] pps = mc.getProps();
			if (pps != null) {
				for(int i=0; i<pps.Length; i++) {
	        		pps[i].setPropDampingAdjustment (1 + 4 * propDampingCoef / 100);
				}
			}
			setAPValues ();
		}
		if (GUI.Button (new Rect (getX (0.01f), getY (0.12f), getX (0.1f), getY (0.1f)), "Set Off")) {
			menuState1 = 0;
			modelFreese (false);
			autoPilotOn = 0;
			ModelControl mc = ctx.model.GetComponent<ModelControl> ();
			SimReceiver[] srs = mc.getReceivers();
			if (srs != null) {
				for(int i=0; i<srs.Length; i++) {
		        	srs [i].setPlaneAP (autoPilotOn, autoAileronCoef / 100, 
		               	autoElevatorCoef / 100, planeHoverCoef/100, 
						propDampingCoef/100, cyclicGyroCoef/100);
				}
			}
			PhysicsProp[] pps = mc.getProps();
			if (pps != null) {
				for(int i=0; i<pps.Length; i++) {
	        		// Set Off restores the neutral factor of 1 whatever the slider says.
	        		pps[i].setPropDampingAdjustment (1f);
				}
			}
			setAPValues ();
		}
		GUI.Label (new Rect (getX (0.200f), getY (0.040f), getX (0.7f), getY (0.2f)), 
			"Plane Auto Pilot (AP) will help you learn flying. " +
			"Use preset AP levels or set exact AP values as needed.", labelStyle);
		GUIStyle bs0 = GUI.skin.GetStyle ("Button");
		GUIStyle bs0a = new GUIStyle (bs0);
		setBColor (bs0a, Color.white);
		
		float cWidth;
		cWidth = getX (0.01f);
		float xShift = 5.0f * cWidth;
		float xShift1 = 20.0f * cWidth;

		if (apLevel == 1) {
			setBColor (bs0a, Color.yellow);
		} else {
			setBColor (bs0a, Color.white);
		}
		// This replaces the 5% value set above, so the plane buttons use the same 10%, 37% and 64%
		// columns as the heli page.
		xShift = 10.0f * cWidth;
		// Beginner sets 50 aileron and 100 elevator help, Intermediate 50 and 50, and Expert no
		// aileron or elevator help but 25 hover, 25 prop damping and gyro 1.
		if (GUI.Button (new Rect (xShift, getY (0.26f), getX (0.25f), getY (0.1f)), "Beginner", bs0a)) {
			apLevel = 1;
			autoAileronCoef = 50;
			autoElevatorCoef = 100;
			planeHoverCoef = 0;
			propDampingCoef = 0;
			cyclicGyroCoef = 0;
		}
		if (apLevel == 2) {
			setBColor (bs0a, Color.yellow);
		} else {
			setBColor (bs0a, Color.white);
		}
		xShift += 27.0f * cWidth;
		if (GUI.Button (new Rect (xShift, getY (0.26f), getX (0.25f), getY (0.1f)), "Intermediate", bs0a)) {
			apLevel = 2;
			autoAileronCoef = 50;
			autoElevatorCoef = 50;
			planeHoverCoef = 0;
			propDampingCoef = 0;
			cyclicGyroCoef = 0;
		}
		if (apLevel == 3) {
			setBColor (bs0a, Color.yellow);
		} else {
			setBColor (bs0a, Color.white);
		}
		xShift += 27.0f * cWidth;
		if (GUI.Button (new Rect (xShift, getY (0.26f), getX (0.25f), getY (0.1f)), "Expert", bs0a)) {
			apLevel = 3;
			autoAileronCoef = 0;
			autoElevatorCoef = 0;
			planeHoverCoef = 25;
			propDampingCoef = 25;
			cyclicGyroCoef = 1;
		}
		setBColor (bs0a, Color.white);

		// Five rows from 45% of design height in 12% steps put the sliders at 45%, 57%, 69%, 81%
		// and 93%, each caption 6% higher.
		float yShift0 = getY (0.45f);
		float yShift0s = getY (0.010f);
		GUI.Label (new Rect (getX (0.100f), yShift0 - 6 * yShift0s, getX (0.3f), getY (0.1f)), "Auto Ailerons: " + (int)(autoAileronCoef), labelStyle);
		GUI.Label (new Rect (getX (0.350f), yShift0 - 6 * yShift0s, getX (0.7f), getY (0.1f)), "Levels the wings when sticks are released", labelStyle);
		autoAileronCoef = GUI.HorizontalSlider (new Rect (getX (0.100f), yShift0, getX (0.8f), getY (0.1f)), autoAileronCoef, 0.0f, 100.0f, hSliderStyle, hSliderThumbStyle);
		yShift0 += 12 * yShift0s;
		GUI.Label (new Rect (getX (0.100f), yShift0 - 6 * yShift0s, getX (0.3f), getY (0.1f)), "Auto Elevator: " + (int)(autoElevatorCoef), labelStyle);
		GUI.Label (new Rect (getX (0.350f), yShift0 - 6 * yShift0s, getX (0.7f), getY (0.1f)), "Helps coordinated turns and height control", labelStyle);
		autoElevatorCoef = GUI.HorizontalSlider (new Rect (getX (0.100f), yShift0, getX (0.8f), getY (0.1f)), autoElevatorCoef, 0f, 100f, hSliderStyle, hSliderThumbStyle);
		yShift0 += 12 * yShift0s;
		GUI.Label (new Rect (getX (0.100f), yShift0 - 6 * yShift0s, getX (0.3f), getY (0.1f)), "Auto Hover : " + (int)(planeHoverCoef), labelStyle);
		GUI.Label (new Rect (getX (0.350f), yShift0 - 6 * yShift0s, getX (0.7f), getY (0.1f)), "Helps prop hang 3d planes", labelStyle);
		planeHoverCoef = GUI.HorizontalSlider (new Rect (getX (0.100f), yShift0, getX (0.8f), getY (0.1f)), planeHoverCoef, 0.0f, 100.0f, hSliderStyle, hSliderThumbStyle);
		yShift0 += 12 * yShift0s;
		GUI.Label (new Rect (getX (0.100f), yShift0 - 6 * yShift0s, getX (0.3f), getY (0.1f)), "Prop Damping: " + (int)(propDampingCoef), labelStyle);
		GUI.Label (new Rect (getX (0.350f), yShift0 - 6 * yShift0s, getX (0.7f), getY (0.1f)), "Increase 3d plane hovering stability", labelStyle);
		propDampingCoef = GUI.HorizontalSlider (new Rect (getX (0.100f), yShift0, getX (0.8f), getY (0.1f)), propDampingCoef, 0.0f, 100.0f, hSliderStyle, hSliderThumbStyle);
		yShift0 += 12 * yShift0s;
		GUI.Label (new Rect (getX (0.100f), yShift0 - 6 * yShift0s, getX (0.3f), getY (0.1f)), "3D Gyro: " + (int)(cyclicGyroCoef), labelStyle);
		GUI.Label (new Rect (getX (0.350f), yShift0 - 6 * yShift0s, getX (0.7f), getY (0.1f)), "3 axis plane gyro control", labelStyle);
		cyclicGyroCoef = GUI.HorizontalSlider (new Rect (getX (0.100f), yShift0, getX (0.8f), getY (0.1f)), cyclicGyroCoef, 0.0f, 100.0f, hSliderStyle, hSliderThumbStyle);

	}
	/// <summary>
	/// Freezes or resumes the game: true mutes the model and sets Time.timeScale to 0, false
	/// unmutes and restores 1. It only acts when the request differs from frState, so repeated
	/// calls with the same value do nothing. The crash freeze in handleModelCrash does not touch
	/// frState.
	/// </summary>
	void modelFreese (bool fr)
	{
		if (fr != frState) {
			frState = fr;
			// Send to modelControl
			ModelControl mc = ctx.model.GetComponent<ModelControl> ();
			if (frState) {
				if (mc != null) {
					mc.muteSound(true);
				}
				Time.timeScale = 0;
			} else {
				if (mc != null) {
					mc.muteSound(false);
				}
				Time.timeScale = 1;
			}
		}
	}

	/// <summary>
	/// Balloon challenge overlay. Phase 0 locks the throttle, zeroes time1 and moves to the
	/// countdown. Phase 5 starts the run on the button or after three seconds, changing the
	/// throttle lock. Phase 1 shows the balloons left and the clock. Phase 2 shows the lap and best
	/// time, and pressing that button reloads the level. The normal panel is drawn after it.
	/// </summary>
	void OnGUI_Balpop1 ()
	{
		showStickHelp = 0;
		if (start == 0) {
			ctx.ctl.LockThrottle (-1, 1);
			time1 = 0;
			start = 5;
		}
		if (start == 5) {
			GUI.Button (new Rect (getX (0.200f), getY (0.000f) + bShift * 2, getX (0.6f), getY (0.1f)), "Pop all balloons for the fastest time");
			// The label is 3 minus the whole seconds of time1, so at 1.4 seconds it reads 2; past
			// 3 seconds the run starts without a press.
			if (GUI.Button (new Rect (getX (0.400f), getY (0.9f), getX (0.2f), getY (0.1f)), "Start: " + (3 - (int)time1))) {
				start = 1;
				timeSecF = 0;
				ctx.ctl.LockThrottle (-0.5f, 0);
			}
			if (time1 > 3) {
				start = 1;
				timeSecF = 0;
				ctx.ctl.LockThrottle (-0.5f, 0);
			}
		}
		if (start == 2) {
			string bestStr = string.Empty;
			string reset = " - Reset for new run.";
			// 999 means no best yet, so the best time stays out of the text until a run has
			// finished.
			if (bestTime != 999) {
				bestStr = " Best time=" + bestTime.ToString ("0.00");
			}
			if (GUI.Button (new Rect (getX (0.350f), getY (0.000f) + bShift * 2, getX (0.4f), getY (0.1f)), "Your time=" + lapTime.ToString ("0.00") + bestStr)) {
				Application.LoadLevel (Context.LEVEL_PLAY);
			}		
		}

		// tsec cuts the clock to hundredths, so 12.345 becomes 12.34; the label formats timeSecF
		// itself to two decimals.
		float tsec = (int)(timeSecF * 100);
		tsec = tsec / 100.0f;
		if (start == 1) {
			GUI.Button (new Rect (getX (0.300f), getY (0.000f) + bShift * 2, getX (0.4f), getY (0.1f)), " Balloons=" + (balTot - balPop) + " Seconds=" + timeSecF.ToString ("0.00"));
		}
		OnGUI_Default ();
	}

	/// <summary>
	/// Target challenge overlay with the same phases as OnGUI_Balpop1. It needs the world control
	/// and draws nothing until that is found. During the countdown a skip button advances the
	/// landscape's curInd and reloads the level. A finished run shows the level number and time,
	/// and pressing that goes to the purchase screen.
	/// </summary>
	void OnGUI_Balpop2 ()
	{
		if (wc == null) {
			wc = ctx.getGX ().getWorldControl ();
		}
		if (wc == null) {
			return;
		}
		showStickHelp = 0;
		if (start == 0) {
			ctx.ctl.LockThrottle (-1, 1);
			time1 = 0;
			start = 5;
		}
		if (start == 5) {
			bool skipSector = GUI.Button (new Rect (getX (0.300f), getY (0.010f) + bShift * 2, getX (0.4f), getY (0.1f)), "Hit all targets to finish the sector");
			if (skipSector) {
				ctx.landItems [ctx.curLandscape].curInd++;
				Application.LoadLevel (Context.LEVEL_PLAY);
			}
			if (GUI.Button (new Rect (getX (0.400f), getY (0.9f), getX (0.2f), getY (0.1f)), "Start: " + (3 - (int)time1))) {
				start = 1;
				timeSecF = 0;
				ctx.ctl.LockThrottle (-0.5f, 0);
			}
			if (time1 > 3) {
				start = 1;
				timeSecF = 0;
				ctx.ctl.LockThrottle (-0.5f, 0);
			}
		}
		if (start == 2) {
			string bestStr = string.Empty;
			string reset = " - Reset for new run.";
			if (bestTime != 999) {
				bestStr = " Best time=" + bestTime.ToString ("0.00");
			}
			if (GUI.Button (new Rect (getX (0.200f), getY (0.300f), getX (0.6f), getY (0.1f)), 
				"Level" + wc.curLevel.level + " Completed. Time=" + 
				lapTime.ToString ("0.00") + bestStr)) {
				Application.LoadLevel (Context.LEVEL_PURCHASE);
			}		
		}
		float tsec = (int)(timeSecF * 100);
		tsec = tsec / 100.0f;
		if (start == 1) {
			// The sector index is read fresh from the world control each frame for the label.
			lev = ctx.getGX ().getWorldControl ().getSectorInd ();
			GUI.Button (new Rect (getX (0.300f), getY (0.010f) + bShift * 2, getX (0.4f), getY (0.1f)), 
				"Sector" + lev + " Targets: " + (balTot - balPop) + " Time=" + timeSecF.ToString ("0.00"));
		}
		OnGUI_Default ();
	}


	/// <summary>
	/// Normal in-play panel. An autopilot page takes over the whole panel while menuState1 selects
	/// one. The boats app in game mode 1 gets track, model, camera, reset, skill and control
	/// buttons. Other apps get the crash panel during a crash, otherwise the flight panel or a
	/// short Menu/Reset panel, plus boat controls in game mode 1. Status labels and the stick help
	/// panels follow unless a branch returns first.
	/// </summary>
	void OnGUI_Default ()
	{
		string landStr = "Menu";
		string modelStr = "Model";
		// The banner is hidden while either autopilot page is open.
		if (menuState1 == M_APSETTINGS1) {
			ctx.addMan.hideBanner = 1;
			OnGUI_HeliAPSettings ();
			return;
		}
		if (menuState1 == M_APSETTINGS2) {
			ctx.addMan.hideBanner = 1;
			OnGUI_PlaneAPSettings ();
			return;
		}
		// The skill picker replaces this panel while skill is 1; choosing a level in OnGUI_Skill
		// sets it back to 0.
		if (ctx.modelType == Context.APP_BOATS1 && ctx.getGX ().getGameMode () == 1) {
			if (skill == 1) {
				OnGUI_Skill ();
				return;
			} else {
				modelStr = "Model" + ctx.modelItems [ctx.curModel].level;
				landStr = "Track" + ctx.landItems [ctx.curLandscape].level;
				// The purchase screen reads gInd, gItems and type from static fields, so they are
				// set before the scene load.
				if (GUI.Button (new Rect (getX (0.0f), getY (0.010f), getX (0.1f), getY (0.050f)), landStr)) {
					PurchaseMenu.gInd = ctx.curLandscape;
					PurchaseMenu.gItems = ctx.landItems;
					PurchaseMenu.type = 1; // Land
					Application.LoadLevel (Context.LEVEL_PURCHASE);
				}
				if (GUI.Button (new Rect (getX (0.0f), getY (0.100f), getX (0.1f), getY (0.050f)), modelStr)) {
					PurchaseMenu.gInd = ctx.curModel;
					PurchaseMenu.gItems = ctx.modelItems;
					PurchaseMenu.type = 0; // Model
					Application.LoadLevel (Context.LEVEL_PURCHASE);
				}
				// cam cycles 1 to 4 and wraps after 4, and each value picks one ctx.camMode.
				if (GUI.Button (new Rect (getX (0.0f), getY (0.200f), getX (0.1f), getY (0.050f)), "Cam "+cam)) {
					cam++;
					if(cam>4) {
						cam=1;
					}
					if(cam==1) {
						ctx.camMode=8;
					}
					if(cam==2) {
						ctx.camMode=5;
					}
					if(cam==3) {
						ctx.camMode=6;
					}
					if(cam==4) {
						ctx.camMode=7;
					}
				}
				if (GUI.Button (new Rect (getX (0.9f), getY (0.010f), getX (0.1f), getY (0.050f)), "Reset")) {
					Application.LoadLevel (Context.LEVEL_PLAY);
				}
				if (GUI.Button (new Rect (getX (0.9f), getY (0.100f), getX (0.1f), getY (0.050f)), "Ctrl " + ctx.curSkill)) {
					skill = 1;
				}
				// The label shows the current control source (0 Jstk, 2 Tilt, anything else Ctl),
				// while the button toggles ctrlMode and sets source 0 or 2 from it.
				string cs = "Ctl";
				if (ctx.getGX () != null) {
					if(ctx.getGX().getControlSource()==0) {
						cs = "Jstk";
					}
					if (ctx.getGX ().getControlSource () == 2) {
						cs = "Tilt";
					}
					if (GUI.Button (new Rect (getX (0.9f), getY (0.200f), getX (0.1f), getY (0.050f)), cs)) {
						ctrlMode++;
						if(ctrlMode>1) {
							ctrlMode=0;
						}
						if(ctrlMode==0) {
							ctx.getGX().setControlSource (0);
						}
						if(ctrlMode==1) {
							ctx.getGX().setControlSource (2);
						}
					}
				}
			}
		} else {
			// The crash panel appears once more than 2 seconds have passed since handleModelCrash,
			// one second before game time is stopped.
			if(time>2) {
				Rect crashRect = new Rect (getX (0.400f), getY (0.600f), getX (0.2f), getY (0.1f));
				// With recording on, a crash stops this instance's recording, moves the crash text
				// up to 45% and adds a button that tags the recording with the model's title and
				// type before opening the sharing view.
				if (enableRecording) {

					if (isMyRecording == 1) {
						isMyRecording = 0;
						ctx.isRecording = 0;
						Everyplay.StopRecording ();
					}
					crashRect =  new Rect (getX (0.400f), getY (0.45f), getX (0.2f), getY (0.1f));
					if (GUI.Button (new Rect (getX (0.400f), getY (0.55f), getX (0.2f), getY (0.1f)), "Watch Replays!")) {
						Debug.Log("everyplay show -------------------");

						GameItem gi = ctx.getModelGameItem (ctx.curModel);
						Everyplay.SetMetadata("model_name", gi.title);
						string mtype="rcmodel";
						// modelType 1 is tagged plane and 0 helicopter; any other type keeps the
						// rcmodel tag.
						if(gi.modelType==1) {
							mtype="plane";
						}
						if(gi.modelType==0) {
							mtype="helicopter";
						}
						Everyplay.SetMetadata("model_type", mtype);
						Everyplay.SetMetadata("game_name", "Absolute RC Plane Sim");
			            Everyplay.ShowSharingModal();
					}
				}
				GUI.Label (crashRect, "Crash!!!");
				if (GUI.Button (new Rect (getX (0.200f), getY (0.7f), getX (0.22f), getY (0.1f)), "Try another model")) {
					PurchaseMenu.gInd = ctx.curModel;
					PurchaseMenu.gItems = ctx.modelItems;
					PurchaseMenu.type = 0; // Model
					PurchaseMenu.modelTypeStart = ctx.getModelGameItem (ctx.curModel).mType;
					Application.LoadLevel (Context.LEVEL_PURCHASE);
				}
				if (GUI.Button (new Rect (getX (0.580f), getY (0.7f), getX (0.22f), getY (0.1f)), "Try another field")) {
					PurchaseMenu.gInd = ctx.curLandscape;
					PurchaseMenu.gItems = ctx.landItems;
					PurchaseMenu.type = 1; // Land
					// landTypeStart comes from the field's flags, and later checks override
					// earlier ones: a car field gives 4, a boat field 3, a heli-only field 2 and
					// any other non-boat field 1. If no check matches, the previous static value
					// stays.
					GameItem gi = ctx.getLandGameItem (ctx.curLandscape);
					if (gi.landBoatFlag == 0) {
						PurchaseMenu.landTypeStart = 1;
					}
					if (gi.landHeliFlag == 1 && gi.landPlaneFlag == 0 && gi.landBoatFlag == 0 && gi.landCarFlag == 0) {
						PurchaseMenu.landTypeStart = 2;
					}
					if (gi.landBoatFlag == 1) {
						PurchaseMenu.landTypeStart = 3;
					}
					if (gi.landCarFlag == 1) {
						PurchaseMenu.landTypeStart = 4;
					}
					Application.LoadLevel (Context.LEVEL_PURCHASE);
				}
				if (GUI.Button (new Rect (getX (0.4500f), getY (0.7f), getX (0.1f), getY (0.1f)), "Reset")) {
					Application.LoadLevel (Context.LEVEL_PLAY);
				}
			} else if ((ctx.getModelGameItem (ctx.curModel).loadMethod > 0)
				&& (ctx.getModelGameItem (ctx.curModel).modelSubType != 2)) {
				// This flight panel is for models with loadMethod above 0 and a modelSubType other
				// than 2; the rest get only Menu and Reset.
				if (GUI.Button (new Rect (getX (0.010f), getY (0.010f) + bShift, getX (0.1f), getY (0.1f)), "Menu")) {
					// Leaving for the menu resets the control source to 0 first.
					ctx.getGX ().setControlSource (0);
					if (enableRecording) {
						if (isMyRecording == 1) {
							isMyRecording = 0;
							ctx.isRecording = 0;
							Everyplay.StopRecording ();
						}
					}
					Application.LoadLevel (Context.LEVEL_MENU);
				}
				if (GUI.Button (new Rect (getX (0.010f), getY (0.120f) + bShift, getX (0.1f), getY (0.1f)), "Reset")) {
					if (isMyRecording == 1) {
						isMyRecording = 0;
						ctx.isRecording = 0;
						Everyplay.StopRecording ();
					}
					Application.LoadLevel (Context.LEVEL_PLAY);
				}
				string labelStr=string.Empty;
				if(autoPilotOn==0) {
					labelStr="AP:Off";
				} else {
					labelStr="AP:On";
				}
				// Opening the autopilot screen freezes time and reloads stored values, so unsaved
				// slider edits are dropped. Model types other than heli and plane have no screen, so
				// they do not freeze.
				if(GUI.Button(new Rect(getX(0.010f), getY(0.230f)+bShift, getX(0.1f), getY(0.1f)), labelStr)){
					modelFreese(ctx.getModelGameItem(ctx.curModel).mType==Context.M_HELI || ctx.getModelGameItem(ctx.curModel).mType==Context.M_PLANE);
					getAPValues ();
					if(ctx.getModelGameItem(ctx.curModel).mType==Context.M_HELI) {
						menuState1=M_APSETTINGS1;
					}
					if(ctx.getModelGameItem(ctx.curModel).mType==Context.M_PLANE) {
						menuState1=M_APSETTINGS2;
					}
					// Returning here skips the rest of this panel in the frame the page opens.
					return;
				}
				string gs = "Gear";
				string fs = "Flaps";
				// Heli models (modelType 0) relabel the two toggles as throttle hold and idle up;
				// they set the same ctx.throttleHold and ctx.idleUp either way.
				ModelControl mc = ctx.model.GetComponent<ModelControl> ();
				if(ctx.model!=null && mc!=null) {
					if(mc.modelType==0) {
						gs = "ThrHld";
						fs = "IdlUp";
					}
				}
				if (ctx.throttleHold == 1) {
					gs=gs+":On";
				} else {
					gs=gs+":Off";
				}
				if (ctx.idleUp == 1) {
					fs=fs+":On";
				} else {
					fs=fs+":Off";
				}
				// Three fixed slots run down the right edge. cnt moves the second toggle into the
				// first slot when the first toggle is hidden, and the smoke button always uses the
				// third slot.
				Rect[] rects=new Rect[3];
				rects[0]=new Rect (getX (0.86f), getY (0.010f)+bShift, getX (0.13f), getY (0.1f));
				rects[1]=new Rect (getX (0.86f), getY (0.120f)+bShift, getX (0.13f), getY (0.1f));
				rects[2]=new Rect (getX (0.86f), getY (0.230f)+bShift, getX (0.13f), getY (0.1f));
				int cnt = 0;
				if (mc.noGearOrIdleUp == 0) {
					if (GUI.Button (rects[cnt], gs)) {
						if (ctx.throttleHold == 0) {
							ctx.throttleHold = 1;
						} else {
							ctx.throttleHold = 0;
						}
					}
					cnt++;
				}
				if (mc.noFlapOrHold == 0) {
					if (GUI.Button (rects[cnt], fs)) {
						if (ctx.idleUp == 0) {
							ctx.idleUp = 1;
						} else {
							ctx.idleUp = 0;
						}
					}
				}
				// A negative smokeFlag hides the smoke button. The button cycles 0, 1, 2, 0:
				// values 1 and 2 play the smoke system and 0 stops it.
				string ss="Smoke:Off";
				if (mc.smokeFlag >= 0) {
					if (mc.smokeFlag == 1) {
						ss=ss="Smoke:1";
					}
					if (mc.smokeFlag == 2) {
						ss=ss="Smoke:2";
					}
					if (GUI.Button (rects[2], ss)) {
						mc.smokeFlag++;
						if(mc.smokeFlag>2) {
							mc.smokeFlag=0;
						}
						if (mc.smokeFlag == 1) {
							mc.smoke1System.Play ();
						}
						if (mc.smokeFlag==0) {
							mc.smoke1System.Stop ();
						}
						if (mc.smokeFlag == 2) {
							mc.smoke1System.Play ();
						}
					}
				}
			} else {
				if (GUI.Button (new Rect (getX (0.010f), getY (0.010f)+bShift, getX (0.1f), getY (0.1f)), "Menu")) {
					ctx.getGX ().setControlSource (0);
					Application.LoadLevel (Context.LEVEL_MENU);
				}
				if (GUI.Button (new Rect (getX (0.010f), getY (0.120f)+bShift, getX (0.1f), getY (0.1f)), "Reset")) {
					Application.LoadLevel (Context.LEVEL_PLAY);
				}
			}
			// Extra boat controls for game mode 1, drawn on the right edge after whichever of the
			// three panels above was drawn.
			if (ctx.getGX () != null && ctx.getGX ().getGameMode () == 1 &&
			    ctx.getModelGameItem (ctx.curModel).mType == Context.M_BOAT) {
				string cs = "Ctl";
				if(ctx.getGX().getControlSource()==0) {
					cs = "Jstk";
				}
				if (ctx.getGX ().getControlSource () == 2) {
					cs = "Tilt";
				}
				if (GUI.Button (new Rect (getX (0.870f), getY (0.010f)+bShift, getX (0.1f), getY (0.1f)), cs)) {
					ctrlMode++;
					if(ctrlMode>1) {
						ctrlMode=0;
					}
					if(ctrlMode==0) {
						ctx.getGX().setControlSource (0);
					}
					if(ctrlMode==1) {
						ctx.getGX().setControlSource (2);
					}
				}
				if (GUI.Button (new Rect (getX (0.870f), getY (0.120f)+bShift, getX (0.1f), getY (0.1f)), "Cam "+cam)) {
					cam++;
					if(cam>4) {
						cam=1;
					}
					if(cam==1) {
						ctx.camMode=8;
					}
					if(cam==2) {
						ctx.camMode=5;
					}
					if(cam==3) {
						ctx.camMode=6;
					}
					if(cam==4) {
						ctx.camMode=7;
					}
				}

			}
		}
		// Status labels are drawn only when demoMode is 0.
		if (ctx.demoMode == 0) {
			if (ctx.curWind > 0.1f && ctx.showWindsock) {
				// Converts m/s to mph and keeps one decimal by truncation: 10 m/s × 3600 ×
				// 0.621371 / 1000 = 22.37, times 10 is 223.7, cut to 223, shown as 22.3 mph.
				float spd=ctx.wind.getWindVect(ctx.getGameCamera ().transform.position).magnitude;	
				spd = spd * 3600 * 0.621371f / 1000;
				spd = (int)(spd * 10.0f);
				spd = spd / 10.0f;
				GUI.Label (new Rect (getX (0.200f), getY (0.940f), getX (0.1f), getY (0.1f)), "" + spd + " mph");
			}
			// The model speed needs a model object, a frame rate above 23 and showCloseCam, and
			// reads 0 without a Rigidbody. The final cast also drops the decimal kept above.
			if (ctx.modelObject != null && ctx.fps > 23 && ctx.showCloseCam) {
				float spd = 0; 
				if(ctx.modelObject.GetComponent<Rigidbody>() != null) {
					spd = ctx.modelObject.GetComponent<Rigidbody>().velocity.magnitude;
				}
				spd = spd * 3600 * 0.621371f / 1000;
				spd = (int)(spd * 10.0f);
				spd = spd / 10.0f;
				GUI.Label (new Rect (getX (0.870f), getY (0.940f), getX (0.15f), getY (0.1f)), "" + (int)spd + " mph");
			}

			// showCtlValues 1 shows frames per second; 2 shows the four controller axes.
			if (ctx.showCtlValues == 1) {
				GUI.Label (new Rect (getX (0.000f), getY (0.940f), getX (0.1f), getY (0.1f)), "FPS: " + (int)ctx.fps);
			} else if (ctx.showCtlValues == 2) {
				float v1 = ctx.ctl.getAxis (1);
				float v2 = ctx.ctl.getAxis (2);
				float v3 = ctx.ctl.getAxis (3);
				float v4 = ctx.ctl.getAxis (4);
				// Each axis is padded with zeros, given a + when it has no minus, and cut to six
				// characters, which makes fixed-width fields: 0.5 becomes +0.500 and -0.25 becomes
				// -0.250.
				string str1 = "" + v1 + "00000000";
				string str2 = "" + v2 + "00000000";
				string str3 = "" + v3 + "00000000";
				string str4 = "" + v4 + "00000000";
				if (str1.IndexOf ("-") < 0) {
					str1 = "+" + str1;
				}
				if (str2.IndexOf ("-") < 0) {
					str2 = "+" + str2;
				}	
				if (str3.IndexOf ("-") < 0) {
					str3 = "+" + str3;
				}	
				if (str4.IndexOf ("-") < 0) {
					str4 = "+" + str4;
				}
				str1 = str1.Substring (0, 6) + " ";
				str2 = str2.Substring (0, 6) + " ";
				str3 = str3.Substring (0, 6) + " ";
				str4 = str4.Substring (0, 6) + " ";
		        GUI.Label (new Rect (getX (0.000f), getY (0.900f), getX (0.4f), getY (0.1f)), str1+str2+str3+str4);	
			}
		}
		// Controller types 1 and 2 never show the stick help.
		if (ctx.controllerType == 1 || ctx.controllerType == 2) {
			showStickHelp = 0;
		}
		if (showStickHelp == 0) {
			return;
		}
		string lstr = string.Empty;
		string rstr = string.Empty;
		// Modes 1 to 4 decide which stick carries elevator, throttle, rudder and ailerons. Boat
		// and car models then replace the text for controlModeBoat 5 and 6, which put steering on
		// the left or the right.
		if (ctx.controlMode == 1) {
			lstr = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Rudder";
			rstr = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
		}
		if (ctx.controlMode == 2) {
			lstr = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Rudder";
			rstr = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
		}
		if (ctx.controlMode == 3) {
			lstr = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
			rstr = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Rudder";
		}
		if (ctx.controlMode == 4) {
			lstr = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
			rstr = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Rudder";
		}
		if (ctx.mType == Context.M_BOAT) {
			if (ctx.controlModeBoat == 5) {
				lstr = "Rudder Control Area\n\nSlide sideways controls steering";
				rstr = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}	
			if (ctx.controlModeBoat == 6) {
				rstr = "Rudder Control Area\n\nSlide sideways controls steering";
				lstr = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}
		}
		if (ctx.mType == Context.M_CAR) {
			if (ctx.controlModeBoat == 5) {
				lstr = "Steering Control Area\n\nSlide sideways controls steering";
				rstr = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}	
			if (ctx.controlModeBoat == 6) {
				rstr = "Steering Control Area\n\nSlide sideways controls steering";
				lstr = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}
		}
		// Stick activity hides the help: on Windows a throttle axis 3 other than 0 or -1, on Mac
		// OS X any non-zero axis 3.
		if (SystemInfo.operatingSystem.IndexOf ("Windows") >= 0) {
			if (ctx.ctl.getAxis (3) != 0 && ctx.ctl.getAxis (3) != -1) {
				showStickHelp = 0;
			}
		}
		if (SystemInfo.operatingSystem.IndexOf ("Mac OS X") >= 0) {
			if (ctx.ctl.getAxis (3) != 0) {
				showStickHelp = 0;
			}
		}
		// When mogaConnected is 2 a notice is shown; axis 3 away from 0 and -1, movement on axis
		// 1, 2 or 4, or a tap on the notice hides the help.
		if (ctx.ctl.mogaConnected == 2) { // not connected
			if (ctx.ctl.getAxis (3) != 0 && ctx.ctl.getAxis (3) != -1) { // User controls throttle with joystick
				showStickHelp = 0;
			} else if (ctx.ctl.getAxis (1) != 0 || ctx.ctl.getAxis (2) != 0 || ctx.ctl.getAxis (4) != 0) {
				showStickHelp = 0;
			}
			if (GUI.Button (new Rect (getX (0.200f), getY (0.100f), getX (0.600f), getY (0.200f)), "MOGA Controller Detected" + "\n\nTip: Trim or control the throttle onscreen.")) {
				showStickHelp = 0;
			}
		}
		// The two help panels cover the left and right 40% of the screen from 39% height, moved
		// down by half the banner offset; tapping either one dismisses both.
		if (GUI.Button (new Rect (getX (0.010f+0.0f), getY (0.39f)+0.5f * bShift, getX (0.4f), getY (0.6f)), lstr)) {
			showStickHelp = 0;
		}
		if (GUI.Button (new Rect (getX (0.590f+0.0f), getY (0.39f)+0.5f * bShift, getX (0.4f), getY (0.6f)), rstr)) {
			showStickHelp = 0;
		}
	}

	/// <summary>
	/// Skill picker shown while skill is 1. Each choice stores curSkill 1, 2 or 3, sets the same
	/// expo of -0.2 on the controller and returns to the normal panel by clearing skill.
	/// </summary>
	void OnGUI_Skill ()
	{
		if (GUI.Button (new Rect (getX (0.350f), getY (0.200f), getX (0.300f), getY (0.100f)), "1 - Slow")) {
			ctx.curSkill = 1;
// This makes joystick more coniner, less edge
			ctx.ctl.expo = -0.2f;
			skill = 0;
		}
		if (GUI.Button (new Rect (getX (0.350f), getY (0.400f), getX (0.300f), getY (0.100f)), "2 - Medium")) {
			ctx.curSkill = 2;
			ctx.ctl.expo = -0.2f;
			skill = 0;
		}
		if (GUI.Button (new Rect (getX (0.350f), getY (0.600f), getX (0.300f), getY (0.100f)), "3 - Fast")) {
			ctx.curSkill = 3;
			ctx.ctl.expo = -0.2f;
			skill = 0;
		}
	}

	/// <summary>
	/// Turns a fraction of design width into design units after clamping it to 0..1, so getX(0.25f)
	/// is a quarter of the width and getX(1.5f) the full width.
	/// </summary>
	float getX (float f)
	{
		if (f < 0) {
			f = 0;
		}
		if (f > 1) {
			f = 1;
		}
		return Context.getDesignWidth () * f;
	}
	
	/// <summary>
	/// Same as getX for design height; bShift uses getY(0.09f), 9% of the height.
	/// </summary>
	float getY (float f)
	{
		if (f < 0) {
			f = 0;
		}
		if (f > 1) {
			f = 1;
		}	
		return Context.getDesignHeight () * f;
	}
	
	/// <summary>
	/// Handles a crash flagged by ctx.crashFlag 1. For a model whose prefab is available and whose
	/// loadMethod is 0, the crashed object and its shadow are destroyed and a fresh copy named
	/// ModelObject is created at the same position and rotation. In both cases crashFlag becomes 2,
	/// so this runs once per crash, and the crash timer restarts at 0.
	/// </summary>
	protected void handleModelCrash ()
	{
		if (ctx.modelObject != null && ctx.crashFlag == 1) {
			if (ctx.getModelC (ctx.curModel) != null && ctx.getModelGameItem (ctx.curModel).loadMethod == 0) {
				rot = ctx.modelObject.transform.rotation;
				pos = ctx.modelObject.transform.position;
				Shadow shobj = ctx.modelObject.GetComponent<Shadow> ();
				if (shobj != null && shobj.shadow != null) {
					Destroy (shobj.shadow);
				}
				Destroy (ctx.modelObject);
				Object newModelObj = Instantiate (ctx.getModelC (ctx.curModel), pos, rot);
				newModelObj.name = "ModelObject";
				if (Context.debugFlag) {
					Debug.Log ("Loaded crashed model "+newModelObj.name);
				}
				time = 0;
				ctx.crashFlag = 2;
			} else {
				time = 0;
				ctx.crashFlag = 2;
			}
		}
		// The timer grows with scaled frame time. After 3 seconds timeScale becomes 0, which also
		// makes Time.deltaTime 0, so the timer stops there and the game stays frozen until
		// something sets timeScale again.
		if (time >= 0) {
			time = time + Time.deltaTime;
			if (time > 3) {
				Time.timeScale = 0;
			}
		}
	}
}
