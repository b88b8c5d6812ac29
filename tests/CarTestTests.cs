using System.Linq;
using UnityEngine;
using Xunit;

// CarTest's keys, through the example's scene and frames.
public class CarTestTests
{
	static int samples(Scene scene) { return scene.dataTool.m_Graphs.Values.Sum(graph => graph.Data.Count); }

	[Fact]
	public void Key0StartsAndStopsRecording()
	{
		Scene scene = new Scene();
		scene.Command("Alpha0");
		Assert.Equal("PRG 2  WheelRR forward tire friction detailed", scene.dataTool.caption);
		scene.Command("wait 1");
		// 14 channels, one sample each per step
		Assert.Equal(14 * 50, samples(scene));
		// the step of the stopping key records before the key is read
		scene.Command("Alpha0");
		scene.Command("wait 1");
		Assert.Equal(14 * 51, samples(scene));
	}

	[Fact]
	public void Key6CyclesThePrograms()
	{
		Scene scene = new Scene();
		scene.Command("Alpha6");
		Assert.Equal("PRG 3  WheelFR forward tire friction basic", scene.dataTool.caption);
		Assert.Equal(7, scene.dataTool.m_Graphs.Count);
		scene.Command("Alpha6");
		Assert.Equal("PRG 4  WheelFL sideways slip", scene.dataTool.caption);
		scene.Command("Alpha6");
		Assert.Equal("PRG 1  WheelFR forward tire friction detailed", scene.dataTool.caption);
		scene.Command("Alpha6");
		Assert.Equal("PRG 2  WheelRR forward tire friction detailed", scene.dataTool.caption);
	}

	[Fact]
	public void Key8PutsTheCarBackAtRestAndStopsRecording()
	{
		Scene scene = new Scene();
		Rigidbody car = scene.cars[0].rigidbody;
		scene.Command("axis Vertical 1");
		scene.Command("Alpha0");
		scene.Command("wait 1");
		scene.Command("Alpha8");
		Assert.Equal(scene.carTest.StartPoint.position, car.transform.position);
		Assert.Equal(Vector3.zero, car.velocity);
		Assert.Equal(Vector3.zero, car.angularVelocity);
		int recorded = samples(scene);
		scene.Command("wait 0.5");
		Assert.Equal(recorded, samples(scene));
	}

	[Fact]
	public void Key9PushesTheCarSideways()
	{
		Scene scene = new Scene();
		scene.Command("wait 0.5");
		Rigidbody car = scene.cars[0].rigidbody;
		Vector3 before = car.velocity;
		scene.Command("Alpha9");
		Assert.Equal(20, Vector3.Dot(car.velocity - before, car.transform.right), 0.2f);
	}

	[Fact]
	public void KeypadPansAndZoomsTheWindow()
	{
		Scene scene = new Scene();
		scene.Command("KeypadPlus");
		Assert.Equal(8.0f / 30, scene.dataTool.displayRect.x, 0.0001f);
		scene.Command("LeftControl KeypadPlus");
		Assert.Equal(7.8f, scene.dataTool.displayRect.width, 0.0001f);
		// panning left stops at zero
		scene.Command("KeypadMinus");
		scene.Command("KeypadMinus");
		Assert.Equal(0, scene.dataTool.displayRect.x);
		scene.Command("RightControl KeypadMinus");
		Assert.Equal(8, scene.dataTool.displayRect.width, 0.0001f);
		scene.Command("KeypadMultiply");
		Assert.Equal(-4 + 8.0f / 60, scene.dataTool.displayRect.y, 0.0001f);
		scene.Command("LeftControl KeypadMultiply");
		Assert.Equal(-4 + 8.0f / 60 + 0.4f, scene.dataTool.displayRect.yMin, 0.0001f);
		Assert.Equal(7.2f, scene.dataTool.displayRect.height, 0.0001f);
		scene.Command("KeypadDivide");
		Assert.Equal(-4 + 8.0f / 60 + 0.4f - 7.2f / 60, scene.dataTool.displayRect.y, 0.0001f);
		scene.Command("LeftControl KeypadDivide");
		Assert.Equal(8, scene.dataTool.displayRect.height, 0.0001f);
	}

	[Fact]
	public void Key7HidesThePaneAndShowsItFullScreenAndSmallInTurn()
	{
		Scene scene = new Scene();
		scene.Command("Alpha7");
		Assert.False(scene.dataTool.enabled);
		scene.Command("Alpha7");
		Assert.True(scene.dataTool.enabled);
		Assert.Equal(1024, scene.dataTool.GuiWidth);
		Assert.True(scene.dataTool.showDotGrid);
		scene.Command("Alpha7");
		Assert.False(scene.dataTool.enabled);
		scene.Command("Alpha7");
		Assert.True(scene.dataTool.enabled);
		Assert.Equal(512, scene.dataTool.GuiWidth);
		Assert.False(scene.dataTool.showDotGrid);
	}

	[Fact]
	public void FollowsTheSelectedCarAndReleasesTheOldOne()
	{
		Scene scene = new Scene();
		scene.carTest.ServiceMode = true;
		scene.carTest.FreezeRotation = true;
		scene.Command("Alpha0");
		Assert.True(scene.cars[0].serviceMode);
		Assert.True(scene.cars[0].rigidbody.freezeRotation);
		scene.Command("wait 0.2");
		scene.Command("select 1");
		scene.Command("wait 0.2");
		Assert.False(scene.cars[0].serviceMode);
		Assert.False(scene.cars[0].rigidbody.freezeRotation);
		Assert.True(scene.cars[1].serviceMode);
		Assert.True(scene.cars[1].rigidbody.freezeRotation);
		// the new car ends the recording
		Assert.Equal(14 * 10, samples(scene));
	}

	[Fact]
	public void DisablingCarTestReleasesItsCar()
	{
		Scene scene = new Scene();
		scene.carTest.ServiceMode = true;
		scene.carTest.FreezeRotation = true;
		scene.Command("wait 0.1");
		scene.carTest.enabled = false;
		Assert.False(scene.cars[0].serviceMode);
		Assert.False(scene.cars[0].rigidbody.freezeRotation);
	}
}
