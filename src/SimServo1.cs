/*
 * Unity component with empty start and per-frame methods.
 */
using UnityEngine;

public class SimServo1 : MonoBehaviour {

	void Start () {
	}
	void Update () {
	}
}
