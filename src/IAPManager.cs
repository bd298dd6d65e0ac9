/*
 * Registers each car in carIAPList with Unity IAP as a non-consumable product, and sells the car
 * currently selected in CarSelectMenu. Start begins initialization. OnInitialized stores the
 * controller and extension provider, and until both are set, every purchase attempt fails at once.
 * The outcome of BuyCar comes back through ProcessPurchase or OnPurchaseFailed. Either way the
 * processing dialog closes, and then the car is unlocked through CarSelectMenu or the failure
 * dialog is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

[Serializable]
public class IAPCar
{
	public string name;
	public string productID;
	public string productIDApple;
	public string productIDGooglePlay;
}

public class IAPManager : MonoBehaviour, IStoreListener
{
	public List<IAPCar> carIAPList;

	public static IAPManager singleton;

	IStoreController _storeController;
	IExtensionProvider _extensionProvider;

	public GameObject carPurchaseProcessingDialog;
	public GameObject carPurchaseFailedDialog;

	void Start ()
	{
		singleton = this;
		
		if (_storeController == null)
		{
			InitPurchasing();
		}
	}

	void InitPurchasing()
	{
		if (IsInitialized())
		{
			return;
		}

		Debug.Log("(IAP) Initializing...");
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		foreach (IAPCar iapCar in carIAPList)
		{
			// productID is the cross-store id; the Apple and Google Play ids map it to each
			// store's own product.
			builder.AddProduct(iapCar.productID, ProductType.NonConsumable, new IDs() { { iapCar.productIDApple, AppleAppStore.Name }, { iapCar.productIDGooglePlay, GooglePlay.Name }, });
		}

		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyCar()
	{
		// currentCarID indexes carIAPList directly, so the list must follow the same order as the
		// car select menu's cars.
		BuyIAPFromID(carIAPList[CarSelectMenu.singleton.currentCarID].productID);
	}

	bool IsInitialized()
	{
		return _storeController != null && _extensionProvider != null;
	}


	void BuyIAPFromID(string productID)
	{
		try
		{
			if (IsInitialized())
			{
				Debug.LogError("1");
				Product product = _storeController.products.WithID(productID);
				Debug.LogError("2");
				
				// A null product means the id was never registered in InitPurchasing.
				if (product != null && product.availableToPurchase)
				{
					Debug.LogError("3");
					Debug.Log("(IAP) Purchasing product with ID: " + product.definition.id);
					
					Debug.LogError("4");
					// Completes asynchronously; the processing dialog stays open until
					// ProcessPurchase or OnPurchaseFailed runs.
					_storeController.InitiatePurchase(product);

					Debug.LogError("5");
				}
				else
				{
					Debug.Log("(IAP) Failed to purchase IAP: Not avaliable");
					carPurchaseProcessingDialog.SetActive(false);
					carPurchaseFailedDialog.SetActive(true);
				}
			}
			else
			{
				Debug.Log("(IAP) Failed to purchase IAP: Not initialied");
				carPurchaseProcessingDialog.SetActive(false);
				carPurchaseFailedDialog.SetActive(true);
			}
		}
		catch(Exception e)
		{
			Debug.Log("(IAP) Failed to purchase IAP: Exception during purchase\n" + e);
			carPurchaseProcessingDialog.SetActive(false);
			carPurchaseFailedDialog.SetActive(true);
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("(IAP) Initializing Success!");

		_storeController = controller;
		_extensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("(IAP) Initializing Failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Debug.LogError ("6");

		for (int i = 0; i < carIAPList.Count; i++) 
		{
			Debug.LogError ("7");

			// Matching uses the cross-store productID registered in InitPurchasing; the id is not
			// passed on to CarSelectMenu.BuyCar.
			if (carIAPList [i].productID == args.purchasedProduct.definition.id) 
			{
				Debug.LogError ("8");
				Debug.Log ("(IAP) Purchased car with id: " + args.purchasedProduct.definition.id);
				carPurchaseProcessingDialog.SetActive (false);
				CarSelectMenu.singleton.BuyCar ();
				return PurchaseProcessingResult.Complete;
			}
		}

		carPurchaseProcessingDialog.SetActive (false);
		carPurchaseFailedDialog.SetActive (true);
		Debug.Log ("(IAP) Failed to purchase IAP: Unrecognized product");
		// Complete is returned here as well, so the store treats the transaction as finished even
		// for an id not in carIAPList.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log("(IAP) Failed to purchase IAP with ID: " + product.definition.id + "\nReason: " + failureReason);
		carPurchaseProcessingDialog.SetActive (false);
		carPurchaseFailedDialog.SetActive (true);
	}
}
