/*
 * Collectible placed on the road. Awake caches the player because Start needs it. When the player
 * has the coin magnet and the pickup allows it, there is about a 60% chance the pickup is pulled
 * toward the player once it is at least 1 unit behind. OnPickedByPlayer chooses the animator flag,
 * spawns a short effect and plays the sound. Destroy waits for that sound to finish. The pickup is
 * also destroyed once 25 units behind the player.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public GameObject currentPlayer;
    Player playerScript;
    public AudioClip bonusSound;

    Transform myTransform;
    public bool isPicked;

    public int minCount;
    public int maxCount;

    public float forwardLaneProbability;
    public float backwardLaneProbability;

    public float forwardPreSpacing;
    public float backwardPostSpacing;
    public float forwardPickupToCarDistance;
    public float backwardCarToPickupDistance;
    public float backwardPickupToCarDistance;

    public bool spawnOnMultipleLanes;
    public bool hasMultipleLaneOffset;
    public float lastSpawnTime;

    public AudioSource audioSource;
    public int level;
    public int generatedCarCountOnLast;

    public GameObject effectPrefab;

    public Animator animator;

    public bool canBeMagneted;
    bool shouldCoinMagneted;
    bool isMagnetedByPlayer;
    void Awake()
    {
        myTransform = transform;
        playerScript = Player.GetInstance();
    }

    void Start()
    {
        if(playerScript.isCoinMagnet && canBeMagneted)
        {
            // Random.value is in [0,1], so this is true about 60% of the time.
            shouldCoinMagneted = Random.value < 0.6f;
        }
    }

    void Update()
    {
        if(GameController.gameState == GameState.GameOver)
        {
            animator.SetBool("isGameOver", true);
        }

        if (myTransform.position.z < playerScript.transform.position.z - 25)
        {
            Destroy(gameObject, 0);
        }

        if(shouldCoinMagneted)
        {
            if(myTransform.position.z <= playerScript.transform.position.z - 1)
            {
                if(!animator.GetBool("isPicked"))
                {
                    // Moves toward the player at 50 units per second until the picked animation
                    // flag is set.
                    myTransform.position = Vector3.MoveTowards(myTransform.position, playerScript.transform.position, 50 * Time.deltaTime);
                    isMagnetedByPlayer = true;
                }
            }
        }
    }

    public void OnPickedByPlayer()
    {
        if(!isMagnetedByPlayer)
        {
            animator.SetBool("isPicked", true);
        }
        else
        {
            animator.SetBool("isMagneted", true);
        }

        if(effectPrefab)
        {
            GameObject effect = Instantiate(effectPrefab, transform.position + Vector3.up * 2 , effectPrefab.transform.rotation);
            Destroy(effect, 0.5f);
        }

        audioSource.Play();        
    }

    /// <summary>
    /// Invoke calls this method by name, so it checks again every second until the sound stops and
    /// then removes the object.
    /// </summary>
    public void Destroy()
    {
        if (audioSource.isPlaying)
        {
            Invoke("Destroy", 1);
        }
        else
        {
            Destroy(gameObject);
        }

    }
    public void OnPickedByNonPlayer()
    {
        // A pickup touched by a non-player is removed after 0.1 s, with no sound or effect.
        Destroy(gameObject, 0.1f);
    }
}
