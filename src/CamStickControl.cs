/*
 * Shows the transmitter's two control sticks each frame, either as flat GUI textures or, through
 * this object's camera, as a 3D stick model whose gimbals tilt with the live axis values. Update
 * reads shared state from the Context singleton and decides which display and whether the close-up
 * camera are on. In some modes it also keeps the stick cameras over the model. It then sizes a
 * square viewport in a lower corner and rotates the gimbals, using trans to turn a logical channel
 * into an axis index for the current control mode.
 */
using UnityEngine;

public class CamStickControl : MonoBehaviour {

        /// <summary>
        /// Logical channels for pitch (ch2) and roll (ch1); they pass through trans before an axis
        /// is read, so the physical axis depends on the control mode.
        /// </summary>
        public int ch1 = 1;
        public int ch2 = 2;

        /// <summary>
        /// Tilt in degrees per unit of axis value: with deg1 = 30, an axis reading of 0.5 pitches
        /// the gimbal 15 degrees.
        /// </summary>
        public int deg1 = 30;
        public int deg2 = 30;

        private Context ctx;

        private GameObject ls;
        private GameObject rs;
        private GameObject lsb;
        private GameObject rsb;
        private GameObject cls;

        private GameObject camLJS;
        private GameObject camRJS;
    
        /// <summary>
        /// Gimbal transforms found by child path in Update and cached; rot2 sits under rot1, so the
        /// roll is applied on top of the pitch.
        /// </summary>
        private Transform rot1;
        private Transform rot2;

	    // Use this for initialization
        void Start () {

               ctx = Context.getContext();
               if (ctx == null) return;

               ls = GameObject.Find("LStick");
               rs = GameObject.Find("RStick");
               lsb = GameObject.Find("LStickBase");
               rsb = GameObject.Find("RStickBase");

               cls = GameObject.Find("CloseUpCam");

               camLJS = GameObject.Find("CamLJS");
               camRJS = GameObject.Find("CamRJS");

               // Seeds ctx.fps above the 25 threshold checked in Update, so the 3D sticks stay
               // chosen until fps drops.
               ctx.fps = 100f;
               ctx.timeleft = 0f;

               useNewStick = true;
	    }

        private bool useNewStick = false;

        // Update is called once per frame
        void Update () {

               ctx = Context.getContext();
               if (ctx == null) return;

               // Hysteresis: the flat textures are chosen only once fps is -15 or below, and the
               // 3D sticks only again above 25; readings in between keep the current choice.
               if (ctx.fps <= -15f) useNewStick = false;
               if (ctx.fps >   25f) useNewStick = true;

               // In game mode 1 both stick cameras follow the model horizontally, taking its
               // transformed position but keeping their own heights.
               if (ctx.getGX().getGameMode() == 1)
               {
                  if (ctx.mobj != null)
                  {
                      Vector3 mpos;
                      mpos = ctx.mobj.transform.position;
                      
                      if (camRJS != null)
                      {
                         mpos.y = camRJS.transform.localPosition.y;
                         camRJS.transform.localPosition = mpos;
                      }
                      if (camLJS != null)
                      {
                         mpos.y = camLJS.transform.localPosition.y;
                         camLJS.transform.localPosition = mpos;
                      }      
                  }
               }    

               // Everything is switched off first and one style is re-enabled below, so at most
               // one stick display is visible, and none when showControlSticks is not 1.
               ls.GetComponent<GUITexture>().enabled = false;
               rs.GetComponent<GUITexture>().enabled = false;
               lsb.GetComponent<GUITexture>().enabled = false;
               rsb.GetComponent<GUITexture>().enabled = false;

               if (GetComponent<Camera>() != null) GetComponent<Camera>().enabled = false;

               if (ctx.showControlSticks == 1)
               {
                      if (useNewStick) 
                      { 
                          if (GetComponent<Camera>() != null) GetComponent<Camera>().enabled = true;
                      }
                      else
                      {
                          if (cls != null) cls.GetComponent<Camera>().enabled = false;

                          ls.GetComponent<GUITexture>().enabled = true;
                          rs.GetComponent<GUITexture>().enabled = true;
                          lsb.GetComponent<GUITexture>().enabled = true;
                          rsb.GetComponent<GUITexture>().enabled = true;
                      }
               }
               // Later assignments override this one: boat and car models, and camera modes 3 and
               // 4, force the close-up camera off whatever showCloseCam says.
               if (cls != null) cls.GetComponent<Camera>().enabled = ctx.showCloseCam;

               if (ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) { if (cls != null) cls.GetComponent<Camera>().enabled = false; }
               
               if (ctx.camMode == 4 || ctx.camMode == 3) { 
                     if (cls != null) cls.GetComponent<Camera>().enabled = false;

                     if (ctx.mobj != null)
                     {
                        Vector3 mpos;
                        mpos = ctx.mobj.transform.position;
                        if (camRJS != null)
                        {
                           mpos.y = camRJS.transform.localPosition.y;
                           camRJS.transform.localPosition = mpos;
                        }
                        if (camLJS != null)
                        {
                           mpos.y = camLJS.transform.localPosition.y;
                           camLJS.transform.localPosition = mpos;
                        }      
                     }
               }

               // Viewport sizing and gimbal rotation run only while this camera is on, that is,
               // while the 3D sticks are shown.
               if (!GetComponent<Camera>().enabled) return;

               float xx;
               float yy;
               // xx is the screen aspect ratio and yy its inverse; they convert between the width
               // and height fractions a viewport rect uses.
               xx = ((float)Screen.width) / ((float)Screen.height);
               yy = ((float)Screen.height) / ((float)Screen.width);
               
               // The rects below are square in pixels, so the projection aspect is fixed at 1 to
               // keep the stick model undistorted.
               GetComponent<Camera>().aspect = 1f;

               float xDelta = 0.1f;
               float cs     = 0.3f;

               // Portrait: the width is cs of the screen width and the height is cs*xx of the
               // screen height. On 1080x1920, xx = 0.5625, so the rect is 0.3*1080 = 324 px wide
               // and 0.16875*1920 = 324 px high.
               if (xx < 1)
               {
                     if (name == "CamLJS") GetComponent<Camera>().rect = new Rect(xDelta, xDelta*xx, cs, cs*xx);
                     if (name == "CamRJS") GetComponent<Camera>().rect = new Rect(1f - xDelta - cs, xDelta*xx, cs, cs*xx);
               }
               else
               {
                      // Landscape: cs is scaled by yy. On 1920x1080 it becomes 0.16875, giving 324
                      // px wide and 0.3*1080 = 324 px high, and the left margin xDelta*yy equals
                      // 0.1 of the height in pixels.
                      cs *= yy;
                      if (name == "CamLJS") GetComponent<Camera>().rect = new Rect(xDelta*yy, xDelta, cs, cs*xx);
                      if (name == "CamRJS") GetComponent<Camera>().rect = new Rect(1f - xDelta - cs, xDelta, cs, cs*xx);
               }

               float cLev;
               float cLevRoll;

               // Both channels go through trans, so which axis drives pitch and which drives roll
               // follows the control mode; the roll value is negated before use.
               cLev     = ctx.ctl.getAxis( trans(ctx, ch2) );    // pitch
               cLevRoll = -ctx.ctl.getAxis( trans(ctx, ch1) );   // roll
               
               if (rot1 == null) rot1 = transform.Find("stick8/YGimbal_mov/YGimbal_rot");
               if (rot2 == null) rot2 = transform.Find("stick8/YGimbal_mov/YGimbal_rot/XGimbal_mov/XGimbal_rot");
                   
               if (rot1 == null && Context.debugFlag) Debug.Log(" rot1 is null");
               if (rot1 != null) rot1.localRotation = Quaternion.Euler(deg1*cLev, 0, 0);                   
               if (rot2 != null) rot2.localRotation = Quaternion.Euler(0f, 0, deg2*cLevRoll);  
        }

        /// <summary>
        /// Maps logical channel ind (1-4) to an axis index for ctx.controlMode: mode 2 is identity,
        /// mode 1 swaps 2 and 3, mode 3 reverses the order, and mode 4 swaps 1 and 4. Outside demo
        /// mode, boat and car models with controlModeBoat 5 or 6 override this with the mode 1 or
        /// mode 4 mapping. For example, controlMode 1 with ch2 = 2 reads axis 3. An unmatched mode
        /// or channel returns 0.
        /// </summary>
        private int trans(Context ctx, int ind)
        {
                   int nnext=0;

                   if (ctx.controlMode == 1) {
                           if (ind == 1) nnext = 1;
                           if (ind == 2) nnext = 3;
                           if (ind == 3) nnext = 2;
                           if (ind == 4) nnext = 4;
                   }
                   if (ctx.controlMode == 2) {
                           if (ind == 1) nnext = 1;
                           if (ind == 2) nnext = 2;
                           if (ind == 3) nnext = 3;
                           if (ind == 4) nnext = 4;
                   }
                   if (ctx.controlMode == 3) {
                           if (ind == 1) nnext = 4;
                           if (ind == 2) nnext = 3;
                           if (ind == 3) nnext = 2;
                           if (ind == 4) nnext = 1;
                   }
                   if (ctx.controlMode == 4) {
                           if (ind == 1) nnext = 4;
                           if (ind == 2) nnext = 2;
                           if (ind == 3) nnext = 3;
                           if (ind == 4) nnext = 1;
                    }
                   if (ctx.demoMode == 0) {
                       if (ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
                          if (ctx.controlModeBoat == 5) {
                              if (ind == 1) nnext = 1;
                              if (ind == 2) nnext = 3;
                              if (ind == 3) nnext = 2;
                              if (ind == 4) nnext = 4;
                          }
                       }
                    }
                   if (ctx.demoMode == 0) {
                       if (ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
                          if (ctx.controlModeBoat == 6) {
                              if (ind == 1) nnext = 4;
                              if (ind == 2) nnext = 2;
                              if (ind == 3) nnext = 3;
                              if (ind == 4) nnext = 1;
                           }
                       }
                    }

                return nnext;
        }
}
