/*
 * Shows and hides a car's front and back light objects by activating them; the car prefab starts
 * both inactive.
 */
using UnityEngine;

public class CarEffects : MonoBehaviour
{
	public GameObject frontLights;
	public GameObject backLights;

	public void TurnOnFrontLights()
	{
		frontLights.SetActive(true);
	}

	public void TurnOffFrontLights()
	{
		frontLights.SetActive(false);
	}

	public void TurnOnBackLights()
	{
		backLights.SetActive(true);
	}

	public void TurnOffBackLights()
	{
		backLights.SetActive(false);
	}
}
