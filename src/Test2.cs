/*
 * Test1 subclass whose Start logs a message and constructs a Test1.
 */
using UnityEngine;

public class Test2 : Test1 {
	void Start () {
		Debug.Log("Test2: Start");
		Test1 t1=new Test1();
	}
	
	void Update () {
	}
}
