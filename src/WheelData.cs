/*
 * Builds one vehicle wheel from scene objects and parameters, then drives it each step. init finds
 * the wheel mesh, its "Col", "Arm" and optional "Spring" objects by name. It swaps the collider
 * object's WheelCollider for a UniversalWheel configured from GameItem parameters or from defaults
 * based on mesh size and body mass. After init returns 0, the steer, torque and target-speed
 * setters feed that UniversalWheel. UpdateWheel places the visible wheel and arm from a downward
 * raycast. The friction and damping values saved in init are the baseline that setTargetSpeed
 * scales and restores.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Collections.Concurrent;


[Serializable]
public class WheelData {
    /// <summary>
    /// The scene lookups start from name: the mesh is found by name itself and the other objects by
    /// name plus "Col", "Arm" or "Spring". A leading "L" marks the left side.
    /// </summary>
    string        name="name";
    /// <summary>
    /// pname is the prefix of the per-wheel parameter keys read in init, as in pname + ".wc.mass".
    /// </summary>
    string        pname="pname";
    GameItem      myGA;
    GameObject    wheel;
    GameObject    arm;

    bool          leftSide;
    JointSpring   js = new JointSpring();
    GameObject    springGO;
    ConfigurableJoint springJT;
    UniversalWheel  uw;
    float wheelSpring;
    float wheelDamp;
    float ffc;
    float fsc;
    /// <summary>
    /// ffc, fsc, sfc and ssc hold the coefficients chosen in init; setTargetSpeed rebuilds the
    /// sideways pair from sfc and ssc.
    /// </summary>
    float sfc;
    float ssc;

    GameObject uwObject;

    float suspensionDistance = 0.01f;
    float wheelTravelCoef = 1.0f;
    float wheelRotationCoef = 1.0f;

    float armLength = 0.15f;
    float adjArmTravel = -0.05f;
    float adjArmRot    = -10.0f;
    float scaleArmRot  = 1.0f;
    float adjArmVert   = -0.05f;
    float wheelRadius  = 0.1f;

    float steer;
    float modelMass = 1.0f;
    RaycastHit hit = new RaycastHit();
    float wrot;
    float tork;

    public WheelData(string nm, string pn, GameItem ga) {
        name = nm;
        pname = pn;
        myGA = ga;
    }

    public GameObject getWheel() {
        return wheel;
    }

    public UniversalWheel getCol() {
        return uw;
    }

    /// <summary>
    /// Returns -2 without the wheel mesh, -100 without a Rigidbody on the collider's root, -3
    /// without the arm, and 0 when set up.
    /// </summary>
    public float init() {

        if (name.StartsWith("L")) {
            leftSide = true;
        }
        else {
            leftSide = false;
        }

        GameObject col = GameObject.Find(name+"Col");
        uwObject = col;
        // The Col object must exist, since it is used here before any null check. Its base yaw of
        // -90 degrees is the same base setSteerAngle adds the steer angle to.
        uwObject.transform.localEulerAngles = new Vector3(0, -90, 0);
        // The UniversalWheel added below on this same object is what the other methods drive.
        UnityEngine.Object.Destroy(col.GetComponent<WheelCollider>());

        wheel = GameObject.Find (name);
        if (wheel == null) {
            return -2;
        }
        MeshFilter mf = wheel.GetComponent<MeshFilter> ();
        if (mf != null) {
            Mesh sm = mf.sharedMesh;
            if (sm != null) {
                // The mesh's half height becomes the wheel radius; without a mesh the 0.1 default
                // stays.
                wheelRadius = sm.bounds.extents.y;
            }
        }
        if (col.transform.root.gameObject.GetComponent<Rigidbody>() == null) {
            return -100;
        }
        modelMass = col.transform.root.gameObject.GetComponent<Rigidbody>().mass;
        arm = GameObject.Find (name + "Arm");
        if (arm == null) {
            return -3;
        }

        // Spring
        springGO = GameObject.Find (name + "Spring");
        if (springGO != null) {
            springJT = springGO.GetComponent<ConfigurableJoint> ();
        }
        float fdata = 0;
        // Wheel
        uw = col.AddComponent<UniversalWheel>();
        uw.mass = 0.01f;
        // Each parameter keeps its default unless getParamNum returns a value above
        // GameItem.P_ERR.
        fdata = myGA.getParamNum(pname+".wc.mass", 0);
        if (fdata > GameItem.P_ERR) {
            uw.mass = fdata;
        }
        uw.radius = wheelRadius;

        // With a radius of 0.1 the default travel is 0.025.
        uw.suspensionTravel = 0.25f*wheelRadius; // 25% of wheelRadius
        fdata = myGA.getParamNum(pname+".wc.suspensionDistance", 0);
        if (fdata > GameItem.P_ERR) {
            uw.suspensionTravel = fdata;
        }
        
        // The default rate grows with body mass: mass 20 gives 20*10*4 = 800.
        uw.springRate = modelMass*10*4;
        fdata = myGA.getParamNum(pname+".wc.spring", 0);
        if (fdata > GameItem.P_ERR) {
            uw.springRate = fdata;
        }
        wheelSpring = uw.springRate;
        
        uw.springPreload = 0;
        fdata = myGA.getParamNum(pname+".wc.targetPosition", 0);
        if (fdata > GameItem.P_ERR) {
            uw.springPreload = fdata;
        }
        
        // Mass 20 gives a default damping of 80.
        uw.damping = modelMass*4;
        fdata = myGA.getParamNum(pname+".wc.damper", 0);
        if (fdata > GameItem.P_ERR) {
            uw.damping = fdata;
        }
        // wheelDamp is the baseline that setTargetSpeed doubles below 0.3 ground speed.
        wheelDamp = uw.damping;
        // The wheel pushes the "Spring" object's Rigidbody, or the model's own body when there is
        // no "Spring" object.
        uw.rigidBody = col.transform.root.gameObject.GetComponent<Rigidbody>();
        if (springGO != null) {
            uw.rigidBody = springGO.GetComponent<Rigidbody>();
            // Setting inertiaTensor replaces the tensor Unity would compute from the colliders.
            springGO.GetComponent<Rigidbody>().inertiaTensor = new Vector3(0.1f, 0.1f, 0.1f);
        }

        uw.forwardFrictionCoef = 1.0f;
        uw.forwardSlipCoef = 1.0f;
        fdata = myGA.getParamNum(pname+".wc.ffc", 0);
        if (fdata > GameItem.P_ERR) {
            uw.forwardFrictionCoef = fdata;
        }
        // The same key gives friction at index 0 and slip at index 1; the sideways pair below
        // follows this pattern.
        fdata = myGA.getParamNum(pname+".wc.ffc", 1);
        if (fdata > GameItem.P_ERR) {
            uw.forwardSlipCoef = fdata;
        }
        ffc = uw.forwardFrictionCoef;
        fsc = uw.forwardSlipCoef;

        uw.sidewayFrictionCoef = 1.0f;
        uw.sidewaySlipCoef = 1.0f;
        fdata = myGA.getParamNum(pname+".wc.sfc", 0);
        if (fdata > GameItem.P_ERR) {
            uw.sidewayFrictionCoef = fdata;
        }
        fdata = myGA.getParamNum(pname+".wc.sfc", 1);
        if (fdata > GameItem.P_ERR) {
            uw.sidewaySlipCoef = fdata;
        }
        sfc = uw.sidewayFrictionCoef;
        ssc = uw.sidewaySlipCoef;


        // wheel is non-null here because init returned -2 otherwise, so these keys without the
        // pname prefix are always read.
        if (wheel != null) {
            fdata = myGA.getParamNum("wheelTravelCoef", 4);
            if (fdata > GameItem.P_ERR) {
                wheelTravelCoef = fdata;
            }
            fdata = myGA.getParamNum("wheelRotationCoef", 4);
            if (fdata > GameItem.P_ERR) {
                wheelRotationCoef = fdata;
            }
        }

        if (arm != null) {
            fdata = myGA.getParamNum("armLength", 4);
            if (fdata > GameItem.P_ERR) {
                armLength = fdata;
            }
            fdata = myGA.getParamNum("adjArmTravel", 4);
            if (fdata > GameItem.P_ERR) {
                adjArmTravel = fdata;
            }
            fdata = myGA.getParamNum("adjArmRot", 4);
            if (fdata > GameItem.P_ERR) {
                adjArmRot = fdata;
            }
            fdata = myGA.getParamNum("scaleArmRot", 4);
            if (fdata > GameItem.P_ERR) {
                scaleArmRot = fdata;
            }
            fdata = myGA.getParamNum("adjArmVert", 4);
            if (fdata > GameItem.P_ERR) {
                adjArmVert = fdata;
            }
        }

        // Here a missing parameter comes back equal to P_ERR and gets the inline default, such as
        // 0.012 for mass.
        if (springGO != null && springJT != null) {
            fdata = myGA.getParamNum(pname+".spring.mass", 0);
            if (fdata == GameItem.P_ERR) {
                fdata = 0.012f;
            }
            springGO.GetComponent<Rigidbody>().mass = fdata;
            springJT.xMotion = ConfigurableJointMotion.Locked;
            // Only linear travel along the joint's y axis stays free, up to linearLimit, so yDrive
            // moves the spring body up and down only.
            springJT.yMotion = ConfigurableJointMotion.Limited;
            springJT.zMotion = ConfigurableJointMotion.Locked;
            springJT.angularXMotion = ConfigurableJointMotion.Locked;
            springJT.angularYMotion = ConfigurableJointMotion.Locked;
            springJT.angularZMotion = ConfigurableJointMotion.Locked;
            
            fdata = myGA.getParamNum
                    (pname+".spring.linearLimit.limit", 0);
            if (fdata == GameItem.P_ERR) {
                fdata = 0.1f;
            }
            SoftJointLimit sjl = new SoftJointLimit();
            sjl.limit = fdata;
            springJT.linearLimit = sjl;
            JointDrive jd = new JointDrive();
            jd.mode = JointDriveMode.PositionAndVelocity;
            fdata = myGA.getParamNum(pname+".spring.yDrive.positionSpring", 0);
            if (fdata == GameItem.P_ERR) {
                fdata = 10;
            }
            jd.positionSpring = fdata;
            fdata = myGA.getParamNum(pname+".spring.yDrive.positionDamper", 0);
            if (fdata == GameItem.P_ERR) {
                fdata = 1;
            }
            jd.positionDamper = fdata;
            fdata = myGA.getParamNum(pname+".spring.yDrive.maximumForce", 0);
            if (fdata == GameItem.P_ERR) {
                fdata = 1000;
            }
            jd.maximumForce = fdata;
            springJT.yDrive = jd;
        }
        return 0;
    }

    /// <summary>
    /// steer is also the yaw UpdateWheel gives the wheel mesh.
    /// </summary>
    public void setSteerAngle(float f) {
        steer = f;
        if (uwObject != null) {
            uwObject.transform.localEulerAngles = new Vector3(0, -90+f, 0);
        }
    }
    public void setMotorTorque(float f) {
        if (uw != null) {
            uw.axisTorque = f;
        }
    }

    /// <summary>
    /// Needs init to have run; otherwise uw is null and nothing moves.
    /// </summary>
    public void UpdateWheel() {


        if (wheel == null) {
            return;
        }
        if (uw == null) {
            return;
        }
        Vector3 startPos = uw.transform.TransformPoint(Vector3.zero);
        Vector3 CHold;
            // The ray reaches suspensionTravel plus radius below the wheel origin. On a hit, the
            // wheel centre sits one radius above the contact point; otherwise the wheel hangs at
            // full travel.
            if (Physics.Raycast(startPos, -uw.transform.up, out hit, uw.suspensionTravel+uw.radius)) {
                CHold =
                    hit.point +
                    uw.transform.up * uw.radius;
            } else {
                CHold = startPos - uw.transform.up * uw.suspensionTravel;
            }
        // The result is positive when compressed and negative when hanging. For example, a start
        // at y 1.0 and a hit at 0.92 with radius 0.1 give 1.02, so +0.02.
        float suspDinst = CHold.y - startPos.y;
        Vector3 lp = wheel.transform.localPosition;
        lp.y = suspDinst*wheelTravelCoef;
        wheel.transform.localPosition = lp;

        float speedf = (uw.radius) * Mathf.PI * 2.0f * (uw.RPM / 60);
        if (speedf < 0)
            speedf = -speedf;

        // Spin the wheels

        wrot = Mathf.Repeat(wrot+Time.deltaTime *
                uw.RPM*wheelRotationCoef* 360.0f / 60.0f, 360);
        // wrot advances by RPM*360/60 degrees per second, wrapped into 0..360: at 120 RPM and a
        // 0.02 s frame it grows 14.4 degrees.
        wheel.transform.localRotation = Quaternion.Euler
            (0, steer, wrot);

        if (arm != null) {
            Vector3 lap;
            // Travel 0.025, arm 0.15, adjArmTravel -0.05 and suspDinst -0.02 give
            // atan(0.03/0.025/0.15) = atan(8), which is -82.87 degrees after the sign and
            // conversion.
            double  d = -Math.Atan((suspDinst-adjArmTravel)/
                    uw.suspensionTravel/armLength);
            // Dividing by pi/180 turns radians into degrees.
            d = d/0.017453292519943295;
            // The left arm mirrors the right: -82.87 degrees gives -34.86 on the right and +34.86
            // on the left.
            if (leftSide) {
                // other side
                d = -d*scaleArmRot*0.3f-adjArmRot;
            }
            else  {
                d = d*scaleArmRot*0.3f+adjArmRot;
            }
            arm.transform.localRotation =
                Quaternion.Euler(new Vector3(
                            (float)(d),0,0));
            lap = arm.transform.localPosition;
            // The arm's height is fixed at adjArmVert; only its angle follows the suspension.
            lap.y = adjArmVert;
            arm.transform.localPosition = lap;
        }
    }

    /// <summary>
    /// Torque tracks pedal*maxSpeed with a proportional band of ±deltaSpd, so deltaSpd must be
    /// positive.
    /// </summary>
    public void setTargetSpeed(float pedal, float maxSpeed, float deltaSpd,
            float maxTork, float groundSpeed){
        if (uw == null) {
            return;
        }

        float target = pedal * maxSpeed;
        // Speed is the circumference times revolutions per second: radius 0.1 at 600 RPM gives
        // 2π*0.1*10 ≈ 6.28.
        float speedf = (uw.radius) * Mathf.PI * 2.0f * (uw.RPM / 60);
        if (speedf < target-deltaSpd) {
            speedf = target-deltaSpd;
        }
        if (speedf > target+deltaSpd) {
            speedf = target+deltaSpd;
        }
        // Clamping keeps the torque within ±maxTork. For target 5, speed 3 and deltaSpd 1, the
        // speed clamps to 4 and the torque is maxTork.
        tork = maxTork * (target-speedf) / deltaSpd;
        float forwRevCoef = 1.0f;
        if (tork <0) {
            // Negative torque, which slows the wheel or turns it backward, is applied at half
            // strength.
            forwRevCoef = 0.5f;
        }
        uw.axisTorque = forwRevCoef * tork;
        float nBrake = 0.25f;
        // Brake rises as the pedal drops below 0.25: pedal 0.1 gives 0.6*maxTork, and pedal 0
        // gives full maxTork.
        if (pedal < nBrake) {
            uw.axisBrake = maxTork * ((nBrake-pedal)/nBrake);
        }
        else {
            uw.axisBrake = 0;
        }
        // Below 0.3 ground speed, sideways grip falls to one fifth and damping doubles. Above it,
        // the init values return.
        if (groundSpeed < 0.3f) {
            uw.sidewayFrictionCoef = sfc/5;
            uw.sidewaySlipCoef = ssc/5;
            uw.damping = wheelDamp * 2;
        }
        else {
            uw.sidewayFrictionCoef = sfc;
            uw.sidewaySlipCoef = ssc;
            uw.damping = wheelDamp;
        }
    }
}
