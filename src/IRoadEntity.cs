using UnityEngine;

/// <summary>
/// Anything the spawner places in a lane: traffic cars and obstacles.
/// </summary>
public interface IRoadEntity
{
	int GetLane();
	float GetSpeed();
	float GetLength();
	Vector3 GetPosition();
}
