/*
 * Keeps one persistent UI manager that builds the interface from prefabs under
 * Resources/UIPrefabs: openUI creates the canvas and event system, and the review loaders add
 * panels. The older loader attaches its panel to the canvas stored by openUI, so openUI must run
 * before it.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {
	private static UIManager uiManager;

	private GameObject canvas1=null;
	private GameObject eventSystem1=null;

	private GameObject canvas=null;
	private GameObject eventSystem=null;

	private GameObject review1=null;

	// Use this for initialization
	void Start () {
		
	}
	

	// Update is called once per frame
	void Update () {
	
	}


	// Singleton 
	public static UIManager Instance() {	
		// The scene search runs only on first use or after the cached component is destroyed; if
		// none exists, it logs an error and returns null.
		if (!uiManager) {
			uiManager = FindObjectOfType (typeof(UIManager)) as UIManager;
			if (!uiManager) {
				Debug.LogError ("There needs to be one active DisplayManager script on a GameObject in your scene.");
			} 
		}
		return uiManager;
	}


	void Awake () {
		// Keeps this object alive across scene loads, so the cached instance and the UI it created
		// persist.
		DontDestroyOnLoad (gameObject);
	}


	public void openUI(){
		Debug.Log ("openUI");
		
		canvas1=(GameObject)Resources.Load ("UIPrefabs/Canvas");	
		if (canvas1==null) {
			Debug.Log ("Canvas resource not found, openUI aborted");
			return;
		}

		canvas=(GameObject)Instantiate (canvas1);	
		// Renaming drops the "(Clone)" suffix Unity adds to instances.
		canvas.name="Canvas";
		
		eventSystem1=(GameObject)Resources.Load("UIPrefabs/EventSystem");		
		if (eventSystem1==null) {
			Debug.Log ("EventSystem resource not found, openUI aborted");
			return;
		}
		eventSystem=(GameObject)Instantiate(eventSystem1);
		eventSystem.name="EventSystem";
	}



	public void closeUI(){
	}


	public void loadReview1old(){
		review1 = Instantiate(Resources.Load("UIPrefabs/Panel")) as GameObject;
		if (canvas == null) {
			Debug.Log("canvas is null");
		} else {
			Debug.Log("canvas is loaded");
		}
		review1.transform.parent = canvas.transform;
		float left=0;
		float top=0;
		float right=0;
		float bottom=0;
		// Zero offsets make the panel's edges match its anchors inside the canvas.
		review1.GetComponent<RectTransform>().offsetMin = new Vector2(left, bottom);
		review1.GetComponent<RectTransform>().offsetMax = new Vector2(-right, -top);
		canvas.SetActive(true);
	}


	public void loadReview1(){
		review1 = Instantiate ((GameObject)Resources.Load ("UIPrefabs/UIReviewPanel1"));
		review1.SetActive (true);
	}



}
