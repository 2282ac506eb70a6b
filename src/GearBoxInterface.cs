/*
 * Contract for a gearbox that reports its driveshaft count, per-shaft RPM and torque, and throttle
 * position.
 */
using UnityEngine;

public interface GearBoxInterface {
    float getNumberOfDriveshafts();
    float getDriveshaftRPM(float shaftIdNumber, float rMI, float appliedTorque, float fdt);
    float getDriveshaftRPM (float shaftIdNumber);
    float getTorque(float shaftIdNumber);
    float getThrotPos() ;
}
