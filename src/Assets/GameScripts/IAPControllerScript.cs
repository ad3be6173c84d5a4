/*
 * Keeps one instance alive across scenes that starts Google billing at Start, queries the
 * inventory once billing is supported, and caches each product's details by id. activityInProgress
 * is set while init, a query or a purchase is pending, and each result event clears it; purchases
 * and restores are refused while it is set. Fresh purchases and every purchase the inventory
 * returns both go through CompletePurchase. It finds the product's position in productIDs and
 * reads the parallel arrays of ConfigCommonScript at that index, then writes the save data.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

// In-app purchases of the products in ConfigCommonScript (the first one removes ads) through Google's billing
public class IAPControllerScript : MonoBehaviour {

	public bool debugOutput;

	public static IAPControllerScript instance {
		get;
		private set;
	}
	public bool activityInProgress {
		get;
		private set;
	}

	private bool billingSupported;
	private Dictionary<string, GoogleSkuInfo> skus = new Dictionary<string, GoogleSkuInfo>();

	void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnEnable() {
		// Each subscription is undone in OnDisable, so a disabled or destroyed instance stops
		// getting billing callbacks.
		GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
	}

	void OnDisable() {
		GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
	}

	// Use this for initialization
	void Start () {
		// Set before init, so PurchaseItem and RestorePurchases do nothing until billing answers;
		// BillingSupportedEvent leaves it set because it starts a query at once.
		activityInProgress = true;
		GoogleIAB.init(ConfigCommonScript.instance.androidIABPublicKey);
	}

	void BillingSupportedEvent() {
		billingSupported = true;
		GoogleIAB.queryInventory(ConfigCommonScript.instance.productIDs);
	}

	void BillingNotSupportedEvent(string error) {
		activityInProgress = false;
		if (Debug.isDebugBuild && debugOutput) {
			Debug.Log("IAP billing not supported: " + error);
		}
	}

	void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos) {
		activityInProgress = false;
		foreach (GoogleSkuInfo sku in skuInfos) {
			// Assigning by key overwrites, so a later query from RestorePurchases refreshes the
			// cached prices without a duplicate-key error.
			skus[sku.productId] = sku;
		}
		// owned products are granted again (restore); consumables left over are used up
		foreach (GooglePurchase purchase in purchases) {
			// Passing true marks these as restored, which keeps CompletePurchase from awarding
			// tokens for them.
			CompletePurchase(purchase.productId, true);
		}
	}

	void QueryInventoryFailedEvent(string error) {
		activityInProgress = false;
		if (Debug.isDebugBuild && debugOutput) {
			Debug.Log("IAP query inventory failed: " + error);
		}
	}

	void PurchaseSucceededEvent(GooglePurchase purchase) {
		activityInProgress = false;
		CompletePurchase(purchase.productId, false);
		FlurryControllerScript.instance.LogEventWithParameters("IAPPurchase", "Product", purchase.productId);
	}

	void PurchaseFailedEvent(string error, int response) {
		activityInProgress = false;
		if (Debug.isDebugBuild && debugOutput) {
			Debug.Log("IAP purchase failed: " + error);
		}
	}

	void CompletePurchase(string productId, bool restored) {
		// An id missing from productIDs gives -1, and such a purchase is ignored entirely.
		int index = GetProductIndex(productId);
		if (index < 0) {
			return;
		}
		// Consumables are consumed rather than recorded in save data; other products are saved as
		// owned.
		if (ConfigCommonScript.instance.productConsumable[index]) {
			GoogleIAB.consumeProduct(productId);
		} else {
			SaveDataScript.instance.SetIAPPurchaseItem(productId, true);
		}
		if (ConfigCommonScript.instance.productRemoveAds[index]) {
			SaveDataScript.instance.SetNoAds(true);
			AdControllerScript.instance.SuspendAllAdvertising(true);
		}
		// Tokens are awarded only for a fresh purchase, so the same purchase coming back from an
		// inventory query never pays out twice.
		if (!restored && ConfigCommonScript.instance.productAwardTokens[index] > 0) {
			GameControllerScript.instance.AwardTokens(ConfigCommonScript.instance.productAwardTokens[index], string.Empty, true);
		}
		SaveDataScript.instance.Save();
	}

	public int GetProductIndex(string productId) {
		return System.Array.IndexOf(ConfigCommonScript.instance.productIDs, productId);
	}

	public bool IsProductConsumable(string productId) {
		int index = GetProductIndex(productId);
		return index >= 0 && ConfigCommonScript.instance.productConsumable[index];
	}

	public bool IsProductAvailable(string productId) {
		// True only after billing is supported and the inventory query has returned this product's
		// details.
		return billingSupported && skus.ContainsKey(productId);
	}

	public string GetFormattedPriceForProduct(string productId) {
		GoogleSkuInfo sku;
		// Gives null for a product whose details have not arrived.
		return skus.TryGetValue(productId, out sku) ? sku.price : null;
	}

	public void PurchaseItem(string productId) {
		// A press while something is pending, or for an unavailable product, is dropped without
		// feedback.
		if (activityInProgress || !IsProductAvailable(productId)) {
			return;
		}
		activityInProgress = true;
		GoogleIAB.purchaseProduct(productId);
	}

	public bool IsNoAdsAvailable() {
		// Index 0 is the remove-ads product, as the class comment says.
		return IsProductAvailable(ConfigCommonScript.instance.productIDs[0]);
	}

	public void PurchaseNoAds() {
		PurchaseItem(ConfigCommonScript.instance.productIDs[0]);
	}

	public bool RestoreIAPSupported() {
		return billingSupported;
	}

	public void RestorePurchases() {
		// Starts the same inventory query as startup, whose handler restores each owned product.
		if (activityInProgress || !billingSupported) {
			return;
		}
		activityInProgress = true;
		GoogleIAB.queryInventory(ConfigCommonScript.instance.productIDs);
	}
}
