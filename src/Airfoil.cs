/*
 * Gives lift and drag coefficients for a wing section by linear interpolation in angle-of-attack
 * tables. Three built-in profiles cover 0 to 90 degrees and are folded and mirrored to serve any
 * angle. A user profile read from a text file supplies separate 0 to 180 degree tables for
 * positive and negative angles. readAirfoils picks the profile by name, parses the file into eight
 * staged arrays and passes them to four setters, which keep their current tables unless a pair
 * passes checkNumbers. computeLiftCoef and computeDragCoef then dispatch on the chosen profile.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class Airfoil

{
	/// <summary>
	/// Each index array pairs with the data array of the same suffix and has the same length;
	/// angles ascend, which the interpolation loops rely on.
	/// </summary>
	internal static float[] liftIndex09=new float[12]{		// angle deg
			0,5,10,16,20,25,30,45,50,60,80,90 };
	internal static float[] liftData09=new float[12]{		// Cl
			0, 0.49f, 0.80f, 0.7f, 0.75f, 0.85f, 1f, 1.1f, 1.05f, 0.9f, 0.35f, 0f };

	internal static float[] liftIndex12=new float[13]{		// angle deg
			0, 5, 10, 12, 14, 15, 17, 20, 35, 40, 55, 60, 90 };
	internal static float[] liftData12=new float[13]{		// Cl
			0, 0.54f, 0.95f, 1.1f, 0.63f, 0.62f, 0.61f, 0.65f, 1.05f, 1.1f, 1.0f, 0.9f, 0.0f };

	internal static float[] liftIndex15=new float[13]{		// angle deg
			0, 5, 10, 14, 16, 20, 22, 35, 40, 45, 50, 60, 90 };
	internal static float[] liftData15=new float[13]{		// Cl
			0, 0.50f, 1.00f, 1.1f, 0.6f, 0.61f, 0.63f, 0.9f, 1.05f, 1.06f, 1.02f, 0.65f, 0.0f };

	internal static float[] dragIndex09=new float[11]{		// angle deg
			0,10,11,20,25,30,50,60,70,80,90 };
	internal static float[] dragData09=new float[11]{		// Cd
			0,0.02f,0.11f,0.30f,0.40f,0.6f,1.30f,1.5f,1.7f,1.8f,1.81f };    // Mod;






	internal static float[] dragIndex12=new float[9]{		// angle deg
			0, 12, 14, 20, 25, 60, 70, 80, 90 };
	internal static float[] dragData12=new float[9]{		// Cd
			0, 0.01f, 0.15f, 0.30f, 0.40f, 1.55f, 1.70f, 1.8f, 1.85f };    // Mod

	internal static float[] dragIndex15=new float[11]{		// angle deg
			0, 10, 12, 15, 17, 20, 25, 50, 65, 75, 90 };
	internal static float[] dragData15=new float[11]{		// Cd
			0, 0.01f, 0.04f, 0.10f, 0.20f, 0.29f, 0.4f, 1.3f, 1.6f, 1.8f, 1.9f };    // Mod





	/// <summary>
	/// These are static, so every Airfoil instance shares them. The lookup methods point them at
	/// the table they interpolate, so they hold whichever table was used last.
	/// </summary>
	internal static float[] lInd=liftIndex09;
	internal static float[] lData=liftData09;

	/// <summary>
	/// This airfoil's user tables, the defaults until readAirfoils replaces them; a table stays when
	/// no file is read or a file line fails validation. Data after 90 degrees mirrors the first half.
	/// </summary>
	internal float[] customLiftIndex180Pos=new float[23]{		// angle deg
			0, 5, 10, 16, 20, 25, 30, 45, 50, 60, 80, 90, 100, 120, 130, 135, 150, 155, 160, 164, 170, 175,180};
	internal float[] customLiftData180Pos=new float[23]{		// Cl
			0, 0.49f, 0.80f, 0.7f, 0.75f, 0.85f, 1f, 1.1f, 1.05f, 0.9f, 0.35f, 0f,
			0.35f, 0.9f, 1.05f, 1.1f, 1.0f, 0.85f, 0.75f, 0.7f, 0.8f, 0.49f, 0f};

	internal float[] customDragIndex180Pos=new float[21]{		// angle deg
			0,10,11,20,25,30,50,60,70,80,90,100,110,120,130,150,155,160,169,170,180};
	internal float[] customDragData180Pos=new float[21]{		// Cd
			0,0.02f,0.11f,0.30f,0.40f,0.6f,1.30f,1.5f,1.7f,1.8f,1.81f,
			1.8f,1.7f,1.5f,1.30f,0.6f,0.40f,0.30f,0.11f,0.02f,0f};    // Mod;

	internal float[] customLiftIndex180Neg=new float[23]{		// angle deg
			0, 5, 10, 16, 20, 25, 30, 45, 50, 60, 80, 90, 100, 120, 130, 135, 150, 155, 160, 164, 170, 175,180};
	internal float[] customLiftData180Neg=new float[23]{		// Cl
			0, 0.49f, 0.80f, 0.7f, 0.75f, 0.85f, 1f, 1.1f, 1.05f, 0.9f, 0.35f, 0f,
			0.35f, 0.9f, 1.05f, 1.1f, 1.0f, 0.85f, 0.75f, 0.7f, 0.8f, 0.49f, 0f};

	internal float[] customDragIndex180Neg=new float[21]{		// angle deg
			0,10,11,20,25,30,50,60,70,80,90,100,110,120,130,150,155,160,169,170,180};
	internal float[] customDragData180Neg=new float[21]{		// Cd
			0,0.02f,0.11f,0.30f,0.40f,0.6f,1.30f,1.5f,1.7f,1.8f,1.81f,
			1.8f,1.7f,1.5f,1.30f,0.6f,0.40f,0.30f,0.11f,0.02f,0f};    // Mod;



	//custom airfoil
	internal float[] liftIndexPos;
	internal float[] liftDataPos;
	internal float[] dragIndexPos;
	internal float[] dragDataPos;
	/// <summary>
	/// These are the negative-angle rows as read from the file. setCustomLift180Neg and
	/// setCustomDrag180Neg negate these same arrays in place.
	/// </summary>
	internal float[] liftIndexNeg;
	internal float[] liftDataNeg;
	internal float[] dragIndexNeg;
	internal float[] dragDataNeg;

	internal float[] wk;

	/// <summary>
	/// 0, 1 and 2 select the built-in tables and 3 the user tables; readAirfoils falls back to 1
	/// when the file cannot be read or an exception is thrown.
	/// </summary>
	private int airfoilIndex;




	/// <summary>
	/// Any name other than the three built-in ones is treated as a user airfoil read from name +
	/// ".txt". The first eight content lines are, in order, lift angles, lift coefficients, drag
	/// angles and drag coefficients for positive angles, then the same four for negative angles.
	/// Later lines are ignored.
	/// </summary>
	public void readAirfoils(string appDataPath,string path,string name)
	{
		try {
			if (name == "NACA-0009") {
				airfoilIndex = 0;	
			}else if (name == "NACA-0012") {
				airfoilIndex = 1;	
			}else if (name == "NACA-0015") {
				airfoilIndex = 2;	
			} else {
				airfoilIndex = 3;	
			}
			if (airfoilIndex == 3) {
				string[] alines=FileUtils.ReadAllLines(appDataPath,path,name+".txt");
				if (alines == null) {
					airfoilIndex = 1;	
					UnityEngine.Debug.Log (" read airfoil failed: path=" + path + " name=" + name + ".txt");
					// Returning here skips the setters, so the user tables stay as they were while
					// the profile falls back to index 1.
					return;
				}else{
				UnityEngine.Debug.Log (" read airfoil lines.length="+alines.Length);
				int liContent=0;		// line of content, after removing comments
				for (int il = 0; il < alines.Length; il++) {	// each line
					string s = alines [il];
					UnityEngine.Debug.Log ("airfoil line["+il+"]"+s);
					// Lines of two characters or fewer are skipped without being counted, so blank
					// lines may separate the rows.
					if (s.Length > 2) {;
						if (!s.Substring (0, 2).Equals ("//")) {
							liContent++;
							if (liContent == 1) {
								liftIndexPos = loadNumbers (liContent, s);
							}

							if (liContent == 2) {
								liftDataPos = loadNumbers (liContent, s);
							}
							if (liContent == 3) {
								dragIndexPos = loadNumbers (liContent, s);
							}
							if (liContent == 4) {
								dragDataPos = loadNumbers (liContent, s);
							}



							if (liContent == 5) {
								liftIndexNeg = loadNumbers (liContent, s);
							}
							if (liContent == 6) {
								liftDataNeg = loadNumbers (liContent, s);
							}
							if (liContent == 7) {
								dragIndexNeg = loadNumbers (liContent, s);
							}
							if (liContent == 8) {
								dragDataNeg = loadNumbers (liContent, s);
							}


						}
					}
				}
			  }
			}

		} catch (System.Exception ex) {
			// After an exception the setters below still run with whatever rows were parsed before
			// it.
			airfoilIndex = 1;
			UnityEngine.Debug.Log (ex.Message);
		}
		// These also run for a built-in name. The staged arrays then hold rows from an earlier
		// user read, or null, in which case each setter leaves its table unchanged.
		setCustomLift180Pos (liftIndexPos, liftDataPos);
		setCustomDrag180Pos (dragIndexPos, dragDataPos);
		setCustomLift180Neg (liftIndexNeg, liftDataNeg);
		setCustomDrag180Neg (dragIndexNeg, dragDataNeg);
		if (liftDataPos != null) {
			UnityEngine.Debug.Log ("2SimWing: readAirfoil data ended liftDataPos[0]="+liftDataPos[0]);
		}
	}

	/// <summary>
	/// Copies the pair into new arrays only when both are present and pass checkNumbers, so later
	/// changes to the arguments do not reach the table.
	/// </summary>
	public void setCustomLift180Pos(float[] index,float[] data)
	{
		if (index != null) {
			if (data != null) {
				// checkNumbers nulls index and data when the pair fails its rules; the table is then kept.
				checkNumbers (ref index, ref data);
				if (index == null) {
					return;
				}
				if (data == null) {
					return;
				}
				customLiftIndex180Pos=new float[index.Length];
				customLiftData180Pos=new float[index.Length];
				for (int i = 0; i < index.Length; i++) {
					customLiftIndex180Pos [i] = index [i];
					customLiftData180Pos [i] = data [i];
				}
			}
		}
	}
	/// <summary>
	/// Same steps as setCustomLift180Pos, for the positive drag table.
	/// </summary>
	public void setCustomDrag180Pos(float[] index,float[] data)
	{
		if (index != null) {
			if (data != null) {
				checkNumbers (ref index, ref data);
				if (index == null) {
					return;
				}
				if (data == null) {
					return;
				}
				customDragIndex180Pos=new float[index.Length];
				customDragData180Pos=new float[index.Length];
				for (int i = 0; i < index.Length; i++) {
					customDragIndex180Pos [i] = index [i];
					customDragData180Pos [i] = data [i];
				}
			}
		}
	}
	/// <summary>
	/// Negates the file's angles and coefficients in place, which changes the caller's arrays. The
	/// file gives these angles from 0 down to -180; once negated they ascend from 0 to 180.
	/// </summary>
	public void setCustomLift180Neg(float[] index,float[] data)
	{
		if (index != null) {
			if (data != null) {
				// For example, a row of 0 -5 … -180 with Cl 0 -0.49 … becomes 0 5 … 180 with 0
				// 0.49 …; getLiftCoefV4 later multiplies by -1 to restore the sign.
				for (int i = 0; i < index.Length; i++) {
					index [i] = -index [i];
					data [i] = -data [i];
				}
				checkNumbers (ref index, ref data);
				if (index == null) {
					return;
				}
				if (data == null) {
					return;
				}
				customLiftIndex180Neg=new float[index.Length];
				customLiftData180Neg=new float[index.Length];
				for (int i = 0; i < index.Length; i++) {
					customLiftIndex180Neg [i] = index [i];
					customLiftData180Neg [i] = data [i];
				}
				}
		}
	}
	public void setCustomDrag180Neg(float[] index,float[] data)
	{
		if (index != null) {
			if (data != null) {
				// Only the angles are negated and drag coefficients keep their sign, matching
				// getDragCoefV4, which returns its value without a sign flip.
				for (int i = 0; i < index.Length; i++) {
					index [i] = -index [i];
				}
				checkNumbers (ref index, ref data);
				if (index == null) {
					return;
				}
				if (data == null) {
					return;
				}
				customDragIndex180Neg=new float[index.Length];
				customDragData180Neg=new float[index.Length];
				for (int i = 0; i < index.Length; i++) {
					customDragIndex180Neg [i] = index [i];
					customDragData180Neg [i] = data [i];
				}
			}
		}
	}

/// <summary>
/// Rules tested: equal lengths, strictly ascending angles, whole-number angles (the last element is
/// not tested), first angle 0 and last angle 180. A failure nulls both of the caller's arrays, so the
/// setter keeps its table.
/// </summary>
private void checkNumbers(ref float[] index,ref float[] data)
	{
		if (index == null) {
			data = null;
			return;
		}
		if (data == null) {
			index = null;
			return;
		}
		if (index.Length != data.Length) {
			index = null;
			data = null;
			return;
		}
		for (int i = 0; i < index.Length; i++) {	// test equal number, if index <> index-1
			if (i < index.Length-1) {
				if (index [i] >= index [i + 1]) {		// should be: index <> index-1
					index = null;
					data = null;
					return;
				}
				// This is the whole-number test: 12.5 casts to 12, which differs from 12.5, so the
				// pair is rejected.
				int ip = (int)index [i];
				float fp = (float)ip;
				if (fp != index [i]) {
					index = null;
					data = null;
					return;
				}

			}
		}
		// Together with the ascending test, this pins a table to span exactly 0 to 180, the range
		// the V4 lookups clamp to.
		if (index [0] != 0 || index [index.Length - 1] != 180) {
			index = null;
			data = null;
			return;
		}
	}
		
	// parses one line of airfoil data
	internal virtual float[] loadNumbers (int linenum, string s)
	{
		float[] ord = null;
		System.Collections.ArrayList arr = new System.Collections.ArrayList ();
		char[] cspace = { ' ' };
		// Values are separated by spaces only; the decimal separator is a point in every locale.
		string[] value = s.Split (cspace, System.StringSplitOptions.RemoveEmptyEntries);
		ord = new float[value.Length];
		for (int i = 0; i < value.Length; i++) {
			try {
				ord [i] = float.Parse (value [i], CultureInfo.InvariantCulture);
			} catch (System.Exception) {
				UnityEngine.Debug.Log ("Airfoil: line " + linenum + " incorrect element, number=" + (i + 1));
				// One bad token discards the whole line; the setter then receives null and keeps
				// its table.
				return null;
			}
		}
		return ord;
	}

	// lift v3
	public float getLiftCoefV3 (float angle,int type)
	{
		if (type < 0) {
			type=0;
		}
		if (type > 3) {
			type=3;
		}
		if (type == 0) {
			lInd = liftIndex09;
			lData = liftData09;
		} else if (type == 1) {
			lInd = liftIndex12;
			lData = liftData12;
		} else if (type == 2) {
			lInd = liftIndex15;
			lData = liftData15;
		}

		if (angle < 0) {
			angle = 0;
		}
		if (angle > 90) {
			angle = 90;
		}
		float val = 0;
		// Finds the first table angle above the input and interpolates from the entry before it.
		// For type 0 at 7 degrees, the entries at 5 and 10 give a slope of (0.80 - 0.49) / 5 =
		// 0.062, so the result is 0.49 + 2 * 0.062 = 0.614. Since angle is at least 0 and each
		// table starts at 0, j is never 0 when the test passes.
		for (int j = 0; j < lInd.Length; j++) {
			if (angle < lInd [j]) {
				float slop = (lData [j] - lData [j - 1]) / (lInd [j] - lInd [j - 1]);
				val = lData [j - 1] + (angle - lInd [j - 1]) * slop;
				return val;
			}
		}
		// At exactly 90 no entry is larger, so 0 is returned, which matches the last Cl in each
		// built-in lift table.
		return val;
	}

	/// <summary>
	/// type is clamped but does not choose the table. Positive angles read the positive user table;
	/// negative angles read the negative table at their magnitude, and the result is multiplied
	/// back by -1.
	/// </summary>
	public float getLiftCoefV4  (float angle,int type)
	{
		if (type < 0) {
			type=0;
		}
		if (type > 3) {
			type=3;
		}
		lInd =customLiftIndex180Pos;
		lData =customLiftData180Pos;

		float sign = 1;
		if (angle < 0) {
			sign = -1;
			angle = -angle;
			lInd =customLiftIndex180Neg;
			lData =customLiftData180Neg;
		}
		if (angle < 0) {
			angle = 0;
		}
		if (angle > 180) {
			angle = 180;
		}
		float val = 0;
		for (int j = 0; j < lInd.Length; j++) {
			if (angle < lInd [j]) {
				float slop = (lData [j] - lData [j - 1]) / (lInd [j] - lInd [j - 1]);
				val = lData [j - 1] + (angle - lInd [j - 1]) * slop;
				return  val*sign;
			}
		}
		// At exactly 180 no entry is larger, so 0 is returned.
		return val * sign;
	}

	//drag v3
	public float getDragCoefV3(float angle,int type)
	{
		if (type < 0) {
			type=0;
		}
		if (type > 3) {
			type=3;
		}
		// Each built-in drag table is read over 0 to 90 only.
		if (type == 0) {
			lInd = dragIndex09;
			lData = dragData09;
			if (angle < 0) {
				angle = 0;
			}
			if (angle > 90) {
				angle = 90;
			}
		} else if (type == 1) {
			lInd = dragIndex12;
			lData = dragData12;
			if (angle < 0) {
				angle = 0;
			}
			if (angle > 90) {
				angle = 90;
			}
		} else if (type == 2) {
			lInd = dragIndex15;
			lData = dragData15;
			if (angle < 0) {
				angle = 0;
			}
			if (angle > 90) {
				angle = 90;
			}
		} 
		float val=0;
		for (int j = 0; j < lInd.Length; j++) {
			if (angle < lInd [j]) {
				float slop= (lData[j] - lData[j-1]) / (lInd[j] - lInd[j-1]);
				val = lData[j-1] + (angle - lInd[j-1]) * slop;
				return val;
			}
		}
		// At the clamp limit of 90 no entry is larger, so the last Cd is returned rather than 0.
		return lData[lInd.Length-1];
	}
	public float getDragCoefV4(float angle,int type)
	{
		if (type < 0) {
			type = 0;
		}
		if (type > 3) {
			type = 3;
		}
		lInd = customDragIndex180Pos;
		lData = customDragData180Pos;
		// A negative angle reads the negative table at its magnitude, so -30 uses the entry for
		// 30; the clamp to 180 is applied only on this branch.
		if (angle < 0) {
			angle = -angle;	
			lInd = customDragIndex180Neg;
			lData = customDragData180Neg;

			if (angle < 0) {
				angle = 0;
			}
			if (angle > 180) {
				angle = 180;
			}
		}
		
		float val = 0;
		for (int j = 0; j < lInd.Length; j++) {
			if (angle < lInd [j]) {
				float slop = (lData [j] - lData [j - 1]) / (lInd [j] - lInd [j - 1]);
				val = lData [j - 1] + (angle - lInd [j - 1]) * slop;
				return val;
			}
		}
		return val;
	}
	//log 0=NACA-0009, 1=NACA-0012, 2=NACA-0015 ,3="User airfoil"
	public float computeLiftCoef (float alfaDeg)
	{
		int index = airfoilIndex;
		if (index == 3) {   // custom
			return getLiftCoefV4 (alfaDeg,index);
		}
		// Folds the angle into -90..90, looks up its magnitude and then restores the sign of the
		// original angle. For type 0, 120 becomes -60 and looks up 60, giving 0.9, which stays
		// positive because 120 > 0; -120 gives -0.9.
		float alfaK = alfaDeg;
		if (alfaDeg > 90) {
			alfaK = -180 + alfaDeg;
		}
		else if (alfaDeg < -90) {
			alfaK = 180 + alfaDeg;
		}

		float lift = getLiftCoefV3 (System.Math.Abs (alfaK), index);
		if (alfaDeg < 0) {
			lift = -lift;
		}
		return lift;
	}

	//log 0=NACA-0009, 1=NACA-0012, 2=NACA-0015 ,3="User airfoil"
	public float computeDragCoef (float angle)
	{
		int index = airfoilIndex;
		// Built-in profiles fold the angle into 0..90 because drag is read by magnitude. For
		// example, 150 becomes -30 and then 30, which for type 0 lands on a table entry and yields
		// 0.6.
		if (index != 3) {
			if (angle > 90) {
				angle = -180 + angle;
			}else if (angle < -90) {
				angle = 180 + angle;
			}
			if(angle < 0)
			{
				angle = -angle;
			}
		}


		if (index == 0) {
			lInd = dragIndex09;
			lData = dragData09;
			if (angle < 0) {
				angle=0;
			}
			if (angle > 90) {
				angle=90;
			}
		} else if (index == 1) {
			lInd = dragIndex12;
			lData = dragData12;
			if (angle < 0) {
				angle=0;
			}
			if (angle > 90) {
				angle=90;
			}
		} else if (index == 2) {
			lInd = dragIndex15;
			lData = dragData15;
			if (angle < 0) {
				angle=0;
			}
			if (angle > 90) {
				angle=90;
			}
		} else {// custom
			lInd = customDragIndex180Pos;
			lData = customDragData180Pos;
			if (angle < 0) {
				angle = -angle;	
				lInd = customDragIndex180Neg;
				lData = customDragData180Neg;
				if (angle < 0) {
					angle = 0;
				}
				if (angle > 180) {
					angle = 180;
				}

				
			}

		}

		float val=0;
		for (int j = 0; j < lInd.Length; j++) {
			if (angle < lInd [j]) {
				float slop= (lData[j] - lData[j-1]) / (lInd[j] - lInd[j-1]);
				val = lData[j-1] + (angle - lInd[j-1]) * slop;
				return val;
			}
		}
		// Returned when the angle equals the last table angle.
		return lData[lInd.Length-1];
	}

	/// <summary>
	/// Returns the profile chosen by the latest readAirfoils, including any fallback to 1.
	/// </summary>
	public int getAirfoilIndex()
	{
		return airfoilIndex;
	}

};
