/*
 * Drives the car shop through touch swipes and button clicks. It checks where the car strip snaps
 * and which buttons and prices show. It also checks what buying, restoring and choosing a car
 * change in PlayerPrefs, ObscuredPrefs and the UIController fields. OpenShop starts the game with
 * optional seeded prefs, opens the shop, waits for it to settle and returns the controller for
 * inspection. Swipe presses at one x, drags to another along the same y, releases and waits half a
 * second for the strip to snap. The snapping rule is also tested directly through the private
 * findNearestPos, reached by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static UIController OpenShop (System.Action prefs = null)
	{
		Game.Start (prefs);
		Game.Do ("click UIController openShop", "wait 0.5");
		return Game.Get<UIController> ("UIController");
	}

	static void Swipe (int fromX, int toX) { Game.Do ($"touch {fromX} 360", $"touch {toX} 360", "untouch", "wait 0.5"); }

	[Fact]
	public void SwipesSnapTheStripToACarAndShowItsPrice ()
	{
		var ui = OpenShop ();
		Assert.True (ui.shopState && Game.Obj ("play_now").activeSelf);
		Swipe (900, 500);
		Assert.Equal (1, ui.shopIndex);
		// Slots are 400 units apart, so slot 1 sits at x -400, and the selected car is enlarged to
		// 1.3.
		Assert.Equal (-400f, ui.shopCars.transform.localPosition.x, 1);
		Assert.Equal (1.3f, ui.shopCarObjects[1].transform.localScale.x, 2);
		Assert.True (Game.Obj ("buy_now").activeSelf && !Game.Obj ("play_now").activeSelf && !Game.Obj ("ad_remover").activeSelf);
		// The coin price and the store price are both shown for a car that is not owned.
		Assert.Equal (new[] { "250", "$1.99" }, new[] { Game.Text ("price"), Game.Text ("market_price") });
		Swipe (500, 900);
		Assert.Equal (0, ui.shopIndex);
		Assert.Equal (1f, ui.shopCarObjects[1].transform.localScale.x, 2);
		// A touch at x 1200 with no drag acts as a tap to the right and advances one car.
		Game.Do ("touch 1200 360", "untouch", "wait 0.5");
		Assert.Equal (1, ui.shopIndex);
		Game.Do ("click UIController closeShop", "wait 0.5");
		Assert.False (ui.shopState || Game.Obj ("shop_panel").activeSelf);
	}

	/// <summary>
	/// Each case traces the snap at 400 per slot. 50 lands on slot 0. -950 is nearer -800 than
	/// -1200, giving slot 2. -1100 is nearer -1200, giving slot 3. -5000 lies past the last slot
	/// and lands on slot 11 at -4400.
	/// </summary>
	[Theory]
	[InlineData (50f, 0f, 0)]
	[InlineData (-950f, -800f, 2)]
	[InlineData (-1100f, -1200f, 3)]
	[InlineData (-5000f, -4400f, 11)]
	public void TheStripSnapsToTheNearestSlot (float x, float snapped, int index)
	{
		var ui = OpenShop ();
		var find = typeof (UIController).GetMethod ("findNearestPos", BindingFlags.Instance | BindingFlags.NonPublic);
		// findNearestPos returns the snapped x and also sets shopIndex.
		Assert.Equal (snapped, (float)find.Invoke (ui, new object[] { x }));
		Assert.Equal (index, ui.shopIndex);
	}

	[Fact]
	public void CarsAboveSevenRemoveAdsAndTheLastTwoDoubleCoins ()
	{
		// A stored strip position of -4000 reopens the shop on slot 10.
		var ui = OpenShop (() => PlayerPrefs.SetFloat ("shopCarsPos", -4000));
		Assert.Equal (10, ui.shopIndex);
		// Slots 10 and 11 show the double-coins badge, and slots above 7 show the ad-remover
		// badge.
		Assert.True (Game.Obj ("double_coins").activeSelf && Game.Obj ("ad_remover").activeSelf);
		Swipe (200, 900);
		Assert.Equal (9, ui.shopIndex);
		Assert.True (!Game.Obj ("double_coins").activeSelf && Game.Obj ("ad_remover").activeSelf);
	}

	[Fact]
	public void BuyingWithCoinsOwnsTheCarOrFlashesTheCoins ()
	{
		var ui = OpenShop (() => ObscuredPrefs.SetInt ("totalCoins", 300));
		Swipe (900, 500);
		string output = Game.Do ("click UIController buyCar", "wait 1");
		Assert.Contains ("[audio] play purchase", output);
		Assert.Equal (1, PlayerPrefs.GetInt ("greencar"));
		// The green car costs 250, so 300 coins leave 50, which the shop coin label also shows.
		Assert.Equal (50, ObscuredPrefs.GetInt ("totalCoins"));
		Assert.Equal ("50", Game.Text ("shop_coins"));
		Assert.Same (ui.unlockedMaterial, ui.shopCarObjects[1].renderer.material);
		Assert.Same (ui.lockedMaterial, ui.shopCarObjects[2].renderer.material);
		Assert.True (Game.Obj ("play_now").activeSelf);
		Swipe (900, 500);
		output = Game.Do ("click UIController buyCar", "wait 0.1");
		Assert.Contains ("[audio] play not_enough_coins", output);
		Assert.False (PlayerPrefs.HasKey ("blackcar"));
		// With only 50 coins the next car cannot be bought: nothing is stored, and the coin label
		// is tinted, so its green and red parts differ.
		Assert.NotEqual (ui.coinLbl.color.g, ui.coinLbl.color.r, 2);
	}

	[Fact]
	public void TheStoreAnswersUnpaidAndNothingIsUnlocked ()
	{
		OpenShop ();
		Swipe (900, 500);
		string output = Game.Do ("click UIController buyCarFromMarket");
		// The store reports the purchase as unpaid, so neither the car nor ad removal is granted.
		Assert.Contains ("[billing] purchase greencar: not paid", output);
		Assert.Contains ("purchase error: ", output);
		Assert.False (PlayerPrefs.HasKey ("greencar"));
		Assert.Equal (0, settings.adsRemoved);
	}

	[Fact]
	public void StorePricesPurchasesAndRestoredCarsFillTheShop ()
	{
		var ui = OpenShop (() => {
			// Store prices and owned purchases are seeded before start so the shop picks them up
			// while it loads.
			IAP.storeProducts = new List<IAPProduct> { new IAPProduct { productId = "greencar", price = "2,49 €" } };
			IAP.ownedPurchases = new List<GooglePurchase> { new GooglePurchase { productId = "taxi" }, new GooglePurchase { productId = "llama" } };
		});
		Assert.Equal ("2,49 €", ui.marketPrices[1]);
		// The restored taxi and llama purchases unlock their cars and also set adsRemoved.
		Assert.Equal (new[] { 1, 1, 1 }, new[] { PlayerPrefs.GetInt ("taxi"), PlayerPrefs.GetInt ("llama"), settings.adsRemoved });
		Assert.Same (ui.unlockedMaterial, ui.shopCarObjects[3].renderer.material);
		// Once payment succeeds, buying the green car from the store unlocks it and switches the
		// buttons to play.
		IAP.paid = true;
		Swipe (900, 500);
		Game.Do ("click UIController buyCarFromMarket", "wait 0.2");
		Assert.Equal (1, PlayerPrefs.GetInt ("greencar"));
		Assert.True (Game.Obj ("play_now").activeSelf);
	}

	[Fact]
	public void ChoosingAnOwnedCarStartsARunWithIt ()
	{
		var ui = OpenShop (() => {
			PlayerPrefs.SetFloat ("shopCarsPos", -4400);
			PlayerPrefs.SetInt ("riotpeople", 1);
		});
		Assert.Equal (11, ui.shopIndex);
		// When riotpeople is owned, the men objects of slot 11 use the unlocked material.
		foreach (var man in ui.men) Assert.Same (ui.unlockedMaterial, man.renderer.material);
		Game.Do ("click UIController chooseCar", "wait 0.6");
		var gc = Game.Get<gameController> ("GameController");
		Assert.Same (gc.playerObjs[11], gc.PlayerObject);
		Assert.True (gc.PlayerObject.activeSelf && !gc.playerObjs[0].activeSelf && gameController.gamePlaying);
		// The slot 11 car doubles coins, so the multiplier becomes 2.
		Assert.Equal (2, settings.coinMultiplier);
		gameController.increaseRound ();
		gameController.increaseRound ();
		gameController.increaseRound ();
		// After three more rounds at least one police car must have its car2 child active.
		Assert.Contains (gc.enemyPoliceCars, e => e.transform.Find ("car2").gameObject.activeSelf);
		// Choosing the car keeps the stored strip position, so the shop reopens on the same slot.
		Assert.Equal (-4400f, PlayerPrefs.GetFloat ("shopCarsPos"));
	}
}
