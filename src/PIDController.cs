/*
 * Computes a PID output from an error and a measured position, keeping the integral sum and the
 * last position between calls; reset clears both before the controller is reused.
 */
using UnityEngine;
using System;


public class PIDController : System.Object
{

    private float dState;
    private float iState;

    public float iMax = 1.0f;
    public float iMin = -1.0f;
    public float iGain = 0.01f;
    public float pGain = 0.5f;
    public float dGain = 0.2f;

    public void reset() {
        dState = 0;
        iState = 0;
    }

    public float updatePID(float error, float position)
    {
        float pTerm, dTerm, iTerm;
        float result = 0;
        pTerm = pGain * error;

        // The integral sums raw error, clamped to iMin..iMax, and the derivative acts on the
        // change in position rather than in error. With the defaults after reset, error 1 and
        // position 0.2 give 0.5 + 0.01 - 0.04 = 0.47.
        iState += error;
        if (iState > iMax) iState = iMax;
        else if (iState < iMin) iState = iMin;

        iTerm = iGain * iState;
        dTerm = dGain * (position - dState); // opposite sign, as position rises, we want to reduce motor power
        dState = position;

        return pTerm + iTerm - dTerm;
    }

    public float updatePID1(float error, float position)
    {
        float pTerm, dTerm, iTerm;
        float result = 0;
        pTerm = pGain * error;

       iState += error;
        if (iState > iMax) iState = iMax;
        else if (iState < iMin) iState = iMin;

        iTerm = iGain * iState;

        dTerm = dGain*(position - dState); // opposite sign, as position rises, we want to reduce motor power
        dState = position;
        
        float result1 = pTerm + iTerm - dTerm;

        // Same as updatePID, except that the output is clamped to -1..1.
        if(result1>1) result1=1;
        if(result1<-1) result1=-1;

        return result1;
    }

    
}
