/*
 * Applies lift and drag from a table-driven flight model to the model's shared rigidbody in
 * ModelContext, treating this mesh as one flat surface. Start measures the mesh bounding box once,
 * which gives wingSize and the centre point that later steps track. On each physics step,
 * updateForces derives the relative airflow from how far that centre point moved, subtracts wind,
 * and reads lift and drag factors from angle tables. If washCoef is positive, updatePropForces
 * then adds a lift-only force from the named propeller's wash, reusing the same angle maths.
 * Forces are scaled by the water coefficient when the surface centre is below water level.
 */
using UnityEngine;
using System;

public class WaterSurface : MonoBehaviour {
    
    protected GameObject propObject;
    protected Propeller1 prop;
    public string propObjectName = "propeller1";
    
    /// <summary>
    /// Sentinel bounds that getMeshInfo narrows to the mesh extents. After centring, lX and lZ hold
    /// the negative half-extents on X and Z.
    /// </summary>
    float lX = 9999;
    float hX = -9999;
    float lZ = 9999;
    float hZ = -9999;
    float lY = 9999;
    float hY = -9999;
    
    Vector3 centerMove = new Vector3();
    /// <summary>
    /// An x of 999 marks that no previous position exists yet, so the first step records a position
    /// without computing a speed.
    /// </summary>
    Vector3 ptOld = new Vector3(999,0,0);
    public float washCoef = 0;
    public float wingSizeCoef = 1.0f;
    
    float wingSize;
    
    Vector3 localLiftVect = new Vector3(0,1,0);
    float liftCoef = 1.0f;
    float dragCoef = 1.0f;
    float inducedDragCoef = 1.0f;
    
    float liftPosXCoef = 0.25f;
    float liftPosZCoef = 0.25f;
    
    float oneDeg = Mathf.Deg2Rad; //in radians

    Vector3 pt;
    int vnum = 100;
    
    ModelContext mctx;
    Vector3 worldSpeedVect;
    Vector3 localSpeedVect;
    Vector3 localSpeedVectNorml;
    Vector3 worldLiftVect;
    Vector3 localDragVect;
    Vector3 worldDragVect;
    Vector3 vect1;
    float liftPosXLocked;
    float liftPosZLocked;
    Vector3 localLiftPos;
    Vector3 worldLiftPos;
    
    /// <summary>
    /// Each table pairs attack angles in degrees (0..180) with coefficients, and each index array
    /// must stay sorted and match its data array in length. The Neg tables are used for negative
    /// angles and currently mirror the Pos tables.
    /// </summary>
    float [] customLiftIndex180Pos = {0,  5, 10, 16, 20, 25, 30, 45, 50, 60, 80,  90, 100, 120, 130, 135, 150, 155, 160, 164, 170, 175, 180};
    float [] customLiftData180Pos =  {0, .49f, .8f, .7f, .75f, .850f, 1.0f, 1.1f, 1.05f, 0.9f, 0.35f, 0, 0.35f, 0.9f, 1.05f, 1.1f, 1f, .85f, .75f, .700f, .80f, 0.49f, 0};
    float [] customDragIndex180Pos = {0, 10,11 ,20,25,30,50,60,70,80,90,100,110,120,130,150,155,160, 169, 170, 180};
    float [] customDragData180Pos =  {0, 0.02f, 0.11f, 0.3f, 0.4f, 0.6f, 1.3f, 1.5f, 1.7f, 1.8f, 1.81f, 1.8f, 1.7f, 1.5f, 1.3f, 0.6f, 0.4f, 0.3f, 0.11f,0.020f, 0};
    
    float [] customLiftIndex180Neg = {0,  5, 10, 16, 20, 25, 30, 45, 50, 60, 80,  90, 100, 120, 130, 135, 150, 155, 160, 164, 170, 175, 180};
    float [] customLiftData180Neg =  {0, .49f, .8f, .7f, .75f, .850f, 1.0f, 1.1f, 1.05f, 0.9f, 0.35f, 0, 0.35f, 0.9f, 1.05f, 1.1f, 1f, .85f, .75f, .700f, .80f, 0.49f, 0};
    float [] customDragIndex180Neg = {0, 10,11 ,20,25,30,50,60,70,80,90,100,110,120,130,150,155,160, 169, 170, 180};
    float [] customDragData180Neg =  {0, 0.02f, 0.11f, 0.3f, 0.4f, 0.6f, 1.3f, 1.5f, 1.7f, 1.8f, 1.81f, 1.8f, 1.7f, 1.5f, 1.3f, 0.6f, 0.4f, 0.3f, 0.11f,0.020f, 0};
    
    
    /// <summary>
    /// mctx must be found on the root object before forces can run, because FixedUpdate does
    /// nothing while it is null. getMeshInfo must finish before wingSize is scaled by wingSizeCoef.
    /// </summary>
    void Start () {
        mctx = transform.root.gameObject.GetComponent<ModelContext>();
        getMeshInfo();
        wingSize *= wingSizeCoef;
        propObject = GameObject.Find(propObjectName);
        if (propObject != null) {
           prop = propObject.GetComponent<Propeller1>(); 
        }
    }
    
 
    int id=0;
    int vind=0;
    /// <summary>
    /// Writes into a ring buffer of vnum slots and allocates it on first use. vcnt keeps counting
    /// past vnum, so it records every write, not the number of slots filled.
    /// </summary>
    private void addVect(Vector3 v) {
        if (vects == null) {
            vects = new Vector3[vnum];
        }
        vects[vind] = v;
        vind++;
        vcnt++;
        if (vind > vnum-1) {
            vind = 0;
        }
    }
    
    Vector3[] vects;
    int vcnt;
    /// <summary>
    /// Returns the j-th most recent entry: j=1 is the last one written, and j is clamped to
    /// 1..vnum. If fewer than j entries exist, it falls back to the newest. For example, with
    /// vind=3 and j=5, i is -2, so it reads vects[98].
    /// </summary>
    private Vector3 getVect(int j) {
        if (j < 1) {
            j = 1;
        }
        if ( j > vnum) {
            j = vnum;
        }
        int i=0;
        if ( j > vcnt) {
            j = 1;
        }
        i = vind - j;
        if (i >= 0) {
            return vects[i];
        } 
        return vects[vnum + i];
    }
    
    int i=0;
    void FixedUpdate() {
        if (mctx == null) {
            return;
        }
        i++;
        // The propeller is looked up by name on every step, so a propeller created or renamed
        // after Start is still picked up.
        propObject = GameObject.Find(propObjectName);
        if (propObject != null) {
            prop = propObject.GetComponent<Propeller1>();
        }
        if (prop == null && Context.debugFlag) {
            Debug.Log("name "+name+ " prop is null !!!"+i);
        }

        updateForces();
        if (washCoef > 0) {
            updatePropForces();
        }
    }
    
    Vector3 thrustVect;
    
    
    /// <summary>
    /// Treats the propeller's lift vector, negated and scaled by both wash coefficients, as airflow
    /// over this surface. Only lift is applied; drag is not. Reverse thrust skips it.
    /// </summary>
    protected void updatePropForces() {
        if (prop == null) {
            return;
        }
        if (prop.thrust < 0) {
            return;
        }
        thrustVect = -prop.propWashCoef*washCoef * prop.worldLiftVect;
        localSpeedVect = transform.InverseTransformDirection(thrustVect);
        
        localSpeedVectNorml = localSpeedVect;
        localSpeedVectNorml.Normalize();
        // Measures the angle between the flow and the local horizontal plane, in degrees.
        alfaDeg = (float)(-Math.Asin(localSpeedVectNorml.y)/oneDeg);
        
        float zz = localSpeedVect.z;
        if (Math.Abs(localSpeedVect.x) > Math.Abs(localSpeedVect.z)) {
            zz = localSpeedVect.x;
        }
        
        // The larger horizontal component decides whether the flow comes from behind. In that case
        // the angle is moved into the 90..180 range: with zz < 0, alfaDeg 30 becomes 150 and -30
        // becomes -150.
        if (Math.Sign(zz) < 0 ) {
            if (alfaDeg > 0) {
                alfaDeg = 90 + (90-alfaDeg);
            } else {
                alfaDeg = -(180+alfaDeg);
            }
        }
        attackAngle = -alfaDeg;
        alfa90 = attackAngle;
        if (attackAngle > 90 ) {
            alfa90 = -180 + attackAngle;
        } else
        if (attackAngle < -90 ) {
            alfa90 = 180 + attackAngle;
        }
        // Near ±90 degrees the flow is parallel to up, and the cross product would be zero. The
        // last lift direction is therefore kept.
        if (Math.Abs(attackAngle) < 89.9f || Math.Abs(attackAngle) > 90.1f) {
            vect1 = Vector3.Cross(localSpeedVectNorml, Vector3.up);
            localLiftVect = Vector3.Cross(localSpeedVectNorml, vect1);
            localLiftVect = -localLiftVect;
        }
        localDragVect = localSpeedVect;
        
        // liftPosC is 1 at 0 or 180 degrees and 0 at 90; e.g. alfa90=45 gives 0.5, moving the lift
        // point halfway toward the centre.
        float liftPosC = 1 - Math.Abs(alfa90)/90.0f;
        float liftPosXC = liftPosC;
        float liftPosZC = liftPosC;
        if (liftPosXLocked == 1) { //for planeV1
          liftPosXC = 1.0f;
        }
        if (liftPosZLocked == 1) {
          liftPosZC = 1.0f;
        }
        float lpx = liftPosXCoef;
        float lpz = liftPosZCoef;
        localLiftPos   = new Vector3(localSpeedVectNorml.x, 0, localSpeedVectNorml.z);
        localLiftPos.Normalize();
        localLiftPos.x = -localLiftPos.x * lX * liftPosXC * lpx + centerMove.x;
        localLiftPos.y = 0;
        localLiftPos.z = -localLiftPos.z * lZ * liftPosZC * lpz + centerMove.z;
        float angMul = getLiftCoefV4(attackAngle);
        mySpeedMs = localSpeedVect.magnitude;
         float waterOrAirCoef = 1;
        if ( pt.y < mctx.getWaterLevel() ) {
            waterOrAirCoef = mctx.getWaterCoef();
        }          
        float liftCoef1 = liftCoef * .30f * mctx.liftCoef * waterOrAirCoef;
              
        lift = wingSize * mySpeedMs*mySpeedMs*liftCoef1* angMul;
        
        localLiftVect.Normalize();
        localDragVect.Normalize();
        localLiftVect = localLiftVect * lift;
        localLiftPos = localLiftPos *0;
        worldLiftPos = transform.TransformPoint(localLiftPos);
        worldLiftVect = transform.TransformDirection(localLiftVect);
        mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);
    }
    
    float mySpeedMs,lift,drag;
    float alfaDeg,alfa90,s1;
    float attackAngle;
    
    
    protected void updateForces() {
        // The force point is the centre of the mesh bounding box, converted to world space.
        pt = centerMove;
        pt = transform.TransformPoint(pt);
        if (mctx.getWind() != null) {
            windVect = mctx.getWind().getWindVect(pt);
        }
        float tm = Time.deltaTime;
        // A floor of 0.01 s keeps a tiny time step from inflating the speed estimate.
        if (tm < 0.01f) {
            tm = 0.01f;
        }
        if (ptOld.x != 999) {
            // Negated, so the result is the airflow the surface meets rather than its own
            // velocity. Wind is subtracted to give the speed relative to the air. For example,
            // moving +2 m along z in 0.02 s gives a flow of (0,0,-100).
            worldSpeedVect = - (pt-ptOld) / tm; 
            worldSpeedVect = worldSpeedVect - windVect;
        } else {
            ptOld = pt;
        }
        ptOld = pt;

        localSpeedVect = transform.InverseTransformDirection(worldSpeedVect);
        
        localSpeedVectNorml = localSpeedVect;
        localSpeedVectNorml.Normalize();

        alfaDeg = (float)(-Math.Asin(localSpeedVectNorml.y)/oneDeg);
        
        float zz = localSpeedVect.z;
        if (Math.Abs(localSpeedVect.x) > Math.Abs(localSpeedVect.z)) {
            zz = localSpeedVect.x;
        }
        
        if (Math.Sign(zz) < 0 ) {
            if (alfaDeg > 0) {
                alfaDeg = 90 + (90-alfaDeg);
            } else {
                alfaDeg = -(180+alfaDeg);
            }
        }
        attackAngle = -alfaDeg;
        // alfa90 folds the angle into -90..90, so 150 becomes -30. This feeds the lift point,
        // where flow from behind acts like flow from the front.
        alfa90 = attackAngle;
        if (attackAngle > 90 ) {
            alfa90 = -180 + attackAngle;
        } else
        if (attackAngle < -90 ) {
            alfa90 = 180 + attackAngle;
        }
        
        if (Math.Abs(attackAngle) < 89.9f || Math.Abs(attackAngle) > 90.1f) {
            vect1 = Vector3.Cross(localSpeedVectNorml, Vector3.up);
            localLiftVect = Vector3.Cross(localSpeedVectNorml, vect1);
            localLiftVect = -localLiftVect;
        }
        
        localDragVect = localSpeedVect;
        
        float liftPosC = 1 - Math.Abs(alfa90)/90.0f;
        float liftPosXC = liftPosC;

        float liftPosZC = liftPosC;
        if (liftPosXLocked == 1) { //for planeV1
          liftPosXC = 1.0f;
        }
        if (liftPosZLocked == 1) {
          liftPosZC = 1.0f;
        }
        float lpx = liftPosXCoef;
        float lpz = liftPosZCoef;
        // Shifts the lift point against the horizontal flow direction by a fraction (liftPosXCoef,
        // liftPosZCoef) of the half-extent. liftPosXLocked and liftPosZLocked equal to 1 hold that
        // shift at full size whatever the angle.
        localLiftPos   = new Vector3(localSpeedVectNorml.x, 0, localSpeedVectNorml.z);
        localLiftPos.Normalize();
        localLiftPos.x = -localLiftPos.x * lX * liftPosXC * lpx  + centerMove.x;
        localLiftPos.y = 0;
        localLiftPos.z = -localLiftPos.z * lZ * liftPosZC * lpz  + centerMove.z;

        float angMul = getLiftCoefV4(attackAngle);
        float angMulDrag = getDragCoefV4(attackAngle);
        mySpeedMs = localSpeedVect.magnitude;
        
        float waterOrAirCoef = 1;
        if ( pt.y < mctx.getWaterLevel() ) {
            waterOrAirCoef = mctx.getWaterCoef();
        }            
        float liftCoef1 = liftCoef * .30f * mctx.liftCoef * waterOrAirCoef ;
        float dragCoef1 = dragCoef * .30f * mctx.dragCoef * waterOrAirCoef ;
        float inducedDragCoef1 = inducedDragCoef * .30f * mctx.inducedDragCoef * waterOrAirCoef;
        
        // Force grows with the square of speed. For example, wingSize 8, speed 10, liftCoef1 0.3
        // and angMul 0.77 give lift = 8*100*0.3*0.77 ≈ 185.
        lift = wingSize * mySpeedMs*mySpeedMs*liftCoef1* angMul;
        // Drag adds a constant term, inducedDragCoef1 * 0.04, on top of the table drag, so it is
        // not zero even at an angle of 0.
        drag = wingSize * mySpeedMs*mySpeedMs*(dragCoef1 * angMulDrag + inducedDragCoef1 * .04f);

        localLiftVect.Normalize();
        localDragVect.Normalize();
        localLiftVect = localLiftVect * lift;
        localDragVect = localDragVect * drag;
        // Scaling to zero places both forces at this surface's local origin, so the offset
        // computed above does not reach AddForceAtPosition.
        localLiftPos = localLiftPos *0;
        worldLiftPos = transform.TransformPoint(localLiftPos);
        worldLiftVect = transform.TransformDirection(localLiftVect);
        worldDragVect = transform.TransformDirection(localDragVect);
        mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);
        mctx.body.AddForceAtPosition(worldDragVect, worldLiftPos);
    }
    
    /// <summary>
    /// Needs a MeshFilter with a mesh, and works in local mesh coordinates. For example, x -1..3
    /// and z 0..2 give centerMove (1,0,1), lX -2, hX 2, and wingSize 4*2 = 8. The Y extent is
    /// discarded, so centerMove.y is always 0.
    /// </summary>
    private void getMeshInfo() {
        MeshFilter fl = GetComponent<MeshFilter>();
        Mesh m = fl.sharedMesh;
        Vector3[] vs = m.vertices;
        int c = m.vertexCount;
        for (int i=0; i<c; i++) {
            if (vs[i].x < lX) lX = vs[i].x;
            if (vs[i].x > hX) hX = vs[i].x;
            if (vs[i].y < lY) lY = vs[i].y;
            if (vs[i].y > hY) hY = vs[i].y;
            if (vs[i].z < lZ) lZ = vs[i].z;
            if (vs[i].z > hZ) hZ = vs[i].z;
        }
        lY = hY;
        lY = 0;
        hY = 0;
        centerMove.x = (lX + hX)/2.0f;
        centerMove.y = (lY + hY)/2.0f;
        centerMove.z = (lZ + hZ)/2.0f;
        lX = lX - centerMove.x;
        hX = hX - centerMove.x;
        
        lY -= centerMove.y;
        hY -= centerMove.y;
        
        lZ -= centerMove.z;
        hZ -= centerMove.z;
        wingSize = (hX - lX)*(hZ -lZ);
    }
    
    float [] lInd, lData;
    /// <summary>
    /// Interpolates linearly in the table, and negative angles return a negated value. For 12
    /// degrees, the entries at 10 (0.8) and 16 (0.7) give 0.8 + 2*(-0.1/6) ≈ 0.767, and -12 gives ≈
    /// -0.767. An angle of exactly 180 matches no entry and returns 0, the table's end value.
    /// </summary>
    private float getLiftCoefV4(float angle) {
        lInd = customLiftIndex180Pos;
        lData = customLiftData180Pos;
        float r=1.0f;
        if (angle < 0) {
            r = -1.0f;
            angle = -angle;
            lInd = customLiftIndex180Neg;
            lData = customLiftData180Neg;
        }
        if (angle < 0) {
            angle = 0;
        }
        if (angle > 180) {
            angle = 180;
        }  
        float data = 0;
        for (int i=0; i<lInd.Length; i++) {
            // The scan starts at i=0, and angle 0 does not pass this test there, so i-1 is never
            // out of range once angle has been clamped to 0 or more.
            if ( angle < lInd[i]) {
                float dataDistance = lData[i] - lData[i-1];
                float distance = lInd[i] - lInd[i-1];
                float ss = dataDistance / distance;
                data = lData[i-1] + (angle - lInd[i-1])*ss;
                
            
                return data*r; //we found data
            }
        }
        return data*r;
    }
    
    /// <summary>
    /// Same interpolation as the lift lookup, but without a sign flip, so drag keeps the same sign
    /// for negative angles. For 15 degrees, the entries at 11 (0.11) and 20 (0.3) give 0.11 +
    /// 4*(0.19/9) ≈ 0.194. Clamping happens only on the negative branch.
    /// </summary>
    private float getDragCoefV4(float angle) {
        lInd = customDragIndex180Pos;
        lData = customDragData180Pos;
        if (angle < 0) {
            angle = -angle;
            lInd = customDragIndex180Neg;
            lData = customDragData180Neg;
            if (angle < 0) {
                angle = 0;
            }
            if (angle > 180) {
                angle = 180;
            }
        }
        
        float data = 0;
        for (int i=0; i<lInd.Length; i++) {
            if ( angle < lInd[i]) {
                float dataDistance = lData[i] - lData[i-1];
                float distance = lInd[i] - lInd[i-1];
                float ss = dataDistance / distance;
                data = lData[i-1] + (angle - lInd[i-1])*ss;
                
            
                return data; //we found data
            }
        }
        return data;
    }
    Vector3 windVect = new Vector3();
}
