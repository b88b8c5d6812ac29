using UnityEngine;

public class CarMain : MonoBehaviour
{
	public CarControl SelectedCar;

	// null when no car is selected
	virtual public CarControl getSelectedCar()
	{
		return SelectedCar;
	}
}
