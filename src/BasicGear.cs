/*
 * Unity component for one landing-gear wheel on a model. Start reads the spring, bounce and
 * steering settings through pr.getParamNum and classifies the gear by its object name. It then
 * builds a child object carrying a UniversalWheel tied to the root Rigidbody. FixedUpdate steers
 * tail or nose gear by rotating the parent transform from a receiver channel, fetching the
 * receivers from the root ModelControl if they were missing.
 */
using UnityEngine;

public class BasicGear : PhysicsPart
{
	private float mainGearBSpeed;
	private float mainGearBounce;
	private float mainGearDamping= 100;
	private float mainGearFSpeed= 10;
	private float mainGearFriction= 0.08f;
	private float mainGearFrictionOrt= 1.1f;
	private float mainGearSpring= 100;
	private float tailGearBounce= 0.6f;
	private float tailGearControlChannel= 3;
	private float tailGearFriction= 0.08f;
	private float tailGearFrictionOrt= 1.1f;
	private float tailGearSpring= 100;
	private float tailGearTurnRatio= 1;
	private float noseGearBounce= 0.6f;
	private float noseGearControlChannel= 3;
	private float noseGearFriction= 0.08f;
	private float noseGearFrictionOrt= 1.1f;
	private float noseGearSpring= 100;
	private float noseGearTurnRatio= 1;

    private float jointSpringConst = 300;
    private float jointDampCoef;

    public float radius=0.02f;
	public float travel=0.02f;

    private WheelCollider wc;
	private MeshCollider mc;

	public ModelControl mctx;
	private float gearType;


    private UniversalWheel uw;
    private GameObject uwga;

	private SimPart[] receivers;

	private ControlDataInterface[] parts_;

	public ControlDataInterface[] parts {
		get {
			return parts_;
		}
		set {
			parts_ = value;
		}
	}

	void Start()
	{
		mainGearBSpeed = pr.getParamNum (mainGearBSpeed, "mainGearBSpeed");
		mainGearBounce = pr.getParamNum(mainGearBounce,"mainGearBounce");
		mainGearDamping = pr.getParamNum(mainGearDamping,"mainGearDamping");
		mainGearFSpeed = pr.getParamNum(mainGearFSpeed,"mainGearFSpeed");
		mainGearFriction = pr.getParamNum(mainGearFriction,"mainGearFriction");
		mainGearFrictionOrt = pr.getParamNum(mainGearFrictionOrt,"mainGearFrictionOrt");
		mainGearSpring = pr.getParamNum(mainGearSpring,"mainGearSpring");
		tailGearBounce = pr.getParamNum(tailGearBounce,"tailGearBounce");
		tailGearControlChannel = pr.getParamNum(tailGearControlChannel,"tailGearControlChannel");
		tailGearFriction = pr.getParamNum(tailGearFriction,"tailGearFriction");
		tailGearFrictionOrt = pr.getParamNum(tailGearFrictionOrt,"tailGearFrictionOrt");
		tailGearSpring = pr.getParamNum(tailGearSpring,"tailGearSpring");
		tailGearTurnRatio = pr.getParamNum(tailGearTurnRatio,"tailGearTurnRatio");
		noseGearBounce = pr.getParamNum(noseGearBounce,"noseGearBounce");
		noseGearControlChannel = pr.getParamNum(noseGearControlChannel,"noseGearControlChannel");
		noseGearFriction = pr.getParamNum(noseGearFriction,"noseGearFriction");
		noseGearFrictionOrt = pr.getParamNum(noseGearFrictionOrt,"noseGearFrictionOrt");
		noseGearSpring = pr.getParamNum(noseGearSpring,"noseGearSpring");
		noseGearTurnRatio = pr.getParamNum(noseGearTurnRatio,"noseGearTurnRatio");

		// gearType  maingear=1  tailgear=2  nosegear=3
		if (gameObject.name == "maingear1") {
			gearType = 1;	
		}
		if (gameObject.name == "maingear2") {
			gearType = 1;	
		}
		if (gameObject.name == "tailgear") {
			gearType = 2;	
		}
		if (gameObject.name == "nosegear") {
			gearType = 3;	
		}


        uwga = new GameObject();

        uwga.transform.rotation = gameObject.transform.rotation;
        uwga.transform.position = gameObject.transform.position;
        uwga.transform.parent = gameObject.transform;
        // The child is turned 90 degrees about its local vertical axis relative to the gear
        // object.
        uwga.transform.localEulerAngles=new Vector3(0,90,0);
        uw = uwga.AddComponent<UniversalWheel>();
        uw.mass = 0.01f;
        uw.radius = radius;
        uw.suspensionTravel = travel;
        // Main and nose gear take their own spring and bounce; the tail gear and any other
        // wheel the tail values.
        uw.springRate = gearType == 1 ? mainGearSpring : gearType == 3 ? noseGearSpring : tailGearSpring;
        uw.springPreload = 0;
        uw.damping = gearType == 1 ? mainGearBounce : gearType == 3 ? noseGearBounce : tailGearBounce;
        uw.axisBrake = 0;
        // The wheel is given the root object's Rigidbody rather than one on this gear.
        uw.rigidBody = gameObject.transform.root.gameObject.GetComponent<Rigidbody>();
        uw.forwardFrictionCoef = 1;
        uw.forwardSlipCoef = 1;
        uw.sidewayFrictionCoef = 1;
        uw.sidewaySlipCoef = 1;

        mctx = gameObject.transform.root.gameObject.GetComponent<ModelControl>();
        receivers = mctx.getReceivers();
    }

	void FixedUpdate ()
	{
        // Steering writes the parent's angles, so a gear without a parent is skipped entirely.
        if (gameObject.transform.parent == null)
        {
            return;
        }



		if (receivers != null) {
			float rxinput=0;
			// Channel setting 1 reads receiver data 1 and setting 3 reads data 4; any other
			// setting leaves the input at 0 and the wheel straight.
			if(gearType == 2){	//tailGear
				if (tailGearControlChannel==1){
					rxinput=receivers[0].getControlData(1);	// cyclic aileron
				}
				if (tailGearControlChannel==3){
					rxinput=receivers[0].getControlData(4);	// rudder
				}

				// Full input with turn ratio 1 gives 45 degrees of yaw, so rudder 0.5 turns the
				// parent to 22.5 degrees. The angle is set absolutely each step, not added.
				rxinput=rxinput*tailGearTurnRatio*45;	// control input
				gameObject.transform.parent.localEulerAngles = new Vector3(0, 0+ rxinput, 0);//0-50;+50
			}


			if(gearType == 3){	//NoseGear
				if (noseGearControlChannel==1){
					rxinput=receivers[0].getControlData(1);	// cyclic aileron
				}
				if (noseGearControlChannel==3){
					rxinput=receivers[0].getControlData(4);	// rudder
				}

				rxinput=rxinput*noseGearTurnRatio*45;	// control input
				gameObject.transform.parent.localEulerAngles = new Vector3(0, 0 + rxinput, 0);//0-50;+50
			}
		} else {
			// Receivers missing at Start are fetched again each physics step until available;
			// steering begins on the step after they appear.
			receivers = mctx.getReceivers ();
		}
		float throtCoef=mctx.curThrot;
		float maxThrotCoef = 0.3f;
		if(throtCoef > maxThrotCoef){	
			throtCoef = maxThrotCoef;
		}
	}

}
