/*
 * Runs the gem and pack shop on Unity IAP. OnEnable clears the static controller, so
 * InitializePurchasing registers the product ids and starts asynchronous initialization. The store
 * later calls OnInitialized, which replaces the cached prices that Start showed with live currency
 * and price labels. A button press goes through buyIAPs to BuyProductID, which starts the
 * purchase. The store then answers with ProcessPurchase, which maps the product id to addCoinGem
 * rewards, or with OnPurchaseFailed. The controller and extension provider are static, so all
 * instances of this class share them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class IAPManagerGem : MonoBehaviour, IStoreListener
{

	/// <summary>
	/// Static and shared by all instances of this class; set only by OnInitialized and cleared by
	/// OnEnable.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	public static string kProductIDConsumable =  "consumable";
	public static string kProductIDNonConsumable =  "nonconsumable";
	public static string kProductIDSubscription =  "subscription";

	/// <summary>
	/// Store-specific ids mapped onto kProductIDSubscription in InitializePurchasing; both stores
	/// get the same string.
	/// </summary>
	private static string kProductNameAppleSubscription =  "com.cook.cookinggamesmarch";
	private static string kProductNameGooglePlaySubscription =  "com.cook.cookinggamesmarch";

	/// <summary>
	/// Set in Awake; with several instances it holds the one awakened last.
	/// </summary>
	public static IAPManagerGem instance { get; set;}

	/// <summary>
	/// Six labels each, filled index by index in Start and OnInitialized; fewer than six entries
	/// throw IndexOutOfRangeException.
	/// </summary>
	public Text[] arrayCurrencyText;
	public Text[] arrayPriceText;

	private string[] arrayCurrency;

	/// <summary>
	/// Grows by one entry per available product on each OnInitialized call and is never cleared, so
	/// the labels keep the first call's first six prices.
	/// </summary>
	List<string> localPriceArray = new List<string>();
	/// <summary>
	/// Currency code of the last available product seen in OnInitialized.
	/// </summary>
	private string _Currency;

	void Awake()
	{
		instance = this;
	}

	void Start (){
		// Shows cached values until the store reports live prices. GameSetting.localPriceArray
		// needs at least nine entries: labels 3 to 5 take its entries 6 to 8, so cached entries 3
		// to 5 are skipped.
		for (int j = 0; j < 6; j++) {
			arrayCurrencyText [j].text = GameSetting.IAP_Currency;
		}

		arrayPriceText [0].text = GameSetting.localPriceArray [0];
		arrayPriceText [1].text = GameSetting.localPriceArray [1];
		arrayPriceText [2].text = GameSetting.localPriceArray [2];
		arrayPriceText [3].text = GameSetting.localPriceArray [6];
		arrayPriceText [4].text = GameSetting.localPriceArray [7];
		arrayPriceText [5].text = GameSetting.localPriceArray [8];
	}

	void OnEnable()
	{
		// Clearing the controller makes IsInitialized false, so every enable starts a fresh store
		// initialization.
		m_StoreController = null;
		InitializePurchasing();
	}

	public void InitializePurchasing()
	{
		if (IsInitialized())
		{
			return;
		}

		// These ids must match those passed to BuyProductID and compared in ProcessPurchase; the
		// beginner pack is registered as NonConsumable, the other packs as Consumable.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct("com.cook.cookinggamesmarch.5gems", ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.45gems", ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.100gems", ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.kitchenpack", ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.restaurantpack", ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.megachefpack", ProductType.Consumable);
		builder.AddProduct("com.cook.cookinggamesmarch.beginnerpack", ProductType.NonConsumable);
		// The subscription uses one generic id, and the IDs table maps it to the store-specific id
		// for the App Store and Google Play.
		builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs(){
			{ kProductNameAppleSubscription, AppleAppStore.Name },
			{ kProductNameGooglePlaySubscription, GooglePlay.Name },
		});

		// Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed on
		// this object.
		UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized()
	{
		// OnInitialized sets both values together, so both must be present.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void buyIAPs (string name){
		SoundManager.instance.SoundButtonClick ();

		// Picks the product from the name of the UI object the event system has selected, not from
		// the name parameter; for example, a button named 30Gems buys the 45gems product. An
		// unknown name buys nothing, and no selected object gives a NullReferenceException.
		switch (EventSystem.current.currentSelectedGameObject.name) {
		case "5Gems":
			BuyProductID("com.cook.cookinggamesmarch.5gems");
			break;
		case "30Gems":
			BuyProductID("com.cook.cookinggamesmarch.45gems");
			break;
		case "60Gems":
			BuyProductID("com.cook.cookinggamesmarch.100gems");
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
		case "btnBuyStarterPack":
			BuyProductID("com.cook.cookinggamesmarch.beginnerpack");
			break;
		}
	}

	public void addCoinGem(string name){
		// Grants the reward for a product id; for example, restaurantpack adds 100000 coins and
		// 1000 gems. An id with no case grants nothing and plays no sound.
		switch(name){
		case "com.cook.cookinggamesmarch.5gems": 
			GameConstan.AddGem(5);
			SoundManager.instance.Sound_BuyIAP();
			break;
		case "com.cook.cookinggamesmarch.45gems": 
			GameConstan.AddGem(45);
			SoundManager.instance.Sound_BuyIAP();
			break;
		case "com.cook.cookinggamesmarch.100gems": 
			GameConstan.AddGem(100);
			SoundManager.instance.Sound_BuyIAP();
			break;
		case "com.cook.cookinggamesmarch.kitchenpack": 
			GameConstan.AddCoin(50000);
			GameConstan.AddGem(500);
			SoundManager.instance.Sound_BuyIAP();
			break;
		case "com.cook.cookinggamesmarch.restaurantpack": 
			GameConstan.AddCoin(100000);
			GameConstan.AddGem(1000);
			SoundManager.instance.Sound_BuyIAP();
			break;
		case "com.cook.cookinggamesmarch.megachefpack": 
			GameConstan.AddCoin(200000);
			GameConstan.AddGem(1000);
			SoundManager.instance.Sound_BuyIAP();
			break;
		}
		// Set after every call, whether or not the id matched a case.
		PlayerPrefs.SetInt ("buyAnyThing", 1);
	}

	public void BuyProductWithID(string id){
		BuyProductID (id);
	}

	private void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			// WithID looks the product up by the generic id registered in InitializePurchasing; a
			// missing or unavailable product only logs.
			Product product = m_StoreController.products.WithID(productId);
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product id : '{0}'", product.definition.id));
				// Starts the store flow; the outcome comes back later through ProcessPurchase or
				// OnPurchaseFailed.
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				Debug.Log("Product failed");
			}
		}
		else
		{
			Debug.Log("Product init failed.");
		}
	}

	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases failed.");
			return;
		}

		// Restore is only attempted on iOS and macOS players; restored transactions are delivered
		// again through ProcessPurchase.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases starting");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

			// The callback's bool only reports whether the restore request finished; it grants
			// nothing itself.
			apple.RestoreTransactions(result => {      
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases failed. Not supported on this platform. Current = " + Application.platform);
		}
	}


	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Stored first, so IsInitialized is already true while the labels are filled.
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		// Iterates in the order products.all yields and skips unavailable products, so label k
		// shows the k-th available product. The currency code is overwritten on each pass, leaving
		// the last one.
		foreach (var item in controller.products.all) {
			if (item.availableToPurchase) {
				_Currency = item.metadata.isoCurrencyCode;

				localPriceArray.Add (item.metadata.localizedPrice.ToString ());
			}
		}

		for (int j = 0; j < 6; j++) {
			arrayCurrencyText [j].text = _Currency;
		}

		// Needs at least six available products, or the list index throws
		// ArgumentOutOfRangeException.
		arrayPriceText [0].text = localPriceArray [0];
		arrayPriceText [1].text = localPriceArray [1];
		arrayPriceText [2].text = localPriceArray [2];
		arrayPriceText [3].text = localPriceArray [3];
		arrayPriceText [4].text = localPriceArray [4];
		arrayPriceText [5].text = localPriceArray [5];
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Ordinal comparison, so ids must match exactly, including case; each matched id is passed
		// unchanged to addCoinGem.
		if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.5gems", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem ("com.cook.cookinggamesmarch.5gems");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.45gems", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem ("com.cook.cookinggamesmarch.45gems");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.100gems", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem ("com.cook.cookinggamesmarch.100gems");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.2500coins", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem ("com.cook.cookinggamesmarch.2500coins");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.4500coins", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem ("com.cook.cookinggamesmarch.4500coins");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.10000coins", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem ("com.cook.cookinggamesmarch.10000coins");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.kitchenpack", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem ("com.cook.cookinggamesmarch.kitchenpack");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.restaurantpack", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem ("com.cook.cookinggamesmarch.restaurantpack");
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.megachefpack", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem ("com.cook.cookinggamesmarch.megachefpack");
		}
		else{
			// Any other id, including the beginner pack registered above, only logs.
			Debug.Log("Error no product !");
		}

		// Complete is returned on every path; it tells Unity IAP the transaction is finished, so
		// the store does not deliver it again.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// Logs the store-specific id, not the generic id used elsewhere.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
