/*
 * Applies aerodynamic lift and drag from one surface mesh to the model's rigidbody on each physics
 * step, or, for parts set up as joint axes whose name contains "wheel", turns a mesh into a
 * suspension wheel driven by a UniversalWheel component. Init must run first: it finds the
 * ModelControl on the root (mctx) and reads every tuning value from the part's parameters. Start
 * then either rebuilds the wheel hierarchy and creates the wheel collider object, or measures the
 * mesh bounds and chooses the airfoil tables. FixedUpdate sends wheels to updateWheelForces, skips
 * dummy surfaces and runs updateForces for every other part, while Update only moves and spins the
 * visual wheel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Relies on the inherited pr parameter reader, the mctx model controller and the type string, all
/// read here but set up through PhysicsPart.
/// </summary>
public class PhysicsWing : PhysicsPart
{

    //--------------------parameters--------------------

    GameObject propObject;
    Propeller1 prop;
    public float washCoef;
    /// <summary>
    /// Each Index array rises from 0 to 180 and pairs by position with the Data array of the same
    /// length: 23 entries for lift and 21 for drag. The Pos and Neg sets hold identical values.
    /// </summary>
    private System.Single[] customLiftIndex180Pos = {0f,5f,10f,16f,20f,25f,30f,45f,50f,60f,80f,90f,100f,120f,130f,135f,150f,155f,160f,164f,170f,175f,180f};
    private System.Single[] customLiftData180Pos = {0f,0.49f,0.8f,0.70f,0.75f,0.85f,1.00f,1.10f,1.05f,0.90f,0.35f,0f,0.35f,0.90f,1.05f,1.10f,1.00f,0.85f,0.75f,0.70f,0.80f,0.49f,0f};
    private System.Single[] customDragIndex180Pos = {0f,10f,11f,20f,25f,30f,50f,60f,70f,80f,90f,100f,110f,120f,130f,150f,155f,160f,169f,170f,180f};
    private System.Single[] customDragData180Pos = {0f,0.02f,0.11f,0.30f,0.40f,   0.60f,1.30f,1.50f,1.70f,1.80f,1.81f,1.80f,1.70f,1.50f,1.30f,0.60f,0.40f,0.30f,0.11f,0.02f,0f};
    private System.Single[] customLiftIndex180Neg = {0f,5f,10f,16f,20f,25f,30f,45f,50f,60f,80f,90f,100f,120f,130f,135f,150f,155f,160f,164f,170f,175f,180f};
    private System.Single[] customLiftData180Neg = {0f,0.49f,0.8f,0.70f,0.75f,0.85f,1.00f,1.10f,1.05f,0.90f,0.35f,0f,0.35f,0.90f,1.05f,1.10f,1.00f,0.85f,0.75f,0.70f,0.80f,0.49f,0f};
    private System.Single[] customDragIndex180Neg = {0f,10f,11f,20f,25f,30f,50f,60f,70f,80f,90f,100f,110f,120f,130f,150f,155f,160f,169f,170f,180f};
    private System.Single[] customDragData180Neg = {0f,0.02f,0.11f,0.30f,0.40f,0.60f,1.30f,1.50f,1.70f,1.80f,1.81f,1.80f,1.70f,1.50f,1.30f,0.60f,0.40f,0.30f,0.11f,0.02f,0f};
    //--------------------parameters--------------------

    private float wingSize;
    /// <summary>
    /// World position of the mesh centre, recomputed at the start of each updateForces call.
    /// </summary>
    private Vector3 pt;
    private float debug;

    private float propWashCoef;
    
    private float airfoilIndex;
    
    public float groundEffectEnabled; //0/1
    
    private float liftPosZCoef;
    
    private float controlSound;
    
    public float sideBlocked;

    /// <summary>
    /// Start values that any vertex beats, so the first vertex in getMeshInfo sets each bound.
    /// After getMeshInfo they become offsets from the mesh centre, so lX and lZ end up negative
    /// half-extents.
    /// </summary>
    private float lX = 9999;
    private float hX = -9999;
    private float lZ = 9999;
    private float hZ = -9999;
    private float lY = 9999;
    private float hY = -9999;
    
    /// <summary>
    /// Local-space centre of the mesh's bounding box, with y forced to zero. It is the reference
    /// point for both the speed sample and the lift point.
    /// </summary>
    private Vector3 centerMove = new Vector3();
    /// <summary>
    /// An x of 999 marks "no previous position yet", so the first updateForces call records a
    /// position instead of computing a velocity.
    /// </summary>
    private Vector3 ptOld = new Vector3(999f, 0f, 0f);
    
    public float wingSizeCoef = 1;
    
    /// <summary>
    /// Per-part multipliers. updateForces scales each again by 0.8 and by the matching model-wide
    /// coefficient on mctx.
    /// </summary>
    private float liftCoef = 1.0f;
    private float dragCoef = 1.0f;
    private float inducedDragCoef = 1.0f;
    
    private string airfoilDataName = "NACA-0009";
    public float groundEffectExtraLiftCoef = 0.5f;

    public float groundEffectMaxHeight = 1.0f;
    
    private float liftPosXCoef = 0.5f;
    
    /// <summary>
    /// A value of 1 keeps the lift point offset at full size along that axis at any angle.
    /// Otherwise the offset shrinks to zero as the folded angle nears 90 degrees.
    /// </summary>
    private float liftPosXLocked = 1;
    private float liftPosZLocked = 1;
    private float maxSpeed = 100f;
    
    private string thrustWashName = string.Empty;
    
    private string renderGroupName = string.Empty;
    private string breakPartName = string.Empty;
    
    private float advanced;
    
    // wheel parameters
    private float jointCreate = 1; // create joint on startup
    private float jointCreateAxis = 0;
    private float jointAxisType = 0;
    private float wheelRadiusCoef = 1;
    private float wheelSuspCoef = 1;
    private float wheelVisualRotationCoef = 1;
    private float wheelVisualPos = 0;
    private float wheelVisualSuspCoef = 1;

    private float wheelSuspParent = 0;

    private float wheelSpring = 0.18f;
    private float wheelDamping = 100f;
    private float wheelSpringCompressCoef = 0.95f;
    private float wheelBraking = 0.1f;

    private float jointInitPos = 0;

    private float jointAxis1Acc = 0;
    private float jointAxis1Velocity = 0;
    private float jointAxis1MinPos = 999;
    private float jointAxis1MaxPos = 999;

    private float jointAxis2Acc = 0;
    private float jointAxis2Velocity = 0;

    private string jointAttachToName = "LArm"; // gameobject name      
    private float jointSpringConst = 10;
    private float jointDampCoef = 1;
    private float jointBreakLinearForce = 1000000;
    private float jointBreatRotationalForce = 1000000;
    private float jointPartMass = 0.1f;
    private float jointPartMaterial = 1;
    private float jointColisionEnabled = 0;
    private float jointPartRetractable = 0;

    // physic Material
    public float objectDamping;
    public float objectBounce;
    
    private bool retracted = false;
    private GameObject wheel;
    /// <summary>
    /// Wheel radius source: the largest half-extent of the wheel mesh bounds, or 0.1 when the mesh
    /// is missing.
    /// </summary>
    private float wcr = 0;
    private GameObject wgo;
    private WheelCollider wc;
    private JointSpring wcJS;
    public float objectBSpeed = 1000;
    public float objectFSpeed = 1000;
    public float objectFriction = 2;
    public float objectFrictionOrt = 2;
    public float objectSpring = 100;

    private UniversalWheel uw;

    /// <summary>
    /// Clamped to 0.0001..20 inside updateForces and multiplied by rotSpeedLimit. This gives the
    /// relative speed at which the propeller wash fades to zero.
    /// </summary>
    private float propWashDistanceCoef = 0.4f;
    private float rotSpeedLimit = 10;
    
    private Vector3 windVect = new Vector3();


    private Vector3 worldSpeedVect;
    private Vector3 worldSpeedVectRel = new Vector3();


    private Vector3 localSpeedVect;
    private Vector3 localSpeedVectNorml;
    Vector3 localLiftVect = new Vector3(0, 1, 0);

    private Vector3 worldLiftVect;
    private Vector3 localDragVect;
    private Vector3 worldDragVect;
    Airfoil af = new Airfoil();

    private Vector3 vect1;

    
    private Vector3 localLiftPos;

    private Vector3 worldLiftPos;
    /// <summary>
    /// Degrees-to-radians factor, so dividing a radian angle by it yields degrees.
    /// </summary>
    float oneDeg = Mathf.Deg2Rad;
    

    private float mySpeedMs;
    private float lift;
    private float drag;
    private float alfaDeg;
    private float alfa90;
    
    private float variableLiftCoef1 = 1;
    private float variableDragCoef1 = 1;
    private float variableLiftCoef = 1;
    private float variableDragCoef = 1;
    

    /// <summary>
    /// Negative input becomes zero. The value multiplies lift after every other factor in
    /// updateForces, so 0 removes lift entirely and 2 doubles it.
    /// </summary>
    public void setVarLiftCoef(float f)
    {
        if (f < 0f)
        {
            f = 0f;
        }
        variableLiftCoef = f;
    }
    
    public void setVarDragCoef(float f)
    {
        if (f < 0f)
        {
            f = 0f;
        }
        variableDragCoef = f;
    }
    
    
    /// <summary>
    /// Capacity of the vects ring buffer used by addVect and getVect.
    /// </summary>
    int vnum = 100;

    bool attached = true;

    public string propObjectName = "propeller1";


    float s1;
    float attackAngle;

    private int k;
    private Vector3 thrustVect;
    private GroundSensor gs;
    private RaycastHit hit;


    public PhysicsWing() { 
    }
    
    private static float v999=999;
    
    /// <summary>
    /// Depends on Init having run: it uses advanced, jointCreate, jointAttachToName and mctx, which
    /// getMeshInfo needs as well.
    /// </summary>
    void Start()
    {
        if  (pr.pType == pr.T_DUMMYSURFACE)
        {
            isDummy = true;
        }
        else
        {
            isDummy = false;
        }
        
        // Axis (joint) setup only runs for advanced mode 2 with joint creation on and a positive
        // axis setting. Everything else falls through to the wing setup below.
        if (advanced == 2
            && jointCreate == 1
            && jointCreateAxis > 0)
        {
            //part is wheel
            isAxis = true;
            string fullOldParentName = jointAttachToName+"_rot";
            
            Transform goF = null;
            Transform goBody = null;
            Transform goI = null;
            Transform goIF = null;
            
            // Looks for the "body" and "fmodel" children of the root. findChild then searches each
            // one for the attach target named jointAttachToName plus "_rot".
            goBody = transform.root.gameObject.transform.Find("body");
            goIF = transform.root.gameObject.transform.Find("fmodel");
            
            if (goBody != null)
            {
                goI = findChild(goBody, fullOldParentName);
            }
            
            if (!isDummy && 
                goIF != null)
            {
                goF = findChild(goIF, fullOldParentName);
            }

            // When no attach target exists, dummy parts hang from their great-grandparent and
            // other parts from the body.
            if (goI == null)
            {
                if (isDummy)
                {
                    goI = transform.parent.parent.parent;
                }
                
                if (!isDummy)
                {
                    goI = goBody;
                }
            }
            //moving rot object too
            string newName = transform.parent.parent.name;
            // The grandparent's name is searched for under the body. If it is not found, Start
            // ends here with isAxis already set, so the wing setup is skipped too.
            Transform goChild = findChild(goBody, newName);
            if (goChild == null)
            {
                return;
            }
            if (goChild != null && goI != null)
            {
                // Moves that object under the attach target so it follows the target's movement.
                // Non-dummy parts also move their own grandparent under the fmodel match.
                goChild.parent = goI;
            }
            if (!isDummy && goF != null)
            {
                transform.parent.parent.parent = goF;
            }

            // The wheel mesh is taken as the first child of the first child of the moved object.
            // updateWheelPos later spins and offsets it.
            Transform gt = goChild.GetChild(0).GetChild(0);
            wheel = gt.gameObject;

            // wcr becomes the largest of the three bounds half-extents. For example, extents
            // (0.05, 0.12, 0.12) give a 0.12 radius.
            wcr = 0.1f;
            MeshFilter wheelMf = wheel.GetComponent<MeshFilter>();
            if (wheelMf != null)
            {
                Mesh wheelMesh = wheelMf.sharedMesh;
                if (wheelMesh != null)
                {
                    wcr = wheelMesh.bounds.extents.x;
                    if (wcr < wheelMesh.bounds.extents.y)
                    {
                     wcr = wheelMesh.bounds.extents.y;   
                    }
                    if (wcr < wheelMesh.bounds.extents.z)
                    {
                     wcr = wheelMesh.bounds.extents.z;   
                    }
                }//mesh
            }//mesh filter
            // Mesh colliders are removed for every axis part before the wheel name check below, so
            // non-wheel axis parts lose them as well.
            MeshCollider[] wheelCols = wheel.GetComponents<MeshCollider>();
            for (int i = 0; i < wheelCols.Length; i++)
            {
                Destroy(wheelCols[i]);
            }

            isWheel = false;
            // The check is case-sensitive and only matches "Wheel" or "wheel". Any other axis part
            // stops here with no wheel collider.
            if (newName.IndexOf("Wheel") >= 0)
            {
                isWheel = true;
            }
            
            if (newName.IndexOf("wheel") >= 0)
            {
                isWheel = true;
            }

            if (!isWheel)
            {
                return;
            }
            
            // Builds a two-level hierarchy under the attach target: goRot ("<name>-col1") holds
            // wgo ("<name>-col"). Both start at the wheel mesh's pose, and the UniversalWheel sits
            // on wgo.
            wgo = new GameObject();
            wgo.name = transform.name + "-col";
            
            wgo.transform.position = gt.position;
            wgo.transform.rotation = gt.rotation;
            GameObject goRot = new GameObject();
        
            goRot.transform.position = wgo.transform.position;
            goRot.transform.rotation = wgo.transform.rotation;
            goRot.transform.parent = goI;
            goRot.transform.name = wgo.transform.name + "1";
        
            wgo.transform.parent = goRot.transform;
            // Remembers wgo's resting height inside goRot. updateWheelPos offsets from this value
            // when the suspension parent is moved.
            ySave = wgo.transform.localPosition.y;
            wgo.transform.localEulerAngles = new Vector3(0, 90, 0);
            uw = wgo.AddComponent<UniversalWheel>();

            uw.mass = 0.01f;
            
            // Radius and suspension travel both scale from the mesh radius. For example, wcr 0.12
            // with coefficients 1 and 0.5 gives a 0.12 radius and 0.06 travel.
            uw.radius = wheelRadiusCoef * wcr;
            uw.suspensionTravel = wheelSuspCoef * wcr;
            uw.springRate = wheelSpring;
            uw.springPreload = wheelSpringCompressCoef;
            uw.damping = wheelDamping;

            uw.rigidBody = transform.root.gameObject.GetComponent<Rigidbody>(); 

            
            uw.forwardFrictionCoef = 0.3f;
            uw.forwardSlipCoef = 0.3f;
            uw.sidewayFrictionCoef = 1f;
            uw.sidewaySlipCoef = 1f;
        }
        
        // Axis parts skip the airfoil and mesh setup, leaving wingSize at zero.
        if (isAxis)
        {
            return;
        }
        // Must run before wingSize is scaled below, because getMeshInfo sets wingSize from the
        // mesh footprint. Without a mesh, wingSize stays 0 and every aerodynamic force is zero.
        getMeshInfo();
        af = new Airfoil();
        // Indexes 0 to 2 select built-in NACA tables, used by the V3 lookups. Any other name keeps
        // index 3 and loads the tables by name from the model directory for the V4 lookups.
        airfoilIndex = 3;
        if (airfoilDataName == "NACA-0009")
        {
            airfoilIndex = 0;
        }
        if (airfoilDataName == "NACA-0012")
        {
            airfoilIndex = 1;
        }
        if (airfoilDataName == "NACA-0015")
        {
            airfoilIndex = 2;
        }

        if (airfoilIndex == 3)
        {
            af.readAirfoils(mctx.appDataPath, mctx.modelDirName, airfoilDataName);
        }


        wingSize = wingSize * wingSizeCoef;

        propObject = GameObject.Find(propObjectName);
        if (propObject != null)
        {
            prop = propObject.GetComponent<Propeller1>();
        }
    }


    public string getBreakPartName()
    {
        return breakPartName;
    }

    /// <summary>
    /// Joins a transform's name with all its ancestors, innermost first. For example, "tyre" under
    /// "gear" under "plane" becomes "tyre-gear-plane".
    /// </summary>
    private string getFullName(Transform tr)
    {
        
        string ret = tr.name;
    
        Transform parent = tr.parent;
        while(parent != null)
        {
            ret = ret + "-" + parent.name;
            parent = parent.parent;
        }
        
        
        return ret;
    }

    /// <summary>
    /// Runs every frame for wheels. It moves the visual suspension by the wheel's current travel
    /// and spins the mesh from the wheel's RPM.
    /// </summary>
    void updateWheelPos()
    {
        if (wheel == null)
        {
            return;
        }
        GameObject suspObj;
        // Mode 1 moves the wheel's great-grandparent, which after Start's reparenting is the
        // attach target that also holds the collider object. Otherwise only the wheel mesh moves.
        if (wheelSuspParent == 1)
        {
            suspObj = wheel.transform.parent.parent.parent.gameObject;
        }

        else
        {
            suspObj = wheel;
        }
        
        if (uw == null)
        {
            return;
        }
        
        float travel = 0;
        travel = -uw.SuspensionTravel;
        
        Vector3 p1 = suspObj.transform.localPosition;
        p1.y = wheelVisualPos + travel * wheelVisualSuspCoef;
        suspObj.transform.localPosition = p1;
        
        // The same offset is taken off the collider's saved height, so moving the shared parent
        // does not also shift the collider.
        if (wheelSuspParent == 1)
        {
            p1 = uw.gameObject.transform.localPosition;
            p1.y = ySave - (wheelVisualPos + travel * wheelVisualSuspCoef);
            uw.gameObject.transform.localPosition = p1;
        }

        // RPM times 360/60 is degrees per second. For example, 120 RPM adds 720 degrees per
        // second, which is 14.4 degrees in a 0.02 s frame.
        wrot += Time.deltaTime * uw.RPM * wheelVisualRotationCoef * 360f/60f;

        wheel.transform.localRotation = Quaternion.Euler(0f, 0f, -wrot);
    }

    /// <summary>
    /// Re-tunes the wheel on every physics step from horizontal ground speed and throttle: grip,
    /// braking, spring stiffness and damping all change with speed.
    /// </summary>
    void updateWheelForces()
    {
        if (mctx.body == null)
        {
            return;
        }


        //initial values

        if (uw == null)
        {
            return;
        }

        Vector3 speed = mctx.body.velocity;
        // Vertical velocity is dropped so that bouncing does not count as ground speed.
        speed.y = 0f;
        float groundSpeed = speed.magnitude;
        
        float engineThrot = mctx.curThrot;
        // Throttle is capped at 0.3. It is only compared against 0.1 below, so the cap does not
        // change the brake decision.
        float addSpd = 0.3f;
        if (engineThrot > addSpd)
        {
            engineThrot = addSpd;
        }

        // Re-applied every step so parameter changes take effect while running. Spring rate and
        // damping are overwritten again at the end.
        uw.suspensionTravel = wheelSuspCoef * wcr;
        uw.springRate = wheelSpring;
        uw.springPreload = wheelSpringCompressCoef;
        uw.damping = wheelDamping;
       
        
        //ordinary grass/asphalt/mound/cliff friction
        uw.forwardFrictionCoef = getVal(groundSpeed, 0, 5f, 0.4f, 0.2f);
        // Grip falls from 0.4 at rest to 0.2 at 5 m/s, then blends toward 0.2 as throttle rises to
        // 0.4. For example, 2.5 m/s gives 0.3, and throttle 0.2 then gives 0.25.
        uw.forwardFrictionCoef = getVal(mctx.curThrot, 0, 0.4f, uw.forwardFrictionCoef, 0.2f);

        uw.forwardSlipCoef = 1f;
        uw.sidewayFrictionCoef = 1f;
        uw.sidewaySlipCoef = 1f;

        //ending
        if (groundSpeed < 0.3f && engineThrot < 0.1f)
        {
         // Holds the model still only when it is nearly stopped (under 0.3 m/s) with throttle
         // under 0.1. Any motion or throttle releases the brake completely.
         uw.axisBrake = 100 * wheelBraking;
        }
        else
        {
         uw.axisBrake = 0;
        }
        
        // Stiffness rises from wheelSpring at rest to five times that at 5 m/s or more, while
        // damping falls from wheelDamping to zero over the same range.
        uw.springRate = getVal(groundSpeed, 0, 5f, wheelSpring*1f, wheelSpring*5f);
        uw.damping = getVal(groundSpeed, 0, 5f, wheelDamping*1f, wheelDamping*0f);
    }


    /// <summary>
    /// Clamped linear interpolation: f is limited to x1..x2, then mapped from fx1 to fx2. For
    /// example, getVal(7, 0, 5, 0.4, 0.2) clamps 7 to 5 and returns 0.2. x2 must differ from x1.
    /// </summary>
    float getVal(float f, float x1, float x2, float fx1, float fx2)
    {
        if (f > x2)
        {
            f = x2;
        }

        if (f < x1)
        {
            f = x1;
        }
        f = (f - x1) / (x2 - x1);
        return fx1 + (fx2 - fx1) * f;
    }
    
    /// <summary>
    /// Must run before Start. It sets mctx and reads every tuning value that Start and the update
    /// methods use.
    /// </summary>
    public virtual void Init()
    {
        mctx = transform.root.gameObject.GetComponent<ModelControl>();
        float modelMass = mctx.pr.getParamNum(1, "modelMass");

        // Wheel defaults scale with model mass. For example, a mass of 0.2 gives spring 2, damping
        // 0.2 and braking 0.02. These values are assigned before the parameter reads below, which
        // receive them as their first argument.
        wheelSpring = modelMass * 10;
        wheelDamping = modelMass * 1;
        wheelBraking = modelMass * 0.1f;
        wheelSpringCompressCoef = 0.04f; //8 for standard 200g plane

        debug = pr.getParamNum(debug, "debug");
        advanced = pr.getParamNum(advanced, "advanced");
        jointCreate = pr.getParamNum(jointCreate, "jointCreate");
        jointCreateAxis = pr.getParamNum(jointCreateAxis, "jointCreateAxis");
        jointAxisType = pr.getParamNum(jointAxisType, "jointAxisType");
        jointAttachToName = pr.getParamVal(jointAttachToName, "jointAttachToName");
        jointSpringConst = pr.getParamNum(jointSpringConst, "jointSpringConst");
        jointDampCoef = pr.getParamNum(jointDampCoef, "jointDampCoef");
        
        liftCoef = 1.0f * pr.getParamNum(liftCoef, "liftCoef");
        dragCoef = 1.0f * pr.getParamNum(dragCoef, "dragCoef");
        inducedDragCoef = 1.0f * pr.getParamNum(inducedDragCoef, "inducedDragCoef");
        propWashCoef = pr.getParamNum(propWashCoef, "propWashCoef");
        propWashDistanceCoef = pr.getParamNum(propWashDistanceCoef, "propWashDistanceCoef");
        thrustWashName = pr.getParamVal(thrustWashName, "thrustWashName");
        airfoilDataName = pr.getParamVal(airfoilDataName, "airfoilDataName");
        renderGroupName = pr.getParamVal(renderGroupName, "renderGroupName");
        breakPartName = pr.getParamVal(breakPartName, "breakPartName");


        groundEffectEnabled = pr.getParamNum(groundEffectEnabled, "groundEffectEnabled");
        groundEffectExtraLiftCoef = pr.getParamNum(groundEffectExtraLiftCoef, "groundEffectExtraLiftCoef");
        groundEffectMaxHeight = pr.getParamNum(groundEffectMaxHeight, "groundEffectMaxHeight");

        liftPosXCoef = pr.getParamNum(liftPosXCoef, "liftPosXCoef");
        liftPosZCoef = pr.getParamNum(liftPosZCoef, "liftPosZCoef");
        liftPosXLocked = pr.getParamNum(liftPosXLocked, "liftPosXLocked");
        liftPosZLocked = pr.getParamNum(liftPosZLocked, "liftPosZLocked");
        sideBlocked = pr.getParamNum(sideBlocked, "sideBlocked");

        wheelSpring = pr.getParamNum(wheelSpring, "wheelSpring");
        wheelSpringCompressCoef = pr.getParamNum(wheelSpringCompressCoef, "wheelSpringCompressCoef");
        wheelDamping = pr.getParamNum(wheelDamping, "wheelDamping");
        wheelBraking = pr.getParamNum(wheelBraking, "wheelBraking");

        wheelVisualPos = pr.getParamNum(wheelVisualPos, "wheelVisualPos");
        wheelRadiusCoef = pr.getParamNum(wheelRadiusCoef, "wheelRadiusCoef");
        wheelSuspCoef = pr.getParamNum(wheelSuspCoef, "wheelSuspCoef");
        wheelVisualRotationCoef = pr.getParamNum(wheelVisualRotationCoef, "wheelVisualRotationCoef");
        wheelVisualSuspCoef = pr.getParamNum(wheelVisualSuspCoef, "wheelVisualSuspCoef");
        
        wheelSuspParent = pr.getParamNum(wheelSuspParent, "wheelSuspParent");



        // A drag sphere has no lift and no propeller wash. Its induced term works out to dragCoef
        // times 0.8 times the model induced coefficient, giving a drag that does not depend on
        // angle.
        if (type == "dragsphere")
        {
            inducedDragCoef = 25 * dragCoef;
            propWashCoef = 0;
            liftCoef = 0;
        }
    }
    
    
    int vcnt = 0;


    /// <summary>
    /// Links the propeller whose name equals thrustWashName. If several match, the last one in the
    /// array is kept.
    /// </summary>
    public void findPropWashProps(PhysicsProp[] props)
    {
        for (int i = 0; i < props.Length; i++)
        {
            if (props[i].name == thrustWashName)
            {
                thrustWash = props[i];
            }
        }
    }

    /// <summary>
    /// Depth-first search. It tries t.Find first, then each child's subtree in child order, and
    /// returns the first match. A null start returns null.
    /// </summary>
    private Transform findChild(Transform t, string s)
    {
        if (t == null)
        {
            return null;
        }
        Transform t1 = t.Find(s);
        if (t1 != null)
        {
            return t1;
        }

        for (int i = 0; i < t.childCount; i++)
        {
            Transform tc = t.GetChild(i);
            t1 = findChild(tc, s);
            
            if (t1 != null)
            {
                return t1;
            }
        }

        return null;
    }

    // Update is called once per frame
    void Update()
    {
        // Only wheels have per-frame visual work.
        if (!isWheel)
        {
            return;
        }
        updateWheelPos();
    } //update

    /// <summary>
    /// Needs mctx from Init. Wheels take only the wheel update, dummy surfaces apply nothing, and
    /// every other part, non-wheel axis parts included, applies aerodynamic forces.
    /// </summary>
    public void FixedUpdate()
    {
        if (mctx == null)
        {
            return;
        }

        if (isWheel)
        {
            updateWheelForces();
            return;
        }

        if (isDummy)
        {
            return;
        }
        
        // Step counter, printed in the debug 2 log line.
        i++;

        // The propeller is looked up again by name on every physics step.
        propObject = GameObject.Find(propObjectName);
        if (propObject != null)
        {
            prop = propObject.GetComponent<Propeller1>();
        }
    
        updateForces();
    }

    int vind = 0;
    /// <summary>
    /// Writes into a ring buffer of vnum vectors, wrapping vind back to 0 after slot 99. vcnt
    /// counts every write ever made.
    /// </summary>
    void addVect(Vector3 v)
    {
        if (vects == null)
        {
            vects = new Vector3[vnum];
        }
        vects[vind] = v;
        vind++;
        vcnt++;

        if (vind > vnum - 1)
        {
            vind = 0;
        }
    }

    /// <summary>
    /// Returns the j-th most recent vector, with j limited to 1..vnum. If fewer than j vectors have
    /// been written, it returns the newest one instead.
    /// </summary>
    Vector3 getVect(int j)
    {
        if (j < 1)
        {
            j = 1;
        }

        if (j > vnum)
        {
            j = vnum;
        }

        int ind = 0;

        if (j > vcnt)
        {
            j = 1;
        }

        // A negative index wraps to the end of the buffer. For example, vind 2 and j 5 give -3,
        // which reads slot 97.
        ind = vind - j;

        if (ind >= 0)
        {
            return vects[ind];
        }
        else
        {
            return vects[vnum + ind];
        }
    }

    bool isAttached()
    {
        return attached;
    }

    private PhysicsProp thrustWash;

    int i = 0;
    private bool isWheel = false;
    private bool isAxis = false;
    private bool isDummy = false;
    float ySave = 0;
    private Vector3[] vects;
    private float wrot = 0;
    /// <summary>
    /// Computes this surface's airflow from its own measured motion plus wind and propeller wash.
    /// It turns that into an angle, coefficients and force sizes, then applies lift and drag
    /// together at one shifted point on the body.
    /// </summary>
    void updateForces()
    {
        // Speed is sampled at the mesh centre, not at the transform origin.
        pt = centerMove; //model center
        pt = transform.TransformPoint(pt);

        //ground effect ge

        float ge = 0;

        // Extra lift grows linearly as the centre nears the ground: ge = groundEffectExtraLiftCoef
        // times (1 - height / groundEffectMaxHeight), with height clamped to 0..max.
        if (groundEffectEnabled == 1)
        {
            float ha = 0;
            ha = mctx.getGroundDistance(pt);
            float ha2 = ha;
            if (ha2 > groundEffectMaxHeight)
            {
                ha2 = groundEffectMaxHeight;
            }

            if (ha2 < 0)
            {
                ha2 = 0;
            }

            // For example, max 1, coefficient 0.5 and height 0.25 give ha2 0.75 and ge 0.375, so
            // lift is multiplied by 1.375.
            ha2 = 1.0f - ha2 / groundEffectMaxHeight;
            ge = groundEffectExtraLiftCoef * ha2;
        }
        // windVect is only reassigned when the model has a wind source.
        if (mctx.getWind() != null)
        {
            windVect = mctx.getWind().getWindVect(pt);
        }


        // Propeller wash is added as extra airflow, weakened as this wing moves faster relative to
        // the body's centre.
        if ((thrustWash != null) && isAttached())
        {
            float spd = 0.4f * propWashCoef;
            if (propWashDistanceCoef != 0)
            {
                // Uses last step's wing velocity, because worldSpeedVect is only updated further
                // down.
                Vector3 w2 = worldSpeedVect - mctx.body.velocity;
                // The clamp writes back to the field, so an out-of-range setting stays corrected.
                if (propWashDistanceCoef < 0.0001f)
                {
                    propWashDistanceCoef = 0.0001f;
                }

                if (propWashDistanceCoef > 20f)
                {
                    propWashDistanceCoef = 20f;
                }
                float rotSpeedLimit2 = rotSpeedLimit * propWashDistanceCoef;

                float spd2 = w2.magnitude;
                if (spd2 > rotSpeedLimit2)
                {
                    spd2 = rotSpeedLimit2;
                }

                // The wash fades linearly to zero at the limit. For example, coefficient 0.4 gives
                // a 4 m/s limit, and a relative speed of 2 m/s halves the wash.
                spd *= (1 - spd2 / rotSpeedLimit2);
            }

            windVect = windVect + thrustWash.getWorldPropWashVect() * spd;
        }


        // In FixedUpdate this is the fixed step. The 0.01 floor keeps the velocity difference from
        // using a tiny divisor.
        float dTime = Time.deltaTime;

        if (dTime < 0.01f)
        {
            dTime = 0.01f;
        }

        // Until a previous position exists, worldSpeedVect and worldSpeedVectRel stay at their
        // earlier values (zero on the first call).
        if (ptOld.x != 999)
        {
            worldSpeedVect = (pt - ptOld) / dTime; //wing selft speed
            worldSpeedVectRel = worldSpeedVect + windVect;
        }
        else
        {
            ptOld = pt;
        }

        ptOld = pt;

        // Everything from here on works in the wing's local frame, with +y as the surface normal.
        localSpeedVect = transform.InverseTransformDirection(worldSpeedVectRel);

        localSpeedVectNorml = localSpeedVect;
        // A zero vector normalizes to zero, which gives an angle of 0.
        localSpeedVectNorml.Normalize();

        //alfaDeg
        alfaDeg = (float)-(Math.Asin(localSpeedVectNorml.y) / oneDeg);

        //part rotated 180 degrees
        float rx = localSpeedVect.z;
        // The chordwise direction is whichever horizontal component is larger, so a surface
        // mounted sideways is still handled.
        if (Math.Abs(localSpeedVect.x) > Math.Abs(localSpeedVect.z))
        {
            rx = localSpeedVect.x;
        }

        // Flow from behind is mapped onto the far side of the circle. For example, 30 becomes 150
        // and -30 becomes -150, so alfaDeg covers -180..180.
        if (((Math.Sign(rx) < 0)))
        {
            if (alfaDeg > 0)
            {
                alfaDeg = 90 + (90 - alfaDeg);
            }
            else
            {
                alfaDeg = -(180 + alfaDeg);
            }
        }

        // Folds the angle back into -90..90, so 150 becomes -30 and -150 becomes 30. The built-in
        // tables and the lift-point scaling use this folded value.
        alfa90 = alfaDeg;
        if (alfaDeg > 90)
        {
            alfa90 = -180 + alfaDeg;
        }
        else if (alfaDeg < -90)
        {
            alfa90 = 180 + alfaDeg;
        }


        // The angle measured from the opposite edge, used by the loaded tables. For example,
        // alfaDeg 30 gives 150, alfaDeg -30 gives -150, and alfaDeg 0 gives -180.
        if (alfaDeg > 0)
        {
            attackAngle = 180 - alfaDeg;
        }
        else
        {
            attackAngle = -180 - alfaDeg;
        }

        if (debug == 2)
        {
            Debug.Log("attackAngle=" + attackAngle+" alfa90="+alfa90+"     "+i);
        }

        // 1 at zero angle and 0 at 90 degrees. For example, alfa90 30 gives about 0.667.
        float alfaCoefX = 1 - Math.Abs(alfa90) / 90f;
        float alfaCoefZ = alfaCoefX;

        if (liftPosXLocked == 1)
        {
            alfaCoefX = 1f;
        }

        if (liftPosZLocked == 1)
        {
            alfaCoefZ = 1f;
        }

        // The lift point moves from the mesh centre along the horizontal flow direction, by the
        // coefficient's share of the half-extent on each axis. nSpeedV keeps that unit direction
        // for the side blocking below.
        localLiftPos = new Vector3(localSpeedVectNorml.x, 0, localSpeedVectNorml.z);
        localLiftPos.Normalize();
        Vector3 nSpeedV = localLiftPos;
        // For example, flow along +z with lZ -0.5, liftPosZCoef 0.25 and the axis locked puts the
        // point 0.125 ahead of the centre.
        localLiftPos.x = -localLiftPos.x * lX * alfaCoefX * liftPosXCoef + centerMove.x;
        localLiftPos.y = 0;
        localLiftPos.z = -localLiftPos.z * lZ * alfaCoefZ * liftPosZCoef + centerMove.z;
        if (debug == 2)
        {
            Debug.Log("centerMove.x=" + centerMove.x + " centerMove.z=" + centerMove.z + " lX=" + lX + " lZ=" + lZ + " alfaCoefX="+alfaCoefX);
        }

        float cLift = 0;
        float cDrag = 0;

        // Built-in tables take the folded angle's size, and lift takes its sign from alfaDeg.
        // Loaded tables take the signed attackAngle directly.
        if (airfoilIndex < 3)
        {
            cLift = af.getLiftCoefV3(Math.Abs(alfa90), (int) airfoilIndex)*Math.Sign(alfaDeg);
            cDrag = af.getDragCoefV3(Math.Abs(alfa90), (int) airfoilIndex);
            if (debug == 2)
            {
                Debug.Log("111 cLift=" + cLift + " cDrag=" + cDrag + " attackAngle=" + attackAngle+" airfoilIndex="+airfoilIndex);
            }
        }
        else
        {
            cLift = af.getLiftCoefV4(attackAngle,(int) airfoilIndex);
            cDrag = af.getDragCoefV4(attackAngle, (int) airfoilIndex);
            if (debug == 2)
            {
                Debug.Log("111 cLift=" + cLift + " cDrag=" + cDrag + " attackAngle=" + attackAngle+" airfoilIndex="+airfoilIndex);
            }
        }


        mySpeedMs = localSpeedVect.magnitude;
        float liftCoef2 = liftCoef * 0.8f * mctx.liftCoef;
        float dragCoef2 = dragCoef * 0.8f * mctx.dragCoef;
        float inducedDragCoef2 = inducedDragCoef * 0.8f * mctx.inducedDragCoef;

        // Force grows with area times speed squared. For example, area 0.2, speed 10, liftCoef2
        // 0.8 and cLift 0.5 give a lift of 8. Drag adds a fixed induced share of 0.04 to the table
        // drag, whatever the angle.
        lift = wingSize * mySpeedMs * mySpeedMs * liftCoef2 * cLift;
        drag = wingSize * mySpeedMs * mySpeedMs * (dragCoef2 * cDrag + inducedDragCoef2 * 0.04f);


        //ground effect
        if (groundEffectEnabled == 1)
        {
            // ge is zero when the ground is beyond groundEffectMaxHeight.
            lift = lift + lift * ge;
        }


        // Mode 1 weakens forces when flow runs toward +z, reaching zero for flow fully along +z.
        // Mode 2 does the same for -z. Any other positive mode strengthens forces by up to double.
        // For example, mode 1 with z 0.6 leaves 0.4.
        if (sideBlocked > 0)
        {
            if (sideBlocked == 1)
            {
                if (nSpeedV.z > 0)
                {
                    lift = lift * (1f - nSpeedV.z);
                    drag = drag * (1f - nSpeedV.z);
                }
            }

            else if (sideBlocked == 2)
            {
                if (nSpeedV.z < 0)
                {
                    lift = lift * (1f + nSpeedV.z);
                    drag = drag * (1f + nSpeedV.z);
                }
            }

            else
            {
                lift = lift * (1f + Math.Abs(nSpeedV.z));
                drag = drag * (1f + Math.Abs(nSpeedV.z));
            }
        }

        // Runtime multipliers from setVarLiftCoef and setVarDragCoef, both zero or more.
        lift = lift*variableLiftCoef;
        drag = drag*variableDragCoef;

        // The direction is recomputed only away from 0 and 90 degrees. It is the vector
        // perpendicular to the flow within the vertical plane containing the flow, flipped toward
        // local +y. Otherwise the previous direction is kept. The sign of lift decides which way
        // the force acts.
        if (Math.Abs(alfa90) < 89.99 && Math.Abs(alfa90) > 0.01)
        {
            vect1 = Vector3.Cross(localSpeedVectNorml, Vector3.up); //get normal to Vertical plane
            localLiftVect = Vector3.Cross(localSpeedVectNorml, vect1); //get lift vect 
            //get lift vector, wing horisontal
            if (localLiftVect.y < 0)
            {   
                localLiftVect = -localLiftVect;
            }
        }

        // Drag acts straight against the local airflow.
        localDragVect = -localSpeedVect;
        localLiftVect.Normalize();
        localDragVect.Normalize();
        
        localLiftVect = localLiftVect * lift;
        localDragVect = localDragVect * drag;
        
        // Both forces are applied at the same shifted point, so any offset from the body's centre
        // of mass also produces torque.
        worldLiftPos = transform.TransformPoint(localLiftPos);
        worldLiftVect = transform.TransformDirection(localLiftVect);
        worldDragVect = transform.TransformDirection(localDragVect);
         
        //apply forces to actor
        mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);
        mctx.body.AddForceAtPosition(worldDragVect, worldLiftPos);
        // Scaled down only for the debug lines, after the forces have already been applied.
        worldLiftVect = worldLiftVect*0.1f;
        worldDragVect = worldDragVect*0.1f;

        if (debug == 1)
        {
            Debug.DrawLine(worldLiftPos, worldLiftPos + worldLiftVect, Color.white);
        }

        if (debug == 1)
        {
            Debug.DrawLine(worldLiftPos, worldLiftPos + worldDragVect, Color.yellow);
        }
    }

    /// <summary>
    /// Measures the mesh's local bounding box to find its centre and its horizontal half-extents.
    /// From these it sets wingSize as the X by Z footprint, scaled by the fmodel object's X and Z
    /// scale.
    /// </summary>
    private void getMeshInfo()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            return;
        }

        Mesh mesh = meshFilter.sharedMesh;
        if (mesh == null)
        {
            return;
        }

        Vector3[] vertices = mesh.vertices;
        int i = 0;

        int mq = mesh.vertexCount;
        while (i < mq)
        {
            if (vertices[i].x < lX)
                lX = vertices[i].x;
            if (vertices[i].x > hX)
                hX = vertices[i].x;
            if (vertices[i].y < lY)
                lY = vertices[i].y;
            if (vertices[i].y > hY)
                hY = vertices[i].y;
            if (vertices[i].z < lZ)
                lZ = vertices[i].z;
            if (vertices[i].z > hZ)
                hZ = vertices[i].z;
            i++;
        }

        // Height is ignored, so the centre sits at local y 0 and the vertical extents are zero.
        lY = hY;
        lY = 0;
        hY = 0;

        centerMove.x = (lX + hX) / 2f;
        centerMove.y = (lY + hY) / 2f;
        centerMove.z = (lZ + hZ) / 2f;

        // After centring, lX and lZ are negative half-extents and hX and hZ positive ones.
        // updateForces multiplies by the low values.
        lX = lX - centerMove.x;
        hX = hX - centerMove.x;

        lY = lY - centerMove.y;
        hY = hY - centerMove.y;

        lZ = lZ - centerMove.z;
        hZ = hZ - centerMove.z;

        // For example, x from -1 to 1 and z from 0 to 0.4 at scale 1 give centre (0, 0, 0.2), lZ
        // -0.2 and wingSize 0.8.
        wingSize = (hX - lX)*(hZ - lZ);
        wingSize = wingSize * mctx.fmodelObj.transform.localScale.x * mctx.fmodelObj.transform.localScale.z;
    }
}
