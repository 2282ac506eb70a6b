/*
 * Moon placement: kept opposite the sun, or positioned realistically.
 */
using UnityEngine;

/// <summary>
/// Moon position enum.
/// </summary>
public enum TOD_MoonPositionType
{
    OppositeToSun,
    Realistic,
};
