/*
 * Turns game pad input into eight numbered control channels for other sim parts. Start creates the
 * GamePadControl and loads curves, trims, expos, rates and txmodel from the part's parameters, and
 * FixedUpdate advances the game pad each step, so Start must run first. getControlData picks a
 * stick or switch row by channel. It can shape throttle, pitch and tail pitch through piecewise
 * linear curves chosen by throttle hold and flight mode, then applies expo, trim, rate and a
 * skill-level scale.
 */
using UnityEngine;

public class SimTransmiter : SimPart
{

	private GamePadControl gamePadCtrl;
	/// <summary>
	/// Selects the channel layout in getControlData: 0 is plain sticks and switches, 1 is
	/// helicopter with throttle, pitch and tail pitch curves, and 2 uses the throttle curve only.
	/// Any other value leaves channels 1 to 8 at 0 and reaches only the special channels.
	/// </summary>
	private float txmodel = 2;
	private float useTrainingControls;

	/// <summary>
	/// Five-point curves spread evenly over input -1..1; with these identity defaults the curve
	/// output equals the input.
	/// </summary>
	private float[] pitchCurveNormal = new float[]{-1f,-.5f,0,.5f,1f};
	private float[] pitchCurveIdleUp = new float[]{-1f,-.5f,0,.5f,1f};
	private float[] pitchCurveThrottleHold = new float[]{-1f,-.5f,0,.5f,1f};
	private float[] throttleCurveNormal = new float[]{-1f,-.5f,0,.5f,1f};
	private float[] throttleCurveIdleUp = new float[]{-1f,-.5f,0,.5f,1f};
	private float[] throttleCurveThrottleHold = new float[]{-1f,-.5f,0,.5f,1f};
	/// <summary>
	/// Tail pitch curves default to all zeros, so they add nothing to the rudder until parameters
	/// supply them.
	/// </summary>
	private float[] tailPitchCurveNormal = new float[5];
	private float[] tailPitchCurveIdleUp = new float[5];
	private float[] tailPitchCurveThrottleHold = new float[5];

	private float trim1 = 0f; //  value -1 to 1
	private float trim2 = 0f; 
	private float trim3 = 0f; 
	private float trim4 = 0f; 
	private float trim5 = 0f; 
	private float trim6 = 0f; 
	private float trim7 = 0f; 
	private float trim8 = 0f; 

	private float trim1s = 0f;
	private float trim2s = 0f; 
	private float trim3s = 0f; 
	private float trim4s = 0f; 
	private float trim5s = 0f; 
	private float trim6s = 0f; 
	private float trim7s = 0f; 
	private float trim8s = 0f; 

	private float expo1 = 0f; // value -1 to 1
	private float expo2 = 0f; 
	private float expo3 = 0f; 
	private float expo4 = 0f; 
	private float expo5 = 0f; 
	private float expo6 = 0f; 
	private float expo7 = 0f; 
	private float expo8 = 0f; 

	private float rate1 = 1f; // value -1.5 to 1.5
	private float rate2 = 1f; 
	private float rate3 = 1f; 
	private float rate4 = 1f; 
	private float rate5 = 1f; 
	private float rate6 = 1f; 
	private float rate7 = 1f; 
	private float rate8 = 1f; 

	private Context ctx;

	private float[] ch = new float[8];

	public SimTransmiter (string t, string n) : base(t, n)
	{
	}

	public override void Start ()
	{
		base.Start ();

		gamePadCtrl = new GamePadControl();


		// Each curve keeps its default unless the parameters hold its first indexed entry, in
		// which case its length comes from the parameters.
		pitchCurveNormal = readArray(pr, pitchCurveNormal,"pitchCurveNormal");
		pitchCurveIdleUp = readArray(pr, pitchCurveIdleUp,"pitchCurveIdleUp");
		pitchCurveThrottleHold = readArray(pr, pitchCurveThrottleHold,"pitchCurveThrottleHold");
		throttleCurveNormal = readArray(pr, throttleCurveNormal,"throttleCurveNormal");
		throttleCurveIdleUp = readArray(pr, throttleCurveIdleUp,"throttleCurveIdleUp");
		throttleCurveThrottleHold = readArray(pr, throttleCurveThrottleHold,"throttleCurveThrottleHold");
		tailPitchCurveNormal = readArray(pr, tailPitchCurveNormal,"tailPitchCurveNormal");
		tailPitchCurveIdleUp = readArray(pr, tailPitchCurveIdleUp,"tailPitchCurveIdleUp");
		tailPitchCurveThrottleHold = readArray(pr, tailPitchCurveThrottleHold,"tailPitchCurveThrottleHold");

		trim1 = pr.getParamNum(trim1, "trim1");			
		trim2 = pr.getParamNum(trim2, "trim2");			
		trim3 = pr.getParamNum(trim3, "trim3");			
		trim4 = pr.getParamNum(trim4, "trim4");			
		trim5 = pr.getParamNum(trim5, "trim5");			
		trim6 = pr.getParamNum(trim6, "trim6");			
		trim7 = pr.getParamNum(trim7, "trim7");			
		trim8 = pr.getParamNum(trim8, "trim8");			
			
		expo1 = pr.getParamNum (expo1, "expo1");			
		expo2 = pr.getParamNum (expo2, "expo2");			
		expo3 = pr.getParamNum (expo3, "expo3");			
		expo4 = pr.getParamNum (expo4, "expo4");			
		expo5 = pr.getParamNum (expo5, "expo5");			
		expo6 = pr.getParamNum (expo6, "expo6");			
		expo7 = pr.getParamNum (expo7, "expo7");			
		expo8 = pr.getParamNum (expo8, "expo8");			
			
		rate1 = pr.getParamNum (rate1, "rate1");			
		rate2 = pr.getParamNum (rate2, "rate2");			
		rate3 = pr.getParamNum (rate3, "rate3");			
		rate4 = pr.getParamNum (rate4, "rate4");			
		rate5 = pr.getParamNum (rate5, "rate5");			
		rate6 = pr.getParamNum (rate6, "rate6");			
		rate7 = pr.getParamNum (rate7, "rate7");			
		rate8 = pr.getParamNum (rate8, "rate8");			

		txmodel = pr.getParamNum(txmodel, "txmodel");
	}

	public override float getNumberOfChannels()
	{
		return 8.0f;
	}

	/// <summary>
	/// Shapes the magnitude as a power curve and restores the sign. Positive expo uses exponent 1 -
	/// expo, so expo 0.5 maps 0.25 to 0.5; zero or negative expo uses 1 / (1 + expo), so expo -0.5
	/// maps 0.25 to 0.0625. Expo is held within ±0.95, which keeps the exponent between 0.05 and
	/// 20, and a zero input stays zero because Exp of negative infinity is 0.
	/// </summary>
	public static float calcExpo(float expo, float value)
	{
		float sign = 1f;
		if(value<0.0f)
		{
			sign = -1f;
			value = -value;
		}
		float result = 0f;
		if(expo>0.0f)
		{
			if(expo>=0.95f)expo=0.95f;
			result = (float) System.Math.Exp( (1.0f-expo)*System.Math.Log(value));
			if(float.IsNaN(result)) result = value;
			return result*sign;
		}
		if(expo<-0.95f)expo=-0.95f;
		result = (float) System.Math.Exp( System.Math.Log(value)/(1.0f+expo));
		if(float.IsNaN(result)) result = value;
		return result*sign;
	}

	/// <summary>
	/// Order matters: expo first, then trim divided by skillCoef, a clamp to -1..1, rate limited to
	/// ±1.5, and finally the skill scale, so an unclamped trim contributes exactly its own size.
	/// Example: value 0.5, trim 0.1, expo 0, rate 1, skill 0.33 gives 0.5 + 0.303 = 0.803, then
	/// 0.265.
	/// </summary>
	private float addTrimAndExpoAndRate(float value, float trim, float expo, float rate, float skillCoef)
	{
		value = calcExpo( expo, value);
		value += trim/skillCoef;
		if(value >1f) value = 1f;
		if(value <-1f) value = -1f;
		if(rate >1.5f) rate = 1.5f;
		if(rate<-1.5f) rate = -1.5f;
		value *= rate;
		value *= skillCoef;
		return value;
	}

	/// <summary>
	/// Channel numbers 1 to 8 select a trim; any other number is ignored here and reads back as 0
	/// from getTrim. The expo and rate accessors follow the same rule.
	/// </summary>
	public void setTrim(int ch, float trim)	{
		if(ch==1) trim1 = trim;
		if(ch==2) trim2 = trim;
		if(ch==3) trim3 = trim;
		if(ch==4) trim4 = trim;
		if(ch==5) trim5 = trim;
		if(ch==6) trim6 = trim;
		if(ch==7) trim7 = trim;
		if(ch==8) trim8 = trim;
	}
	public float getTrim(int ch){ //ch goes 1-8
		if(ch==1) return trim1;
		if(ch==2) return trim2;
		if(ch==3) return trim3;
		if(ch==4) return trim4;
		if(ch==5) return trim5;
		if(ch==6) return trim6;
		if(ch==7) return trim7;
		if(ch==8) return trim8;
		return 0f;
	}
	public void setExpo(int ch, float expo)	{
		if(ch==1) expo1 = expo;
		if(ch==2) expo2 = expo;
		if(ch==3) expo3 = expo;
		if(ch==4) expo4 = expo;
		if(ch==5) expo5 = expo;
		if(ch==6) expo6 = expo;
		if(ch==7) expo7 = expo;
		if(ch==8) expo8 = expo;
	}
	public float getExpo(int ch){
		if(ch==1) return expo1;
		if(ch==2) return expo2;
		if(ch==3) return expo3;
		if(ch==4) return expo4;
		if(ch==5) return expo5;
		if(ch==6) return expo6;
		if(ch==7) return expo7;
		if(ch==8) return expo8;
		return 0f;
	}
	public void setRate(int ch, float rate)	{
		if(ch==1) rate1 = rate;
		if(ch==2) rate2 = rate;
		if(ch==3) rate3 = rate;
		if(ch==4) rate4 = rate;
		if(ch==5) rate5 = rate;
		if(ch==6) rate6 = rate;
		if(ch==7) rate7 = rate;
		if(ch==8) rate8 = rate;
	}
	public float getRate(int ch){
		if(ch==1) return rate1;
		if(ch==2) return rate2;
		if(ch==3) return rate3;
		if(ch==4) return rate4;
		if(ch==5) return rate5;
		if(ch==6) return rate6;
		if(ch==7) return rate7;
		if(ch==8) return rate8;
		return 0f;
	}

	/// <summary>
	/// Advances the game pad once per physics step; gamePadCtrl must already exist from Start.
	/// </summary>
	public override void FixedUpdate (float fdt)
	{
		gamePadCtrl.FixedUpdate(fdt);

	}

	public override float getControlData(float channel)
	{
		
		// Until Start has created the game pad, every channel reads 0.
		if(gamePadCtrl == null) return 0;


		if(ctx==null)
		{
			ctx = Context.getContext();
		}
		
		// Skill levels 1 and 2 scale the stick channels to 0.33 and 0.66; level 3 and any other
		// level leave full travel.
		float skillC = 1;
		if(mctx.getSkillLevel()==1)
		{
			skillC = 0.33f;
		}
		if(mctx.getSkillLevel()==2)
		{
			skillC = 0.66f;
		}
		if(mctx.getSkillLevel()==3)
		{
			skillC = 1.0f;
		}


		//trim control channels 11,12,13,14
			if(channel>10 && channel<20)
		{//return just the controls trim biased raw
			// Channels 11 to 14 return the raw direct stick values with no trim, expo, rate or
			// skill; other values between 10 and 20 return 0.
			channel = channel - 10;
			if(channel == 1.0f ) return gamePadCtrl.aelStickDirect;
			if(channel == 2.0f ) return gamePadCtrl.elevStickDirect;
			if(channel == 3.0f ) return gamePadCtrl.trotStickDirect;
			if(channel == 4.0f) return gamePadCtrl.rudStickDirect;
			return 0f;
		}

		float value = 0;

		// In mode 0 each channel from 1 to 8 maps straight to one stick or switch row; throttle
		// and the switch rows pass skill 1, so the skill level does not scale them.
		if(txmodel == 0.0f)  //left throttle mode 1
		{
			if(channel == 1.0f )
			{//return aileron control channel
				return addTrimAndExpoAndRate(gamePadCtrl.aelStickDirect, trim1, expo1, rate1, skillC);
			}
			else if(channel == 2.0f )
			{//return elevator control channel
				return addTrimAndExpoAndRate(gamePadCtrl.elevStickDirect, trim2, expo2, rate2, skillC);
			}
			else if (channel == 3.0f)
			{//return throttle control channel
				return addTrimAndExpoAndRate(gamePadCtrl.trotStickDirect, trim3, expo3, rate3, 1);
			}
			else if (channel == 4.0f)
			{//return rudder control channel
				return addTrimAndExpoAndRate(gamePadCtrl.rudStickDirect, trim4, expo4, rate4, skillC);
			}
			else if (channel == 5.0f)
			{//return hold control channel
				return addTrimAndExpoAndRate(gamePadCtrl.holdOnRow, trim5, expo5, rate5, 1);
			}
			else if (channel == 6.0f)
			{//return hold off control channel
				return addTrimAndExpoAndRate(gamePadCtrl.holdOffRow, trim6, expo6, rate6, 1);
			}
			else if (channel == 7.0f)
			{//return idle control channel
				return addTrimAndExpoAndRate(gamePadCtrl.idleOnRow, trim7, expo7, rate7, 1);
			}
			else if (channel == 8.0f)
			{//return idle control channel
				return addTrimAndExpoAndRate(gamePadCtrl.idleOffRow, trim8, expo8, rate8, 1);
			}
		}
		
		if(txmodel == 1.0f)//is heli has curves
		{
			if(channel == 1.0f)
			{//return aileron control channel
				// With useTrainingControls at 1, the Net stick values are returned as they are,
				// skipping trim, expo, rate and skill.
				if(useTrainingControls==1) value = gamePadCtrl.aelStickNet;
				else{
					value = gamePadCtrl.aelStickDirect;
					value = addTrimAndExpoAndRate(value, trim1, expo1, rate1, skillC);
				}
				return value;
			}
			else if(channel == 2.0f )
			{//return elevator control channel
				if(useTrainingControls==1) value = gamePadCtrl.elevStickNet;
				else{
					value = gamePadCtrl.elevStickDirect;
					value = addTrimAndExpoAndRate(value, trim2, expo2, rate2, skillC);
				}
				return value;
			}
		

			else if (channel == 3.0f)
			{//return throttle control channel
				// Throttle is shaped by the active throttle curve before trim, expo and rate.
				if(useTrainingControls==1) value = getCValue(gamePadCtrl.trotStickNet, 0); //0==throttle
				else{
					value = getCValue(gamePadCtrl.trotStickDirect, 0);
					value = addTrimAndExpoAndRate(value, trim3, expo3, rate3, 1);
				}
				return value;
			}			
			else if (channel == 4.0f)
			{//return rudder control channel
				
				// Rudder adds the tail pitch curve taken at the throttle stick position, so with
				// the default all-zero tail curves it is the rudder stick alone.
				if(useTrainingControls==1) value = gamePadCtrl.rudStickNet + getCValue(gamePadCtrl.trotStickNet, 2); //2==tailPitch
				else{
					value = gamePadCtrl.rudStickDirect + getCValue(gamePadCtrl.trotStickDirect, 2);
					value = addTrimAndExpoAndRate(value, trim4, expo4, rate4, skillC);
				}
				return value;

			}
			else if (channel == 5.0f)
			{//return hold control channel
				return addTrimAndExpoAndRate(gamePadCtrl.holdOnRow, trim5, expo5, rate5, 1);
			}
			else if (channel == 6.0f)
			{//return throttleHOLD  control channel
				// In this mode channel 6 carries collective pitch from the pitch curve, not a
				// switch row.
				if(useTrainingControls==1) value = getCValue(gamePadCtrl.trotStickNet, 1); //1==pitch
				else{
					value = getCValue(gamePadCtrl.trotStickDirect, 1);
					value = addTrimAndExpoAndRate(value, trim6, expo6, rate6, 1);
				}
				return value;
			}
			else if (channel == 7.0f)
			{//return idle control channel
				return addTrimAndExpoAndRate(gamePadCtrl.idleOnRow, trim7, expo7, rate7, 1);
			}
			else if (channel == 8.0f)
			{//return idle control channel
				return addTrimAndExpoAndRate(gamePadCtrl.idleOffRow, trim8, expo8, rate8, 1);
			}
		}
		
		// Mode 2 matches mode 1 on channels 1, 2, 3, 5, 7 and 8, but the rudder has no tail pitch
		// mix and channel 6 is the hold off row.
		if(txmodel == 2.0f)
		{
			if(channel == 1.0f)
			{//return aileron control channel
				if(useTrainingControls==1) value = gamePadCtrl.aelStickNet;
				else{
					value = gamePadCtrl.aelStickDirect;
					value = addTrimAndExpoAndRate(value, trim1, expo1, rate1, skillC);
				}
				return value;
			}
			else if(channel == 2.0f )
			{//return elevator control channel
				if(useTrainingControls==1) value = gamePadCtrl.elevStickNet;
				else{
					value = gamePadCtrl.elevStickDirect;
					value = addTrimAndExpoAndRate(value, trim2, expo2, rate2, skillC);
				}
				return value;
			}
			
			
			else if (channel == 3.0f)
			{//return throttle control channel
				if(useTrainingControls==1) value = getCValue(gamePadCtrl.trotStickNet, 0); //0==throttle
				else{
					value = getCValue(gamePadCtrl.trotStickDirect, 0);
					value = addTrimAndExpoAndRate(value, trim3, expo3, rate3, 1);
				}
				return value;
			}			
			else if (channel == 4.0f)
			{//return rudder control channel
				
				if(useTrainingControls==1) value = gamePadCtrl.rudStickNet;
				else{
					value = gamePadCtrl.rudStickDirect;
					value = addTrimAndExpoAndRate(value, trim4, expo4, rate4, skillC);
				}
				return value;
				
			}
			else if (channel == 5.0f)
			{//return hold control channel
				return addTrimAndExpoAndRate(gamePadCtrl.holdOnRow, trim5, expo5, rate5, 1);
			}
			else if (channel == 6.0f)
			{//return hold off control channel
				return addTrimAndExpoAndRate(gamePadCtrl.holdOffRow, trim6, expo6, rate6, 1);
			}
			else if (channel == 7.0f)
			{//return idle control channel
				return addTrimAndExpoAndRate(gamePadCtrl.idleOnRow, trim7, expo7, rate7, 1);
			}
			else if (channel == 8.0f)
			{//return idle control channel
				return addTrimAndExpoAndRate(gamePadCtrl.idleOffRow, trim8, expo8, rate8, 1);
			}
		}
		
		
		// Special channels, reached in any txmodel: 56 gives throttleHold and 65 gives 1 -
		// throttleHold, 78 gives flightMode and 87 gives 1 - flightMode; anything else, such as
		// channel 9, returns 0.
		if(channel == 56.0f)
		{
			return gamePadCtrl.throttleHold;
		}
		else if (channel == 65.0f)
		{
			return (1.0f - gamePadCtrl.throttleHold);
		}
		else if (channel == 78.0f)
		{
			return gamePadCtrl.flightMode;
		}
		else if (channel == 87.0f)
		{
			return -gamePadCtrl.flightMode+1;
		}
		else
		{
			return 0.0f;
		}

	}

	/// <summary>
	/// Throttle hold takes precedence over flight mode 1, which takes precedence over the normal
	/// curves. Curve type 0 is throttle, 1 is pitch and 2 is tail pitch; any other type returns 0.
	/// </summary>
	private float getCValue(float in1, float curveType)
	{
		if(gamePadCtrl.throttleHold == 1f)
		{
			if(curveType == 0.0f) return getCurveValue2(in1,throttleCurveThrottleHold);
			if(curveType == 1.0f) return getCurveValue2(in1,pitchCurveThrottleHold);
			if(curveType == 2.0f) return getCurveValue2(in1,tailPitchCurveThrottleHold);
		}
		else if(gamePadCtrl.flightMode == 1f)
		{
			if(curveType == 0.0f) return getCurveValue2(in1,throttleCurveIdleUp);
			if(curveType == 1.0f) return getCurveValue2(in1,pitchCurveIdleUp);
			if(curveType == 2.0f) return getCurveValue2(in1,tailPitchCurveIdleUp);
		}
		else
		{
			if(curveType == 0.0f) return getCurveValue2(in1, throttleCurveNormal);
			if(curveType == 1.0f) return getCurveValue2(in1, pitchCurveNormal);
			if(curveType == 2.0f) return getCurveValue2(in1, tailPitchCurveNormal);
		}
		return 0.0f;
	}

	/// <summary>
	/// The Value1 variants take input in 0..1 and rescale it to -1..1 first, so 0.75 becomes 0.5.
	/// </summary>
	internal virtual float getCurveValue1NL(float input, float[] curve)
	{
		return getCurveValue2NL(2f * input - 1f, curve);
	}

	internal virtual float getCurveValue1(float input, float[] curve)
	{
		return this.getCurveValue2(2f * input - 1f, curve);
	}

	/// <summary>
	/// Clamps the curve result to -1..1, whereas the NL variant returns curve points outside that
	/// range unchanged.
	/// </summary>
	internal virtual float getCurveValue2(float input, float[] curve)
	{
		input = this.getCurveValue2NL(input, curve);
		if (input > 1f)
		{
			input = 1f;
		}
		if (input < -1f)
		{
			input = -1f;
		}
		return input;
	}

	/// <summary>
	/// Piecewise linear lookup over points spaced evenly across -1..1, done after clamping the
	/// input. With curve {0,0.2,0.5,0.8,1} and input 0.3, position = 1.3 / 2 * 4 = 2.6 and index is
	/// 2, giving 0.5 + 0.3 * 0.6 = 0.68. Input 1 lands exactly on the last point, which is returned
	/// directly so index + 1 never runs past the end.
	/// </summary>
	internal virtual float getCurveValue2NL(float input, float[] curve)
	{
		if (input > 1f)
		{
			input = 1f;
		}
		if (input < -1f)
		{
			input = -1f;
		}
		// A null or empty curve passes the clamped input through, and a single point gives a
		// constant.
		if (curve == null)
		{
			return input;
		}
		int count = curve.Length;
		if (count == 0)
		{
			return input;
		}
		if (count == 1)
		{
			input = curve[0];
		}
		else
		{
			float position = (input + 1f) / 2f * (count - 1);
			int index = (int)System.Math.Floor(position);
			if (index == count - 1)
			{
				input = curve[count - 1];
			}
			else
			{
				input = curve[index] + (curve[index + 1] - curve[index]) * (position - index);
			}
		}
		return input;
	}

	/// <summary>
	/// Reads entries 0, 1, 2 and onward of parameter s until the first missing one, then builds an
	/// array of exactly that many values. When entry 0 is missing, the default array fa is kept.
	/// </summary>
	private float[] readArray(ParamsRecord pr, float[] fa, string s)
	{
		for(int i=0;i<100;i++)
		{
			float f = pr.getParamNum(s,i);
			if(f==ParamsRecord.P_ERR && i==0) return fa;
			if(f==ParamsRecord.P_ERR && i>0)
			{
				float[] values = new float[i];
				for(int j=0;j<i;j++)
				{
					values[j] = pr.getParamNum(s, j);
				}
				return values;
			}
		}
		return fa;
	}


}
