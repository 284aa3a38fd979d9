// The host's part: the game's assets and its three scenes (Init, Main, Garage), built in code as
// Unity would load them, with blank placeholders for the art: empty materials, silent clips, no
// meshes.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityHost;

/// <summary>
/// BuildAssets fills the prefab fields once, and every later scene build reuses those same prefab
/// objects. This is why a reloaded Main scene gets the same cars and pickups.
/// </summary>
public static class Scenes
{
	static Car[] carPrefabs;
	static Car[] emergencyCarPrefabs;
	static Pickup[] pickupPrefabs;
	static Pickup fuelPrefab;
	static Obstacle[] obstaclePrefabs;
	static GameObject propPrefab;

	/// <summary>Builds the assets, registers the scenes and loads Init.</summary>
	public static void Start()
	{
		// The assets are built first so the prefab fields are set before any scene builder runs.
		// The Init lambda reads carPrefabs only when the scene is built.
		Host.BuildAssets(BuildAssets);
		Host.RegisterScene("Init", () => Make("Init", null, typeof(Init)).GetComponent<Init>().carPrefabs = carPrefabs);
		Host.RegisterScene("Main", BuildMain);
		Host.RegisterScene("Garage", BuildGarage);
		// LoadScene only marks Init as pending. The following Frame builds it, then wakes and
		// starts its scripts.
		Host.LoadScene("Init");
		Host.Frame();
	}

	/// <summary>A scene object under parent (an object or a component's object, or none).</summary>
	static GameObject Make(string name, UnityEngine.Object parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null)
		{
			// A Component parent is resolved to its own object's transform.
			go.transform.parent = parent is GameObject ? ((GameObject)parent).transform : ((Component)parent).transform;
		}
		return go;
	}

	static GameObject Hidden(GameObject go)
	{
		// An object that is inactive when its scene loads is skipped by the host's wake-up pass,
		// so its scripts get no Awake at that point.
		go.SetActive(false);
		return go;
	}

	static T Ui<T>(string name, GameObject parent, params Type[] more) where T : Component
	{
		// The RectTransform comes first, then T, then the extra types. For example,
		// Ui<Button>("PauseButton", inGame, typeof(Image)) gives [RectTransform, Button, Image].
		Type[] types = new Type[more.Length + 2];
		types[0] = typeof(RectTransform);
		types[1] = typeof(T);
		more.CopyTo(types, 2);
		return Make(name, parent, types).GetComponent<T>();
	}

	static Text Label(string name, GameObject parent, string text)
	{
		// Every label also gets an Animator.
		Text label = Ui<Text>(name, parent, typeof(Animator));
		label.text = text;
		return label;
	}

	/// <summary>Gives each unassigned clip, material and texture field its blank placeholder.</summary>
	static T Fill<T>(T script) where T : Component
	{
		// Only public fields are looked at, and only null ones are filled. Anything the builders
		// assigned beforehand stays, so Fill must run after those assignments.
		foreach (FieldInfo field in script.GetType().GetFields())
		{
			if (field.GetValue(script) != null)
			{
				continue;
			}
			if (field.FieldType == typeof(AudioClip))
			{
				field.SetValue(script, new AudioClip(field.Name, 1));
			}
			else if (field.FieldType == typeof(AudioClip[]))
			{
				// A clip array gets four clips, named after the field with 0 to 3 appended: a
				// field "crashClips" gets crashClips0 to crashClips3.
				field.SetValue(script, new[] { new AudioClip(field.Name + "0", 1), new AudioClip(field.Name + "1", 1), new AudioClip(field.Name + "2", 1), new AudioClip(field.Name + "3", 1) });
			}
			else if (field.FieldType == typeof(Material))
			{
				// Each placeholder material is named after its field.
				field.SetValue(script, new Material(field.Name));
			}
			else if (field.FieldType == typeof(Texture2D))
			{
				field.SetValue(script, new Texture2D());
			}
		}
		return script;
	}

	static void BuildAssets()
	{
		GameObject explosion = Make("Explosion", null, typeof(Explosion), typeof(ParticleSystem));
		GameObject missile = Make("Missile", null, typeof(Missile), typeof(BoxCollider), typeof(AudioSource), typeof(ParticleSystem));
		missile.tag = "Missile";
		// The missile's box is a trigger, so an overlap reaches OnTriggerEnter rather than a
		// collision message.
		missile.GetComponent<BoxCollider>().isTrigger = true;
		missile.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 1.2f);
		missile.GetComponent<Missile>().explosionPrefab = explosion;

		// The order of this array is relied on below. Index 1 gets the missile, index 2 is the
		// public car, and index 3 is the coin magnet. Init, the spawner and the garage all receive
		// this same array.
		carPrefabs = new Car[] {
			CarPrefab("car3", "Sedan", 0, 4.5f, 3),
			CarPrefab("car1", "Rocket", 500, 4.5f, 2),
			CarPrefab("car2", "Bus", 300, 9f, 2),
			CarPrefab("car4", "Magnet", 1000, 4.5f, 1),
		};
		carPrefabs[1].missilePrefab = missile;
		carPrefabs[2].isPublicCar = true;
		carPrefabs[3].isCoinMagnet = true;

		Car police = CarPrefab("police", "Police", 0, 4.5f, 1);
		// The siren's AudioSource and light Animator sit on child objects of the police car.
		police.sirenSource = Make("Siren", police, typeof(AudioSource)).GetComponent<AudioSource>();
		police.sirenSource.clip = new AudioClip("siren", 2);
		police.sirenAnimators = new[] { Make("SirenLight", police, typeof(Animator)).GetComponent<Animator>() };
		emergencyCarPrefabs = new[] { police };

		// Coin must stay first. It alone can be magneted, and the spawner's coinPrefab is
		// pickupPrefabs[0].
		pickupPrefabs = new[] {
			PickupPrefab("Coin", 3, 6, 0),
			PickupPrefab("MegaCoin", 1, 2, 0),
			PickupPrefab("Beer", 1, 2, 1),
			PickupPrefab("Speedup", 1, 2, 0),
			PickupPrefab("MakeDouble", 1, 2, 1),
		};
		pickupPrefabs[0].canBeMagneted = true;
		// Fuel is kept out of the random pickup list and given to the spawner on its own.
		fuelPrefab = PickupPrefab("Fuel", 1, 2, 0);

		GameObject barrier = Make("Barrier", null, typeof(Obstacle), typeof(BoxCollider));
		barrier.GetComponent<Obstacle>().length = 1.5f;
		barrier.GetComponent<BoxCollider>().size = new Vector3(2.5f, 1, 1.5f);
		// With a depth of 1.5 and its centre at z -0.75, the barrier lies wholly behind its pivot,
		// as the cars do, and matches its length of 1.5.
		barrier.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, -0.75f);
		obstaclePrefabs = new[] { barrier.GetComponent<Obstacle>() };

		// The tree prop has only a transform.
		propPrefab = Make("Tree", null);
		// These are registered by name in the host's resources, not placed in any scene.
		Host.AddResource("Stars0", Make("Stars", null, typeof(Stars), typeof(Animator)));
		Host.AddResource("Particles", Make("Sparks", null, typeof(ParticleSystem)));
	}

	static Car CarPrefab(string id, string name, int price, float length, int variants)
	{
		GameObject root = Make(name, null, typeof(Car), typeof(CarEffects), typeof(Rigidbody), typeof(AudioSource));
		root.tag = "Car";
		GameObject body = Make("Body", root, typeof(BoxCollider), typeof(MeshFilter), typeof(Renderer));
		body.GetComponent<BoxCollider>().size = new Vector3(2, 1.5f, length);
		// The pivot is the car's nose, as the spawner's spacing counts: the body lies behind it.
		body.GetComponent<BoxCollider>().center = new Vector3(0, 0.75f, -length / 2);
		// The wheels sit at 20% and 80% of the length behind the nose. For the Bus, with length 9,
		// they are at z -1.8 and -7.2, and its box spans z 0 to -9.
		foreach (float z in new[] { -length * 0.2f, -length * 0.8f })
		{
			Make("Wheel", root, typeof(Tire)).transform.localPosition = new Vector3(0, 0.4f, z);
		}
		CarEffects effects = root.GetComponent<CarEffects>();
		// Both light objects start inactive. CarEffects activates them.
		effects.frontLights = Hidden(Make("FrontLights", root));
		effects.backLights = Hidden(Make("BackLights", root));

		Car car = root.GetComponent<Car>();
		car.ID = id;
		car.price = price;
		car.defaultSource = root.GetComponent<AudioSource>();
		car.carEffects = effects;
		car.mainMeshFilter = body.GetComponent<MeshFilter>();
		// A car with 3 variants gets the materials "Sedan colour 0" to "Sedan colour 2". The
		// renderer starts on variant 0.
		car.variants = new Material[variants];
		for (int i = 0; i < variants; i++)
		{
			car.variants[i] = new Material(name + " colour " + i);
		}
		body.GetComponent<Renderer>().material = car.variants[0];
		// Fill gives the remaining clip fields, such as horn, skid and crash, their placeholders.
		return Fill(car);
	}

	static Pickup PickupPrefab(string name, int minCount, int maxCount, int level)
	{
		GameObject go = Make(name, null, typeof(Pickup), typeof(BoxCollider), typeof(Animator), typeof(AudioSource));
		// Each pickup is tagged with its own name (Coin, Beer, Fuel and so on).
		go.tag = name;
		go.transform.position = new Vector3(0, 1, 0);
		go.GetComponent<BoxCollider>().isTrigger = true;
		Pickup pickup = go.GetComponent<Pickup>();
		pickup.animator = go.GetComponent<Animator>();
		pickup.audioSource = go.GetComponent<AudioSource>();
		pickup.audioSource.clip = new AudioClip(name, 0.5f);
		pickup.minCount = minCount;
		pickup.maxCount = maxCount;
		pickup.level = level;
		// Every pickup kind gets the same lane probabilities and spacing. Only counts and level
		// differ.
		pickup.forwardLaneProbability = 0.1f;
		pickup.backwardLaneProbability = 0.05f;
		pickup.forwardPreSpacing = 5;
		pickup.backwardPostSpacing = 5;
		return Fill(pickup);
	}

	static void BuildMain()
	{
		// GameController is the root of the canvas and of "Cars". The spawner finds "Cars" by name
		// to parent the traffic, and parents the player's car to GameController.
		GameObject root = Make("GameController", null, typeof(GameController), typeof(AudioSource));
		GameController game = root.GetComponent<GameController>();
		GameObject canvas = Make("Canvas", root, typeof(RectTransform), typeof(GUIController), typeof(AudioSource), typeof(GraphicRaycaster));
		GUIController gui = canvas.GetComponent<GUIController>();
		Make("Cars", root);

		gui.tapToStartPanel = Ui<RectTransform>("TapToStart", canvas);
		Label("TapToStartText", gui.tapToStartPanel.gameObject, "tap to start");
		GameObject inGame = Ui<RectTransform>("InGamePanel", canvas).gameObject;
		gui.inGamePanel = inGame;
		gui.score = Label("Score", inGame, "0");
		gui.scoreShadow = Label("ScoreShadow", inGame, "0");
		gui.coin = Label("Coin", inGame, "0");
		gui.coinShadow = Label("CoinShadow", inGame, "0");
		// The high-score labels are kept as RectTransforms rather than Texts.
		gui.highScoreText = Label("HighScore", inGame, "").GetComponent<RectTransform>();
		gui.highScoreTextShadow = Label("HighScoreShadow", inGame, "").GetComponent<RectTransform>();
		gui.timeCount = Label("TimeCount", inGame, "");
		gui.timeCountShadow = Label("TimeCountShadow", inGame, "");
		gui.continueCountdown = Label("ContinueCountdown", inGame, "");
		gui.continueCountdownShadow = Label("ContinueCountdownShadow", inGame, "");
		gui.fuel = Ui<Animator>("Fuel", inGame).gameObject;
		gui.fuelBackground = Ui<Image>("FuelBackground", gui.fuel);
		gui.fuelBars = Ui<Image>("FuelBars", gui.fuel);
		gui.pauseButton = Ui<Button>("PauseButton", inGame, typeof(Image));
		gui.fuelAdButton = Ui<Button>("FuelAdButton", inGame, typeof(Image), typeof(Shadow), typeof(Animator));
		Hidden(gui.fuelAdButton.gameObject);
		// The tutorial starts hidden.
		game.tutorialPanel = Hidden(Label("Tutorial", canvas, "swipe or use the arrow keys to change lanes").gameObject);

		GameObject gameOver = Hidden(Ui<RectTransform>("GameOverPanel", canvas).gameObject);
		gui.gameOverPanel = gameOver;
		gui.restartCountdown = Label("RestartCountdown", gameOver, "");
		gui.giftButton = Ui<Button>("GiftButton", gameOver, typeof(Image), typeof(Shadow), typeof(Animator));
		gui.rateUsButton = Ui<Button>("RateUsButton", gameOver, typeof(Image), typeof(Shadow), typeof(Animator));
		gui.showAdButton = Ui<Button>("ShowAdButton", gameOver, typeof(Image), typeof(Shadow), typeof(Animator));
		Hidden(gui.giftButton.gameObject);
		Hidden(gui.rateUsButton.gameObject);
		Hidden(gui.showAdButton.gameObject);
		gui.notificationPanel = Hidden(Ui<RectTransform>("Notification", canvas).gameObject);
		Label("NotificationText", gui.notificationPanel, "");

		GameObject settings = Hidden(Ui<RectTransform>("SettingsPanel", canvas).gameObject);
		gui.settingsPanel = settings;
		gui.muteImage = Ui<Image>("MuteImage", settings, typeof(Animator)).gameObject;
		gui.unmuteImage = Ui<Image>("UnmuteImage", settings, typeof(Animator)).gameObject;
		gui.shadowButtonAnimator = Ui<Animator>("ShadowButton", settings);
		gui.noShadowButtonAnimator = Ui<Animator>("NoShadowButton", settings);
		gui.infoPanel = Hidden(Label("InfoPanel", canvas, "info").gameObject);
		// Activating either image starts its SceneTransition's delayed load. The restart image
		// loads Main and the closing image loads Garage.
		gui.restartImage = Hidden(Ui<Image>("RestartImage", canvas, typeof(SceneTransition)).gameObject);
		gui.restartImage.GetComponent<SceneTransition>().sceneName = "Main";
		gui.closingImage = Hidden(Ui<Image>("ClosingImage", canvas, typeof(SceneTransition)).gameObject);
		gui.closingImage.GetComponent<SceneTransition>().sceneName = "Garage";
		gui.coinFlash = new Color(1, 0.8f, 0);
		// Fill runs after every GUI field is assigned, so only the unset clips, materials and
		// textures get placeholders.
		Fill(gui);

		// The spawner's Awake creates the player's car and reads GameController.GetInstance().
		// GameController exists by then, because Awake runs only after this whole builder has
		// finished.
		TelvenoCarSpawner spawner = Make("Spawner", null, typeof(TelvenoCarSpawner)).GetComponent<TelvenoCarSpawner>();
		spawner.carPrefabs = carPrefabs;
		spawner.emergencyCarPrefabs = emergencyCarPrefabs;
		spawner.pickupPrefabs = pickupPrefabs;
		spawner.coinPrefab = pickupPrefabs[0];
		spawner.fuelPrefab = fuelPrefab;
		spawner.obstaclePrefabs = obstaclePrefabs;

		GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(CameraController));
		camera.tag = "MainCamera";
		LightController light = Make("Light", null, typeof(Light), typeof(LightController), typeof(AudioSource)).GetComponent<LightController>();
		light.GetComponent<AudioSource>().clip = new AudioClip("thunder", 3);
		// The light drives the same shadow buttons and info panel as the GUI.
		light.shadowButtonObject = gui.shadowButtonAnimator.gameObject;
		light.noShadowButtonObject = gui.noShadowButtonAnimator.gameObject;
		light.infoPanel = gui.infoPanel;
		Make("WeatherSystem", null, typeof(WeatherSystem));
		Make("EnvironmentGenerator", null, typeof(EnvironmentGenerator));
		Make("EventSystem", null, typeof(EventSystem));
		game.logoAnimator = Make("Logo", null, typeof(Logo), typeof(Animator)).GetComponent<Animator>();
		Fill(game);

		Junction junction = Make("Junction", null, typeof(Junction)).GetComponent<Junction>();
		junction.carSpots = new Transform[2];
		for (int i = 0; i < 2; i++)
		{
			junction.carSpots[i] = Make("CarSpot", junction).transform;
			// The two spots stand 12 units to either side at z 120. The rotations turn each one to
			// face across the road: the left spot faces +x and the right spot faces -x.
			junction.carSpots[i].position = new Vector3(i == 0 ? -12 : 12, 0, 120);
			junction.carSpots[i].rotation = Quaternion.Euler(0, i == 0 ? 90 : -90, 0);
		}
		PropSpawner props = Make("PropSpawner", null, typeof(PropSpawner)).GetComponent<PropSpawner>();
		props.propPrefabs = new[] { propPrefab };
		props.density = 0.5f;
		props.randomRotation = true;
		for (int i = 0; i < 20; i++)
		{
			// The 20 points alternate sides, x -15 on even indices and 15 on odd, every 20 units
			// from z 0 to z 380.
			Make("PropPoint", props).transform.position = new Vector3(i % 2 == 0 ? -15 : 15, 0, i * 20);
		}
	}

	static void BuildGarage()
	{
		// Purchaser sits on the garage object. Its Start reads NewGarage's carPrefabs, which are
		// set on the next line, before any Start runs.
		NewGarage garage = Make("Garage", null, typeof(NewGarage), typeof(AudioSource), typeof(Purchaser)).GetComponent<NewGarage>();
		garage.carPrefabs = carPrefabs;
		GameObject canvas = Make("Canvas", null, typeof(RectTransform), typeof(GraphicRaycaster));
		garage.carName = Ui<Text>("CarName", canvas, typeof(Animation));
		garage.carNameOutline = Ui<Text>("CarNameOutline", canvas, typeof(Animation));
		garage.cost = Label("Cost", canvas, "");
		garage.costOutline = Label("CostOutline", canvas, "");
		garage.coinText = Label("Coins", canvas, "");
		garage.coinTextOutline = Label("CoinsOutline", canvas, "");
		garage.changeColorButton = Ui<Button>("ChangeColorButton", canvas, typeof(Image), typeof(Shadow));
		garage.playButton = Ui<Button>("PlayButton", canvas, typeof(Image), typeof(Shadow));
		garage.unlockButton = Ui<Button>("UnlockButton", canvas, typeof(Image), typeof(Shadow));
		garage.purchaseButton = Ui<Button>("PurchaseButton", canvas, typeof(Image), typeof(Shadow));
		garage.spentCoin = Hidden(Label("SpentCoin", canvas, "").gameObject);
		garage.spentCoinOutline = Hidden(Label("SpentCoinOutline", canvas, "").gameObject);
		GameObject settings = Ui<RectTransform>("SettingsPanel", canvas).gameObject;
		garage.settingsPanel = settings;
		garage.muteImage = Ui<Image>("MuteImage", settings, typeof(Animator)).gameObject;
		garage.unmuteImage = Ui<Image>("UnmuteImage", settings, typeof(Animator)).gameObject;
		garage.shadowButtonAnimator = Ui<Animator>("ShadowButton", settings);
		garage.noShadowButtonAnimator = Ui<Animator>("NoShadowButton", settings);
		// The button objects are the animators' own objects, and the light is given the same ones.
		garage.shadowButtonObject = garage.shadowButtonAnimator.gameObject;
		garage.noShadowButtonObject = garage.noShadowButtonAnimator.gameObject;
		garage.infoPanel = Hidden(Label("InfoPanel", canvas, "info").gameObject);
		garage.transitionImage = Hidden(Ui<Image>("TransitionImage", canvas, typeof(SceneTransition)).gameObject);
		garage.transitionImage.GetComponent<SceneTransition>().sceneName = "Main";
		Fill(garage);

		LightController light = Make("Light", null, typeof(Light), typeof(LightController), typeof(AudioSource)).GetComponent<LightController>();
		// Unlike in Main, this light is marked as the garage's, and the camera here has no
		// CameraController.
		light.isGarageScene = true;
		light.shadowButtonObject = garage.shadowButtonObject;
		light.noShadowButtonObject = garage.noShadowButtonObject;
		light.infoPanel = garage.infoPanel;
		Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
		Make("EventSystem", null, typeof(EventSystem));
	}
}
