/*
 * Mesh quality levels available: low, medium or high, with no custom option.
 */
using UnityEngine;

/// <summary>
/// Mesh quality enum.
/// </summary>
public enum TOD_MeshQualityType
{
    Low,
    Medium,
    High,
};
