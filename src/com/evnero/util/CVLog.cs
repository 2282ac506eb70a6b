/*
 * Gates Debug.Log output: a message prints only while the static flag log1On is exactly 1.
 */
using UnityEngine;
using com.evnero;
using com.evnero.util;

namespace com.evnero.util {
    public class CVLog {

    public CVLog() {
        
    }
    
    public  static float log1On =0;
    
    public static void log(string s){
        if (log1On == 1f){
            Debug.Log(s);
        }
        
    }
    
    }
}
