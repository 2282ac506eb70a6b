/*
 * Detects the player object passing through the gate of the tile named like this GameObject, and
 * lowers or restores that tile's left and right gate children. Update works only while the world's
 * current tile has this object's name. It tracks the player's signed distance across the gate and
 * latches a crossing once both sides have been seen, which getGateState reports until
 * clearGateState resets it.
 */
using System;
using UnityEngine;

public class GateControl : MonoBehaviour
{
	private GameObject lGate = null;
	private GameObject rGate = null;
	Vector3 rGatePos;
	Vector3 lGatePos;
	float flagPos;
	float flagNeg;
	Context ctx;
	float triggerCount;

	public GateControl ()
	{

	}

	void Start()
	{
		triggerCount = 0;
		flagPos = 0;
		flagNeg = 0;
	}

	void Update()
	{
		ctx = Context.getContext();
		if (ctx==null)
		{
			return;
		}
		WorldControl wc = ctx.getGX().wc;
		if (wc.curentTile==null)
		{
			return;
		}

		TileObject g_tile = wc.curentTile;

		if (wc.curentTile.tile.name.CompareTo(this.gameObject.name)!=0)
		{
			return; 

		}
		Vector3 local = g_tile.tile.transform.worldToLocalMatrix.MultiplyPoint(ctx.mobj.transform.position);

		float d = 0;
		// An entry axis with x equal to 1 measures across local z; any other measures across local
		// x.
		if (g_tile.getEntryAxis().x==1)
		{
			local.x = 0;
			d = local.z;
		}
		else
		{
			local.z = 0;
			d = local.x;
		}

		// Each side's flag is set once: 1 if that side's one-unit band was reached first, or 2 if
		// second. For example, d = 0.5 then -0.5 gives flagPos 1 and flagNeg 2.
		if ((d > 0)&&(d < 1.0)&&(flagPos==0))
		{
			
			if (flagNeg==0)
			{
				flagPos = 1;
			}
			else
			{
				flagPos = 2;
			}
		}

		if ((d < 0)&&(d > -1.0)&&(flagNeg==0))
		{
			
			if (flagPos==0)
			{
				flagNeg = 1;
			}
			else
			{
				flagNeg = 2;
			}

		}

		if ((d > 1.0)||(d < -1.0))
		{
			
			// Latched only after both bands were seen and the player is more than one unit out;
			// leaving by the entry side does not count.
			if (((flagPos*flagNeg)>0)&&(triggerCount==0))
			{
				
				triggerCount = 1;
	 		
			}
		}
	
	}
	/// <summary>
	/// A result of 1 means the positive side was reached first, 2 means the negative side, and 0
	/// means no crossing is latched.
	/// </summary>
	public float getGateState()
	{
		if (triggerCount==1)
		{
			return flagPos;
		}
		return 0;
	}
	public void clearGateState()
	{
		triggerCount = 0;
		flagPos = 0;
		flagNeg = 0;
	}
	/// <summary>
	/// Looks up the gates lazily by child path and retries on each call while they are missing. The
	/// world position found here is what a close restores if open was never called.
	/// </summary>
	void  getGates()
	{
		Transform t;
		if (lGate == null)
		{
			t = this.transform.Find("TileObjects/LGate");
	        if (t!=null)
	        {
				if (Context.debugFlag)
				{
		        	Debug.Log("found lgate");
				}
		        lGate = t.gameObject;
				lGatePos = lGate.transform.position;
	        }
	        else
	        {
	        	Debug.Log("not found");
	        } 
		}
		if (rGate == null)
		{
			t = this.transform.Find("TileObjects/RGate");
			if (t!=null) 
			{
				if (Context.debugFlag)
				{
					Debug.Log("found rgate");
				}
				rGate = t.gameObject;
				rGatePos = rGate.transform.position;
			}
		}
	}


	public void rotRGate(float rotRDeg)
	{
		getGates();
		
		if (rGate==null)
		{
			return;
		}

		if (rotRDeg==0)
		{
			return;
		}
		
		// Rotates by degrees per second about local x, so it must be called every frame to keep
		// turning.
		rGate.transform.Rotate(rotRDeg*Time.deltaTime,0,0);
		
	
	}
	
	public void openRGate()
	{
		getGates();
		
		if (rGate==null)
		{
			return;
		}

		if (Context.debugFlag)
		{
			Debug.Log ("----- Open RGate ------------");
		}

		rGatePos = rGate.transform.position;

		Vector3 p = rGate.transform.localPosition;
		// Lowers the gate to local height -4; closeRGate restores the world position saved just
		// before.
		p.y = -4;
		rGate.transform.localPosition = p;
		
		
	}
	
	public void closeRGate()
	{
		getGates();

		if (rGate==null)
		{
			return;
		}
		rGate.transform.position = rGatePos;
	}
	public void openLGate()
	{
		getGates();
		
		if (lGate==null)
		{
			return;
		}
		
		lGatePos = lGate.transform.position;
		
		Vector3 p = lGate.transform.localPosition;
		p.y = -4;
		lGate.transform.localPosition = p;
		
	}
	
	public void closeLGate()
	{
		getGates();
		
		if (lGate==null)
		{
			return;
		}
		lGate.transform.position = lGatePos;
		
	}
}
