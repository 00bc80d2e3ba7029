// Stand-in for Unity IAP (UnityEngine.Purchasing): no store is reached. Nothing here initializes a listener, so the
// store answers unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Unity's PurchaseProcessingResult also has Pending, for a purchase the app confirms later;
	/// this stub has only Complete.
	/// </summary>
	public enum PurchaseProcessingResult { Complete }

	public enum PurchaseFailureReason { ProductUnavailable }

	/// <summary>
	/// This stub has no values, unlike Unity's enum, which names the reasons an initialization
	/// fails.
	/// </summary>
	public enum InitializationFailureReason { }

	public class ProductDefinition
	{
		public string id { get; }
		public string storeSpecificId { get; }

		public ProductDefinition(string id, string storeSpecificId = null)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId ?? id;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }

		public ProductMetadata(string localizedPriceString = "")
		{
			this.localizedPriceString = localizedPriceString ?? "";
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		// The store's receipt of a purchase; null while the product is not paid.
		public string receipt { get; }

		public Product(ProductDefinition definition, ProductMetadata metadata = null, string receipt = null)
		{
			this.definition = definition;
			this.metadata = metadata ?? new ProductMetadata();
			this.receipt = receipt;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> products;

		public ProductCollection(IEnumerable<Product> products)
		{
			this.products = new List<Product>(products ?? Array.Empty<Product>());
		}

		public Product[] all => products.ToArray();

		public Product WithID(string id)
		{
			return products.Find(p => p.definition.id == id);
		}
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}
}
