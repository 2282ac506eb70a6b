/*
 * Turns on-screen sticks, a MOGA pad, a calibrated gamepad or values pushed from other code into
 * flight channels 1 to 10, which are read one at a time through getAxis. Start registers the
 * component in the shared Context and sets up the two stick widgets for the control mode. Update
 * switches to a centred throttle start if a MOGA pad connects within the first 60 frames. Each
 * getAxis call refreshes the static source arrays and remaps the requested channel by control
 * mode. It then picks a source by controllerType and applies clamping, dead band, throttle lock
 * and expo.
 */
using UnityEngine;
using System;

public class Controller: MonoBehaviour
{
	private Context ctx;

	private Joystick jsL;
	private Joystick jsR;

	private bool thrCenter = false;
	public float mogaConnected = 0;
	public float directDrive = 0;	// 1=direct to external array

	private int frameCount = 0;
	public float expo = -0.25f;

	/// <summary>
	/// This is written to the throttle stick's startY, and Update sets it to 0 when a MOGA pad
	/// appears.
	/// </summary>
	private float thrStartVal = -1;		//use 0 for new JS: if >0 meanse joystick starts from middle position
	private float ctrlModeSaved = -999;
	private float lockThrVal = -1;
	private float lockThrFlag = 0;

	//===== Channels: 1: aileron, 2: elevator, 3: throttle, 4: rudder
	private static int chNum = 10;
	/// <summary>
	/// The arrays have chNum+1 slots so channels 1 to 10 index directly, and getAxis never reads
	/// slot 0. ch holds values from setAxis and addAxis and is summed with ch1 when controllerType
	/// is 0.
	/// </summary>
	public static float[] ch = new float[chNum+1];	// current value of channel
	public static float[] ch1 = new float[chNum+1];	// value set from array controller
	public static float[] ch2 = new float[chNum+1];	// value set from Joystick controller
	/// <summary>
	/// ControllerMenu fills this, and getAxis returns it for channels 1 to 4 while directDrive is
	/// 1.
	/// </summary>
	public static float[] chExt1 = new float[chNum+1];

	//===== Startup
	void Start()	// called first
	{
		ctx = Context.getContext();
		if(ctx == null) return;

		thrStartVal = -1;
		mogaConnected = 0;
		try
		{
			MogaInput.RegisterInputAxis("Rudder", (int)AndroidMogaAxis.X );		// (MotionEvent.AXIS_X)
			MogaInput.RegisterInputAxis("Throttle", (int)AndroidMogaAxis.Y );	// (MotionEvent.AXIS_Y)
			MogaInput.RegisterInputAxis("Aileron", (int)AndroidMogaAxis.Z );	// (MotionEvent.AXIS_Z)
			MogaInput.RegisterInputAxis("Elevator", (int)AndroidMogaAxis.RZ );	// (MotionEvent.AXIS_RZ)
		}
		catch (Exception) {}

		ctx.ctl = this;
		ch = new float[chNum+1];
		// Every channel starts at -1 until setAxis or addAxis writes it.
		for(int i=0; i<chNum+1; i++) ch[i] = -1;

		GameObject jswidget;
		jswidget = GameObject.Find("LStick");
		jsL = jswidget.GetComponent<Joystick>();
		jswidget = GameObject.Find("RStick");
		jsR= jswidget.GetComponent<Joystick>();
		jsL.lockX = false;
		jsL.lockY = false;
		jsR.lockX = false;
		jsR.lockY = false;
		// The parameters are set before both InitJoystick calls, and Update repeats the same order
		// when it detects a MOGA pad.
		setJoystickParams();
		jsR.InitJoystick();
		jsL.InitJoystick();
	}

	//------------------------------
	void setJoystickParams()
	{
		// The throttle stick is the right one in modes 1 and 3 and the left one in modes 2 and 4.
		// It recentres vertically only if thrCenter is set and starts at thrStartVal, while the
		// other stick recentres on both axes.
		if(ctx.controlMode==1)
		if(jsL)
		if(jsR)
		{
			jsL.centerX = true;
			jsL.centerY = true;
			jsR.centerX = true;
			jsR.centerY = thrCenter;
			jsL.startY = 0;
			jsR.startY = thrStartVal;
		}

		if(ctx.controlMode==2)
		if(jsL)
		if(jsR)
		{
			jsL.centerX = true;
			jsL.centerY = thrCenter;
			jsR.centerX = true;
			jsR.centerY = true;
			jsL.startY = thrStartVal;
			jsR.startY = 0;
		}

		if(ctx.controlMode==3)
		if(jsL)
		if(jsR)
		{
			jsL.centerX = true;
			jsL.centerY = true;
			jsR.centerX = true;
			jsR.centerY = thrCenter;
			jsL.startY = 0;
			jsR.startY = thrStartVal;
		}

		if(ctx.controlMode==4)
		if(jsL)
		if(jsR)
		{
			jsL.centerX = true;
			jsL.centerY = thrCenter;
			jsR.centerX = true;
			jsR.centerY = true;
			jsL.startY = thrStartVal;
			jsR.startY = 0;
		}

		// Outside demo mode, boats and cars in mode 5 or 6 also lock one axis on each stick.
		if(ctx.demoMode==0)
		if(ctx.mType==Context.M_BOAT || ctx.mType==Context.M_CAR)
		{
			//---------
			if(ctx.controlModeBoat==5)
			if(jsL)
			if(jsR)
			{
				jsL.centerX = true;
				jsL.centerY = true;
				jsL.lockY = true;
				jsR.centerX = true;
				jsR.lockX = true;
				jsR.centerY = thrCenter;
				jsL.startY = 0;
				jsR.startY = thrStartVal;
			}

			//---------
			if(ctx.controlModeBoat==6)
			if(jsL)
			if(jsR)
			{
				jsL.centerX = true;
				jsL.lockX = true;
				jsL.centerY = thrCenter;
				jsR.centerX = true;
				jsR.centerY = true;
				jsR.lockY = true;
				jsL.startY = thrStartVal;
				jsR.startY = 0;
			}
		}
	}

	//------------------------------
	void Update()	// called second
	{
		frameCount++;
		// This check runs only during the first 60 frames and only once, because it sets
		// mogaConnected to 2, the value getAxis checks before reading the MOGA axes.
		if(mogaConnected==0 && frameCount<60 && MogaInput.GetControllerState()== AndroidMogaConnectionState.STATE_CONNECTED)
		{
			thrStartVal = 0;
			setJoystickParams();
			jsR.InitJoystick();
			jsL.InitJoystick();
			mogaConnected = 2;
			if(Context.debugFlag)Debug.Log("Controller: Start: MOGA Controller detected");
		}
	}

	//------------------------------
	public float getAxisOld(int ind)
	{
		// getAxis has already applied expo, except to the throttle (index 3).
		return(getAxis(ind));
	}

	public float getAxis(int ind)
	{
		if(ind<1) return(0);
		if(ind>chNum) return(0);

		//==============================================
		if(ctx.cd.ctlConnected==1)
		{
			try {
				for(int i=0; i<ctx.cd.ctlChanInd.Length; i++)
				{
					// Example: raw 0.6, centre 0.1, positive gain 2 and direction -1 give
					// (0.5*2)*-1 = -1. Gamepad slot i always feeds channel i+1.
					float v = Input.GetAxis(ctx.cd.ctlChanName[i]) - ctx.cd.ctlChanCenter[i];
					if(v>0) v*=ctx.cd.ctlChanPosCoef[i]; else v*=ctx.cd.ctlChanNegCoef[i];
					v*=ctx.cd.ctlChanDir[i];
					ch1[i+1] = v;
				}
			}
			catch (Exception) {}
		}
		ch1[6] = -1;
		ch1[7] = -1;

		//==============================================
		try {
			if(mogaConnected==2)
			{
				// A connected MOGA pad overwrites channels 1 to 4 just read from the calibrated
				// gamepad, with elevator and throttle negated.
				ch1[1] = MogaInput.GetAxis("Aileron");	// Logitech & 8BitDo not inverted
				ch1[2] = -MogaInput.GetAxis("Elevator");
				ch1[3] = -MogaInput.GetAxis("Throttle");
				ch1[4] = MogaInput.GetAxis("Rudder");
			}
		}
		catch (Exception) {}

		//========== Joysticks
		ch2[1] = Input.GetAxis("Aileron1");
		// Modes 2 and 4 read Elevator1 and Throttle1NG, and modes 1 and 3 read Elevator1NG and
		// Throttle1. Any other mode leaves the previous values in place.
		if(ctx.controlMode==2 || ctx.controlMode==4)
		{
			ch2[2] = Input.GetAxis("Elevator1");
		}
		else if(ctx.controlMode==1 || ctx.controlMode==3)
		{
			ch2[2] = Input.GetAxis("Elevator1NG");
		}

		if(ctx.controlMode==2 || ctx.controlMode==4)
		{
			ch2[3] = Input.GetAxis("Throttle1NG");
		}
		else if(ctx.controlMode==1 || ctx.controlMode==3)
		{
			ch2[3] = Input.GetAxis("Throttle1");
		}

		ch2[4] = Input.GetAxis("Rudder1");
		ch2[6] = -1;
		ch2[7] = -1;

		//======= hack for RC boat
		if(ctx.demoMode==0)
		if(ctx.mType==Context.M_BOAT || ctx.mType==Context.M_CAR)
		{
			// Mode 5 drops gamepad channels 1 and 3, and mode 6 drops channels 2 and 4.
			if(ctx.controlModeBoat==5)
			{
				ch1[1] = 0;
				ch1[3] = 0;
			}
			if(ctx.controlModeBoat==6)
			{
				ch1[2] = 0;
				ch1[4] = 0;
			}
		}

		//===============
		float f = 0;
		int indd = 0;

		// The requested channel is remapped by control mode before the sources are read; for
		// example, mode 3 turns a request for 1 into slot 4. Each branch also reapplies the stick
		// settings from setJoystickParams.
		indd = ind;
		if(ctx.controlMode==1)
		{
			if(ind==1) indd = 1;
			if(ind==2) indd = 3;
			if(ind==3) indd = 2;
			if(ind==4) indd = 4;
			if(jsL)
			if(jsR)
			{
				jsL.centerX = true;
				jsL.centerY = true;
				jsR.centerX = true;
				jsR.centerY = thrCenter;
				jsL.startY = 0;
				jsR.startY = thrStartVal;
			}
		}

		if(ctx.controlMode==2)
		{
			if(ind==1) indd = 1;
			if(ind==2) indd = 2;
			if(ind==3) indd = 3;
			if(ind==4) indd = 4;
			if(jsL)
			if(jsR)
			{
				jsL.centerX = true;
				jsL.centerY = thrCenter;
				jsR.centerX = true;
				jsR.centerY = true;
				jsL.startY = thrStartVal;
				jsR.startY = 0;
			}
		}

		if(ctx.controlMode==3)
		{
			if(ind==1) indd = 4;
			if(ind==2) indd = 3;
			if(ind==3) indd = 2;
			if(ind==4) indd = 1;
			if(jsL)
			if(jsR)
			{
				jsL.centerX = true;
				jsL.centerY = true;
				jsR.centerX = true;
				jsR.centerY = thrCenter;
				jsL.startY = 0;
				jsR.startY = thrStartVal;
			}
		}

		if(ctx.controlMode==4)
		{
			if(ind==1) indd = 4;
			if(ind==2) indd = 2;
			if(ind==3) indd = 3;
			if(ind==4) indd = 1;
			if(jsL)
			if(jsR)
			{
				jsL.centerX = true;
				jsL.centerY = thrCenter;
				jsR.centerX = true;
				jsR.centerY = true;
				jsL.startY = thrStartVal;
				jsR.startY = 0;
			}
		}
		//--------
		if(ctx.demoMode==0)
		if(ctx.mType==Context.M_BOAT || ctx.mType==Context.M_CAR)
		{
			//---------
			if(ctx.controlModeBoat==5)
			{
				if(ind==1) indd = 1;
				if(ind==2) indd = 3;
				if(ind==3) indd = 2;
				if(ind==4) indd = 4;
				if(jsL)
				if(jsR)
				{
					jsL.centerX = true;
					jsL.centerY = true;
					jsR.centerX = true;
					jsR.centerY = thrCenter;
					jsL.startY = 0;
					jsR.startY = thrStartVal;
				}
			}
		}
		if(ctx.demoMode==0)
		if(ctx.mType==Context.M_BOAT || ctx.mType==Context.M_CAR)
		{
			//---------
			if(ctx.controlModeBoat==6)
			{
				if(ind==1) indd = 4;
				if(ind==2) indd = 2;
				if(ind==3) indd = 3;
				if(ind==4) indd = 1;
				if(jsL)
				if(jsR)
				{
					jsL.centerX = true;
					jsL.centerY = thrCenter;
					jsR.centerX = true;
					jsR.centerY = true;
					jsL.startY = thrStartVal;
					jsR.startY = 0;
				}
			}
		}

		// Type 0 sums pushed and gamepad values, 1 uses the gamepad alone and 2 the on-screen
		// sticks. Any other type leaves f at 0 unless directDrive applies.
		if(ctx.controllerType==0) f = ch[indd] + ch1[indd];
		if(ctx.controllerType==1) f = ch1[indd];
		if(ctx.controllerType==2) f = ch2[indd];
		if(directDrive==1)
		{
			if(indd>=1)
			if(indd<=4)
				f = chExt1[indd];
		}
		if(f>1) f=1;
		if(f<-1) f=-1;

		// With deadBand 0.05, an input of 0.03 or -0.03 becomes 0.
		if(ctx.deadBand>0)
		if(f < ctx.deadBand)
		if(f > -ctx.deadBand)
			f = 0;

		// The lock tests the requested channel, not the remapped slot, and returns the stored
		// value without clamping.
		if(lockThrFlag==1 && ind==3) return(lockThrVal);

		if(ind==3) return(f);
		// With the default expo of -0.25, an input of 0.5 becomes 0.5^(1/0.75), about 0.40.
		f = calcExpo(expo, f);
		return(f);
	}

	//------------------------------
	public void LockThrottle(float thrVal, float thrFlag)
	{
		// A flag of 1 makes getAxis return thrVal for channel 3, and any other flag releases it.
		lockThrVal = thrVal;
		lockThrFlag = thrFlag;
	}

	//------------------------------
	public bool isLocked()
	{
		if(lockThrFlag==1)return(true);
		return(false);
	}

	//------------------------------
	public static float calcExpo(float expo, float value)
	{
		// The sign is removed and restored at the end. Positive expo gives value^(1-expo), which
		// raises small inputs, while zero or negative expo gives value^(1/(1+expo)). Clamping to
		// ±0.95 keeps the exponent finite, and an input of 0 still gives 0.
		float sign = 1;
		if(value < 0)
		{
			sign = -1;
			value = -value;
		}

		float v = 0;
		if(expo > 0)
		{
			if(expo >= 0.95f) expo = 0.95f;
			v = (float)Math.Exp((1-expo)*Math.Log(value));
			if(Single.IsNaN(v)) v=value;
			return(v*sign);
		}

		if(expo < -0.95f) expo = -0.95f;
		v = (float)Math.Exp(Math.Log(value)/(1+expo));
		if(Single.IsNaN(v)) v=value;
		return(v*sign);
	}

	//------------------------------
	public void setAxis(int i, float f)
	{
		if(f>1) f = 1;
		if(f<-1) f = -1;
		if(i<1) return;
		if(i>chNum) return;
		ch[i] = f;
	}

	//------------------------------
	public void addAxis(int i, float f)
	{
		if(f>1) f = 1;
		if(f<-1) f = -1;
		if(i<1) return;
		if(i>chNum) return;
		// Only the increment is clamped, so the sum can pass ±1; for example, 0.8 plus 0.5 stores
		// 1.3, and getAxis clamps the combined result.
		ch[i] = ch[i] + f;
	}
}
