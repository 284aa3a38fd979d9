/*
 * Drives the player's car across a grid of lanes. Update expires timed pickups and turns touch
 * swipes or arrow keys into pending turn flags. FixedUpdate uses those flags to move the car
 * sideways toward the target lane, sets its forward velocity from speed, and drains fuel. Trigger
 * contacts with pickups change coins, fuel and timed states, which Update later expires, while
 * solid collisions report a crash upward and, 0.1 s later, stop the car's own steering. Score and
 * coin values feed the GUI texts fetched in Start, and coins are written to PlayerPrefs when a
 * crash or an empty tank ends the run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Cached reference, filled lazily by GetInstance.
    /// </summary>
    public static Player instance;

    private Car myCar;

    /// <summary>
    /// Set 0.1 s after a collision by SetCollided; once true, FixedUpdate stops steering and
    /// setting velocity and only keeps the car level.
    /// </summary>
    private bool hasCollided;

    /// <summary>
    /// Seconds spent with |x| above 7, which only the outermost lanes (x = 7.5 or -7.5) reach;
    /// logged when fuel runs out.
    /// </summary>
    public float offRoadTime;

    /// <summary>
    /// Seconds spent in lanes 2 and 3 (x = -1.5 and -4.5), accumulated in FixedUpdate.
    /// </summary>
    public float ruleBreakerTime;

    private bool bestReached;

    private int currentRoadSegmentIndex;

    public float speed;

    public Text inGameScore;

    public Text inGameScoreShadow;

    public Text inGameCoin;

    public Text inGameCoinShadow;

    public int best;

    public int score;

    public int coin;

    public int beforeRewardedCoins;

    public CarEffects carEffects;

    EnvironmentGenerator environmentGenerator;

    CameraController cameraController;

    /// <summary>
    /// While true, coin and fuel pickups give twice their amount; Update clears it after
    /// doubleStateExpirationTime.
    /// </summary>
    public bool doubleState;

    public float doubleStateExpirationTime;

    Tire[] tires;

    /// <summary>
    /// Cruising speed; Update overwrites it every frame with 25 during a speedup pickup and 20
    /// otherwise.
    /// </summary>
    float baseSpeed = 25;

    /// <summary>
    /// Sideways position the car glides toward; each lane change moves it by 3, so lane 1 starts at
    /// 1.5, lane 2 sits at -1.5 and lane -1 at 7.5.
    /// </summary>
    float xTarget = 1.5f;

    /// <summary>
    /// Pending turn requests set by input and cleared by FixedUpdate only once speed exceeds 10, so
    /// a request made while slower stays queued until then.
    /// </summary>
    bool shouldTurnLeft;

    bool shouldTurnRight;

    bool isTriggerEnabled;

    public bool earnedFuelFromAd;

    /// <summary>
    /// Remaining 0.1 fuel steps granted by an ad, consumed by AddFuelFromAd.
    /// </summary>
    int fuelCountFromAd;

    public bool isFuelNearZero;

    public GameObject[] starsPrefab;

    /// <summary>
    /// Only stars[0] is instantiated in Start, and the beer pickup shows it.
    /// </summary>
    public GameObject[] stars;

    float starsRotationSpeed;

    public bool isBeerPickupActive;

    public bool isSpeedupPickupActive;

    /// <summary>
    /// Lane number from -1 to 4; turning left raises it and lowers xTarget.
    /// </summary>
    int laneIndex = 1;

    Collider[] myColliders;

    public float beerPickupExpirationTime;

    public float speedupPickupExpirationTime;

    /// <summary>
    /// Time of the previous lane change, used to decide whether a quick second turn can skid.
    /// </summary>
    float lastTurnTime;

    float lastCrashTime;

    public bool isSkidding;

    public bool isCoinMagnet;

    float tireSoundThreshold = .35f;

    float crashSoundThreshold = .1f;

    Vector2 beginTouchPosition = Vector2.zero;

    Vector2 endTouchPosition = Vector2.zero;

    float touchBeginTime;

    /// <summary>
    /// Swipe distances are divided by this so the swipe threshold scales with screen size.
    /// </summary>
    float screenDiagonalSize;

    float defaultVolume;

    /// <summary>
    /// True from a touch's start until it has produced a turn or a tap, so one touch yields at most
    /// one action.
    /// </summary>
    bool canMove;

    public float catchUpTime;

    public AudioClip tireSound;

    GameObject sparkPrefab;

    AudioClip rewardedSound;

    public AudioClip scoreSound;

    /// <summary>
    /// Tank level; pickups clamp it to 0..1, and it drains 0.025 per second during play, so a full
    /// tank lasts 40 s.
    /// </summary>
    public float fuel = 1;

    /// <summary>
    /// Returns the cached instance, searching the scene for a Player only when the field is unset
    /// or its object has been destroyed.
    /// </summary>
    public static Player GetInstance()
    {

        if (!instance)
        {

            instance = FindObjectOfType<Player>();
        }

        return instance;
    }

    void Awake()
    {

        // The first game waits in PreGame, where Update ignores input and FixedUpdate only keeps
        // the car level; later games start straight in play.
        if (GameController.isFirstGame)
        {
            GameController.gameState = GameState.PreGame;
        }
        else
        {
            GameController.gameState = GameState.InGame;
        }

        myCar = GetComponent<Car>();
        isCoinMagnet = myCar.isCoinMagnet;
        Debug.Log("is coin magnet " + isCoinMagnet);
        tires = GetComponentsInChildren<Tire>();
        // Six star prefabs are loaded by name from Resources; Start instantiates only the first.
        starsPrefab = new GameObject[6] {
            Resources.Load("Stars0") as GameObject,
            Resources.Load("Stars1") as GameObject,
            Resources.Load("Stars2") as GameObject,
            Resources.Load("Stars3") as GameObject,
            Resources.Load("Stars4") as GameObject,
            Resources.Load("Stars5") as GameObject

        };

    }

    void Start()
    {
        
        carEffects = GetComponent<CarEffects>();
        myColliders = GetComponentsInChildren<Collider>();
        sparkPrefab = Resources.Load("Particles") as GameObject;
        environmentGenerator = EnvironmentGenerator.GetInstance();
        cameraController = CameraController.GetInstance();
        // Screen diagonal in pixels, e.g. about 2203 for 1920x1080.
        screenDiagonalSize = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);            
        best = PlayerPrefs.GetInt("best", 0);
        coin = PlayerPrefs.GetInt("coin", 0);
        GUIController guiController = GUIController.GetInstance();
        inGameScore = guiController.score;
        inGameScoreShadow = guiController.scoreShadow;
        inGameCoin = guiController.coin;
        inGameCoinShadow = guiController.coinShadow;
        inGameCoin.text = coin + string.Empty;
        // Starting at 10 means turns are held back until the car accelerates past 10 in
        // FixedUpdate.
        speed = 10;
        fuel = 1;
        if (stars == null)
        {

            // Stars float half a unit above the car's roof and a third of its length toward the
            // rear.
            Vector3 pos = transform.position;
            pos.y += myCar.height + 0.5f;
            pos.z -= myCar.length * 0.33f;
            stars = new GameObject[6];

            for (int i = 0; i < 1; i++)
            {

                stars[i] = Instantiate(starsPrefab[i], pos, Quaternion.identity);
                // Parented so they follow the car, and hidden until a beer pickup.
                stars[i].transform.parent = transform;
                starsRotationSpeed = stars[i].GetComponent<Stars>().rotationSpeed;
                stars[i].SetActive(false);
            }
        }

        inGameScore.text = score + string.Empty;
    }

    void HandleKeyboardInput()
    {
        // T flips every collider between trigger and solid, so with triggers on the car passes
        // through obstacles instead of colliding.
        if (Input.GetKeyDown(KeyCode.T))
        {
            foreach (Collider collider in myColliders)
            {
                collider.isTrigger = !collider.isTrigger;
            }
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            myCar.OnPlayerTap();
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {

            // While a beer pickup is active the arrow keys are swapped.
            if (isBeerPickupActive)
            {
                shouldTurnRight = true;
            }
            else
            {
                shouldTurnLeft = true;
            }

        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {

            if (isBeerPickupActive)
            {
                shouldTurnLeft = true;
            }
            else
            {
                shouldTurnRight = true;
            }

        }
    }

    /// <summary>
    /// Adds 0.1 fuel with a sound, then reschedules itself 0.15 s later until the ad's steps run
    /// out or fuel reaches 0.95; from 0.3 the chain adds seven steps to about 1.0 and stops with
    /// one step unused, and a start just under 0.95 ends slightly above 1.
    /// </summary>
    void AddFuelFromAd()
    {

        if (fuelCountFromAd > 0 && fuel < 0.95f)
        {
            fuelCountFromAd--;
            fuel += 0.1f;
            myCar.defaultSource.PlayOneShot(GameController.GetInstance().gameSounds[0]);
            Invoke("AddFuelFromAd", 0.15f);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            // C saves a screenshot at double resolution, named by the current timestamp.
            Application.CaptureScreenshot("c:\\screenshots\\" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff") + ".png", 2 );
        }

        // Nothing below runs in PreGame, so pickup timers and input wait until play starts.
        if (GameController.gameState == GameState.PreGame)
        {
            return;
        }

        if (earnedFuelFromAd)
        {

            // The flag is consumed once, starting a chain of up to eight timed fuel steps.
            earnedFuelFromAd = false;
            fuelCountFromAd = 8;
            Invoke("AddFuelFromAd", 0.15f);

        }

        if (isBeerPickupActive && Time.time > beerPickupExpirationTime)
        {
            isBeerPickupActive = false;
        }

        if (isSpeedupPickupActive && Time.time > speedupPickupExpirationTime)
        {
            isSpeedupPickupActive = false;
        }

        // Set every frame, so the higher speed ends as soon as the speedup timer expires;
        // FixedUpdate then eases speed toward the new value.
        if (isSpeedupPickupActive)
        {
            baseSpeed = 25;
        }
        else
        {
            baseSpeed = 20;
        }

        if (doubleState && Time.time > doubleStateExpirationTime)
        {
            doubleState = false;
        }

        // Input is read only during play, not after game over.
        if (GameController.gameState == GameState.InGame)
        {
            HandleTouchInput();
            HandleKeyboardInput();
        }

    }



    void FixedUpdate()
    {

        // After a crash or before play, the car's own driving is skipped; only pitch and roll are
        // cleared.
        if (hasCollided || GameController.gameState == GameState.PreGame)
        {
            AlignToGround();
            return;
        }

        bool hasTurned = false;



        // Left lowers xTarget by one lane width; in lane 4, the outermost, it only plays a blocked
        // sound.
        if (shouldTurnLeft && speed > 10f)
        {
            shouldTurnLeft = false;
            if (laneIndex < 4)
            {
                xTarget -= 3f;
                laneIndex++;
                hasTurned = true;
            }
            else if (laneIndex == 4)
            {
                myCar.defaultSource.PlayOneShot(GameController.GetInstance().gameSounds[2]);
            }
        }

        // Right mirrors this, down to lane -1.
        if (shouldTurnRight && speed > 10f)
        {
            shouldTurnRight = false;
            if (laneIndex > -1)
            {
                xTarget += 3f;
                laneIndex--;
                hasTurned = true;
            }
            else if (laneIndex == -1)
            {
                myCar.defaultSource.PlayOneShot(GameController.GetInstance().gameSounds[2]);
            }
        }

        if (hasTurned)
        {

            // A second turn within 0.35 s of the previous one skids half the time; the timestamp
            // updates on every successful turn, so rapid repeated turns keep qualifying.
            if (Time.time - lastTurnTime < tireSoundThreshold && UnityEngine.Random.Range(0f, 1f) <= .5f)
            {
                isSkidding = true;
                myCar.OnCarSkidding();
            }
            else
            {
                isSkidding = false;
            }
            lastTurnTime = Time.time;
        }

        if (Mathf.Abs(transform.position.x) > 7)
        {
            offRoadTime += Time.fixedDeltaTime;
        }

        if (fuel > 0)
        {
            // With fuel, speed rises 2 per second up to baseSpeed and falls 2 per second above it,
            // so after a speedup ends it drifts from 25 to 20 in about 2.5 s.
            if (speed < baseSpeed)
            {
                speed += Time.fixedDeltaTime * 2;
                if (speed > baseSpeed)
                {
                    speed = baseSpeed;
                }
            }
            else
            {
                speed -= Time.fixedDeltaTime * 2;
            }

        }
        else
        {

            // Out of fuel, the car brakes at 10 per second, from 20 to a stop in 2 s, then saves
            // coins and reports the crash upward.
            if (speed > 0)
            {
                speed -= Time.fixedDeltaTime * 10;
                speed = Mathf.Max(0, speed);
                if (speed < 0.01f)
                {

                    if (GameController.gameState != GameState.GameOver)
                    {
                        PlayerPrefs.SetInt("coin", coin);
                        SendMessageUpwards("PlayerCrashed");
                        Debug.Log("rule breaker time is " + ruleBreakerTime);
                        Debug.Log("off road time is" + offRoadTime);
                    }

                }
            }

        }

        if (laneIndex == 2 || laneIndex == 3)
        {
            ruleBreakerTime += Time.fixedDeltaTime;
        }

        // Velocity is set directly each step, replacing whatever physics produced on all axes.
        GetComponent<Rigidbody>().velocity = speed * Vector3.forward;

        // Each step closes a fixed share of the sideways gap, e.g. 10% with a 0.02 s step, so a
        // 3-unit lane change eases in; y is pinned to 0.
        float xPos = Mathf.Lerp(transform.position.x, xTarget, Time.fixedDeltaTime * 5);

        Vector3 pos = transform.position;
        pos.x = xPos;
        pos.y = 0;
        transform.position = pos;

        // The nose turns at most 1.5 degrees per step toward a point 5 units ahead at the target
        // x, so it leans into lane changes and straightens as x reaches xTarget.
        transform.rotation = Quaternion.RotateTowards(
            transform.rotation,
            Quaternion.LookRotation(new Vector3(xTarget, transform.position.y, transform.position.z + 5) - transform.position),
            1.5f
        );

        AlignToGround();
        UpdateFuel();
    }

    /// <summary>
    /// Keeps only the yaw, so bumps cannot pitch or roll the car.
    /// </summary>
    void AlignToGround()
    {
        Vector3 euler = transform.rotation.eulerAngles;
        euler.x = euler.z = 0;
        transform.rotation = Quaternion.Euler(euler);
    }

    /// <summary>
    /// Drains fuel only during play and sets isFuelNearZero below 0.05; nothing here resets it, and
    /// the fuel pickup reads it for an achievement.
    /// </summary>
    private void UpdateFuel()
    {
        if (GameController.gameState == GameState.InGame)
        {
            fuel -= Time.fixedDeltaTime * 0.025f;
            if (fuel < 0.05f)
            {
                isFuelNearZero = true;
            }
        }
    }

    /// <summary>
    /// Before play the lights switch at once; during play the switch is delayed by a random 1 to 3
    /// s through Invoke.
    /// </summary>
    public void OnWeatherChange(WeatherSystem.WeatherType weatherType)
    {
        if (GameController.gameState == GameState.PreGame)
        {
            if (weatherType == WeatherSystem.WeatherType.Rainy)
            {
                TurnOnLights();
            }
            else
            {
                TurnOffLights();
            }
            return;
        }
        if (weatherType == WeatherSystem.WeatherType.Rainy)
        {
            Invoke("TurnOnLights", UnityEngine.Random.Range(1f, 3f));
        }
        else
        {
            Invoke("TurnOffLights", UnityEngine.Random.Range(1f, 3f));
        }
    }

    public void TurnOnLights()
    {
        myCar.carEffects.TurnOnFrontLights();
        myCar.carEffects.TurnOnBackLights();
    }

    public void TurnOffLights()
    {

        myCar.carEffects.TurnOffFrontLights();
        myCar.carEffects.TurnOffBackLights();
    }

    /// <summary>
    /// Ignores anything that is not a pickup, a pickup already taken, and every state but play;
    /// isPicked is set before the effect, so a second car collider entering the same pickup cannot
    /// collect it again.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        Pickup pickup = other.GetComponent<Pickup>();

        if (!pickup)
        {
            return;
        }

        if (pickup.isPicked)
        {
            return;
        }

        if (GameController.gameState != GameState.InGame)
        {
            return;
        }

        pickup.isPicked = true;
        pickup.OnPickedByPlayer();
        // The tag decides the effect: a coin gives 1 and a mega coin 5, each doubled under
        // doubleState, with pop animations on the counter and its shadow.
        if (other.tag.Equals("Coin"))
        {
            coin += 1;

            if (doubleState)
            {
                coin += 1;
            }

            inGameCoin.text = coin + string.Empty;
            inGameCoin.GetComponent<Animator>().SetTrigger("shouldPop");
            inGameCoinShadow.GetComponent<Animator>().SetTrigger("shouldPop");
        }
        else if (other.tag.Equals("MegaCoin"))
        {
            coin += 5;

            if (doubleState)
            {
                coin += 5;
            }

            inGameCoin.text = coin + string.Empty;
            inGameCoin.GetComponent<Animator>().SetTrigger("shouldPopBig");
            inGameCoinShadow.GetComponent<Animator>().SetTrigger("shouldPopBig");
        }
        else if (other.tag.Equals("Fuel"))
        {
            // Taking fuel while near empty earns an achievement; the refill is 0.1, or 0.2 when
            // doubled, clamped to 1.
            if (isFuelNearZero)
            {
                Achievements.SubmitAchievement("ACHIEVEMENT_ID_LOW_FUEL", 100.0);
            }
            fuel += 0.1f;
            if (doubleState)
            {
                fuel += 0.1f;
            }

            fuel = Mathf.Clamp(fuel, 0, 1);
        }
        else if (other.tag.Equals("Beer"))
        {
            // Beer swaps left and right input for 6 s and shows the stars, restarting their
            // animation from the first frame.
            isBeerPickupActive = true;
            beerPickupExpirationTime = Time.time + 6;
            stars[0].SetActive(true);
            stars[0].GetComponent<Animator>().Play("Stars", 0, 0);
        }
        else if (other.tag.Equals("Speedup"))
        {
            // Speedup raises baseSpeed to 25 for 5 s and MakeDouble doubles pickups for 20 s;
            // picking either again restarts its timer.
            isSpeedupPickupActive = true;
            speedupPickupExpirationTime = Time.time + 5;
        }
        else if (other.tag.Equals("MakeDouble"))
        {
            doubleState = true;
            doubleStateExpirationTime = Time.time + 20;
        }
    }

    void OnCollisionStay(Collision collision)
    {

        CreateSparks(collision);
    }

    /// <summary>
    /// When the relative impact speed exceeds 5, spawns a spark half the time at one random contact
    /// point.
    /// </summary>
    void CreateSparks(Collision collision)
    {
        if (collision.relativeVelocity.magnitude > 5)
        {
            if (UnityEngine.Random.value > 0.5)
            {

                ContactPoint[] contactPoints = collision.contacts;
                int contactPointIndex = UnityEngine.Random.Range(0, contactPoints.Length);
                Instantiate(sparkPrefab, contactPoints[contactPointIndex].point, sparkPrefab.transform.rotation);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {

        CreateSparks(collision);

        // The car's crash reaction runs at most once per 0.1 s, so several contacts in quick
        // succession trigger it once.
        if (Time.time - lastCrashTime >= 0.1f)
        {
            myCar.OnPlayerCrashed();
            lastCrashTime = Time.time;
        }

        isSkidding = true;
        // Steering stops through SetCollided 0.1 s later; until then FixedUpdate keeps driving the
        // car.
        Invoke("SetCollided", .1f);

        // Hitting anything not tagged Car earns the crash achievement.
        if (collision.gameObject.tag != "Car")
        {
            Achievements.SubmitAchievement("ACHIEVEMENT_ID_CRASH", 100.0);
        }

        // Unless the game is already over, the crash is reported upward and coins are saved; the
        // camera then stops and shakes in proportion to impact speed, e.g. a shake of 1 at 25.
        if (GameController.gameState != GameState.GameOver)
        {
            SendMessageUpwards("PlayerCrashed");
            PlayerPrefs.SetInt("coin", coin);
        }

        cameraController.Stop();
        cameraController.Shake(collision.relativeVelocity.magnitude / 25);
    }

    /// <summary>
    /// Marks the car as crashed and turns all its lights on.
    /// </summary>
    void SetCollided()
    {
        hasCollided = true;
        carEffects.TurnOnBackLights();
        carEffects.TurnOnFrontLights();
    }



    /// <summary>
    /// Reads only the first touch, and ignores it while the pointer is over UI.
    /// </summary>
    void HandleTouchInput()
    {
        if (EventSystem.current.IsPointerOverGameObject(0))
        {
            return;
        }

        int touchIndex = 0;



        if (Input.touchCount > 0)
        {

            if (Input.GetTouch(touchIndex).phase == TouchPhase.Began)
            {

                beginTouchPosition = Input.GetTouch(touchIndex).position;
                touchBeginTime = Time.time;
                canMove = true;

            }
            else if (Input.GetTouch(touchIndex).phase == TouchPhase.Moved)
            {

                if (canMove)
                {

                    endTouchPosition = Input.GetTouch(touchIndex).position;

                    // The swipe is projected onto the down-right diagonal, so rightward or
                    // downward motion counts as right, and leftward or upward motion as left; the
                    // result is divided by the screen diagonal and must pass 1%: on 1920x1080 a
                    // 40-pixel rightward swipe gives about 28.3/2203 ≈ 0.013, a right turn.
                    Vector2 distance = endTouchPosition - beginTouchPosition;
                    Vector2 crossVector = (Vector2.right + Vector2.down);
                    crossVector.Normalize();
                    float dotProd = Vector2.Dot(distance, crossVector);

                    float myDistance = dotProd / screenDiagonalSize;
                    if (myDistance < -0.01f)
                    {
                        // Beer reverses the swipe direction.
                        if (isBeerPickupActive)
                        {
                            shouldTurnRight = true;
                        }
                        else
                        {
                            shouldTurnLeft = true;
                        }

                        canMove = false;

                    }
                    else if (myDistance > 0.01f)
                    {

                        if (isBeerPickupActive)
                        {
                            shouldTurnLeft = true;
                        }
                        else
                        {
                            shouldTurnRight = true;
                        }

                        canMove = false;
                    }
                }
            }
            else if (Input.GetTouch(touchIndex).phase == TouchPhase.Ended)
            {

                // A touch that already produced a turn ends without a tap.
                if (canMove == false)
                {
                    return;
                }

                canMove = false;

                // Only a touch shorter than 0.2 s counts as a tap.
                float touchDuration = Time.time - touchBeginTime;
                if (touchDuration >= 0.2f)
                {
                    return;
                }
                else
                {
                    myCar.OnPlayerTap();
                }

            }
        }
    }

    /// <summary>
    /// Adds one point and pops the counter every 50 points or on tying the best score, with a sound
    /// on the tie.
    /// </summary>
    public void IncrementScore()
    {

        score++;

        inGameScore.text = score + string.Empty;

        if (score % 50 == 0 || score == best)
        {

            inGameScore.GetComponent<Animator>().SetTrigger("shouldPopBig");
            inGameScoreShadow.GetComponent<Animator>().SetTrigger("shouldPopBig");

            if (score == best)
            {
                myCar.defaultSource.PlayOneShot(GameController.GetInstance().gameSounds[3]);
            }

        }

        // When the previous score was all nines, the new score has one more digit, so the
        // high-score texts shift 30 to the right; going from 99 to 100 shifts them, going from 100
        // to 101 does not.
        bool allDigitsAreNine = true;

        string scoreMinusOne = (score - 1) + string.Empty;

        for (int i = 0; i < scoreMinusOne.Length; i++)
        {
            if (scoreMinusOne[i] != '9')
            {
                allDigitsAreNine = false;
                break;
            }
        }


        if (allDigitsAreNine)
        {
            GUIController.GetInstance().highScoreText.offsetMin += Vector2.right * 30;
            GUIController.GetInstance().highScoreTextShadow.offsetMin += Vector2.right * 30;
        }
    }

    void Restart()
    {
    }
}
