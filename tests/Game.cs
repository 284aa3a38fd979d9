// Test helper: a fresh game as the start makes it, driven by the start's own commands.
using System.Collections.Generic;
using UnityEngine;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	/// <summary>A new process: fresh engine and game statics, Init loaded.</summary>
	public static void Start(int seed = 1, string car = "car3")
	{
		Host.Reset();
		Host.echo = false;
		GameController.isFirstGame = true;
		GameController.gameCount = 0;
		GUIController.isSettingsPanelOpen = false;
		GameData.selectedCarID = car;
		UnityEngine.Random.InitState(seed);
		Scenes.Start();
	}

	/// <summary>Booted into Main and the first run started; "key T" makes the player's car a ghost.</summary>
	public static Player Play(int seed = 1, bool ghost = true, string car = "car3")
	{
		Start(seed, car);
		Run("wait 2.1", "tap", "wait 1");
		if (ghost)
		{
			Run("key T");
		}
		return Player.GetInstance();
	}

	/// <summary>A clone of one of the game's prefabs, that far ahead of the player in its lane.</summary>
	public static T Ahead<T>(T prefab, float distance, float x = 0) where T : Component
	{
		Vector3 position = Player.GetInstance().transform.position + new Vector3(x, prefab.transform.position.y, distance);
		return Object.Instantiate(prefab, position, Quaternion.identity);
	}

	/// <summary>Drives into an obstacle and waits for the game-over panel.</summary>
	public static void Crash()
	{
		Player.GetInstance().GetComponentsInChildren<Collider>()[0].isTrigger = false;
		Ahead(TelvenoCarSpawner.GetInstance().obstaclePrefabs[0], 10);
		Until(() => GameController.gameState == GameState.GameOver, 3);
		Run("wait 3.1");
	}

	public static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;
	}

	public static void Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			Commands.Run(command);
		}
	}

	/// <summary>Runs frames until the condition holds, at most the given seconds; true if it did.</summary>
	public static bool Until(System.Func<bool> condition, float seconds)
	{
		for (int i = 0; i < seconds * 60 && !condition(); i++)
		{
			Host.Frame();
		}
		return condition();
	}

	public static GameObject Find(string name)
	{
		return GameObject.Find(name);
	}

	public static T Find<T>() where T : Object
	{
		return Object.FindObjectOfType<T>();
	}

	public static List<T> All<T>() where T : Component
	{
		var all = new List<T>();
		foreach (GameObject go in Host.objects)
		{
			if (go.activeInHierarchy && go.GetComponent<T>() != null)
			{
				all.Add(go.GetComponent<T>());
			}
		}
		return all;
	}

	public static bool Logged(string text)
	{
		return Host.log.Exists(line => line.Contains(text));
	}
}
