/*
 * Decides when to show banner and interstitial ads through the Google Mobile Ads API, based on
 * total use time, purchases and tuning values from the option lines. The constructor picks ad unit
 * IDs for the app type and reads an addParams line. The owner then calls Update with the frame
 * time, the scene and whether an interstitial may appear now. Update picks an ad frequency tier,
 * removes ads for buyers, keeps one interstitial requested and shows it when ready, and cycles the
 * banner on a show-then-pause timer in the menu and play scenes. Ad event handlers move addState
 * and reset the request flags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AddManager
{
	/// <summary>
	/// Interstitial threshold chosen by Update from the use-time tiers; 0 removes ads.
	/// </summary>
	public float addFreq =0;
  public float showingAdds =0;
  public float bannerShown=0;
  /// <summary>
  /// Set to 1 from outside to end the current banner period on the next Update.
  /// </summary>
  public float hideBanner =0;

  private Context ctx;

  private GoogleMobileAds.Api.BannerView bannerView;
  private GoogleMobileAds.Api.InterstitialAd interstitual;
  /// <summary>
  /// 1 from the moment an interstitial is requested until it is shown or fails to load.
  /// </summary>
  private float interRequested   =0;
  private GoogleMobileAds.Api.AdRequest adRequest=null;

  //  0= no ad,  create ad request
  //  1= ad requested , waiting load
  //  2= ad is loaded and ready to show
  //  3= is showing
  public float addState = 0;
  public float ADD_STATE0 = 0;
  public float loadCount=0;
	
	public float timeInt1  = 900;                 // first use time - 15 mins
	public float addFreq1  = 5;
	public float timeInt2  = 900;                 // second use time - 15 min
	public float addFreq2  = 3;
	public float timeInt3  = 1800;                 // third use time - 30 min
	public float addFreq3  = 2;
	/// <summary>
	/// Banner seconds shown, then seconds hidden, per cycle in the menu and play scenes.
	/// </summary>
	public float bannerRotTime  = 55;
  public float bannerPauseTime= 5;
	
	private float[] addParams;                      
	private string addOpt;
	/// <summary>
	/// Starts at -5, so the first banner waits 5 seconds in a menu or play scene.
	/// </summary>
	private float bannerTime = -5;

  public float ADD_STATE1 = 1;
  public float ADD_STATE2 = 2;
  public float ADD_STATE3 = 3;
  public float ADD_STATE4 = 4;

  private string bannerAppId = "ca-app-pub-3940256099942544/6300978111";
  private string interAppId  = "ca-app-pub-3940256099942544/1033173712";

  private string bannerAppIdTest   = "ca-app-pub-3940256099942544/6300978111";
  private string interAppIdTest    = "ca-app-pub-3940256099942544/1033173712";

  public AddManager(Context c )
  {
    ctx = c;
    Debug.Log("add manager created ------------------------");
		readAddParams();

    // In-app-purchase builds get a banner ID per model type, and full heli and plane builds get an
    // empty one; other combinations keep the default.
    if(ctx.modelType == Context.APP_HELI &&
      ctx.appType== Context.APP_IAP  )
      bannerAppId = "YOUR_BANNER_AD_UNIT_ID_HELI_IAP";
    if(ctx.modelType == Context.APP_PLANE &&
      ctx.appType== Context.APP_IAP  )
      bannerAppId = "YOUR_BANNER_AD_UNIT_ID_PLANE_IAP";
    if(ctx.modelType == Context.APP_BOATS &&
      ctx.appType== Context.APP_IAP  )
      bannerAppId = "YOUR_BANNER_AD_UNIT_ID_BOATS_IAP";
    if(ctx.modelType == Context.APP_ALL &&
      ctx.appType== Context.APP_IAP  )
      bannerAppId = "YOUR_BANNER_AD_UNIT_ID_ALL_IAP";

    if(ctx.modelType == Context.APP_HELI &&
      ctx.appType== Context.APP_FULL  )
      bannerAppId = string.Empty;
    if(ctx.modelType == Context.APP_PLANE &&
      ctx.appType== Context.APP_FULL  )
      bannerAppId = string.Empty;
    
    // Same selection as above for the interstitial ID.
    if(ctx.modelType == Context.APP_HELI && ctx.appType== Context.APP_IAP  )
      interAppId =  "YOUR_INTERSTITIAL_AD_UNIT_ID_HELI_IAP";
    if(ctx.modelType == Context.APP_PLANE && ctx.appType== Context.APP_IAP  )
      interAppId =  "YOUR_INTERSTITIAL_AD_UNIT_ID_PLANE_IAP";
    if(ctx.modelType == Context.APP_BOATS && ctx.appType== Context.APP_IAP  )
      interAppId =  "YOUR_INTERSTITIAL_AD_UNIT_ID_BOATS_IAP";
    if(ctx.modelType == Context.APP_ALL && ctx.appType== Context.APP_IAP  )
      interAppId =  "YOUR_INTERSTITIAL_AD_UNIT_ID_ALL_IAP";

    if(ctx.modelType == Context.APP_HELI && ctx.appType== Context.APP_FULL  )
      interAppId =  string.Empty;
    if(ctx.modelType == Context.APP_PLANE && ctx.appType== Context.APP_FULL  )
      interAppId =  string.Empty;
 
  }


	/// <summary>
	/// Scans every option line containing "addParams " and applies the rest of the line past that
	/// prefix length, so a later line overrides an earlier one. At least 7 numbers are needed, and
	/// an 8th sets bannerPauseTime. Negative times and frequencies become 0, and a banner period
	/// between 0 and 10 rises to 10; e.g. "addParams 600 4 600 2 1200 1 5 3" gives a 10 second
	/// banner and a 3 second pause.
	/// </summary>
	void readAddParams()
	{
    string s = "default addparams "+timeInt1+" "+addFreq1+" "+timeInt2+" "+addFreq2
      +" "+timeInt3+" "+addFreq3+" "+bannerRotTime;
    Debug.Log(" ADD options: " + s );

    if (ctx.optionLines == null)
      return; 

    for(int i=0; i<ctx.optionLines.Length; i++)
    {
      string at = "addParams ";
      if( ctx.optionLines[i].IndexOf(at) >= 0 )
      {
        addOpt  = ctx.optionLines[i].Substring(at.Length);
        Debug.Log("get "+at+" string=" + addOpt );
        addParams = stringToFloats( addOpt );

        string st="";
        if(addParams==null)
           st =  "Bad addparams. Expecting 8 numbers";
        else if( addParams.Length < 8 )
           st = "params="+addParams.Length +" expecting 8"; 
        else
           st = "8 add params accepted";


        if(addParams != null && addParams.Length >= 7 )
        {
          timeInt1     = addParams[0];
          addFreq1     = addParams[1];
          timeInt2     = addParams[2];
          addFreq2     = addParams[3];
          timeInt3     = addParams[4];
          addFreq3     = addParams[5];
          bannerRotTime       = addParams[6];
          if (addParams.Length >= 8)
            bannerPauseTime  = addParams[7];
          
          if( timeInt1 < 0)  timeInt1=0;
          if( timeInt2 < 0)  timeInt2=0; 
          if( timeInt3 < 0)  timeInt3=0; 
          // A period of 0 or less is kept, and Update then keeps the banner off.
          if(bannerRotTime > 0 && bannerRotTime < 10)
          	 bannerRotTime = 10;

          if( addFreq1 < 0)  addFreq1=0;
          if( addFreq2 < 0)  addFreq2=0; 
          if( addFreq3 < 0)  addFreq3=0; 
          
          st = "loaded "+at+" "+timeInt1+" "+addFreq1+" "+timeInt2+" "+addFreq2
          +" "+timeInt3+" "+addFreq3+" "+bannerRotTime +" "+bannerPauseTime;
          Debug.Log("Reading ADD options: " + st );
        }
      }
    }

	}

  /// <summary>
  /// Trims the ends and splits on single spaces; each word that does not parse as an integer stays
  /// -999. So "5 2.5" yields 5 and -999, and a double space adds an empty word at -999. In
  /// readAddParams a -999 clamps to 0 for times and frequencies.
  /// </summary>
  public float[] stringToFloats(string s)
	{
    if(s==null)return null;

		s = s.Trim();

    string[] words  = s.Split(' ');
		if(words==null)return null;
    if(words.Length==0)return null;

    float[] n = new float[words.Length];
    
    for(int i=0; i<n.Length; i++)
    {
      n[i] = -999;
      try{
		     n[i] = int.Parse(words[i]);
      }catch(System.Exception){
      }
    }

    return n;
	}

	public void Update(float dt, float sceneId,  bool showInterstit )
	{

    // addTest 1 and 2 both substitute the test totals; only 1 also switches to the test ad unit
    // IDs, which then stay for later calls.
    float totalPurchased  = ctx.totalPurchased;
    float totalUseTime    = ctx.getTotalUseTime();
    
    if(ctx.addTest == 1)
    {
      totalPurchased  = ctx.addTestTotalPurch;
      totalUseTime    = ctx.addTestTotalTime;
      bannerAppId    = bannerAppIdTest;
      interAppId     = interAppIdTest;
    }

    if(ctx.addTest == 2)
    {
      totalPurchased  = ctx.addTestTotalPurch;
      totalUseTime    = ctx.addTestTotalTime;
    }
	
	  // Tiers are cumulative: with defaults 900, 900 and 1800, a use time of 1000 gives addFreq2 =
	  // 3, and from 3600 on it is 1.
	  if( totalUseTime < timeInt1)
      addFreq   = addFreq1;
	  else if( totalUseTime < timeInt1 + timeInt2)
      addFreq   = addFreq2;
	  else if( totalUseTime < timeInt1 + timeInt2 + timeInt3)
      addFreq   = addFreq3;
    else 
      addFreq   = 1;

    // Ads are removed only when the current model item has importedContent 0; otherwise a purchase
    // does not stop the code below.
    if(ctx.getModelGameItem(
     ctx.curModel ).importedContent == 0)
    {
    if(totalPurchased > 0   || addFreq  == 0 )
      {                                                   //remove ads
       DestroyBanner();

        if(interstitual != null)
        {
          interstitual.Destroy();
          interstitual = null;
        }

        return;
      }
    }

    if(addFreq == 0)
      showingAdds   = 0;

    // Makes sure a request exists for CreateBanner, which reads the adRequest field.
    if(adRequest == null)
			adRequest = CreateAdRequest();

    // interRequested stops a second request while one is pending. A show or a failed load
    // clears it again.
    if(interstitual == null && interRequested==0) 
    {
        interRequested   = 1;
        ctx.addMan.addState  = ctx.addMan.ADD_STATE1;
        adRequest = CreateAdRequest();
        RequestInterstitial(adRequest);
	     	Debug.Log("request inter loadCount=" + loadCount );
    }

    // Shows once the caller allows it, the threshold is met (addFreq 3 needs loadCount of at least
    // 3) and the load callback has set state 2. Clearing interRequested alone starts no new
    // request, because interstitual stays set until HandleInterstitialClosed nulls it.
    if( showInterstit  &&  addFreq > 0 &&
      ctx.addMan.loadCount  >= addFreq
      && ctx.addMan.addState == ctx.addMan.ADD_STATE2   )
    {
      ctx.addMan.addState     = ctx.addMan.ADD_STATE3;
      showingAdds    = 1;
      ctx.addMan.ShowInterstitial();
      interRequested   = 0;
	     	Debug.Log("load inter loadCount=" + loadCount );
    }
    
    // Pushes bannerTime past the period, so the menu or play branch below destroys the banner and
    // starts the pause.
    if( hideBanner == 1)
    {
     hideBanner=0;
      bannerTime  = bannerRotTime + 1;
    }

    // With defaults the banner shows while bannerTime runs from 0 to 55, then it is destroyed and
    // bannerTime set to -5 for a 5 second gap. Other scenes freeze the timer and leave the banner
    // as it is.
    if(sceneId == Context.LEVEL_MENU ||
      sceneId == Context.LEVEL_PLAY     )
    {
     bannerTime  += dt;
	
	  if(bannerRotTime > 0)
    {
		  if(bannerTime < 0)
		  {
		  }else if(bannerTime  > bannerRotTime)
      {
        bannerTime = -bannerPauseTime;
        DestroyBanner();
      }else
	    {
      if (bannerView == null)
        {
          CreateBanner();
        }      
      }
		}else
     {
     DestroyBanner();
      }
   }
}


  /// <summary>
  /// Clears bannerShown so it only reflects a banner that exists and has loaded.
  /// </summary>
  public void DestroyBanner()
  {
    if (bannerView != null)
    {
      bannerView.Destroy();
      bannerView = null;
      bannerShown   = 0;
       Debug.Log("Remove banner");
    }
  }

public void CreateBanner()
{
    if (bannerView == null)
    {
      buildBanner( adRequest);
       Debug.Log("Create banner");
   }     
}

/// <summary>
/// The banner sits at the top and starts loading at once; HandleAdLoaded sets bannerShown when it
/// arrives.
/// </summary>
private void buildBanner(GoogleMobileAds.Api.AdRequest adr)
{
    // Create a smart banner at the top of the screen.
  bannerView = new GoogleMobileAds.Api.BannerView(bannerAppId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Top);
      
      // Register for AdView events.
      bannerView.OnAdLoaded += HandleAdLoaded;
      bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
      bannerView.OnAdLoaded += HandleAdOpened;
      bannerView.OnAdClosed += HandleAdClosed;
      bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
      // Load a banner ad.
      bannerView.LoadAd(adr);
  }
 
private GoogleMobileAds.Api.AdRequest CreateAdRequest()
{
    return new GoogleMobileAds.Api.AdRequest.Builder().Build();
}
/// <summary>
/// Shows only if the SDK reports the ad loaded; otherwise it logs, and addState stays at the 3 that
/// Update set before calling.
/// </summary>
public void ShowInterstitial()
{
    if (interstitual.IsLoaded())
     {
       interstitual.Show();
    }
    else
    {
       
      Debug.Log("Interstitial is not ready yet");
     }
}

 private void RequestInterstitial(GoogleMobileAds.Api.AdRequest adr)
{
  interstitual = new GoogleMobileAds.Api.InterstitialAd(interAppId);
  interstitual.OnAdLoaded += HandleInterstitialLoaded;
  interstitual.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
  interstitual.OnAdOpening += HandleInterstitialOpened;
  interstitual.OnAdClosed += HandleInterstitialClosed;
  interstitual.OnAdLeavingApplication += HandleInterstitialLeftApplication;
    // Load the interstitial with the request.
  interstitual.LoadAd(adr);
}

public void HandleAdLoaded(object sender, EventArgs args)
{
      Debug.Log("HandleAdLoaded event received" );
      bannerShown = 1;
}

	public void HandleAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
{
  Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
}

public void HandleAdOpened(object sender, EventArgs args)
{
   Debug.Log("HandleAdOpened event received" );
}

public void HandleAdClosed(object sender, EventArgs args)
{
    Debug.Log("HandleAdClosed event received");
}

public void HandleAdLeftApplication(object sender, EventArgs args)
{
    Debug.Log("HandleAdLeftApplication event received");
}

#region Interstitial callback handlers

public void HandleInterstitialLoaded(object sender, EventArgs args)
{
    Debug.Log("HandleInterstitialLoaded event received" );
    // Marks the interstitial ready for the show check in Update.
    ctx.addMan.addState     = ctx.addMan.ADD_STATE2;
}

public void HandleInterstitialFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
{
  Debug.Log("HandleInterstitialFailedToLoad event received with message: " + args.Message);
  // Clearing the pending request lets the next Update build a new interstitial and request.
  ctx.addMan.addState     = ctx.addMan.ADD_STATE0;
  interstitual = null;
  interRequested = 0;
	ctx.addMan.loadCount = 0;
}

public void HandleInterstitialOpened(object sender, EventArgs args)
{
    Debug.Log("HandleInterstitialOpened event received");
}

public void HandleInterstitialClosed(object sender, EventArgs args)
{
  Debug.Log("HandleInterstitialClosed event received" );
  // Resetting the state, dropping the ad and zeroing loadCount let the next Update request a fresh
  // interstitial, since interRequested was cleared when it was shown.
  ctx.addMan.addState = ctx.addMan.ADD_STATE0;
    interstitual.Destroy(); 
    interstitual = null;
	ctx.addMan.loadCount = 0;
}

public void HandleInterstitialLeftApplication(object sender, EventArgs args)
{
    Debug.Log("HandleInterstitialLeftApplication event received");
}
#endregion
}
