/*
 * Simulates one propeller or rotor as a Unity component: Init reads its parameters and finds its
 * render transforms, and the two find methods link it to control and gearbox parts. Each
 * FixedUpdate runs a fixed chain that feeds data forward through shared fields: computeSpeeds,
 * then computePropRPM, then applyThrustForce, then torque, damping and gyro forces, all applied to
 * mctx.body. Update spins the render transforms from propRPM and fades blades and disk by RPM
 * band. Init must run before the find methods, because they match against names that Init reads. A
 * dummy instance skips all physics and mirrors the rpm values that the sound-controlling prop
 * writes to mctx.
 */
using UnityEngine;
using System;
using Common.CalcTab;

public class PhysicsProp : PhysicsPart {
   private string name_ = string.Empty;
   private string type_ = string.Empty;
   internal float driveshaftNumber = 1;
   private float inputAileChanel = 1;
   private string inputAileName = "none";
   private string inputAileType = "none";
   private float inputElevChanel = 1;
   private string inputElevName = "none";
   private string inputElevType = "none";
   internal string airfoilDataName = "NACA-0009";
   internal string breakPartName = string.Empty;
   internal GearBoxInterface controllingPartGearBox;
   internal ControlDataInterface controllingPartThrot;
   private float controlData1 = 0;
   private float controlData2 = 0;
   private float elevControl = 0;
   private float ailControl = 0;
   private ControlDataInterface controllingPartAile;
   private ControlDataInterface controllingPartElev;
   internal float controlSound = 1;
   internal float groundDisturbanceCoef = 0;
   internal float groundDistanceCoef = 1;
   internal float groundLiftCoef = 1.3f;
   internal float inputMotorDriveshaftNumber = 1;
   internal string inputMotorName = "none";
   internal string inputMotorType = "none";
   /// <summary>
   /// These three fields drive adjustAccelerationPropTorque. RPM below propAccelerationRPMStart
   /// adds no extra torque, the RPM change rate is capped at propAccelerationRotSec per second, and
   /// a zero propAccelerationTorqCoef turns the feature off.
   /// </summary>
   internal float propAccelerationRPMStart = 500;
   internal float propAccelerationRotSec = 500;
   internal float propAccelerationTorqCoef = 0;
   internal float propConningCoef = 0;
   internal float propConningDragCoef = 0;
   internal float propDiamInch = 12;
   internal float propDirection = 0;
   internal float propDragAdjustment = 1;
   internal float propInducedDragAdjustment = 1;
   internal float propLiftAdjustment = 1;
   internal float propMass = 0.01f;
   internal float propMaxRPM = 6000;
   internal float propPitchDegree = 6;
   internal float propPitchDegreeMax = 16;
   internal float propPitchDegreeMin = -16;
   internal float propPitchInch = 6;
   /// <summary>
   /// When propStepInch is positive, FixedUpdate copies it into propPitchInch. Otherwise
   /// propPitchInch is derived from propDiamInch and propPitchDegree on every tick.
   /// </summary>
   internal float propStepInch = -1;
   /// <summary>
   /// The sign picks the gyro model in FixedUpdate: a positive value runs applyGyroPrecForces, a
   /// negative value runs applyGyroStabForces with its magnitude, and zero runs neither.
   /// </summary>
   internal float propPrecessionForce = 0.2f;
   internal float propTorqCoef = 1f;
   internal float propVer = 0;
   /// <summary>
   /// When positive, reaction torque in applyTorqForce fades linearly to zero as frontal speed
   /// reaches this value. Zero or below leaves the torque unscaled.
   /// </summary>
   private float propTorqMaxSpeed = 0;
   internal float propWindmillAdjustment = 1f; 
   internal string renderGroupName = "none";
   private float renderStyle = 0;
   internal float translationalMaxSpeedMs = 10;
   internal float translationalThrustCoef = 0;
   public float propDampCoef = 1.0f;
   /// <summary>
   /// Damping used by applyStabForces when its blend factor is 0. Init keeps it between 0 and
   /// propDampCoef.
   /// </summary>
   private float propDampCoef1 = 1.0f;
   public float zRotDampCoef = 1.0f;
   public float yRotDampCoef = 1.0f;
   public float xRotDampCoef = 1.0f;
   private float dampSpeedMS = -1; // negative parameter is disable this feature
   /// <summary>
   /// Read in Init only to derive dampRotRS.
   /// </summary>
   private float dampRotDegSec = 0;
   private float dampRotRS = -1; // negative parameter is disable this feature
   private float dampVertDeg = -1; // negative parameter is disable this feature
   internal float throtControl = 0; //stab system want change motor trottle (not for control by pilot)

   /// <summary>
   /// Shaft speed in revolutions per minute, written by computePropRPM. The render, thrust, torque
   /// and gyro code all read it.
   /// </summary>
   internal float propRPM = 0;
   /// <summary>
   /// Blade angle in radians. computePropRPM advances it by propVelocity*fdt and wraps it into
   /// 0..2π.
   /// </summary>
   internal float propPosition = 0f;
   internal float propEnergy = 0f;
   internal float propVelocity = 0f;
   internal float propMI = 0f;
   internal float engineTorque = 0f;
   internal float propHP = 0f;
   internal float propTorque = 0f;
   internal float propTorqueV1 = 0f;
   internal float propMountTorque = 0f;
   internal float propThrust = 0f;
   internal float propWashSpeedMs = 0f;
   internal float frontalSpeedMs = 0f; // input variable
   internal float relativePropPitch = 0f;
   internal float relativePropPitchDegree = 0f;
   internal float renderDiam = 0;
   internal float zeroPropPitch = 0;
   internal float zeroPropPitchDeg = 0;
   /// <summary>
   /// Set in applyThrustForce to the thrust direction scaled by the wash speed.
   /// </summary>
   private Vector3 propWashVect_ = new Vector3();
   /// <summary>
   /// True for the dummy prop type. Dummies skip airfoil loading and all of FixedUpdate, and only
   /// spin their render transforms.
   /// </summary>
   private bool isDummy;
   private Transform propTg;
   private Transform propBladesTg;
   private Transform propDiskTg;
   private Transform propHeadTg;
   internal float airfoilIndex = 3;
   /// <summary>
   /// Code 1..8 for eight known render group names, or 0 for any other name. initPropRenderer uses
   /// it to decide whether to split off a trailing digit, and Update turns codes 5 and 6 about
   /// local z instead of y.
   /// </summary>
   private float legacyPropName;

   /// <summary>
   /// Accumulated visual rotation in degrees. It is never wrapped.
   /// </summary>
   private float rotDeg = 0;
   private float rpm = 0;
   private Vector3 pt = new Vector3();
   private float fdt_;
   private Airfoil af = new Airfoil();
   internal float qq = 0;
   /// <summary>
   /// Running average of the extra acceleration torque, weighted 0.8 old to 0.2 new.
   /// </summary>
   internal float avgD = 0;
   internal float oldPropRPM = 0;
   /// <summary>
   /// An x of 999 marks that no earlier position exists yet, so the first computeSpeeds call takes
   /// no velocity sample.
   /// </summary>
   private Vector3 ptOld = new Vector3(999,0,0);
   private Vector3 windVect = new Vector3();
   private Vector3 worldSpeedVect = new Vector3();
   private Vector3 localSpeedVect = new Vector3();
   private Vector3 localSpeedVectNorm = new Vector3();

   /// <summary>
   /// The default type "propeller" is one of the two types for which Init reads the damping
   /// parameters.
   /// </summary>
   public PhysicsProp() {
      type_ = "propeller";
      name_ = "noname";
   }

   public PhysicsProp(string t, string n) {
      type_ = t;
      name_ = n;
   }
   public string name {
      get { return name_; }
      set { name_ = value; }
   }
   public string type {
      get { return type_; }
      set { type_ = value; }
   }
   public Vector3 propWashVect {
      get {
         return propWashVect_;
      }
      set {
         propWashVect_ = value;
      }
   }

   /// <summary>
   /// Sets the dummy flag early. Init repeats the same test.
   /// </summary>
   public virtual void Start() {
      if (pr.pType == pr.T_DUMMYPROP) {
         isDummy = true;
      } else {
         isDummy = false;
      }
   }
   
   /// <summary>
   /// Loads every setting, then derives the damping thresholds and the render name code, and finds
   /// the render transforms. Non-dummy props then load airfoil data. Each parameter read passes the
   /// field's current value along with its key.
   /// </summary>
   public virtual void Init () {
      if (pr.pType == pr.T_DUMMYPROP) {
         isDummy = true;
      } else {
         isDummy = false;
      }

      // Uses the mass and diameter held before the reads below, for example 0.01*12*12*0.125 =
      // 0.18. On the gearbox path computePropRPM replaces propMI with computeMI on every tick.
      propMI = propMass*propDiamInch*propDiamInch*0.125f;

      inputAileChanel = pr.getParamNum(inputAileChanel,"inputAileChanel");
      inputAileName = pr.getParamVal(inputAileName,"inputAileName");
      inputAileType = pr.getParamVal(inputAileType,"inputAileType");
      inputElevChanel = pr.getParamNum(inputElevChanel,"inputElevChanel");
      inputElevName = pr.getParamVal(inputElevName,"inputElevName");
      inputElevType = pr.getParamVal(inputElevType,"inputElevType");
      airfoilDataName = pr.getParamVal(airfoilDataName,"airfoilDataName");
      breakPartName = pr.getParamVal(breakPartName,"breakPartName");
      controlSound = pr.getParamNum(controlSound,"controlSound");
      debug = pr.getParamNum(debug,"debug");
      groundDistanceCoef = pr.getParamNum(groundDistanceCoef,"groundDistanceCoef");
      groundLiftCoef = pr.getParamNum(groundLiftCoef,"groundLiftCoef");
      groundDisturbanceCoef = pr.getParamNum(groundDisturbanceCoef,"groundDisturbanceCoef");
      inputMotorDriveshaftNumber  = pr.getParamNum(inputMotorDriveshaftNumber,"inputMotorDriveshaftNumber");
      inputMotorName = pr.getParamVal(inputMotorName,"inputMotorName");
      inputMotorType = pr.getParamVal(inputMotorType,"inputMotorType");
      propAccelerationRPMStart = pr.getParamNum(propAccelerationRPMStart,"propAccelerationRPMStart");
      propAccelerationRotSec = pr.getParamNum(propAccelerationRotSec,"propAccelerationRotSec");
      propAccelerationTorqCoef = pr.getParamNum(propAccelerationTorqCoef,"propAccelerationTorqCoef");
      propConningCoef = pr.getParamNum(propConningCoef,"propConningCoef");
      propConningDragCoef = pr.getParamNum(propConningDragCoef,"propConningDragCoef");
      propDiamInch = pr.getParamNum(propDiamInch,"propDiamInch");
      propDirection = pr.getParamNum(propDirection,"propDirection");
      propDragAdjustment = pr.getParamNum(propDragAdjustment,"propDragAdjustment");
      propInducedDragAdjustment = pr.getParamNum(propInducedDragAdjustment,"propInducedDragAdjustment");
      propLiftAdjustment = pr.getParamNum(propLiftAdjustment,"propLiftAdjustment");
      propMass = pr.getParamNum(propMass,"propMass");
      propMaxRPM = pr.getParamNum(propMaxRPM,"propMaxRPM");
      propPitchDegree = pr.getParamNum(propPitchDegree,"propPitchDegree");
      propPitchDegreeMax = pr.getParamNum(propPitchDegreeMax,"propPitchDegreeMax");
      propPitchDegreeMin = pr.getParamNum(propPitchDegreeMin,"propPitchDegreeMin");
      propPitchInch = pr.getParamNum(propPitchInch,"propPitchInch");
      propStepInch = pr.getParamNum(propStepInch,"propStepInch");
      propPrecessionForce = pr.getParamNum(propPrecessionForce,"propPrecessionForce");
      propTorqCoef = pr.getParamNum(propTorqCoef,"propTorqCoef");
      propVer = pr.getParamNum(propVer,"propVer");
      propTorqMaxSpeed = pr.getParamNum(propTorqMaxSpeed,"propTorqMaxSpeed");
      propWindmillAdjustment = pr.getParamNum(propWindmillAdjustment,"propWindmillAdjustment");
      renderGroupName = pr.getParamVal(renderGroupName,"renderGroupName");
      renderStyle = pr.getParamNum(renderStyle,"renderStyle");
      translationalMaxSpeedMs = pr.getParamNum(translationalMaxSpeedMs,"translationalMaxSpeedMs");
      translationalThrustCoef = pr.getParamNum(translationalThrustCoef,"translationalThrustCoef");
      // A dummy uses its own name as its render group, so it finds its own transforms.
      if (isDummy) {
         renderGroupName = name;
      }
      // Only propeller and mainrotor types read damping settings. Any other type gets both damping
      // coefficients set to 0, so applyStabForces applies no force.
      if (type == "propeller" || type == "mainrotor") {
         propDampCoef = pr.getParamNum(propDampCoef,"propDampCoef");
         propDampCoef1 = pr.getParamNum(propDampCoef1,"propDampCoef1");
         // The two clamps keep propDampCoef1 in 0..propDampCoef, so the blend in applyStabForces
         // stays between the two values.
         if (propDampCoef1 > propDampCoef) {
            propDampCoef1 = propDampCoef;
         }
         if (propDampCoef1 < 0) {
            propDampCoef1 = 0;
         }
         xRotDampCoef = pr.getParamNum(xRotDampCoef,"xRotDampCoef");
         yRotDampCoef = pr.getParamNum(xRotDampCoef,"yRotDampCoef");
         zRotDampCoef = pr.getParamNum(xRotDampCoef,"zRotDampCoef");
         dampSpeedMS = pr.getParamNum(dampSpeedMS,"dampSpeedMS");
         // The current dampRotRS of -1 is passed with this key. A result of zero or below sets
         // dampRotRS to -1, which turns rotation-based damping off.
         dampRotDegSec = pr.getParamNum(dampRotRS,"dampRotDegSec");
         if (dampRotDegSec > 0) {
            dampRotRS = pr.PI*dampRotDegSec/360f;
         } else {
            dampRotRS = -1;
         }
         dampVertDeg = pr.getParamNum(dampVertDeg,"dampVertDeg");
      } else {
         propDampCoef = 0;
         propDampCoef1 = 0;
      }
      // Maps exact render group names to codes. Any name not listed keeps 0.
      legacyPropName = 0;
      if (renderGroupName == "Prop") {
         legacyPropName = 1;
      }
      if (renderGroupName == "Prop1") {
         legacyPropName = 2;
      }
      if (renderGroupName == "Prop2") {
         legacyPropName = 3;
      }
      if (renderGroupName == "Prop3") {
         legacyPropName = 4;
      }
      if (renderGroupName == "tail") {
         legacyPropName = 5;
      }
      if (renderGroupName == "tail1") {
         legacyPropName = 6;
      }
      if (renderGroupName == "rotor") {
         legacyPropName = 7;
      }
      if (renderGroupName == "rotor1") {
         legacyPropName = 8;
      }
      // Searches the tree under the root's "body" child. If there is no such child, the search
      // gets null and returns.
      initPropRenderer(base.transform.root.Find("body"));

      // Dummies stop here, before the airfoil data is loaded.
      if (isDummy) {
         return;
      }
      af = new Airfoil();
      af.readAirfoils(mctx.appDataPath,mctx.modelDirName,airfoilDataName);
      if (debug == 1) {
         Debug.Log("PhysicsProp: Init "+name);
      }
   }

   public string getBreakPartName() {
      return breakPartName;
   }

   /// <summary>
   /// Scans every part and keeps the last one whose name and type match the aileron inputs, and
   /// likewise for the elevator. One part can serve as both. Nothing is cleared when no part
   /// matches.
   /// </summary>
   public virtual void findControllingPart(ControlDataInterface[] parts) {
      if (debug == 1) {
         Debug.Log("PhysicsProp: findControllingPart: "+name);
      }
      if (parts == null) return;
      for (int i=0; i < parts.Length; i++) {
         if (parts[i].name == inputAileName
            && parts[i].type == inputAileType) {
            controllingPartAile = parts[i];
            if (debug == 1) { 
               Debug.Log("main rotor aile control found: tr name="+name
                  +" inputAileName="+inputAileName + " inputAileType=" + inputAileType); 
            }
         }
         if (parts[i].name == inputElevName
            && parts[i].type == inputElevType) {
            controllingPartElev = parts[i];
            if (debug == 1) { 
               Debug.Log("main rotor elev control found: tr name="+name
                  +" inputElevName="+inputElevName + " inputElevType=" + inputElevType); 
            }
         }
      }
   }

   /// <summary>
   /// Keeps the last part whose name and type match inputMotorName and inputMotorType. Other parts
   /// only produce debug logs.
   /// </summary>
   public virtual void findGearBoxPart(SimPart[] parts) {
      if (debug == 1) {
         Debug.Log("PhysicsProp: findGearBoxPart: "); 
      }
      if (parts == null) return;
      for (int i=0; i < parts.Length; i++) {
         if (parts[i].name == inputMotorName
            && parts[i].type == inputMotorType) {
            if (debug == 1) {
               Debug.Log("PhysicsProp: findGearBoxPart: FOUND! name="+name+" "+type+
               " cpart name,type="
               +parts[i].name
               +" "
               +parts[i].type
               ); 
            }
            // The explicit cast throws if a matching part does not implement GearBoxInterface.
            controllingPartGearBox = (GearBoxInterface) parts[i];
         } else {
           if (debug == 1) {
             Debug.Log("PhysicsProp: findGearBoxPart: look at  name="+name+" "+type+
             " cpart name,type="
             +parts[i].name
             +" "
             +parts[i].type
             );            
           }
         }
      }
   }
   
   /// <summary>
   /// Walks the whole subtree depth first, so a deeper match overwrites one found earlier. For
   /// example "Prop1" splits into "Prop" and "1", and the search then looks for PropBlades1_rot,
   /// PropHead1_rot and PropDisk1_rot.
   /// </summary>
   private void initPropRenderer (Transform tr) {  
      string n1 = renderGroupName;
      string n2 = string.Empty;
      if (renderGroupName.Length > 2) {
         n1 = renderGroupName.Substring(0,renderGroupName.Length-1);
         n2 = renderGroupName.Substring(renderGroupName.Length-1);
      }
      // Only codes 2, 3, 4, 6 and 8, the names with a trailing digit, keep the split. Every other
      // name, such as "rotor", gives rotorBlades_rot and the like.
      if (legacyPropName == 2 || legacyPropName == 3
         || legacyPropName == 4
         || legacyPropName == 6
         || legacyPropName == 8) {
      } else {
         n1 = renderGroupName;
         n2 = string.Empty;
      }
      if (tr == null) return;
      for (int i=0; i < tr.childCount; i++) {
         // The main spin transform is always renderGroupName plus "_rot", for example "Prop1_rot".
         if (tr.GetChild(i).name == renderGroupName+"_rot") {
            propTg = tr.GetChild(i);
         }
         if (tr.GetChild(i).name == n1+"Blades"+n2+"_rot") {
            propBladesTg = tr.GetChild(i);
         }
         if (tr.GetChild(i).name == n1+"Head"+n2+"_rot") {
            propHeadTg = tr.GetChild(i);
         }
         if (tr.GetChild(i).name == n1+"Disk"+n2+"_rot") {
            propDiskTg = tr.GetChild(i);
         }
         initPropRenderer(tr.GetChild(i));
      }
   }

   /// <summary>
   /// Runs every frame to animate the transforms and set transparency. It does not touch physics.
   /// </summary>
   public void Update () {
      // Normalized speed clamped to 0..1. For example 3000/6000 gives 0.5.
      rpm = propRPM / propMaxRPM;
      if (rpm > 1) rpm = 1;
      if (rpm < 0) rpm = 0;

      // Converts RPM to revolutions per second. Above rotSecMax, only the excess is divided by
      // propMaxRPM.
      float rotSec = propRPM/60f;
      float rotSecMax = 1111720;
      if (rotSec > rotSecMax) {
         rotSec = rotSecMax + (rotSec-rotSecMax)/propMaxRPM;
      }
      // The prop with controlSound set publishes its speed and the gearbox throttle to mctx.
      // Dummies then copy these values.
      if (controlSound == 1 && !isDummy) {
         mctx.rpm = rpm;
         mctx.rpmSec = rotSec;
         if (controllingPartGearBox != null) {
            mctx.curThrot = controllingPartGearBox.getThrotPos();
         }
      }
      if (isDummy) {
         rpm = mctx.rpm;
         rotSec = mctx.rpmSec;
      }
    
      // The double negation spins direction 0 the negative way and direction 1 the positive way.
      rotSec = -rotSec;
      if (propDirection == 1) {
         rotSec = -rotSec;
      }
      // At 50 rev/s and a 0.01 s frame, rotDeg grows by 50*360*0.01 = 180 degrees.
      rotDeg = rotDeg + rotSec * 360 *Time.deltaTime;
      if (propTg != null) {
         propTg.transform.localRotation = Quaternion.Euler(0,rotDeg,0);
      }
      Vector3 rotV = new Vector3(0,rotDeg,0);
      // The tail codes 5 and 6 turn blades, head and disk about local z. propTg always turns about
      // y.
      if (legacyPropName >= 5 && legacyPropName <= 6 ) {
         rotV = new Vector3(0,0,rotDeg);
      }
      if (propBladesTg != null) {
         propBladesTg.transform.localRotation = Quaternion.Euler(rotV);
      }
      if (propHeadTg != null) {
         propHeadTg.transform.localRotation = Quaternion.Euler(rotV);
      }
      if (propDiskTg != null) {
         propDiskTg.transform.localRotation = Quaternion.Euler(rotV);
      }
      float pTransp = 1f;
      float dTransp = 1f;
      // Models with verNumber above 6 use this prop's own rpm. Older ones use the shared mctx.rpm.
      float rpmTransp = mctx.rpm;
      if (mctx.verNumber > 6) {
         rpmTransp = rpm;
      }
      // Higher RPM gives higher values for both blades and disk. Below 0.2 the blade value is 0
      // and the disk value is 1.
      if (rpmTransp > 0.9f) {
         pTransp = 0.98f;
         dTransp = 0.90f;
      } else if (rpmTransp > 0.8f) {
         pTransp = 0.96f;
         dTransp = 0.85f;
      } else if (rpmTransp > 0.7f) {
         pTransp = 0.94f;
         dTransp = 0.80f;
      } else if (rpmTransp > 0.6f) {
         pTransp = 0.92f;
         dTransp = 0.77f;
      } else if (rpmTransp > 0.2f) {
         if (dTransp == 0) {
            pTransp = 0.85f;
            dTransp = 0.75f;
         } else {
            pTransp = 0.9f;
            dTransp = 0.73f;
         }
      } else {
         pTransp = 0;
         dTransp = 1;
      }
      // When modelCrash is 3, the same values as below 0.2 are used.
      if (mctx.modelCrash == 3) {
         pTransp = 0;
         dTransp = 1;
      }
      // Blades and the main transform share one value and the disk uses the other. Only the direct
      // children of each transform are changed.
      setTransp(propTg,pTransp);
      setTransp(propBladesTg,pTransp);
      setTransp(propDiskTg,dTransp);
   }


   private void setTransp (Transform tr, float v) {
      if (tr == null) return;
      for (int i=0; i < tr.childCount; i++) {
         GameObject go;
         go = tr.GetChild(i).gameObject;
         setTranspGameObject(go,v);
      }
   }

   /// <summary>
   /// Sets material alpha to 1 - t on a single object. Objects without a Renderer are left as they
   /// are.
   /// </summary>
   public void setTranspGameObject (GameObject go, float t) {
      try {
         // Materials that are fully opaque are skipped, so only materials that already have some
         // transparency ever change.
         if (go.GetComponent<Renderer>() == null) return;
         Color clr = go.GetComponent<Renderer>().material.GetColor("_Color");
         if (clr.a == 1) {
            return; //don't need transparency
         }
         // The floor keeps alpha at 0.99 or lower. At t = 0 alpha would reach 1, and the check
         // above would then skip this material on every later call.
         if (t < 0.01f) t = 0.01f;
         clr.a = 1-t;
         // Replaces a two-sided material with a TransparentVertexLit one that keeps the main
         // texture. Once replaced, the shader name no longer matches, so the swap happens only
         // once for each object.
         if (go.GetComponent<Renderer>().material.shader.name.Contains("Custom/Standard2Sided") ) { //two-sided shader wrong transparency
            Texture mainTex = go.GetComponent<Renderer>().material.GetTexture("_MainTex");
            Color emissionColor =  go.GetComponent<Renderer>().material.GetColor("_EmissionColor");
            float glossiness = go.GetComponent<Renderer>().material.GetFloat("_Glossiness");
            go.GetComponent<Renderer>().material = new Material (Shader.Find("Custom/TransparentVertexLit"));
            go.GetComponent<Renderer>().material.SetColor("_Ambient", new Color(0,0,0));
            go.GetComponent<Renderer>().material.SetColor("_SpecColor", new Color(0,0,0));
            go.GetComponent<Renderer>().material.SetColor("_Emission",new Color(0.4f,0.4f,0.4f));
            go.GetComponent<Renderer>().material.SetFloat("_Shininess",0.0f);
            go.GetComponent<Renderer>().material.SetColor("_ReflectColor", new Color(0,0,0));
            go.GetComponent<Renderer>().material.SetTexture("_MainTex",mainTex);
         }
         go.GetComponent<Renderer>().material.SetColor("_Color",clr);
      } catch (System.Exception ) {
      }
   }

   /// <summary>
   /// A simpler variant. It skips shaders whose name contains "Reflect" and sets alpha 1 - t with
   /// no floor and no opaque check.
   /// </summary>
   public void setTranspGameObject462 (GameObject go, float t) { // old but work code
      try {
         MeshFilter mf = go.GetComponent<MeshFilter>();
         if (mf.GetComponent<Renderer>().material.shader.name.IndexOf("Reflect") >= 0) return;
         Color clr = mf.GetComponent<Renderer>().material.color;
         clr.a = 1-t;
         mf.GetComponent<Renderer>().material.SetColor("_Color",clr);
      } catch (System.Exception ) {
      }
   }
   public float fdt {
      get { return fdt_; }
      set { fdt_ = value; }
   }

   /// <summary>
   /// The physics step. The order matters: computeSpeeds sets the speed fields that the RPM, thrust
   /// and torque steps read. computePropRPM uses the propTorque left by the previous tick's
   /// applyThrustForce, so load torque lags by one step.
   /// </summary>
   public void FixedUpdate() {
      if (isDummy) return;
      // The time step is cached in fdt for the helpers below.
      fdt = Time.deltaTime;
      PropCalc.debug = debug; 
      // Controls are reset each step, so a missing control part means no input and full damping in
      // applyStabForces.
      ailControl = 0;
      elevControl = 0;
      if (controllingPartAile != null) {
         // The aileron value is negated before use.
         ailControl = -controllingPartAile.getControlData(inputAileChanel);  
      }
      if (controllingPartElev != null) {
         elevControl = controllingPartElev.getControlData(inputElevChanel);  
      }
      if (propStepInch > 0) {
         propPitchInch = propStepInch;
      } else {
         propPitchInch = PropCalc.getPitchInch(propDiamInch,propPitchDegree);   
      }
      computeSpeeds();
      computePropRPM();
      applyThrustForce();
      applyTorqForce();
      applyStabForces();
      // This limit is passed as degSecLimit to whichever gyro method runs.
      float gf=10000f;
      if (propPrecessionForce > 0) {
         applyGyroPrecForces(gf,propPrecessionForce);
      }
      if (propPrecessionForce < 0) {
         applyGyroStabForces(gf,-propPrecessionForce);
      }
   }
   
   /// <summary>
   /// Estimates the prop's air velocity from its position change plus wind, then expresses it in
   /// the prop's local frame. Local y is the prop axis, so its component is the frontal speed used
   /// for pitch and thrust.
   /// </summary>
   internal virtual void computeSpeeds () {
      pt = base.transform.TransformPoint(new Vector3());
      if (mctx.getWind() != null) {
         windVect = mctx.getWind().getWindVect(pt);
      }
      // The floor avoids division by a near-zero step. For example, moving 0.1 m in 0.02 s gives 5
      // m/s.
      float fdt = this.fdt;
      if (fdt < 0.001f) {
         fdt = 0.001f;
      }
      // On the first call worldSpeedVect keeps its previous value, which is zero at start, and no
      // wind is added.
      if (ptOld.x != 999) {
         worldSpeedVect = (pt - ptOld)/fdt;
         worldSpeedVect = worldSpeedVect + windVect;
      } else {
         ptOld = pt;
      }
      ptOld = pt;
      localSpeedVect = base.transform.InverseTransformDirection (worldSpeedVect);
      localSpeedVectNorm = localSpeedVect; 
      localSpeedVectNorm.Normalize();
      if (debug == 1) {
         Debug.Log("1worldSpeedVect="+worldSpeedVect+" localSpeedVect="+localSpeedVect);
      }
      frontalSpeedMs = localSpeedVect.y;

      // zeroPropPitch is the pitch that PropCalc returns for the current frontal speed and RPM.
      // The relative pitch below is the configured pitch minus this value, in both inches and
      // degrees.
      zeroPropPitch = PropCalc.getPropPitchInch(frontalSpeedMs,propRPM);
      if (debug == 2) {
         Debug.Log(" speed="+worldSpeedVect.magnitude+" zeroPropPitch="+zeroPropPitch+" propRPM="+propRPM+
         " frontalSpeedMs="+frontalSpeedMs);
      }
      zeroPropPitchDeg = PropCalc.getPitchDegree(propDiamInch,zeroPropPitch);
      relativePropPitch = propPitchInch - zeroPropPitch;   
      relativePropPitchDegree = propPitchDegree - zeroPropPitchDeg;
      if (controlSound == 1 ) {
         mctx.relativePropPitchDegree = relativePropPitchDegree;
      }
   }
   public float getPropPosition () {
      return propPosition;
   }
   /// <summary>
   /// Finds this tick's RPM in one of two ways. With a throttle part, RPM follows the control value
   /// directly. Otherwise the gearbox supplies it from the inertia and load torque. With neither
   /// part, nothing here changes.
   /// </summary>
   private void computePropRPM () {
      // This path returns early, so it leaves propMountTorque, propVelocity, propPosition and
      // propEnergy untouched. For example, a control of 0 gives (0+1)*0.5 = 0.5 of 6000, which is
      // 3000 RPM.
      if (controllingPartThrot != null) {
         throtControl = controllingPartThrot.getControlData(inputMotorDriveshaftNumber);
         float throtPos = (throtControl + 1)*0.5f;
         propRPM = propMaxRPM * throtPos;
         return;
      }
      if (controllingPartGearBox == null) return;
      float loadTorque = propTorque;
      // Negative torque, when the airflow drives the prop, is scaled by propWindmillAdjustment
      // before the gearbox sees it.
      if (propTorque < 0) {
         loadTorque = propTorque*propWindmillAdjustment;
      }
      // With a 0.01 mass and a 12 inch diameter, this gives about 5.27e-5.
      propMI = computeMI(0.5f,propMass,propDiamInch);
      propRPM  = controllingPartGearBox.getDriveshaftRPM(inputMotorDriveshaftNumber,propMI,loadTorque,fdt);
      propMountTorque = controllingPartGearBox.getTorque(inputMotorDriveshaftNumber);
      // An infinite RPM from the gearbox is replaced by 0 so it does not spread into the forces.
      if (Single.IsInfinity(propRPM)) {
         propRPM = 0;
      }
      // These checks run in order, so when flags overlap a later one wins. A main rotor crash
      // alone leaves 30 RPM, while a prop or tail crash gives 0.
      if (mctx.modelCrash > 0 && mctx.mainRotorCrash == 1) {
         propRPM = 30;
         propMountTorque = 0;
      }
      if (mctx.modelCrash > 0 && mctx.propCrash == 1) {
         propRPM = 0;
         propMountTorque = 0;
      }
      if (mctx.modelCrash > 0 && mctx.tailRotorCrash == 1) {
         propRPM = 0;
         propMountTorque = 0;
      }
      // RPM to rad/s: 3000 RPM gives about 314.16.
      propVelocity = propRPM * pr.PI / 30;
      if (propDirection == 0) {
         propPosition = (propPosition - propVelocity*fdt); 
      } else {
         propPosition = propPosition + propVelocity*fdt;
      }
      // Each check shifts the angle by only one 2π per tick.
      if (propPosition > 2*Math.PI) {
         propPosition = (propPosition - 2*pr.PI);
      }
      if (propPosition < 0) {
         propPosition = (propPosition + 2*pr.PI);
      }
      // Rotational kinetic energy, 0.5·I·ω².
      propEnergy = 0.5f * propMI * propVelocity*propVelocity;
      if (debug == 2) {
         Debug.Log(""+name+" rpm="+
         propRPM+" thrust gm="+propThrust*1000/9.8f+" deg="+propPitchDegree+" rel deg="+relativePropPitchDegree);
         Debug.Log(""+name+" tq="+propTorque+" eng tq="+engineTorque+" pwr="+(propHP*745f)+" enrgy="+(propEnergy/36000));
      }
   }
   
   /// <summary>
   /// Converts the diameter in inches to a radius in metres (0.0254 m per inch), then returns
   /// k·mass·0.45359·r².
   /// </summary>
   internal static float computeMI (float k, float mass,float diam) {
      float rad = diam*0.0254f/2;
      return k*mass*0.45359f*rad*rad;
   }
   /// <summary>
   /// Converts RPM to rad/s (6000 RPM is about 628.3), then returns 0.5·I·ω² using computeMI.
   /// </summary>
   internal static float computeEnergyJ1(float k, float mass, float diam, float rpm) {
      float rotSec = rpm/60f*2f*Mathf.PI;
      float mi = computeMI(k,mass,diam);
      return 0.5f * mi * rotSec*rotSec;
   }
    
   /// <summary>
   /// Adds torque while the prop spins up. It returns t unchanged when the coefficient is 0, below
   /// the start RPM, or when RPM is not rising.
   /// </summary>
   internal virtual float adjustAccelerationPropTorque (float t) {
      if (propAccelerationTorqCoef == 0) return t;
      float dRpm = 0;
      // Below the start RPM a negative propRPM is raised to 0. oldPropRPM is not updated in this
      // case, so the first difference after crossing the start RPM is taken against the last value
      // stored above it.
      if (propRPM < propAccelerationRPMStart) {
         if (propRPM < 0) propRPM = 0;
         dRpm = 0;
         return t;
      } else {
         // An oldPropRPM of 0 means there is no earlier sample, so dRpm stays 0.
         if (oldPropRPM != 0) {
            dRpm = propRPM - oldPropRPM;
         }
      }
      oldPropRPM = propRPM;
      // For example, a rise of 5 RPM over 0.02 s gives drr = 250, below a 500 cap. The extra
      // torque is propMI·250²·0.005·coef, smoothed into avgD.
      if (dRpm > 0) {
         float drr = dRpm / fdt;
         if (drr > propAccelerationRotSec) {
            drr = propAccelerationRotSec;
         }
         float addTorq = propMI * drr * drr * 0.005f * propAccelerationTorqCoef;
         avgD = 0.8f * avgD + 0.2f*addTorq;
         t = t + avgD;
      }
      return t;
   }

   /// <summary>
   /// A virtual hook. Here it returns t unchanged, and applyThrustForce passes the aerodynamic
   /// torque through it.
   /// </summary>
   public virtual float adjustPropTorque (float t) {
      return t;
   }

   /// <summary>
   /// Computes thrust, wash speed, torque and power from PropCalc. It then scales thrust for
   /// sideways speed, applies ground effect and coning, adds the force to the body, and stores the
   /// wash vector.
   /// </summary>
   internal virtual void applyThrustForce () {
      if (debug == 2) {
         Debug.Log("applyThrustForce "+name+" propPitchDegree="+propPitchDegree+" propRPM="+propRPM+" frontalSpeedMs="+frontalSpeedMs);
      }
      propThrust = propLiftAdjustment * PropCalc.getPropThrustNt(propDiamInch,propPitchDegree,propRPM,propLiftAdjustment,frontalSpeedMs,af);
      propWashSpeedMs = PropCalc.getPropSpeedMS(relativePropPitch,propRPM);

      propTorque = PropCalc.getPropTorque(propDiamInch,propPitchDegree,propRPM,propDragAdjustment,propInducedDragAdjustment,frontalSpeedMs,af);
      // With propVer 1, a mount torque of 0.1·thrust is kept for applyTorqForce.
      if (propVer == 1) {
         propTorqueV1 = 0.1f*propThrust;
      }
      propTorque = adjustPropTorque(propTorque);
      propHP = PropCalc.getHPFromTorque(propTorque,propRPM);
      if (debug == 2) {
         Debug.Log("applyThrustForce "+name+" thrustNt="+propThrust+" torque="+propTorque);
      }
      
      // Uses the sum of the squared local x and z speeds, clamped to translationalMaxSpeedMs. For
      // example, with a max of 10, a coef of 0.2, x = 2 and z = 1, the sum is 5, and thrust is
      // scaled by 1 + 0.5·0.2 = 1.1.
      float speedms = 0;
      speedms = Math.Abs(localSpeedVect.x*localSpeedVect.x + localSpeedVect.z*localSpeedVect.z); 
      if (speedms > translationalMaxSpeedMs) {speedms=translationalMaxSpeedMs;}
      speedms = 1 + (speedms / translationalMaxSpeedMs) * translationalThrustCoef;
      propThrust = propThrust*speedms;

      
      // These crash flags zero thrust and torque without checking modelCrash.
      if (mctx.mainRotorCrash == 1 || mctx.propCrash == 1) {
         propThrust = 0;
         propTorque = 0;
      }
      // The ground effect can change thrust and shift the point where it acts. Coning shifts that
      // point further. An exception is logged and the values computed up to that point are kept.
      Vector3 ctPos = new Vector3(0,0,0);
      try {
         propThrust = computeGroundEffectAtPos(ref ctPos,propThrust);
         ctPos = computeConningAtPos(ctPos);
      } catch (System.Exception e) {
         Debug.Log(e.Message);
      }
      Vector3 thrustVect;
      thrustVect = new Vector3(0,propThrust,0);
      
      // Adds horizontal drag against the local direction of motion, proportional to |thrust|.
      // Below 0.1 m/s the normalized direction is ignored and no drag is added.
      if (propConningCoef != 0) {
         float speedCoef = 1;
         if (localSpeedVect.magnitude < 0.1f) speedCoef = 0f;
         thrustVect.x = -localSpeedVectNorm.x * Math.Abs(propThrust) * propConningDragCoef * 0.03f * speedCoef;
         thrustVect.z = -localSpeedVectNorm.z * Math.Abs(propThrust) * propConningDragCoef * 0.03f * speedCoef;
      }

      // NaN components are set to 0 before the vector goes to the rigidbody.
      thrustVect = checkNum(thrustVect);
      thrustVect = base.transform.TransformDirection (thrustVect);
      if (debug == 1) {
         Debug.Log("worldSpeed="+worldSpeedVect.magnitude+" trot="+throtControl);
      }
      if (debug == 1) {
         Debug.Log(name+
            " pitch="+propPitchInch+" rpm="+propRPM+" propThrust="+propThrust+
            " thr.mag="+thrustVect.magnitude+" tork="+propTorque+
            " relPropPitch=" + relativePropPitch + 
            " propWashSpeed=" + propWashSpeedMs
            );
      }
      mctx.body.AddForceAtPosition(thrustVect,base.transform.TransformPoint(ctPos));
      // The wash vector is the unit thrust direction times the wash speed. When thrust is zero,
      // normalizing leaves a zero vector.
      propWashVect =   thrustVect;
      propWashVect_.Normalize();
      propWashVect = propWashVect * propWashSpeedMs;
   }

   public Vector3 getPropSpeedVect () {
      return worldSpeedVect;
   }
   public Vector3 getWorldPropWashVect () {
      return propWashVect;
   }

   private Vector3 checkNum(Vector3 v) {
      if (Single.IsNaN(v.x)) {v.x=0;}
      if (Single.IsNaN(v.y)) {v.y=0;}
      if (Single.IsNaN(v.z)) {v.z=0;}
      return v;
   }
   
   /// <summary>
   /// Raises thrust near the ground and moves the point where it acts. The gain is full at distance
   /// k1 or closer and none at 3·k1 or farther. For example, a 12 inch prop gives r3 = 0.15; with
   /// groundDistanceCoef 1 and a distance of 0.3, dx = 1 - 0.15/0.3 = 0.5, and a lift coef of 1.3
   /// scales thrust by 1.15.
   /// </summary>
   internal virtual float computeGroundEffectAtPos (ref Vector3 tPos, float thrust) {
      if (groundDistanceCoef == 0) return thrust;
      float dist = mctx.getGroundDistance(base.transform.TransformPoint(tPos));
      // The lift coefficient is clamped to at least 1 on the field itself, so the effect never
      // reduces thrust.
      if (groundLiftCoef < 1) groundLiftCoef = 1; 
      float dx = dist;
      float r3 = (propDiamInch*0.025f)*0.5f;
      float k1 = r3 * groundDistanceCoef;
      if (dx > 3*k1) {
         dx = 3*k1;
      }
      if (dx < k1) {
         dx = k1;
      }
      dx = 1-(dx-k1)/(2*k1);
      Vector3 localUp = new Vector3(0,1,0);
      localUp = base.transform.InverseTransformDirection(localUp);
      Vector3 gdir = new Vector3(0,1,0);
      // The angle is the prop axis's tilt from world up. Tilts between 30 and 150 degrees get no
      // ground effect, while near-upright and inverted props do.
      float angle = Vector3.Angle(localUp,gdir);
      if (Math.Abs(angle) > 30 && Math.Abs(angle) < 150) {
         return thrust;
      }
      thrust = thrust + thrust * dx*(groundLiftCoef-1);
      // The point moves along the horizontal part of world up as seen locally, scaled by
      // groundDisturbanceCoef, and y is flattened to 0.
      tPos.x = tPos.x + localUp.x * r3 * 0.1f * groundDisturbanceCoef * dx;
      tPos.y = 0;
      tPos.z = tPos.z + localUp.z * r3 * 0.1f * groundDisturbanceCoef * dx;
      return thrust;
   }
   
   /// <summary>
   /// Moves the point where thrust acts against the horizontal tilt direction by
   /// r3·propConningCoef. Tilts between 60 and 120 degrees leave the point unchanged.
   /// </summary>
   internal virtual Vector3 computeConningAtPos (Vector3 tPos) {
      if (propConningCoef == 0) return tPos;
      if (groundLiftCoef < 1) groundLiftCoef = 1; 
      
      float dx = 1;
      float r3 = (propDiamInch*0.025f)*0.5f;
      Vector3 localUp = new Vector3(0,1,0);
      localUp = base.transform.InverseTransformDirection(localUp);
      Vector3 gdir = new Vector3(0,1,0);
      float angle = Vector3.Angle(localUp,gdir);
      if (Math.Abs(angle) > 60 && Math.Abs(angle) < 120) {
         return tPos;
      }
      tPos.x = 1*tPos.x - (localUp.x * r3 * propConningCoef); 
      tPos.y = 0;
      tPos.z = 1*tPos.z - (localUp.z * r3 *propConningCoef); 

      return tPos;
   }

   /// <summary>
   /// Applies the reaction torque as a couple: equal and opposite local-x forces at z = ±0.3. This
   /// gives zero net force and a torque of 0.6·tq1 about the prop axis.
   /// </summary>
   public virtual void applyTorqForce() {
      Vector3 v;
      v=new Vector3();
      Vector3 tPos2;
      tPos2=new Vector3();
      Vector3 tPos1;
      tPos1=new Vector3();
      Vector3 v1;
      v1=new Vector3();
      float dir = -1;
      if (propDirection == 1) {
         dir = 1;
      }
      tPos1 = new Vector3(0,0,0.3f); 
      // For example, propTorqMaxSpeed 20 and a frontal speed of 5 give a factor of (20-5)/20 =
      // 0.75.
      float fs = Math.Abs(frontalSpeedMs);
      if (propTorqMaxSpeed > 0) {
         if (fs > propTorqMaxSpeed) fs = propTorqMaxSpeed;
         fs = (propTorqMaxSpeed - fs)/propTorqMaxSpeed;
      } else {fs=1;}
      
      // With propVer 1, a nonzero gearbox torque is replaced by the thrust-based value from
      // applyThrustForce.
      if (propVer == 1 && propMountTorque != 0) {
         propMountTorque = propTorqueV1;
      }
      float tq1 = fs* dir * adjustAccelerationPropTorque(propMountTorque) * 0.5f * propTorqCoef;
      v = new Vector3(-tq1,0,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v),base.transform.TransformPoint(tPos1));

      tPos2 = new Vector3(0,0,-0.3f); 
      v1 = new Vector3(tq1,0f,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v1),base.transform.TransformPoint(tPos2));
   }

   // http://en.wikipedia.org/wiki/Gyroscopic_effect
   public virtual void applyGyroPrecForces(float degSecLimit, float gyroForceMax) {
      // Applies two force couples whose strength grows with propRPM/propMaxRPM. Forces along the
      // prop's y at z = ±1 turn the part about local x, and forces at x = ±1 turn it about local
      // z.
      Vector3 v;
      v=new Vector3();
      Vector3 tPos2;
      Vector3 tPos1;
      tPos1=new Vector3();
      Vector3 tPos;
      Vector3 v1;
      v1=new Vector3();
      float fz = 0;
      float ft = gyroForceMax * (propRPM/propMaxRPM);
      // The body angular velocity's z component is converted to degrees per second. A rate beyond
      // ±degSecLimit gives zero force in this pair, while the second pair clamps instead.
      fz = mctx.body.angularVelocity.z;
      fz = fz / pr.PI * 180;
      if (fz > degSecLimit) {fz = degSecLimit*0;};
      if (fz < -degSecLimit) {fz = -degSecLimit*0;};
      // For example, 90 deg/s with a 10000 limit and ft = 0.1 gives fz = 0.0009.
      fz = fz / degSecLimit * ft;
      tPos = new Vector3(0,0,1f); 
      v=new Vector3(0,-fz,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v),base.transform.TransformPoint(tPos));

      tPos2 = new Vector3(0,0,-1); 
      tPos1 = new Vector3(0,0,0);
      v1=new Vector3(0,fz,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v1),base.transform.TransformPoint(tPos2));

      fz = 0;
      fz = mctx.localAngularVelocity.y;
      fz = fz / pr.PI * 180;
      if (fz > degSecLimit) {fz = degSecLimit;};
      if (fz < -degSecLimit) {fz = -degSecLimit;};
      fz = fz / degSecLimit * ft; 
      tPos = new Vector3(1,0,0); 
      v=new Vector3(0,-fz,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v),base.transform.TransformPoint(tPos));
      tPos2 = new Vector3(-1,0,0); 
      tPos1 = new Vector3(0,0,0);
      v1=new Vector3(0,fz,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v1),base.transform.TransformPoint(tPos2));
   }
   /// <summary>
   /// Negative values become 0. The factor scales both damping coefficients in applyStabForces.
   /// </summary>
   public void setPropDampingAdjustment (float f) {
      if (f < 0) f = 0;
      propDampAdjustmentCoef = f;
   }
   float propDampAdjustmentCoef = 1f;
   /// <summary>
   /// Adds rate damping as pure couples on the body for each local axis. Its strength is blended by
   /// how slow, how level and how steady the model is, and it is scaled by the shared mctx.rpm.
   /// </summary>
   public virtual void applyStabForces() {
      Vector3 v;
      v=new Vector3();
      Vector3 tPos2;
      Vector3 tPos1;
      tPos1=new Vector3();
      Vector3 tPos;
      Vector3 v1;
      v1=new Vector3();
      Vector3 ltPos;
      // The tilt of the prop axis from world vertical, in degrees.
      float vertDeg = Vector3.Angle(base.transform.InverseTransformDirection(Vector3.up), Vector3.up);;

      ltPos = mctx.body.angularVelocity;
      float rot = ltPos.magnitude;
      float speed = mctx.body.velocity.magnitude;
      // Each threshold gives a factor: 1 - clamp(value)/threshold when positive, 1 when negative,
      // and 0 when exactly zero. The damping blend uses the smallest factor.
      if (dampRotRS > 0) {
         if (rot > dampRotRS) rot = dampRotRS;
         rot = 1 - rot/dampRotRS;
      } else if (dampRotRS < 0) {
         rot = 1;
      }else {
         rot = 0;
      }
      if (dampSpeedMS > 0) {
         if (speed > dampSpeedMS) speed = dampSpeedMS;
         speed = 1 - speed/dampSpeedMS;
      } else if (dampSpeedMS < 0) {
         speed = 1;
      } else {
         speed = 0;
      }
      if (dampVertDeg > 0) {
         if (vertDeg > dampVertDeg) vertDeg = dampVertDeg;
         vertDeg = 1 - vertDeg/dampVertDeg;
      } else if (dampVertDeg < 0) {
         vertDeg = 1;
      } else {
         vertDeg = 0;
      }
      
      float p = Math.Min(vertDeg,Math.Min(rot,speed));
      float dampCoef;
      // Blends linearly from propDampCoef1 at p = 0 to propDampCoef at p = 1. For example, with
      // coefficients 0.2 and 1, an adjustment of 1 and p = 0.5, the result is 0.2 + 0.8·0.5 = 0.6.
      dampCoef = propDampCoef1*propDampAdjustmentCoef + (propDampCoef*propDampAdjustmentCoef-propDampCoef1*propDampAdjustmentCoef)*p;
      if (dampCoef > 0) {
         // Full stick deflection on an axis gives a factor of 0, so the pilot's input is not
         // damped on that axis. The elevator scales the z damping and the aileron the x damping.
         float stabAileFactor =  1 - Math.Abs(ailControl);
         float stabElevFactor = 1 - Math.Abs(elevControl);
         ltPos = mctx.body.angularVelocity;
         ltPos = mctx.body.transform.InverseTransformDirection(ltPos);
         // Each pair is an equal and opposite force at ±1 along another axis, so it adds torque
         // opposing the body's local rate on that axis and adds no net force.
         if (zRotDampCoef > 0) {
            tPos = new Vector3(1,0,0); 
            v=new Vector3(0,-ltPos.z*zRotDampCoef*dampCoef*mctx.rpm*stabElevFactor*0.5f,0);
            tPos1 = mctx.body.transform.TransformPoint(tPos);
            tPos2 = mctx.body.transform.TransformDirection(v);
            mctx.body.AddForceAtPosition(tPos2,tPos1);
            tPos = new Vector3(-1,0,0); 
            v=new Vector3(0,ltPos.z*zRotDampCoef*dampCoef*mctx.rpm*stabElevFactor*0.5f,0);
            tPos1 = mctx.body.transform.TransformPoint(tPos);
            tPos2 = mctx.body.transform.TransformDirection(v);
            mctx.body.AddForceAtPosition(tPos2,tPos1);
         }
         if (yRotDampCoef > 0) {
            tPos = new Vector3(1,0,0); 
            v=new Vector3(0,0,ltPos.y*yRotDampCoef*dampCoef*mctx.rpm*0.5f);
            tPos1 = mctx.body.transform.TransformPoint(tPos);
            tPos2 = mctx.body.transform.TransformDirection(v);
            mctx.body.AddForceAtPosition(tPos2,tPos1);
            tPos = new Vector3(-1,0,0); 
            v=new Vector3(0,0,-ltPos.y*yRotDampCoef*dampCoef*mctx.rpm*0.5f);
            tPos1 = mctx.body.transform.TransformPoint(tPos);
            tPos2 = mctx.body.transform.TransformDirection(v);
            mctx.body.AddForceAtPosition(tPos2,tPos1);
         }
         if (xRotDampCoef != 0) {
            tPos = new Vector3(0,0,1); 
            v=new Vector3(0,ltPos.x*xRotDampCoef*dampCoef*0.5f*mctx.rpm*stabAileFactor, 0);
            tPos1 = mctx.body.transform.TransformPoint(tPos);
            tPos2 = mctx.body.transform.TransformDirection(v);
            mctx.body.AddForceAtPosition(tPos2,tPos1);
            tPos = new Vector3(0,0,-1); 
            v=new Vector3(0,-ltPos.x*xRotDampCoef*dampCoef*0.5f*mctx.rpm*stabAileFactor,0);
            tPos1 = mctx.body.transform.TransformPoint(tPos);
            tPos2 = mctx.body.transform.TransformDirection(v);
            mctx.body.AddForceAtPosition(tPos2,tPos1);
         }
      }
   }

   /// <summary>
   /// Works like applyGyroPrecForces with both rates taken from mctx.localAngularVelocity. The z
   /// rate makes forces at x = ±1, the y rate makes forces at z = ±1, and the signs differ. Each
   /// pair is applied at unit distance.
   /// </summary>
   public virtual void applyGyroStabForces(float degSecLimit, float gyroForceMax) {
      Vector3 v;
      v=new Vector3();
      Vector3 tPos2;
      Vector3 tPos1;
      tPos1=new Vector3();
      Vector3 tPos;
      Vector3 v1;
      v1=new Vector3();
      
      float fz = 0;
      // Strength scales with propRPM/propMaxRPM, as in applyGyroPrecForces.
      float ft = gyroForceMax * (propRPM/propMaxRPM);
      fz = mctx.localAngularVelocity.z;
      fz = fz / pr.PI * 180;
      if (fz > degSecLimit) {fz = degSecLimit*0;};
      if (fz < -degSecLimit) {fz = -degSecLimit*0;};
      fz = fz / degSecLimit * ft;
      tPos = new Vector3(propDiamInch/2,0,0); 
      tPos = new Vector3(1,0,0); 
      v=new Vector3(0,-fz,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v),base.transform.TransformPoint(tPos));

      tPos2 = new Vector3(-propDiamInch/2,0,0);
      tPos2 = new Vector3(-1,0,0); 
      tPos1 = new Vector3(0,0,0);
      v1=new Vector3(0,fz,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v1),base.transform.TransformPoint(tPos2));

      fz = 0;
      // The y rate is clamped to ±degSecLimit rather than zeroed.
      fz = mctx.localAngularVelocity.y;
      fz = fz / pr.PI * 180;
      if (fz > degSecLimit) {fz = degSecLimit;};
      if (fz < -degSecLimit) {fz = -degSecLimit;};
      fz = fz / degSecLimit * ft; 
      tPos = new Vector3(0,0,propDiamInch/2); 
      tPos = new Vector3(0,0,1); 
      v=new Vector3(0,fz,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v),base.transform.TransformPoint(tPos));
      tPos2 = new Vector3(0,0,-propDiamInch/2); 
      tPos2 = new Vector3(0,0,-1); 
      tPos1 = new Vector3(0,0,0);
      v1=new Vector3(0,-fz,0);
      mctx.body.AddForceAtPosition(base.transform.TransformDirection(v1),base.transform.TransformPoint(tPos2));
   }
}
