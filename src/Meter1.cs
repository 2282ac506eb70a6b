/*
 * Finds which of the input axes X1 to X20 a user moves and holds, to calibrate a control channel.
 * init stores every axis's rest position and clears the ignore list, and each later reset starts a
 * new timed search that still ignores the axes already found. update samples the axis furthest
 * from rest at fixed intervals, and check1 looks for a steady, large deflection. check() returns
 * the axis index, NOT_FOUND or TIME_OUT, and setChan copies the result into one of four slots.
 */
using UnityEngine;
using System;

class Meter1
{
	private float dTime = 0.1f;
	private float maxTime = 5f;
	private float elapsTime = 0;
	
	private int ignoreNum = 0;
	
	private float nextTime = 0;
	private bool ready = false;
	
	private int[] sampInd;
	private float[] sampDif;
	private float[] sampValue;
	private int ind = 0;

	private float dTime1 = 0.1f;
	private float maxTime1 = 5f;


	private int[] ignoreInd = new int[CTR_NUM];
	
	private float[] cpos1 = new float[CTR_NUM];
	private float[] cpos2 = new float[CTR_NUM];
	private int sampSize;

	public float checkMovementInterval = 1f;
	public float checkMinDifference = 0.1f;

	public int chanInd = 0;
	public float chanDir = 1f;
	public float chanPosCoef = 1f;
	public float chanNegCoef = 1f;
	public float chanCenter = 0f;
	public string chanName = "X1";

	public static int TIME_OUT = -2;
	public static int NOT_FOUND = -1;
	
	private static int CTR_NUM = 20;
	private int checkCode = NOT_FOUND;
	 
	public Meter1()
	{
	}

	public void init(float mt, float dt)
	{

		maxTime1 = mt;
		dTime1 = dt;

		cpos1 = collectPos();
		ignoreNum=0;
	
		reset();
	}

	
	public void reset()
	{
		ready = false;

		maxTime = maxTime1;
		dTime = dTime1;

		// Ten spare slots are added beyond the planned count; 5 s at 0.1 s gives 50 + 10 = 60.
		sampSize = (int) (maxTime/dTime)+10;
		sampInd = new int[sampSize];
		sampDif = new float[sampSize];
		sampValue = new float[sampSize];


		for (int i=0; i<sampSize; i++)
		{
			sampDif[i] = 0;
		}
		// maxTime counts down and a sample is taken each time it passes nextTime, so the first
		// sample comes after one dTime; each update takes at most one sample, however large dt is.
		nextTime = maxTime - dTime;
		
		elapsTime = 0;
		ind =0;
		checkCode = NOT_FOUND;
		
		ready = true;
	}
	public void stop()
	{
		ready = false;
	}
	
	public void update(float dt)
	{
		
		if (!ready)
		{
			return;
		}
		
		maxTime = maxTime - dt;
		if (maxTime < 0)
		{
			// The rest of this call still runs, so check1 below turns the timeout into TIME_OUT.
			ready = false;
		}
		
		elapsTime = elapsTime + dt;
		
		if (maxTime < nextTime)
		{
			
			getSample(); 
			
			nextTime = nextTime - dTime;
		}
		if (checkCode < 0)
		{
			check1();
		}
	}
	
	public void addIgnoreInd(int i)
	{
		if (i < 0)
		{
			return;
		}
		if (i > CTR_NUM-1)
		{
			return;
		}
		
		ignoreInd[ignoreNum] = i;
		
		
		
		ignoreNum++;
		
		// Zeroing earlier deviations of this axis keeps its samples below the 0.2 minimum in
		// check1.
		for (int a = 0; a < ind; a++)
		{
			if (sampInd[a] == i)
			{
				sampDif[a] = 0;
				
			}
		}
	}
	
	private void getSample()
	{
		
		if (ind > sampInd.Length-1)
		{
			return;
		}
		
		cpos2 = collectPos();
		
		// Ignored axes are reset to their rest values, so their difference is 0.
		for (int i=0 ;i<ignoreNum;i++)
		{
			cpos2[ignoreInd[i]] = cpos1[ignoreInd[i]];
		}
		
		
		int ids=maxDif(cpos1,cpos2)[0];
		
		sampInd[ind] = ids;
		
		sampValue[ind] = cpos2[ids];
		
		sampDif[ind] = System.Math.Abs(cpos1[ids] - cpos2[ids]);
		
		
		
		ind++;
		
		
	}
	
	public void print()
	{
		Debug.Log ("sample size="+ind);
		for (int i = 0; i < ind; i++)
		{
			Debug.Log("i="+i+" Ind="+sampInd[i]+" Dif="+sampDif[i]);
			
		}
	}
	
	public int check()
	{
		return checkCode;
	}

	public void check1()
	{
		if (!ready)
		{
			checkCode = TIME_OUT;
			return;
		}

		// The window holds the last checkMovementInterval/dTime samples, 10 with the defaults;
		// with fewer samples the result is NOT_FOUND.
		int windowStart = ind - (int) (checkMovementInterval/dTime);
		if (windowStart < 0)
		{
			checkCode = NOT_FOUND;
			return;
		}

		float dm1 = 10000;
		float dm2 = -10000;

		int ind2 =0;
		int ind1 = 0;

		for (int i = windowStart; i < ind; i++)
		{
			if (sampDif[i] > dm2)
			{
				dm2 = sampDif[i];
				ind2 = i;
			}
			if (sampDif[i] < dm1)
			{
				dm1 = sampDif[i];
				ind1 = i;

			}
			
		}

		if (dm2 - dm1 < 0)
		{
			checkCode = NOT_FOUND;
			return;
		}

		// A match needs all window deviations within checkMinDifference of each other and all
		// above 0.2. For example, 0.80 to 0.85 passes, and the axis of the largest sample gets
		// coefficients 1/0.85 ≈ 1.18, so that deflection maps to 1.
		if (dm2-dm1 < checkMinDifference)
		{
			if (dm1 > 0.2f)
			{
				chanInd = sampInd[ind2];
				chanName = "X"+(chanInd+1);

				// The direction is that of the move away from the axis's rest position.
				if (sampValue[ind2] > cpos1[sampInd[ind2]])
				{
					chanDir = 1;
				}
				else
				{
					chanDir = -1;
				}

				chanPosCoef = 1/sampDif[ind2];
				chanNegCoef = 1/sampDif[ind2];
				chanCenter = cpos1[sampInd[ind2]];

				// The found axis is ignored from now on, so the next reset searches for a
				// different one.
				addIgnoreInd(chanInd);
				checkCode = chanInd;
				return;
			}
			checkCode = NOT_FOUND;
			return;

		}
		checkCode = NOT_FOUND;

	}


	public void setChan(Context ctx, int i)
	{
		if (i < 0)
		{
			return;
		}

		// Only slots 0 to 3 are written; other indices are ignored.
		if (i > 3)
		{
			return;
		}

		ctx.cd.ctlChanInd[i] = chanInd;
		ctx.cd.ctlChanName[i] = "X"+(chanInd+1);
		ctx.cd.ctlChanDir[i] = chanDir;
		ctx.cd.ctlChanPosCoef[i] = chanPosCoef;
		ctx.cd.ctlChanNegCoef[i] = chanNegCoef;
		ctx.cd.ctlChanCenter[i] = chanCenter;
		
	}
	
	private float[] collectPos()
	{	
		float[] cp = new float[CTR_NUM];
		
		for (int i=1 ;i<=CTR_NUM;i++)
		{
			
			// Index i-1 holds axis Xi, and each name must exist as an input axis.
			cp[i-1] = Input.GetAxis("X"+i);
			
		}
		
		return cp;
	}
	
	/// <summary>
	/// Exchange-sorts axis indices by descending absolute difference; only element 0, the axis that
	/// moved furthest, is used.
	/// </summary>
	private int[] maxDif(float[] cp1, float[] cp2)
	{
		
		float[] nd = new float[CTR_NUM];
		int[] id = new int[CTR_NUM];
		
		
		for (int i=0;i<CTR_NUM;i++)
		{
			id[i] = i;
		}
		
		for (int i=0;i<CTR_NUM;i++)
		{
			nd[i] = System.Math.Abs(cp1[i] - cp2[i]);
		}
		
		
		for (int i=0;i<CTR_NUM; i++)
		{
			for (int j=i+1; j<CTR_NUM; j++)
			{
				if (nd[i] < nd[j])
				{
					float t=nd[i];
					nd[i] = nd[j];
					nd[j] = t;
					
					int it=id[i];
					id[i] = id[j];
					id[j] = it;
					
				}
				
			}
		}
		
		
		return id;
		
	}
}
