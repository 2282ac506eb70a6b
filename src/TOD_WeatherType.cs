/*
 * Weather presets: clear, storm, dust or fog, plus a custom setting.
 */
using UnityEngine;

/// <summary>
/// Weather type enum.
/// </summary>
public enum TOD_WeatherType
{
    Custom,
    Clear,
    Storm,
    Dust,
    Fog,
};
