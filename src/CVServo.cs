/*
 * Simulated servo that moves its position toward the stick value at a limited speed and keeps it
 * within -1..1; the ultrafast type follows the stick at once.
 */
using System;

public class CVServo
{
	private const int NORMAL_3POLE = 1;
	private const int NORMAL_5POLE = 2;
	private const int NORMAL_CORELESS = 3;
	private const int DIGITAL_5POLE = 4;
	private const int DIGITAL_CORELESS = 5;
	private const int DIRECT_ULTRAFAST = 6;

	private float deadBand;
	private int servoType;
	private float servoStartValue;


	private float servoSpeed=0.2f; // view as direct output
	private float curSpeed;
	private float curPos;

	private float tCurrent;
	private float tDist;
	private float tAcc;

	/// <summary>
	/// The defaults are the coreless type and a speed of 0.17.
	/// </summary>
	public CVServo(){
		setServoType(NORMAL_CORELESS);
		setServoSpeed (0.17f);
	}

	public void  setServoSpeed(float t){
		servoSpeed = t;
	}

	public void setPosition(float t){
		curPos= t;
	}

	public float getServoType(){
		return servoType;
	}

	public void setServoType(int type)
	{
		servoType = type;
	}

	// dir -1 or 1
	public float getPosition(float stickPos,float dt)
	{
		if (servoType == DIRECT_ULTRAFAST) {
			curPos = stickPos;
			if (curPos > 1) {
				curPos = 1;
			}
			if (curPos < -1) {
				curPos = -1;
			}
			return curPos;
		}
		// A zero time step leaves the position unchanged.
		if (dt==0) {
			return curPos;
		}
		float dir = 1;
		if (curPos > stickPos) {
			dir = -1;
		}
		// if close dT/5
		if (System.Math.Abs(curPos - stickPos) < dt/servoSpeed) {
			dir=10 * dir*System.Math.Abs(curPos-stickPos);		// slow pos
		}


		curPos = curPos + dir * dt/servoSpeed;

		if (curPos > 1) {
			curPos = 1;
		}
		if (curPos < -1) {
			curPos = -1;
		}
		return curPos;
	}

	public void reset(){
		curSpeed = 0;
		curPos = 0;
	}
}
