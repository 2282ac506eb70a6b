using UnityEngine;

//-----------------------------------------------------------------------
// [en] Class of physics for [ru] Класс физики для      - <TailRotor>
//-----------------------------------------------------------------------
public class PhysicsTailRotor : PhysicsProp
{
	//------------------------------------------------------------
	// [en]  controlling parameters different than original on Y.
	//       By default, the Center of Mass of the aircraft is used.
	//-----------------------------------------------------------
	internal ControlDataInterface controllingPartPitch;

	//-----------------------------------------------------------
	// [en]  changes in control
	//-----------------------------------------------------------
	internal float pitchControl = 0f;

	// [en] number of input channel pitch
	internal float inputPitchChanel = 1f;
	// [en] name of the controlling part pitch (<parts> ... name="xxx1">
	internal string inputPitchName = "none";
	// [en] type of the controlling part pitch (<parts> ... type="")
	internal string inputPitchType = "none";

	
	public  PhysicsTailRotor() : base() 
	{
		type = "tailrotor";
		name = "noname";
	}

	public  PhysicsTailRotor(string t, string n) : base(t,n) 
	{
		type = t;
		name = n;
	}

	//-----------------------------------------------------------
	// [en] Attach for Unity
	//-----------------------------------------------------------
	void  Start()
	{
		base.Start();
	}

	//-----------------------------------------------------------
	// [en] initialization
	//-----------------------------------------------------------
	public override void Init() 
	{
		base.Init();

		// Each parameter keeps its field default when the configuration does not supply it.
		inputPitchChanel = pr.getParamNum (inputPitchChanel,"inputPitchChanel");
		inputPitchName = pr.getParamVal (inputPitchName,"inputPitchName");
		inputPitchType = pr.getParamVal (inputPitchType,"inputPitchType");
		
		Debug.Log("PhysicsTailRotor: Init " + name);
	}

	public override void findControllingPart(ControlDataInterface[] parts)  
	{
		base.findControllingPart(parts);

		// Debug level 1 logs lookup, level 2 logs every physics step.
		if (debug == 1) {
			Debug.Log("PhysicsTailRotor: findControllingPart: " +name + " looks for " +inputPitchName + " " + inputPitchType);
		}
		
		// A null array leaves any previous controlling part unchanged.
		if (parts == null) 
		{
			return;
		}
		
		/// [en] look for the controlling system
		for (int n = 0; n < parts.Length; n++)
		{
			// The first part matching both name and type wins; later duplicates are ignored, and
			// with no match the rotor stays uncontrolled.
			if ((parts[n].name == inputPitchName) && (parts[n].type == inputPitchType)) 
			{
				controllingPartPitch = parts[n];
				
				if (debug == 1) {
					Debug.Log("tail rotor control found: "
					          + "tr name=" + name
					          + " inputPitchName=" + inputPitchName
					          + " inputPitchType=" + inputPitchType);
				}
				
				break;
			}
		}
	}

	//-----------------------------------------------------------
	// [en] called every FixedDeltaTime != frame
	//      The basic (micro) physics
	//      =========================
	//-----------------------------------------------------------
	public void FixedUpdate()
	{
		// [en] Basic ...
		base.FixedUpdate();

		
		//---------------------------------------------------------
		// [en] control from the Pitch
		//---------------------------------------------------------
		if (controllingPartPitch != null)
		{
			// Reads the configured channel each physics step; without a controlling part,
			// pitchControl keeps its last value, 0 by default, which holds the midpoint pitch.
			pitchControl = controllingPartPitch.getControlData(inputPitchChanel);
			
			if (debug == 2) {
				Debug.Log("tail rotor name="+name+" pitchControl="+pitchControl);
			}
		}
		
		//---------------------------------------------------------
		// [en] pitch angle
		//---------------------------------------------------------
		float cntrl = (pitchControl + 1.0f) / 2.0f;
		// Linear map of control onto the pitch range: -1 gives the minimum, 0 the midpoint, 1 the
		// maximum; with min -10 and max 20, control 0.5 gives cntrl 0.75 and pitch 12.5.
		propPitchDegree = 
			propPitchDegreeMin 
				+ (propPitchDegreeMax - propPitchDegreeMin) * cntrl;


		if (debug == 2) {
			Debug.Log("tail rotor name="+name+" propPitchDegree=" + propPitchDegree
			          +" inputPitchName="+inputPitchName
			          +" inputPitchType="+inputPitchType
			          );
		}
	}

}
