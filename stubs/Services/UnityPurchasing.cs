// Stand-in for the Unity IAP SDK (UnityEngine.Purchasing), shaped after IapBase in Story/IapScript.cs.
// There is no store to pay: Initialize hands the listener, at once, the products that the builder was
// given, with price 0 and no receipt, and a purchase fails as unavailable. Only a test may say that a
// product was bought, through UnityPurchasing.MarkBoughtForTest: that product gets a receipt and its next
// purchase goes through the listener's ProcessPurchase. A restore completes and restores nothing more.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum InitializationFailureReason
	{
	}

	public enum PurchaseFailureReason
	{
		ProductUnavailable
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public interface IPurchasingModule
	{
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance() => instance;
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	// A product's id in each store, filled by a collection initializer: { id, storeName, ... }.
	public class IDs : IEnumerable
	{
		readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
				idByStore[store] = id;
		}

		IEnumerator IEnumerable.GetEnumerator() => idByStore.GetEnumerator();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}

		public string id { get; }
		public ProductType type { get; }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; } = 0m;
		public string localizedPriceString => localizedPrice.ToString(CultureInfo.InvariantCulture);
		public string isoCurrencyCode { get; } = "";
		public string localizedDescription { get; } = "";
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		// The store lists every product it was given; buying one is what fails.
		public bool availableToPurchase => true;
		public bool hasReceipt => UnityPurchasing.receipts.Contains(definition.id);
	}

	public class ProductCollection
	{
		readonly List<Product> all;

		internal ProductCollection(List<Product> all)
		{
			this.all = all;
		}

		public Product WithID(string id) => all.Find(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; }
	}

	public static class UnityPurchasing
	{
		// Product ids that hold a receipt, and those whose next purchase is paid: only MarkBoughtForTest adds to them.
		internal static readonly HashSet<string> receipts = new HashSet<string>();
		static readonly HashSet<string> paidNextPurchase = new HashSet<string>();

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in builder.definitions)
				products.Add(new Product(definition));
			Store store = new Store(listener, new ProductCollection(products));
			listener.OnInitialized(store, store);
		}

		// For tests only (never the game or the host): the product was bought, so it holds a receipt and its
		// next InitiatePurchase calls ProcessPurchase instead of OnPurchaseFailed.
		public static void MarkBoughtForTest(string productId)
		{
			receipts.Add(productId);
			paidNextPurchase.Add(productId);
		}

		sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;

			public Store(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product)
			{
				if (paidNextPurchase.Remove(product.definition.id))
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				else
					listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			}

			public T GetExtension<T>() => this is T extension ? extension : default;

			// Every purchase already shows as a receipt, so a restore completes with nothing more to report.
			public void RestoreTransactions(Action<bool> callback)
			{
				callback?.Invoke(true);
			}
		}
	}
}
