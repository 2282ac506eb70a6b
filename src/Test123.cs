/*
 * A MonoBehaviour with empty Start and Update; attaching it has no effect.
 */
using UnityEngine;

using PG = CalraTix.PreProcessorDirectives;

public class Test123 : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
