/*
 * Gives keyboard controls to reset, push and inspect the car that CarMain reports as selected, and
 * records that car's tire values as graphs in the GUIDataTool on the same object. FixedUpdate
 * follows the selected car: it turns service mode off on the car it leaves and applies ServiceMode
 * and FreezeRotation to the new one. While recording, FixedUpdate calls the RecordData_PRG method
 * picked by m_program and scrolls the graph's time window. The matching SetupData_PRG method must
 * run first, because it sets m_Wheel and defines the channels the record method fills.
 * StartRecording does this through SetupProgram.
 */
using UnityEngine;
using System;

[System.Serializable]
[RequireComponent(typeof(GUIDataTool))]
public class CarTest : MonoBehaviour
{
	/// <summary>
	/// Position and rotation that key 8 moves the car back to.
	/// </summary>
	public Transform StartPoint;
	/// <summary>
	/// Velocity change along the car's right axis that key 9 applies; ForceMode.VelocityChange
	/// makes it independent of the car's mass.
	/// </summary>
	public float ImpulseVelocity = 20.0f;
	/// <summary>
	/// Applied to each newly selected car in FixedUpdate; set back to false when the car is
	/// deselected or this component is disabled.
	/// </summary>
	public bool ServiceMode;
	public bool FreezeRotation;
	public GUIStyle Style = new GUIStyle();
	/// <summary>
	/// The graph is redrawn once every redrawInterval recorded fixed steps; with 10 that is steps
	/// 0, 10, 20 and so on.
	/// </summary>
	public int redrawInterval = 10;

	private CarMain m_CarMain;
	private CarControl m_Car;
    private CarWheel m_Wheel;
	/// <summary>
	/// Program index 0..3 that chooses the setup and record pair; key 6 steps through it.
	/// </summary>
	private int m_program = 1;
	[System.NonSerialized]
	private static int s_programCount = 4;
	private bool m_bRecording = false;
	/// <summary>
	/// Time.fixedTime when recording started; the record methods subtract it so the graph's x axis
	/// is seconds since the start.
	/// </summary>
	private float m_timeStart;
	private GUIDataTool m_DataTool = null;
	private int m_redrawCount = 0;
	/// <summary>
	/// Flipped only when the graph is being shown, so each time key 7 shows the graph it alternates
	/// between the large and small layout.
	/// </summary>
	private bool m_bShowFullScreenGraph = false;

	public Vector2 scrollPosition;

	// Use this for initialization
	virtual public void Start () 
	{
		// FixedUpdate asks this component for the selected car every step.
		m_CarMain = GetComponent(typeof(CarMain)) as CarMain;
		m_DataTool = GetComponent(typeof(GUIDataTool)) as GUIDataTool;
	}

	// Update is called once per frame
	virtual public void Update () 
	{
		// Pushing each body by minus its own velocity as a VelocityChange sets linear and angular
		// motion to zero before it is moved to StartPoint; recording stops so the graph does not
		// show the jump.
		if(m_Car && Input.GetKeyDown(KeyCode.Alpha8)) // 8
		{
			// reset car
			m_Car.rigidbody.AddForce(-m_Car.rigidbody.velocity, ForceMode.VelocityChange);
			m_Car.rigidbody.AddTorque(-m_Car.rigidbody.angularVelocity, ForceMode.VelocityChange);
			m_Car.rigidbody.MovePosition(StartPoint.position);
			m_Car.rigidbody.MoveRotation(StartPoint.rotation);
			StopRecording();
		}

		if(Input.GetKeyDown(KeyCode.Alpha6)) // 6
		{
			// Goes 0, 1, 2, 3 and back to 0. Graphs are rebuilt right away only if a car is
			// selected; otherwise the new program takes effect when recording starts.
			++m_program; if(m_program >= s_programCount) m_program = 0; if(m_Car) SetupProgram(m_program);
		}
		if(m_Car && Input.GetKeyDown(KeyCode.Alpha9)) // 9
		{
			// impulse
			m_Car.rigidbody.AddForce(ImpulseVelocity * m_Car.transform.right, ForceMode.VelocityChange);
		}
		if(Input.GetKeyDown(KeyCode.Alpha0))
		{
			if(m_bRecording) StopRecording();
			else 
				 StartRecording();
		}

		// Ctrl switches the keypad keys from panning the graph window to zooming it.
		bool bCtrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);

		// GetKey repeats every frame while the key is held. With Ctrl the time window narrows by
		// 0.2 but not below 0.1; without it the window scrolls right by a thirtieth of its width,
		// for example 8 / 30 ≈ 0.27 s.
		if(m_DataTool.enabled && Input.GetKey(KeyCode.KeypadPlus))
		{
			if(bCtrl) m_DataTool.displayRect.width = Mathf.Max(m_DataTool.displayRect.width - 0.2f, 0.1f);
			else m_DataTool.displayRect.x = m_DataTool.displayRect.x + m_DataTool.displayRect.width/30.0f;
			m_DataTool.Redraw();
		}
		if(m_DataTool.enabled && Input.GetKey(KeyCode.KeypadMinus))
		{
			// Widens the window by 0.2, or scrolls it left while keeping x at 0 or more.
			if(bCtrl) m_DataTool.displayRect.width = m_DataTool.displayRect.width + 0.2f;
			else m_DataTool.displayRect.x = Mathf.Max(m_DataTool.displayRect.x - m_DataTool.displayRect.width/30.0f, 0.0f);
			m_DataTool.Redraw();
		}
		if(m_DataTool.enabled && Input.GetKey(KeyCode.KeypadMultiply))
		{
			if(bCtrl)
			{
				// Each press takes 0.4 off each end, and only while the height is above 0.9, so
				// the height stays above 0.1; for example 1.0 becomes 0.2, which stops further
				// shrinking.
				if(m_DataTool.displayRect.height > 0.9f)
				{
					m_DataTool.displayRect.yMin = m_DataTool.displayRect.yMin + 0.4f;
					m_DataTool.displayRect.yMax = m_DataTool.displayRect.yMax - 0.4f;
				}
			}
			else m_DataTool.displayRect.y = m_DataTool.displayRect.y + m_DataTool.displayRect.height/60.0f;
			m_DataTool.Redraw();
		}
		if(m_DataTool.enabled && Input.GetKey(KeyCode.KeypadDivide))
		{
			if(bCtrl)
			{
				// Grows the vertical range by 0.4 at each end with no limit; without Ctrl the view
				// moves down by a sixtieth of its height.
				m_DataTool.displayRect.yMin = m_DataTool.displayRect.yMin - 0.4f;
				m_DataTool.displayRect.yMax = m_DataTool.displayRect.yMax + 0.4f;
			}
			else m_DataTool.displayRect.y = m_DataTool.displayRect.y - m_DataTool.displayRect.height/60.0f;
			m_DataTool.Redraw();
		}
		if(Input.GetKeyDown(KeyCode.Alpha7))
		{
			// The layout is chosen only while the graph is hidden, just before it is enabled.
			if(!m_DataTool.enabled)
			{
				m_bShowFullScreenGraph = !m_bShowFullScreenGraph;
				if(m_bShowFullScreenGraph)
				{
					m_DataTool.GuiPosX = 8;
					m_DataTool.GuiPosY = 8;
					m_DataTool.GuiWidth = 1024;
					m_DataTool.GuiHeight = 512;
					m_DataTool.GuiAlpha = 0.95f;
					m_DataTool.showDotGrid = true;
					m_DataTool.showDotValues = true;
				}
				else
				{
					m_DataTool.GuiPosX = 450;
					m_DataTool.GuiPosY = 8;
					m_DataTool.GuiWidth = 512;
					m_DataTool.GuiHeight = 256;
					m_DataTool.GuiAlpha = 0.7f;
					m_DataTool.showDotGrid = false;
					m_DataTool.showDotValues = false;
				}
			}
			m_DataTool.enabled = !m_DataTool.enabled; // must be last in the pane
		}
	}

	/// <summary>
	/// Service mode and frozen rotation are always set together for one car.
	/// </summary>
	void SetServiceMode(CarControl Car, bool serviceMode, bool freezeRotation)
	{
		Car.serviceMode = serviceMode;
		Car.rigidbody.freezeRotation = freezeRotation;
	}

	virtual public void OnDisable()
	{
		// Leaves the selected car in normal mode when this harness stops running.
		if(m_Car) SetServiceMode(m_Car, false, false);
	}

	/// <summary>
	/// Binds m_Wheel and defines 14 channels. The scale factors in the labels match those used in
	/// RecordData_PRG_Wheel, so the curves share one vertical axis. Channel 10 is defined but
	/// hidden. Returns the caption text.
	/// </summary>
	virtual public String SetupData_PRG_Wheel(CarWheel Wheel)
	{
		m_Wheel = Wheel;
		m_DataTool.SetGraphInfo(4, "static ratio", Color.white * 0.5f, true);
		m_DataTool.SetGraphInfo(10, "normalized fRatio", Color.cyan * 0.5f);
		m_DataTool.SetGraphInfo(15, "load mass * 0.01", Color.blue * 0.75f);
		m_DataTool.SetGraphInfo(16, "tire fRatio", Color.green * 0.5f);
		m_DataTool.SetGraphInfo(5, "f0 (from torque)", new Color(1,0.5f,0));
		m_DataTool.SetGraphInfo(6, "fStop (speed match)", Color.red * 0.5f);
		m_DataTool.SetGraphInfo(7, "fT = f0 + fStop", Color.white);
		m_DataTool.SetGraphInfo(11, "Torque feedback * 0.005", Color.Lerp(Color.red, Color.white, 0.5f));
		m_DataTool.SetGraphInfo(8, "Torque * 0.005", Color.red);
		m_DataTool.SetGraphInfo(9, "Angular velocity * radius", Color.Lerp(Color.blue, Color.white, 0.5f));
		m_DataTool.SetGraphInfo(3, "fRatio", Color.magenta);
		m_DataTool.SetGraphInfo(2, "Slip", Color.cyan);
		m_DataTool.SetGraphInfo(1, "Speed", Color.yellow);
		m_DataTool.SetGraphInfo(0, "Tire force * 0.001", Color.green);
		m_DataTool.SetGraphVisible(10, false); 
		return m_Wheel.gameObject.name + " forward tire friction detailed";
	}

	virtual public float RecordData_PRG_Wheel()
	{
		// Elapsed seconds since StartRecording; the value is also returned so FixedUpdate can
		// scroll the window.
		float fTime = Time.time - m_timeStart;
		CarWheelState wheelState = m_Wheel.getState();
		CarWheelDebugData wheelData = m_Wheel.getDebugData();
		m_DataTool.AddValue(0, fTime, wheelState.forwardForce * 0.001f);
		m_DataTool.AddValue(1, fTime, wheelState.forwardVelocity);
		m_DataTool.AddValue(2, fTime, wheelData.v);
		m_DataTool.AddValue(3, fTime, wheelState.forceRatio.y);
		m_DataTool.AddValue(4, fTime, wheelData.uS);
		m_DataTool.AddValue(5, fTime, wheelData.f0);
		m_DataTool.AddValue(6, fTime, wheelData.fStop);
		m_DataTool.AddValue(7, fTime, wheelData.f0 + wheelData.fStop);
		// Shows 0 while the axle torque is flagged as friction torque.
		m_DataTool.AddValue(8, fTime, wheelState.isFrictionTorque ? 0 : wheelState.axleTorque * 0.005f);
		m_DataTool.AddValue(11, fTime, wheelData.TReturn * 0.005f);
		m_DataTool.AddValue(9, fTime, wheelState.angularVelocity * m_Wheel.getWheelRadius());
		m_DataTool.AddValue(10, fTime, wheelState.forceRatioP);
		m_DataTool.AddValue(15, fTime, wheelState.loadMass * 0.01f);
		// Plotted as 0 when the wheel is not grounded, instead of forward force divided by load
		// force.
		m_DataTool.AddValue(16, fTime, wheelState.grounded ? wheelState.forwardForce / wheelState.loadForce : 0);
		return fTime;
	}

	// graphs for different program modes
	virtual public String SetupData_PRG0() { return SetupData_PRG_Wheel(m_Car.WheelFR); }
	virtual public String SetupData_PRG1() { return SetupData_PRG_Wheel(m_Car.WheelRR); }
	virtual public float RecordData_PRG0() { return RecordData_PRG_Wheel(); }
	virtual public float RecordData_PRG1() { return RecordData_PRG_Wheel(); }

	/// <summary>
	/// A smaller set of front-right channels than PRG0 uses, on different channel numbers.
	/// </summary>
	virtual public String SetupData_PRG2()
	{
		m_Wheel = m_Car.WheelFR;
		m_DataTool.SetGraphInfo(10, "static ratio", Color.white * 0.5f, true);
		m_DataTool.SetGraphInfo(11, "normalized fRatio", Color.cyan * 0.5f);
		m_DataTool.SetGraphInfo(0, "Speed", Color.yellow);
		m_DataTool.SetGraphInfo(1, "Angular velocity * radius", Color.Lerp(Color.blue, Color.white, 0.5f));
		m_DataTool.SetGraphInfo(2, "f0 (from torque)", new Color(1,0.5f,0));
		m_DataTool.SetGraphInfo(3, "Slip", Color.cyan);
		m_DataTool.SetGraphInfo(5, "Tire force * 0.001", Color.green);
		return m_Wheel.gameObject.name + " forward tire friction basic";
	}

	virtual public float RecordData_PRG2()
	{
		float fTime = Time.time - m_timeStart;
		CarWheelState wheelState = m_Wheel.getState();
		CarWheelDebugData wheelData = m_Wheel.getDebugData();
		m_DataTool.AddValue(0, fTime, wheelState.forwardVelocity);
		m_DataTool.AddValue(1, fTime, wheelState.angularVelocity * m_Wheel.getWheelRadius());
		m_DataTool.AddValue(2, fTime, wheelData.f0);
		m_DataTool.AddValue(3, fTime, wheelData.v);
		m_DataTool.AddValue(5, fTime, wheelState.forwardForce * 0.001f);
		m_DataTool.AddValue(10, fTime, wheelData.uS);
		m_DataTool.AddValue(11, fTime, wheelState.forceRatioP);
		return fTime;
	}

	virtual public String SetupData_PRG3()
	{
		m_Wheel = m_Car.WheelFL;
		m_DataTool.SetGraphInfo(0, "Slip angle", Color.yellow * 0.25f);
		m_DataTool.SetGraphInfo(1, "WheelHit.sidewaysSlip", Color.cyan * 0.5f);
		m_DataTool.SetGraphInfo(2, "sideways velocity", Color.cyan);
		m_DataTool.SetGraphInfo(15, "combined a", new Color(1.0f, 0.25f, 0.0f));
		m_DataTool.SetGraphInfo(16, "combined p", new Color(1.0f, 0.65f, 0.0f));
		m_DataTool.SetGraphInfo(5, "static ratio", Color.white * 0.5f, true);
		m_DataTool.SetGraphInfo(6, "static to-stop ratio", Color.red * 0.5f);
		m_DataTool.SetGraphInfo(7, "sideways force ratio", Color.magenta);
		m_DataTool.SetGraphInfo(10, "load force * 0.001", Color.blue * 0.75f);
		m_DataTool.SetGraphInfo(11, "sideways force * 0.001", Color.green);
		return m_Wheel.gameObject.name + " sideways slip";
	}

	virtual public float RecordData_PRG3()
	{
		float fTime = Time.time - m_timeStart;
		CarWheelState wheelState = m_Wheel.getState();
		CarWheelDebugData wheelData = m_Wheel.getDebugData();
		float slipAngle = (new Vector2(wheelState.sidewaysVelocity, wheelState.forwardVelocity).magnitude <= 0.1f?
						   0 : Mathf.Atan2(wheelState.sidewaysVelocity, wheelState.forwardVelocity) * Mathf.Rad2Deg * 0.25f);
		m_DataTool.AddValue(0, fTime, slipAngle * -1);
		m_DataTool.AddValue(1, fTime, wheelState.Hit.sidewaysSlip * -1);
		m_DataTool.AddValue(2, fTime, wheelState.sidewaysVelocity * -1);
		m_DataTool.AddValue(15, fTime, wheelState.forceRatioA);
		m_DataTool.AddValue(16, fTime, wheelState.forceRatioP);
		m_DataTool.AddValue(5, fTime, wheelData.staticLimit);
		m_DataTool.AddValue(6, fTime, wheelData.sidewaysStaticForceRatio * -1);
		m_DataTool.AddValue(7, fTime, wheelState.forceRatio.x);
		m_DataTool.AddValue(10, fTime, wheelState.loadForce * 0.001f);
		m_DataTool.AddValue(11, fTime, wheelState.sidewaysForce * 0.001f);
		return fTime;
	}

	virtual public void FixedUpdate()
	{
		CarControl Car = m_CarMain.getSelectedCar();
		// When the selection changes, the previous car is restored and recording stops, because
		// m_Wheel belongs to the old car. Then the settings are applied to the new car.
		if(m_Car != Car)
		{
			if(m_Car) SetServiceMode(m_Car, false, false);
			StopRecording();
			m_Car = Car;
			if(m_Car) SetServiceMode(m_Car, ServiceMode, FreezeRotation);
		}

		if(!m_Car) return;

		if(m_bRecording)
		{
			// capture data
			float fTime = 0.0f;
			switch(m_program)
			{
			case 0: fTime = RecordData_PRG0(); break;
			case 1: fTime = RecordData_PRG1(); break;
			case 2: fTime = RecordData_PRG2(); break;
			case 3: fTime = RecordData_PRG3(); break;
			}
			// redraw - cycle the time window for smooth data transitions
			float xvisible = m_DataTool.displayRect.x + m_DataTool.displayRect.width * 0.9f;
			// The count is incremented after the test, so the first recorded sample always
			// triggers a redraw.
			if((m_redrawCount++ % redrawInterval) == 0) // adjust the draw rate to adjust for debug overhead
			{
				if(fTime > xvisible) m_DataTool.displayRect.x = fTime - m_DataTool.displayRect.width * 0.9f;
				m_DataTool.Redraw();
			}
		}
	}

	virtual public void SetupProgram(int prg)
	{
		String capt = null;
		// Clears earlier channels and resets the window to 0..8 s before the program defines its
		// own channels.
		m_DataTool.DeleteAllGraphs();
		m_DataTool.displayRect.xMin = 0.0f;
		m_DataTool.displayRect.xMax = 8.0f;
		switch(prg)
		{
		case 0: capt = SetupData_PRG0(); break;
		case 1: capt = SetupData_PRG1(); break;
		case 2: capt = SetupData_PRG2(); break;
		case 3: capt = SetupData_PRG3(); break;
		}
		// The program number shown is one-based, for example "PRG 2 …" for m_program 1.
		m_DataTool.caption = String.Format("PRG {0}  {1}", prg+1, capt);
	}
	virtual public void StartRecording()
	{
		// Without a car there are no wheels to sample, so recording does not start.
		if(!m_Car) return;
		SetupProgram(m_program);
		m_bRecording = true;
		// Sets the time base that each record method subtracts from the current time.
		m_timeStart = Time.fixedTime;
		m_redrawCount = 0;
	}
	virtual public void StopRecording()
	{
		// Calling this when not recording does nothing, so the car-switch and reset paths can call
		// it every time.
		if(!m_bRecording) return;
		m_bRecording = false;
		m_DataTool.Redraw();
	}

	virtual public void OnGUI()
	{
	}

}
