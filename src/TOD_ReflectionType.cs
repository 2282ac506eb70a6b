/*
 * Reflection source choice: no reflections at all, or a cubemap.
 */
using UnityEngine;

/// <summary>
/// Reflection type enum.
/// </summary>
public enum TOD_ReflectionType
{
    None,
    Cubemap,
};
