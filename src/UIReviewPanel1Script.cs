/*
 * First review panel (UIPrefabs/UIReviewPanel1): asks whether the player likes the game.
 * result stays 0 while waiting; the Yes button sets 2 and the No button sets 1. MainMenu polls it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReviewPanel1Script : MonoBehaviour {
	public int result = 0;

	void Start () {
		transform.Find ("Yes").GetComponent<Button> ().onClick.AddListener (OnYes);
		transform.Find ("No").GetComponent<Button> ().onClick.AddListener (OnNo);
	}

	void OnYes () {
		result = 2;
	}

	void OnNo () {
		result = 1;
	}
}
