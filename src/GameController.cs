/*
 * Holds the global game state and mode, starts a run on tap, and keeps the best score. Each scene
 * load resets timeScale and counts a game in Awake. Start then either waits in PreGame for the
 * first tap or, after the first game, starts at once. The in-game panel is hidden by zero scale
 * and revealed a second after the start. Crash and weather events are rebroadcast to this object
 * and its children.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {

    public AudioClip[] gameSounds;
    public GameObject checkerPrefab;
    public AudioClip[] hornSounds;
    public GameObject bestScorePanel;
    public GameObject tutorialPanel;

    public int best;

    /// <summary>
    /// Static, so the state outlives scene reloads; other classes read and write it directly.
    /// </summary>
    public static GameState gameState;
    public static GameMode gameMode;
    /// <summary>
    /// Cleared by the first TappedToStart, so later scene loads skip the tap-to-start screen.
    /// </summary>
    public static bool isFirstGame = true;

    private Transform playerTransform;
    public Animator logoAnimator;

    private static GameController instance;
    /// <summary>
    /// Incremented once per scene load in Awake, so it counts games across reloads; GUIController
    /// uses it to gate the rate button.
    /// </summary>
    public static int gameCount;
    public int crashedCarCount = 0;

    public static GameController GetInstance() {
        if (instance == null) {
            instance = FindObjectOfType<GameController>();
        }
        return instance;
    }

    void Awake() {
        gameCount++;
        Time.timeScale = 1;
        gameMode = GameMode.Normal;
    }

    void Start() {
        best = PlayerPrefs.GetInt("best", 0);
        playerTransform = Player.GetInstance().transform;
        if (isFirstGame == false) {
            logoAnimator.gameObject.SetActive(false);
            TappedToStart();

        }
        // Scaling the panel to zero hides it without deactivating it; TappedToStart restores it
        // one second after the run begins.
        Invoke("SetInGamePanelDisabled", 0.01f);
    }

    void Update() {
        if (isFirstGame == true && gameState == GameState.PreGame) {
            // Only the end of the first touch starts the first game.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) {
                TappedToStart();
                GetComponent<AudioSource>().Play();
            }
        }

    }

    void TappedToStart() {
        TelvenoCarSpawner.GetInstance().SpawnCars();
        Invoke("SetInGamePanelEnabled", 1f);
        gameState = GameState.InGame;
        GUIController.GetInstance().tapToStartPanel.gameObject.SetActive(false);
        
        if(isFirstGame) {
            tutorialPanel.SetActive(true);
        }
        isFirstGame = false;
        logoAnimator.SetTrigger("logo_run");
        // Starts the horn loop, which reschedules itself with a 5 to 15 second gap.
        Invoke("PlayHornSound", UnityEngine.Random.Range(5f, 15f));
    }

    private void SetInGamePanelEnabled() {
        GUIController.GetInstance().inGamePanel.transform.localScale = Vector3.one;
    }
    private void SetInGamePanelDisabled() {
        GUIController.GetInstance().inGamePanel.transform.localScale = Vector3.zero;

    }

    public void UpdateHighScore() {
        int playerScore = playerTransform.GetComponent<Player>().score;
        if (playerScore > best) {
            PlayerPrefs.SetInt("best", playerScore);
            best = playerScore;

            // Only a new best is reported to the leaderboard, with no callback.
            Social.ReportScore(best, "CgkIgIbFzrIdEAIQAQ", null);
        }
    }

    public void PlayCoinSound() {
        // Index 1 is played as the coin clip and index 0 as the fuel clip, so the inspector order
        // of gameSounds matters.
        GetComponent<AudioSource>().PlayOneShot(gameSounds[1]);
    }

    public void PlayFuelSound() {
        GetComponent<AudioSource>().PlayOneShot(gameSounds[0]);
    }

    public void PlayHornSound() {
        AudioSource audioSource = GetComponent<AudioSource>();
        // A horn is skipped while the source is busy, but the next attempt is always scheduled.
        if(audioSource.isPlaying == false) {
            audioSource.volume = 0.3f;
            audioSource.PlayOneShot(hornSounds[UnityEngine.Random.Range(0, hornSounds.Length)]);
        }

        Invoke("PlayHornSound", UnityEngine.Random.Range(5f, 15f));
    }

    public void PlayerCrashed() {
        // Sends OnPlayerCrash to every component on this object and its children; unlike
        // WeatherChanged, it requires a receiver.
        BroadcastMessage("OnPlayerCrash");
    }

    public void RestartGame() {
        GUIController.GetInstance().restartImage.SetActive(true);
        GUIController.GetInstance().GetComponent<AudioSource>().PlayOneShot(GUIController.GetInstance().buttonClip);
    }

    public void LoadGarageScene() {
        Application.LoadLevel("Garage");
    }

    public void WeatherChanged(WeatherSystem.WeatherType weatherType) {
        // DontRequireReceiver lets the message pass even when no component handles weather.
        BroadcastMessage("OnWeatherChange", weatherType, SendMessageOptions.DontRequireReceiver);
    }

}
