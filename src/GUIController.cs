/*
 * Drives the HUD and the game-over screen. Each frame it copies score and coin text into shadow
 * labels, turns player fuel into a ten-step bar, runs the pause-resume and restart countdowns, and
 * flashes coin and fuel colours while the player's doubleState is set. A crash arrives as the
 * OnPlayerCrash message, which sets GameController.gameState to GameOver and schedules the
 * game-over panel. That panel offers one of a gift, a rate button, an ad, or a countdown to the
 * next gift. Button handlers set userInteracted to cancel the automatic restart, and coin rewards
 * share coinBeforeReward and giftedCoinAmount with IncreaseCoin, which animates the counter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GUIController : MonoBehaviour {

    public Image fuelBars;
    public Image fuelBackground;
    public GameObject fuel;
    public Button pauseButton;
    public GameObject currentPlayer;
    private Player playerScript;
    public Text score;
    public Text scoreShadow;
    public Text coin;
    public Text coinShadow;
    public Text timeCount;
    public Text timeCountShadow;
    public Text restartCountdown;
    public Text continueCountdown;
    public Text continueCountdownShadow;
    public RectTransform tapToStartPanel;
    public RectTransform highScoreText;
    public RectTransform highScoreTextShadow;
    public GameObject gameOverPanel;
    public GameObject inGamePanel;
    public GameObject closingImage;
    public GameObject restartImage;
    public GameObject settingsPanel;
    /// <summary>
    /// Kept in step with settingsPanel's active state by OnSettingsButtonClicked; static so other
    /// code can read it without an instance.
    /// </summary>
    public static bool isSettingsPanelOpen = false;
    public GameObject muteImage;
    public GameObject unmuteImage;
    public GameObject infoPanel;
    

    public Button showAdButton;
    public Button rateUsButton;
    public Button giftButton;
    public Button fuelAdButton;

    public Animator shadowButtonAnimator;
    public Animator noShadowButtonAnimator;

    public AudioClip coinSound;

    /// <summary>
    /// Cached by GetInstance after the first scene lookup.
    /// </summary>
    private static GUIController instance;
    /// <summary>
    /// Last bar count drawn; UpdateFuel returns early while this matches and the state is InGame.
    /// </summary>
    private int prevFuelBarCount = 0;
    /// <summary>
    /// At float.MaxValue, Time.time minus this is hugely negative, so no branch of the restart
    /// countdown in Update fires until ActivateGameOverPanel stores a real time.
    /// </summary>
    private float gameOverPanelActivatedTime = float.MaxValue;
    /// <summary>
    /// Same sentinel for the resume countdown: while paused it stays MaxValue until the resume tap,
    /// so the game stays paused; BackToGame puts it back.
    /// </summary>
    private float exitPauseTime = float.MaxValue;
    public AudioClip buttonClip;
    private Color coinColor;
    private Color fuelBarsColor;
    /// <summary>
    /// Once true, Update stops the game-over countdown; every game-over button sets it, and so does
    /// the automatic restart itself.
    /// </summary>
    private bool userInteracted;
    /// <summary>
    /// Armed by OnPlayerCrash on the first recorded run, so the next gift click pays 500.
    /// </summary>
    private bool isInitialForWelcomeGift;
    private bool isAnimateForWelcomeGift;
    private bool shouldGiveTimeGift;
    private bool enableGiftButton;
    /// <summary>
    /// Set by ShowFuelAd and never cleared in this class, so the fuel ad button is offered at most
    /// once per instance.
    /// </summary>
    private bool watchedFuelAd;
    /// <summary>
    /// Computed in ActivateGameOverPanel and reused there to show the time left until the next
    /// gift.
    /// </summary>
    private TimeSpan timeSpanDifference;

    public Texture2D shareTexture;
    public GameObject notificationPanel;
    /// <summary>
    /// Size of the reward being animated; IncreaseCoin steps by a 25th of it.
    /// </summary>
    private int giftedCoinAmount;

    public Color coinFlash;
    /// <summary>
    /// Coin value currently shown during the count-up; starts at the total before the reward.
    /// </summary>
    private int coinBeforeReward;

    void Awake() { 
		Advertisement.Initialize("YOUR_GAME_ID", false);

        // if first time there is no recorded score
        if (PlayerPrefs.GetInt("initial", 1) == 1) {
            // The 'initial' key defaults to 1 and OnPlayerCrash clears it to 0, so the best-score
            // labels stay hidden until a first run has ended.
            Debug.Log("in if of initial checked");
            highScoreText.gameObject.SetActive(false);
            highScoreTextShadow.gameObject.SetActive(false);
        }
        // set high score text 
        else {
            highScoreText.GetComponent<Text>().text = PlayerPrefs.GetInt("best", 1) + "";
            highScoreTextShadow.GetComponent<Text>().text = PlayerPrefs.GetInt("best", 1) + "";
        }

        // Reads the same 'muted' key MuteUnmute toggles, so the mute choice is restored on every
        // scene load.
        if(PlayerPrefs.GetInt("muted", 0) == 1) {
            AudioListener.volume = 0;
        }
        else {
            AudioListener.volume = 1;
        }
        
        // sound on=0, sound off=1 (default value is set to 0 = sound on)
    }
    void Start() {
        // Base colours are captured before Update starts lerping them, so the doubleState flash
        // can return to them exactly.
        coinColor = coin.color;
        fuelBarsColor = fuelBars.color;
        // Overwrites the inspector value with whichever player Player.GetInstance finds.
        currentPlayer = Player.GetInstance().gameObject;
        playerScript = currentPlayer.GetComponent<Player>();
    }

    /// <summary>
    /// Looks the GUIController up in the scene on the first call and caches it in the static field.
    /// </summary>
    public static GUIController GetInstance() {
        if (instance == null) {
            instance = FindObjectOfType<GUIController>();
        }
        return instance;
    }

    private void DisableTapToStartPanel() {
        tapToStartPanel.gameObject.SetActive(false);
    }

    private void UpdateFuel() {
        // Fuel is scaled to ten bars, e.g. fuel 0.14 gives RoundToInt(1.4) = 1 bar, and fuel 0.26
        // gives 3.
        int fuelBarCount = Mathf.RoundToInt(playerScript.fuel * 10);
        
        // when the user is waiting for smoots to pass, fuel ad should be disabled
        if( playerScript.speed < 10f || fuelBarCount >= 2 || GameController.gameState != GameState.InGame) {
            // Slow speed, two or more bars, or any state but InGame each hide the fuel ad button.
            fuelAdButton.gameObject.SetActive(false);
        }


        // enable fuel ad
        else if(fuelBarCount < 2 && !watchedFuelAd && Advertisement.IsReady() && playerScript.score > 100) {
            // Reached only at speed 10 or more in InGame with under two bars; it also needs no
            // earlier fuel ad, a ready ad and a score above 100.
            fuelAdButton.gameObject.SetActive(true);
        }
        
        

        // skip if state didn't changed
        if (fuelBarCount == prevFuelBarCount && GameController.gameState == GameState.InGame) { return; }

        // prevention to jump too many times
        if(fuelBarCount == 0) {
            // This class never clears the flag, so once the rounded count reaches zero it stays
            // true.
            Player.GetInstance().isFuelNearZero = true;
        }

        // The critical animation runs only at exactly one bar during InGame; at zero bars or
        // outside InGame it is off. Outside InGame the early return above is skipped, so this
        // refreshes every frame.
        fuel.GetComponent<Animator>().SetBool("isFuelCritical", fuelBarCount < 2 && fuelBarCount > 0 && GameController.gameState == GameState.InGame);

        // fillAmount snaps to tenths, e.g. 7 bars fill 0.7 of the image.
        fuelBars.fillAmount = fuelBarCount / 10.0f;
 
        prevFuelBarCount = fuelBarCount;


    }
    void Update() {
        UpdateFuel();
        // The shadow labels follow their main labels every frame, so other code only has to set
        // score.text and coin.text.
        scoreShadow.text = score.text;
        coinShadow.text = coin.text;
        

        // With the panel shown at time T, the label stays blank until T+2, then shows 3, 2 and 1
        // at T+2, T+3 and T+4, and at T+5 the restart image is shown.
        if(GameController.gameState == GameState.GameOver && !userInteracted) {
            if (Time.time - gameOverPanelActivatedTime >= 5f) {
                restartCountdown.text = string.Empty;
                GetInstance().restartImage.SetActive(true);
                userInteracted = true;
                // Turning off the raycaster blocks further UI clicks once the automatic restart
                // has begun; userInteracted stops this block from running again.
                FindObjectOfType<GraphicRaycaster>().enabled = false;
            }
            else if (Time.time - gameOverPanelActivatedTime >= 4f) {
                restartCountdown.text = "1";
            }
            else if (Time.time - gameOverPanelActivatedTime >= 3f) {
                restartCountdown.text = "2";
            }
            else if (Time.time - gameOverPanelActivatedTime >= 2f) {
                restartCountdown.text = "3";
            }
            else if (Time.time - gameOverPanelActivatedTime >= 1f) {
                restartCountdown.text = string.Empty;
            }
        }

        // Uses realtimeSinceStartup because timeScale is 0 while paused. PauseButtonClicked shows
        // 3, then 2 appears after one second, 1 after two, and play resumes after three.
        if(GameController.gameState == GameState.Pause) {
            if (Time.realtimeSinceStartup - exitPauseTime >= 3f) {
                continueCountdown.text = string.Empty;
                continueCountdownShadow.text = string.Empty;
                BackToGame();
            }
            else if (Time.realtimeSinceStartup - exitPauseTime >= 2f) {
                continueCountdown.text = "1";
                continueCountdownShadow.text = "1";
            }
            else if (Time.realtimeSinceStartup - exitPauseTime >= 1f) {
                continueCountdown.text = "2";
                continueCountdownShadow.text = "2";
            }
        }

        // Colour flashing only updates in InGame and Pause; in other states the colours keep their
        // last values.
        if (GameController.gameState != GameState.InGame && GameController.gameState != GameState.Pause) {
            return;
        }

        #region DOUBLE STATE LERP
        if (playerScript.doubleState) {
            // PingPong of twice the time runs 0 to 1 and back once per second, so both colours
            // cycle between their base colour and coinFlash each second.
            coin.color = Color.Lerp(coinColor, coinFlash, Mathf.PingPong(Time.time * 2f, 1f));
            fuelBars.color = Color.Lerp(fuelBarsColor, coinFlash, Mathf.PingPong(Time.time * 2f, 1f));
        } else {
            coin.color = coinColor;
            fuelBars.color = fuelBarsColor;
        }
        #endregion
    }

    public void SendMail() {
        // Like the other game-over buttons, it sets userInteracted and hides the restart
        // countdown, which cancels the automatic restart in Update.
        userInteracted = true;
        if (restartCountdown.gameObject.activeInHierarchy) {
            restartCountdown.gameObject.SetActive(false);
        }
        Debug.Log("in sendmail");
        var email = "feedback@brakefree.example";

        var Subject = MyEscapeURL("Feedback");
        var Body = MyEscapeURL("");
        // Hands a mailto URI with an escaped subject and an empty body to the platform's mail
        // handler.
        Application.OpenURL("mailto:" + email + "?subject=" + Subject + "&body=" + Body);
    }

    private string MyEscapeURL(string url) {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    // gift button clicked on game over panel
    public void GiftButtonClicked() {

        Debug.Log("gift button clicked");

        // The welcome gift is pending only after the first crash recorded by OnPlayerCrash; it
        // pays 500 once and clears itself.
        if(isInitialForWelcomeGift) {
            isInitialForWelcomeGift = false;
            isAnimateForWelcomeGift = true;
            giftedCoinAmount = 500;
        }
        else {

            // Players under 500 coins draw from {150,150,100,50}, averaging 112.5; richer players
            // draw from {50,50,100,150}, averaging 87.5.
            if (Player.GetInstance().coin < 500) {
                int[] randomRange = new int[] { 150, 150, 100, 50 };
                giftedCoinAmount = randomRange[UnityEngine.Random.Range(0, randomRange.Length)];
            }
            else {
                int[] randomRange = new int[] { 50, 50, 100, 150 };
                giftedCoinAmount = randomRange[UnityEngine.Random.Range(0, randomRange.Length)];
            }
        }

        // Only the welcome branch produces 500, so the amount selects the welcome message.
        if(giftedCoinAmount == 500) {
            SetNotificationText("welcome!\nearned " + giftedCoinAmount + " coins!");
        }
        else {
            SetNotificationText("earned " + giftedCoinAmount + " coins!");
        }

        // The button is disabled so the gift can be claimed once per game-over screen.
        giftButton.interactable = false;
        giftButton.GetComponent<Shadow>().enabled = false;

        userInteracted = true;
        if (restartCountdown.gameObject.activeInHierarchy) {
            restartCountdown.gameObject.SetActive(false);
        }
        GetComponent<AudioSource>().Play();
        // Stores the claim time as DateTime.ToBinary text; ActivateGameOverPanel parses it back to
        // enforce the 240-minute wait.
        PlayerPrefs.SetString("lastGiftTime", DateTime.Now.ToBinary().ToString());
        // The old total is kept so IncreaseCoin can count the label up from it, while the real
        // coin value is saved at once.
        coinBeforeReward = Player.GetInstance().coin;
        
        Player.GetInstance().coin += giftedCoinAmount;

        PlayerPrefs.SetInt("coin", Player.GetInstance().coin);
        // Starts the self-rescheduling count-up in IncreaseCoin after 0.2 seconds.
        Invoke("IncreaseCoin", 0.2f);
    }

    /// <summary>
    /// Writes the same text to every Text under the panel, which keeps a label and its shadow
    /// identical.
    /// </summary>
    private void SetNotificationText(string text) {
        notificationPanel.SetActive(true);
        Text[] notificationTexts = notificationPanel.GetComponentsInChildren<Text>();

        for (int i = 0; i < notificationTexts.Length; i++) {
            notificationTexts[i].text = text;
        }
    }

    #region PAUSE BUTTON
    /// <summary>
    /// From InGame it freezes time at once. From Pause it does not resume but starts the
    /// three-second countdown that Update ends with BackToGame. Other states do nothing.
    /// </summary>
    public void PauseButtonClicked() {

        if(GameController.gameState == GameState.InGame) {
            Time.timeScale = 0;
            GameController.gameState = GameState.Pause;

            pauseButton.image.color = new Color(1,1,1,1);
        }
        else if(GameController.gameState == GameState.Pause) {
            continueCountdown.text = "3";
            continueCountdownShadow.text = "3";
            // Disabling the button during the countdown stops a second tap from restarting
            // exitPauseTime.
            pauseButton.interactable = false;
            exitPauseTime = Time.realtimeSinceStartup;

            pauseButton.image.color = new Color(1, 1, 1, 0.25f);
        }
        
        
    }

    /// <summary>
    /// Putting exitPauseTime back to MaxValue makes the next pause wait for a tap instead of
    /// resuming at once.
    /// </summary>
    private void BackToGame() {
        pauseButton.interactable = true;
        Time.timeScale = 1;
        exitPauseTime = float.MaxValue;
        GameController.gameState = GameState.InGame;
    }
    #endregion

    void OnPlayerCrash() {
        // Arrives through the BroadcastMessage in GameController.PlayerCrashed. The state becomes
        // GameOver at once, while the panel follows three seconds later.
        Debug.Log("in OnPlayerCrash");
        Invoke("ActivateGameOverPanel", 3f);
        GameController.gameState = GameState.GameOver;
        if (PlayerPrefs.GetInt("initial", 1) == 1) {
            // Uses up the first-run flag: the welcome gift is armed and 'initial' is cleared, so
            // Awake shows the best score from then on.
            Debug.Log("in initial is 1");
            isInitialForWelcomeGift = true;
            PlayerPrefs.SetInt("initial", 0);
        }

        // ACHIEVEMENT CHECK
        if (currentPlayer.GetComponent<Car>().isPublicCar)
        {
            // The achievement checks read end-of-run values: a public car, at least 50 of
            // ruleBreakerTime, and at least 10 of offRoadTime. Each is reported with 100 as its
            // progress.
            Achievements.SubmitAchievement("CgkIgIbFzrIdEAIQCw", 100);
        }
        if (Player.GetInstance().ruleBreakerTime >= 50f)
        {
            Achievements.SubmitAchievement("CgkIgIbFzrIdEAIQCA", 100);
        }
        if (Player.GetInstance().offRoadTime >= 10f)
        {
            Achievements.SubmitAchievement("CgkIgIbFzrIdEAIQCQ", 100);
        }
    }

    private void ActivateGameOverPanel() {
        restartCountdown.text = string.Empty;
        gameOverPanel.SetActive(true);
        // Starting the clock here makes the restart countdown in Update run from when the panel
        // appears, not from the crash.
        gameOverPanelActivatedTime = Time.time;
        pauseButton.gameObject.SetActive(false);
        fuelBars.gameObject.SetActive(false);
        fuelBackground.gameObject.SetActive(false);
        highScoreText.gameObject.SetActive(false);
        highScoreTextShadow.gameObject.SetActive(false);

        Debug.Log("game count is " + GameController.gameCount);

        DateTime dtNow = System.DateTime.Now;
        // With no stored gift time, it falls back to DateTime.MinValue, so the difference is huge
        // and the first gift is available.
        DateTime lastGiftTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastGiftTime", DateTime.MinValue.ToBinary().ToString())));
        timeSpanDifference = dtNow.Subtract(lastGiftTime);
        Debug.Log("Difference.TotalSeconds : " + timeSpanDifference.TotalHours);
        // The gift opens once more than 239 minutes have passed since the last claim.
        if (timeSpanDifference.TotalMinutes > 239) {
            enableGiftButton = true;
        }
        else {
            enableGiftButton = false;
        }

        // Only one offer is shown, in priority order: the gift, rate us, a 40% chance of the ad
        // button when an ad is ready, and otherwise a disabled gift button with the time left.
        if (enableGiftButton) {
            giftButton.gameObject.SetActive(true);
            giftButton.GetComponent<Animator>().SetBool("isEnabled", true);
        }
        // only show rate us button in gameover screen only if 10 games played or 100 points scored and not clicked before
        else if ((GameController.gameCount > 10 || Player.GetInstance().score > 100) && PlayerPrefs.GetInt("rateButtonClicked", 0) == 0) {
            rateUsButton.gameObject.SetActive(true);
            rateUsButton.GetComponent<Animator>().SetBool("isEnabled", true);
        }
        // watch videos to earn coins
        else if(UnityEngine.Random.value > 0.6 && Advertisement.IsReady()) { 
            showAdButton.gameObject.SetActive(true);
            showAdButton.GetComponent<Animator>().SetBool("isEnabled", true);
        }
        // show time left until next gift
        else {
            giftButton.gameObject.SetActive(true);
            giftButton.interactable = false;
            giftButton.GetComponent<Shadow>().enabled = false;
            // For example, 100 minutes elapsed leaves 140, shown as '2h 20m'; under an hour, only
            // minutes are shown.
            int minutesLeft = 240 - (int)timeSpanDifference.TotalMinutes;
            int hoursLeft = minutesLeft / 60;
            int remainedMinutes = minutesLeft % 60;
            if(hoursLeft == 0) {
                SetNotificationText(remainedMinutes + "m for next gift");
            }
            else {
                SetNotificationText(hoursLeft + "h " + remainedMinutes + "m for next gift");
            }
            
        }


        Debug.Log("crashedCarCount is "  +GameController.GetInstance().crashedCarCount);
        if (GameController.GetInstance().crashedCarCount >= 3)
        {
            Achievements.SubmitAchievement("CgkIgIbFzrIdEAIQCg", 100);
        }
        // The high score is recorded here with the run's final score, after the offer buttons are
        // chosen.
        GameController.GetInstance().UpdateHighScore();

        // new achievements
        if (PlayerPrefs.GetInt("ach_CgkIgIbFzrIdEAIQBA", 0) == 0) {
            Achievements.SubmitAchievement("CgkIgIbFzrIdEAIQBA", 100);
        }
    }

    public void OpenInAppPurchasePanel() {
        // Cancels the automatic restart, then shows closingImage with a click sound.
        userInteracted = true;
        if (restartCountdown.gameObject.activeInHierarchy) {
            restartCountdown.gameObject.SetActive(false);
        }
        closingImage.SetActive(true);
        GetComponent<AudioSource>().PlayOneShot(buttonClip);
    }
    
    public void CloseInAppPurchasePanel() {
    }

    public void OnRateUsButtonClicked() {
        // Setting 'rateButtonClicked' stops ActivateGameOverPanel from offering this button again.
        PlayerPrefs.SetInt("rateButtonClicked" , 1);
        rateUsButton.interactable = false;
        rateUsButton.GetComponent<Shadow>().enabled = false;
        userInteracted = true;
        if (restartCountdown.gameObject.activeInHierarchy) {
            restartCountdown.gameObject.SetActive(false);
        }
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.brakefree");
    }

    public void OnSettingsButtonClicked() {
        // Toggles the settings panel, closing the info panel first.
        if(infoPanel.activeSelf) {
            infoPanel.SetActive(false);
        }
        userInteracted = true;
        if (restartCountdown.gameObject.activeInHierarchy) {
            restartCountdown.gameObject.SetActive(false);
        }
        if (settingsPanel.activeSelf) {
            settingsPanel.SetActive(false);
            isSettingsPanelOpen = false;
        }
        else {
            // The animators are turned back on when the panel opens, because MuteUnmute turns off
            // the animator of the icon it shows.
            shadowButtonAnimator.enabled = true;
            noShadowButtonAnimator.enabled = true;

            unmuteImage.GetComponent<Animator>().enabled = true;
            muteImage.GetComponent<Animator>().enabled = true;

            // The visible icon follows the stored 'muted' value, and 'shadows' chooses which
            // shadow button is visible in the same way.
            if (PlayerPrefs.GetInt("muted", 0) == 1) {
                unmuteImage.SetActive(true);
                muteImage.SetActive(false);
            }
            else {
                unmuteImage.SetActive(false);
                muteImage.SetActive(true);
            }


            if (PlayerPrefs.GetInt("shadows", 0) == 1) {
                noShadowButtonAnimator.gameObject.SetActive(false);
                shadowButtonAnimator.gameObject.SetActive(true);
            }
            else {
                noShadowButtonAnimator.gameObject.SetActive(true);
                shadowButtonAnimator.gameObject.SetActive(false);
            }
            isSettingsPanelOpen = true;
            settingsPanel.SetActive(true);
        }
        GetComponent<AudioSource>().PlayOneShot(buttonClip);
    }

    public void ShowAd() {
        // If no ad is ready, nothing is shown and no reward follows, but the tap still counts as
        // interaction.
        ShowOptions options = new ShowOptions();
        options.resultCallback = AdCallbackhandler;

        if(Advertisement.IsReady()) {
            Advertisement.Show("rewardedVideo", options);
        }
        userInteracted = true;
        if (restartCountdown.gameObject.activeInHierarchy) {
            restartCountdown.gameObject.SetActive(false);
        }
        GetComponent<AudioSource>().PlayOneShot(buttonClip);
    }

    public void ShowFuelAd() {
        // Hides the button, marks the one fuel ad as used and pauses the game before showing the
        // ad.
        fuelAdButton.gameObject.SetActive(false);
        watchedFuelAd = true;
        PauseButtonClicked();

        ShowOptions options = new ShowOptions();
        options.resultCallback = FuelAdCallbackhandler;

        if (Advertisement.IsReady()) {
            Advertisement.Show("fuelVideo", options);
        }
        
    }

    private void FuelAdCallbackhandler(ShowResult result) {
        switch (result) {

            // finished successfully
            case ShowResult.Finished: {
                    Debug.Log("Fuel Ad Finished. Rewarding player...");
                    // earnedFuelFromAd is left for Player to act on. The game is still paused, so
                    // PauseButtonClicked starts the resume countdown here.
                    playerScript.earnedFuelFromAd = true;
                    PauseButtonClicked();
                    break;
                }

            // skipped
            case ShowResult.Skipped: {
                    Debug.Log("Ad skipped. Son, I am dissapointed in you");
                    break;
                }

            // failed
            case ShowResult.Failed: {
                    Debug.Log("I swear this has never happened to me before");
                    break;
                }
        }
    }

    private void AdCallbackhandler(ShowResult result) {
        switch (result) {

            // finished successfully
            case ShowResult.Finished: {
                    Debug.Log("Ad Finished. Rewarding player...");
                    // The rewarded video pays a fixed 50 coins, saved at once and then animated by
                    // IncreaseCoin; skipped or failed ads pay nothing.
                    showAdButton.interactable = false;
                    showAdButton.GetComponent<Shadow>().enabled = false;
                    GetComponent<AudioSource>().Play();
                    coinBeforeReward = Player.GetInstance().coin;
                    
                    giftedCoinAmount = 50;
                    Player.GetInstance().coin += giftedCoinAmount;

                    PlayerPrefs.SetInt("coin", Player.GetInstance().coin);
                    SetNotificationText("earned " + giftedCoinAmount + " coins!");
                    Invoke("IncreaseCoin", 0.2f);
                    break;
                }

            // skipped
            case ShowResult.Skipped: {
                    Debug.Log("Ad skipped. Son, I am dissapointed in you");
                    break;
                }

            // failed
            case ShowResult.Failed: {
                Debug.Log("I swear this has never happened to me before");
                    break;
                }
        }
    }

    void IncreaseCoin() {
        // Raises the shown value by a 25th of the reward every 0.1 seconds until it reaches the
        // real total. Every amount used here is a multiple of 25, so 25 steps land exactly, e.g.
        // 150 rises in steps of 6.
        if(coinBeforeReward < Player.GetInstance().coin) {
            int coinsLeft = Player.GetInstance().coin - coinBeforeReward;
            // if coinsLeft is lower then 0.2f distance then gift then don't play sound
            // this is for welcome gift, because when too much coin value increases, coin SFX volume
            // becomes too loud and unnatural
            if(coinsLeft < giftedCoinAmount - 5) {
                GetComponent<AudioSource>().PlayOneShot(coinSound);
            }
            coinBeforeReward += giftedCoinAmount / 25;
            coin.text = string.Empty + coinBeforeReward;
            coinShadow.text = string.Empty + coinBeforeReward;

            Invoke("IncreaseCoin", 0.1f);
        }
        else {
            isAnimateForWelcomeGift = false;
        }
    }

    public void OnLeaderboardButtonClicked() {
        if (infoPanel.activeSelf) {
            infoPanel.SetActive(false);
        }

        userInteracted = true;
        if (restartCountdown.gameObject.activeInHierarchy) {
            restartCountdown.gameObject.SetActive(false);
        }
        // Opens the leaderboard UI through Unity's Social API, after cancelling the automatic
        // restart.
        Social.ShowLeaderboardUI();
        GetComponent<AudioSource>().PlayOneShot(buttonClip);
    }

    public void OnAchievementButtonClicked() {
        if (infoPanel.activeSelf) {
            infoPanel.SetActive(false);
        }
        userInteracted = true;
        if (restartCountdown.gameObject.activeInHierarchy) {
            restartCountdown.gameObject.SetActive(false);
        }
        Social.ShowAchievementsUI();
        GetComponent<AudioSource>().PlayOneShot(buttonClip);
    }

    public void MuteUnmute() {

        if (infoPanel.activeSelf) {
            infoPanel.SetActive(false);
        }

        // The click sound starts before the volume changes.
        GetComponent<AudioSource>().PlayOneShot(buttonClip);

        if (PlayerPrefs.GetInt("muted", 0) == 1) {
            PlayerPrefs.SetInt("muted", 0);
            AudioListener.volume = 1;
            // The animator of the icon shown next is turned off; OnSettingsButtonClicked turns it
            // back on when the panel reopens.
            muteImage.GetComponent<Animator>().enabled = false;
            unmuteImage.SetActive(false);
            muteImage.SetActive(true);

        }
        else {
            AudioListener.volume = 0;
            PlayerPrefs.SetInt("muted", 1);
            unmuteImage.SetActive(true);
            unmuteImage.GetComponent<Animator>().enabled = false;
            muteImage.SetActive(false);
        }
    }

    public void ShowInfo() {
        // Toggles the info panel; the other settings buttons close it before acting.
        infoPanel.SetActive(!infoPanel.activeSelf);
        GetComponent<AudioSource>().PlayOneShot(buttonClip);
    }
    
    public void ShareButtonClicked() {
        if (infoPanel.activeSelf) {
            infoPanel.SetActive(false);
        }
        userInteracted = true;
        if (restartCountdown.gameObject.activeInHierarchy) {
            restartCountdown.gameObject.SetActive(false);
        }

        // Runs only outside the editor, because it calls Android classes through the Java bridge.
        if (!Application.isEditor)
        {
            //create the android intent object
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

            //add some action to intent
            intentObject.Call<AndroidJavaObject>("setAction",
                            intentClass.GetStatic<string>("ACTION_SEND"));

            //add the text to share
            string textToShare = "I scored " + PlayerPrefs.GetInt("best", 0) + " on #BrakeFree game! Can you beat it? Get the game here: http://brakefree.example";
            intentObject.Call<AndroidJavaObject>("putExtra",
                            intentClass.GetStatic<string>("EXTRA_TEXT"), textToShare);

            //set the type
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            // Wraps the ACTION_SEND text/plain intent, which carries the best score, in a chooser
            // and starts it from Unity's current activity.
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "SHARE WITH");
            currentActivity.Call("startActivity", chooser);
        }
    }

}
