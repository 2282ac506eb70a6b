/*
 * Steers a model toward a horizontal heading picked by swipes, and plays timed climb and dive
 * input curves. On each physics step, FixedUpdate waits until the context, its control object and
 * the world and swipe controls all exist. It then registers itself with the world control and lets
 * CheckSwipe update the heading or restart a timer. Finally it measures the signed angle from the
 * model's velocity to that heading and writes control axes through ctx.ctl.setAxis.
 */
using System;
using UnityEngine;
public class AutoPilot : MonoBehaviour
{
	Vector3 dir;
	private Context ctx = null;

	private float dirAngle;
	private float acc1;
	private float acc2;
	private float flyTime = 0;
	private float diveTime = 0;

	private PIDController pid= new PIDController();

	private Vector3 toDir = new Vector3(1,0,0);
	private Vector3 toDir1 = new Vector3(1,0,0);
	private Vector3 xDir = new Vector3(1,0,0);
	private int i = 0;
	private Quaternion rot;
	private int rotStep=90;
	/// <summary>
	/// Net count of right swipes, never wrapped, so four right swipes give 360 degrees, the same
	/// heading as none.
	/// </summary>
	private int dirInd = 0;
	private float toDirAngle;
	public float controlOn = 0;

   	private float flyTime1 = 1;
   	private float diveTime1 = 1;

	private float one1 = 0;
	private int k=0;

	void Start()
   	{
		ctx = Context.getContext();
		Debug.Log("autoPilot start");
	}


   	 void FixedUpdate()
   	 {

		if (ctx == null)
		{
			return;
		}
		if (ctx.ctl == null)
		{
			return;
		}
		if (ctx.getGX()==null)
		{
			return;
		}
		if (ctx.getGX().getWorldControl()==null)
		{
			return;
		}
		if (ctx.getGX().getSwipeControl()==null)
		{
			return;
		}
		
		ctx.getGX().getWorldControl().setAutoPilot(this);
		CheckSwipe();
		
		dir = ctx.model.GetComponent<Rigidbody>().velocity;

		// This uses the full velocity, before the vertical part is removed; below 1 unit/s the
		// rest of the step is skipped, so the climb and dive timers pause and their axes keep
		// their last values.
		if (dir.magnitude<1)
		{
			return;
		}
		dir.y = 0;
		dir.Normalize();

		dirAngle = Vector3.Angle(dir, toDir);

		// Vector3.Angle is unsigned (0 to 180), so the y sign of the cross product supplies the
		// turn side.
		if (Vector3.Cross(dir, toDir).y < 0)
		{
			dirAngle = -dirAngle;
		} 
		
		float dirError = dirAngle;

		if (dirError > 30)
		{
			dirError = 30;
		}
		if (dirError < -30)
		{
			dirError = -30;
		}

		// Errors of 30 degrees or more saturate at ±1; an error of 15 degrees gives 0.5.
		dirError /= 30;
		
		float pidOutput = pid.updatePID(dirError, dirError);
		
		
		Vector3 acc = Input.acceleration;

		if (ctx.getGX().getControlSource()==2)
		{
			ctx.ctl.setAxis(1, 1.5f*acc.x);
		}
		acc1 = -acc.y;
		if (acc1 > 1)  
		{
			acc1 = 1;
		}
		if (acc1 < -1)
		{
			acc1 = -1;
		}
		
		acc2 = acc1*100;

		// dt is half the whole climb time, as for the dive below.
		float dt = 0.5f*flyTime1;
		flyTime  = flyTime - Time.fixedDeltaTime;
		if (flyTime > dt)
		{
			ctx.ctl.setAxis(6, 0.4f);
		}
		else if (flyTime > 0)
		{
			ctx.ctl.setAxis(6, flyTime/dt-1);
			
		}
		else
		{
			ctx.ctl.setAxis(6, -1);
		}
		
		dt = 0.5f*diveTime1;
		diveTime = diveTime - Time.fixedDeltaTime;
		if (diveTime > dt)
		{
			ctx.ctl.setAxis(7, 1);
			ctx.ctl.setAxis(2, 0.1f);
			
		}
		else if (diveTime > 0)
		{
			// Ramps axis 7 from 1 to -1 while axis 2 stays at 0.1 until the timer ends; with 0.25
			// s left, (0.25/0.5)*2 - 1 = 0.
			ctx.ctl.setAxis(7, (diveTime/dt)*2-1);
			
		}
		else
		{
			ctx.ctl.setAxis(7, -1);
			ctx.ctl.setAxis(2, 0);
		}
		
	}
	public void setCurrentDir()
	{
		Vector3 current = ctx.model.transform.TransformDirection(new Vector3(0,0,1));
		current.Normalize();
		current.y = 0;
		current.Normalize();
		
		toDir1 = current;
		
		toDirAngle = Vector3.Angle(toDir1, xDir);
		
		if (Vector3.Cross(toDir1, xDir).y < 0)
		{
			toDirAngle = -toDirAngle;
		} 
		
		
		Debug.Log("to dir angle="+toDirAngle+" current dir1="+toDir1+"        k="+k);
		k++;
	}
	public void setToDir(Vector3 tdir)
	{
		toDir = tdir;
	}
	
	private void CheckSwipe()
	{
		
		int sw = ctx.getGX().getSwipeControl().getSwipe();
		if (sw!=SwipeControl.SWIPE_NONE)
		{
			Debug.Log("get swipe="+sw);
		}
		if (sw==SwipeControl.SWIPE_NONE)
		{
			return;
		}
		
		if (sw==SwipeControl.SWIPE_LEFT)
		{
			
			dirInd--;
			
			// The heading is rebuilt from xDir and the absolute index each time, so rounding does
			// not build up; dirInd = 1 turns (1,0,0) into (0,0,-1).
			rot = Quaternion.Euler(0,rotStep*dirInd, 0);
			
			toDir = rot*xDir;
			toDir.Normalize();
			
		}
		if (sw==SwipeControl.SWIPE_RIGHT)
		{
			
			dirInd++;
			
			rot = Quaternion.Euler(0,rotStep*dirInd, 0);
			
			toDir = rot*xDir;
			toDir.Normalize();
			
		}
		
		if (sw==SwipeControl.SWIPE_UP)
		{
			// A swipe during a run restarts it from the full length rather than extending it.
			flyTime = flyTime1;
		}
		if (sw==SwipeControl.SWIPE_DOWN)
		{
			diveTime = diveTime1;
		}
	}
}
