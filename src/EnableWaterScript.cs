/*
 * Each frame, enables its Water component only while the context's active water id equals
 * myWaterId, and disables it otherwise; the cached state limits changes and logging to
 * transitions.
 */
using UnityEngine;

public class EnableWaterScript : MonoBehaviour {
	private UnityStandardAssets.Water.Water wt;
	private bool state;
	private Context ctx;

	public int myWaterId=0;

	void Start(){
		wt=GetComponent<UnityStandardAssets.Water.Water>();
		ctx=Context.getContext ();
		state = wt.enabled;
	}

	void Update(){
		if (ctx.getActiveWaterId ()==myWaterId){
			if (state==false){
				wt.enabled=true;
				state=true;
				if (Context.debugFlag) {
					Debug.Log ("Water id "+myWaterId+" enabled");
				}
			}
		}
		else {
			if (state==true){				
				wt.enabled=false;
				state=false;
			if (Context.debugFlag) {
					Debug.Log ("Water id "+myWaterId+" disabled");
				}
			}
		}
	}
}
