/*
 * Controls the scene light's shadow setting and the two buttons that switch it. GetInstance caches
 * the first LightController found. Start applies the stored shadows preference outside the garage
 * scene. ToggleShadows flips that preference between 0 and 1, updates the light when not in the
 * garage, and shows the matching button with its animator off.
 */
using UnityEngine;

public class LightController : MonoBehaviour
{
	float maxIntensity;

	public GameObject shadowButtonObject;
	public GameObject noShadowButtonObject;
	public GameObject infoPanel;

	static LightController instance;
	public bool isGarageScene;
	public static LightController GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<LightController>();
		}
		return instance;
	}

	void Start()
	{
		if (isGarageScene)
		{
			return;
		}

		// The stored int is cast to Unity's LightShadows, so 0 means None and 1 means Hard.
		GetComponent<Light>().shadows = (LightShadows)PlayerPrefs.GetInt("shadows");
	}

	void Update()
	{

	}

	void Thunder()
	{
		GetComponent<AudioSource>().Play();
	}

	public void ToggleShadows()
	{
		if (infoPanel.activeSelf)
		{
			infoPanel.SetActive(false);
		}
		var light = GetComponent<Light>();

		Debug.Log(light.name);

		// A missing preference reads 0, so it takes the branch that turns shadows on.
		if (PlayerPrefs.GetInt("shadows") == 1)
		{
			if (!isGarageScene)
			{
				light.shadows = LightShadows.None;
			}

			PlayerPrefs.SetInt("shadows", 0);
			shadowButtonObject.SetActive(false);
			noShadowButtonObject.GetComponent<Animator>().enabled = false;
			noShadowButtonObject.SetActive(true);
		}
		else
		{
			if (!isGarageScene)
			{
				light.shadows = LightShadows.Hard;
			}

			PlayerPrefs.SetInt("shadows", 1);
			shadowButtonObject.GetComponent<Animator>().enabled = false;
			shadowButtonObject.SetActive(true);
			noShadowButtonObject.SetActive(false);
		}
	}

	void OnApplicationQuit()
	{
	}

}
