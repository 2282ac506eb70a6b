using UnityEngine;
using System;

/// <summary>
/// Reads up to six control inputs on each physics step. The aileron, elevator, throttle and rudder
/// inputs pass through optional height, turn, drift and level assists and then three gyro axes.
/// getControlData returns either one of four motor mixes or a blend of two inputs, chosen by
/// controlMode.
/// </summary>
public class SimMixer : SimPart {
	private string controlledPartName_ = string.Empty;
	private string controlledPartType_ = string.Empty;

	/// <summary>
	/// Set only by findControlledPart, which keeps the last part whose name and type both match
	/// controlledPartName_ and controlledPartType_.
	/// </summary>
	private PhysicsPart controlledPart_;
	
	private float inputChanel = 1f;
	private float input1Chanel = 1f;
	private string input1Name = "none";
	private string input1Type = "none";
	private float input2Chanel = 1f;
	private string input2Name = "none";
	private string input2Type = "none";
	/// <summary>
	/// Weights for controlData1 and controlData2 in the default linear mix. Modes 3, 5 and 6 reuse
	/// them with other meanings, worked out in getControlData.
	/// </summary>
	private float linkRatio1 = 1f;
	private float linkRatio2 = 1f;
	private float controlData1 = 0f;
	private float controlData2 = 0f;
	/// <summary>
	/// Used only by mode 1, where it scales the -1..1 position of the speed inside the mph window.
	/// </summary>
	private float mode1LinkRatio = 1f;

	/// <summary>
	/// Stored as a float but compared against whole numbers. The values 1, 3, 4, 5 and 6 pick a
	/// special mix in getControlData; any other value leaves the plain linear blend.
	/// </summary>
	private float controlMode = 0f;

	private SimPart controllingPart1;
	private SimPart controllingPart2;


	private float inputAChanel = 1f;
	private float inputEChanel = 1f;
	private float inputTChanel = 1f;
	private float inputRChanel = 1f;

	private string inputAName = "none";
	private string inputAType = "none";
	private string inputEName = "none";
	private string inputEType = "none";
	private string inputTName = "none";
	private string inputTType = "none";
	private string inputRName = "none";
	private string inputRType = "none";
	
	/// <summary>
	/// Latest raw readings, fetched in FixedUpdate. They stay 0 until a matching controlling part
	/// has been linked.
	/// </summary>
	private float controlDataA;
	private float controlDataE;
	private float controlDataT;
	private float controlDataR;

	private ControlDataInterface controllingPartA;
	private ControlDataInterface controllingPartE;
	private ControlDataInterface controllingPartT;
	private ControlDataInterface controllingPartR;


	// params out of surfaceConfig file
	private float AenableControlMix = 0f;
	/// <summary>
	/// The A, E and R groups each feed one updateGyroAxis call in FixedUpdate, where the
	/// rotations-per-second values are multiplied by pi2 and the degree ranges by pi2 / 360.
	/// </summary>
	private float AenableHeadingHoldMix = 0.2f;
	private float AgyroControlGain = 0.6f;
	private float AgyroHeadingHoldGain = 0f;
	private float AgyroRateGain = 0.9f;
	private float AheadingHoldMaxRotationsPerSec = 2f;
	private float AheadingHoldRangeDegree = 30f;
	private float AresolutionMaxRotationsPerSec = 5f;
	private float AresolutionMinRotationsPerSec = 0.0000001f;
	private float AreverseDirection = 0f;
	private float AsoftwareVersion = 2f;

	private float EenableControlMix = 0f;
	private float EenableHeadingHoldMix = 0.2f;
	private float EgyroControlGain = 0.6f;
	private float EgyroHeadingHoldGain = 0f;
	private float EgyroRateGain = 0.9f;
	private float EheadingHoldMaxRotationsPerSec = 2f;
	private float EheadingHoldRangeDegree = 30f;
	private float EresolutionMaxRotationsPerSec = 5f;
	private float EresolutionMinRotationsPerSec = 0.0000001f;
	private float EreverseDirection = 0f;
	private float EsoftwareVersion = 2f;

	private float RenableControlMix = 0f;
	private float RenableHeadingHoldMix = 0.2f;
	private float RgyroControlGain = 0.6f;
	private float RgyroHeadingHoldGain = 0f;
	private float RgyroRateGain = 0.9f;
	private float RheadingHoldMaxRotationsPerSec = 2f;
	private float RheadingHoldRangeDegree = 30f;
	private float RresolutionMaxRotationsPerSec = 5f;
	private float RresolutionMinRotationsPerSec = 0.0000001f;
	private float RreverseDirection = 0f;
	private float RsoftwareVersion = 2f;

	/// <summary>
	/// FixedUpdate compares the height, turn and cyclic switches with exactly 1, and tests the
	/// drift and level coefficients for being above 0.
	/// </summary>
	private float autoHeightControl = 0f;
	private float autoTurnControl = 0f;
	private float autoDriftCoef = 0f;
	private float autoDriftCtlZoneCoef = 0.1f;
	private float autoCyclicControl = 0f;
	private float autoLevelCoef = 0f;	

	/// <summary>
	/// Gains are fixed in setPIDGain rather than read from the configuration.
	/// </summary>
	private PIDController vSpeedPID = new PIDController();
	private PIDController vLevelPID = new PIDController();
	private PIDController xPID = new PIDController();
	private PIDController yPID = new PIDController();
	private PIDController zPID = new PIDController();
	private PIDController xDriftPID = new PIDController();
	private PIDController zDriftPID = new PIDController();


	// SimpliFlight params
	private float mode1LowSpeedMPH = 0.5f;
	private float mode1HighSpeedMPH = 0.5f;





	// aircraft orientation
	private Vector3 vAng = new Vector3();

	// selected height
	private float selHeight = 1f;
	/// <summary>
	/// holdHeight is the world y captured when the throttle returns to its dead band. spdOld
	/// remembers the last non-zero target speed, so the capture happens only on the first centred
	/// frame.
	/// </summary>
	private float holdHeight = 0f;
	private float spdOld = 0f;

	/// <summary>
	/// Throttle-to-vertical-speed table for getCurveValue. Stick -1..-0.2 ramps -6..0, -0.2..0.2 is
	/// a dead band giving 0, and 0.2..1 ramps 0..6.
	/// </summary>
	private float[] msVal = new float[] {-6, 0, 0, 6};
	private float[] msPts = new float[] {-1f, -.2f, .2f,  1f};

	private float cval;

	/// <summary>
	/// Motor outputs of mode 4, held in fields only between computing and returning them.
	/// </summary>
	private float flVal;
	private float frVal;
	private float blVal;
	private float brVal;

	/// <summary>
	/// Final per-axis commands from FixedUpdate that mode 4 of getControlData mixes, so a reader
	/// gets the values of the most recent physics step.
	/// </summary>
	private float eCtl;
	private float aCtl;
	private float tCtl;
	private float rCtl;

	/// <summary>
	/// Working copies of the four inputs, adjusted by each assist stage in turn before the gyros
	/// see them.
	/// </summary>
	private float eTmp1;
	private float aTmp1;
	private float tTmp1;
	private float rTmp1;

	/// <summary>
	/// Turns rotations per second into radians per second, and together with / 360 turns degrees
	/// into radians.
	/// </summary>
	private float pi2 = 2 * Mathf.PI;
	

	private AxisGyro gyroX = new AxisGyro("X-Axis");
	private AxisGyro gyroY = new AxisGyro("Y-Axis");
	private AxisGyro gyroZ = new AxisGyro("Z-Axis");

	public SimMixer(string t, string n) : base(t, n) {}

	public string controlledPartName {
		get{ return controlledPartName_; }
		set{ controlledPartName_ = value; }
	}

	public string controlledPartType {
		get{ return controlledPartType_; }
		set{ controlledPartType_ = value; }
	}

	public PhysicsPart controlledPart {
		get{ return controlledPart_; }
		set{ controlledPart_ = value; }
	}
	
	public override void Awake () {
		
	}

	// Use this for initialization
	public override void Start () {
		base.Start();

		if(debug == 1) {
			Debug.Log("start mixer name=" + name);
		}
		// Each read passes the field's current value together with its key and stores the result
		// back into the field.
		input1Chanel = pr.getParamNum( input1Chanel, "input1Chanel" );
		input1Name = pr.getParamVal( input1Name, "input1Name" );
		input1Type = pr.getParamVal( input1Type, "input1Type" );
		input2Chanel = pr.getParamNum( input2Chanel, "input2Chanel" );
		input2Name = pr.getParamVal( input2Name, "input2Name" );
		input2Type = pr.getParamVal( input2Type, "input2Type" );
		linkRatio1 = pr.getParamNum( linkRatio1,  "linkRatio1" );
		linkRatio2 = pr.getParamNum( linkRatio2,  "linkRatio2" );
		controlMode = pr.getParamNum( controlMode, "controlMode" );
		mode1LowSpeedMPH = pr.getParamNum( mode1LowSpeedMPH, "mode1LowSpeedMPH" );
		mode1HighSpeedMPH  = pr.getParamNum( mode1HighSpeedMPH , "mode1HighSpeedMPH" );
		mode1LinkRatio  = pr.getParamNum( mode1LinkRatio , "mode1LinkRatio" );

		inputAChanel = pr.getParamNum(inputAChanel, "inputAChanel");
		inputAName = pr.getParamVal( inputAName, "inputAName");
		inputAType = pr.getParamVal( inputAType, "inputAType");
		inputEChanel = pr.getParamNum(inputEChanel, "inputEChanel");
		inputEName = pr.getParamVal( inputEName, "inputEName");
		inputEType = pr.getParamVal( inputEType, "inputEType");
		inputTChanel = pr.getParamNum(inputTChanel, "inputTChanel");
		inputTName = pr.getParamVal( inputTName, "inputTName");
		inputTType = pr.getParamVal( inputTType, "inputTType");
		inputRChanel = pr.getParamNum(inputRChanel, "inputRChanel");
		inputRName = pr.getParamVal( inputRName, "inputRName");
		inputRType = pr.getParamVal( inputRType, "inputRType");
		AenableControlMix = pr.getParamNum( AenableControlMix, "AenableControlMix");
		AenableHeadingHoldMix = pr.getParamNum( AenableHeadingHoldMix, "AenableHeadingHoldMix");
		AgyroControlGain = pr.getParamNum( AgyroControlGain, "AgyroControlGain");
		AgyroHeadingHoldGain = pr.getParamNum( AgyroHeadingHoldGain, "AgyroHeadingHoldGain");
		AgyroRateGain = pr.getParamNum( AgyroRateGain, "AgyroRateGain");
		AheadingHoldMaxRotationsPerSec  = pr.getParamNum( AheadingHoldMaxRotationsPerSec , "AheadingHoldMaxRotationsPerSec");
		AheadingHoldRangeDegree  = pr.getParamNum( AheadingHoldRangeDegree , "AheadingHoldRangeDegree");
		AresolutionMaxRotationsPerSec = pr.getParamNum( AresolutionMaxRotationsPerSec, "AresolutionMaxRotationsPerSec");
		AresolutionMinRotationsPerSec = pr.getParamNum( AresolutionMinRotationsPerSec, "AresolutionMinRotationsPerSec");
		AreverseDirection = pr.getParamNum( AreverseDirection, "AreverseDirection");
		AsoftwareVersion = pr.getParamNum( AsoftwareVersion, "AsoftwareVersion");

		EenableControlMix = pr.getParamNum( EenableControlMix, "EenableControlMix");
		EenableHeadingHoldMix = pr.getParamNum( EenableHeadingHoldMix, "EenableHeadingHoldMix");
		EgyroControlGain = pr.getParamNum( EgyroControlGain, "EgyroControlGain");
		EgyroHeadingHoldGain = pr.getParamNum( EgyroHeadingHoldGain, "EgyroHeadingHoldGain");
		EgyroRateGain = pr.getParamNum( EgyroRateGain, "EgyroRateGain");
		EheadingHoldMaxRotationsPerSec  = pr.getParamNum( EheadingHoldMaxRotationsPerSec , "EheadingHoldMaxRotationsPerSec");
		EheadingHoldRangeDegree  = pr.getParamNum( EheadingHoldRangeDegree , "EheadingHoldRangeDegree");
		EresolutionMaxRotationsPerSec = pr.getParamNum( EresolutionMaxRotationsPerSec, "EresolutionMaxRotationsPerSec");
		EresolutionMinRotationsPerSec = pr.getParamNum( EresolutionMinRotationsPerSec, "EresolutionMinRotationsPerSec");
		EreverseDirection = pr.getParamNum( EreverseDirection, "EreverseDirection");
		EsoftwareVersion = pr.getParamNum( EsoftwareVersion, "EsoftwareVersion");

		RenableControlMix = pr.getParamNum( RenableControlMix, "RenableControlMix");
		RenableHeadingHoldMix = pr.getParamNum( RenableHeadingHoldMix, "RenableHeadingHoldMix");
		RgyroControlGain = pr.getParamNum( RgyroControlGain, "RgyroControlGain");
		RgyroHeadingHoldGain = pr.getParamNum( RgyroHeadingHoldGain, "RgyroHeadingHoldGain");
		RgyroRateGain = pr.getParamNum( RgyroRateGain, "RgyroRateGain");
		RheadingHoldMaxRotationsPerSec  = pr.getParamNum( RheadingHoldMaxRotationsPerSec , "RheadingHoldMaxRotationsPerSec");
		RheadingHoldRangeDegree  = pr.getParamNum( RheadingHoldRangeDegree , "RheadingHoldRangeDegree");
		RresolutionMaxRotationsPerSec = pr.getParamNum( RresolutionMaxRotationsPerSec, "RresolutionMaxRotationsPerSec");
		RresolutionMinRotationsPerSec = pr.getParamNum( RresolutionMinRotationsPerSec, "RresolutionMinRotationsPerSec");
		RreverseDirection = pr.getParamNum( RreverseDirection, "RreverseDirection");
		RsoftwareVersion = pr.getParamNum( RsoftwareVersion, "RsoftwareVersion");


		autoLevelCoef = pr.getParamNum( autoLevelCoef, "autoLevelCoef");
		autoTurnControl = pr.getParamNum( autoTurnControl, "autoTurnControl");
		autoHeightControl = pr.getParamNum( autoHeightControl, "autoHeightControl");
		autoDriftCoef = pr.getParamNum( autoDriftCoef, "autoDriftCoef");
		autoDriftCtlZoneCoef = pr.getParamNum( autoDriftCtlZoneCoef, "autoDriftCtlZoneCoef");
		autoCyclicControl = pr.getParamNum( autoCyclicControl, "autoCyclicControl");




		// Runs after the reads, and the gains it sets depend on none of the values read.
		setPIDGain();
	}
	
	/// <summary>
	/// The vSpeedPID.pGain set here is replaced by 1 on every FixedUpdate while auto height is on.
	/// </summary>
	void setPIDGain() {
		vSpeedPID.iGain = .1f;
		vSpeedPID.dGain = .1f;
		vSpeedPID.pGain = .1f;
		vLevelPID.iGain = .1f;
		vLevelPID.dGain = .1f;
		vLevelPID.pGain = .1f;

		xPID.iGain = .002f;
		xPID.dGain = .002f;
		xPID.pGain = .002f;
		yPID.iGain = .005f;
		yPID.dGain = .01f;
		yPID.pGain = .01f;
		zPID.iGain = .002f;
		zPID.dGain = .002f;
		zPID.pGain = .002f;
		xDriftPID.iGain = .2f;
		xDriftPID.dGain = .2f;
		xDriftPID.pGain = .2f;
		zDriftPID.iGain = .01f;
		zDriftPID.dGain = .01f;
		zDriftPID.pGain = .01f;
	}

	// Update is called once per frame
	public override void Update (float dt) {
		

	}

	public override void FixedUpdate (float fdt) {
		// Inputs are linked only by findControllingPart. Until then the previous readings,
		// initially zero, are reused.
		if(controllingPart1 != null) {
			controlData1 = controllingPart1.getControlData(input1Chanel);
		}
		if(controllingPart2 != null) {
			controlData2 = controllingPart2.getControlData(input2Chanel);
		}
		if(controllingPartA != null) {
			controlDataA = controllingPartA.getControlData(inputAChanel);
		}
		if(controllingPartE != null) {
			controlDataE = controllingPartE.getControlData(inputEChanel);
		}
		if(controllingPartT != null) {
			controlDataT = controllingPartT.getControlData(inputTChanel);
		}
		if(controllingPartR != null) {
			controlDataR = controllingPartR.getControlData(inputRChanel);
		}

		// calc euler angles
		vAng = calcEilerAngles();


		aTmp1 = controlDataA;
		eTmp1 = controlDataE;
		rTmp1 = controlDataR;
		tTmp1 = controlDataT;

		// Throttle goes straight through unless auto height replaces it below, and it never passes
		// through a gyro.
		tCtl = tTmp1;

		// Doubles the aileron angle range in the level stage, so full stick asks for 180 degrees
		// instead of 90.
		float axisScale = 2;



		// linear and axial coning
		if(autoLevelCoef > 0 && autoCyclicControl == 0) {
			coning();
		}
		


		// auto height control
		if(autoHeightControl == 1) {
			float t1 = 0;
			float vCtl = 0;
			// With the default table, stick 0.6 gives a target vertical speed of 3, while stick
			// 0.1 gives 0 and so triggers height hold.
			float hCtl = getCurveValue(tTmp1, msVal, msPts);
			if(hCtl != 0) {
				spdOld = hCtl;
			}
			else { // hold height

				// The current height is stored only on the first centred frame after a climb or
				// descent; later centred frames keep it.
				if(spdOld != 0) {
					spdOld = 0;
					holdHeight = mctx.transform.position.y;

				}
				vCtl = vLevelPID.updatePID(holdHeight - mctx.transform.position.y, mctx.transform.position.y);
			}

			float vSpd = mctx.body.velocity.y;
			// Overrides the 0.1 from setPIDGain on every frame.
			vSpeedPID.pGain = 1f;

			// The vertical speed error drives this loop. vCtl adds the height-hold correction,
			// which is 0 while the stick is outside the dead band.
			t1 = 2 * vSpeedPID.updatePID(hCtl - vSpd, vSpd);
 
			tCtl = t1 + vCtl;
			// Keeps throttle in the same -1..1 range the other commands use.
			if(tCtl > 1) { tCtl = 1; }
			if(tCtl < -1) { tCtl = -1; }
		}

		if(autoTurnControl == 1 && autoCyclicControl == 1) {
			float zVel = mctx.transform.InverseTransformDirection(mctx.body.velocity).z; 
			float xVel = mctx.transform.InverseTransformDirection(mctx.body.velocity).x; 
			// The sign of the coupling flips when local x velocity is positive.
			float modifier = 1;
			if(xVel > 0) {
				modifier = -1;
			}
			float zVelMax = 3;
			if(zVel > zVelMax) { zVel = zVelMax; }
			if(zVel < -zVelMax) { zVel = -zVelMax; }
			// Local z speed is clamped to ±3 and scaled to -1..1. For example, 1.5 gives 0.5, so
			// aileron 0.5 adds 0.5 * (1 - 0.5) = 0.25 rudder with the modifier's sign, and the
			// added rudder falls to 0 at 3 or more.
			zVel /= zVelMax;
			rTmp1 += modifier * aTmp1 * (1 - Math.Abs(zVel)) * 1;
			// Elevator gets the aileron magnitude, signed by the modifier, whatever the speed.
			eTmp1 -= Math.Abs(aTmp1) * modifier * 1;
		}
		
		// auto drift control
		if(autoDriftCoef > 0) {
			Vector3 vel = mctx.transform.InverseTransformDirection(mctx.body.velocity);
			float zoneCenter = .1f;
			// Coefficients of 0 or less fall back to .001, which keeps the divisor below above
			// zero.
			if(autoDriftCtlZoneCoef > 0) {
				zoneCenter = autoDriftCtlZoneCoef;
			
			} else {
				zoneCenter = .001f;
			}

			float e = Math.Abs(eTmp1);
			float a = Math.Abs(aTmp1);

			float xVelMax = 3;
			float zVelMax = 3;

			float xvel = vel.x;
			float zvel = vel.z;
			if(xvel > xVelMax) { xvel = xVelMax; }
			if(xvel < -xVelMax) { xvel = -xVelMax; }
			if(zvel > zVelMax) { zvel = zVelMax; }
			if(zvel < -zVelMax) { zvel = -zVelMax; }
			// Local x and z speeds are clipped at ±3 and scaled to -1..1.
			xvel /= xVelMax;
			zvel /= zVelMax;





			if(e > zoneCenter) {
				e = zoneCenter;
			}
			if(a > zoneCenter) {
				a = zoneCenter;
			}
			// t is 1 with both sticks centred and 0 once either stick reaches the zone. For
			// example, zone .1, elevator .05 and aileron 0 give e = .5, a = 1 and t = .5.
			e = 1- (e / zoneCenter);
			a = 1- (a / zoneCenter);
			float t = Math.Min(e, a);


			// The correction applies only with the cyclic level stage on: local x speed feeds
			// elevator and local z speed feeds aileron.
			if(autoCyclicControl == 1) {
				eTmp1 += xvel * t * autoDriftCoef;
				aTmp1 += zvel * t * autoDriftCoef;
			}

		}	
	
		// auto level control
		if(autoCyclicControl == 1) {
			// Sticks become target angles. Elevator ±1 maps to ±90 degrees against vAng.z, and
			// aileron ±1 maps to ±180 against vAng.x with the opposite sign. The PID outputs
			// replace the stick values.
			eTmp1 = zPID.updatePID(eTmp1 * 90 - vAng.z, vAng.z);
			
			aTmp1 = xPID.updatePID(aTmp1 * 90 * axisScale + vAng.x, -vAng.x);
				
		}

		// A uses the negated x angular velocity, E the unnegated z and R the negated y. A range of
		// 30 degrees becomes 30 * pi2 / 360, about 0.524 radians.
		aCtl = gyroX.updateGyroAxis(AsoftwareVersion, fdt, aTmp1,
				-mctx.localAngularVelocity.x, 
				AresolutionMinRotationsPerSec * pi2,	AresolutionMaxRotationsPerSec * pi2, 
				AheadingHoldMaxRotationsPerSec * pi2, AheadingHoldRangeDegree * pi2 / 360,
				AgyroControlGain, AgyroRateGain, AgyroHeadingHoldGain, 
				AenableControlMix, AenableHeadingHoldMix);

		eCtl = gyroZ.updateGyroAxis(EsoftwareVersion, fdt, eTmp1,
				mctx.localAngularVelocity.z, 
				EresolutionMinRotationsPerSec * pi2,	EresolutionMaxRotationsPerSec * pi2,
				EheadingHoldMaxRotationsPerSec * pi2, EheadingHoldRangeDegree * pi2 / 360,
				EgyroControlGain, EgyroRateGain, EgyroHeadingHoldGain,
				EenableControlMix, EenableHeadingHoldMix);

		rCtl = gyroY.updateGyroAxis(RsoftwareVersion, fdt, rTmp1,
				-mctx.localAngularVelocity.y, 
				RresolutionMinRotationsPerSec * pi2,	RresolutionMaxRotationsPerSec * pi2,
				RheadingHoldMaxRotationsPerSec * pi2, RheadingHoldRangeDegree * pi2 / 360,
				RgyroControlGain, RgyroRateGain, RgyroHeadingHoldGain,
				RenableControlMix, RenableHeadingHoldMix);
	}

	/// <summary>
	/// Piecewise linear lookup of f along points p into values c. Null, unequal-length or empty
	/// tables return f unchanged, and inputs beyond either end clamp to the end value.
	/// </summary>
	private float getCurveValue(float f, float[] c, float[] p) {
		if(c == null)
			return f;
		if(p == null)
			return f;
		int n = c.Length;
		if(n != p.Length)
			return f;
		if(n == 0)
			return f;
		if(n == 1)
			return p[0];
		if(f >= p[n-1])
			return c[n-1];
		if(f <= p[0])
			return c[0];
		// Inputs at or below p[0] have already returned, so the first p[i] above f has i ≥ 1. For
		// example, f = -0.6 with the default tables stops at i = 1: -6 + 6 * (0.4 / 0.8) = -3.
		for(int i=0; i<n; ++i) {
			if(f < p[i]) {
				f = c[i-1] + (c[i] - c[i-1]) * ( (f - p[i-1]) / (p[i] - p[i-1]) );
				return f;
			}
		}
		return f;
	}

	private void coning() {
		// gross attitude control like with charts

		if(mctx == null) {
			return;
		}
		Vector3 vAxis = new Vector3(0, 1, 0);
		// World up is expressed in local coordinates, and its angle from local up measures the
		// tilt.
		vAxis = mctx.transform.InverseTransformDirection(vAxis); // translate to plane's local coordinates
		Vector3 vZero = new Vector3(0, 1, 0);
		float ang = Vector3.Angle(vAxis, vZero);

		// Between 60 and 120 degrees of tilt no correction is applied.
		if(Math.Abs(ang) > 60 && Math.Abs(ang) < 120) {
			return;
		}

		// apply coning based on the tilt of the up axis
		aTmp1 -= vAxis.z * autoLevelCoef;
		eTmp1 -= vAxis.x * autoLevelCoef;

	}

	/// <summary>
	/// Unity euler angles lie in 0..360. x and z become -180..180, and y is shifted so 90 reads 0:
	/// y 300 becomes -60 and then -150, and y 90 becomes 0.
	/// </summary>
	private Vector3 calcEilerAngles() {
		Vector3 ang = mctx.transform.eulerAngles;
		if(ang.x > 180) { 
			ang.x -= 360;
		}
		if(ang.y > 270) { 
			ang.y -= 360;
		}
		ang.y -= 90;
		if(ang.z > 180) { 
			ang.z -= 360;
		}
		return ang;
	}

	public override float getControlData( float channel ) {
		// Mode 4 returns before the clamp below, so motor mixes can exceed ±1. For example,
		// throttle 0.5, aileron 0.1 and the rest 0 give fl 0.4, fr 0.6, bl 0.4 and br 0.6.
		// Channels other than 1 to 4 give 0.
		if(controlMode == 4 && mctx != null) {
			// mix motor data
			flVal = tCtl - aCtl - eCtl + rCtl;
			frVal = tCtl + aCtl - eCtl - rCtl;
			blVal = tCtl - aCtl + eCtl - rCtl;
			brVal = tCtl + aCtl + eCtl + rCtl;

			if(channel == 1) { return flVal; }
			if(channel == 2) { return frVal; }
			if(channel == 3) { return blVal; }
			if(channel == 4) { return brVal; }
			return 0;
		}
		// Default result for every mode; modes 1, 3, 5 and 6 overwrite it.
		cval = linkRatio1 * controlData1 + linkRatio2 * controlData2;
		if(debug == 1) {
			Debug.Log("SimMixer " + name + " cval=" + cval + " ch1=" + input1Chanel + " in1=" + controlData1 + " ch2=" + input2Chanel + " in2=" + controlData2 + " controlMode=" + controlMode);
		}

		// determine control mode
		if(controlMode == 1 && mctx != null) {
			// mode 1 = low-speed high-speed
			// input1 is normal
			// link ratio 1 = low speed gain
			// link ratio 2 = high speed gain
			// input goes linearly between them from 0 to highSpeed

			try {
				float spd = mctx.body.velocity.magnitude;
				// 1 m/s is about 2.2369 mph, so the window below is in the same mph units as
				// mode1LowSpeedMPH and mode1HighSpeedMPH.
				spd *= 2.2369f; // convert from m/sec to mph

				// Demo mode pins the speed to the top of the window, so cval becomes
				// mode1LinkRatio whenever the window is wider than .1.
				if(mctx.ctx.demoMode > 0) {
					spd = mode1HighSpeedMPH;
				}

				// apply moving window
				if(spd < mode1LowSpeedMPH) {
					spd = mode1LowSpeedMPH;
				}
				if(spd > mode1HighSpeedMPH) {
					spd = mode1HighSpeedMPH;
				}

				// Windows of .1 mph or less skip the scaling and keep the linear mix, which the
				// default bounds of 0.5 and 0.5 do. For example, low 10, high 30 and speed 25 give
				// 15 * 2 / 20 - 1 = 0.5.
				if(Math.Abs(mode1HighSpeedMPH - mode1LowSpeedMPH) > .1f) {
					// scale speed -1 .. 1 within window
					cval = (spd - mode1LowSpeedMPH) * 2 / (mode1HighSpeedMPH - mode1LowSpeedMPH) - 1; 
					cval = cval * mode1LinkRatio;

				}
				// NaN is the only value unequal to itself, and it is replaced by 0.
				if(cval != cval) {
					cval = 0;
				}
			} catch (Exception ex) {
				Debug.Log(ex.Message);
			}
		}
 
		if(controlMode == 3) {
			// ngi2 simFlight mode, where the link ratio channel is a scale factor for the linear element
			// linkRatio2 is signed -- if linkRatio2 is less than zero, use inverted data from controlData2
			float ratio2Tmp = Math.Abs(linkRatio2);
			// Data is remapped from -1..1 to 0..1, inverted when linkRatio2 is negative, and the
			// ratio becomes r + (1 - r) * data. For example, linkRatio2 0.5 and controlData2 0
			// give data 0.5 and ratio 0.75, so cval = linkRatio1 * controlData1 * 0.75.
			float ratio2dataTmp = (controlData2 + 1) / 2 ; // remap
			if(linkRatio2 < 0) {
				ratio2dataTmp = ((-controlData2) + 1) / 2 ; // remap
			}
			
			if(ratio2Tmp > 1) { ratio2Tmp = 1; }
			ratio2dataTmp *= (1-ratio2Tmp);
			ratio2Tmp += ratio2dataTmp;
			cval = linkRatio1 * controlData1 * ratio2Tmp;
		}

		if(controlMode == 5) {
			// controlData1 in -1..1 becomes 0..1, and the result blends from linkRatio1 toward
			// linkRatio2 and adds controlData2. For example, controlData1 -1 gives linkRatio1 +
			// controlData2.
			float scale = (controlData1 + 1.0f) / 2; // map from 1 to 0
			cval = (1 - scale) * (linkRatio1 ) + scale * linkRatio2 + controlData2;

		}
		if(controlMode == 6) {
			float scale = (controlData1 + 1.0f) / 2; // map from 1 to 0
			// linkRatio1 fades out as controlData1 rises, and linkRatio2 * controlData2 is added.
			cval = linkRatio1 * (1-scale) + linkRatio2 * controlData2 ;

		}
		

		// Clamps every mode except mode 4, which has already returned.
		if(cval > 1) { cval = 1; }
		if(cval < -1) { cval = -1; }

		if(debug == 1) {
			Debug.Log("SimMixer " + name + " ch=" + channel + " ret=" + cval + " controlData1=" + controlData1 + " controlData2=" + controlData2);
		}

		return cval; 

	}

	public override void findControllingPart (ControlDataInterface[] parts) {
		if(parts == null) return;
		for(int i=0; i<parts.Length; ++i) {
			// Every match overwrites the previous one, so the last matching part wins and one part
			// may feed several inputs. Each entry is cast to SimPart.
			if(parts[i].name == input1Name && parts[i].type == input1Type) {
				controllingPart1 = (SimPart) parts[i];
			}
			if(parts[i].name == input2Name && parts[i].type == input2Type) {
				controllingPart2 = (SimPart) parts[i];
			}
			if(parts[i].name == inputAName && parts[i].type == inputAType) {
				controllingPartA = (SimPart) parts[i];
			}
			if(parts[i].name == inputEName && parts[i].type == inputEType) {
				controllingPartE = (SimPart) parts[i];
			}
			if(parts[i].name == inputTName && parts[i].type == inputTType) {
				controllingPartT = (SimPart) parts[i];
			}
			if(parts[i].name == inputRName && parts[i].type == inputRType) {
				controllingPartR = (SimPart) parts[i];
			}
		}
	}
	
	public override void Close () {
		
	}

	public void findControlledPart (PhysicsPart[] parts) {
		if(parts == null) return;
		for(int i=0; i<parts.Length; ++i) {
			// Same last-match rule as findControllingPart, and each match is logged.
			if(parts[i].name == controlledPartName_ && parts[i].type == controlledPartType_) {
				controlledPart_ = parts[i];
				Debug.Log("Servo " + name + " controls wingsurface " + controlledPart_.name);
			}
		}
	}



}
