// One test for each job the game offers, run from the start as a player would.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Every test builds its own game through Game.Start or Game.Play, and these reset the host and the
/// game's statics first. Because all of the engine state is static, the assembly turns off parallel
/// tests.
/// </summary>
public class JobTests
{
	[Fact]
	public void BootMeasuresCarsSetsStatusesSignsInAndLoadsMain()
	{
		Game.Start();
		// The achievement is reported before any frame runs. The last assert then expects it to
		// appear in prefs as "ach_" plus the same ID with the value 1.
		Social.ReportProgress("CgkIgIbFzrIdEAIQBA", 100, null);
		Car[] cars = Game.Find<Init>().carPrefabs;
		Assert.NotNull(GooglePlayGames.PlayGamesPlatform.Instance);
		Assert.Equal(4.5f, cars[0].length);
		Assert.Equal(1.5f, cars[0].height);
		Assert.Equal(9f, cars[2].length);
		Assert.Equal(CarStatus.Unlocked, cars[0].status);
		Assert.Equal(CarStatus.Locked, cars[2].status);
		Assert.Equal(CarStatus.None, cars[3].status);
		Assert.Equal((int)CarStatus.Locked, PlayerPrefs.GetInt("car1_status"));
		// The two waits bracket the scene switch: the game is still in Init at 1.85 s and in Main
		// by 2.05 s. This is why the other tests use "wait 2.1" to reach the menu.
		Game.Run("wait 1.85");
		Assert.Equal("Init", Host.sceneName);
		Game.Run("wait 0.2");
		Assert.Equal("Main", Host.sceneName);
		Assert.True(Game.Logged("Authentication successful"));
		Assert.Equal(1, PlayerPrefs.GetInt("ach_CgkIgIbFzrIdEAIQBA"));
	}

	[Fact]
	public void FirstGameWaitsForATapLaterGamesStartAtOnce()
	{
		Game.Start();
		// In the first game nothing happens until a tap. After 3 s the state is still PreGame,
		// there is no traffic, and the in-game panel has x scale 0.
		Game.Run("wait 3");
		GUIController gui = GUIController.GetInstance();
		Assert.Equal(GameState.PreGame, GameController.gameState);
		Assert.Empty(Game.All<NonPlayer>());
		Assert.Equal(0, gui.inGamePanel.transform.localScale.x);
		Game.Run("tap");
		Assert.Equal(GameState.InGame, GameController.gameState);
		Assert.Null(Game.Find("TapToStart"));
		Assert.NotNull(Game.Find("Tutorial"));
		Game.Run("wait 1");
		Assert.Equal(1, gui.inGamePanel.transform.localScale.x);
		Assert.NotEmpty(Game.All<NonPlayer>());

		// Game.Start set isFirstGame to true. After a restart, the second game (gameCount 2) is in
		// play within 0.6 s with no tap, and neither the logo nor the tutorial comes back.
		Game.Run("send GameController RestartGame", "wait 0.6");
		Assert.Equal(2, GameController.gameCount);
		Assert.Equal(GameState.InGame, GameController.gameState);
		Assert.Null(Game.Find("Logo"));
		Assert.Null(Game.Find("Tutorial"));
	}

	[Fact]
	public void SwipesAndArrowKeysChangeLanes()
	{
		Player player = Game.Play();
		Assert.Equal(0, player.ruleBreakerTime);
		Game.Run("swipe left", "wait 1.5");
		// The player starts in lane x 1.5, and each step is 3 units. A swipe left gives -1.5 and
		// the left arrow then gives -4.5. A swipe plus an arrow to the right moves two steps back
		// to 1.5. Each position is checked to one decimal.
		Assert.Equal(-1.5f, player.transform.position.x, 1);
		Assert.True(player.ruleBreakerTime > 1);
		Game.Run("key LeftArrow", "wait 1.5");
		Assert.Equal(-4.5f, player.transform.position.x, 1);
		Game.Run("swipe right", "key RightArrow", "wait 1.5");
		Assert.Equal(1.5f, player.transform.position.x, 1);
	}

	[Fact]
	public void SpeedEasesTo20FuelDrainsAndTheRunEndsAtEmpty()
	{
		Player player = Game.Play();
		GUIController gui = GUIController.GetInstance();
		Game.Run("wait 6");
		// Seven seconds have passed since the tap (1 in Play plus 6 here). Fuel has dropped 0.025
		// seven times, to 0.825, and the gauge shows it in steps of 0.1 as 0.8.
		Assert.Equal(20, player.speed, 0);
		Assert.Equal(1 - 0.025f * 7, player.fuel, 2);
		Assert.Equal(0.8f, gui.fuelBars.fillAmount, 3);
		player.fuel = 0.12f;
		Game.Run("wait 0.1");
		Assert.Equal(0.1f, gui.fuelBars.fillAmount, 3);
		Assert.True(gui.fuel.GetComponent<Animator>().GetBool("isFuelCritical"));
		// A fuel level of 0.01 runs out within 3 s. The car then stops with speed 0 and the state
		// becomes GameOver.
		player.fuel = 0.01f;
		Game.Run("wait 3");
		Assert.Equal(0, player.speed);
		Assert.Equal(GameState.GameOver, GameController.gameState);
	}

	[Fact]
	public void TrafficRunsInTwoStreamsIsRemovedBehindAndScores()
	{
		// Seed 6 fixes the random sequence, so after 30 s a siren car is expected to be among the
		// traffic.
		Player player = Game.Play(6);
		Game.Run("wait 30");
		var cars = Game.All<NonPlayer>();
		// Cars left of x 0 are expected to move toward negative z, and cars right of x 0 toward
		// positive z, the player's direction.
		Assert.Contains(cars, c => c.transform.position.x < 0 && c.GetComponent<Rigidbody>().velocity.z < 0);
		Assert.Contains(cars, c => c.transform.position.x > 0 && c.GetComponent<Rigidbody>().velocity.z > 0);
		Assert.Contains(cars, c => c.shouldPlaySirenSound && c.GetComponent<Car>().sirenSource.isPlaying);
		// Any car more than 26 units behind the player is expected to have been removed.
		Assert.All(cars, c => Assert.True(c.transform.position.z > player.transform.position.z - 26));
		Assert.True(player.score > 20);
		Assert.Equal(player.score + "", GUIController.GetInstance().score.text);
		Assert.True(Game.Logged("Easy"));
		// "Easy" has already been logged, and "Rush" must follow within 10 more seconds.
		Assert.True(Game.Until(() => Game.Logged("Rush"), 10));
	}

	[Fact]
	public void PickupsStayUntilThePlayerReachesThemAndRewardHim()
	{
		Player player = Game.Play(0);
		Game.Run("key LeftArrow");
		TelvenoCarSpawner spawner = TelvenoCarSpawner.GetInstance();
		// The spawner's own pickups, passed in lane x -1.5: none goes before the player reaches it.
		var lastZ = new System.Collections.Generic.Dictionary<Pickup, float>();
		bool taken = false;
		Game.Until(() =>
		{
			foreach (Pickup pickup in new System.Collections.Generic.List<Pickup>(lastZ.Keys))
			{
				if (pickup == null)
				{
					// A pickup that now compares equal to null has gone. Its last recorded z must
					// be less than 2 units ahead of the player, so no pickup disappears while it
					// is still out of reach.
					Assert.True(lastZ[pickup] < player.transform.position.z + 2);
					lastZ.Remove(pickup);
				}
			}
			foreach (Pickup pickup in Game.All<Pickup>())
			{
				lastZ[pickup] = pickup.transform.position.z;
				taken |= pickup.isPicked;
			}
			// Returning false keeps the loop running for the full 40 s; the predicate only records
			// positions and whether anything was picked.
			return false;
		}, 40);
		Assert.True(taken);

		// Onto the shoulder, where no traffic drives, once that double is over.
		player.fuel = 1;
		// Three presses to the right from lane -1.5 end at x 7.5, the outermost position the lane
		// test reaches.
		Game.Run("wait 3", "key RightArrow", "wait 0.1", "key RightArrow", "wait 0.1", "key RightArrow", "wait 14");
		int coin = player.coin;
		Game.Ahead(spawner.coinPrefab, 6);
		Game.Run("wait 1");
		Assert.Equal(coin + 1, player.coin);
		Assert.Equal(coin + 1 + "", GUIController.GetInstance().coin.text);
		// Together, pickupPrefabs[4] and [1] add ten coins; only the sum is checked.
		Game.Ahead(spawner.pickupPrefabs[4], 6);
		Game.Run("wait 1");
		Game.Ahead(spawner.pickupPrefabs[1], 6);
		Game.Run("wait 1");
		Assert.Equal(coin + 11, player.coin);
		player.fuel = 0.5f;
		Game.Ahead(spawner.fuelPrefab, 6);
		Game.Run("wait 1");
		// Fuel goes from 0.5 to about 0.7 (checked to one decimal), so the fuel pickup adds
		// roughly 0.2 after a second's drain.
		Assert.Equal(0.7f, player.fuel, 1);
		Game.Ahead(spawner.pickupPrefabs[2], 6);
		Game.Run("wait 1");
		Assert.True(player.isBeerPickupActive && player.stars[0].activeSelf);
		Game.Ahead(spawner.pickupPrefabs[3], 6);
		Game.Run("wait 4");
		Assert.True(player.speed > 21);
	}

	[Fact]
	public void CrashEndsTheRunWithGameOverPanelAndRestarts()
	{
		// The car is not made a ghost, so the obstacle placed 10 ahead collides with it.
		Player player = Game.Play(ghost: false);
		player.score = 5;
		Game.Ahead(TelvenoCarSpawner.GetInstance().obstaclePrefabs[0], 10);
		Assert.True(Game.Until(() => GameController.gameState == GameState.GameOver, 2));
		float cameraZ = Camera.main.transform.position.z;
		Assert.Contains("crashClip", Host.sounds);
		Assert.True(Social.achievements.ContainsKey("ACHIEVEMENT_ID_CRASH"));
		// The panel appears between 2.9 and 3.1 s after the crash; Game.Crash waits 3.1 s for this
		// reason. The camera's z is expected to stay where it was at the moment of the crash.
		Game.Run("wait 2.9");
		Assert.Null(Game.Find("GameOverPanel"));
		Game.Run("wait 0.2");
		Assert.Equal(cameraZ, Camera.main.transform.position.z);
		Assert.NotNull(Game.Find("GiftButton"));
		Assert.Null(Game.Find("RateUsButton"));
		Assert.Equal(5, PlayerPrefs.GetInt("best"));
		Assert.Equal(5, Social.scores["CgkIgIbFzrIdEAIQAQ"]);
		// The restart countdown shows 3, 2 and 1 at one-second steps, beginning 2 s after the
		// panel. RestartImage follows, and game 2 is in play 0.6 s after that.
		Game.Run("wait 2");
		Assert.Equal("3", Game.Text("RestartCountdown"));
		Game.Run("wait 1");
		Assert.Equal("2", Game.Text("RestartCountdown"));
		Game.Run("wait 1");
		Assert.Equal("1", Game.Text("RestartCountdown"));
		Game.Run("wait 1");
		Assert.NotNull(Game.Find("RestartImage"));
		Game.Run("wait 0.6");
		Assert.Equal(2, GameController.gameCount);
		Assert.Equal(GameState.InGame, GameController.gameState);
	}

	[Fact]
	public void PauseStopsTimeAndResumesAfterACountdown()
	{
		Game.Play();
		Game.Run("send Canvas PauseButtonClicked");
		Assert.Equal(GameState.Pause, GameController.gameState);
		// Time.Advance adds only frame times timeScale to Time.time, so if the value is unchanged
		// after 2 s, the scale was 0 during the pause.
		float time = Time.time;
		Game.Run("wait 2");
		Assert.Equal(time, Time.time);
		Game.Run("send Canvas PauseButtonClicked");
		// A second press does not resume at once: a 3, 2, 1 countdown runs first, and the state
		// stays Pause until it ends.
		Assert.Equal("3", Game.Text("ContinueCountdown"));
		Game.Run("wait 1");
		Assert.Equal("2", Game.Text("ContinueCountdown"));
		Game.Run("wait 1");
		Assert.Equal("1", Game.Text("ContinueCountdown"));
		Assert.Equal(GameState.Pause, GameController.gameState);
		Game.Run("wait 1");
		Assert.Equal(GameState.InGame, GameController.gameState);
		Assert.True(Time.time > time);
	}

	[Fact]
	public void FirstGiftGives500CountedUpOnScreen()
	{
		Game.Play();
		Game.Crash();
		Game.Run("send Canvas GiftButtonClicked");
		Assert.Equal(500, PlayerPrefs.GetInt("coin"));
		Assert.Equal("welcome! earned 500 coins!", Game.Text("NotificationText").Replace("\n", " "));
		Assert.False(GUIController.GetInstance().giftButton.interactable);
		Game.Run("wait 1");
		// The Coin label counts up to the new total. After 1 s it is somewhere between 1 and 499,
		// and after 3 s it reads 500.
		Assert.InRange(int.Parse(Game.Text("Coin")), 1, 499);
		Game.Run("wait 2");
		Assert.Equal("500", Game.Text("Coin"));
		// lastGiftTime is stored as the string form of DateTime.ToBinary, and it must lie within
		// the last minute.
		Assert.InRange((DateTime.Now - DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("lastGiftTime")))).TotalMinutes, 0, 1);
	}

	[Fact]
	public void WatchedAdsGiveCoinsAndFuel()
	{
		Player player = Game.Play();
		player.fuel = 0.1f;
		player.score = 101;
		GameObject fuelAdButton = GUIController.GetInstance().fuelAdButton.gameObject;
		Game.Run("send Canvas PauseButtonClicked");
		// With fuel at 0.1 and a score of 101, the fuel-ad button is hidden on the pause screen
		// itself. It is expected to appear only 3.1 s after the resume press.
		Assert.False(fuelAdButton.activeSelf);
		Game.Run("send Canvas PauseButtonClicked", "wait 3.1");
		Assert.True(fuelAdButton.activeSelf);
		Game.Run("send Canvas ShowFuelAd");
		// The ad ends as Finished at once, but the game stays paused for about 3 s before it
		// resumes. 1.5 s after that, the fuel reads about 0.87, to one decimal.
		Assert.Equal(GameState.Pause, GameController.gameState);
		Game.Run("wait 3.1");
		Assert.Equal(GameState.InGame, GameController.gameState);
		Game.Run("wait 1.5");
		Assert.Equal(0.87f, player.fuel, 1);

		Game.Crash();
		// The ad button on the game-over panel gives 50 coins, which are saved to prefs and shown
		// on the label within 3 s.
		Game.Run("send Canvas ShowAd", "wait 3");
		Assert.Equal(50, PlayerPrefs.GetInt("coin"));
		Assert.Equal("50", Game.Text("Coin"));
	}

	[Fact]
	public void SettingsOpenAndSaveMuteAndShadows()
	{
		Game.Start();
		Game.Run("wait 2.1", "send Canvas OnSettingsButtonClicked");
		Assert.NotNull(Game.Find("SettingsPanel"));
		Game.Run("send Canvas MuteUnmute", "send Light ToggleShadows", "send Canvas ShowInfo");
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(LightShadows.Hard, Game.Find<Light>().shadows);
		Assert.NotNull(Game.Find("InfoPanel"));
		Game.Run("send Canvas OnSettingsButtonClicked");
		Assert.Null(Game.Find("SettingsPanel"));
		Assert.Null(Game.Find("InfoPanel"));

		// The volume is set back to 1 here so the next assert can show that loading the garage
		// applies the saved mute again.
		AudioListener.volume = 1;
		Game.Run("send GameController LoadGarageScene", "wait 0.1");
		Assert.Equal(0, AudioListener.volume);
		// A second toggle turns shadows off again, stores 0 under "shadows" and sets the light to
		// None.
		Game.Run("send Light ToggleShadows");
		Assert.Equal(0, PlayerPrefs.GetInt("shadows"));
		Assert.Equal(LightShadows.None, Game.Find<Light>().shadows);
	}

	[Fact]
	public void LeaderboardAndAchievementsShowWhatWasReported()
	{
		Player player = Game.Play();
		player.score = 7;
		// Setting offRoadTime to 10 before the crash is expected to complete the achievement whose
		// ID ends in CQ. That ID, and the one ending in BA, are both shown at 100%.
		player.offRoadTime = 10;
		Game.Crash();
		Game.Run("send Canvas OnLeaderboardButtonClicked", "send Canvas OnAchievementButtonClicked");
		Assert.True(Game.Logged("CgkIgIbFzrIdEAIQAQ 7"));
		Assert.True(Game.Logged("CgkIgIbFzrIdEAIQCQ 100%"));
		Assert.Equal(1, PlayerPrefs.GetInt("ach_CgkIgIbFzrIdEAIQCQ"));
		Assert.True(Game.Logged("CgkIgIbFzrIdEAIQBA 100%"));
	}

	[Fact]
	public void MailRateAndShareTellTheDevice()
	{
		Game.Start();
		PlayerPrefs.SetInt("best", 42);
		// The saved best of 42 goes into the share text that reaches the Android intent's putExtra
		// call.
		Game.Run("wait 2.1", "send Canvas SendMail", "send Canvas OnRateUsButtonClicked", "send Canvas ShareButtonClicked");
		Assert.True(Game.Logged("OpenURL mailto:feedback@brakefree.example?subject=Feedback&body="));
		Assert.True(Game.Logged("OpenURL https://play.google.com/store/apps/details?id=com.example.brakefree"));
		Assert.Equal(1, PlayerPrefs.GetInt("rateButtonClicked"));
		Assert.True(Game.Logged("putExtra(EXTRA_TEXT, I scored 42 on #BrakeFree game!"));
		Assert.True(Game.Logged("startActivity(createChooser)"));
	}

	[Fact]
	public void GarageUnlocksSelectsAndStartsTheChosenCar()
	{
		Game.Start();
		// 600 coins are enough for car1, which costs 500 and leaves 100. The store purchase before
		// it is declined because approve starts out false.
		PlayerPrefs.SetInt("coin", 600);
		Game.Run("wait 2.1", "send GameController LoadGarageScene", "wait 0.5");
		Assert.Equal("Rocket(Clone)", Game.Text("CarName"));
		Assert.Equal("500 C", Game.Text("Cost"));
		Game.Run("send Garage PurchaseCar");
		Assert.True(Game.Logged("Purchase of car1 failed"));
		Assert.Null(Game.Find("PlayButton"));
		Game.Run("send Garage PurchaseCarWithCoins");
		Assert.Equal(100, PlayerPrefs.GetInt("coin"));
		Assert.Equal((int)CarStatus.Unlocked, PlayerPrefs.GetInt("car1_status"));
		// A drag of -120 moves the selection to the Sedan, and a drag of 120 moves it back to the
		// Rocket.
		Game.Run("drag -120", "wait 0.5");
		Assert.Equal("Sedan(Clone)", Game.Text("CarName"));
		Game.Run("drag 120", "wait 0.5", "send Garage ChangeCarColor");
		Assert.Equal("Rocket(Clone)", Game.Text("CarName"));
		Game.Run("send Garage StartGame", "wait 0.6");
		Assert.Equal("Main", Host.sceneName);
		Car car = Player.GetInstance().GetComponent<Car>();
		Assert.Equal("car1", car.ID);
		// After ChangeCarColor the Rocket is expected to start with material "Rocket colour 1".
		Assert.Equal("Rocket colour 1", car.mainMeshFilter.GetComponent<Renderer>().material.name);
	}

	[Fact]
	public void RainTurnsLightsOnWithThunder()
	{
		Player player = Game.Play();
		// Rain must come within 35 s with thunder. The front lights stay off at first and are on,
		// with the back lights, 3.1 s later.
		Assert.True(Game.Until(() => WeatherSystem.GetInstance().currentWeather == WeatherSystem.WeatherType.Rainy, 35));
		Assert.Contains("thunder", Host.sounds);
		CarEffects lights = player.GetComponent<CarEffects>();
		Assert.False(lights.frontLights.activeSelf);
		Game.Run("wait 3.1");
		Assert.True(lights.frontLights.activeSelf && lights.backLights.activeSelf);
		NonPlayer newCar = null;
		// This waits for a car more than 55 units ahead on an even frame. A tenth of a second
		// later, every car is expected to have its back lights on.
		Game.Until(() => (newCar = Game.All<NonPlayer>().Find(c => c.transform.position.z > player.transform.position.z + 55)) != null && Time.frameCount % 2 == 0, 5);
		Game.Run("wait 0.1");
		Assert.All(Game.All<NonPlayer>(), c => Assert.True(c.GetComponent<CarEffects>().backLights.activeSelf));
	}

	[Fact]
	public void RoadsideParksCarsAndPlacesProps()
	{
		// Seed 3 fixes the random sequence: the junction is expected to park 1 to 4 cars, all with
		// back lights on, and the prop spawner to hold 21 to 39 props.
		Game.Start(3);
		Game.Run("wait 2.5");
		Car[] parked = Game.Find<Junction>().GetComponentsInChildren<Car>();
		Assert.InRange(parked.Length, 1, 4);
		Assert.All(parked, c => Assert.True(c.carEffects.backLights.activeSelf));
		Assert.InRange(Game.Find("PropSpawner").transform.childCount, 21, 39);
	}

	[Fact]
	public void MissileBurnsTheCarItHits()
	{
		Player player = Game.Play(car: "car1");
		Game.Run("key Space");
		Missile missile = Game.Find<Missile>();
		// Space fires car1's missile, which starts more than 4 units ahead of the player and must
		// hit something within 5 s.
		Assert.True(missile.transform.position.z > player.transform.position.z + 4);
		Assert.True(Game.Until(() => missile.isHit, 5));
		Explosion explosion = Game.Find<Explosion>();
		Assert.NotNull(explosion);
		Car burnt = Game.All<Car>().Find(c => c.speed == 0 && c.GetComponent<NonPlayer>() != null);
		Assert.Equal(Color.black, burnt.mainMeshFilter.GetComponent<Renderer>().material.color);
		Vector3 start = explosion.transform.position;
		Game.Run("wait 1");
		// After one second the explosion has moved velocity.z units, that is 1 s times its
		// velocity, to zero decimals.
		Assert.Equal(explosion.velocity.z, explosion.transform.position.z - start.z, 0);
		Assert.True(missile == null);
		// The first missile is gone by now, and a tap launches a new one.
		Game.Run("tap");
		Assert.NotNull(Game.Find<Missile>());
	}

	[Fact]
	public void HornsSoundDuringPlayAndSoundsPlayOnRequest()
	{
		Game.Play();
		Assert.DoesNotContain(Host.sounds, s => s.StartsWith("hornSounds"));
		// No horn sounds at the start, but at least one is expected within 16 s.
		Game.Run("wait 16");
		Assert.Contains(Host.sounds, s => s.StartsWith("hornSounds"));
		Game.Run("send GameController PlayCoinSound", "send GameController PlayFuelSound");
		// PlayCoinSound is expected to play gameSounds1 and PlayFuelSound gameSounds0, as the last
		// two sounds in that order.
		Assert.Equal(new[] { "gameSounds1", "gameSounds0" }, Host.sounds.GetRange(Host.sounds.Count - 2, 2));
	}

	[Fact]
	public void GarageOpensFromTheMenuAndFromTheGameOverPanel()
	{
		Game.Start();
		Game.Run("wait 2.1", "send GameController LoadGarageScene");
		Assert.Equal("Garage", Host.sceneName);
		Game.Play();
		Game.Crash();
		Game.Run("send Canvas OpenInAppPurchasePanel");
		// From the game-over panel, ClosingImage appears first, and the Garage scene loads 0.6 s
		// later.
		Assert.NotNull(Game.Find("ClosingImage"));
		Game.Run("wait 0.6");
		Assert.Equal("Garage", Host.sceneName);
	}

	[Fact]
	public void LogoDestroysItself()
	{
		Game.Start();
		Game.Run("wait 2.1");
		Assert.NotNull(Game.Find("Logo"));
		Game.Run("send Logo Destroy");
		Assert.Null(Game.Find("Logo"));
	}
}
