/*
 * Keeps a sliding window of three tiles (a left gate tile, a centre level tile and a right gate
 * tile) and rebuilds it as the player crosses a gate. load builds the window, either from scratch
 * or by reusing an edge tile of the previous SectorObject. It parents the tiles under a fresh
 * container, merges their water surfaces into one mesh and sets the gates. update finds which tile
 * holds the water object, drives the right gate from rGateFlag and degRGate, and raises loadNext
 * or loadPrev when a gate reports a crossing.
 */
using UnityEngine;

public class SectorObject {

	private Context ctx;
	private string name;

	private GameObject allTiles;
	private GameObject waterObject;
	private GameObject waterPrefab;

	public TileObject curentTile;
	private int curInd;

	public bool loadNext;
	public bool loadPrev;
	public bool sectorCompleted;

	private int numTiles = 3;
	/// <summary>
	/// The window is kept in order: index 0 is the left gate tile, 1 the level tile and 2 the right
	/// gate tile.
	/// </summary>
	public TileObject[] to = new TileObject[3];

	private int levelInd;
	public bool last;
	private string tileDefNameR = "LR-CustomGateR";
	private string tileDefNameL = "LR-CustomGateL";
	private Vector3 worldPos = new Vector3(0.0f,0.0f,0.0f);
	private Vector3 worldPosStart = new Vector3(0.0f,0.0f,0.0f);

	/// <summary>
	/// rGateFlag is 0 when idle, 1 once openRGate asks for it, and 2 after update has opened the
	/// gate, so each request is acted on once.
	/// </summary>
	public float rGateFlag;
	private float degRGate;

	private GameObject gate0;
	private GameObject gate2;
	private GateControl gc0;
	private GateControl gc2;

	public SectorObject(Vector3 wPos){
		worldPos = wPos;
		to = new TileObject[numTiles];
	}

	public SectorObject(){
		to = new TileObject[numTiles];
	}



	private static int i =0;
	/// <summary>
	/// Returns 0 on success and 1.0 when a tile fails to load or prevLevel has neither loadNext nor
	/// loadPrev set; on those early returns the previous container is kept and the gates are not
	/// touched.
	/// </summary>
	public float load(string path, string dirCode, string levelBaseName, int levelIndex, SectorObject prevLevel, GameObject waterObject) {
		float rStat = 0;
		levelInd = levelIndex;
		string tileDefName = dirCode + levelBaseName + levelInd;
		
		//Generate a meshobject from a tilemesh definition (tile profiles)
		
		if(Context.debugFlag) Debug.Log ("LevelObject: load: " + path + tileDefName);

		last = false;

		try{
			// last is set when no resource exists for the next index; for example, levelIndex 4
			// looks for levelBaseName5 under path. This lookup leaves out the dirCode prefix used
			// for tileDefName.
			TextAsset newTileObject = (TextAsset )Resources.Load(path + "/" + levelBaseName + (levelInd+1), typeof(TextAsset) );
			if(newTileObject == null) last = true;
		}catch(System.Exception){

		}

		allTiles = new GameObject();
		allTiles.name = "Tiles";
		string waterObjectName = path + "/WaterTemplate";

		//If no previous tiles then init
		if(prevLevel == null){
			// On a fresh start, to[0] anchors at worldPos and each following tile attaches at the
			// exit of the one before it.
			worldPosStart = worldPos;
			
			to[1] = loadTile(path, tileDefName); 

			if(to[1] == null){
				if(Context.debugFlag) Debug.Log ("LevelObject: load: to[1]: failed to load " + tileDefName);
				return 1.0f;
			}

			to[0] = loadTile(path, to[1].getLGateName()); 

			to[2] = loadTile(path, to[1].getRGateName()); 

			if(to[0] == null){
				if(Context.debugFlag) Debug.Log ("LevelObject: load: to[0]: failed to load " + tileDefNameR);
				return 1.0f;
			}
			if(to[2] == null){
				if(Context.debugFlag) Debug.Log ("LevelObject: load: to[2]: failed to load " + tileDefNameR);
				return 1.0f;
			}

			to[0].setWorldPos(worldPos);
			to[1].attachAtPos(to[0].getExitPos());
			to[2].attachAtPos(to[1].getExitPos());

		}else{
			
			// Moving forward, the old right gate tile becomes the new left tile where it already
			// stands, so only the new centre and right tiles are loaded and attached after it.
			worldPosStart = prevLevel.worldPosStart;
			if(prevLevel.loadNext){
				to[0] = prevLevel.to[2];
				to[1] = loadTile(path, tileDefName); 
				if(to[1] == null){
					if(Context.debugFlag) Debug.Log ("LevelObject: load: to[1]: failed to load " + tileDefName);
					return 1.0f;
				}
				to[2] = loadTile(path, to[1].getRGateName()); 
				if(to[2] == null){
					if(Context.debugFlag) Debug.Log ("LevelObject: load: to[2]: failed to load " + tileDefNameR);
					return 1.0f;
				}

				to[1].attachAtPos(to[0].getExitPos());
				to[2].attachAtPos(to[1].getExitPos());

			}else if(prevLevel.loadPrev){
				// Moving backward, the old left gate tile becomes the new right tile, and the
				// newly loaded tiles have to be placed so that they end at its entry.
				to[2] = prevLevel.to[0];
				to[1] = loadTile(path, tileDefName); 
				if(to[1] == null){
					if(Context.debugFlag) Debug.Log ("LevelObject: load: to[1]: failed to load " + tileDefName);
					return 1.0f;
				}
				to[0] = loadTile(path, to[1].getLGateName()); 
				if(to[0] == null){
					if(Context.debugFlag) Debug.Log ("LevelObject: load: to[0]: failed to load " + tileDefNameR);
					return 1.0f;
				}

				to[1].attachAtPos(to[0].getExitPos());

				// to[0] is shifted by the difference between to[2]'s entry and to[1]'s exit, then
				// to[1] is reattached. For example, an exit at x=30 and an entry at x=20 move
				// to[0] by -10.
				to[0].setWorldPos(to[0].getWorldPos() - to[1].getExitPos() + to[2].getEntryPos()); 
				to[1].attachAtPos(to[0].getExitPos());


			}else{
				return 1.0f;
			}

		}
		to[0].organize();
		to[1].organize();
		to[2].organize();
		// The reused tile is given to the new container here, before the previous container is
		// destroyed further down.
		to[0].setParent(allTiles);
		to[1].setParent(allTiles);
		to[2].setParent(allTiles);

		if(waterObject != null)
			combineMeshes(worldPosStart,allTiles, waterObject);

		i++;
		// The flags are cleared so that the new sector starts with no pending move.
		loadNext = false;
		loadPrev = false;

		if(prevLevel != null){
			GameObject.Destroy(prevLevel.allTiles);
		}

		gate0 = to[0].getGateObject ();
		gate2 = to[2].getGateObject ();
		// gate0 has its left side closed and its right side open; gate2 mirrors this.
		if(gate0 != null){
			gc0 = gate0.GetComponent<GateControl>();
			gc0.closeLGate();
			gc0.openRGate();
		}
		if(gate2 != null){
			gc2 = gate2.GetComponent<GateControl>();
			gc2.closeRGate();
			gc2.openLGate();
		}
		return rStat;
	}

	public void openRGate(){
		if(rGateFlag == 0.0f){
			rGateFlag = 1.0f;
		}

	}
	public void rotateRGate(float r1){
		degRGate = r1;
	}

	public void update(){
		updateCurrentTile();
		// Gate handling only runs while the water object sits on one of the three tiles.
		if(curentTile == null) return;

		if(gate0 == null){
			gate0 = to[0].getGateObject ();
		}
		if(gate2 == null){
			gate2 = to[2].getGateObject ();
		}
		if((rGateFlag == 1.0f) && (gate2 != null)){
			rGateFlag = 2.0f;
			gc2 = gate2.GetComponent<GateControl>();
			float rot = 0.0f;
			if(gc2 != null) { 
				gc2.openRGate();
			}			
		}
		// While degRGate is positive, it is reapplied on every update call rather than once.
		if((degRGate > 0) && (gate2 != null)){

			gc2 = gate2.GetComponent<GateControl>();
			if(gc2 != null){ 
				gc2.rotRGate(degRGate); 
			}

		}

		if(gate0 != null){
			
			// Gate state is cleared after being read when positive, so each crossing is reported
			// once. State 1 on the left gate requests the previous sector; state 2 on the right
			// gate requests the next one.
			if(gate0 == curentTile.tile ){
				gc0 = gate0.GetComponent<GateControl>();
				float state = 0.0f;
				if(gc0 != null) { 
					state = gc0.getGateState();
					if(state > 0.0f) gc0.clearGateState();
				}

				if(state == 1.0f){
					loadPrev = true;
				}else	if(state == 2.0f){
				}
			
			}else if((gate2 != null) && (gate2.gameObject == curentTile.tile)){


				GateControl gc;
				gc = gate2.GetComponent<GateControl>();
				float state = 0.0f;
				if(gc != null) { 
					state = gc.getGateState();
					if(state > 0.0f) gc.clearGateState();
				}

				if(state == 1.0f){
				}else	if(state == 2.0f){
					loadNext = true;
				}
			}else{
				//Check for not in the tile middle
				loadNext = false;
				loadPrev = false;
			}

		}

	}
	//Set WaterObject used for the tile position
	public void setWaterObject(GameObject watObject){
		waterObject = watObject;

	}

	public TileObject getCurentTile(){
		return curentTile;
	}
	//Get the tile associated with the watep
	public void updateCurrentTile(){
		// The tile is matched by the name of the water object's grandparent. If several tiles
		// match, the later index wins, and the search stops at the first empty slot.
		if(waterObject == null) return;
		GameObject pp = null;
		curentTile = null;
		  pp = waterObject.transform.parent.gameObject;
		if(pp != null){
			if(pp.transform.parent != null){
				pp = pp.transform.parent.gameObject;
			}else{
				pp = null;
			}
			if(pp != null) {
				for(int i =0; i < to.Length;i++){
					if(to[i] == null) break;
					TileObject  tp = to[i].getTileByName(pp.name);
					if(tp != null )  {
						curInd = i;
						curentTile = tp;
					}
				}
			}
		}

	}

	private TileObject loadTile(string path, string name){
		TileObject t = new TileObject(name);
		// A nonzero status from TileObject.load counts as failure and yields null.
		if(t.load(path) != 0){
			return null;
		}
		t.organize();
		return t;
	}

	public void combineMeshes(Vector3 meshPos, GameObject from, GameObject to){

		// from is moved to y = -meshPos.y while the world matrices are captured, so meshPos.y 2
		// puts it at y -2; its position is restored at the end.
		Vector3 pos = from.transform.position;
		Vector3 temp = pos;
		pos.y = -meshPos.y;
		from.transform.position = pos;

		int i = 0;
		int count = 0;
		// The first pass only counts the child MeshFilters named WaterSurface to size the combine
		// array; the second pass fills the array in the same order.
		MeshFilter[] meshFilters = from.GetComponentsInChildren<MeshFilter>();
		i = 0;
		for ( ; i < meshFilters.Length ; ++i) {
			if(meshFilters[i].name.CompareTo("WaterSurface") == 0){
				count++;
			}
		}
		CombineInstance[] combine = new CombineInstance[count];
		
		i = 0;
		int j = 0;
		while (i < meshFilters.Length) {
			if(meshFilters[i].name.CompareTo("WaterSurface") == 0){
				combine[j].mesh = meshFilters[i].sharedMesh;
				combine[j].transform = meshFilters[i].transform.localToWorldMatrix;
				// Source water renderers are hidden so that only the merged mesh on the target is
				// drawn.
				meshFilters[i].gameObject.GetComponent<Renderer>().enabled = false;
				j++;
			}
			
			i++;
			
		}
		
		// Create a new mesh on the target object, destroying the one it replaces
		Object.Destroy(to.transform.GetComponent<MeshFilter>().mesh);
		to.transform.GetComponent<MeshFilter>().mesh = new Mesh();
		
		// Combine meshes
		to.transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		to.transform.gameObject.active = true;

		from.transform.position = temp;

	}

}
