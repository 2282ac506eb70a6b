/*
 * Sets the pitch and volume of a simulated model's engine sounds and plays its crash sound.
 * setParams must run first to store the load mode, paths, owning GameObject and model type.
 * loadSound then creates one SoundResource per buffer for a helicopter, plane or car. Update,
 * called with the frame time, waits until every resource is ready and then shapes the sounds from
 * the ModelControl's rpm, blade pitch, rotation and crash state.
 */
using UnityEngine;

public class SoundControl{
	string appDataPath=string.Empty;
	string modelDirName=string.Empty;
	ModelControl mctx;
	
	float mtype=0;
	float msubtype=0;
	
	GameObject go;
	
	

	AudioSource[] asr;	// link to gameobject Sound
	SoundResource[] sres;
	
	float mode=0;//1 - direct resource loading, 0 - www loading, 2-rec data

	/// <summary>
	/// loadSound overwrites this, and it bounds every loop over sres; a helicopter gets 5, so its
	/// sixth name, crash2, is never loaded.
	/// </summary>
	int NUM_BUFFERS=6; // number of sounds for let say heli

	string[] baseNames={"/wavdata/blade.wav","/wavdata/heli.wav","/wavdata/idle.wav","/wavdata/flap.wav","/wavdata/crash1.wav","/wavdata/crash2.wav"};
	int[] playTypes;//1 - loop, else - 0 

	int heliBladeSound=0;
	int heliHoverSound=1;
	int heliIdleSound=2;
	int heliFlapSound=3;
	int heliCrash1Sound=4;
	int heliCrash2Sound=5;

	/// <summary>
	/// Blade pitch in degrees beyond which flap and stall sounds mix in; bladeFlexCoef scales the
	/// 0.002 per-frame rotation they also need.
	/// </summary>
	float bladeStallDeg=6f;
	float bladeFlexCoef=1f;//1.0 with mesh anim; 2.0 feather

	bool ready=false;

	public void setParams(float mode,ModelControl m,string p1,string p2,GameObject g,float mt,float mts){
		this.mode=mode;
		mctx=m;
		appDataPath=p1;modelDirName=p2;
		mtype=mt;
		msubtype=mts;
		// Subtype 2 is remapped to type 1 subtype 0, so it loads and plays as a plane.
		if(msubtype==2f){
			mtype=1f;
			msubtype=0f;
		}
		go=g;
	}
	
	public void loadSound(){		
		NUM_BUFFERS=0;
		if(mtype==0){	// helicopter
			NUM_BUFFERS=5;
			asr = new AudioSource[NUM_BUFFERS];
			baseNames=new string[]{"/wavdata/blade.wav","/wavdata/heli.wav","/wavdata/idle.wav","/wavdata/flap.wav","/wavdata/crash1.wav","/wavdata/crash2.wav"};
			playTypes=new int[]{1,1,1,1,0,0};//1 - loop, else - 0 
		}

		if(mtype==1 && msubtype==0){ // plane
			NUM_BUFFERS=2;
			asr = new AudioSource[NUM_BUFFERS];
			baseNames=new string[]{"/wavdata/plane.wav","/wavdata/crash1.wav"};
			playTypes=new int[]{1,0};//1 - loop, else - 0 
		}

		if(mtype==1 && msubtype==1){ // car
			NUM_BUFFERS=5;
			asr = new AudioSource[NUM_BUFFERS];
			baseNames=new string[]{"/wavdata/engine.wav","/wavdata/carmove.wav","/wavdata/wheeltump.wav","/wavdata/crash.wav","/wavdata/idle.wav","/wavdata/sound1.wav"};
			playTypes=new int[]{1,1,0,0,1,0};//1 - loop, else - 0 
		}

		ready=false;
		if(NUM_BUFFERS>0){
			sres=new SoundResource[NUM_BUFFERS];
			
			for(int i=0;i<NUM_BUFFERS;i++){				
				sres[i]=new SoundResource();
				sres[i].init(mode,appDataPath+modelDirName+baseNames[i],playTypes[i],go,i);
				sres[i].loadSound();
			}
		}				
	}
	public void muteSound(bool m){
		if(sres==null)return;
		
		for(int i=0;i<NUM_BUFFERS;i++){			
			sres[i].muteSound(m);
		}
	}

	public void Update(float fdt){
		if(sres==null)return;
		
		// isReady advances each resource's own loading, so this polling repeats every frame until
		// all report true together, then stops.
		if(!ready){
			ready=true;
			for(int k=0;k<NUM_BUFFERS;k++){
				if(sres[k].isReady()==false){
					ready=false;
				}
			}
		}
		
		if(ready==false)return;
		
		if(mtype==0){//Heli			
			soundCalcHeli(fdt);
		}

		if(mtype==1 && msubtype==0){//Plane
			soundCalcPlane();
		}

		if(mtype==1 && msubtype==1){//Car
			soundCalcCar();
		}
	} // end of function Update

	private void soundCalcHeli(float fdt){
		Vector3 v1=mctx.body.angularVelocity;
		v1*=fdt;
		// All four looping sources are silenced first, so each branch only raises the ones it
		// wants.
		sres[heliHoverSound].setPitchAndGain(1f,0f);
		sres[heliBladeSound].setPitchAndGain(1f,0f);
		sres[heliFlapSound].setPitchAndGain(1f,0f);
		sres[heliIdleSound].setPitchAndGain(1f,0f);
		
		float pitch=0f;		
		float gain=3f;
		float modelAngle=System.Math.Abs(mctx.relativePropPitchDegree);
		
		float myRpm=System.Math.Abs(mctx.rpm);
		// Example: a blade pitch of 5 degrees lowers the rpm by 0.08; from about 9.4 degrees the
		// shift stays at 0.15.
		float bladePitchShift=modelAngle*0.016f;
		if(bladePitchShift>0.15f)bladePitchShift=0.15f;
		if(bladePitchShift<-0.15f)bladePitchShift=-0.15f;
		
		float myrpm2=myRpm-bladePitchShift;
		float cof2d=0;
		float speedMax=0;		
		
		speedMax=fdt;		
		// A zero frame time becomes 1 and tiny ones are floored, so the division below never
		// divides by zero; a yaw rate of 4 shifts by 0.06.
		if(speedMax==0)speedMax=1f;							
		if(speedMax<0.00001f)speedMax=0.00001f;
		
		speedMax=v1.y/speedMax;		
		float yawPitchShift=speedMax*0.015f;
		if(yawPitchShift>0.1f)yawPitchShift=0.1f;
		if(yawPitchShift<-0.1f)yawPitchShift=-0.1f;
		
		myrpm2-=yawPitchShift;
		if(myrpm2<0.01f)myrpm2=0.01f;
		
		// With throttle hold, the blade sound plays at 0.9 of the rpm pitch once it reaches 0.3,
		// and idle plays at half volume.
		if(mctx.ctx.throttleHold==1f){			
			if(myrpm2<0.3f){			
				sres[heliBladeSound].setPitchAndGain(1f,0f);				
			} else{				
				sres[heliBladeSound].setPitchAndGain(myrpm2*0.9f,0.6f);				
			}			
			sres[heliHoverSound].setPitchAndGain(1f,0f);			
			sres[heliIdleSound].setPitchAndGain(1f,0.5f);			
		} else {			
			if(myrpm2<0.1f){								
				sres[heliHoverSound].setPitchAndGain(1f,0f);
				sres[heliBladeSound].setPitchAndGain(1f,0f);
				sres[heliFlapSound].setPitchAndGain(1f,0f);
				sres[heliIdleSound].setPitchAndGain(0.95f+myrpm2,0.5f);
				if(mctx.planeType==1f){
					sres[heliIdleSound].setPitchAndGain(1f,0f);
				}
			} else{
				cof2d=0.9f*myrpm2+bladePitchShift;
				if(cof2d>1)cof2d=1f;
				if(cof2d<0.1f)cof2d=0.2f;
				
				sres[heliHoverSound].setPitchAndGain(myrpm2,1f);
				sres[heliBladeSound].setPitchAndGain(myrpm2,0.4f);
				sres[heliIdleSound].setPitchAndGain(1f,0f);
				sres[heliFlapSound].setPitchAndGain(1f,0f);				
								
				
				if(myrpm2>0.3f && System.Math.Abs(mctx.relativePropPitchDegree)>bladeStallDeg){
					if(System.Math.Abs(v1.x)>=0.002*bladeFlexCoef || System.Math.Abs(v1.z)>=0.002*bladeFlexCoef){
						
						// Example: 9 degrees gives (9 - 6) / 6 = 0.5 flap volume, reaching full
						// volume at 12 degrees.
						float flapGain=(System.Math.Abs(mctx.relativePropPitchDegree)-bladeStallDeg)/bladeStallDeg;
						if(flapGain>1f)flapGain=1f;						
						sres[heliFlapSound].setPitchAndGain(1f,flapGain);
					}
				}
				if(myrpm2>0.1f && System.Math.Abs(mctx.relativePropPitchDegree)>bladeStallDeg*1.2f){
					if(System.Math.Abs(v1.x)>0.002*bladeFlexCoef || System.Math.Abs(v1.z)>0.002*bladeFlexCoef){
						
						// This branch needs more than 7.2 degrees, so the excess always exceeds 1
						// and blade volume is always 0.4.
						float stallGain=System.Math.Abs(mctx.relativePropPitchDegree)-bladeStallDeg;
						if(stallGain>1f)stallGain=1f;
						sres[heliBladeSound].setPitchAndGain(1f,stallGain*0.4f);
					}
				}
			}

			// Crash state 4 plays only the hover sound, its pitch the raw rpm kept between 0.001
			// and 2.
			if(mctx.modelCrash==4f){
				myrpm2=System.Math.Abs(mctx.rpm);
				if(myrpm2<0.001f)myrpm2=0.001f;
				if(myrpm2>2f)myrpm2=2f;
				
				sres[heliHoverSound].setPitchAndGain(myrpm2,1f);
				sres[heliBladeSound].setPitchAndGain(1f,0f);
				sres[heliFlapSound].setPitchAndGain(1f,0f);
				sres[heliIdleSound].setPitchAndGain(1f,0f);
			}
		}

		if(mctx.modelCrash==3f){
			sres[heliHoverSound].setPitchAndGain(1f,0f);
			sres[heliBladeSound].setPitchAndGain(1f,0f);
			sres[heliFlapSound].setPitchAndGain(1f,0f);
			sres[heliIdleSound].setPitchAndGain(1f,0f);
		}

		// playSource starts a source only on its first call after it is ready, setting volume to 1
		// then; later frames change only pitch and volume.
		sres[heliBladeSound].playSource();
		sres[heliHoverSound].playSource();
		sres[heliIdleSound].playSource();
		sres[heliFlapSound].playSource();
		
		if(mctx.modelCrash==2){
			// Moving from state 2 to 3 plays the crash sound once and silences the loops from the
			// next frame.
			mctx.modelCrash=3f;
			sres[heliCrash1Sound].setPitchAndGain(1f,1f);
			sres[heliCrash1Sound].playSource();
		}
	}//end of soundCalcHeli
	private void soundCalcPlane(){
		float myRpm=mctx.rpm;
		if(myRpm<0f)myRpm=0f;
		if(myRpm>1f)myRpm=1f;
		
		float myrpm2=0.2f;
		float cof2=myRpm-myrpm2;

		if(cof2<0f)cof2=0f;
		myRpm=myRpm*1.5f; 
		float cof42=myRpm;
		
		// Example: rpm 0.6 gives pitch 1.4 and volume 0.6; rpm 0 gives pitch 0.5 and volume 0.2.
		sres[0].setPitchAndGain(0.5f+myRpm,myrpm2+cof2);
						
		if(myRpm<0.05f){
			if(msubtype==1f){
				sres[0].setPitchAndGain(0.5f+myRpm,0f);
			}
			
			if(mctx.planeType==1f){
				sres[0].setPitchAndGain(1f,0f);
			}				
		}
		if(mctx.modelCrash==3f){
			sres[0].setPitchAndGain(1f,0f);
		}

		sres[0].playSource();		
		if(mctx.modelCrash==2f){
			mctx.modelCrash=3f;
			sres[1].setPitchAndGain(1f,1f);
			sres[1].playSource();
		}
	} // sound Calc Plane
	/// <summary>
	/// Car sources are loaded and polled, but nothing here sets or plays them.
	/// </summary>
	private void soundCalcCar(){

	}
}
