using UnityEngine;

/// <summary>
/// Follows the player's car from behind and above until stopped; a shake moves it about its place
/// for a moment, further for a larger strength.
/// </summary>
public class CameraController : MonoBehaviour
{
	public Vector3 offset = new Vector3(0, 6, -10);
	public float shakeDuration = 0.5f;

	bool isStopped;
	float shakeStrength;
	float shakeEndTime;
	Vector3 basePosition;

	static CameraController instance;
	public static CameraController GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<CameraController>();
		}
		return instance;
	}

	void LateUpdate()
	{
		if (!isStopped)
		{
			basePosition = Player.GetInstance().transform.position + offset;
		}
		transform.position = basePosition;
		if (Time.time < shakeEndTime)
		{
			transform.position += new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * shakeStrength;
		}
	}

	public void Stop()
	{
		isStopped = true;
	}

	public void Shake(float strength)
	{
		shakeStrength = strength;
		shakeEndTime = Time.time + shakeDuration;
	}
}
