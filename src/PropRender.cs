/*
 * Spins a propeller mesh each frame in step with the model's rpm and fades its material alpha as
 * rpm rises; type 1 to 3 replace the speed, trim and alpha values with presets in Start.
 */
using UnityEngine;


public class PropRender : MonoBehaviour {

  private Context ctx;
  private ModelContext mctx;

  public float rotspd = 666;
 
  public float trim = 0.2f;


  public float type = 0; //1-gyr

  public float tr0;
  public float tr1;
  public float tr2 = 1f;

  public Vector3 rotVect = new Vector3(0,1,0);

  private float t;
    private float rot;
    private int i;

    //local

    void Start() {

        ctx = Context.getContext();
        mctx = transform.root.gameObject.GetComponent<ModelContext>();

        if(type == 1) { rotspd = 666; trim = 0.3f; tr0 = 1f; tr1 = 0.4f; tr2 = 0.1f; }
        if (type == 2) { rotspd = 666; trim = 0.2f; tr0 = 0f; tr1 = 0f; tr2 = 0f; }
        if (type == 3) { rotspd = 21.0f; trim = 0.1f; tr0 = 0f; tr1 = 0.1f; tr2 = 0.2f; }

        } //end Start

    void Update() {

        if (mctx == null) { return; }

        // The rotation per frame is rpm times rotspd times the frame time, so the blade speed
        // follows the frame rate.
        rot = mctx.rpm * rotspd * Time.deltaTime;
        transform.RotateAroundLocal(rotVect, -rot);

        if (trim < 0) { trim = 0; }
        if(trim>0.99f) { trim = 0.99f; }
        // At or below trim, alpha is tr0; above it, alpha moves linearly from tr1 toward tr2 as
        // rpm goes to 1. With type 1 (trim 0.3, tr1 0.4, tr2 0.1), rpm 0.65 gives 0.4 - 0.3 × 0.5
        // = 0.25.
        if (mctx.rpm <= trim) { t = tr0; } else {
            t = tr1 + (tr2 - tr1) * (mctx.rpm - trim) / (1f - trim);
        }
        setTransp(t);
    }

    public void setTransp(float t) {

        // Alpha goes into the renderer's own material instance; any exception, such as a missing
        // MeshFilter, is swallowed and leaves the colour as it was.
        try {
      MeshFilter filter = gameObject.GetComponent<MeshFilter>();

      Color color = filter.GetComponent<Renderer>().material.color;
      color.a = t;
      filter.GetComponent<Renderer>().material.SetColor("_Color", color);
	} catch {
	}


    }


}//end PropRender
