/*
 * Third review panel (UIPrefabs/UIReviewPanel3), shown after "no": the player writes feedback.
 * result stays 0 while waiting; Cancel sets 1 and Submit sets 2, with text taken from the input field.
 * MainMenu polls result and sends text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReviewPanel3Script : MonoBehaviour {
	public int result = 0;
	public string text = string.Empty;
	InputField field;

	void Start () {
		field = transform.Find ("Feedback").GetComponent<InputField> ();
		transform.Find ("Cancel").GetComponent<Button> ().onClick.AddListener (OnCancel);
		transform.Find ("Submit").GetComponent<Button> ().onClick.AddListener (OnSubmit);
	}

	void OnCancel () {
		result = 1;
	}

	void OnSubmit () {
		text = field.text;
		result = 2;
	}
}
