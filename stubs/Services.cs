// Stand-ins for the outside services the game calls: ads (UnityEngine.Advertisements), billing
// (UnityEngine.Purchasing) and the Play Games sign-in (GooglePlayGames). No server is reached:
// an ad is watched to its end, every purchase is answered unpaid, Social stays local.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityHost;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialized;
		/// <summary>Host side: how the next ads end; a test may choose another result.</summary>
		public static ShowResult result = ShowResult.Finished;

		public static void Initialize(string gameId, bool testMode) { initialized = true; }

		/// <summary>
		/// Unlike Unity Ads, which is ready only once an ad has loaded, this stub is ready as soon
		/// as Initialize has been called, and it takes no placement into account.
		/// </summary>
		public static bool IsReady() { return initialized; }

		/// <summary>
		/// The callback runs at once with the host's chosen result, where Unity Ads reports the
		/// result only after the ad has played.
		/// </summary>
		public static void Show(string placementId, ShowOptions options)
		{
			Host.Print("Ad " + placementId + ": " + result);
			options.resultCallback(result);
		}

		internal static void Clear()
		{
			initialized = false;
			result = ShowResult.Finished;
		}
	}
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { PurchasingUnavailable }

	public interface IPurchasingModule { }
	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public class ProductDefinition
	{
		public string id;
		public ProductType type;
	}

	public class Product
	{
		public ProductDefinition definition;
		public bool availableToPurchase = true;
	}

	public class ProductCollection
	{
		internal List<Product> all = new List<Product>();

		public Product WithID(string id)
		{
			return all.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.all.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Unlike Unity IAP, which reports back only after it has contacted the store, this
			// stub calls OnInitialized at once and passes null for the extensions.
			listener.OnInitialized(new Store(listener, builder.products), null);
		}
	}
}

namespace UnityHost
{
	/// <summary>The billing stand-in's store: every purchase is answered unpaid, unless a test's
	/// own call approves them.</summary>
	public class Store : IStoreController
	{
		public static bool approve;
		IStoreListener listener;

		internal Store(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; private set; }

		/// <summary>
		/// What ProcessPurchase returns is ignored, so a Pending answer changes nothing here.
		/// </summary>
		public void InitiatePurchase(Product product)
		{
			if (approve)
			{
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}
			else
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}

		internal static void Clear() { approve = false; }
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance;

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
		{
			Instance = new PlayGamesPlatform();
		}

		/// <summary>
		/// Unlike the real plugin, this stub does not make the platform Social's active one; it
		/// only returns the instance that InitializeInstance made.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			if (DebugLogEnabled)
			{
				Host.Print("Play Games activated (local platform)");
			}
			return Instance;
		}
	}
}
