/*
 * Chooses the color space: detected automatically, or forced to linear or gamma.
 */
using UnityEngine;

/// <summary>
/// Color space detection enum.
/// </summary>
public enum TOD_ColorSpaceDetection
{
    Auto,
    Linear,
    Gamma,
};
