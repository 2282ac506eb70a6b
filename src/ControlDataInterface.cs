/*
 * Contract for a named, typed control source read per channel as floats.
 */
using UnityEngine;

public interface ControlDataInterface {    
    string name {get ; set ;}
    string type {get ; set ;}
    ParamsRecord pr {get ; set ;}
    float getNumberOfChannels ();
    float getControlData (float channel);
}
