/*
 * Holds a four-channel gamepad mapping and turns it to and from a space-separated string for
 * storage. For each channel the mapping records which input axis feeds it, its centre, its sign
 * and separate gains for positive and negative travel. toString writes five numbers per channel,
 * and fromString reads the same layout back and rebuilds the axis names from the indices.
 */
using UnityEngine;
using System;

public class ControlerData
{
	/// <summary>
	/// Controller.getAxis reads the mapped gamepad axes only while this equals 1.
	/// </summary>
	public float ctlConnected = 0;	// 1==connected
	private static int ctlChanNum = 4;
	public int[] ctlChanInd = new int[ctlChanNum];	// channel to which assign
	public float[] ctlChanDir = new float[ctlChanNum];	// direction of channel
	public float[] ctlChanPosCoef = new float[ctlChanNum];	// coef of positive value
	public float[] ctlChanNegCoef = new float[ctlChanNum];	// coef of negative value
	public float[] ctlChanCenter = new float[ctlChanNum];	// Xbox neutral
	public string[] ctlChanName = new string[ctlChanNum];	// Xbox comm X1 ... X10

	public ControlerData()
	{
	}

	public void initCtlChans()
	{
		for(int i=0; i<ctlChanInd.Length; i++)
		{
			ctlChanInd[i] = i;
			ctlChanDir[i] = 1;
			ctlChanPosCoef[i] = 1;
			ctlChanNegCoef[i] = 1;
			ctlChanCenter[i] = 0;
			ctlChanName[i] = "*X"+(i+1);
		}
	}

	//------------------------------
	public string getKey()
	{
		return("GamePadData");
	}
	public void debug()
	{
		string s = String.Empty;

		for(int i=0; i<ctlChanNum; i++)
			s += " "+ctlChanInd[i]+" "+ctlChanDir[i]+" "+ctlChanPosCoef[i]+" "+ctlChanNegCoef[i]+" "+ctlChanCenter[i]+" "+ctlChanName[i];
	}

	public string toString()
	{
		string s = String.Empty;
		for(int i=0; i<ctlChanNum; i++)
			s += " "+ctlChanInd[i]+" "+ctlChanDir[i]+" "+ctlChanPosCoef[i]+" "+ctlChanNegCoef[i]+" "+ctlChanCenter[i];
		debug();
		return(s);
	}

	public void fromString(String s)
	{
		if(s==null) return;

		try {
			s = s.Trim();
			String[] split = s.Split(new Char [] {' '});
			// Only exactly five tokens per channel are accepted, 20 for four channels. Any other
			// count leaves every field unchanged, and a parse error is logged after any channels
			// already read were overwritten.
			if(split.Length == (5*ctlChanNum))
			{
				for(int i=0; i<ctlChanNum; i++)
				{
					ctlChanInd[i] = int.Parse( split[i*5+0] );
					ctlChanDir[i] = float.Parse( split[i*5+1] );
					ctlChanPosCoef[i] = float.Parse( split[i*5+2] );
					ctlChanNegCoef[i] = float.Parse( split[i*5+3] );
					ctlChanCenter[i] = float.Parse( split[i*5+4] );
				}
				for(int i=0; i<ctlChanNum; i++)
					ctlChanName[i] = "X"+(ctlChanInd[i]+1);
			}
			debug();
		}
		catch (Exception e) { Debug.Log(e.Message); }
	}
}
