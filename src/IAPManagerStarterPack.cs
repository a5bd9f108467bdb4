/*
 * Sells the starter pack through Unity IAP on its own. OnEnable clears the static controller, and
 * InitializePurchasing registers the pack and the subscription; once the store is ready,
 * OnInitialized sets the price label. buyIAPs starts the purchase through BuyProductID. When the
 * store confirms the pack, ProcessPurchase calls addCoinGem, which grants coins and gems, sets a
 * PlayerPrefs flag and removes this object. Its static controller fields are separate from those
 * of the gem shop class.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPManagerStarterPack : MonoBehaviour, IStoreListener
{
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	public static string kProductIDConsumable =  "consumable";
	public static string kProductIDNonConsumable =  "nonconsumable";
	public static string kProductIDSubscription =  "subscription";

	private static string kProductNameAppleSubscription =  "com.cook.cookinggamesmarch";
	private static string kProductNameGooglePlaySubscription =  "com.cook.cookinggamesmarch";

	public static IAPManagerStarterPack instance { get; set;}

	void Awake()
	{
		instance = this;
	}

	public Text startPackPrice;

	void Start (){
		// Shows the cached price first; the Unity object test skips a missing label, and
		// GameSetting.localPriceArray needs at least ten entries.
		if (startPackPrice) {
			startPackPrice.text = GameSetting.IAP_Currency + " " + GameSetting.localPriceArray[9];
		}
	}

	void OnEnable()
	{
		// Every enable re-runs store initialization, because IsInitialized stays false while the
		// controller is null.
		m_StoreController = null;
		InitializePurchasing();
	}

	public void InitializePurchasing()
	{
		if (IsInitialized())
		{
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct("com.cook.cookinggamesmarch.beginnerpack", ProductType.NonConsumable);
		builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs(){
			{ kProductNameAppleSubscription, AppleAppStore.Name },
			{ kProductNameGooglePlaySubscription, GooglePlay.Name },
		});

		UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void buyIAPs (){
		BuyProductID("com.cook.cookinggamesmarch.beginnerpack");
	}

	/// <summary>
	/// Grants 4000 coins and 25 gems, then saves is_buy_starter_pack as 1.
	/// </summary>
	public void addCoinGem(){
		GameConstan.AddCoin(4000);
		GameConstan.AddGem(25);
		PlayerPrefs.SetInt ("is_buy_starter_pack", 1);

		// Destroy is deferred to the end of the frame, so the sound call below still runs.
		GameObject.Destroy(this.gameObject);
		SoundManager.instance.Sound_BuyIAP();
	}

	public void BuyProductWithID(string id){
		BuyProductID (id);
	}

	private void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product id : '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else
		{
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

	/// <summary>
	/// Works like the gem shop's Apple-only restore; a restored pack reaches ProcessPurchase and is
	/// granted again through addCoinGem.
	/// </summary>
	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");

			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

			apple.RestoreTransactions(result =>
				{
					Debug.Log("RestorePurchases continuing: " + result +". If no further messages, no purchases available to restore.");
				});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		foreach (var item in controller.products.all) {
			// The label is rewritten for each available product, so with both registered products
			// available it ends up with the price of whichever comes last in products.all.
			if (item.availableToPurchase && startPackPrice) {
				startPackPrice.text = item.metadata.isoCurrencyCode + " " + item.metadata.localizedPrice.ToString();
			}
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Any other id, such as the subscription, only logs; Complete is still returned, so the
		// store finishes the transaction.
		if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmarch.beginnerpack", StringComparison.Ordinal))
		{
			Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

			addCoinGem();
		}
		else{
			Debug.Log("Error no product !");
		}


		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

}
