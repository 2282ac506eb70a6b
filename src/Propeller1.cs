/*
 * Turns one controller channel into thrust on the root model's Rigidbody, shaped by the
 * propeller's speed along its axis, and writes rpm, the prop level and the water level into
 * ModelContext. Fluid-volume messages track whether the prop is under water; for boats, thrust
 * fades as the prop rises above the surface. The audio pitch follows rpm, and optional damping
 * forces oppose the body's spin on each axis.
 */
using UnityEngine;
using System;


public class Propeller1 : MonoBehaviour
{

    private Context ctx;
    private ModelContext mctx;

    public bool reverse = false;

    public float angle;
    public float thrust;
    private float f;

    public int channel = 3;

    public Vector3 liftVect = new Vector3(0,1,0);
    private Vector3 localLiftVect;
    public Vector3 worldLiftVect;
    private Vector3 localLiftPos;
    private Vector3 worldLiftPos;

    private Vector3 localLiftVect1;
    public Vector3 worldLiftVect1;
    private Vector3 localLiftPos1;
    private Vector3 worldLiftPos1;

    private Vector3 vRot;

    public float propDampCoef = 0; //if !=0: antitorque, prop helicopter,multirotors 


    public float optSpeed = 10; //hydro
    public float maxSpeed = 25;
    private float optSpeed1 = 10; //hydro
    private float maxSpeed1 = 20;

    public float thrustZero = 6; //hydro
    public float thrustOpt = 9.8f;

    public float pitchCoefMax = 1.2f;
    public float pitchCoefMin = 0.9f;

    private float waterFlag = 0;
    private float waterLevel = 0;
    private int waterCount;

    private int i;

public string name = "prop";
public float propWashCoef = 1f;
 

    private Vector3 speedVect;
    private Vector3 localSpeedVect;
    private float speedMS;
    private float speedY;

    public float zRotDampCoef = 0; // roll
    public float yRotDampCoef = 0; //pitch
    public float xRotDampCoef = 0; //yaw





  void Start()
  {

      ctx = Context.getContext();
      mctx = transform.root.gameObject.GetComponent<ModelContext>();


      localLiftPos = new Vector3(0, 0, 0);

      localLiftVect = liftVect;
      localLiftVect.Normalize();
  }//end Start


  public void OnFluidVolumeEnter(FluidVolumeMessage message){
      waterFlag = 1;
      waterLevel = message.fluidVolume.ProjectPointOntoSurface(worldLiftPos).y;
      // waterCount counts overlapping fluid volumes, so the level resets to -1000 only after the
      // last one is left.
      mctx.setWaterLevel(waterLevel);
      waterCount++;

  }//end OnFluidVolumeEnter

  public void OnFluidVolumeExit(FluidVolumeMessage message){
      waterCount--;
      if (waterCount == 0) {
          waterFlag = 0;
          waterLevel = -1000;
          mctx.setWaterLevel(waterLevel);
      }
  }//end OnFluidVolumeExit


	void FixedUpdate()
	{

        if (ctx == null) {
            return;
        }
        if (ctx.ctl == null) {
          return;
        }
        if (mctx == null) {
            return;
        }
        i++;

		f = ctx.ctl.getAxis(channel);
        if (reverse)
        {
            f = -f;
        }

        // Maps the axis to 0..2; rpm and the thrust scale are half of this, 0..1.
        f = 1f + f;

        worldLiftPos = transform.TransformPoint(localLiftPos);
        mctx.setPropLevel(worldLiftPos.y);

        // For boats, thrust fades linearly over 0.1 above the water: 0.05 above keeps half, and
        // 0.1 or more gives none.
        if (mctx.getMType() == Context.M_BOAT) {   //for cavitation in air
            float d;
            d = worldLiftPos.y - waterLevel;
            if (d>0) {
                float d1 = 0.1f;
                if (d > d1) {
                    d = d1;
                }
                d = 1 - d / d1;
                f = f * d; 
            }
        }

        // A crash cuts thrust and rpm to zero.
        if (ctx.crashFlag > 0) { f = 0; }
        mctx.rpm = f / 2f;
        f = f / 2f;

        speedVect = mctx.body.velocity;
        localSpeedVect = transform.InverseTransformDirection(speedVect);
        speedMS = speedVect.magnitude;

        speedY = Math.Abs(localSpeedVect.y);
        optSpeed1 = optSpeed * f;
        maxSpeed1 = maxSpeed * f;


        // Speed along the prop axis is capped at twice maxSpeed1, the scaled top speed.
        if(speedY > 2 * maxSpeed1) { speedY = 2*maxSpeed1; }

        // Below maxSpeed1, thrust rises from thrustZero at rest to thrustOpt at optSpeed and then
        // falls to 0 at maxSpeed; with the defaults, a speed of 15 gives 9.8 - 9.8 × 5/15 ≈ 6.53.
        // Above maxSpeed1, the excess speed goes through the same curve and gives half of that as
        // reverse thrust.
        if (speedY <= maxSpeed1)
        {
            //usual
            if (speedY <= optSpeed)
            {
                thrust = this.linValue(0, optSpeed, thrustZero, thrustOpt, speedY);
            }
            else
            {
                thrust =this.linValue(optSpeed,maxSpeed,thrustOpt,0,speedY);
            }

            }
        else
        {
            //back
            speedY = speedY - maxSpeed1;
            //usual
            if (speedY <= optSpeed)
            {
                thrust = this.linValue(0, optSpeed, thrustZero, thrustOpt, speedY);
            }
            else
            {
                thrust = this.linValue(optSpeed, maxSpeed, thrustOpt, 0, speedY);
            }

            thrust = -thrust * 0.5f;
        }

        // Thrust then scales with the throttle factor, so zero throttle gives no force.
        thrust = thrust * f;

        localLiftVect = liftVect;
        localLiftVect = localLiftVect * thrust;

        worldLiftPos = transform.TransformPoint(localLiftPos);
        worldLiftVect = transform.TransformDirection(localLiftVect);

        mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);


      if (mctx.gameObject.GetComponent<AudioSource>() != null) {
        mctx.gameObject.GetComponent<AudioSource>().pitch = pitchCoefMin + mctx.rpm*pitchCoefMax;
        if (mctx.rpm > 0.05f){
          mctx.gameObject.GetComponent<AudioSource>().mute = false;
        } else {
        mctx.gameObject.GetComponent<AudioSource>().mute = true;
        }
      }

// prop twist stabilize --------------
        if (propDampCoef > 0)
        {

            // Angular velocity in body axes; each damping force opposes one component and scales
            // with rpm, so it is absent at zero throttle.
            vRot = mctx.body.angularVelocity;
            vRot = (mctx.body.transform.InverseTransformDirection(vRot));

            //roll stab z
            if (zRotDampCoef > 0)
            {
                localLiftPos1.Set(1f, 0f, 0f);
                localLiftVect1.Set(0f, -vRot.z * zRotDampCoef * propDampCoef * mctx.rpm, 0f);
                worldLiftPos1 = mctx.body.transform.TransformPoint(localLiftPos1);
                worldLiftVect1 = mctx.body.transform.TransformDirection(localLiftVect1);
                mctx.body.AddForceAtPosition(worldLiftVect1, worldLiftPos1);
            }


            //pitch y
            if (yRotDampCoef > 0)
            {
                localLiftPos1.Set(1f, 0f, 0f);
                localLiftVect1.Set(0f, 0f, vRot.y * yRotDampCoef * propDampCoef * mctx.rpm);
                worldLiftPos1 = mctx.body.transform.TransformPoint(localLiftPos1);
                worldLiftVect1 = mctx.body.transform.TransformDirection(localLiftVect1);
                mctx.body.AddForceAtPosition(worldLiftVect1, worldLiftPos1);
            }

            //yaw
            if (xRotDampCoef != 0)
            {
                // Yaw damping applies opposite forces at equal distances ahead of and behind the
                // body centre, a couple that turns the body without pushing it sideways.
                localLiftPos1.Set(0f, 0f, 1f);
                localLiftVect1.Set(0f, vRot.x * xRotDampCoef * propDampCoef * 0.5f * mctx.rpm, 0f);
                worldLiftPos1 = mctx.body.transform.TransformPoint(localLiftPos1);
                worldLiftVect1 = mctx.body.transform.TransformDirection(localLiftVect1);
                mctx.body.AddForceAtPosition(worldLiftVect1, worldLiftPos1);

                localLiftPos1.Set(0f, 0f, -1f);
                localLiftVect1.Set(0f, -vRot.x * xRotDampCoef * propDampCoef * 0.5f * mctx.rpm, 0f);
                worldLiftPos1 = mctx.body.transform.TransformPoint(localLiftPos1);
                worldLiftVect1 = mctx.body.transform.TransformDirection(localLiftVect1);
                mctx.body.AddForceAtPosition(worldLiftVect1, worldLiftPos1);
            }

        } // prop spin kill on

	}//end FixedUpdate

    /// <summary>
    /// Linear interpolation between (x1,fx1) and (x2,fx2), with x clamped to the range first; equal
    /// ends return 0. linValue(0,10,6,9.8,5) gives 7.9.
    /// </summary>
    private float linValue(float x1, float x2, float fx1, float fx2, float x)
    {

        if (x > x2) { x = x2; }
        if (x < x1) { x = x1; }

        if(x1 > x2) { x1 = x2; }
        if (x2 == x1) { return 0; }

        float f;
        f  = fx1 + (fx2 - fx1) * (x - x1) / (x2 - x1);

        return f;
    }


}//end Propeller1
