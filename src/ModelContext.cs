/*
 * Configures a model's Rigidbody from item parameters and, for car models, drives four wheels from
 * controller axes on each physics step. Awake gets the shared Context, fixes the physics step at
 * 1/physicsFPS, can reload the item's parameter lines, and applies mass, CG and inertia. It then
 * switches off the fmodel renderers and refreshes meshes and shaders. Car setup waits for the
 * first FixedUpdate through carComplete; after that, FixedUpdate steers and applies torque and
 * anti-roll forces, while Update drives wheel visuals and engine audio. Propeller components write
 * rpm and the water and prop levels through this class, and a contact on a prop1 collider sets the
 * shared crash flag.
 */
using UnityEngine;
using System;
using System.Collections;


public class ModelContext: MonoBehaviour {

  /// <summary>
  /// Shared Context, fetched in Awake and fetched again in each Update; Awake, setParams,
  /// FixedUpdate and the car methods use it without a null check.
  /// </summary>
  private Context ctx;
  public float crashFlag;

  /// <summary>
  /// Hides the inherited transform property; it is set once in Awake and read by renderFix, so
  /// renderFix must run after that assignment.
  /// </summary>
  private UnityEngine.Transform transform;
  public Rigidbody body;
  /// <summary>
  /// Spin written by Propeller1 on each physics step as (1 + axis) / 2, so an axis of -1 gives 0
  /// and +1 gives 1; PropRender reads it for blade speed and transparency.
  /// </summary>
  public float rpm;

  public Hashtable wheels = new Hashtable();

  /// <summary>
  /// Offset used as the body's centre of mass; setParams overwrites it per skill, and carInit adds
  /// it to the CG object's position when that object exists.
  /// </summary>
  public Vector3 CG = new Vector3( -0.1f, 0,0);
  public Vector3 inertiaTensor = new Vector3(0.1f, 0.1f, 0.1f);
  public float mass = 1.0f;

  //wind
  public float liftCoef = 1f;
  public float dragCoef = 1f;
  public float inducedDragCoef = 1f;
  //hydro
  private float waterCoef = 20;

  private Wind wind;//item


  //car
  private float steerAngle = 45f;
  private float extraSteerAngle = 10f;
  private float maxTork = 100;
  private float maxSpeed = 20;
  private float deltaSpeed = 5f;
  private float steerDiff = 0.9f;

  private float fRollBarForce = 15f;
  private float bRollBarForce = 15f;

  private float fDrive = 1.0f;
  private float bDrive = 1.0f;

  /// <summary>
  /// Physics steps per second: Awake sets Time.fixedDeltaTime to 1/120 s, about 0.0083 s, and
  /// carInit scales torque and roll-bar forces by 100/physicsFPS.
  /// </summary>
  private float physicsFPS = 120f;

//local

  private GameItem myGA;
  /// <summary>
  /// Compared against Context.M_CAR and Context.M_BOAT; within this class it is assigned only
  /// through setMType.
  /// </summary>
  private float mType;

  /// <summary>
  /// Written by Propeller1 from fluid-volume events, and set to -1000 once the last volume is left.
  /// </summary>
  private float waterLevel = 0;
  private float propLevel = 0;

  private int updateCount;
  private int collisionStayCount;
//car
  private float carComplete = 0;
  private WheelData LFWheel;
  private WheelData LBWheel;
  private WheelData RFWheel;
  private WheelData RBWheel;

  private GameObject cgo;
  /// <summary>
  /// Latest steering and pedal axes; setTorque reads steer for the differential, and carUpdate
  /// reads pedal for the audio pitch.
  /// </summary>
  private float steer = 0;
  private float pedal = 0;
  private float groundSpeed;

  private float pitchCoefMax = 0.6f;
  private float pitchCoefMin = 0.2f;

  public GameItem getMyGameItem(){
    return myGA;
  } //end getMyGameItem

  public void setMyGameItem(GameItem ga){
    myGA = ga;
  } //end setMyGameItem

  public float getMType() {
      return mType;
  }

  public void setMType(float f) {
      mType = f;
  }

  public float getWaterLevel() {
      return waterLevel;
  }

  public void setWaterLevel(float f) {
      waterLevel = f;
  }

  public float getPropLevel() {
      return propLevel;
  }

  public void setPropLevel(float f) {
      propLevel = f;
  }

  public Wind getWind() {
      return wind;
  }

  public void setWind(Wind w) {
      wind = w;
  }


  private float flipTime = 1.0f;
  private void Awake() {
      ctx = Context.getContext();
      transform = gameObject.transform;
      // Clears any crash left from an earlier model so that OnCollisionStay can flag a new one.
      ctx.crashFlag = 0.0f;
      ctx.modelObject = gameObject;

      // 1/120 gives a step of about 0.0083 s.
      Time.fixedDeltaTime = 1f / physicsFPS;

//load model params
//read params

      ctx.curItem = ctx.getModelGameItem(ctx.curModel);

      // With forceLoadParams, parameter lines come from a bundled resource when the resource table
      // lists the product, otherwise from getFile with the product's location; they are parsed
      // before setParams reads them.
      if (ctx.forceLoadParams) {

          if (ctx.resourceTable[ctx.curItem.productIdentifier] != null) {
              ctx.curItem.paramLines = ctx.readResourceText((string)ctx.resourceTable[ctx.curItem.productIdentifier] + "params");
          } else {
              ctx.curItem.paramLines = ctx.getFile(ctx.getAPath(), ctx.webAddress, ctx.appID, ctx.curItem.productIdentifier, ctx.curItem.productLocation, "params.txt");
          }
          ctx.curItem.loadParams();
      }

      setParams(ctx.curItem);

//adjust running model physics

      body = gameObject.GetComponent<Rigidbody>();


      ctx.mobj = GameObject.Find("fmodel");

      // The inertia rotation is reset to identity so that the tensor acts along the body's local
      // axes.
      gameObject.GetComponent<Rigidbody>().centerOfMass = CG;
      gameObject.GetComponent<Rigidbody>().mass = mass;
      gameObject.GetComponent<Rigidbody>().inertiaTensor = inertiaTensor;
      gameObject.GetComponent<Rigidbody>().inertiaTensorRotation = Quaternion.identity;

      // hideGO writes its flag straight into Renderer.enabled, so false switches off every
      // renderer under the first object named fmodel found in the scene.
      hideGO(false, GameObject.Find("fmodel"));

      recalcBounds(gameObject);

      renderFix();

  } //end Awake

  /// <summary>
  /// Recomputes the bounds of each shared mesh in the hierarchy, depth first; sharedMesh is the
  /// asset mesh, so other objects using it get the new bounds too.
  /// </summary>
  public void recalcBounds(GameObject go) {
      if (go == null) {
          return;
      }
      MeshFilter meshFilter = go.GetComponent<MeshFilter>();
      if (meshFilter != null && meshFilter.sharedMesh != null) {
          meshFilter.sharedMesh.RecalculateBounds();
      }
      Transform transform = go.transform;
      int childCount = transform.GetChildCount();
      for (int i = 0; i < childCount; i++) {
          recalcBounds(transform.GetChild(i).gameObject);
      }
  }

  /// <summary>
  /// Overwrites a field only when the lookup returns more than GameItem.P_ERR, so missing
  /// parameters keep their defaults; mass, CG and inertia take the entry for the current skill
  /// (curSkill 1 reads index 0), and waterCoef always reads index 0.
  /// </summary>
  public void setParams(GameItem gi) {

      if (gi == null) {
          return;
      }

      //mass
      float f1 = 0;
      f1 = gi.getParamNum("mass",ctx.curSkill-1);
      if (f1 > GameItem.P_ERR) {
          mass = f1;
      }

      CG = gi.getParamVect(CG, "CG", ctx.curSkill-1);
      inertiaTensor = gi.getParamVect(inertiaTensor, "inertiaTensor", ctx.curSkill-1);

      f1 = gi.getParamNum("waterCoef", 0);
      if (f1 > GameItem.P_ERR) {
          waterCoef = f1;
      }

  }

  void Start() {
    // Kinematic bodies get no starting motion; others start moving upward at 1 unit/s.
    if(body.isKinematic) return;
    body.velocity = new Vector3(0,1.0f,0);
    if (Context.debugFlag) Debug.Log("model context start");
  } //end Start


  private void renderFix() {

      try {

          // Each material's shader is replaced by the one Shader.Find returns for the same name;
          // Renderer.materials gives per-renderer material instances. An exception logs its
          // message and skips the remaining renderers.
          var renderers = transform.GetComponentsInChildren<Renderer>();

          foreach (var renderer in renderers) {
              var materials = renderer.materials;
              if (materials != null) {
                  for (var j = 0; j < materials.Length; j++) {
                      if (materials[j].shader != null) {
                          materials[j].shader = Shader.Find(materials[j].shader.name);
                      }
                  }
              }
          }
      } catch (Exception e) {
        Debug.Log(e.Message);
      }

  }


  private int cnt = 0;

  void Update () {

    // Context is fetched again each frame, and nothing runs until it has a controller.
    ctx = Context.getContext();

    if (ctx == null) {
      return;
    }
    if (ctx.ctl == null) {
      return;
    }

    if(body.isKinematic) return;


    setWind(ctx.wind);

    updateCount++;
    // On the first update that passes the guards, the fmodel renderers are switched off again.
    if (updateCount == 1) {
        hideGO(false, GameObject.Find("fmodel"));
    }

    if (mType == Context.M_CAR) {
      carUpdate();
    }

  } //end Update

  private void FixedUpdate() {

    // Reports each physics step's length and the body to the context before the car physics run.
    ctx.updateModelUse(Time.fixedDeltaTime, body);

    if (mType == Context.M_CAR) {
        carFixedUpdate();
    }
  }

  public float getWaterCoef() {
      return waterCoef;
  }


    /// <summary>
    /// Unlike Awake, this affects only direct children named fmodel, with hide passed straight to
    /// Renderer.enabled.
    /// </summary>
    public void hideFModel(bool hide) {

        for (int i = 0; i < gameObject.transform.childCount; i++) {

            if (gameObject.transform.GetChild(i).name == "fmodel") {

                hideGO(hide, gameObject.transform.GetChild(i).gameObject);
             }
        }
    }
    public void hideGO(bool hide, GameObject go){
        if (go == null) {
            return;
        }

        if (go.GetComponent<Renderer>() != null) {
            go.GetComponent<Renderer>().enabled = hide;
        }

        for (int i = 0; i < go.transform.childCount; i++) {
            hideGO(hide, go.transform.GetChild(i).gameObject);
        }
    }

    void OnCollisionStay (Collision collision) {

        if (collision == null) return;
        if (collision.contacts == null) return;
        if (collision.contacts.Length == 0) return;
        // Once a crash is flagged, further contacts are ignored until ctx.crashFlag is cleared
        // again.
        if (ctx.crashFlag != 0.0f) return;

        collisionStayCount++;

        for (int i = 0; i < collision.contacts.Length; i++) {

            ContactPoint contact = collision.contacts[i];

            // Any contact where either collider is named prop1 flags a crash; setTorque then
            // forces zero throttle and Propeller1 gives zero thrust.
            if (contact.thisCollider.name.Equals("prop1") || contact.otherCollider.name.Equals("prop1")) {

                if (ctx.crashFlag == 0.0f) {
                    ctx.crashFlag = 1.0f;
                }
            }

        }

      }//end OnCollisionStay


    public float getPhysicsFPS() {
        return physicsFPS;
    }

    //car =----------------------

    private void carInit() {

        // Wheel object names come from item parameters and default to Wheel when absent.
        string df = "Wheel";
        string LFname;
        string RFname;
        string LBname;
        string RBname;
        LFname = myGA.getParamVal("LFname");
        RFname = myGA.getParamVal("RFname");
        LBname = myGA.getParamVal("LBname");
        RBname = myGA.getParamVal("RBname");
        if (LFname == null) {
            LFname = df;
        }
        if (RFname == null) {
            RFname = df;
        }
        if (LBname == null) {
            LBname = df;
        }
        if (RBname == null) {
            RBname = df;
        }

        LFWheel = new WheelData("LFWheel", LFname, myGA);
        RFWheel = new WheelData("RFWheel", RFname, myGA);
        LBWheel = new WheelData("LBWheel", LBname, myGA);
        RBWheel = new WheelData("RBWheel", RBname, myGA);

        // Starts as complete, then each failing init overwrites the code, so the last failure in
        // the order LF, LB, RF, RB wins; LF and RB both failing gives -4.
        carComplete = 1;


        if (LFWheel.init() < 0) { carComplete = -1; }
        if (LBWheel.init() < 0) { carComplete = -2; }
        if (RFWheel.init() < 0) { carComplete = -3; }
        if (RBWheel.init() < 0) { carComplete = -4; }


	    cgo = GameObject.Find("CG");
	    if (cgo != null) {
            // With a CG object, the centre of mass becomes its offset from the model's position
            // plus the CG parameter, e.g. model at (0,0,0), CG object at (0,0.2,0.1) and CG
            // (-0.1,0,0) give (-0.1,0.2,0.1).
            gameObject.GetComponent<Rigidbody>().centerOfMass = (-gameObject.transform.position + cgo.transform.position) + CG;
	    }
      gameObject.GetComponent<Rigidbody>().inertiaTensor = inertiaTensor;



//read var params
      float f1 = 0;
      // Car tuning values read index 0 and, as in setParams, keep their defaults when the lookup
      // is not above P_ERR.
      f1 = myGA.getParamNum("steerAngle", 0);
      if (f1 > GameItem.P_ERR) {
          steerAngle = f1;
      }
      f1 = myGA.getParamNum("extraSteerAngle", 0);
      if (f1 > GameItem.P_ERR) {
          extraSteerAngle = f1;
      }
      f1 = myGA.getParamNum("maxTork", 0);
      if (f1 > GameItem.P_ERR) {
          maxTork = f1;
      }
      f1 = myGA.getParamNum("maxSpeed", 0);
      if (f1 > GameItem.P_ERR) {
          maxSpeed = f1;
      }
      f1 = myGA.getParamNum("deltaSpeed", 0);
      if (f1 > GameItem.P_ERR) {
          deltaSpeed = f1;
      }
      f1 = myGA.getParamNum("steerDiff", 0);
      if (f1 > GameItem.P_ERR) {
          steerDiff = f1;
      }
      f1 = myGA.getParamNum("fRollBarForce", 0);
      if (f1 > GameItem.P_ERR) {
          fRollBarForce = f1;
      }
      f1 = myGA.getParamNum("bRollBarForce", 0);
      if (f1 > GameItem.P_ERR) {
          bRollBarForce = f1;
      }

      f1 = myGA.getParamNum("fDrive", 0);
      if (f1 > GameItem.P_ERR) {
          fDrive = f1;
      }
      f1 = myGA.getParamNum("bDrive", 0);
      if (f1 > GameItem.P_ERR) {
          bDrive = f1;
      }


//adjust global params
		maxTork = maxTork * 100/physicsFPS;
		fRollBarForce = fRollBarForce * 100/physicsFPS;
		bRollBarForce = bRollBarForce * 100/physicsFPS;
//skill adjust      
      if (ctx.curSkill == 1) {
          steerAngle = steerAngle * 0.4f;
      }
      if (ctx.curSkill == 2) {
          steerAngle = steerAngle * 0.7f;
      }
      if (ctx.curSkill == 1) {
          steerAngle = steerAngle * 1;
      }
    } //carInit

    private void carUpdate() {
        // Skips both an uninitialised car (0) and a failed one (negative).
        if (carComplete < 1) { return; }

        LFWheel.UpdateWheel();
        LBWheel.UpdateWheel();
        RFWheel.UpdateWheel();
        RBWheel.UpdateWheel();


        if (gameObject.GetComponent<AudioSource>() != null){
                            // just make it frequence different upon wheel direction
            pitchCoefMin = 0.2f;
            pitchCoefMax = 0.6f;

            // Throttle (pedal+1)/2 sets the pitch from 0.2 at rest to 0.8 at full pedal; the
            // source stays muted while throttle is 0.05 or less, e.g. pedal -0.95 gives 0.025.
            gameObject.GetComponent<AudioSource>().pitch = pitchCoefMin + (pedal + 1f) * 0.5f * pitchCoefMax;
            if ((pedal + 1f) * 0.5f > 0.05f){
                gameObject.GetComponent<AudioSource>().mute = false;
            }
            else
            {
                gameObject.GetComponent<AudioSource>().mute = true;
            }
        }
    } //end carUpdate

    private void carFixedUpdate() {
//init in fixedupdate, bec need control values
          if (carComplete == 0f)
          {
              carInit();
          }
        if (carComplete < 0) { return; }
//moidel is ready--------------------

//controls
        float speed = 0;
        if (ctx == null) {
          return;
        }
        if (ctx.ctl == null) {
          return;
        }

        // Axis 4 steers; for positive steer the right front wheel gets the extra angle, for
        // negative steer the left one does. With steer 0.5, steerAngle 45 and extraSteerAngle 10,
        // RF gets 27.5 degrees and LF 22.5.
        steer = ctx.ctl.getAxis(4);
        if (steer >= 0f) {
            RFWheel.setSteerAngle(steer * (steerAngle + extraSteerAngle));
            LFWheel.setSteerAngle(steer * (steerAngle));
        }
        else {
            LFWheel.setSteerAngle(steer * (steerAngle + extraSteerAngle));
            RFWheel.setSteerAngle(steer * (steerAngle));
        }
        // The full velocity magnitude, vertical motion included, is passed to every wheel as
        // ground speed.
        groundSpeed = gameObject.GetComponent<Rigidbody>().velocity.magnitude;

        //set drives
        setTorque(fDrive, bDrive);
        //twist bars 2 bars
        antiRollBar(LFWheel, RFWheel, fRollBarForce);
        antiRollBar(LBWheel, RBWheel, bRollBarForce);

        RaycastHit info;
        // A downward ray from the object found as fmodel passes whatever it hits to the GX
        // helper's setWatObject.
        if ((ctx.mType == Context.M_CAR) && Physics.Raycast(ctx.mobj.transform.position, new Vector3(0, -1, 0), out info)) {
            if (ctx.getGX() != null) {
                ctx.getGX().setWatObject(info.collider.gameObject);
            }
        }
    } //end carFixedUpdate


//---------------RWD or AWD
    private void setTorque(float frontCoef, float backCoef) {

        // Axis 3 is the pedal; a crash pins it to -1, which maps to zero throttle.
        pedal = ctx.ctl.getAxis(3);
        if (ctx.crashFlag > 0) {
            pedal = -1.0f;
        }

        //diff turn
        float f, fl, fr;
        fl = 1;
        fr = 1;
        f = steer;
        if (f > 1.0f) {
            f = 1.0f;
        }
        else if (f < -1.0f) {
            f = -1.0f;
        }
        // Differential: the clamped steer times steerDiff raises left torque and lowers right
        // torque; steer 1 with steerDiff 0.9 gives fl 1.9 and fr 0.1, and neither factor drops
        // below 0.
        f = f * steerDiff; //diff sensitivity
        fl = 1f + f;
        fr = 1f - f;
        if (fl < 0) {
          fl = 0;
        }
        if (fr < 0) {
          fr = 0;
        }

        // Maps pedal -1..1 to throttle 0..1; each wheel's torque limit is maxTork times its axle
        // coefficient times its side factor.
        float throttle = (pedal + 1f) * 0.5f;

		LFWheel.setTargetSpeed(throttle, maxSpeed, deltaSpeed, maxTork*frontCoef*fl, groundSpeed);
		RFWheel.setTargetSpeed(throttle, maxSpeed, deltaSpeed, maxTork*frontCoef*fr, groundSpeed);
		LBWheel.setTargetSpeed(throttle, maxSpeed, deltaSpeed, maxTork*backCoef*fl, groundSpeed);
		RBWheel.setTargetSpeed(throttle, maxSpeed, deltaSpeed, maxTork*backCoef*fr, groundSpeed);

    } //end setTorque

    // Adjusts friction to keep it from flipping
	  private void antiRollBar(WheelData WheelL, WheelData WheelR, float AntiRoll) {

            // Travel stays at 1 for a wheel without ground contact.
            float travelL = 1.0f;
            float travelR = 1.0f;

            if (gameObject.GetComponent<Collider>() == null) {
                return;
            }

                RaycastHit hit;
                bool groundedL = WheelL.getCol().GetGroundHit(out hit);

                if (groundedL) {
                    // Travel is the distance from the wheel centre down to the contact, minus the
                    // radius, as a fraction of suspension travel: a contact 0.35 below with radius
                    // 0.3 and travel 0.1 gives 0.5.
                    travelL = (-WheelL.getCol().transform.InverseTransformPoint(hit.point).y - WheelL.getCol().radius) / WheelL.getCol().SuspensionTravel;
                }

                bool groundedR = WheelR.getCol().GetGroundHit(out hit);
                if (groundedR) {
                  travelR = ( -WheelR.getCol().transform.InverseTransformPoint(hit.point).y - WheelR.getCol().radius) / WheelR.getCol().SuspensionTravel;
                }

                // The force grows with the difference in travel: travelL 0.6, travelR 0.2 and 12.5
                // give 5, pushing the left wheel's point down and the right one's up. NaN or
                // infinity, as from zero suspension travel, becomes 0.
                float antiRollForce = (travelL - travelR) * AntiRoll;
                if (float.IsNaN(antiRollForce)) {
                    antiRollForce = 0;
                }
                if (float.IsInfinity(antiRollForce)) {
                    antiRollForce = 0;
                }

                // Forces act only at grounded wheels.
                if (groundedL) {
                    body.AddForceAtPosition(WheelL.getCol().transform.up * -antiRollForce, WheelL.getCol().transform.position);
                }
                if (groundedR) {
                    body.AddForceAtPosition(WheelR.getCol().transform.up * antiRollForce, WheelR.getCol().transform.position);
                }
	  }


}//end ModelContext
