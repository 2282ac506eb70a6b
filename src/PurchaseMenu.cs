/*
 * Runs the storefront screen: Start refreshes content when a connection has just appeared or more
 * than a day has passed since the stored "loadContent" time, then restores the cursor and starting
 * category. The static gItems, curInd, gInd, type and modelType keep the item list and position
 * across scene loads; type 0 browses models and type 1 browses fields. Update spins the preview
 * cube with the current item's image, reading it from persistent storage when it is not cached and
 * freeing other cached images. OnGUI redraws every frame from the item's numeric state: status
 * text, navigation and category buttons, bundle offers, and the Buy, Retry, Order, Cancel or
 * Select action. loadAction and loadAction1 then move to another scene after a selection.
 */
using UnityEngine;
using System;

public class PurchaseMenu : MonoBehaviour
{
    /// <summary>
    /// Overwritten at the end of every OnGUI pass according to the current item: 80 while ordering,
    /// 180 while downloading, 110 while waiting to download, 20 otherwise.
    /// </summary>
    private float rotSpeed = 25f;
    /// <summary>
    /// Category filter passed to Context.getPrev and getNext; values 1 to 4 match the category
    /// buttons, whose labels depend on type (for type 0, 2 is Planes; for type 1, 1 is Plane/Heli
    /// Fields).
    /// </summary>
    public static int modelType = 2;
    /// <summary>
    /// 0 shows model items and model category buttons, 1 shows field items and field category
    /// buttons; it also picks which list reloadContent assigns to gItems.
    /// </summary>
    public static int type;
    /// <summary>
    /// Category applied by Start when type is 0; landTypeStart below is the one applied when type
    /// is 1.
    /// </summary>
    public static int modelTypeStart = 1;
    public static int landTypeStart = 1;

    /// <summary>
    /// Shared list shown on screen and indexed by curInd; gInd is the remembered position that
    /// Start copies into curInd.
    /// </summary>
    public static GameItem[] gItems;
    public static int gInd;
    public static int curInd;

    /// <summary>
    /// 0 until Restore Purchases is pressed, then 1, which swaps in a greyed "Restore Requested"
    /// button; Start puts it back to 0.
    /// </summary>
    public int purchaseRestored;
    /// <summary>
    /// Read once in Start from ctx.showPrices(); 0 hides the price line, and 2 also draws a fixed
    /// price label beside each bundle offer.
    /// </summary>
    private float showPrice;
    private Context ctx;
    private GameObject go;
    private Quaternion rot;
    private Vector3 pos;
    private int imgInd;
    /// <summary>
    /// Set to 10 by loadAction1 when the item is seen in state 10, so that a later change to state
    /// 7 can be detected.
    /// </summary>
    private float oldState;
    /// <summary>
    /// Set by loadAction after a downloaded item is selected; while true the status reads "Loading"
    /// and the Select button is not drawn.
    /// </summary>
    private bool loading;

    void Start()
    {
        // Without a context nothing is initialised; Update repeats the same null check each frame.
        ctx = Context.getContext();
        if (ctx == null)
            return;

        loading = false;
        ctx.addMan.DestroyBanner();

        if (ctx.internetConnect == false)
        {
            ctx.checkInternet();
        }

        // internetConnectOld false with internetConnect now true means a connection has just
        // appeared, so content is reloaded once and the old flag updated so it does not repeat.
        if (ctx.internetConnectOld == false && ctx.internetConnect == true)
        {
            ctx.internetConnectOld = ctx.internetConnect;
            reloadContent();
        }

        // One day in seconds (86400), compared with the age of the last timed reload.
        int timeSpan = 24 * 60 * 60;
        int timeSpanRes = 0;
        // Holds the time of the last timed reload as a DateTime string; when empty no timed reload
        // happens and the value is not written here.
        string loadTime = PlayerPrefs.GetString("loadContent");
        if (loadTime == null)
            loadTime = string.Empty;
        if (loadTime.Length > 0)
        {
            DateTime tn = System.DateTime.Now;
            DateTime tLoadTime = System.DateTime.Parse(loadTime);
            // Example: a stored time 30 hours old gives 108000 seconds, which exceeds 86400, so
            // the branch below runs.
            timeSpanRes = (int)tn.Subtract(tLoadTime).TotalSeconds;
            if (timeSpanRes > timeSpan)
            {
                // The new time is stored before ctx.reloadContent() is asked, so even when it
                // returns false the next timed attempt waits another day.
                PlayerPrefs.SetString("loadContent", System.DateTime.Now.ToString());
                PlayerPrefs.Save();
                if (ctx.reloadContent())
                    reloadContent();
            }
        }

        purchaseRestored = 0;
        ctx.resetOrderFlag(gItems);

        rot = Quaternion.identity;
        pos = new Vector3(0, 0f, 0f);
        go = GameObject.Find("Cube");
        // Restores the cursor from the remembered index each time the scene starts.
        curInd = gInd;
        ctx.lakeLevel = ctx.sectorStartPos.y;
        ctx.instantiateLandscape();

        // Other type values keep whatever modelType already holds.
        if (type == 0)
        {
            modelType = modelTypeStart;
            Debug.Log("PurchaseMenu **** modelTypeStart=" + modelTypeStart);
        }
        else if (type == 1)
        {
            modelType = landTypeStart;
            Debug.Log("PurchaseMenu **** landTypeStart=" + landTypeStart);
        }

        ctx.loadPackOffers();
        showPrice = ctx.showPrices();
    }

    /// <summary>
    /// Loads all content through the context, then points gItems and gInd at the model list by
    /// default or at the field list when type is 1.
    /// </summary>
    private void reloadContent() 
    {

        if (Context.debugFlag)
        {
            Debug.Log("******** Internet Access Detected, load all content! ************");
        }
        ctx.loadContent();

        gInd = ctx.curModel;
        gItems = ctx.modelItems;

        if (type == 0)
        {
            gInd = ctx.curModel;
            gItems = ctx.modelItems;
        }

        if (type == 1)
        {
            gInd = ctx.curLandscape;
            gItems = ctx.landItems;
        }

        if (Context.debugFlag)
        {
            Debug.Log("******** End load all content! ************");
        }
    }

    void Update()
    {
        // The context is fetched again each frame rather than relying on the value from Start.
        ctx = Context.getContext();
        if (ctx == null)
            return;

        // Escape returns to the main menu; in the APP_BOATS1 app the exit flag is set to 1 first.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (ctx.modelType == Context.APP_BOATS1)
                ctx.setExitFlag(1f);
            Application.LoadLevel(Context.LEVEL_MENU);
        }

        // Keeps the camera aimed at a fixed point in front of the preview.
        pos = new Vector3(4, 0.15f, 0f);
        transform.LookAt(pos);

        if (go != null)
        {
            // With a cached texture the cube shows it and spins at rotSpeed degrees per second;
            // otherwise the image is looked for on disk and nothing spins this frame.
            if (gItems[curInd].texture != null)
            {
                Renderer rend = go.GetComponent<Renderer>();
                rend.material.mainTexture = gItems[curInd].texture;
                go.transform.Rotate(Vector3.up * Time.deltaTime * rotSpeed);                
            }
            else
            {
                // Image files are named appID + "." + productIdentifier + ".image.jpg" inside
                // persistentDataPath.
                string imgName = ctx.appID + "." + gItems[curInd].productIdentifier + ".image.jpg";
                if (FileUtils.FileExists(Application.persistentDataPath, string.Empty, imgName))
                {
                    // Texture2D.LoadImage resizes the texture to the decoded image, so 256x256 is
                    // only the starting size.
                    Texture2D texture = new Texture2D(256, 256, TextureFormat.RGB24, false);
                    byte[] rBytes = FileUtils.ReadAllBytes(FileUtils.cPath1(Application.persistentDataPath) + imgName);
                    texture.LoadImage(rBytes);
                    rBytes = null;
                    gItems[curInd].texture = texture;

                    // Once the current image is loaded, other items' textures are destroyed when
                    // their loadImageTexture is 1, so only one such texture stays cached; the
                    // others are read from disk again when visited.
                    for (int i = 0; i < gItems.Length; i++)
                    {
                        if (i != curInd)
                        {
                            if (gItems[i].texture != null)
                            {
                                if (gItems[i].loadImageTexture == 1f)
                                {
                                    Destroy(gItems[i].texture);
                                    gItems[i].texture = null;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a copy of the skin's Label style with white text, so later colour and alignment
    /// changes never touch the shared skin.
    /// </summary>
    GUIStyle getLabelStyle()
    {
        GUIStyle labelStyle = GUI.skin.GetStyle("Label");
        GUIStyle labelStyle1 = new GUIStyle(labelStyle)
        {
            normal = { textColor = new Color(1f, 1f, 1f, 1f) },
            hover = { textColor = new Color(1f, 1f, 1f, 1f) }
        };
        return labelStyle1;
    }

    /// <summary>
    /// Copy of the Button style: f 1 gives white text, f 0 gives grey text for buttons shown as
    /// inactive, and any other value keeps the skin colours.
    /// </summary>
    GUIStyle getStyle(float f)
    {
        GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
        GUIStyle buttonStyle1 = new GUIStyle(buttonStyle);
        if (f == 1f)
        {
            buttonStyle1.normal.textColor = new Color(1f, 1f, 1f, 1f);
            buttonStyle1.hover.textColor = new Color(1f, 1f, 1f, 1f);
        }
        if (f == 0f)
        {
            buttonStyle1.normal.textColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            buttonStyle1.hover.textColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            buttonStyle1.active.textColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
        return buttonStyle1;
    }

    /// <summary>
    /// Same as getStyle except that f 0 gives yellow text, used to mark the active category button.
    /// </summary>
    GUIStyle getStyle1(float f)
    {
        GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
        GUIStyle buttonStyle1 = new GUIStyle(buttonStyle);
        if (f == 1f)
        {
            buttonStyle1.normal.textColor = new Color(1f, 1f, 1f, 1f);
            buttonStyle1.hover.textColor = new Color(1f, 1f, 1f, 1f);
        }
        if (f == 0f)
        {
            buttonStyle1.normal.textColor = new Color(1f, 1f, 0f, 1f);
            buttonStyle1.hover.textColor = new Color(1f, 1f, 0f, 1f);
            buttonStyle1.active.textColor = new Color(1f, 1f, 0f, 1f);
        }
        return buttonStyle1;
    }

    void OnGUI()
    {
        // Nothing is drawn until a list has been assigned.
        if (gItems == null)
            return;

        // Scales all GUI coordinates from design size to screen size, so every rectangle below is
        // given in design units through getX and getY.
        GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(Screen.width / Context.getDesignWidth(), Screen.height / Context.getDesignHeight(), 1.0f));

        ctx = Context.getContext();
        ctx.updateResolution();

        // loadAction1 may start a scene load; drawing stops for this frame when it does.
        if (loadAction1())
            return;

        ctx.setGUIStyle();

        string text;
        GUIStyle labelStyle = getLabelStyle();
        labelStyle.alignment = TextAnchor.UpperCenter;

        string tType = string.Empty;
        if (gItems[curInd].type == 0)
        {
            tType = "Model: ";
        }
        if (gItems[curInd].type == 1)
        {
            tType = "Model: ";
        }
        if (gItems[curInd].type == 2)
        {
            tType = "Field: ";
        }

        string imgText = "Select";

        text = tType + gItems[curInd].title + "\n\nDescription: " + gItems[curInd].description;
        text = tType + gItems[curInd].title + "\n" + gItems[curInd].description;

        // In the APP_BOATS1 app the action button reads "Start" and the item's own curInd is reset
        // to 0.
        if (ctx.modelType == Context.APP_BOATS1)
        {
            tType = string.Empty;
            imgText = "Start";
            text = tType + gItems[curInd].title + "\n\n" + gItems[curInd].description;
            gItems[curInd].curInd = 0;
        }

        // The title is drawn in yellow; the colour is then set back to white for the description,
        // which may overflow its box.
        labelStyle.normal.textColor = new Color(1f, 1f, 0f, 1f);
        labelStyle.hover.textColor = new Color(1f, 1f, 0f, 1f);

        GUI.Label(new Rect(getX(0.17f), getY(0.06f), getX(0.66f), getY(0.1f)), gItems[curInd].title, labelStyle);
        labelStyle.normal.textColor = new Color(1f, 1f, 1f, 1f);
        labelStyle.hover.textColor = new Color(1f, 1f, 1f, 1f);

        labelStyle.clipping = TextClipping.Overflow;
        GUI.Label(new Rect(getX(0.17f), getY(0.14f), getX(0.66f), getY(0.3f)), gItems[curInd].description, labelStyle);


        // Imported content can be deleted: its directory is removed, modelItems is rebuilt without
        // the current entry and the purchase scene is reloaded. Example: 5 items with curInd 2
        // give a new array of 4 holding old items 0, 1, 3 and 4.
        if (gItems[curInd].importedContent == 1f)
        {
            if (GUI.Button(new Rect(getX(0.4f), getY(0.2f), getX(0.2f), getY(0.09f)), "Delete"))
            {
                FileUtils.DeleteDir(gItems[curInd].productLocation, string.Empty);

                int l = ctx.modelItems.Length - 1;
                GameItem[] items = new GameItem[l];
                for (int i = 0; i < l; i++)
                {
                    if (i < curInd)
                    {
                        items[i] = ctx.modelItems[i];
                    }
                    else
                    {
                        items[i] = ctx.modelItems[i + 1];
                    }
                }

                ctx.modelItems = items;
                gItems = ctx.modelItems;
                // The chosen model and the remembered position move down with the items after
                // the removed one.
                if (ctx.curModel > curInd)
                    ctx.curModel--;
                if (gInd > curInd)
                    gInd--;
                Application.LoadLevel(Context.LEVEL_PURCHASE);
            }
        }

        // The price is shown only for in-store items (state 0) and only when showPrice is not 0;
        // an order in progress clears it again below.
        string priceInfo = gItems[curInd].formattedPrice;
        if (gItems[curInd].state != 0f)
            priceInfo = string.Empty;

        if (showPrice == 0)
            priceInfo = string.Empty;

        // Maps the numeric state to a status line; checks run in order, so later ones win, and the
        // loading flag and orderState 1 override everything before them.
        string state = "Status: Available";
        if (gItems[curInd].state == 1f)
        {
            state = "Status: Ready";
        }

        if (gItems[curInd].state == 7f)
        {
            state = "Status: Ready";
        }

        if (gItems[curInd].state == 0f)
        {
            state = "Status: In Store";

            // The ad notice appears only for in-store items while ads are showing or the banner
            // rotation time is positive.
            if (ctx.addMan.showingAdds == 1f || ctx.addMan.bannerRotTime > 0f)
            {
                string s1 = "Any purchase stops ads for all stock models!";
                GUI.Label(new Rect(getX(0.1f), getY(0.95f), getX(0.8f), getY(0.05f)), s1, labelStyle);
            }

            // For members the status depends on sign-in: signed out asks for sign-in, signed in
            // with orderButton 0 reads "Available to order".
            if (ctx.membersFlag == 1f)
            {

                if (ctx.membersLogin == 0f)
                {
                    state = "Status: Members Only\nSign In required";
                }

                if (ctx.membersLogin == 1f)
                {
                    state = "Status: Available on CalraTix.com";

                    if (ctx.orderButton == 0f)
                    {
                        state = "Status: Available to order";
                    }
                }
            }
        }

        if (gItems[curInd].state == 2f)
        {
            state = "Status: Downloading, Please Wait...";
        }

        if (gItems[curInd].state == 3f)
        {
            state = "Status: Coming Soon";
        }

        if (gItems[curInd].state == 4f)
        {
            state = "Status: Download Failed";
        }

        if (gItems[curInd].state == 5f)
        {
            state = "Status: Waiting to Download";
        }

        if (gItems[curInd].state == 6f)
        {
            state = "Status: Download Cancelled";
        }

        if (gItems[curInd].state == 8f)
        {
            state = "Status: Downloaded";
        }

        if (gItems[curInd].state == 8f)
        {
            state = "Status: Ready";
        }

        if (gItems[curInd].state == 9f)
        {
            state = "Status: Selected";
        }
        
        if (gItems[curInd].state == 10f)
        {
            state = "Loading...";
        }

        if (loading)
        {
            state = "Loading";
        }

        if (gItems[curInd].orderState == 1f)
        {
            state = "Status: Ordering...";
            priceInfo = string.Empty;
        }

        // Before moving, retryImageDownload resets one item whose showState is 3; Context.getPrev
        // and getNext then choose the neighbouring index for the current type and modelType.
        if (GUI.Button(new Rect(getX(0.05f), getY(0.45f), getX(0.2f), getY(0.09f)), "Previous"))
        {
            retryImageDownload();
            curInd = Context.getPrev(gItems, curInd, type, modelType);
        }
        if (GUI.Button(new Rect(getX(0.75f), getY(0.45f), getX(0.2f), getY(0.09f)), "Next"))
        {
            retryImageDownload();
            curInd = Context.getNext(gItems, curInd, type, modelType);
        }


        // Each category button gets its own style, and only the one matching modelType is turned
        // yellow.
        GUIStyle actStyle = getStyle1(1f);
        GUIStyle actStyle1 = getStyle1(1f);
        GUIStyle actStyle2 = getStyle1(1f);
        GUIStyle actStyle3 = getStyle1(1f);
        if (modelType == 1)
        {
            actStyle = getStyle1(0f);
        }
        if (modelType == 2)
        {
            actStyle1 = getStyle1(0f);
        }
        if (modelType == 3)
        {
            actStyle2 = getStyle1(0f);
        }
        if (modelType == 4)
        {
            actStyle3 = getStyle1(0f);
        }

        if (type == 0)
        {
            if (GUI.Button(new Rect(getX(0.05f), getY(0.59f), getX(0.2f), getY(0.09f)), "Planes", actStyle1))
            {
                modelType = 2;
                // The index is stepped back one before getNext, so a search that advances from the
                // given index starts at the current item.
                curInd--;
                curInd = Context.getNext(gItems, curInd, type, modelType);
            }
            if (GUI.Button(new Rect(getX(0.05f), getY(0.68f), getX(0.2f), getY(0.09f)), "Helis/Quads", actStyle))
            {
                modelType = 1;
                curInd--;
                curInd = Context.getNext(gItems, curInd, type, modelType);
            }
            if (GUI.Button(new Rect(getX(0.05f), getY(0.77f), getX(0.2f), getY(0.09f)), "Boats", actStyle2))
            {
                modelType = 3;
                curInd--;
                curInd = Context.getNext(gItems, curInd, type, modelType);
            }
            
            if (GUI.Button(new Rect(getX(0.05f), getY(0.86f), getX(0.2f), getY(0.09f)), "Cars", actStyle3))
            {
                modelType = 4;
                curInd--;
                curInd = Context.getNext(gItems, curInd, type, modelType);
            }
        }
        else if (type == 1)
        {
            if (GUI.Button(new Rect(getX(0.05f), getY(0.59f), getX(0.2f), getY(0.09f)), "Plane/Heli Fields", actStyle))
            {
                modelType = 1;
                curInd--;
                curInd = Context.getNext(gItems, curInd, type, modelType);
            }
            if (GUI.Button(new Rect(getX(0.05f), getY(0.68f), getX(0.2f), getY(0.09f)), "Heli/Quad Fields", actStyle1))
            {
                modelType = 2;
                curInd--;
                curInd = Context.getNext(gItems, curInd, type, modelType);
            }
            
            if (GUI.Button(new Rect(getX(0.05f), getY(0.77f), getX(0.2f), getY(0.09f)), "Boat Fields", actStyle2))
            {
                modelType = 3;
                curInd--;
                curInd = Context.getNext(gItems, curInd, type, modelType);
            }
            if (GUI.Button(new Rect(getX(0.05f), getY(0.86f), getX(0.2f), getY(0.09f)), "Car Fields", actStyle3))
            {
                modelType = 4;
                curInd--;
                curInd = Context.getNext(gItems, curInd, type, modelType);
            }
        }

        // Main Menu, Restore and Sync buttons are not drawn in the APP_BOATS1 app.
        if (ctx.modelType != Context.APP_BOATS1)
        {
            if (GUI.Button(new Rect(getX(0.01f), getY(0.01f), getX(0.15f), getY(0.15f)), "Main\nMenu"))
            {
                Application.LoadLevel(Context.LEVEL_MENU);
            }

            // Restore is offered only to non-members when ctx.getUse() is false; pressing it only
            // sets purchaseRestored, and the greyed replacement does nothing when pressed.
            if (ctx.membersFlag == 0f && ctx.getUse() == false)
            {
                if (purchaseRestored > 0)
                    GUI.Button(new Rect(getX(0.84f), getY(0.01f), getX(0.15f), getY(0.15f)), "Restore\nRequested", getStyle(0f));
                else
                    if (GUI.Button(new Rect(getX(0.84f), getY(0.01f), getX(0.15f), getY(0.15f)), "Restore\nPurchases"))
                    {
                        purchaseRestored = 1;
                    }
            }

            // Signed-in members get Sync instead: it sets SignInMenu.menuState to 2, loads the
            // sign-in scene and stops drawing this frame.
            if (ctx.membersFlag == 1f && ctx.membersLogin == 1f)
            {
                if (GUI.Button(new Rect(getX(0.84f), getY(0.01f), getX(0.15f), getY(0.15f)), "Sync my\nContent"))
                {
                    SignInMenu.menuState = 2f;
                    Application.LoadLevel(Context.LEVEL_SIGNIN);
                    return;
                }
            }
        }

        labelStyle = getLabelStyle();
        labelStyle.alignment = TextAnchor.UpperCenter;
        
        

        // With purchases disabled only ready items (states 1, 7, 8) get a working action button;
        // in-store items get a notice and an inert greyed Buy button. The return skips offers,
        // Retry, Cancel and the status line for every state.
        if (ctx.purchaseEnabled == false)
        {
            if (loading == false)
            {
                if (gItems[curInd].state == 8f || gItems[curInd].state == 7f || gItems[curInd].state == 1f)
                {
                    text = state;
                    GUI.Label(new Rect(getX(0.3f), getY(0.75f), getX(0.4f), getY(0.1f)), text, labelStyle);
                    if (GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), imgText))
                    {

                        if (gItems[curInd].type == 2)
                        {
                            ctx.curLandscape = curInd;
                            ctx.getProperModel();
                        }
                        else
                        {
                            ctx.curModel = curInd;
                            ctx.getProperLandscape();
                        }
                        loadAction();
                    }
                }
                else if (gItems[curInd].state == 0)
                {
                    text = "\"In Game Purchases\" is disabled on this device.";
                    text += "\nEnable \"In Game Purchases\" in order to buy this content";
                    GUI.Label(new Rect(getX(0.1f), getY(0.75f), getX(0.9f), getY(0.2f)), text, labelStyle);
                    if (GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Buy", getStyle(0f)))
                    {
                    }
                }
            }
            return;
        }
        
        // Bundle offers are drawn only with a connection and for non-members: offer 0 at 0.86 and
        // offer 1 at 0.77 of the height; with showPrice 2 a price label sits above each and offer
        // 1 moves to 0.72. Indexes above 1 keep the previous row.
        float rx = 0;
        float ry = 0;

        if (ctx.internetConnect) 
        {
            rx = getX(0.75f);
            ry = getY(0.86f);

            if (ctx.membersFlag == 0f)
            {
                for (int i = 0; i < ctx.getPackOfferID().Length; i++)
                {
                    if (ctx.getPackOffer()[i])
                    {                        
                        if (i == 0)
                        {
                            ry = getY(0.86f);
                        }
                        if (i == 1)
                        {
                            ry = getY(0.77f);
                        }

                        if (showPrice == 2)
                        {
                            if (i == 0)
                            {
                                ry = getY(0.81f);
                            }
                            if (i == 1)
                            {
                                ry = getY(0.68f);
                            }
                            GUI.Label(new Rect(getX(0.75f), ry, getX(0.2f), getY(0.1f)), "$19.99", labelStyle);

                            if (i == 0)
                            {
                                ry = getY(0.86f);
                            }
                            if (i == 1)
                            {
                                ry = getY(0.72f);
                            }
                        }

                        if (GUI.Button(new Rect(rx, ry, getX(0.2f), getY(0.09f)), ctx.getPackOfferTitle()[i]))
                        {
                            if (Context.debugFlag)
                            {
                                Debug.Log("Buy: checking if we have Internet access");
                            }
                            ctx.checkInternet();
                            if (Context.debugFlag)
                            {
                                Debug.Log("Buy: Internet access=" + ctx.internetConnect);
                            }

                            // The connection is checked again on press; the offer is hidden with
                            // setPackOffer(i, false) before the purchase starts, and nothing
                            // happens offline.
                            if (ctx.internetConnect)
                            {
                                ctx.setPackOffer(i, false);
                                ctx.purchaseSpecialItem(ctx.getPackOfferID()[i]);
                            }
                        }
                    }
                }
            }
        }        

        labelStyle.alignment = TextAnchor.UpperCenter;
        // Status and price are drawn only while a connection is reported.
        if (ctx.internetConnect)
            GUI.Label(new Rect(getX(0.2f), getY(0.73f), getX(0.6f), getY(0.2f)), state + "\n" + priceInfo, labelStyle);


        // labelStyle now holds a button style: white for in-store items, grey for all other
        // states.
        if (gItems[curInd].state == 0f)
        {
            labelStyle = getStyle(1);
        }
        else
        {
            labelStyle = getStyle(0);
        }

        labelStyle.alignment = TextAnchor.UpperCenter;
        if (loading == false)
        {
            // Ready items (states 1, 7, 8) get Select or Start. In APP_BOATS1 it opens the play
            // scene directly; otherwise the matching model or landscape is chosen and loadAction
            // decides the next scene.
            if (gItems[curInd].state == 8f || gItems[curInd].state == 7f || gItems[curInd].state == 1f)
            {
                labelStyle.alignment = TextAnchor.MiddleCenter;
                if (GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), imgText))
                {

                    if (gItems[curInd].type == 2)
                    {
                        ctx.curLandscape = curInd;
                    }
                    else
                    {
                        ctx.curModel = curInd;
                    }

                    if (ctx.modelType == Context.APP_BOATS1)
                    {
                        Application.LoadLevel(Context.LEVEL_PLAY);
                    }
                    else
                    {
                        if (gItems[curInd].type == 2)
                        {
                            ctx.curLandscape = curInd;
                            Debug.Log("Before getProperModel " + ctx.curModel);
                            ctx.getProperModel();
                            Debug.Log("Before getProperModel " + ctx.curModel);
                        }
                        else
                        {
                            ctx.curModel = curInd;
                            ctx.getProperLandscape();
                        }
                        loadAction();
                    }
                }
            }
        }

        // Failed (4) or cancelled (6) downloads get a Retry button when online; pressing it checks
        // the connection again and, if present, sets state 5, shown as "Waiting to Download".
        if (gItems[curInd].state == 4f || gItems[curInd].state == 6f)
        {
            if (ctx.internetConnect == false)
            {
                text = "No Internet connection.";
                text += "\nConnect to Internet in order to download this content";
                labelStyle = getLabelStyle();
                labelStyle.alignment = TextAnchor.UpperCenter;
                GUI.Label(new Rect(getX(0f), getY(0.75f), getX(1f), getY(0.2f)), text, labelStyle);
            }
            else
            {
                labelStyle = getStyle(1);
                if (GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Retry", labelStyle))
                {
                    if (Context.debugFlag)
                    {
                        Debug.Log("Buy: Download the content again");
                    }
                    //ignore internetConnect because can be false sometimes... 
                    ctx.checkInternet();
                    if (Context.debugFlag)
                    {
                        Debug.Log("Buy: Internet access=" + ctx.internetConnect);
                    }
                    if (ctx.internetConnect == false)
                    {
                        ctx.internetConnectOld = false;
                        text = "No Internet connection.";
                        text += "\nConnect to Internet in order to download this content";
                        labelStyle = getLabelStyle();
                        labelStyle.alignment = TextAnchor.UpperCenter;
                        GUI.Label(new Rect(getX(0f), getY(0.75f), getX(1f), getY(0.2f)), text, labelStyle);

                    }
                    else
                    {
                        gItems[curInd].state = 5f;
                        if (Context.debugFlag)
                        {
                            Debug.Log("####### Download again: " + gItems[curInd].productIdentifier);                            
                        }
                    }
                }
            }
        }

        // In-store items not being ordered: non-members get Buy, which checks the connection again
        // before ctx.purchaseItem; members get Order only when online and orderButton is 1,
        // opening a web page with the product identifier.
        if (gItems[curInd].state == 0f)
        {
            if (gItems[curInd].orderState == 0f)
            {
                if (ctx.internetConnect == false)
                {
                    text = "No Internet connection.";
                    text += "\nConnect to Internet in order to buy this content";
                    labelStyle = getLabelStyle();
                    labelStyle.alignment = TextAnchor.UpperCenter;
                    if (ctx.membersFlag == 0f)
                        GUI.Label(new Rect(getX(0f), getY(0.75f), getX(1f), getY(0.2f)), text, labelStyle);
                }
                else
                {
                    labelStyle.alignment = TextAnchor.MiddleCenter;
                    if (ctx.membersFlag == 0f)
                    {
                        if (GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Buy", labelStyle))
                        {
                            if (Context.debugFlag)
                            {
                                Debug.Log("Buy: checking if we have Internet access");
                            }
                            ctx.checkInternet();
                            if (Context.debugFlag)
                            {
                                Debug.Log("Buy: Internet access=" + ctx.internetConnect);
                            }
                            if (ctx.internetConnect == false)
                            {
                                ctx.internetConnectOld = false;
                                text = "No Internet connection.";
                                text += "\nConnect to Internet in order to buy this content";
                                labelStyle = getLabelStyle();
                                labelStyle.alignment = TextAnchor.UpperCenter;
                                GUI.Label(new Rect(getX(0f), getY(0.75f), getX(1f), getY(0.2f)), text, labelStyle);
                            }
                            else
                            {
                                ctx.purchaseItem(gItems[curInd]);
                            }
                        }
                    }
                    else
                    {
                        // For members the connection is checked every frame while this item is
                        // shown.
                        ctx.checkInternet();
                        if (ctx.internetConnect && ctx.orderButton == 1f && GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Order", labelStyle))
                        {
                            Application.OpenURL("http://calratix.com?action1=add&id=" + gItems[curInd].productIdentifier);
                        }
                    }
                }
            }
            else
            {
                // While an order is in progress an inert greyed button takes the action slot.
                if (GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Ordering...", getStyle(0f)))
                {
                }
            }
        }

        // Cancel acts only when a download object exists: it disposes it, marks the item cancelled
        // (6) and lowers ctx.dStarted by one.
        if (gItems[curInd].state == 2f || gItems[curInd].orderState == 1f)
        {
            if (GUI.Button(new Rect(getX(0.4f), getY(0.85f), getX(0.2f), getY(0.1f)), "Cancel", getStyle(0f)))
            {
                if (gItems[curInd].download != null)
                {
                    gItems[curInd].download.Dispose();
                    gItems[curInd].state = 6f;
                    ctx.dStarted--;
                }
            }
        }

        if (gItems[curInd].orderState == 1f)
        {
            rotSpeed = 80f;
        }
        else if (gItems[curInd].state == 2f)
        {
            rotSpeed = 180f;
        }
        else if (gItems[curInd].state == 5f)
        {
            rotSpeed = 110f;
        }
        else
        {
            rotSpeed = 20f;
        }
    }

    /// <summary>
    /// Called at the start of OnGUI: seeing state 10 records oldState 10; when the item later
    /// reaches state 7, oldState is cleared, the main menu is loaded and true is returned so OnGUI
    /// stops drawing.
    /// </summary>
    private bool loadAction1()
    {
        if (gItems[curInd].state == 10f)
        {
            oldState = 10f;
            return false;
        }

        if (gItems[curInd].state == 7f)
        {
            if (oldState == 10f)
            {
                oldState = 0f;
                Application.LoadLevel(Context.LEVEL_MENU);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A downloaded item (8) becomes selected (9) and sets loading without changing scene; items in
    /// state 7 or 1 go straight to the main menu.
    /// </summary>
    private void loadAction()
    {
        if (gItems[curInd].state == 8f)
        {
            gItems[curInd].state = 9f;
            oldState = 0f;
            loading = true;
        }

        if (gItems[curInd].state == 7f)
        {
            Application.LoadLevel(Context.LEVEL_MENU);
        }

        if (gItems[curInd].state == 1f)
        {
            Application.LoadLevel(Context.LEVEL_MENU);
        }
    }

    /// <summary>
    /// Clamps the fraction to 0..1 and scales it by the design width; for example 0.75 of a design
    /// width of 1000 gives 750, and -0.1 gives 0.
    /// </summary>
    private float getX(float f)
    {
        if (f < 0)
            f = 0;
        if (f > 1)
            f = 1;
        return Context.getDesignWidth() * f;
    }

    /// <summary>
    /// Same clamping as getX, scaled by the design height.
    /// </summary>
    private float getY(float f)
    {
        if (f < 0)
            f = 0;
        if (f > 1)
            f = 1;
        return Context.getDesignHeight() * f;
    }

    /// <summary>
    /// Resets only the first item found with showState 3 back to 0.
    /// </summary>
    private void retryImageDownload()
    {
        for (int i = 0; i < gItems.Length; i++)
        {
            if (gItems[i].showState == 3f)
            {
                gItems[i].showState = 0f;
                break;
            }
        }
    }
}
