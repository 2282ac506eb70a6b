/*
 * Sits between a controlling part and the parts it drives, replacing the raw stick channels with
 * stabilised values on every physics step. Start loads gyro and autopilot settings, and setHeliAP
 * or setPlaneAP later switch the controller type and overwrite the autopilot coefficients.
 * FixedUpdate runs the helicopter or plane controller, which reads the raw channels, mixes in
 * PID-based levelling, drift, hover or height corrections, and passes each axis through an
 * AxisGyro. The results are stored in aCtl, eCtl, tCtl, rCtl and pCtl. getControlData hands those
 * stored values out for channels 1, 2, 3, 4 and 6, so callers always see what the most recent
 * FixedUpdate computed.
 */
using UnityEngine;
using System;

public class SimReceiver : SimPart {
	// HELI gyro params
	float AgyroControlGain = 0.5f;
	float AgyroHeadingHoldGain = 0.75f;
	float AgyroRateGain = 0.75f;
	float AheadingHoldMaxRotationsPerSec = 2;
	float AheadingHoldRangeDegree = 30;
	float AresolutionMaxRotationsPerSec = 5;
	float AresolutionMinRotationsPerSec = 0.0000001f;
	float AsoftwareVersion = 2f;
	float EgyroControlGain = 0.5f;
	float EgyroHeadingHoldGain = 0.75f;
	float EgyroRateGain = 0.75f;
	float EheadingHoldMaxRotationsPerSec = 1;
	float EheadingHoldRangeDegree = 30;
	float EresolutionMaxRotationsPerSec = 5;
	float EresolutionMinRotationsPerSec = 0.0000001f;
	float EsoftwareVersion = 2f;
	float RgyroControlGain = 0.5f;
	float RgyroHeadingHoldGain = 0.9f;
	float RgyroRateGain = 0.9f;
	float RheadingHoldMaxRotationsPerSec = 1f;
	float RheadingHoldRangeDegree = 30;
	float RresolutionMaxRotationsPerSec = 5;
	float RresolutionMinRotationsPerSec = 0.0000001f;
	float RsoftwareVersion = 2f;

	// Plane gyro params
	float PLANE_CONTROL = 1f;

	// AutoPilot params
	float autoDriftCtlZoneCoef = 1.1f;
	/// <summary>
	/// 1 turns on helicopter auto-level and also gates the turn coordinator and drift correction;
	/// setHeliAP sets it from the sign of autoLevelCoef.
	/// </summary>
	float autoLevel = 1;
	float autoLevelCoef = 0.5f;
	float autoAileronControl = 1;
	float propDampingCoef = 1f;

	/// <summary>
	/// Raw values read from controllingPart at the start of each controller run, before any
	/// correction.
	/// </summary>
	private float controlDataA = 0;
	private float controlDataE = 0;
	private float controlDataT = 0;
	private float controlDataP = 0;
	private float controlDataR = 0;
	private float AenableControlMix = 0;
	private float AenableHeadingHoldMix = 0;
	private float AreverseDirection = 0;
	private float EenableControlMix = 0;
	private float EenableHeadingHoldMix = 0;
	private float EreverseDirection = 0;
	private float RenableControlMix = 0;
	private float RenableHeadingHoldMix = 0;
	private float RreverseDirection = 0;
	/// <summary>
	/// Equal to the default controlType of 0, so a receiver on which setPlaneAP was never called
	/// runs HeliController.
	/// </summary>
	private float HELI_CONTROL = 0;
	private float controlType = 0;

	// 0-disabled, 1-gyros-enabled
	private float controlMode = 0;

	private float autoHeightControl = 0;
	private float autoTurnControl = 0;
	private float autoDriftCoef = 0;
	private float autoHover = 0;
	private float autoHoverCoef = 0;
	private float autoAileronCoef = 0;
	private float autoElevatorControl = 0;
	private float autoElevatorCoef = 0;
	private float cyclicGyroCoef = 0;
	private float autoStabInverted = 0;

	/// <summary>
	/// setPIDGain gives these starting gains, but both controllers assign new gains to each PID
	/// they use every frame before calling it.
	/// </summary>
	private PIDController vSpeedPID = new PIDController();
	private PIDController vHeightPID = new PIDController();
	private PIDController xPID = new PIDController();
	private PIDController yPID = new PIDController();
	private PIDController zPID = new PIDController();
	private PIDController xDriftPID = new PIDController();
	private PIDController zDriftPID = new PIDController();
	private Vector3 vAng = new Vector3();
	/// <summary>
	/// Multiplies rotations per second into radians per second, e.g. 5 rotations per second becomes
	/// about 31.4 rad/s.
	/// </summary>
	private float pi2 = 2 * Mathf.PI;
	private AxisGyro gyroX = new AxisGyro("X-Axis");
	private AxisGyro gyroY = new AxisGyro("Y-Axis");
	private AxisGyro gyroZ = new AxisGyro("Z-Axis");
	private float spdSave = 0;
	private float holdHeight = 0;
	private float spdOld = 0;
	private float cval;
	private float flVal;
	private float frVal;
	private float blVal;
	private float brVal;
	/// <summary>
	/// Final outputs shared with getControlData; they keep their last values while controlMode is
	/// 0, because both controllers return early then.
	/// </summary>
	private float eCtl;
	private float aCtl;
	private float tCtl;
	private float pCtl;
	private float rCtl;
	/// <summary>
	/// Working copies of the raw channels that the correction stages modify in sequence.
	/// </summary>
	private float eTmp1;
	private float aTmp1;
	private float tTmp1;
	private float pTmp1;
	private float rTmp1;
	/// <summary>
	/// Recomputed partway through each controller run, so code that reads it before the orientation
	/// step sees the previous frame's value.
	/// </summary>
	private bool inv = false;
	private bool idleUp = false;
	private bool throtleHold = false;
	/*
	 * Pitch curve
	 */
	float[] msValPlanes = {-16, -3, 0, 0, 3, 16};
	/// <summary>
	/// Output values for msPts, interpolated by getCurveValue; the equal zeros make a dead band, so
	/// any stick input between -0.1 and 0.1 gives exactly 0.
	/// </summary>
	float[] msVal = {-6, -1, 0, 0, 1, 6};
	float[] msPts = {-1, -0.25f, -0.1f, 0.1f, 0.25f, 1};


	/// <summary>
	/// Fields, not locals, so they keep their value between frames when a branch does not recompute
	/// them.
	/// </summary>
	float pCtl1 = 0, pCtl2 = 0;
	bool heightSet = false;

	float channelValue = 0;

	public SimReceiver(string t,string n) : base(t,n) {}
	/// <summary>
	/// Reads each setting by name, passing the current field value in with the key, then sets PID
	/// gains last.
	/// </summary>
	public override void Start() {
		base.Start();
		if(debug == 1) Debug.Log("start receiver name="+name);
		
		controlMode = pr.getParamNum(controlMode, "controlMode");
		AenableControlMix = pr.getParamNum(AenableControlMix, "AenableControlMix");
		AenableHeadingHoldMix = pr.getParamNum(AenableHeadingHoldMix, "AenableHeadingHoldMix");
		AgyroControlGain = pr.getParamNum(AgyroControlGain, "AgyroControlGain");
		AgyroHeadingHoldGain = pr.getParamNum(AgyroHeadingHoldGain, "AgyroHeadingHoldGain");
		AgyroRateGain = pr.getParamNum(AgyroRateGain, "AgyroRateGain");
		AheadingHoldMaxRotationsPerSec = pr.getParamNum(AheadingHoldMaxRotationsPerSec, "AheadingHoldMaxRotationsPerSec");
		AheadingHoldRangeDegree = pr.getParamNum(AheadingHoldRangeDegree, "AheadingHoldRangeDegree");
		AresolutionMaxRotationsPerSec = pr.getParamNum(AresolutionMaxRotationsPerSec, "AresolutionMaxRotationsPerSec");
		AresolutionMinRotationsPerSec = pr.getParamNum(AresolutionMinRotationsPerSec, "AresolutionMinRotationsPerSec");
		AreverseDirection = pr.getParamNum(AreverseDirection, "AreverseDirection");
		AsoftwareVersion = pr.getParamNum(AsoftwareVersion, "AsoftwareVersion");
		EenableControlMix = pr.getParamNum(EenableControlMix, "EenableControlMix");
		EenableHeadingHoldMix = pr.getParamNum(EenableHeadingHoldMix, "EenableHeadingHoldMix");
		EgyroControlGain = pr.getParamNum(EgyroControlGain, "EgyroControlGain");
		EgyroHeadingHoldGain = pr.getParamNum(EgyroHeadingHoldGain, "EgyroHeadingHoldGain");
		EgyroRateGain = pr.getParamNum(EgyroRateGain, "EgyroRateGain");
		EheadingHoldMaxRotationsPerSec = pr.getParamNum(EheadingHoldMaxRotationsPerSec, "EheadingHoldMaxRotationsPerSec");
		EheadingHoldRangeDegree = pr.getParamNum(EheadingHoldRangeDegree, "EheadingHoldRangeDegree");
		EresolutionMaxRotationsPerSec = pr.getParamNum(EresolutionMaxRotationsPerSec, "EresolutionMaxRotationsPerSec");
		EresolutionMinRotationsPerSec = pr.getParamNum(EresolutionMinRotationsPerSec, "EresolutionMinRotationsPerSec");
		EreverseDirection = pr.getParamNum(EreverseDirection, "EreverseDirection");
		EsoftwareVersion = pr.getParamNum(EsoftwareVersion, "EsoftwareVersion");
		RenableControlMix = pr.getParamNum(RenableControlMix, "RenableControlMix");
		RenableHeadingHoldMix = pr.getParamNum(RenableHeadingHoldMix, "RenableHeadingHoldMix");
		RgyroControlGain = pr.getParamNum(RgyroControlGain, "RgyroControlGain");
		RgyroHeadingHoldGain = pr.getParamNum(RgyroHeadingHoldGain, "RgyroHeadingHoldGain");
		RgyroRateGain = pr.getParamNum(RgyroRateGain, "RgyroRateGain");
		RheadingHoldMaxRotationsPerSec = pr.getParamNum(RheadingHoldMaxRotationsPerSec, "RheadingHoldMaxRotationsPerSec");
		RheadingHoldRangeDegree = pr.getParamNum(RheadingHoldRangeDegree, "RheadingHoldRangeDegree");
		RresolutionMaxRotationsPerSec = pr.getParamNum(RresolutionMaxRotationsPerSec, "RresolutionMaxRotationsPerSec");
		RresolutionMinRotationsPerSec = pr.getParamNum(RresolutionMinRotationsPerSec, "RresolutionMinRotationsPerSec");
		RreverseDirection = pr.getParamNum(RreverseDirection, "RreverseDirection");
		RsoftwareVersion = pr.getParamNum(RsoftwareVersion, "RsoftwareVersion");
		
		// auto pilot params
		autoLevelCoef = pr.getParamNum(autoLevelCoef, "autoLevelCoef");
		autoTurnControl = pr.getParamNum(autoTurnControl, "autoTurnControl");
		autoHeightControl = pr.getParamNum(autoHeightControl, "autoHeightControl");
		autoDriftCoef = pr.getParamNum(autoDriftCoef, "autoDriftCoef");
		autoDriftCtlZoneCoef = pr.getParamNum(autoDriftCtlZoneCoef, "autoDriftCtlZoneCoef");
		autoLevel = pr.getParamNum(autoLevel, "autoLevel");
		autoHover = pr.getParamNum(autoHover, "autoHover");
		
		setPIDGain();
	}

	// init PID gains
	// not supported in ini file at the moment
	private void setPIDGain() {
		vSpeedPID.iGain = 0.1f;
		vSpeedPID.dGain = 0.1f;
		vSpeedPID.pGain = 0.1f;
		vHeightPID.iGain = 0.1f;
		vHeightPID.dGain = 0.1f;
		vHeightPID.pGain = 0.1f;
		xPID.iGain = 0.002f;
		xPID.dGain = 0.002f;
		xPID.pGain = 0.002f;
		yPID.iGain = 0.005f;
		yPID.dGain = 0.01f;
		yPID.pGain = 0.01f;
		zPID.iGain = 0.002f;
		zPID.dGain = 0.002f;
		zPID.pGain = 0.002f;
		xDriftPID.iGain = 0.2f;
		xDriftPID.dGain = 0.2f;
		xDriftPID.pGain = 0.2f;
		zDriftPID.iGain = 0.01f;
		zDriftPID.dGain = 0.01f;
		zDriftPID.pGain = 0.01f;
	}
	
	// set Heli Params received from Radio
	public void setHeliAP(float controlMode, float autoLevelCoef, float autoDriftCoef, float cyclicGyroCoef, float autoHeightControl) {
		// controlMode 0 disables correction in the controllers; 1 enables output replacement in
		// getControlData.
		this.controlType = HELI_CONTROL;
		this.controlMode = controlMode;

		this.autoLevelCoef = autoLevelCoef;
		if(autoLevelCoef > 0) {
			autoLevel = 1;
		}
		else {
			autoLevel = 0;
		}
		// The stored drift coefficient is a quarter of the value passed in, e.g. 1 becomes 0.25.
		this.autoDriftCoef = autoDriftCoef * 0.25f;

		this.cyclicGyroCoef = cyclicGyroCoef;
		this.autoHeightControl = autoHeightControl;
		// Makes the helicopter level relative to local down whenever it is upside down, instead of
		// trying to roll back upright.
		this.autoStabInverted = 1;
		Debug.Log(" setHeliAP controlMode=" + controlMode);
	}
	
	// set Plane params
	public void setPlaneAP(float autoPilotOn, float autoAileronCoef, float autoElevatorCoef, float autoHoverCoef, float propDampingCoef,
			float cyclicGyroCoef) {
		// Each on/off flag below follows the sign of its coefficient, so a coefficient of 0 or
		// less switches that stage off.
		this.controlType = PLANE_CONTROL;
		this.controlMode = autoPilotOn;

		this.autoAileronCoef = autoAileronCoef;
		if(autoAileronCoef > 0) {
			autoAileronControl = 1;
		} else {
			autoAileronControl = 0;
		}
		
		this.autoElevatorCoef = autoElevatorCoef;
		if(autoElevatorCoef > 0) {
			autoElevatorControl = 1;
		} else {
			autoElevatorControl = 0;
		}
		this.autoHoverCoef = autoHoverCoef;
		if(autoHoverCoef > 0) {
			autoHover = 1;
		} else {
			autoHover = 0;
		}
		

		// The hover flag was chosen from the unscaled value; the stored coefficient is then
		// quartered, e.g. 0.8 becomes 0.2.
		this.autoHoverCoef = autoHoverCoef * 0.25f;

		this.propDampingCoef = propDampingCoef;
		this.cyclicGyroCoef = cyclicGyroCoef;
		
		// With 0, an inverted plane still measures angles against local up.
		this.autoStabInverted = 0;
		Debug.Log(" setPlaneAP controlMode=" + autoPilotOn + " controlMode=" + controlMode);
	}

	


	/// <summary>
	/// Runs at most one controller per step; a controlType other than 0 or 1 leaves the outputs
	/// unchanged.
	/// </summary>
	public override void FixedUpdate(float fdt ) {
		if(controlType == HELI_CONTROL) HeliController(fdt);
		if(controlType == PLANE_CONTROL) PlaneController(fdt);
	}
	
	/*
	 * Controller for PLANE
	 */
	public void PlaneController(float fdt) {
		// The flags are refreshed before the controlMode check, so they track channels 78 and 56
		// even while correction is off.
		if(controllingPart.getControlData(78) == 1) {
			idleUp = true;
		} else {
			idleUp = false;
		}
		
		if(controllingPart.getControlData(56) == 1) {
			throtleHold = true;
		} else {
			throtleHold = false;
		}

		// controller disabled
		if(this.controlMode == 0)
			return;

		// Channel 5 is not read; channels 3 and 6 pass through this controller unchanged.
		controlDataA = controllingPart.getControlData(1);
		controlDataE = controllingPart.getControlData(2);
		controlDataT = controllingPart.getControlData(3);
		controlDataR = controllingPart.getControlData(4);
		controlDataP = controllingPart.getControlData(6);
		aTmp1 = controlDataA;
		eTmp1 = controlDataE;
		rTmp1 = controlDataR;
		tTmp1 = controlDataT;
		pTmp1 = controlDataP;
		

		// get orientation
		Vector3 origin = new Vector3(0, 1, 0);
		Vector3 destination = new Vector3(0, 1, 0);
		// World up expressed in the aircraft's local frame; its projections give roll and pitch
		// tilt.
		destination = mctx.gameObject.transform.InverseTransformDirection(destination); // in local space
		Vector3 origin1 = new Vector3(-1, 0, 0);
		Vector3 destination1 = new Vector3(destination.x, destination.y, 0);
		Vector3 destination1_ = new Vector3(0, destination.y, destination.z);
		// Vector3.Angle returns 0 to 180 degrees with no sign, so the sign is applied afterwards
		// from the projection components.
		float angleZ = Vector3.Angle(destination1, origin);
		float angleX = Vector3.Angle(destination1_, origin);

		Vector3 destination2 = new Vector3(destination.x, destination.y, 0); // projection to XY
		Vector3 destination2_ = new Vector3(destination.x, 0, destination.z); //projection to ZX
		destination2_.Normalize();
		destination2.Normalize();

		float angle2 = Vector3.Angle(destination2_, origin1); // dest X through Z
		float angle2_ = Vector3.Angle(destination2, origin1); // dest  X through Y
		float angleZZ = Vector3.Angle(origin1, destination);

		// inversed?
		inv = false;
		// Either projection tilting past 90 degrees counts as inverted.
		if(angleZ > 90 || angleX > 90) {
			inv = true;
			if(autoStabInverted == 1) {
				origin = new Vector3(0, -1, 0);
				angleZ = Vector3.Angle(destination1, origin);
				angleX = Vector3.Angle(destination1_, origin);
			}
		}
		// Adds the sign from which side the up vector leans, giving angles in the range -180 to
		// 180.
		if(destination1.x < 0) angleZ = -angleZ;
		if(destination1_.z < 0) angleX = -angleX;
		
		if(destination2_.z < 0) angle2 = -angle2;
		if(destination2.y < 0)  angle2_ = -angle2_;

		 // adjust accords. to origin - projection
		angleX = -angleX;


		// auto-pilot auto-level
		if(autoAileronControl == 1) {
			// The blend keeps (1 - coef) of the stick and adds coef of the PID output; with coef
			// 0.5 and stick 0.2, the result is 0.1 plus half the PID output. The target passed is
			// the stick scaled to ±90 degrees plus the current angle.
			xPID.iGain = 0;
			xPID.dGain = 0.1f;
			xPID.pGain = 0.009f;

			zPID.iGain = 0;
			zPID.dGain = 0.1f;
			zPID.pGain = 0.009f;
			aTmp1 = aTmp1* (1 - autoAileronCoef*1) + 
					xPID.updatePID(aTmp1*90 + angleX, angleX)*autoAileronCoef;
		}

		// auto-pilot auto-level
		if(autoHover == 1 && angle2 < 45 && angle2_ < 45) {
			// Runs only while both nose angles are within 45 degrees of the reference direction;
			// these zPID gains replace the ones set in the aileron block.
			yPID.iGain = 0;
			yPID.dGain = 0.2f;
			yPID.pGain = 0.1f;

			zPID.iGain = 0;
			zPID.dGain = 0.2f;
			zPID.pGain = 0.1f;
			angle2_ = -angle2_;
			angle2 = -angle2;
			eTmp1 = eTmp1* (1 - autoHoverCoef*1) + 
					zPID.updatePID(eTmp1*90 + angle2_, angle2_)*autoHoverCoef;
			rTmp1 = rTmp1* (1 - autoHoverCoef*1) + 
					yPID.updatePID(rTmp1*90 + angle2, angle2)*autoHoverCoef;
		}

		if(autoElevatorControl == 1) {
			float pitch = 0;
			
			// Channel 12 is mapped through the plane curve, giving up to ±16 at full stick and 0
			// in the dead band.
			pitch = getCurveValue(controllingPart.getControlData(12), msValPlanes, msPts);

			vSpeedPID.iGain = 0.1f;
			vSpeedPID.dGain = 1f;
			vSpeedPID.pGain = 0.02f;

			vHeightPID.iGain = 0.002f;
			vHeightPID.dGain = 6f;
			vHeightPID.pGain = 0.08f;
			vHeightPID.iMax = 10;
			vHeightPID.iMin = -10;
			
			float spd = mctx.body.velocity.y;
			// Latches the current height the first frame the stick enters the dead band; it is
			// cleared as soon as the stick leaves it.
			if(Math.Abs(pitch) < 0.01f && !heightSet) {
				heightSet = true;
				holdHeight = mctx.gameObject.transform.position.y;
			}
			if(Math.Abs(pitch) >= 0.01f) {
				heightSet = false;
			}
			
			// pCtl2 is only recomputed while the latch is held, so outside it the value from the
			// last held frame stays in the sum below.
			if(heightSet) {
				pCtl2 = -vHeightPID.updatePID(holdHeight - mctx.gameObject.transform.position.y,
						mctx.gameObject.transform.position.y);
			}
			if(Math.Abs(pitch) > 0) {
				pCtl1 =  -vSpeedPID.updatePID(-pitch - spd, spd);
			} else {
				pCtl1 =  0;
			}
			// Flips both elevator corrections because the nose-up direction is reversed when
			// inverted.
			if(inv) {
				pCtl1 = -pCtl1;
				pCtl2 = -pCtl2;
			}
			
			// Blended the same way as the aileron, then clamped to the stick range -1 to 1.
			eTmp1 = eTmp1* (1 - autoElevatorCoef) + (pCtl1 + pCtl2)*autoElevatorCoef;
			if(eTmp1 > 1) eTmp1 = 1;
			if(eTmp1 < -1) eTmp1 = -1;
		}
		
		// call gyro for axis
		aCtl = gyroX.updateGyroAxis(AsoftwareVersion, fdt, 
				aTmp1, -mctx.localAngularVelocity.x, 
				AresolutionMinRotationsPerSec*pi2, AresolutionMaxRotationsPerSec*pi2, 
				AheadingHoldMaxRotationsPerSec*pi2, AheadingHoldRangeDegree*pi2/360,
				AgyroControlGain, AgyroRateGain, AgyroHeadingHoldGain, AenableControlMix, AenableHeadingHoldMix);
		// For all three gyro calls, rotations per second times pi2 give rad/s and degrees times
		// pi2/360 give radians, e.g. 30 degrees becomes about 0.524 rad. Roll and yaw rates are
		// negated and pitch is not.
		eCtl = gyroZ.updateGyroAxis(EsoftwareVersion, fdt,
				eTmp1, mctx.localAngularVelocity.z,
				EresolutionMinRotationsPerSec*pi2, EresolutionMaxRotationsPerSec*pi2,
				EheadingHoldMaxRotationsPerSec*pi2, EheadingHoldRangeDegree*pi2/360,
				EgyroControlGain, EgyroRateGain, EgyroHeadingHoldGain, EenableControlMix, EenableHeadingHoldMix);
		rCtl = gyroY.updateGyroAxis(RsoftwareVersion, fdt, 
				rTmp1, -mctx.localAngularVelocity.y,
				RresolutionMinRotationsPerSec*pi2, RresolutionMaxRotationsPerSec*pi2,
				RheadingHoldMaxRotationsPerSec*pi2, RheadingHoldRangeDegree*pi2/360,
				RgyroControlGain, RgyroRateGain, RgyroHeadingHoldGain, RenableControlMix, RenableHeadingHoldMix);

		// cyclicGyroCoef 1 uses only gyro output and 0 only the corrected stick; 0.5 averages the
		// two.
		aCtl = aCtl*cyclicGyroCoef + aTmp1*(1-cyclicGyroCoef);
		eCtl = eCtl*cyclicGyroCoef + eTmp1*(1-cyclicGyroCoef);
		rCtl = rCtl*cyclicGyroCoef + rTmp1*(1-cyclicGyroCoef);

		
		tCtl = tTmp1; // keep it as-is
		pCtl = pTmp1; // keep it as-is
	}


	
	/* 
	 * Main controller
	 * NOTE: for Helicopter only atm.
	*/
	public void HeliController(float fdt) {
		// Stages run in this order: turn coordination, drift, orientation, auto-level, height
		// hold, gyros. Each stage adds to the working copies left by the previous one.
		float angle = 0;
		float angle2 = 0;

		// set flags
		if(controllingPart.getControlData(78) == 1) {
			idleUp = true;
		} else {
			idleUp = false;
		}
		
		if(controllingPart.getControlData(56) == 1) {
			throtleHold = true;
		} else {
			throtleHold = false;
		}

		// controller disabled
		if(this.controlMode == 0)
			return;
		
		controlDataA = controllingPart.getControlData(1);
		controlDataE = controllingPart.getControlData(2);
		controlDataT = controllingPart.getControlData(3);
		controlDataR = controllingPart.getControlData(4);
		controlDataP = controllingPart.getControlData(6);
		
		// ensure correct values
		if(autoLevelCoef > 1) autoLevelCoef = 1;
		// The blends below need a coefficient in 0 to 1, so it is clamped here each frame.
		if(autoLevelCoef < 0) autoLevelCoef = 0;
		
		aTmp1=controlDataA;
		eTmp1=controlDataE;
		rTmp1=controlDataR;
		tTmp1=controlDataT;
		pTmp1=controlDataP;

		// turning rudder coordinator for roll
		if(autoTurnControl == 1 && autoLevel == 1) {
			// get orientation
			float zSpd = mctx.gameObject.transform.InverseTransformDirection(mctx.body.velocity).z;
			float xSpd = mctx.gameObject.transform.InverseTransformDirection(mctx.body.velocity).x;
			// Sideways speed above zero flips the sign, so the rudder and elevator corrections
			// follow the direction of side slip.
			float sg = 1; // left
			if(xSpd > 0) sg = -1;
		
			// Forward speed is clamped to ±3 and scaled to ±1. At 1.5 the rudder gets half the
			// aileron input; at 3 or more it gets none.
			float zSpd1 = 3; // this for zero counter reaction
			if(zSpd > zSpd1) zSpd = zSpd1;
			if(zSpd < -zSpd1) zSpd = -zSpd1;
			zSpd = zSpd/zSpd1;
			rTmp1 = rTmp1 + sg*aTmp1*(1-Math.Abs(zSpd))*1;

			// adjust tail according to bank angle
			eTmp1 = eTmp1 - Math.Abs(aTmp1)*sg*1;
		}

		// drift correction
		if(autoDriftCoef > 0) {
			// Local velocity is used crosswise: sideways speed nudges the elevator and forward
			// speed nudges the aileron.
			Vector3 spd = mctx.gameObject.transform.InverseTransformDirection(mctx.body.velocity);
			float ctlZone = autoDriftCtlZoneCoef;
			if(ctlZone <= 0) ctlZone = 0.001f;
			// Stick magnitude caps at ctlZone and maps to 1 - stick/ctlZone; with zone 1.1 and
			// elevator 0.55 this gives 0.5, and centred sticks give 1. The smaller of the two
			// scales the correction, so any large stick input fades it out.
			float z = Math.Abs(eTmp1);
			float x = Math.Abs(aTmp1);
			float xSpd1 = 3;
			float zSpd1 = 3;
			float xSpd = 0, zSpd = 0;
			xSpd = spd.x;
			zSpd = spd.z;
			if(xSpd > xSpd1) xSpd = xSpd1;
			if(xSpd < -xSpd1) xSpd = -xSpd1;
			if(zSpd > zSpd1) zSpd = zSpd1;
			if(zSpd < -zSpd1) zSpd = -zSpd1;
			xSpd = xSpd/xSpd1;
			zSpd = zSpd/zSpd1;
			if(z > ctlZone) z = ctlZone; // max
			if(x > ctlZone) x = ctlZone;
			z = 1 - z/ctlZone;
			x = 1 - x/ctlZone;
			float zxCoef = Math.Min(z, x);

			// works for flipped config from boot as well
			if(autoLevel == 1) {
				// inv still holds the previous frame's result here.
				if(inv) {
					xSpd = -xSpd;
					zSpd = -zSpd;
				}
				eTmp1 = eTmp1 + xSpd*zxCoef*autoDriftCoef*autoLevelCoef;
				aTmp1 = aTmp1 + zSpd*zxCoef*autoDriftCoef*autoLevelCoef;
			}
		}
		
		// get orientation in relation to aircraft - use this control for forward/backward
		Vector3 origin = new Vector3(0, 1, 0);
		// Same projection scheme as the plane controller, but without the nose-direction angles.
		Vector3 destination = new Vector3(0, 1, 0);
		destination = mctx.gameObject.transform.InverseTransformDirection(destination); // in local space
		Vector3 destination1 = new Vector3(destination.x, destination.y, 0);
		Vector3 destination1_ = new Vector3(0, destination.y, destination.z);
		angle = Vector3.Angle(destination1, origin);
		angle2 = Vector3.Angle(destination1_, origin);

		// check for flipped inverted
		inv = false;
		if(angle > 90 || angle2 > 90) {
			inv = true;
			if(autoStabInverted == 1) {
				origin = new Vector3(0, -1, 0);
				angle = Vector3.Angle(destination1, origin);
				angle2 = Vector3.Angle(destination1_, origin);
			}
		}
		
		// adjust accords. to origin - projection
		if(destination1.x < 0) angle = -angle;
		if(destination1_.z < 0) angle2 = -angle2;
		
		// Upright angles are negated so that the auto-level PIDs below see the same sign
		// convention as inverted flight.
		if(!inv) {
			angle2 = -angle2;
			angle = -angle;
		}

		// auto-pilot auto-level
		if(autoLevel == 1) {
			// Each axis blends stick and PID by autoLevelCoef; coef 0 leaves the stick untouched
			// and coef 1 replaces it entirely.
			xPID.iGain = 0;
			xPID.dGain = 0.1f;
			xPID.pGain = 0.009f;

			zPID.iGain = 0;
			zPID.dGain = 0.1f;
			zPID.pGain = 0.009f;
			eTmp1 = eTmp1* (1 - autoLevelCoef*1) + 
					zPID.updatePID(eTmp1*90 + angle, angle)*autoLevelCoef;
			aTmp1 = aTmp1* (1 - autoLevelCoef*1) + 
					xPID.updatePID(aTmp1*90 + angle2, angle2)*autoLevelCoef;
		}

		if(autoHeightControl == 1 && !throtleHold) {
			float collective = 0;
			
			// Channel 13 is mapped through msVal, so the requested vertical speed ranges up to ±6
			// with a dead band around centre.
			collective = getCurveValue(controllingPart.getControlData(13),msVal, msPts);

			// adjust direction for inverted
			if(inv) collective = -collective;

			vSpeedPID.iGain = 0.1f;
			vSpeedPID.dGain = 1f;
			vSpeedPID.pGain = 0.02f;

			vHeightPID.iGain = 0.022f;
			vHeightPID.dGain = 2f;
			vHeightPID.pGain = 1f;
			vHeightPID.iMax = 10;
			vHeightPID.iMin = -10;
			
			float spd = mctx.body.velocity.y;
			
			// While climb or descent is commanded, the hold height follows the aircraft, so
			// releasing the stick holds the height reached.
			if(Math.Abs(collective) > 0) {
				holdHeight = mctx.gameObject.transform.position.y;
			}

			// In the dead band only the height PID acts; otherwise its output is dropped.
			if(Math.Abs(collective) == 0) {
				pCtl2 = vHeightPID.updatePID(holdHeight - mctx.gameObject.transform.position.y,
						mctx.gameObject.transform.position.y);
			} else {
				pCtl2 = 0;
			}
			if(Math.Abs(collective) > 0) {
				// An upward request below 2.5 is raised to 2.5 while the aircraft is barely
				// rising, e.g. 1 becomes 2.5 at a vertical speed of 0.
				if(collective > 0 && spd < 0.1f && collective < 2.5) collective = 2.5f;
				pCtl1 =  2*vSpeedPID.updatePID(collective - spd, spd);
			} else {
				pCtl1 =  0;
			}
			
			// Height hold works through the channel 6 output alone, with channel 3 pinned at 1.
			tTmp1 = 1;
			
			pTmp1 = pCtl1 + pCtl2;
			// Collective was already negated when inverted; this second negation applies to the
			// sum before clamping to ±1.
			if(inv) pTmp1 = -pTmp1;
			if(pTmp1 > 1) pTmp1 = 1;
			if(pTmp1 < -1) pTmp1 = -1;
			
		}
		
		// call gyro for axis
		aCtl = gyroX.updateGyroAxis(AsoftwareVersion, fdt, 
				aTmp1, -mctx.localAngularVelocity.x, 
				AresolutionMinRotationsPerSec*pi2, AresolutionMaxRotationsPerSec*pi2, 
				AheadingHoldMaxRotationsPerSec*pi2, AheadingHoldRangeDegree*pi2/360,
				AgyroControlGain, AgyroRateGain, AgyroHeadingHoldGain, AenableControlMix, AenableHeadingHoldMix);
		eCtl = gyroZ.updateGyroAxis(EsoftwareVersion, fdt,
				eTmp1, mctx.localAngularVelocity.z,
				EresolutionMinRotationsPerSec*pi2, EresolutionMaxRotationsPerSec*pi2,
				EheadingHoldMaxRotationsPerSec*pi2, EheadingHoldRangeDegree*pi2/360,
				EgyroControlGain, EgyroRateGain, EgyroHeadingHoldGain, EenableControlMix, EenableHeadingHoldMix);
		rCtl = gyroY.updateGyroAxis(RsoftwareVersion, fdt, 
				rTmp1, -mctx.localAngularVelocity.y,
				RresolutionMinRotationsPerSec*pi2, RresolutionMaxRotationsPerSec*pi2,
				RheadingHoldMaxRotationsPerSec*pi2, RheadingHoldRangeDegree*pi2/360,
				RgyroControlGain, RgyroRateGain, RgyroHeadingHoldGain, RenableControlMix, RenableHeadingHoldMix);

		aCtl = aCtl*cyclicGyroCoef + aTmp1*(1-cyclicGyroCoef);
		eCtl = eCtl*cyclicGyroCoef + eTmp1*(1-cyclicGyroCoef);
		// The rudder output bypasses gyroY, although gyroY is still updated every frame above.
		rCtl = rTmp1;

		
		tCtl = tTmp1; // keep it as-is
		pCtl = pTmp1; // keep it as-is
		
	}
	/// <summary>
	/// Piecewise-linear lookup in which p must ascend and match c in length; otherwise f is
	/// returned unchanged. With msPts and msVal, 0.2 falls between 0.1 and 0.25, giving 0 + 1 ×
	/// (0.1/0.15) ≈ 0.667.
	/// </summary>
	float getCurveValue(float f, float[] c,float[] p) {
		if(c == null) return f;
		if(p == null) return f;
		int ln = c.Length;
		if(ln != p.Length) return f;
		if(ln == 0) return f;
		if(ln == 1) return c[0];
		// Inputs outside the first or last point are clamped to the end values.
		if(f >= p[ln-1]) return c[ln-1];
		if(f <= p[0]) return c[0];
		
		// Finds the first point above f and interpolates from the one before it. Index 0 cannot
		// match here, because the clamp above already returned for f ≤ p[0].
		for(int i = 0; i < ln; i++) {
			if(f < p[i]) {
				f = c[i-1] + (c[i] - c[i-1])*((f-p[i-1])/(p[i] - p[i-1]));
				return f;
			}
		}
		return f;
	}
	
	/// <summary>
	/// Returns 0 with no controlling part.
	/// </summary>
	public override float getControlData(float channel) {
		if(controllingPart == null) {
			if(debug == 1) Debug.Log("SimReceiver " + name + " ch=" + channel + " controllingPart is NULL");
			return 0;
		}
		
		//if no control to the part, use original value
		channelValue = 0;
		// Cars and boats always get the raw value, and disabled control passes the raw value
		// through. An aircraft with a controlMode other than 0 or 1 gets 0.
		if(controlMode == 0 || mctx.modelType == Context.M_CAR || mctx.modelType == Context.M_BOAT) {
			channelValue = controllingPart.getControlData(channel);
		}
		
		// aux-pilot is on, receive and adjust control axis
		if(controlMode == 1) {
			// Channels other than 1, 2, 3, 4 and 6 pass through; those five get the last stored
			// controller outputs.
			channelValue = controllingPart.getControlData(channel);
			
			// aileron channel
			if(channel == 1) {
				channelValue = aCtl;
			}
			
			// elevator channel
			if(channel == 2) {
				channelValue = eCtl;
			}
			
			// thorttle channel
			if(channel == 3) {
				channelValue = tCtl;
			}
			
			// rudder channel
			if(channel == 4) {
				channelValue = rCtl;
			}

			if(channel == 6) {
				channelValue = pCtl;
			}
		}
		return channelValue;
	}
}
