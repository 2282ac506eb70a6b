/*
 * Stand-in for UnityStandardAssets.Water.Water, the reflective water of Unity's Standard Assets,
 * as EnableWaterScript.cs and WorldControl.cs use it: they only switch it on and off (enabled).
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
	public class Water : MonoBehaviour
	{
	}
}
