/*
 * Keeps a shadow object under this object every frame. Start instantiates one of two Resources
 * prefabs, chosen by the static useProj. In projector mode, Update holds the projector 10 units
 * above the object. Otherwise Update raycasts down, writes the ground height and over-water flag
 * into the shared Context, places a flat shadow just above the hit point, and shrinks it as the
 * object climbs toward height.
 */
using UnityEngine;

using PG = CalraTix.PreProcessorDirectives;

/** Shadow serves two different purposes.

If useProj is set to 1, shadow will create a ProjectorBS behind the device.
This can generate weird results on some windows gfx cards (no such problem on Android), but provides
shadows under suspended objects (up to a distance of height).

If useProj is set to 0, shadow will create a low polygon mesh just above the ground
and will scale with height.  This method provides a soft shadow with the object moves
higher from the ground.  Since the ground level is dependent on the actual point of the ground,
shadow will become noticable on hills and slops when the object gets small in relation to its height.
*/
public class Shadow : MonoBehaviour {

	/// <summary>
	/// Created in Start; Update does nothing while this is null.
	/// </summary>
	public GameObject shadow;  //<-- Load element
	private float scale1;
	private float scale2;
	private Context ctx;
	
	/// <summary>
	/// Static, so one value picks the mode for every Shadow; only exactly 1 selects the projector,
	/// and any other value selects the flat shadow.
	/// </summary>
	public static float useProj = 0;
	public static float shift =0.1f;
	
	public float height = 10;
	public float scale=1;
	
	private void Start(){
		if ( useProj == 1){
			shadow = (GameObject)Instantiate(Resources.Load("BSProj1")); 
			shadow.name = this.gameObject.name + "Shadow";
			ctx = Context.getContext();
		}else{
			shadow = (GameObject)Instantiate(Resources.Load("Shadow1")); 
			shadow.name = this.gameObject.name + "Shadow";
			// Base size of the flat shadow. It stays unset in projector mode, where Update returns
			// before scaling.
			scale1 = 0.15f*scale;
			ctx = Context.getContext();
		}
	}
	

	
	private void Update() {
	
		if ( shadow == null){
			return;
		}
		
		if (useProj == 1){
			shadow.GetComponent<Transform>().position = 
				new Vector3(transform.position.x, transform.position.y+10, transform.position.z);
			return;
		}
		
		RaycastHit hit;
		Vector3 v;

		// Casts straight down for up to 1000 units against layer mask 1, which is layer 0 only.
		if (Physics.Raycast (transform.position, new Vector3(0,-1,0), out hit, 1000,1)){
			v = hit.point;
			ctx.groundLevel = v.y;   //<--- store for use by berkeley script, etc...
			// Raises the shadow 0.01 above the hit point so it draws over the ground surface.
			v.y=v.y+0.01f;

			if ( ctx.mType == Context.M_BOAT){
				// Pushes the shadow far below the scene so it cannot be seen; the water check
				// below does the same.
				v.y=-10000;
			}
			// Matches any collider whose name contains "Water".
			if ( hit.collider.name.IndexOf("Water") >= 0){
				ctx.overWater = true;
				v.y=-10000;
			}else{
				ctx.overWater = false;
			}
			shadow.GetComponent<Transform>().position = v;
		}else{
			// With no ground within range, the shadow is parked far away.
			shadow.GetComponent<Transform>().position = new Vector3(-1000,-1000,-1000);
		}
		
		float h = transform.position.y;
		if ( h > height ){
			h = height;
		}
		if ( h < 0 ){
			h = 0;
		}
		// With height 10 and scale 1 (scale1 0.15): at y 5 the factor is (10-5)/10 = 0.5, giving
		// 0.075. At y 10 or above the factor is 0, raised to 0.1, giving 0.015. At or below y 0
		// the full 0.15 is used. Only x and z are scaled.
		scale2 = (height-h)/height;
		if ( scale2 < 0.1f ){
			scale2 = 0.1f;
		}
		scale2=scale1*scale2;
		shadow.GetComponent<Transform>().localScale = new Vector3(scale2,1,scale2);
	}
}
