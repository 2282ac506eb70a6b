/*
 * Models a flybar whose tilt lags behind the body it spins with. Each update adds the step's
 * rotation to rotDistance, moves the flybar's own orientation fbRotDistance toward it with a
 * first-order lag of dt/delayCoef, and keeps the difference, xAngle and zAngle, within plus or
 * minus tiltAngleMax. getNormal, getXAngle and getZAngle read those angles as left by the last
 * update.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PhysicsFlyBar : MonoBehaviour
{
	private float xAngle = 0;   // angle of inclination on X relative rotDistance
	private float zAngle = 0;
	private float xSwashAngle = 0;
	private float zSwashAngle = 0;
	private Vector3 rotSpd = new Vector3();  // rotSpd/dt = rot / sec
	private float dt;
	
	/// <summary>
	/// Stored in radians; 0.5 is about 28.6 degrees.
	/// </summary>
	private float tiltAngleMax = 0.5f;
	
	private Vector3 rotDistance = new Vector3();
	
	// following object on global position after inertia delay
	private Vector3 fbRotSpd = new Vector3();
	private Vector3 fbRotDistance = new Vector3();
	
	private float oneDeg = (float)Math.PI/180.0f;
	private float delayCoef = 0.3f;
	
	private Vector3 normVect = new Vector3();
	
	
	public PhysicsFlyBar ()
	{
		init();
	}
	
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	public void init()
	{
		rotSpd = rotSpd * 0;
		rotDistance = rotDistance * 0;
		fbRotSpd = fbRotSpd * 0;
		fbRotDistance = fbRotDistance * 0;
		xAngle = 0;
		zAngle = 0;
	}


	// swash angles are the swash plate angles transferred into matching degrees
	public void updateV3(float dt, Vector3 rotSpdForDeltaTime, float xSwashAngle1, float zSwashAngle1, float delay)
	{
		delayCoef = delay;
		xSwashAngle = -xSwashAngle1;
		zSwashAngle = -zSwashAngle1;
		rotSpd = rotSpdForDeltaTime;
		this.dt = dt;
		
		rotDistance = rotDistance + rotSpd;

		// Each step closes dt/delayCoef of the gap: with dt 0.02 and delay 0.3 the flybar moves a
		// fifteenth of the way, and dt equal to delay jumps straight to the target.
		fbRotDistance.x = fbRotDistance.x + (rotDistance.x + xSwashAngle1 - fbRotDistance.x) * dt/delayCoef;
		fbRotDistance.z = fbRotDistance.z + (rotDistance.z + zSwashAngle1 - fbRotDistance.z) * dt/delayCoef;
		
		// Keeps the flybar within tiltAngleMax of the body on each axis before the tilt is taken
		// as their difference.
		if (fbRotDistance.x > rotDistance.x + tiltAngleMax)
			fbRotDistance.x = rotDistance.x + tiltAngleMax;
		if (fbRotDistance.x < rotDistance.x - tiltAngleMax)
			fbRotDistance.x = rotDistance.x - tiltAngleMax;
		if (fbRotDistance.z > rotDistance.z + tiltAngleMax)
			fbRotDistance.z = rotDistance.z + tiltAngleMax;
		if (fbRotDistance.z < rotDistance.z - tiltAngleMax)
			fbRotDistance.z = rotDistance.z - tiltAngleMax;
		
		xAngle = rotDistance.x - fbRotDistance.x;
		zAngle = rotDistance.z - fbRotDistance.z;

		if (xAngle > tiltAngleMax)
			xAngle = tiltAngleMax;
		if (xAngle < -tiltAngleMax)
			xAngle = -tiltAngleMax;
		if (zAngle > tiltAngleMax)
			zAngle = tiltAngleMax;
		if (zAngle < -tiltAngleMax)
			zAngle = -tiltAngleMax;
	}

	// swash angles are the swash plate angles transferred into matching degrees
	public void update(float dt, Vector3 rotSpdForDeltaTime, float xSwashAngle1, float zSwashAngle1, float delay)
	{
		delayCoef = delay;
		xSwashAngle = -xSwashAngle1;
		zSwashAngle = -zSwashAngle1;
		rotSpd = rotSpdForDeltaTime;
		this.dt = dt;
		
		rotDistance = rotDistance + rotSpd;
		
		if (fbRotDistance.x > rotDistance.x + tiltAngleMax)
			fbRotDistance.x = rotDistance.x + tiltAngleMax;
		if (fbRotDistance.x < rotDistance.x - tiltAngleMax)
			fbRotDistance.x = rotDistance.x - tiltAngleMax;
		if (fbRotDistance.z > rotDistance.z + tiltAngleMax)
			fbRotDistance.z = rotDistance.z + tiltAngleMax;
		if (fbRotDistance.z < rotDistance.z - tiltAngleMax)
			fbRotDistance.z = rotDistance.z - tiltAngleMax;
		
		xAngle = rotDistance.x - fbRotDistance.x;
		zAngle = rotDistance.z - fbRotDistance.z;

		// Here the lag acts on the tilt itself, pulling it toward the negated swash angle: xAngle
		// 0.2, swash 0, dt 0.02 and delay 0.3 give 0.2 - 0.2 × 0.0667, about 0.187.
		xAngle = xAngle - (xAngle - xSwashAngle) * dt/delayCoef;
		zAngle = zAngle - (zAngle - zSwashAngle) * dt/delayCoef;



		if (xAngle > tiltAngleMax)
			xAngle = tiltAngleMax;
		if (xAngle < -tiltAngleMax)
			xAngle = -tiltAngleMax;
		if (zAngle > tiltAngleMax)
			zAngle = tiltAngleMax;
		if (zAngle < -tiltAngleMax)
			zAngle = -tiltAngleMax;
		
		// Rewrites the flybar orientation from the clamped tilt so the next step starts from a
		// consistent state.
		fbRotDistance.x = rotDistance.x - xAngle;
		fbRotDistance.z = rotDistance.z - zAngle;
	}
	
	public void setDelay(float x)
	{
		delayCoef = x;
	}

	/// <summary>
	/// Not normalised; at zero tilt it is (0, 0.5, 0), and tilt on z shows up on x while tilt on x
	/// shows up on negative z.
	/// </summary>
	public Vector3 getNormal()
	{
		normVect.x = zAngle * 2.0f;
		normVect.y = 0.5f;
		normVect.z = -xAngle * 2.0f;
		return normVect;
	}
	
	/// <summary>
	/// f is in degrees and is converted to radians.
	/// </summary>
	public void setMaxTiltAngleDeg(float f)
	{
		tiltAngleMax = f * oneDeg;
	}
	
	public float getMaxTiltAngleDeg()
	{
		return tiltAngleMax/oneDeg;
	}
	
	/// <summary>
	/// Because xAngle is clamped to plus or minus tiltAngleMax, the result lies between -1 and 1.
	/// </summary>
	public float getXAngle()
	{
		return xAngle/tiltAngleMax;
	}
	
	public float getZAngle()
	{
		return zAngle/tiltAngleMax;
	}
}
