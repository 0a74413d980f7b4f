// A plain stand-in for the Google Play billing plugin, not the plugin itself: it holds the game's
// six products with their prices and the purchases owned, and answers every purchase asked for
// unpaid, so nothing is granted. Only a test's own call (CompletePurchase) completes one.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour, new() {
	static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				_instance = new T();
			}
			return _instance;
		}
	}

	/// <summary>A fresh plugin, as on a new phone.</summary>
	public static void Reset() {
		_instance = null;
	}
}

public class GooglePurchaseTemplate {
	public string SKU;
}

public class AmazonReceipt {
}

public class AndroidInventory {
	internal Dictionary<string, Dictionary<string, string>> products = new Dictionary<string, Dictionary<string, string>>();
	List<string> _purchases = new List<string>();

	public void addPurchase(GooglePurchaseTemplate purchase) {
		if (!_purchases.Contains(purchase.SKU)) {
			_purchases.Add(purchase.SKU);
		}
	}

	public bool IsProductPurchased(string sku) {
		return _purchases.Contains(sku);
	}

	/// <summary>The product's details with its "price", or null for one not loaded.</summary>
	public Dictionary<string, string> GetProductDetails(string sku) {
		Dictionary<string, string> details;
		return products.TryGetValue(sku, out details) ? details : null;
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager> {
	static readonly Dictionary<string, string> _prices = new Dictionary<string, string> {
		{ "com.telvanex.explorer11.iap1", "$0.99" },
		{ "com.telvanex.explorer11.iap2", "$2.99" },
		{ "com.telvanex.explorer11.iap3", "$4.99" },
		{ "com.telvanex.explorer11.iap4", "$9.99" },
		{ "com.telvanex.explorer11.premium", "$2.99" },
		{ "com.telvanex.explorer11.unlimited", "$19.99" }
	};

	/// <summary>False on a phone where the billing service cannot be reached.</summary>
	public bool isServiceAvailable = true;
	public event Action<GooglePurchaseTemplate> ActionProductPurchased;
	public event Action<string> ActionProductConsumed;

	AndroidInventory _inventory = new AndroidInventory();

	public AndroidInventory inventory { get { return _inventory; } }

	/// <summary>Connects and loads the products' details; false when the service is not there.</summary>
	public bool connect(string[] skus) {
		Phone.Record("billing", isServiceAvailable ? "connected, " + skus.Length + " products loaded" : "the billing service is not available");
		if (isServiceAvailable) {
			foreach (string sku in skus) {
				if (_prices.ContainsKey(sku)) {
					_inventory.products[sku] = new Dictionary<string, string> { { "price", _prices[sku] } };
				}
			}
		}
		return isServiceAvailable;
	}

	public void purchase(string SKU) {
		Phone.Record("billing", "asked to buy " + SKU + " for " + _prices[SKU] + ": not paid, nothing is granted");
	}

	/// <summary>A test's own call: the purchase of SKU goes through.</summary>
	public void CompletePurchase(string SKU) {
		GooglePurchaseTemplate purchase = new GooglePurchaseTemplate();
		purchase.SKU = SKU;
		Phone.Record("billing", "purchase of " + SKU + " completed");
		ActionProductPurchased(purchase);
	}

	public void consume(string SKU) {
		Phone.Record("billing", SKU + " consumed");
		ActionProductConsumed(SKU);
	}
}
