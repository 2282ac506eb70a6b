/*
 * Toggles gameplay recording from a record button, keeping the state in the shared Context's
 * isRecording flag. The button handler starts an Everyplay recording on 0→1; on 1→0 it tags
 * metadata and opens the sharing modal. Update repaints the record button from that flag each
 * frame and disables the show button while recording.
 */
using UnityEngine;
using UnityEngine.UI;



    public class Recorder1 : MonoBehaviour
    {

	
	public Button recButton;
	public Button showButton;
        private Context ctx;


        void Start () {
          ctx = Context.getContext();
        }

	void Update ()
	{
           // Flag values other than 0 or 1 match neither branch, so the button color and show
           // button stay as they were.
           if (ctx.isRecording == 1){
		recButton.GetComponent<Image>().color = Color.red;
		showButton.enabled = false;
            }
           if (ctx.isRecording == 0){
		recButton.GetComponent<Image>().color = Color.white;
		showButton.enabled = true;
	    }

        }

        public void recButon() {
           if (ctx.isRecording == 0){
	   ctx.isRecording = 1;
	   Everyplay.StartRecording();
	   recButton.GetComponent<Image>().color = Color.red;
	   } else if (ctx.isRecording == 1){
	   ctx.isRecording = 0;
	   Debug.Log ("everyplay show -------------------");
	   Everyplay.SetMetadata("model_name", "demoflight");
	   Everyplay.SetMetadata("model_type", "rcmodel");
	   Everyplay.SetMetadata("game_name", "Absolute RC Plane Sim");
	   Everyplay.ShowSharingModal();
	   recButton.GetComponent<Image>().color = Color.white;
	   }

        }

        public void showButon() {
	   Everyplay.ShowWithPath("/feed/game");
        }

    }
