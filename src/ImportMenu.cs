/*
 * Runs the model import screen. The player types a link to a model zip or .lst file, Import hands
 * it to a background Job, and once the job finishes with return code 0 the purchase level is
 * loaded for the current model. Start prepares the scene behind the menu, and OnPreCull keeps the
 * sky dome sized to the camera. OnGUI scales a design canvas from Context to the screen, edits the
 * shared text styles, and draws either the import screen or the exit screen according to
 * menuState.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
public class ImportMenu : MonoBehaviour {
	Context ctx;
	Vector3 pos;
	bool exitFlag;
	float menuState = Context.LEVEL_MENU;

	/// <summary>
	/// Background import task; while IsRunning is true the Import and Back buttons are hidden, and
	/// a successful Finish triggers the level change.
	/// </summary>
	Job myJob;
		
	string inText1="http://modelsite.example/Test1/Lazybee.zip";
	/// <summary>
	/// Contents of the URL text field, trimmed on Import and cleared once the job has started.
	/// </summary>
	string inText=string.Empty;
	string url=string.Empty;
	string zipName=string.Empty;
	GameObject light;
	TOD_Sky sky;

	void Awake() {

	}
	
	void Start() {
		ctx = Context.getContext ();
		if (ctx==null) return;
		
		ctx.instantiateLandscape ();

		// Makes any model kept in Context kinematic, so physics stops moving it, and mutes its
		// audio while this menu is shown.
		if (ctx.model != null) {
			Rigidbody tmpRB = ctx.model.GetComponent<Rigidbody> ();
			if (tmpRB != null) {
				tmpRB.isKinematic=true;
			}
			if (ctx.model.gameObject.GetComponent<AudioSource>() != null) {
				ctx.model.gameObject.GetComponent<AudioSource>().mute=true;
			}
		}

		Debug.Log("MainMenu PurchaseMenu.modelTypeStart="+PurchaseMenu.modelTypeStart+" PurchaseMenu.landTypeStart="+PurchaseMenu.landTypeStart);
		GameItem gItem=ctx.getLandGameItem(ctx.curLandscape);

		myJob=new Job();
	}
	
	
	void Update () {
		ctx = Context.getContext ();
		if (ctx==null) return;
		
		if (Input.GetKeyDown(KeyCode.Escape)) {

			Debug.Log("esc to main");
			Application.LoadLevel(Context.LEVEL_MENU);
		}
	}

	/// <summary>
	/// On early culls it only looks up the TOD_Sky component and the DirectionalLight object, then
	/// returns. Once sky is found, each cull turns that light off and scales the sky to 95% of the
	/// camera's far clip plane, centered on the camera, so it stays inside the drawn range; with
	/// farClipPlane 1000 the scale is 950.
	/// </summary>
	protected void OnPreCull() { 
		if (ctx == null) return;
		if (sky == null) {
			if (ctx.skyDome) {
				sky=ctx.skyDome.GetComponent<TOD_Sky> ();
			}
			light = GameObject.Find ("DirectionalLight");
			return;
		}
		light.active = false; 
		float s = 0.95f*GetComponent<Camera>().farClipPlane;
		sky.transform.localScale = new Vector3(s,s,s);
		sky.transform.position = transform.position; 
	} 


	void OnGUI () 
	{
		ctx = Context.getContext ();
		
		// The design size here comes from Context's getDesignWidth and getDesignHeight rather than
		// fixed fields.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(Screen.width / Context.getDesignWidth(), Screen.height / Context.getDesignHeight(), 1));
		ctx.updateResolution ();
		ctx.setGUIStyle ();

		setTextStyle ();
		setLabelStyle1 ();
		
		string tmpStr=String.Empty;
		string tmpText=String.Empty;
		
		// Context can force the exit screen from elsewhere by having getExitFlag return 1.
		if (ctx.getExitFlag () == 1.0f) {
			menuState=Context.LEVEL_EXIT;
		}

		
		if (menuState == Context.LEVEL_MENU) {
			OnGUI_Main();
		}
		else if (menuState == Context.LEVEL_EXIT) {
			OnGUI_Exit();
		}
	}
	

	
	void OnGUI_Main() {
		GUI.Label (new Rect (getX (0.1f), getY (0.05f), getX (0.8f), getY (0.1f)), "Create your own models or import user created EvneRo models");
		GUI.Label (new Rect (getX (0.1f), getY (0.1f), getX (0.8f), getY (0.1f)), "We support EvneRo RC Flight Simulator model format");
		GUI.Label (new Rect (getX (0.1f), getY (0.15f), getX (0.8f), getY (0.1f)), "You will need EvneRo to create or test your models");
		if (GUI.Button (new Rect (getX (0.1f), getY (0.22f), getX (0.3f), getY (0.09f)), "EvneRo RC Simulator")) {
			Application.OpenURL("http://modelsite.example");
			return;
		}

		GUI.Label (new Rect (getX (0.1f), getY (0.6f), getX (0.8f), getY (0.1f)), "Import User Created Models. Experimental beta version.");
		if (GUI.Button (new Rect (getX (0.1f), getY (0.66f), getX (0.2f), getY (0.06f)), "How to do it")) {
			Application.OpenURL("http://modelsite.example/models1.html");
			return;
		}

		GUI.Label (new Rect (getX (0.1f), getY (0.75f), getX (0.8f), getY (0.1f)), "Enter URL to EvneRo model zip or list (.lst) file:");

		inText=GUI.TextField(new Rect(getX (0.1f), getY (0.82f), getX (0.8f), getY (0.05f)), inText, 500);

		// While the job runs only a progress label is drawn, so a second import cannot start until
		// the first ends.
		if (myJob.IsRunning) {
			GUI.Label (new Rect (getX (0.4f), getY (0.90f), getX (0.2f), getY (0.1f)), "Working ...");

		}
		else {
			if (GUI.Button(new Rect(getX (0.7f), getY (0.9f), getX (0.2f), getY (0.09f)), "Import")) {
				if (inText != null) {
					inText=inText.Trim();
					ctx.testPurchase=0;
					// A five-character entry matching a fixed sequence sets testPurchase to 1 and
					// enables purchasing; any five-character entry also resets ctx.test.
					if (inText.Length == 5) {
						ctx.test=0;
						if (inText[4]== '2' && inText[3]== '7' && inText[2]== '1' && inText[1]== '5' && inText[0]== 't') {
							ctx.testPurchase=1;
							ctx.purchaseEnabled=true;
						}
					}
					// An entry containing addtest1 sets addTest to 1 and copies the current use
					// time and purchase count. Space-separated numbers after the keyword override
					// them, so "addtest1 600 3" sets 600 and 3. A missing or non-numeric part
					// throws and is swallowed, so if only the time parses, the copied purchase
					// count stays.
					if (inText.IndexOf("addtest1") >= 0) {
						ctx.addTest=1;
						ctx.addTestTotalTime=ctx.getTotalUseTime();
						ctx.addTestTotalPurch=ctx.totalPurchased;
						inText=inText.Trim();
						string[] strar=inText.Split(new char[] {' '});
						try {
							ctx.addTestTotalTime=int.Parse(strar[1]);
							ctx.addTestTotalPurch=int.Parse(strar[2]);
						}
						catch (Exception ex) {

						}
						Debug.Log("1 testing adds enabled. totTime set to "+ctx.addTestTotalTime+" total purch set to "+ctx.addTestTotalPurch+" Restart the app to revert to expected runtime add behavior");
					}
					if (inText.IndexOf("addtest2") >= 0) {
						ctx.addTest=2;
						ctx.addTestTotalTime=ctx.getTotalUseTime();
						ctx.addTestTotalPurch=ctx.totalPurchased;
						inText=inText.Trim();
						string[] strar=inText.Split(new char[] {' '});
						try {
							ctx.addTestTotalTime=int.Parse(strar[1]);
							ctx.addTestTotalPurch=int.Parse(strar[2]);
						}
						catch (Exception ex) {
							
						}
						Debug.Log("2 testing adds enabled. totTime set to "+ctx.addTestTotalTime+" total purch set to "+ctx.addTestTotalPurch+" Restart the app to revert to expected runtime add behavior");
					}

					// The entry is passed to the job even when it matched one of the test keys
					// above.
					myJob.setURL(inText);
					myJob.Start();
					inText=String.Empty;
				}
			}

			if (GUI.Button(new Rect(getX (0.1f), getY (0.9f), getX (0.2f), getY (0.09f)), "Back")) {
				Application.LoadLevel(Context.LEVEL_MENU);
			}
			
		}

		// Polled on every GUI pass. A return code of 0 points the purchase menu at ctx.curModel
		// within ctx.modelItems, with type 0 and that model's mType, then loads the purchase
		// level.
		if (myJob.Finish () && myJob.retCode == 0.0f) {
			PurchaseMenu.gInd=ctx.curModel;
			PurchaseMenu.gItems=ctx.modelItems;
			PurchaseMenu.type=0;
			PurchaseMenu.modelTypeStart=ctx.getModelGameItem(ctx.curModel).mType;
			Application.LoadLevel(Context.LEVEL_PURCHASE);
		}
		

	}
	/// <summary>
	/// Edits the skin's shared TextField style in place, with no copy, so the font and alignment
	/// apply to every text field drawn with this skin.
	/// </summary>
	public void setTextStyle() {
		
		GUIStyle style=GUI.skin.GetStyle ("TextField");
		style.font=ctx.font1;
		style.alignment=TextAnchor.UpperLeft;
	}
	/// <summary>
	/// Makes the same in-place edit to the shared Label style and clears its content offset.
	/// </summary>
	public void setLabelStyle1() {
		
		GUIStyle style=GUI.skin.GetStyle ("TextField");
		
		style = GUI.skin.GetStyle ("Label");
		style.font=ctx.font1;
		style.alignment=TextAnchor.MiddleLeft;
		style.contentOffset=new Vector2(0.0f,0.0f);
	}
	/// <summary>
	/// This helper and the next three give yellow text to the option that equals the current ctx
	/// setting, and white text to the others.
	/// </summary>
	private GUIStyle getCtrlStyle(int i) {
		GUIStyle style=getStyle1 (1.0f);
		
		if (ctx.controlMode == i) {
			style=getStyle1 (0.0f);
		}
		return style;
	}
	private GUIStyle getCStyle(int i) {
		GUIStyle style=getStyle1 (1.0f);
		
		if (ctx.camMode == i) {
			style=getStyle1 (0.0f);
		}
		return style;
	}

	private GUIStyle getSkillStyle(int i) {
		GUIStyle style=getStyle1 (1.0f);
		
		if (ctx.curSkill == i) {
			style=getStyle1 (0.0f);
		}
		return style;
	}
	/// <summary>
	/// Returns a copy of the Button style. f = 1 gives white normal and hover text, f = 0 gives
	/// yellow text including the pressed state, and any other f keeps the skin's colors.
	/// </summary>
	private GUIStyle getStyle1(float f) {
		GUIStyle buttonStyle=GUI.skin.GetStyle ("Button");
		GUIStyle buttonStyle1 = new GUIStyle(buttonStyle);

		if (f == 1.0f) {
			buttonStyle1.normal.textColor=new Color(1.0f, 1.0f, 1.0f, 1.0f);
			buttonStyle1.hover.textColor=new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		if (f == 0.0f) {
			buttonStyle1.normal.textColor=new Color(1.0f, 1.0f, 0f, 1.0f);
			buttonStyle1.hover.textColor=new Color(1.0f, 1.0f, 0f, 1.0f);
			buttonStyle1.active.textColor=new Color(1.0f, 1.0f, 0f, 1.0f);
		}
		return buttonStyle1;
	}
	private GUIStyle getWStyle(int i) {
		GUIStyle style=getStyle1 (1.0f);
		
		if (ctx.curWind == i) {
			style=getStyle1 (0.0f);
		}
		return style;
	}

	
	/// <summary>
	/// Back loads the purchase level when ctx.modelType is APP_BOATS1 and otherwise returns to the
	/// import screen. Exit sets exitFlag.
	/// </summary>
	void OnGUI_Exit () {
		
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(Screen.width / Context.getDesignWidth(), Screen.height / Context.getDesignHeight(), 1));
		
		ctx=Context.getContext();
		
		
		string s=
			"Tap here for our products:\n"+"\n"+
				"Absolute RC Line of RC Simulators\n"+"\n"+
				"Wind or rain outside, start flying now!";
		
		if (GUI.Button (new Rect (getX (0.2f), getY (0.2f), getX (0.6f), getY (0.4f)), s)) {
			Application.OpenURL ("http://products.example");
		}
		
		if (GUI.Button (new Rect (getX (0.2f), getY (0.7f), getX (0.2f), getY (0.1f)), "Back")) {
			if (ctx.modelType == Context.APP_BOATS1) {
				Application.LoadLevel(Context.LEVEL_PURCHASE);
			}
			else {
				menuState = Context.LEVEL_MENU;
			}
		}
		
		if (GUI.Button (new Rect (getX (0.6f), getY (0.7f), getX (0.2f), getY (0.1f)), "Exit")) {
			exitFlag = true;
		}
	}
	
	private GUIStyle getLabelStyle() {
		GUIStyle style = GUI.skin.GetStyle("Label");
		return new GUIStyle(style) {
			normal = {textColor = new Color(1.0f,1.0f,1.0f,1.0f)},
			hover = {textColor = new Color(1.0f,1.0f,1.0f,1.0f)}
		};
	}
	
	/// <summary>
	/// Yellow version of getLabelStyle, also a copy, so the shared skin keeps its colors.
	/// </summary>
	private GUIStyle getLabelStyle1() {
		GUIStyle style = GUI.skin.GetStyle("Label");
		return new GUIStyle(style) {
			normal = {textColor = new Color(1.0f,1.0f,0.0f,1.0f)},
			hover = {textColor = new Color(1.0f,1.0f,0.0f,1.0f)}
		};
	}
	
	/// <summary>
	/// Clamps to 0..1 as the other helper does, but scales by Context's design width, so getX(0.8)
	/// is 80% of that width.
	/// </summary>
	private float getX(float f) {
		if (f < 0) f=0;
		if (f > 1.0f) f=1.0f;
		return Context.getDesignWidth()*f;
	}
	private float getY(float f) {
		if (f < 0) f=0;
		if (f > 1.0f) f=1.0f;
		return Context.getDesignHeight()*f;
	}
	
}

/// <summary>
/// Holds a pair of 2D corners, min and max, both zero until assigned.
/// </summary>
public class Boundary 
{
	public Vector2 min = Vector2.zero;
	public Vector2 max = Vector2.zero;
}
