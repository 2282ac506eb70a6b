using UnityEngine;

//-----------------------------------------------------------------------
// [en] Class of physics for [ru] Класс физики для      - <sphere>
//-----------------------------------------------------------------------
public class PhysicsSphere : PhysicsWing
{
	/// <summary>
	/// Adds no behaviour of its own, so a sphere is simulated with the same physics as a wing.
	/// </summary>
	public PhysicsSphere() : base() {

	}
}
