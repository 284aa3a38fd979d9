/*
 * Prepares game data before the main scene. Awake configures and activates the Play Games
 * platform, measures each car prefab from its box colliders, and restores or seeds each car's
 * unlock status from PlayerPrefs. Two seconds later OpenGame starts sign-in and loads the Main
 * scene without waiting for the sign-in result; the sign-in callback later copies completed
 * achievements into PlayerPrefs.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

public class Init : MonoBehaviour
{
	public Car[] carPrefabs;

	private void Awake()
	{
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();



		InitCars();
		LoadCarStatus();

		// Invoke finds the method by its name string, so renaming OpenGame would stop the scene
		// from loading, with no compile error.
		Invoke("OpenGame", 2f);
	}

	void OpenGame()
	{
		Social.localUser.Authenticate((bool success) =>
				{
					if (success)
					{
						Debug.Log("Authentication successful");
						string userInfo = "Username: " + Social.localUser.userName +
											  "\nUser ID: " + Social.localUser.id +
											  "\nIsUnderage: " + Social.localUser.underage;
						Debug.Log(userInfo);

						Social.LoadAchievements(achievements =>
						{
							if (achievements.Length > 0)
							{
								Debug.Log("Got " + achievements.Length + " achievement instances");
								string myAchievements = "My achievements:\n";
								foreach (IAchievement achievement in achievements)
								{
									if (achievement.completed)
									{
										// Writes 1 under key ach_ plus the achievement id for each
										// completed achievement; keys for incomplete ones are not
										// touched.
										PlayerPrefs.SetInt("ach_" + achievement.id, 1);
									}
								}
								Debug.Log(myAchievements);
							}
							else
								Debug.Log("No achievements returned");
						});
					}
					else
						Debug.Log("Authentication failed");
				});


		SceneManager.LoadScene("Main");
	}

	void LoadCarStatus()
	{
		for (int i = 0; i < carPrefabs.Length; ++i)
		{
			carPrefabs[i].status = (CarStatus)PlayerPrefs.GetInt(carPrefabs[i].ID + "_status");
		}

		// PlayerPrefs returns 0 for a missing key. When their status is None, car 0 is seeded
		// Unlocked and cars 1 and 2 Locked, so carPrefabs needs at least three entries.
		if (carPrefabs[0].status == CarStatus.None)
		{
			carPrefabs[0].status = CarStatus.Unlocked;
			PlayerPrefs.SetInt(carPrefabs[0].ID + "_status", (int)carPrefabs[0].status);
		}

		for (int i = 1; i <= 2; ++i)
		{
			if (carPrefabs[i].status == CarStatus.None)
			{
				carPrefabs[i].status = CarStatus.Locked;
				PlayerPrefs.SetInt(carPrefabs[i].ID + "_status", (int)carPrefabs[i].status);
			}
		}
	}

	void InitCars()
	{
		foreach (var carPrefab in carPrefabs)
		{
			var colliders = carPrefab.GetComponentsInChildren<BoxCollider>(true);
			carPrefab.length = colliders[0].size.z;
			// Length becomes the largest collider depth and height the highest collider top (half
			// height plus centre), in local units; e.g. size.y 1.2 at center.y 0.6 gives 1.2. At
			// least one BoxCollider, inactive ones included, must exist.
			carPrefab.height = colliders[0].size.y * 0.5f + colliders[0].center.y;
			for (int i = 0; i < colliders.Length; ++i)
			{
				if (colliders[i].size.z > carPrefab.length)
				{
					carPrefab.length = colliders[i].size.z;
				}
				if (colliders[i].size.y * 0.5f + colliders[i].center.y > carPrefab.height)
				{
					carPrefab.height = colliders[i].size.y * 0.5f + colliders[i].center.y;
				}
			}
		}
	}
}
