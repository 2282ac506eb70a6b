/*
 * Stand-in for TOD_Sky, the sky dome component of the Time of Day asset, as MainMenu.cs,
 * ImportMenu.cs and LookAtCamera.cs use it: they only move and scale its transform.
 * The asset's TOD_*Type enums are in src/.
 */
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
}
