using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the car prefabs and places road entities in the four lanes (x = -4.5 + 3 × lane): lanes 0
/// and 1 carry the backward stream, lanes 2 and 3 the forward one. Also creates the player's car.
/// </summary>
public class CarSpawner : MonoBehaviour
{
	public Car[] carPrefabs;
	public Pickup fuelPrefab;
	public Car[] emergencyCarPrefabs;

	/// <summary>
	/// The last entity placed in each lane.
	/// </summary>
	protected IRoadEntity[] lastRoadEntities = new IRoadEntity[4];
	protected int forwardLastLane;
	protected int backwardLastLane;
	protected int generatedCarCount;
	protected int generatedCarCountBackward;

	void Awake()
	{
		forwardLastLane = Random.Range(2, 4);
		backwardLastLane = Random.Range(0, 2);

		// The player drives the car chosen in the garage, or the first car if none has that ID. It
		// is created here, before any Start reads Player.GetInstance(), and sits under the
		// GameController so that its crash message reaches it.
		Car playerPrefab = carPrefabs[0];
		for (int i = 0; i < carPrefabs.Length; ++i)
		{
			if (carPrefabs[i].ID == GameData.selectedCarID)
			{
				playerPrefab = carPrefabs[i];
			}
		}
		Car playerCar = Instantiate(playerPrefab, new Vector3(1.5f, 0, 0), Quaternion.identity);
		playerCar.SetVariantIndex(PlayerPrefs.GetInt(playerCar.ID + "_variant", 0));
		playerCar.transform.parent = GameController.GetInstance().transform;
		playerCar.gameObject.AddComponent<Player>();
	}

	/// <summary>
	/// An emergency car when asked, else a car whose status has been set.
	/// </summary>
	protected Car GetRandomCarPrefab(bool emergency)
	{
		if (emergency)
		{
			return emergencyCarPrefabs[Random.Range(0, emergencyCarPrefabs.Length)];
		}
		List<Car> cars = new List<Car>();
		for (int i = 0; i < carPrefabs.Length; ++i)
		{
			if (carPrefabs[i].status != CarStatus.None)
			{
				cars.Add(carPrefabs[i]);
			}
		}
		return cars[Random.Range(0, cars.Count)];
	}

	protected Car SpawnCar(Car prefab, int lane, float z, float speed, bool isEmergency)
	{
		Car car = Place(prefab, lane, z);
		car.gameObject.AddComponent<NonPlayer>().shouldPlaySirenSound = isEmergency;
		car.speed = speed;
		car.lane = lane;
		Register(car, lane);
		return car;
	}

	protected Obstacle SpawnObstacle(Obstacle prefab, int lane, float z)
	{
		Obstacle obstacle = Place(prefab, lane, z);
		obstacle.speed = 0;
		obstacle.lane = lane;
		Register(obstacle, lane);
		return obstacle;
	}

	T Place<T>(T prefab, int lane, float z) where T : Component
	{
		T clone = Instantiate(prefab, new Vector3(-4.5f + 3 * lane, 0, z), Quaternion.identity);
		clone.transform.parent = GameObject.Find("Cars").transform;
		return clone;
	}

	void Register(IRoadEntity entity, int lane)
	{
		lastRoadEntities[lane] = entity;
		generatedCarCount++;
		if (lane >= 2)
		{
			forwardLastLane = lane;
		}
		else
		{
			backwardLastLane = lane;
			generatedCarCountBackward++;
		}
	}
}
