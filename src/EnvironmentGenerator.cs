using UnityEngine;

/// <summary>
/// Keeps the level of the road: 0 when a run starts, one higher for each further stretch the
/// player has driven.
/// </summary>
public class EnvironmentGenerator : MonoBehaviour
{
	const float stretchLength = 500f;

	public int level;

	static EnvironmentGenerator instance;
	public static EnvironmentGenerator GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<EnvironmentGenerator>();
		}
		return instance;
	}

	void Update()
	{
		level = (int)(Mathf.Max(Player.GetInstance().transform.position.z, 0) / stretchLength);
	}
}
