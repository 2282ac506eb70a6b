/*
 * Lists the cloud rendering quality settings: Fastest, Density and Bumped.
 */
using UnityEngine;

/// <summary>
/// Cloud quality enum.
/// </summary>
public enum TOD_CloudQualityType
{
    Fastest,
    Density,
    Bumped,
};
