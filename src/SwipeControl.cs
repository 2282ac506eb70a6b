/*
 * Turns a one-finger drag into a clamped offset and a one-shot swipe direction. Update exits
 * unless the Context, an unlocked ctl and getGX are all present, then registers itself with getGX.
 * It resets when the tracked finger is gone, otherwise measuring the drag from touch-down as a
 * fraction of screen size. The offset is clamped to -1..1 and passed through a dead zone. getSwipe
 * turns position into a single direction per touch, latched by swipeFlag until ResetJoystick
 * clears it. Start and ResetJoystick also place an optional GUITexture.
 */
using UnityEngine;
using System;

using PG = CalraTix.PreProcessorDirectives;

public class SwipeControl  : MonoBehaviour
{
    public void Start ()
    {
        gui = (UnityEngine.GUITexture)GetComponent (typeof(UnityEngine.GUITexture));
        if (gui != null) {
            guiInset = gui.pixelInset;
        }
        
        // guiCenter is still zero at this point, so tmprect matches the inset; guiCenter is set
        // from the transform further down.
        tmprect = (guiInset);
        tmprect.x = guiCenter.x + guiInset.x;
        tmprect.y = guiCenter.y + guiInset.y;
        
        if (gui != null) {
            gui.pixelInset = tmprect;
        }
        
		// Replaces the inspector values with half the screen width and the full screen height.
		touchzoneMaxMoveX = Screen.width /2;
		touchzoneMaxMoveY = Screen.height;

        // The transform position is read as a screen fraction: x 0.5 on an 800-pixel-wide screen
        // gives 400.
        guiCenter.x = transform.position.x * Screen.width;
        guiCenter.y = transform.position.y * Screen.height;
        
        transform.position = transform.position * 0;
        
        touchzoneInset.width = touchzoneRelPos.width * Screen.width;
        touchzoneInset.height = touchzoneRelPos.height * Screen.height;
        touchzoneInset.x = touchzoneRelPos.x * Screen.width - touchzoneInset.width / 2;
        touchzoneInset.y = touchzoneRelPos.y * Screen.height - touchzoneInset.height / 2;

		if ( centerX ){
        	position.x = 0;
		}else{
	        position.x = startX;
		}
		if ( centerY) {
	        position.y = 0;
		}else{
	        position.y = startY;		
		}

        if (gui != null) {
            gui.pixelInset = tmprect;
        }
    }
    
    public void Disable ()
    {
        gameObject.active = false;
    }

    public void InitJoystick() {
		if ( centerX ){
        	position.x = 0;
		}else{
	        position.x = startX;
		}
		if ( centerY) {
	        position.y = 0;
		}else{
	        position.y = startY;		
		}
    }
    
    public void ResetJoystick ()
    {
		// Clearing the latch lets getSwipe report a new direction.
		swipeFlag=0;
        // Release the finger control and set the joystick back to the default position
		if ( centerX ){
        	position.x = 0;
		}
		if ( centerY) {
	        position.y = 0;
		}

        tmprect = guiInset;
        tmprect.x = guiCenter.x + position.x * stickMoveX + guiInset.x;
        tmprect.y = guiCenter.y + position.y * stickMoveY + guiInset.y;
        
        if (gui != null) {
            gui.pixelInset = tmprect;
        }
        
        // -1 means no finger is tracked; IsFingerDown depends on this value.
        lastFingerId = -1;
        positionLeft = position;
        fingerDownPos = Vector2.zero;
    }
    
    // Predicate (question) whether any touch devices are being used...
    public  bool IsFingerDown () {
        return (this.lastFingerId != -1);
    }
    
    /// <summary>
    /// Resets only when the given finger is the one being tracked.
    /// </summary>
    public void LatchedFinger (int fingerId) {
        if ( lastFingerId == fingerId) {
            ResetJoystick();
		}
	}

    
    public void Update1 () {

    }

	private float flagX;
	private float flagY;
	private float time1x;
	private float time1y;
	private float swipeFlag;

    public void Update ()
    {
		bool keepPosition;
		ctx = Context.getContext();
		if ( ctx == null){
			return;
		}
		if ( ctx.ctl == null){
			return;
		}
		if ( ctx.ctl.isLocked()){
			return;
		}
		if ( ctx.getGX() == null){
			return;
		}
		ctx.getGX().setSwipeControl(this);

        int count = Input.touchCount;
		keepPosition = false;
		// If the tracked finger is no longer among the touches, including when there are no
		// touches at all, the joystick is reset.
		for (int i=0; i < count; i++ ){
			Touch touch = Input.GetTouch(i);
			if ( lastFingerId == touch.fingerId ){
				keepPosition = true;
			}
		}
		if ( ! keepPosition ){
			this.ResetJoystick();
		}
		
        for (int i=0; i < count; i++ ){
        	Touch touch = Input.GetTouch(i);

			touchPos2 = touch.position;
			
			// While no finger is tracked, the first touch becomes the tracked finger, and its
			// current point becomes the start of the drag.
			if ( lastFingerId == -1 ){
				lastFingerId = touch.fingerId;
				touchPos1.x = touch.position.x;
				touchPos1.y = touch.position.y;
			}

			if ( lastFingerId == touch.fingerId){
			// D-Pad for swipe sensing...
			position.x=(touchPos2.x - touchPos1.x)/Screen.width;
			position.y=(touchPos2.y - touchPos1.y)/Screen.height;
			touchPosOld.x= touchPos2.x;
			touchPosOld.y= touchPos2.y;
			} // end if lastFingerId
		}


        if (position.x > 1) {
            position.x = 1;
		}
        if (position.x < -1) {
            position.x = -1;
		}
        if (position.y > 1){
            position.y = 1;}
        if (position.y < -1){
            position.y = -1;}
		
		// check dead zone...		
        float absoluteX  = Mathf.Abs(position.x);
        float absoluteY  = Mathf.Abs(position.y);

        // An offset below the per-axis dead zone counts as no movement.
        if (absoluteX < deadZone.x){
            position.x = 0;
		}else {
            // With normalize, the remaining range is stretched back to 0..1 with the sign kept: a
            // dead zone of 0.1 and an offset of 0.55 give (0.55-0.1)/0.9 = 0.5.
            if (normalize){
                // Rescale the output after taking the dead zone into account
                position.x = Mathf.Sign(position.x) * (absoluteX - deadZone.x) / (1 - deadZone.x);
            }
		}

        if (absoluteY < deadZone.y){
            position.y = 0;
		}else {
            if (normalize){
                position.y = Mathf.Sign(position.y) * (absoluteY - deadZone.y) / (1 - deadZone.y);
			}
		}
    }
    
    /// <summary>
    /// Per-axis thresholds in the same screen-fraction units as position.
    /// </summary>
    public Vector2 deadZone = Vector2.zero;

 //-----------------------------------------------------------
    
    public int xChannel = 1;
    public int yChannel  = 2;
    
    public Vector2 position;
    public bool normalize = false;
    
    public bool fixedStickPosition = true; //Floating joystick
    public bool centerAtTouch = true; //Floating joystick
    
    public int stickMoveX = 150; //both
    public int stickMoveY = 150; //both
    
    //for fixedStickPosition
    public float startX;
    public float startY;
    public bool lockX = false;
    public bool lockY = false;
    
    //for floating joystick
    public Rect touchzoneRelPos = new Rect(0.5f, 0.5f, 1f, 1f);//for floating joystick
    Rect touchzoneInset = new Rect(-100,-100,200,200); //for floating joystick
    public int touchzoneMaxMoveX = 200; //floating joystick
    public int touchzoneMaxMoveY = 200; //floating joystick
   
    public bool centerX = true; //both
    public bool centerY = true;
    /// <summary>
    /// Minimum offset, as a screen fraction, that getSwipe counts as a swipe.
    /// </summary>
    public float minSwipeLen=0.05f;
    
    //control timing
    public float gravityX = 1.0f; //fixed joystick
    public float gravityY = 1.0f;
    public float timeX = 2.0f;
    public float timeY = 2.0f;
    
    //previous control
    Vector2 positionLeft;
    private int lastFingerId = -1;
    
    Vector2 fingerDownPos;
    float fingerDownTime;
    float firstDeltaTime = 0.5f;
    
    UnityEngine.GUITexture gui;

    Rect guiInset;
    Vector2 guiCenter;
    
    Vector3 tmpv3;
    Rect tmprect;
    Color tmpclr;
	
	private Controller ctl;
	private Context ctx;
	private Vector2 touchPos2;
	private Vector2 touchPos1;
	private Vector2 touchPosOld;	
	
	public enum Swipe { NONE, UP/*forw*/, DOWN/*bkwd*/, RIGHT, LEFT };
	public const int SWIPE_NONE = (int)Swipe.NONE;
	public const int SWIPE_UP = (int)Swipe.UP;
	public const int SWIPE_DOWN = (int)Swipe.DOWN;
	public const int SWIPE_RIGHT = (int)Swipe.RIGHT;
	public const int SWIPE_LEFT = (int)Swipe.LEFT;
	/// <summary>
	/// Returns an int in Swipe order (0 none, 1 up, 2 down, 3 right, 4 left). It uses the larger
	/// axis and only reports once per touch. Example: position (0.2, -0.05) with minSwipeLen 0.05
	/// returns 3 (right) and sets the latch, so later calls return 0 until ResetJoystick runs.
	/// </summary>
	public int getSwipe(){
		if ( swipeFlag == 1){
			return 0;
		}
		int dir=0;
		if ( position.x == 0 && position.y == 0){
			return 0;
		}
		// When both axes are equal in size, the vertical branch is taken.
		if ( Mathf.Abs(position.x) > Mathf.Abs( position.y)){
			if ( Mathf.Abs(position.x) > minSwipeLen){
				if ( position.x > 0){
					dir = (int)Swipe.RIGHT;
				}else{
					dir = (int)Swipe.LEFT;
				}
			}
		}else{
			if ( Mathf.Abs(position.y) > minSwipeLen){
				if ( position.y > 0){
					dir = (int)Swipe.UP;
				}else{
					dir = (int)Swipe.DOWN;
				}
			}
		}
		if ( dir != 0 ){
			swipeFlag=1;
			return dir;
		}
		return dir;
	}
}
