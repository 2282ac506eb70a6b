/*
 * Stand-in for the Prime31 Google Play In-App Billing plug-in (GoogleIAB, GoogleIABManager,
 * GooglePurchase, GoogleSkuInfo), as Context.cs calls it. There is no store here and nothing is
 * ever paid: init reports billing as supported, the inventory query succeeds with no purchases,
 * every purchase fails and every consume fails (nothing is owned). The events are raised
 * synchronously, inside the call that causes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public enum GooglePurchaseState
		{
			Purchased,
			Refunded
		}

		public string productId;
		public GooglePurchaseState purchaseState;
	}

	public class GoogleSkuInfo
	{
		public string productId;
	}

	public class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void billingSupported ()
		{
			if (billingSupportedEvent != null)
				billingSupportedEvent ();
		}

		internal static void queryInventorySucceeded (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			if (queryInventorySucceededEvent != null)
				queryInventorySucceededEvent (purchases, skus);
		}

		internal static void purchaseFailed (string error, int response)
		{
			if (purchaseFailedEvent != null)
				purchaseFailedEvent (error, response);
		}

		internal static void consumePurchaseFailed (string error)
		{
			if (consumePurchaseFailedEvent != null)
				consumePurchaseFailedEvent (error);
		}
	}

	public class GoogleIAB
	{
		public static void init (string publicKey)
		{
			Debug.Log ("GoogleIAB stand-in: init");
			GoogleIABManager.billingSupported ();
		}

		// No purchases; one sku info for each asked id.
		public static void queryInventory (string[] skus)
		{
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo> ();
			foreach (string s in skus) {
				GoogleSkuInfo info = new GoogleSkuInfo ();
				info.productId = s;
				infos.Add (info);
			}
			GoogleIABManager.queryInventorySucceeded (new List<GooglePurchase> (), infos);
		}

		// Response 1 is Google Play's BILLING_RESPONSE_RESULT_USER_CANCELED: nobody paid.
		public static void purchaseProduct (string sku)
		{
			Debug.Log ("GoogleIAB stand-in: purchase of " + sku + " not paid");
			GoogleIABManager.purchaseFailed ("purchase not paid: " + sku, 1);
		}

		public static void consumeProduct (string sku)
		{
			GoogleIABManager.consumePurchaseFailed ("item not owned: " + sku);
		}
	}
}
