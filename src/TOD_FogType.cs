/*
 * Fog mode choice: either no fog at all, or color fog.
 */
using UnityEngine;

/// <summary>
/// Fog type enum.
/// </summary>
public enum TOD_FogType
{
    None,
    Color,
};
