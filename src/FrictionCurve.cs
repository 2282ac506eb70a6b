using UnityEngine;

/// <summary>
/// Precomputes tyre grip for 1000 slip values from the four curve parameters, then answers lookups
/// by table index.
/// </summary>
public class FrictionCurve 
{
	public float b=0.714f;
	public float c=1.4f;
	public float d=1.0f;
	public float e=-0.2f;

	public float[] curve = new float[0];

	public FrictionCurve(Vector4 frictionVariables)
	{
		this.b=frictionVariables.x;
		this.c=frictionVariables.y;
		this.d=frictionVariables.z;
		this.e=frictionVariables.w;
		CreateFrictionArray();
	}

	/// <summary>
	/// Sets the slip value to represent an array value.
	/// </summary>
	/// <returns>
	/// The array value is returned.
	/// </returns>
	public float GetFriction(float slip)
	{
		float absSlip = Mathf.Abs(slip);

		//Set a cap if the slip is greater than 9, so that an overflow does not occur in the array
		if (absSlip > 9.0f) return curve[999];

		// Slip is truncated to 0.01 steps: slip -0.256 reads curve[25], the value for slip 0.25,
		// and slip 9 reaches index 900.
		return curve[(int)(absSlip * 100)];
	}

	/// <summary>
	/// Creates the friction array.
	/// </summary>
	private void CreateFrictionArray()
	{
		curve = new float[1000];
		for (int i = 0; i < 1000; i++)
		{
			// Entry i holds the grip at slip i*0.01, covering slip 0 to 9.99.
			curve[i] = SetFriction(i * 0.01f);
		}
	}

	/// <summary>
	/// Sets wheel friction based on the Pacejka curve.
	/// </summary>
	private float SetFriction(float slip)
	{
		// d sets the peak because the sine never exceeds 1; at zero slip the result is 0.
		return d * Mathf.Sin(c * Mathf.Atan((b * (1 - e) * slip) + (e * Mathf.Atan(b * slip))));
	}
}
