// Does the engine's part for the scripts in src/: builds the scene in code, runs the frames and
// feeds the keys typed on standard input.
using UnityEngine;
using System;
using System.Globalization;

public class Scene
{
	public CarMain carMain;
	public CarTest carTest;
	public GUIDataTool dataTool;
	public CarControl[] cars = new CarControl[2];
	private bool m_bStarted = false;

	public Scene()
	{
		foreach(GameObject old in UnityEngine.Object.FindObjectsOfType<GameObject>()) UnityEngine.Object.Destroy(old);
		Time.time = Time.fixedTime = 0;
		Input.axes.Clear();
		GameObject start = new GameObject("StartPoint");
		start.transform.position = new Vector3(0, 0.55f, 0);
		GameObject main = new GameObject("Main");
		carMain = main.AddComponent<CarMain>();
		carTest = main.AddComponent<CarTest>();
		dataTool = main.GetComponent<GUIDataTool>();
		carTest.StartPoint = start.transform;
		for(int i = 0; i < cars.Length; i++) cars[i] = buildCar("Car" + i, new Vector3(5 * i, 0.55f, 0));
		carMain.SelectedCar = cars[0];
	}

	CarControl buildCar(String name, Vector3 position)
	{
		GameObject car = new GameObject(name);
		car.transform.position = position;
		car.AddComponent<Rigidbody>().mass = 1500;
		CarControl control = car.AddComponent<CarControl>();
		control.WheelFL = buildWheel(car, "WheelFL", -0.8f, 1.3f);
		control.WheelFR = buildWheel(car, "WheelFR", 0.8f, 1.3f);
		control.WheelRL = buildWheel(car, "WheelRL", -0.8f, -1.3f);
		control.WheelRR = buildWheel(car, "WheelRR", 0.8f, -1.3f);
		return control;
	}

	CarWheel buildWheel(GameObject car, String name, float x, float z)
	{
		GameObject wheel = new GameObject(name);
		wheel.transform.parent = car.transform;
		wheel.transform.localPosition = new Vector3(x, 0, z);
		CarWheel carWheel = wheel.AddComponent<CarWheel>();
		wheel.GetComponent<WheelCollider>().radius = 0.35f;
		return carWheel;
	}

	// One frame of one fixed step, with these keys down.
	public void Frame(params KeyCode[] keys)
	{
		if(!m_bStarted) send("Start");
		m_bStarted = true;
		Input.keys.UnionWith(keys);
		Time.frameCount++;
		Time.time = Time.fixedTime += Time.fixedDeltaTime;
		send("FixedUpdate");
		Physics.Simulate(Time.fixedDeltaTime);
		send("Update");
		send("OnGUI");
		Input.keys.Clear();
	}

	void send(String message)
	{
		foreach(MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if(behaviour.enabled) behaviour.SendMessage(message);
	}

	public void Wait(float seconds)
	{
		for(int i = Mathf.RoundToInt(seconds / Time.fixedDeltaTime); i > 0; i--) Frame();
	}

	public void Command(String line)
	{
		String[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float value = 0;
		bool bNumber = words.Length > 1 && float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		if(words.Length == 0) return;
		if(words[0] == "wait" && words.Length == 2 && bNumber) Wait(value);
		else if(words[0] == "axis" && words.Length == 3 && bNumber) Input.axes[words[1]] = value;
		else if(words[0] == "select" && words.Length == 2 && (value == 0 || value == 1) && bNumber) carMain.SelectedCar = cars[(int)value];
		else if(words[0] == "shot" && words.Length == 2) ScreenCapture.CaptureScreenshot(words[1]);
		else if(Array.TrueForAll(words, word => Enum.IsDefined(typeof(KeyCode), word))) Frame(Array.ConvertAll(words, Enum.Parse<KeyCode>));
		else Console.WriteLine("not a command: " + line);
	}

	// The end of input disables every script, as the engine does when it stops.
	public void End()
	{
		foreach(MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) behaviour.enabled = false;
	}

	public static void Main()
	{
		Scene scene = new Scene();
		for(String line; (line = Console.ReadLine()) != null; ) scene.Command(line);
		scene.End();
	}
}
