/*
 * Carries one component's parameter table together with the scene objects, physics part, type and
 * update flag tied to it. Its getters read ht, which must be set first, and unlike ModelParams
 * they treat an index past the end as a miss rather than clamping it. The overloads taking a
 * fallback return that fallback whenever the inner getter reports P_ERR or null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

/**
 * ParamsRecord is a list of parameters for a given item, the given item can be simple like strings
 * or complex like a data structure given by a table of other names for the item -- whatever.
 * 
 * The purpose is to automate the definition of a text file of parameters.
 */
public class ParamsRecord
{
	private Hashtable ht_;
	private bool updated_;
	private GameObject bObj_;
	private GameObject cObj_;
	private GameObject fObj_;
	private PhysicsPart pPart_;
	
	private float pType_;

	/// <summary>
	/// Not initialised, so T_PROPELLER is 0; the other type codes run from 1 to 6.
	/// </summary>
	public readonly float T_PROPELLER;
	public readonly float T_LIFTSURFACE = 1.0f;
	public readonly float T_TAILROTOR = 2.0f;
	public readonly float T_MAINROTOR = 3.0f;
	public readonly float T_DRAGSPHERE = 4;
	public readonly float T_DUMMYSURFACE = 5;
	public readonly float T_DUMMYPROP = 6;

	public readonly float PI = Mathf.PI;

	public static float P_ERR = -99999.0f;
	public static Vector3 vErr = new Vector3(P_ERR, P_ERR, P_ERR);

	public ParamsRecord ()
	{
		updated_ = false;
	}

	public GameObject bObj {
		get {
			return bObj_;
		}
		set { bObj_ = value;}
	}

	public GameObject cObj {
		get {
			return cObj_;
		}
		set { cObj_ = value;}
	}

	public GameObject fObj {
		get {
			return fObj_;
		}
		set { fObj_ = value;}
	}

	public PhysicsPart pPart {
		get {
			return pPart_;
		}
		set { pPart_ = value;}
	}

	public float pType {
		get {
			return pType_;
		}
		set { pType_ = value;}
	}

	public bool updated {
		get {
			return updated_;
		}
		set { updated_ = value;}
	}

	public Hashtable ht {
		get {
			return ht_;
		}
		set { ht_ = value;}
	}

	public float getParamNum(float notFoundValue, string key)
	{
		float flt = getParamNum(key, 0);
		if (flt != P_ERR)
			return flt;
		return notFoundValue;
	}

	public float getParamNum(float notFoundValue, string key, int ind)
	{
		float flt = getParamNum(key, ind);
		if (flt != P_ERR)
			return flt;
		return notFoundValue;
	}

     /// <summary>
     /// For tokens {"3", "x"}, ind 1 fails to parse and ind 2 is out of range; both return P_ERR.
     /// </summary>
     public float getParamNum(string key, int ind)
	{
		if (key == null)
			return P_ERR;
		Hashtable ht = this.ht;
		string[] s = (string[])ht[key];
		if (s == null)
			return P_ERR;
		if (s.Length == 0)
			return P_ERR;
		if (ind >= s.Length)
			return P_ERR;
		float f = 0.0f;
		try {
			f = float.Parse(s[ind], CultureInfo.InvariantCulture);
		} catch (Exception e) {
			f = P_ERR;
		}
		return f;
	}

	/// <summary>
	/// notFound is returned only when parsing fails; a null key, missing key or empty value returns
	/// vErr instead. The index is clamped to the last full triple as in ModelParams.getParamVect,
	/// so fewer than three tokens also ends in notFound through an out-of-range read.
	/// </summary>
	public Vector3 getParamVect(Vector3 notFound, string key, int ind)
	{
		if (key == null)
			return vErr;
		Hashtable ht = this.ht;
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
			return notFound;
		}
		return new Vector3(x, y, z);
	}
	
	public string getParamVal(string notFound, string key)
	{
		string str = getParamVal(key, 0);
		if (str == null)
			return notFound;
		return str;
	}
	
	public string getParamVal(string notFound, string key, int ind)
	{
		string str = getParamVal(key, ind);
		if (str == null)
			return notFound;
		return str;
	}



	/// <summary>
	/// Returns null for a missing key, an empty value or an index past the end, which the fallback
	/// overloads turn into their default.
	/// </summary>
	public string getParamVal(string key, int ind)
	{
		if (key == null)
			return null;
		Hashtable ht = this.ht;
		string[] s = (string[])ht[key];
		if (s == null)
			return null;
		if (s.Length == 0)
			return null;
		if (ind >= s.Length)
			return null;
		return s[ind];
	}
}
