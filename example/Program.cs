// The start, playing the host's part as Unity's scene loading would: it builds the objects that the scripts'
// scenes hold (the sound switch, a customer, and the map with its shops, top bar, tutorial and level screen),
// sets their fields, activates them and runs the frames; then clicks each button named on the command line.
//   dotnet run --project example -- [--level N] [--stars N] Panel/Button ...
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Every script added through Add is kept under its object's name, so EventSystem, SoundManager and
/// TutorialMap are keys for Click as well as the panels listed below.
/// </summary>
public class Scene
{
	/// <summary>
	/// The panels Main describes, in print order; Describe has a case for each.
	/// </summary>
	public static readonly string[] panelNames = { "Sound", "Customer", "CoinShop", "GemShop", "LifeShop", "StarterPack", "TopBar", "LevelScreen" };
	readonly Dictionary<string, MonoBehaviour> panels = new Dictionary<string, MonoBehaviour> ();
	public readonly GameObject map = new GameObject ("Map");
	/// <summary>
	/// Handed to the sound script and kept here so Describe can read its isSound parameter.
	/// </summary>
	public readonly AudioMixer mixer = new AudioMixer ();
	public readonly Immortal sound;
	public readonly ListOrder customer;
	public readonly IAPManager coinShop;
	public readonly IAPManagerGem gemShop;
	public readonly IAPManagerBuyLife lifeShop;
	public readonly IAPManagerStarterPack starterPack;
	public readonly TopBarMap topBar;
	public readonly TutorialMap tutorial;
	public readonly LevelScreen levelScreen;
	public readonly Text levelText;
	public readonly GameObject[] waves;

	// Builds the scene, then opens the level screen for the level and its stars, as the map does.
	public Scene (int level, int stars)
	{
		// Every object is added inactive, so no Awake runs until the activation loop below, after
		// all fields are set; the event system's OnEnable then makes it EventSystem.current, which
		// Click uses.
		Add<EventSystem> ("EventSystem", null);
		var sounds = Add<SoundManager> ("SoundManager", null);
		sounds.audioSource = sounds.gameObject.AddComponent<AudioSource> ();
		// Each clip loads as a WAV from Resources/Sounds beside the program; a missing file leaves
		// the field null.
		sounds.buttonClick = Resources.Load<AudioClip> ("Sounds/ButtonClick");
		sounds.buyIAP = Resources.Load<AudioClip> ("Sounds/BuyIAP");
		sounds.buttonClosed = Resources.Load<AudioClip> ("Sounds/ButtonClosed");
		sounds.buttonPlay = Resources.Load<AudioClip> ("Sounds/ButtonPlay");

		// The names after the object's name become its children, the buttons Click can reach, as
		// in Sound/MuteSound.
		sound = Add<Immortal> ("Sound", null, "MuteSound", "UnmuteSound");
		Serialize (sound, "_audioMixed", mixer);
		customer = Add<ListOrder> ("Customer", null);
		customer.OrderID = 1;
		customer.idFood = new[] { 3, 7 };
		customer.Coins = Child (customer, "Coins");

		// For a button with no method of its own name on the shop, Click calls the shop's buyIAPs
		// instead, so CoinShop/500Coins goes to buyIAPs.
		coinShop = Add<IAPManager> ("CoinShop", map, "500Coins", "3000Coins", "6000Coins", "juniorpack", "masterpack", "sounspack", "btnBuyStarterPack", "RestorePurchases");
		// Six pairs, Currency0 to Currency5 and Price0 to Price5; Describe pairs them by index.
		coinShop.arrayCurrencyText = Texts (coinShop, "Currency", 6);
		coinShop.arrayPriceText = Texts (coinShop, "Price", 6);
		gemShop = Add<IAPManagerGem> ("GemShop", map, "5Gems", "30Gems", "60Gems", "juniorpack", "masterpack", "sounspack", "btnBuyStarterPack", "RestorePurchases");
		gemShop.arrayCurrencyText = Texts (gemShop, "Currency", 6);
		gemShop.arrayPriceText = Texts (gemShop, "Price", 6);
		lifeShop = Add<IAPManagerBuyLife> ("LifeShop", map, "ButtonBuy", "btnBuyStarterPack", "RestorePurchases");
		lifeShop.lifePrice = Text (lifeShop, "lifePrice");
		lifeShop.lifeCurrency = Text (lifeShop, "lifeCurrency");
		lifeShop.numberLife = Text (lifeShop, "numberLife");
		// This is the same ButtonBuy child that Add made, so the click target and the shown state
		// are one object.
		lifeShop.buttonBuy = lifeShop.transform.FindChild ("ButtonBuy").gameObject;
		starterPack = Add<IAPManagerStarterPack> ("StarterPack", map, "btnBuyStarterPack", "RestorePurchases");
		starterPack.startPackPrice = Text (starterPack, "startPackPrice");
		topBar = Add<TopBarMap> ("TopBar", map);
		topBar.txtHeart = Text (topBar, "txtHeart");
		tutorial = Add<TutorialMap> ("TutorialMap", map);
		// Step1 to Step4, all inactive; Describe reports the first active one, counting from 1.
		tutorial.steps = Enumerable.Range (1, 4).Select (step => Child (tutorial, "Step" + step, false)).ToArray ();

		levelScreen = Add<LevelScreen> ("LevelScreen", map, "Play", "Closed", "afterLoading", "LoginFBFunctions");
		// Describe prints x, so a move tween that a click starts shows here once the frames have
		// run.
		levelScreen.transform.localPosition = new Vector3 (-1024, 0, 0);
		// The Text is also kept in levelText, since txtLevel is private.
		Serialize (levelScreen, "txtLevel", levelText = Text (levelScreen, "txtLevel"));
		Serialize (levelScreen, "loading", Child (levelScreen, "loading", false));
		Serialize (levelScreen, "wave", waves = new[] { Child (levelScreen, "wave1"), Child (levelScreen, "wave2"), Child (levelScreen, "wave3") });
		levelScreen.blue = Child (levelScreen, "blue").AddComponent<Image> ();
		levelScreen.buttonUpgrade = Child (levelScreen, "buttonUpgrade");
		levelScreen.lockUpgrade = Child (levelScreen, "lockUpgrade");
		levelScreen.star = new[] { Child (levelScreen, "star1"), Child (levelScreen, "star2"), Child (levelScreen, "star3") };
		// Each star gets an Image so Describe can read its sprite; a star prints as * when that
		// sprite is named star-level.
		foreach (var star in levelScreen.star)
			star.AddComponent<Image> ();
		// Left inactive, so its FBManager does not wake until something activates the object.
		levelScreen._FBFunctions = Child (levelScreen, "FBFunctions", false);
		levelScreen._FBFunctions.AddComponent<FBManager> ();
		levelScreen.btnFacebook = Child (levelScreen, "btnFacebook");
		levelScreen.audio = levelScreen.gameObject.AddComponent<AudioSource> ();
		levelScreen.highScores = Child (levelScreen, "highScores");

		// Wakes every script but the level screen's; Frames.Run then runs their Start methods and
		// any work left for later, such as a store's answer.
		foreach (var panel in panels.Values.Where (panel => panel != levelScreen))
			panel.gameObject.SetActive (true);
		Frames.Run ();
		// Set only now, after the other panels have started and before the level screen wakes,
		// since its Awake and OnEnable run inside SetActive and its Start in the next Frames.Run.
		GameSetting.Num_Levels = level;
		LevelScreen.numberStar = stars;
		levelScreen.gameObject.SetActive (true);
		Frames.Run ();
	}

	// Selects the button, calls the handler that the scene wires to it (the method of its name, else the
	// shop's buyIAPs) and runs the frames. False where the panel or the button is not there.
	public bool Click (string path)
	{
		var names = path.Split ('/');
		// A path with no slash or more than one fails the length check; !panel uses the engine's
		// bool conversion, so a destroyed panel counts as absent.
		if (!panels.TryGetValue (names [0], out var panel) || !panel || names.Length != 2 || panel.transform.FindChild (names [1]) == null)
			return false;
		// Selected first, so a handler reading EventSystem.current.currentSelectedGameObject sees
		// the button.
		EventSystem.current.SetSelectedGameObject (panel.transform.FindChild (names [1]).gameObject);
		var handler = panel.GetType ().GetMethod (names [1]) ?? panel.GetType ().GetMethod ("buyIAPs");
		// A handler that takes parameters gets the button name as its only argument:
		// GemShop/30Gems, with no method 30Gems, calls buyIAPs with "30Gems".
		handler.Invoke (panel, handler.GetParameters ().Length == 0 ? null : new object[] { names [1] });
		// Lets store answers, tweens and coroutines set off by the handler finish before Describe
		// reads the state.
		Frames.Run ();
		return true;
	}

	/// <summary>
	/// One line of state for each name in panelNames (two for LevelScreen), null for any other
	/// name, which Main prints as an empty line.
	/// </summary>
	public string Describe (string panel)
	{
		switch (panel) {
		case "Sound":
			// isSound reads 0 when nothing set that parameter, since GetFloat then fails and
			// leaves the default.
			mixer.GetFloat ("isSound", out var isSound);
			return "Sound: mixer isSound " + isSound;
		case "Customer":
			return "Customer: order " + customer.OrderID + ", food " + string.Join (" ", customer.idFood) + ", served " + customer.checkCus;
		case "CoinShop":
			return "CoinShop: " + string.Join (" | ", coinShop.arrayCurrencyText.Zip (coinShop.arrayPriceText, (currency, price) => currency.text + " " + price.text));
		case "GemShop":
			return "GemShop: " + string.Join (" | ", gemShop.arrayCurrencyText.Zip (gemShop.arrayPriceText, (currency, price) => currency.text + " " + price.text));
		case "LifeShop":
			return "LifeShop: life upgrade " + lifeShop.lifeCurrency.text + " " + lifeShop.lifePrice.text + ", numberLife \"" + lifeShop.numberLife.text
				+ "\", ButtonBuy " + Shown (lifeShop.buttonBuy) + ", no-internet popup " + Shown (GameObject.Find ("NoInternetPopup(Clone)"));
		case "StarterPack":
			// A destroyed starter pack converts to false, so its fields are not read.
			return "StarterPack: " + (starterPack ? starterPack.startPackPrice.text : "offer gone");
		case "TopBar":
			return "TopBar: lives " + topBar.txtHeart.text;
		case "LevelScreen":
			// FindIndex gives -1 when no step is active, so step becomes 0 and prints none.
			var step = Array.FindIndex (tutorial.steps, shown => shown.activeSelf) + 1;
			return "LevelScreen: " + levelText.text + ", stars " + string.Concat (levelScreen.star.Select (star => star.GetComponent<Image> ().sprite.name == "star-level" ? "*" : "-"))
				+ ", upgrade button " + Shown (levelScreen.buttonUpgrade) + ", lock " + Shown (levelScreen.lockUpgrade)
				+ ", round pans " + GameSetting.Round_Pan_Num + ", square pans " + GameSetting.Square_Pan_Num + ", burger dishes " + GameSetting.Dish_Bugger_Num + ", hotdog dishes " + GameSetting.Dish_Hotdog_Num
				+ "\n  tutorial step " + (step > 0 ? step.ToString () : "none") + ", Facebook button " + Shown (levelScreen.btnFacebook) + ", high scores " + Shown (levelScreen.highScores)
				+ ", loading overlay " + Shown (map.transform.FindChild ("Loading(Clone)")?.gameObject) + ", scene loaded " + (SceneManager.loadedScene < 0 ? "none" : SceneManager.loadedScene.ToString ())
				+ ", screen " + Shown (levelScreen.gameObject) + " at x " + levelScreen.transform.localPosition.x;
		}
		return null;
	}

	public static string Wallet ()
	{
		// A key never set reads as 0.
		return "Wallet: coins " + PlayerPrefs.GetInt ("Coin") + ", gems " + PlayerPrefs.GetInt ("Gem") + ", lives " + PlayerPrefs.GetInt ("Heart");
	}

	static string Shown (GameObject gameObject)
	{
		// A null or destroyed object counts as hidden, as does one under an inactive parent.
		return gameObject && gameObject.activeInHierarchy ? "shown" : "hidden";
	}

	// An inactive object with its script and buttons, activated once its fields are set.
	T Add<T> (string name, GameObject parent, params string[] buttons) where T : MonoBehaviour
	{
		// The name is also the panels key, so a second Add with the same name replaces the first
		// entry.
		var gameObject = new GameObject (name);
		gameObject.SetActive (false);
		gameObject.transform.SetParent (parent?.transform);
		foreach (var button in buttons)
			new GameObject (button).transform.SetParent (gameObject.transform);
		var script = gameObject.AddComponent<T> ();
		panels [name] = script;
		return script;
	}

	/// <summary>
	/// An active child still stays out of the hierarchy until its parent is active.
	/// </summary>
	static GameObject Child (Component parent, string name, bool active = true)
	{
		var child = new GameObject (name);
		child.SetActive (active);
		child.transform.SetParent (parent.transform);
		return child;
	}

	static Text Text (Component parent, string name)
	{
		return Child (parent, name).AddComponent<Text> ();
	}

	static Text[] Texts (Component parent, string name, int count)
	{
		// Names run from name0 to the count minus one: Price0 to Price5 for a count of 6.
		return Enumerable.Range (0, count).Select (i => Text (parent, name + i)).ToArray ();
	}

	// Sets a private [SerializeField] field, as scene loading does.
	static void Serialize (object script, string field, object value)
	{
		script.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue (script, value);
	}
}

public static class Program
{
	public static void Main (string[] args)
	{
		int level = 1, stars = 0;
		var clicks = new List<string> ();
		// --level and --stars take the next argument as a number; any other argument, including a
		// flag with nothing after it, is a click path, kept in order.
		for (int i = 0; i < args.Length; i++) {
			if (args [i] == "--level" && i + 1 < args.Length)
				level = int.Parse (args [++i]);
			else if (args [i] == "--stars" && i + 1 < args.Length)
				stars = int.Parse (args [++i]);
			else
				clicks.Add (args [i]);
		}
		var scene = new Scene (level, stars);
		foreach (var panel in Scene.panelNames)
			Console.WriteLine (scene.Describe (panel));
		Console.WriteLine (Scene.Wallet ());
		foreach (var click in clicks) {
			Console.WriteLine ("> " + click);
			if (!scene.Click (click)) {
				Console.WriteLine ("No button " + click + " in the scene");
				continue;
			}
			// After a click only the clicked panel is described, then the wallet.
			Console.WriteLine (scene.Describe (click.Split ('/') [0]));
			Console.WriteLine (Scene.Wallet ());
		}
	}
}
