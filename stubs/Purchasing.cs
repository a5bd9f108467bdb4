// Stand-in for the Unity store (UnityEngine.Purchasing): a billing service is not rebuilt. The store holds a
// catalog of the game's products and answers in a later frame; it answers every purchase unpaid (declined)
// unless a test's own call sets it to pay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum InitializationFailureReason { NoProductsAvailable }

	public enum PurchaseProcessingResult { Complete }

	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IStoreListener
	{
		void OnInitialized (IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed (InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args);
		void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase (Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T> () where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions (Action<bool> callback);
	}

	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance ()
		{
			return new StandardPurchasingModule ();
		}
	}

	// Store-specific ids for Apple's and Google's stores; the stand-in store is neither, so a product keeps its id.
	public class IDs : IEnumerable
	{
		/// <summary>
		/// The store ids given are ignored, unlike Unity IAP's IDs, which maps each store's name to
		/// the id the product has there.
		/// </summary>
		public void Add (string id, params string[] stores)
		{
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return Enumerable.Empty<string> ().GetEnumerator ();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<string> ids = new List<string> ();

		public static ConfigurationBuilder Instance (StandardPurchasingModule module)
		{
			return new ConfigurationBuilder ();
		}

		public ConfigurationBuilder AddProduct (string id, ProductType type)
		{
			ids.Add (id);
			return this;
		}

		public ConfigurationBuilder AddProduct (string id, ProductType type, IDs storeIDs)
		{
			return AddProduct (id, type);
		}
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId => id;
	}

	public class ProductMetadata
	{
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; } = new ProductDefinition ();
		public ProductMetadata metadata { get; } = new ProductMetadata ();
		public bool availableToPurchase { get; internal set; }
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }

		public Product WithID (string id)
		{
			return all.FirstOrDefault (product => product.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore (listener, builder.ids);
			Frames.Later (() => {
				if (store.products.all.Any (product => product.availableToPurchase))
					listener.OnInitialized (store, store);
				else
					listener.OnInitializeFailed (InitializationFailureReason.NoProductsAvailable);
			});
		}
	}

	class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		// The store's catalog: product id, price, currency. It lists no "subscription".
		internal static readonly Dictionary<string, (decimal price, string currency)> catalog = new Dictionary<string, (decimal, string)> {
			{ "com.cook.cookinggamesmarch.5gems", (1.09m, "EUR") },
			{ "com.cook.cookinggamesmarch.45gems", (5.49m, "EUR") },
			{ "com.cook.cookinggamesmarch.100gems", (10.99m, "EUR") },
			{ "com.cook.cookinggamesmarch.2500coins", (1.19m, "EUR") },
			{ "com.cook.cookinggamesmarch.4500coins", (2.29m, "EUR") },
			{ "com.cook.cookinggamesmarch.10000coins", (4.49m, "EUR") },
			{ "com.cook.cookinggamesmarch.kitchenpack", (10.99m, "EUR") },
			{ "com.cook.cookinggamesmarch.restaurantpack", (21.99m, "EUR") },
			{ "com.cook.cookinggamesmarch.megachefpack", (54.99m, "EUR") },
			{ "com.cook.cookinggamesmarch.beginnerpack", (3.29m, "EUR") },
			{ "com.cook.cookinggamesmarch.upgradelifes", (2.19m, "EUR") },
		};
		internal static bool pays;
		readonly IStoreListener listener;

		internal StandInStore (IStoreListener listener, List<string> ids)
		{
			this.listener = listener;
			products = new ProductCollection { all = ids.Select (Listed).ToArray () };
		}

		static Product Listed (string id)
		{
			var product = new Product { availableToPurchase = catalog.TryGetValue (id, out var listed) };
			product.definition.id = id;
			product.metadata.localizedPrice = listed.price;
			product.metadata.isoCurrencyCode = listed.currency;
			return product;
		}

		public ProductCollection products { get; }

		public void InitiatePurchase (Product product)
		{
			Frames.Later (() => {
				if (pays)
					listener.ProcessPurchase (new PurchaseEventArgs { purchasedProduct = product });
				else
					listener.OnPurchaseFailed (product, PurchaseFailureReason.PaymentDeclined);
			});
		}

		public T GetExtension<T> () where T : IStoreExtension
		{
			// Returns this store for every extension type, where Unity IAP returns the extension
			// of the store in use.
			return (T)(object)this;
		}

		public void RestoreTransactions (Action<bool> callback)
		{
			// Reports success in a later frame without replaying any earlier purchase through
			// ProcessPurchase, which Unity IAP's Apple restore does for each restored product.
			Frames.Later (() => callback (true));
		}
	}
}
