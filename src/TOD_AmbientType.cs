/*
 * Selects how ambient light is supplied: none, flat color, gradient or spherical.
 */
using UnityEngine;

/// <summary>
/// Ambient type enum.
/// </summary>
public enum TOD_AmbientType
{
    None,
    Color,
    Gradient,
    Spherical,
};
