/*
 * Fills the junction's car spots with idle traffic at start. It draws from the spawner's car
 * prefabs whose status is not None and places zero to two cars per spot, with back lights on,
 * parented to the junction. Each further car sits its predecessor's length plus 2 units behind
 * along the spot's backward direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class Junction : MonoBehaviour
{
	public Transform[] carSpots;

	void Start ()
	{
		var spawner = TelvenoCarSpawner.GetInstance();
		List<Car> carPrefabs = new List<Car>();
		for (int i = 0; i < spawner.carPrefabs.Length; ++i)
		{
			if (spawner.carPrefabs[i].status != CarStatus.None)
			{
				carPrefabs.Add(spawner.carPrefabs[i]);
			}
		}

		for (int i = 0; i < carSpots.Length; ++i)
		{
			int randCarCount = Random.Range(0, 3);
			// Integer Random.Range excludes its max, so the first car is shifted back 0 to 0.9
			// units.
			Vector3 spawnPosition = carSpots[i].position - Random.Range(0, 10) * carSpots[i].forward * 0.1f;
			for (int j = 0; j < randCarCount; ++j)
			{
				Car clone = Instantiate(carPrefabs[Random.Range(0, carPrefabs.Count)], spawnPosition, carSpots[i].rotation);
				spawnPosition -= (clone.length + 2) * carSpots[i].forward;
				clone.GetComponent<CarEffects>().TurnOnBackLights();
				clone.transform.parent = transform;
			}
		}
	}
}
