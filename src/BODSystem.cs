/*
 * Parses a line-based parameter text into a two-level table, component type then component name,
 * whose leaves are ParamsRecord objects mapping each parameter key to the string tokens that
 * followed it. readResourceText turns a Unity TextAsset into lines for loadParams. loadGONodes
 * must run after loadParams and after bHT, cHT and fHT are filled, to attach GameObjects to each
 * record. The typed getters look values up by type, name and key and report a miss as P_ERR, vErr
 * or null. The two small entry classes hold name lists for matching scene objects against shader
 * and material settings.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// Holds one standard shader setting; objNames may contain "*" to match any object name.
/// </summary>
internal class stdshaderEntry
{
	public bool all = false;
	public float metallic = 0.5f;
	public float smoothness = 0.5f;
	public Color c = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	public List<string> objNames = new List<string>();

	public stdshaderEntry()
	{
	}

	/// <summary>
	/// Returns true on the first entry that equals oname or is "*". all is reset on each call and
	/// ends true only when "*" is reached first, so for {"a", "*"} and "a" it returns true with all
	/// false.
	/// </summary>
	public bool hasName(string oname)
	{
		all = false;
		foreach (string s in objNames) {
			if (s == oname)
				return true;
			if (s == "*") {
				all = true;
				return true;
			}
		}
		return false;
	}

	public void print()
	{
		string s = string.Empty;
		foreach (string ss in objNames)
			s = s + " " + ss;
		UnityEngine.Debug.Log ("stdshader " + metallic + " "
		                      + smoothness + " " + c.r + " " + c.b + " " + c.g + " " + c.a + " " + s);
	}
}

internal class materialEntry
{
	public string name = "noname";
	public float copyFlag = 1.0f;
	public List<string> objNames = new List<string>();

	public materialEntry()
	{
	}

	/// <summary>
	/// Exact match only; unlike stdshaderEntry there is no "*" wildcard.
	/// </summary>
	public bool hasName(string oname)
	{
		foreach (string s in objNames)
			if (s == oname)
				return true;
		return false;
	}
	
	public void print()
	{
		string s = string.Empty;
		foreach (string ss in objNames)
			s = s + " " + ss;
		UnityEngine.Debug.Log ("matertial " + name + " " + s);
	}
}

public class ModelParams
{
	/// <summary>
	/// Maps component type to a Hashtable of component name to ParamsRecord; it persists across
	/// loadParams calls, so a second load merges into it.
	/// </summary>
	private Hashtable paramsHT = new Hashtable();
	private string appDataPath = string.Empty;
	private string modelDirName = string.Empty;
	/// <summary>
	/// Sentinel for a missing or unparsable number; a stored value of -99999 reads the same as a
	/// miss.
	/// </summary>
	public static float P_ERR = -99999.0f;
	public static Vector3 vErr = new Vector3(P_ERR, P_ERR, P_ERR);

	private Hashtable bHT_ = new Hashtable();
	private Hashtable cHT_ = new Hashtable();
	private Hashtable fHT_ = new Hashtable();
	
	public ModelParams()
	{
	}

	public Hashtable bHT { 
		get {return bHT_;} 
		set { bHT_ = value;} 
	}

	public Hashtable cHT { 
		get {return cHT_;} 
		set { cHT_ = value;} 
	}

	public Hashtable fHT { 
		get {return fHT_;} 
		set { fHT_ = value;} 
	}

	public void setPaths(string p1, string p2)
	{
		appDataPath = p1;
		modelDirName = p2;
	}

	/// <summary>
	/// Returns 0 on success or null input and -1 if an exception escapes the loop. Lines are
	/// trimmed, blank lines and lines starting with // are skipped, and a trailing // comment is
	/// cut off. A line needs at least two space-separated tokens, so a bare #end is ignored and
	/// #end needs some trailing token to close a block. Lines outside a #begin block are dropped.
	/// </summary>
	public float loadParams(string[] plines)
	{
		Hashtable ht1 = null;
		Hashtable ht2 = null;
		if (plines == null)
			return 0.0f;
		string[] lines = plines;
		try {
			if (lines == null)
				return -1.0f;

			int iw = 0; // render parts
			int ib = 0; // breakparts
			int im = 0; // materials
			int ismax = 0; // std shader
			int ipartmax = 0;

			string s_currKey = string.Empty;
			string s_currCompType = string.Empty;
			string s_currCompName = string.Empty;
			
			int dotIndex = 0;
			float fcopyFlag = 0.0f;
			for (int j = 0; j < lines.Length; j++) {
				string s = lines[j];
				s = s.Trim(); // get rid of white space at front
				if (s.Length == 0)
					continue; //not interested in blanks

				int index = s.IndexOf("//"); // comment
				if (index == 0)
					continue;
				if (index > 0)
					s = s.Substring(0, index);
				
				char[] splitChar = { ' ' };
				string[] sa = s.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
				if (sa == null)
					continue;
				if (sa.Length < 2)
					continue;

				if (sa[0] == "#begin") {
					s_currKey = sa[1];
				} else if (sa[0] == "#end") {
					s_currKey = string.Empty;
				} else {
					if(s_currKey == string.Empty)
						continue;
					// sa2 holds the tokens after the key; because at least two tokens exist it
					// always has one or more entries.
					string[] sa2 = new string[sa.Length - 1];
					for(int k=0; k<sa2.Length; k++)
						sa2[k] = sa[k+1];

					// These four repeatable keys get a running suffix counted over the whole call,
					// not per block, so the first breakPart becomes breakPart0 and the next
					// breakPart1. The counters restart at zero on the next call, so its breakPart0
					// replaces the earlier one.
					if(sa[0] == "breakPart") {
						sa[0] = sa[0] + ib;
						ib++;
					}
					if(sa[0] == "renderPart") {
						sa[0] = sa[0] + iw;
						iw++;
					}
					if(sa[0] == "material") {
						sa[0] = sa[0] + im;
						im++;
					}
					if(sa[0] == "stdshader") {
						sa[0] = sa[0] + ismax;
						ismax++;
					}

					if(s_currKey == "params") {
						s_currCompType = "params";
						s_currCompName = "params";
					} else {
						// A key such as rotor.main splits at its first dot into type rotor and
						// name main; with no dot or a leading dot the key is cleared, so the rest
						// of that block is skipped by the empty-key check.
						dotIndex = s_currKey.IndexOf(".");
						if(dotIndex <= 0) {
							s_currKey = string.Empty;
							UnityEngine.Debug.Log("bad begin statement:" + s);
							continue;
						}
						s_currCompType = s_currKey.Substring(0, dotIndex);
						s_currCompName = s_currKey.Substring(dotIndex+1);
					}

					ht1 = (Hashtable)paramsHT[s_currCompType];
					if(ht1 == null) {
						ht1 = new Hashtable();
						paramsHT.Add(s_currCompType, ht1);
					}
					ParamsRecord ht2r = (ParamsRecord)ht1[s_currCompName];
					if(ht2r == null) {
						ht2r = new ParamsRecord();
						ht2r.ht = new Hashtable();
						ht1.Add(s_currCompName, ht2r);
					}
					try {
						// A repeated key within one component keeps only its last value.
						if(ht2r.ht[sa[0]] != null) {
							ht2r.ht.Remove(sa[0]);
						}
						ht2r.ht.Add(sa[0], sa2);
					}
					catch (Exception e) {
						
					}
				}
			}
		} catch (Exception e) {
			UnityEngine.Debug.Log ("loadParams: e=" + e.Message);
			return -1.0f;
		}
		return 0.0f;
	}

	/// <summary>
	/// Each record looks up its GameObjects under the component name plus "_rot"; a name absent
	/// from a table leaves that field null.
	/// </summary>
	public void loadGONodes()
	{
		Hashtable ht1 = null;
		Hashtable ht2 = null;

		string[] modType = getComponentTypes();
		for (int j=0; j<modType.Length; j++) {
			string[] modName = getComponentNames(modType[j]);
			for (int k=0; k<modName.Length; k++) {
				ParamsRecord ht2r = getComponentPR (modType [j], modName [k]);
				string s = modName [k];
				ht2r.bObj = (GameObject)bHT [s + "_rot"];
				ht2r.cObj = (GameObject)cHT [s + "_rot"];
				ht2r.fObj = (GameObject)fHT [s + "_rot"];
			}
		}
	}


	public void listParams()
	{
		Hashtable ht1 = null;
		Hashtable ht2 = null;

		string[] modType = getComponentTypes();
		for (int j=0; j<modType.Length; j++) {
			Debug.Log ("============================== comp=" + modType [j]);
			string[] modName = getComponentNames(modType[j]);
			for (int k=0; k<modName.Length; k++) {
				Debug.Log ("   ---- comp name=" + modName [k]);
				ht2 = getComponentHT (modType [j], modName [k]);
				foreach (DictionaryEntry d in ht2) {
					// Logs only the first token of each parameter.
					Debug.Log ("               param name=" + d.Key + " value=" + ((string[])d.Value)[0]);
				}
			}
		}
	}

	public ParamsRecord getComponentPR(string compType, string compName)
	{
		Hashtable ht1 = (Hashtable)paramsHT[compType];
		if (ht1 == null)
			return null;
		return (ParamsRecord)ht1[compName];
	}

	public Hashtable getComponentHT(string compType, string compName)
	{
		Hashtable ht1 = (Hashtable)paramsHT[compType];
		if (ht1 == null)
			return null;
		ParamsRecord ht2r = (ParamsRecord)ht1[compName];
		if (ht2r == null)
			return null;
		return ht2r.ht;
	}
	
	/// <summary>
	/// Hashtable key order is unspecified, so callers should not rely on the order of types or
	/// names.
	/// </summary>
	public string[] getComponentTypes()
	{
		string[] slist = new string[paramsHT.Count];
		paramsHT.Keys.CopyTo(slist, 0);
		return slist;
	}
	
	/// <summary>
	/// Returns null for an unknown type.
	/// </summary>
	public string[] getComponentNames(string compType)
	{
		Hashtable ht1 = (Hashtable)paramsHT[compType];
		if (ht1 == null)
			return null;
		string[] slist = new string[ht1.Count];
		ht1.Keys.CopyTo(slist, 0);
		return slist;
	}
	
	public float getParamNum(string compType, string compName, string key)
	{
		return getParamNum(compType, compName, key, 0);
	}

	/// <summary>
	/// An index past the end is clamped to the last token, so for tokens {"1", "2"} an ind of 5
	/// reads 2. Parsing uses the invariant culture, so the decimal separator is always '.'.
	/// </summary>
	public float getParamNum(string compType, string compName, string key, int ind)
	{
		if (key == null)
			return P_ERR;
		Hashtable ht = getComponentHT(compType, compName);
		if (ht == null)
			return P_ERR;
		string[] s = (string[])ht[key];
		if (s == null)
			return P_ERR;
		if (s.Length == 0)
			return P_ERR;
		if (ind >= s.Length)
			ind = s.Length - 1;
		float f = 0.0f;
		try {
			f = float.Parse(s[ind], CultureInfo.InvariantCulture);
		} catch (Exception e) {
			f = P_ERR;
		}
		return f;
	}

	/// <summary>
	/// Tokens are read in groups of three and ind is clamped to the last full group: with 7 tokens
	/// the limit is 7/3 = 2, so ind 5 becomes 1 and reads tokens 3 to 5. With fewer than three
	/// tokens ind becomes -1, the read goes out of range and vErr is returned.
	/// </summary>
	public Vector3 getParamVect(string compType, string compName, string key, int ind)
	{
		if (key == null)
			return vErr;
		Hashtable ht = getComponentHT(compType, compName);
		if (ht == null)
			return vErr;
		string[] s = (string[])ht[key];
		if (s == null)
			return vErr;
		if (s.Length == 0)
			return vErr;
		if (ind >= s.Length/3)
			ind = s.Length/3 - 1;
		float x, y, z;
		try {
			x = float.Parse(s[ind*3], CultureInfo.InvariantCulture);
			y = float.Parse(s[ind*3 + 1], CultureInfo.InvariantCulture);
			z = float.Parse(s[ind*3 + 2], CultureInfo.InvariantCulture);
		} catch (Exception e) {
			return vErr;
		}
		return new Vector3(x, y, z);
	}
	
	public string getParamVal(string compType, string compName, string key)
	{
		return getParamVal(compType, compName, key, 0);
	}

	/// <summary>
	/// Same clamping as getParamNum, but returns the raw token.
	/// </summary>
	public string getParamVal(string compType, string compName, string key, int ind)
	{
		if (key == null)
			return null;
		Hashtable ht = getComponentHT(compType, compName);
		if (ht == null)
			return null;
		string[] s = (string[])ht[key];
		if (s == null)
			return null;
		if (s.Length == 0)
			return null;
		if (ind >= s.Length)
			ind = s.Length - 1;
		return s[ind];
	}

	/// <summary>
	/// respath is relative to a Resources folder; returns null when the asset is missing or has no
	/// lines.
	/// </summary>
	public string[] readResourceText(string respath)
	{
		System.IO.StringReader sr = null;
		List<string> sl = new List<string>();
		
		TextAsset asset = (TextAsset)Resources.Load(respath, typeof(TextAsset));
		if (asset == null)
			return null;
		sr = new System.IO.StringReader (asset.text);
		if (sr == null)
			return null;
		string s;
		while ((s = sr.ReadLine()) != null) {
			sl.Add(s);
		}
		if (sl.Count == 0)
			return null;
		return sl.ToArray ();
	}
}
