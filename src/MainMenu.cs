/*
 * Runs the main menu scene. Start shows the selected model frozen and muted, Update turns it and
 * aims the camera at it, and OnGUI draws one immediate-mode page picked by menuState, which holds
 * Context.LEVEL_* values. The OnGUI_* pages move between each other by assigning menuState, or
 * load other scenes, and they write the player's choices (camera, controls, wind, skill, objects)
 * straight into the shared Context object that other scenes read. reviewTest runs a review prompt
 * whose schedule is saved in PlayerPrefs as space-separated floats. It creates prefab panels and
 * polls their result fields on every GUI pass. Layout uses fractions of a design resolution
 * through getX/getY, and a GUI matrix set in OnGUI scales that resolution to the screen.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{


	/// <summary>
	/// Page currently drawn by OnGUI, compared with the Context.LEVEL_* constants; it starts on the
	/// main page. A positive ctx.mainMenuSubmenu replaces it on the next GUI pass.
	/// </summary>
	private float menuState = Context.LEVEL_MENU;
	private Context ctx;
	private Vector3 pos;
	/// <summary>
	/// PlayerPrefs key under which reviewTest keeps its parameter string between sessions.
	/// </summary>
	private string reviewKey = "Review1";
	/// <summary>
	/// Holds the members text field's contents across frames, because GUI.TextField only returns
	/// the edited value and keeps nothing itself.
	/// </summary>
	private string membersText = string.Empty;
	/// <summary>
	/// Wind strength slider value in percent, from 0 to 200; OnGUI_Weather1 divides it by 100 into
	/// ctx.windCoef, so the default 100 gives a coefficient of 1.
	/// </summary>
	private float strength=100f;
	/// <summary>
	/// Set by the exit pages' buttons; Update calls Application.Quit on its next frame once this is
	/// true.
	/// </summary>
	private bool exitFlag = false;
	private UIManager uiManager;
	private GameObject light;
	/// <summary>
	/// Fetched lazily in OnPreCull from ctx.skyDome, together with the light found by name.
	/// </summary>
	private TOD_Sky sky;
	/// <summary>
	/// Review panels and the event system are created by reviewTest and destroyed once the player
	/// answers.
	/// </summary>
	private GameObject review1;
	private GameObject review2;
	private GameObject review3;
	private GameObject eventSystem;
	/// <summary>
	/// Review dialog step: 0 none, 1 first panel shown, 2 the panel after "yes", 3 the panel after
	/// "no".
	/// </summary>
	private int rState = 0;
	private UIReviewPanel1Script revScript1;
	private UIReviewPanel2Script revScript2;
	private UIReviewPanel3Script revScript3;
	/// <summary>
	/// Parsed review parameters: index 0 is a pending flag (positive means the prompt is still
	/// due), index 1 is the total use time after which it shows, and index 2 is the delay added on
	/// "remind me later".
	/// </summary>
	private float[] revParams;
	private string ropt;
	/// <summary>
	/// Step of the controller selection page: 0 picks a controller type, 1 handles the
	/// saved-or-assign choice for a gamepad.
	/// </summary>
	private float controlSelectMenu = 0f;
	/// <summary>
	/// Wind direction in degrees, set by the -180 to 180 slider on the wind detail page.
	/// </summary>
	private float dir = 0;
	

	void Awake() {
	
	}
	// Use this for initialization
	void Start ()
	{
		
		// Without a context nothing is created, and Update and OnGUI also depend on it.
		ctx = Context.getContext ();
		if (ctx == null)
						return;
		ctx.instantiateModel ();
		ctx.instantiateLandscape ();		
		RenderSettings.ambientLight = (new Color (0.5f, 0.5f, 0.5f));
		if(ctx.model!=null){
			// A kinematic body is not moved by physics, so the model stays in place while it is
			// shown turning on the menu.
			Rigidbody rb = ctx.model.GetComponent<Rigidbody>();
			if(rb!=null)
				rb.isKinematic = true;
			
			if(ctx.model.gameObject.GetComponent<AudioSource>() != null)
			   ctx.model.gameObject.GetComponent<AudioSource>().mute = true;
			ModelControl mc = ctx.model.GetComponent<ModelControl>();
			if(mc != null)
				mc.muteSound(true);
		}
		GameItem g = ctx.getLandGameItem(ctx.curLandscape);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		// The context is fetched again every frame instead of relying on the value Start stored.
		ctx = Context.getContext ();
		if (ctx == null)
						return;
		// The camera aims at this object below, so the frame stops here until the model exists.
		if (ctx.modelObject == null)
						return;
		
		// ctx.addMan is advanced by the frame time and told the menu level is active.
		ctx.addMan.Update (Time.deltaTime, Context.LEVEL_MENU, false);

		// check for back button to change menu
		if (Input.GetKeyDown(KeyCode.Escape)){
			if(menuState == Context.LEVEL_MENU){
				menuState = Context.LEVEL_EXIT;
			}
			else if(menuState == Context.LEVEL_EXIT){
				menuState = Context.LEVEL_EXIT;
			}
			else menuState = Context.LEVEL_MENU;
			return;
		}
		// The camera looks at a point 1 unit above the model's local position. The model turns
		// about the vertical axis at ctx.rotSpeed degrees per second, so a speed of 30 at a 0.02 s
		// frame turns it 0.6 degrees.
		Vector3 v = ctx.modelObject.transform.localPosition;
		v.y += 1f;
		this.transform.LookAt (v);
		ctx.modelObject.transform.Rotate (Vector3.up * Time.deltaTime * ctx.rotSpeed);

		
		if (exitFlag)
						Application.Quit ();
		
	}

	protected void OnPreCull (){
		if (ctx == null)
			return;
		// The first pass only looks up the sky component and the light, and returns. If
		// ctx.skyDome is unset, sky stays null and the lookup repeats on every call.
		if(sky == null){
			if(ctx.skyDome)
				sky = ctx.skyDome.GetComponent<TOD_Sky>();
			light = GameObject.Find("DirectionalLight");
			return;
		}
		// On later passes the light is switched off, and the sky dome is scaled to 95% of the far
		// clip distance and centred on the camera, so it surrounds the view without being clipped;
		// a far plane of 1000 gives a scale of 950.
		light.active = false;
		float scale = 0.95F * GetComponent<Camera>().farClipPlane;
		sky.transform.localScale = new Vector3 (scale, scale, scale);
		sky.transform.position = transform.position;
	}

	private void OnGUI() {
		ctx = Context.getContext ();

		// Scales design-resolution coordinates to the screen. For example, a screen twice the
		// design width gets an x scale of 2, so every rect built with getX/getY keeps the same
		// proportions.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0,0), Quaternion.identity, new Vector3((float)Screen.width / Context.getDesignWidth(), (float)Screen.height / Context.getDesignHeight(), 1));
		ctx.updateResolution();
		ctx.setGUIStyle ();

		
		string text = string.Empty;
		string text1 = string.Empty;
		
		// Another page or scene can ask for a page here; resetting the value to 0 makes the
		// request apply only once.
		if(ctx.mainMenuSubmenu>0){
			menuState = ctx.mainMenuSubmenu;
			ctx.mainMenuSubmenu = 0;
			
		}
		// The review prompt is polled on every GUI pass while enabled, because its panels report
		// answers only through result fields.
		if(ctx.enableReveiwPrompt == 1){
			reviewTest ();
		}
		if (ctx.getExitFlag () == 1)
			menuState = Context.LEVEL_EXIT;
		// Any page other than the main one sets ctx.addMan.hideBanner to 1.
		if (menuState != Context.LEVEL_MENU)
						ctx.addMan.hideBanner = 1;
		// This chain draws the general pages. The separate chain below draws the control pages, so
		// a control state matches nothing here and is drawn there.
		if (menuState == Context.LEVEL_MENU)
						OnGUI_Main ();
		else if (menuState == Context.LEVEL_CAMERA)
						OnGUI_Camera ();
		else if (menuState == Context.LEVEL_LANDOBJECTS)
						OnGUI_LandObjects ();
		else if (menuState == Context.LEVEL_RESTRICTED)
						OnGUI_Restricted ();
		else if (menuState == Context.LEVEL_WEATHER)
						OnGUI_Weather ();
		else if (menuState == Context.LEVEL_WEATHER1)
						OnGUI_Weather1();
		else if (menuState == Context.LEVEL_MEMBERS)
						OnGUI_Members ();
		else if (menuState == Context.LEVEL_OFFERS)
						OnGUI_Offers ();
		else if (menuState == Context.LEVEL_REVIEW)
						OnGUI_Review ();
		else if (menuState == Context.LEVEL_EXIT)
						OnGUI_Exit ();
		// For any state that is not a control page, ctx.showControlSticks is reset to 0. The
		// controls setup page sets it from showInplaySticks instead.
		if (menuState == Context.LEVEL_CTLSETUP)
						OnGUI_Controls ();
		else if (menuState == Context.LEVEL_CTLMODE)
						OnGUI_ControlMode ();
		else if (menuState == Context.LEVEL_CTLSELECT)
						OnGUI_ControlSelect ();
		else if (menuState == Context.LEVEL_CTLHELP)
						OnGUI_ControlsHelp ();
		else if (menuState == Context.LEVEL_SKILL)
						OnGUI_Skill ();
		else ctx.showControlSticks = 0;
	}

	private void reviewTest(){
		// Loads parameters once per session. Saved prefs come first. When none are saved, the text
		// after "reviewParams" in ctx.optionLines is used and saved with its threshold moved
		// forward by the current use time. For example, the option line "reviewParams 1 600 3600"
		// at use time 50 stores " 1 650 3600".
		if(revParams == null){
			ropt = PlayerPrefs.GetString(reviewKey);
			if(ropt.Length == 0 && ctx.optionLines != null){
				for(int i=0;i<ctx.optionLines.Length;i++){
					Debug.Log("ctx.optionLines="+ctx.optionLines[i]);
					if(ctx.optionLines[i].IndexOf("reviewParams")>=0){
						ropt = ctx.optionLines[i].Substring("reviewParams".Length);
						Debug.Log("set reviewOptions="+ropt);
						revParams = stringToFloats(ropt);
						// The threshold is moved only when at least three values parsed, because
						// indexes 1 and 2 are read later.
						if(revParams != null && revParams.Length>2){
							revParams[1] = revParams[1] + ctx.getTotalUseTime(); // curTime + timePeriod
							ropt = floatsToString(revParams);
							PlayerPrefs.SetString(reviewKey, ropt);
							PlayerPrefs.Save();
						}
					}
				}
			}
			
			// If nothing was found, ropt is the empty string from PlayerPrefs. It parses to the
			// single value -999, the length check below stops, and revParams stays non-null, so no
			// load is tried again.
			if(ropt != null)
				revParams = stringToFloats(ropt);
		}
		if(revParams == null)return;
		if(revParams.Length<3)return;
		// The prompt fires once the flag is positive and the use time passes the threshold. The
		// flag is cleared and saved before any panel appears, so the prompt is not repeated even
		// if the dialog is never answered. The event system lets the prefab panels take input, and
		// the LEVEL_REVIEW page draws nothing, so no menu buttons sit over them.
		if(revParams[0]>0 && ctx.getTotalUseTime()>revParams[1]){
			// test screen
			// store that we are satisfied
			revParams[0] = 0;
			ropt = floatsToString(revParams);
			PlayerPrefs.SetString(reviewKey, ropt);
			PlayerPrefs.Save();
			uiManager = UIManager.Instance();
			eventSystem = (GameObject) Instantiate((Resources.Load("UIPrefabs/EventSystem")));
			review1 = (GameObject) Instantiate(Resources.Load("UIPrefabs/UIReviewPanel1"));
			revScript1 = review1.GetComponent<UIReviewPanel1Script>();
			review1.SetActive(true);
			rState = 1;
			menuState = Context.LEVEL_REVIEW;
		}
		
		
		// The first panel's result is 2 for yes, which opens the second panel, and 1 for no, which
		// opens the feedback panel; 0 keeps waiting.
		if(rState == 1){
			if(revScript1.result == 2){ // yes
				Debug.Log("yes==================");
				review2 = (GameObject) Instantiate(Resources.Load("UIPrefabs/UIReviewPanel2"));
				revScript2 = review2.GetComponent<UIReviewPanel2Script>();
				review2.SetActive(true);
				rState = 2;
				Destroy(review1);
			}
			else if(revScript1.result == 1){ // no
				Debug.Log("no==================");
				Destroy(review1);
				review3 = (GameObject) Instantiate(Resources.Load("UIPrefabs/UIReviewPanel3"));
				revScript3 = review3.GetComponent<UIReviewPanel3Script>();
				review3.SetActive(true);
				rState = 3;
			}
			
		}
		if(rState == 2){
			// Result 1 opens a store link. The iOS link is the default, and a matching
			// modelType/appType pair replaces it with the matching Android package link.
			if(revScript2.result == 1){ // app store
				Debug.Log("app store review ==================");
				string app_url = "itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID";
				if(ctx.modelType == Context.APP_HELI && ctx.appType == Context.APP_IAP)
					app_url = "market://details?id=YOUR_PACKAGE_ID_HELI_IAP";
				if(ctx.modelType == Context.APP_PLANE && ctx.appType == Context.APP_IAP)
					app_url = "market://details?id=YOUR_PACKAGE_ID_PLANE_IAP";
				if(ctx.modelType == Context.APP_BOATS && ctx.appType == Context.APP_IAP)
					app_url = "market://details?id=YOUR_PACKAGE_ID_BOATS_IAP";
				if(ctx.modelType == Context.APP_ALL && ctx.appType == Context.APP_IAP)
					app_url = "market://details?id=YOUR_PACKAGE_ID_ALL_IAP";
				if(ctx.modelType == Context.APP_HELI && ctx.appType == Context.APP_FULL)
					app_url = "market://details?id=YOUR_PACKAGE_ID_HELI_FULL";
				if(ctx.modelType == Context.APP_PLANE && ctx.appType == Context.APP_FULL)
					app_url = "market://details?id=YOUR_PACKAGE_ID_PLANE_FULL";
				Application.OpenURL(app_url);
			}
			// Result 2 schedules the prompt again: flag 1 and threshold = now + period, so use
			// time 1000 with a period of 3600 gives 4600.
			if(revScript2.result == 2){ // remind me letter
				Debug.Log("remind me latter ==================");
				
				revParams[0] = 1;
				revParams[1] = ctx.getTotalUseTime() + revParams[2]; // curTime + timePeriod
				ropt = floatsToString(revParams);
				PlayerPrefs.SetString(reviewKey, ropt);
				PlayerPrefs.Save();
			}
			if(revScript2.result == 3){ // no thanks
				Debug.Log("no  ==================");
			}
			// Any answer on this panel closes it and the event system and returns to the main
			// page; results 1 and 3 change nothing else.
			if(revScript2.result != 0){
				Destroy(review2);
				Destroy(eventSystem);
				menuState = Context.LEVEL_MENU;
				rState = 0;
			}
		}
		if(rState == 3){ // review panel 3
			if(revScript3.result == 1){ // cancel
				Debug.Log("cancel ==================");
			}
			// Submitting posts the typed text. First the endpoint address is read from a text file
			// under ctx.webAddress, then the form is posted to that address. Each loop spins until
			// its request is done, so the GUI pass waits for both requests.
			if(revScript3.result == 2){ // submit
				Debug.Log("submit ==================");
				Debug.Log("text="+revScript3.text);
				WWWForm form = new WWWForm();
				form.AddField("cmd", "comment");
				form.AddField("appid", "ABC");
				form.AddField("os", "iOS");
				form.AddField("apiKey", "ABC");
				// Add your own data with the field key
				form.AddField("data", WWW.EscapeURL(revScript3.text));
				WWW www;
				string end_point = null;
				string url = ctx.webAddress+"/absoluteSimServerEndPoint.txt";
				www = new WWW(url);
				while(!www.isDone){}
				// The endpoint is set only when the first request succeeds, trimmed of surrounding
				// whitespace such as a trailing newline. Without it nothing is posted.
				if(www.error == null){
					end_point = www.text.Trim();
				}
				if(end_point != null){
					www = new WWW(end_point,form);
					while(!www.isDone){}
					if(www.error == null){
						Debug.Log("comment sent");
					}
					else Debug.Log("failed to send a comment");
				}	
			} 
			// Any answer on this panel closes it and the event system, the same as on the second
			// panel.
			if(revScript3.result != 0){
				Destroy(review3);
				Destroy(eventSystem);
				menuState = Context.LEVEL_MENU;
				rState = 0;
			}
		}
		
	}
	/// <summary>
	/// Splits on single spaces after trimming. An item that does not parse, such as the empty item
	/// between two spaces, becomes -999 instead of failing the whole string. For example, "1  2"
	/// gives [1, -999, 2].
	/// </summary>
	public float[] stringToFloats(string s){
		if(s == null)return null;
		s = s.Trim ();
		string[] items = s.Split(new char[] {' '});
		if(items == null)return null;
		if(items.Length==0)return null;
		float[] f = new float[items.Length];
		for(int i=0;i<f.Length;i++){
			f[i] = -999;
			try{
				f[i] = float.Parse(items[i]);
			}catch(System.Exception){
				// ignore
			}
		}
		return f;
	}
	/// <summary>
	/// Puts a space before each value, so [1, 650, 3600] becomes " 1 650 3600"; stringToFloats
	/// trims that leading space. An empty array gives an empty string.
	/// </summary>
	public string floatsToString(float[] f){
		if(f == null)return null;
		string s = string.Empty;
		for(int i=0;i<f.Length;i++){
			s = s + " " + f[i];
		}
		return s;
	}
	
	private void OnGUI_Review(){
		
	}
	/// <summary>
	/// Shows fixed offer text; only Back changes state.
	/// </summary>
	private void OnGUI_Offers(){
		Rect rText0 = new Rect (getX(0), getY(0.5f), getX(1), getY (0.1f));
		Rect rText1 = new Rect (getX(0), getY(0.6f), getX(1), getY (0.1f));
		Rect rExit = new Rect (getX(0.35f), getY(0.85f), getX(0.3f), getY (0.1f));
		
		GUI.Label (rText0, "Offer #1: Buy 7 planes and get all other planes free! ");
		GUI.Label (rText1, "Planes purchased: 2 - You need 5 more to enable all planes");
		
		if(GUI.Button(rExit, "Back")){
			menuState = Context.LEVEL_MENU;
		}
	}

	

	private void OnGUI_Main(){
		// coords
		Rect rMName = new Rect (getX(0.84f), getY(0.01f), getX(0.15f), getY (0.1f));

		Rect rModel = new Rect (getX(0.15f), getY (0.25f), getX(0.3f), getY (0.1f));
		Rect rCamera = new Rect (getX(0.15f), getY (0.4f), getX(0.3f), getY (0.1f));
		Rect rCsetup = new Rect (getX(0.15f), getY (0.55f), getX(0.3f), getY (0.1f));
		Rect rLandscape = new Rect (getX(0.55f), getY (0.25f), getX(0.3f), getY (0.1f));
		Rect rWeather = new Rect (getX(0.55f), getY (0.4f), getX(0.3f), getY (0.1f));
		Rect rMembers = new Rect (getX(0.55f), getY (0.55f), getX(0.3f), getY (0.1f));
		Rect rPlay = new Rect (getX(0.35f), getY (0.85f), getX(0.3f), getY (0.1f));	
		string text = string.Empty;
		
		// Titles longer than 15 characters are shown without the "Model: " prefix so they fit the
		// button.
		text = "Model: "+ctx.modelItems[ctx.curModel].title;
		
		if(ctx.modelItems[ctx.curModel].title.Length>15)
			text = ctx.modelItems[ctx.curModel].title;
		// The purchase scene gets its inputs through static PurchaseMenu fields: the item list,
		// the current index, type 0 for models, and the model type to start on.
		if (GUI.Button (rModel, text)) {
			PurchaseMenu.gInd = ctx.curModel;
			PurchaseMenu.gItems = ctx.modelItems;
			PurchaseMenu.type = 0;
			PurchaseMenu.modelTypeStart = ctx.getModelGameItem(ctx.curModel).mType;
			
			Application.LoadLevel (Context.LEVEL_PURCHASE);
			
		}
		// Maps camMode 1 to 8 to the camera names held in the context. For any other value, text
		// keeps the previous button's label.
		if(ctx.camMode == 1)
			text = ctx.camMode1;
		if(ctx.camMode == 2)
			text = ctx.camMode2;
		if(ctx.camMode == 3)
			text = ctx.camMode3;
		if(ctx.camMode == 4)
			text = ctx.camMode4;
		if(ctx.camMode == 5)
			text = ctx.camMode5;
		if(ctx.camMode == 6)
			text = ctx.camMode6;
		if(ctx.camMode == 7)
			text = ctx.camMode7;
		if(ctx.camMode == 8)
			text = ctx.camMode8;
		if (GUI.Button (rCamera, "Camera: "+text)) {
			menuState = Context.LEVEL_CAMERA;		
		}
		text = "Controls Setup";
		if (GUI.Button (rCsetup, text)) {
			menuState = Context.LEVEL_CTLSETUP;
		}
		text = "Field: " + ctx.landItems[ctx.curLandscape].title;
		if (GUI.Button (rLandscape, text)) {
			PurchaseMenu.gInd = ctx.curLandscape;
			PurchaseMenu.gItems = ctx.landItems;
			PurchaseMenu.type = 1;
			GameItem g = ctx.getLandGameItem(ctx.curLandscape);
			
			// The checks run in order and a later match overrides an earlier one. Heli-only flags
			// give 1 and then 2, a boat flag gives 3, and a car flag gives 4 even after the
			// earlier checks set 1.
			if(g.landBoatFlag == 0f)PurchaseMenu.landTypeStart = 1; // regular package
			if(g.landHeliFlag == 1f && g.landPlaneFlag ==0f && g.landBoatFlag == 0f && g.landCarFlag == 0f)PurchaseMenu.landTypeStart = 2; // heli package
			if(g.landBoatFlag == 1f)PurchaseMenu.landTypeStart = 3; // boats
			if(g.landCarFlag == 1f)PurchaseMenu.landTypeStart = 4; // cars
			
			Application.LoadLevel (Context.LEVEL_PURCHASE);
		}
		
		text = "Wind: " + ctx.wName[ctx.curWind];
		if (GUI.Button (rWeather, text)) {
			menuState = Context.LEVEL_WEATHER;
		}
		// Sign in/out appears only when ctx.membersFlag is 1. SignInMenu.menuState tells the
		// sign-in scene which action to show (0 sign in, 1 sign out).
		if (ctx.membersFlag == 1) {
			text = "Sign In";
			if(ctx.membersLogin == 1)
				text = "Sign Out";
			if (GUI.Button (rMName, text)) {
				if(ctx.membersLogin == 0){
					SignInMenu.menuState = 0;
					Application.LoadLevel (Context.LEVEL_SIGNIN);
				}else{
					SignInMenu.menuState = 1;
					Application.LoadLevel (Context.LEVEL_SIGNIN);
				}
			}
		}
		// The same button slot leads to the offers page or the user content scene, depending on
		// ctx.showSpecialOffers().
		if (ctx.showSpecialOffers() == 1) {
			if (GUI.Button (rMembers, "Special Offers")) {
				menuState = Context.LEVEL_OFFERS;
			}
		}else {
			if (GUI.Button (rMembers, "User Content")) {
				Application.LoadLevel (Context.LEVEL_IMPORT);
			}
		}
		// camMode is kept consistent with the game mode and vehicle on every pass. Game mode 0
		// swaps camera 8 for 1, and mode 1 swaps 1 for 8. Helicopters and planes use cameras 1 to
		// 4, plus 8 in mode 1; other vehicles map 2, 3 and 4 to 5, 6 and 7, so a boat on camera 3
		// moves to 6.
		if (ctx.getGX().getGameMode() == 0f && ctx.camMode == 8f)ctx.camMode = 1f; // heli cam
		if (ctx.getGX().getGameMode() == 1f && ctx.camMode == 1f)ctx.camMode = 8f;// plane cam
		// disable cam 5 for heli and planes
		// disable cam 2,3,4 for boats and cars
		if(ctx.mType == Context.M_HELI || ctx.mType == Context.M_PLANE){
			if(ctx.camMode == 5)ctx.camMode = 2;
			if(ctx.camMode == 6)ctx.camMode = 3;
			if(ctx.camMode == 7)ctx.camMode = 4;
			if(ctx.camMode == 8 && ctx.getGX().getGameMode() != 1f)ctx.camMode = 1;
		}else{
			if(ctx.camMode == 2)ctx.camMode = 5;
			if(ctx.camMode == 3)ctx.camMode = 6;
			if(ctx.camMode == 4)ctx.camMode = 7;
		}
		if (GUI.Button(rPlay, "Start"))
		{
			Application.LoadLevel(Context.LEVEL_PLAY);
		}
	}
	private void OnGUI_ControlSelect(){
		// Accept saves the controller type and sets menuState to the main page, but it also sets
		// mainMenuSubmenu, so the next GUI pass opens the controls setup page. The other buttons
		// are drawn only on passes where Accept was not clicked.
		if(controlSelectMenu == 0){ // show GamePad/keyboard
			if (GUI.Button(new Rect (getX(0.4f), getY (0.89f), getX(0.2f), getY (0.1f)), "Accept")) {
				ctx.mainMenuSubmenu = Context.LEVEL_CTLSETUP;
				controlSelectMenu = 0;
				menuState = Context.LEVEL_MENU;
				PlayerPrefs.SetFloat("controllerType",ctx.controllerType);
				PlayerPrefs.Save ();
				Debug.Log("saved controller type="+ctx.controllerType);
			}else{
				// choose contrioller
				// for win only gamepad can be chosen, for others - touch
				if(ctx.winFlag > 0 && ctx.controllerType == 0)ctx.controllerType = 1; // switch from touch control
				// On Windows (winFlag > 0) touch is not offered, so a touch setting becomes
				// gamepad; Keyboard returns straight to the controls setup page.
				if(ctx.winFlag > 0){ // windows - name - gamepad
					if (GUI.Button(new Rect (getX(0.29f), getY (0.5f), getX(0.2f), getY (0.1f)), "GamePad", getCtrType(1))) {
						ctx.controllerType = 1;
						controlSelectMenu = 1;
					}
					if (GUI.Button(new Rect (getX(0.51f), getY (0.5f), getX(0.2f), getY (0.1f)), "Keyboard", getCtrType(2))) {
						ctx.controllerType = 2;
						menuState = Context.LEVEL_CTLSETUP;
					}
				}else{ // ios, android - name - touch
					// On other platforms, Touch returns to setup, and GamePad moves to step 1
					// without changing controllerType.
					if (GUI.Button(new Rect (getX(0.29f), getY (0.5f), getX(0.2f), getY (0.1f)), "Touch", getCtrType(0))) {
						ctx.controllerType = 0;
						menuState = Context.LEVEL_CTLSETUP;
					}
					if (GUI.Button(new Rect (getX(0.51f), getY (0.5f), getX(0.2f), getY (0.1f)), "GamePad", getCtrType(1))) {
						controlSelectMenu = 1;
					}
				}
			}
		}
		if(controlSelectMenu == 1){ // explam setup for gamepad
			// With no saved gamepad data, the controller setup scene is loaded at once. Otherwise
			// the player can keep the saved mapping (marking the controller connected), assign new
			// controls, or cancel.
			if(ctx.controllerDataExist == 0){ // no recorded gamepad setup
				Application.LoadLevel(Context.LEVEL_CONTROLLER_SETUP);
			}else{ // controller has been setup before
				GUI.Label(new Rect (getX(0.2f), getY (0.4f), getX(0.6f), getY (0.1f)), "For new GamePad you need to assign the controls");
				if (GUI.Button(new Rect (getX(0.19f), getY (0.5f), getX(0.3f), getY (0.1f)), "Use Saved Controls")) {
					ctx.controllerType = 1;
					ctx.cd.ctlConnected=1;
					controlSelectMenu = 0;
					menuState = Context.LEVEL_CTLSETUP;
				}
				if (GUI.Button(new Rect (getX(0.51f), getY (0.5f), getX(0.3f), getY (0.1f)), "Assign Controls")) {
					Application.LoadLevel(Context.LEVEL_CONTROLLER_SETUP);
				}
				if (GUI.Button(new Rect(getX(0.4f), getY (0.89f), getX(0.2f), getY (0.1f)), "Cancel")) {
					// Cancel falls back to touch, or to keyboard on Windows, and returns to the
					// controls setup page through mainMenuSubmenu.
					ctx.mainMenuSubmenu = Context.LEVEL_CTLSETUP;
					controlSelectMenu = 0;
					ctx.controllerType = 0; // set to touch
					if(ctx.winFlag > 0 && ctx.controllerType == 0) // for win only keyboard is supported if touch is chosen
						ctx.controllerType = 2; // keyboard
					menuState = Context.LEVEL_MENU;
				}
			}
		}
	}
	/// <summary>
	/// Yellow style for the controller type currently set, white for the others; this is the
	/// highlight rule shared by the other get*Style helpers.
	/// </summary>
	private GUIStyle getCtrType(int i){
		GUIStyle gs = getStyle1 (1);
		if(ctx.controllerType == i)
			gs = getStyle1 (0);
		return gs;
	}

	private void OnGUI_Controls(){
		
		string text0 = "1";
		string text1 = "2";
		string text2 = "3";
		string text3 = "Controls: ";
		// While this page is shown, the sticks are displayed or hidden by the same setting the
		// toggle below changes, so the change can be seen at once.
		ctx.showControlSticks = ctx.showInplaySticks ;
		if(ctx.controllerType == 0)
			text2 = "Touch";
		if(ctx.controllerType == 1)
			text2 = "GamePad";
		if(ctx.controllerType == 2)
			text2 = "Keyboard";
		if (GUI.Button (new Rect (getX(0.025f), getY (0.4f), getX(0.3f), getY (0.1f)), text3+text2)) {
			menuState = Context.LEVEL_CTLSELECT;		
		}
		if(ctx.controlMode == 1)
			text0 = "Mode1";
		if(ctx.controlMode == 2)
			text0 = "Mode2";
		if(ctx.controlMode == 3)
			text0 = "Mode3";
		if(ctx.controlMode == 4)
			text0 = "Mode4";
		// Boats and cars show the throttle side instead of an aircraft mode: 5 right, 6 left.
		if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR){ // boat cam
			if(ctx.controlModeBoat == 5) text0 = "RThrot";
			if(ctx.controlModeBoat == 6) text0 = "LThrot";
		}
		if (GUI.Button (new Rect (getX(0.35f), getY (0.4f), getX(0.3f), getY (0.1f)), text3+text0)) {
			menuState = Context.LEVEL_CTLMODE;
			
		}
		text1 = "Control Rates";
		if(ctx.curSkill == 1)
			text1 = "Low";
		if(ctx.curSkill == 2)
			text1 = "Medium";
		if(ctx.curSkill == 3)
			text1 = "High";
		if (GUI.Button (new Rect (getX(0.675f), getY (0.4f), getX(0.3f), getY (0.1f)), "Control rates: "+text1)) {
			menuState = Context.LEVEL_SKILL;
		}
		
		string text4 = "Show Control Sticks";
		if(ctx.showInplaySticks == 1) text4 = "Hide Control Sticks";
		ctx.showControlSticks = ctx.showInplaySticks;
		if (GUI.Button (new Rect (getX(0.188f), getY (0.55f), getX(0.3f), getY (0.1f)), text4)) {
			if(ctx.showInplaySticks == 1)
				ctx.showInplaySticks = 0;
			else ctx.showInplaySticks = 1;
		}
		
		// The help label names the current controller and mode as they are shown on the buttons
		// above.
		if (GUI.Button(new Rect(getX(0.512f), getY(0.55f), getX(0.3f), getY(0.1f)), "Help: "+text2+", "+text0)) {
			menuState = Context.LEVEL_CTLHELP;
		}

		// Only Accept stores the controller type in PlayerPrefs; the mode, rate and stick settings
		// stay in the context.
		if (GUI.Button(new Rect(getX(0.4f), getY (0.89f), getX(0.2f), getY (0.1f)), "Accept")) {
			menuState = Context.LEVEL_MENU;
			PlayerPrefs.SetFloat("controllerType",ctx.controllerType);
			PlayerPrefs.Save ();
			Debug.Log("saved controller type="+ctx.controllerType);
		}
	}


	private void OnGUI_ControlMode(){

		// Boats and cars choose the throttle side (6 left, 5 right), and aircraft choose modes 1
		// to 4. Every choice goes back to the controls setup page.
		if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR){ // boat cam
			if (GUI.Button(new Rect(getX(0.1f), getY (0.45f), getX(0.3f), getY (0.1f)), "Throttle on Left", getCtrlStyle(6))) {
				ctx.controlModeBoat = 6;
				menuState = Context.LEVEL_CTLSETUP;
			}
			if (GUI.Button(new Rect(getX(0.6f), getY (0.45f), getX(0.3f), getY (0.1f)), "Throttle on Right", getCtrlStyle(5))) {
				ctx.controlModeBoat = 5;
				menuState = Context.LEVEL_CTLSETUP;
			}
		}else{
			if (GUI.Button(new Rect(getX(0.15f), getY (0.2f), getX(0.3f), getY (0.1f)), "Controls: Mode1", getCtrlStyle(1))) {
				ctx.controlMode = 1;
				menuState = Context.LEVEL_CTLSETUP;
			}
			if (GUI.Button(new Rect(getX(0.15f), getY (0.4f), getX(0.3f), getY (0.1f)), "Controls: Mode2", getCtrlStyle(2))) {
				ctx.controlMode = 2;
				menuState = Context.LEVEL_CTLSETUP ;
			}
			if (GUI.Button(new Rect(getX(0.55f), getY (0.2f), getX(0.3f), getY (0.1f)), "Controls: Mode3", getCtrlStyle(3))) {
				ctx.controlMode = 3;
				menuState = Context.LEVEL_CTLSETUP ;
			}
			if (GUI.Button(new Rect(getX(0.55f), getY (0.4f), getX(0.3f), getY (0.1f)), "Controls: Mode4", getCtrlStyle(4))) {
				ctx.controlMode = 4;
				menuState = Context.LEVEL_CTLSETUP ;
			}
		}
		
	}
	private void OnGUI_Members(){


		Rect rText = new Rect (getX(0.4f), getY (0.5f), getX(0.2f), getY (0.1f));
		// The typed text is kept in membersText and not used elsewhere in this class.
		membersText = GUI.TextField(rText,membersText);
		
	}
	
	/// <summary>
	/// Highlights by ctx.controlMode, using the same white/yellow rule as the other style helpers.
	/// </summary>
	private GUIStyle getCtrlStyle(int i){
		GUIStyle gs = getStyle1 (1);
		if(ctx.controlMode == i)
			gs = getStyle1 (0);
		return gs;
	}

	private void OnGUI_ControlsHelp(){

		string f = string.Empty;
		string f1 = string.Empty;
		string f2 = string.Empty;
		string f3 = string.Empty;
		string f4 = string.Empty;
		Rect rLef = new Rect (getX(0.01f), getY (0.39f), getX(0.4f), getY (0.6f));
		Rect rRig = new Rect (getX(0.59f), getY (0.39f), getX(0.4f), getY (0.6f));
		Rect rRig2 = new Rect (getX(0.59f), getY (0.9f), getX(0.4f), getY (0.1f));
		Rect rLef2 = new Rect (getX(0.01f), getY (0.9f), getX(0.4f), getY (0.1f));
		Rect rBack = new Rect(getX(0.01f), getY (0.01f), getX(0.24f), getY (0.07f));
		// A copy of the button style with a 10-pixel border is used for the large touch-area
		// buttons, so the shared skin is left unchanged.
		GUIStyle gs1 = new GUIStyle(GUI.skin.GetStyle("Button"));
		RectOffset ro = new RectOffset();
		int bi = (int)getY (0.001f);
		bi = 10;
		ro.top = bi;
		ro.bottom = bi;
		ro.left = bi;
		ro.right = bi;
		gs1.border = ro;
		if(ctx.controllerType == 0)
			f4 = "Touch";
		if(ctx.controllerType == 1)
			f4 = "GamePad";
		if(ctx.controllerType == 2)
			f4 = "Keyboard";
		if(GUI.Button(rBack, "Back To Controls"))
			menuState = Context.LEVEL_CTLSETUP;
		// Boats and cars get help text for throttle and steering, placed by the throttle side, and
		// the method returns before the aircraft text below.
		if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR){ // boat cam
			if(ctx.controllerType == 0){ // touch
				if(ctx.controlModeBoat == 5){
					f = "Rudder Control Area\n\nSlide sideways controls steering";
					f1 = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
					if(ctx.mType == Context.M_CAR)
						f = "Steering Control Area\n\nSlide sideways controls steering";
				}
				if(ctx.controlModeBoat == 6){
					f1 = "Rudder Control Area\n\nSlide sideways controls steering";
					f = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
					if(ctx.mType == Context.M_CAR)
						f1 = "Steering Control Area\n\nSlide sideways controls steering";
				}
				f2 = "RC Boats use Throttle and Rudder.";
				if(ctx.mType == Context.M_CAR)
					f2 = "RC Cars use Throtle and Steering.";
				GUI.Label (new Rect(getX(0.2f), getY (0.1f), getX(0.6f), getY (0.2f)), f2);
				GUI.Button (rLef, f, gs1);
				GUI.Button (rRig, f1, gs1);
			}
			if(ctx.controllerType == 1){ // gamepad
				if(ctx.controlModeBoat == 5){
					f = "Left/Right controls steering";
					f1 = "Up/Down controls Throttle";
					if(ctx.mType == Context.M_CAR)
						f = "Left/Right controls steering";
				}
				if(ctx.controlModeBoat == 6){
					f1 = "Left/Right controls steering";
					f = "Up/Down controls Throttle";
					if(ctx.mType == Context.M_CAR)
						f1 = "Left/Right controls steering";
				}
				f2 = "RC Boats use Throttle and Rudder.";
				if(ctx.mType == Context.M_CAR)
					f2 = "RC Cars use Throtle and Steering.";
				GUI.Label (new Rect(getX(0.2f), getY (0.1f), getX(0.6f), getY (0.2f)), f2);
				GUI.Label (rLef2, f);
				GUI.Label (rRig2, f1);
			}
			if(ctx.controllerType == 2){ // keyboard
				if(ctx.controlModeBoat == 5){
					f = "Left/Right controls steering";
					f1 = "Up/Down controls Throttle";
					if(ctx.mType == Context.M_CAR)
						f = "Left/Right controls steering";
					GUI.Label (new Rect(getX(0), getY (0.5f), getX(0.3f), getY (0.2f)), "Keys a,d - Steering");
					GUI.Label (new Rect(getX(0.68f), getY (0.5f), getX(0.3f), getY (0.2f)), "U/D Arrows -  - Throttle");
				}
				if(ctx.controlModeBoat == 6){
					f1 = "Left/Right controls steering";
					f = "Up/Down controls Throttle";
					if(ctx.mType == Context.M_CAR)
						f1 = "Left/Right controls steering";
					GUI.Label (new Rect(getX(0), getY (0.5f), getX(0.3f), getY (0.2f)), "Keys w,s - Throttle");
					GUI.Label (new Rect(getX(0.68f), getY (0.5f), getX(0.3f), getY (0.2f)), "L/R Arrows - Steering");
				}
				f2 = "RC Boats use Throttle and Rudder.";
				if(ctx.mType == Context.M_CAR)
					f2 = "RC Cars use Throtle and Steering.";
				GUI.Label (new Rect(getX(0.2f), getY (0.1f), getX(0.6f), getY (0.2f)), f2);
				GUI.Label (rLef2, f);
				GUI.Label (rRig2, f1);
			}
			return;
		}
		// Each aircraft mode gives a different pair of stick axes. For example, Mode2 puts
		// throttle and rudder on the left stick and elevator and ailerons on the right. Touch gets
		// longer area descriptions, while gamepad and keyboard get only the axis lines.
		if(ctx.controlMode == 1){
			f3 = "Mode1";
			if(ctx.controllerType == 0){ // touch
				f = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Rudder";
				f1 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
			}
			if(ctx.controllerType > 0){ // joystick
				f = "Up/Down - Elevator\nSideways - Rudder";
				f1 = "Up/Down - Throttle\nSideways - Ailerons";
			}
		}
		if(ctx.controlMode == 2){
			f3 = "Mode2";
			if(ctx.controllerType == 0){ // touch
				f = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Rudder";
				f1 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
			}
			if(ctx.controllerType > 0){ // joystick
				f = "Up/Down - Throttle\nSideways - Rudder";
				f1 = "Up/Down - Elevator\nSideways - Ailerons";
			}
		}
		if(ctx.controlMode == 3){
			f3 = "Mode3";
			if(ctx.controllerType == 0){ // touch
				f = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
				f1 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Rudder";
			}
			if(ctx.controllerType > 0){ // joystick
				f = "Up/Down - Elevator\nSideways - Ailerons";
				f1 = "Up/Down - Throttle\nSideways - Rudder";
			}
		}
		if(ctx.controlMode == 4){
			f3 = "Mode4";
			if(ctx.controllerType == 0){ // touch
				f = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
				f1 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Rudder";
			}
			if(ctx.controllerType > 0){ // joystick
				f = "Up/Down - Throttle\nSideways - Ailerons";
				f1 = "Up/Down - Elevator\nSideways - Rudder";
			}
		}
		// Touch draws the text as two large buttons where the thumbs go; gamepad and keyboard draw
		// labels, and keyboard adds the key bindings.
		if(ctx.controllerType == 0){ // touch
			GUI.Button (rLef, f, gs1);
			GUI.Button (rRig, f1, gs1);
		}
		if(ctx.controllerType == 1){ // joystick gamepad
			GUI.Label (new Rect(getX(0), getY (0.8f), getX(0.3f), getY (0.2f)), f);
			GUI.Label (new Rect(getX(0.68f), getY (0.8f), getX(0.3f), getY (0.2f)), f1);
		}
		if(ctx.controllerType == 2){ // joystick keybord
			GUI.Label (new Rect(getX(0), getY (0.5f), getX(0.3f), getY (0.2f)), "Keys w,s - Throttle\nKeys a,d - Rudder");
			GUI.Label (new Rect(getX(0.68f), getY (0.5f), getX(0.3f), getY (0.2f)), "L/R Arrows - Ailerons\nU/D Arrows - Elevator");
			GUI.Label (new Rect(getX(0), getY (0.8f), getX(0.3f), getY (0.2f)), f);
			GUI.Label (new Rect(getX(0.68f), getY (0.8f), getX(0.3f), getY (0.2f)), f1);
		}
		// The heading sits higher for touch, above the two large areas, and lower for other
		// controllers.
		if(ctx.controllerType == 0) // touch
			GUI.Label (new Rect(getX(0.2f), getY (0.05f), getX(0.6f), getY (0.4f)),"Controls Help\nController: "+f4+"\nControl mode: "+f3);
		else
			GUI.Label (new Rect(getX(0.2f), getY (0.3f), getX(0.6f), getY (0.4f)),"Controls Help\nController: "+f4+"\nControl mode: "+f3);
	}

	private void OnGUI_Camera(){
		
		Rect r1 = new Rect (getX(0.15f), getY (0.3f), getX(0.3f), getY (0.1f));
		Rect r2 = new Rect (getX(0.55f), getY (0.3f), getX(0.3f), getY (0.1f));
		Rect r3 = new Rect (getX(0.15f), getY (0.5f), getX(0.3f), getY (0.1f));
		Rect r4 = new Rect (getX(0.55f), getY (0.5f), getX(0.3f), getY (0.1f));
		
		string text = string.Empty;
		// The first slot is camera 1 in game mode 0 and camera 8 in game mode 1, matching the
		// normalization on the main page.
		if(ctx.getGX().getGameMode() == 0) text = ctx.camMode1;
		if(ctx.getGX().getGameMode() == 1) text = ctx.camMode8;
		if (GUI.Button (r1, text, getCStyle(1))) {
			if(ctx.getGX().getGameMode() == 0) ctx.camMode = 1;
			if(ctx.getGX().getGameMode() == 1) ctx.camMode = 8;
					menuState = Context.LEVEL_MENU;
				
		}
		
		// Boats and cars offer cameras 5 to 7, and aircraft offer 2 to 4. Any choice returns to
		// the main page.
		if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR){ // boat cam
			if (GUI.Button (r2, ctx.camMode5, getCStyle(5))) {
				ctx.camMode = 5;
				menuState = Context.LEVEL_MENU;
			}
			if (GUI.Button (r3, ctx.camMode6, getCStyle(6))) {
				ctx.camMode = 6;
				menuState = Context.LEVEL_MENU;
			}
			if (GUI.Button (r4, ctx.camMode7, getCStyle(7))) {
				ctx.camMode = 7;
				menuState = Context.LEVEL_MENU;
			}
		}else{
			if (GUI.Button (r2, ctx.camMode2, getCStyle(2))) {
				ctx.camMode = 2;
				menuState = Context.LEVEL_MENU;
			}
			if (GUI.Button (r3, ctx.camMode3, getCStyle(3))) {
				ctx.camMode = 3;
				menuState = Context.LEVEL_MENU;
			}
			if (GUI.Button (r4, ctx.camMode4, getCStyle(4))) {
				ctx.camMode = 4;
				menuState = Context.LEVEL_MENU;
			}
		}
		// The close-up toggle appears only for planes and helicopters. Style 99 matches none of
		// the camera values 1 to 8 that these pages set, so it is drawn white.
		if(ctx.mType == Context.M_PLANE || ctx.mType == Context.M_HELI){ // close up cam
			string t = string.Empty;
			if(ctx.showCloseCam)t="Close UP Camera ON";
			else t="Close Up Camera OFF";
			ctx.showCloseCam = GUI.Toggle(new Rect (getX(0.35f), getY (0.89f), getX(0.3f), getY (0.1f)), ctx.showCloseCam, t, getCStyle(99));
		}
			
	}
	private GUIStyle getCStyle(int i){
		GUIStyle gs = getStyle1 (1);
		if(ctx.camMode == i)
			gs = getStyle1 (0);
		return gs;
	}
	private void OnGUI_Skill(){
		
		Rect rS1 = new Rect (getX(0.35f), getY (0.2f), getX(0.3f), getY (0.1f));
		Rect rS2 = new Rect (getX(0.35f), getY (0.4f), getX(0.3f), getY (0.1f));
		Rect rS3 = new Rect (getX(0.35f), getY (0.6f), getX(0.3f), getY (0.1f));
		if (GUI.Button (rS1, ctx.sName1, getSkillStyle(1))) {
			ctx.curSkill = 1;
			menuState = Context.LEVEL_CTLSETUP;
		}
		if (GUI.Button (rS2, ctx.sName2, getSkillStyle(2))) {
	
			ctx.curSkill = 2;
			menuState = Context.LEVEL_CTLSETUP;
		}
		if (GUI.Button (rS3, ctx.sName3, getSkillStyle(3))) {
			// The third rate is selectable only in the paid version; otherwise the restricted page
			// opens.
			if(ctx.version == Context.VER_PAID){
				ctx.curSkill = 3;
				menuState = Context.LEVEL_CTLSETUP;
			}else{
				menuState = Context.LEVEL_RESTRICTED;
			}
		}
		
		
		string t = string.Empty;
		if(ctx.curTouch == 1)
			t = "Touch Sensitivity: Low";
		if(ctx.curTouch == 2)
			t = "Touch Sensitivity: Medium";
		if(ctx.curTouch == 3)
			t = "Touch Sensitivity: High";
		Rect rT;
		// showTouchFix is false here, so the sensitivity button takes the centred rect and the
		// touch-position button below is not drawn.
		bool showTouchFix = false;
		if(showTouchFix)
			rT = new Rect (getX(0.09f), getY (0.89f), getX(0.4f), getY (0.1f));
		else
			rT = new Rect (getX(0.3f), getY (0.89f), getX(0.4f), getY (0.1f));
		// Each press cycles sensitivity 1, 2, 3 and back to 1.
		if (GUI.Button (rT, t, getSkillStyle(99))) {
			ctx.curTouch++;
			if(ctx.curTouch > 3)
				ctx.curTouch = 1;
		}
		if(showTouchFix){
			string t1 = string.Empty;
			if(ctx.fixedTouch == 1)
				t = "Touch Position: Relative";
			if(ctx.fixedTouch == 2)
				t = "Touch Position: Fixed";
			Rect rT1 = new Rect (getX(0.51f), getY (0.89f), getX(0.4f), getY (0.1f));
			if (GUI.Button (rT1, t, getSkillStyle(99))) {
				ctx.fixedTouch ++;
				if(ctx.fixedTouch > 2)
					ctx.fixedTouch = 1;
			}
		}
				
				
			
	}
	private GUIStyle getSkillStyle(int i){
		GUIStyle gs = getStyle1 (1);
		if(ctx.curSkill == i)
			gs = getStyle1 (0);
		return gs;
	}
	private void OnGUI_Restricted(){
		
		string t = string.Empty;
		
		t = "Disabled in the free version. Tap to continue.";
		
		Rect rT1 = new Rect (getX(0.25f), getY (0.2f), getX(0.5f), getY (0.1f));
		Rect rT2 = new Rect (getX(0.25f), getY (0.4f), getX(0.5f), getY (0.1f));
		Rect rT3 = new Rect (getX(0.25f), getY (0.6f), getX(0.5f), getY (0.1f));
		// The first button only returns to the main page. The other two open a link from the
		// context and then quit the application.
		if (GUI.Button (rT1, t)) {
			menuState = Context.LEVEL_MENU;
		}
		t = "Get EvneRo RC Flight Simulator for Android";
		if (GUI.Button (rT2, t)) {
			Application.OpenURL(ctx.evneroAndroidURL);
			Application.Quit();
		}
		t = "Get EvneRo RC Flight Simulator for Windows";
		if (GUI.Button (rT3, t)) {
			Application.OpenURL(ctx.addURL);
			Application.Quit();
		}
	}
	
	
	/// <summary>
	/// Works on a copy of the skin's button style so that recolouring does not change the shared
	/// skin. A value of 1 gives white text, 0 gives yellow text (also while pressed), and any other
	/// value keeps the skin's colours.
	/// </summary>
	private GUIStyle getStyle1(float f){

		GUIStyle gsB = UnityEngine.GUI.skin.GetStyle("Button");
		GUIStyle gsB1 = new GUIStyle (gsB);


		if(f==1){
			gsB1.normal.textColor = new Color(1,1,1,1);//Color.white;
			gsB1.hover.textColor = new Color(1,1,1,1);//Color.white;
		}

		if(f==0){
			gsB1.normal.textColor = new Color(1,1,0,1);//Color.yellow;
			gsB1.hover.textColor = new Color(1,1,0,1);//Color.yellow;
			gsB1.active.textColor = new Color(1,1,0,1);//Color.yellow;
		}
		return gsB1;
	}
	private GUIStyle getWStyle(int i){
		GUIStyle gs = getStyle1 (1);
		if(ctx.curWind == i)
			gs = getStyle1 (0);
		return gs;
	}
	/// <summary>
	/// Lays out wind presets 0 to 14 from ctx.wName in rows at heights 0.1, 0.3, 0.5 and 0.8, so
	/// wName needs at least 15 entries. Picking a preset sets selWind and opens the detail page.
	/// Preset 0, when it is already current, goes straight back to the main page.
	/// </summary>
	private void OnGUI_Weather(){
		float sy = 0;

		sy = getY (0.3f);
		Rect rW1 = new Rect (getX(0.04f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW1, ctx.wName[1], getWStyle(1))) {
			ctx.selWind = 1;
			menuState = Context.LEVEL_WEATHER1;
		}

		Rect rW2 = new Rect (getX(0.28f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW2, ctx.wName[2], getWStyle(2))) {
			ctx.selWind = 2;
			menuState = Context.LEVEL_WEATHER1;
		}
		Rect rW3 = new Rect (getX(0.52f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW3, ctx.wName[3], getWStyle(3))) {
			ctx.selWind = 3;
			menuState = Context.LEVEL_WEATHER1;
		}
		Rect rW4 = new Rect (getX(0.74f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW4, ctx.wName[4], getWStyle(4))) {
			ctx.selWind = 4;
			menuState = Context.LEVEL_WEATHER1;
		}

		sy = getY (0.5f);
		Rect rW5 = new Rect (getX(0.04f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW5, ctx.wName[5], getWStyle(5))) {
			ctx.selWind = 5;
			menuState = Context.LEVEL_WEATHER1;
		}
		Rect rW6 = new Rect (getX(0.28f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW6, ctx.wName[6], getWStyle(6))) {
			ctx.selWind = 6;
			menuState = Context.LEVEL_WEATHER1;
		}
		Rect rW7 = new Rect (getX(0.52f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW7, ctx.wName[7], getWStyle(7))) {
			ctx.selWind = 7;
			menuState = Context.LEVEL_WEATHER1;
		}
		Rect rW8 = new Rect (getX(0.74f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW8, ctx.wName[8], getWStyle(8))) {
			ctx.selWind = 8;
			menuState = Context.LEVEL_WEATHER1;
		}

		sy = getY (0.1f);
		Rect rW9 = new Rect (getX(0.04f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW9, ctx.wName[9], getWStyle(9))) {
			ctx.selWind = 9;
			menuState = Context.LEVEL_WEATHER1;
		}
		Rect rW10 = new Rect (getX(0.28f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW10, ctx.wName[10], getWStyle(10))) {
			ctx.selWind = 10;
			menuState = Context.LEVEL_WEATHER1;
		}
		Rect rW11 = new Rect (getX(0.52f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW11, ctx.wName[11], getWStyle(11))) {
			ctx.selWind = 11;
			menuState = Context.LEVEL_WEATHER1;
		}
		Rect rW12 = new Rect (getX(0.74f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW12, ctx.wName[12], getWStyle(12))) {
			ctx.selWind = 12;
			menuState = Context.LEVEL_WEATHER1;
		}

		string t = string.Empty;
		if(ctx.showWindsock)
			t = "Show Windsock ON";
		else t = "Show Windsock Off";
		// The toggle is drawn as an image-only square 0.06 of design height on each side, with its
		// text drawn by the separate label beside it.
		GUIStyle gstog = new GUIStyle (GUI.skin.toggle);
		gstog.fixedHeight = getY (0.06f);
		gstog.fixedWidth = getY (0.06f);
		gstog.border = new RectOffset ();
		gstog.overflow = new RectOffset ();
		gstog.imagePosition = ImagePosition.ImageOnly;
		gstog.padding.right = 0;
		gstog.padding.left = 0;
		ctx.showWindsock = GUI.Toggle (new Rect (getX(0.36f), getY (0.02f), getX(0.06f), getY (0.06f)), 
						               ctx.showWindsock, t, gstog);
		GUI.Label (new Rect (getX(0.34f), getY (0.02f), getX(0.4f), getY (0.1f)), t);
		sy = getY (0.8f);

		Rect rW0 = new Rect (getX(0.04f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW0, ctx.wName[0], getWStyle(0))) {
			ctx.selWind = 0;
			menuState = Context.LEVEL_WEATHER1;
			if(ctx.curWind == 0){
				menuState = Context.LEVEL_MENU;
			}
		}

		Rect rW13 = new Rect (getX(0.28f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW13, ctx.wName[13], getWStyle(13))) {
			ctx.selWind = 13;
			menuState = Context.LEVEL_WEATHER1;
		}
		Rect rW14 = new Rect (getX(0.52f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW14, ctx.wName[14], getWStyle(14))) {
			ctx.selWind = 14;
			menuState = Context.LEVEL_WEATHER1;
		}


		Rect rW16 = new Rect (getX(0.74f), sy, getX(0.2f), getY (0.1f));
		if (GUI.Button(rW16, "Back")) {
			ctx.selWind = ctx.curWind;
			menuState = Context.LEVEL_MENU;
		}
		// A different selection is loaded during this same pass, so the detail page can describe
		// it; Cancel there reloads curWind.
		if(ctx.selWind != ctx.curWind)
			ctx.loadWind(ctx.selWind);
	}
	private void OnGUI_Weather1(){
		// Nothing is drawn, not even Cancel or Select, until the wind exists and has finished
		// loading (loadFlag not 1).
		if (ctx.wind == null)
						return;
		if (ctx.wind.loadFlag == 1)
						return;
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3((float)Screen.width / Context.getDesignWidth(), (float)Screen.height / Context.getDesignHeight(), 1));

		ctx = Context.getContext ();
		GUIStyle gstyle = getLabelStyle ();
		gstyle.alignment = TextAnchor.UpperCenter;
		if(ctx.wind.ws != null){ // wind set
			string d = string.Empty;
			for(int i=0;i<ctx.wind.ws.description.Length;i++){
				d = d + ctx.wind.ws.description[i]+"\n";
			}
			// A set without winDef shows only its name and description. A dynamic set also gets
			// strength and direction sliders.
			if(ctx.wind.ws.winDef == null){
				GUI.Label (new Rect (getX(0.1f), getY (0.4f), getX(0.8f), getY (0.4f)),ctx.wind.ws.name+d,gstyle);
			}else{ // dynamic
				GUI.Label (new Rect (getX(0.1f), getY (0.05f), getX(0.8f), getY (0.4f)),ctx.wind.ws.name+d,gstyle);
				
				float dy = getY (0.4f);
				float mdy = getY (0.01f);

				GUI.Label (new Rect (getX(0.35f), dy-6*mdy, getX(0.3f), getY (0.1f)),"Strenght: "+(int)strength+"%",gstyle);
				// GetStyle returns the skin's own slider styles, not copies, so the sizes set here
				// stay in effect for later sliders drawn with the same skin.
				GUIStyle vs1 = GUI.skin.GetStyle("horizontalSlider");
				GUIStyle vs2 = GUI.skin.GetStyle("horizontalSliderThumb");
				vs2.fixedHeight = getY (0.03f);
				vs2.fixedWidth = getX (0.03f);
				vs1.fixedHeight = getY (0.03f);

				strength= GUI.HorizontalSlider (new Rect (getX(0.1f), dy, getX(0.8f), getY (0.1f)), 
				                                strength, 0f, 200f, vs1, vs2);

					GUI.Label (new Rect (getX(0.06f), dy+4*mdy, getX(0.1f), getY (0.1f)),"0%",gstyle);
						GUI.Label (new Rect (getX(0.45f), dy+4*mdy, getX(0.1f), getY (0.1f)),"100%",gstyle);
					GUI.Label (new Rect (getX(0.85f), dy+4*mdy, getX(0.1f), getY (0.1f)),"200%",gstyle);
				
						GUI.Label (new Rect (getX(0.3f), dy+14*mdy, getX(0.3f), getY (0.1f)),"Direction: "+(int)dir+" degree",gstyle);
					

							GUI.Label (new Rect (getX(0.06f), dy+14*mdy, getX(0.15f), getY (0.1f)),"-180 deg",gstyle);
				GUI.Label (new Rect (getX(0.85f), dy+14*mdy, getX(0.1f), getY (0.1f)),"180 deg",gstyle);
				dir = GUI.HorizontalSlider (new Rect (getX(0.1f), dy+20*mdy, getX(0.8f), getY (0.1f)), 
				                                dir, -180f, 180f, vs1, vs2);
					
						// Labels mark the slider positions: -180 and 180 are South, the middle (0)
						// is North, with West and East in between.
						GUI.Label (new Rect (getX(0.06f), dy+24*mdy, getX(0.1f), getY (0.1f)),"South",gstyle);
						GUI.Label (new Rect (getX(0.2f), dy+24*mdy, getX(0.1f), getY (0.1f)),"West",gstyle);
				GUI.Label (new Rect (getX(0.45f), dy+24*mdy, getX(0.1f), getY (0.1f)),"North",gstyle);
				GUI.Label (new Rect (getX(0.6f), dy+24*mdy, getX(0.1f), getY (0.1f)),"East",gstyle);
				GUI.Label (new Rect (getX(0.85f), dy+24*mdy, getX(0.1f), getY (0.1f)),"South",gstyle);

			}
		}
		// These are written on every pass, even for static sets, so a strength of 150 gives
		// windCoef 1.5.
		ctx.windDir = dir;
		ctx.windCoef = strength/100;
		if (GUI.Button( new Rect (getX(0.14f), getY (0.8f), getX(0.2f), getY (0.1f)), "Cancel")) {
			ctx.loadWind(ctx.curWind);
			ctx.selWind = ctx.curWind;
			menuState = Context.LEVEL_MENU;
		}
		// Select makes the previewed set current and loads it again.
		if (GUI.Button( new Rect (getX(0.64f), getY (0.8f), getX(0.2f), getY (0.1f)), "Select")) {
			ctx.curWind = ctx.selWind;
			ctx.loadWind(ctx.curWind);
			menuState = Context.LEVEL_MENU;
		}
	}
	private void OnGUI_LandObjects(){
		Rect rLandObj1 = new Rect (getX(0.35f), getY (0.2f), getX(0.3f), getY (0.1f));
		Rect rLandObj2 = new Rect (getX(0.35f), getY (0.4f), getX(0.3f), getY (0.1f));
		Rect rLandObj3 = new Rect (getX(0.35f), getY (0.6f), getX(0.3f), getY (0.1f));
		Rect rCrashTest = new Rect (getX(0.42f), getY (0.9f), getX(0.3f), getY (0.1f));
		
		
		// The first object is free. The other two need the paid version and otherwise open the
		// restricted page.
		if (GUI.Button (rLandObj1, ctx.oName1)) {
			ctx.curLandobject = 0;
			menuState = Context.LEVEL_MENU;
		}
		if (GUI.Button (rLandObj2, ctx.oName2)) {
			if(ctx.version == Context.VER_PAID){
				ctx.curLandobject = 1;
				menuState = Context.LEVEL_MENU;
			}else{
				menuState = Context.LEVEL_RESTRICTED;
			}
		}
		if (GUI.Button (rLandObj3, ctx.oName3)) {
			if(ctx.version == Context.VER_PAID){
				ctx.curLandobject = 2;
				menuState = Context.LEVEL_MENU;
			}else{
				menuState = Context.LEVEL_RESTRICTED;
			}
		}
		string s = string.Empty;
		if(ctx.crashTest)
			s = "Blades Crash Test On";
		else s = "Blades CrashTest Off";
		// The crash test flag is written straight into the context from the toggle.
		ctx.crashTest = GUI.Toggle (rCrashTest, ctx.crashTest, s);
	}
	private void OnGUI_ExitOld() {
		
		
		
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, 
		                           new Vector3((float)Screen.width / Context.getDesignWidth(), (float)Screen.height / Context.getDesignHeight(), 1));
		
		ctx = Context.getContext ();
		
		
		Rect rAddImage = new Rect (getX(0.2f), getY (0.2f), getX(0.6f), getY (0.6f));
		
		
		
		// The ad button opens ctx.addURL and sets exitFlag, so Update quits on the next frame.
		if (GUI.Button (rAddImage, ctx.addText)) {
			Application.OpenURL(ctx.addURL);
			Debug.Log("add url "+ctx.addURL);
			exitFlag = true;
		}
		if (GUI.Button (new Rect (getX(0.4f), getY (0.85f), getX(0.2f), getY (0.1f)), "Back")) {
			// Back opens a link first when not in the paid version, then returns to the main page.
			if(ctx.version != Context.VER_PAID){
				Application.OpenURL(ctx.evneroAndroidURL);
			}
			menuState = Context.LEVEL_MENU;
		}
	}
	private void OnGUI_Exit() {
		
		
		
		// The matrix and context are set again here, as in OnGUI.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, 
		                           new Vector3((float)Screen.width / Context.getDesignWidth(), (float)Screen.height / Context.getDesignHeight(), 1));
		
		ctx = Context.getContext ();
		
		string t1 = "Tap here for our products:\n\nAbsolute RC Line of RC Simulators\n\nWind or rain outside, start flying now!";
		if (GUI.Button (new Rect (getX(0.2f), getY (0.2f), getX(0.6f), getY (0.4f)), t1)) {
			Application.OpenURL("http://apps.example");
		}
		// For the APP_BOATS1 model type, Back loads the purchase scene; for any other type it
		// returns to the main page.
		if (GUI.Button (new Rect (getX(0.2f), getY (0.7f), getX(0.2f), getY (0.1f)), "Back")) {
			if(ctx.modelType == Context.APP_BOATS1){
				Application.LoadLevel (Context.LEVEL_PURCHASE);
			}else{
				menuState = Context.LEVEL_MENU;
			}
		}

		// Exit only sets the flag; Update performs the quit.
		if (GUI.Button (new Rect (getX(0.6f), getY (0.7f), getX(0.2f), getY (0.1f)), "Exit")) {
			exitFlag = true;
			}
		
	}
	
	
	/// <summary>
	/// Copy of the skin's label style with white text, used for the wind detail page.
	/// </summary>
	private GUIStyle getLabelStyle() {
		
		GUIStyle gsB = UnityEngine.GUI.skin.GetStyle("Label");
		GUIStyle gsB1 = new GUIStyle (gsB);
		gsB1.normal.textColor = new Color(1,1,1,1);
		gsB1.hover.textColor = new Color(1,1,1,1);//Color.white;
		
		return gsB1;
	}
	
	/// <summary>
	/// Same as getLabelStyle but with yellow text.
	/// </summary>
	private GUIStyle getLabelStyle1() {
		
		GUIStyle gsB = UnityEngine.GUI.skin.GetStyle("Label");
		GUIStyle gsB1 = new GUIStyle (gsB);
		gsB1.normal.textColor = new Color(1,1,0,1);//Color.yellow;
		gsB1.hover.textColor = new Color(1,1,0,1);//Color.yellow;
		
		return gsB1;
	}
	
	/// <summary>
	/// Clamps the fraction to 0..1 and converts it to design units; with a design width of 1000,
	/// getX(0.35f) gives 350. The GUI matrix then scales that to the real screen.
	/// </summary>
	private float getX(float f){
		if(f<0)f=0;
		if(f>1)f=1;
		return Context.getDesignWidth()*f;
	}
	/// <summary>
	/// Same conversion for heights, so with a design height of 600, getY(0.1f) gives 60.
	/// </summary>
	private float getY(float f){
		if(f<0)f=0;
		if(f>1)f=1;
		return Context.getDesignHeight()*f;
	}
}
