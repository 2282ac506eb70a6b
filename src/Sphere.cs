/*
 * Destroys its game object once more than maxTime seconds of frame time have passed, or once more
 * than maxHit collisions have been counted whose first contact collider is named Sphere(Clone).
 */
using UnityEngine;

using PG = CalraTix.PreProcessorDirectives;

public class Sphere : MonoBehaviour {

    float time,hit;
    float maxTime=100, maxHit=3;

    void Start(){
        this.hit = 0;
    }


    void Update () {

        time+=Time.deltaTime;
        if ( time>maxTime ){
                Object.Destroy (this.gameObject);
        }
        // With maxHit 3, the fourth counted collision triggers the destroy.
        if ( hit > maxHit ){
                Object.Destroy (this.gameObject);
        }

    }

/**  Mono standard Collision Event  */
	void OnCollisionEnter(Collision collision) {
		ContactPoint contact = collision.contacts[0];
		if(contact.thisCollider.name.Equals("Sphere(Clone)")){
			hit++;
        }
    }


}
