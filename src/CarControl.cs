using UnityEngine;

public class CarControl : MonoBehaviour
{
	public CarWheel WheelFL;
	public CarWheel WheelFR;
	public CarWheel WheelRL;
	public CarWheel WheelRR;
	public bool serviceMode;
	public float maxMotorTorque = 600.0f;
	public float maxBrakeTorque = 1500.0f;

	virtual public void FixedUpdate()
	{
		// The Vertical axis drives the rear wheels above zero and brakes all four below zero.
		float input = Input.GetAxis("Vertical");
		float motor = Mathf.Max(input, 0) * maxMotorTorque;
		float brake = Mathf.Max(-input, 0) * maxBrakeTorque;
		WheelFL.setTorque(0, brake);
		WheelFR.setTorque(0, brake);
		WheelRL.setTorque(motor, brake);
		WheelRR.setTorque(motor, brake);
	}
}
