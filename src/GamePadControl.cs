/*
 * Holds the latest stick and switch values. FixedUpdate copies axes 1 to 4 from ctl into two sets:
 * the Direct set with axes 1 and 4 negated, and the Net set with raw signs. It also copies the
 * throttle hold and idleUp values from ctx. The properties read and write the same fields, but
 * each FixedUpdate overwrites them while ctl is set.
 */
using UnityEngine;

public class GamePadControl {
	private Context ctx;
	private Controller ctl;

	private float aelStickDirect_;
	private float elevStickDirect_;
	private float trotStickDirect_;
	private float rudStickDirect_;

	private float holdOnRow_;
	private float holdOffRow_;

	private float idleOnRow_;
	private float idleOffRow_;
	
	// used by external simulations.
	private float aelStickNet_;
	private float elevStickNet_;
	private float trotStickNet_;
	private float rudStickNet_;

	private float throttleHold_;
	private float flightMode_;

	/// <summary>
	/// ctl is taken only here; if Context.getContext() returns null, ctl stays null and FixedUpdate
	/// changes nothing for this object's lifetime.
	/// </summary>
	public GamePadControl(){
		ctx = Context.getContext();
		if(ctx != null) {
			ctl = ctx.ctl;
		}
	}

	public float aelStickDirect {
		get { return aelStickDirect_; }
		set { aelStickDirect_ = value; }
	}		
	
	public float elevStickDirect {
		get { return elevStickDirect_; }
		set { elevStickDirect_ = value; }
	}		

	public float trotStickDirect {
		get { return trotStickDirect_; }
		set { trotStickDirect_ = value; }
	}		
	
	public float rudStickDirect {
		get { return rudStickDirect_; }
		set { rudStickDirect_ = value; }
	}		
	
	public float holdOnRow {
		get { return holdOnRow_; }
		set { holdOnRow_ = value; }
	}		
	
	public float holdOffRow {
		get { return holdOffRow_; }
		set { holdOffRow_ = value; }
	}		
	
	public float idleOnRow {
		get { return idleOnRow_; }
		set { idleOnRow_ = value; }
	}		
	
	public float idleOffRow {
		get { return idleOffRow_; }
		set { idleOffRow_ = value; }
	}		
	
	public float aelStickNet {
		get { return aelStickNet_; }
		set { aelStickNet_ = value; }
	}		
	
	public float elevStickNet {
		get { return elevStickNet_; }
		set { elevStickNet_ = value; }
	}		
	
	public float trotStickNet {
		get { return trotStickNet_; }
		set { trotStickNet_ = value; }
	}		
	
	public float rudStickNet {
		get { return rudStickNet_; }
		set { rudStickNet_ = value; }
	}		
	
	public float throttleHold {
		get { return throttleHold_; }
		set { throttleHold_ = value; }
	}		
	
	public float flightMode {
		get { return flightMode_; }
		set { flightMode_ = value; }
	}		
	

	public void FixedUpdate(float fdt) 
	{
		if(ctl == null) {
			return;
		}
		// Each axis is read twice, so the two sets match only if getAxis returns the same value on
		// consecutive calls.
		aelStickDirect_ = -ctl.getAxis(1);
		elevStickDirect_ = ctl.getAxis(2);
		trotStickDirect_ = ctl.getAxis(3);
		rudStickDirect_ = -ctl.getAxis(4);
		aelStickNet_ = ctl.getAxis(1);
		elevStickNet_ = ctl.getAxis(2);
		trotStickNet_ = ctl.getAxis(3);
		rudStickNet_ = ctl.getAxis(4);
		throttleHold_ = ctx.throttleHold;
		flightMode_ = ctx.idleUp;
	}
}
