/*
 * Moves and spins a visible wheel mesh to follow a WheelCollider. The collider is stored in the
 * root object's ModelContext.wheels under this object's name plus "Col". Start reads per-wheel
 * coefficients from the current item. Each Update raycasts below the collider, lowers the parent
 * from its first recorded local position, and turns the mesh by the collider's rpm and steer
 * angle.
 */
using UnityEngine;

public class WheelsRender : MonoBehaviour {
    WheelCollider col;
    string colname = string.Empty;
    Context ctx;
    ModelContext mctx;
    public float    rotCoef = 1.0f;
    public float    movCoef = 1.0f;
    public float    adjCoef = 0.0f;
    public float    radius = 0.03f;
    int i;
    WheelHit hit = new WheelHit();
    bool floorcontact;
    Vector3 lp;
    float suspensionDistance;
    float wrot;
    RaycastHit hit1;
    /// <summary>
    /// A y of 999 marks that the parent's resting position has not been captured yet.
    /// </summary>
    Vector3 startPos = new Vector3(999f,999f,999f);
    void Start() {
        ctx = Context.getContext();
        mctx = (ModelContext)transform.root.gameObject.GetComponent("ModelContext");
        colname = gameObject.name + "Col";

        rotCoef = 1.0f;
        float fdata = 0;
        // Keys use this object's name; a value not above GameItem.P_ERR keeps the default.
        fdata = ctx.curItem.getParamNum(name+".rotCoef", 0);
        if (fdata > GameItem.P_ERR) {
            rotCoef = fdata;
        }
        fdata = ctx.curItem.getParamNum(name+".movCoef", 0);
        if (fdata > GameItem.P_ERR) {
            movCoef = fdata;
        }
        fdata = ctx.curItem.getParamNum(name+".adjCoef", 0);
        if (fdata > GameItem.P_ERR) {
            adjCoef = fdata;
        }
    }
    void Update() {
        i++;
        if (ctx == null) {
            return;
        }
        if (ctx.ctl == null) {
            return;
        }
        if (mctx == null) {
            return;
        }
        // The collider is looked up again every frame.
        col = (WheelCollider)mctx.wheels[colname];
        if (col == null) {
            return;
        }
        // Captured on the first frame where all lookups succeed; later frames offset from it.
        if (startPos.y == 999f) {
            startPos = transform.parent.localPosition;
        }

        // calculate vertical position of wheel
        float suspensionDistance = 0; 
        float maxhitdist = 0;

        if (Physics.Raycast(col.transform.position ,
                    -col.transform.up, out hit1, 
                    col.suspensionDistance+col.radius)) {
            floorcontact = true;
            // The gap below the wheel's rim: a hit 0.08 away with radius 0.03 gives 0.05.
            suspensionDistance =  (hit1.point-col.transform.position).magnitude-col.radius;
            maxhitdist =  (hit1.point-col.transform.position).magnitude;
        }
        else {
            floorcontact = false;
            suspensionDistance =  col.suspensionDistance;
            maxhitdist =  col.suspensionDistance;
        }

        lp = startPos;
        // The parent drops by that gap from its resting height, shifted by adjCoef.
        lp.y = lp.y-suspensionDistance+adjCoef;
        transform.parent.localPosition = lp;

        // Spin is rpm*360/60 degrees per second, scaled by rotCoef and wrapped into 0..360.
        wrot = Mathf.Repeat(wrot+Time.deltaTime * col.rpm*rotCoef*360.0f / 60, 360.0f);
        transform.localRotation = Quaternion.Euler(0,
                col.steerAngle, wrot);
    }
}
