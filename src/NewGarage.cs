/*
 * Runs a car-selection garage. Start spawns one display copy of each prefab in a row along x, then
 * shifts the row so the saved car sits at the origin. Each frame, a horizontal drag scrolls both
 * the cars and their resting slots in originalPositions. UpdateSelectedCar then picks the slot
 * nearest the origin, and Update glides that car forward while the others ease back. UpdateGUI
 * rebuilds labels and buttons from the selected car's status and the coin count. PlayerPrefs
 * persists coins, mute, shadows, the chosen car, paint variants and unlocks. Coin unlocks happen
 * here, while store purchases go through Purchaser and return through OnPurchaseSuccess.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class NewGarage : MonoBehaviour
{
    /// <summary>
    /// The order of the prefabs sets the left-to-right order of the row. On unlock, a prefab's
    /// status is changed too, so later reads of this array see the car as unlocked.
    /// </summary>
    public Car[] carPrefabs;
    /// <summary>
    /// Spawned display copies, at the same indices as carPrefabs.
    /// </summary>
    Car[] cars;

    /// <summary>
    /// Resting slot of each car in the row. Drags shift these slots along with the transforms, so
    /// an unselected car returns to its scrolled slot. Selection is measured from these slots, so
    /// the selected car sliding forward does not change which car is nearest.
    /// </summary>
    Vector3[] originalPositions = null;

    /// <summary>
    /// Last pointer position in screen pixels, shared by the mouse and touch handlers.
    /// </summary>
    Vector2 prevMousePosition;
    /// <summary>
    /// True only while a drag that did not begin over UI is in progress.
    /// </summary>
    bool canMove;
    Car selectedCar;

    public Button changeColorButton;
    public Button playButton;
    public Button unlockButton;
    public Button purchaseButton;

    public Material hidden;
    public Material locked;
    public Material standart;

    public Text carName;
    public Text carNameOutline;
    public Text cost;
    public Text costOutline;
    public Text coinText;
    public Text coinTextOutline;
    
    public AudioClip changeCarClip;
    public AudioClip changeColorClip;
    public AudioClip purchaseClip;
    public AudioClip buttonClip;
    public AudioClip rewardedSound;
    AudioSource myAudioSource;
    public GameObject transitionImage;
    public GameObject settingsPanel;
    public GameObject infoPanel;
    public GameObject muteImage;
    public GameObject unmuteImage;
    public GameObject shadowButtonObject;
    public GameObject noShadowButtonObject;
    public GameObject spentCoin;
    public GameObject spentCoinOutline;
    public Animator shadowButtonAnimator;
    public Animator noShadowButtonAnimator;

    /// <summary>
    /// Filled lazily by GetInstance.
    /// </summary>
    static NewGarage instance;
    int previousCoins;
    /// <summary>
    /// Working copy of the "coin" pref; it is written back whenever coins are spent.
    /// </summary>
    int coin;

    Animator[] buttonAnimators;
    /// <summary>
    /// The first call searches the scene and later calls reuse the result. Unity's bool test also
    /// treats a destroyed instance as missing, so that case triggers a fresh search.
    /// </summary>
    public static NewGarage GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<NewGarage>();
        }

        return instance;
    }

    /// <summary>
    /// Lets the first selection, made on the first Update, happen without the change-car sound.
    /// </summary>
    bool isFirstSelection = true;

    void Awake()
    {
        // True only when the settings panel starts closed, so the panel's button animators run
        // only in that case.
        bool animatorsEnabled = false;

        buttonAnimators = settingsPanel.GetComponentsInChildren<Animator>();

        myAudioSource = GetComponent<AudioSource>();

        coin = PlayerPrefs.GetInt("coin",0);


        // GUIController.isSettingsPanelOpen is static, so it survives a reload. In that case the
        // panel reopens with the button for the current mute and shadow setting shown but its
        // animator disabled.
        if (GUIController.isSettingsPanelOpen)
        {
            // A "muted" value of 1 shows unmuteImage and any other value shows muteImage.
            // OnSettingsButtonClicked and MuteUnmute use the same pairing.
            if (PlayerPrefs.GetInt("muted", 0) == 1)
            {
                unmuteImage.GetComponent<Animator>().enabled = false;
                unmuteImage.SetActive(true);
                muteImage.SetActive(false);
            }
            else
            {
                muteImage.GetComponent<Animator>().enabled = false;
                unmuteImage.SetActive(false);
                muteImage.SetActive(true);
            }

            if (PlayerPrefs.GetInt("shadows", 0) == 1)
            {
                noShadowButtonAnimator.gameObject.SetActive(false);
                shadowButtonAnimator.enabled = false;
                shadowButtonAnimator.gameObject.SetActive(true);
            }
            else
            {
                noShadowButtonAnimator.enabled = false;
                noShadowButtonAnimator.gameObject.SetActive(true);
                shadowButtonAnimator.gameObject.SetActive(false);
            }
            
            settingsPanel.SetActive(true);
        }
        else
        {
            animatorsEnabled = true;
            settingsPanel.SetActive(false);
        }

        for (int i = 0; i < buttonAnimators.Length; i++)
        {
            buttonAnimators[i].enabled = animatorsEnabled;
        }

        // Applies the saved mute setting to all audio through the global listener volume.
        if (PlayerPrefs.GetInt("muted", 0) == 1)
        {
            AudioListener.volume = 0;
        }
        else
        {
            AudioListener.volume = 1;
        }
    }

    /// <summary>
    /// Needs selectedCar to be set, so its first call comes from UpdateSelectedCar. The unlock
    /// button is enabled only when coin &gt;= price: with 500 coins and a 600 price it stays
    /// visible for a Locked car but cannot be pressed. The colour button is disabled when the car
    /// has a single variant.
    /// </summary>
    void UpdateGUI()
    {
        coinText.text = "" + coin;
        coinTextOutline.text = "" + coin;
        unlockButton.interactable = coin >= selectedCar.price;
        unlockButton.GetComponent<Shadow>().enabled = coin >= selectedCar.price;
        carName.text = selectedCar.name;
        carNameOutline.text = selectedCar.name;

        cost.enabled = selectedCar.status == CarStatus.Locked || selectedCar.status == CarStatus.Hidden;
        costOutline.enabled = selectedCar.status == CarStatus.Locked || selectedCar.status == CarStatus.Hidden;

        if (selectedCar.variants.Length == 1)
        {
            changeColorButton.interactable = false;
            changeColorButton.GetComponent<Shadow>().enabled = false;
        }
        else
        {
            changeColorButton.interactable = true;
            changeColorButton.GetComponent<Shadow>().enabled = true;
        }

        // The Unlocked branch leaves the cost text unchanged, because cost was already disabled
        // above for any status other than Locked or Hidden.
        if (selectedCar.status == CarStatus.Hidden)
        {
            changeColorButton.gameObject.SetActive(false);

            playButton.gameObject.SetActive(false);
            purchaseButton.gameObject.SetActive(false);
            unlockButton.gameObject.SetActive(false);

            cost.text = "Play more to unlock this vehicle!";
            costOutline.text = "Play more to unlock this vehicle!";
        }
        else if (selectedCar.status == CarStatus.Locked)
        {
            changeColorButton.gameObject.SetActive(false);

            playButton.gameObject.SetActive(false);
            purchaseButton.gameObject.SetActive(true);
            unlockButton.gameObject.SetActive(true);
            cost.text = selectedCar.price + " C";
            costOutline.text = selectedCar.price + " C";
        }
        else
        {
            changeColorButton.gameObject.SetActive(true);

            playButton.gameObject.SetActive(true);
            purchaseButton.gameObject.SetActive(false);
            unlockButton.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        cars = new Car[carPrefabs.Length];
        for (int i = 0; i < carPrefabs.Length; i++)
        {
            // Copy i spawns at x = 3i, so the cars sit 3 units apart.
            GameObject carClone = Instantiate(carPrefabs[i].gameObject, Vector3.right * 3 * i, Quaternion.identity);
            cars[i] = carClone.GetComponent<Car>();

            if (cars[i].status == CarStatus.Hidden)
            {
                // Hidden and Locked cars get the matching material. Unlocked cars keep the
                // material from their prefab.
                cars[i].mainMeshFilter.GetComponent<Renderer>().material = hidden;
            }
            else if (cars[i].status == CarStatus.Locked)
            {
                cars[i].mainMeshFilter.GetComponent<Renderer>().material = locked;
            }
        }
        Camera.main.transform.LookAt(Vector3.forward * 4);

        originalPositions = new Vector3[cars.Length];
        float offset = 0;
        // Uses "car1" when no car has been saved. If no ID matches, offset stays 0 and the first
        // car stays at the origin.
        string savedCarID = PlayerPrefs.GetString("selectedCarID", "car1");
        for (int i = 0; i < cars.Length; i++)
        {
            // Worked example: if the saved car is at index 2, offset is 6. After the shift below,
            // that car sits at x=0 and car 0 sits at x=-6.
            if (cars[i].ID == savedCarID)
            {
                offset = cars[i].transform.position.x;
            }

            // Restores each car's paint variant from the key "<ID>_variant", defaulting to 0.
            int variant = PlayerPrefs.GetInt(cars[i].ID + "_variant", 0);
            cars[i].SetVariantIndex(variant);

            // The slot is recorded before the shift, so the loop below subtracts the same offset
            // from both the slot and the transform.
            originalPositions[i] = cars[i].transform.position;

            Tire[] tires = cars[i].GetComponentsInChildren<Tire>();
            for (int j = 0; j < tires.Length; j++)
            {
                // The display copies keep their meshes but lose Tire behaviour and solid
                // collisions, which leaves them free to be moved by transform.
                Destroy(tires[j]);
            }

            Collider[] colliders = cars[i].GetComponentsInChildren<Collider>();
            foreach (Collider collider in colliders)
            {
                collider.isTrigger = true;
            }
        }
        for (int i = 0; i < cars.Length; i++)
        {
            cars[i].transform.Translate(-offset, 0, 0);
            originalPositions[i].x -= offset;
        }
    }

    /// <summary>
    /// Mouse counterpart of HandleTouchInput. A press that starts over a UI element never sets
    /// canMove, so pressing buttons does not scroll the row.
    /// </summary>
    void HandleMouseInput()
    {
        // Handle mouse dragging
        if (Input.GetMouseButtonDown(0))
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            canMove = true;
            prevMousePosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            canMove = false;
        }
        if (canMove && Input.GetMouseButton(0))
        {
            // Converts pixels to world units at 0.025 per pixel. A 200-pixel drag to the right
            // gives xMove 5, which moves every car 5 units toward -x.
            float xMove = Input.mousePosition.x - prevMousePosition.x;
            xMove *= 0.025f;

            // At the first car only positive xMove is kept, and at the last car only negative
            // xMove. This stops the row from scrolling past either end; the clamp uses whichever
            // car was selected last frame.
            if (selectedCar == cars[0])
            {
                xMove = Mathf.Max(xMove, 0);
            }
            
            if (selectedCar == cars[cars.Length - 1])
            {
                xMove = Mathf.Min(xMove, 0);
            }

            for (int i = 0; i < cars.Length; i++)
            {
                cars[i].transform.Translate(-xMove, 0, 0);
                originalPositions[i].x -= xMove;
            }
            prevMousePosition = Input.mousePosition;
        }
    }

    /// <summary>
    /// Reads only the first touch. Position changes are applied only during the Moved phase, and
    /// prevMousePosition is reused to hold the touch position.
    /// </summary>
    void HandleTouchInput()
    {
        // Handle touch dragging
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // The argument 0 is the finger id of the first touch.
                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(0))
                {
                    return;
                }

                canMove = true;
                prevMousePosition = Input.GetTouch(0).position;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                canMove = false;
            }
            if (canMove)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    float xMove = Input.GetTouch(0).position.x - prevMousePosition.x;
                    xMove *= 0.025f;

                    if (selectedCar == cars[0])
                    {
                        xMove = Mathf.Max(xMove, 0);
                    }

                    if (selectedCar == cars[cars.Length - 1])
                    {
                        xMove = Mathf.Min(xMove, 0);
                    }

                    for (int i = 0; i < cars.Length; i++)
                    {
                        cars[i].transform.Translate(-xMove, 0, 0);
                        originalPositions[i].x -= xMove;
                    }

                    prevMousePosition = Input.GetTouch(0).position;
                }
            }
        }
    }

    /// <summary>
    /// Picks the car whose slot is nearest the origin, with z ignored. Because the test is a strict
    /// &lt;, a tie keeps the earlier car. For example, slots at x=-1.4 and x=1.6 select the first.
    /// </summary>
    void UpdateSelectedCar()
    {
        Car closestCar = cars[0];
        float minDistance = float.MaxValue;
        for (int i = 0; i < cars.Length; i++)
        {
            Vector3 carPosition = originalPositions[i];
            carPosition.z = 0;
            float distance = Vector3.Distance(carPosition, Vector3.zero);
            if (distance < minDistance)
            {
                minDistance = distance;
                closestCar = cars[i];
            }
        }

        // The sound and the GUI refresh happen only when the selection actually changes.
        if (closestCar != selectedCar)
        {
            if (isFirstSelection)
            {
                isFirstSelection = false;
            }
            else
            {
                GetComponent<AudioSource>().PlayOneShot(changeCarClip);
            }
            selectedCar = closestCar;
            Debug.Log("selected car name is " + selectedCar.name);
            UpdateGUI();
        }
    }

    void Update()
    {
        // Input runs before selection and selection before movement, so a drag is reflected in the
        // same frame.
        HandleTouchInput();
        UpdateSelectedCar();

        // Update car positions
        for (int i = 0; i < cars.Length; i++)
        {
            if (cars[i] == selectedCar)
            {
                // The target puts the selected car forward along z by its own length.
                Vector3 carPosition = Vector3.forward * cars[i].length;

                if (selectedCar.status == CarStatus.Unlocked)
                {
                    cars[i].GetComponent<CarEffects>().TurnOnFrontLights();
                }

                // Each frame closes 10% of the remaining gap toward the target. x is pinned to 0
                // at once, so only y and z ease.
                Vector3 position = Vector3.Lerp(cars[i].transform.position, carPosition, 0.1f);
                position.x = 0;
                cars[i].transform.position = position;
            }
            else
            {
                // Unselected cars switch their front lights off and ease back to their slots at
                // the same 10% rate.
                Vector3 carPosition = originalPositions[i];
                cars[i].GetComponent<CarEffects>().TurnOffFrontLights();
                cars[i].transform.position = Vector3.Lerp(cars[i].transform.position, carPosition, 0.1f);
            }
        }
    }

    public void StartGame()
    {
        // The choice is stored both in GameData and in PlayerPrefs, along with every car's current
        // variant.
        GameData.selectedCarID = selectedCar.ID;
        PlayerPrefs.SetString("selectedCarID", selectedCar.ID);
        for (int i = 0; i < cars.Length; i++)
        {
            PlayerPrefs.SetInt(cars[i].ID + "_variant", cars[i].variantIndex);
        }
        transitionImage.SetActive(true);

        myAudioSource.PlayOneShot(buttonClip);
    }

    public void ChangeCarColor()
    {
        selectedCar.ChangeColor();

		myAudioSource.PlayOneShot(changeColorClip);
    }

    public void LoadMainScene()
    {
        Application.LoadLevel("Garage");
    }

    /// <summary>
    /// Coins are deducted and saved before the car is unlocked. If the player cannot afford the
    /// car, nothing changes.
    /// </summary>
    public void PurchaseCarWithCoins()
    {        
        if (coin < selectedCar.price)
        {
            return;
        }

        coin -= selectedCar.price;
        PlayerPrefs.SetInt("coin", coin);

        spentCoin.GetComponent<Text>().text = selectedCar.price + "";
        spentCoinOutline.GetComponent<Text>().text = selectedCar.price + "";
        spentCoin.SetActive(true);
        spentCoinOutline.SetActive(true);       

        // Hides the spent-coin labels after about 0.83 s. Invoke finds the method by name, so
        // renaming InactivateSpentCoinText breaks this call.
        Invoke("InactivateSpentCoinText", 0.8333333f);

        carName.GetComponent<Animation>().Play();
        carNameOutline.GetComponent<Animation>().Play();
        myAudioSource.PlayOneShot(purchaseClip);

        Car carPrefab = GetCarPrefab(selectedCar.ID);
        // Unlocks both the display copy and its prefab, then persists the status as an int under
        // "<ID>_status".
        selectedCar.mainMeshFilter.GetComponent<Renderer>().material = standart;
        selectedCar.status = CarStatus.Unlocked;
        carPrefab.status = CarStatus.Unlocked;

        PlayerPrefs.SetInt(selectedCar.ID + "_status", (int)CarStatus.Unlocked);

        UpdateGUI();
    }

    /// <summary>
    /// Linear search by ID that returns the first matching prefab, or null when none matches.
    /// </summary>
    Car GetCarPrefab(string ID)
    {
        for (int i = 0; i < carPrefabs.Length; i++)
        {
            if (carPrefabs[i].ID == ID)
            {
                return carPrefabs[i];
            }
        }

        return null;
    }

    void InactivateSpentCoinText()
    {
        spentCoin.SetActive(false);
        spentCoinOutline.SetActive(false);
    }

    /// <summary>
    /// The selected car's ID is passed as the store product ID; the result comes back later through
    /// OnPurchaseSuccess.
    /// </summary>
    public void PurchaseCar()
    {
        Debug.Log("in PurchaseCar");
        Purchaser.GetInstance().BuyProductID(selectedCar.ID);
    }

    /// <summary>
    /// Always closes the info panel, then toggles the settings panel. When the panel opens, all of
    /// its button animators and the current mute and shadow button's animator are enabled, whereas
    /// Awake leaves them disabled.
    /// </summary>
    public void OnSettingsButtonClicked()
    {
        if (infoPanel.activeSelf)
        {
            infoPanel.SetActive(false);
        }

        if (settingsPanel.activeSelf)
        {
            settingsPanel.SetActive(false);
        }
        else
        {
            for (int i = 0; i < buttonAnimators.Length; i++)
            {
                buttonAnimators[i].enabled = true;
            }

            if (PlayerPrefs.GetInt("muted", 0) == 1)
            {
                unmuteImage.GetComponent<Animator>().enabled = true;
                unmuteImage.SetActive(true);
                muteImage.SetActive(false);
            }
            else
            {
                muteImage.GetComponent<Animator>().enabled = true;
                unmuteImage.SetActive(false);
                muteImage.SetActive(true);
            }

            if (PlayerPrefs.GetInt("shadows",0) == 1)
            {
                noShadowButtonAnimator.gameObject.SetActive(false);
                shadowButtonAnimator.enabled = true;
                shadowButtonAnimator.gameObject.SetActive(true);
            }
            else
            {
                noShadowButtonAnimator.enabled = true;
                noShadowButtonAnimator.gameObject.SetActive(true);
                shadowButtonAnimator.gameObject.SetActive(false);
            }
            
            settingsPanel.SetActive(true);
        }

        GetComponent<AudioSource>().PlayOneShot(buttonClip);
    }

    public void OnPurchaseSuccess(PurchaseEventArgs args)
    {
        Debug.Log("in OnPurchaseSuccess");
        // Matches the purchased product ID against the car IDs; if several match, the last one
        // wins.
        Car purchasedCar = null;
        for (int i = 0; i < cars.Length; i++)
        {
            if (cars[i].ID == args.purchasedProduct.definition.id)
            {
                purchasedCar = cars[i];
            }
        }

        purchasedCar.status = CarStatus.Unlocked;
        purchasedCar.mainMeshFilter.GetComponent<Renderer>().material = standart;

        Car carPrefab = GetCarPrefab(purchasedCar.ID);
        carPrefab.status = CarStatus.Unlocked;
        PlayerPrefs.SetInt(purchasedCar.ID +"_status", (int)CarStatus.Unlocked);

        // The name animation and the AudioSource's own clip play only when the purchased car is
        // the one on display. UpdateGUI runs in every case.
        if (selectedCar.ID == purchasedCar.ID)
        {
            carName.GetComponent<Animation>().Play();
            carNameOutline.GetComponent<Animation>().Play();
            GetComponent<AudioSource>().Play();            
        }

        UpdateGUI();
    }

    public void OnLeaderboardButtonClicked()
    {
        if(infoPanel.activeSelf)
        {
            infoPanel.SetActive(false);
        }
        
        GetComponent<AudioSource>().PlayOneShot(buttonClip);
        // Uses Unity's Social API to show the platform leaderboard.
        Social.ShowLeaderboardUI();
    }

    public void OnAchievementButtonClicked()
    {
        if (infoPanel.activeSelf)
        {
            infoPanel.SetActive(false);
        }

        Social.ShowAchievementsUI();
        GetComponent<AudioSource>().PlayOneShot(buttonClip);
    }

    public void ShowInfo()
    {
        // Toggles the info panel.
        infoPanel.SetActive(!infoPanel.activeSelf);
        GetComponent<AudioSource>().PlayOneShot(buttonClip);
    }
    
    /// <summary>
    /// Flips the "muted" pref and the listener volume between 0 and 1 and swaps the icons. The
    /// click plays before the change and, when unmuting, once more after the volume is back to 1.
    /// </summary>
    public void MuteUnmute()
    {
        GetComponent<AudioSource>().PlayOneShot(buttonClip);

        if(infoPanel.activeSelf)
        {
            infoPanel.SetActive(false);
        }

        if (PlayerPrefs.GetInt("muted", 0) == 1)
        {            
            PlayerPrefs.SetInt("muted", 0);
            AudioListener.volume = 1;
            muteImage.GetComponent<Animator>().enabled = false;
            unmuteImage.SetActive(false);
            muteImage.SetActive(true);            
            GetComponent<AudioSource>().PlayOneShot(buttonClip);            
        }
        else
        {
            PlayerPrefs.SetInt("muted", 1);
            AudioListener.volume = 0;
            unmuteImage.SetActive(true);
            unmuteImage.GetComponent<Animator>().enabled = false;
            muteImage.SetActive(false);            
        }
    }
}
