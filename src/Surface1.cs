/*
 * Applies lift and drag from one mesh surface's airflow, plus an optional lift-only force driven
 * by a named propeller's wash. Start measures the mesh and scales its area by wingSizeCoef. Each
 * physics step looks up the propeller by name and applies lift and drag from the measured airflow
 * minus wind. When washCoef is positive, it then repeats the angle and lift calculation using the
 * propeller's lift vector as the airflow. Both passes write the same speed, angle and lift fields;
 * localLiftVect carries over as the fallback direction near 90 degrees. Forces go to the body held
 * by the root's ModelContext.
 */
using UnityEngine;

public class Surface1 : MonoBehaviour {
	float liftPosXLocked=0f;
	float liftPosZLocked=0f;
	
	float liftPosXCoef=0.25f;
	float liftPosZCoef=0.25f;
	
	float liftCoef=1.0f;
	float dragCoef=1.0f;
	float inducedDragCoef=1.0f;
	/// <summary>
	/// Looked up with GameObject.Find, which searches the active objects of the whole scene, so the
	/// name should belong to a single object.
	/// </summary>
	public string propObjectName="propeller1";
    private GameObject propObject;
    private Propeller1 prop;
    /// <summary>
    /// Scales the wash force. At 0 or below the wash pass is skipped.
    /// </summary>
    public float washCoef=0;

	
	private float wingSize=0;
	/// <summary>
	/// Multiplies the mesh-derived area once in Start, e.g. 0.5 halves every force from this
	/// surface.
	/// </summary>
	public float wingSizeCoef=1;
	
	
	//---------------------------
	private Vector3 pt; // flaps place world position
	Vector3 worldSpeedVect; // wind speed vect of flaps place 
	Vector3 localSpeedVect;
	Vector3 localSpeedVectNorml;
	Vector3 localLiftVect=new Vector3(0,1,0); 
	Vector3 worldLiftVect;
	Vector3 localDragVect;
	Vector3 worldDragVect;
	Vector3 vect1;
	Vector3 windVect=new Vector3();

	Vector3 localLiftPos; // flaps local position
	Vector3 worldLiftPos; // flaps world position
	float oneDeg=Mathf.PI/180f;
	
	private ModelContext mctx;
	private int i=0;

	Vector3 ptOld=new Vector3(999,0,0);

	
//---------------- hand made coefs ----------------
	private float mySpeedMs=0;
	private float lift=0;
	private float drag=0;
	private float alfaDeg=0;
	private float alfa90=0;
	private float s1=0;
	private float attackAngle=0;
	private int k=0;
//-------------------------

///---------------------thrut vector---------
	private Vector3 thrustVect;
	/// <summary>
	/// Ring buffer of the most recent vnum vectors. vind is the next slot to write and vcnt counts
	/// every write made.
	/// </summary>
	private Vector3 [] vects;
	private int vind=0;
	private int vcnt=0;

	/// <summary>
	/// Buffer length, used when addVect first allocates the array.
	/// </summary>
	private int vnum=100;
	
	float[] customLiftIndex180Pos={ 0, 5.00f, 10, 16, 20, 25, 30, 45,50, 60,80,90,100,120,130,135,150,155, 160, 164, 170, 175, 180};
	float[] customLiftData180Pos={  0, 0.49f, 0.8f, 0.7f, 0.75f,0.85f,1,1.1f,1.05f, 0.9f,0.35f,0f,0.35f,0.9f, 1.05f, 1.1f,1f, 0.85f,  0.75f, 0.7f, 0.8f, 0.49f,  0};
	
	float[] customDragIndex180Pos={0,10,   11, 20,25, 30,50,  60,70,    80,90,  100,110,120,130,   150,155, 160,169,  170,180};
	float[] customDragData180Pos={0, 0.02f,0.11f,0.3f,0.4f,0.6f,1.3f,1.5f,1.7f, 1.8f,1.81f,1.8f, 1.7f,1.5f,1.3f,0.6f,0.4f,0.3f,0.11f,0.02f,0f};
	
	float[] customLiftIndex180Neg={ 0, 5.00f, 10, 16, 20, 25, 30, 45,50, 60,80,90,100,120,130,135,150,155, 160, 164, 170, 175, 180};
	float[] customLiftData180Neg={  0, 0.49f, 0.8f, 0.7f, 0.75f,0.85f,1,1.1f,1.05f, 0.9f,0.35f,0f,0.35f,0.9f, 1.05f, 1.1f,1f, 0.85f,  0.75f, 0.7f, 0.8f, 0.49f,  0};
	
	float[] customDragIndex180Neg={0,10,   11, 20,25, 30,50,  60,70,    80,90,  100,110,120,130,   150,155, 160,169,  170,180};
	float[] customDragData180Neg={0, 0.02f,0.11f,0.3f,0.4f,0.6f,1.3f,1.5f,1.7f, 1.8f,1.81f,1.8f, 1.7f,1.5f,1.3f,0.6f,0.4f,0.3f,0.11f,0.02f,0f};

	
	float[] lInd;
	float[] lData;
	Vector3 centerMove=new Vector3();
	
	float lX=9999; //low min x
	float hX=-9999; // high max x
	float lZ=9999;
	float hZ=-9999;
	float lY=9999;
	float hY=-9999;
	
	// Use this for initialization
	void Start () {
		// The area is scaled right after it is measured, so wingSizeCoef is applied exactly once.
		mctx=transform.root.gameObject.GetComponent<ModelContext>();
		getMeshInfo();
		wingSize=wingSize*wingSizeCoef;
		propObject = GameObject.Find(propObjectName);
        if (propObject != null){
            prop= propObject.GetComponent<Propeller1>();
        	
        }
	}
	
	void FixedUpdate () {
		if(mctx==null){
			return;
		}
		i++;
		// The lookup repeats every step, so a propeller that appears later is picked up. When
		// nothing is found, the last prop found stays in use.
		propObject = GameObject.Find(propObjectName);
        if(propObject!=null){
            prop= propObject.GetComponent < Propeller1 > ();
        }
        // Logged only while the debug flag is on.
        if (prop == null && Context.debugFlag==true)
        {
            Debug.Log("name " + this.gameObject.name + " prop is null !!!" + i);
        }
		
		// The surface's own forces come first, and the wash pass then overwrites the same working
		// fields.
		updateForces();
		
		if(washCoef>0){
			updatePropForces();
		}
	
	}
	/// <summary>
	/// Writes v at vind and wraps vind to 0 after slot vnum-1. The array is created on first use.
	/// </summary>
	void addVect(Vector3 v){
		if(vects==null){
			vects=new Vector3[vnum];
		}
		vects[vind]=v;
		vind=vind+1;
		vcnt++;
		if(vind>vnum-1){
			vind=0;
		}
	}
	
	/// <summary>
	/// Returns the j-th most recent vector. j is clamped to 1..vnum and reset to 1 when fewer than
	/// j have been stored. Example with vnum 100: after 102 writes vind is 2, so j 5 gives k -3 and
	/// reads vects[97].
	/// </summary>
	Vector3 getVect(int j){
		if(j<1){
			j=1;
		}
		if(j>vnum){
			j=vnum;
		}

		int k=0;
		if(j>vcnt){
			j=1;
		}
		k=(vind-j);
		if(k>=0){
			return vects[k];
		}else{
			return vects[vnum+k];
		}
	}
	void updatePropForces(){
		if (prop == null)
        {
            return;
        }
		// Negative thrust skips the wash, so reverse thrust adds no lift here.
		if(prop.thrust<0){
			return;
		}
		
		// The wash stream runs opposite the propeller's lift vector and is scaled by its
		// propWashCoef and by washCoef. It stands in for the measured speed, so no wind or
		// position change enters. Example: a lift vector of length 20 with both coefficients 0.5
		// gives a stream of length 5 and a speed squared of 25.
		thrustVect=-prop.propWashCoef*washCoef*prop.worldLiftVect;
		localSpeedVect=transform.InverseTransformDirection(thrustVect);//flaps local speed
		
		localSpeedVectNorml=localSpeedVect;
		localSpeedVectNorml.Normalize();
		
		//axis forces
		alfaDeg=-(float)System.Math.Asin(localSpeedVectNorml.y)/oneDeg;
        // Same angle derivation as in updateForces: flow running backwards along the dominant
        // horizontal axis mirrors the angle past 90 degrees.
        float s1=localSpeedVect.z;
        if(System.Math.Abs(localSpeedVect.x)>System.Math.Abs(localSpeedVect.z)){
        	s1=localSpeedVect.x;
        }

        if(System.Math.Sign(s1)<0){
   		    if(alfaDeg>0){
   		    	alfaDeg=90f+(90f-alfaDeg);
   		    }else{
   		    	alfaDeg=-(180f+alfaDeg);
   		    }
   		}
        attackAngle=-alfaDeg; 
		alfa90=attackAngle;
		if(attackAngle>90){
			alfa90=-180+attackAngle;
		}else if(attackAngle< -90){
			alfa90=180+attackAngle;
		}

		// Near 90 degrees the previous localLiftVect is reused, which here is the direction
		// updateForces left earlier in the same step.
		if(System.Math.Abs(attackAngle)<89.9f ||
			System.Math.Abs(attackAngle)>90.1f){
			vect1=Vector3.Cross(localSpeedVectNorml,Vector3.up);
			localLiftVect=Vector3.Cross(localSpeedVectNorml,vect1);
			localLiftVect=-localLiftVect;
		}
		
		localDragVect=localSpeedVect;
		
		float liftPosXC=1-System.Math.Abs(alfa90)/90; // lift position x coef
		float liftPosZC=liftPosXC;
		if(liftPosXLocked==1){
			liftPosXC=1;
		}
		if(liftPosZLocked==1){
			liftPosZC=1;
		}
		float lpx=liftPosXCoef; // lift position x coef additional
		float lpz=liftPosZCoef; // lift position z coef additional
		
		localLiftPos= new Vector3(localSpeedVectNorml.x,0,localSpeedVectNorml.z); 
		localLiftPos.Normalize();
		localLiftPos.x=(-localLiftPos.x*lX*liftPosXC*lpx)+centerMove.x; 
		localLiftPos.y=0.0f; 
		localLiftPos.z=(-localLiftPos.z*lZ*liftPosZC*lpz)+centerMove.z;
		
		
		//------------------ get lift value ---------------------
		float liftCoef=getLiftCoefV4(attackAngle);
		//get speed in ms
		mySpeedMs=localSpeedVect.magnitude;
		lift=liftCoef;
		//calc it by real
		liftCoef=this.liftCoef*0.3f*mctx.liftCoef;
		lift=this.wingSize*mySpeedMs*mySpeedMs*liftCoef*lift;
		
		localLiftVect.Normalize();
		localDragVect.Normalize();
		//---------- apply lift value to lift force vect ----------
		localLiftVect=localLiftVect*lift;
		
		// Scaling by zero applies the wash lift at the transform's pivot.
		localLiftPos=localLiftPos*0;
		
		//---- covert from local to world ---
		worldLiftPos=transform.TransformPoint(localLiftPos);
		
		worldLiftVect=transform.TransformDirection(localLiftVect);
		
		// Goes to the same body as updateForces, so in one step the wash lift adds to the
		// surface's own lift.
		mctx.body.AddForceAtPosition(worldLiftVect,worldLiftPos);
		
	}
	void updateForces(){
		pt=centerMove; // use flaps center as char position
		

		//---------- get flaps place world position -------------------
		pt=transform.TransformPoint(pt);
		
		//---Get air wind world vect value-----
		if(mctx.getWind()!=null){
			windVect=mctx.getWind().getWindVect(pt);
		}

		// Example: a 0.2 displacement over a 0.02 step gives a speed of 10. A step shorter than
		// 0.01 is treated as 0.01.
		float t=Time.deltaTime;
		if(t<0.01f){
			t=0.01f;
		}
		//---------- get flaps speed ---------------
		if(ptOld.x!=999){
			// Negation makes this the oncoming air rather than the surface's motion, and the wind
			// sampled at pt is then subtracted.
			worldSpeedVect=-(pt-ptOld)/t;// flaps world speed
			worldSpeedVect=worldSpeedVect-windVect;
			
		}else{
			// The first step only stores the position, so worldSpeedVect keeps its zero default
			// and the forces are zero.
			ptOld=pt;
		};
		ptOld=pt;
		localSpeedVect=transform.InverseTransformDirection(worldSpeedVect);//flaps local speed
		
		localSpeedVectNorml=localSpeedVect;
		localSpeedVectNorml.Normalize();
		
		//axis forces
		alfaDeg=-(float)System.Math.Asin(localSpeedVectNorml.y)/oneDeg;
        float s1=localSpeedVect.z;
        if(System.Math.Abs(localSpeedVect.x)>System.Math.Abs(localSpeedVect.z)){
        	s1=localSpeedVect.x;
        }

        if(System.Math.Sign(s1)<0){
   		    if(alfaDeg>0){
   		    	alfaDeg=90f+(90f-alfaDeg);
   		    }else{
   		    	alfaDeg=-(180f+alfaDeg);
   		    }
   		}
        // Example: a normalized flow with y -0.5 and positive z gives alfaDeg 30 and attackAngle
        // -30. The table gives 1 at 30 degrees, so the lift coefficient is -1.
        attackAngle=-alfaDeg; 
		alfa90=attackAngle;
		if(attackAngle>90){
			alfa90=-180+attackAngle;
		}else if(attackAngle< -90){
			alfa90=180+attackAngle;
		}

		if(System.Math.Abs(attackAngle)<89.9f ||
			System.Math.Abs(attackAngle)>90.1f){
			vect1=Vector3.Cross(localSpeedVectNorml,Vector3.up);
			localLiftVect=Vector3.Cross(localSpeedVectNorml,vect1);
			localLiftVect=-localLiftVect;
		}
		
		localDragVect=localSpeedVect;
		
		// Example: alfa90 of 45 gives a factor of 0.5, halving the offset of the lift point from
		// the center.
		float liftPosXC=1-System.Math.Abs(alfa90)/90; // lift position x coef
		float liftPosZC=liftPosXC;
		if(liftPosXLocked==1){
			liftPosXC=1;
		}
		if(liftPosZLocked==1){
			liftPosZC=1;
		}
		float lpx=liftPosXCoef; // lift position x coef additional
		float lpz=liftPosZCoef; // lift position z coef additional
		
		localLiftPos= new Vector3(localSpeedVectNorml.x,0,localSpeedVectNorml.z); 
		localLiftPos.Normalize();
		localLiftPos.x=(-localLiftPos.x*lX*liftPosXC*lpx)+centerMove.x; 
		localLiftPos.y=0.0f; 
		localLiftPos.z=(-localLiftPos.z*lZ*liftPosZC*lpz)+centerMove.z;
		
		
		//------------------ get lift value ---------------------
		float liftCoef=getLiftCoefV4(attackAngle);
		float dragCoef=getDragCoefV4(attackAngle);
		//get speed in ms
		mySpeedMs=localSpeedVect.magnitude;
		lift=liftCoef;
		//calc it by real
		liftCoef=this.liftCoef*0.3f*mctx.liftCoef;
		float dragC=this.dragCoef*0.3f*mctx.dragCoef;
		float indCoef=this.inducedDragCoef*0.3f*mctx.inducedDragCoef;
		// Example: a mesh area of 2 with wingSizeCoef 0.5 gives wingSize 1. At speed 20 and 45
		// degrees, with the other coefficients 1, lift is 1·400·0.3·1.1 = 132.
		lift=this.wingSize*mySpeedMs*mySpeedMs*liftCoef*lift;
		drag=this.wingSize*mySpeedMs*mySpeedMs*(dragC*dragCoef+indCoef*0.04f);
		
		localLiftVect.Normalize();
		localDragVect.Normalize();
		//---------- apply lift value to lift force vect ----------
		localLiftVect=localLiftVect*lift;
		localDragVect=localDragVect*drag;
		
		// Scaling by zero puts both forces at the transform's pivot.
		localLiftPos=localLiftPos*0;
		
		//---- covert from local to world ---
		worldLiftPos=transform.TransformPoint(localLiftPos);
		
		worldLiftVect=transform.TransformDirection(localLiftVect);
		worldDragVect=transform.TransformDirection(localDragVect);
		
		mctx.body.AddForceAtPosition(worldLiftVect,worldLiftPos);
		mctx.body.AddForceAtPosition(worldDragVect,worldLiftPos);
		
	}
	
	void getMeshInfo(){
		MeshFilter  mf = GetComponent<MeshFilter>();  
   		// Vertices are in mesh local space, so the transform's scale is not part of the area.
   		// Requires a MeshFilter on the same object.
   		Mesh mesh=mf.sharedMesh;
		Vector3 [] v=mesh.vertices;
		int vc=mesh.vertexCount;

		//find bounds corners
		for(int i=0;i<vc;i++){
			if(v[i].x<lX){
				lX=v[i].x;
			}
			if(v[i].x>hX){
				hX=v[i].x;
			}
			if(v[i].y<lY){
				lY=v[i].y;
			}
			if(v[i].y>hY){
				hY=v[i].y;
			}
			if(v[i].z<lZ){
				lZ=v[i].z;
			}
			if(v[i].z>hZ){
				hZ=v[i].z;
			}
		}
		lY=hY;
		// The y extents are dropped, so the center lies on the local y = 0 plane.
		lY=0;
		hY=0;
		centerMove.x=(lX+hX)/2f;
		centerMove.y=(lY+hY)/2f;
		centerMove.z=(lZ+hZ)/2f;
		
		lX=lX-centerMove.x;
		hX=hX-centerMove.x;
		lY=lY-centerMove.y;
		hY=hY-centerMove.y;
		lZ=lZ-centerMove.z;
		hZ=hZ-centerMove.z;
		
		// Raw area from the X and Z extents. Start then multiplies it by wingSizeCoef.
		wingSize=((hX-lX)*(hZ-lZ));
		
	}
	//-----------------------2022 v4 -------------
	
	private float getLiftCoefV4(float angle){
		lInd=customLiftIndex180Pos;
		lData=customLiftData180Pos;
		float sign1=1;
		// A negative angle uses the mirrored table and negates the result, so lift reverses with
		// the angle.
		if(angle<0){ // use neg data
			sign1=-1;
			angle=-angle;
			lInd=customLiftIndex180Neg;
			lData=customLiftData180Neg;
		}
		
		if(angle<0){
			angle=0;
		}
		if(angle>180){
			angle=180;
		};	
		float lift1=0f;
		// Interpolates between the first index above the angle and the one before it. Example: 7.5
		// lies between 5 (0.49) and 10 (0.8), so w is 0.062 and the result is 0.49 + 2.5·0.062 =
		// 0.645.
		for(int i=0;i< lInd.Length;i++){
			if(angle<lInd[i]){
				float w=(lData[i]-lData[i-1])/(lInd[i]-lInd[i-1]);
				lift1=lData[i-1]+(angle-lInd[i-1])*w;
				return lift1*sign1;
			}
		}
		return lift1*sign1;
	}
	private float getDragCoefV4(float angle){
		lInd=customDragIndex180Pos;
		lData=customDragData180Pos;
		// Drag uses the magnitude of the angle, so it does not change sign.
		if(angle<0){ // use neg data
			angle=-angle;
			lInd=customDragIndex180Neg;
			lData=customDragData180Neg;
		
		
			if(angle<0){
				angle=0;
			}
			if(angle>180){
				angle=180;
			};
		};	
		float lift1=0f;
		for(int i=0;i< lInd.Length;i++){
			// Example: 95 lies between 90 (1.81) and 100 (1.8), giving 1.805. At exactly 180 no
			// index is larger, and 0 is returned.
			if(angle<lInd[i]){
				float w=(lData[i]-lData[i-1])/(lInd[i]-lInd[i-1]);
				lift1=lData[i-1]+(angle-lInd[i-1])*w;
				return lift1;
			}
		}
		return lift1;
	}
}
