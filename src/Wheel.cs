/*
 * Groups per-wheel tire simulation values into three plain serializable containers: inputs with
 * intermediate values, results, and a force pair with three extra terms. None of them holds logic,
 * so any order of use is set by the code that fills them.
 */
using System;
using UnityEngine;

[Serializable]
class StateVars {
	// external input
	public float Torque;
	public bool brake;
	
	// state vars
	public float forwardVelocity;
	public float sidewaysVelocity;
	public float sidewaysSlip;
	
	// convenience variables
	public float forwardSurfaceForce;
	public float sidewaysSurfaceForce; 
	public float forwardGrip;
	public float sidewaysGrip;
	public float Fmax;
	public float loadMass;
	public float staticFriction;
	
	//rubber vars
	public float relaxationVelocity;
	public float transitionWindow;
	public float angularVelocity;
	
	public Vector2 forceRatio;
	public float s;
	public float a;
	public float p;
}

[Serializable]
class ResultVars {
	// external input (for convenience)
	public CombinedTireForce TireForce = new CombinedTireForce();
	public Vector2 forceRatio = Vector2.zero;
	public float Torque;
	
	// external input (for convenience)
	public bool brake;
	public float angularVelocity;
}

[Serializable]
class CombinedTireForce {
	public float forwardForce;
	public float sidewaysForce;
	public float s;
	public float a;
	public float p;
}
