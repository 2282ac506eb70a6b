/*
 * A named group of wind definitions built by WindCurve.loadScript. update passes the frame time to
 * every definition, and a script loaded without definitions keeps winDef null, which update
 * tolerates.
 */
using UnityEngine;

public class WindScript {
    public string name = "name";
    public string[] description;
    public WindDef[] winDef;


    public virtual void update(float dt) {
        if (winDef == null)
            return;
        for (int a = 0; a < winDef.Length; a++)
            winDef[a].update(dt);
    }

    public virtual void print() {
        if (Context.debugFlag) Debug.Log("WindScript");

        if (Context.debugFlag) Debug.Log("name" + name);
        if (Context.debugFlag) Debug.Log("description:");
        for (int a = 0; a < this.description.Length; a++) {
            if (Context.debugFlag) Debug.Log(">>>" + description[a]);
        }

        if (Context.debugFlag) Debug.Log("winDefinitions list:");
        for (int a = 0; a < winDef.Length; a++) {
            winDef[a].print();
        }
    }
}
