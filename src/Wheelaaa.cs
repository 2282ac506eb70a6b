/*
 * Drives one Unity WheelCollider from per-wheel parameters and the shared controls. Start records
 * the collider in the model's wheels map under the object's name, then loads settings from the
 * current game item. Each physics step sets steering from a control channel and reapplies the
 * collider's size, suspension and friction. It then adjusts a small creep torque, the suspension
 * damper and the brake torque from the body's horizontal speed and control axis 3.
 */
using UnityEngine;

public class Wheelaaa : MonoBehaviour {
    
    private Context ctx;
    private ModelContext mctx;
    private float f;
    
    WheelFrictionCurve ffc = new WheelFrictionCurve();
    WheelFrictionCurve sfc = new WheelFrictionCurve();
    JointSpring js = new JointSpring();
    public float spring = 60;
    public float targetPosition = 0.04f;
    public float travel = 0.1f;
    public int channel = 4;
    public float radius = 0.03f;
    public float loBrake = 0.002f;
    public float hiBrake = 0.006f;
    
    WheelCollider col;
    void Start () {
        ctx = Context.getContext();
        mctx = transform.root.gameObject.GetComponent<ModelContext>();
        col = (WheelCollider) gameObject.GetComponent(typeof(WheelCollider));
        mctx.wheels[gameObject.name] = col;
        setParams(ctx.curItem);

    }
    
    /// <summary>
    /// Every setting first gets a default value. The default is replaced only when getParamNum
    /// returns a value above GameItem.P_ERR, so a missing parameter keeps the default.
    /// </summary>
    public void setParams(GameItem gi) {
        if (gi == null) {
            return;
        }
        float f = 0;
        string wn = gameObject.name;
        
        maxAngle = 0;
        f = gi.getParamNum(wn+".maxAngle",0);
        if (f > GameItem.P_ERR) {
            maxAngle = f;
        }
        
        ffc.extremumSlip = 1;
        ffc.extremumValue = 20000;
        ffc.asymptoteSlip = 2;
        ffc.asymptoteValue = 10000;
        ffc.stiffness = 1;
        
        sfc.extremumSlip = 1;
        sfc.extremumValue = 20000;
        sfc.asymptoteSlip = 2;
        sfc.asymptoteValue = 10000;
        sfc.stiffness = 1;
        
        // Forward and sideways friction read the same five indexed values under the bare wheel
        // name, so both curves end up the same.
        f = ctx.curItem.getParamNum(wn,0);
        if (f > GameItem.P_ERR) {
            ffc.extremumSlip = f;
        }
        f = ctx.curItem.getParamNum(wn,1);
        if (f > GameItem.P_ERR) {
            ffc.extremumValue = f;
        }
        f = ctx.curItem.getParamNum(wn,2);
        if (f > GameItem.P_ERR) {
            ffc.asymptoteSlip = f;
        }
        f = ctx.curItem.getParamNum(wn,3);
        if (f > GameItem.P_ERR) {
            ffc.asymptoteValue = f;
        }
        f = ctx.curItem.getParamNum(wn,4);
        if (f > GameItem.P_ERR) {
            ffc.stiffness = f;
        }
        if (Context.debugFlag) {
            Debug.Log("getFC "+wn+ " " + ffc.extremumSlip + " " + ffc.extremumValue + " " + ffc.asymptoteSlip 
                      +  " " + ffc.asymptoteValue + " " + ffc.stiffness);
        }
        f = ctx.curItem.getParamNum(wn,0);
        if (f > GameItem.P_ERR) {
            sfc.extremumSlip = f;
        }
        f = ctx.curItem.getParamNum(wn,1);
        if (f > GameItem.P_ERR) {
            sfc.extremumValue = f;
        }
        f = ctx.curItem.getParamNum(wn,2);
        if (f > GameItem.P_ERR) {
            sfc.asymptoteSlip = f;
        }
        f = ctx.curItem.getParamNum(wn,3);
        if (f > GameItem.P_ERR) {
            sfc.asymptoteValue = f;
        }
        f = ctx.curItem.getParamNum(wn,4);
        if (f > GameItem.P_ERR) {
            sfc.stiffness = f;
        }
        if (Context.debugFlag) {
            Debug.Log("getFC "+wn+ " " + sfc.extremumSlip + " " + sfc.extremumValue + " " + sfc.asymptoteSlip 
                      +  " " + sfc.asymptoteValue + " " + sfc.stiffness);
        }

        js.damper = 1000;
        js.spring = 60;
        js.targetPosition = 0.04f;
        f = gi.getParamNum(wn+".damper",0);
        if (f > GameItem.P_ERR) {
            // Sets the damper field, not js.damper, because FixedUpdate recomputes the spring's
            // damper from speed on every step.
            damper = f;
        }
        f = gi.getParamNum(wn+".spring",0);
        if (f > GameItem.P_ERR) {
            js.spring = f;
        }
        f = gi.getParamNum(wn+".targetPosition",0);
        if (f > GameItem.P_ERR) {
            js.targetPosition = f;
        }
        
        travel = 0.1f;
        f = gi.getParamNum(wn+".travel",0);
        if (f > GameItem.P_ERR) {
            travel = f;
        }

        channel = 4;
        f = gi.getParamNum(wn+".channel", 0);
        if (f > GameItem.P_ERR) {
            channel = (int)f;
        }

        reverse = 0;
        f = gi.getParamNum(wn+".reverse", 0);
        if (f > GameItem.P_ERR) {
            reverse = (int)f;
        }

        radius = 0.03f;
        f = gi.getParamNum(wn+".radius", 0);
        if (f > GameItem.P_ERR) {
            radius = f;
        }
        loBrake = 0.002f;
        f = gi.getParamNum(wn + ".loBrake", 0);
        if (f > GameItem.P_ERR) {
            loBrake = f;
        }
        hiBrake = 0.006f;
        f = gi.getParamNum(wn + ".hiBrake", 0);
        if (f > GameItem.P_ERR) {
            hiBrake = f;
        }

        if (Context.debugFlag) {
            Debug.Log(wn+" spring "+js.spring+ " "+ js.targetPosition + " "+js.damper);
        }
        if (Context.debugFlag) {
            Debug.Log(wn+" travel="+travel+ " ch="+channel+ " r="+radius+" damper="+damper+ " rad="+radius);
        }
    }
    
    public int reverse;
    public float maxAngle;
    public float damper;
    int i;
    float steerAngle;
    void FixedUpdate () {

        if (col == null) {
            return;
        }
        if (ctx == null) {
            return;
        }
        if (mctx == null) {
            return;
        }
        
        if (ctx.ctl == null) {
            return;
        }
        
        // Re-registered on every step, so the map entry is restored if something else replaces it.
        mctx.wheels[gameObject.name] = col;
        
        i++;
        f = ctx.ctl.getAxis(channel);
        if (reverse == 1) {
            f = -f;
        }
        steerAngle = f * maxAngle;
        col.steerAngle = steerAngle;
        col.radius = radius;
        col.suspensionDistance = travel;
        col.motorTorque = 0; //draging from behind
        col.enabled = true;
        col.sidewaysFriction = sfc;
        col.forwardFriction = ffc;
        // JointSpring is a struct, so the collider receives a copy here. The damper computed below
        // only takes effect on the next step.
        col.suspensionSpring = js;

        js.damper =damper;
        
        Vector3 vel = mctx.body.velocity;
        vel.y = 0;
        float affMaxSpeed = 0.5f;
        float spd2 = vel.magnitude;
        // Below 0.3 horizontal speed, a tiny motor torque is applied while axis 3 is above 0,
        // which keeps the wheel from resting fully still.
        if (spd2 < 0.3f) {
            if (ctx.ctl.getAxis(3) > -0f) {
                col.motorTorque = 0.01f;
            } else {
                col.motorTorque = 0;
            }
        } else {
            col.motorTorque = 0;
        }
        
        
        //damper
        if (spd2 > affMaxSpeed) {
            spd2 = affMaxSpeed;
        }
        if (ctx.ctl.getAxis(3) > -.5f) {
            spd2 = affMaxSpeed;
        }
        // Blends from 100 at standstill to the configured damper at 0.5 speed. For example, speed
        // 0.25 gives 50 + damper*0.5. If axis 3 is above -0.5, spd2 is forced to 0.5, which means
        // the full configured damper is used.
        js.damper = 100*(1-spd2/affMaxSpeed) + damper*(spd2/affMaxSpeed);
        if (spd2 < 0.05f) {
            js.damper = 100;
        }
        
        float brk = 5;
        float vel2 = vel.magnitude;
        if (vel2 > brk) {
            vel2 = brk;
        }
        // Brake torque rises linearly with horizontal speed up to 5. With the defaults, a speed of
        // 2.5 gives 0.002*0.5 + 0.006*0.5 = 0.004.
        col.brakeTorque = loBrake*(1-vel2/brk) + hiBrake*(vel2/brk);
    }
}
