/*
 * Runs a wizard that learns which gamepad axis drives each of four flight channels. OnGUI draws
 * the current stage. Stage 1 starts a Meter1 run and turns on directDrive, so getAxis returns the
 * prompted channel at full value through Controller.chExt1. Stages 2 to 5 each wait until
 * met1.check returns 0 or more and then call setChan. Stage 6 switches play to the calibrated
 * gamepad and offers saving to PlayerPrefs, and Cancel or Escape return to the main menu.
 */
using UnityEngine;

public class ControllerMenu: MonoBehaviour
{
	private Context ctx;
	private Quaternion rot;
	private Vector3 pos;
	private bool stickMoved = false;
	private Meter1 met1;

	private float flag = 1;

	/// <summary>
	/// These are the seconds and the sampling interval handed to met1.init when a run starts.
	/// </summary>
	private float stickWaitTime = 10;
	private float stickSampleTime = 0.1f;
	private float timer1 = 0;
	private float timer2 = 0;
	/// <summary>
	/// This is the current wizard step, 1 to 6, which OnGUI dispatches on.
	/// </summary>
	private int stage = 1;

	//------------------------------
	void Start()	// called first
	{
		ctx = Context.getContext();
		if(ctx==null) return;

		ctx.instantiateLandscape();
		RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);

		met1 = new Meter1();

		// The wizard starts from controllerType 0, and stage 6 changes it to 1.
		ctx.controllerType = 0;
	}


	//=============================
	void setTimer1(float f)
	{
		timer1 = f;
	}

	float getTimer1()
	{
		return(timer1);
	}

	void updateTimer1()
	{
		timer1 -= Time.deltaTime;
	}

	//---------
	void setTimer2(float f)
	{
		timer2 = f;
	}

	float getTimer2()
	{
		return(timer2);
	}

	void updateTimer2()
	{
		timer2 -= Time.deltaTime;
	}

	//------------------------------
	void Update()	// called second
	{
		updateTimer1();
		updateTimer2();
		// met1 is advanced every frame, before the Context checks below.
		if(met1!=null) met1.update(Time.deltaTime);

		ctx = Context.getContext();
		if(ctx==null) return;
		if(ctx.ctl==null) return;

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Leaving sets controllerType to 2 if winFlag is positive, otherwise to 0.
			if(ctx.winFlag>0)
				ctx.controllerType=2;
			else
				ctx.controllerType=0;
			Application.LoadLevel(Context.LEVEL_MENU);
		}
	}

	//------------------------------
	void OnGUI()	// 2d display
	{
		if(ctx==null) return;

		// Scales GUI drawing from the design resolution to the screen, so getX and getY positions
		// are in design units.
		GUI.matrix =
			Matrix4x4.TRS(
				new Vector3(0, 0, 0),
				Quaternion.identity,
				new Vector3(Screen.width/Context.getDesignWidth(), Screen.height/Context.getDesignHeight(), 1));
		ctx.setGUIStyle();
		ctx.updateResolution();

		// The stage tests run in sequence, so a stage that advances has the next stage drawn in
		// the same pass.
		if(stage==1) stage1();
		if(stage==2) stage2();
		if(stage==3) stage3();
		if(stage==4) stage4();
		if(stage==5) stage5();
		if(stage==6) stage6();

		//======
		if(GUI.Button(new Rect( getX(0.01f), getY(0.01f), getX(0.1f) ,getY(0.1f) ),"Cancel"))
		{
			if(ctx.winFlag>0)
				ctx.controllerType=2;
			else
				ctx.controllerType=0;
			// Cancel also drops the gamepad mapping, so getAxis stops reading it.
			ctx.cd.ctlConnected = 0;
			GUI.skin.GetStyle("Label").normal.textColor = new Color(1,1,1,1);
			ctx.mainMenuSubmenu=Context.LEVEL_CTLSELECT;
			Application.LoadLevel(Context.LEVEL_MENU);
		}
		// GUI styles are shared across scenes, so the label colour is reset before Escape leaves
		// (in OnGUI, since GUI.skin may only be used there).
		if(Input.GetKeyDown(KeyCode.Escape)) GUI.skin.GetStyle("Label").normal.textColor = new Color(1,1,1,1);
	}

	//------------------------------
	void stage1()
	{
		// The sticks stay hidden until Start is pressed.
		ctx.showControlSticks = 0;

		GUIStyle	textStyle = GUI.skin.GetStyle("Label");
		textStyle.normal.textColor = new Color(1,1,1,1);
		GUI.Label(new Rect( getX(0.1f), getY(0.5f), getX(0.8f) ,getY(0.2f) ), "We need to examine and assign the controller controls.");
		textStyle.normal.textColor = new Color(1,1,0,1);
		GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ), "Center all sticks, \nthen start the setup:", textStyle );
		if(GUI.Button(new Rect(getX(0.4f),getY(0.8f), getX(0.2f),getY(0.1f)),"Start"))
		{
			met1.init(stickWaitTime, stickSampleTime);
			// Clears channels 1 to 4 and turns on directDrive, so getAxis returns these values for
			// them.
			Controller.chExt1[1]=0;
			Controller.chExt1[2]=0;
			Controller.chExt1[3]=0;
			Controller.chExt1[4]=0;
			ctx.ctl.directDrive = 1;
			ctx.showControlSticks = 1;
			stage = 2;
		}
	}

	//------------------------------
	void stage2()
	{
		int n = met1.check();
		// A result of -2 means no movement was seen. Retry here returns to stage 1, which restarts
		// met1 through init, whereas later stages only call reset.
		if(n==-2)
		{
			GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ), "1. No stick movement detected");
			if(GUI.Button(new Rect(getX(0.4f),getY(0.8f), getX(0.2f),getY(0.1f)),"Retry"))
			{
				stage = 1;
			}
			return;
		}

		GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ),"1. Hold LEFT stick full FORWARD");
		Controller.chExt1[1]=0;
		Controller.chExt1[2]=0;
		// Only channel 3 is driven to 1 while this prompt shows, and the values are rewritten on
		// each pass.
		Controller.chExt1[3]=1;
		Controller.chExt1[4]=0;

		if(n>=0)
		{
			Debug.Log("found: "+n);
			// The slot passed to setChan is the driven channel minus one: 2 here for channel 3,
			// then 3, 1 and 0 in the next stages. This matches Controller reading gamepad slot i
			// into channel i+1.
			met1.setChan(ctx, 2);
			met1.reset();
			stage = 3;
		}
	}

	//------------------------------
	void stage3()
	{
		int n = met1.check();
		if(n==-2)
		{
			GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ), "2. No stick movement detected");
			if(GUI.Button(new Rect(getX(0.4f),getY(0.8f), getX(0.2f),getY(0.1f)),"Retry"))
			{
				met1.reset();
				stage = 3;
			}
			return;
		}

		GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ),"2. Hold LEFT stick full RIGHT");
		Controller.chExt1[1]=0;
		Controller.chExt1[2]=0;
		Controller.chExt1[3]=0;
		Controller.chExt1[4]=1;

		if(n>=0)
		{
			Debug.Log("found: "+n);
			met1.setChan(ctx, 3);
			met1.reset();
			stage = 4;
		}
	}

	//------------------------------
	void stage4()
	{
		int n = met1.check();
		if(n==-2)
		{
			GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ), "3. No stick movement detected");
			if(GUI.Button(new Rect(getX(0.4f),getY(0.8f), getX(0.2f),getY(0.1f)),"Retry"))
			{
				met1.reset();
				stage = 4;
			}
			return;
		}

		GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ),"3. Hold RIGHT stick full FORWARD");
		Controller.chExt1[1]=0;
		Controller.chExt1[2]=1;
		Controller.chExt1[3]=0;
		Controller.chExt1[4]=0;

		if(n>=0)
		{
			Debug.Log("found: "+n);
			met1.setChan(ctx, 1);
			met1.reset();
			stage = 5;
		}
	}

	//------------------------------
	void stage5()
	{
		int n = met1.check();
		if(n==-2)
		{
			GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ), "4. No stick movement detected");
			if(GUI.Button(new Rect(getX(0.4f),getY(0.8f), getX(0.2f),getY(0.1f)),"Retry"))
			{
				met1.reset();
				stage = 5;
			}
			return;
		}

		GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ),"4. Hold RIGHT stick full RIGHT");
		Controller.chExt1[1]=1;
		Controller.chExt1[2]=0;
		Controller.chExt1[3]=0;
		Controller.chExt1[4]=0;

		if(n>=0)
		{
			Debug.Log("found: "+n);
			met1.setChan(ctx, 0);
			met1.reset();
			stage = 6;
		}
	}

	//------------------------------
	void stage6()
	{
		// This runs on every pass. It turns directDrive off and sets ctlConnected to 1 and
		// controllerType to 1, so getAxis returns the newly mapped gamepad while the user checks
		// it.
		met1.stop();
		ctx.cd.ctlConnected = 1;
		ctx.ctl.directDrive = 0;
		ctx.controllerType = 1;

		GUI.skin.GetStyle("Label").normal.textColor = new Color(1,1,1,1);
		GUI.Label(new Rect( getX(0.3f), getY(0.6f), getX(0.4f) ,getY(0.2f) ), "Control Sticks Assigned\nCheck the movement then Save");

		if(GUI.Button(new Rect(getX(0.3f),getY(0.8f), getX(0.15f),getY(0.1f)),"Start Again"))
		{
			stage = 1;
		}

		if(GUI.Button(new Rect(getX(0.55f),getY(0.8f), getX(0.15f),getY(0.1f)),"Save"))
		{
			// The five numbers per channel from ControlerData.toString are stored under its key,
			// and fromString reads this format back.
			ctx.controllerDataExist = 1;
			Debug.Log("saved="+ctx.cd.toString());
			PlayerPrefs.SetString(ctx.cd.getKey(), ctx.cd.toString());
			PlayerPrefs.Save();
			ctx.mainMenuSubmenu=Context.LEVEL_CTLSETUP;
			Application.LoadLevel(Context.LEVEL_MENU);
		}
	}

	//------------------------------
	void OnGUI_Default()	// 2d display
	{
		string s1 = "Menu";
		string s2 = "Model";

		if(GUI.Button(new Rect(getX(0.9f),getY(0.01f), getX(0.1f),getY(0.05f)),"Reset"))
		{
			Application.LoadLevel(Context.LEVEL_PLAY);
		}
	}

	//------------------------------
	float getX(float f)
	{
		// Fractions are clamped to 0..1 and scaled by the design size; with a design width of
		// 1000, getX(0.4f) gives 400.
		if(f<0)f=0;
		if(f>1)f=1;
		return(Context.getDesignWidth()*f);
	}

	float getY(float f)
	{
		if(f<0)f=0;
		if(f>1)f=1;
		return(Context.getDesignHeight()*f);
	}
}
