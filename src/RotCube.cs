/*
 * Spins its object about its local up axis at 90 degrees per second, reassigning the texture every
 * frame, and moves it to height 1000 once Context's initState equals 3.
 */
using UnityEngine;

public class RotCube : MonoBehaviour
{
	public Texture tex;
	private float rotSpeed = 90.0f;

    private Context ctx;
 



	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
        Renderer rend = GetComponent<Renderer>();
        rend.material.mainTexture = tex;
		this.transform.Rotate(Vector3.up, Time.deltaTime*rotSpeed);

        if(Context.getContext().initState == 3.0f)
        {
            this.transform.position = new Vector3(0,1000,0);
         
        }

	}



}
