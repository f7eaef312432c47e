// Stand-in for the prime31 Google In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase): no store;
// every purchase fails unpaid, except the next one after a test's own payNextPurchase() (stand-in only).
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public string productId;
}

public static class GoogleIABManager
{
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void raise_purchase(GooglePurchase p, string error)
	{
		if (p != null) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		else if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}
}

public static class GoogleIAB
{
	static bool s_pay_next;

	// stand-in only: the products paid for
	public static readonly List<string> purchases = new List<string>();

	// stand-in only: the next purchase is paid
	public static void payNextPurchase() { s_pay_next = true; }

	public static void purchaseProduct(string sku)
	{
		if (!s_pay_next) {
			GoogleIABManager.raise_purchase(null, "payment declined");
			return;
		}
		s_pay_next = false;
		purchases.Add(sku);
		GoogleIABManager.raise_purchase(new GooglePurchase { productId = sku }, null);
	}
}
