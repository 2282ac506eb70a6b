/*
 * Turns touches into a two-axis on-screen stick for Unity and feeds the result to controller axes.
 * Start converts the object's viewport position into a pixel centre and places the GUITexture
 * there; Start must run before Update, which relies on guiCenter and guiInset. Each frame Update
 * resizes the touch zone, lets the first finger landing in it claim the stick, and maps that
 * finger's offset from an anchor point into position. It clamps position to [-1,1], draws the knob
 * and applies the dead zone, normalising and axis locks. It then writes the axes through Context
 * according to demo mode and control source. The tracked finger (lastFingerId), the anchor
 * (touchPos1) and positionLeft carry state between frames.
 */
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public bool normalize = false;
    /// <summary>
    /// Stick value per axis, clamped to [-1,1] in Update before the dead zone, normalising and
    /// locks are applied.
    /// </summary>
    public Vector2 position;

    /// <summary>
    /// Per-axis magnitude below which an axis reads zero; with normalize, for example, deadZone.x
    /// 0.2 and position.x 0.6 give (0.6-0.2)/0.8 = 0.5.
    /// </summary>
    public Vector2 deadZone = Vector2.zero;
    public bool lockX = false;
    public bool lockY = false;

    public bool fixedStickPosition = true;
    public bool centerAtTouch = true;

    /// <summary>
    /// Pixels the drawn knob travels at full deflection; setTouchSizes overwrites this with half of
    /// touchzoneMaxMoveX.
    /// </summary>
    public int stickMoveX = 150;
    public int stickMoveY = 150;

    // the normalized screen space for the joystick center location
    public Rect touchzoneRelPos = new Rect(.25f, 1f, .5f, 1f);
    /// <summary>
    /// Added to every finger-derived offset; ResetJoystick sets it to position after centering, so
    /// an uncentered axis carries its old value into the next drag.
    /// </summary>
    Vector2 positionLeft;

    Vector2 fingerDownPos;

    /// <summary>
    /// Pixel zone in which a new finger may claim the stick, rebuilt from touchzoneRelPos and
    /// centred on it; on 1920x1080 the defaults give x 0–960 and y 540–1620, i.e. the upper-left
    /// quarter of the screen.
    /// </summary>
    Rect touchzoneInset = new Rect(-100, -100, 200, 200);

    /// <summary>
    /// Largest finger offset counted from the anchor, in pixels; an offset of half this already
    /// maps to a full 1.
    /// </summary>
    public int touchzoneMaxMoveX = 200;
    public int touchzoneMaxMoveY = 200;

    float fingerDownTime;

    public bool centerX = true;
    public bool centerY = true;

    public float startX = 0.0f;
    public float startY = -1f;

    public float gravityX = 1f;
    public float gravityY = 1f;

    public float timeX = 2f;
    public float timeY = 2f;

    /// <summary>
    /// fingerId of the tracked touch, or -1 when none; IsFingerDown, LatchedFinger and Update all
    /// depend on this sentinel.
    /// </summary>
    int lastFingerId = -1;
    float firstDeltaTime = .5f;

    public int xChannel = 1;
    public int yChannel = 2;

    GUITexture gui;
    Rect guiInset;
    Vector2 guiCenter;
    Vector3 tmpv3;
    Rect tmprect;
    Color tmpclr;

    Controller ctl;
    Context ctx;

    float one1;

    AutoPilot ap;

    Vector2 touchPos2;
    Vector2 touchPos1;
    Vector2 touchPosOld;
    float flagX;
    float flagY;

    float diagSize = 5; //Device diagonal size in inches.
    float time1x;
    float time1y;
    float myTouch;

    public void Start()
    {
        gui = (GUITexture)GetComponent(typeof(GUITexture));
        if (gui != null)
        guiInset = gui.pixelInset;

        guiCenter.x = transform.position.x * Screen.width;
        guiCenter.y = transform.position.y * Screen.height;

        tmprect = guiInset;
        //Position at the wanted coordinates, takes into account remaining width and height after GUITexture's size
        tmprect.x = guiCenter.x + guiInset.x;            
        tmprect.y = guiCenter.y + guiInset.y;
        gui.pixelInset = tmprect;

        transform.position = transform.position * 0.0f;
        ctx = Context.getContext();

        // Must run before setTouchSizes, which chooses its size ratio from diagSize.
        diagSize = getDiagSize(); //Sizes touch screen diagonal, to determine resolution.
        setTouchSizes(); //Sizes the touch using screen pixels.

        if(centerX)
            position.x = 0.0f;
        else
            position.x = startX;

        if(centerY)
            position.y = 0.0f;
        else
            position.y = startY;

        gui.pixelInset = tmprect;
    }

    void setTouchSizes()
    { //setTouchSizes()---Begin
        // Ratio of screen height used for finger travel: 0.5 under 6 inches, else 0.3. It is then
        // scaled by curTouch 1/2/3 to 1/0.66/0.33; e.g. a 5-inch 1080-high screen with curTouch 2
        // gives maxMove 356 and stickMove 178.
        float touchDistRatio = 0.4f;
        if (diagSize < 6)
            touchDistRatio = 0.50f;
        else
            touchDistRatio = 0.30f;

        float mulVal = 1.0f;
        if (ctx != null)
        {
            if (ctx.curTouch == 1f) mulVal = 1.0f;
            if (ctx.curTouch == 2f) mulVal = 0.66f;
            if (ctx.curTouch == 3f) mulVal = 0.33f;
            // fixedTouch 1 anchors new touches at the finger and 2 anchors them at the stick base;
            // any other value leaves the setting unchanged.
            if (ctx.fixedTouch == 1f) fixedStickPosition = false;
            if (ctx.fixedTouch == 2f) fixedStickPosition = true;

        }

        touchDistRatio *= mulVal; //Scaled by the touch slider value.

        //Since we are using landscape mode, we use height to determine the joystick size.
        touchzoneMaxMoveX = (int)((Screen.height) * (touchDistRatio));
        touchzoneMaxMoveY = (int)((Screen.height) * (touchDistRatio));
        stickMoveX = (int)((touchzoneMaxMoveX / 2) * 1.0f);
        stickMoveY = (int)((touchzoneMaxMoveY / 2) * 1.0f);

        touchzoneInset.width = touchzoneRelPos.width * Screen.width;
        touchzoneInset.height = touchzoneRelPos.height * Screen.height;
        touchzoneInset.x = (touchzoneRelPos.x * Screen.width)  - (touchzoneInset.width / 2);
        touchzoneInset.y = touchzoneRelPos.y * Screen.height - (touchzoneInset.height / 2);

    } //setTouchSizes()---End

    //Calculate the device sceen diagonal size in inches.
    public float getDiagSize()
    { //getDiagSize()---Begin
        // A reported dpi of 0 or less falls back to 4 inches. E.g. 1920x1080 at 440 dpi gives
        // about 4.36 by 2.45 inches, a diagonal of about 5.0; results under 4 are raised to 4.
        if (Screen.dpi <= 0)
            return 4.0f;
        float widthInches = Screen.width / Screen.dpi;
        float heightInches = Screen.height / Screen.dpi;
        float diagInches = Mathf.Sqrt(Mathf.Pow(widthInches, 2) + Mathf.Pow(heightInches, 2));

        if (diagInches < 4.0f)
            return 4.0f;
        else
            return diagInches;
    } //getDiagSize()---End



    public void Disable()
    {
        gameObject.active = false;
    }

    /// <summary>
    /// Same starting values as Start, without moving the drawn knob.
    /// </summary>
    public void InitJoystick()
    {
        if (centerX)
            position.x = 0.0f;
        else
            position.x = startX;

        if (centerY)
            position.y = 0.0f;
        else
            position.y = startY;
    }

    /// <summary>
    /// Only centered axes return to zero; the others keep their value as positionLeft. The knob is
    /// redrawn and the finger released either way.
    /// </summary>
    public void ResetJoystick()
    {
        // Release the finger control and set the joystick back to the default position        
        if (centerX)
        {
            position.x = 0.0f;
        }

        if (centerY)
        {
            position.y = 0.0f;
        }

        tmprect = guiInset;
        tmprect.x = guiCenter.x + position.x * stickMoveX + guiInset.x;
        tmprect.y = guiCenter.y + position.y * stickMoveY + guiInset.y;
        if (gui != null) gui.pixelInset = tmprect;
        lastFingerId = -1;
        positionLeft = position;
        fingerDownPos = Vector2.zero;

    }

    public bool IsFingerDown()
    {
        return (lastFingerId != -1);
    }

    public void LatchedFinger(int fingerId)
    {
        // Only releases when the given finger is the tracked one, so other fingers do not drop the
        // stick.
        if (lastFingerId == fingerId)
            ResetJoystick();
    }

    public void Update1()
    {
        
    }

    public void Update()
    {
        ctx = Context.getContext();
        // These early returns leave the axes unwritten for the frame, so the controller keeps
        // whatever values it last received.
        if (ctx == null)
        {
            return;
        }

        if (ctx.ctl == null)
        {
            return;
        }
       
        if (ctx.ctl.isLocked())
        { //Camera looking at predator, lock movement.
            return;
        }

        // Recomputed each frame so changes to the touch settings apply at once.
        setTouchSizes(); //Update screen position of sticks.
        myTouch = 0.0f;       

        int count = Input.touchCount;

        bool keepPosition = false;

        for (int i = 0; i < count; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.fingerId == lastFingerId)
                keepPosition = true;
        }

        // Resetting before the claim loop clears lastFingerId, so a new finger can take the stick
        // in the same frame the old one lifts.
        if (!keepPosition)
        {
            time1x = 0.0f;
            time1y = 0.0f;
            ResetJoystick();
        }

        touchPos2 = guiCenter;

        for (int i = 0; i < count; i++)
        {
            Touch touch = Input.GetTouch(i);
            touchPos2 = touch.position;

            if (touchzoneInset.Contains(touch.position))
            {
                // While no finger is tracked, the first touch inside the zone takes the stick and
                // anchors it; other fingers leave it to the tracked one.
                if (lastFingerId == -1)
                {
                    lastFingerId = touch.fingerId;


                    // Fixed mode measures from the stick base, so the first contact may already
                    // deflect it; otherwise the finger's landing point reads as zero.
                    if (fixedStickPosition)
                    { //New finger down, touch center at base.
                        touchPos1.x = guiCenter.x;
                        touchPos1.y = guiCenter.y;
                    }
                    else
                    { //New finger down, touch center at finger down.
                        touchPos1.x = touch.position.x;
                        touchPos1.y = touch.position.y;
                    }
                    time1x = 0.0f;
                    time1y = 0.0f;
                }
            }

            if (lastFingerId == touch.fingerId)
            {
                //Calculate joystick x and y based on the difference between actual finger position vs center point.
                touchPos2.x = Mathf.Clamp(touchPos2.x, touchPos1.x - touchzoneMaxMoveX, touchPos1.x + touchzoneMaxMoveX);
                touchPos2.y = Mathf.Clamp(touchPos2.y, touchPos1.y - touchzoneMaxMoveY, touchPos1.y + touchzoneMaxMoveY);
                position.x = (touchPos2.x - touchPos1.x) / ((touchzoneMaxMoveX) * 0.5f) + positionLeft.x;
                position.y = (touchPos2.y - touchPos1.y) / ((touchzoneMaxMoveY) * 0.5f) + positionLeft.y;

                time1x += Time.deltaTime;

                time1y += Time.deltaTime;

                // touchPosOld holds the previous frame's finger position. A flag is set when the
                // finger moves back toward the anchor while on or past it on one side.
                flagX = 0.0f;
                flagY = 0.0f;
                float noiseMask = 0.0f;
                if (touchPosOld.x > touchPos2.x + noiseMask && touchPos2.x >= touchPos1.x)
                    flagX = 1.0f;
                if (touchPosOld.x < touchPos2.x - noiseMask && touchPos2.x <= touchPos1.x)
                    flagX = 1.0f;
                if (touchPosOld.y > touchPos2.y + noiseMask && touchPos2.y >= touchPos1.y)
                    flagY = 1.0f;
                if (touchPosOld.y < touchPos2.y - noiseMask && touchPos2.y <= touchPos1.y)
                    flagY = 1.0f;


                // The anchor then jumps to the finger, so from the next frame deflection is
                // measured from where the finger turned back; a timeX or timeY of 0 disables this
                // per axis.
                if (timeX > 0.0f && flagX == 1.0f)
                {
                    touchPos1.x = touchPos2.x;
                    touchPosOld.x = touchPos2.x;
                }

                if (timeY > 0.0f && flagY == 1.0f)
                {
                    touchPos1.y = touchPos2.y;
                    touchPosOld.y = touchPos2.y;
                }

                touchPosOld.x = touchPos2.x;
                touchPosOld.y = touchPos2.y;
 
                tmprect = gui.pixelInset;   //Draw stick position
                // Clamped before drawing so the knob never travels beyond stickMove from the
                // centre.
                if (position.x > 1) position.x = 1;
                if (position.x < -1) position.x = -1;
                if (position.y > 1) position.y = 1;
                if (position.y < -1) position.y = -1;


                tmprect.x = guiCenter.x + position.x * stickMoveX + guiInset.x;
                tmprect.y = guiCenter.y + position.y * stickMoveY + guiInset.y;
                gui.pixelInset = tmprect;
                myTouch = 1.0f;
            }
        }

        // Clamped again for frames with no tracked finger, where position comes straight from
        // ResetJoystick.
        if (position.x > 1) position.x = 1;
        if (position.x < -1) position.x = -1;
        if (position.y > 1) position.y = 1;
        if (position.y < -1) position.y = -1;



        // Dead-zone and normalizing process
        float absJoyPositionX = Mathf.Abs(position.x);
        float absJoyPositionY = Mathf.Abs(position.y);

        // The dead zone is tested on the clamped magnitude, so normalising maps deadZone..1 onto
        // 0..1.
        if (absJoyPositionX < deadZone.x)
            position.x = 0.0f;
        else if (normalize)
            position.x = Mathf.Sign(position.x) * (absJoyPositionX - deadZone.x) / (1.0f - deadZone.x);

        if (absJoyPositionY < deadZone.y)
            position.y = 0.0f;
        else if (normalize)
            position.y = Mathf.Sign(position.y) * (absJoyPositionY - deadZone.y) / (1.0f - deadZone.y);

        // Lock position if needed
        if (lockX)
            position.x = 0.0f;
        if (lockY)
            position.y = 0.0f;


        // Demo mode writes both axes and returns before the control-source branches.
        if (ctx.demoMode > 0)
        {           
            if(ctx != null && ctx.ctl != null)
            {
                ctx.ctl.setAxis(xChannel, position.x);
                ctx.ctl.setAxis(yChannel, position.y);
                return; //No user control during demo mode.
            }
        }

        // Control source 0 writes both channels; source 2 writes only when the channels are 4 and
        // 3; any other source writes nothing.
        if (ctx.getGX().getControlSource() == 0f)
        {
            if (ctx != null && ctx.ctl != null)
            {
                ctx.ctl.setAxis(xChannel, position.x);
                ctx.ctl.setAxis(yChannel, position.y);
            }
        }

        if (ctx.getGX().getControlSource() == 2f)
        {
            if (ctx != null && ctx.ctl != null)
            {
                if (xChannel == 4)
                    ctx.ctl.setAxis(xChannel, position.x);
                if (yChannel == 3)
                    ctx.ctl.setAxis(yChannel, position.y);
            }
        }
    } //Update
}
