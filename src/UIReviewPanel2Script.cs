/*
 * Second review panel (UIPrefabs/UIReviewPanel2), shown after "yes": result stays 0 while waiting;
 * Rate sets 1 (store page), Later sets 2 (remind later) and No sets 3. MainMenu polls it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReviewPanel2Script : MonoBehaviour {
	public int result = 0;

	void Start () {
		transform.Find ("Rate").GetComponent<Button> ().onClick.AddListener (OnRate);
		transform.Find ("Later").GetComponent<Button> ().onClick.AddListener (OnLater);
		transform.Find ("No").GetComponent<Button> ().onClick.AddListener (OnNo);
	}

	void OnRate () {
		result = 1;
	}

	void OnLater () {
		result = 2;
	}

	void OnNo () {
		result = 3;
	}
}
