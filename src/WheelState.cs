/*
 * Holds a wheel's per-step state and a separate set of debug values as public fields with no
 * behavior. Being Serializable, instances held in serialized fields of Unity objects can be saved
 * and shown in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class CarWheelState {
    public float axleTorque;
    public bool isFrictionTorque;
    public float angularVelocity;
    public bool grounded;
    public WheelHit Hit;
    /// <summary>
    /// suspensionTravel, surfaceNormal and surfaceRatio start at 1, while every other numeric field
    /// here starts at 0.
    /// </summary>
    public float suspensionTravel = 1;
    public float suspensionForce;
    public float surfaceNormal = 1;
    public Vector3 wheelForward;
    public Vector3 wheelRight;
    public float forwardVelocity;
    public float sidewaysVelocity;
    public float loadMass;
    public float loadForce;
    public float externalForce;
    public float surfaceRatio = 1;
    public float forwardSurfaceForce;
    public float sidewaysSurfaceForce;
    public float forwardForce;
    public float sidewaysForce;
    public Vector2 forceRatio;
    public float forceRatioS;
    public float forceRatioA;
    public float forceRatioP;
}

[Serializable]
public class CarWheelDebugData {
    public float f0;
    public float fStop;
    public float v;
    public float uS;
    public float staticLimit;
    public float sidewaysStaticForceRatio;
    public float effectiveTorque;
    public float TReturn;
}
