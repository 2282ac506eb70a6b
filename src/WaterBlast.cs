/*
 * Drives a legacy particle emitter as a water spray from control axis tc. Each frame the axis is
 * mapped to 0..1 and emission and velocity are scaled by frame rate. For boats the spray also
 * fades as the propeller rises above the water. Emission runs only while the final level is above
 * 0.01.
 */
using UnityEngine;

public class WaterBlast : MonoBehaviour {
	private Context ctx;
	private ModelContext mctx;
	public float mode=0;
	
	private int tc=3;
	private bool reverse=false;
	private ParticleEmitter pe;
	private ParticleAnimator pa;
	private float maxEmission1=500.0f;
	private float maxVelocity1=12;
	public float maxEnergy1=3;
	private float maxEmission2=30.0f;
	public float maxEnergy2=3;
	
	private float maxVelocity2;
	private float maxEmission;
	private float maxVelocity;
	public float maxEnergy;


	// Use this for initialization
	void Start () {
		ctx=Context.getContext();
		mctx=transform.root.gameObject.GetComponent<ModelContext>();
		pe=GetComponent<ParticleEmitter>();
		pa=GetComponent<ParticleAnimator>();
		if(pe==null){
			return;
		}
		if(pa==null){
			return;
		}
		// The emitter stays off until Update decides otherwise.
		pe.emit=false;
	}
	
	// Update is called once per frame
	void Update () {
		if(ctx==null){
			return;
		}
		if(ctx.ctl==null){
			return;
		}
		if(mctx==null){
			return;
		}
		if(pe==null){
			return;
		}
		if(pa==null){
			return;
		}
		
		
		float a=ctx.ctl.getAxis(tc);
		if(reverse){
			a=-a;
		}
		
		
		// Maps -1..1 to 0..1, e.g. an axis value of 0 gives 0.5.
		a=(a+1)/2;
		
		float fps=ctx.fps1;
		if(fps>60){
			fps=60;
		}
		// Frame-rate factor capped at 1, e.g. 30 fps halves the emission, energy and velocity.
		fps=fps/60;
		// Only mode 0 updates the emitter. Other modes leave it as it is.
		if(mode==0){
			maxEmission=maxEmission1*fps;
			maxEnergy=maxEnergy1*fps;
			maxVelocity=maxVelocity1*fps;
			if(mctx.getMType()==Context.M_BOAT){
				// fps is reused as the propeller's height above the water. Example: 0.05 above
				// with the 0.1 limit scales the spray by 0.5, and 0.1 or more stops it.
				fps=mctx.getPropLevel()-mctx.getWaterLevel();
				if(fps>0){
					float g=0.1f;
					if(fps>g){
						fps=g;
					}
					fps=1-fps/g;
					a=a*fps;
				}
			}
			pa.force=new Vector3(0,-1.81f,0);
			pe.maxEmission=maxEmission*a;
			pe.localVelocity=new Vector3(0,maxVelocity*a,0);
			// Any emission below 10 is raised to 30.
			if(pe.maxEmission<10){
				pe.maxEmission=30;
			}
			if(a>0.01f){
				pe.emit=true;
			}else{
				pe.emit=false;
			}
		}
	}
}
