/*
 * Holds the settings of one breakable part, filled by loadData from the positional tokens of a
 * single key in a ParamsRecord.
 */
using UnityEngine;

public class PartData
{
	public float cForce = 0;
	public float actionFlag = 0;
	public float colideFlag = 0;
	public float statusFlag = 0;
	public float pType = 0;
	public float modelSpeed = 0;
	public float partNum = 0;
	public float childPartNum1 = 0;
	public float childPartNum2 = 0;

	public GameObject go;
	public string bpn = "breakPart";

	public Vector3 velocity = new Vector3();

	public string partName = string.Empty;
	public float horizontalSpeed = 1000;
	public float verticalSpeed = 1000;
	public float crashSpeed = 1000;
	public float breakForce = 100;
	public float pMass = 1;
	public float ROTOR_DISK = 1;
	private string liftSurfName = string.Empty;
	private string breakpartName = string.Empty;

	public PartData()
	{
	}

	public string getLiftSurfName()
	{
		return liftSurfName;
	}

	public string getBreakPartName()
	{
		return breakpartName;
	}

	public void setBreakPartName(string s)
	{
		breakpartName = s;
	}

	/// <summary>
	/// bname is a key such as breakPart0; token 0 is the name, tokens 1 to 9 are numbers and token
	/// 10 is the lift surface name. A missing or unparsable token leaves the field at its current
	/// value, so the defaults above survive a short line, except partName, which falls back to
	/// "noname".
	/// </summary>
	public void loadData(string bname, ParamsRecord pr)
	{
		bpn = bname;
		partName = pr.getParamVal("noname", bpn, 0);
		pType = pr.getParamNum(pType, bpn, 1);
		horizontalSpeed = pr.getParamNum(horizontalSpeed, bpn, 2);
		verticalSpeed = pr.getParamNum(verticalSpeed, bpn, 3);
		crashSpeed = pr.getParamNum(crashSpeed, bpn, 4);
		breakForce = pr.getParamNum(breakForce, bpn, 5);
		pMass = pr.getParamNum(pMass, bpn, 6);
		partNum = pr.getParamNum(partNum, bpn, 7);
		childPartNum1 = pr.getParamNum(childPartNum1, bpn, 8);
		childPartNum2 = pr.getParamNum(childPartNum2, bpn, 9);
		liftSurfName = pr.getParamVal(liftSurfName, bpn, 10);
	}
}
