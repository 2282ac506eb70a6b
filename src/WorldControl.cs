/*
 * Runs a level of track sectors while Context is in boat or car mode. Start spawns the water
 * template and loads the sector after the level's stored index. Update then advances the current
 * SectorObject each frame and reports the current tile's entry height to Context as the water
 * level. It also replaces the sector when its loadNext or loadPrev flags ask for it.
 */
using UnityEngine;

public class WorldControl : MonoBehaviour {
	private Context ctx;
	public GameItem curLevel;
	private SectorObject curSector;
	private SectorObject nextSector;
	private GameObject waterObject;
	private const int maxLevelNum = 100;
	public TileObject curentTile;
	public TileObject lastTile;
	private string path;
	private string waterTemplate;
	public int curInd;
	private Vector3 startPos;
	private AutoPilot ap;
	private bool moveBackward;
	public float ctl ;
	/// <summary>
	/// Static, so all instances share it. It is created with 100 zeros on first read, and indexes
	/// must lie in 0 to 99.
	/// </summary>
	private static int[] levelScore;
	private float waterControl;
	private	float  lakeLevel = -2;

	void Start () {
		ctx = Context.getContext();
		if(ctx.mType != Context.M_BOAT &&  ctx.mType != Context.M_CAR){
			return;
		}
		curLevel = ctx.getLandGameItem(ctx.curLandscape);
		if(curLevel == null){
			return;
		}
		curLevel.levelCompleted = false;
		ctx.getGX().setGameMode(1.0f);
		ctx.getGX().wc = this;
		lakeLevel = ctx.lakeLevel;
		startPos = ctx.sectorStartPos;

		path =ctx.getLandGameItem(ctx.curLandscape).path+"/"+"Tiles";
		waterTemplate = path+"/WaterTemplate";
		// The water is placed at the sector start height.
		waterObject = (GameObject)Instantiate(Resources.Load(waterTemplate), new Vector3( 0.0f,startPos.y,0.0f), Quaternion.identity);
		waterObject.name = "WaterTiles";
		curLevel.curSector = new SectorObject(startPos);
		curInd = curLevel.curInd;
		// Resumes one index past the one stored on the level item.
		curInd++;
		curLevel.curSector.load(path,"LR-","CustomLevel",curInd,null, waterObject);

		// Disables the Water component under ObjectsWater/Daylight Water when that object exists.
		GameObject gc = GameObject.Find("ObjectsWater");	
		if(gc != null)
		{
			gc = gc.transform.FindChild("Daylight Water").gameObject;
			if(gc != null)
			{
				UnityStandardAssets.Water.Water o = gc.GetComponent<UnityStandardAssets.Water.Water>();
				if(o != null){ 
					o.enabled = false;
				}
			}
		}

	}
	public int getSectorInd()
	{
		return curInd;
	}

	public void setSectorInd(int i)
	{
		curInd = i;
	}
	public int getLevelScore()
	{
		return getLevelScore(curInd) ;
	}
	public int getLevelScore(int ind)
	{
		if(levelScore == null){
			levelScore = new int[maxLevelNum];
			for(int i=0;i<maxLevelNum;i++){
				levelScore[i] = 0;
			}
		}
		return levelScore[ind];
	}

	public int getMaxScore()
	{
		return 0;
	}
	public void setAutoPilot(AutoPilot ap)
	{
		this.ap = ap;
	}
	public AutoPilot getAutoPilot()
	{
		return ap;
	}
	public void setWaterControl(float f)
	{
		waterControl = f;
	}
	void Update () {
		if(ctx == null){
			return;
		}
		if(ctx.mType != Context.M_BOAT &&  ctx.mType != Context.M_CAR){
			return;
		}
		if(curLevel == null){
			return;
		}
		curSector = curLevel.curSector;
		float loadNextSector = 0;
		curSector.setWaterObject(ctx.getGX().getWatObject());
		curSector.update();
		curentTile = curSector.getCurentTile();
		if(curentTile != null){
			lastTile = curentTile;
		}
		if(curentTile == null){
			ctx.setWaterLevel(lakeLevel-startPos.y);
			ctx.setWaterLevel(0.0f);
			ctx.setActiveWaterId(0);
		}else{
			// Water level is given relative to the start height: an entry y of 3.5 with a start y
			// of 1 gives 2.5.
			ctx.setWaterLevel(curentTile.getEntryPos().y-startPos.y);
			ctx.setActiveWaterId(1);
		}
		float W_DEPTH = 1.25f;
		// curLevel.curInd keeps the index being left. A last sector marks the level completed and
		// restores curInd. A load result above zero resets curInd to 0 and keeps the current
		// sector; otherwise the new sector replaces it and the balloons are reset.
		if(curSector.loadNext && curSector.sectorCompleted)
		{
			nextSector = new SectorObject();
			curLevel.curInd = curInd;
			curInd++;
			if(curSector.last)
			{
				curLevel.levelCompleted = true;
				curInd--;
			}
			else
			{
				loadNextSector = nextSector.load(path,"LR-","CustomLevel",curInd,curSector,waterObject);

				if(loadNextSector >0.0f)
				{
					curInd = 0;
				}else{
					curSector.loadNext = false;
					curLevel.curSector = nextSector;
					curLevel.levelCompleted = false;
					ctx.ctl.SendMessageUpwards("resetBaloons");
				}

			}
		}else{

		}
		// A back request loads the previous index, not below 1, only when moveBackward is set.
		// Otherwise the request is just cleared.
		if(curSector.loadPrev)
		{
			if(moveBackward)
			{
				curLevel.curInd = curInd;
				curInd--;
				if(curInd<1)
				{
					curInd = 1;
				}
				nextSector = new SectorObject();
				nextSector.load(path,"LR-","CustomLevel",curInd,curSector,waterObject);

				curSector.loadPrev = false;
				curSector = nextSector;
				curLevel.curSector = nextSector;
			}else{
				curSector.loadPrev = false;
			}
		}
		// While a completed sector is not the last, its right gate is rotated on every frame.
		if(curSector.sectorCompleted && !curSector.last)
		{
			curSector.rotateRGate(90);
		}

	}

	void OnDestroy()
	{
		ctx.getGX().setGameMode(0.0f);

	}
}
