/*
 * Stand-in for UniversalWheel, a third-party raycast wheel used instead of Unity's WheelCollider,
 * as PhysicsWing.cs, BasicGear.cs, WheelData.cs and ModelContext.cs use it. Each fixed step it
 * casts a ray down from its transform over radius + suspensionTravel. On a hit it pushes rigidBody
 * at the contact point: a spring and damper along the ground normal, and tyre friction along and
 * across the wheel from the project's FrictionCurve, on the slip speed and limited by the load.
 * The wheel spins from axisTorque, axisBrake and the friction's reaction over the inertia
 * 0.5*mass*radius^2. It rolls along its transform's forward axis; positive RPM rolls forward.
 */
using UnityEngine;

public class UniversalWheel : MonoBehaviour
{
	public float mass = 1;
	public float radius = 0.5f;
	public float suspensionTravel = 0.2f;
	public float springRate = 1000;
	public float springPreload = 0;
	public float damping = 100;
	public Rigidbody rigidBody;
	public float forwardFrictionCoef = 1;
	public float forwardSlipCoef = 1;
	public float sidewayFrictionCoef = 1;
	public float sidewaySlipCoef = 1;
	public float axisTorque = 0;	// N*m, driving the wheel forward
	public float axisBrake = 0;		// N*m, against the spin

	// FrictionCurve's own default parameters; slip is the contact's sliding speed (m/s) times a slip coefficient.
	private static FrictionCurve tyre = new FrictionCurve (new Vector4 (0.714f, 1.4f, 1.0f, -0.2f));

	private float omega;			// spin, rad/s
	private float travel;
	private bool grounded;
	private RaycastHit groundHit;

	public float RPM {
		get { return omega * 60f / (2f * Mathf.PI); }
	}

	// Current extension of the suspension: 0 fully compressed, suspensionTravel hanging free.
	public float SuspensionTravel {
		get { return travel; }
	}

	public bool GetGroundHit (out RaycastHit hit)
	{
		hit = groundHit;
		return grounded;
	}

	void FixedUpdate ()
	{
		if (rigidBody == null)
			return;
		float dt = Time.fixedDeltaTime;
		float inertia = 0.5f * mass * radius * radius;
		grounded = Physics.Raycast (transform.position, -transform.up, out groundHit, radius + suspensionTravel);
		if (!grounded) {
			travel = suspensionTravel;
			omega = Spin (0, 0, inertia, dt);
			return;
		}
		travel = Mathf.Max (0, groundHit.distance - radius);
		Vector3 n = groundHit.normal;
		Vector3 p = groundHit.point;
		Vector3 v = rigidBody.GetPointVelocity (p);

		// Spring and damper: compression from the hanging position, its speed from the contact's approach.
		float compression = radius + suspensionTravel - groundHit.distance;
		float load = springRate * compression + springPreload - damping * Vector3.Dot (v, n);
		if (load < 0)
			load = 0;

		Vector3 fwd = Vector3.Cross (transform.right, n).normalized;
		Vector3 side = Vector3.Cross (n, fwd);
		float vLong = Vector3.Dot (v, fwd);
		float vLat = Vector3.Dot (v, side);

		// Sideways: the curve on the sliding speed, at most what stops the load's share of the body in one step.
		float fy = sidewayFrictionCoef * load * tyre.GetFriction (vLat * sidewaySlipCoef);
		fy = -Mathf.Sign (vLat) * Mathf.Min (fy, Mathf.Abs (vLat) / dt * load / 9.81f);

		// Along: the curve's secant at the present slip, c (N per m/s), taken as a damper on the slip
		// so the light wheel's spin is stepped implicitly and cannot swing past rolling.
		float s = Mathf.Max (0.01f, Mathf.Abs ((omega * radius - vLong) * forwardSlipCoef));
		float c = forwardFrictionCoef * load * tyre.GetFriction (s) / s * forwardSlipCoef;
		omega = Spin (c * radius * radius, c * radius * vLong, inertia, dt);
		float fx = c * (omega * radius - vLong);

		rigidBody.AddForceAtPosition (n * load + fwd * fx + side * fy, p);
	}

	// One implicit step of I dw/dt = axisTorque - brake + b - k w, where b - k w is the ground's torque;
	// the brake holds the wheel still while it is stronger than the rest.
	private float Spin (float k, float b, float inertia, float dt)
	{
		float rest = axisTorque + b;
		if (omega == 0 && Mathf.Abs (rest) <= axisBrake)
			return 0;
		float brake = omega > 0 ? axisBrake : omega < 0 ? -axisBrake : Mathf.Sign (rest) * axisBrake;
		float w = (inertia * omega / dt + rest - brake) / (inertia / dt + k);
		if (w * omega < 0 && Mathf.Abs (rest) <= axisBrake)
			w = 0;
		return w;
	}
}
