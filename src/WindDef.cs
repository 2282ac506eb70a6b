/*
 * Holds one wind definition: a rotation in radians, a position, and the curve sets for the
 * generator, mask, distance, vertical and horizontal channels, each with its scalar settings.
 * WindCurve.loadWindDef fills it, and a WindScript drives it through update.
 */
using UnityEngine;


public class WindDef {
    public float winGenSpeed;
    public WindCurve[] winGen;
    public WindCurve[] winMask;
    public float winDistScale;
    public WindCurve[] winDist;
    public float winVerDeg;
    public float winVerClip;
    public WindCurve[] winVer;
    public float winHorDeg;
    public float winHorClip;
    public WindCurve[] winHor;
    public string name = string.Empty;
    public Vector3 windRotVec = (new Vector3());
    public Vector3 windPos = (new Vector3());

    /// <summary>
    /// Advances every top-level curve of winGen, winDist, winVer and winHor by dt; winMask curves
    /// and the children of compound curves are not advanced here.
    /// </summary>
    public virtual void update(float dt) {
        if (winGen != null)
            for (int a = 0; a < winGen.Length; a++)
                winGen[a].update(dt);
        if (winDist != null)
            for (int a = 0; a < winDist.Length; a++)
                winDist[a].update(dt);


        if (winVer != null)
            for (int a = 0; a < winVer.Length; a++)
                winVer[a].update(dt);
        if (winHor != null)
            for (int a = 0; a < winHor.Length; a++)
                winHor[a].update(dt);
    }

    public virtual void print() {
        if (Context.debugFlag) Debug.Log("winDef name " + name);
        // Converts radians back to degrees and negates z, undoing the conversion made in
        // loadWindDef; every line is logged only when Context.debugFlag is set.
        if (Context.debugFlag) Debug.Log("rotation:" + (windRotVec.x * 180f / UnityEngine.Mathf.PI) + " " + (windRotVec.y * 180.0f / UnityEngine.Mathf.PI) + " " + (-windRotVec.z * 180.0f / UnityEngine.Mathf.PI));
        if (Context.debugFlag) Debug.Log("position:" + (windPos.x) + " " + (windPos.y) + " " + (windPos.z));
        if (Context.debugFlag) Debug.Log("winGen windSpeed:" + winGenSpeed);
        this.printCurves("windGen curves list:", this.winGen);
        if (Context.debugFlag) Debug.Log("winDist scale:" + winDistScale);
        this.printCurves("windDist curves list:", this.winDist);

        if (Context.debugFlag) Debug.Log("winVer: degree=" + winVerDeg + " scale=" + winVerClip);
        this.printCurves("windVer curves list:", this.winVer);

        if (Context.debugFlag) Debug.Log("winHor: degree=" + winHorDeg + " scale=" + winHorClip);
        this.printCurves("windHor curves list:", this.winHor);


        this.printCurves("windMask curves list:", this.winMask);
    }

    /// <summary>
    /// A null curve set is reported by name rather than silently skipped.
    /// </summary>
    private void printCurves(string name, WindCurve[] c) {
        if (c == null) {
            if (Context.debugFlag) Debug.Log(name + " is NULL");
            return;
        }
        if (Context.debugFlag) Debug.Log(name);
        for (int a = 0; a < c.Length; a++)
            c[a].print("   ");
    }
}
