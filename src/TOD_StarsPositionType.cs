/*
 * Star field placement mode: kept static, or rotating, with no other choice.
 */
using UnityEngine;

/// <summary>
/// Stars position enum.
/// </summary>
public enum TOD_StarsPositionType
{
    Static,
    Rotating,
};
