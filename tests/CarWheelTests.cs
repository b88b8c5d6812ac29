using UnityEngine;
using Xunit;

// The car of the example's scene: 1500 kg on four wheels of radius 0.35 m and inertia 1.2, 600 Nm
// on each rear wheel at full throttle, 1500 Nm of brake on each wheel.
public class CarWheelTests
{
	static Scene settled()
	{
		Scene scene = new Scene();
		scene.Wait(0.5f);
		return scene;
	}

	[Fact]
	public void ThrottlePushesTheCarForwardAndSpinsTheDrivenWheel()
	{
		Scene scene = settled();
		CarControl car = scene.cars[0];
		scene.Command("axis Vertical 1");
		scene.Wait(1);
		// 2 * 600 / 0.35 N on 1500 kg is 2.29 m/s^2
		Assert.InRange(car.rigidbody.velocity.z, 2.1f, 2.3f);
		CarWheelState rear = car.WheelRR.getState();
		Assert.Equal(600, rear.axleTorque);
		Assert.InRange(rear.forwardForce, 1600, 1715);
		Assert.Equal(rear.forwardVelocity, rear.angularVelocity * 0.35f, 0.05f);
		Assert.Equal(0, car.WheelFR.getState().axleTorque);
	}

	[Fact]
	public void BrakeStopsTheWheelAsAFrictionTorque()
	{
		Scene scene = settled();
		CarControl car = scene.cars[0];
		scene.Command("axis Vertical 1");
		scene.Wait(2);
		scene.Command("axis Vertical -1");
		for(int i = 0; i < 100; i++)
		{
			scene.Frame();
			Assert.True(car.WheelFL.getState().angularVelocity >= 0, "the brake reversed the wheel");
			Assert.True(car.WheelFL.getState().isFrictionTorque);
		}
		Assert.Equal(0, car.WheelFL.getState().angularVelocity);
		Assert.InRange(car.rigidbody.velocity.z, -0.05f, 0.05f);
		// at rest the brake gives no force
		Assert.InRange(car.WheelFL.getState().forwardForce, -50, 50);
	}

	[Fact]
	public void SlidingWheelGetsAForceAgainstTheSlide()
	{
		Scene scene = settled();
		CarControl car = scene.cars[0];
		car.rigidbody.velocity = new Vector3(5, 0, 0);
		scene.Frame();
		CarWheelState wheel = car.WheelFL.getState();
		Assert.True(wheel.sidewaysVelocity > 4);
		// the lateral curve at the demand to stop the slide within the step
		float x = -car.WheelFL.getDebugData().sidewaysStaticForceRatio;
		Assert.Equal(-car.WheelFL.m_Lateral.Evaluate(x), wheel.sidewaysForce / wheel.loadForce, 0.01f);
		// the slide ends; the body still rolls back
		scene.Wait(1);
		Assert.InRange(car.WheelFL.getState().sidewaysVelocity, -0.05f, 0.05f);
	}

	[Fact]
	public void WheelInTheAirGivesNoForceAndSpinsFree()
	{
		Scene scene = settled();
		CarControl car = scene.cars[0];
		scene.Command("axis Vertical 1");
		car.transform.position = new Vector3(0, 5, 0);
		scene.Frame();
		float spin = car.WheelRR.getState().angularVelocity;
		scene.Frame();
		CarWheelState wheel = car.WheelRR.getState();
		Assert.False(wheel.grounded);
		Assert.Equal(0, wheel.forwardForce);
		Assert.Equal(0, wheel.sidewaysForce);
		// 600 * 0.02 / 1.2
		Assert.Equal(spin + 10, wheel.angularVelocity, 0.001f);
	}

	[Fact]
	public void ForceRatioIsNeverAboveTheCurvesAtTheDemand()
	{
		Scene scene = settled();
		CarControl car = scene.cars[0];
		scene.Command("axis Vertical 1");
		for(int i = 0; i < 200; i++)
		{
			// a slide sideways after a second of throttle
			if(i == 50) car.rigidbody.velocity += new Vector3(15, 0, 0);
			scene.Frame();
			foreach(CarWheel wheel in new[] { car.WheelFL, car.WheelFR, car.WheelRL, car.WheelRR })
			{
				CarWheelState state = wheel.getState();
				CarWheelDebugData data = wheel.getDebugData();
				float x = new Vector2(data.sidewaysStaticForceRatio, (data.f0 + data.fStop) / state.loadForce).magnitude;
				float curves = Mathf.Max(wheel.m_Longitudinal.Evaluate(x, 1, 1), wheel.m_Lateral.Evaluate(x, 1, 1));
				Assert.True(state.forceRatio.magnitude <= Mathf.Min(curves, x) + 1e-4f, "step " + i + ": " + state.forceRatio.magnitude + " above " + curves);
			}
		}
	}
}
