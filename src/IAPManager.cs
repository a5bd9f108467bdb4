using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class IAPManager : MonoBehaviour, IStoreListener {

	// Unity IAP objects 
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	/// <summary>
	/// Both references are static, so every instance of this class shares one store connection;
	/// IsInitialized needs both set.
	/// </summary>
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	public static IAPManager instance {get;set;}

	public Text[] arrayCurrencyText;
	public Text[] arrayPriceText;
	private string[] arrayCurrency;
	private string _Currency;
	public Text startPackPrice;

	List<string> localPriceArray = new List<string>();

	/// <summary>
	/// The most recently woken instance becomes the shared instance, replacing any earlier one.
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	// Product identifiers for all products capable of being purchased: 
	// "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
	// counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
	// also on each platform's publisher dashboard (iTunes Connect, Google Play Alpha Developer Console, etc.)

	// General product identifiers for the consumable, non-consumable, and subscription products.
	// Use these handles in the code to reference which product to purchase. Also use these values 
	// when defining the Product Identifiers on the store. Except, for illustration purposes, the 
	// kProductIDSubscription - it has custom Apple and Google identifiers. We declare their store-
	// specific mapping to Unity Purchasing's AddProduct, below.
	public static string kProductIDConsumable =    "consumable";
	public static string kProductIDNonConsumable = "nonconsumable";
	public static string kProductIDSubscription =  "subscription"; 

	// Apple App Store-specific product identifier for the subscription product.
	private static string kProductNameAppleSubscription =  "com.cook.cookinggamesmarch";

	// Google Play Store-specific product identifier subscription product.
	private static string kProductNameGooglePlaySubscription =  "com.cook.cookinggamesmarch";

	/// <summary>
	/// Shows cached prices from GameSetting until the store finishes initializing, when
	/// OnInitialized overwrites them. Both text arrays need at least six entries, and
	/// GameSetting.localPriceArray needs entries 3 to 8.
	/// </summary>
	void Start () {
		for (int i = 0; i < 6; i++) 
		{
			arrayCurrencyText [i].text = GameSetting.IAP_Currency;		
		}

		arrayPriceText[0].text = GameSetting.localPriceArray[3];
		arrayPriceText[1].text = GameSetting.localPriceArray[4];
		arrayPriceText[2].text = GameSetting.localPriceArray[5];
		arrayPriceText[3].text = GameSetting.localPriceArray[6];
		arrayPriceText[4].text = GameSetting.localPriceArray[7];
		arrayPriceText[5].text = GameSetting.localPriceArray[8];
	}

	/// <summary>
	/// Clearing the controller makes IsInitialized false, so every enable runs a fresh
	/// initialization with this instance as the listener.
	/// </summary>
	void OnEnable()
	{
		m_StoreController = null;
		InitializePurchasing();
	}

	/// <summary>
	/// Products registered here are the only IDs that BuyProductID and OnInitialized can see for
	/// this listener.
	/// </summary>
	public void InitializePurchasing() 
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}

		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.

		builder.AddProduct("com.cook.cookinggamesmarch.2500coins",ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.4500coins",ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.10000coins",ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.kitchenpack",ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.restaurantpack",ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.megachefpack",ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.beginnerpack",ProductType.NonConsumable);

		// Continue adding the non-consumable product.
		// And finish adding the subscription product. Notice this uses store-specific IDs, illustrating
		// if the Product ID was configured differently between Apple and Google stores. Also note that
		// one uses the general kProductIDSubscription handle inside the game - the store-specific IDs 
		// must only be referenced here. 
		builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs(){
			{ kProductNameAppleSubscription, AppleAppStore.Name },
			{ kProductNameGooglePlaySubscription, GooglePlay.Name },
		});

		UnityPurchasing.Initialize(this, builder);
	}


	private bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// The name argument is ignored; the product comes from the name of the currently selected UI
	/// object, so this must be called from a button click. Renaming a button breaks its mapping,
	/// and an unmatched name buys nothing.
	/// </summary>
	public void buyIAPs(string name)
	{
		SoundManager.instance.SoundButtonClick ();
		switch(EventSystem.current.currentSelectedGameObject.name)
		{
		// Button names do not match the amounts they buy; for example "500Coins" buys the
		// 2500-coin product.
		case"500Coins":
			BuyProductID("com.cook.cookinggamesmarch.2500coins");
			break;
		case "3000Coins":
			BuyProductID("com.cook.cookinggamesmarch.4500coins"); 
			break;
		case "6000Coins":
			BuyProductID("com.cook.cookinggamesmarch.10000coins"); 
			break;
		case "juniorpack":
			BuyProductID("com.cook.cookinggamesmarch.kitchenpack");
			break;
		case "masterpack":
			BuyProductID("com.cook.cookinggamesmarch.restaurantpack");
			break;
		case "sounspack":
			BuyProductID("com.cook.cookinggamesmarch.megachefpack");
			break;
		// This button name is reused as the grant key in addCoinGem for the starter pack.
		case "btnBuyStarterPack":
			BuyProductID("com.cook.cookinggamesmarch.beginnerpack");
			break;
		
		}
	}

	/// <summary>
	/// The key is a product ID, except for the starter pack, which is keyed by its button name. For
	/// example, kitchenpack grants 50000 coins and 500 gems.
	/// </summary>
	public void addCoinGem(string name)
	{
		switch (name) {
		case "com.cook.cookinggamesmarch.2500coins":
			GameConstan.AddCoin (2500);
			SoundManager.instance.Sound_BuyIAP ();
			break;
		case "com.cook.cookinggamesmarch.4500coins":
			GameConstan.AddCoin (4500);
			SoundManager.instance.Sound_BuyIAP ();
			break;
		case "com.cook.cookinggamesmarch.10000coins":
			GameConstan.AddCoin (10000);
			SoundManager.instance.Sound_BuyIAP ();
			break;
		case "com.cook.cookinggamesmarch.kitchenpack":
			GameConstan.AddCoin (50000);
			GameConstan.AddGem (500);
			SoundManager.instance.Sound_BuyIAP ();
			break;
		case "com.cook.cookinggamesmarch.restaurantpack":
			GameConstan.AddCoin (100000);
			GameConstan.AddGem (1000);
			SoundManager.instance.Sound_BuyIAP ();
			break;
		case "com.cook.cookinggamesmarch.megachefpack":
			GameConstan.AddCoin (200000);
			GameConstan.AddGem (1000);
			SoundManager.instance.Sound_BuyIAP ();
			break;
		// The starter pack is reached through its button name, because ProcessPurchase maps the
		// beginnerpack product ID to this key.
		case "btnBuyStarterPack":
			GameConstan.AddCoin (4000);
			GameConstan.AddGem (25);
			PlayerPrefs.SetInt ("is_buy_starter_pack", 1);
			SoundManager.instance.Sound_BuyIAP ();
			break;
		}
		// Runs for every key, including ones with no matching case.
		PlayerPrefs.SetInt ("buyAnyThing", 1);
	}


	/// <summary>
	/// Buys by product ID directly, skipping the button-name lookup in buyIAPs.
	/// </summary>
	public void BuyProductWithID(string id)
	{
		BuyProductID (id);
	}

	void BuyProductID(string productId)
	{
		// If Purchasing has been initialized ...
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier and the Purchasing 
			// system's products collection.
			Product product = m_StoreController.products.WithID(productId);

			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product id : '{0}'", product.definition.id));
				// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
				// asynchronously.
				m_StoreController.InitiatePurchase(product);
			}
			// Otherwise ...
			else
			{
				// ... report the product look-up failure situation  
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		// Otherwise ...
		else
		{
			// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}


	// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
	// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		// Otherwise ...
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}


	//  
	// --- IStoreListener
	//

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;

		// Only products available to purchase are added, in the order the store lists them. The
		// currency left in _Currency is the one from the last available product.
		foreach (var product in controller.products.all) {
			if (product.availableToPurchase) {
				_Currency = product.metadata.isoCurrencyCode;
				localPriceArray.Add(product.metadata.localizedPrice.ToString());
			}
		}
		// Assumes at least six available products and six entries in each text array. With fewer,
		// indexing throws before the remaining labels are set.
		for (int i = 0; i < 6; i++) 
		{
			arrayCurrencyText [i].text = _Currency;		
		}
		arrayPriceText[0].text = localPriceArray[0];
		arrayPriceText[1].text = localPriceArray[1];
		arrayPriceText[2].text = localPriceArray[2];
		arrayPriceText[3].text = localPriceArray[3];
		arrayPriceText[4].text = localPriceArray[4];
		arrayPriceText[5].text = localPriceArray[5];
	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}


	/// <summary>
	/// Rewards are granted synchronously before returning Complete, so the store will not redeliver
	/// this purchase. An unrecognised ID is also marked Complete and grants nothing.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Result SUCCESS of purchase
		if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.5gems", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("com.cook.cookinggamesmarch.5gems");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.45gems", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("com.cook.cookinggamesmarch.45gems");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.100gems", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("com.cook.cookinggamesmarch.100gems");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.2500coins", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("com.cook.cookinggamesmarch.2500coins");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.4500coins", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("com.cook.cookinggamesmarch.4500coins");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.10000coins", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("com.cook.cookinggamesmarch.10000coins");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.kitchenpack", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("com.cook.cookinggamesmarch.kitchenpack");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.restaurantpack", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("com.cook.cookinggamesmarch.restaurantpack");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.megachefpack", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("com.cook.cookinggamesmarch.megachefpack");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.beginnerpack", StringComparison.Ordinal))
		{
			// The product ID is translated to the button-name key that addCoinGem expects.
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
			addCoinGem("btnBuyStarterPack");
		}
		else
		{
			Debug.Log("Error no product !");
		}

		// Return a flag indicating wither this product has completely been received, or if the application needs 
		// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
		// saving purchased products to the cloud, and when that save is delayed. 
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Logs the store-specific ID rather than the general one used elsewhere.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
		// this reason with the user to guide their troubleshooting actions.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

}
