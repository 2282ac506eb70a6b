/*
 * Turns the controlling part's channel 2 value into a 0 or 1 switch signal each fixed step, using
 * servoLinkRatio as the threshold and optionally inverting the result. Other parts read that
 * signal through getControlData, and findControlledPart records a target part by name and type.
 */
using UnityEngine;
public class SimSwitch : SimPart
{
	private PhysicsPart controlledPart_;


	private float inputChanel;
	private float inverted;
	private float startValue;

	private string controlledPartName_ = string.Empty;
	private string controlledPartType_ = string.Empty;
	private string breakPartName = "none";

	/// <summary>
	/// Switch threshold: when zero or positive, the switch is on at or above it; when negative, it
	/// is on at or below it. With -0.7, a signal of -0.8 gives 1 and -0.5 gives 0.
	/// </summary>
	private float servoLinkRatio = -0.7f;
	private float signal;
	private float controlSignal;

	public SimSwitch (string t, string n) : base(t, n)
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

		inputChanel = pr.getParamNum(inputChanel, "inputChanel");
		breakPartName = pr.getParamVal(breakPartName, "breakPartName");
		servoLinkRatio = pr.getParamNum(servoLinkRatio, "servoLinkRatio");
		inverted = pr.getParamNum(inverted, "inverted");
		startValue = pr.getParamNum(startValue, "startValue");
	}

	public override float getControlData (float channel)
	{
		// controlSignal only ever holds 0 or 1, so the clamp leaves it unchanged; channels other
		// than 1 and 2 return startValue.
		if(channel == 1.0f )
		{
			if(controlSignal > 1.0f )
			{
				controlSignal = 1.0f;
			}
			if(controlSignal < -1.0f )
			{
				controlSignal = -1.0f;
			}
			return controlSignal;
		}
		else if(channel == 2.0f )
		{
			return controlSignal;
		}
		else return startValue;
	}
	
	public override void Update (float dt)
	{

	}
	
	public override void FixedUpdate (float fdt)
	{
		if(controllingPart == null) return;
		signal = controllingPart.getControlData(2.0f);

		if(servoLinkRatio >= 0)
		{
			if(signal >= servoLinkRatio)
			{
				controlSignal = 1f;
			}else{
				controlSignal = 0f;
			}
		}
		else
		{
			if(signal <= servoLinkRatio)
			{
				controlSignal = 1f;
			}else{
				controlSignal = 0f;
			}
		}

		// Any negative inverted value swaps 1 and 0.
		if(inverted<0)
		{
			if(controlSignal==1)
			{
				controlSignal = 0;
			}else{
				controlSignal = 1f;
			}
		}



	}
	
	public override void Close ()
	{

	}

	public void findControlledPart(PhysicsPart[] parts)
	{
		if(parts == null) return;
		for(int i=0; i<parts.Length; i++)
		{
			// There is no break, so among duplicate matches the last one wins.
			if(parts[i].name == controlledPartName_ && parts[i].type == controlledPartType_)
			{
				controlledPart_ = parts[i];
			}
		}
	}

}
