/*
 * Static propeller helpers that convert between pitch in inches, pitch angle and advance per
 * revolution, and estimate thrust and shaft torque from blade angle, rpm and airspeed using an
 * Airfoil's lift and drag coefficients. Thrust and torque both work out the inflow angle from the
 * advance per revolution and subtract it from the blade angle. They then scale the airfoil
 * coefficients by a term in rpm squared and diameter to the fourth. Horsepower and unit helpers
 * build on the torque result.
 */
using UnityEngine;

public class PropCalc {

	public PropCalc() {
	}

	public static float debug=0;

	/// <summary>
	/// Angle of the helix traced at the blade tip, the arctangent of pitch over circumference; a 10
	/// in diameter with 5 in pitch gives atan(5/31.42), about 0.158 rad.
	/// </summary>
	public static float getPitchRad(float diamInch, float pitchInch) {
		float pitchRad = (float)System.Math.Atan (pitchInch / (diamInch * System.Math.PI));
		return pitchRad;
	}


	public static float getPitchDegree(float diamInch, float pitchInch) {
		float pitchRad = (float)System.Math.Atan (pitchInch / (diamInch * System.Math.PI));
		pitchRad = (float)(180.0 * (pitchRad / System.Math.PI));
		return pitchRad;
	}


	/// <summary>
	/// Inverse of getPitchDegree: tangent of the angle times the circumference, so 45 degrees on a
	/// 10 in prop gives about 31.4 in.
	/// </summary>
	public static float getPitchInch(float diamInch, float degree) {
		degree = (float)(degree / 180.0f *  System.Math.PI);
		float pitchInch = (float)(System.Math.Tan (degree) * diamInch * System.Math.PI);
		return pitchInch;
	}

	public static float getCoefLift(float inp, float[] curve) {
		// Maps an angle in radians from 0..PI/2 onto 0..1 and clamps it, so the curve samples are
		// spaced evenly across a quarter turn.
		inp = inp *2 / Mathf.PI;

			if(inp>1.0f) {
				inp = 1.0f;
			}
			if(inp<0.0f) {
				inp = 0.0f;
			}
			if(curve == null) {
				return inp;
			}
			int count = curve.Length;
			if(count == 0) {
				return inp;
			}
			if(count == 1) {
				inp = curve[0];	
			} else {
				// Linear interpolation between neighbouring samples; with 5 samples and a
				// normalized 0.3, pp is 1.2 and the result is curve[1] plus 0.2 of the step to
				// curve[2]. A normalized 1.0 lands exactly on the last index and is read directly,
				// because there is no sample after it.
				float pp = inp * (count-1);
				int ppi = (int)System.Math.Floor(pp);
				if(ppi == count-1) {
					inp = curve[count-1];
				}
				else {
					inp = curve[ppi] + (curve[ppi+1] - curve[ppi])*(pp-ppi);
				}
			}
	
			return inp;	
	}


		// Return relative pitch.
	// if positive, greater pitch angle, more drag
	// if negative, less pitch angle. less drag.
	public float getRelativePropPitch (float pitchInch, float rpm, float speed) {
		// Positive when the set pitch exceeds the distance actually advanced per revolution at
		// this speed and rpm.
		float actualpitch = getPropPitchInch (speed, rpm);
		float relPitch = pitchInch - actualpitch;// relative pitch

		return relPitch;
	}

	public float getRelativePropPitchDeg (float diam, float pitchDeg, float rpm, float speed) {
		float actualpitch = getPropPitchInch (speed, rpm);
		float actualpitchdeg = getPitchDegree (diam, actualpitch);
		float relPitch = pitchDeg - actualpitchdeg;// relative pitch

		return relPitch;
	}



	public static float getPropSpeedMS(float pitchInch, float  rpm) {
		// Inches per minute times 60/63360 gives mph, then mph becomes m/s; 10 in at 6000 rpm
		// gives about 56.8 mph, or 25.4 m/s.
		float MPH = pitchInch * rpm * 0.000947f;
		float MS = MPH * 0.44704f;
		return MS;
	}



	public static float getPropPitchInch(float speedMs, float  rpm) {

		// Near-zero rpm would divide by zero, so a fixed 1000 is returned instead, signed by the
		// direction of travel.
		if(System.Math.Abs (rpm) < 0.1f) {
			if(speedMs >= 0) {
				return 1000;// inches per rev.  Should be very large.
			}
			return -1000;// inches per rev.  Should be very large.
		}
		// Metres per revolution, then inches; 25.4 m/s at 6000 rpm is 0.254 m, about 10 in.
		float ms = speedMs / (rpm / 60.0f);
		float pitchInch = ms * 39.37f; // meters to inches.  per rev
		return pitchInch;
	}




	// getPropThrustNt(float diamInch:	inches, float deg: Degrees   rpm  apm
	public static float getPropThrustNt (float diamInch, float deg, float rpm, 
		float propLiftAdjustment, float propSpeedMs, Airfoil wing) {


		// Every later step, including getPitchDegree, uses this scaled diameter rather than the
		// full one.
		diamInch = diamInch * 0.75f;// effective distance from center

		float coef = 5.0835492e-11f;
		// Grows with rpm squared and diameter to the fourth, so doubling rpm quadruples it.
		float maxpush = propLiftAdjustment * coef * rpm * rpm * diamInch * diamInch * diamInch * diamInch;

		float actualpitch = getPropPitchInch(propSpeedMs, rpm);	
		float actualpitchdeg = getPitchDegree(diamInch, actualpitch);
		// Blade angle of attack: the set blade angle minus the inflow angle from the current
		// advance.
		float relativeangle = deg - actualpitchdeg;

		float propDeg = actualpitchdeg;
		float angleRad = propDeg * Mathf.PI/180.0f;

		// Lift is projected onto the axis by the cosine of the inflow angle, and drag opposes it
		// by the sine.
		float lift =  (float)System.Math.Cos(angleRad) *  wing.computeLiftCoef (relativeangle)  * maxpush;
		float drag =  -(float)System.Math.Sin(angleRad) * ( wing.computeDragCoef(relativeangle) * maxpush);


		float push = lift + drag;
		maxpush = push;

		// Squaring rpm loses the direction of rotation, so the sign is restored here.
		if(rpm < 0) {
			maxpush = -maxpush ;
		}

		if(float.IsInfinity(maxpush) == true) {
			maxpush = 0;
		}

		return maxpush;
	}



	public static float getPropTorque (float diamInch, float deg, float rpm, 
		float propDragAdjustment, float propInducedDragAdjustment, float propSpeedMs, Airfoil wing) {

		diamInch = diamInch * 0.75f;

		float coef = 5.0835492e-11f;
		float maxpush = propDragAdjustment * coef * rpm * rpm * diamInch * diamInch * diamInch * diamInch;

	


		float actualpitch = getPropPitchInch(propSpeedMs, rpm);
	
		float actualDeg = getPitchDegree(diamInch, actualpitch);
		float relangle = deg - actualDeg;

		float propDeg = actualDeg;

		float inducRot = 0;
		// Induced drag is added only above 60 rpm; dividing by rpm squared cancels the rpm squared
		// in maxpush, so the term depends on diameter squared and the adjustments.
		if(System.Math.Abs(rpm) > 60) {
			inducRot = maxpush * 2 * 100000000.0f * 0.1f * propInducedDragAdjustment / (rpm * rpm * diamInch * diamInch) ;
		}


		float angleRad = propDeg * Mathf.PI/180.0f;
		// Below 5 degrees of inflow angle, the blade angle itself sets the split between lift and
		// drag.
		if(System.Math.Abs(actualDeg) < 5 ) {
			// use prop blade angle
			angleRad = deg * Mathf.PI/180.0f;
		}

		// Here lift uses the sine and drag the cosine, the opposite projection from thrust, which
		// gives the components in the plane of rotation.
		float lift = (float)System.Math.Sin(angleRad) * wing.computeLiftCoef(relangle ) * maxpush;
		float drag = (float)System.Math.Cos(angleRad) * ( wing.computeDragCoef(relangle) * maxpush);


		float torque = lift + drag;



		torque = torque + inducRot;
		// At low rpm with real airflow, the computed torque is replaced by a term linear in blade
		// angle and airspeed, signed against forward speed; 20 degrees at 10 m/s gives -4.67.
		if(System.Math.Abs(rpm) < 360 && System.Math.Abs(propSpeedMs) > 1.0f) {
			torque = 2.1f * deg * System.Math.Abs (propSpeedMs) / 90f;
			if(propSpeedMs >0) {
				torque = -torque;
			}
	
		}

		// The sign flips only below -360 rpm; between -360 and 0 the result keeps the sign worked
		// out above.
		if(rpm < -360) {
			torque = -torque ;
		}



		maxpush = torque;
		float distfromSurfacetoCenterFeet = diamInch/2;
		// Divided by 4.4394 and multiplied by half the scaled diameter in feet; a 10 in prop uses
		// 3.75 in, which is 0.3125 ft.
		maxpush = (maxpush / 4.4394f) *  (distfromSurfacetoCenterFeet / 12.0f); 



		if(float.IsInfinity(maxpush) == true) {
			maxpush = 0;
		}


		return maxpush;
	}


	public static float getPropHP (float diamInch, 
		float pitchDeg, float rpm, float propDragAdjustment, float propInducedDragAdjustment, float propSpeedMs, Airfoil wing) {
		float torque = getPropTorque (diamInch, pitchDeg, rpm
			                , propDragAdjustment, propInducedDragAdjustment,  propSpeedMs,  wing);


		// Horsepower from lb-ft torque: torque times rpm over 5252.
		float hp = (torque * rpm) / 5252.0f;
		return hp;
	}


	public static float getHPFromTorque(float t, float rpm) {
		float hp = (t * rpm) / 5252.0f;

		return hp;		
	}


	public static float getTorqueFromHP(float hp, float rpm) {
		// Returns 0 for rpm below 0.1, which includes any negative rpm; 100 hp at 5252 rpm gives
		// 100.
		if(rpm < 0.1f)
			return 0;
		float torque = hp*5252/rpm;
		return torque;
	}


	public static float getNtFromLb(float l) {
		return l * 4.445213f;
	}

	public static float getLbFromNt(float n) {
		return n / 4.445213f;
	}
}
