/*
 * Each frame points this camera, drawn after lower-depth cameras, from its parent's origin at the
 * model held by the shared Context, and narrows its view as the model moves away; a demoMode above
 * 1 turns its rendering off.
 */
using UnityEngine;

public class CloseUpCam : MonoBehaviour {
	Context ctx;
	Vector3 mpos;
	Vector3 dir;

	void Start () {
		GetComponent<Camera>().depth=2;
		GetComponent<Camera>().nearClipPlane=1.0f;
		GetComponent<Camera>().farClipPlane=1201.0f;
	}
	void Update () {
		ctx=Context.getContext();
		if(ctx==null)return;
		if(ctx.mobj==null)return;	
		if(ctx.demoMode>1){
		
			GetComponent<Camera>().enabled=false;
		}
		GetComponent<Camera>().farClipPlane=1000f;
		if(ctx.mobj!=null && ctx.camMode!=4f){
			float dist;
		
			dist = ctx.mobj.transform.position.magnitude;
			
			if(dist<40){
				dist=40;
			}
		} else {
			GetComponent<Camera>().nearClipPlane=1.0f;
			GetComponent<Camera>().farClipPlane=1000f;
		}
		mpos = ctx.mobj.transform.position;
		
		float dist2=mpos.magnitude;
		if(dist2<0.1f)dist2=0.1f;
		if(dist2>0.0f){
			
			// Example: a model 100 units away gives a 0.6 degree view; beyond 600 units the view
			// stays at 0.1.
			float K=60f/dist2;
			
			
			if(K<0.1f)K=0.1f;
			GetComponent<Camera>().fieldOfView=K;
			transform.LookAt(mpos);
			transform.localPosition=(0.0f)*mpos;

		}else{
			dir=mpos.normalized;		
			transform.localPosition=mpos-10f*dir;
			transform.LookAt(mpos);
		}
	} //end of update

}
