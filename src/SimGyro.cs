/*
 * Simulates a gyro part that reads a command from another part's control channel. It combines that
 * command with the body's angular velocity about one chosen axis through an AxisGyro, and
 * publishes the result, clamped to -1..1, as its single output channel. Start loads the input
 * names, gains, axis and version from parameters. findControllingPart links inputs by matching
 * name and type, so it finds the configured parts only when called after Start; before that the
 * names are still "none". FixedUpdate then pulls the input and refreshes the signal each step.
 */
using System;
using UnityEngine;

public class SimGyro : SimPart {
	/// <summary>
	/// Last clamped output; getControlData returns it, negated when reverseDirection is nonzero.
	/// </summary>
	private float controlSignal;
	private float controlData1;
	private float controlData2;
	private ControlDataInterface controllingPart1;
	private ControlDataInterface controllingPart2;
	private float gyroControlGain;
	private float reverseDirection;

	private AxisGyro gyroX = new AxisGyro("X-Axis");
	private AxisGyro gyroY = new AxisGyro ("Y-Axis");
	private AxisGyro gyroZ = new AxisGyro ("Z-Axis");

	private float input1Chanel = 1;
	private string input1Name = "none";
	private string input1Type = "none";

	private float input2Chanel = 1;
	private string input2Name = "none";
	private string input2Type = "none";

	private float softwareVersion = 1.0f;


	private float pi2 = 2 * Mathf.PI;
	private float gyroRateGain = 1.0f;
	private float gyroHeadingHoldGain = 1.0f;
	private float enableControlMix = 1.0f;
	private float enableHeadingHoldMix = 1.0f;
	private float resolutionMaxRotationsPerSec = 5.0f;
	private float resolutionMinRotationsPerSec =  0.0002f;
	private float headingHoldMaxRotationsPerSec = 2.0f;
	private float headingHoldRangeDegree = 30.0f;
	private string gyroAxis = "y";
	/// <summary>
	/// 0, 1 or 2 selects X, Y or Z; it stays at 1 when gyroAxis is not one of those letters.
	/// </summary>
	private float gyroAxisVal = 1;
	Vector3 normVect = new Vector3();



	public SimGyro (string t, string n) : base(t, n) {
	}

	/// <summary>
	/// Clears all three axis states, even though FixedUpdate advances only the selected one.
	/// </summary>
	public void reset () {
		gyroX.reset ();
		gyroY.reset ();
		gyroZ.reset ();
	}



	public override float getNumberOfChannels() {
		return 1;
	}




	/// <summary>
	/// Only channel 1 carries data; any other channel reads 0.
	/// </summary>
	public override float getControlData (float channel) {
		if(channel == 1) {
			if(this.reverseDirection == 0) {
				return controlSignal;
			}
			return -controlSignal;
		}
		return 0;
	}
		

	/// <summary>
	/// Each match overwrites the previous one, so the last matching entry in the array wins; with
	/// no match, any earlier link is kept.
	/// </summary>
	public override void findControllingPart(ControlDataInterface[] parts) {
		if(debug == 1) {Debug.Log("SimGyro: findControllingPart:  name=" + this.name + " inputName,Type="+input1Name+" "+input1Type);}
		if(parts == null) {
			return;
		}
			for(int ii=0; ii<parts.Length; ii++) {
			if(debug == 1) {Debug.Log("cpart name=" + parts[ii].name + " type=" + parts[ii].type);}
				if(parts[ii].name == input1Name && parts[ii].type == input1Type) {
					controllingPart1 = parts[ii];
					if(debug == 1) {Debug.Log ("FOUND cpart name=" + parts[ii].name + " type=" + parts[ii].type);}
				}
				if(parts[ii].name == input2Name && parts[ii].type == input2Type) {
					controllingPart2 = parts[ii];
				}
			}
	}


	public override void FixedUpdate (float dt) {
	
		// Without a linked part, the previous input value is reused.
		if(controllingPart1 != null) {
			controlData1 = controllingPart1.getControlData(input1Chanel);
		}
		if(controllingPart2 != null) {
			controlData2 = controllingPart2.getControlData(input2Chanel);
		}
		if(gyroAxisVal == 0) {
		// Rotation limits go from rotations per second to rad/s by 2 PI (5 becomes about 31.4),
		// and the hold range goes from degrees to radians (30 becomes about 0.524).
		controlSignal = gyroX.updateGyroAxis(
		softwareVersion,
		dt,controlData1, mctx.localAngularVelocity.x, resolutionMinRotationsPerSec * pi2, 
			resolutionMaxRotationsPerSec * pi2, headingHoldMaxRotationsPerSec*pi2, headingHoldRangeDegree*pi2/360.0f, gyroControlGain, 
			gyroRateGain, gyroHeadingHoldGain, enableControlMix, enableHeadingHoldMix);
		}
		if(gyroAxisVal == 1) {
		// The Y-axis rate is passed negated, unlike X and Z.
		controlSignal = gyroY.updateGyroAxis(
		softwareVersion,
		dt,controlData1, -mctx.localAngularVelocity.y, resolutionMinRotationsPerSec * pi2, 
			resolutionMaxRotationsPerSec * pi2, headingHoldMaxRotationsPerSec*pi2, headingHoldRangeDegree*pi2/360.0f, gyroControlGain, 
			gyroRateGain, gyroHeadingHoldGain, enableControlMix, enableHeadingHoldMix);
		}
		if(gyroAxisVal == 2) {
		controlSignal = gyroZ.updateGyroAxis(
		softwareVersion,
		dt,controlData1, mctx.localAngularVelocity.z, resolutionMinRotationsPerSec * pi2, 
			resolutionMaxRotationsPerSec * pi2, headingHoldMaxRotationsPerSec*pi2, headingHoldRangeDegree*pi2/360.0f, gyroControlGain, 
			gyroRateGain, gyroHeadingHoldGain, enableControlMix, enableHeadingHoldMix);
		}
		// Clamps to the -1..1 range that readers of channel 1 receive.
		if(controlSignal > 1) {
			controlSignal = 1;
		}
		if(controlSignal < -1) {
			controlSignal = -1;
		}
		if(debug == 1) {
			string foundStr=string.Empty;
			if(controllingPart1 != null) {
				foundStr="Found:";
			} else {
				foundStr="Not Found:";
			}
				
	
			Debug.Log("gyro "+this.name + " input=" +controlData1 + " output: "+controlSignal+ " Input: "+foundStr+" "+input1Name+" "+input1Type+" "+gyroAxisVal);
		}
	}



	public override void Start () {
		base.Start ();

			// The names and types read here are what findControllingPart later matches against.
			input1Chanel = pr.getParamNum(input1Chanel, "input1Chanel");
			input1Name = pr.getParamVal(input1Name, "input1Name");
			input1Type = pr.getParamVal(input1Type, "input1Type");

			input2Chanel = pr.getParamNum(input2Chanel, "input2Chanel");
			input2Name = pr.getParamVal(input2Name, "input2Name");
			input2Type = pr.getParamVal(input2Type, "input2Type");

			resolutionMaxRotationsPerSec = pr.getParamNum(resolutionMaxRotationsPerSec, "resolutionMaxRotationsPerSec");
			resolutionMinRotationsPerSec = pr.getParamNum(resolutionMinRotationsPerSec, "resolutionMinRotationsPerSec");
			headingHoldMaxRotationsPerSec = pr.getParamNum(headingHoldMaxRotationsPerSec, "headingHoldMaxRotationsPerSec");
			headingHoldRangeDegree  = pr.getParamNum(headingHoldRangeDegree , "headingHoldRangeDegree");
			// gyroControlGain and reverseDirection have no initializer, so they start at 0 before
			// these reads.
			gyroControlGain = pr.getParamNum(gyroControlGain,"gyroControlGain");
			gyroRateGain = pr.getParamNum(gyroRateGain,"gyroRateGain");
			gyroHeadingHoldGain = pr.getParamNum(gyroHeadingHoldGain,"gyroHeadingHoldGain");
			enableControlMix = pr.getParamNum(enableControlMix,"enableControlMix");
			enableHeadingHoldMix = pr.getParamNum(enableHeadingHoldMix,"enableHeadingHoldMix");
		gyroAxis = pr.getParamVal (gyroAxis, "gyroAxis");
		reverseDirection = pr.getParamNum (reverseDirection, "reverseDirection");
		softwareVersion = pr.getParamNum (softwareVersion, "softwareVersion");

		// Both cases are accepted; any other string leaves the axis at Y.
		if (gyroAxis == "x" || gyroAxis == "X") {
			gyroAxisVal = 0;
		}
		if (gyroAxis == "y" || gyroAxis == "Y") {
			gyroAxisVal = 1;
		}
		if (gyroAxis == "z" || gyroAxis == "Z") {
			gyroAxisVal = 2;
		}
		// Only versions 1 and 2 are kept; any other value falls back to 1.
		if (softwareVersion != 1.0f && softwareVersion != 2.0f) {
			softwareVersion = 1.0f;
		}
		Debug.Log("SimSGyro: Start: debug=" + debug);

	}
}
