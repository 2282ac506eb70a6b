/*
 * Stand-in for FluidVolume and FluidVolumeMessage of the water-volume (buoyancy) plug-in, as
 * Propeller1.cs and TileObject.cs use them. A volume's surface is the horizontal plane at its
 * transform's height.
 */
using UnityEngine;

public class FluidVolume : MonoBehaviour
{
	// The point straight above or below p on the surface plane.
	public Vector3 ProjectPointOntoSurface (Vector3 p)
	{
		return new Vector3 (p.x, transform.position.y, p.z);
	}
}

public class FluidVolumeMessage
{
	public FluidVolume fluidVolume;
}
