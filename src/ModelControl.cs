using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.evnero.loaders.ac3d;

/// <summary>
/// Hub of a model built from parts. It sits on the model's root object, where the parts look it
/// up. It holds the parameters, the Sim parts (transmitter to motor), the Physics parts on the
/// fmodel nodes, the Rigidbody and the values the parts share, and steps the Sim parts.
/// </summary>
public class ModelControl : MonoBehaviour {

	public GameObject model;
	// 0 heli, 1 plane
	public int modelType = 1;
	public Context ctx;
	// the "params" block: the model-level keys
	public ParamsRecord pr;
	public string appDataPath = string.Empty;
	public string modelDirName = string.Empty;

	public Rigidbody body;
	public GameObject fmodelObj;
	// angular velocity of the body in its own frame, rad/s
	public Vector3 localAngularVelocity;

	// published by the prop with controlSound 1
	public float rpm;
	public float rpmSec;
	public float curThrot;
	public float relativePropPitchDegree;

	public float modelCrash;
	public float mainRotorCrash;
	public float propCrash;
	public float tailRotorCrash;

	public float verNumber;
	public float planeType;
	public float liftCoef = 1f;
	public float dragCoef = 1f;
	public float inducedDragCoef = 1f;

	public float s_shift;
	public float noGearOrIdleUp;
	public float noFlapOrHold;
	// negative: the model has no smoke
	public float smokeFlag = -1;
	public ParticleSystem smoke1System;

	private ModelParams mp;
	private SimPart[] simParts = new SimPart[0];
	private PhysicsPart[] physicsParts = new PhysicsPart[0];
	private SimReceiver[] receivers;
	private PhysicsProp[] props = new PhysicsProp[0];
	private SoundControl soundControl;
	private float modelSubType;

	private float physicsFPS = 120f;

	// Block types of the Sim parts, in the order the signal runs through them; FixedUpdate steps
	// them in this order.
	private static string[] simTypes = {"transmitter", "receiver", "gyro", "mixer", "switch", "servo", "motor"};
	// Block types of the Physics parts; the names follow the ParamsRecord T_ types.
	private static string[] physicsTypes = {"propeller", "dummyprop", "tailrotor", "mainrotor", "liftsurface", "dummysurface", "dragsphere", "gear"};

	/// <summary>
	/// Loads body.ac and fmodel.ac of the model folder into one root object with the children
	/// "body" and "fmodel", and a hidden "colbody" with colliders fitted to the meshes of
	/// colbody.ac, or of body.ac when the folder has none. The root gets its ModelControl here,
	/// so the parts find the folder.
	/// </summary>
	public static GameObject createInstanceFromFiles (string appDataPath, string modelDirName)
	{
		GameObject go = new GameObject ();
		go.name = modelDirName;
		ModelControl mc = go.AddComponent<ModelControl> ();
		mc.appDataPath = appDataPath;
		mc.modelDirName = modelDirName;

		string path = FileUtils.getStoredFileName (appDataPath, modelDirName, string.Empty);
		ModelLoader ml = new ModelLoader ();

		GameObject b = ml.parseAC3D (path, "body.ac").createGameObject ();
		b.name = "body";
		b.transform.parent = go.transform;

		GameObject f = ml.parseAC3D (path, "fmodel.ac").createGameObject ();
		f.name = "fmodel";
		f.transform.parent = go.transform;

		string cf = "colbody.ac";
		if (!System.IO.File.Exists (System.IO.Path.Combine (path, cf)))
			cf = "body.ac";
		GameObject c = ml.parseAC3D (path, cf).createGameObject ();
		c.name = "colbody";
		c.transform.parent = go.transform;
		new CreateCollider ().addColliders (c.transform);
		mc.hideGO (false, c);

		Debug.Log ("createInstanceFromFiles: " + path + " " + ml.getLogData ());
		return go;
	}

	/// <summary>
	/// Makes go a model: parses both parameter sets, links each block to its "name_rot" nodes, adds
	/// the Rigidbody and creates the part of each "#begin type.name" block.
	/// </summary>
	public static ModelControl createModelFromInstanceNew (GameObject go, string[] paramLines, string[] paramLines1)
	{
		ModelControl mc = go.GetComponent<ModelControl> ();
		if (mc == null)
			mc = go.AddComponent<ModelControl> ();
		mc.model = go;
		mc.ctx = Context.getContext ();

		mc.mp = new ModelParams ();
		mc.mp.loadParams (paramLines);
		mc.mp.loadParams (paramLines1);
		mc.pr = mc.mp.getComponentPR ("params", "params");
		if (mc.pr == null) {
			mc.pr = new ParamsRecord ();
			mc.pr.ht = new Hashtable ();
		}

		Transform ft = go.transform.Find ("fmodel");
		addRotNodes (mc.mp.bHT, go.transform.Find ("body"));
		addRotNodes (mc.mp.cHT, go.transform.Find ("colbody"));
		addRotNodes (mc.mp.fHT, ft);
		mc.mp.loadGONodes ();
		if (ft != null)
			mc.fmodelObj = ft.gameObject;

		mc.modelType = (int)mc.pr.getParamNum (1, "modelType");
		mc.modelSubType = mc.pr.getParamNum (0, "modelSubType");
		mc.planeType = mc.pr.getParamNum (0, "planeType");
		mc.verNumber = mc.pr.getParamNum (0, "verNumber");
		mc.noGearOrIdleUp = mc.pr.getParamNum (0, "noGearOrIdleUp");
		mc.noFlapOrHold = mc.pr.getParamNum (0, "noFlapOrHold");

		Transform st = go.transform.Find ("smoke1");
		if (st != null) {
			mc.smoke1System = st.GetComponent<ParticleSystem> ();
			mc.smokeFlag = 0;
		}

		// As in ModelContext: the physics step, then mass, centre of mass and inertia set by hand.
		Time.fixedDeltaTime = 1f / mc.physicsFPS;
		mc.body = go.GetComponent<Rigidbody> ();
		if (mc.body == null)
			mc.body = go.AddComponent<Rigidbody> ();
		mc.body.mass = mc.pr.getParamNum (1, "modelMass");
		mc.body.centerOfMass = getVect (mc.pr, Vector3.zero, "CG");
		mc.body.inertiaTensor = getVect (mc.pr, new Vector3 (0.1f, 0.1f, 0.1f), "inertiaTensor");
		mc.body.inertiaTensorRotation = Quaternion.identity;

		List<SimPart> sl = new List<SimPart> ();
		for (int i = 0; i < simTypes.Length; i++) {
			string[] names = mc.mp.getComponentNames (simTypes [i]);
			if (names == null)
				continue;
			for (int k = 0; k < names.Length; k++) {
				SimPart sp = createSimPart (simTypes [i], names [k]);
				sp.pr = mc.mp.getComponentPR (simTypes [i], names [k]);
				sp.mctx = mc;
				sl.Add (sp);
			}
		}
		mc.simParts = sl.ToArray ();

		List<PhysicsPart> pl = new List<PhysicsPart> ();
		for (int i = 0; i < physicsTypes.Length; i++) {
			string t = physicsTypes [i];
			string[] names = mc.mp.getComponentNames (t);
			if (names == null)
				continue;
			for (int k = 0; k < names.Length; k++) {
				string n = names [k];
				ParamsRecord r = mc.mp.getComponentPR (t, n);
				// The part goes on the first child of its "_rot" node, so it turns with the node
				// and finds its mesh there (SimServo looks for a wing on fObj's first child).
				GameObject node = r.fObj;
				if (node == null)
					node = r.bObj;
				if (node == null) {
					Debug.Log ("ModelControl: no node " + n + "_rot for " + t + "." + n);
					continue;
				}
				PhysicsPart pp = addPhysicsPart (t, r, node.transform.GetChild (0).gameObject);
				pp.pr = r;
				pp.mctx = mc;
				pp.name = n;
				pp.type = t;
				// PhysicsProp has its own name and type.
				if (pp is PhysicsProp) {
					((PhysicsProp)pp).name = n;
					((PhysicsProp)pp).type = t;
				}
				r.pPart = pp;
				pl.Add (pp);
			}
		}
		mc.physicsParts = pl.ToArray ();

		List<SimReceiver> rl = new List<SimReceiver> ();
		for (int i = 0; i < mc.simParts.Length; i++)
			if (mc.simParts [i] is SimReceiver)
				rl.Add ((SimReceiver)mc.simParts [i]);
		if (rl.Count > 0)
			mc.receivers = rl.ToArray ();

		List<PhysicsProp> ppl = new List<PhysicsProp> ();
		for (int i = 0; i < mc.physicsParts.Length; i++)
			if (mc.physicsParts [i] is PhysicsProp)
				ppl.Add ((PhysicsProp)mc.physicsParts [i]);
		mc.props = ppl.ToArray ();

		mc.hideGO (false, mc.fmodelObj);

		return mc;
	}

	private static SimPart createSimPart (string t, string n)
	{
		if (t == "transmitter")
			return new SimTransmiter (t, n);
		if (t == "receiver")
			return new SimReceiver (t, n);
		if (t == "gyro")
			return new SimGyro (t, n);
		if (t == "mixer")
			return new SimMixer (t, n);
		if (t == "switch")
			return new SimSwitch (t, n);
		if (t == "servo")
			return new SimServo (t, n);
		return new SimMotor (t, n);
	}

	private static PhysicsPart addPhysicsPart (string t, ParamsRecord r, GameObject go)
	{
		if (t == "propeller") {
			r.pType = r.T_PROPELLER;
			return go.AddComponent<PhysicsProp> ();
		}
		if (t == "dummyprop") {
			r.pType = r.T_DUMMYPROP;
			return go.AddComponent<PhysicsProp> ();
		}
		if (t == "tailrotor") {
			r.pType = r.T_TAILROTOR;
			return go.AddComponent<PhysicsTailRotor> ();
		}
		if (t == "mainrotor") {
			r.pType = r.T_MAINROTOR;
			return go.AddComponent<PhysicsMainRotor> ();
		}
		if (t == "liftsurface") {
			r.pType = r.T_LIFTSURFACE;
			return go.AddComponent<PhysicsWing> ();
		}
		if (t == "dummysurface") {
			r.pType = r.T_DUMMYSURFACE;
			return go.AddComponent<PhysicsWing> ();
		}
		if (t == "dragsphere") {
			r.pType = r.T_DRAGSPHERE;
			return go.AddComponent<PhysicsSphere> ();
		}
		return go.AddComponent<BasicGear> ();
	}

	/// <summary>
	/// Adds every descendant named "..._rot" to ht, depth first; when a name comes up twice the
	/// first node is kept, as in AC3DModel.ht.
	/// </summary>
	private static void addRotNodes (Hashtable ht, Transform t)
	{
		if (t == null)
			return;
		for (int i = 0; i < t.childCount; i++) {
			Transform c = t.GetChild (i);
			if (c.name.EndsWith ("_rot") && ht [c.name] == null)
				ht [c.name] = c.gameObject;
			addRotNodes (ht, c);
		}
	}

	// ParamsRecord.getParamVect gives vErr for a missing key.
	private static Vector3 getVect (ParamsRecord r, Vector3 notFound, string key)
	{
		Vector3 v = r.getParamVect (notFound, key, 0);
		if (v.x == ParamsRecord.P_ERR)
			return notFound;
		return v;
	}

	/// <summary>
	/// Inits the Physics parts and starts the Sim parts, then links them. SimMotor sets its input
	/// name in Start, so Start comes before the lookups. The engine starts the Physics parts.
	/// </summary>
	public static void organizeModel (ModelControl mc)
	{
		for (int i = 0; i < mc.physicsParts.Length; i++) {
			if (mc.physicsParts [i] is PhysicsProp)
				((PhysicsProp)mc.physicsParts [i]).Init ();
			if (mc.physicsParts [i] is PhysicsWing)
				((PhysicsWing)mc.physicsParts [i]).Init ();
		}
		for (int i = 0; i < mc.simParts.Length; i++)
			mc.simParts [i].Start ();

		ControlDataInterface[] cparts = mc.simParts;
		for (int i = 0; i < mc.simParts.Length; i++)
			mc.simParts [i].findControllingPart (cparts);
		for (int i = 0; i < mc.props.Length; i++) {
			mc.props [i].findControllingPart (cparts);
			mc.props [i].findGearBoxPart (mc.simParts);
		}
		for (int i = 0; i < mc.simParts.Length; i++) {
			if (mc.simParts [i] is SimServo)
				((SimServo)mc.simParts [i]).findControlledPart (mc.physicsParts);
			if (mc.simParts [i] is SimSwitch)
				((SimSwitch)mc.simParts [i]).findControlledPart (mc.physicsParts);
			if (mc.simParts [i] is SimMixer)
				((SimMixer)mc.simParts [i]).findControlledPart (mc.physicsParts);
		}
		for (int i = 0; i < mc.physicsParts.Length; i++)
			if (mc.physicsParts [i] is PhysicsWing)
				((PhysicsWing)mc.physicsParts [i]).findPropWashProps (mc.props);
	}

	/// <summary>
	/// mode 1: a model from files, its sounds are the wavdata/ files of the folder (SoundControl
	/// mode 0); mode 2: an instance of a prefab (Resources or a downloaded bundle), its sounds are
	/// the AudioSources of its children audio0, audio1, ... (SoundControl mode 2).
	/// </summary>
	public static void organizeSound (int mode, ModelControl mc, string appDataPath, string modelDirName)
	{
		SoundControl sc = new SoundControl ();
		sc.setParams (mode == 1 ? 0 : 2, mc, appDataPath, modelDirName, mc.model, mc.modelType, mc.modelSubType);
		sc.loadSound ();
		mc.soundControl = sc;
	}

	public Wind getWind ()
	{
		return ctx.wind;
	}

	// height of p above the ground level the game uses
	public float getGroundDistance (Vector3 p)
	{
		return p.y - ctx.groundLevel;
	}

	public int getSkillLevel ()
	{
		return ctx.curSkill;
	}

	public void muteSound (bool m)
	{
		soundControl.muteSound (m);
	}

	/// <summary>
	/// Lowest corner of all meshes of the model, in the model's own frame.
	/// </summary>
	public Vector3 getModelBoundsMin ()
	{
		Vector3 min = Vector3.zero;
		bool first = true;
		MeshFilter[] mfs = model.GetComponentsInChildren<MeshFilter> ();
		for (int i = 0; i < mfs.Length; i++) {
			if (mfs [i].sharedMesh == null)
				continue;
			Vector3[] vs = mfs [i].sharedMesh.vertices;
			for (int k = 0; k < vs.Length; k++) {
				Vector3 p = model.transform.InverseTransformPoint (mfs [i].transform.TransformPoint (vs [k]));
				if (first) {
					min = p;
					first = false;
				}
				min = Vector3.Min (min, p);
			}
		}
		return min;
	}

	public SimReceiver[] getReceivers ()
	{
		return receivers;
	}

	public PhysicsProp[] getProps ()
	{
		return props;
	}

	// As ModelContext.hideGO: false turns rendering off.
	private void hideGO (bool hide, GameObject go)
	{
		if (go == null)
			return;
		if (go.GetComponent<Renderer> () != null)
			go.GetComponent<Renderer> ().enabled = hide;
		for (int i = 0; i < go.transform.childCount; i++)
			hideGO (hide, go.transform.GetChild (i).gameObject);
	}

	void Update ()
	{
		float dt = Time.deltaTime;
		for (int i = 0; i < simParts.Length; i++)
			simParts [i].Update (dt);
		if (soundControl != null)
			soundControl.Update (dt);
	}

	void FixedUpdate ()
	{
		float fdt = Time.fixedDeltaTime;
		ctx.updateModelUse (fdt, body);
		localAngularVelocity = transform.InverseTransformDirection (body.angularVelocity);
		for (int i = 0; i < simParts.Length; i++)
			simParts [i].FixedUpdate (fdt);
	}

	/// <summary>
	/// A contact on a collider under a rotor's or prop's "name_rot" node is a crash of that part;
	/// the body or gear resting on the ground is not. Once crashed, later contacts are ignored.
	/// </summary>
	void OnCollisionStay (Collision collision)
	{
		if (ctx.crashFlag != 0)
			return;
		for (int i = 0; i < collision.contacts.Length; i++) {
			for (Transform t = collision.contacts [i].thisCollider.transform; t != null && t != transform; t = t.parent) {
				for (int k = 0; k < props.Length; k++) {
					if (t.name != props [k].name + "_rot")
						continue;
					ctx.crashFlag = 1;
					modelCrash = 2;
					if (props [k].pr.pType == props [k].pr.T_MAINROTOR)
						mainRotorCrash = 1;
					else if (props [k].pr.pType == props [k].pr.T_TAILROTOR)
						tailRotorCrash = 1;
					else
						propCrash = 1;
					return;
				}
			}
		}
	}
}
