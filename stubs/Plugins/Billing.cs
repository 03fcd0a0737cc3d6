// Stand-in for the in-app billing plug-ins. The store answers unpaid: billing is supported, the
// inventory holds no purchases, no products are listed and every purchase fails. Only a test may
// fill storeProducts, ownedPurchases or set paid.
using System;
using System.Collections.Generic;

public class IAPProduct
{
	public string productId;
	public string title;
	public string price;
}

public class GooglePurchase
{
	public string productId;
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;

	internal static void Supported () { billingSupportedEvent?.Invoke (); }
	internal static void Inventory (List<GooglePurchase> purchases) { queryInventorySucceededEvent?.Invoke (purchases, new List<GoogleSkuInfo> ()); }
}

public static class GoogleIAB
{
	/// <summary>
	/// The flag is ignored; the billing plug-in would switch its signature checks of purchases on
	/// or off with it.
	/// </summary>
	public static void setAutoVerifySignatures (bool shouldVerify) { }
}

public static class IAP
{
	public static List<IAPProduct> storeProducts = new List<IAPProduct> ();
	public static List<GooglePurchase> ownedPurchases = new List<GooglePurchase> ();
	public static bool paid;

	public static void init (string androidPublicKey)
	{
		GoogleIABManager.Supported ();
		GoogleIABManager.Inventory (new List<GooglePurchase> (ownedPurchases));
	}

	public static void requestProductData (string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		completionHandler (storeProducts.FindAll (p => Array.IndexOf (androidSkus, p.productId) >= 0));
	}

	public static void purchaseNonconsumableProduct (string productId, Action<bool, string> completionHandler)
	{
		Console.WriteLine ("[billing] purchase " + productId + (paid ? ": paid" : ": not paid"));
		completionHandler (paid, paid ? null : "the store took no payment");
	}
}
