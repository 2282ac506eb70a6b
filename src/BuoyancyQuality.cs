/*
 * Lists buoyancy quality presets: three fixed levels and a custom setting.
 */
using UnityEngine;

public enum BuoyancyQuality {
    Low,
    Medium,
    High,
    Custom
};
