using UnityEngine;

/// <summary>
/// Switches between dry weather and rain from time to time during play and tells the
/// GameController, which passes it on to the cars. Rain begins with thunder.
/// </summary>
public class WeatherSystem : MonoBehaviour
{
	public enum WeatherType
	{
		Sunny,
		Rainy,
	}

	public WeatherType currentWeather;
	public float minWeatherTime = 15f;
	public float maxWeatherTime = 30f;

	static WeatherSystem instance;
	public static WeatherSystem GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<WeatherSystem>();
		}
		return instance;
	}

	void Start()
	{
		Invoke("ChangeWeather", Random.Range(minWeatherTime, maxWeatherTime));
	}

	void ChangeWeather()
	{
		if (GameController.gameState == GameState.InGame)
		{
			currentWeather = (currentWeather == WeatherType.Rainy) ? WeatherType.Sunny : WeatherType.Rainy;
			GameController.GetInstance().WeatherChanged(currentWeather);
			if (currentWeather == WeatherType.Rainy)
			{
				LightController.GetInstance().SendMessage("Thunder");
			}
		}
		Invoke("ChangeWeather", Random.Range(minWeatherTime, maxWeatherTime));
	}
}
