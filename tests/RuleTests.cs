// The rules, branches and error paths that the jobs rest on, related cases grouped.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>
/// Each test starts a fresh game the way JobTests does, then forces one rule's edge cases by
/// setting prefs, player fields or positions directly.
/// </summary>
public class RuleTests
{
	[Fact]
	public void FirstThemeIsEasyWithoutObstaclesThenRushAndTheLevelRisesWithDistance()
	{
		Player player = Game.Play();
		Pickup coin = TelvenoCarSpawner.GetInstance().coinPrefab;
		// Coins appear in the forward lane with probability 0.12 in the Easy theme and 0.06 once
		// Rush begins; no obstacle appears before Rush.
		Assert.Equal(0.12f, coin.forwardLaneProbability);
		Assert.False(coin.spawnOnMultipleLanes);
		Assert.Equal(0, EnvironmentGenerator.GetInstance().level);
		bool obstacle = false;
		float levelOneZ = 0;
		Assert.True(Game.Until(() =>
		{
			obstacle |= Game.All<Obstacle>().Count > 0;
			// A levelOneZ of 0 means the value has not been recorded yet. Level 1 is expected at
			// about z 500, so a real reading is never 0.
			if (levelOneZ == 0 && EnvironmentGenerator.GetInstance().level == 1)
			{
				levelOneZ = player.transform.position.z;
			}
			return Game.Logged("Rush");
		}, 40));
		Assert.False(obstacle);
		Assert.Equal(0.06f, coin.forwardLaneProbability);
		Assert.InRange(levelOneZ, 500, 501);
	}

	[Fact]
	public void PickupsComeOnlyAfter15CarsAndFuelAt20()
	{
		Game.Play();
		var entities = new HashSet<Component>();
		int carsAtFirstPickup = 0;
		Assert.True(Game.Until(() =>
		{
			// The HashSet counts each car or obstacle once across frames. The first pickup must
			// appear after 15 to 20 of them, and the fuel pickup by the time 20 to 22 have
			// appeared.
			entities.UnionWith(Game.All<NonPlayer>());
			entities.UnionWith(Game.All<Obstacle>());
			if (carsAtFirstPickup == 0 && Game.All<Pickup>().Count > 0)
			{
				carsAtFirstPickup = entities.Count;
			}
			return Game.Find("Fuel(Clone)") != null;
		}, 40));
		Assert.InRange(carsAtFirstPickup, 15, 20);
		Assert.InRange(entities.Count, 20, 22);
	}

	[Fact]
	public void LanesEndInABumpAtEitherSideAndBeerReversesForSixSeconds()
	{
		Player player = Game.Play();
		// From x 1.5 the first two presses reach 4.5 and 7.5. The third press hits the edge, so
		// the car stays at 7.5 and exactly one gameSounds2 bump plays.
		Game.Run("key RightArrow", "wait 0.1", "key RightArrow", "wait 0.1", "key RightArrow", "wait 1.5");
		Assert.Equal(7.5f, player.transform.position.x, 1);
		Assert.Equal(new[] { "gameSounds2" }, Host.sounds.FindAll(s => s == "gameSounds2"));
		Assert.True(player.offRoadTime > 1);
		Game.Ahead(TelvenoCarSpawner.GetInstance().pickupPrefabs[2], 6);
		// While the beer is active, a right press moves left, from 7.5 to 4.5. About six seconds
		// after the pickup, right works normally again.
		Game.Run("wait 1", "key RightArrow", "wait 1.5");
		Assert.Equal(4.5f, player.transform.position.x, 1);
		Game.Run("wait 4.5", "key RightArrow", "wait 1.5");
		Assert.Equal(7.5f, player.transform.position.x, 1);
		for (int i = 0; i < 6; i++)
		{
			// Six presses to the left from 7.5 pass through five lanes down to -7.5. The sixth
			// press hits the left edge and plays the second bump.
			Game.Run("key LeftArrow", "wait 0.1");
		}
		Game.Run("wait 2");
		Assert.Equal(-7.5f, player.transform.position.x, 1);
		Assert.Equal(2, Host.sounds.FindAll(s => s == "gameSounds2").Count);
	}

	[Fact]
	public void FuelBarsRoundAndOnlyOneBarIsCritical()
	{
		Player player = Game.Play();
		GUIController gui = GUIController.GetInstance();
		Animator fuel = gui.fuel.GetComponent<Animator>();
		player.fuel = 0.25f;
		Game.Run("wait 0.1");
		// 0.25 shows as 0.2 and is not critical. 0.14 shows one bar, 0.1, and is critical. 0.04
		// shows 0 and is not critical again, but it sets isFuelNearZero.
		Assert.Equal(0.2f, gui.fuelBars.fillAmount, 3);
		Assert.False(fuel.GetBool("isFuelCritical"));
		player.fuel = 0.14f;
		Game.Run("wait 0.1");
		Assert.Equal(0.1f, gui.fuelBars.fillAmount, 3);
		Assert.True(fuel.GetBool("isFuelCritical"));
		player.fuel = 0.04f;
		Game.Run("wait 0.1");
		Assert.Equal(0, gui.fuelBars.fillAmount);
		Assert.False(fuel.GetBool("isFuelCritical"));
		Assert.True(player.isFuelNearZero);
	}

	[Fact]
	public void ScorePopsAtEach50AndAtTheBest()
	{
		Game.Start();
		// With a saved best of 2, reaching score 2 fires shouldPopBig once and plays gameSounds3.
		// Reaching 50 from 48 fires one more trigger.
		PlayerPrefs.SetInt("best", 2);
		Game.Run("wait 2.1", "tap", "wait 1", "key T");
		Player player = Player.GetInstance();
		Animator score = GUIController.GetInstance().score.GetComponent<Animator>();
		Assert.True(Game.Until(() => player.score == 2, 20));
		Assert.Equal(new[] { "shouldPopBig" }, score.triggers);
		Assert.Contains("gameSounds3", Host.sounds);
		player.score = 48;
		Assert.True(Game.Until(() => player.score == 50, 20));
		Assert.Equal(2, score.triggers.Count);
	}

	[Fact]
	public void LaterGiftsAreSmallerAndComeAfterFourHours()
	{
		Game.Start(2);
		// With "initial" set to 0, the gift is a smaller one, 50, 100 or 150 coins, rather than
		// the first gift's 500.
		PlayerPrefs.SetInt("initial", 0);
		PlayerPrefs.SetInt("coin", 100);
		Game.Run("wait 2.1", "tap", "wait 1");
		Game.Crash();
		Game.Run("send Canvas GiftButtonClicked");
		int gift = PlayerPrefs.GetInt("coin") - 100;
		Assert.Contains(gift, new[] { 50, 100, 150 });
		Assert.Equal("earned " + gift + " coins!", Game.Text("NotificationText"));

		// A gift taken 100 minutes ago leaves 140 of the 240 minutes, shown as "2h 20m". At 230
		// minutes only "10m" is left.
		PlayerPrefs.SetString("lastGiftTime", DateTime.Now.AddMinutes(-100).ToBinary().ToString());
		Game.Run("send GameController RestartGame", "wait 0.6");
		Game.Crash();
		Assert.False(GUIController.GetInstance().giftButton.interactable);
		Assert.Equal("2h 20m for next gift", Game.Text("NotificationText"));

		PlayerPrefs.SetString("lastGiftTime", DateTime.Now.AddMinutes(-230).ToBinary().ToString());
		Game.Run("send GameController RestartGame", "wait 0.6");
		Game.Crash();
		Assert.Equal("10m for next gift", Game.Text("NotificationText"));
	}

	[Fact]
	public void GameOverOffersTheGiftThenRatingThenAnAd()
	{
		Game.Start(8);
		// A gift timestamp of now hides the gift button. With a score of 101 the panel offers
		// RateUs; once that has been clicked it offers an ad instead; and a gift more than four
		// hours old takes over again and hides the ad.
		PlayerPrefs.SetString("lastGiftTime", DateTime.Now.ToBinary().ToString());
		Game.Run("wait 2.1", "tap", "wait 1");
		Player.GetInstance().score = 101;
		Game.Crash();
		Assert.NotNull(Game.Find("RateUsButton"));
		Assert.Null(Game.Find("GiftButton"));
		Game.Run("send Canvas OnRateUsButtonClicked", "send GameController RestartGame", "wait 0.6");
		Player.GetInstance().score = 101;
		Game.Crash();
		Assert.Null(Game.Find("RateUsButton"));
		Assert.NotNull(Game.Find("ShowAdButton"));
		PlayerPrefs.SetString("lastGiftTime", DateTime.Now.AddHours(-5).ToBinary().ToString());
		Game.Run("send GameController RestartGame", "wait 0.6");
		Player.GetInstance().score = 101;
		Game.Crash();
		Assert.True(GUIController.GetInstance().giftButton.interactable);
		Assert.Null(Game.Find("ShowAdButton"));
	}

	[Fact]
	public void BestScoreIsSavedOnlyWhenStrictlyHigher()
	{
		Game.Start();
		// A score equal to the saved best of 10 reports nothing. A score of 11 is saved and
		// reported to the leaderboard.
		PlayerPrefs.SetInt("best", 10);
		Game.Run("wait 2.1", "tap", "wait 1");
		Player.GetInstance().score = 10;
		Game.Crash();
		Assert.Empty(Social.scores);
		Game.Run("send GameController RestartGame", "wait 0.6");
		Player.GetInstance().score = 11;
		Game.Crash();
		Assert.Equal(11, PlayerPrefs.GetInt("best"));
		Assert.Equal(11, Social.scores["CgkIgIbFzrIdEAIQAQ"]);
	}

	[Fact]
	public void SirenVolumeFollowsTheDistanceToThePlayer()
	{
		Player player = Game.Play(6);
		NonPlayer siren = null;
		Assert.True(Game.Until(() => (siren = Game.All<NonPlayer>().Find(c => c.shouldPlaySirenSound)) != null, 40));
		AudioSource source = siren.GetComponent<Car>().sirenSource;
		// Each pair gives the siren car's z relative to the player and the volume expected to one
		// decimal. One Host.Frame lets the volume follow the new position before it is read.
		foreach (var (distance, volume) in new[] { (60f, 0f), (45f, 0.1f), (18f, 0.6f), (-12.5f, 0.5f), (-30f, 0f) })
		{
			siren.transform.position = new Vector3(-4.5f, 0, player.transform.position.z + distance);
			Host.Frame();
			Assert.Equal(volume, source.volume, 1);
		}
	}

	[Fact]
	public void GarageDragStopsAtTheEndsAndUnlockNeedsThePrice()
	{
		Game.Start();
		PlayerPrefs.SetInt("coin", 499);
		// 499 coins is one short of the Rocket's 500 price, so the unlock button is disabled and a
		// purchase attempt leaves the coins unchanged.
		Game.Run("wait 2.1", "send GameController LoadGarageScene", "wait 0.5", "drag -120", "wait 2");
		Assert.Equal("Sedan(Clone)", Game.Text("CarName"));
		float rocketX = Game.Find("Rocket(Clone)").transform.position.x;
		// The Sedan is the end reached by negative drags. Dragging further must not move the row,
		// checked by the Rocket's x to three decimals, just as the Bus stays put past the Magnet
		// end.
		Game.Run("drag -400", "wait 2");
		Assert.Equal(rocketX, Game.Find("Rocket(Clone)").transform.position.x, 3);
		Game.Run("drag 120", "wait 0.5");
		Assert.False(Game.Find("UnlockButton").GetComponent<UnityEngine.UI.Button>().interactable);
		Game.Run("send Garage PurchaseCarWithCoins");
		Assert.Equal(499, PlayerPrefs.GetInt("coin"));
		Assert.Equal("500 C", Game.Text("Cost"));
		Game.Run("drag 400", "wait 2");
		Assert.Equal("Magnet(Clone)", Game.Text("CarName"));
		float busX = Game.Find("Bus(Clone)").transform.position.x;
		Game.Run("drag 400", "wait 2");
		Assert.Equal(busX, Game.Find("Bus(Clone)").transform.position.x, 3);
	}

	[Fact]
	public void PurchaseIsRefusedUnlessTheStoreApproves()
	{
		Game.Start();
		Game.Run("wait 2.1", "send GameController LoadGarageScene", "wait 0.5", "send Garage PurchaseCar");
		Assert.Equal((int)CarStatus.Locked, PlayerPrefs.GetInt("car1_status"));
		// Once approve is set, the purchase runs ProcessPurchase, so car1 is saved as Unlocked and
		// the play button appears.
		Store.approve = true;
		Game.Run("send Garage PurchaseCar");
		Assert.True(Game.Logged("in OnPurchaseSuccess"));
		Assert.Equal((int)CarStatus.Unlocked, PlayerPrefs.GetInt("car1_status"));
		Assert.NotNull(Game.Find("PlayButton"));
	}

	[Fact]
	public void MagnetCarPullsCoinsFromTheNextLane()
	{
		Player player = Game.Play(car: "car4");
		Game.Run("key RightArrow", "wait 0.1", "key RightArrow", "wait 1.5");
		for (int i = 0; i < 4; i++)
		{
			// The player sits at x 7.5 after two presses to the right, and the coins go one lane
			// to its left, at 10, 13, 16 and 19 units ahead. The magnet car is expected to collect
			// between 1 and 4 of them.
			Game.Ahead(TelvenoCarSpawner.GetInstance().coinPrefab, 10 + 3 * i, -3);
		}
		Game.Run("wait 3");
		Assert.InRange(player.coin, 1, 4);
	}
}
