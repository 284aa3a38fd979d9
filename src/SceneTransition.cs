using UnityEngine.SceneManagement;
using UnityEngine;

/// <summary>
/// On a transition image (restart, closing, play): once the image is shown, its scene loads a
/// moment later, where the image's animation ends.
/// </summary>
public class SceneTransition : MonoBehaviour
{
	public string sceneName;
	public float delay = 0.5f;

	void OnEnable()
	{
		Invoke("LoadScene", delay);
	}

	void LoadScene()
	{
		SceneManager.LoadScene(sceneName);
	}
}
