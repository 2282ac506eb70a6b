/*
 * Simulates a helicopter main rotor on top of the tail-rotor behaviour it extends. Init reads the
 * aileron and elevator input bindings and tuning coefficients from the params record, and
 * findControllingPart links the rotor to the parts that supply those inputs. Each FixedUpdate
 * reads both controls, computes a visual disk tilt, advances the flybar from the body's angular
 * rate, and turns the flybar-corrected controls into force couples on the model's rigid body. It
 * also stores a cyclic drag fraction that adjustPropTorque uses to raise rotor torque.
 */
using UnityEngine;
using System;

public class PhysicsMainRotor : PhysicsTailRotor
{
  
  float controlData1 = 0;
  float controlData2 = 0;
  
  
  private float elevControl = 0;
  private float ailControl = 0;

  /// <summary>
  /// These stay null until findControllingPart finds a part whose name and type both match; while
  /// null, FixedUpdate keeps the previous control value, which starts at 0.
  /// </summary>
  ControlDataInterface controllingPartAile = null;
  ControlDataInterface controllingPartElev = null;

  private PhysicsFlyBar pFlyBar = new PhysicsFlyBar();
  
  /// <summary>
  /// The "none" defaults only match a part literally named and typed "none"; the channel number is
  /// passed to getControlData.
  /// </summary>
  private string inputAileName = "none";
  private string inputAileType = "none";
  private float inputAileChanel = 1;

  private string inputElevName = "none";
  private string inputElevType = "none";
  private float inputElevChanel = 1;
  
  private float mainRotorStep = 0;

  private float propDragAdjustment = 0.5f;
  
  
 private float visualRotorDiskTiltCoef = 1.0f;
 private float visualRotorConningCoef = 1.0f;
 private float cyclicDragCoef = 1.0f;

 /// <summary>
 /// Stays between zero and 0.5 times cyclicDragCoef, is recomputed every FixedUpdate, and is read
 /// by adjustPropTorque.
 /// </summary>
 private float cyclicDragForce = 0;
 
 private float rotorFlexCoef = 0;

 private float bladeFlapCoef = 0.8f;
 private float bladeFlapDegree = 3;


 private float flybarTiltAngle = 30;
 private float flybarHillerCoef = 0.5f;
 private float flybarPaddleCoef = 1.0f;
 private float flybarWeightCoef = 1.0f;
 private float cyclicForceCoef = 1.0f;

  
 private Vector3 mainRotTilt_ = new Vector3();
 private float rotXStep = 0;
 private float rotZStep = 0;

 private float rotFlexCoef = 0;

 private float pi2 = Mathf.PI*2;

 public PhysicsMainRotor()
   {
     type = "mainrotor";
     name = "noname";     
   }

 public PhysicsMainRotor(string t, string n): base(t, n)
   {
     type = t;
     name = n;     

   }

  
  public Vector3 mainRotorTilt
  {
    get
      {
	return mainRotTilt_;
      }
    set
      {
	mainRotTilt_ = value;
      }
  }
  
  
  public void Start()
  {
    base.Start();
  }


  override
  public void Init()
  {
    // Each setting is read with its current field value as the default, so unset keys keep the
    // initialisers. The flybar limit is pushed to pFlyBar right after it is read, so the flybar
    // uses the configured angle.
    base.Init();

    inputAileChanel = pr.getParamNum(inputAileChanel, "inputAileChanel");
    inputAileName = pr.getParamVal(inputAileName, "inputAileName");
    inputAileType = pr.getParamVal(inputAileType, "inputAileType");
    
    inputElevChanel = pr.getParamNum(inputElevChanel, "inputElevChanel");
    inputElevName = pr.getParamVal(inputElevName, "inputElevName");
    inputElevType = pr.getParamVal(inputElevType, "inputElevType");
    
    visualRotorDiskTiltCoef = pr.getParamNum(visualRotorDiskTiltCoef, "visualRotorDiskTiltCoef");
    visualRotorConningCoef = pr.getParamNum(visualRotorConningCoef, "visualRotorConningCoef");
    cyclicDragCoef =  pr.getParamNum(cyclicDragCoef, "cyclicDragCoef");
    
    cyclicForceCoef = pr.getParamNum(cyclicForceCoef, "cyclicForceCoef");
    
    rotorFlexCoef = pr.getParamNum(rotorFlexCoef, "rotorFlexCoef");
    
    flybarTiltAngle = pr.getParamNum(flybarTiltAngle, "flybarTiltAngle");
    pFlyBar.setMaxTiltAngleDeg(flybarTiltAngle);
    flybarHillerCoef = pr.getParamNum(flybarHillerCoef, "flybarHillerCoef");
    flybarPaddleCoef = pr.getParamNum(flybarPaddleCoef, "flybarPaddleCoef");
    flybarWeightCoef = pr.getParamNum(flybarWeightCoef, "flybarWeightCoef");

    bladeFlapCoef = pr.getParamNum(bladeFlapCoef, "bladeFlapCoef");
    bladeFlapDegree =  pr.getParamNum(bladeFlapDegree, "bladeFlapDegree");

    if(debug == 1) { Debug.Log("PhysicsMainRotor: Init: "+name);  }

  }
  
  override
  public void findControllingPart(ControlDataInterface[] parts)
  {
    base.findControllingPart(parts);
    
    if(debug == 1) { Debug.Log("PhysicsMainRotor: findControllingPart:  looks for "+inputAileName+" "+inputAileType+" and "+inputElevName+" "+inputElevType); }

    // A null array leaves earlier bindings in place. When several parts match, the last one in the
    // array wins, and one part may feed both inputs.
    if(parts == null) { return; }
    
    for(int i = 0; i < parts.Length; i ++)
      {
		
	if(parts[i].name == inputAileName && parts[i].type == inputAileType)
	  {
	    controllingPartAile = parts[i];
	    if(debug == 1) { Debug.Log("main rotor aile control found: tr name="+name+" inputAileName="+inputAileName+" inputAileType="+inputAileType); }
	  }
	
	if(parts[i].name == inputElevName && parts[i].type == inputElevType)
	  {
	    controllingPartElev = parts[i];
	    if(debug == 1) { Debug.Log("main rotor elev control found: tr name="+name+" inputElevName="+inputElevName+" inputElevType="+inputElevType); }
	  }
	
      }
  }
  

#region FixedUpdate
void FixedUpdate()
{
  base.FixedUpdate();

  fdt = Time.fixedDeltaTime;

  
	  	  
  if(controllingPartAile != null)
    {
      ailControl = - controllingPartAile.getControlData(inputAileChanel);
    }
  
  if(controllingPartElev != null)
    {
      elevControl = controllingPartElev.getControlData(inputElevChanel);
    }

  
  if(debug == 2)
      {
	string sfa = string.Empty;
	string sfe = string.Empty;
	
	if(controllingPartAile != null) { sfa = "Found:"; } else { sfa = "Not Found:"; }
	if(controllingPartElev != null) { sfe = "Found:"; } else { sfe = "Not Found:"; }
	
	Debug.Log("MainRotor "+name+" ailControl="+ailControl+" elevControl="+elevControl+
		  " Aileron: "+sfa+" "+inputAileName+" "+inputAileType+
		  " Elevator: "+sfe+" "+inputElevName+" "+inputElevType);
      }
  

  
  mainRotorTilt = calcMainRotorTilt();
  

  float grToRad = Mathf.PI/180;
  // The body's angular velocity is turned into rotor-local axes and multiplied by the step time,
  // which gives per-step rotation angles in radians for the flybar.
  Vector3 rotorAVel_ = base.transform.InverseTransformDirection(mctx.body.angularVelocity);
  rotorAVel_ = rotorAVel_*fdt;

  // Each unit of control becomes flybarPaddleCoef times 10 degrees of paddle angle, in radians.
  float d = flybarPaddleCoef*10*grToRad;
  pFlyBar.updateV3(fdt, rotorAVel_, (ailControl)*d, (elevControl)*d, flybarWeightCoef*0.15f);
  
  // Hiller mixing: the flybar tilt, scaled by twice flybarHillerCoef, is subtracted from the pilot
  // input below.
  float flybarElevEquCorrection = pFlyBar.getZAngle()*flybarHillerCoef*2;
  float flybarAileEquCorrection = pFlyBar.getXAngle()*flybarHillerCoef*2;
  
  if(debug == 2)
    {
      Debug.Log(" ailControl="+ailControl*1000+" elevControl="+elevControl*1000);
    }
  
  // Cyclic force scales with rotor speed as a fraction of the maximum. Example: elevControl 0.5,
  // correction 0.1, rpmpart 0.5 and cyclicForceCoef 1 give elevForce = 0.3 × 0.4 × 0.5 = 0.06.
  float rpmpart = Math.Abs(propRPM)/propMaxRPM;
  
  float elevForce = cyclicForceCoef*(0.3f)*(elevControl - flybarElevEquCorrection)*rpmpart;
  float aelForce = cyclicForceCoef*(0.3f)*(ailControl -flybarAileEquCorrection)*rpmpart;

  
  // Example: elevControl 0.8 and ailControl -0.6 at full RPM sum to 1.4, which clamps to 1; with
  // cyclicDragCoef 1 that leaves 0.5, so adjustPropTorque multiplies torque by 1.5.
  cyclicDragForce = Math.Abs(elevControl*rpmpart) + Math.Abs(ailControl*rpmpart);

  if(cyclicDragForce > 1) { cyclicDragForce = 1.0f; }
  
  cyclicDragForce = 0.5f*cyclicDragForce*cyclicDragCoef;
  
  if(debug == 2)
  {
      Debug.Log("aelForce="+aelForce*1000+" elevForce="+elevForce*1000);
  }

  applyCyclicForces(elevForce, aelForce);

}

  
  #endregion

  #region adjustPropTorque
  
  /// <summary>
  /// Scales the torque by the drag fraction from the latest FixedUpdate; with no cyclic input it
  /// returns t unchanged.
  /// </summary>
  public override float adjustPropTorque(float t)
  {
    return t*(1 + cyclicDragForce);
  }

  #endregion

  #region calcMainRotorTilt
  /// <summary>
  /// Builds the visual disk tilt. x and z come from the body's world-space x and z angular steps,
  /// phased by the blade angle, and y is the blade angle from getPropPosition. It also writes
  /// mainRotorTilt itself.
  /// </summary>
  private Vector3 calcMainRotorTilt()
  {    
    rotFlexCoef = (relativePropPitchDegree/ 130.0f)*visualRotorConningCoef;
    
    rotXStep = mctx.body.angularVelocity.x*fdt;
    rotZStep = mctx.body.angularVelocity.z*fdt;
    
    // Example: at 1200 RPM and a 0.02 s step the phase advances 0.4 revolutions, about 2.51 rad,
    // and is then wrapped back into 0 to 2π.
    mainRotorStep = mainRotorStep + (propRPM/60)*fdt*Mathf.PI*2;
    if(mainRotorStep > Math.PI*2) { mainRotorStep = mainRotorStep - Mathf.PI*2; }
    if(mainRotorStep < 0) { mainRotorStep = mainRotorStep + Mathf.PI*2; }
    
    float cos = 0;
    float sin = 0;
      
    float ms = mainRotorStep;

    ms = getPropPosition();

    cos = rotXStep*0.8f; // reduced by flap
    sin = rotZStep*0.8f;     
    
    float a = 0;
    // Asin alone covers only -π/2 to π/2. For negative z steps the angle is mirrored into the
    // other half, so it gives the direction of the (x, z) step on a full circle. Below a length of
    // 0.0001 the angle stays 0.
    float len = (float) Math.Sqrt(cos*cos + sin*sin);
    a = 0;
    
    if(len > 0.0001f) { a = (float)Math.Asin(cos/len); }   
    
    if(sin < 0) { a = -Mathf.PI/2 - (a + Mathf.PI/2); }
    
    // Example: with ms 0 and only a positive z step s, len = s and a = π, so x = 0 and z = -5s
    // times visualRotorDiskTiltCoef, a tilt against the rotation.
    a = a + Mathf.PI + ms;   

    Vector3 maint = new Vector3(cos, ms, sin);
    
    maint.x = (len*5.0f*(float)Math.Sin(a))*visualRotorDiskTiltCoef;
    maint.y = ms;
    maint.z = (len*5.0f*(float)Math.Cos(a))*visualRotorDiskTiltCoef;
    
    mainRotorTilt = maint;
    
    return maint;
  }
  #endregion
  
  #region apply forces
  /// <summary>
  /// Each input becomes a couple: opposite vertical forces one local unit either side of centre,
  /// along x for elevator and along z for aileron, so they add torque without net lift. A third,
  /// sideways force at the centre scales with rotorFlexCoef and is zero by default. Vectors are
  /// built in local space and converted to world space.
  /// </summary>
  public void applyCyclicForces( float elevForce, float aelForce)
  {    
    Vector3 halfForceVector = new Vector3();
    Vector3 rotorFlexForce = new Vector3();
 
    Vector3 p1 = new Vector3();
    Vector3 p2 = new Vector3();
    Vector3 p3 = new Vector3();
 
    p1 = new Vector3(1, 0, 0);
    halfForceVector = new Vector3(0, elevForce, 0);   
     mctx.body.AddForceAtPosition(transform.TransformDirection(halfForceVector), transform.TransformPoint(p1));
    
    
    p2 = new Vector3(-1, 0, 0);
    halfForceVector = new Vector3(0, -elevForce, 0);
    
    mctx.body.AddForceAtPosition(transform.TransformDirection(halfForceVector), transform.TransformPoint(p2));
    
    p3 = new Vector3(0, 0, 0);
    rotorFlexForce  = new Vector3(-elevForce*rotorFlexCoef, 0, 0);
     mctx.body.AddForceAtPosition(transform.TransformDirection(rotorFlexForce), transform.TransformPoint(p3));
    
    
   
    p1 = new Vector3(0, 0, 1);
    
    halfForceVector = new Vector3(0, -aelForce, 0);
     mctx.body.AddForceAtPosition(transform.TransformDirection(halfForceVector), transform.TransformPoint(p1));
    
    p2 = new Vector3(0, 0, -1);
    
    halfForceVector = new Vector3(0, aelForce, 0);
    
     mctx.body.AddForceAtPosition(transform.TransformDirection(halfForceVector), transform.TransformPoint(p2));
    
    p3 = new Vector3(0, 0, 0);
    rotorFlexForce  = new Vector3(0, 0, aelForce*rotorFlexCoef);
     mctx.body.AddForceAtPosition(transform.TransformDirection(rotorFlexForce), transform.TransformPoint(p3));

  }
  #endregion

}
