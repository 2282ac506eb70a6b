/*
 * Cloud cover presets ranging from none through overcast, plus a custom option.
 */
using UnityEngine;

/// <summary>
/// Cloud type enum.
/// </summary>
public enum TOD_CloudType
{
    Custom,
    None,
    Few,
    Scattered,
    Broken,
    Overcast,
};
