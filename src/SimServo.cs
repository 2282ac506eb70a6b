/*
 * Drives one physics part from a control channel. Each fixed step it reads the controlling part's
 * value on inputChanel and passes it through a CVServo set up with startValue, servoSpeed and
 * servoType. It then maps the result linearly with servoLinkRatio and servoLinkTrim into
 * servoSignal. Each frame, Update applies that signal to the part found by findControlledPart as a
 * position, a rotation, or a wing lift and drag coefficient, chosen by controlledPartMovement.
 * Start must run first so the parameters and servo settings are loaded; other parts read the
 * mapped signal back through getControlData.
 */
using UnityEngine;
public class SimServo : SimPart
{

	/// <summary>
	/// Stays null until findControlledPart or the setter assigns it; Update does nothing while it
	/// is null.
	/// </summary>
	private PhysicsPart controlledPart_;


	private float inputChanel;
	private float startValue;

	private string controlledPartName_ = string.Empty;
	private string controlledPartType_ = string.Empty;
	private string breakPartName = "none";
	private string controlledAxisName = "z";
	private string controlledPartMovement = "rotate";

	/// <summary>
	/// The output is servoLinkRatio times the servo position plus servoLinkTrim, so with these
	/// defaults a position of 1 gives 0 and a position of -1 gives 1.4.
	/// </summary>
	private float servoLinkRatio = -0.7f;
	private float servoLinkTrim = 0.7f;
	private float signal;
	private float servoSignal;
	/// <summary>
	/// Copy of servoSignal taken before getControlData clamps it, used for wing coefficients so
	/// they can go outside -1..1.
	/// </summary>
	private float servoSignalNoClip;
	private float servoSpeed = 0.1f;
	/// <summary>
	/// Speed used instead of servoSpeed while a servoType 9 servo is driven toward 0; Start does
	/// not read it from parameters.
	/// </summary>
	private float servoSpeed1 = 3f;

	private float servoType = 1f;

	private CVServo servo = new CVServo();

	/// <summary>
	/// Degrees per unit of signal in rotate mode, so a signal of 0.5 becomes 22.5 degrees.
	/// </summary>
	private float degree = 45f;

	public SimServo (string t, string n) : base(t, n)
	{
	}

	#region getset
	
	public string controlledPartName
	{
		get{ return controlledPartName_;}
		set{ controlledPartName_ = value;}
	}

	public string controlledPartType
	{
		get{ return controlledPartType_;}
		set{ controlledPartType_ = value;}
	}

	public PhysicsPart controlledPart
	{
		get{ return controlledPart_;}
		set{ controlledPart_ = value;}
	}

	#endregion

	public override void Awake ()
	{
	}

	public override void Start ()
	{
		base.Start ();

		controlledPartName_ = pr.getParamVal(controlledPartName_, "controlledPartName");
		controlledPartType_ = pr.getParamVal(controlledPartType_, "controlledPartType");
		inputChanel = pr.getParamNum(inputChanel, "inputChanel");
		breakPartName = pr.getParamVal(breakPartName, "breakPartName");
		controlledAxisName = pr.getParamVal(controlledAxisName, "controlledAxisName");
		controlledPartMovement = pr.getParamVal(controlledPartMovement, "controlledPartMovement");

		servoLinkRatio = pr.getParamNum(servoLinkRatio, "servoLinkRatio");
		servoLinkTrim = pr.getParamNum(servoLinkTrim, "servoLinkTrim");
		servoSpeed = pr.getParamNum(servoSpeed, "servoSpeed");
		servoType = pr.getParamNum(servoType, "servoType");
		startValue = pr.getParamNum(startValue, "startValue");
		// Clamped to -1..1 before it seeds both the servo position and the initial signal; it is
		// also what getControlData returns for unknown channels.
		if(startValue > 1.0f ) startValue = 1.0f;
		if(startValue < -1.0f ) startValue = -1.0f;
		servo.setPosition(startValue);
		servo.setServoSpeed(servoSpeed);
		servo.setServoType((int)servoType);

		signal = startValue;
	}

	public override void Update (float dt)
	{
		if (controlledPart_ == null) return;

		try
		{
			// Uses the last value from FixedUpdate, which a channel 1 read through getControlData
			// may already have clamped to -1..1 in place.
			float sv = servoSignal;

			if(debug == 1f) Debug.Log (" servo "+name+" signal="+sv+" servoSignal="+servoSignal+" reciver="+controllingPart.getControlData(inputChanel));



			// Move mode writes sv as the local position on the one named axis and zeroes the other
			// two; an axis name other than x, y or z leaves the transforms untouched.
			if(controlledPartMovement=="move")
			{
				if (controlledAxisName == "x")
				{
					// bObj and fObj are each updated only when present, so a part with just one of
					// them still moves.
					if( controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localPosition = new Vector3(sv,0,0);
					if( controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localPosition = new Vector3(sv,0,0);
				}
				if (controlledAxisName == "y")
				{
					if( controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localPosition = new Vector3(0,sv,0);
					if( controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localPosition = new Vector3(0,sv,0);
				}

				if (controlledAxisName == "z")
				{
					if( controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localPosition = new Vector3(0,0,sv);
					if( controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localPosition = new Vector3(0,0,sv);
				}



			}
			if(controlledPartMovement=="rotate")
			{
				// Scales to degrees, e.g. 0.5 * 45 = 22.5; the z axis uses the negated angle, so
				// the same signal turns it the opposite way from x and y.
				sv *= degree;
				if (controlledAxisName == "x")
				{
					if( controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localEulerAngles = new Vector3(sv,0,0);
					if( controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localEulerAngles = new Vector3(sv,0,0);
				}

				if (controlledAxisName == "y")
				{
					if( controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localEulerAngles = new Vector3(0,sv,0);
					if( controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localEulerAngles = new Vector3(0,sv,0);
				}
				if (controlledAxisName == "z")
				{
					if( controlledPart_.pr.bObj) controlledPart_.pr.bObj.transform.localEulerAngles = new Vector3(0,0,-sv);
					if( controlledPart_.pr.fObj) controlledPart_.pr.fObj.transform.localEulerAngles = new Vector3(0,0,-sv);
				}
			}

			if(controlledPartMovement=="liftanddrag")
			{

				// Wing modes look for a PhysicsWing on fObj's first child; a missing fObj or child
				// throws and is caught below, while a missing component only skips the call.
				PhysicsWing thePW = controlledPart_.pr.fObj.transform.GetChild(0).gameObject.GetComponent<PhysicsWing>();
				if(thePW!=null) thePW.setVarLiftCoef(servoSignalNoClip);
				if(thePW!=null) thePW.setVarDragCoef(servoSignalNoClip);
			}
			if(controlledPartMovement=="lift")
			{
				PhysicsWing thePW = controlledPart_.pr.fObj.transform.GetChild(0).gameObject.GetComponent<PhysicsWing>();
				if(thePW!=null) thePW.setVarLiftCoef(servoSignalNoClip);
			}
			if(controlledPartMovement=="drag")
			{
				PhysicsWing thePW = controlledPart_.pr.fObj.transform.GetChild(0).gameObject.GetComponent<PhysicsWing>();
				if(thePW!=null)
				{
					thePW.setVarDragCoef(servoSignalNoClip);
					if(debug == 1f) Debug.Log ("set drag to "+name+" value="+servoSignalNoClip);
				}
			}
		} 
		catch(System.Exception e)
		{
			// Any failure in this frame is logged with the part name and the simulation continues
			// with the next frame.
			Debug.Log ("name="+name+" "+e.Message);
		}
	}

	public override void FixedUpdate (float fdt)
	{
		// Without a controlling part, the signals keep their previous values.
		if(controllingPart == null) return;

		// Type 9 turns the channel into an on/off target: inputs above 0.2 drive toward 0 at
		// servoSpeed1, and anything else drives toward 1 at servoSpeed. With the default link, a
		// position of 1 maps to 0 and a position of 0 maps to 0.7.
		if(servoType == 9)
		{
			float rc = controllingPart.getControlData(inputChanel);
			if(rc>0.2)
			{
				rc = 0f;
			}else{
				rc = 1f;
			}
			if(rc == 1f) servo.setServoSpeed(servoSpeed);
			if(rc == 0f) servo.setServoSpeed(servoSpeed1);

			signal = rc;
			signal = servo.getPosition(signal, fdt);
			servoSignal = servoLinkRatio * signal + servoLinkTrim;
		}else{
			signal = controllingPart.getControlData(inputChanel);
			servoSignal = servo.getPosition(signal, fdt);
			servoSignal = servoLinkRatio * servoSignal + servoLinkTrim;
		}

		// Records the unclamped value every step, since a channel 1 read clamps servoSignal
		// itself.
		servoSignalNoClip = servoSignal;


	}

	public override void Close ()
	{

	}

	public override float getControlData (float channel)
	{
		// Channel 1 clamps servoSignal in place and returns it, channel 2 returns it as it stands,
		// and any other channel returns startValue. Example: 1.4 is saved to servoSignalNoClip and
		// returned as 1.
		if(channel == 1.0f )
		{
			servoSignalNoClip = servoSignal;
			if(servoSignal > 1.0f )
			{
				servoSignal = 1.0f;
			}
			if(servoSignal < -1.0f )
			{
				servoSignal = -1.0f;
			}

			return servoSignal;
		}
		else if(channel == 2.0f )
		{
			return servoSignal;
		}
		else return startValue;
	}

	/// <summary>
	/// Picks the first part whose name and type both match, so later duplicates are ignored; a null
	/// array leaves controlledPart_ unchanged.
	/// </summary>
	public void findControlledPart(PhysicsPart[] parts)
	{
		if(parts == null) return;
		for(int i=0; i<parts.Length; i++)
		{
			if(debug == 1f) Debug.Log ("Servo findControlledPart "+name+ " looks at name="+parts[i].name +" type="+parts[i].type);
			if(parts[i].name == controlledPartName_ && parts[i].type == controlledPartType_)
			{
				controlledPart_ = parts[i];
				if(debug == 1f)  Debug.Log ("Servo "+name+ " controls wingsurface "+controlledPart_.name);
				break;
			}
		}
	}

}
