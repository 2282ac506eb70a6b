/*
 * Runs the boat play scene's on-screen layer: it loads the model and landscape through the shared
 * Context, times a balloon-popping run, and draws buttons, speed readouts and control guides.
 * Update re-reads the Context each frame, copies its game type into menuState, advances the lap
 * timer and handles a crashed model. OnGUI then draws the screen for that game type. Balloon
 * counts arrive from outside through addBaloon and popBaloon. All GUI rectangles are laid out in a
 * fixed 600 by 400 space that a GUI matrix scales to the real screen.
 */
using UnityEngine;
using System;
using YunWeb.Reign.Plugin.ScreenShot;
public class BoatGameLevelMenu : MonoBehaviour
{
    private Context ctx;
    private Quaternion rot;
    private Vector3 pos;

    /// <summary>
    /// Nonzero while the stick guides are drawn; several inputs or taps set it to 0, and nothing
    /// here sets it back.
    /// </summary>
    private float showStickHelp = 1;
    private ScreenShot pic = new ScreenShot();


    /// <summary>
    /// Static, so the best lap outlives the scene reloads done by Reset and by the crash countdown;
    /// 999 means no lap has finished yet.
    /// </summary>
    private static float bestTime=999;
    private bool stickMoved;

    private int balPop;
    private int balTot;

    private int timeSec;
    private float timeSecF;
    private float lapTime;   
    /// <summary>
    /// Run phase: 0 waiting for Start, 1 timing, 2 finished.
    /// </summary>
    private float start   =0;              
    private float menuState = Context.G_DEFAULT;

    /// <summary>
    /// Virtual layout size; getX and getY map fractions into it and OnGUI scales it to the screen.
    /// </summary>
    private float natWidth = 600;      //1280;
    private float natHeight= 400;       //800;

    /// <summary>
    /// Both counters only count calls and do not read the argument; the run ends once popped
    /// catches up with total.
    /// </summary>
    public void addBaloon(int i)
    {
        balTot++;   
    }
    public void popBaloon(int i)
    {
        balPop++;
    }
    /// <summary>
    /// Crash countdown in seconds; -1 means idle, and handleModelCrash sets it to 0 to start
    /// counting.
    /// </summary>
    private float time = -1;
    void Start()
    {
        start = 0;   

        // Without a Context this returns early and ctx stays null, so OnGUI draws nothing.
        ctx = Context.getContext();
        if (ctx == null)
            return;

        ctx.instantiateModel();
        ctx.instantiateLandscape();
        timeSecF = 0;

    }

    void Update()
    {
        // ctx is fetched again every frame rather than kept from Start.
        ctx = Context.getContext();
        if (ctx == null)
            return;
        if (ctx.ctl == null)
            return;

        handleModelCrash();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel(Context.LEVEL_MENU);
        }

        // OnGUI reads menuState, so the screen follows the game type from the latest Update.
        menuState = ctx.gType;

        // Time accrues only while balloons remain; if none were registered when Start is pressed,
        // the next frame ends the run with a lap of 0.
        if (start == 1 && balTot - balPop > 0)
        {
            timeSecF += Time.deltaTime;
        }

        // Runs once per lap because start moves to 2; e.g. a 42.5 s lap beats the 999 sentinel and
        // becomes bestTime.
        if (start == 1 && balTot - balPop <= 0)
        {
            start = 2;

            lapTime = timeSecF;
            if(lapTime < bestTime)
                bestTime   = lapTime;
        }

        timeSec = (int)timeSecF;
    }

    void OnGUI()
    {
        if (ctx == null)
            return;
        // Scales by screen size over virtual size; on a 1200 by 800 screen both factors are 2, so
        // getX(0.4f) = 240 lands 480 pixels from the left.
        GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity
            , new Vector3((float)Screen.width / natWidth
                , (float)Screen.height / natHeight, 1.0f));
        ctx.updateResolution();

        if (menuState == Context.G_DEFAULT)
        {
            OnGUI_Default();
        }
        else if (menuState == Context.G_BALPOP1)
        {
            OnGUI_Balpop1();
        }
    }
    
    private void OnGUI_Balpop1()
    {
        // This mode never shows the stick guides drawn by OnGUI_Default.
        showStickHelp = 0;
        if (start == 0)             // lock for pause and throttle initial setting
        {
            ctx.ctl.LockThrottle(-1, 1);
        }

        // Start zeroes the timer and switches the throttle lock; Update counts time from the next
        // frame on.
        if (start == 0)
        {
            GUI.Label(new Rect(getX(0.3f), getY(0.7f), getX(0.4f), getY(0.1f)), "Goal: Pop all baloons for the fastest time!");
            if (GUI.Button(new Rect(getX(0.4f), getY(0.8f), getX(0.2f), getY(0.1f)), "Start"))
            {
                start    = 1;
                timeSecF = 0;
                ctx.ctl.LockThrottle(-0.5f, 0);
            }
        }
        if (start == 2)
        {
            string s = string.Empty;
            string s1=" - Reset for new run.";
            // Leaves out the best-time text while bestTime still holds the 999 sentinel.
            if( bestTime != 999)
            {
            s=" Best time=" + bestTime.ToString("0.00");
            }
            GUI.Label(new Rect(getX(0.35f), getY(0.7f), getX(0.4f), getY(0.1f)), "Your time=" + lapTime.ToString("0.00") + s );
        }
        float secF = (int) (timeSecF*100);
        secF/=100;
        // The progress readout is drawn as a button for display only; its click result is not
        // used.
        if (start == 1)
        {
            GUI.Button(new Rect(getX(0.3f), getY(0.8f), getX(0.4f), getY(0.1f)), "Total=" + balTot + " Popped=" + balPop+" Seconds="+timeSecF.ToString("0.00")  );
        }

        // Menu, Reset and the speed readouts are shared with the default mode and drawn over this
        // screen.
        OnGUI_Default();

    }
    private void OnGUI_Default()
    {
        // Return Button.
        if (GUI.Button(
            new Rect(getX(0.01f),getY(0.01f), getX(0.1f), getY(0.1f)),
            "Menu"))
            Application.LoadLevel(Context.LEVEL_MENU);

        // Reset Button.
        if (GUI.Button(
            new Rect(getX(0.86f),getY(0.01f), getX(0.1f), getY(0.1f)),
            "Reset"))
            Application.LoadLevel(Context.LEVEL_PLAY);


        // Wind Meter.
        if (ctx.curWind > 0.1f && ctx.showWindsock)
        {
            //Display the wind speed.
            float spd = ctx.windVect.magnitude;
            // Converts m/s to mph and truncates to one decimal: 10 m/s gives 22.369, then 223,
            // then 22.3.
            spd  *= 3600 * 0.621371f/1000;
            spd  = (int)(spd*10);
            spd /= 10;
            GUI.Label(new Rect(getX(0.36f), getY(0.9f), getX(0.1f), getY(0.1f)), "" + spd +"\nmph");
        }

        // Model speed is shown only above 23 frames per second and with the close camera enabled.
        if (ctx.modelObject != null && ctx.fps > 23 && ctx.showCloseCam)
        {
            //Display the speed.
            float spd = ctx.modelObject.GetComponent<Rigidbody>().velocity.magnitude;
            spd  *= 3600 * 0.621371f/1000;
            spd = (int)(spd * 10);
            spd /= 10;
            GUI.Label(new Rect(getX(0.58f), getY(0.9f), getX(0.1f), getY(0.1f)), "" + spd + "\nmph");
        }

        // Using guides.
        if (showStickHelp == 0)
            return;

        // Texts for the left and right touch areas; they stay empty if no control mode below
        // matches.
        string cm = string.Empty;
        string tm = string.Empty;

        if (ctx.controlMode == 1)
        {
            cm = "Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Elevator\nSideways - Rudder";
            tm = "Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
        }
        if (ctx.controlMode == 2)
        {
            cm = "Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Throttle\nSideways - Rudder";
            tm = "Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
        }
        if (ctx.controlMode == 3)
        {
            cm = "Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
            tm = "Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Throttle\nSideways - Rudder";
        }
        if (ctx.controlMode == 4)
        {
            cm = "Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
            tm = "Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Elevator\nSideways - Rudder";
        }

        // For boats, modes 5 and 6 replace the stick texts and mirror each other, swapping which
        // side steers.
        if( ctx.mType == Context.M_BOAT)
        {

        if (ctx.controlModeBoat == 5)
        {
            cm = "Rudder Control Area\n\nSlide sideways controls steering";
            tm = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
        }
        if (ctx.controlModeBoat == 6)
        {
            tm = "Rudder Control Area\n\nSlide sideways controls steering";
            cm = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
        }
        }
       
        //Windows and keyboard control.
        if (
        SystemInfo.operatingSystem.IndexOf("Windows") >= 0
        && ctx.ctl.getAxis(3) != 0 && ctx.ctl.getAxis(3) != -1 
            )
        {
            // On Windows, an axis 3 reading other than 0 or -1 counts as stick use and hides the
            // guides.
            showStickHelp = 0;
        }

        if (
        SystemInfo.operatingSystem.IndexOf("Mac OS X") >= 0
        && ctx.ctl.getAxis(3) != 0 
            )
        {
            // On Mac OS X any nonzero axis 3 reading is enough.
            showStickHelp = 0;
        }

        // When mogaConnected is 2, axis 3 away from 0 and -1, any movement on axes 1, 2 or 4, or a
        // tap on the notice hides the guides.
        if (ctx.ctl.mogaConnected == 2)
        {
            if (ctx.ctl.getAxis(3) != 0 && ctx.ctl.getAxis(3) != -1)
            {
                showStickHelp = 0;
            }

            if (ctx.ctl.getAxis(1) != 0 || 
                ctx.ctl.getAxis(2) != 0 ||
                ctx.ctl.getAxis(4) != 0 )
            {
                showStickHelp = 0;
            }
            if (GUI.Button(
            new Rect(getX(0.20f), getY(0.1f), getX(0.6f), getY(0.2f)),
            "MOGA Controller Detected" + "\n\n" +
            "Tip: Trim or control the throttle onscreen."))
                showStickHelp = 0;
        }

        // The guide areas are buttons, so a tap on either also dismisses the help.
        if (GUI.Button(
            new Rect(getX(0.01f),getY(0.39f), getX(0.4f), getY(0.6f)), cm))
            showStickHelp = 0;

        if (GUI.Button(
            new Rect(getX(0.59f),getY(0.39f), getX(0.4f), getY(0.6f)), tm))
            showStickHelp = 0;


    }

    /// <summary>
    /// Clamps the fraction to 0..1 and scales it by the virtual width, e.g. 1.5 gives 600; getY
    /// does the same for height.
    /// </summary>
    private float getX(float f)
    {
        if(f < 0)f =0;
        if(f > 1)f=1;
        return natWidth  * f;
    }
    private float getY(float f)
    {
        if(f < 0)f =0;
        if(f > 1)f=1;
        return natHeight * f;
    }

    /// <summary>
    /// Handles a crash reported as ctx.crashFlag 1: the current model is replaced in place by the
    /// object from ctx.getModelC at the same position and rotation, and crashFlag becomes 2 so this
    /// runs once. Either way a 3 second countdown starts, after which the play level reloads.
    /// </summary>
    protected void handleModelCrash()
    {
        if (ctx.modelObject != null && ctx.crashFlag == 1)
        {
            if (ctx.getModelC(ctx.curModel) != null)
            {
                rot = ctx.modelObject.transform.rotation;
                pos = ctx.modelObject.transform.position;

                // The Shadow component's shadow object is destroyed explicitly along with the
                // model.
                Shadow sq = (Shadow)ctx.modelObject.GetComponent(typeof(Shadow));
                if (sq != null && sq.shadow != null)
                {
                    Destroy(sq.shadow);
                }

                Destroy(ctx.modelObject);

                UnityEngine.Object mo = Instantiate(ctx.getModelC(ctx.curModel), pos,rot);
                mo.name = "ModelObject";
                if (Context.debugFlag)
                    Debug.Log("Loaded crashed model " + mo.name);

                time = 0;
                ctx.crashFlag = 2;

            }else{
                time = 0;
                ctx.crashFlag = 2;
            }

        }

            // Runs each frame once time is 0 or more; time goes back to 0 just before the reload.
            if (time >= 0)
            {
                time += Time.deltaTime;
                if (time > 3)
                {
                    time = 0;
                    Application.LoadLevel(Context.LEVEL_PLAY);
                }

            }
    }
}
