using UnityEngine;

/// <summary>
/// A missile's explosion; it drifts with the velocity it is given.
/// </summary>
public class Explosion : MonoBehaviour
{
	public Vector3 velocity;

	void Update()
	{
		transform.position += velocity * Time.deltaTime;
	}
}
