/*
 * Builds track tiles from prefabs under Unity Resources and fits them end to end. The constructor
 * parses a name into several parts: a two-letter type code, a separator character, a file part,
 * and an optional vertical step after a space. From these it derives the tile type, its three
 * allowed successor types and its category. load then does one of two things. It either
 * instantiates one prefab and measures its four edge midpoints from the Floor1x1sq renderer
 * bounds, or, for a file part containing Custom, reads a text list of child names and loads and
 * chains those children. The placement and entry/exit queries recurse into children for composites
 * and use tile or the child array, so load must succeed before they are called.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.IO;
using System.Globalization;

public class TileObject
{
	/// <summary>
	/// tileState starts at ERR_INIT, and load stores one of the other codes when it fails.
	/// </summary>
	public enum TileState {ERR_INIT = -1, ERR_LOAD = -2, ERR_SIZE = -3, ERR_COMP=-4};
	/// <summary>
	/// type holds one of these as an int. The constructor picks it from the first two characters of
	/// the name and uses BAD for any other prefix.
	/// </summary>
	public enum TileType {DU,UD,LR,RL,UR,UL,DR,DL,LD,RD,LU,RU,BAD};
	/// <summary>
	/// VER covers DU and UD, HOR covers LR and RL, and COR covers the eight two-letter turns. BAD1
	/// remains only when the prefix is unknown.
	/// </summary>
	public enum TileType1 {VER,HOR,COR,BAD1};
	public string name = "BD_111";
	public string objectName;
	public string filename = "none";
	public int type;
	/// <summary>
	/// Three TileType ints that may follow this tile: the straight leaving the same side first,
	/// then two turns. For example, LR gives {LR, RU, RD}.
	/// </summary>
	public int[] nextType;
	public int type1;
	/// <summary>
	/// Set only by a successful composite load. While true, most members delegate to the child
	/// array instead of using tile.
	/// </summary>
	public bool composite;
	public int tileState = (int)TileState.ERR_INIT;
	/// <summary>
	/// Edge midpoints relative to the tile origin, filled by load: index 0 is the +z edge, 1 is +x,
	/// 2 is -z and 3 is -x.
	/// </summary>
	public UnityEngine.Vector3[] lPos = new Vector3[4];
	/// <summary>
	/// World positions of the four lPos points. Only attachAtPos refreshes them.
	/// </summary>
	public UnityEngine.Vector3[] wPos = new Vector3[4];
	public Vector3 worldPos;
	public Object tileObject;
	/// <summary>
	/// Flattened leaf tiles, filled by organize and searched first by getTileByName.
	/// </summary>
	public TileObject [] tileObjects;
	public GameObject tile;
	public GameObject[] tiles;
	/// <summary>
	/// Number after the first space in the name, or 0 if it does not parse. attachAtPos adds it to
	/// the entry height so a tile can sit above or below the previous exit.
	/// </summary>
	public float stepY;
	public float direction = 1.0f;
	/// <summary>
	/// Index of the child that held the last match found by getTileByName on a composite.
	/// </summary>
	public int curInd = -1;
	/// <summary>
	/// Children of a composite in chain order, numTiles entries. Each child's entry follows the
	/// previous child's exit.
	/// </summary>
	private TileObject[] to;
	private string[] tn;
	public int numTiles;
	public TileObject curTile;
	/// <summary>
	/// Shared by all instances; gives each instantiated prefab a zero-padded prefix such as 007_.
	/// Past 999 the prefix simply grows longer.
	/// </summary>
	public static int count=0;
	private float camMode;
	private bool destroyed;

	/// <summary>
	/// Multiplied into the local scale of the prefab's Tile and TileObjects children. A scale line
	/// read by readResourceText can replace it.
	/// </summary>
	public Vector3 scaleVector = new Vector3(2f,2.0f,2f);
	/// <summary>
	/// Defaults, replaced by LGate= and RGate= lines in a list file read by this instance.
	/// </summary>
	private string lGateName = "LR-CustomGateL";
	private string rGateName = "LR-CustomGateR";
	private GameObject gateObject;

	/// <summary>
	/// Example: "LR-Hor1 0.5" gives stepY 0.5, name "LR-Hor1", filename "Hor1", type LR, nextType
	/// {LR, RU, RD} and type1 HOR. A null name, or one shorter than four characters, becomes
	/// BD_none and so maps to BAD.
	/// </summary>
	public TileObject(string name)
	{
		if(name == null){
			name = "BD_none";
		}
		name = name.Trim();
		if(name.Length<4){
			name = "BD_none";
		}
		// Only single spaces split the name. "LR-Hor1  0.5" yields an empty second part, which
		// fails to parse and leaves stepY at 0.
		char[] sep={' '};
		string[] tileParts = name.Split(sep);
		if(tileParts.Length>1){
			try{
				stepY =  (float.Parse(tileParts[1], CultureInfo.InvariantCulture));
			}catch(System.Exception ex){
				stepY = 0;
			}

		}
		name  = tileParts[0];
		// Checked again because the first part alone can be short. "AB 1" passes the first check
		// but leaves "AB". The four-character minimum keeps Substring(0,2) and Substring(3) in
		// range.
		if(name.Length<4){
			name = "BD_none";
		}
		// The test ignores case, so "&c1" anywhere in the name also sets camMode to 1.
		if(name.ToUpper().Contains("&C1")){
			camMode = 1;
		}else{
			camMode = 0;
		}
		if(Context.debugFlag)         
			Debug.Log("name="+name+ " camMode="+camMode);
		this.name = name;
		string typeName = name.Substring(0,2);
		// The character at index 2 is skipped as a separator. For example, "BD_none" gives the
		// file part "none".
		filename = name.Substring(3);

		// With no matching prefix, nextType keeps its zeros and type1 stays BAD1.
		nextType = new int[3];
		type1 = (int)TileType1.BAD1;
		// Turns share successors with the straight that leaves the same side. UR, DR and LR all
		// allow LR, RU and RD.
		if(typeName.CompareTo("DU")==0)
		{
			type = (int)TileType.DU;
			direction = 1.0f;
			nextType[0] = (int)TileType.DU;
			nextType[1] = (int)TileType.UR;
			nextType[2] = (int)TileType.UL;
			type1 = (int)TileType1.VER;
		}else if(typeName.CompareTo("UD")==0)
		{
			type = (int)TileType.UD;
			direction = -1.0f;
			nextType[0] = (int)TileType.UD;
			nextType[1] = (int)TileType.DR;
			nextType[2] = (int)TileType.DL;
			type1 = (int)TileType1.VER;
		}else if(typeName.CompareTo("LR")==0)
		{
			type = (int)TileType.LR;
			direction = 1.0f;
			nextType[0] = (int)TileType.LR;
			nextType[1] = (int)TileType.RU;
			nextType[2] = (int)TileType.RD;
			type1 = (int)TileType1.HOR;
		}else if(typeName.CompareTo("RL")==0)
		{
			type = (int)TileType.RL;
			direction = -1.0f;
			nextType[0] = (int)TileType.RL;
			nextType[1] = (int)TileType.LU;
			nextType[2] = (int)TileType.LD;
			type1 = (int)TileType1.HOR;
		}else if(typeName.CompareTo("UR")==0)
		{
			type = (int)TileType.UR;
			direction = 1.0f;
			nextType[0] = (int)TileType.LR;
			nextType[1] = (int)TileType.RU;
			nextType[2] = (int)TileType.RD;
			type1 = (int)TileType1.COR;
		}else if(typeName.CompareTo("UL")==0)
		{
			type = (int)TileType.UL;
			direction = 1.0f;
			nextType[0] = (int)TileType.RL;
			nextType[1] = (int)TileType.LU;
			nextType[2] = (int)TileType.LD;
			type1 = (int)TileType1.COR;
		}else if(typeName.CompareTo("DR")==0)
		{
			type = (int)TileType.DR;
			direction = -1.0f;
			nextType[0] = (int)TileType.LR;
			nextType[1] = (int)TileType.RU;
			nextType[2] = (int)TileType.RD;
			type1 = (int)TileType1.COR;
		}else if(typeName.CompareTo("DL")==0)
		{
			type = (int)TileType.DL;
			direction = -1.0f;
			nextType[0] = (int)TileType.RL;
			nextType[1] = (int)TileType.LU;
			nextType[2] = (int)TileType.LD;
			type1 = (int)TileType1.COR;
		}else if(typeName.CompareTo("LD")==0)
		{
			type = (int)TileType.LD;
			direction = -1.0f;
			nextType[0] = (int)TileType.UD;
			nextType[1] = (int)TileType.DR;
			nextType[2] = (int)TileType.DL;
			type1 = (int)TileType1.COR;
		}else if(typeName.CompareTo("RD")==0)
		{
			type = (int)TileType.RD;
			direction = 1.0f;
			nextType[0] = (int)TileType.UD;
			nextType[1] = (int)TileType.DR;
			nextType[2] = (int)TileType.DL;
			type1 = (int)TileType1.COR;
		}else if(typeName.CompareTo("LU")==0)
		{
			type = (int)TileType.LU;
			direction = -1.0f;
			nextType[0] = (int)TileType.DU;
			nextType[1] = (int)TileType.UR;
			nextType[2] = (int)TileType.UL;
			type1 = (int)TileType1.COR;
		}else if(typeName.CompareTo("RU")==0)
		{
			type = (int)TileType.RU;
			direction = 1.0f;
			nextType[0] = (int)TileType.DU;
			nextType[1] = (int)TileType.UR;
			nextType[2] = (int)TileType.UL;
			type1 = (int)TileType1.COR;
		}
		else
		{
			type = (int)TileType.BAD;
		 }


		if(typeName.CompareTo("LR")==0 && Context.debugFlag)         
			Debug.Log("TileObject construct - it is LR");
		if(Context.debugFlag) 
			Debug.Log("TileObject construct type="+type+" type1="+type1);
 
	}

	//camMode
	public float getCamMode()
	{
		return camMode;
	}
	/// <summary>
	/// A null parent is ignored. A composite reparents each child recursively. A leaf needs a
	/// loaded tile.
	/// </summary>
	public void setParent(GameObject obj)
	{
		if(obj == null)
			return;
		if(composite)
		{
			for(int i=0;i<numTiles;i++)
			{
				to[i].setParent(obj);
			}
		}else{
			tile.transform.parent = obj.transform;
		}
	}
	/// <summary>
	/// Object.Destroy removes the GameObject at the end of the frame. Composites destroy every
	/// child recursively before marking themselves destroyed.
	/// </summary>
	public void Destroy()
	{


		if(composite)
		{
			for(int i=0;i<numTiles;i++)
			{
				to[i].Destroy();
			}
		}else{
			Object.Destroy(tile);
			tile=null;
		}
		destroyed = true;
	}

	/// <summary>
	/// Destroys children 0 through k of a composite, clamping k to the last index. With 5 children
	/// and k=9, k becomes 4 and all five go, which also marks the composite destroyed. A leaf
	/// ignores k and destroys its tile.
	/// </summary>
	public void Destroy(int k)
	{
		if(k>numTiles-1){
			k = numTiles-1;
		}
		if(composite)
		{
			for(int i=0;i<=k;i++)
			{
				to[i].Destroy();
			}
			if(k==numTiles-1){
				destroyed = true;
			}

		}else{
			Object.Destroy(tile);
			destroyed = true;
			tile=null;
		}
	}

	public bool isDestroyed()
	{
		return destroyed;
	}




	/// <summary>
	/// Looks in three places in turn. First it compares the parsed tile names in tileObjects. If
	/// none matches, a composite searches its children recursively, and a leaf compares objectName,
	/// the counter-prefixed instance name. A composite hit stores the child index in curInd and
	/// adopts the match's GameObject as tile.
	/// </summary>
	public  TileObject getTileByName(string name1)
	{
		if(name1 == null)
			return null;

		if(tileObjects != null){
			for(int i=0;i<tileObjects.Length;i++){
				if(tileObjects[i].name.CompareTo(name1)==0){
					return tileObjects[i];
				}
			}
		}
		if(composite)
		{
			curTile = null;
			for(int i=0;i<numTiles;i++)
			{
				curTile = to[i].getTileByName(name1);
				if(curTile != null){
					curInd = i;
					tile = (curTile.tile);
					return curTile;
				}
			}
			return null;
		}
		else
		{
			if(objectName.CompareTo(name1)==0)
				return this;
			else
				return null;
		}
	}
	/// <summary>
	/// Expands a name into leaf tile names by reading list files recursively, without loading
	/// prefabs. Reading a list also applies its gate and scale lines to this instance. A missing or
	/// empty list contributes nothing, so the result can be null.
	/// </summary>
	public string[] readTileNames(string path, string tileName)
	{
		string[] list = null;
		string filename = tileName.Substring(3);

		string respath = path + "/"+filename;
		if(Context.debugFlag) Debug.Log("TileObject: load: filename="+filename);
		// The file part must be longer than six characters: "CustomLevel1" is a list, while
		// "Custom" alone is treated as a plain prefab name.
		if(filename.Length>6 && filename.Contains("Custom")) // this is composite file
		{
			string[] list1 = null;
			string[] list2 = readResourceText(respath);
			if(list2 != null){
				for(int i=0;i<list2.Length;i++){
					string[] list3 = null;
					list3 = readTileNames(path, list2[i]);
					list1 = addArray(list1, list3);
				}
			}
			return list1;
		}else{ // regular file name
			list = new string[1];
			list[0] = tileName;
			return list;
		}
	}
	/// <summary>
	/// Concatenates a1 then a2 into a new array. If either argument is null or empty, the other
	/// argument is returned as it is, and two nulls give null.
	/// </summary>
	static string[] addArray(string[] a1, string[] a2)
	{
		if(a2==null)
			return a1;
		if(a1==null)
			return a2;
		if(a2.Length==0)
			return a1;
		if(a1.Length==0)
			return a2;
		string[] l = new string[a1.Length+a2.Length];
		for(int i=0;i<l.Length;i++){
			if(i<a1.Length){
				l[i] = a1[i];
			}else{
				l[i] = a2[i-a1.Length];
			}
		}
		return l;
	}
	/// <summary>
	/// Same concatenation rule as addArray, applied to tiles.
	/// </summary>
	static TileObject[] addArray1(TileObject[] a1, TileObject[] a2)
	{
		if(a2==null)
			return a1;
		if(a1==null)
			return a2;
		if(a2.Length==0)
			return a1;
		if(a1.Length==0)
			return a2;
		TileObject[] l = new TileObject[a1.Length+a2.Length];
		for(int i=0;i<l.Length;i++){
			if(i<a1.Length){
				l[i] = a1[i];
			}else{
				l[i] = a2[i-a1.Length];
			}
		}
		return l;

	}

	/// <summary>
	/// Depth-first list of leaf tiles in chain order, with a nested composite's leaves appearing in
	/// its place.
	/// </summary>
	public TileObject[] getAllTileObjects()
	{
		TileObject[] list = null;
		TileObject[] list1 = null;

		if(composite){
			for(int i=0;i<numTiles;i++){
				list1 = to[i].getAllTileObjects();
				list = addArray1(list, list1);

			}
		}else{
			list = new TileObject[1];
			list[0] = this;
		}
		return list;
	}

	/// <summary>
	/// Call after load. Caches the leaf list and takes the GameObject of the first leaf whose
	/// parsed name contains Gate. If no leaf matches, gateObject is left unchanged.
	/// </summary>
	public void organize()
	{
		tileObjects = getAllTileObjects();
		if (tileObjects == null)
			return;
		for(int i=0;i<tileObjects.Length;i++)
		{
			if(tileObjects[i].name.Contains("Gate"))
			{
				gateObject = tileObjects[i].tile;
				break;
			}
		}
	}
	public GameObject getGateObject()
	{
		return gateObject;
	}
	/// <summary>
	/// Returns 0 on success or a negative code. A composite reads its list, loads each child, and
	/// chains each child's entry to the previous child's exit. Every child gets this tile's
	/// scaleVector, which a "scale" line in the list sets.
	/// </summary>
	public float load(string path)
	{
		string respath = path + "/"+filename;

		if(Context.debugFlag) Debug.Log("TileObject: load: filename="+filename);
		if(filename.Length>6 && filename.Contains("Custom")) // this is composite file
		{
			if(Context.debugFlag) Debug.Log("TileObject: custom tile file!");
			// The list is read before any child is created, so a scale line here changes
			// scaleVector before it is copied into the children.
			tn = readResourceText(respath);
			if(tn != null)
			{
				// numTiles counts only the plain lines returned. A missing or empty list returns
				// -6 instead.
				numTiles = tn.Length;
				to =  new TileObject[numTiles];
				to[0] = new TileObject(tn[0]);
				to[0].scaleVector = scaleVector;
				float rs =0;
				rs = to[0].load(path);
				if(rs<0){
					tileState = (int)TileState.ERR_COMP;
					return (float)TileState.ERR_COMP;
				}
				// The first child sits at the origin and each later child is attached to its
				// predecessor's exit. The whole chain is laid out here and later moved by
				// setWorldPos.
				to[0].setWorldPos(new Vector3(0.0f,0.0f,0.0f));
				for(int i=1;i<numTiles;i++)
				{
					to[i] = new TileObject(tn[i]);
					to[i].scaleVector = scaleVector;
					rs = to[i].load(path);
					if(rs<0){
						
						tileState = (int)TileState.ERR_COMP;
						if(Context.debugFlag) Debug.Log("Composite: ERROR Load tile name="+ tn[i]);
						return (float)TileState.ERR_COMP;

					}
					to[i].attachAtPos(to[i-1].getExitPos());
				}
			}else{
				return -6.0f;
			}
			destroyed = false;
			// composite is set only after every child has loaded.
			composite=true;
			return 0.0f;
		}else{ // regular file name

			// The as-cast yields null both for a missing asset and for a non-GameObject asset, and
			// either leads to ERR_LOAD.
			tileObject =  Resources.Load(respath) as GameObject;
			if(tileObject != null){
				// Identity rotation at the origin keeps the measured extents aligned with local x
				// and z.
				tile=(GameObject)Object.Instantiate (tileObject, new Vector3( 0.0f,0.0f,0.0f), Quaternion.identity);
				// A vertical tile built from a Hor prefab turns its Tile and TileObjects children
				// about y: -90 degrees for DU and +90 for UD.
				if(type1==(int)TileType1.VER && (filename.StartsWith("Hor"))) // rotate HOR tile
				{
					float degree = 90.0f;
					if(type==(int)TileType.DU)
					{
						degree = -90.0f;
					}
					if(type==(int)TileType.UD)
					{
						degree = 90.0f;
					}
					GameObject tilePart  = tile.transform.Find("Tile")?.gameObject;
					if(tilePart!=null)
						tilePart.transform.Rotate(0,degree,0);
					tilePart  = tile.transform.Find("TileObjects")?.gameObject;
					if(tilePart!=null)
						tilePart.transform.Rotate(0,degree,0);
				}else{

				}



				GameObject tileObj  = tile.transform.Find("Tile")?.gameObject;

				if(tileObj != null)
				{
					tileObj.transform.localScale = Vector3.Scale(tileObj.transform.localScale,scaleVector);
				}
				tileObj = tile.transform.Find("TileObjects")?.gameObject;
				if( tileObj!=null){
					tileObj.transform.localScale = Vector3.Scale(tileObj.transform.localScale,scaleVector);
				}


				// In car mode the Water child's BoxCollider stops being a trigger and its
				// FluidVolume component is disabled.
				if(Context.mTYPE == Context.M_CAR)
				{
					tileObj = tile.transform.Find("Tile/Water")?.gameObject;
					if( tileObj!=null){
						BoxCollider bc = tileObj.GetComponent<BoxCollider>();
						if(bc != null)
						{
							bc.isTrigger = false;
						}
						FluidVolume fv =  tileObj.GetComponent<FluidVolume>();
						if(fv != null)
							fv.enabled = false;
					}

				}




				// "D"+3 forms the format "D3", so a count of 7 becomes "007".
				string id = count.ToString("D"+3);count++;
				tile.name = id + "_" + name;
				objectName = tile.name;

				UnityEngine.Bounds b;
				b = new UnityEngine.Bounds();
				bool bbox_found=false;
				Vector3 bminus = new Vector3(0f,0f,0f);
				Vector3 bplus = new Vector3(0f,0f,0f);
				tileObj = tile.transform.Find("Tile")?.gameObject;
				if(tileObj == null){
					tileState = (int)TileState.ERR_SIZE;
					return (float)TileState.ERR_SIZE;
				}
				// If several children are named Floor1x1sq, the last one's bounds are used.
				foreach(Transform child in tileObj.transform)
				{
					if(child.name.CompareTo("Floor1x1sq")==0)
					{
						// Renderer.bounds is a world-space box, so the extents already include
						// scaleVector and the rotation above.
						b = child.gameObject.GetComponent<Renderer>().bounds;  
						bbox_found =true;
					}
				}
				if(bbox_found)
				{
					for(int i=0;i<4;i++){
						lPos[i] = new Vector3( 0.0f,0.0f,0.0f);
						wPos[i] = new Vector3( 0.0f,0.0f,0.0f);
					}
					// Only the horizontal half-sizes are used. Extents (3, 0.1, 4) give lPos
					// (0,0,4), (3,0,0), (0,0,-4) and (-3,0,0).
					lPos[0].z = b.extents.z;
					lPos[1].x = b.extents.x;
					lPos[2].z = -b.extents.z;
					lPos[3].x = -b.extents.x;
				}else{
					tileState = (int)TileState.ERR_SIZE;
					return (float)TileState.ERR_SIZE;
				}

			}else{
				if(Context.debugFlag) Debug.Log("TileObject: load failed - tile prefab not found: " + respath +" *****************");
				tileState = (int)TileState.ERR_LOAD;
				return -1.0f;
			}

		}
		destroyed = false;
		return 0.0f;
	}

	/// <summary>
	/// Returns a default name whose prefix the constructor maps back to the same type, so new
	/// TileObject(genNextName(t)) has type t. Unknown values give "BAD".
	/// </summary>
	public static string genNextName(int type)
	{
		string name = "BAD";
		if(type == (int)(TileType.DU))
		{
			name="DU-Ver1";
		}
		if(type == (int)(TileType.UD))
		{
			name="UD-Ver1";
		}
		if(type == (int)(TileType.LR))
		{
			name="LR-Hor1";
		}
		if(type == (int)(TileType.RL))
		{
			name="RL-Hor1";
		}
		if(type == (int)(TileType.UR))
		{
			name="UR-NWCorner1";
		}
		if(type == (int)(TileType.UL))
		{
			name="UL-NECorner1";
		}
		if(type == (int)(TileType.DR))
		{
			name="DR-SWCorner1";
		}
		if(type == (int)(TileType.DL))
		{
			name="DL-SECorner1";
		}
		if(type == (int)(TileType.LD))
		{
			name="LD-NWCorner1";
		}
		if(type == (int)(TileType.RD))
		{
			name="RD-NECorner1";
		}
		if(type == (int)(TileType.LU))
		{
			name="LU-SWCorner1";
		}
		if(type == (int)(TileType.RU))
		{
			name="RU-SECorner1";
		}
		return name;
	}
	/// <summary>
	/// A composite places its first child at inPos and re-chains every later child onto its
	/// predecessor's exit. A leaf moves only its transform, so its wPos keeps the earlier values.
	/// </summary>
	public void setWorldPos(Vector3 inPos)
	{
		worldPos = inPos;
		if(composite)
		{
			to[0].setWorldPos(inPos);
			for(int i=1;i<numTiles;i++)
			{
				to[i].attachAtPos(to[i-1].getExitPos());
			}

		}else{
			tile.transform.position = worldPos;
		}

	}
	/// <summary>
	/// A composite returns its first child's stored worldPos, while a leaf reads its live
	/// transform.
	/// </summary>
	public Vector3 getWorldPos()
	{
		if(composite){
			return to[0].worldPos;
		}else{
			return tile.transform.position;
		}

	}
	/// <summary>
	/// Moves the tile so its current exit lands on toPos: new origin = origin - exit + toPos. For
	/// example, origin (0,0,0), exit (0,0,4) and toPos (10,0,0) give origin (10,0,-4).
	/// </summary>
	public void attachToPos(Vector3 toPos)
	{
		if(composite)
		{
			worldPos = to[0].worldPos;
		}else{
			 worldPos = tile.transform.position;
		}

		if(Context.debugFlag) Debug.Log("111---------------------------------worldpos="+worldPos);
		setWorldPos(worldPos-getExitPos()+toPos);
		if(Context.debugFlag) Debug.Log("222---------------------------------worldpos="+worldPos);
	}
	/// <summary>
	/// Puts the entry edge on inPos raised by stepY, then recomputes wPos. The entry index matches
	/// getEntryPos. For example, LR with lPos[3]=(-3,0,0), inPos (10,1,0) and stepY 0.5 gives
	/// origin (13,1.5,0).
	/// </summary>
	public void attachAtPos(Vector3 inPos)
	{
		if(composite)
		{
			to[0].attachAtPos(inPos);
			for(int i=1;i<numTiles;i++)
			{
				to[i].attachAtPos(to[i-1].getExitPos());
			}
			return;
		}
		// BAD keeps a zero offset, so the origin goes to inPos.
		Vector3 pointToUse = new Vector3( 0.0f,0.0f,0.0f);
		if(type  == (int)(TileType.DU))
		{
			pointToUse = lPos[2];
		}
		if(type  == (int)(TileType.UD))
		{
			pointToUse = lPos[0];
		}
		if(type  == (int)(TileType.LR))
		{
			pointToUse = lPos[3];
		}
		if(type  == (int)(TileType.RL))
		{
			pointToUse = lPos[1];
		}
		if(type  == (int)(TileType.UR))
		{
			pointToUse = lPos[2];
		}
		if(type  == (int)(TileType.UL))
		{
			pointToUse = lPos[2];
		}
		if(type  == (int)(TileType.DR))
		{
			pointToUse = lPos[0];
		}
		if(type  == (int)(TileType.DL))
		{
			pointToUse = lPos[0];
		}
		if(type  == (int)(TileType.LD))
		{
			pointToUse = lPos[1];
		}
		if(type  == (int)(TileType.RD))
		{
			pointToUse = lPos[3];
		}
		if(type  == (int)(TileType.LU))
		{
			pointToUse = lPos[1];
		}
		if(type  == (int)(TileType.RU))
		{
			pointToUse = lPos[3];
		}
		// inPos is a struct copy, so the caller's vector is not changed.
		inPos.y = inPos.y + stepY;
		worldPos = inPos - pointToUse;
		tile.transform.position = worldPos;
		for(int i=0;i<4;i++)
		{
			wPos[i] = worldPos + lPos[i];
		}
	}
	/// <summary>
	/// Returns the fixed world axis lying along the exit edge: x when the tile leaves through a z
	/// side, z when it leaves through an x side. BAD also returns x. A composite asks its last
	/// child.
	/// </summary>
	public Vector3 getExitAxis()
	{
		if(composite)
		{
			return to[numTiles-1].getExitAxis();
		}
		Vector3 vx = new Vector3(1.0f,0.0f,0.0f);
		Vector3 vz = new Vector3(0.0f,0.0f,1.0f);
		if(type  == (int)(TileType.DU))
		{
			return vx;
		}
		if(type  == (int)(TileType.UD))
		{
			return vx;
		}
		if(type  == (int)(TileType.LR))
		{
			return vz;
		}
		if(type  == (int)(TileType.RL))
		{
			return vz;
		}
		if(type  == (int)(TileType.UR))
		{
			return vz;
		}
		if(type  == (int)(TileType.UL))
		{
			return vz;
		}
		if(type  == (int)(TileType.DR))
		{
			return vz;
		}
		if(type  == (int)(TileType.DL))
		{
			return vz;
		}
		if(type  == (int)(TileType.LD))
		{
			return vx;
		}
		if(type  == (int)(TileType.RD))
		{
			return vx;
		}
		if(type  == (int)(TileType.LU))
		{
			return vx;
		}
		if(type  == (int)(TileType.RU))
		{
			return vx;
		}
		return vx;
	}

	/// <summary>
	/// Returns the axis lying along the entry edge, using the same rule as getExitAxis. A composite
	/// asks its first child.
	/// </summary>
	public Vector3 getEntryAxis()
	{
		if(composite)
		{
			return to[0].getEntryAxis();
		}
		Vector3 vx = new Vector3(1.0f,0.0f,0.0f);
		Vector3 vz = new Vector3(0.0f,0.0f,1.0f);
		if(type  == (int)(TileType.DU))
		{
			return vx;
		}
		if(type  == (int)(TileType.UD))
		{
			return vx;
		}
		if(type  == (int)(TileType.LR))
		{
			return vz;
		}
		if(type  == (int)(TileType.RL))
		{
			return vz;
		}
		if(type  == (int)(TileType.UR))
		{
			return vx;
		}
		if(type  == (int)(TileType.UL))
		{
			return vx;
		}
		if(type  == (int)(TileType.DR))
		{
			return vx;
		}
		if(type  == (int)(TileType.DL))
		{
			return vx;
		}
		if(type  == (int)(TileType.LD))
		{
			return vz;
		}
		if(type  == (int)(TileType.RD))
		{
			return vz;
		}
		if(type  == (int)(TileType.LU))
		{
			return vz;
		}
		if(type  == (int)(TileType.RU))
		{
			return vz;
		}
		return vx;
		}
	/// <summary>
	/// Picks the exit edge point for the type and maps it through the tile's transform, so the
	/// result follows the tile's current placement. For example, DU at (0,0,5) with lPos[0]=(0,0,4)
	/// gives (0,0,9) under unit scale and no rotation. A composite uses its last child.
	/// </summary>
	public Vector3 getExitPos()
	{
		if(composite)
		{
			return to[numTiles-1].getExitPos();
		}
		Vector3 lPos1 = new Vector3( 0.0f,0.0f,0.0f);
		if(type  == (int)(TileType.DU))
		{
			lPos1 = lPos[0];
		}
		if(type  == (int)(TileType.UD))
		{
			lPos1 = lPos[2];
		}
		if(type  == (int)(TileType.LR))
		{
			lPos1 = lPos[1];
		}
		if(type  == (int)(TileType.RL))
		{
			lPos1 = lPos[3];
		}
		if(type  == (int)(TileType.UR))
		{
			lPos1 = lPos[1];
		}
		if(type  == (int)(TileType.UL))
		{
			lPos1 = lPos[3];
		}
		if(type  == (int)(TileType.DR))
		{
			lPos1 = lPos[1];
		}
		if(type  == (int)(TileType.DL))
		{
			lPos1 = lPos[3];
		}
		if(type  == (int)(TileType.LD))
		{
			lPos1 = lPos[2];
		}
		if(type  == (int)(TileType.RD))
		{
			lPos1 = lPos[2];
		}
		if(type  == (int)(TileType.LU))
		{
			lPos1 = lPos[0];
		}
		if(type  == (int)(TileType.RU))
		{
			lPos1 = lPos[0];
		}
		lPos1 = tile.transform.TransformPoint(lPos1);
		return lPos1;
	}
	/// <summary>
	/// Uses the same edge choice as attachAtPos. After attachAtPos(p), it returns p raised by stepY
	/// under unit scale and no rotation.
	/// </summary>
	public Vector3 getEntryPos()
	{
		if(composite)
		{
			return to[0].getEntryPos();
		}
		Vector3 lPos1 = new Vector3( 0.0f,0.0f,0.0f);
		if(type  == (int)(TileType.DU))
		{
			lPos1 = lPos[2];
		}
		if(type  == (int)(TileType.UD))
		{
			lPos1 = lPos[0];
		}
		if(type  == (int)(TileType.LR))
		{
			lPos1 = lPos[3];
		}
		if(type  == (int)(TileType.RL))
		{
			lPos1 = lPos[1];
		}
		if(type  == (int)(TileType.UR))
		{
			lPos1 = lPos[2];
		}
		if(type  == (int)(TileType.UL))
		{
			lPos1 = lPos[2];
		}
		if(type  == (int)(TileType.DR))
		{
			lPos1 = lPos[0];
		}
		if(type  == (int)(TileType.DL))
		{
			lPos1 = lPos[0];
		}
		if(type  == (int)(TileType.LD))
		{
			lPos1 = lPos[1];
		}
		if(type  == (int)(TileType.RD))
		{
			lPos1 = lPos[3];
		}
		if(type  == (int)(TileType.LU))
		{
			lPos1 = lPos[1];
		}
		if(type  == (int)(TileType.RU))
		{
			lPos1 = lPos[3];
		}
		lPos1 = tile.transform.TransformPoint(lPos1);
		return lPos1;
	}

	/// <summary>
	/// Returns the default name or the last RGate= value read.
	/// </summary>
	public string getRGateName()
	{
		return rGateName;
	}
	public string getLGateName()
	{
		return lGateName;
	}

	public string[] readResourceText(string respath)
	{
		StringReader reader = null;

		List<string> list = new List<string>();

		TextAsset t = (TextAsset)Resources.Load(respath, typeof(TextAsset));
		if(t == null)
			return null;

		reader = new StringReader(t.text);
		if(reader == null)
			return null;

		string line;
		float inComment = 0;
		while((line = reader.ReadLine()) != null){ 
			line = line.Trim();
			if(line.Length>0){
				if(line.StartsWith("//")){
					continue;
				}
				if(line.StartsWith("/*")){
					inComment = 1;
				}else if(line.StartsWith("*/")){
					inComment = 0;
				}else if(inComment == 0){
					if(line.StartsWith("LGate=")){
						line = line.Substring(6);
						line = line.Trim();
						lGateName = line;
					}else if(line.StartsWith("RGate=")){
						line = line.Substring(6);
						line = line.Trim();
						rGateName = line;
					}else if(line.StartsWith("scale ")){
						line = line.Substring(6);
						line = line.Trim();
						char[] sep={' '};
						string[] scaleParts = line.Split(sep);
						// Only exactly three space-separated parts are applied: "scale 1 1.5 1"
						// gives (1, 1.5, 1). A parse error resets the value to (2,2,2), and any
						// other count of parts leaves it unchanged.
						if(scaleParts.Length == 3)
						{
							float sfX = 0;
							float sfY = 0;
							float sfZ = 0;
							try{
								sfX =  (float.Parse(scaleParts[0], CultureInfo.InvariantCulture));
								sfY =  (float.Parse(scaleParts[1], CultureInfo.InvariantCulture));
								sfZ =  (float.Parse(scaleParts[2], CultureInfo.InvariantCulture));
								scaleVector = new Vector3(sfX,sfY,sfZ);
							}catch(System.Exception ex){
								scaleVector = new Vector3(2f,2f,2f);
							}
						}
					}else{
						list.Add(line);
					}
				}
			}
		}
		// An empty result returns null, so callers treat it the same as a missing asset.
		if(list.Count==0)
			return null;
		return list.ToArray();
	}

}
