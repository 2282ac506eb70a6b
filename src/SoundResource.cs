using UnityEngine;

/// <summary>
/// Wraps one AudioSource and steps it through loading: 0 or -1 idle/failed, 1 fetching, 2 waiting
/// for clip, 3 configuring, 4 done.
/// </summary>
public class SoundResource {
	AudioSource asr;
	WWW www;
	int playType=0;
	bool ready;
	int ind;
	GameObject go;
	float mode;	
	float playState=0;
	int loadState=-1;
	string fileName=string.Empty;
	string error=string.Empty;
	string soundObjName=string.Empty;
	//1 - direct resource loading,
	// 0 - www loading, 2 - rec data
	public void init(float mode,string fName,int pType,GameObject g,int i){
		this.mode=mode;
		ind=i;
		fileName=fName;
		playType=pType;
		go=g;
		soundObjName="audio"+ind;
		GameObject asrg=null;
		// Mode 2 reuses an existing child named audioN; if none is found, loadState stays 0 and
		// the resource never becomes ready.
		if(mode==2f){
	
			Transform soundTransform=go.transform.FindChild(soundObjName);
			string errorStr="Sound Object Not Found:"+soundObjName;
			if(soundTransform!=null){
				errorStr="Sound Object Found !!! - "+soundObjName;
			}
			if(soundTransform!=null){
				asr=soundTransform.gameObject.GetComponent<AudioSource>();	
				ready=false;loadState=2;
			} else {
				ready=false;loadState=0;
			}
		}
		if(mode==0){
			
			asrg=new GameObject();
			asrg.name=soundObjName;
			asrg.transform.parent=go.transform;
			asr=asrg.AddComponent<UnityEngine.AudioSource>();
			
			loadState=0;
			ready=false;
		}
		
		if(mode==1){//	
		
			asrg=new GameObject();
			asrg.name=soundObjName;
			asrg.transform.parent=go.transform;
			asr=asrg.AddComponent<UnityEngine.AudioSource>();		

		
			// Resources.Load takes a path without its extension, so the last four characters
			// (".wav") are cut off.
			asr.GetComponent<AudioSource>().clip=(AudioClip)Resources.Load(fName.Substring(0,fName.Length-4));//after file name - wav - remove it
			asr.GetComponent<AudioSource>().mute=true;
			asr.playOnAwake=false;		

			if(asr.GetComponent<AudioSource>().clip!=null){
				Debug.Log("=================SoundResource: Init: LOADED!!");
			}
			if(asr.GetComponent<AudioSource>().clip==null){
				Debug.Log("=================SoundResource: Init: CLIP IS NULL");
			}
			// The clip is set here; isReady then waits for it and sets up looping, as in mode 2.
			ready=false;loadState=2;
		}
	} // end of init
	public void muteSound(bool m){
		if(asr!=null && asr.GetComponent<AudioSource>()!=null)asr.GetComponent<AudioSource>().mute=m;
	}
	public void loadSound(){
		if(mode!=0)return;
		
		// Loading happens only in mode 0 and only once.
		if(ready==true)return;
		
		www=new WWW("file://"+fileName);	//here sound file is loading
		loadState=1;

	}
	public void loadSoundResource(){
	
	}//end of function loadSoundResource;
	public void setPitchAndGain(float p,float g){	
		if(asr==null)return;
		if(asr.GetComponent<AudioSource>()==null)return;
		
		asr.GetComponent<AudioSource>().volume=g;
		asr.GetComponent<AudioSource>().pitch=p;


	} // end of function setPitchAndGain
	public bool isReady(){	

		// A download error counts as ready with loadState -1, so Update can continue while
		// playSource skips this sound.
		if(loadState==1){//mode==0

			if(www==null)return false;
			
			if(www.isDone){

				error=www.error;

				if(!string.IsNullOrEmpty(www.error)){
					ready=true;
					loadState=-1;
					www.Dispose();

				}else{
					string temp=" clip is NULL";

				

					asr.GetComponent<AudioSource>().clip=www.GetAudioClip(true);
					if(asr.GetComponent<AudioSource>().clip!=null){
						temp="clip is NOT NULL";						
					}


					// Full 3D blend with linear rolloff and exaggerated Doppler; a lower index
					// gets a higher priority.
					asr.dopplerLevel=2f;
					asr.spatialBlend=1f;
					asr.priority=ind;
					asr.rolloffMode=AudioRolloffMode.Linear;
					loadState=2;
				}
			}
		}
		else if(loadState==2){

			if(asr.GetComponent<AudioSource>().clip!=null && asr.GetComponent<AudioSource>().clip.isReadyToPlay){
				loadState=3;
			}
			// The clip must be ready to play before looping is set in the next call.
			ready=false;
		}
		else if(loadState==3){
			// The clip is ready to play, so its download is no longer needed.
			if(www!=null)www.Dispose();
			
			if(playType==1){
				asr.GetComponent<AudioSource>().loop=true;
			} else{
				asr.GetComponent<AudioSource>().loop=false;
			}
			
			loadState=4;
			ready=true;
		}else if(loadState==0){
			// Done (4) and failed (-1) sources keep the ready they were given.
			ready=false;
		}

		return ready;
	} // end of isready
	
	public void playSource(){//here just plays sound		
		if(ready==false){
		
			return;
		}
		
		if(loadState<0){
		
			
			return;
		}
		
		if(playState==0){			
			
			// Volume is reset to 1 on the first play and is set again on the next frame's update.
			asr.GetComponent<AudioSource>().volume=1f;
			asr.GetComponent<AudioSource>().Play();					
			
			
			playState=1;			
		}
	} // end of function playSource
}
