/*
 * On start, assigns the FX/Water shader to this object's renderer material; reading material gives
 * this renderer its own material instance.
 */
using UnityEngine;

public class WaterRendererFix : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		//Sets the water shader on the material of this object's renderer
		if (gameObject.GetComponent<Renderer>() != null && gameObject.GetComponent<Renderer>().material != null)
		{
			gameObject.GetComponent<Renderer>().material.shader = Shader.Find("FX/Water");


		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
