/*
 * Drives a camera that follows the object held in the shared context (ctx.mobj), with its
 * behaviour chosen by ctx.camMode and the object type. Start registers the camera and calls
 * resetCamMode. resetCamMode turns the camera mode into a viewMode (how the camera aims and
 * zooms), a chaseMode (how it moves) and follow and look-at offsets in the object's local space.
 * Each Update re-runs resetCamMode when camMode changes, keeps the floor, floor cubes, landscape
 * and light near the camera, moves the camera by chaseMode, then aims it by viewMode. Camera mode
 * 8 uses GameModeFollow instead, and OnPreCull centres the sky dome on the camera before each
 * render.
 */
using UnityEngine;
using UnityEngine.UI;

public class LookAtCamera : MonoBehaviour
{
	private Context ctx;

	/// <summary>
	/// Picks the aiming branch at the end of Update. The value 998 matches no branch, so the camera
	/// keeps the rotation that chaseMode 2 or 3 gave it.
	/// </summary>
	public float viewMode;
	/// <summary>
	/// 1 eases toward the follow point, 2 and 3 snap to it and take the object's rotation yawed by
	/// -90 degrees, and 0 leaves the position alone.
	/// </summary>
	public float chaseMode = 1.0f;
	/// <summary>
	/// In chase mode 1 the camera closes the gap beyond chaseDist at chaseSpeed times that excess
	/// per second. GameModeFollow uses chaseSpeed as a fixed step speed.
	/// </summary>
	float chaseSpeed = 10.0f;
	float chaseDist = 10.0f;
	/// <summary>
	/// Offsets in the object's local space, turned into world points each frame through its
	/// localToWorldMatrix.
	/// </summary>
	Vector3 followPoint = new Vector3 (0, 0, 0);
	Vector3 lookAtPoint = new Vector3 (0, 0, 0);

	Vector3 relCamPoint = new Vector3 (0, 2, 0);

	GameObject floor;
	/// <summary>
	/// The floor's scale as first found, used as the base that Update multiplies by the altitude
	/// factor.
	/// </summary>
	Vector3 floorScale = new Vector3 (1, 1, 1);

	GameObject floorCube;
	GameObject floorCube1;

	GameObject closeCam;

	GameObject light;
	TOD_Sky sky;

	Vector3 pos1;
	Vector3 pos2;
	Vector3 pos3;

	Vector3 mpos;
	Vector3 mposFollow;
	Vector3 mposFollow1;
	Vector3 mposLookAt;
	Vector3 mposLookAt1;

	/// <summary>
	/// The camera's distance from the origin in whole thousands of units. The floor is recentred
	/// only when this value changes.
	/// </summary>
	int range1;

	/// <summary>
	/// Aim offsets from the screen centre, as fractions of the screen size, smoothed across frames
	/// by viewMode 1.
	/// </summary>
	float cx = -1;
	float cy = -1;

	// Use this for initialization
	void Start ()
	{
		// Without a context Start returns early, and Update and OnPreCull then return at once.
		ctx = Context.getContext ();
		if (ctx == null)
			return;

		ctx.setGameCamera (gameObject);

		resetCamMode ();

		closeCam = GameObject.Find ("CloseUpCam");
		light = GameObject.Find ("DirectionalLight");
		light.active = true;

		if (GetComponent<Camera> () != null) {
			GetComponent<Camera> ().nearClipPlane = 1;
			GetComponent<Camera> ().farClipPlane = 1201;
		}
	}

	/// <summary>
	/// -1 means the mode has not been recorded yet. Update stores the first value without
	/// resetting, because Start already applied it.
	/// </summary>
	float oldCamMode = -1;

	float oldX;
	float oldZ;

	float savedY = 0;

	/// <summary>
	/// Makes viewMode 1 look straight at the object on its first frame only.
	/// </summary>
	float seeOnce = 0;

	protected void OnPreCull ()
	{
		if (ctx == null) {
			return;
		}

		// The sky is looked up each frame until ctx.skyDome exists. After that the light is
		// switched off, and the dome is scaled to 95% of the far clip (1000 gives 950) so it stays
		// inside the clip range.
		if (sky == null) {
			if (ctx.skyDome) {
				sky = ctx.skyDome.GetComponent<TOD_Sky> ();
			}
		} else {
			light.active = false;
			float far = 0.95f * GetComponent<Camera> ().farClipPlane;
			sky.transform.localScale = new Vector3 (far, far, far);
			sky.transform.position = transform.position;
		}

	}

	private void resetCamMode ()
	{
		// Type-specific blocks run after a mode's defaults and override them. A camMode not listed
		// here keeps the previous settings.
		if (ctx.camMode == 1) {
			viewMode = 0;
			chaseMode = 0;
		}
		if (ctx.camMode == 2) {
			viewMode = 2;
			chaseMode = 0;
		}

		if (ctx.camMode == 3) { // fixed cam
			viewMode = 3;
			chaseMode = 0;

			// These overwrite the two lines above, so mode 3 ends with viewMode 998 and chaseMode
			// 3: the camera sits half a unit above the object and copies its rotation.
			viewMode = 998;
			chaseMode = 3;
			
			followPoint = new Vector3 (0, 0.5f, 0);
			lookAtPoint = new Vector3 (-1, 0.5f, 0);
		}

		if (ctx.camMode == 4) { // custom
			viewMode = 0;
			chaseMode = 1.0f;
			chaseDist = 10.0f;
			chaseSpeed = 10.0f;
			followPoint = new Vector3 (0, 0, 0);
			lookAtPoint = new Vector3 (0, 0, 0);
			
			if (ctx.mType == Context.M_HELI) {
				chaseDist = 5.0f;
				chaseSpeed = 1.0f;
				followPoint = new Vector3 (0, 0.2f, 0);
				lookAtPoint = new Vector3 (0, 0, 0);
			}
			if (ctx.mType == Context.M_PLANE) {
				chaseDist = 4;
				chaseSpeed = 4;
				followPoint = new Vector3 (5, 1, 0);
				lookAtPoint = new Vector3 (0, 0, 0);
			}
		}
		
		if (ctx.camMode == 5) { // default
			viewMode = 4;
			chaseMode = 1.0f;
			chaseDist = 10.0f;
			chaseSpeed = 1.0f;
			followPoint = new Vector3 (10, 2, 0);
			lookAtPoint = new Vector3 (-1, 2, 0);

			if (ctx.mType == Context.M_CAR) {
				chaseDist = 20.0f;
				chaseSpeed = 5.0f;
				followPoint = new Vector3 (0, 1.7f, 0);
				lookAtPoint = new Vector3 (0, 0, 0);
			}
		}
		if (ctx.camMode == 6) { // default180
			viewMode = 4;
			chaseMode = 1.0f;
			chaseDist = 10.0f;
			chaseSpeed = 10.0f;
			followPoint = new Vector3 (8, 2, 0);
			lookAtPoint = new Vector3 (-6, 2, 0);

			if (ctx.mType == Context.M_CAR) {
				chaseDist = 7.0f;
				chaseSpeed = 5.0f;
				followPoint = new Vector3 (0, 0.9f, 0);
				lookAtPoint = new Vector3 (0, 0, 0);
			}
		}

		if (ctx.camMode == 7) { // driver
			viewMode = 998;
			chaseMode = 2.0f;
			chaseDist = 10.0f;
			chaseSpeed = 10.0f;
			followPoint = new Vector3 (0, 2, 0);
			lookAtPoint = new Vector3 (-1, 2, 0);
			
			if (ctx.mType == Context.M_CAR) {
				chaseDist = 0f;
				chaseSpeed = 10.0f;
				followPoint = new Vector3 (0, 0.9f, 0);
				lookAtPoint = new Vector3 (-1, 0.9f, 0);
			}
		}
	}

	// specialized camera
	float GameModeFollow ()
	{
		// Returns 1 when there is no world control or tile, so Update goes on with the general
		// code. It returns 0 once the camera has been placed.
		chaseDist = 0f;
		chaseSpeed = 30;

		float followDist = 20;
		float followHeight = 3f;
		float followHeightLkA = 0.7f;
		
		WorldControl wc = ctx.getGX ().wc;
		
		if (wc == null)
			return 1;
		if (wc.lastTile == null)
			return 1;
		
		TileObject ts = wc.lastTile;
		
		Vector3 body = ctx.mobj.transform.position;
		// Works in the tile's local space so the camera backs off along the tile's axis. For
		// example, with direction 1, body (3,0,40), entry axis x and tile camera mode 1, cameraPos
		// becomes (0,3,20).
		Vector3 cameraPos = ts.tile.transform.worldToLocalMatrix.MultiplyPoint (body);
		Vector3 cameraLookAt = cameraPos;

		if (ts.getEntryAxis ().x == 1) {
			if (ts.getCamMode () == 1)
				cameraPos.x = 0;

			cameraPos.z -= followDist * ts.direction;
		} else {
			if (ts.getCamMode () == 1)
				cameraPos.z = 0;
			
			cameraPos.x -= followDist * ts.direction;
		}
		cameraPos.y = followHeight;


		// The look-at point is the body's local position raised by 0.7.
		cameraLookAt.y += followHeightLkA;

		Vector3 mposFollow2 = ts.tile.transform.localToWorldMatrix.MultiplyPoint (cameraPos);
		Vector3 mposLookAt2 = ts.tile.transform.localToWorldMatrix.MultiplyPoint (cameraLookAt);
		
		pos1 = gameObject.GetComponent<Camera> ().transform.position;
		pos2 = mposFollow2;
		pos3 = pos2 - pos1;

		// Steps at most chaseSpeed * deltaTime per frame toward the target. Within that step
		// it snaps exactly onto the target, so it never overshoots.
		if (pos3.magnitude>Time.deltaTime*chaseSpeed) {
			pos3.Normalize ();
			pos1.x = pos1.x + pos3.x * Time.deltaTime * chaseSpeed;
			pos1.y = pos1.y + pos3.y * Time.deltaTime * chaseSpeed;
			pos1.z = pos1.z + pos3.z * Time.deltaTime * chaseSpeed;
		} else {
			pos1 = mposFollow2;
		}

		transform.localPosition = pos1;
		body.y+=0.7f;
		transform.LookAt (mposLookAt2);

		if (ctx.landscape!=null)
			ctx.landscape.transform.localPosition = transform.localPosition;

		// The light follows the camera horizontally but keeps its own height.
		Vector3 sunpos = pos1;
		sunpos.y = light.transform.localPosition.y;
		if (light) {
			light.transform.localPosition = sunpos;
		}
		return 0;
	}

	// Update is called once per frame
	void Update ()
	{
		if (ctx == null)
			return;

		if (ctx.mobj == null)
			return;

		if (GetComponent<Camera> () == null)
			return;

		if (oldCamMode == -1)
			oldCamMode = ctx.camMode;
		
		if (ctx.camMode != oldCamMode) {
			resetCamMode ();
			oldCamMode = ctx.camMode;
		}

		if (ctx.camMode == 8) {
			if (GameModeFollow () == 0) {
				return;
			}
		}
		// Floor objects are looked up only for these level and type pairs, and only until they are
		// found.
		if (((ctx.lType == Context.L_DEFAULT && ctx.mType != Context.M_BOAT) || 
				(ctx.gType == Context.G_BALPOP2 && ctx.mType != Context.M_BOAT)
				|| (ctx.lType == Context.L_CUSTOM && ctx.mType == Context.M_CAR))) {
			if (floor == null) {
				floor = GameObject.Find ("GrassFloor");
				if (floor != null) {
					floorScale = floor.transform.localScale;
				}
			}
			if (floorCube == null) {
				floorCube = GameObject.Find ("FloorCube");
			}
			if (floorCube1 == null) {
				floorCube1 = GameObject.Find ("FloorCube1");
			}
		}

		if (floor != null) {
			MeshRenderer floorMesh = floor.GetComponent<MeshRenderer> ();
			// The floor shows in chase modes 1 and 3. A custom level with a car always shows it.
			if (chaseMode == 1 || chaseMode == 3) {
				floorMesh.GetComponent<Renderer>().enabled = true;
			} else {
				floorMesh.enabled = false;
			}

			if (ctx.lType == Context.L_CUSTOM && ctx.mType == Context.M_CAR) {
				floorMesh.enabled = true;
			}

		}

		// Clip planes and the landscape scale are reset every frame. Chase mode 0 can widen them
		// below.
		GetComponent<Camera> ().nearClipPlane = 1;
		GetComponent<Camera> ().farClipPlane = 1000;
		if (ctx.landscape != null) {
			ctx.landscape.transform.localScale = new Vector3 (2, 2, 2);
		}

		if (ctx.mobj != null) {
			
			if (floorCube != null && floorCube1 != null) {
				Vector3 cenpos = ctx.mobj.transform.position;
				cenpos.y = floorCube.transform.localPosition.y;
				
				// Within 25 units of the cube's collider edge, floorCube recentres under the
				// object and floorCube1 is switched on at the origin. For example, a width of 200
				// and x = 80 exceeds 75. Otherwise floorCube1 is parked at y -1000 and switched
				// off.
				if (System.Math.Abs (cenpos.x) > floorCube.GetComponent<Collider> ().bounds.size.x / 2 - 25 ||
					System.Math.Abs (cenpos.z) > floorCube.GetComponent<Collider> ().bounds.size.z / 2 - 25) {
					floorCube.transform.localPosition = cenpos;

					floorCube1.transform.localPosition = new Vector3 (0, cenpos.y, 0);
					floorCube1.active = true;
				} else {
					floorCube.transform.localPosition = new Vector3 (0, cenpos.y, 0);
					floorCube1.transform.localPosition = new Vector3 (0, -1000, 0);
					floorCube1.active = false;
				}
				
				if (chaseMode == 0 && ctx.mType != Context.M_CAR) {
					Vector3 relPos = ctx.mobj.transform.position;
					float fcDist = relPos.magnitude;
					// The far clip is five times the object's distance from the origin, at least
					// 200.
					if (fcDist < 40)
						fcDist = 40;
					
					GetComponent<Camera> ().farClipPlane = fcDist * 5;
					if (ctx.landscape != null) {
						ctx.landscape.transform.localScale = new Vector3 (fcDist, fcDist, fcDist);
					}
				}
			}
			

			mposFollow = ctx.mobj.transform.localToWorldMatrix.MultiplyPoint (followPoint);
			mposLookAt = ctx.mobj.transform.localToWorldMatrix.MultiplyPoint (lookAtPoint);
			mpos = ctx.mobj.transform.position;
			
			// Keeps the follow offset's horizontal direction but lays its full length flat at
			// height followPoint.y. For example, offset (3,4,0) with followPoint.y 2 gives
			// (5,2,0).
			Vector3 tmpport = mposFollow - mpos;
			
			float tmpsz = tmpport.magnitude;
			float tmpy = tmpport.y;

			tmpport.y = 0;
			tmpport.Normalize ();
			tmpport.x *= tmpsz;
			tmpport.z *= tmpsz;
			tmpport.y = followPoint.y;
			mposFollow1 = tmpport + mpos;
			
			float heightB = 0;	
			float distB = 0;
			float distP = 0;

			float minDistB = 5;// tweak to make floor fg/bg transition easier
			float maxDistB = 150;// tweak to make floor fg/bg transition easier

			float dist1 = transform.localPosition.magnitude / 1000;
			if ((int)dist1 != range1) {
				range1 = (int)dist1;
				if (floor != null) {
					floor.transform.localPosition = new Vector3 (transform.localPosition.x,
					                                            floor.transform.localPosition.y,
					                                            transform.localPosition.z);
				}
			}

			pos2 = mposFollow - transform.localPosition;
			distB = pos2.magnitude;
			distP = distB;

			if (distP > maxDistB) {
				distP = maxDistB;
			}
			if (distP < minDistB) {
				distP = minDistB;
			}
			// Maps the camera's distance to the follow point, clamped to 5..150, onto 0..1. For
			// example, 77.5 gives 0.5, so viewMode 0 uses a field of view of 25 - 14 * 0.5 = 18.
			distP = 1 - (maxDistB - distP) / (maxDistB - minDistB);

			// adjust floor size to balloon size
			float sY = mpos.y;
			// Below height 100 the factor is 1. At height 300 the floor is three times its base
			// size.
			if (sY < 100) {
				sY = 100;
			}
			sY /= 100;
			if (floor != null) {
				floor.transform.localScale = new Vector3 (sY * floorScale.x, 1, sY * floorScale.z);
			}

			// clean up closeup camera
			if(chaseMode == 1) {
			if (closeCam != null) {
				closeCam.GetComponent<Camera> ().enabled = false;
				}
			}

			if (chaseMode == 1) {
				if (distB > chaseDist) {
					// Speed grows with the excess distance. For example, chaseSpeed 5, distance 30
					// and chaseDist 20 give 50 units per second toward the follow point.
					distP = chaseSpeed * (distB - chaseDist);
					pos2.Normalize ();
					pos2.x = pos2.x * distP * Time.deltaTime;
					pos2.y = pos2.y * distP * Time.deltaTime;
					pos2.z = pos2.z * distP * Time.deltaTime;
					pos1 = transform.localPosition;
					pos1 = pos1 + pos2;

					if (ctx.mType == Context.M_BOAT) {
						pos1.y = followPoint.y;
					}

					RaycastHit hit;
					// Cars cast a ray straight down so the camera stays followPoint.y above the
					// ground under it.
					if (ctx.mType == Context.M_CAR &&
					    Physics.Raycast (pos1, new Vector3 (0, -1f, 0), out hit)) {
						pos1.y = hit.point.y + followPoint.y;
						savedY = pos1.y;

					}


					transform.localPosition = pos1;

					Vector3 sunpos = mpos;
					sunpos.y = light.transform.localPosition.y;
					if (light) {
						light.transform.localPosition = sunpos;
					}
				}
				
				if (ctx.landscape != null) {
					ctx.landscape.transform.localPosition = transform.localPosition;
				}
			} else if (chaseMode == 2) {
				// Places the camera on the follow point, copies the object's rotation and yaws it
				// -90 degrees about Y.
				GetComponent<Camera> ().transform.rotation = ctx.mobj.transform.rotation;
				transform.localPosition = mposFollow;
				transform.Rotate (new Vector3 (0, -90, 0));
				
				if (ctx.landscape != null) {
					ctx.landscape.transform.localPosition = transform.localPosition;
				}
			} else if (chaseMode == 3) {

				GetComponent<Camera> ().transform.rotation = ctx.mobj.transform.rotation;
				transform.localPosition = mposFollow;
				transform.Rotate (new Vector3 (0, -90, 0));
				
				if (ctx.landscape != null) {
					ctx.landscape.transform.localPosition = transform.localPosition;
				}
			}
			
			// The field of view narrows from 30 to 3 as distP rises. The aim point drifts toward
			// the object's screen offset at a rate set by the square of that offset, and is damped
			// by 0.8 each frame.
			if (viewMode == 1) {
				GetComponent<Camera> ().fieldOfView = 30 - 27 * distP;

				if (seeOnce == 0) {
					transform.LookAt (mpos);
					seeOnce = 1;
					}

				Vector3 targ = GetComponent<Camera> ().WorldToScreenPoint (mpos);
				float tanx = (targ.x / GetComponent<Camera>().pixelWidth) - 0.5f;
				float tany = (targ.y / GetComponent<Camera>().pixelHeight) - 0.5f;
				
				// If the object leaves the central 98% of the screen, the camera snaps onto it and
				// the drift is cleared.
				if (tanx < -0.49 || tanx > 0.49 || tany < -0.49 || tany > 0.49) {

					transform.LookAt (mpos);
					
					cx = 0;
					cy = 0;
					tanx = 0;
					tany = 0;
				}
				
				
				float rx = 1;
				if (tanx < 0) {
					rx = -1;
				}
				if (tanx == 0) {
					rx = 0;
				}
				
				float ry = 1;
				if (tany < 0) {
					ry = -1;
				}
				if (tany == 0) {
					ry = 0;
				}
				
				// For example, tanx 0.25 at 0.02 s adds 6 * 0.0625 * 0.02 = 0.0075 before the
				// damping.
				cx += 6 * tanx * tanx * rx * Time.deltaTime;
				cy += 6 * tany * tany * ry * Time.deltaTime;
				
				cx *= 0.8f;
				cy *= 0.8f;

				targ.x = (cx + 0.5f) * GetComponent<Camera>().pixelWidth;
				targ.y = (cy + 0.5f) * GetComponent<Camera>().pixelHeight;
				
				// targ.z still holds the object's depth from WorldToScreenPoint, so the aim point
				// lies at that depth.
				Vector3 targ1 = GetComponent<Camera> ().ScreenToWorldPoint (targ);
				transform.LookAt (targ1);
				
				
			}
			
			
			if (viewMode == 0) {

				if (GetComponent<Camera> () != null) {
					GetComponent<Camera> ().fieldOfView = 25 - 14 * distP;
				}
				
				transform.LookAt (mposLookAt);
			}
			
			if (viewMode == 2) {

				if (GetComponent<Camera> () != null) {
					GetComponent<Camera> ().fieldOfView = 25 - 20 * distP;
				}
				
				transform.LookAt (mpos);
			}
			
			if (viewMode == 3) {
				if (GetComponent<Camera> () != null) {
					GetComponent<Camera> ().fieldOfView = 25;
				}
				
				transform.LookAt (mpos);
			}

			if (viewMode == 4) {

				if (GetComponent<Camera> () != null) {
					GetComponent<Camera> ().fieldOfView = 25 - 14 * distP;
				}

				// Cars aim at the object's origin instead of the look-at offset.
				if (ctx.mType == Context.M_CAR) {
					mposLookAt = ctx.mobj.transform.position;
				}
				transform.LookAt (mposLookAt);
			}
			
		}
	}
}
