/*
 * Registers each garage car's ID as a non-consumable product with Unity IAP when it starts, and
 * keeps the store controller once initialisation succeeds. Each processed purchase goes to
 * NewGarage and is reported complete at once. A purchase asked for before the controller arrives,
 * or for a product the store does not offer, only logs a line.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys cars with money through Unity's purchasing API; each car's ID is a product.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
	IStoreController storeController;

	static Purchaser instance;
	public static Purchaser GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<Purchaser>();
		}
		return instance;
	}

	void Start()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		// NewGarage must already be findable here, since its car list defines the products.
		foreach (Car car in NewGarage.GetInstance().carPrefabs)
		{
			builder.AddProduct(car.ID, ProductType.NonConsumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyProductID(string productId)
	{
		if (storeController == null)
		{
			Debug.Log("BuyProductID failed: the store is not initialized");
			return;
		}
		Product product = storeController.products.WithID(productId);
		if (product != null && product.availableToPurchase)
		{
			storeController.InitiatePurchase(product);
		}
		else
		{
			Debug.Log("BuyProductID failed: " + productId + " is not for sale");
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Purchasing failed to initialize: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		NewGarage.GetInstance().OnPurchaseSuccess(args);
		// Complete tells the store the purchase is finished, so it is not delivered again.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log("Purchase of " + product.definition.id + " failed: " + failureReason);
	}
}
