/*
 * Generates traffic and pickups ahead of the player on a four-lane road: lanes 0 and 1 carry
 * oncoming entities and lanes 2 and 3 same-direction ones. Update calls GenerateForward or
 * GenerateBackward when the newest entity of that direction comes within 60 or 40 units of the
 * player. Each call places one car or obstacle relative to the previous one's position and speed.
 * Both methods share lastPickupZs and a pickup queue that Update instantiates gradually.
 * ChangeTrafficTheme periodically retunes spacing, speeds, obstacle odds, lane changes and coin
 * odds.
 */
using System.Collections.Generic;
using UnityEngine;

public class TelvenoCarSpawner : CarSpawner
{
	public enum TrafficTheme
	{
		Normal,
		Easy,
		Rush,
		SwitchLane,
		MoreCoin,
	}

	/// <summary>
	/// The newest entity per direction. Update only generates once these are set, which the delayed
	/// calls from SpawnCars do.
	/// </summary>
	IRoadEntity forwardLast;
	IRoadEntity backwardLast;
	float playerCarLength;
	Transform playerTransform;
	public Pickup[] pickupPrefabs;
	public Pickup coinPrefab;
	public Obstacle[] obstaclePrefabs;

	TrafficTheme trafficTheme = TrafficTheme.Rush;
	/// <summary>
	/// Extra gap range added to playerCarLength between entities in different lanes; backward gaps
	/// are scaled by backwardSpacingMultiplier.
	/// </summary>
	float minExtraSpacing = 4.0f;
	float maxExtraSpacing = 8.0f;
	float backwardSpacingMultiplier = 1.5f;

	float minSpeed = 5f;
	float maxSpeed = 8f;

	float obstacleProb = 0.5f;
	float trailingProb = 0.5f;
	float sameLaneProbability = 0.5f;

	float emergencyProb = 0.25f;
	bool isEmergency = false;
	public Transform carsTransform;
	/// <summary>
	/// Cars still to spawn in the current emergency convoy; while above 0, backward cars are
	/// emergency cars.
	/// </summary>
	int emergencyCarLeft = 0;

	/// <summary>
	/// Counts ChangeTrafficTheme calls; index 0 forces the Easy theme.
	/// </summary>
	int currentThemeIndex = -1;

	static TelvenoCarSpawner instance = null;
	public static TelvenoCarSpawner GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<TelvenoCarSpawner>();
		}
		return instance;
	}

	/// <summary>
	/// Resets every pickup prefab's generatedCarCountOnLast, which BonusProvidesDistance compares
	/// against.
	/// </summary>
	private void Start()
	{
		carsTransform = GameObject.Find("Cars").transform;
		ChangeTrafficTheme();

		playerTransform = Player.GetInstance().transform;
		playerCarLength = playerTransform.GetComponent<Car>().length;

		for (int i = 0; i < pickupPrefabs.Length; ++i)
		{
			pickupPrefabs[i].generatedCarCountOnLast = 0;
		}
	}

	/// <summary>
	/// The delayed calls create the first entity of each direction; Update keeps spawning after
	/// that.
	/// </summary>
	public void SpawnCars()
	{
		Invoke("GenerateForward", 0.2f);
		Invoke("GenerateBackward", 0.3f);
	}

	/// <summary>
	/// Clears every lane slot holding this exact entity, so the lane check in GenerateForward skips
	/// it.
	/// </summary>
	public void UnregisterRoadEntity(IRoadEntity roadEntity)
	{
		for (int i = 0; i < lastRoadEntities.Length; ++i)
		{
			if (ReferenceEquals(lastRoadEntities[i], roadEntity))
			{
				lastRoadEntities[i] = null;
			}
		}
	}

	void Update()
	{
		// Spawns at most one queued pickup every third frame, so a queued row appears over several
		// frames.
		if (Time.frameCount % 3 == 0)
		{
			SpawnPickup();
		}
		if (forwardLast != null)
		{
			if (forwardLast.GetPosition().z - playerTransform.position.z < 60)
			{
				GenerateForward();
			}
		}

		if (backwardLast != null)
		{
			if (backwardLast.GetPosition().z - playerTransform.position.z < 40)
			{
				GenerateBackward();
			}
		}
	}

	private void ChangeTrafficTheme()
	{
		currentThemeIndex++;
		// Alternates Rush with another theme. After Rush, Random.value above 0.8 gives Easy, above
		// 0.6 SwitchLane, and otherwise Normal: about 20, 20 and 60 percent. The first call is
		// forced to Easy, so the second becomes Rush.
		if (trafficTheme != TrafficTheme.Rush)
		{
			trafficTheme = TrafficTheme.Rush;
		}
		else
		{
			float rand = Random.value;
			if (rand > 0.8f)
			{
				trafficTheme = TrafficTheme.Easy;
			}
			else if (rand > 0.6f)
			{
				trafficTheme = TrafficTheme.SwitchLane;
			}
			else
			{
				trafficTheme = TrafficTheme.Normal;
			}
		}

		if (currentThemeIndex == 0)
		{
			trafficTheme = TrafficTheme.Easy;
		}

		// Spacing shrinks with level down to a floor, and obstacle odds grow. E.g. at level 3,
		// Easy gives spacing 17 to 34 and obstacleProb 0.15, and Rush gives 2 to 5 and 0.35.
		int level = EnvironmentGenerator.GetInstance().level;
		if (trafficTheme == TrafficTheme.Easy)
		{
			minExtraSpacing = Mathf.Max(20 - level, 10);
			maxExtraSpacing = Mathf.Max(40 - level * 2, 20);
			minSpeed = 5f;
			maxSpeed = 8f;
			obstacleProb = 0.05f * level;
			sameLaneProbability = 0.20f;
			coinPrefab.forwardLaneProbability = 0.12f;
			coinPrefab.backwardLaneProbability = 0.06f;
			coinPrefab.spawnOnMultipleLanes = level != 0;
		}
		else if (trafficTheme == TrafficTheme.Normal)
		{
			minExtraSpacing = Mathf.Max(10 - level, 5);
			maxExtraSpacing = Mathf.Max(20 - level * 2, 10);
			minSpeed = 5f;
			maxSpeed = 8f;
			obstacleProb = 0.05f * level + 0.05f;
			sameLaneProbability = 0.20f;
			coinPrefab.forwardLaneProbability = 0.06f;
			coinPrefab.backwardLaneProbability = 0.03f;
			coinPrefab.spawnOnMultipleLanes = false;
		}
		else if (trafficTheme == TrafficTheme.Rush)
		{
			minExtraSpacing = Mathf.Max(5 - level, 2);
			maxExtraSpacing = Mathf.Max(10 - level * 2, 5);
			minSpeed = 5f;
			maxSpeed = 8f;
			obstacleProb = 0.1f * level + 0.05f;
			sameLaneProbability = 0.15f;
			coinPrefab.forwardLaneProbability = 0.06f;
			coinPrefab.backwardLaneProbability = 0.03f;
			coinPrefab.spawnOnMultipleLanes = false;
		}
		else if (trafficTheme == TrafficTheme.SwitchLane)
		{
			minExtraSpacing = Mathf.Max(8 - level, 2);
			maxExtraSpacing = Mathf.Max(16 - level * 2, 5);
			minSpeed = 5f;
			maxSpeed = 8f;
			obstacleProb = 0.05f * level + 0.05f;
			// Zero makes GetLane always switch lanes.
			sameLaneProbability = 0f;
			coinPrefab.forwardLaneProbability = 0.06f;
			coinPrefab.backwardLaneProbability = 0.03f;
			coinPrefab.spawnOnMultipleLanes = false;
		}

		Debug.Log(trafficTheme);
	}

	private void SpawnPickup()
	{
		if (pickups.Count > 0)
		{
			Instantiate(pickups.Dequeue().gameObject, pickupPositions.Dequeue(), Quaternion.identity);
		}
	}

	public void GenerateForward()
	{
		// Retunes the theme whenever the generated car count is a positive multiple of 30;
		// GenerateBackward makes the same check.
		if (generatedCarCount % 30 == 0 && generatedCarCount > 0)
		{
			ChangeTrafficTheme();
		}
		Car carPrefab = GetRandomCarPrefab(false);
		float length = carPrefab.length;

		int generateLane = GetLane(forwardLastLane);
		float speed = minSpeed;
		float carZ = 60;
		float spacing = playerCarLength + Random.Range(minExtraSpacing, maxExtraSpacing);
		// Flooring player speed at 20 keeps playerSpeed minus an entity speed positive for the
		// speeds the themes produce, which are at most 8.
		float playerSpeed = Mathf.Max(Player.GetInstance().speed, 20);
		bool isForwardObstacle = false;
		Obstacle obstaclePrefab = obstaclePrefabs[Random.Range(0, obstaclePrefabs.Length)];

		if (forwardLast != null)
		{
			// In another lane the entity becomes a parked obstacle with chance obstacleProb. In
			// the same lane its speed is at least the previous car's, so that car cannot catch it.
			if (generateLane != forwardLast.GetLane())
			{
				if (Random.value < obstacleProb)
				{
					speed = 0f;
					isForwardObstacle = true;
					length = obstaclePrefab.GetLength();
				}
				else
				{
					speed = Random.Range(minSpeed, maxSpeed);
				}
			}
			else
			{
				speed = Mathf.Max(forwardLast.GetSpeed(), Random.Range(minSpeed, maxSpeed));
			}
			// time is how long the player needs to pass the previous entity. In another lane, the
			// new one is offset by its drift over that time plus spacing and length. E.g. previous
			// at z 100 doing 6, player at 40 doing 20, playerCarLength 4: time is 64/14, about
			// 4.57. A new car at 8 with spacing 10 and length 4 then lands at about 100 − 9.1 +
			// 14, about 104.9.
			float time = (forwardLast.GetPosition().z - playerTransform.position.z + playerCarLength) / (playerSpeed - forwardLast.GetSpeed());
			if (generateLane != forwardLast.GetLane())
			{
				carZ = forwardLast.GetPosition().z + time * (forwardLast.GetSpeed() - speed) + spacing + length;
			}
			else
			{
				// In the same lane the new entity is packed 1 unit plus its own length beyond the
				// previous one.
				carZ = forwardLast.GetPosition().z + length + 1f;
			}
		}

		float minBackwardZ = 0;
		if (speed < 1f)
		{
			minBackwardZ = 8.00f;
		}
		// Weights a point 45 units past the player against the end of this lane's last pickup,
		// using speed/playerSpeed, and adds 8 for an obstacle. E.g. a length-5 obstacle behind a
		// pickup at z 200 lands at least at 213.
		float lastCarEndZ = (speed * (45 + playerTransform.position.z) + (lastPickupZs[generateLane] + length) * (playerSpeed - speed)) / playerSpeed;
		lastCarEndZ += minBackwardZ;
		carZ = Mathf.Max(carZ, lastCarEndZ);

		// Also keeps the new entity beyond whatever this lane last held, unless
		// UnregisterRoadEntity has cleared that slot.
		if (generateLane != forwardLastLane && lastRoadEntities[generateLane] != null)
		{
			carZ = Mathf.Max(carZ, lastRoadEntities[generateLane].GetPosition().z + length + 1);
		}

		if (isForwardObstacle)
		{
			forwardLast = SpawnObstacle(obstaclePrefab, generateLane, carZ);
		}
		else
		{
			forwardLast = SpawnCar(carPrefab, generateLane, carZ, speed, false);
		}

		Pickup selectedPickupPrefab = GetRandomPickupPrefab(true);
		if (selectedPickupPrefab)
		{
			// Pickups go where this entity will be when the player passes it, plus
			// forwardPreSpacing, in a row spaced 2.5 units apart. Lane x is −4.5 + 3 × lane, which
			// gives −4.5, −1.5, 1.5 and 4.5.
			float time = (forwardLast.GetPosition().z - playerTransform.position.z + playerCarLength) / (playerSpeed - forwardLast.GetSpeed());
			float finalPickupZ = (carZ + time * forwardLast.GetSpeed()) + selectedPickupPrefab.forwardPreSpacing;

			Vector3 targetPosition = new Vector3(-4.5f + (generateLane) * 3f, selectedPickupPrefab.transform.position.y, finalPickupZ);
			// Integer Random.Range excludes maxCount, so a row has minCount to maxCount − 1
			// pickups.
			int pickupCount = Random.Range(selectedPickupPrefab.minCount, selectedPickupPrefab.maxCount);
			for (int i = 0; i < pickupCount; ++i)
			{
				pickups.Enqueue(selectedPickupPrefab);
				pickupPositions.Enqueue(targetPosition);
				lastPickupZs[generateLane] = finalPickupZ;

				if (selectedPickupPrefab.spawnOnMultipleLanes)
				{
					// Copies go to the other same-direction lane (2 and 3 swap). With
					// hasMultipleLaneOffset they are shifted by the whole row length, pickupCount
					// × 2.5.
					int nextLane = (generateLane == 2) ? 3 : 2;
					Vector3 nextLaneTargetPosition = targetPosition;
					nextLaneTargetPosition.x = nextLane * 3 - 4.5f;
					if (selectedPickupPrefab.hasMultipleLaneOffset)
					{
						nextLaneTargetPosition.z += pickupCount * 2.5f;
					}
					pickups.Enqueue(selectedPickupPrefab);
					pickupPositions.Enqueue(nextLaneTargetPosition);
					lastPickupZs[nextLane] = nextLaneTargetPosition.z;
				}

				finalPickupZ += 2.5f;
				targetPosition.z = finalPickupZ;
			}
		}
	}

	public void GenerateBackward()
	{
		if (generatedCarCount % 30 == 0 && generatedCarCount > 0)
		{
			ChangeTrafficTheme();
		}

		bool isEmergency = false;
		bool immediateEmergencyCar = false;
		// Every 15th backward car, when no convoy is running, starts one with chance
		// emergencyProb; the convoy has 3 or 5 cars.
		if (generatedCarCountBackward > 0 && generatedCarCountBackward % 15 == 0)
		{
			if (emergencyCarLeft == 0 && Random.value < emergencyProb)
			{
				isEmergency = true;
				emergencyCarLeft = Random.Range(0, 2) * 2 + 3;
				immediateEmergencyCar = true;
			}
		}

		Car carPrefab = GetRandomCarPrefab(emergencyCarLeft > 0);
		int generateLane = GetLane(backwardLastLane);
		float playerSpeed = Mathf.Max(Player.GetInstance().speed, 20);
		if (emergencyCarLeft > 0)
		{
			// Convoy cars ignore GetLane: after lane 0 they use lane 1, and after any other lane
			// they use lane 0.
			generateLane = (backwardLastLane == 0) ? 1 : 0;
		}
		float speed = 5f;
		float carZ = 60f;
		float spacing = playerCarLength + Random.Range(minExtraSpacing, maxExtraSpacing) * backwardSpacingMultiplier;

		if (backwardLast != null)
		{
			if (generateLane != backwardLast.GetLane())
			{
				speed = Random.Range(minSpeed, maxSpeed);
			}
			else
			{
				speed = Mathf.Min(backwardLast.GetSpeed(), Random.Range(minSpeed, maxSpeed));
			}

			// Oncoming entities close at the sum of both speeds, so time is how long until the
			// player clears the previous one. In another lane the new car is offset by the speed
			// difference over that time, plus spacing and the previous car's length.
			float time = (backwardLast.GetPosition().z - playerTransform.position.z + backwardLast.GetLength()) / (Player.GetInstance().speed + backwardLast.GetSpeed());
			if (generateLane != backwardLast.GetLane())
			{
				carZ = backwardLast.GetPosition().z + time * (speed - backwardLast.GetSpeed()) + spacing + backwardLast.GetLength();
			}
			else
			{
				// Half the time the same-lane gap is 1 unit; otherwise it is playerCarLength plus
				// 16.
				float sameLaneGap = Random.value < 0.5f ? 1f : playerCarLength + 16f;
				carZ = backwardLast.GetPosition().z + backwardLast.GetLength() + sameLaneGap;
			}
		}

		int level = EnvironmentGenerator.GetInstance().level;
		if (emergencyCarLeft > 0)
		{
			isEmergency = true;
			if (immediateEmergencyCar)
			{
				// The convoy's first car is pushed 50 units further out, and later ones 20 to 30
				// units minus up to 6 by level. All run at 14 plus half the level, capped at 16;
				// e.g. 15 at level 2.
				carZ += 50f;
			}
			else
			{
				carZ += Random.Range(20f, 30f) - Mathf.Min(level * 2, 6);
			}
			emergencyCarLeft--;
			speed = 14f + Mathf.Min(level * 0.5f, 2f);
		}

		// If this lane's last pickup is still ahead, the car is kept far enough out to reach it
		// about a second after the player does. E.g. a pickup 30 ahead at playerSpeed 20 gives t1
		// = 1.5, so a car doing 6 starts at least 15 past it.
		float t1 = (lastPickupZs[generateLane] - playerTransform.position.z) / playerSpeed;
		if (t1 > 0)
		{
			carZ = Mathf.Max(carZ, lastPickupZs[generateLane] + speed * (t1 + 1f));
		}

		backwardLast = SpawnCar(carPrefab, generateLane, carZ, speed, isEmergency);

		Pickup selectedPickupPrefab = GetRandomPickupPrefab(false);
		if (selectedPickupPrefab)
		{
			// t is when the gap between player and car shrinks to 45 units. The pickup row starts
			// where the car will be then, plus the prefab's length.
			float t = (carZ - playerTransform.position.z - 45) / (playerSpeed + speed);
			float pickupZ = carZ - t * speed + carPrefab.length;
			Vector3 targetPosition = new Vector3(-4.5f + (generateLane) * 3f, selectedPickupPrefab.transform.position.y, pickupZ);

			int pickupCount = Random.Range(selectedPickupPrefab.minCount, selectedPickupPrefab.maxCount);
			for (int i = 0; i < pickupCount; ++i)
			{
				pickups.Enqueue(selectedPickupPrefab);
				pickupPositions.Enqueue(targetPosition);
				// Records the row's far end plus backwardPostSpacing; later entities in this lane
				// are placed relative to it.
				lastPickupZs[generateLane] = pickupZ + selectedPickupPrefab.backwardPostSpacing;

				if (selectedPickupPrefab.spawnOnMultipleLanes)
				{
					int nextLane = (generateLane == 0) ? 1 : 0;
					Vector3 nextLaneTargetPosition = targetPosition;
					nextLaneTargetPosition.x = nextLane * 3 - 4.5f;
					if (selectedPickupPrefab.hasMultipleLaneOffset)
					{
						nextLaneTargetPosition.z += pickupCount * 2.5f;
					}
					pickups.Enqueue(selectedPickupPrefab);
					pickupPositions.Enqueue(nextLaneTargetPosition);
					lastPickupZs[nextLane] = nextLaneTargetPosition.z + selectedPickupPrefab.backwardPostSpacing;
				}

				pickupZ += 2.5f;
				targetPosition.z = pickupZ;
			}
		}
	}

	int fuelSpawnPerCarForwardLane = 20;
	int fuelSpawnPerCarBackwardLane = 10;
	/// <summary>
	/// Pickups and positions are enqueued in pairs, and SpawnPickup dequeues one of each, so the
	/// two queues must always grow together.
	/// </summary>
	Queue<Pickup> pickups = new Queue<Pickup>();
	Queue<Vector3> pickupPositions = new Queue<Vector3>();
	/// <summary>
	/// Per-lane z of the furthest queued pickup, indexed 0 to 3.
	/// </summary>
	float[] lastPickupZs = new float[4];

	/// <summary>
	/// Returns no pickup before 15 cars. Fuel wins on every 20th car count forward and every 10th
	/// backward. Otherwise the prefabs' lane probabilities are summed until the sum exceeds a
	/// random roll; e.g. 0.06 then 0.04 with a roll of 0.08 picks the second. A prefab above the
	/// current level is passed over, but one refused by BonusProvidesDistance yields no pickup.
	/// </summary>
	private Pickup GetRandomPickupPrefab(bool forward)
	{
		if (generatedCarCount < 15)
		{
			return null;
		}

		bool fuelGenerateCondition;
		if (forward)
		{
			// Fuel takes precedence over the other pickups.
			fuelGenerateCondition = (generatedCarCount % fuelSpawnPerCarForwardLane == 0 && generatedCarCount > 2);
		}
		else
		{
			fuelGenerateCondition = (generatedCarCount % fuelSpawnPerCarBackwardLane == 0 && generatedCarCount > 2);
		}

		if (fuelGenerateCondition)
		{
			return fuelPrefab;
		}

		float rand = Random.value;
		float probSum = 0f;
		for (int i = 0; i < pickupPrefabs.Length; ++i)
		{
			if (forward)
			{
				probSum += pickupPrefabs[i].forwardLaneProbability;
			}
			else
			{
				probSum += pickupPrefabs[i].backwardLaneProbability;
			}
			if (rand < probSum && pickupPrefabs[i].level <= EnvironmentGenerator.GetInstance().level)
			{
				if (BonusProvidesDistance(pickupPrefabs[i]))
				{
					pickupPrefabs[i].generatedCarCountOnLast = generatedCarCount;
					return pickupPrefabs[i];
				}
				else
				{
					return null;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the pickup prefab with the largest generatedCarCountOnLast, taking the later index on
	/// ties. The candidate passes if it is Coin and is that same prefab, or if more than 10 cars
	/// have come since.
	/// </summary>
	private bool BonusProvidesDistance(Pickup pickup)
	{
		int maxGeneratedCarCount = 0;
		int maxIndex = 0;
		for (int i = 0; i < pickupPrefabs.Length; ++i)
		{
			if (pickupPrefabs[i].generatedCarCountOnLast >= maxGeneratedCarCount)
			{
				maxGeneratedCarCount = pickupPrefabs[i].generatedCarCountOnLast;
				maxIndex = i;
			}
		}

		if (pickup.name.Equals("Coin") && pickupPrefabs[maxIndex] == pickup)
		{
			//두번 연속 코인이 나온 경우
			return true;
		}

		if (generatedCarCount - maxGeneratedCarCount > 10)
		{
			//지난 보너스 아이템 이후로 차가 열개 초과로 나온 경우
			return true;
		}

		return false;
	}

	/// <summary>
	/// Keeps the lane with chance sameLaneProbability; otherwise swaps within its pair, 0 with 1
	/// and 2 with 3.
	/// </summary>
	private int GetLane(int previousLane)
	{
		float rand = Random.Range(0.0f, 1.0f);
		if (rand < sameLaneProbability)
		{
			return previousLane;
		}
		if (previousLane % 2 == 0)
		{
			return previousLane + 1;
		}
		else if (previousLane % 2 == 1)
		{
			return previousLane - 1;
		}
		return previousLane;
	}
}
