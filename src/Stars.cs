using UnityEngine;

/// <summary>
/// The stars above a car whose driver took a Beer; they turn at rotationSpeed degrees a second.
/// </summary>
public class Stars : MonoBehaviour
{
	public float rotationSpeed = 180f;

	void Update()
	{
		transform.Rotate(0, rotationSpeed * Time.deltaTime, 0);
	}
}
