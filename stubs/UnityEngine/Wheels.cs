// Stand-in for the Unity engine's wheel and joint components: plain objects that keep what is set on them
// (the game drives its wheels with UniversalWheel; nothing here solves joints).
namespace UnityEngine
{
	public struct JointSpring
	{
		public float spring, damper, targetPosition;
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point, normal;
		public float force;
	}

	public class WheelCollider : Collider
	{
		public float radius, suspensionDistance, motorTorque, brakeTorque, steerAngle, mass = 1, rpm;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
	}

	public enum ConfigurableJointMotion { Locked, Limited, Free }
	public enum JointDriveMode { None, Position, Velocity, PositionAndVelocity }

	public struct SoftJointLimit
	{
		public float limit;
	}

	public struct JointDrive
	{
		public JointDriveMode mode;
		public float positionSpring, positionDamper, maximumForce;
	}

	public class ConfigurableJoint : Component
	{
		public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
		public SoftJointLimit linearLimit;
		public JointDrive yDrive;
	}

	// Stand-in for the Unity engine's GUITexture: a screen rectangle that keeps what is set on it.
	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
	}
}
