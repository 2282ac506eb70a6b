/*
 * Simulates a throttle-driven motor that turns up to four driveshafts. On each fixed step,
 * FixedUpdate reads the throttle from the controlling part, looks up the available power on a
 * curve indexed by the internal speed, turns that power into torque, and integrates angular
 * velocity against the loads and inertias the shafts last reported. Shafts call getDriveshaftRPM
 * to store their load and inertia, scaled to the reference shaft sid1 by gear ratio, and to read
 * back their speed. getTorque hands the stored load back in the shaft's own terms. Start must run
 * before stepping because it fills the ratio and one-way tables and reads the parameters.
 */
using System;
using UnityEngine;
public class SimMotor : SimPart, GearBoxInterface
{
    /// <summary>
    /// Sizes every per-shaft array. Shaft ids passed in are 1-based and map to index id-1, so valid
    /// ids are 1..shaftN.
    /// </summary>
    private static int shaftN = 4;

    private string breakPartName = string.Empty;
    private ControlDataInterface controllingPartThrot;
    /// <summary>
    /// Throttle floor offset in the -1..1 throttle space. With 0.08 the lowest throttle becomes
    /// -0.92, which is a power fraction of (−0.92+1)·0.5 = 0.04.
    /// </summary>
    private float cutoffTrim = 0.08f;
    private float timeWorking;
    private float throtControl;
    private float currentRPM;
    private float currentMaxPowerWatts;
    private float currentPowerWatts;
    private float currentTorque;
    /// <summary>
    /// Per-shaft gear ratios. Loads and inertias are referred to shaft sid1 by dividing by
    /// gearRatio[sid1].
    /// </summary>
    private float[] gearRatio = new float[SimMotor.shaftN];
    private float maxPowerWatts;
    private float motorMI;
    /// <summary>
    /// A value of 1 makes that shaft freewheel: it ignores negative load and may spin faster than
    /// the motor drives it.
    /// </summary>
    private float[] oneWayBB = new float[SimMotor.shaftN];
    private float totalAppliedTorque;
    private float totalRotMI;
    private float currentVelocity;
    private float currentEnergy;
    private float engineBrakingCoef = 1f;
    private float inputThrotChanel = 1f;
    private string inputThrotName = "none";
    private string inputThrotType = "none";
    private float maxRPM = 7000f;
    private float motorRotatingMass = 0.1f;
    private float motorRotatingMassDiam = 1f;
    /// <summary>
    /// Power samples spread evenly over 0..maxRPM1 of internal speed. With six points and maxRPM1
    /// 2000, the samples fall every 400 rpm.
    /// </summary>
    private float[] powerCurveWatts = new float[] { 0f, 90f, 120f, 150f, 150f, 140f };
    private float startDelay = 1f;
    private float[] appliedT = new float[SimMotor.shaftN];
    private float[] rotMI = new float[SimMotor.shaftN];
    private float[] shaftRPM = new float[SimMotor.shaftN];
    /// <summary>
    /// Internal speed derived from currentVelocity. FixedUpdate keeps it at least 1 so the torque
    /// formula never divides by zero.
    /// </summary>
    private float currentRPM1;
    private float maxRPM1 = 2000f;
    private float[] oneWayVelocity = new float[SimMotor.shaftN];
    private float[] oneWayRPM = new float[SimMotor.shaftN];
    private float curThrot = 0f;
    /// <summary>
    /// Index of the reference shaft against which all gear ratios are taken.
    /// </summary>
    private int sid1 = 0;

    public SimMotor(string t, string n) : base(t, n)
    {
    }

    public override void Start()
    {
        base.Start();
        timeWorking = 0f;
        currentRPM = 0f;
        currentVelocity = 0f;
        currentPowerWatts = 0f;

        throtControl = -1f;

        // Defaults: every ratio is 1 except index 1, which is 5, and only index 0 freewheels. The
        // parameter reads below can override these.
        for (int i = 0; i < gearRatio.Length; i++)
        {
            gearRatio[i] = 1f;
            if (i == 1)
            {
                gearRatio[i] = 5f;
            }
        }

        for (int i = 0; i < oneWayBB.Length; i++)
        {
            oneWayBB[i] = 0;
            if (i == 0)
            {
                oneWayBB[i] = 1f;
            }
        }

        for (int i = 0; i < oneWayVelocity.Length; i++)
        {
            oneWayVelocity[i] = 0;
        }

        for (int i = 0; i < oneWayRPM.Length; i++)
        {
            oneWayRPM[i] = 0;
        }

        for (int i = 0; i < shaftRPM.Length; i++)
        {
            shaftRPM[i] = 0;
        }

        breakPartName = pr.getParamVal(breakPartName, "breakPartName");
        cutoffTrim = pr.getParamNum(cutoffTrim, "cutoffTrim");
        debug = pr.getParamNum(debug, "debug");
        gearRatio[0] = pr.getParamNum(gearRatio[0], "driveshaft1GearRatio");
        gearRatio[1] = pr.getParamNum(gearRatio[1], "driveshaft2GearRatio");
        gearRatio[2] = pr.getParamNum(gearRatio[2], "driveshaft3GearRatio");
        gearRatio[3] = pr.getParamNum(gearRatio[3], "driveshaft4GearRatio");
        oneWayBB[0] = pr.getParamNum(oneWayBB[0], "driveshaft1OneWayBB");
        oneWayBB[1] = pr.getParamNum(oneWayBB[1], "driveshaft2OneWayBB");
        oneWayBB[2] = pr.getParamNum(oneWayBB[2], "driveshaft3OneWayBB");
        oneWayBB[3] = pr.getParamNum(oneWayBB[3], "driveshaft4OneWayBB");
        engineBrakingCoef = pr.getParamNum(engineBrakingCoef, "engineBrakingCoef");
        inputThrotChanel = pr.getParamNum(inputThrotChanel, "inputThrotChanel");
        inputThrotName = pr.getParamVal(inputThrotName, "inputThrotName");
        inputThrotType = pr.getParamVal(inputThrotType, "inputThrotType");
        maxRPM = pr.getParamNum(maxRPM, "maxRPM");
        motorRotatingMass = pr.getParamNum(motorRotatingMass, "motorRotatingMass");
        motorRotatingMassDiam = pr.getParamNum(motorRotatingMassDiam, "motorRotatingMassDiam");
        // readArray returns null when no indexed entries exist, so the built-in curve is kept.
        powerCurveWatts = readArray(pr, "powerCurveWatts") ?? powerCurveWatts;

        // Points the base-class controller lookup at the throttle source, replacing the
        // inputName/inputType that base.Start read.
        inputName = inputThrotName;
        inputType = inputThrotType;
    }

    public string getBreakPartName()
    {
        return breakPartName;
    }

    public float getThrotPos()
    {
        return curThrot;
    }

    public override void FixedUpdate(float fdt)
    {
        // timeWorking multiplies the reported currentRPM at the end of the step. It climbs from 0
        // by fdt each step until it passes startDelay, then is pinned at 1, so the reported speed
        // ramps in over the first startDelay seconds.
        timeWorking += fdt;
        if (timeWorking > startDelay)
        {
            timeWorking = 1;
        }

        if (controllingPart != null)
        {
            throtControl = controllingPart.getControlData(inputThrotChanel);
        }
        if (throtControl < -1f)
        {
            throtControl = -1f;
        }

        if (throtControl > 1f)
        {
            throtControl = 1f;
        }
        // Taken before the cutoff floor so the reported 0..1 position reads 0 at closed throttle.
        curThrot = (throtControl + 1f) / 2f;

        if (throtControl < (-1f + cutoffTrim))
        {
            throtControl = -1f + cutoffTrim;
        }

        if (throtControl < -1f)
        {
            throtControl = -1f;
        }

        if (throtControl > 1f)
        {
            throtControl = 1f;
        }

        if (currentRPM1 < 1f)
        {
            currentRPM1 = 1f;
        }
        // Maps internal speed to 0..1 of maxRPM1. For example, 1000 of 2000 gives 0.5, so f = 2.5
        // and the result is 120 + (150−120)·0.5 = 135 W.
        currentMaxPowerWatts = getCurveValue1NL(currentRPM1 / maxRPM1, powerCurveWatts);
        currentPowerWatts = currentMaxPowerWatts * (throtControl + 1f) * 0.5f;

        // Ratio of speed fraction to throttle fraction, mapped so power fades to zero between 95%
        // and 105% of the speed the throttle allows. At throttle 0.5 and 1000 of 2000 rpm, the
        // ratio is 1.0, getPropValue gives 0.5, and power is halved.
        float tt = Math.Abs(currentRPM1) / maxRPM1 / ((throtControl + 1f) * 0.5f);
        tt = 1f - getPropValue(tt, 0.95f, 1.05f);
        currentPowerWatts = currentPowerWatts * tt;

        if (debug == 2)
        {
            UnityEngine.Debug.Log("currentMaxPowerWatts=" + currentMaxPowerWatts + " currentPowerWatts=" + currentPowerWatts + " t=" + tt + " throt=" + (throtControl + 1f) * 0.5f + " rpm=" + currentRPM1);
        }

        // Sums the loads and inertias last stored by getDriveshaftRPM, which are already referred
        // to the reference shaft.
        totalAppliedTorque = 0;
        totalRotMI = 0;
        for (int i = 0; i < appliedT.Length; i++)
        {
            totalAppliedTorque += appliedT[i];
            totalRotMI += rotMI[i];
        }

        // motorMI is added only when some shaft contributed inertia. Otherwise the total stays 0
        // and acc is forced to 0 below.
        if (totalRotMI > 0)
        {
            totalRotMI += motorMI;
        }

        // Watts/746 gives horsepower, and hp·5252/rpm gives torque.
        currentTorque = currentPowerWatts / 746f * 5252f / Mathf.Abs(currentRPM1);

        if (debug == 2)
        {
            UnityEngine.Debug.Log("1currentTorque=" + currentTorque + " currentRPM1=" + currentRPM1 + " totalRotMI=" + totalRotMI);
        }
        // When the governed power has dropped to zero while turning, a braking torque proportional
        // to the curve's power at this speed is applied instead.
        if (currentTorque == 0 && currentRPM1 >= 1)
        {
            currentTorque = -engineBrakingCoef * (currentMaxPowerWatts / 746f) * 5252f / currentRPM1;
        }
        // Torque is rescaled by maxRPM1/maxRPM and by the reference ratio before the load is
        // subtracted. A zero inertia yields NaN or infinity here, which the next checks reset to
        // 0.
        float acc = ((currentTorque * (maxRPM1 / maxRPM)) / gearRatio[sid1] - totalAppliedTorque) / totalRotMI;

        if (debug == 2)
        {
            UnityEngine.Debug.Log("acc=" + acc);
        }

        if (totalRotMI == 0)
        {
            acc = 0f;
        }

        if (acc != acc)
        {
            acc = 0f;
        }

        if (acc == float.PositiveInfinity || acc == float.NegativeInfinity)
        {
            acc = 0f;
        }

        // Caps angular acceleration at ±1000 per second squared.
        float maxAcc = 1000f;
        if (acc > maxAcc)
        {
            acc = maxAcc;
        }

        if (acc < -maxAcc)
        {
            acc = -maxAcc;
        }

        currentVelocity += acc * fdt;

        // The motor never turns backwards.
        if (currentVelocity < 0f)
        {
            currentVelocity = 0f;
        }

        currentEnergy = 0.5f * totalRotMI * currentVelocity * currentVelocity;

        // Converts rad/s to rpm (60/2π = 30/π), then rescales to the external range. For example,
        // 1000 internal rpm becomes 3500 with 7000/2000.
        currentRPM1 = 30f * currentVelocity / Mathf.PI;
        currentRPM = currentRPM1 * maxRPM / maxRPM1;

        if (debug == 2)
        {
            UnityEngine.Debug.Log("SimMotor: updCtrls: thr=" + throtControl + " pwr=" + currentPowerWatts + " MI=" + totalRotMI + " tq=" + currentTorque + " p tq=" + totalAppliedTorque + " rpm=" + currentRPM + " pwr=" + (totalAppliedTorque * currentRPM * 745 / 5252) + " f pwr=" + ((currentTorque - totalAppliedTorque) * currentRPM * 745 / 5252) + " eng J=" + currentEnergy + " r=" + (currentRPM / maxRPM));
        }

        currentRPM = checkInf(currentRPM);

        currentRPM = currentRPM * timeWorking;
    }

    /// <summary>
    /// Counts values under s until the first P_ERR, then reads them again into an array of that
    /// length. It returns null if index 0 is missing or no end is found within 100 entries.
    /// </summary>
    private float[] readArray(ParamsRecord pr, string s)
    {
        for (int i = 0; i < 100; i++)
        {
            float f = pr.getParamNum(s, i);
            if (f == ParamsRecord.P_ERR && i == 0) return null;
            if (f == ParamsRecord.P_ERR && i > 0)
            {
                float[] a = new float[i];
                for (int j = 0; j < i; j++)
                {
                    a[j] = pr.getParamNum(s, j);
                }
                return a;
            }
        }
        return null;
    }

    public float getNumberOfDriveshafts()
    {
        return 1f;
    }

    /// <summary>
    /// Returns the load the shaft last stored, converted from reference terms back to that shaft's
    /// ratio.
    /// </summary>
    public float getTorque(float shaftIdNumber)
    {
        int sid = (int)(shaftIdNumber - 1);
        if (sid < 0)
        {
            return 0;
        }

        if (sid >= shaftN)
        {
            return 0;
        }

        // A freewheeling shaft gets no torque below a 10% throttle fraction. The idle floor of
        // 0.04 from cutoffTrim falls under this.
        if (oneWayBB[sid] == 1)
        {
            if ((throtControl + 1f) * 0.5f < 0.1f)
            {
                return 0;
            }
        }

        return appliedT[sid] * gearRatio[sid1] / gearRatio[sid];
    }

    /// <summary>
    /// Stores this shaft's load and inertia in reference terms and returns its speed. With ratio 5
    /// and a reference ratio of 1, a load of 2 counts as 10.
    /// </summary>
    public float getDriveshaftRPM(float shaftIdNumber, float rMI, float appliedTorque, float fdt)
    {
        int sid = (int)(shaftIdNumber - 1);
        if (sid < 0)
        {
            return 0;
        }

        if (sid >= shaftN)
        {
            return 0;
        }
        appliedT[sid] = appliedTorque * gearRatio[sid] / gearRatio[sid1];
        // A freewheeling shaft is not loaded by torque that would drive the motor.
        if (oneWayBB[sid] == 1)
        {
            if (appliedTorque < 0)
            {
                appliedT[sid] = 0;
            }
        }

        rotMI[sid] = rMI * gearRatio[sid] / gearRatio[sid1];

        shaftRPM[sid] = currentRPM * gearRatio[sid];

        // Freewheel tracking: oneWayRPM follows the motor while the motor is faster, and otherwise
        // coasts, slowed by the shaft's own torque over its inertia. The shaft reports whichever
        // speed is higher.
        if (oneWayBB[sid] == 1)
        {
            if (appliedTorque >= 0)
            {
                if (oneWayRPM[sid] < shaftRPM[sid])
                {
                    oneWayRPM[sid] = shaftRPM[sid];
                    oneWayVelocity[sid] = oneWayRPM[sid] * Mathf.PI / 30f;
                }
                else
                {
                    float acc = -appliedTorque / rMI;
                    oneWayVelocity[sid] += acc * fdt;
                    oneWayRPM[sid] = 30f * oneWayVelocity[sid] / Mathf.PI;
                }
            }
            else
            {
                float acc = -appliedTorque / rMI;
                oneWayVelocity[sid] += acc * fdt;
                oneWayRPM[sid] = 30f * oneWayVelocity[sid] / Mathf.PI;
            }
            if (oneWayRPM[sid] > shaftRPM[sid])
            {
                shaftRPM[sid] = oneWayRPM[sid];
            }
        }

        if (debug == 1)
        {
            UnityEngine.Debug.Log("" + name + " shaft=" + shaftIdNumber + " rpm=" + shaftRPM[sid] + " ow rpm=" + oneWayRPM[sid] + " tq=" + appliedTorque + " pwr=" + (appliedTorque * shaftRPM[sid] * 746 / 5252) + " g/r=" + gearRatio[sid]);
        }

        return shaftRPM[sid];
    }

    /// <summary>
    /// Reads a shaft's speed without storing any load or inertia.
    /// </summary>
    public float getDriveshaftRPM(float shaftIdNumber)
    {
        int sid = (int)(shaftIdNumber - 1);
        if (sid < 0)
        {
            return 0;
        }

        if (sid >= shaftN)
        {
            return 0;
        }

        shaftRPM[sid] = currentRPM * gearRatio[sid];
        return shaftRPM[sid];
    }

    /// <summary>
    /// Clamps f to [min,max] and maps it linearly to 0..1. For example, 1.0 in 0.95..1.05 gives
    /// 0.5.
    /// </summary>
    private float getPropValue(float f, float min, float max)
    {
        if (min > max)
        {
            min = max;
        }

        if (f > max)
        {
            f = max;
        }

        if (f < min)
        {
            f = min;
        }

        return (f - min) / (max - min);
    }

    /// <summary>
    /// Diameter is taken in inches and halved to a radius in metres. Mass is taken in pounds and
    /// converted to kilograms, giving k·m·r².
    /// </summary>
    private static float computeMI(float k, float mass, float diam)
    {
        float r = (diam * 0.0254f) / 2f;
        float mom = k * mass * 0.45359f * r * r;
        return mom;
    }

    /// <summary>
    /// Replaces NaN with 0 and ±infinity with ±1000, leaving finite values unchanged.
    /// </summary>
    public static float checkInf(float u)
    {
        float ret = u;
        if (ret != ret)
        {
            ret = 0f;
        }

        if (ret == float.PositiveInfinity)
        {
            ret = 1000f;
        }

        if (ret == float.NegativeInfinity)
        {
            ret = -1000f;
        }

        return ret;
    }

    /// <summary>
    /// Returns the largest element, or -10000000 for an empty array.
    /// </summary>
    private float getMax(float[] f)
    {
        float ret = -10000000f;
        for (int i = 0; i < f.Length; i++)
        {
            if (ret < f[i])
            {
                ret = f[i];
            }
        }
        return ret;
    }

    /// <summary>
    /// Maps a 0..1 input onto the -1..1 domain of getCurveValue2NL.
    /// </summary>
    private float getCurveValue1NL(float in1, float[] curve)
    {
        return getCurveValue2NL(2f * in1 - 1f, curve);
    }

    private float getCurveValue1(float in1, float[] curve)
    {
        return getCurveValue2(2f * in1 - 1f, curve);
    }

    /// <summary>
    /// Same lookup as getCurveValue2NL, with the result also clamped to -1..1.
    /// </summary>
    private float getCurveValue2(float in1, float[] curve)
    {
        in1 = getCurveValue2NL(in1, curve);

        if (in1 > 1f)
        {
            in1 = 1f;
        }

        if (in1 < -1f)
        {
            in1 = -1f;
        }

        return in1;
    }

    /// <summary>
    /// Piecewise-linear lookup over evenly spaced points after clamping the input to -1..1. A null
    /// or empty curve returns the clamped input, and a single point returns that point. An input of
    /// 1 gives f = s−1, which is handled separately so curve[s] is never read.
    /// </summary>
    private float getCurveValue2NL(float in1, float[] curve)
    {
        if (in1 > 1f)
        {
            in1 = 1f;
        }

        if (in1 < -1f)
        {
            in1 = -1f;
        }

        if (curve == null)
        {
            return (in1);
        }
        int s = curve.Length;
        if (s == 0)
        {
            return (in1);
        }

        if (s == 1)
        {
            in1 = curve[0];
        }
        else
        {
            float f = (in1 + 1f) / 2f * (s - 1);
            int ifl = (int)(Math.Floor(f));
            if (ifl == s - 1)
            {
                in1 = curve[s - 1];
            }
            else
            {
                in1 = curve[ifl] + (curve[ifl + 1] - curve[ifl]) * (f - ifl);
            }
        }
        return (in1);
    }
}
