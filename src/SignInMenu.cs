/*
 * Draws the account screens with immediate-mode GUI and picks one by the static menuState:
 * sign-in, sign-out confirmation, or content sync. Each OnGUI call maps design coordinates to the
 * screen, refreshes the shared skin styles, and calls the matching screen method. The screen
 * methods read and write the shared Context and call its lm object to log in, continue as a guest,
 * or log out. On success they load the menu or sign-in level. All positions are fractions of the
 * design size, converted by getX and getY.
 */
using UnityEngine;

using PG = CalraTix.PreProcessorDirectives;

/** The SignInMenu drives the InSignMenu.fla script whose main decision is based in the variable menuState.
The menuState can have the following values.

0 - Sign in Screen (Main screen the interface to sign in)
1 - Sign out Screen (confirms the decision to sign out)
2 - Sync Content  (Wi-Fi connection message for new devices or devices where the CRC sync has failed)
*/
public class SignInMenu : MonoBehaviour {

	private Context ctx;
	/// <summary>
	/// Static, so the value survives level loads: 0 sign-in, 1 sign-out, 2 sync. Any other value
	/// draws nothing.
	/// </summary>
	public static float menuState=0;

	private Vector3 pos;  // needed for outX,outY and bounds
	private bool exitFlag = false;
	private string inText = string.Empty;
	/// <summary>
	/// The real password, as edited in the masked password field.
	/// </summary>
	private string pwd = string.Empty;
	private Job myJob;
	private string errorMsg = string.Empty;
	
	/// <summary>
	/// Result of the last login call: 0 is success and above 0 is an error whose text lm supplies.
	/// It is kept across frames so the error label stays visible.
	/// </summary>
	private float code;

	private void Awake(){
	}
	
	/// <summary>
	/// Start does nothing further when no Context exists yet.
	/// </summary>
	private void Start () {
		ctx = Context.getContext();
		if (ctx == null) {
			return;
		}
		ctx.instantiateLandscape ();
	}
	

	private void Update () {
		ctx = Context.getContext();
		if (ctx == null) {
			return;
		}
	}


	// This method only centers the GUI (displays it)
	private void OnGUI() {

        ctx = Context.getContext();
		if (ctx == null) {
			return;
		}

		// Scales all GUI drawing from the design size to the real screen, so the design-unit
		// values from getX and getY land proportionally. For example, a design width of 1000 on a
		// 2000-pixel screen doubles x.
		GUI.matrix = Matrix4x4.TRS (new Vector3( 0, 0, 0 ), Quaternion.identity, new Vector3 ( Screen.width/Context.getDesignWidth(), Screen.height/Context.getDesignHeight(), 1));
		ctx.updateResolution ();
		ctx.setGUIStyle ();
		setTextStyle ();
		
		//-----------------------------------------------
		// Our SignIn Screen (Default)
		if ( SignInMenu.menuState == 0 ) {
			GUISignIn();
		}
        
		// Our SignOut Question
        if (SignInMenu.menuState == 1) {
			GUISignOut();
       }
		
		// Suggest to the user to sync the content
		if ( SignInMenu.menuState == 2){
			GUISyncContent();
        }        
    }



	//-------------------------------------------------------------------------
	private void GUISignIn(){
		setLabelStyle1 ();
		GUI.Label(new Rect(getX(0.35f),getY(0.45f),getX(0.3f),getY(0.2f)),
			"Sign in with your\nAbsolute Sim Account:");  // Main Message
		
		GUI.Label(new Rect(getX(0.2f),getY(0.6f),getX(0.2f),getY(0.1f)),
			"User Id:");  				// User Id message
		
		GUI.Label(new Rect(getX(0.2f),getY(0.66f),getX(0.2f),getY(0.1f)),
			"Password:");				// Password message
		
		// Input fields for User Id and Password
		inText = GUI.TextField(new Rect(getX(0.35f),getY(0.6f),getX(0.3f),getY(0.05f)), inText, 500);
		
		// The password field shows pwd as asterisks and returns it as edited, wherever characters
		// are typed, replaced or deleted.
		pwd = GUI.PasswordField(new Rect(getX(0.35f),getY(0.66f),getX(0.3f),getY(0.05f)), pwd, '*', 500);
		
		// after some time, let the user sign in as a guest only, at the Player Store
		if ( ctx.getTotalUseTime()>1800 ){   // after using the device more than 30 minutes...
			ctx.signInMode = 2;
		}
		
		// Sign In As Guest Button, shown only during the first 30 minutes
		if ( ctx.signInMode < 2 ){	
			string strGuest = "Sign In as Guest";
			// Mode 0 only relabels the button as Go Back; pressing it still calls guestInfo and
			// loads the menu.
			if ( ctx.signInMode == 0 ){
				strGuest = "Go Back";
			}
			// Sign In as Guest Button....
			if ( GUI.Button(new Rect(getX(0.01f),getY(0.01f),getX(0.2f),getY(0.07f)), strGuest)){
				ctx.lm.guestInfo(ctx.webAddress); 
				Application.LoadLevel(Context.LEVEL_MENU);
			}
		}
		
		// Sign In Button
		if ( GUI.Button(new Rect(getX(0.4f),getY(0.75f),getX(0.2f),getY(0.07f)), "Sign In")){
			Debug.Log ("user id="+inText);
			
			// Sends the real password from pwd, not the asterisks shown in the field.
			code = ctx.lm.login(ctx.webAddress, inText, pwd); 
			
			if ( code == 0 ){
				Application.LoadLevel(Context.LEVEL_MENU);
			}else{
				// On failure, the user id and the password are cleared together.
				inText = string.Empty;
				pwd = string.Empty;
			}
		}
		
		// Error Message....
		if ( code > 0){
			setLabelStyle2 ();
			GUI.Label(new Rect(getX(0.1f),getY(0.85f),getX(0.8f),getY(0.15f)),
				ctx.lm.getLoginMsg());
		}
	}
	
	// Sign Out Method
	private void GUISignOut(){
		setLabelStyle2();						// Style the text
		GUI.Label(new Rect(getX(0.2f), getY(0.6f), getX(0.6f), getY(0.1f)), 
			"Do you want to Sign Out?");  // Message

		// Sign Out Button
		if ( GUI.Button(new Rect(getX(0.3f),getY(0.7f),getX(0.15f),getY(0.07f)), "Sign Out")){
			// Reset to 0 before loading the sign-in level, because the static value would
			// otherwise reopen this confirmation screen.
			SignInMenu.menuState = 0;
			ctx.lm.logout (ctx.webAddress);
			Application.LoadLevel(Context.LEVEL_SIGNIN);
		}
		
		// Back to the Menu Button
		if ( GUI.Button(new Rect(getX(0.55f),getY(0.7f),getX(0.15f),getY(0.07f)), "Go Back")){
			Application.LoadLevel(Context.LEVEL_MENU);
		}
	}

	private void GUISyncContent(){
		setLabelStyle2();        						// Style the text

		GUI.Label(new Rect(getX(0.2f), getY(0.55f), getX(0.6f), getY(0.2f)), 
			"Please ensure that you have Wi-Fi Internet connection, then proceed.");  // Message
		

		if ( GUI.Button(new Rect(getX(0.2f),getY(0.7f),getX(0.25f),getY(0.07f)), "Sync My Content")){
			// This login call passes only the web address, with no user id or password.
			code = ctx.lm.login(ctx.webAddress); 
			if ( code == 0 ){
				Application.LoadLevel(Context.LEVEL_MENU);
			}
		}
		
		// Back to the Menu Button
		if ( GUI.Button(new Rect(getX(0.65f),getY(0.7f),getX(0.25f),getY(0.07f)), "Go Back")){
			Application.LoadLevel(Context.LEVEL_MENU);
		}
		
		
		// Drawn with the centered label style set by setLabelStyle2 at the top of this method.
		if ( code > 0 ){ 					// Error Message....
			GUI.Label(new Rect(getX(0.2f),getY(0.8f),getX(0.6f),getY(0.08f)),
				ctx.lm.getLoginMsg());
        }        
    }
	
	/// <summary>
	/// GUI.skin.GetStyle returns the skin's own style object, so these changes affect every
	/// TextField drawn with the skin, not a copy.
	/// </summary>
	public void setTextStyle () {	
		GUIStyle s1 = UnityEngine.GUI.skin.GetStyle ("TextField");

		s1.font = ctx.font1;
		s1.alignment = TextAnchor.UpperLeft;
	}
	
	public void setLabelStyle1(){
		GUIStyle s1 = UnityEngine.GUI.skin.GetStyle ("TextField");
		s1 = UnityEngine.GUI.skin.GetStyle ("Label");
		s1.font = ctx.font1;
		s1.alignment = TextAnchor.MiddleLeft;
		s1.contentOffset = new Vector2(0,0);
	}

	public void setLabelStyle2(){
		GUIStyle s1 = UnityEngine.GUI.skin.GetStyle ("TextField");
		s1 = UnityEngine.GUI.skin.GetStyle ("Label");
	    s1.font = ctx.font1;
		s1.alignment = TextAnchor.MiddleCenter;
		s1.contentOffset = new Vector2(0,0);
	}

	/// <summary>
	/// Returns the yellow button style when the Context's controlMode equals i and the white one
	/// otherwise. getCStyle, getSkillStyle and getWStyle do the same for camMode, curSkill and
	/// curWind.
	/// </summary>
	private UnityEngine.GUIStyle getCtrlStyle(int i){
		UnityEngine.GUIStyle s1 = getStyle1(1);
		if ( ctx.controlMode == i){
			s1 = getStyle1(0);
		}
		return s1;
	}
	
	private UnityEngine.GUIStyle getCStyle(int i){
		UnityEngine.GUIStyle s1 = getStyle1(1);
		if ( ctx.camMode == i){
			s1 = getStyle1(0);
		}
		return s1;
	}
	
	private UnityEngine.GUIStyle getSkillStyle(int i){
		UnityEngine.GUIStyle s1 = getStyle1(1);
		if ( ctx.curSkill == i){
			s1 = getStyle1(0);
		}
		return s1;
	}
	
	/// <summary>
	/// Copies the skin's Button style so that recoloring leaves the skin untouched. An argument of
	/// 1 gives white text, 0 gives yellow (including the active state), and any other value returns
	/// an unchanged copy.
	/// </summary>
	private UnityEngine.GUIStyle getStyle1(float f){
		UnityEngine.GUIStyle s1 = UnityEngine.GUI.skin.GetStyle ("Button");
		UnityEngine.GUIStyle s0 = new UnityEngine.GUIStyle(s1);
		if ( f == 1 ){ // white
			s0.normal.textColor=new Color(  1, 1, 1, 1);
			s0.hover.textColor=new Color(  1, 1, 1, 1);
		}
		if ( f == 0 ){  //yellow
			s0.normal.textColor=new Color(  1, 1, 0, 1);
			s0.hover.textColor=new Color(  1, 1, 0, 1);
			s0.active.textColor=new Color(  1, 1, 0, 1);
		}
		return s0;
	}
	
	private UnityEngine.GUIStyle getWStyle(int i){
		UnityEngine.GUIStyle s1 = getStyle1(1);
		if ( ctx.curWind == i){
			s1 = getStyle1(0);
		}
		return s1;
	}

	/// <summary>
	/// White copy of the Label style; getLabelStyle1 below returns a yellow copy.
	/// </summary>
	private UnityEngine.GUIStyle getLabelStyle(){
		UnityEngine.GUIStyle s1 = UnityEngine.GUI.skin.GetStyle ("Label");
		UnityEngine.GUIStyle s0 = new UnityEngine.GUIStyle(s1);
		s0.normal.textColor=new Color(  1, 1, 1, 1);
		s0.hover.textColor=new Color(  1, 1, 1, 1);
		return s0;
	}
	private UnityEngine.GUIStyle getLabelStyle1(){
		UnityEngine.GUIStyle s1 = UnityEngine.GUI.skin.GetStyle ("Label");
		UnityEngine.GUIStyle s0 = new UnityEngine.GUIStyle(s1);
		s0.normal.textColor=new Color(  1, 1, 0, 1);
		s0.hover.textColor=new Color(  1, 1, 0, 1);
		return s0;
	}
	
		
		
	/// <summary>
	/// Clamps the fraction to 0..1 and scales it by the design width. For example, 0.35 with a
	/// design width of 1000 gives 350, which GUI.matrix then places at 35% of the screen.
	/// </summary>
	float getX(float f){
		if ( f < 0 ) { f = 0;}
		if ( f > 1 ) { f = 1;}
		return Context.getDesignWidth()*f;
	}
	
	float getY(float f){
		if ( f < 0 ) { f = 0;}
		if ( f > 1 ) { f = 1;}
		return Context.getDesignHeight()*f;
	}


}
