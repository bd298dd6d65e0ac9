/*
 * Sets up Unity IAP with three fixed products: one consumable, one non-consumable and one
 * subscription, each mapped to an Apple and a Google Play id. It offers buy and restore calls for
 * them. Start triggers InitializePurchasing, and OnInitialized stores the controller and extension
 * provider that the buy and restore methods need. Each Buy method passes its cross-store id to
 * BuyProductID, which only logs when the product is missing or unavailable or the store isn't
 * ready. ProcessPurchase matches the id by ordinal comparison; only the consumable has an effect,
 * unlocking car 4 through CarManager, and every purchase is reported Complete.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

public class IAPManager_Old : MonoBehaviour, IStoreListener
{
	public static IAPManager_Old singleton;

	/// <summary>
	/// Cross-store ids used inside the game; the constants below are the store-side ids each one
	/// maps to.
	/// </summary>
	private const string productIDConsumable = "consumable";
	private const string productIDNonConsumable = "nonconsumable";
	private const string productIDSubscription = "subscription";

	private const string productNameAppleConsumable = "com.unity3d.test.services.purchasing.consumable";
	private const string productNameAppleNonConsumable = "com.unity3d.test.services.purchasing.nonconsumable";
	private const string productNameAppleSubscription = "com.unity3d.test.services.purchasing.subscription";

	private const string productNameGooglePlayConsumable = "com.unity3d.test.services.purchasing.consumable";
	private const string productNameGooglePlayNonConsuamble = "com.unity3d.test.services.purchasing.nonconsumable";
	private const string productNameGooglePlaySubscription = "com.unity3d.test.services.purchasing.subscription";

	private IStoreController storeController;       
	private IExtensionProvider extensionProvider;

	private static Action<bool> ko;

	void Start ()
	{
		singleton = this;

		// Initialization starts only while no controller has arrived; InitializePurchasing checks
		// readiness again.
		if (storeController == null)
		{
			InitializePurchasing();
		}
	}
		
	public void InitializePurchasing() 
	{
		if (IsInitialized())
		{
			return;
		}
			
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Product type matters to the store: a consumable can be bought repeatedly, a
		// non-consumable once, and a subscription renews.
		builder.AddProduct(productIDConsumable, ProductType.Consumable, new IDs(){{productNameAppleConsumable, AppleAppStore.Name},{productNameGooglePlayConsumable, GooglePlay.Name},});
		builder.AddProduct(productIDNonConsumable, ProductType.NonConsumable, new IDs(){{productNameAppleNonConsumable, AppleAppStore.Name},{productNameGooglePlayNonConsuamble, GooglePlay.Name},});
		builder.AddProduct(productIDSubscription, ProductType.Subscription, new IDs(){{productNameAppleSubscription, AppleAppStore.Name},{productNameGooglePlaySubscription, GooglePlay.Name},});

		UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized()
	{
		return storeController != null && storeController != null;
	}
		
	public void BuyConsumable()
	{
		BuyProductID(productIDConsumable);
	}

	public void BuyNonConsumable()
	{
		BuyProductID(productIDNonConsumable);
	}

	public void BuySubscription()
	{
		BuyProductID(productIDSubscription);
	}

	private void BuyProductID(string productId)
	{
		try
		{
			if (IsInitialized())
			{
				Product product = storeController.products.WithID(productId);

				// WithID returns null for an id not added in InitializePurchasing;
				// availableToPurchase is false when the store can't sell it.
				if (product != null && product.availableToPurchase)
				{
					Debug.Log(string.Format("Purchasing product async: '{0}'", product.definition.id));
					// The result arrives later through ProcessPurchase or OnPurchaseFailed.
					storeController.InitiatePurchase(product);
				}
				else
				{
					Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not avaliable for purchase");
				}
			}
			else
			{
				Debug.Log("BuyProductID FAIL. Not initialized");
			}
		}
		catch (Exception e)
		{
			Debug.Log("BuyProductID: FAIL. Exception during purchase\n" + e);
		}
	}

	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases: FAIL. Not initialized");
			return;
		}
			
		// Restoring is offered only on Apple platforms; on any other platform this just logs.
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("Restore purchases started...");

			var apple = extensionProvider.GetExtension<IAppleExtensions>();

			// The callback only reports that the restore request finished; restored items arrive
			// through ProcessPurchase.
			apple.RestoreTransactions(
				(bool result) =>
				{
					Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform");
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: PASS");

		storeController = controller;
		extensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed: " + error);
	}


	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Ordinal comparison makes matching exact and case-sensitive.
		if (String.Equals(args.purchasedProduct.definition.id, productIDConsumable, StringComparison.Ordinal))
		{
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			// Each consumable purchase, repeats included, calls UnlockCar(4) again.
			CarManager.singleton.UnlockCar(4);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, productIDNonConsumable, StringComparison.Ordinal))
		{
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		}
		else if (String.Equals(args.purchasedProduct.definition.id, productIDSubscription, StringComparison.Ordinal))
		{
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		}
		else
		{
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}

		// Returning Complete tells Unity IAP the purchase is handled and need not be delivered
		// again.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// Logs the store-specific id, not the cross-store one used when buying.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
