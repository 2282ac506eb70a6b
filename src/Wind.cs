/*
 * Turns a loaded wind script into a wind velocity at any point. calcWind reloads the script when
 * loadFlag is set, then advances it by the time step. getWindVect adds up the script's wind
 * definitions. Each definition gives a speed along its local x axis, turned by angles sampled from
 * curves, weighted by mask curves, and turned by the definition's own rotation. The sum is then
 * turned by windDir around y. showWindArray samples that field on a grid.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Collections.Concurrent;

[Serializable]
public class Wind {
    public string windPath = "wind";
    public string windScriptName = "SummerDay3";
    public float  windCoef = 1.0f;
    Vector3     windVect = new Vector3(0,0,0);
    Vector3     windVectAbs = new Vector3(0,0,0);
    Vector3     zeroVect = new Vector3(0,0,0);
    Vector3     windVect11 = new Vector3(-10,-2,0);
    internal float timeSec;

    internal float timeToGust;
    internal float gustLength;
    internal float gustMaxSpeed;
    internal float timeNoGust;
    internal float timeGustOn;
    internal float gustSpeed;
    internal float timeToGustT;
    internal float gustLengthT;
    internal float gustMaxSpeedT;
    internal float timeNoGustT;
    internal float timeGustOnT;
    internal float gustSpeedT;

    internal float timeToTurb;
    internal float turbLength;
    internal float turbMaxSpeed;
    internal float timeNoTurb;
    internal float timeTurbOn;
    internal float turbSpeed;
    internal Context ctx;

    public float loadFlag;
    Matrix4x4     windRot = Matrix4x4.identity;
    Matrix4x4     windRot1 = Matrix4x4.identity;
    Matrix4x4     windRot2 = Matrix4x4.identity;
    public  float oneDeg = Mathf.Deg2Rad;
    /// <summary>
    /// windDir is in degrees; multiplying by oneDeg gives the radians rotXYZ expects.
    /// </summary>
    public  float windDir;
    public  WindScript ws;

    public Wind(Context ctx) {
        this.ctx = ctx;
    }

    /// <summary>
    /// Must be called each step so that a pending reload happens before the script is advanced.
    /// </summary>
    public virtual void calcWind(float dt) {
        loadWind();
        if (ws != null) {
            ws.update(dt);
        }
	}

    /// <summary>
    /// A nonzero loadFlag causes one reload and is cleared first. ws is nulled before loading, so a
    /// skipped or failed load leaves no script and the wind reads zero.
    /// </summary>
    public virtual void loadWind() {
        if (loadFlag == 0.0f) {
            return;
        }
        loadFlag = 0.0f;
        ws = null;
        if (windScriptName == null) {
            return;
        }
        ws = WindCurve.loadScript(WindCurve.windPath, 
                windScriptName);
        if (ws == null) {
            return;
        }
    }

    public virtual Vector3 getWindVect(Vector3 pos) {
        // x != x holds only for NaN, so NaN coordinates give zero wind.
        if (pos.x != pos.x) { return zeroVect;}
        if (pos.y != pos.y) { return zeroVect;}
        if (pos.z != pos.z) { return zeroVect;}
        if (ws == null) {
            return zeroVect;
        }
        if (ws.winDef == null) {
            return zeroVect;
        }
        // Any exception inside yields the zero vector.
        try {
            windRot = Matrix4x4.identity;
            windRot = rotXYZ(windRot, 
                    new Vector3(0, oneDeg*windDir, 0));
            Vector3 pp = new Vector3(pos.x, pos.y, pos.z);
            // The point goes into the wind's frame by the inverse turn, so that the sum turned
            // back by windRot below blows along the same field.
            pp = windRot.inverse.MultiplyPoint(pp);
            float vxdist = 0;
            float vxgen  = 0;
            float horang = 0;
            float verang = 0;
            float verAngle = 0;
            float mx = 1.0f;
            float my = 1.0f;
            float mz = 1.0f;
            Vector3 m1 = new Vector3(0,0,0);
            Vector3 m2 = new Vector3(0,0,0);
            // whole wind
            for (int i1 = 0; i1 < ws.winDef.Length; i1++) {
                // Definitions with zero generator speed add nothing and are skipped.
                if (ws.winDef[i1].winGenSpeed == 0) {
                    continue;
                }
                windRot1 = Matrix4x4.identity;
                windRot2 = Matrix4x4.identity;
                windRot2 = rotXYZ(windRot2, ws.winDef[i1].windRotVec);
                Vector3 p = new Vector3(pp.x, pp.y, pp.z);
                p.x = p.x - ws.winDef[i1].windPos.x;
                p.y = p.y - ws.winDef[i1].windPos.y;
                p.z = p.z - ws.winDef[i1].windPos.z;
                // p is the point relative to this definition's position, in its own rotated frame;
                // only the mask curves sample it.
                p = windRot2.inverse.MultiplyPoint(p);

            // vxdist is the sum of the distortion curves at depth pp.z, scaled. It shifts the x
            // where the angle curves are sampled.
            vxdist = 0;
            if (ws.winDef[i1].winDist != null) {
                for (int i2 = 0;
                        i2 < ws.winDef[i1].winDist.Length; i2++) {
                    vxdist += ws.winDef[i1].winDist[i2].getValue(pp.z);
                }
            }
            vxdist = vxdist * ws.winDef[i1].winDistScale;
            // Each generator curve is sampled at 0 and scaled by winGenSpeed, so the base speed
            // does not depend on position.
            vxgen = 0;
            if (ws.winDef[i1].winGen != null) {
            for (int i2 = 0;
                        i2 < ws.winDef[i1].winGen.Length; i2++) {
                    vxgen += ws.winDef[i1].winGen[i2].getValue(0) *
                        ws.winDef[i1].winGenSpeed;
                }
            }
            verang = 0;
            if (ws.winDef[i1].winVer != null) {
                for (int i2 = 0;
                        i2 < ws.winDef[i1].winVer.Length; i2++) {
                    verang += ws.winDef[i1].winVer[i2].getValue(
                            pp.x+vxdist);
                }
                }
            // The curve sum is clamped to ±clip and mapped to ±winVerDeg in radians. For clip 2, a
            // sum of 3 becomes 1, so with winVerDeg 30 the angle is π/6 ≈ 0.524. A clip of zero or
            // less gives no tilt.
            if (ws.winDef[i1].winVerClip > 0) {
                if (verang > ws.winDef[i1].winVerClip) {
                    verang = ws.winDef[i1].winVerClip;
                }
                if (verang < -ws.winDef[i1].winVerClip) {
                    verang = -ws.winDef[i1].winVerClip;
                }
                verang = verang / ws.winDef[i1].winVerClip;
                verang = ws.winDef[i1].winVerDeg / 180f * (verang * 
                                            UnityEngine.Mathf.PI);
            }
            else {
                verang = 0;
            }
            verAngle = verang;

            // verang is reused for the horizontal angle, which is clamped and scaled the same way
            // with the Hor fields.
            verang = 0;
            if (ws.winDef[i1].winHor != null) {
                for (
                        int i2 = 0; i2 < ws.winDef[i1].winHor.Length; i2++) {
                    verang += ws.winDef[i1].winHor[i2].getValue(pp.x+vxdist);
                }
            }
            if (ws.winDef[i1].winHorClip > 0) {
                if (verang > ws.winDef[i1].winHorClip) {
                    verang = ws.winDef[i1].winHorClip;
                }
                if (verang < -ws.winDef[i1].winHorClip) {
                    verang = -ws.winDef[i1].winHorClip;
                }
                verang = verang / ws.winDef[i1].winHorClip;
                verang = ws.winDef[i1].winHorDeg /180f * (verang *
                                UnityEngine.Mathf.PI);
            }
            else {
                verang = 0;
            }
            horang = verang;
            // The angles are applied as rotations about y and z.
            Vector3 rot = new Vector3(0, horang, verAngle); 

                mx = 1.0f;
                my = 1.0f;
                mz = 1.0f;
            try {
            // Mask curves 0, 1 and 2 scale the wind along the local x, y and z axes. Any curve
            // that is absent leaves its factor at 1.
            if (ws.winDef[i1].winMask != null) {
                if (ws.winDef[i1].winMask.Length > 0) {
                    mx = ws.winDef[i1].winMask[0].getValue(p.x);
                }
                if (ws.winDef[i1].winMask.Length > 1) {
                    my = ws.winDef[i1].winMask[1].getValue(p.y);
                }
                if (ws.winDef[i1].winMask.Length > 2) {
                    mz = ws.winDef[i1].winMask[2].getValue(p.z);
                }
                }
            }
            catch (Exception exx) {
                Debug.Log(exx.ToString());
                Debug.Log(exx.StackTrace);
            }
            // The base speed points along +x, then the angle rotation and the definition's own
            // rotation turn it before it is added to the sum.
            m1.x = vxgen * mx * my * mz * windCoef;
            m1.y = 0;
            m1.z = 0;
            windRot1 = rotXYZ(windRot1, rot);
            m1 = windRot1.MultiplyVector(m1);
            m1 = windRot2.MultiplyVector(m1);
            m2 += m1;
            }
            // Turning back by windRot puts the summed wind into world axes.
            m2 = windRot.MultiplyVector(m2);
            return m2;
        } 
        catch (Exception) {
        }
        return zeroVect;
    }

    /// <summary>
    /// The matrix's z and y columns give forward and up, so the rotation part becomes a quaternion.
    /// </summary>
    public static Quaternion QuaternionFromMatrix(Matrix4x4 m) {
        return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
    }

    /// <summary>
    /// The incoming matrix is reset to identity, so it has no effect. The result rotates only, with
    /// zero translation and unit scale.
    /// </summary>
    public Matrix4x4 rotXYZ(Matrix4x4 m, Vector3 vrot) {
		m = Matrix4x4.identity;
		Vector3 p = new Vector3();
		Quaternion q = new Quaternion();
        float oneDeg = Mathf.Deg2Rad;
		Vector3 s = new Vector3(1, 1, 1);
		// Radians go back to degrees for Quaternion.Euler. The turns are multiplied X, then Y,
		// then Z.
		q = Quaternion.Euler(vrot.x/oneDeg, 0,
				0);
		q *= Quaternion.Euler(0,
				vrot.y/oneDeg, 0);
		q *= Quaternion.Euler(0,
				0,
				vrot.z/oneDeg);
		return Matrix4x4.TRS(p, q, s);
    }

        public virtual void showWindArray(
                float x, float y, float z, float xStep, float zStep,
                int xInd, int zInd) {
            Vector3 p = new Vector3();
            // The start is moved back by half the grid span: xStep 2 and xInd 5 give x-5, and
            // points at x-5, x-3, x-1, x+1 and x+3.
            x = x - xStep*0.5f*xInd;
            z = z - zStep*0.5f*zInd;
            for(int l1 = 0; l1 < xInd; l1++) {
                for(int l2 = 0; l2 < zInd; l2++) {
                    p.x = x+l1*xStep;
                    p.y = y;
                    p.z = z+l2*zStep;
                    showWind(p);
                }
            }
        }

        public virtual void showWind(Vector3 p1) {
            try {
            Vector3 p2 = getWindVect(p1);
            p2 = new Vector3(p1.x-p2.x,
                    p1.y-p2.y,
                    p1.z-p2.z);
            }
            catch (Exception) {
            }
        }
}
