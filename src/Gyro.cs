/*
 * Turns stick position and measured rotation into an output from -1 to 1. getHHPosition returns
 * the scaled gap between integrated rotation and stick-commanded target; getRatePosition compares
 * stick with the rotation change since its last call.
 */
using UnityEngine;

public class Gyro {
	private float PI = Mathf.PI;

	private float curPos = 0;
	private float targetPos = 0;

	private float dir = 0;
	private float t1, t2;

	private float gain = 2f;

	private float maxRotRate = 720f/360*2*Mathf.PI;
	
	private float oldRot = -999;

	public Gyro(){
	}


	public void reset() 
	{
		curPos = 0;
		targetPos = 0;
	}

	public void setGain(float g) 
	{
		gain = g;
	}
	
	public float getGain() 
	{
		return gain;
	}
	
	private void setMaxRotRate(float r) 
	{
		maxRotRate = r;
	}
	
	private float getMaxRotRate() 
	{
		return maxRotRate;
	}
		
	public float getHHPosition(float stickPos, float curRot, float dt) 
	{
		curPos = curPos + curRot;
		
		targetPos = targetPos + (stickPos*maxRotRate*dt);

		if(curPos < targetPos) {
			t1 = targetPos - curPos;
			dir = 1;
		}
		else {
			t1 = curPos - targetPos;
			dir = -1;
		}

		t1 = t1 / (2*PI);
				
		// A gap of π with gain 2 gives π/(2π) × 2 × 0.1 = 0.1; capping before the sign is restored
		// bounds both directions.
		t1 = t1 * gain * 0.1f;

		if(t1 > 1f) {
			t1 =  1f;
		}
				
		t1 = t1 * dir;
		return t1;	
	}

	public float getRatePosition(float stickPos, float curRot, float dt) 
	{
		float dRot = 0f;
		// -999 marks the first call, which gives dRot 0.
		if(oldRot == -999f) {
			oldRot = curRot;
		}
		else {
			dRot = oldRot - curRot;
		}
		
		oldRot = curRot;
		curPos = curPos + curRot;

		// integrate stick in time;		
		targetPos = targetPos + (stickPos*maxRotRate*dt);

		t1 = 1.0f*stickPos - (dRot/dt/50f);	
		// tune factor the gyro gain; is set to 2 by default; for intance 4 will make it faster; 1 will mke it slower
		t1 = t1 * gain * (1f/25f);
		
		if(t1 > 1) {
			t1 =  1f;
		}
		if(t1 < -1) {
			t1 =  -1f;
		}
		return t1;	
	}


}
