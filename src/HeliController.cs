/*
 * Flies a helicopter model by applying forces and torques to its Rigidbody on each physics step,
 * driven by controller axes read through the shared Context. Start registers the model with the
 * Context, finds the rotor transforms, fixes the inertia and loads tuning values through
 * setParams. FixedUpdate then works out a velocity from the position change, applies drag,
 * computes lift and torques from throttle and two simulated gyro directions, spins the rotor
 * meshes and sets their transparency. A crash is recorded in ctx.crashFlag, either by dropping
 * below ground level or by a rotor contact in OnCollisionStay; once it is set, FixedUpdate stops
 * the forces and the rotor spin.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeliController : MonoBehaviour {

	Context ctx;
	Controller ctl;


	GameObject heliObj;
	Rigidbody heliBody;


	Vector3 heliPos;
	/// <summary>
	/// vForce is the lift along local up, hForce is reused for the two tilt torques, and rForce is
	/// the yaw torque.
	/// </summary>
	Vector3 vForce;
	Vector3 fForce;
	Vector3 hForce;
	Vector3 rForce;



	/// <summary>
	/// Tuning values. setParams may overwrite several of them per skill level, and Start always
	/// overwrites cyclicMix and transLiftCoef.
	/// </summary>
	public float cyclicCoef = 1F;
	public float tailCoef = 6.0F;
	public float thrustCoef = 2.0F;
	public float pitchCoefAudio = 1.0F;
	public float pitchCoefThrust = 2.1F;
	public float pitchThrustSpd = 10F;
	public float cyclicMix = 0.2F;
	public float transLiftCoef = 2.2F;
	public float transLiftSpeed = 5F;
	public float flybarTiltAngle = 30F;
	public float coningCoef = 1F;
	public float cyclicDampCoef = 10F;
	public float tailDampCoef = 6F;



	Transform transMainRot1;
	Transform transMainRot2;
	Transform transTailRot1;



	Transform rotorBlades1;
	Transform rotorDisk1;
	Transform rotorHead1;
	Transform tailDisk1;
	Transform tailBlades1;

	Transform rotorBlades2;
	Transform rotorDisk2;
	Transform rotorHead2;
	Transform tailDisk2;
	Transform tailBlades2;


	/// <summary>
	/// 0 selects the collective branch, where throttle sets signed thrust; 1 selects the
	/// fixed-pitch branch, where throttle sets rotor power from 0 to 1.
	/// </summary>
	public float fixedPithFlag = 0F;
	float pTemp1 = 1F;
	float pTemp2 = 1F;
	/// <summary>
	/// An x of 999 means there is no previous position yet. The first FixedUpdate copies in the
	/// current position, so the first speed is zero.
	/// </summary>
	Vector3 oldPos = new Vector3(999F,0F,0F);
	Vector3 speedVect = new Vector3();
	float mix;
	float speed;
	float transLift;
	float thrust;
	float rot;

	Vector3 movedUp = new Vector3(0, -1, 0);
	/// <summary>
	/// mainDir and tailDir are gyro directions kept in world space between steps; the Param vectors
	/// are their local rest directions.
	/// </summary>
	Vector3 mainDir = new Vector3(0, 1, 0);
	Vector3 tailDir = new Vector3(1, 0, 0);
	Vector3 mainDirParam = new Vector3(0, 1, 0);
	Vector3 tailDirParam = new Vector3(1, 0, 0);

	public GameObject rocket;
	int k;

	Vector3 speedVectHor = new Vector3(0F,0F,0F);

	Vector3 worldSpeedVect =new Vector3();
	Vector3 worldDragVect = new Vector3();

	Vector3 worldDragPos = new Vector3(0F,0F,0F);
	Vector3 localDragPos = new Vector3(0F,0F,0F);


	float dragCoef = 1.0F;
	float airSpeed;
	float groundSpeed;

	/// <summary>
	/// Depth-first, sets the layer on tr and on every descendant; a null tr returns at once.
	/// </summary>
	void setColLayer(Transform tr, int layer)
	{
		if (tr == null)
		{
			return;
		}
		
		tr.gameObject.layer = layer;
		
		for (int i = 0; i < tr.childCount; i++)
		{
			Transform child = tr.GetChild(i);
			setColLayer(child,layer);
		}
	}
	void Start () 
	{
		ctx = Context.getContext ();
		ctx.modelObject = this.gameObject;
		// The model needs at least one child, or GetChild(0) throws.
		ctx.mobj = this.transform.GetChild (0).gameObject;
		setColLayer (this.transform, 12);
		ctl = ctx.ctl;
		ctx.crashFlag = 0F;

		heliObj = this.gameObject;
		heliBody = heliObj.GetComponent<Rigidbody> ();

		// Find returns null when a path is missing, and every later use checks for null, so a
		// model with only some of these parts still runs.
		transMainRot1 = this.transform.Find("body/Rotor1A/Rotor1B");
		transMainRot2 = this.transform.Find("body/Rotor2A/Rotor2B");
		transTailRot1 = this.transform.Find("body/Rotor3A/Rotor3B");

		if(rotorBlades1 == null)
		rotorBlades1 = this.transform.Find("body/rotorBlades_mov/rotorBlades_rot");
		if(rotorHead1 == null) 
		rotorHead1 = this.transform.Find("body/rotorHead_mov/rotorHead_rot");
		if(rotorDisk1 == null) 
		rotorDisk1 = this.transform.Find("body/rotorDisk_mov/rotorDisk_rot");
		if(tailBlades1 == null) 
		tailBlades1 = this.transform.Find("body/tailBlades_mov/tailBlades_rot");
		if(tailDisk1 == null) 
		tailDisk1 = this.transform.Find("body/tailDisk_mov/tailDisk_rot");

		if(rotorBlades2 == null) 
		rotorBlades2  = this.transform.Find("body/rotorBlades1_mov/rotorBlades1_rot");
		if(rotorHead2 == null)
		rotorHead2  = this.transform.Find("body/rotorHead1_mov/rotorHead1_rot");
		if(rotorDisk2 == null)
		rotorDisk2  = this.transform.Find("body/rotorDisk1_mov/rotorDisk1_rot");
		if(tailBlades2 == null)
		tailBlades2  = this.transform.Find("body/tailBlades1_mov/tailBlades1_rot");
		if(tailDisk2 == null)
		tailDisk2  = this.transform.Find("body/tailDisk1_mov/tailDisk1_rot");


		heliPos = heliObj.transform.localPosition;
		oldPos = heliPos;


		// A uniform 0.05 on each axis makes pitch, roll and yaw answer the same torque equally.
		heliBody.inertiaTensor = new Vector3 (0.05F, 0.05F, 0.05F);
		heliBody.inertiaTensorRotation = Quaternion.identity;
		heliBody.centerOfMass = new Vector3 (0F, 0F, 0F);


		// The gyro directions start at rest relative to the body's current orientation.
		mainDir = heliObj.transform.TransformDirection(mainDirParam);
		tailDir = heliObj.transform.TransformDirection(tailDirParam);



		cyclicMix = -0.1F;
		transLiftCoef = 0.30F;

		// With forceLoadParams set, the parameter text is reloaded before setParams reads it: from
		// the resource table entry if there is one, otherwise through getFile.
		GameItem gi = ctx.getModelGameItem (ctx.curModel);
		if (ctx.forceLoadParams) {
			if (ctx.resourceTable [gi.productIdentifier] != null) {
				gi.paramLines = ctx.readResourceText ((string)ctx.resourceTable [gi.productIdentifier] + "params");
			} else {
				gi.paramLines = ctx.getFile (ctx.getAPath(), ctx.webAddress, ctx.appID, gi.productIdentifier, gi.productLocation, "params.txt");
			}
			gi.loadParams ();
		}
		setParams (gi);
		renderFix ();
	}
	//------------------------------------------
	void renderFix()
	{
		try{
			// Each material's shader is reassigned by looking it up by its own name. An exception
			// is logged and stops the remaining renderers.
			Renderer[] rs = this.transform.GetComponentsInChildren<Renderer>(); 
			foreach(Renderer r in rs)
			{
				Material[] ms = r.materials;
				if(ms!=null)
				{
					for(int i=0;i<ms.Length;i++)
					{
						if(ms[i].shader!=null)
						{
							ms[i].shader = Shader.Find(ms[i].shader.name);
						}
					}
				}
			}	
		}catch(System.Exception e)
		{
			Debug.Log (e.Message);
		}
	}
	//------------------------------------------
	public void setParams(GameItem gi)
	{
		if (gi == null) 
		{
			return;
		}
		float num = 0F;
	

		num = gi.getParamNum ("cyclicCoef",ctx.curSkill-1);
		if (num>GameItem.P_ERR) {
			cyclicCoef = num;
		}

		num = gi.getParamNum ("tailCoef",ctx.curSkill-1);
		if (num>GameItem.P_ERR) {
			tailCoef = num;
		}
		num = gi.getParamNum ("coningCoef",ctx.curSkill-1);
		if (num>GameItem.P_ERR) {
			coningCoef = num;
		}
		num = gi.getParamNum ("thrustCoef",ctx.curSkill-1);
		if (num>GameItem.P_ERR) {
			thrustCoef = num;
		}
		num = gi.getParamNum ("pitchCoefThrust",ctx.curSkill-1);
		if (num>GameItem.P_ERR) {
			pitchCoefThrust = num;
		}
		num = gi.getParamNum ("pitchThrustSpd",ctx.curSkill-1);
		if (num>GameItem.P_ERR) {
			pitchThrustSpd = num;
		}
		localDragPos = gi.getParamVect (localDragPos, "dragCenter", 0);
		num = gi.getParamNum ("dragCoef",0);
		if (num>GameItem.P_ERR) {
			dragCoef = num;
		}



		if (Context.debugFlag) {
			Debug.Log ("---setParams-------->cyclicCoef="+cyclicCoef);	
		}
	}
	// ---------------------------------------------
	void FixedUpdate()
	{
		// ctl is refreshed on every step, so a controller swapped in the Context takes effect at
		// once.
		ctl = ctx.ctl;
		if (ctx == null) {
			return;	
		}
		if (heliObj == null) {
			return;	
		}
		if (ctl ==  null) {
			return;	
		}
		ctx.updateModelUse(Time.deltaTime, heliBody);

		// Going below ground level raises crashFlag only from 0 to 1.
		if (this.transform.position.y < ctx.groundLevel) {
			Debug.Log ("---------------------under water");
			if (ctx.crashFlag == 0F) {
				ctx.crashFlag = 1F;
			}
		}


		float throttle = ctl.getAxis (3);
		float pwrCoef = 1F;

		// When crashed, the audio is muted, throttle is forced to -1 and pwrCoef to 0. Later steps
		// use this to skip all forces, stop rotor spin and show the stopped-rotor look.
		if (ctx.crashFlag > 0F) 
		{
			if (this.gameObject.GetComponent<AudioSource> () != null) {
				this.gameObject.GetComponent<AudioSource> ().mute = true;
			}
			throttle = -1F;
			pwrCoef = 0F;
		}

		heliPos = heliObj.transform.localPosition;
		if (oldPos.x == 999F) {
			oldPos = heliPos;
		}
		// Falls back to 0.016 when deltaTime is zero, to avoid dividing by zero.
		float dt = 0.016F;
		dt = Time.deltaTime ;
		if (dt == 0F) {
			dt = 0.016F;
		}



		// This is old minus new, so the vector points against the motion. For example, moving +0.1
		// on x in 0.02 s gives x = -5.
		speedVect.x = (oldPos.x - heliPos.x) / dt;
		speedVect.y = (oldPos.y - heliPos.y) / dt;
		speedVect.z = (oldPos.z - heliPos.z) / dt;
		groundSpeed = speedVect.magnitude;


		// drag -----
		if (ctx.wind != null) {
			// The wind vector is subtracted and the result is scaled by 0.1*dragCoef. For example,
			// airSpeed 10 with dragCoef 1 gives a force of 1. It is applied at the drag centre, so
			// a centre off the body's centre also produces torque. When wind exists, the lift
			// terms below use this wind-adjusted vector.
			speedVect = speedVect - ctx.wind.getWindVect (heliPos);
			airSpeed = speedVect.magnitude;

			worldDragVect = speedVect;
			worldDragVect.Normalize ();
			worldDragVect = worldDragVect * airSpeed * 0.1F * dragCoef;
			worldDragPos = heliObj.transform.TransformPoint (localDragPos);
			heliBody.AddForceAtPosition (worldDragVect, worldDragPos);
		}
		oldPos = heliPos;




		speedVect = heliObj.transform.InverseTransformDirection(speedVect );





		// Translational lift comes from the horizontal local speed, clamped and normalised. With
		// transLiftSpeed 5 and coefficient 0.3, a speed of 10 clamps to 5 and gives 0.3; a speed
		// of 2.5 gives 0.15.
		speed = speedVect.magnitude;
		speedVectHor = speedVect;
		speedVectHor.y = 0F;
		transLift = speedVectHor.magnitude;
		if(transLift > transLiftSpeed) {
			transLift = transLiftSpeed;
		}
		transLift = (transLift / transLiftSpeed) * transLiftCoef;

		// Because speedVect is negated motion, descending gives a positive y, which adds thrust.
		// With pitchThrustSpd 10 and pitchCoefThrust 2.1, descending at 5 gives 0.5*2.1 = 1.05.
		pTemp1 = speedVect.y;
		if (pTemp1 > 0F && pTemp1 > pitchThrustSpd) {
			pTemp1 = pitchThrustSpd;
		}

		if (pTemp1 < 0F && pTemp1 < -pitchThrustSpd) {
			pTemp1 = -pitchThrustSpd;
		}
		pTemp1 = pTemp1 / pitchThrustSpd;
		pTemp1 = pTemp1 * pitchCoefThrust;


		// World up expressed in local axes gives self-levelling torque terms scaled by coningCoef.
		// This local pTemp2 hides the field of the same name.
		Vector3 upLocal = heliObj.transform.InverseTransformDirection(Vector3.up);
		float pTemp2 = -(upLocal.x * 1F ) * coningCoef;
		float rTemp2 = (upLocal.z * 1F ) * coningCoef;




		// mainDir is stored in world space, so when the body rotates it shows up here as a local
		// offset. Each step that offset decays by cyclicDampCoef*dt, and axes 2 and 1 push it by
		// 3*cyclicCoef*dt. For example, x 0.1 with damp 10 and dt 0.02 becomes 0.08 before input.
		Vector3 mainDirLocal = heliObj.transform.InverseTransformDirection (mainDir);
		mainDirLocal.x = mainDirLocal.x - mainDirLocal.x * cyclicDampCoef * Time.deltaTime + (ctl.getAxis(2) * 3F) * cyclicCoef * Time.deltaTime;
		mainDirLocal.z = mainDirLocal.z - mainDirLocal.z * cyclicDampCoef * Time.deltaTime - (ctl.getAxis(1) * 3F) * cyclicCoef * Time.deltaTime;	
		mainDirLocal.Normalize ();
		float ffAngle = Vector3.Angle (mainDirLocal, mainDirParam);
		// Past the limit, the direction is pulled back by the fraction (angle-limit)/angle. At 40°
		// with a 30° limit that fraction is 0.25.
		if (ffAngle > flybarTiltAngle) {
			mainDirLocal = Vector3.Lerp (mainDirLocal, mainDirParam, (ffAngle - flybarTiltAngle) / ffAngle);
		}

		float ffTemp = mainDirLocal.x;
		float ffTemp2 = mainDirLocal.z;
		mainDir = heliObj.transform.TransformDirection (mainDirLocal);	
	


		// The tail gyro works the same way, driven by axis 4 at 6 per second with a fixed 20°
		// limit; its local z gives the yaw torque.
		Vector3 tailDirLocal = heliObj.transform.InverseTransformDirection (tailDir);
		tailDirLocal.z = tailDirLocal.z - tailDirLocal.z * tailDampCoef * Time.deltaTime - (ctl.getAxis(4) * 6F)  * Time.deltaTime ;
		tailDirLocal.Normalize ();
		float rrTemp = tailDirLocal.z;
		ffAngle = Vector3.Angle (tailDirLocal, tailDirParam);
		if (ffAngle > 20F) {
			tailDirLocal = Vector3.Lerp (tailDirLocal, tailDirParam, (ffAngle - 20F) / ffAngle);
		}
		tailDir = heliObj.transform.TransformDirection (tailDirLocal);
	





		Vector3 movedUpLocal = heliObj.transform.InverseTransformDirection(movedUp );
		// With cyclicMix at -0.1, full input on both cyclic axes gives -0.2, which cuts the thrust
		// factor to 0.8*thrustCoef.
		mix = (System.Math.Abs(ctl.getAxis(1)) + System.Math.Abs(ctl.getAxis(2))) * cyclicMix;
		



		float pwrCoef2 = 1F;



		if (fixedPithFlag == 0F) {
			// For example, throttle 0.5, thrustCoef 2 and mix 0 give 9.81, before the
			// vertical-speed and translational-lift terms.
			thrust = (9.81F * throttle) * (thrustCoef + (thrustCoef * mix));
			thrust += 9.81F * pTemp1;
			thrust += System.Math.Sign (thrust) * 9.81F * transLift;
			heliObj.GetComponent<AudioSource> ().pitch = 1F + (throttle * thrustCoef * 0.1F * pitchCoefAudio);
		} else {
			// With the flag at 1, throttle -1..1 maps to 0..1, and values under 0.1 become 0.
			// Every thrust term is then scaled by this power.
			pwrCoef2 = (throttle + 1F * fixedPithFlag) / 2F;
			if (pwrCoef2 < 0.1F) {
				pwrCoef2 = 0F;
			}
			thrust = (9.81F * pwrCoef2) * (thrustCoef + (thrustCoef * mix));
			thrust += (9.81F * pTemp1) * pwrCoef2;
			thrust += System.Math.Sign(thrust) * 9.81F * transLift * pwrCoef2;
			heliObj.GetComponent<AudioSource>().pitch = 1F + (throttle * thrustCoef * 0.1F * pitchCoefAudio);
		}


		thrust = thrust * pwrCoef;

		vForce = new Vector3(0F, thrust, 0F);
		if (pwrCoef == 1F) {
			heliBody.AddRelativeForce (vForce);
		}
		// Pitch torque comes from the gyro's z times 20 plus levelling; roll torque comes from
		// minus its x times 10 plus levelling.
		hForce = new Vector3((ffTemp2 * 20) + rTemp2, 0F, 0F);
		if (pwrCoef == 1F) {
			heliBody.AddRelativeTorque(hForce);
		}
		hForce = new Vector3(0F, 0F, (-ffTemp * 10) + pTemp2);
		if (pwrCoef == 1F) {
			heliBody.AddRelativeTorque(hForce);
		}
		rForce = new Vector3(0F, -rrTemp * tailCoef * 2, 0F);
		if (pwrCoef == 1F) {
			heliBody.AddRelativeTorque(rForce);
		}



		// This is the rotor spin angle per step. In fixed-pitch mode it scales from 0.6x at zero
		// power to 1.6x at full power. The second rotor set spins the opposite way.
		float rot = 23.0776F * Time.deltaTime;


		if (fixedPithFlag == 1F) {
			rot = rot * (pwrCoef2 + 0.1F) + rot * 0.5F;
		}



		rot = pwrCoef * rot;


		if(transMainRot1!=null)
			transMainRot1.RotateAroundLocal (new Vector3 (0, 1, 0), -rot);

		if(transMainRot2!=null)
			transMainRot2.RotateAroundLocal (new Vector3 (0, 1, 0), rot);

		if(transTailRot1!=null)
			transTailRot1.RotateAroundLocal (new Vector3 (0, 1, 0), rot);

		if(rotorBlades1 !=null)
			rotorBlades1.RotateAroundLocal (new Vector3 (0, 1, 0), rot);
		if(rotorHead1!=null)
			rotorHead1.RotateAroundLocal (new Vector3 (0, 1, 0), rot);
		if(rotorDisk1!=null)
			rotorDisk1.RotateAroundLocal (new Vector3 (0, 1, 0), rot*0.7F);
		if(tailBlades1!=null)
			tailBlades1.RotateAroundLocal (new Vector3 (0, 0, 1), rot);
		if(tailDisk1!=null)
			tailDisk1.RotateAroundLocal (new Vector3 (0, 0, 1), rot);


		if(rotorBlades2!=null)
			rotorBlades2.RotateAroundLocal (new Vector3 (0, 1, 0), -rot);
		if(rotorHead2!=null)
			rotorHead2.RotateAroundLocal (new Vector3 (0, 1, 0), -rot);
		if(rotorDisk2!=null)
			rotorDisk2.RotateAroundLocal (new Vector3 (0, 1, 0), -rot*0.7F);
		if(tailBlades2!=null)
			tailBlades2.RotateAroundLocal (new Vector3 (0, 0, 1), -rot);
		if(tailDisk2!=null)
			tailDisk2.RotateAroundLocal (new Vector3 (0, 0, 1), -rot);


		// This is the alpha of the blurred rotor parts. In collective mode, throttle 0 gives 0.15
		// after the 0.75 factor and full throttle either way gives 0.075. In fixed-pitch mode,
		// throttle -1 gives 0.15 and throttle 1 gives 0.075.
		float t2 = 0.2F - System.Math.Abs(throttle) * 0.1F;
		if (fixedPithFlag == 1F) {
			t2 = 0.2F - (throttle + 1F) * 0.05F;
		}
		t2 = t2 * 0.75F;


		if (fixedPithFlag == 1F) {
			// At low fixed-pitch power the blades are shown solid and the disks hidden, giving a
			// stopped rotor.
			if (throttle+1F > 0.2F) {
				setTransp (rotorBlades1, t2 * 0.7F);
				setTransp (rotorHead1, t2 * 1.6F);
				setTransp (rotorDisk1, t2);
				setTransp (tailDisk1, t2);
				setTransp (tailBlades1, t2 * 0.4F);
				setTransp (rotorBlades2, t2 * 0.7F);
				setTransp (rotorHead2, t2 * 1.6F);
				setTransp (rotorDisk2, t2);
				setTransp (tailDisk2, t2);
				setTransp (tailBlades2, t2 * 0.4F);
			} else {
				setTransp (rotorBlades1, 1F);
				setTransp (rotorHead1, 1F);
				setTransp (rotorDisk1, 0F);
				setTransp (tailDisk1, 0F);
				setTransp (tailBlades1, 1F);
				setTransp (rotorBlades2, 1F);
				setTransp (rotorHead2, 1F);
				setTransp (rotorDisk2, 0F);
				setTransp (tailDisk2, 0F);
				setTransp (tailBlades2, 1F);
			}
		}
		if (fixedPithFlag == 0F) {
			setTransp (rotorBlades1, t2 * 0.7F);
			setTransp (rotorHead1, t2 * 1.6F);
			setTransp (rotorDisk1, t2);
			setTransp (tailDisk1, t2);
			setTransp (tailBlades1, t2 * 0.4F);
			setTransp (rotorBlades2, t2 * 0.7F);
			setTransp (rotorHead2, t2 * 1.6F);
			setTransp (rotorDisk2, t2);
			setTransp (tailDisk2, t2);
			setTransp (tailBlades2, t2 * 0.4F);

		}
		// The crash look comes after both branches so that it overrides them.
		if (pwrCoef == 0F) {
			setTransp (rotorBlades1, 1F);
			setTransp (rotorHead1, 1F);
			setTransp (rotorDisk1, 0F);
			setTransp (tailDisk1, 0F);
			setTransp (tailBlades1, 1F);
			setTransp (rotorBlades2, 1F);
			setTransp (rotorHead2, 1F);
			setTransp (rotorDisk2, 0F);
			setTransp (tailDisk2, 0F);
			setTransp (tailBlades2, 1F);
		}






		// Two triggers can fire a rocket. Axis 5 is reset to 0 after firing, so one press fires
		// once.
		if(ctx.fire == true) {
			ctx.fire = false;
			fire();
		}

		if(ctx.ctl.getAxis(5) == 1F) {
			if (Context.debugFlag) {
				Debug.Log ("" + ctx.ctl.getAxis (5)); 
			}
			ctl.setAxis(5, 0F);
			fire ();
		}
			
	}
	// -------------------------------------------
	public void setTransp(Transform tr,float t)
	{
		if (tr == null) {
			return;	
		}
		for(int i=0;i<tr.childCount;i++)
		{
			Transform child = tr.GetChild(i);
			MeshFilter mFilter = child.gameObject.GetComponent<MeshFilter>();
			Color color = mFilter.GetComponent<Renderer>().material.color;
			color.a = t;
			mFilter.GetComponent<Renderer>().material.SetColor("_Color", color);
		}
	}
	//--------------------------------------------
	public void fire()
	{
		Quaternion rot = Quaternion.identity;
		
		Vector3 movedUpL = new Vector3(0, -1, 0);
		GameObject bullClone = (GameObject)Instantiate(rocket,transform.position, transform.rotation);
		
		if (Context.debugFlag) {
			Debug.Log ("==fire========");	
		}
		GameObject[] go = GameObject.FindGameObjectsWithTag("tag1");
		foreach(GameObject g in go)
		{
			Physics.IgnoreCollision(bullClone.GetComponent<Collider>() , g.GetComponent<Collider>());
		}	

		bullClone.GetComponent<Rigidbody>().velocity = transform.TransformDirection(15,2,0);
	}
	//-----------------------------------------
	void OnCollisionStay (Collision collision) 
	{
		if (ctx.crashFlag > 0F) {
			return;
		}

		ContactPoint contact = collision.contacts [0];
		if (contact.thisCollider.name.Equals("mainrotor") || contact.thisCollider.name.Equals("mainrotor1")) 
		{
			if (ctx.crashTest) {
				ctx.crashFlag = 1F;	
			}
			if (contact.otherCollider.name.Equals ("FloorCube")) {
				ctx.crashFlag = 1F;
			}
		}
	}
	//------------------------------------------
	void printNodes(Transform t,string s)
	{
		foreach (Transform child in t) 
		{
			if (Context.debugFlag) {
				Debug.Log (s +"Transform="+child.name+" object="+child.gameObject.name);
			}
			printMeshes(child);
			printNodes (child.transform,s+"------>");
		}	
	}
	//------------------------------------------
	void printMeshes(Transform t)
	{
		Component[] meshFilters = t.GetComponents (typeof(MeshFilter));
		MeshFilter[] filters = new MeshFilter[meshFilters.Length];
		int k = 0;
		foreach(Component mf in meshFilters)
		{
			filters[k] = (MeshFilter)mf;	
			if (Context.debugFlag) {
				Debug.Log ("transform=" + t.name + " mesh=" + mf.name + " " + k);
			}
			k++;
		}
	}
	//------------------------------------------
	void printComponents(GameObject go)
	{
		// Reads the MeshFilters on go itself through its Rigidbody, so go must have a Rigidbody.
		Component[] meshFilters = go.GetComponent<Rigidbody>().GetComponents (typeof(MeshFilter));
		MeshFilter[] filters = new MeshFilter[meshFilters.Length];
		
		int k = 0;
		foreach(Component mf in meshFilters)
		{
			if (Context.debugFlag) {
				Debug.Log ("object=" + go.name + " comp=" + mf.name + " comp type=" + mf.GetType ().ToString () + " " + k);
			}
			k++;
		}	
	}
	// -------------------------------------------
}
