/*
 * Drives a traffic car. Start turns it toward +z when its x is zero or positive and toward -z
 * otherwise, nudges it sideways, and switches its lights on when it is raining. FixedUpdate keeps
 * its velocity along that facing, keeps it level, and removes it once it is 25 units behind the
 * player; after a collision, or outside InGame, it only keeps it level. Update gives the player
 * one point when the car passes during play and fades siren volume by distance. Missile triggers
 * burn the car, and a collision marks it as crashed 0.1 s later.
 */
using UnityEngine;

public class NonPlayer : MonoBehaviour
{
    Transform myTransform;
    Transform playerTransform;
    Car myCar;
    Rigidbody myRigidbody;
    WeatherSystem weatherSystem;
    bool hasCollided;
    bool isCounted;
   
    public bool shouldPlaySirenSound;

    Player player;
    /// <summary>
    /// A value from 0 to 9. Only 9 passes the &gt; 8 test in FixedUpdate, so about one car in ten
    /// can flash its headlights.
    /// </summary>
    int random;

    bool hasPlayedHornSound;

    void Start()
    {
        myTransform = transform;
        myCar = GetComponent<Car>();
        myRigidbody = GetComponent<Rigidbody>();
        player = Player.GetInstance();
        playerTransform = player.transform;
        weatherSystem = WeatherSystem.GetInstance();

        myTransform.LookAt(myTransform.position + Vector3.forward * Mathf.Sign(myTransform.position.x));
        myTransform.Translate(Random.Range(-0.25f, 0.25f), 0, 0);

        random = Random.Range(0, 10);

        if (weatherSystem.currentWeather == WeatherSystem.WeatherType.Rainy)
        {
            myCar.carEffects.TurnOnFrontLights();
            myCar.carEffects.TurnOnBackLights();
        }
    }

    void Update()
    {
        if (!isCounted)
        {
            // isCounted makes sure each car adds to the score at most once, when it falls 5 units
            // behind the player during play.
            if (myTransform.position.z < playerTransform.position.z - 5 && GameController.gameState == GameState.InGame)
            {
                isCounted = true;
                player.IncrementScore();
            }
        }

        if(shouldPlaySirenSound)
        {            
            // Outside InGame the siren is paused and the rest of Update is skipped.
            if (GameController.gameState != GameState.InGame)
            {
                if (myCar.sirenSource)
                {
                    myCar.sirenSource.Pause();
                }

                return;
            }
    
            // Starts the siren and turns on the emergency light animators only when the siren is
            // not already playing.
            if (myCar.sirenSource && !myCar.sirenSource.isPlaying)
            {
                if(myCar.sirenAnimators != null)
                {
                    foreach(Animator animator in myCar.sirenAnimators)
                    {
                        animator.SetBool("emergencyLightEnabled",true);
                    }
                }
                myCar.sirenSource.Play();
            }

            if(myCar.sirenSource != null)
            {
                float playerPos = playerTransform.position.z;
                float enemyPos = myTransform.position.z;

                // d is the car's z minus the player's z. For 36<d<54, volume rises from 0 to 0.2
                // as the car nears (d=45 gives 0.1). For 0<d<=36 it rises from 0.2 to 1 (d=18
                // gives 0.6). For -25<d<=0 it falls off behind the player (d=-12.5 gives 0.5).
                // Otherwise it is 0.
                if (enemyPos - playerPos > 36.0f && enemyPos - playerPos < 54.0f)
                {
                    myCar.sirenSource.volume = Mathf.InverseLerp(54.0f, 36.0f, enemyPos - playerPos) * 0.2f;
                }
                else if (enemyPos - playerPos > 0.0f && enemyPos - playerPos <= 36.0f)
                {
                    myCar.sirenSource.volume = Mathf.InverseLerp(36.0f, 0.0f, enemyPos - playerPos) * 0.8f + 0.2f;
                }
                else if(enemyPos - playerPos > -25.0f && enemyPos - playerPos <= 0.0f)
                {
                    myCar.sirenSource.volume = Mathf.InverseLerp(-25.0f, 0.0f, enemyPos - playerPos);
                }
                else
                {
                    myCar.sirenSource.volume = 0.0f;
                }
            }

        }
    }

    void FixedUpdate()
    {
        if (hasCollided || GameController.gameState != GameState.InGame)
        {
            AlignToGround();
            return;
        }

        // Flashing needs all of the following: the selected one-in-ten car, within 1 unit
        // sideways, moving toward -z, and within 25 units along z.
        if (random > 8)
        {
            if (Mathf.Abs(playerTransform.position.x - myTransform.position.x) < 1)
            {
                if (myRigidbody.velocity.z < 0)
                {
                    if(Mathf.Abs(playerTransform.position.z - myTransform.position.z) < 25)
                    {                                                
                        // Real time is split into 0.2 s steps, so the lights alternate 0.2 s on
                        // and 0.2 s off.
                        int timeInterval = (int)(Time.realtimeSinceStartup / 0.2f);                        

                        if(timeInterval % 2 == 0)
                        { 
                            myCar.carEffects.TurnOnFrontLights();
                            if(!hasPlayedHornSound)
                            {                                                                
                                hasPlayedHornSound = true;
                            }
                        }
                        else
                        {
                            myCar.carEffects.TurnOffFrontLights();
                        }                        
                    }
                }
            }
        }

        // Velocity is set again every step, which keeps the car moving at myCar.speed along the
        // side-based direction.
        myRigidbody.velocity = myCar.speed * Vector3.forward * Mathf.Sign(myTransform.position.x);

        AlignToGround();

        // Once the car is 25 units behind the player, it is unregistered from the spawner before
        // being destroyed.
        if (myTransform.position.z < playerTransform.position.z - 25)
        {
            TelvenoCarSpawner.GetInstance().UnregisterRoadEntity(myCar);
            Destroy(gameObject, 0);
        }
    }

    /// <summary>
    /// Zeroes pitch and roll while keeping the heading.
    /// </summary>
    void AlignToGround()
    {
        Vector3 angles = transform.rotation.eulerAngles;
        angles.x = 0;
        angles.z = 0;
        transform.rotation = Quaternion.Euler(angles);
    }

    public void OnWeatherChange(WeatherSystem.WeatherType weatherType)
    {
        if (weatherType == WeatherSystem.WeatherType.Rainy)
        {
            // The random 1–3 s delay makes cars switch their lights at different moments.
            Invoke("TurnOnLights", Random.Range(1f, 3f));
        }
        else
        {
            Invoke("TurnOffLights", Random.Range(1f, 3f));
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

    void OnCollisionEnter()
    {
        Invoke("SetCollided", 0.1f);
        TurnOnLights();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Missile")
        {
            // Setting isHit means each missile burns only the first car it touches. The
            // achievement is submitted only when the burned car carries a missilePrefab.
            if (!other.GetComponent<Missile>().isHit)
            {
                other.GetComponent<Missile>().isHit = true;

                if (myCar.missilePrefab)
                {
                    Debug.Log("Anti-tank!");
                    Achievements.SubmitAchievement("ACHIEVEMENT_ANTI_TANK_ID", 100d);
                }

                myCar.Burn();
            }
        }
    }

    /// <summary>
    /// The crashedCarCount increment is guarded so a car is counted only once, however many
    /// collisions it has.
    /// </summary>
    void SetCollided()
    {
        if (!hasCollided)
        {
            Debug.Log("in setCollided of other");

            GameController.GetInstance().crashedCarCount++;
        }
        hasCollided = true;
    }
}
