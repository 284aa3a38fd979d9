using UnityEngine;

/// <summary>
/// A wheel: it spins with the speed of the car's body.
/// </summary>
public class Tire : MonoBehaviour
{
	public float radius = 0.4f;
	Rigidbody body;

	void Start()
	{
		body = transform.parent.GetComponent<Rigidbody>();
	}

	void Update()
	{
		transform.Rotate(body.velocity.z / radius * Mathf.Rad2Deg * Time.deltaTime, 0, 0);
	}
}
