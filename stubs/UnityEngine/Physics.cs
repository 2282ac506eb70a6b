// Stand-in for the Unity engine's physics: Rigidbody integrates the forces and torques added to it each fixed step;
// colliders are boxes in world space that Physics.Raycast tests. Contacts only: a body whose colliders overlap a
// collider of an object without a Rigidbody gets OnCollisionEnter/OnCollisionStay and is stopped at that surface.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Forces and torques gathered by the AddForce calls are applied and cleared by Step, which
	/// moves the body and then resolves its box contacts.
	/// </summary>
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
		public bool useGravity = true, isKinematic;
		public Vector3 velocity, angularVelocity;
		public Quaternion inertiaTensorRotation = Quaternion.identity;
		/// <summary>
		/// Unless a tensor is set, a unit cube's inertia scaled by mass is used, and the centre of
		/// mass defaults to the transform's origin, while Unity derives both from the colliders.
		/// </summary>
		Vector3 com, tensor = new Vector3 (1, 1, 1) / 6f;
		bool comSet, tensorSet;
		Vector3 force, torque;
		bool touching;

		public Vector3 centerOfMass { get { return com; } set { com = value; comSet = true; } }
		public Vector3 inertiaTensor { get { return tensorSet ? tensor : tensor * mass; } set { tensor = value; tensorSet = true; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint (com); } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce (Vector3 f) { AddForce (f, ForceMode.Force); }
		public void AddForce (Vector3 f, ForceMode mode)
		{
			if (mode == ForceMode.Force)
				force += f;
			else if (mode == ForceMode.Acceleration)
				force += f * mass;
			else if (mode == ForceMode.Impulse)
				velocity += f / mass;
			else
				velocity += f;
		}
		public void AddForce (float x, float y, float z) { AddForce (new Vector3 (x, y, z)); }
		public void AddRelativeForce (Vector3 f) { AddForce (transform.TransformDirection (f)); }
		public void AddRelativeTorque (Vector3 t) { torque += transform.TransformDirection (t); }
		public void AddForceAtPosition (Vector3 f, Vector3 p) { AddForceAtPosition (f, p, ForceMode.Force); }
		public void AddForceAtPosition (Vector3 f, Vector3 p, ForceMode mode)
		{
			AddForce (f, mode);
			Vector3 t = Vector3.Cross (p - worldCenterOfMass, f);
			if (mode == ForceMode.Force)
				torque += t;
			else
				angularVelocity += TensorSolve (t) * (mode == ForceMode.Impulse ? 1 : mass);
		}
		public Vector3 GetPointVelocity (Vector3 p) { return velocity + Vector3.Cross (angularVelocity, p - worldCenterOfMass); }

		// World torque divided by the inertia tensor, in its principal frame.
		Vector3 TensorSolve (Vector3 t)
		{
			Quaternion r = rotation * inertiaTensorRotation;
			Vector3 lt = Quaternion.Inverse (r) * t, i = inertiaTensor;
			return r * new Vector3 (lt.x / i.x, lt.y / i.y, lt.z / i.z);
		}

		internal void Step (float dt)
		{
			if (!isKinematic) {
				Vector3 acc = force / mass + (useGravity ? Physics.gravity : Vector3.zero);
				velocity = (velocity + acc * dt) * Mathf.Clamp01 (1 - drag * dt);
				angularVelocity = (angularVelocity + TensorSolve (torque) * dt) * Mathf.Clamp01 (1 - angularDrag * dt);
				if (angularVelocity.magnitude > maxAngularVelocity)
					angularVelocity = angularVelocity.normalized * maxAngularVelocity;
				Vector3 c = worldCenterOfMass;
				float w = angularVelocity.magnitude;
				Quaternion dq = w > 1e-9f ? Quaternion.AngleAxis (w * dt * Mathf.Rad2Deg, angularVelocity) : Quaternion.identity;
				Vector3 pos = transform.position;
				transform.rotation = (dq * transform.rotation).Normalized ();
				transform.position = c + velocity * dt + dq * (pos - c);
				Contacts ();
			}
			force = torque = Vector3.zero;
		}

		// Each of the body's colliders against each collider of an object without a Rigidbody: where their
		// boxes overlap, the contact's normal is the other box's face of least overlap; the body is moved
		// out along it and loses its speed into it, then hears of the contacts as Unity tells a body.
		void Contacts ()
		{
			var contacts = new List<ContactPoint> ();
			var statics = new List<Collider> ();
			foreach (GameObject go in PlayerLoop.objects)
				if (go.activeInHierarchy)
					foreach (Collider other in go.GetComponents<Collider> ())
						if (Solid (other) && other.attachedRigidbody == null)
							statics.Add (other);
			foreach (Collider mine in GetComponentsInChildren<Collider> (false)) {
				if (!Solid (mine) || mine.attachedRigidbody != this)
					continue;
				foreach (Collider other in statics) {
					Bounds a = mine.bounds, b = other.bounds;
					Vector3 lo = Vector3.Max (a.min, b.min), hi = Vector3.Min (a.max, b.max), n = Vector3.zero;
					float depth = float.MaxValue;
					for (int i = 0; i < 3; i++)
						if (hi [i] - lo [i] < depth) {
							depth = hi [i] - lo [i];
							n = Vector3.zero;
							n [i] = a.center [i] < b.center [i] ? -1 : 1;
						}
					if (depth < 0)
						continue;
					ContactPoint cp = new ContactPoint ();
					cp.point = (lo + hi) * 0.5f;
					cp.normal = n;
					cp.thisCollider = mine;
					cp.otherCollider = other;
					contacts.Add (cp);
					transform.position += n * depth;
					if (Vector3.Dot (velocity, n) < 0)
						velocity -= n * Vector3.Dot (velocity, n);
				}
			}
			bool was = touching;
			touching = contacts.Count > 0;
			if (!touching)
				return;
			Collision c = new Collision ();
			c.contacts = contacts.ToArray ();
			gameObject.SendMessage (was ? "OnCollisionStay" : "OnCollisionEnter", c, SendMessageOptions.DontRequireReceiver);
		}

		static bool Solid (Collider c)
		{
			return c.enabled && !c.isTrigger && !(c is WheelCollider);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent (); } }
		Rigidbody GetComponentInParent ()
		{
			for (Transform t = transform; t != null; t = t.parent) {
				Rigidbody rb = t.GetComponent<Rigidbody> ();
				if (rb != null)
					return rb;
			}
			return null;
		}
		internal virtual Bounds LocalBounds { get { return new Bounds (); } }

		// The world box around the local box.
		public Bounds bounds {
			get {
				Bounds lb = LocalBounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds b = new Bounds (m.MultiplyPoint3x4 (lb.center), Vector3.zero);
				for (int i = 0; i < 8; i++) {
					Vector3 e = lb.extents;
					b.Encapsulate (m.MultiplyPoint3x4 (lb.center + new Vector3 ((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				}
				return b;
			}
		}
		internal Bounds MeshBounds ()
		{
			MeshFilter mf = GetComponent<MeshFilter> ();
			return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds (Vector3.zero, Vector3.one);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override void Added () { Bounds b = MeshBounds (); center = b.center; size = b.size; }
		internal override Bounds LocalBounds { get { return new Bounds (center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override void Added ()
		{
			Bounds b = MeshBounds ();
			center = b.center;
			radius = Mathf.Max (b.extents.x, Mathf.Max (b.extents.y, b.extents.z));
		}
		internal override Bounds LocalBounds { get { return new Bounds (center, Vector3.one * radius * 2); } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override void Added () { MeshFilter mf = GetComponent<MeshFilter> (); sharedMesh = mf != null ? mf.sharedMesh : null; }
		internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds (); } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3 (0, -9.81f, 0);

		/// <summary>
		/// The default mask -1 hits every layer, unlike Unity's default, which leaves out the
		/// Ignore Raycast layer.
		/// </summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast (origin, direction, out hit, Mathf.Infinity, -1); }
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { return Raycast (origin, direction, out hit, maxDistance, -1); }
		/// <summary>
		/// Trigger colliders are always skipped, while Unity by default lets raycasts hit triggers.
		/// </summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit ();
			hit.distance = Mathf.Infinity;
			Ray ray = new Ray (origin, direction);
			foreach (GameObject go in PlayerLoop.objects.ToArray ()) {
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				foreach (Collider c in go.GetComponents<Collider> ()) {
					Bounds b = c.bounds;
					float d;
					// A ray that starts inside a box passes out of it: the box does not count.
					if (!c.enabled || c.isTrigger || b.Contains (origin) || !b.IntersectRay (ray, out d) || d > maxDistance || d >= hit.distance)
						continue;
					hit.distance = d;
					hit.point = ray.GetPoint (d);
					hit.collider = c;
					hit.normal = FaceNormal (b, hit.point);
				}
			}
			return hit.collider != null;
		}

		static Vector3 FaceNormal (Bounds b, Vector3 p)
		{
			Vector3 q = p - b.center, e = b.extents, n = Vector3.zero;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float gap = e [i] - Mathf.Abs (q [i]);
				if (gap < best) {
					best = gap;
					n = Vector3.zero;
					n [i] = Mathf.Sign (q [i]);
				}
			}
			return n;
		}

		/// <summary>
		/// Has no effect here, so the pair still collides, whereas Unity stops contacts between
		/// them.
		/// </summary>
		public static void IgnoreCollision (Collider a, Collider b) { }
	}
}
