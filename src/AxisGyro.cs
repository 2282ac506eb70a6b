/*
 * Turns one axis's stick input and measured rotation rate into a control signal clamped to -1..1.
 * Each update integrates the rate into rotDistance, moves a reference angle fbRotDistance, and
 * mixes stick, reference error and rate. updateFlyBarAxis makes the reference lag behind the body
 * angle plus stick. updateGyroAxis dispatches to version 1, a fixed weighted sum, or version 2,
 * which passes terms through PIDController instances. Both integrated angles persist across calls
 * until reset.
 */
using UnityEngine;

/// <summary>
/// Axis gyro.
/// </summary>

public class AxisGyro {

	private string name = string.Empty;


	private float debug;
	private float controlSignal;
	private float rotDistance;

	private float fbRotDistance;	// flyBar rot distance



	//version2
	private PIDController ratePID;

	private PIDController hhPID;

	private PIDController controlPID;
	private float controlVal;

	private float hhVal;

	private float rateVal;

	public AxisGyro(string n){
		name = n;
	}


	/// <summary>
	/// Zeroes the integrated angles and the last output; the PID controllers and their values are
	/// kept.
	/// </summary>
	public void reset(){
		rotDistance = 0;
		fbRotDistance = 0;
		controlSignal = 0;
	}

	public float updateFlyBarAxis(float dt,float rxControl,float rotXSpeedSecRad,float maxPaddleAngle,float maxFlyBarAngle,
		float massCoef)
	{
		// speed
		rotDistance = rotDistance + rotXSpeedSecRad * dt;

		rxControl=rxControl* maxPaddleAngle; //pitch angle  0.4=>20
		// This is a first-order lag: each step closes dt/massCoef of the gap to the body angle
		// plus stick, so dt 0.01 and massCoef 0.1 close 10%. The clamps below keep the gap within
		// maxFlyBarAngle.
		fbRotDistance = fbRotDistance + (rotDistance + rxControl - fbRotDistance) * dt/massCoef;
		if (fbRotDistance > (rotDistance + maxFlyBarAngle)) {
			fbRotDistance = rotDistance + maxFlyBarAngle;
		}
		if (fbRotDistance < (rotDistance - maxFlyBarAngle)) {
			fbRotDistance = rotDistance - maxFlyBarAngle;
		}

		// hh change
		controlSignal = (rotDistance - fbRotDistance) / maxFlyBarAngle;
		if (controlSignal > 1) {
			controlSignal = 1;
		}
		if (controlSignal < -1) {
			controlSignal = -1;
		}
		return controlSignal;
	}


	public float updateGyroAxis(float version,float dt,float xControl,
		float rotXSpeedSecRad,float minSpeedSecRad,float maxSpeedSecRad,
		float hhMaxSpeedSec,float xAngleMax,
		float controlGain,float rateGain,float hhGain,
		float enableControlMix,float enableHeadingHoldMix)
	{
		if (version == 1) {
			return 	updateGyroAxisV1(dt,xControl,
				rotXSpeedSecRad, minSpeedSecRad, maxSpeedSecRad,
				hhMaxSpeedSec, xAngleMax,
				 controlGain, rateGain, hhGain,
				enableControlMix, enableHeadingHoldMix);
		} else  if (version == 2) {
			return 	updateGyroAxisV2(dt,xControl,
				rotXSpeedSecRad, minSpeedSecRad, maxSpeedSecRad,
				hhMaxSpeedSec, xAngleMax,
				controlGain, rateGain, hhGain,
				enableControlMix, enableHeadingHoldMix);
		}
		// Any other version returns 0 and leaves all state untouched.
		return 0;
	}

	public float updateGyroAxisV1(float dt,float xControl,
		float rotXSpeedSecRad,float minSpeedSecRad,float maxSpeedSecRad,
		float hhMaxSpeedSec,float xAngleMax,
		float controlGain,float rateGain,float hhGain,
		float enableControlMix,float enableHeadingHoldMix)
	{

		if (rotXSpeedSecRad > maxSpeedSecRad) {
			rotXSpeedSecRad = maxSpeedSecRad;
		}
		if (rotXSpeedSecRad < -maxSpeedSecRad) {
			rotXSpeedSecRad = -maxSpeedSecRad;
		}
		// Rates below minSpeedSecRad are set to zero, so they add nothing to rotDistance.
		if (System.Math.Abs (rotXSpeedSecRad) < minSpeedSecRad) {
			rotXSpeedSecRad = 0;
		}
		// speed
		rotDistance = rotDistance + rotXSpeedSecRad * dt;

		// The reference advances at xControl times hhMaxSpeedSec per second and is held within
		// xAngleMax of rotDistance, which keeps controlHeadingHold in -1..1.
		fbRotDistance = fbRotDistance + xControl * dt * hhMaxSpeedSec*1;
		if (fbRotDistance > (rotDistance + xAngleMax)) {
			fbRotDistance = rotDistance + xAngleMax;
		}
		if (fbRotDistance < (rotDistance - xAngleMax)) {
			fbRotDistance = rotDistance - xAngleMax;
		}

		// hh change
		float controlHeadingHold = (fbRotDistance - rotDistance) / xAngleMax;

		// The mix-in factors shrink the rate gain as the stick or the hold error grows; a zero
		// hhGain or a zero enable flag forces the matching factor to 1.
		float rateMixIn = 1 - System.Math.Abs (xControl);
		float hhMixIn = 1 - System.Math.Abs (controlHeadingHold);
		if (hhGain == 0) {
			hhMixIn = 1;
		}
		if (enableControlMix == 0) {
			rateMixIn = 1;
		}
		if (enableHeadingHoldMix == 0) {
			hhMixIn = 1;
		}

		// mixer
		rateGain=rateMixIn * hhMixIn * rateGain;
		// Each term is weighted 0.33 and the rate is divided by 2 * 3.14. With stick 0,
		// controlHeadingHold 0.5, hhGain 1 and no rotation, the signal is 0.165.
		controlSignal=xControl * controlGain * 0.33f +
			controlHeadingHold * hhGain * 0.33f +
			(-rotXSpeedSecRad) / (2 * 3.14f) * rateGain * 0.33f;

		if (controlSignal > 1) {
			controlSignal = 1;
		}
		if (controlSignal < -1) {
			controlSignal = -1;
		}
		return controlSignal;
	}

	public float updateGyroAxisV2(float dt,float xControl,
		float rotXSpeedSecRad,float minSpeedSecRad,float maxSpeedSecRad,
		float hhMaxSpeedSec,float xAngleMax,
		float controlGain,float rateGain,float hhGain,
		float enableControlMix,float enableHeadingHoldMix)
	{
		// Controllers are created on the first version 2 call and reused on later calls.
		if (ratePID == null) {
			ratePID = new PIDController ();
			rateVal = 0;
		}
		if (hhPID == null) {
			hhPID = new PIDController ();
			hhVal = 0;	
		}
		if (controlPID == null) {
			controlPID = new PIDController ();
			controlVal = 0;	
		}
		if (rotXSpeedSecRad > maxSpeedSecRad) {
			rotXSpeedSecRad = maxSpeedSecRad;
		}
		if (rotXSpeedSecRad < -maxSpeedSecRad) {
			rotXSpeedSecRad = -maxSpeedSecRad;
		}
		if (System.Math.Abs (rotXSpeedSecRad) < minSpeedSecRad) {
			rotXSpeedSecRad = 0;
		}
		// speed
		rotDistance = rotDistance + rotXSpeedSecRad * dt;

		fbRotDistance = fbRotDistance + xControl * dt * hhMaxSpeedSec*1;
		if (fbRotDistance > (rotDistance + xAngleMax)) {
			fbRotDistance = rotDistance + xAngleMax;
		}
		if (fbRotDistance < (rotDistance - xAngleMax)) {
			fbRotDistance = rotDistance - xAngleMax;
		}

		// hh change
		float controlHeadingHold = (fbRotDistance - rotDistance) / xAngleMax;

		float rateMixIn = 1 - System.Math.Abs (xControl);
		// Unlike version 1, both mix-in factors here follow the stick.
		float hhMixIn = 1 - System.Math.Abs (xControl);
		if (enableControlMix == 0) {
			rateMixIn = 1;
		}
		if (enableHeadingHoldMix == 0) {
			hhMixIn = 1;
		}

		// mixer
		rateGain=rateMixIn  * rateGain;
		hhGain=hhMixIn * hhGain;

		// hhGain, already scaled by its mix-in, sets both PID gains and also multiplies the PID
		// output in the sum below.
		hhPID.pGain = hhGain;
		hhPID.iGain = 0;
		hhPID.dGain = hhGain;
		hhVal=hhPID.updatePID (controlHeadingHold,  rotDistance);

		ratePID.pGain = rateGain;
		ratePID.iGain = 0;
		ratePID.dGain = 0;
		// The rate is divided by hhMaxSpeedSec to put it in stick units before it is compared with
		// xControl.
		rateVal=ratePID.updatePID (xControl-rotXSpeedSecRad/hhMaxSpeedSec, 
			xControl*1);


		controlVal=xControl;

		controlSignal= controlVal * controlGain * 1.0f +
			hhVal*hhGain * 1.0f +
			rateVal*rateGain * 1.0f;

		if (controlSignal > 1) {
			controlSignal = 1;
		}
		if (controlSignal < -1) {
			controlSignal = -1;
		}
		return controlSignal;
	}



	public float getControlSignal(){
		return controlSignal;
	}

}
