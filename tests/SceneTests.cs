/*
 * Tests of a cooking game's menu scenes, each driven through a Scene built for a level number and
 * a star count, with buttons pressed by "Panel/Button" paths through Click. Outcomes are read back
 * from PlayerPrefs, UI Text and GameObject state, GameSetting statics, the FB graph and
 * SceneManager.loadedScene. All of that is static and shared between tests, so SceneTest resets it
 * before each test. Parallel runs are turned off for the same reason.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test starts as a new player: nothing saved, online, signed out of Facebook, a store that declines.
public abstract class SceneTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test.
	/// </summary>
	protected SceneTest ()
	{
		PlayerPrefs.DeleteAll ();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		StandInStore.pays = false;
		FB.IsLoggedIn = false;
		// -1 means no scene has been loaded, which is how later tests show that Play or a purchase
		// loaded nothing.
		SceneManager.loadedScene = -1;
	}

	/// <summary>
	/// GetInt gives 0 for a missing key, so a fresh player's wallet reads (0, 0).
	/// </summary>
	protected static (int coins, int gems) Wallet ()
	{
		return (PlayerPrefs.GetInt ("Coin"), PlayerPrefs.GetInt ("Gem"));
	}
}

public class SoundAndOrderTests : SceneTest
{
	[Fact]
	public void SoundIsOnWhenEnabledThenMutedAndUnmutedThroughTheMixer ()
	{
		var scene = new Scene (1, 0);
		// GetFloat returns whether the exposed parameter exists; 0 is unmuted, and -80 is the
		// muted level checked after MuteSound.
		Assert.True (scene.mixer.GetFloat ("isSound", out var isSound));
		Assert.Equal (0f, isSound);
		scene.Click ("Sound/MuteSound");
		scene.mixer.GetFloat ("isSound", out isSound);
		Assert.Equal (-80f, isSound);
		scene.Click ("Sound/UnmuteSound");
		scene.mixer.GetFloat ("isSound", out isSound);
		Assert.Equal (0f, isSound);
	}

	[Fact]
	public void ShowingTheOrderAgainClearsItsServedFlag ()
	{
		var scene = new Scene (1, 0);
		// Only deactivating and reactivating the customer clears the served flag; the flag is set
		// by hand first so the reset is visible.
		scene.customer.checkCus = true;
		scene.customer.gameObject.SetActive (false);
		scene.customer.gameObject.SetActive (true);
		Assert.False (scene.customer.checkCus);
	}
}

public class ShopTests : SceneTest
{
	const string product = "com.cook.cookinggamesmarch.";

	/// <summary>
	/// Pairs currency and price texts by position; Zip stops at the shorter array.
	/// </summary>
	static string[] Shown (Text[] currencies, Text[] prices)
	{
		return currencies.Zip (prices, (currency, price) => currency.text + " " + price.text).ToArray ();
	}

	static string[] Listed (params string[] names)
	{
		// Builds the expected "currency price" strings from the store's listing; a name not in the
		// catalog throws KeyNotFoundException.
		return names.Select (name => StandInStore.catalog [product + name]).Select (listed => listed.currency + " " + listed.price).ToArray ();
	}

	static string[] Cached (params int[] indexes)
	{
		return indexes.Select (index => GameSetting.IAP_Currency + " " + GameSetting.localPriceArray [index]).ToArray ();
	}

	[Fact]
	public void TheStoresPricesReplaceTheCachedOnesInEachShop ()
	{
		var scene = new Scene (1, 0);
		// The last three coin-shop and gem-shop slots show the same three packs.
		Assert.Equal (Listed ("2500coins", "4500coins", "10000coins", "kitchenpack", "restaurantpack", "megachefpack"), Shown (scene.coinShop.arrayCurrencyText, scene.coinShop.arrayPriceText));
		Assert.Equal (Listed ("5gems", "45gems", "100gems", "kitchenpack", "restaurantpack", "megachefpack"), Shown (scene.gemShop.arrayCurrencyText, scene.gemShop.arrayPriceText));
		Assert.Equal (Listed ("upgradelifes"), new[] { scene.lifeShop.lifeCurrency.text + " " + scene.lifeShop.lifePrice.text });
		Assert.Equal (Listed ("beginnerpack"), new[] { scene.starterPack.startPackPrice.text });
	}

	[Fact]
	public void WhenTheStoreListsNothingEachShopKeepsTheCachedPricesOfItsProducts ()
	{
		// The catalog is static, so it is copied before clearing and restored in finally, which
		// keeps later tests fully listed even if an assert fails.
		var catalog = new Dictionary<string, (decimal, string)> (StandInStore.catalog);
		StandInStore.catalog.Clear ();
		try {
			var scene = new Scene (1, 0);
			// Cached indexes follow the listed products: 0 to 2 are gem products, 3 to 5 coin
			// products, 6 to 8 the shared packs, 9 the starter pack and 10 the life upgrade.
			Assert.Equal (Cached (3, 4, 5, 6, 7, 8), Shown (scene.coinShop.arrayCurrencyText, scene.coinShop.arrayPriceText));
			Assert.Equal (Cached (0, 1, 2, 6, 7, 8), Shown (scene.gemShop.arrayCurrencyText, scene.gemShop.arrayPriceText));
			Assert.Equal (Cached (10), new[] { scene.lifeShop.lifeCurrency.text + " " + scene.lifeShop.lifePrice.text });
			Assert.Equal (Cached (9), new[] { scene.starterPack.startPackPrice.text });
		} finally {
			foreach (var listed in catalog)
				StandInStore.catalog.Add (listed.Key, listed.Value);
		}
	}

	/// <summary>
	/// Button names differ from what is credited: "500Coins" adds 2500 coins, and juniorpack adds
	/// 50000 coins and 500 gems.
	/// </summary>
	[Theory]
	[InlineData ("CoinShop", "500Coins", 2500, 0, false)]
	[InlineData ("CoinShop", "3000Coins", 4500, 0, false)]
	[InlineData ("CoinShop", "6000Coins", 10000, 0, false)]
	[InlineData ("CoinShop", "juniorpack", 50000, 500, false)]
	[InlineData ("CoinShop", "masterpack", 100000, 1000, false)]
	[InlineData ("CoinShop", "sounspack", 200000, 1000, false)]
	[InlineData ("CoinShop", "btnBuyStarterPack", 4000, 25, true)]
	[InlineData ("GemShop", "5Gems", 0, 5, false)]
	[InlineData ("GemShop", "30Gems", 0, 45, false)]
	[InlineData ("GemShop", "60Gems", 0, 100, false)]
	[InlineData ("GemShop", "juniorpack", 50000, 500, false)]
	[InlineData ("GemShop", "masterpack", 100000, 1000, false)]
	[InlineData ("GemShop", "sounspack", 200000, 1000, false)]
	[InlineData ("StarterPack", "btnBuyStarterPack", 4000, 25, true)]
	public void APaidPurchaseAddsWhatTheScriptNames (string shop, string button, int coins, int gems, bool starterPack)
	{
		var scene = new Scene (1, 0);
		// Paying is switched on only after the scene is built, so it takes effect when the
		// purchase is made.
		StandInStore.pays = true;
		Assert.True (scene.Click (shop + "/" + button));
		Assert.Equal ((coins, gems), Wallet ());
		Assert.Equal (starterPack, PlayerPrefs.HasKey ("is_buy_starter_pack"));
		// Buying the starter pack from its own panel makes starterPack false, while buying it from
		// CoinShop leaves it true.
		Assert.Equal (shop != "StarterPack", (bool)scene.starterPack);
	}

	[Fact]
	public void AnUnpaidPurchaseAddsNothing ()
	{
		var scene = new Scene (1, 0);
		foreach (var click in new[] { "CoinShop/juniorpack", "GemShop/60Gems", "LifeShop/ButtonBuy", "StarterPack/btnBuyStarterPack" })
			scene.Click (click);
		Assert.Equal ((0, 0), Wallet ());
		// A declined purchase writes neither the life count nor the bought-anything flag.
		Assert.False (PlayerPrefs.HasKey ("Heart") || PlayerPrefs.HasKey ("buyAnyThing"));
		Assert.True (scene.starterPack);
	}

	[Fact]
	public void TheLifeUpgradeGivesFiveLivesHidesItsButtonAndUpdatesTheTopBar ()
	{
		var scene = new Scene (1, 0);
		StandInStore.pays = true;
		scene.Click ("LifeShop/ButtonBuy");
		Assert.Equal (5, PlayerPrefs.GetInt ("Heart"));
		Assert.Equal ("5", scene.lifeShop.numberLife.text);
		Assert.False (scene.lifeShop.buttonBuy.activeSelf);
		Assert.Equal ("5", scene.topBar.txtHeart.text);
	}

	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void TheStarterPackBoughtAfterALevelGoesOnToTheWinScreenOrBackToTheMap (bool won)
	{
		var scene = new Scene (1, 0);
		// Only the outcome's screen stays active: a win keeps GameWin up and loads nothing, while
		// a loss goes to the map, scene 2.
		var game = new GameObject ("Game");
		var manage = game.AddComponent<GameManage> ();
		manage._gameWin = new GameObject ("GameWin");
		manage._gameLose = new GameObject ("GameLose");
		manage._gameLose.AddComponent<GameLost> ();
		(won ? manage._gameLose : manage._gameWin).SetActive (false);
		StandInStore.pays = true;
		scene.Click ("LifeShop/btnBuyStarterPack");
		Assert.Equal ((4000, 25), Wallet ());
		Assert.Equal (won ? -1 : 2, SceneManager.loadedScene);
		Assert.Equal (won, manage._gameWin.activeSelf);
	}

	[Fact]
	public void OfflineTheLifeShopShowsThePopupAndStartsNoPurchase ()
	{
		var scene = new Scene (1, 0);
		// Reachability is changed after the scene is built, so it is read at click time.
		Application.internetReachability = NetworkReachability.NotReachable;
		StandInStore.pays = true;
		scene.Click ("LifeShop/ButtonBuy");
		// Instantiated prefabs are named with "(Clone)", so this finds the popup's instance.
		Assert.NotNull (GameObject.Find ("NoInternetPopup(Clone)"));
		Assert.False (PlayerPrefs.HasKey ("Heart"));
	}

	[Fact]
	public void RestoringReportsThatThisPlatformDoesNotSupportIt ()
	{
		var scene = new Scene (1, 0);
		var output = new StringWriter ();
		var console = Console.Out;
		// Console is restored in finally, so a throwing click cannot leave later tests writing
		// into this buffer.
		Console.SetOut (output);
		try {
			foreach (var shop in new[] { "CoinShop", "GemShop", "LifeShop", "StarterPack" })
				scene.Click (shop + "/RestorePurchases");
		} finally {
			Console.SetOut (console);
		}
		// Each of the four shops must report once, giving four matching lines.
		Assert.Equal (4, output.ToString ().Split ('\n').Count (line => line.Contains ("Not supported on this platform. Current = LinuxPlayer")));
	}
}

public class LevelScreenTests : SceneTest
{
	/// <summary>
	/// Level 12 reads the plain keys and loads scene 3, while level 40 reads the "Up" keys and
	/// loads scene 6.
	/// </summary>
	[Theory]
	[InlineData (12, "", 3)]
	[InlineData (40, "Up", 6)]
	public void OpeningReadsTheCountsOfTheLevelRangeAndPlayLoadsItsSceneUnderTheLoadingOverlay (int level, string range, int nextScene)
	{
		// Plain keys hold 2 and "Up" keys hold 3, so reading the wrong range shows up. For level
		// 40, Pan2Up becomes 4 and Disk2Up becomes 5, so the expected counts are 3, 3, 4, 5.
		foreach (var key in new[] { "Pan1", "Disk1", "Pan2", "Disk2" }) {
			PlayerPrefs.SetInt (key, 2);
			PlayerPrefs.SetInt (key + "Up", 3);
		}
		PlayerPrefs.SetInt ("Pan2" + range, 4);
		PlayerPrefs.SetInt ("Disk2" + range, 5);
		var scene = new Scene (level, 0);
		Assert.Equal ("LEVEL " + level, scene.levelText.text);
		var expected = range == "" ? 2 : 3;
		Assert.Equal (new[] { expected, expected, 4, 5 }, new[] { GameSetting.Round_Pan_Num, GameSetting.Dish_Bugger_Num, GameSetting.Square_Pan_Num, GameSetting.Dish_Hotdog_Num });

		scene.Click ("LevelScreen/Play");
		Assert.Equal (nextScene, SceneManager.loadedScene);
		// The loading overlay is instantiated under the map and carries the animated logo.
		Assert.NotNull (scene.map.transform.FindChild ("Loading(Clone)").FindChild ("Animlogo").GetComponent<LoadingAnimation> ());
		Assert.All (scene.waves, wave => Assert.False (wave.activeSelf));
	}

	static int StepShown (Scene scene)
	{
		// FindIndex gives -1 when no step is active, so this returns 0 then and otherwise the
		// 1-based step number.
		return Array.FindIndex (scene.tutorial.steps, step => step.activeSelf) + 1;
	}

	[Fact]
	public void AFirstOpeningShowsTheMapTutorialsThirdStep ()
	{
		var scene = new Scene (1, 0);
		Assert.Equal (3, StepShown (scene));
		Assert.False (scene.levelScreen.buttonUpgrade.activeSelf);
		Assert.True (scene.levelScreen.lockUpgrade.activeSelf);
	}

	[Fact]
	public void LevelFiveBeforeTheUpgradeTutorialShowsItsStepAndHoldsPlayBack ()
	{
		// Marks the first map tutorial as done, so level 5 moves on to step 4.
		PlayerPrefs.SetInt ("TutorialMap1", 1);
		var scene = new Scene (5, 0);
		Assert.Equal (4, StepShown (scene));
		Assert.True (scene.levelScreen.buttonUpgrade.activeSelf);
		Assert.False (scene.levelScreen.lockUpgrade.activeSelf);
		scene.Click ("LevelScreen/Play");
		// While the upgrade step is shown, Play loads no scene and adds no overlay.
		Assert.Equal (-1, SceneManager.loadedScene);
		Assert.Null (scene.map.transform.FindChild ("Loading(Clone)"));
	}

	[Theory]
	[InlineData (0)]
	[InlineData (1)]
	[InlineData (2)]
	[InlineData (3)]
	public void NStarsLightNStars (int stars)
	{
		var scene = new Scene (1, stars);
		// A lit star uses the "star-level" sprite, and every star must end at full scale whatever
		// the count.
		Assert.Equal (stars, scene.levelScreen.star.Count (star => star.GetComponent<Image> ().sprite.name == "star-level"));
		Assert.All (scene.levelScreen.star, star => Assert.Equal (1f, star.transform.localScale.x));
	}

	[Fact]
	public void ClosedHidesTheScreenAndPutsItBackInPlaceAndAfterLoadingLoadsTheMap ()
	{
		var scene = new Scene (1, 0);
		Assert.Equal (0f, scene.levelScreen.transform.localPosition.x);
		scene.Click ("LevelScreen/Closed");
		Assert.False (scene.levelScreen.gameObject.activeSelf);
		// Closing moves the screen off to x = -1024 and resets its scale to 1.
		Assert.Equal (-1024f, scene.levelScreen.transform.localPosition.x);
		Assert.Equal (1f, scene.levelScreen.transform.localScale.x);
		scene.Click ("LevelScreen/afterLoading");
		// afterLoading loads the map, the same scene 2 a lost level returns to.
		Assert.Equal (2, SceneManager.loadedScene);
	}

	[Fact]
	public void SignedInTheHighScoresShowTheScoreIsPostedAndTheFacebookButtonHides ()
	{
		PlayerPrefs.SetInt ("isLoginFB", 1);
		// Both the saved login flag and the SDK login are set, and the score posted to
		// "/me/scores" is the level number as text.
		FB.IsLoggedIn = true;
		var scene = new Scene (7, 0);
		Assert.True (scene.levelScreen.highScores.activeSelf);
		Assert.False (scene.levelScreen.btnFacebook.activeSelf);
		Assert.Equal ("7", FB.graph ["/me/scores"] ["score"]);
	}
}
