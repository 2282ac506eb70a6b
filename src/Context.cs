/*
 * Keeps the app-wide state for the simulator: build settings, the model and landscape catalogs as
 * GameItem arrays, store purchases, the startup sequence, and the objects spawned into the play
 * scene. Awake runs Awake1 for configuration; after that, Update1 steps initState frame by frame,
 * starts a ThreadedLoad, and at stage 9 calls Awake2 (options, loadContent) and Awake3 (choose the
 * starting model and landscape, then load a scene). Ownership is kept in PlayerPrefs under each
 * product identifier as 1 or 0. The Prime31 Google billing callbacks route into purchaseSucceeded,
 * purchaseRefunded and purchaseCancelled, which change GameItem.state. Update1 then reads those
 * states to start image and content downloads. Other scripts reach the single instance through the
 * static ctx field via getContext.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;
using System.Globalization;

/// <summary>
/// One instance survives scene loads through DontDestroyOnLoad in Awake1. Many methods use ctx
/// instead of this; after Awake both refer to the same object, so the two spellings reach the same
/// fields.
/// </summary>
public class Context : MonoBehaviour
{

	/// <summary>
	/// Awake3 loads the sign-in scene only while this is above zero and the license manager login
	/// returns a positive value.
	/// </summary>
	private float signInMode_ = 1;
	private float orderButton_ = 1;

	/// <summary>
	/// When above zero, Awake1 switches assetName to the alternate bundle name and defaults
	/// controllerType to 2, and loadContent marks stored controller data as connected.
	/// </summary>
	public bool standAloneRun_ = false;
    public float winFlag_ = 0;
    /// <summary>
    /// A value of 1 stops initInAppPurchases before any store event is hooked, switches appID and
    /// list names in Awake1, and turns on the login check in Awake3.
    /// </summary>
    float membersFlag_ = 0;
    float forceLogin;
    float membersLogin_ = 0;

    public LicenseManager lm;
	int imgInd = 0;

	public Font font1;
	private int imageSizeScaleCoef = 4;

	public int curSkill = 1;

	/// <summary>
	/// getOptions sets each of these flags to 1 or 2 from the remote options file. Only the Android
	/// value is exposed, through showPrices; the iOS and Amazon values are stored but not returned
	/// by any method here.
	/// </summary>
	private float showSpecialOffers_ = 0;
	private float showIOSPrices_ = 0;
	private float showANDPrices_ = 0;
	private float showAMZPrices_ = 0;

	public AddManager addMan;

	private float curTouch_ = 2;
	private float fixedTouch_ = 1;

	public float enableReveiwPrompt = 1;

	public float showInplaySticks_ = 1;
	public float showControlSticks_ = 0;

	private float controllerType_ = 0;
	private float controllerDataExist_ = 0;
	private float _isRecording;

	public int mainMenuSubmenu;
	public int curLandobject = 0;
	public int curWind = 0;
	public int selWind = 0;
	public bool showCloseCam = true;
	public bool showWindsock = true;

	GameObject gameCamera;

  /// <summary>
  /// APP_HELI and APP_IAP have no initializer, so both are 0. APP_FULL is 1, the same number as
  /// APP_PLANE. appType must therefore be compared only with APP_IAP and APP_FULL, and modelType
  /// only with the APP_HELI through APP_BOATS1 values.
  /// </summary>
  public static int APP_HELI;
	public static int APP_PLANE = 1;
	public static int APP_IAP;
	public static int APP_ALL = 2;
    public static int APP_BOATS = 3;
    public static int APP_BOATS1 = 4;

    /// <summary>
    /// appType selects the store key and which content is granted for free. modelType selects
    /// appID, the remote list names, the pack ids and the default camera. Awake1 overwrites both.
    /// </summary>
    public int appType = APP_IAP;
	public int modelType = APP_HELI;

	public static int APP_FULL = 1;

	/// <summary>
	/// Parallel arrays sized by pacNum, which is static and so already holds 2 when these instance
	/// initializers run. packOffer true means the pack is still for sale; packOfferFlag 1 means it
	/// is owned. loadPackOffers and purchaseSucceeded always set the two opposite to each other.
	/// </summary>
	private bool [] packOffer = new bool [pacNum];
	private float [] packOfferFlag = new float [pacNum];

	/// <summary>
	/// Must keep pacNum entries. In Update1, an owned entry at index 0 unlocks every helicopter
	/// model and an owned entry at index 1 unlocks every plane model. Awake1 replaces both ids for
	/// most app types.
	/// </summary>
	private string [] packOfferID = new string [] {"com.wellafen.all.allhelimodels1",
	"com.wellafen.all.allplanemodels1"
} ;

	private string [] packOfferTitle = new string [] {"All Helis/Quads",
	"All Planes"
} ;

	/// <summary>
	/// Model kinds stored in GameItem.mType and in Context.mType; showItem and getNext compare
	/// against these values.
	/// </summary>
	public static int M_HELI = 1;
	public static int M_PLANE = 2;
	public static int M_BOAT = 3;
	public static int M_CAR = 4;

	public int mType;

	public int controlMode = 2;

	public int controlModeBoat = 6;

	public static int G_BALPOP1 = 1;
	public static int G_BALPOP2 = 2;
	public static int G_SKILL   = 3;

	public int gType;
	public static int G_DEFAULT = 0;

	public Texture [] texImage = new Texture [5];

	/// <summary>
	/// Counts content granted without a purchase: local items, free grants and full-version grants.
	/// Each enableContent call raises it, and purchaseSucceeded lowers it once. Update1 subtracts
	/// it from the owned count, so totalPurchased counts bought items only.
	/// </summary>
	public int startingContentCount = 0;

	static int pacNum = 2;

	public string lName1 = "Osage Park";
	public string lName2 = "Tangamanga";
	public string lName3 = "Island Flyers";

	public string mName1 = "Blade CX";
	public string mName2 = "Twister Coast Guard";
	public string mName3 = "TRex 450";
	public string mName4 = "CH-46 Sea Knight";

	public string mDesc1 = "";
	public string mDesc2 = "";
	public string mDesc3 = "";
	public string mDesc4 = "";
	public string lDesc1 = "";
	public string lDesc2 = "";
	public string lDesc3 = "";

	/// <summary>
	/// Set from the landscape parameter "conentType" in instantiateModel and instantiateLandscape.
	/// instantiateLandscape branches on L_DEFAULT, L_BOATS_TRACK and L_CUSTOM.
	/// </summary>
	public int lType;
	public static int L_DEFAULT = 3;
	public static int L_BOATS_TRACK = 4;
	public static int L_CUSTOM  = 5;

	/// <summary>
	/// Filled by bildWindNames. wName holds display names and wfName the wind script names at the
	/// same indices; loadWind reads wfName.
	/// </summary>
	public string [] wName = new string [15];
	public string [] wfName = new string [15];

	private string currentUserId = "";
	public string purchaseID = "";
	public bool purchaseEnabled = true;

	public float throttleHold;
	public float idleUp;

	public bool crashTest = false;

	public GameObject model;
	public GameObject model1;
	public GameObject model2;
	public GameObject model3;
	public GameObject model4;
	public GameObject model1C;
	public GameObject model2C;
	public GameObject model3C;
	public GameObject model4C;

	public GameObject landscape;
	public GameObject landscape1;
	public GameObject landscape2;
	public GameObject landscape3;

	public GameObject landscapeObject1;
	public GameObject landscapeObject2;
	public GameObject landscapeObject3;
	public GameObject lakeObject1;
	public GameObject floorObject1;

	/// <summary>
	/// Update1 copies windDir and windCoef into the active Wind every frame before calling
	/// calcWind.
	/// </summary>
	public float windDir = 0.0f;
	public float windCoef = 0.0f;
	public Vector3 windVect = new Vector3 (0, 0, 1);

	public float airSpeed = 0;
	public float groundSpeed = 0;
	/// <summary>
	/// Ground height used by updateModelUse thresholds and as the fixed floor in the start-position
	/// formula of instantiateModelEvneRo.
	/// </summary>
	public float groundLevel = -1.7f;

	public float mState1 = 1;
	public float mState2 = 0;
	public float mState3 = 0;
	public float mState4 = 0;

	public string mID1 = "";
	public string mID2 = "";
	public string mID3 = "";
	public string mID4 = "";
	public string lID1 = "";
	public string lID2 = "";
	public string lID3 = "";

	public float lState1 = 1;
	public float lState2 = 0;
	public float lState3 = 0;

	public string sName1 = "Rates: Low";
	public string sName2 = "Rates: Medium";
	public string sName3 = "Rates: High";

	public string oName1 = "Training Pads";
	public string oName2 = "Landing Challenges";
	public string oName3 = "Knock Them Off";

	/// <summary>
	/// Awake1 sets this to 5 for APP_BOATS and 8 for APP_BOATS1, and rewrites the camMode1 to
	/// camMode8 display names.
	/// </summary>
	public float camMode = 1;
	public string camMode1 = "Direct";
	public string camMode2 = "Smart";
	public string camMode3 = "Direct Follow";
	public string camMode4 = "Smart Follow";
	public string camMode5 = "";
	public string camMode6 = "";
	public string camMode7 = "";
	public string camMode8 = "Track Follow";

	public Controller ctl;
	public ControlerData cd;
	public GameObject modelObject;
	public ModelContext mctx;

	public float crashFlag;
	public GameObject mobj;

	public bool overWater;
	public float propLevel = 0;

	public static bool debugFlag = false;

        public float addTest = 0;
        public float addTestTotalTime = 0;
        public float addTestTotalPurch = 0;

	public float level = 0;
	/// <summary>
	/// The values used with Application.LoadLevel in this class (START, MENU, PLAY, PURCHASE,
	/// SIGNIN) are scene indices. Several later values reuse the same numbers: HELP and HOME are
	/// both 4, CTLMODE and CONTROLLER_SETUP both 5, CTLHELP and IMPORT both 6, EXIT and SIGNIN both
	/// 7, SKILL and MYACCOUNT both 8. Code that switches on these values cannot tell the pairs
	/// apart.
	/// </summary>
	public static int LEVEL_START = 0;

	public static int LEVEL_MENU = 1;
	public static int LEVEL_PLAY = 2;
	public static int LEVEL_PURCHASE = 3;
	public static int LEVEL_HOME = 4;
	public static int LEVEL_CONTROLLER_SETUP = 5;
	public static int LEVEL_IMPORT = 6;
	public static int LEVEL_SIGNIN = 7;
	public static int LEVEL_MYACCOUNT = 8;
	public static int LEVEL_HELP = 4;
	public static int LEVEL_CTLMODE = 5;
	public static int LEVEL_CTLHELP = 6;
	public static int LEVEL_EXIT = 7;
	public static int LEVEL_SKILL = 8;
	public static int LEVEL_LANDOBJECTS = 9;
	public static int LEVEL_RESTRICTED = 10;
	public static int LEVEL_CAMERA = 11;
	public static int LEVEL_WEATHER = 12;
	public static int LEVEL_WEATHER1 = 13;
	public static int LEVEL_PAY = 14;
	public static int LEVEL_CTLSELECT = 15;
	public static int LEVEL_MEMBERS = 16;
	public static int LEVEL_CTLSETUP = 17;
	public static int LEVEL_OFFERS = 18;
	public static int LEVEL_REVIEW = 19;

	public bool fire;

	/// <summary>
	/// When 1, loadContent rewrites every stored ownership value from the current item states and
	/// sets every pack flag in PlayerPrefs to 0.
	/// </summary>
	private int erasePurchases_ = 0;
	public int erasePurchases {
		get { return erasePurchases_;}
		set  { erasePurchases_ = value; }
	}
	/// <summary>
	/// Default for the short getFile overload. When true, getFile fetches from the web first and
	/// refreshes the cache file. When false, it uses the cached copy whenever one exists.
	/// </summary>
	public bool deleteCache = false;
	/// <summary>
	/// Makes instantiateModelEvneRo reload parameter files from resources or the web before
	/// building a prefab-based model.
	/// </summary>
	public bool forceLoadParams = false;

	/// <summary>
	/// The active catalogs that menus index with curModel and curLandscape. loadContent rebuilds
	/// them as local items followed by store items, and loadDownloadedModels may prepend imported
	/// models, which shifts every index stored earlier.
	/// </summary>
	public GameItem [] modelItems;
	public GameItem [] landItems;

	public GameItem [] modelItemsDef;
	public GameItem [] landItemsDef;

	public GameItem [] modelItemsOwn;
	public GameItem [] landItemsOwn;

	public GameItem [] modelItemsStore;
	public GameItem [] landItemsStore;

	public int curModel;
	public int curLandscape;

	public GameItem curItem;

	/// <summary>
	/// Written by checkInternet. reloadContent returns false at once while this is false.
	/// </summary>
	public bool internetConnect;
	public bool internetConnectOld;

	public static int VER_PAID;
	public static int VER_FREE_BLADECX = 1;
	public static int VER_FREE_TWISTER = 2;
	public static int VER_FREE_TREX450 = 3;
	public static int VER_FREE_C46 = 4;
	public int version = VER_PAID;

	public float rotSpeed = 25;

	GameContext gx;

	/// <summary>
	/// Last screen size seen by updateResolution. resRefres is true only on the call that detects a
	/// change.
	/// </summary>
	int wscr;
	int hscr;

	bool resRefres;
	int resSet;
	Resolution[] res;
	Resolution curRes;

	public Color globalAmbientLight = new Color(0.5f,0.5f,0.5f);
	public float lightIntensity = 1.0f;

	GameObject camObject;
	Camera cam;

	private string appname= "app1";

	/// <summary>
	/// At 1, purchaseItem and purchaseSpecialItem simulate success through coroutines instead of
	/// calling the store. Awake1 sets 1 in test builds and 0 otherwise.
	/// </summary>
	private int testPurchase_ = 1;

	public bool restorePurchasesFlag = true;

	public Hashtable price = new Hashtable ();

	private GameItem specialPurchase;

	/// <summary>
	/// Set by saleListReceived. checkAndDisable copies store titles and prices from it onto
	/// matching items.
	/// </summary>
	private List<GameItem> saleItemsList;

	/// <summary>
	/// Maps productIdentifier to the resource path of each local item. loadResource fills it; a
	/// duplicate id keeps the first path.
	/// </summary>
	public Hashtable resourceTable;

	private List<GameItem> savedModList;
	private List<GameItem> savedLanList;
	/// <summary>
	/// storeModList and storeLanList come from the remote lists (see preloadFiles). localModList
	/// and localLanList are rebuilt from resources on every loadContent call.
	/// </summary>
	private List<GameItem> storeModList;
	private List<GameItem> storeLanList;
	private List<GameItem> localModList;
	private List<GameItem> localLanList;

	/// <summary>
	/// Set to 1 by getOptions when the remote options file asks for it; loadContent then grants a
	/// fixed set of models for the current modelType.
	/// </summary>
	private float enableFreeModels;
	private float enableFreeModelsIOS;

	private string savAddress;
	public float loadFileModels;
	public float deadBand;

	private ThreadedLoad tl;

	/// <summary>
	/// Written 1 as the final step of loadContent. Awake3 loads the next scene only when this is 1,
	/// so an exception inside loadContent leaves the app on the loading scene.
	/// </summary>
	public static float loadFlag;
	private static float loadingAllContentFinished;

	/// <summary>
	/// Static copy of mType, written whenever a model is instantiated, for code that has no Context
	/// instance at hand.
	/// </summary>
	public static float mTYPE;
	public float payOption1;
	public float flightTime;
	private float uTime1;
	/// <summary>
	/// Counted down by updateModelUse while the model is in use and the value is still positive.
	/// </summary>
	private float uRunTime;
	private float iInitialRunTime;
	public float iRenewalRunTime;

	private string keyPlaneFree = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	private string keyPlanePaid = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	private string keyHeliFree = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	private string keyHeliPaid = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	private string keyAllFree = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	private string keyBoatFree = "YOUR_GOOGLE_PLAY_LICENSE_KEY_BOATS";
	private string keyBoat1 = "YOUR_GOOGLE_PLAY_LICENSE_KEY_BOATS1";

	private string purchaseProductId = "";

	/// <summary>
	/// Reset at the start of each initInAppPurchases call.
	/// </summary>
	Hashtable htGameItems = new Hashtable ();

	string baseAddress1 = "http://s3.amazonaws.com/zalsabex.mobile1/mobile"; 

	/// <summary>
	/// Names of the remote list files. getFile caches them in persistent data as appID followed by
	/// a dot and the list name, and reloadContent compares that cached copy with the web copy.
	/// Awake1 overwrites both names.
	/// </summary>
	public string modelList = "models.txt";
	public string landscapeList = "landscapes.txt";

	string versionPreffix = "";
	string baseAddress = "";

	/// <summary>
	/// Built in Awake1 as the base address plus either appWebID (common storage) or appID. getFile
	/// appends product locations and file names under it.
	/// </summary>
	public string webAddress = "";
	public string appID = "";
	public string appWebID = "";
	/// <summary>
	/// Bundle file name each item downloads and checks with fileExist; Awake1 switches it when
	/// winFlag is above zero.
	/// </summary>
	private string assetName = "model.unity3d";

	private string serverURL = "http://zalsabex.mobile1.s3-website-us-east-1.amazonaws.com";

	public string addURL = "http://wellafen.com";
	public string addText = "We recommend our professional RC flight simulator:\n\nEvneRo RC Flight Simulator\n\nMore than 140 models of RC planes, helicopters and cars.\n\nBecome better pilot, start flying now!\n\nhttp://wellafen.com";

	public string evneroAndroidURL = "market://details?id=com.wellafen.cvapp1";
	public string evneroAppledURL = "itms-apps://itunes.apple.com/us/app/idYOUR_APPLE_APP_ID";

    public float showCtlValues = 2;

	/// <summary>
	/// useRemoteContent lets preloadFiles read the remote lists. useAll makes loadContent unlock
	/// everything and skip pack offers, store setup and reordering.
	/// </summary>
	private bool useRemoteContent;
	private  bool useAll;

	/// <summary>
	/// loadContent unloads every bundle here with Unload(true), which also destroys the objects
	/// loaded from them, and then starts an empty list.
	/// </summary>
	public List<AssetBundle> bundleList = new List<AssetBundle>();

	bool lowEnd;

	/// <summary>
	/// At 1, Update1 copies store titles and prices onto items once product data has arrived.
	/// Awake1 sets it to 0 in both test and normal builds.
	/// </summary>
	private int  flagUnapprovedPurchases = 1;

	protected bool paused = false;

	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	public float timeleft;     // Left time for current interval

	private float accum1 = 0; // FPS accumulated over the interval
	private int frames1 = 0; // Frames drawn over the interval
	public float timeleft1;     // Left time for current interval

	private string apath = "";

	public int test;

	public int demoMode;

	public float fps = 100;
	public float fps1;

	/// <summary>
	/// Seconds per averaging window: updateInterval for fps, updateInterval1 for fps1.
	/// </summary>
	public float updateInterval = 3;
	public float updateInterval1 = 1;
	
	private bool takeHiResShot = false;
	
	int k;

	public float lakeLevelStart = -2;
	public float lakeLevel = -2;
	public Vector3 sectorStartPos = (new Vector3 (3f, -1.25f, 0f));

	/// <summary>
	/// Defaults passed to getParamVect when the landscape has no modelStartPos or modelStartRotDeg
	/// entry.
	/// </summary>
	Vector3 modelStartPos = (new Vector3(4, -1.3f, 0));
	Vector3 modelStartRotDeg = new Vector3 (0, -90, 0);
	Quaternion modelStartRot = Quaternion.identity;
	Vector3 modelStartPos1 = (new Vector3(4, -1.3f, 0));
	Vector3 modelStartRotDeg1 = new Vector3 (0,  0, 0);
	Quaternion modelStartRot1 = Quaternion.identity;


	public string platformName = "Android";

	/// <summary>
	/// Any value of 1 or more stops all four download loops in Update1 at their first step, so no
	/// new image or content download starts.
	/// </summary>
	public int dStarted = 0;
	public int totalPurchased = 0;

	public Wind wind;
	Rigidbody body;

	/// <summary>
	/// maxSpeed sets the speed thresholds in updateModelUse: the full value for planes and half of
	/// it for other non-helicopter models.
	/// </summary>
	public float maxFlightTime = 60;
    public float maxSpeed = 4;
    private float uCheckInt = 10;
    private string uWaitTimeKey = "uWTime";
    private float uWaitTime = -999;
    private string uRunTimeKey = "uRTime";
    private string uDateTimeKey = "uDTime";
    private string uDateTime = "";
    private string uDateTimeNone = "none";

	/// <summary>
	/// Startup stage driven by Update1. At 0 it starts the loader thread and sets 1. Update1 stays
	/// idle until the value reaches 2, since nothing in Update1 raises it past 1. Stages 2 to 8
	/// last one frame each, 9 runs Awake2 and Awake3, and 10 or more means normal running. OnGUI
	/// shows the loading label during stages 5 to 8.
	/// </summary>
	public float initState = 0;

    private float iHourRunTime = 3600;
    public float iWaitRenewalTime = 10;

    /// <summary>
    /// Unity entry point. It must set ctx before Awake1 runs, because Awake1 and everything after
    /// it read shared state through ctx and getContext.
    /// </summary>
    void Awake ()
	{
		// Captured once so getAPath, getFile and loadDownloadedModels all use the same persistent
		// folder.
		apath = Application.persistentDataPath; 
		ctx = this;

        Debug.Log ("=1= memory=" + SystemInfo.systemMemorySize + " graph. mem=" + SystemInfo.graphicsMemorySize +
		" model="+SystemInfo.deviceModel + " name="+SystemInfo.deviceName + " type=" + SystemInfo.deviceType);

		// SystemInfo.graphicsMemorySize is reported in megabytes; a device under 200 is flagged
		// through isLowEnd.
		if (SystemInfo.graphicsMemorySize < 200)
			setLowEnd ();

		Awake1 ();
	}

	/// <summary>
	/// Fills the store lists from the remote model and landscape lists. Both lists are first set to
	/// empty, so they stay empty when useRemoteContent is false. readGameItems returns null when it
	/// throws, and loadContent calls ToArray and Count on these lists, so a null list makes
	/// loadContent stop inside its catch. The apath parameter hides the field of the same name.
	/// </summary>
	public void preloadFiles (string apath)
	{
		try {
			Debug.Log ("preloadFiles start");

			storeModList = new List<GameItem> ();
			storeLanList = new List<GameItem> ();

			if (useRemoteContent) {
				storeModList = readGameItems (apath, webAddress, appID, modelList);
				storeLanList = readGameItems (apath, webAddress, appID, landscapeList);
			}

			Debug.Log ("preloadFiles end");

		} catch (Exception e) {
			Debug.Log ("preloadFiles failed: exception: "+ e.Message);
		}

	}

	public float showSpecialOffers()
	{
		return showSpecialOffers_;
	}

	public float showPrices()
	{
		return showANDPrices_;
	}

	public string[] optionLines;

	/// <summary>
	/// Reads the remote options.txt as "name value" lines. Only the exact values "1" or "2" change
	/// a flag; other values and unknown names are ignored. The three price flags are cleared first,
	/// so an unreachable file leaves them at 0. showSpecialOffers and the two free-model flags are
	/// never cleared here, so they keep any earlier 1. Any exception is swallowed.
	/// </summary>
	private void getOptions()
	{
		try {
		showIOSPrices_ = 0;
		showANDPrices_ = 0;
		showAMZPrices_ = 0;

		string [] lines = FileUtils.readWebFileLines (webAddress+"/options.txt");
		if (lines == null) {
			Debug.Log ("Unable to get options: showIOSPrices=" + showIOSPrices_ + 
			" showANDPrices="+showANDPrices_+ " showAMZPrices="+showAMZPrices_);
			return;
		}
		optionLines = lines;

		for (int i = 0; i < lines.Length; i++) {
				// geTwoEntries returns null for blank lines and for lines without exactly two
				// space-separated tokens, so such lines are skipped.
				string [] entry = geTwoEntries (lines [i]);
				if (entry != null) {
					if (entry [0] == "showSpecialOffers" && entry [1] == "1")
						showSpecialOffers_ = 1;

					if (entry [0] == "showIOSPrices" && entry [1] == "1")
						showIOSPrices_ = 1;
					if (entry [0] == "showANDPrices" && entry [1] == "1")
						showANDPrices_ = 1;
					if (entry [0] == "showAMZPrices" && entry [1] == "1")
						showAMZPrices_ = 1;

					if (entry [0] == "showIOSPrices" && entry [1] == "2")
						showIOSPrices_ = 2;
					if (entry [0] == "showANDPrices" && entry [1] == "2")
						showANDPrices_ = 2;
					if (entry [0] == "showAMZPrices" && entry [1] == "2")
						showAMZPrices_ = 2;

					if (entry [0] == "enableFreeModels" && entry [1] == "1")
						enableFreeModels =1;

					if (entry [0] == "enableFreeModelsIOS" && entry [1] == "1")
						enableFreeModelsIOS = 1;

				}
		}
		} catch (Exception e)
		{
		}
	}

	public float signInMode {
		get{ return signInMode_; }
		set{ signInMode_ = value; }
	}

	public float orderButton {
		get{ return orderButton_; }
		set{ orderButton_ = value; }
	}

	/// <summary>
	/// No bounds check: an index of pacNum or more throws IndexOutOfRangeException.
	/// </summary>
	public void setPackOffer(int i, bool b)
	{
		packOffer [i] = b;
	}

	/// <summary>
	/// These getters return the live arrays, not copies, so a caller that writes into them changes
	/// the offer state Context uses.
	/// </summary>
	public bool [] getPackOffer()
	{
		return packOffer;
	}
	
	public float [] getPackOfferFlag()
	{
		return packOfferFlag;
	}
	
	public string [] getPackOfferID()
	{
		return packOfferID;
	}
	
	public string [] getPackOfferTitle()
	{
		return packOfferTitle;
	}

	public float membersFlag {
		get{ return membersFlag_; }
		set{ membersFlag_ = value; }
	}

    public float winFlag
    {
        get { return winFlag_; }
        set { winFlag_ = value; }
    }

    public float membersLogin
    {
        get { return membersLogin_; }
        set { membersLogin_ = value; }
    }

    public bool standAloneRun { 
        get { return standAloneRun_; }
        set { standAloneRun_ = value; }
    }

    public float curTouch {
		get{ return curTouch_; }
		set{ curTouch_ = value; }
	}
	
	public float fixedTouch {
		get{ return fixedTouch_; }
		set{ fixedTouch_ = value; }
	}

	public float showInplaySticks {
		get{ return showInplaySticks_; }
		set{ showInplaySticks_ = value; }
	}

	public float showControlSticks {
		get{ return showControlSticks_; }
		set{ showControlSticks_ = value; }
	}

	public float controllerType {
		get{ return controllerType_; }
		set{ controllerType_ = value; }
	}

	public float controllerDataExist {
		get{ return controllerDataExist_; }
		set{ controllerDataExist_ = value; }
	}

	/// <summary>
	/// Marker value of -1000 handed out by getNOWATER; nothing in this class compares against it.
	/// </summary>
	private static float NO_WATER = -1000;

	public static float getNOWATER ()
	{
		return NO_WATER;
	}

	/// <summary>
	/// storageType STORAGE_COMMON makes Awake1 build webAddress from appWebID instead of appID, and
	/// makes readGameItems log items that have no location.
	/// </summary>
	public static float STORAGE_OLD = 0;
	public static float STORAGE_COMMON = 1;

	public float storageType;

	public float isRecording {
		get{return _isRecording; }
		set {_isRecording = value;}
	}

	public int testPurchase {
		get{ return testPurchase_; }
		set{ testPurchase_ = value; }
	}

	public GameContext getGX ()
	{
		return gx;
	}

	/// <summary>
	/// Call before using resRefres; it is true only when the width or height differs from the
	/// previous call.
	/// </summary>
	public void updateResolution ()
	{

		resRefres = false;
		if (wscr != Screen.width) {
			wscr = Screen.width;
			resRefres = true;
		}
		if (hscr != Screen.height) {
			hscr = Screen.height;
			resRefres = true;
		}
	}

	public void initWindowsPurchases ()
	{
	}

	/// <summary>
	/// While startup is between stages 5 and 8, draws a centered "Still loading..." label in design
	/// coordinates over the scene camera.
	/// </summary>
	void OnGUI ()
	{
	

		if (initState > 4 && initState < 9) {
						if (camObject == null)
								camObject = GameObject.Find ("Camera");

						if (camObject != null)
								cam = camObject.GetComponent<Camera> ();

						// With CameraClearFlags.Nothing the camera stops clearing, so the last
						// rendered image stays behind the label instead of being blanked.
						if (cam != null)
								cam.clearFlags = CameraClearFlags.Nothing;

			// Scales the 2048x1536 design space to the screen. On a 1024x768 screen both factors
			// are 0.5, so a label placed at design x 614 lands at pixel 307.
			GUI.matrix = Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, 
			                            new Vector3 (Screen.width / getDesignWidth (), Screen.height / getDesignHeight (), 1f));
			updateResolution ();
			setGUIStyle ();

			GUI.Label (new Rect(getX (0.3f), getY (0.45f), getX (0.4f), getY (0.1f)), "Still loading...");
		}
	}

	/// <summary>
	/// Maps a fraction of the design width to design units, clamped to 0..1. For example, getX(0.3)
	/// returns 2048 * 0.3 = 614.4, and getX(1.5) returns 2048.
	/// </summary>
	float getX (float f)
	{
		if (f < 0)
			f = 0;
		if (f > 1)
			f = 1;
		return getDesignWidth () * f;
	}
	
	float getY (float f)
	{
		if (f < 0)
			f = 0;
		if (f > 1)
			f = 1;
		return getDesignHeight () * f;
	}
	
	/// <summary>
	/// Hooks every Prime31 Google billing event, initializes billing with a key chosen by app type,
	/// and queries the store for every item not yet in state 1 plus every pack id. Each call adds
	/// the handlers again, so a second call in one session would deliver every event twice.
	/// </summary>
	public void initInAppPurchases ()
	{
        htGameItems = new Hashtable ();

		try {

		// htGameItems is already reset at this point; in members mode no handler is attached and
		// no query is sent.
		if (ctx.membersFlag == 1)
				return;

				initWindowsPurchases ();
				Prime31.GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
				Prime31.GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
				Prime31.GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
				Prime31.GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
				Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
				Prime31.GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
				Prime31.GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
				Prime31.GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
				Prime31.GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	
				string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
				
	// Later matches override earlier ones. Only APP_FULL plane and heli builds use the paid keys;
	// any other combination keeps the default key assigned above.
	if (appType == APP_IAP) {
		if (modelType == APP_PLANE)
				key = keyPlaneFree;
		if (modelType == APP_HELI)
				key = keyHeliFree;
	if (modelType == APP_ALL)
				key = keyAllFree;
        if (modelType == APP_BOATS)
                key = keyBoatFree;
        if (modelType == APP_BOATS1)
            key = keyBoat1;
	}

	if (appType == APP_FULL) {
		if (modelType == APP_PLANE)
				key = keyPlanePaid;
		if (modelType == APP_HELI)
				key = keyHeliPaid;
	}

				Prime31.GoogleIAB.init (key);
				
				if (debugFlag)
					Debug.Log ("########################################### @@@@@@@@@@@ init iapp purchase");

				// First counts the unowned items in each catalog, then collects their indices.
				// Items in state 1 are skipped, but items in state 5 (owned, content not yet
				// local) are still queried.
				int i1 = 0;
				int i2 = 0;
				
			  		for (int i = 0; i < modelItems.Length; i++) {
						if (modelItems [i].state != 1)
								i1++;
					}
			  		for (int i = 0; i < landItems.Length; i++) {
						if (landItems [i].state != 1)
								i2++;
					}

				int [] m = null;
				int [] n = null;
				
				if (i1 > 0)
						m = new int[i1];
				if (i2 > 0)
						n = new int[i2];
				
				int k;
				  		
				k = 0;
				if (i1 > 0) {
						for (int i = 0; i < modelItems.Length; i++) {
							if (modelItems [i].state != 1) {
								m [k] = i;
								k++;
							}
						}
				}

				k = 0;
				if (i2 > 0) {
						for (int i = 0; i < landItems.Length; i++) {
							if (landItems [i].state != 1) {
								n [k] = i;
								k++;
							}
						}
				}

				// Pack ids are always appended, owned or not, so the inventory reply can restore
				// pack ownership.
				int j1 = packOfferID.Length;

				// Example: 5 models with 2 in state 1 give i1 = 3, and 4 landscapes with 1 in
				// state 1 give i2 = 3. With 2 packs, p has 8 ids, ordered as models, then
				// landscapes, then packs.
				string [] p = new string [i1 + i2 + j1];

				if (i1 > 0) 
						for (int i = 0; i < i1; i++) {
								p [i] = modelItems [m [i]].productIdentifier;
						}

				if (i2 > 0) 
						for (int i = i1; i < i1 + i2; i++) {
								p [i] = landItems [n [i - i1]].productIdentifier;
						}

				if (j1 > 0) 
						for (int i = i1 + i2; i < i1 + i2+j1; i++) {
								p [i] = packOfferID [i - i1 - i2];
						}

				for (int i = 0; i < p.Length; i++) {
						if (debugFlag)
							Debug.Log ("*** req product data for prod " + p [i]);
				}

				// The reply arrives in queryInventorySucceededEvent or queryInventoryFailedEvent.
				Prime31.GoogleIAB.queryInventory (p);

		} catch (Exception e) {
			if (debugFlag)
				Debug.Log ("initAppPurchases: exception " + e.Message);
		}
	}
	
	/// <summary>
	/// Marks the item as ordered and then either simulates success (testPurchase 1) or asks the
	/// store to buy it (testPurchase 0). Any other testPurchase value leaves the item marked as
	/// ordered with no request sent.
	/// </summary>
	public void purchaseItem (GameItem item)
	{
        if (item == null)
        {
            return;
        }

        if (debugFlag)
            Debug.Log ("Purchase Menu: preparing to purchase product: " + item.productIdentifier + 
            " test=" + testPurchase);

		// orderState 1 marks a pending order. purchaseSucceeded, purchaseCancelled, disableContent
		// and enableContent clear it.
		item.orderState = 1;
		if (testPurchase == 1) {
			if (debugFlag)
				Debug.Log ("Purchase Menu: satrt coroutine to simulate purchase product: " + item.productIdentifier);

			StartCoroutine(testOrderWait (2, item));
		}
		if (testPurchase == 0) {
			if (debugFlag)
				Debug.Log ("Purchase Menu: preparing to purchase product: " + item.productIdentifier);
			
			// Remembered because purchaseFailedEvent receives no product id; it uses this value to
			// clear the pending order.
			purchaseProductId = item.productIdentifier;
			
			Prime31.GoogleIAB.purchaseProduct (item.productIdentifier);

			Debug.Log ("purchase item " + item.productIdentifier);
		}
	}

	/// <summary>
	/// Buys a product by id only, such as a pack. Unlike purchaseItem, it sets no orderState and
	/// does not record purchaseProductId.
	/// </summary>
	public void purchaseSpecialItem (string prodId)
	{
		if (prodId == null)
			return;
		
		if (debugFlag)
			Debug.Log ("Purchase Menu: preparing to purchase product: " + prodId + 
			           " test=" + testPurchase);
		
		if (testPurchase == 1) {
			StartCoroutine(testOrderWait1 (2, prodId));
		}
		if (testPurchase == 0) {
			if (debugFlag)
				Debug.Log ("Purchase Menu: preparing to purchase product: " + prodId);
			
			Prime31.GoogleIAB.purchaseProduct (prodId);
			
			Debug.Log ("purchase item " + prodId);
		}
	}
	
	
	/// <summary>
	/// The store reply only reaches the consume handlers, which log it.
	/// </summary>
	public void consumeSpecialItem(string pid)
	{
		if (debugFlag)
			Debug.Log ("Consume item: "+ pid);
		
		Prime31.GoogleIAB.consumeProduct(pid);
	
		Debug.Log ("consume item " + pid);
		
	}

	/// <summary>
	/// Simulated purchase: waits a single frame, with f used only in the log text, and then runs
	/// the same success path a store confirmation would.
	/// </summary>
	IEnumerator testOrderWait (float f, GameItem item)
	{
		Debug.Log ("111testOrderWait: will waith for seconds=" + f);
		yield return null;
		Debug.Log ("222testOrderWait: waith completed for seconds=" + f);

		purchaseSucceeded (item.productIdentifier);
		Debug.Log ("333testOrderWait: after calling p urchaseSucceeded");
	}

	/// <summary>
	/// Simulated purchase for purchaseSpecialItem; this one waits f seconds before reporting
	/// success.
	/// </summary>
	IEnumerator testOrderWait1 (float f, string prodId)
	{
		yield return new WaitForSeconds (f);
		
		purchaseSucceeded (prodId);
	}

	public void productListReceived (Hashtable htGameItems)
	{

	}
	
	/// <summary>
	/// Applies a confirmed purchase. Pack ids are checked first: the pack is stored as owned, its
	/// offer is hidden, and Update1 unlocks the matching models later. Any other id is looked up in
	/// models and then landscapes; ids found in neither are ignored.
	/// </summary>
	public void purchaseSucceeded (string pid)
	{
		Debug.Log ("###1#### purchaseSucceededEvent for " + pid);
		
		for (int i = 0; i < packOfferID.Length; i++) {
			if (pid.Equals (packOfferID [i])) {
				PlayerPrefs.SetFloat (packOfferID [i], 1);
				PlayerPrefs.Save();
				packOffer [i] = false;
				packOfferFlag [i] = 1;
				if (debugFlag)
					Debug.Log ("###2### purchaseSucceededEvent: " + pid);
				return;
			}
		}

		if (pid == null)
			return;
		if (debugFlag)
			Debug.Log ("###3### purchaseSucceededEvent: " + pid);
		GameItem gi = null;
		gi = getGameItem (modelItems, pid);
		if (gi == null)
			gi = getGameItem (landItems, pid);

		if (gi == null)
			return;

	// Already owned (any positive state except 3): only the stored value is repaired when
	// purchasedState is still 0, and no counter changes.
	if (gi.state > 0 && gi.state != 3) {
			if (gi.purchasedState == 0) {
					PlayerPrefs.SetFloat (gi.productIdentifier, 1);
					PlayerPrefs.Save();
				}
			return;
		}

	// Both calls raise startingContentCount once per matching item. The single decrement below
	// cancels one of them, so a product found once counts as bought in totalPurchased. For
	// example, a count of 4 becomes 5 and then 4 again.
	ctx.enableContent (ctx.modelItems, gi.productIdentifier);
	ctx.enableContent (ctx.landItems, gi.productIdentifier);

		gi.purchasedState = 1;
		gi.orderState = 0;
		// Remote items go to state 5, which makes Update1 check for or download the bundle. Local
		// items stay at 1 because their content ships with the app.
		gi.state = 5;
		if (gi.localContent == 1)
			gi.state = 1;
		startingContentCount--;
		if (debugFlag)
			Debug.Log ("purchase completed for " + gi.productIdentifier);
	}
	
	/// <summary>
	/// Undoes a pending order. Pack offers are always reloaded from PlayerPrefs, so an unconfirmed
	/// pack becomes offered again. A null pid clears the order flag on every item. A non-null pid
	/// clears only that item, and only when err is null.
	/// </summary>
	public void purchaseCancelled (string pid, string err)
	{
		loadPackOffers ();
		
		if (pid == null) {
			resetOrderFlag (modelItems);
			resetOrderFlag (landItems);
			
			if (pid == null)
				return;
		}
		
		if (err == null) {
			if (pid == null)
				return;
			if (debugFlag)
				Debug.Log ("####### purchaseCancelledEvent: " + pid);
			resetOrderFlag (modelItems, pid);
			resetOrderFlag (landItems, pid);
		}
	}
	
	/// <summary>
	/// Passes the error through, so a failure with a message reloads the pack offers but leaves
	/// item order flags set.
	/// </summary>
	public void purchaseFailed (string pid, string err)
	{
		purchaseCancelled (pid, err);
	}

	/// <summary>
	/// Removes ownership of every item with this id in both catalogs and stores 0.
	/// </summary>
	public void purchaseRefunded (string pid)
	{
		if (debugFlag)
			Debug.Log ("####### purchaseRefundedEvent: " + pid);
		
		disableContent (modelItems, pid);
		disableContent (landItems, pid);
	}

	public void resetOrderFlag (GameItem [] it)
	{
		if (it == null)
			return;
		for (int i = 0; i < it.Length; i++) {
			it [i].orderState = 0;
		}
	}
	
	public void resetOrderFlag (GameItem [] it, string id)
	{
		if (it == null)
			return;
		for (int i = 0; i < it.Length; i++) {
			if (it [i].productIdentifier == id)
				it [i].orderState = 0;
		}
	}

	/// <summary>
	/// Sets the state, order and purchase fields to 0 and writes the 0 to PlayerPrefs at once, so
	/// the next loadPurchases also sees the item as not owned.
	/// </summary>
	public void disableContent (GameItem [] it, String id)
	{
		if (it == null)
			return;
		for (int i = 0; i < it.Length; i++) {
			if (it [i].productIdentifier == id) {
				it [i].state = 0;
				it [i].orderState = 0;
				it [i].purchasedState = 0;
				PlayerPrefs.SetFloat (it [i].productIdentifier, it [i].state);
				PlayerPrefs.Save();
			}
		}
	}

   /// <summary>
   /// Grants a single item and persists 1 under its id, so loadPurchases keeps it owned in later
   /// runs. Each call also raises startingContentCount, so the item does not count as bought. A
   /// null item is ignored.
   /// </summary>
   public void enableContent (GameItem it)
	{
		if (debugFlag)
			Debug.Log ("enableContent");
		if (it == null)
			return;
		it.purchasedState = 1;
		it.state = 1;
		it.orderState = 0;
		PlayerPrefs.SetFloat (it.productIdentifier, it.state);
		PlayerPrefs.Save();
		startingContentCount++;
		if (debugFlag)
			Debug.Log ("Content Enabled for " + it.productIdentifier);
	}

	/// <summary>
	/// The index guard lets loadContent call this with fixed indices regardless of list size;
	/// indices past the end do nothing. A null array throws.
	/// </summary>
	public void enableContent (GameItem [] it, int i)
	{
		if (it.Length > i)
			enableContent (it, it[i].productIdentifier);
	}

	/// <summary>
	/// Every item with a matching id is granted, and each match raises startingContentCount, so
	/// duplicate ids count more than once. PlayerPrefs is saved once, after the loop.
	/// </summary>
	public void enableContent (GameItem [] it, String id)
	{
		if (debugFlag)
			Debug.Log ("enableContent");
		if (it == null)
			return;
		for (int i = 0; i < it.Length; i++) {
			if (it [i].productIdentifier == id) {                    
				it [i].purchasedState = 1;
				it [i].state = 1;
				it [i].orderState = 0;
				PlayerPrefs.SetFloat (it [i].productIdentifier, it [i].state);
				startingContentCount++;
				if (debugFlag)
					Debug.Log ("Content Enabled for " + id);
			}
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Returns the first item whose id matches with ordinal string equality, or null. loadContent
	/// passes the result straight to enableContent, which ignores null.
	/// </summary>
	public GameItem getGameItem (GameItem [] it, String id)
	{
		if (it == null)
			return null;
		for (int i = 0; i < it.Length; i++) {
			if (it [i].productIdentifier == id)
				return it [i];
		}
		return null;
	}

	/// <summary>
	/// Reads each item's stored value, where a missing key reads 0, and mirrors it into
	/// purchasedState. Owned items without local content become state 5 so Update1 fetches their
	/// bundle. Example: stored 1 with localContent 0 gives state 5; stored 1 with localContent 1
	/// stays 1.
	/// </summary>
	public void loadPurchases (GameItem [] it)
	{
		if (it == null) {
			return;
		}
		for (int i = 0; i < it.Length; i++) {
			it [i].state = PlayerPrefs.GetFloat (it [i].productIdentifier);
			it [i].purchasedState = it [i].state;
			
			if (it[i].state == 1 && it [i].localContent == 0) {
				it [i].state = 5;
			}
			
			if (debugFlag)
				Debug.Log ("loadPurchases: id=" + it [i].productIdentifier + " state=" + it [i].state);
		}
	}


	/// <summary>
	/// Stores 1 for items in any positive state except 3, and 0 otherwise, including items in state
	/// 0 or 3.
	/// </summary>
	public void savePurchases (GameItem [] it)
	{
		if (it == null)
			return;
		for (int i = 0; i < it.Length; i++) {
			float f = 0;
			
			if (it [i].state > 0 && it[i].state != 3)
				f = 1;
			
			PlayerPrefs.SetFloat (it [i].productIdentifier, f);
			PlayerPrefs.Save();
			if (debugFlag)
				Debug.Log ("savePurchases: id=" + it [i].productIdentifier + " state=" + it [i].state);
		}
	}

	/// <summary>
	/// 0 means no store product data yet, 1 means data received, and 2 means Update1 has already
	/// handled it once.
	/// </summary>
	static float productDataReceived = 0;

	private void saleListReceived (List<GameItem> list)
	{
		saleItemsList = list;
		productDataReceived = 1;
	}
	
	private void billingSupportedEvent ()
	{
		Debug.Log ("billingSupportedEvent");
	}
	
	private void billingNotSupportedEvent (string error)
	{
		Debug.Log ("billingNotSupportedEvent: " + error);
	}
	
	/// <summary>
	/// Replays every purchase the store reports: purchased ids go through purchaseSucceeded and
	/// refunded ids through purchaseRefunded. This is how ownership is restored on a fresh install.
	/// The sku list is only logged.
	/// </summary>
	private void queryInventorySucceededEvent (List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus)
	{
		Debug.Log (string.Format (
			"queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", 
			purchases.Count,
			skus.Count));

		foreach (Prime31.GooglePurchase gp in purchases) {
						if (gp.purchaseState == Prime31.GooglePurchase.GooglePurchaseState.Purchased) {
								purchaseSucceeded (gp.productId);
						} else {
				if (gp.purchaseState == Prime31.GooglePurchase.GooglePurchaseState.Refunded) {
					purchaseRefunded (gp.productId);
				} else {
					// skip - not purchased or cancelled
					Debug.Log ("No Action for " + gp.productId);
				}
			}
				}

			Debug.Log ("Product ID list start");

				foreach (Prime31.GoogleSkuInfo gps in skus) {
			Debug.Log (gps.productId + " sky productId=" + gps.productId);
				}

		Debug.Log ("Product ID list end");
	}
	
	
	private void queryInventoryFailedEvent (string error)
	{
		Debug.Log ("queryInventoryFailedEvent: " + error);
	}
	
	
	private void purchaseCompleteAwaitingVerificationEvent (string purchaseData, string signature)
	{
		Debug.Log ("purchaseCompleteAwaitingVerificationEvent");
	}
	
	
	/// <summary>
	/// Routes a single purchase result by its state: purchased, refunded, or anything else, which
	/// is treated as a cancellation of that id with no error text.
	/// </summary>
	private void purchaseSucceededEvent (Prime31.GooglePurchase purchase)
	{
		Debug.Log ("purchaseSucceededEvent: " + purchase.productId + " state=" + purchase.purchaseState);
	
		if (purchase.purchaseState == Prime31.GooglePurchase.GooglePurchaseState.Purchased) {
			Debug.Log ("Will call purchaseSucceeded");
			purchaseSucceeded (purchase.productId);
		} else {
						if (purchase.purchaseState == Prime31.GooglePurchase.GooglePurchaseState.Refunded) {
								Debug.Log ("Will call purchaseRefunded");
								purchaseRefunded (purchase.productId);
						} else {
								Debug.Log ("Will call purchaseCancelled");
								purchaseCancelled (purchase.productId, null);
						}
				}
	}
	
	
	/// <summary>
	/// The store gives no product id here, so the id saved by purchaseItem is cancelled instead. It
	/// is then cleared so a later failure cannot match it again.
	/// </summary>
	private void purchaseFailedEvent (string error, int resp)
	{
		Debug.Log ("purchaseFailedEvent: " + error);
		if (purchaseProductId != "") {
			purchaseCancelled (purchaseProductId, null);
		}
		purchaseProductId = "";
	}
	
	
	private void consumePurchaseSucceededEvent (Prime31.GooglePurchase purchase)
	{
		Debug.Log ("consumePurchaseSucceededEvent: " + purchase);
	}
	
	
	private void consumePurchaseFailedEvent (string error)
	{
		Debug.Log ("consumePurchaseFailedEvent: " + error);
	}

  /// <summary>
  /// Builds a folder name from an index and kind (1 model, 2 landscape) and delegates to the string
  /// overload. Any other kind returns null.
  /// </summary>
  public GameItem loadResource (int i, int type)
	{
	    String name = "none";

	    if (type == 1)
					name = "Model" + i + "/";
	    else if (type == 2)
					name = "Landscape" + i + "/";
	    else {
					if (debugFlag)
							Debug.Log ("loadResource for " + name + " type=" + type + " - invalid type");
					return null;
			}

		return loadResource (name, type);
	}

	/// <summary>
	/// Builds a local GameItem from resource files under name: desc (at least 3 lines), productId,
	/// image and params are required. A Prefab is required for models (type 1) only. The crashed
	/// prefab, sky material, cube map and object prefabs are optional. Any exception returns null,
	/// and loadContent drops null results.
	/// </summary>
	public GameItem loadResource (String name, int type) 
	{
		try {

				GameItem gi = new GameItem ();
				
				// Example: "models/Heli1" gives appDataPath "models/" and modelDirName "Heli1". A
				// name with no slash leaves both unset.
				int n1 = name.LastIndexOf ("/");
				if (n1 >= 0) {
						gi.appDataPath = name.Substring (0, n1 + 1);
						gi.modelDirName = name.Substring (n1 + 1);
				}
				gi.path = name;
				name += "/";

				if (resourceTable == null)
						resourceTable = new Hashtable ();

				if (debugFlag)
						Debug.Log ("loadResource for " + name + "desc");
				String[] lines = readResourceText (name + "desc");
				if (lines == null) {
						if (debugFlag)
								Debug.Log ("111 loadResource for " + name + " desc missing");
						return null;
				}
				if (debugFlag)
						Debug.Log ("loaded");
				// desc supplies the title, description and formatted price on its first three
				// lines.
				if (lines.Length < 3) {
						if (debugFlag)
								Debug.Log ("loadResource for " + name + " desc less than 3 lines");
						return null;
				}

				String[] lines1 = readResourceText (name + "productId");
				if (lines1 == null) {
						if (debugFlag)
								Debug.Log ("loadResource for " + name + " productId missing");
						return null;
				}

				gi.productIdentifier = lines1 [0];

				gi.title = lines [0];
				gi.description = lines [1];
				gi.formattedPrice = lines [2];
				// Local items start owned (state 1) with localContent 1. loadContent resets them
				// to 0 later and grants only the first few.
				gi.state = 1;
				gi.showState = 1;
				gi.localContent = 1;

				gi.texture = readResourceImage (name + "image");

				if (gi.texture == null) {
						if (debugFlag)
								Debug.Log ("loadResource for " + name + " image missing");
						return null;
				}

				gi.type = type;

				// A missing prefab ends the load for models only; a landscape without one can
				// still use a sky material in instantiateLandscape.
				gi.gobj = (GameObject)Resources.Load (name + "Prefab");
				if (gi.gobj == null) {
						if (debugFlag)
								Debug.Log ("loadResource for " + name + " prefab missing");
						if (type == 1)
							return null;
				}
					
				// Falls back to the intact prefab, so getModelC always has an object when getModel
				// does.
				gi.gobj1 = (GameObject)Resources.Load (name + "PrefabCrashed");
				if (gi.gobj1 == null) 
					gi.gobj1 = gi.gobj;
			
				gi.skyMat = readResourceMaterial (name + "SkyMat");
				if (gi.skyMat == null)
						if (debugFlag)
								Debug.Log ("loadResource for " + name + " image missing");

				gi.cubeMap = (Cubemap)Resources.Load (name + "CubeMap");

				gi.paramLines = readResourceText (name + "params");
				if (gi.paramLines == null) {
						if (debugFlag)
								Debug.Log ("loadResource for " + name + " params missing");
						return null;
				}
				
				// The file name appID.productId.params.txt is the same name getFile uses when
				// caching a product's params.txt, so a later cached getFile call for this product
				// finds these lines.
				FileUtils.WriteAllLines (Application.persistentDataPath, "", appID + "." + gi.productIdentifier + ".params.txt", gi.paramLines);

				gi.loadParams ();

				// Only the side effect of setting secondParamName is kept here; the returned lines
				// are discarded.
				this.getSecondParamLines (0, gi);

					gi.intObjBase = (GameObject)Resources.Load (name + "ObjectsBase");
					if (gi.intObjBase == null)
							if (debugFlag)
									Debug.Log ("loadResource for " + name + " ObjectBase not found");

					gi.intObjAir = (GameObject)Resources.Load (name + "ObjectsAir");
					if (gi.intObjAir == null)
							if (debugFlag)
									Debug.Log ("loadResource for " + name + " ObjectAir not found");

					gi.intObjWater = (GameObject)Resources.Load (name + "ObjectsWater");
					if (gi.intObjWater == null)
							if (debugFlag)
									Debug.Log ("loadResource for " + name + " ObjectWater not found");

				
				// A duplicate id keeps the first path in resourceTable, but the item is still
				// returned and added to the catalog.
				try {
						resourceTable.Add (gi.productIdentifier, name);
				} catch (Exception x) {
                    Debug.Log("************* duplicate product id " + gi.productIdentifier + " for name " + name);
				}

                return gi;

		} catch (Exception e) {
				Debug.Log ("**************loadResource exception for " + name + " type=" + type);
				return null;
		}
	}

	/// <summary>
	/// Same as the longer overload, with ctx.deleteCache as the cache policy.
	/// </summary>
	public string[] getFile (string apath, string url, string appID, string prodId, 
	                         string prodLoc, string listname)
	{
		return getFile (apath, url, appID, prodId, 
		                prodLoc, listname, ctx.deleteCache);
	}

	/// <summary>
	/// Fetches a text file as lines from url[/prodLoc]/listname. The local cache is named
	/// appID[.prodId].listname in apath. Returns null when neither source gives lines or when an
	/// exception occurs.
	/// </summary>
	public string[] getFile (string apath, string url, string appID, string prodId, 
	                         string prodLoc, string listname, bool delcache)
	{
		if (debugFlag)
				Debug.Log ("getFile: " + url+" appID="+appID+" prodId="+prodId+" prodLoc="+prodLoc+" name="+listname+" cache="+delcache);

		string sx = "";
		string sy = "";

		// Empty ids and locations are treated as absent, so neither adds a dot or slash segment.
		if (prodId != null)
		if (prodId.Length == 0)
				prodId = null;
		if (prodLoc != null)
		if (prodLoc.Length == 0)
				prodLoc = null;

		if (prodId != null)
				sx = "." + prodId;
		if (prodLoc != null)
				sy = "/" + prodLoc;		
		// Example: appID "a", prodId "p", prodLoc "L" and list "desc.txt" read from url +
		// "/L/desc.txt" and cache as "a.p.desc.txt".
		appID += sx;
		url += sy;


		string[] lines = null;

        try {
            // Web first: a successful download refreshes the cache file, and an unreachable web
            // falls back to the cached copy.
            if (delcache) {
                lines = readWebFileLines (url + "/" + listname);
                if (lines == null)
                        lines = readFileLines (apath, "", appID+"."+listname);
                else
                        FileUtils.WriteAllLines (apath, "", appID+"."+listname, lines);
            } else {
                    // Cache first: the web is tried only when no cached file exists, and the
                    // downloaded lines are written to the cache.
                    lines = readFileLines (apath, "", appID+"."+listname);
                    if (lines == null) {
                            lines = readWebFileLines (url + "/" + listname);
                            FileUtils.WriteAllLines (apath, "", appID+"."+listname, lines);
                    }
            }

                if (lines == null)
                        if (debugFlag)
                                Debug.Log ("getFile: " + url + "/" + listname + " is NULL");
                
                if (lines != null)
                        if (debugFlag)
                                Debug.Log ("getFile: " + url + "/" + listname + " #lines=" + lines.Length);
                return lines;

        } catch (Exception e) {
            if (debugFlag)
                Debug.Log ("getFile exeption=" + e.Message);
            if (debugFlag)
            Debug.Log ("file " + url + "/" + listname);
            return null;
        }
	}

    /// <summary>
    /// Builds a map from location to product id from a remote list of "id location" lines, always
    /// bypassing the cache. Lines without exactly two tokens are skipped. A repeated location makes
    /// Hashtable.Add throw; the catch then returns the entries added so far.
    /// </summary>
    Hashtable readNetItems (Hashtable ht, string url, string appID, string listname)
    {
        try {
            string[] lines = null;
            string appDataPath = Application.persistentDataPath + "/" + appID;

            lines = getFile (apath, url, appID, "", "", listname, true);

            if (lines != null) {
                for (int i = 0; i < lines.Length; i++) {
                        if (debugFlag)
                                Debug.Log ("readGameItems: content name=" + lines [i]);
                        string[] lines1 = null;
                        string prodId = null;
                        string prodLoc = null;

                        string [] tmp = geTwoEntries (lines [i]);
                        if (tmp == null) {
                            continue;
                        } 
                        prodId = tmp [0];
                        prodLoc = tmp [1];

                        if (debugFlag)
                                Debug.Log ("readGameItems: prodId=" + prodId + " prodLoc=" + prodLoc);

            ht.Add (prodLoc, prodId);
            }
                   }
        } catch (Exception e) {
        }
                        return ht;
    }

	/// <summary>
	/// Reads a remote list (always fetched fresh) and creates one store GameItem per entry whose
	/// desc.txt has at least 3 lines. A line with a single token serves as both product id and
	/// location. Any exception returns null and discards the items gathered so far.
	/// </summary>
	List<GameItem> readGameItems (string apath, string url, string appID, string listname)
	{
		try {
			List<GameItem> gia = new List<GameItem> ();
			string[] lines = null;
			string appDataPath = apath + "/" + appID;
		
			lines = getFile (apath, url, appID, "", "", listname, true);

			if (lines != null)
					if (debugFlag)
							Debug.Log ("readGameItems: length=" + lines.Length + " url=" + url);
			if (lines == null)
					if (debugFlag)
							Debug.Log ("readGameItems: length=0"+ " url=" + url);

				if (lines != null)
				for (int i = 0; i < lines.Length; i++) {
						if (debugFlag)
								Debug.Log ("readGameItems: content name=" + lines [i]);
					string[] lines1 = null;
						string prodId = null;
						string prodLoc = null;

						string [] tmp = geTwoEntries (lines [i]);
						if (tmp == null) {
							if (debugFlag)
								Debug.Log ("readGameItems: prodId=prodLoc=" + lines [i]);
							prodId = lines [i];
							prodLoc = lines [i];
						} else {
							prodId = tmp [0];
							prodLoc = tmp [1];
						
						if (debugFlag)
								Debug.Log ("readGameItems: prodId=" + prodId + " prodLoc=" + prodLoc);
						}

						if (ctx.storageType == Context.STORAGE_COMMON)
			               	       if (prodLoc == null)
                                if (debugFlag)
                                    Debug.Log("readGameItems: Context.STORAGE_COMMON - content location missing for name=" + lines[i]);

					// Per-product desc files follow the deleteCache policy, unlike the list
					// itself.
					lines1 = getFile (apath, url, appID, prodId, prodLoc, "desc.txt", ctx.deleteCache);
			

					if (lines1 != null)
					if (lines1.Length >= 3) {
							GameItem gi = new GameItem ();
							gi.productIdentifier = prodId;
							gi.productLocation = prodLoc;
							gi.title = lines1 [0];
							gi.description = lines1 [1].Trim ();
							gi.formattedPrice = lines1 [2];

						    // The model kind comes from folder names within the location. Later
						    // matches override earlier ones, and a location matching none leaves
						    // mType at its default.
						    if (gi.productLocation.Contains ("ModelHelis")) {
				                gi.mType = M_HELI;
			                    }
			                    if (gi.productLocation.Contains ("ModelPlanes")) {
				                gi.mType = M_PLANE;
			                    }
			                    if (gi.productLocation.Contains ("ModelBoats")) {
				                gi.mType = M_BOAT;
							}

				             	if (gi.productLocation.Contains ("ModelCars")) {
					             	gi.mType = M_CAR;
				                }
										
        		                // Remote landscapes are marked usable by helicopters and planes
        		                // but not boats; the car flag is left untouched.
        		                if (gi.productLocation.Contains("Landscapes"))
                                    {
							            gi.landHeliFlag = 1;
							            gi.landPlaneFlag = 1;
							            gi.landBoatFlag = 0;
						            }

							gia.Add (gi);
							if (debugFlag)
									Debug.Log ("readGameItems: *** Adding prodId=" + prodId + " prodLoc=" + prodLoc);
					}

				}
				if (gia != null)
						if (debugFlag)
								Debug.Log ("readGameItems list items=" + gia.Count);

				if (gia == null)
						if (debugFlag)
								Debug.Log ("readGameItems list IS NULL");
				return gia;
		} catch (Exception e) {
			return null;
		}
	}

	/// <summary>
	/// Splits a trimmed line on spaces and returns the two tokens only when there are exactly two.
	/// For example, "x y" gives ["x","y"], while "x" and "x y z" give null. A null line also gives
	/// null through the catch.
	/// </summary>
	String[] geTwoEntries (String line)
	{
		try {
				line = line.Trim ();
				if (line.Length == 0)
						return null;
				char[] delimiter = new char[]{' '};
				String[] tmp = line.Split (delimiter, StringSplitOptions.RemoveEmptyEntries);

				if (tmp == null)
						return null;
				if (tmp.Length != 2)
						return null;

				return tmp;
		} catch (Exception e) {
				return null;
		}
	}

	/// <summary>
	/// Concatenates the three lists in order def, own, store, skipping null lists. n1, n2 and n3
	/// are the end offsets of each part. Example: def 3, own null, store 2 give n1 = 3, n2 = 3, n3
	/// = 5, so indices 0 to 2 come from def and 3 to 4 from store.
	/// </summary>
	GameItem[] buildGameItems (List<GameItem> def, List<GameItem> own, List<GameItem> store)
	{
		GameItem[] defm = null;
		GameItem[] ownm = null;
		GameItem[] storem = null;
		
		if (def != null)
				defm = def.ToArray ();
		if (own != null)
				ownm = own.ToArray ();
		if (store != null)
				storem = store.ToArray ();
		
		int n = 0;
		int n1 = 0;
		int n2 = 0;
		int n3 = 0;
		
		if (def != null) {
				n += defm.Length;
				n1 = n;
		}
		if (own != null) {
				n += ownm.Length;
				n2 = n;
		} else {
				n2 = n;
		}
		if (store != null) {
				n += storem.Length;
				n3 = n;
		} else {
				n3 = n;
		}
		
		GameItem[] res = new GameItem[n];
		
		for (int i = 0; i < n; i++) {
				if (i < n1)
						res [i] = defm [i];
				if ((i >= n1) && (i < n2))
						res [i] = ownm [i - n1];
				if ((i >= n2) && (i < n3))
						res [i] = storem [i - n2];
		}
		
		return res;
	}

	/// <summary>
	/// Removes from pruned every item whose product id also appears in orig. Example: local {a, b}
	/// and store {b, c} leave the store with {c}. Either list null means nothing changes.
	/// </summary>
	void prune (List<GameItem> orig, List<GameItem> pruned)
	{
		if (pruned == null)
				return;

		if (orig == null)
				return;

		// Iterates over a snapshot array so that removing from the list does not disturb the scan.
		GameItem[] og = pruned.ToArray ();

		if (og == null)
				return;

		foreach (GameItem o in orig) {
			for (int j = 0; j < og.Length; j++) {
					if (o.productIdentifier == og [j].productIdentifier) {
							pruned.Remove (og [j]);
					}
			}
		}
	}

	/// <summary>
	/// Returns the lines of a local file, or null when reading throws, which covers a missing file.
	/// </summary>
	public string[] readFileLines (string appDataPath, string path, string name)
	{
    
		try {
			if (Context.debugFlag)
					Debug.Log ("readFileLines: appPath=" + appDataPath + " path=" + path + " name=" + name);
			string[] s = FileUtils.ReadAllLines (appDataPath, path, name);
			return s;
		} catch (Exception e) {
			if (debugFlag)
				Debug.Log ("readFileLines: NOT FOUND: " + appDataPath + " path=" + path + " name=" + name);
			return null;
		}
 
	}

	/// <summary>
	/// Treats carrier data or local network reachability as connected. This only reports whether a
	/// route exists; it does not test a server.
	/// </summary>
	public void checkInternet()
	{
            try
            {
            bool b = false;
            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                b = true;
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                b = true;

            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                b = true;
            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                b = true;

            internetConnect = b;
        } catch (System.Exception e)
            {
            }
    }

    string[] readWebFileLines (string url)
	{
	return FileUtils.readWebFileLines (url);
	}

	/// <summary>
	/// Loads a TextAsset from Resources and splits it into lines. A missing asset and an asset with
	/// no lines both return null, so callers treat an empty file as missing.
	/// </summary>
	public string[] readResourceText (string respath)
	{
		StringReader sr = null;
		List<string> ls = new List<string> ();
		TextAsset textAsset = (TextAsset)Resources.Load (respath, typeof(TextAsset));
		
		if (textAsset == null) {
						return null;
				}
		
		sr = new StringReader (textAsset.text);

		if (sr == null) {
			return null;
		}

		String line;
		while ((line = sr.ReadLine()) != null) {
				ls.Add (line);
		}
		if (ls.Count == 0) 
		    return null;

		string[] lines = ls.ToArray ();

		return lines;
	}

	/// <summary>
	/// The loaded asset replaces the texture created first. A missing resource gives null, and an
	/// asset that is not a Texture2D fails the cast and also gives null through the catch.
	/// </summary>
	Texture readResourceImage (string respath)
	{
		Texture t = null;
		try {		
				Texture2D tx = new Texture2D (256, 256, TextureFormat.RGB24, false);
				tx = (Texture2D)Resources.Load (respath);
				t = tx;
		} catch (Exception e) {
		}
		return t;
	}

	Material readResourceMaterial (string respath)
	{
		Material m = null;
		try {		
				m = (Material)Resources.Load (respath);
		} catch (Exception e) {
		}
		return m;
	}

	/// <summary>
	/// Rebuilds both 15-entry arrays. loadWind indexes wfName directly, so wind indices must stay
	/// between 0 and 14.
	/// </summary>
	public void bildWindNames ()
	{
		wName = new string [15];
		wName [0] = "No Wind";
		wName [1] = "Gusty Day 1";
		wName [2] = "Gusty Day 2";
		wName [3] = "Gusty Day 3";
		wName [4] = "Gusty Day 4";
        wName[5] = "Windy Day 1";
        wName[6] = "Windy Day 2";
        wName[7] = "Windy Day 3";
        wName [8] = "Windy Day 4";
        wName[9] = "Summer Day 1";
        wName[10] = "Summer Day 2";
        wName[11] = "Summer Day 3";
        wName[12] = "Summer Day 4";
        wName [13] = "Steady Wind";
		wName [14] = "Steady Updraft";
				
		wfName = new string [15];
		wfName [0] = "DeadCalm";
		wfName [1] = "GustyDay1";
		wfName [2] = "GustyDay2";
		wfName [3] = "GustyDay3";
		wfName [4] = "GustyDay4";
        wfName [5] = "WindyDay1";
        wfName[6] = "WindyDay2";
        wfName[7] = "WindyDay3";
        wfName [8] = "WindyDay4";
        wfName[9] = "SummerDay1";
        wfName[10] = "SummerDay2";
        wfName[11] = "SummerDay3";
        wfName[12] = "SummerDay4";
        wfName [13] = "Constant1";
		wfName [14] = "ConstantUp1";
	}

	public string getAssetName() 
	{
		return assetName;
	}

	private float exitFlag = 0;

	public float getExitFlag()
	{
		return exitFlag;
	}

	public void setExitFlag(float fl)
	{
		exitFlag = fl;
	}

	public string getAPath ()
	{
		return apath;
	}

	public bool getUse ()
	{
		return useAll;
	}

    public bool isLowEnd ()
	{
		return lowEnd;
	}

	private void setLowEnd()
	{
		lowEnd = true;
	}

	/// <summary>
	/// Starts a stopwatch in milliseconds and clears recorded entries; timesGet and timesRec
	/// measure from the last of these calls.
	/// </summary>
	public void timesInit()
	{
		timeList = new List<string> ();
		saveTime1 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
	}

	/// <summary>
	/// Returns milliseconds since the previous mark and moves the mark. For example, marks at 1000
	/// ms and then 1250 ms return 250.
	/// </summary>
	public int timesGet()
	{
		long saveTime2 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
		
		long dt = saveTime2 - saveTime1;

		saveTime1 = saveTime2;


		return (int)dt;
	}

	/// <summary>
	/// Like timesGet, but stores "label time=ms" for timesPrint instead of returning the value.
	/// </summary>
	public void timesRec(string s)
	{
		long saveTime2 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
		
		long dt = saveTime2 - saveTime1;

		timeList.Add ("" + s + " time=" + dt);

		saveTime1 = saveTime2;
	}

	private long saveTime1;
	List<string> timeList = new List<string> ();

	public void timesPrint()
	{
		foreach (string s in timeList) {
				Debug.Log ("--->" + s);
		}
	}

	/// <summary>
	/// Sets build configuration for one app variant: app and model type, list names, appID, pack
	/// ids, test switches, controller defaults and the content base address. It also marks the
	/// object as persistent across scenes and checks connectivity. Everything later reads what this
	/// sets, so it must run before the first Update.
	/// </summary>
	public void Awake1 ()
	{
		debugFlag = false;

		if (debugFlag)
				Debug.Log ("Context: Absolute RC build 1501");

		// These fixed values select every model-type branch below.
		modelType = APP_BOATS;
		appType = APP_IAP;

		storageType = STORAGE_COMMON;

		modelList = "V299modelsAbsoluteRC.txt";
		landscapeList = "landscapesAbsoluteRC.txt";
		assetName = "model.unity3d";
		appWebID = "common-v5";

		bool logDebugFlag = false;
		// Editor-only flag, used below to write productId files into the project's resource
		// folders.
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
				logDebugFlag = true;

		if (modelType == APP_PLANE)
				appID = "cvplane2ver296";
		if (modelType == APP_HELI)
				appID = "cvheli2ver296";
		if (modelType == APP_ALL)
				appID = "cvallver296";
		if (modelType == APP_BOATS)
				appID = "cvboatsver296";
        if (modelType == APP_BOATS1)
            appID = "cvboats1ver296";

        if (modelType == APP_PLANE)
        {
            modelList = "V299modelsPlaneANDR-V1.txt";
            landscapeList = "landscapesPlaneANDR-V1.txt";
        }
        if (modelType == APP_HELI)
        {
            modelList = "V299modelsHeliANDR-V1.txt";
            landscapeList = "landscapesHeliANDR-V1.txt";
        }
        if (modelType == APP_ALL)
        {
            modelList = "V299modelsAllANDR-V1.txt";
            landscapeList = "landscapesAllANDR-V1.txt";
        }
        if (modelType == APP_BOATS)
        {
            modelList = "V299modelsBoatsANDR-V1.txt";
            landscapeList = "landscapesBoatsANDR-V1.txt";
        }
        if (modelType == APP_BOATS1)
        {
            modelList = "V299modelsBoats1ANDR-V1.txt";
            landscapeList = "landscapesBoats1ANDR-V1.txt";
        }



        // APP_BOATS1 has no case here, so it keeps the pack ids from the field initializer.
        if (modelType == APP_PLANE) {
			packOfferID [0] = "com.wellafen.cvplane2.allhelimodels1";
			packOfferID [1] = "com.wellafen.cvplane2.allplanemodels1";
		}
		if (modelType == APP_HELI) {
			packOfferID [0] = "com.wellafen.cvheli2.allhelimodels1";
			packOfferID [1] = "com.wellafen.cvheli2.allplanemodels1";
		}
		if (modelType == APP_ALL) {
			packOfferID [0] = "com.wellafen.all.allhelimodels1";
			packOfferID [1] = "com.wellafen.all.allplanemodels1";
		}
		if (modelType == APP_BOATS) {
			packOfferID [0] = "com.wellafen.boat1.allhelimodels1";
			packOfferID [1] = "com.wellafen.boat1.allplanemodels1";
		}

		if (appType == APP_FULL) {
			if (modelType == APP_PLANE) {
				packOfferID [0] = "com.wellafen.cvplane1.allhelimodels1";
				packOfferID [1] = "com.wellafen.cvplane1.allplanemodels1";
			}
			if (modelType == APP_HELI) {
				packOfferID [0] = "com.wellafen.cvapp1.allhelimodels1";
				packOfferID [1] = "com.wellafen.cvapp1.allplanemodels1";
			}
		}

        // Editor only: writes productId.txt files so these landscape resource folders carry
        // product ids that loadResource can read.
        if (logDebugFlag) {
            FileUtils.WriteAllLines("", "Assets/Resources/landscapes/BoatRaceTrack#2", "productId.txt", (new string[] { "plane.land.track2" }));
            FileUtils.WriteAllLines("", "Assets/Resources/landscapes/BoatRaceTrack#3", "productId.txt", (new string[] { "plane.land.track3" }));
            FileUtils.WriteAllLines("", "Assets/Resources/landscapes/BoatRaceTrack#4", "productId.txt", (new string[] { "plane.land.track4" }));
            FileUtils.WriteAllLines("", "Assets/Resources/landscapes/CarTrack#2", "productId.txt", (new string[] { "plane.land.cartrack1" }));
        }


        for (int i = 0; i < packOfferFlag.Length; i++)
        {
            packOfferFlag[i] = 0f;
        }
        for (int i = 0; i < packOffer.Length; i++)
        {
            packOffer[i] = false;
        }

        bildWindNames ();

		flagUnapprovedPurchases = 0;
		test = 0;
		useRemoteContent = true;
		useAll = false;
		loadFileModels = 1;
		standAloneRun = false;
		winFlag = 0;
		membersFlag = 0;
		enableReveiwPrompt = 1;

		payOption1 = 0;

		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 1;

        showCtlValues = 0;

		// With test above 0, purchases are simulated, remote store lists are skipped and restore
		// is off. Otherwise purchases go to the store and restore is on.
		if (test > 0) {
						deleteCache = false;
						testPurchase = 1;
						erasePurchases = 0;
						forceLoadParams = false;
						restorePurchasesFlag = false;
						demoMode = 0;
						flagUnapprovedPurchases = 0;
						useRemoteContent = false;
						loadFileModels = 1;
						deadBand = 0;
				} else {
						deleteCache = false;
						testPurchase = 0;
						erasePurchases = 0;
						forceLoadParams = false;
						restorePurchasesFlag = true;
						demoMode = 0;
						flagUnapprovedPurchases = 0;
				}

		// A stored controller type of 0 is replaced by 2 in the editor or when winFlag is set.
		controllerType = PlayerPrefs.GetFloat ("controllerType",0);
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || winFlag > 0)
                if (controllerType == 0)
                controllerType = 2;

        if (winFlag > 0)
                assetName = "modelw.unity3d";

		if (membersFlag == 1) {
			appID = "members1";
			modelList = "V299modelsAbsoluteRC.txt";
			landscapeList = "landscapesAbsoluteRC.txt";
		}

		Debug.Log ("Using modellist=" + modelList + " and landlist=" + landscapeList);
		
		groundLevel = -1.7f;
		controlMode = 2;
		controlModeBoat = 6;

		if (modelType == APP_BOATS) {
				camMode = 5;
				curSkill = 3;
		}
		if (modelType == APP_BOATS1) {
			camMode = 8;
			curSkill = 2;
		}

		curLandobject = 0;
		ctx = this;
		gx = new GameContext ();

		camMode1 = "Fixed";
		camMode2 = "Fixed Zoom+";
		camMode3 = "Pilot View";
		camMode4 = "Follow";
		camMode5 = "Follow (Far)";
		camMode6 = "Follow (Close)";
		camMode7 = "Pilot View (FPV)";
		camMode8 = "Track Follow";

		DontDestroyOnLoad (this.gameObject);

	
		baseAddress = baseAddress1;

		try {

			string[] ls = readWebFileLines ("http://s3.amazonaws.com/zalsabex.mobile1/mobile/contentAndroidServerURL.txt");

			if (ls != null) {
				string s = ls [0].Trim ();
			
				if (s.StartsWith ("http://"))
					baseAddress = s;
			}
		} catch (Exception e) {
		}

		// Common storage shares one content folder named by appWebID across builds; other storage
		// uses a folder per appID.
		webAddress = baseAddress + "/" + appID;

		if (storageType == STORAGE_COMMON)
				webAddress = baseAddress + "/" + appWebID;
		Debug.Log ("Build 927, using content URL: webAddress=" + webAddress);

		checkInternet ();
		// Records the starting connectivity so a later change can be detected by comparing
		// internetConnect with internetConnectOld.
		internetConnectOld = internetConnect;

		if (modelType == APP_BOATS || modelType == APP_BOATS1) {
			addURL = "market://details?id=com.wellafen.cvplane2";
			addText = "Please try our free flight simulator:\n\nAbsolute RC Simulator\n\nWind or rain outside, start flying now!";
		}
    }

	/// <summary>
	/// Order matters: getOptions must finish before loadContent, because loadContent reads
	/// enableFreeModels when granting free models.
	/// </summary>
	public void Awake2 ()
	{
		getOptions ();
		addMan = new AddManager (ctx);
		loadContent ();
	}
	
	/// <summary>
	/// Picks the starting model type, model and landscape, then loads the menu, play, purchase or
	/// sign-in scene. It runs only after loadContent. An empty catalog throws on the first
	/// getModelGameItem call and ends in the catch without changing scene.
	/// </summary>
	public void Awake3 ()
	{
		try {
				if (getModelGameItem (curModel).mType == M_HELI)
						PurchaseMenu.modelTypeStart = M_HELI;
				if (getModelGameItem (curModel).mType == M_PLANE)
						PurchaseMenu.modelTypeStart = M_PLANE;
				if (getModelGameItem (curModel).mType == M_BOAT)
						PurchaseMenu.modelTypeStart = M_BOAT;
				getProperLandscape ();

			int level = 0;
			level = LEVEL_MENU;

			if (test == 2)
					level = LEVEL_PLAY;

            // The second boat build opens the purchase screen on the landscape catalog instead of
            // the main menu.
            if (modelType == APP_BOATS1)
            {
                PurchaseMenu.gInd = ctx.curLandscape;
                PurchaseMenu.gItems = ctx.landItems;
                PurchaseMenu.type = 1;
                level = LEVEL_PURCHASE;
            }

			// Selects the first owned model whose kind matches the build (APP_ALL looks for
			// planes) and aligns the landscape to it. APP_BOATS1 has no case here and keeps
			// curModel.
			for (int i=0; i<modelItems.Length; i++) {
				if (modelItems[i].state == 1 && modelItems[i].mType == M_PLANE && modelType == APP_PLANE) {
						curModel = i;
						getProperLandscape();
						break;
					}
				if (modelItems[i].state == 1 && modelItems[i].mType == M_PLANE && modelType == APP_ALL) {
					curModel = i;
					getProperLandscape ();
					break;
				}
				if (modelItems[i].state == 1 && modelItems[i].mType == M_HELI && modelType == APP_HELI) {
					curModel = i;
					getProperLandscape ();
					break;
				}
				if (modelItems[i].state == 1 && modelItems[i].mType == M_BOAT && modelType == APP_BOATS) {
					curModel = i;
					getProperLandscape ();
					break;
				}
				}

				// Only after a complete loadContent. In members mode, a positive login result with
				// signInMode above zero sends the user to the sign-in scene, and the normal scene
				// load is skipped.
				if (loadingAllContentFinished == 1) {
                    if (ctx.membersFlag == 1) {
                            if (forceLogin == 1)
                                    lm.logout (webAddress);
                            if (lm.login (webAddress) > 0 && ctx.signInMode > 0) {
                                    SignInMenu.menuState = 0;
                                Application.LoadLevel (LEVEL_SIGNIN);
						return;
				}
			}

				
                    Application.LoadLevel(level);
			}
		} catch (Exception e) {
			Debug.Log ("Awake3 exception: " + e.Message);
		}
	}

	/// <summary>
	/// Rebuilds all content from scratch: local resources, store lists, stored purchases, free and
	/// full-version grants, pack offers, store inventory, ordering, imported models, controller
	/// data and the license manager. Its last step sets loadingAllContentFinished, so any exception
	/// leaves it unset and Awake3 will not leave the loading scene.
	/// </summary>
	public void loadContent ()
	{
		if (debugFlag)
			Debug.Log ("loadAllContent start");

		try {
			// Stores the time of this load under the key "loadContent".
			PlayerPrefs.SetString ("loadContent", DateTime.Now.ToString ());
			PlayerPrefs.Save ();

			startingContentCount = 0;

			for (int i = 0; i < bundleList.Count; i++) {
				bundleList [i].Unload (true);
			}
			bundleList = new List<AssetBundle> ();

			localModList = new List<GameItem> ();
			localLanList = new List<GameItem> ();

			// If either resource list is missing, its array is null and the loop below throws into
			// the catch, ending the whole load.
			string [] modNames = readResourceText ("models/models");
			string [] lanNames = readResourceText ("landscapes/landscapes");

			timesInit ();

			// Reading stops at the first comment line or blank line rather than skipping it, so
			// entries after one are never loaded.
			for (int i = 0; i < modNames.Length; i++) {
				modNames [i] = modNames [i].Trim ();
				if (modNames [i].StartsWith ("//"))
					break;
				if (modNames [i].Length == 0)
					break;
				if (debugFlag)
					Debug.Log ("load mod resource " + modNames [i]);
				GameItem gi = loadResource (modNames [i], 1);
				if (gi != null) {
					localModList.Add (gi);
					timesRec (modNames [i]);
				}
			}

			for (int i = 0; i < lanNames.Length; i++) {
				lanNames [i] = lanNames [i].Trim ();
				if (lanNames [i].StartsWith ("//"))
					break;
				if (lanNames [i].Length == 0)
					break;
				if (debugFlag)
					Debug.Log ("load land resource " + lanNames [i]);
				GameItem gi = loadResource (lanNames [i], 2);
				if (gi != null) {
					localLanList.Add (gi);
					timesRec (lanNames [i]);
				}
			}

			timesPrint ();

			if (debugFlag)
				Debug.Log ("all local content was loaded as purchased ******************");

			// Local items are first reset to not owned, and then only the first 4 models and first
			// 10 landscapes are granted. Example: with 2 local models, indices 2 and 3 are ignored
			// by the guard in enableContent.
			GameItem [] items = localModList.ToArray ();
			if (items != null && items.Length > 0) {
				for (int i = 0; i < items.Length; i++) {
					items [i].state = 0;
				}
			}
			enableContent (items, 0);
			enableContent (items, 1);
			enableContent (items, 2);
			enableContent (items, 3);

			items = localLanList.ToArray ();
			if (items != null && items.Length > 0) {
				for (int i = 0; i < items.Length; i++) {
					items [i].state = 0;
				}
			}
			enableContent (items, 0);
			enableContent (items, 1);
			enableContent (items, 2);
			enableContent (items, 3);
			enableContent (items, 4);
			enableContent (items, 5);
			enableContent (items, 6);
			enableContent (items, 7);
			enableContent (items, 8);
			enableContent (items, 9);

			modelItems = storeModList.ToArray ();
			modelItems = null;
			landItems = null;

			// Store entries whose id also exists locally are dropped before the catalogs are
			// built, so each id appears once with its local version. The assignments just above
			// are replaced by buildGameItems.
			prune (localModList, storeModList);
			prune (localLanList, storeLanList);

			modelItems = localModList.ToArray ();
			modelItems = storeModList.ToArray ();

			// Rewrites stored ownership from current states. Store items still have state 0 here,
			// so they are stored as 0. Pack flags are also set to 0.
			if (erasePurchases == 1) {
				if (storeModList.Count > 0)
					savePurchases (storeModList.ToArray ());
				if (storeLanList.Count > 0)
					savePurchases (storeLanList.ToArray ());
				if (localModList.Count > 0)
					savePurchases (localModList.ToArray ());
				if (localLanList.Count > 0)
					savePurchases (localLanList.ToArray ());

				for (int i = 0; i < packOfferID.Length; i++) {
					PlayerPrefs.SetFloat (packOfferID [i], 0);
				}
				PlayerPrefs.Save ();
			}

			modelItems = buildGameItems (localModList, null, storeModList);
			landItems = buildGameItems (localLanList, null, storeLanList);

			// level is the 1-based catalog position. Landscapes are renumbered after reordering;
			// models keep their pre-reorder numbers.
			if (modelItems != null) {
				for (int i = 0; i < modelItems.Length; i++) {
					modelItems [i].level = i + 1;
				}
			}
			if (landItems != null) {
				for (int i = 0; i < landItems.Length; i++) {
					landItems [i].level = i + 1;
				}
			}

			// Forces every landscape, including store entries, to type 2; showItemForCurrentModel
			// treats only type 1 as models.
			for (int i = 0; i < landItems.Length; i++) {
				landItems [i].type = 2;
			}

			if (debugFlag)
				Debug.Log ("loadOnlineContent: modelItems.Length = " + modelItems.Length);
			if (debugFlag)
				Debug.Log ("loadOnlineContent: landItems.Length = " + landItems.Length);

			bool freeModels = false;
			if (enableFreeModels == 1)
				freeModels = true;

			// The listed ids are granted only when they exist in this catalog; getGameItem returns
			// null for the rest, and enableContent ignores null.
			if (freeModels) {
				if (modelType == APP_ALL) {
					enableContent (getGameItem (modelItems, "com.wellafen.cvall.aquila"));
					enableContent (getGameItem (modelItems, "heli.bell47"));
					enableContent (getGameItem (modelItems, "drone.stormrace"));
					enableContent (getGameItem (modelItems, "boat.easycat"));
					enableContent (getGameItem (modelItems, "com.wellafen.cvall.lego"));
				}
				if (modelType == APP_PLANE) {
					enableContent (getGameItem (modelItems, "com.wellafen.cvplane2.aquila"));
					enableContent (getGameItem (modelItems, "heli.bell47"));
					enableContent (getGameItem (modelItems, "drone.stormrace"));
					enableContent (getGameItem (modelItems, "boat.easycat"));
					enableContent (getGameItem (modelItems, "com.wellafen.cvplane2.lego"));
				}
				if (modelType == APP_HELI) {
					Debug.Log ("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
					enableContent (getGameItem (modelItems, "com.wellafen.cvheli2.aquila"));
					enableContent (getGameItem (modelItems, "heli.bell47"));
					enableContent (getGameItem (modelItems, "drone.stormrace"));
					enableContent (getGameItem (modelItems, "boat.easycat"));
					enableContent (getGameItem (modelItems, "com.wellafen.cvheli2.lego"));
				}
				if (modelType == APP_BOATS) {
					Debug.Log ("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
					enableContent (getGameItem (modelItems, "com.wellafen.cvplane2.aquila"));
					enableContent (getGameItem (modelItems, "boat.bell47"));
					enableContent (getGameItem (modelItems, "drone.stormrace"));
					enableContent (getGameItem (modelItems, "boat.cat1"));
					enableContent (getGameItem (modelItems, "com.wellafen.cvplane2.lego"));
				}
			}

			if (appType == APP_FULL) {
				if (modelType == APP_PLANE) {
					enableContent (getGameItem (modelItems, "plane.at6"));
					enableContent (getGameItem (modelItems, "plane.p51"));
					enableContent (getGameItem (modelItems, "plane.a10"));
					enableContent (getGameItem (landItems, "plane.land.islandfliers"));
					enableContent (getGameItem (landItems, "plane.land.tangamanga"));
				}
				if (modelType == APP_HELI) {
					enableContent (getGameItem (modelItems, "heli.twister"));
					enableContent (getGameItem (modelItems, "heli.ch46"));
					enableContent (getGameItem (modelItems, "heli.trex450"));
					enableContent (getGameItem (landItems, "heli.land.islandfliers"));
					enableContent (getGameItem (landItems, "heli.land.tangamanga"));
				}
			}

			// Must run after the grants: the values enableContent wrote to PlayerPrefs come back
			// as 1 here. Previously bought store items come back as 5 so their bundles are
			// fetched.
			loadPurchases (ctx.modelItems);
			loadPurchases (ctx.landItems);

			loadPackOffers ();

			// The store query must follow loadPurchases, since it asks only about items not in
			// state 1.
			if (!useAll)
				initInAppPurchases ();

			// Owned items move ahead of unowned ones while keeping their relative order.
			if (!useAll)
				reorder (ctx.modelItems);
			if (!useAll)
				reorder (ctx.landItems);

			if (landItems != null) {
				for (int i = 0; i < landItems.Length; i++) {
					landItems [i].level = i + 1;
				}
			}

			// Unlock-all mode grants every item. Remote items become 5 so Update1 fetches their
			// bundles, while local ones stay 1.
			if (useAll) {
				if (modelItems != null) {
					for (int i = 0; i < modelItems.Length; i++) {
						enableContent (modelItems [i]);
						if (modelItems [i].localContent == 0)
							modelItems [i].state = 5;
					}
				}
				if (landItems != null) {
					for (int i = 0; i < landItems.Length; i++) {
						enableContent (landItems [i]);
						if (landItems [i].localContent == 0)
							landItems [i].state = 5;
					}
				}
			}

			// Imported folders are prepended, which shifts every model index computed above.
			if (loadFileModels == 1)
				loadDownloadedModels ();

			cd = new ControlerData ();
			cd.initCtlChans ();
			// Stored controller calibration, if any, is loaded under the key ControlerData
			// provides.
			string ctlData = PlayerPrefs.GetString (ctx.cd.getKey ());
			if (ctlData.Length > 0) {
				controllerDataExist = 1;
				cd.fromString (ctlData);
			}

			if (winFlag > 0 && controllerDataExist == 1)
				cd.ctlConnected = 1;

			// Created last, because Update1 calls lm.licenseTest every frame once startup is past
			// stage 9.
			ctx.lm = new LicenseManager (this);

			loadingAllContentFinished = 1;

		} catch (Exception e) {
			if (debugFlag)
				Debug.Log ("loadOnlineContent: " + e.StackTrace);
			if (debugFlag)
				Debug.Log (e.StackTrace);
		}
	}

	/// <summary>
	/// Reads pack ownership from PlayerPrefs: a stored 1 hides the offer and marks the pack owned,
	/// and anything else, including a missing key, offers it again. Does nothing in unlock-all
	/// mode.
	/// </summary>
	public void loadPackOffers ()
	{
		if (useAll)
			return;

		for (int i = 0; i < packOfferID.Length; i++) {
			if (PlayerPrefs.GetFloat (packOfferID [i]) == 1) {
				packOffer [i] = false;
				packOfferFlag [i] = 1;
			} else {
				packOffer [i] = true;
				packOfferFlag [i] = 0;
			}
		}
	}

	/// <summary>
	/// Returns true when the cached model or landscape list is missing or its line count differs
	/// from the web copy. It returns false when offline, when the web copy cannot be read, or when
	/// both counts match. Only counts are compared: 40 cached lines against 41 on the web gives
	/// true, but an edited line with the same count gives false.
	/// </summary>
	public bool reloadContent ()
	{
		string [] oldLines = null;
		string [] newLines = null;

		if (!ctx.internetConnect)
			return false;

		oldLines = readFileLines (Application.persistentDataPath, "", appID + "." + modelList);
		if (oldLines == null)
			return true;
		newLines = readWebFileLines (webAddress + "/" + modelList);
		if (newLines == null)
			return false;
		if (oldLines.Length != newLines.Length)
			return true;

		oldLines = readFileLines (Application.persistentDataPath, "", appID + "." + landscapeList);
		if (oldLines == null)
			return true;
		newLines = readWebFileLines (webAddress + "/" + landscapeList);
		if (newLines == null)
			return false;
		if (oldLines.Length != newLines.Length)
			return true;

		return false;
	}

	/// <summary>
	/// Stable partition in place: items with a nonzero state first, then those in state 0, each
	/// group in its original order. Example: states [0, 1, 5, 0] become [1, 5, 0, 0].
	/// </summary>
	public void reorder (GameItem [] gi)
	{
		GameItem [] tmp = new GameItem [gi.Length];
		int n = 0;

		for (int i = 0; i < gi.Length; i++) {
			if (gi [i].state != 0) {
				tmp [n] = gi [i];
				n++;
			}
		}
		for (int i = 0; i < gi.Length; i++) {
			if (gi [i].state == 0) {
				tmp [n] = gi [i];
				n++;
			}
		}
		for (int i = 0; i < gi.Length; i++) {
			gi [i] = tmp [i];
		}
	}

	/// <summary>
	/// Moves state-1 items forward by swapping, which does not keep their order. Example: states
	/// [0, 1a, 1b] become [1b, 1a, 0].
	/// </summary>
	public void reorder1 (GameItem [] gi)
	{
		for (int i = 0; i < gi.Length; i++) {
			if (gi [i].state != 1) {
				for (int j = i + 1; j < gi.Length; j++) {
					if (gi [j].state == 1) {
						GameItem tmp = gi [i];
						gi [i] = gi [j];
						gi [j] = tmp;
					}
				}
			}
		}
	}

    /// <summary>
    /// Any exception in the frame logic is logged, and the rest of that frame's work is skipped.
    /// </summary>
    void Update ()
	{
		try {
			Update1 ();
		} catch (Exception e) {
			Debug.Log ("Update exception: " + e.Message);
		}
	}

    /// <summary>
    /// Runs the startup stages until initState reaches 10, then each frame handles screenshots,
    /// FPS, wind, owned counts, pack unlocks, downloads, store text updates, demo controls and
    /// license checks.
    /// </summary>
    void Update1 ()
	{
		if (initState < 10) {
			if (initState == 0) {
				initState = 1;
				// This creates a new local ThreadedLoad, not the tl field.
				ThreadedLoad tl = new ThreadedLoad ();
				tl.setContext (this, Application.persistentDataPath);
				Debug.Log ("loading thread start");
				tl.Start ();
				return;
			
			}
			if (initState < 2)
				return;
		
			if (initState == 9) {
				Debug.Log ("Awake2 start");
				Awake2 ();
                Debug.Log("Awake3 start");
                Awake3 ();
                Debug.Log("Awake3 end");
            }

            // From stage 2 the counter rises one per frame, so reaching 9 takes seven frames, and
            // the frame that runs Awake2 and Awake3 moves it to 10.
            initState++;
            return;
        }

        // Pressing k saves a screenshot at 4 times the screen size. For example, 1024x768 writes
        // "Screenshot4096x3072_1.png", with the index rising per shot. The flag blocks a second
        // capture until a frame without the key press.
        if (Input.GetKeyDown ("k")) {
            if (!takeHiResShot) {
                takeHiResShot = true;
                int resMult = 4;

                imgInd++;
                Application.CaptureScreenshot ("Screenshot" + Screen.width * resMult + "x" + Screen.height
                 * resMult + "_" + imgInd + ".png", resMult);	
            }
        } else {
            takeHiResShot = false;
        }

        computeFPS();
        computeFPS1();

        // The first normal frame loads wind 0; if loadWind fails, wind stays null and the load is
        // retried every frame.
        if (wind == null) {
            if (debugFlag)
                Debug.Log("*********** start the wind system ***********");
            curWind = 0;
            loadWind(curWind);
        }
        else {
            wind.windDir = windDir;
            wind.windCoef = windCoef;
            wind.calcWind(Time.deltaTime);
        }

        // Counts items in any state other than 0 or 3 across both catalogs, and then subtracts the
        // granted content.
        totalPurchased = 0;

		if (modelItems != null) {
			for (int i=0; i<modelItems.Length; i++) {
				if (modelItems[i].state != 0 && modelItems[i].state != 3)
					totalPurchased++;
				
				// Each frame, an owned pack unlocks every model of its kind still in state 0
				// (index 0 for helicopters, index 1 for planes). Each unlock raises
				// startingContentCount, so pack-unlocked models do not count as bought.
				for (int j=0; j<packOfferFlag.Length; j++) {
					if (packOfferFlag [j] == 1) {
						if (j == 0 && modelItems [i].mType == M_HELI) {
							if (modelItems [i].state == 0) {
								enableContent (modelItems, modelItems [i].productIdentifier);
								if (modelItems [i].localContent == 0)
									modelItems [i].state = 5;
								if (modelItems [i].localContent == 1)
									modelItems [i].state = 1;
							}
						}
						if (j == 1 && modelItems [i].mType == M_PLANE) {
							if (modelItems [i].state == 0) {
								enableContent (modelItems, modelItems [i].productIdentifier);
								if (modelItems [i].localContent == 0)
									modelItems [i].state = 5;
								
								if (modelItems [i].localContent == 1)
									modelItems [i].state = 1;
							}
						}
					}
				}
			}
		}
	
		if (landItems != null) {
			for (int i=0; i<landItems.Length; i++) {
				if (landItems[i].state != 0 && landItems[i].state != 3)
					totalPurchased++;
			}
		}

		totalPurchased = totalPurchased - startingContentCount;

				if (modelItems != null) {
						for (int i = 0; i < modelItems.Length; i++) {
				if (dStarted >= 1)
					break;
                                // Items with showState 0 get their preview image requested once;
                                // the change to 2 stops a repeat request on the next frame.
                                if (modelItems[i].showState == 0)
                                {

								modelItems [i].showState = 2;
							StartCoroutine (modelItems [i].webDownloadOrLoadFile (webAddress, appID, 
		                                                                    "image.jpg"
		                                                                    , 1f));
						}
		}
				}
		if (landItems != null) {
						for (int i = 0; i < landItems.Length; i++) {
				if (dStarted >= 1)
					break;

                                if (landItems[i].showState == 0)
                                {
								landItems [i].showState = 2;
					if (debugFlag)
							Debug.Log ("####### Download image for: " + landItems [i].productIdentifier);
							StartCoroutine (landItems [i].webDownloadOrLoadFile (webAddress, appID, 
		                                                                   "image.jpg"
		                                                                   , 1f));
						}
        }
				}
		if (modelItems != null) {
			for (int i=0; i<modelItems.Length; i++) {
				if (dStarted >= 1)
					break;

                        if (modelItems[i].showState == 1)
                        {

                            // Owned items whose bundle is needed go to 8 when the file is already
                            // stored, or to 2 while a download starts. Items in state 9 move to 10
                            // and start a download-or-load. Both changes stop the same item from
                            // being started again on the next frame.
                            if (modelItems[i].state == 5)
                            {
                                if (modelItems[i].fileExist(appID, getAssetName()))
                                {
                                    modelItems[i].state = 8;
                                }
                                else
                                {
                                    modelItems[i].state = 2;
                                    if (debugFlag)
                                        Debug.Log("####### Download content for: " + modelItems[i].productIdentifier);

                                    StartCoroutine(modelItems[i].webDownload(webAddress, appID, getAssetName(), 2f));

                                }
                            }

							if (modelItems [i].state == 9) {
								modelItems [i].state = 10;
								if (debugFlag)
										Debug.Log ("####### Download content for: " + modelItems [i].productIdentifier);

                                    StartCoroutine (modelItems [i].webDownloadOrLoadFile (webAddress, appID, 
		                                                                  getAssetName(), 
		                                                                  2f));
                            }
						}

                }
		}
		if (landItems != null) {
			for (int i=0; i<landItems.Length; i++) {
				if (dStarted >= 1)
					break;
                        if (landItems[i].showState == 1)
                        {

                            if (landItems[i].state == 5)
                            {
                                if (landItems[i].fileExist(appID, getAssetName()))
                                {
                                    landItems[i].state = 8;
                                }
                                else
                                {
                                    landItems[i].state = 2;
                                    if (debugFlag)
                                        Debug.Log("####### Download content for: " + landItems[i].productIdentifier);

                                    StartCoroutine(landItems[i].webDownload(webAddress, appID, getAssetName(), 2f));
                                }
                            }

							if (landItems [i].state == 9) {
								landItems [i].state = 10;
								if (debugFlag)
										Debug.Log ("####### Download content for: " + landItems [i].productIdentifier);
                                    StartCoroutine (landItems [i].webDownloadOrLoadFile (webAddress, appID, 
		                                                                    getAssetName(), 
		                                                                    2f));
                            }
						}

                }
		}

		// Runs once, after loading finished and store data arrived, and only when
		// flagUnapprovedPurchases is 1; setting productDataReceived to 2 prevents repeats.
		if (flagUnapprovedPurchases == 1)
				if (loadingAllContentFinished == 1)
		if (productDataReceived == 1) {
			productDataReceived = 2;

			for (int i=0; i<modelItems.Length; i++) {
					checkAndDisable (modelItems [i]);
			}
			for (int i=0; i<landItems.Length; i++) {
					checkAndDisable (landItems [i]);
			}
		}

		if (ctx.demoMode > 0)
			demoControls ();

		// Requires lm from loadContent. If loading failed, lm is null and this throws every frame
		// into Update's catch.
		lm.licenseTest (modelItems, landItems, Time.deltaTime);
	}
	
	void Start ()
	{
	}

	/// <summary>
	/// Builds a path in a screenshots folder beside the project data folder, with the size and a
	/// timestamp in the file name.
	/// </summary>
	public static string ScreenShotName(int width, int height) {
		return string.Format("{0}/../screenshots/screen_{1}x{2}_{3}.png", 
		                     Application.dataPath, 
		                     width, height, 
		                     System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}

	/// <summary>
	/// Copies the current screen into a texture, encodes it as PNG and writes it to the
	/// ScreenShotName path. The texture is destroyed after encoding.
	/// </summary>
	private IEnumerator UploadPNG() {

		takeHiResShot = false;

		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D (width, height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		Destroy(tex);

		string screenShotName = ScreenShotName(width, height);


		FileUtils.WriteAllBytes("", "", screenShotName, bytes);		
		Debug.Log(string.Format("Took screenshot to: {0}", screenShotName));



		return null;
	}

	/// <summary>
	/// Replaces the active wind with the script at wfName[i]. An index outside 0 to 14 throws into
	/// the catch, which can leave wind as a fresh object that never loaded.
	/// </summary>
	public void loadWind (int i)
	{
		try {

			wind = new Wind (this);
			wind.windPath= "wind";
			wind.windScriptName = wfName [i];
			wind.loadFlag = 1;
			wind.calcWind (Time.deltaTime);

		} catch (Exception e) {
		}
	}

	/// <summary>
	/// Demo mode moves the model kinematically from controller axes. Axis 2 above 0.8 raises it and
	/// below -0.8 pushes it outward from the world origin at twice that rate. Axis 1 above 0.8
	/// orbits it around the origin, and below -0.8 yaws it. Pitch and roll use the same curve:
	/// values within 0.1 of zero or beyond 0.8 count as 0, and others shift 0.1 toward zero and
	/// scale by 0.5. For example, 0.5 gives 0.4 * 0.5 = 0.2 degrees per frame.
	/// </summary>
	private void demoControls ()
	{
		if (modelObject == null)
				return;
		if (ctx.ctl == null)
				return;

		body = modelObject.GetComponent<Rigidbody> ();

		body.isKinematic = true;

		Vector3 pos = body.transform.position;

		float f = ctx.ctl.getAxis (2);

		if (f > 0.8f) {
				pos.y += ctx.ctl.getAxis (4) * Time.deltaTime * 1;
				body.transform.position = pos;
		}
		if (f < -0.8f) {
				Vector3 d = pos;
				d.y = 0;
				d.Normalize ();
				pos += (d * ctx.ctl.getAxis (4) * Time.deltaTime) * 2;
				body.transform.position = pos;
		}

		f = ctx.ctl.getAxis (1);
		if (f > 0.8f) {
				body.transform.RotateAround (Vector3.zero, Vector3.up, ctx.ctl.getAxis (4));
		}

		int x1 = 1;
		int x2 = 2;
		int x3 = 4;
		
		// Boats swap the pitch and roll axes. Helicopters invert both, and boats invert roll once
		// more.
		if (ctx.mType == M_BOAT) {
			x1 = 2;
			x2 = 1;
			x3 = 4;
		}

		float ang_mult = 0.50f;
		if (f < -0.8f) {
				body.transform.Rotate (new Vector3 (0, ctx.ctl.getAxis (x3), 0));
		}
		
		f = ctx.ctl.getAxis (x1);
		
		if (f < 0.1 && f > -0.1)
			f = 0;
		
		if (f > 0.8 || f < -0.8)
			f = 0;
		
		if (f > 0.1)
			f = f - 0.1f;
		if (f < -0.1)
			f = f + 0.1f;
		
		if (ctx.mType == M_HELI)
			f = -f;

		body.transform.Rotate (new Vector3 (f *ang_mult, 0, 0));

		
		f = ctx.ctl.getAxis (x2);
		
		if (f < 0.1 && f > -0.1)
			f = 0;
		
		if (f > 0.8 || f < -0.8)
			f = 0;
		
		if (f > 0.1)
			f = f - 0.1f;
		if (f < -0.1)
			f = f + 0.1f;
		
		if (ctx.mType == M_HELI)
			f = -f;
		
		if (ctx.mType == M_BOAT)
			f = -f;

		body.transform.Rotate (new Vector3 (0, 0, f * ang_mult));
	}

	/// <summary>
	/// Copies the store's title, description and price onto the item when saleItemsList holds the
	/// same id. Items not in the list are left as they are.
	/// </summary>
	private void checkAndDisable (GameItem to)
	{
			if (to == null)
					return;

			if (saleItemsList == null)
					return;
			
			if (saleItemsList.Count == 0)
					return;

			float tFlag = 0;

			foreach (GameItem gi in saleItemsList) {
					if (to.productIdentifier == gi.productIdentifier) {
							tFlag = 1;
							to.title = gi.title;
							to.description = gi.description;
							to.formattedPrice = gi.formattedPrice;
					}
			}
	}

	public static void setContext (Context c)
	{
		ctx = c;
	}

	/// <summary>
	/// Returns the shared instance. When none exists yet, it starts loading scene 0 but still
	/// returns null this call, so callers must handle null.
	/// </summary>
	public static Context getContext ()
	{
		if (ctx == null) {
			Application.LoadLevel (LEVEL_START);
		}
		return ctx;
	}

	public static bool isCreated ()
	{
		if (ctx == null) {
			return false;
		}
		return true;
	}

	static Context ctx;

	/// <summary>
	/// getModel, getModelGameItem, getModelC and getLandscape do no bounds or null checks, so an
	/// index outside the catalog throws. Only getLandGameItem checks for a null catalog.
	/// </summary>
	public GameObject getModel (int i)
	{
		if (debugFlag)
				Debug.Log ("getModel param=" + i);

		return modelItems [i].gobj;
	}
	
	public GameItem getModelGameItem (int i)
	{
		return modelItems [i];
	}
	
	public GameItem getLandGameItem (int i)
	{
		if (landItems == null)
				return null;
		
		return landItems [i];
	}
	
	public GameObject getModelC (int i)
	{
		if (debugFlag)
				Debug.Log ("getModelC param=" + i);
		return modelItems [i].gobj1;
	}

	public GameObject getLandscape (int i)
	{
		if (debugFlag)
				Debug.Log ("getLandscape param=" + i + " " + landItems [i].productIdentifier);
		return landItems [i].gobj;
	}
	
	/// <summary>
	/// Only indices 0 to 2 map to the three fixed landscape objects; any other index gives null,
	/// which instantiateLandscape skips.
	/// </summary>
	public GameObject getLandscapeObject (int i)
	{
		if (i == 0)
			return landscapeObject1;
		if (i == 1)
			return landscapeObject2;
		if (i == 2)
			return landscapeObject3;
		
		return null;
	}
		
	/// <summary>
	/// These are message handlers with no return value; only the paused field changes.
	/// </summary>
	void OnPauseGame ()
	{
		paused = true;
	}

	void OnResumeGame ()
	{
		paused = false;
	}

	/// <summary>
	/// Returns the first line of a web text file, or null when it cannot be read.
	/// </summary>
	public string getWebText (String url)
	{
		try {
			string[] ls = readWebFileLines (url);
			if (ls == null)
					return null;
			return ls [0];
		} catch (Exception e) {
		}
		return null;
	}

	/// <summary>
	/// Renames the prefab asset itself, mutes its AudioSource and keeps it in model2. A prefab
	/// without an AudioSource throws.
	/// </summary>
	public void initObj (GameItem item)
	{
	    if (item.gobj == null)
			    return;
		item.gobj.name = "ModelObject";
       	item.gobj.gameObject.GetComponent<AudioSource>().mute = true;
		model2 = item.gobj;
	}

	/// <summary>
	/// Picks the advertising text files by app type, fetches them, and overrides addURL and addText
	/// only with the values that arrive. On failure the texts set in Awake1 or the field
	/// initializers remain.
	/// </summary>
	public void loadAddData ()
	{
			string sAddURL = "";
			string sAddText = "";

			sAddURL = "/mobileAddURL.txt";
			sAddText = "/mobileAddText.txt";
            
            if (appType == APP_IAP) {
                if (modelType == APP_HELI)
                {
                    sAddURL = "/mobileAddURL4.txt";
                    sAddText = "/mobileAddText4.txt";
                }
                if (modelType == APP_PLANE)
                {
                    sAddURL = "/mobileAddURL3.txt";
                    sAddText = "/mobileAddText3.txt";
                    }
                if (modelType == APP_ALL)
                {
                    sAddURL = "/mobileAddURL.txt";
                    sAddText = "/mobileAddText.txt";
                    }
                if (modelType == APP_BOATS)
                {
                    sAddURL = "/mobileAddURL3.txt";
                    sAddText = "/mobileAddText3.txt";
                    }
            }

			if (appType == APP_FULL) {
					sAddURL = "/mobileAddURL.txt";
					sAddText = "/mobileAddText.txt";
			}

			string txtURL = getWebText (serverURL + sAddURL);
			string txtText = getWebText (serverURL + sAddText);
			
			if (txtURL != null) {
					addURL = txtURL;
			}
			if (txtText != null) {
					addText = txtText;
			}
	}

	/// <summary>
	/// Spawns the main asset of a downloaded bundle at a fixed pose with a helicopter controller
	/// and shadow, and mutes it. Quaternion.EulerAngles reads its arguments as radians.
	/// </summary>
	void createObject (WWW download)
	{
		AssetBundle bundle = download.assetBundle;
		
		Quaternion rot = Quaternion.identity;
		rot = Quaternion.EulerAngles (0, 30, 0);
		
		Vector3 pos = new Vector3 (4, 0, -1);
		
		GameObject go = (GameObject)Instantiate (bundle.mainAsset, pos, rot);

		go.AddComponent<HeliController> ();
		go.AddComponent<Shadow> ();
		
		go.name = "ModelObject";
		go.gameObject.GetComponent<AudioSource>().mute = true;
	}

	/// <summary>
	/// Every OnGUI layout is made in this 2048x1536 space and scaled to the real screen through
	/// GUI.matrix.
	/// </summary>
	public static float getDesignWidth ()
	{
		return 2048;
	}

	public static float getDesignHeight ()
	{
		return 1536;
	}

	/// <summary>
	/// Averages per-frame FPS (timeScale divided by deltaTime) over each interval. Example: 3
	/// seconds at a steady 60 fps gives about 180 frames summing to about 10800, so fps becomes 60.
	/// fps keeps its previous value until the first full window ends. computeFPS1 does the same
	/// over updateInterval1.
	/// </summary>
	void computeFPS ()
	{
		if (timeleft <= 0.0) {
				if (frames != 0)
						fps = accum / frames;
				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;
		}
		timeleft -= Time.deltaTime;
		accum += Time.timeScale / Time.deltaTime;
		++frames;
	}

	void computeFPS1 ()
	{
		if (timeleft1 <= 0.0) {
			if (frames1 != 0)
				fps1 = accum1 / frames1;
			timeleft1 = updateInterval1;
			accum1 = 0.0f;
			frames1 = 0;
		}
		timeleft1 -= Time.deltaTime;
		accum1 += Time.timeScale / Time.deltaTime;
		++frames1;
	}

	/// <summary>
	/// Counts usage time only while the model is in use: a helicopter more than 0.9 above ground, a
	/// plane more than 1 above ground or faster than maxSpeed, and anything else faster than half
	/// of maxSpeed (2 when maxSpeed is 4). Counted time is added to a stored total, which is saved
	/// every 30 seconds of counted time.
	/// </summary>
	public void updateModelUse(float dt, Rigidbody body)
	{
        if (body == null)
        {
            return;
        }

        float sp = body.velocity.magnitude;

		bool tFlag = false;
		if (ctx.mType == M_HELI) {
				if (body.position.y > ctx.groundLevel + 0.9f)
						tFlag = true;
		}
		else
		if (ctx.mType == M_PLANE) {
				if (body.position.y > ctx.groundLevel +1)
						tFlag = true;

				if (sp > maxSpeed)
						tFlag = true;
		} else {
				if (sp > maxSpeed / 2)
						tFlag = true;
		}
		
		if (tFlag)
		if (uRunTime > 0)
				uRunTime -= dt;

		// The first call loads the stored total. The default -2 shows that the key is missing, in
		// which case 0 is written at once; any negative result starts the count at 0.
		if (totalUseTime == -1) {
				totalUseTime = PlayerPrefs.GetFloat ("totalUseTime", -2);
				if (totalUseTime == -2) {
						PlayerPrefs.SetFloat ("totalUseTime", 0);
						PlayerPrefs.Save();
				}
				if (totalUseTime < 0)
						totalUseTime = 0;
		}

		
		if (tFlag) {
				totalUseTime = totalUseTime + dt;
				totalUseDelta -= dt;
				if (totalUseDelta < 0) {
						totalUseDelta = totalUseDelta1;
						PlayerPrefs.SetFloat ("totalUseTime", totalUseTime);
						PlayerPrefs.Save();
				}
		}
	}

	/// <summary>
	/// Loads lazily with a default of -1, so before any use has been stored this returns -1 rather
	/// than 0.
	/// </summary>
	public int getTotalUseTime ()
	{
			if (totalUseTime == -1)
					totalUseTime = PlayerPrefs.GetFloat ("totalUseTime", -1);
			
			return (int)totalUseTime;
	}

	/// <summary>
	/// -1 means not loaded yet. The save countdown starts from the static 30, which is initialized
	/// before any instance field.
	/// </summary>
	private float totalUseTime = -1;
	private float totalUseDelta = totalUseDelta1;
	private static float totalUseDelta1 = 30;

  /// <summary>
  /// Sets the layer on tr and, recursively, on all of its descendants.
  /// </summary>
  private void setColLayer (Transform tr, int layer)
	{
			if (tr == null)
					return;
				tr.gameObject.layer = layer;
				for (int i = 0; i < tr.childCount; i++) {
						Transform tr1 = tr.GetChild (i);
						setColLayer (tr1, layer);
						
				}
	}

	/// <summary>
	/// Menu filter by ctx.mType: items of type 1 are always shown once visible. Planes hide
	/// helicopter-only landscapes, boats need a boats-track landscape, and every other kind hides
	/// boats tracks. Items whose showState is not 1 are never shown.
	/// </summary>
	public static bool showItemForCurrentModel(GameItem [] gItems, int i, int type, int modelType) {
		
		if (gItems [i].showState != 1)
			return false;
		
		if (gItems [i].type == 1)
			return true;
		
		if (ctx.mType == M_PLANE) {
			if (gItems [i].landPlaneFlag == 0 && gItems [i].landHeliFlag == 1)
				return false;
		}
		
		if (ctx.mType == M_BOAT) {
			if (gItems[i].lType != Context.L_BOATS_TRACK)
				return false;
		}
		else
			if (gItems[i].lType == Context.L_BOATS_TRACK)
				return false;

		return true;
	}

	/// <summary>
	/// Keeps the current landscape if it fits the current model, or otherwise selects the first
	/// landscape that does. A helicopter keeps a helicopter-only landscape (showItem's M_PLANE
	/// filter) and then sets landTypeStart to M_PLANE. Otherwise helicopters and planes both use
	/// the M_HELI filter, and boats and cars use their own filters.
	/// </summary>
	public void getProperLandscape() 
	{
		GameItem gi = ctx.getModelGameItem (ctx.curModel);
		int modType = gi.mType;
		int tmp2 = modType;
		
		if (tmp2 == M_HELI)
			if (showItem (landItems, ctx.curLandscape, 1, M_PLANE)) { 
				tmp2 = M_PLANE;
				PurchaseMenu.landTypeStart = tmp2;
				Debug.Log("getProperLandscape1 PurchaseMenu.modelType="+tmp2);
				return;
			}
		
		
		if (tmp2 == M_PLANE)
			tmp2 = M_HELI;
		
		if (showItem (landItems, ctx.curLandscape, 1, tmp2)) { 
			PurchaseMenu.landTypeStart = tmp2;
			return;
		}
		ctx.curLandscape = getNext (landItems, -1, 1, tmp2);
		PurchaseMenu.landTypeStart = tmp2;
		Debug.Log("getProperLandscape2 PurchaseMenu.modelType="+tmp2);
	}

	/// <summary>
	/// Derives the wanted model kind from the current landscape flags. Later checks win: no boat
	/// flag gives plane, helicopter-only gives helicopter, the boat flag gives boat, and the car
	/// flag gives car. Helicopter, boat and car keep a matching current model or jump to the first
	/// match. The plane case keeps a current helicopter or plane, or otherwise jumps to the first
	/// plane.
	/// </summary>
	public void getProperModel() {
		
		int tmp2 = 1;
		GameItem gi = ctx.getLandGameItem (ctx.curLandscape);
		
		
		if (gi.landBoatFlag == 0)
			tmp2 = M_PLANE;
		if (gi.landHeliFlag == 1 && gi.landPlaneFlag == 0 && gi.landBoatFlag == 0)
			tmp2 = M_HELI;
		if (gi.landBoatFlag == 1)
			tmp2 = M_BOAT;
		if (gi.landCarFlag == 1)
			tmp2 = M_CAR;
		
		Debug.Log ("getProperModel modelType=" + tmp2);
		
		if (tmp2 == M_HELI || tmp2 == M_BOAT || tmp2 == M_CAR) {
			if (showItem (modelItems, ctx.curModel, 0, tmp2)) {
				return;
			}
			ctx.curModel = getNext (modelItems, -1, 0, tmp2);
			PurchaseMenu.modelTypeStart = tmp2;
			return;
		} else {
			{
				if (showItem (modelItems, ctx.curModel, 0, M_HELI)) {
					return;
				}
			}
			
			{
				if (showItem (modelItems, ctx.curModel, 0, M_PLANE)) {
					return;
				}
			}
			
			tmp2 = M_PLANE;
			ctx.curModel = getNext (modelItems, -1, 0, tmp2);
			PurchaseMenu.modelTypeStart = tmp2;
			return;
		}
	}

	

	/// <summary>
	/// type 0 filters models by exact mType. For type 1 (landscapes), M_HELI accepts any landscape
	/// that is not boat, car or helicopter-only. M_PLANE accepts only helicopter-only landscapes
	/// (heli flag 1, plane flag 0, no boat or car). M_BOAT and M_CAR need only their own flag. Any
	/// other type checks only showState.
	/// </summary>
	public static bool showItem(GameItem [] gItems, int i, int type, int modelType) {
		
		if (gItems [i].showState != 1)
			return false;
		
		if (type == 0) {
			if (gItems [i].mType != modelType)
				return false;
		}
		
		if (type == 1) {
			if (modelType == M_HELI) {
				if (gItems [i].landBoatFlag == 1)
					return false;
				
				if (gItems [i].landCarFlag == 1)
					return false;
				
				if (gItems [i].landHeliFlag == 1
				    && gItems [i].landPlaneFlag == 0)
					return false;
			}
			
			if (modelType == M_PLANE) {
				if (gItems [i].landPlaneFlag == 1)
					return false;
				
				if (gItems [i].landBoatFlag == 1)
					return false;
				
				if (gItems [i].landCarFlag == 1)
					return false;
				
				if (gItems [i].landHeliFlag != 1)
					return false;
			}
			
			if (modelType == M_BOAT)
				if (gItems [i].landBoatFlag != 1)
					return false;
			
			if (modelType == M_CAR)
				if (gItems [i].landCarFlag != 1)
					return false;
			
		}
		
		return true;
	}

	/// <summary>
	/// Steps backward with wrap-around until showItem accepts an index, and returns 0 after more
	/// than one full lap without a match. Starting at 0 checks the last index first. An empty array
	/// throws.
	/// </summary>
	public static int getPrev (GameItem [] gItems, int curInd, int type, int modelType)
	{
		int len = gItems.Length;
		int cnt = 0;
		
		curInd--;
		
		if (curInd <= -1)
			curInd = gItems.Length - 1;
		
		while (!showItem (gItems, curInd, type, modelType)) {
			curInd--;
			
			if (curInd <= -1)
				curInd = gItems.Length - 1;
			
			if (showItem (gItems, curInd, type, modelType))
				break;
			
			cnt++;
			if (cnt > gItems.Length) {
				curInd = 0;
				break;
			}
		}
		
		return curInd;
	}

	/// <summary>
	/// Steps forward with wrap-around; passing -1 checks index 0 first. After more than one full
	/// lap without a match it returns 0, even though index 0 may not be valid. Example with 3 items
	/// none shown: indices 0, 1, 2, 0 and 1 fail, and then 0 is returned. An empty array throws.
	/// </summary>
	public static int getNext (GameItem [] gItems, int curInd, int type, int modelType)
	{
		int len = gItems.Length;
		int cnt = 0;
		curInd++;

		if (curInd >= gItems.Length)
			curInd = 0;
		
		while (!showItem (gItems, curInd, type, modelType)) {
			curInd++;
			
			if (curInd >= gItems.Length)
				curInd = 0;
			
			if (showItem (gItems, curInd, type, modelType))
				break;
			
			cnt++;
			if (cnt > gItems.Length) {
				curInd = 0;
				break;
			}
		}
		
		return curInd;
	}

	/// <summary>
	/// Treats each folder in persistent data whose name is not already a model id as an imported
	/// model. Its kind comes from params.txt, and it is kept only if image.jpg loads. Kept models
	/// are placed before the existing catalog; for example, 2 imported and 10 existing give 12,
	/// with the imports at indices 0 and 1.
	/// </summary>
	public void loadDownloadedModels ()
	{
		try {

            String apath = Application.persistentDataPath + "/";

            Debug.Log("----> Application.persistentDataPath=" + apath);

            String [] dirs = FileUtils.GetDirectories (apath);

            List <GameItem> lg = new List<GameItem> ();

		for (int i = 0; i < dirs.Length; i++) {
				string s = dirs[i].Substring (dirs[i].LastIndexOf ("/") + 1);
                Debug.Log("----> Model folder=" + s);
			
			try {
					string s1 = s;

					bool flag1 = false;

					int l = ctx.modelItems.Length;
					for (int j = 0; j < l; j++) {
							if (s1 == ctx.modelItems [j].productIdentifier) {
									flag1 = true;
							}
					}
					if (flag1)
						continue;

						GameItem gi = new GameItem ();
						gi.productIdentifier = s;
						gi.productLocation = dirs[i];
					gi.appDataPath = apath;
						gi.modelDirName = s;
						gi.title = s;
						gi.description = "Imported model";
						gi.importedContent = 1;
						gi.formattedPrice = "";
						gi.state = 1;
						gi.loadMethod = 1;

                    	// Plane is the default; only an explicit modelType of 0 in params.txt
                    	// makes the model a helicopter.
                    	gi.mType = M_PLANE;
						
				if (getModelType (apath, s, "params.txt") == 0)
                    gi.mType = M_HELI;
						
                      	String fileName = apath + s + "/image.jpg";

				Debug.Log ("appDataPath=" + gi.appDataPath + " modelDirName=" + gi.modelDirName);
				Debug.Log ("fileName=" + fileName);
						
				if (FileUtils.FileExists (apath, s, "image.jpg")) {
                            Debug.Log ("download: ************ File Read: " + gi.productIdentifier + " fname=" + fileName);
							WWW www = new WWW ("file://" + fileName);
								// Blocks the main thread in a busy loop until the local file read
								// completes.
								while (true) {
								try {
										if (www.isDone) {
												Debug.Log ("www read complete");
										break;
										}
								} catch (Exception e) {
										Debug.Log ("www exception " + e.ToString ());
										break;
								}
						}

							if (www.error != null) {
                            Debug.Log ("getWWW: read file error " + www.error);
							} else {
								Debug.Log ("getWWW: read complete ");
								Texture2D tt = new Texture2D (256, 256, TextureFormat.RGB24, false);
								www.LoadImageIntoTexture (tt);
								gi.texture = tt;
						
								gi.showState = 1;
                        		lg.Add (gi);

								Debug.Log ("model added " + gi.title);
						}
					} else {
							Debug.Log (" image not found " + fileName);
				}
						
				} catch (Exception e) {
						Debug.Log ("loadDownloadedModels: load " + e.Message);
			}					
		}
				if (lg.Count > 0) {

						GameItem[] a = lg.ToArray ();
						
						int l = a.Length + ctx.modelItems.Length;
						
						GameItem[] b = new GameItem[l];
			
						for (int i = 0; i < l; i++) {
								if (i < a.Length)
										b [i] = a [i];
								else
										b [i] = ctx.modelItems [i - a.Length];
						}
						
						ctx.modelItems = b;
				}

		} catch (Exception e) {
				Debug.Log ("loadDownloadedModels: " + e.Message);
		}
	}

	/// <summary>
	/// Returns the value of the first "modelType" line in the file, parsed with invariant culture.
	/// Blank lines, comment lines and lines with fewer than two tokens are skipped, and text after
	/// "//" is cut. Example: "modelType 0 // heli" gives 0. It returns -2 when the key is absent
	/// and -1 on any exception, which also covers a null read, because Length is read before the
	/// null check.
	/// </summary>
	public float getModelType (string appDataPath, string path, string pName)
	{
		try {
			Debug.Log ("getModelType: read params from " + pName);
			string[] list = FileUtils.ReadAllLines (appDataPath, path, pName);

			Debug.Log ("lines=" + list.Length);

			if (list == null)
					return -1;
			
			int flag1 = 0;
			int flag2 = 0;
			int flag3 = 0;
			
			string result = "";
			string result0 = "";
			string result1 = "";
			int newStateCnt = 0;

			for (int i = 0; i < list.Length; i++) {
					string s = list [i].Trim ();
					if (s.Length == 0)
							continue;
					int n = s.IndexOf ("//");
					if (n == 0)
							continue;
					if (n > 0)
							s = s.Substring (0, n);

					char[] delimiter = new char[]{' '};
					string[] parms = s.Split (delimiter, StringSplitOptions.RemoveEmptyEntries);
					
					if (parms == null) {
							continue;
					}
					
					if (parms.Length < 2) {
							continue;
					}

					if (parms [0] == "modelType") {
							float ff = (float)(double.Parse (parms [1], CultureInfo.InvariantCulture));
							return ff;
					}
			}

		} catch (Exception e) {
				Debug.Log ("loadParams: e=" + e.Message);
				return -1;
		}
		return -2;
	}

	/// <summary>
	/// When the first parameter line has the form "$Template file", the second parameter set is
	/// loaded from resources models/Templates/Template/file. If that is missing, the source depends
	/// on mode: 0 uses a resource under the item's path, 1 reads file.txt from the model folder,
	/// and 2 fetches file.txt through getFile. Without a "$" line the result is null. An empty
	/// first line throws in Substring.
	/// </summary>
	public string[] getSecondParamLines (int mode, GameItem ga)
	{
		if (ga == null)
				return null;
		if (ga.paramLines == null)
				return null;
		if (ga.paramLines.Length == 0)
				return null;
		
		String firsline = ga.paramLines [0];
		string[] ss = null;
		
		if (firsline != null) {
				if (firsline.Substring (0, 1) == "$") {
						String[] parms = firsline.Split (new Char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
						if (parms.Length > 1) {
								String templName = parms [0].Substring (1);
								templName = templName.Trim ();

								String fname = parms [1].Trim ();
								if (fname != null) {
                                      ga.secondParamName = fname;
										ss = readResourceText ("models/Templates/" + templName + "/" + fname);

										if (mode == 0) {
											if (ss == null) {
												Debug.Log ("getSecondParamLines: mode 0 (local): NOT FOUND " + fname + ".txt from models/Templates/" + templName + "/" + fname);

												string locName = ga.path + "/" + fname;

														ss = readResourceText (locName);
												Debug.Log ("getSecondParamLines: mode 0 (local): loading " + fname + ".txt from " + locName);
												if (ss != null)
													Debug.Log ("Found! lines="+ss.Length);
												else
													Debug.Log ("Not Found!");
											} else {
													Debug.Log ("getSecondParamLines: mode 0 (local): use " + fname + ".txt from the template folder " + templName);
											}
										}
										if (mode == 1) {
												if (ss == null) {
														Debug.Log ("getSecondParamLines: mode 1 (file): use " + fname + ".txt from the model folder" + ga.modelDirName);
														ss = FileUtils.ReadAllLines (ga.appDataPath, ga.modelDirName, fname+".txt");
												} else {
														Debug.Log ("getSecondParamLines: mode 1 (file): use " + fname + ".txt from the template folder " + templName);
												}
										}
										if (mode == 2) {
												if (ss == null) {
														ss = ctx.getFile (getAPath (), webAddress, appID, ga.productIdentifier, ga.productLocation, fname + ".txt");
														Debug.Log ("getSecondParamLines: mode 2 (web): use " + fname + ".txt from the product id " + ga.productIdentifier + " location=" + ga.productLocation);
												} else {
													Debug.Log ("getSecondParamLines: mode 2 (web): use " + fname + ".txt from the template folder " + templName);
												}
										}
								}
						}
				}
		}

	
		return ss;
		}

	/// <summary>
	/// Builds the play model for items with a loadMethod: 1 builds it from imported files, 2
	/// instantiates the item's prefab and may reload parameters. It then sets the model kind,
	/// sound, throttle hold, start pose and shadow offset. Any other loadMethod leaves tmp2 null
	/// and throws later in the method.
	/// </summary>
	public void instantiateModelEvneRo()
	{
		Context ctx = this;
		
		throttleHold = 0;
		idleUp = (0);

		GameItem gi = ctx.getModelGameItem (ctx.curModel);

		Debug.Log ("start============instantiateModelEvneRo========== ga.loadMethod=" + gi.loadMethod);
		
		GameObject tmp = null;
		ModelControl tmp2 = null;
		
		if (gi.loadMethod == 1) {

				tmp = ModelControl.createInstanceFromFiles (gi.appDataPath, gi.modelDirName);

				gi.paramLines = FileUtils.ReadAllLines (gi.appDataPath, gi.modelDirName, "params.txt");

				gi.paramLines1 = getSecondParamLines (1, gi);

				tmp2 = ModelControl.createModelFromInstanceNew (tmp,
				                                             gi.paramLines, gi.paramLines1);

				tmp = tmp2.model;
				tmp.name = "Model";
				ModelControl.organizeModel (tmp2);
				ModelControl.organizeSound (1, tmp2, gi.appDataPath, gi.modelDirName);

				// For imported models, parameter modelType 1 means plane and 0 means helicopter;
				// any other value keeps the kind set at import.
				gi.modelType = (int)gi.getParamNum ("modelType", 0);
				if (gi.modelType == 1)
						gi.mType = M_PLANE;
				if (gi.modelType == 0)
						gi.mType = M_HELI;
				gi.modelSubType = (int)gi.getParamNum ("modelSubType", 0);
				
				gi.loadMethod = 1;
		} else
		if (gi.loadMethod == 2) {
				tmp = (GameObject)Instantiate (gi.gobj, Vector3.zero, Quaternion.identity);

				if (gi.localContent == 1 && forceLoadParams) {
						Debug.Log ("---------------load local param files for " + gi.productIdentifier);
						gi.paramLines = readResourceText (gi.path + "/params");
						gi.paramLines1 = getSecondParamLines (0, gi);
						gi.loadParams ();
						
				} else {
		if (forceLoadParams) {
				Debug.Log ("load web param file for " + gi.productIdentifier);
				
				// Forces a fresh web read for the parameter files and then restores the caller's
				// cache setting, since getFile reads ctx.deleteCache, which is this same object.
				bool flag = deleteCache;
				deleteCache = true;
				gi.paramLines = ctx.getFile (getAPath (), webAddress, appID, gi.productIdentifier, gi.productLocation, "params.txt");
				gi.paramLines1 = getSecondParamLines (2, gi);
				ctx.deleteCache = flag;
				gi.loadParams ();
		}
						
				}
			
				tmp2 = ModelControl.createModelFromInstanceNew (tmp,
				                                             gi.paramLines, gi.paramLines1);
				tmp = tmp2.model;
				tmp.name = "Model";

				ModelControl.organizeModel (tmp2);
				ModelControl.organizeSound (2, tmp2, gi.appDataPath, gi.modelDirName);

		}
		
        ctx.getGX ().setGameMode (0);
		ctx.mType = M_PLANE;
		if (tmp2.modelType == 0)
				ctx.mType = M_HELI;
		if (tmp2.modelType == 1)
				ctx.mType = M_PLANE;
		
		mTYPE  = ctx.mType;
        tmp2.muteSound (false);
		// Helicopters start with throttle hold 0, and every other kind starts with 1.
		if (tmp2.modelType == 0) {
				throttleHold = 0;
				idleUp = (0);
		} else {
				throttleHold = (1);
				idleUp = (0);
		}
		
		ctx.crashFlag = 0;
		
		modelStartPos1 = ctx.getLandGameItem (curLandscape).getParamVect (modelStartPos, "modelStartPos", 0);
		modelStartRotDeg1 = ctx.getLandGameItem (curLandscape).getParamVect (modelStartRotDeg, "modelStartRotDeg", 0);
		modelStartRotDeg1.y += 180;
		
		modelStartRot1 = Quaternion.Euler (modelStartRotDeg1);
		
		// Places the lowest point of the model bounds 0.01 above the fixed floor height. Example:
		// a bounds minimum of -0.3 gives y = -1.7 + 0.3 + 0.01 = -1.39.
		modelStartPos1.y = (-1.7f) - tmp2.getModelBoundsMin ().y + 0.01f;
		
		tmp.transform.position = modelStartPos1;
		tmp.transform.rotation = modelStartRot1;
		
		ctx.model = tmp;
		// The model must have a child named "body"; without it this line throws.
		ctx.mobj = tmp.transform.Find ("body").gameObject;
		ctx.modelObject = tmp; 
	
		if (ctx.mType == M_HELI) {
				tmp2.s_shift = 0;
		}
		if (ctx.mType == M_PLANE) {
				tmp2.s_shift = 0.07f;
		}
		if (ctx.mType == M_BOAT) {
				tmp2.s_shift = -10000;
		}
		if (ctx.mType == M_CAR) {
				tmp2.s_shift = 0.01f;
		}

	}

	/// <summary>
	/// Spawns the current model at the landscape's start pose. Items with a loadMethod go through
	/// instantiateModelEvneRo; others use their prefab, with the kind read from the "conentType"
	/// parameter. Any exception is logged and leaves the scene without a new model.
	/// </summary>
	public void instantiateModel()
	{
		try {
			Context ctx = this;
			
			Time.timeScale = 1.0f;
			
			// Items in state 7 have their game object loaded on demand before use.
			if (ctx.getModelGameItem (ctx.curModel).state == 7) {
			  
					ctx.getModelGameItem (ctx.curModel).loadGameObject ();
			}
			
			if (ctx.getModelGameItem (ctx.curModel).loadMethod > 0) {
					
					instantiateModelEvneRo();
					return;
			}
			
			ctx.mType = (int)ctx.getModelGameItem (ctx.curModel).getParamNum ("conentType", 0);
			
			mTYPE = ctx.mType;
			ctx.lType = (int)ctx.getLandGameItem (ctx.curLandscape).getParamNum ("conentType", 0);
			
			modelStartPos1 = ctx.getLandGameItem (curLandscape).getParamVect (modelStartPos, "modelStartPos", 0);
			modelStartRotDeg1 = ctx.getLandGameItem (curLandscape).getParamVect (modelStartRotDeg, "modelStartRotDeg", 0);
			
			// When the landscape gives no custom rotation, boats and cars turn 180 degrees. With a
			// custom rotation, boats turn 90 and cars 180. Helicopters and other kinds keep the
			// given angle.
			if (modelStartRotDeg1 == modelStartRotDeg) {
					if (ctx.mType == M_HELI) {
							modelStartRotDeg1.y = modelStartRotDeg1.y;
					}
					if (ctx.mType == M_BOAT) {
							modelStartRotDeg1.y += 180;
					}
					if (ctx.mType == M_CAR) {
							modelStartRotDeg1.y += 180;
					}
			} else {
					if (ctx.mType == M_HELI) {
							modelStartRotDeg1.y = modelStartRotDeg1.y;
					}

					if (ctx.mType == M_BOAT) {
							modelStartRotDeg1.y += 90;
					}
					if (ctx.mType == M_CAR) {
							modelStartRotDeg1.y += 180;
					}
			}
			
			modelStartRot1 = Quaternion.Euler (modelStartRotDeg1);
			
			ctx.model = (GameObject)Instantiate (ctx.getModel (ctx.curModel), modelStartPos1, modelStartRot1);
			
			mctx = ctx.model.gameObject.GetComponent<ModelContext> ();
			
			if (mctx != null)
					ctx.mctx.setMType (mType);
			
			if (mctx != null) {
					mctx.setMyGameItem (ctx.getModelGameItem (ctx.curModel));
			}
			
			if (ctx.mType == M_HELI) {
					Shadow.shift = 0;
			}
			if (ctx.mType == M_PLANE) {
					Shadow.shift = 0.07f;
			}
			if (ctx.mType == M_BOAT) {
					Shadow.shift = -10000;
			}
			if (ctx.mType == M_CAR) {
					Shadow.shift = 0.01f;
			}
		} catch (Exception e) {
					Debug.Log ("instantiateModel exception: " + e.Message);
		}
	}

	public GameObject skyDome;

	private bool paused1;

	/// <summary>
	/// Records only that a pause happened; resuming clears the flag and does nothing else.
	/// </summary>
	private void OnApplicationPause(bool status)
	{
		if (status) {
				paused1 = true;
		} else {
				if (paused1) {
						paused1 = false;
				}
		}
	}
	
	/// <summary>
	/// Builds the current landscape: an optional tile manager, then either the sky material or the
	/// landscape prefab, then floor, water and object prefabs chosen by landscape type and model
	/// kind. Demo mode 2 builds nothing. The water level is reset to 0 each time.
	/// </summary>
	public void instantiateLandscape()
	{
		Context ctx = this;
		
		if (ctx.demoMode == 2) {
				ctx.landscape = null;
				return;
		}
		
		if (ctx.getLandGameItem (ctx.curLandscape).state == 7) {
				
				ctx.getLandGameItem (ctx.curLandscape).loadGameObject ();	
		}
		ctx.lType = (int)ctx.getLandGameItem (ctx.curLandscape).getParamNum ("conentType", 0);
		ctx.gType = (int)ctx.getLandGameItem (ctx.curLandscape).getParamNum ("gameType", 0);
		if (gType <= 0)
				gType = 0;
		
		Quaternion rot = Quaternion.identity;
		Vector3 pos = new Vector3 (0, 0, 0);
		
		setWaterLevel(0);
		
		GameObject landObject = null;
		GameObject ga;

		GameObject oldTileManager = (GameObject)Resources.Load (ctx.getLandGameItem (ctx.curLandscape).path + "/TileManager");
		if (oldTileManager != null) {
			ga = (GameObject)Instantiate (oldTileManager, new Vector3 (0, 0, 0), Quaternion.identity);
		}

	// A sky material takes precedence: the landscape prefab is not instantiated even when one
	// exists.
	if (ctx.getLandGameItem (ctx.curLandscape).skyMat != null) {
			ctx.landscape = null;
			RenderSettings.skybox = ctx.getLandGameItem (ctx.curLandscape).skyMat;
			if (debugFlag)
					Debug.Log ("Using sky box, no landscape");
	} else if (ctx.getLandGameItem (ctx.curLandscape).gobj != null) {

			ctx.landscape = (GameObject)Instantiate (ctx.getLandGameItem (ctx.curLandscape).gobj, pos, rot);

			if (winFlag >= 0)
					landscapeRenderFix (ctx.landscape);

            if (debugFlag)
					Debug.Log ("Landscape was scaled!!! culLandscape=" + ctx.curLandscape);

			RenderSettings.skybox = null;
	} else {
			ctx.landscape = null;
	}
		
		if (ctx.lType == L_DEFAULT) {
			if (ctx.mType == M_BOAT) {
				Debug.Log ("---Load the water object");
				ctx.lakeObject1 = (GameObject)Resources.Load ("landscapes/Common/WaterObject");
				landObject = (GameObject)Instantiate (ctx.lakeObject1, pos, rot);
				landObject.name = "ObjectsWater";
				
				// Only the root and its direct children move to layer 14; deeper descendants keep
				// their layers.
				if (ctx.landscape != null) {
					ctx.landscape.layer = 14;
					foreach (Transform g in ctx.landscape.transform) {
						g.gameObject.layer = 14;
					}
				}
			} else {
				Instantiate (ctx.floorObject1, pos, rot);
				
				
				// Only helicopters on a default landscape get the landscape object chosen by the
				// item's landObjectInd.
				if (ctx.mType == M_HELI) {
					ctx.curLandobject = ctx.getLandGameItem (ctx.curLandscape).landObjectInd;
					
					if (ctx.getLandscapeObject (ctx.curLandobject) != null) {
						Instantiate (ctx.getLandscapeObject (ctx.curLandobject), pos, rot);
					}
				}
				
			}
		}
		
		if (ctx.lType == L_BOATS_TRACK) {
			if (ctx.mType == M_BOAT || ctx.mType == M_CAR) {
				landObject = ctx.getLandGameItem (ctx.curLandscape).intObjWater;
				if (landObject != null) {
					landObject = (GameObject)Instantiate (landObject, pos, rot);
				
					landObject.name = "ObjectsWater";
				}
				
			} else {
				Instantiate (ctx.floorObject1, pos, rot);
			}  
		}

		// Custom landscapes destroy the default floor objects found by name and add the item's own
		// object prefabs.
		if (ctx.lType == L_CUSTOM) {
				removeDefaultFloor ();
				loadExtraObjects ();
		}
	}

	/// <summary>
	/// Assigns Shader.Find's result for the custom sky shader name to every renderer that already
	/// uses that name. Reading Renderer.material gives each renderer its own material instance.
	/// </summary>
	private void landscapeRenderFix(GameObject ga)
	{
			if (ga == null)
					return;

			Transform tr = ga.transform;

            				try {				
					Renderer[] rs = tr.GetComponentsInChildren<Renderer> ();
					foreach (Renderer r in rs) {
							Material material = r.material;
							if (material != null && material.shader != null && material.shader.name == "SKUnlit/CustomSkyBox") {
									material.shader = Shader.Find ("SKUnlit/CustomSkyBox");
							}
					}
					} catch (System.Exception ex) {
						Debug.Log(ex.Message);
					}
				return;
	}
	
	/// <summary>
	/// Spawns the base objects and then either the water objects (boats) or the air objects
	/// (everything else), naming the spawned root "ObjectsWater" or "ObjectsAir" to match. It looks
	/// up the spawned sky dome by name.
	/// </summary>
	private void loadExtraObjects()
	{
		GameObject landObject = null;
		
		Quaternion rot = Quaternion.identity;
		Vector3 pos = new Vector3 (0, 0, 0);
		
		if (ctx.getLandGameItem (ctx.curLandscape).intObjBase != null) {
				Instantiate (ctx.getLandGameItem (ctx.curLandscape).intObjBase, pos, rot);
		}
		
		if (ctx.mType == M_BOAT) {
				landObject = ctx.getLandGameItem (ctx.curLandscape).intObjWater;
		}
		if (ctx.mType != M_BOAT) {
				landObject = ctx.getLandGameItem (ctx.curLandscape).intObjAir;
		}
		
		if (landObject != null) {
				landObject = (GameObject)Instantiate (landObject, pos, rot);
				landObject.name = "ObjectsAir";
				
				if (ctx.mType == M_BOAT)
						landObject.name = "ObjectsWater";
		}
		
		skyDome = GameObject.Find ("Sky Dome");
	}

	/// <summary>
	/// Plain storage for the active water id and level; instantiateLandscape resets the level to 0
	/// on each build.
	/// </summary>
	public void setActiveWaterId (int i)
	{
		waterId = i;
	}

	public int getActiveWaterId ()
	{
		return waterId;
	}

	public void setWaterLevel (float f)
	{
		waterLevel = f;
	}

	public float getWaterLevel ()
	{
		return waterLevel;
	}

	private int waterId;
	private float waterLevel;

	/// <summary>
	/// Deactivates the floor objects first, so they stop taking part right away, and then queues
	/// them for destruction, which happens at the end of the frame.
	/// </summary>
	private void removeDefaultFloor()
	{
		GameObject grassFloor = GameObject.Find ("GrassFloor");
		GameObject floorCube = GameObject.Find ("FloorCube");
		GameObject floorCube1 = GameObject.Find ("FloorCube1");
		
		if (grassFloor != null)
			grassFloor.active = false;
		
		if (floorCube != null)
			floorCube.active = false;
		
		if (floorCube1 != null)
			floorCube1.active = false;
		
		if (grassFloor != null)
			DestroyObject(grassFloor);
		
		if (floorCube != null)
			DestroyObject(floorCube);
		
		if (floorCube1 != null)
			DestroyObject(floorCube1);
	}

	/// <summary>
	/// Changes the shared GUI skin styles, so every later GUI button and label that uses this skin
	/// gets the font, centering and offsets set here.
	/// </summary>
	public void setGUIStyle ()
	{
		GUIStyle buttonStyle = GUI.skin.GetStyle ("Button");
		buttonStyle.font = ctx.font1;
		buttonStyle.alignment = TextAnchor.MiddleCenter;
		buttonStyle.contentOffset = new Vector2(0, 30);
		buttonStyle.clipping = TextClipping.Overflow;
		
		GUIStyle labelStyle = GUI.skin.GetStyle ("Label");
		labelStyle.font = ctx.font1;
		labelStyle.alignment = TextAnchor.MiddleCenter;
		labelStyle.contentOffset = new Vector2(0, 0);
		
	}

	/// <summary>
	/// Holds whatever camera object a scene registers; this class only stores and returns it.
	/// </summary>
	public void setGameCamera (GameObject go)
	{
		gameCamera = go;
	}

	public GameObject getGameCamera ()
	{
		return gameCamera;
	}
}
