/*
 * Writes product id files into resource folders: first four fixed entries, then one for each pair
 * parsed from the files named by ctx.modelList and ctx.landscapeList under ProductID. Any
 * exception is logged and ends the whole update, skipping the remaining writes.
 */
using UnityEngine;
using System;
using System.Collections;

// This class writes the product ids in subfolders
public class UpdateProducts {
	private Context ctx;

	private string basePath = "Assets/Resources/";

	public UpdateProducts() {
	}


	public void update(Context c){
		try {
		ctx=c;

		FileUtils.WriteAllLines (string.Empty, basePath+"models/ModelHelis/ModelCX", "productId.txt",
		                         new string[]{"heli.bladecx"});				
		FileUtils.WriteAllLines (string.Empty, basePath+"models/ModelPlanes/Apprentice", "productId.txt",
		                         new string[]{"plane.apprentice"});				
		FileUtils.WriteAllLines (string.Empty, basePath+"models/ModelBoats/Rebel", "productId.txt",
		                         new string[]{"com.wellafen.boat2.boat1"});				
		FileUtils.WriteAllLines (string.Empty, basePath+"models/ModelCars/Rage_2WD", "productId.txt",
		                         new string[]{"car.rage"});				


		Hashtable h=parseLines (FileUtils.ReadAllLines (string.Empty, basePath+"ProductID", ctx.modelList));
		if (h!=null){
			foreach (string key in h.Keys) {
				string v=(string)h[key];
				if (v!=null){
					// Drops everything up to the first slash, so "x/ModelCars/Foo" becomes
					// "models/ModelCars/Foo"; with no slash, IndexOf gives -1 and the whole value
					// is kept.
					int index=v.IndexOf("/");
					v=v.Substring(index+1);
					v="models/"+v;						               
					FileUtils.WriteAllLines (string.Empty, basePath+v, "productId.txt",
					                         new string[]{key,"\n"});				  
				}
			}
		}

		h=parseLines (FileUtils.ReadAllLines (string.Empty, basePath+"ProductID", ctx.landscapeList));
		if (h!=null){
			foreach (string key in h.Keys) {
				string v=(string)h[key];
				if (v!=null){
					int index=v.IndexOf("/");
					// Skips two characters past the slash position, so "a/Landscapes/X" gives
					// "landscapes/X" as the folder passed on.
					v=v.Substring(index+2);
					v="l"+v;
					FileUtils.WriteAllLines (string.Empty, basePath+v, "productId.txt",
					                         new string[]{key,"\n"});				  
				}
			}
		}

		}
		catch(Exception e) {
			Debug.Log("UpdateProducts exception: " + e.Message);
		}

	}


	// This function gets two strings per line from ProductId
	// Input typically is ways/productid, Output typically is another String
	public Hashtable parseLines(string[] paramLines) {
		// Null input returns null; otherwise each line's first word maps to its second, and
		// further words are ignored.
		Hashtable h=new Hashtable();
		if (paramLines == null){
			return null;
		}		
		for (int i = 0; i < paramLines.Length; ++i) {						
			try {
				string line = paramLines[i].Trim();	
				// An empty line ends parsing, so entries after a blank line are never read.
				if (line.Length == 0) break;
				int n = line.IndexOf( "//" );
				if (n == 0) continue;
				if (n > 0) {
					line = line.Substring( 0, n );
				}												
				char[] delimiters = new char[] { ' ' };							
				string[] args = line.Split( delimiters, StringSplitOptions.RemoveEmptyEntries );			
				if (args == null) {
					continue;
				}				
				if (args.Length < 2) {
					continue;
				}
				// A repeated key makes Add throw, and the catch skips that line, so the first
				// occurrence wins.
				h.Add(args[0],args[1]);					
			}
			catch(Exception) {
			}		
		}	
		return h;
	}
	
	


}
