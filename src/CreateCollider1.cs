using UnityEngine;

/// <summary>
/// Adds colliders to this object's hierarchy once at start and draws the last fitted axes.
/// </summary>
public class CreateCollider1 : MonoBehaviour {
	CreateCollider cc = new CreateCollider();
	// Use this for initialization
	void Start () 
	{
		cc.addColliders(transform);
	}
	
	// Update is called once per frame
	void Update () 
	{
		Debug.DrawLine(cc.Z1,cc.Z2,Color.blue);
		Debug.DrawLine(cc.Y1,cc.Y2,Color.yellow);
		Debug.DrawLine(cc.X1,cc.X2,Color.red);
	}
	
}
