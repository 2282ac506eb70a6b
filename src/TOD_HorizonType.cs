/*
 * Horizon level choice: a static horizon, or one fixed at zero.
 */
using UnityEngine;

/// <summary>
/// Constant horizon level enum.
/// </summary>
public enum TOD_HorizonType
{
    Static,
    ZeroLevel,
};
