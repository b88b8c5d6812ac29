/*
 * Holds one wheel's visual-effect state: collider and skidmark offsets, velocities, and skidmark
 * and smoke timing. The constructor zeroes the vectors, sets lastSkidmark to −1 and records the
 * current Time.time as skidSmokeTime.
 */
using System;
using UnityEngine;

[Serializable]
public class WheelVisualData
{
    public float colliderOffset;
    public float skidmarkOffset;
    public Vector3 wheelVelocity;
    public Vector3 groundSpeed;
    public int lastSkidmark;
    public float skidmarkTime;
    public float skidSmokeTime;
    public Vector3 skidSmokePos;
    public float skidSmokeIntensity;

    public WheelVisualData()
    {
        wheelVelocity = Vector3.zero;
        groundSpeed = Vector3.zero;
        lastSkidmark = -1;
        skidSmokeTime = Time.time;
        skidSmokePos = Vector3.zero;
    }
}
