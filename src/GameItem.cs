/*
 * Represents one downloadable product. It fetches a file from the web or from a cache in the
 * persistent data folder, passes the result to a texture or model handler, and parses a params.txt
 * text into a table mapping each key to its values. The download coroutines set dflag (0 cache
 * read ok, 1 cache read failed, 2 web failed, 3 web ok), and the handlers turn it into showState
 * or state codes. On a cached model read, objHandler keeps the WWW in download so that
 * loadGameObject can pull assets from its bundle. Parameter lookups load the table on first use,
 * and autopilot settings are kept per product in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Globalization;
using com.evnero.loaders.ac3d;

public class GameItem{
	
	public string productIdentifier, productLocation, title, description, formattedPrice;
	public float localContent, importedContent, purchasedState, state, loadImageTexture, loadMethod, showState, showStateSave;
	public float landBoatFlag, landHeliFlag, landPlaneFlag, landCarFlag;
	public float orderState, objState, obj1State;
	public int level; public bool levelCompleted;
	public SectorObject curSector;
	public int curInd;
	
	/// <summary>
	/// Sentinel that getParamNum returns for a missing key or an unparsable value; getLandFlags
	/// compares against it.
	/// </summary>
	public static float P_ERR = -99999;
	public static Vector3 vErr = new Vector3 ( P_ERR, P_ERR, P_ERR);
	
	public Texture texture;
	public string text;

    /// <summary>
    /// modelType stays -1 until getLandFlags reads it; initAutoPilotValues picks helicopter
    /// defaults for 0 and plane defaults for 1.
    /// </summary>
    public int type, mType, lType, modelType = -1, landObjectInd;

    public int modelSubType;
	
	public AssetBundle modelBundle; 
	public string path = string.Empty;
	public string appDataPath = string.Empty;
	public string modelDirName = string.Empty;
	
	public AC3DModel model, fmodel, colbody;
	
	public Hashtable paramsHT = new Hashtable();
	
	public string[] paramLines, paramLines1;
	public string secondParamName;
	
	public GameObject gobj, gobj1;
	
	public Material skyMat;
	
	public Cubemap cubeMap;

    public GameObject intObjBase, intObjAir, intObjWater;
	
	public string textureFileName;

    public string assetFileName;

	/// <summary>
	/// Holds the WWW of the latest read. objHandler keeps it after a cached model read, and
	/// loadGameObject takes the bundle from it.
	/// </summary>
	public WWW download;
	
	/// <summary>
	/// Linear search that returns the first item whose productIdentifier equals id, or null when
	/// the array is null or nothing matches.
	/// </summary>
	public static GameItem getItemById (GameItem[] items, string id){
		if(items == null) {return null;}
		for(int a=0; a < items.Length; a++){
			if(items[a].productIdentifier.Equals(id)) {return items[a];}
		}
        return null;
	}
	 
	/// <summary>
	/// Set to 1 after the first run of getLandFlags, so later calls return at once and the flags
	/// keep the values from the first parse even after loadParams rebuilds the table.
	/// </summary>
	private float flagsTaken = 0;
	
	public void getLandFlags(){
		if(flagsTaken == 1) {return;}
		flagsTaken = 1;
		landCarFlag = getParamNum("landCarFlag");
		landBoatFlag = getParamNum("landBoatFlag");
		landPlaneFlag = getParamNum("landPlaneFlag");
		landHeliFlag = getParamNum("landHeliFlag");
		// A missing key counts as 0.
		if(landCarFlag == P_ERR) {landCarFlag = 0;}
		if(landBoatFlag == P_ERR) {landBoatFlag = 0;}
		if(landPlaneFlag == P_ERR) {landPlaneFlag = 0;}
		if(landHeliFlag == P_ERR) {landHeliFlag = 0;}
		
		// A product that allows no vehicle type is treated as allowing all four.
		if(landBoatFlag == 0 && landPlaneFlag == 0 && landHeliFlag == 0 && landCarFlag == 0){
			landBoatFlag = 1; landPlaneFlag = 1; landHeliFlag = 1; landCarFlag = 1;
		}
		// mType and lType both come from the conentType key; a missing key gives P_ERR cast to
		// int, -99999, which the checks below resolve.
		mType = (int)getParamNum("conentType", 0);
		lType = (int)getParamNum("conentType", 0);
		landObjectInd = (int)getParamNum("landObjectInd", 0);
        modelType = (int)getParamNum("modelType", 0);
        if (modelType == 1) mType = 2;
        if (modelType == 0) mType = 1;
        if (modelType >= 0) loadMethod = 2;
        // Example: with neither conentType nor modelType present, mType starts at -99999 and
        // modelType is -99999, so the three lines above change nothing and this line sets mType to
        // 1 and loadMethod to 2.
        if (mType < 0) { mType = 1; loadMethod = 2; }
        modelSubType = (int)getParamNum("modelSubType", 0);
	}
	
	private bool paramsLoaded = false;
	
	public void loadParams(){
		// Set before parsing because getLandFlags below reads through getParamNum, which would
		// call loadParams again if this flag were still false.
		paramsLoaded = true;
		paramsHT = new Hashtable();
		if(paramLines == null) {return;}
		for(int a=0; a < paramLines.Length; a++){
			try{
				//trim line
				string line = paramLines[a].Trim();
				// An empty line ends parsing, and every line after it is ignored.
				if(line.Length == 0) {break;}
				//skip comment lines
				int ci = line.IndexOf("//");
				if(ci == 0) {continue;}
				//cut off rest of line if "//" found
				if(ci > 0){
					line = line.Substring(0,ci);
				}
				//split by " "
				char[] cc1 = {' '};
				// Only spaces separate tokens; a tab stays inside a token.
				string[] pieces = line.Split(cc1, StringSplitOptions.RemoveEmptyEntries);
				if(pieces == null) {continue;}
				//store first piece as key
				if(pieces.Length < 2) {continue;}
				// Example: "modelType 1 // heli" is cut to "modelType 1" and stored as key
				// modelType with values {"1"}; a key with no values is skipped.
				string[] ll = new string[pieces.Length - 1];
				for(int kk=0; kk < ll.Length; kk++){
					ll[kk] = pieces[kk + 1];
				}
				// Hashtable.Add throws on a repeated key and the catch swallows it, so the first
				// line for a key wins.
				paramsHT.Add(pieces[0], ll);
			}catch(Exception e){}
		} 
		getLandFlags();
	}
	
	public float getParamNum(string key){
		return getParamNum(key, 0);
	}

    /// <summary>
    /// An index past the end is clamped to the last value, so "scale 1.5 2" read with ind 5 gives
    /// 2. A null key, a missing key or a value that fails to parse yields P_ERR.
    /// </summary>
    public float getParamNum(string key, int ind) {
        if (!paramsLoaded) loadParams();

        if (key == null) return P_ERR;
        string[] ss = (string[])paramsHT[key];
        if (ss == null) return P_ERR;
        if (ss.Length == 0) return P_ERR;

        if (ind >= ss.Length) ind = ss.Length - 1;

        float v = 0;
        // Parsed with the invariant culture: the files write decimal points whatever the device's
        // locale.
        try { v = float.Parse(ss[ind], CultureInfo.InvariantCulture); }
        catch (Exception e) { v = P_ERR; }

        return v;
    }
	
	/// <summary>
	/// Reads the values as consecutive x y z triples and returns triple ind, clamped to the last
	/// complete triple: seven values with ind 5 clamp to ind 1 and read values 3 to 5. With fewer
	/// than three values the index becomes -1, the array access throws inside the try, and
	/// noFoundVect is returned, as it is for any parse failure.
	/// </summary>
	public Vector3 getParamVect(Vector3 noFoundVect, string key, int ind) {
        if (!paramsLoaded) loadParams();

        if (key == null) return noFoundVect;
        string[] ss = (string[]) paramsHT[key];
        if (ss == null) return noFoundVect;
        if (ss.Length == 0) return noFoundVect;

        if (ind >= ss.Length / 3) ind = ss.Length / 3 - 1;

        float x, y, z;
        try { x = float.Parse(ss[ind * 3], CultureInfo.InvariantCulture); y = float.Parse(ss[ind * 3 + 1], CultureInfo.InvariantCulture); z = float.Parse(ss[ind * 3 + 2], CultureInfo.InvariantCulture); }
        catch (Exception e) { return noFoundVect; }

        Vector3 v3 = new Vector3(x, y, z);

        return v3;
    }

	public string getParamVal(string key){
		return getParamVal(key, 0);
	}
	
	/// <summary>
	/// Unlike the numeric getters, this does not call loadParams, so it returns null until another
	/// call has built the table.
	/// </summary>
	public string getParamVal(string key, int ind){
		if(key == null) return null;
		string[] ss = (string[]) paramsHT[key];
		if(ss == null) return null;
		if(ss.Length == 0) return null;
		if (ind >= ss.Length) ind = ss.Length - 1;
		return ss[ind];
	}

    /// <summary>
    /// dflag 0 (cache read) and 3 (web success) both set showState 1 and loadImageTexture 1 and
    /// dispose the WWW; only a fresh download is written to the cache and recorded in
    /// textureFileName. A failed cache read gives showState 0, and every other code gives showState
    /// 3.
    /// </summary>
    private void textureHandler(WWW download, float dflag, string fileName)
    {
        if (dflag == 0 || dflag == 3)
        {
            if (dflag == 3)
            {
                saveToCache(Application.persistentDataPath, string.Empty, fileName, download);

                textureFileName = FileUtils.getStoredFileName(Application.persistentDataPath, string.Empty, fileName);
            }
            download.Dispose();
            showState = 1;
            loadImageTexture = 1;
            return;
        }

        if (dflag == 1)
        {
            showState = 0;
        }
        else if (dflag == 2)
        {
            showState = 3;
        }
        else { showState = 3; }
    }

	/// <summary>
	/// Autopilot settings, filled by initAutoPilotValues or loadAutoPilotValues and persisted by
	/// saveAutoPilotValues.
	/// </summary>
	public float autoPilotOn;
	public float cyclicGyroCoef;
	
	public float defaultPlaneAutoPilotOn = 0, defaultHeliAutoPilotOn = 0;
	
	public float apLevel, levelCoef, stopCoef, autoHeight;
	public float autoAileronCoef, autoElevatorCoef, planeHoverCoef, propDampingCoef;

	public float defaultPlaneApLevel = 1, defaultHeliApLevel = 1;
	
	bool apInitFlag = false;

    /// <summary>
    /// Maps dflag to state: 5 for a failed cache read, 4 for a failed download, 7 for a cache read
    /// whose WWW is kept for loadGameObject, and 8 for a fresh download that is cached and
    /// released. Both success paths read params.txt and the second parameter lines through Context.
    /// Since state is assigned last, an exception is logged and leaves state as it was.
    /// </summary>
    private void objHandler(WWW download, float dflag, string fileName) {

	if(Context.debugFlag) Debug.Log("objHandler: start: dflag=" + dflag + " state=" + state + " flieName=" + fileName);
	if (dflag == 1) {
		state = 5;
	}
	else if (dflag == 2) {
		state = 4; 
		if(Context.debugFlag) Debug.Log("objHandler: download is NULL ");
	}
	else {
		try {  
			if (dflag == 0) {
				Context ctx = Context.getContext();
				paramLines = ctx.getFile(ctx.getAPath(), ctx.webAddress, ctx.appID, this.productIdentifier, this.productLocation, "params.txt");
				paramLines1 = ctx.getSecondParamLines(2, this);
			    state = 7;
			    
			}
		   	if(Context.debugFlag) Debug.Log("objHandler: download read for " + productIdentifier + " state= " + state + " dflag=" + dflag);
			if (dflag == 3) {
					saveToCache(Application.persistentDataPath, string.Empty, fileName, download);
					
					assetFileName = FileUtils.getStoredFileName(Application.persistentDataPath, string.Empty, fileName);
					download.Dispose();
					// Because download is cleared here, loadGameObject returns at once until
					// another read fills it.
					this.download = null;
					Context ctx = Context.getContext();
					paramLines = ctx.getFile(ctx.getAPath(), ctx.webAddress, ctx.appID, this.productIdentifier, this.productLocation, "params.txt");
					paramLines1 = ctx.getSecondParamLines(2, this);
				    state = 8;
			}				
		} 
		catch {
			if(Context.debugFlag) Debug.Log("***objHandler: bundle exeption for " + productIdentifier);			
		}
	}
		
	if(Context.debugFlag) Debug.Log("objHandler: end: dflag=" + dflag + " state=" + state + " flieName=" + fileName);		
   }

   /// <summary>
   /// Takes the asset bundle from a finished read, registers it in Context's bundle list, and loads
   /// assets by fixed names. Any name missing from the bundle leaves its field null.
   /// </summary>
   public void loadGameObject() {
    	Context ctx = Context.getContext();
    	if(download == null) {return;}
		modelBundle = download.assetBundle;
		ctx.bundleList.Add(modelBundle);

		gobj = (GameObject) modelBundle.LoadAsset("Prefab", typeof(GameObject));
    	if(gobj != null) {gobj.name = "ModelObject";}
        // The normal model plays its sound, and the crashed model below is muted.
        if (gobj != null && gobj.gameObject.GetComponent<AudioSource>() != null)
            gobj.gameObject.GetComponent<AudioSource>().mute = false;
		// Rebuilds the table from paramLines; the land flags keep their first values because of
		// flagsTaken.
		loadParams();
		gobj1 = (GameObject) modelBundle.LoadAsset("PrefabCrashed", typeof(GameObject));
	    if (gobj1 != null && gobj1.gameObject.GetComponent<AudioSource>() != null)
	            gobj1.gameObject.GetComponent<AudioSource>().mute = true;
	    
	    if(gobj1 != null && Context.debugFlag) Debug.Log("objHandler: crashed Object loaded ");
	    if(gobj1 == null && Context.debugFlag) Debug.Log("objHandler: crashed Object NOT loaded - is NULL");
	    
	    cubeMap = (Cubemap) modelBundle.LoadAsset("CubeMap", typeof(Cubemap));
	    
		intObjBase = (GameObject) modelBundle.LoadAsset("ObjectsBase", typeof(GameObject));		
		intObjAir = (GameObject) modelBundle.LoadAsset("ObjectsAir", typeof(GameObject));
	    
	    intObjWater = (GameObject) modelBundle.LoadAsset("ObjectsWater", typeof(GameObject));
		
		skyMat = (Material) modelBundle.LoadAsset("SkyMat", typeof(Material));

		state = 1;
		
		if(Context.debugFlag) Debug.Log("objHandler: download activated for " + productIdentifier + " state= " + state);

	}
	
	public IEnumerator webDownloadOrLoadFile (string url, string appID, string name, float handler){		
		download = null;
		float dflag = 0;
		string fileName = appID + "." + productIdentifier + "." + name;
		Context ctx = Context.getContext();
		
		// With deleteCache set, the cached copy is removed, which forces the web branch.
		if(ctx.deleteCache) FileUtils.DeleteFile(Application.persistentDataPath, string.Empty, fileName);
		
		url = url + "/" + productLocation + "/" + name;
			
		if (FileUtils.FileExists(Application.persistentDataPath, string.Empty, fileName)){
			if(Context.debugFlag)Debug.Log("download: ************ File Read: "+ productIdentifier  + " fname=" + fileName);
			download = new WWW ("file://" + Application.persistentDataPath + "/" + fileName);
			// dStarted counts reads in flight across items: it is raised before the yield and
			// lowered after it.
			ctx.dStarted ++;
			
			yield return download;
			ctx.dStarted --;
			
			if (download.error != null){ 
				//read file error
				Debug.Log("getWWW: read file error " + download.error);				
				FileUtils.DeleteFile(Application.persistentDataPath, string.Empty, fileName);				
				dflag = 1;
			}
			else{ 
				if(Context.debugFlag) Debug.Log("getWWW: file read with no errors ");
				dflag = 0;				 
			}					
		}
		else {		
			if(Context.debugFlag)Debug.Log("download: ######### Internet read: "+ productIdentifier + " URL=" + url);

			download = new WWW (url); 
			ctx.dStarted ++;			
			yield return download;
			ctx.dStarted --;
			

			if (download.error != null) { 
				if(Context.debugFlag)Debug.Log("download: download error=" + download.error + " id=" + productIdentifier); 
				dflag = 2;
			} 
			else {	
				if(Context.debugFlag)Debug.Log("download: COMPLETED OK "+  productIdentifier + " download bytes: " + download.bytes.Length);
				dflag = 3;	
			}
		}
			
		if (handler == 1) {
			textureHandler(download, dflag, fileName);
		}
		if (handler == 2) {
			objHandler(download, dflag, fileName);
		}
		
   }

   /// <summary>
   /// Builds the same cache name as the download coroutines; with deleteCache set, an existing file
   /// is deleted and false is returned.
   /// </summary>
   public bool fileExist(string appID, string name){
	   string s = appID + "." + productIdentifier + "." + name;
	   bool q = FileUtils.FileExists(Application.persistentDataPath, string.Empty, s);
	   if(q && Context.getContext().deleteCache) { FileUtils.DeleteFile(Application.persistentDataPath, string.Empty, s); q = false;}
	   return q;
   }

   /// <summary>
   /// Works like the web branch of webDownloadOrLoadFile but never checks or clears the cache; a
   /// success still passes dflag 3, so the handler writes the bytes to the cache.
   /// </summary>
   public IEnumerator webDownload (string url, string appID, string name, float handler){		
		download = null;
		float dflag = 0;
		string fileName = appID + "." + productIdentifier + "." + name;
		Context ctx = Context.getContext();
		
		url = url + "/" + productLocation + "/" + name;
		if(Context.debugFlag)Debug.Log("download: ######### Internet read: "+ productIdentifier + " URL=" + url);

		download = new WWW (url); 
		ctx.dStarted ++;
		
		yield return download;
		ctx.dStarted --;

		if (download.error != null) { 
			if(Context.debugFlag)Debug.Log("download: download error=" + download.error + " id=" + productIdentifier); 
			dflag = 2;
		} 
		else {	
			if(Context.debugFlag)Debug.Log("download: COMPLETED OK "+  productIdentifier + " download bytes: " + download.bytes.Length);
			dflag = 3;	
		}
		if (handler == 1) {textureHandler(download, dflag, fileName);}
		if (handler == 2) {objHandler(download, dflag, fileName);}		
   }
	
	/// <summary>
	/// Write errors are ignored, and the caller records the stored file name either way.
	/// </summary>
	void saveToCache(string appDataPath, string path, string fileName, WWW download)
	{
		try { 
			FileUtils.WriteAllBytes(appDataPath, path, fileName, download.bytes);
		} catch { }
	}

	/// <summary>
	/// Runs once per instance. A line stored under "AutoPilot" plus productIdentifier takes
	/// precedence; Unity's GetString returns an empty string when no line exists, and then the
	/// defaults for modelType 0 or 1 are applied and saved. apLevel 1 to 3 picks a preset, while
	/// other levels or model types leave the coefficients unchanged.
	/// </summary>
	public void initAutoPilotValues(){
		if (apInitFlag) {return;}
		apInitFlag = true;
		string line = PlayerPrefs.GetString("AutoPilot" + productIdentifier);
		if (line.Length > 0) {
			Debug.Log("initAutoPilotValues: line=" + line);
			// Returning here skips the defaults even when loadAutoPilotValues rejects the stored
			// line.
			loadAutoPilotValues(line);
			return;
		}
		if(modelType == 0) {
			Debug.Log("load heli default ap values as in the prog file");
			autoPilotOn = defaultHeliAutoPilotOn;
			apLevel = defaultHeliApLevel;		
			if(apLevel == 1) {levelCoef = 100; stopCoef = 100; cyclicGyroCoef = 0; autoHeight = 1;}
			if(apLevel == 2) {levelCoef = 50; stopCoef = 50; cyclicGyroCoef = 0; autoHeight = 0;}
			if(apLevel == 3) {levelCoef = 25; stopCoef = 25; cyclicGyroCoef = 100; autoHeight = 0;}
		}
		if(modelType == 1) {	
			Debug.Log("load plane default ap values as in the prog file");		
			autoPilotOn = defaultPlaneAutoPilotOn;
			apLevel = defaultPlaneApLevel;
			if(apLevel == 1) {autoAileronCoef = 50; autoElevatorCoef = 100; planeHoverCoef = 0; propDampingCoef = 0; cyclicGyroCoef = 0;}
			if(apLevel == 2) {autoAileronCoef = 50; autoElevatorCoef = 50; planeHoverCoef = 0; propDampingCoef = 0; cyclicGyroCoef = 0;} 
			if(apLevel == 3) {autoAileronCoef = 0; autoElevatorCoef = 0; planeHoverCoef = 25; propDampingCoef = 25; cyclicGyroCoef = 1;}
		}
		
		saveAutoPilotValues();
	}

	/// <summary>
	/// Accepts exactly ten tokens, in the order that saveAutoPilotValues writes them; any other
	/// count leaves the fields unchanged. A token that fails to parse becomes 0. Parsing uses the
	/// current culture, which matches the float-to-string conversion in saveAutoPilotValues.
	/// </summary>
	private void loadAutoPilotValues(string line) {
		
		Debug.Log("loadAutoPilotValues: line=" + line);
		char[] cc1 = {' '};
		string[] ss = line.Split(cc1, StringSplitOptions.RemoveEmptyEntries);
		if(ss == null) return;
		if(ss.Length != 10) return;
		float[] vv = new float[ss.Length];
		for(int k = 0; k < vv.Length; k++){
			try{
				vv[k] = float.Parse(ss[k]);
			}catch(Exception e){
				vv[k] = 0;
			}
		}
		
		autoPilotOn = vv[0];
		cyclicGyroCoef = vv[1];
		apLevel = vv[2];
		levelCoef = vv[3];
		stopCoef = vv[4];
		autoHeight = vv[5];
		autoAileronCoef = vv[6];
		autoElevatorCoef = vv[7];
		planeHoverCoef = vv[8];
		propDampingCoef = vv[9];
		
	}
	
	/// <summary>
	/// Writes ten space-separated values whose order must match the indices in loadAutoPilotValues,
	/// then saves PlayerPrefs to disk.
	/// </summary>
	public void saveAutoPilotValues(){
		string s = string.Empty;
		s = s + autoPilotOn;
		s = s + ' ' + cyclicGyroCoef;
		s = s + ' ' + apLevel;
		s = s + ' ' + levelCoef;
		s = s + ' ' + stopCoef;
		s = s + ' ' + autoHeight;
		s = s + ' ' + autoAileronCoef;
		s = s + ' ' + autoElevatorCoef;
		s = s + ' ' + planeHoverCoef;
		s = s + ' ' + propDampingCoef;
		PlayerPrefs.SetString("AutoPilot" + productIdentifier, s);
		PlayerPrefs.Save();
	}
	
}
