/*
 * Rotates this object's local rotation about rotAxis in proportion to one controller axis, with a
 * deflection range set by skill level, channel and whether the servo is only visual.
 */
using UnityEngine;

public class Servo : MonoBehaviour
{

    private Context ctx;
    
    public int channel = 1;
    public float angle=30;
    public Vector3 rotAxis = new Vector3(0,0,1); //direction for roll servo

    public bool reverse = false;
    public bool visual = false;

    private float f;

    void Start() {

      ctx = Context.getContext();

      // Skill 1 to 3 set the range: visual servos get 20, 30 or 45 degrees, channel 1 gets 2, 4 or
      // 8, and other channels 4, 8 or 16; other skills keep the inspector value.
      if (ctx.curSkill == 1) {
          if (visual) {
              angle = 20;
          } else if (channel == 1) {
              angle = 2;
          } else {
              angle = 4;
          }
      }
      if (ctx.curSkill == 2) {
          if (visual) {
              angle = 30;
          } else if (channel == 1) {
              angle = 4;
          } else {
              angle = 8;
          }
      }
      if (ctx.curSkill == 3) {
          if (visual) {
              angle = 45;
          } else if (channel == 1) {
              angle = 8;
          } else {
              angle = 16;
          }
      }


  }//end Start
    void Update() {

        if (ctx == null) {
            return;
        }
        if (ctx.ctl == null) {
          return;
        }

        f = ctx.ctl.getAxis(channel);

        if (reverse){
            f = -f;
        }

        // The axis times the angle becomes Euler angles weighted by rotAxis; with skill 2 on
        // channel 1, an axis of 0.5 gives 2 degrees about z.
        f = f * angle;
        transform.localRotation = Quaternion.Euler(rotAxis.x * f, rotAxis.y * f, rotAxis.z * f);


    }



}//end Servo
