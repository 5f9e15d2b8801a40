// Billing plug-in stand-in (not Google Play billing): nothing can be bought here, so every item stays
// unpaid. Only a test's own call (internal, for the test assembly) may mark an item paid.
using System;

public static class AndroidPurchases
{
	internal static bool purchased;

	public static void Load() { }
	public static bool HasPurchased() { return purchased; }
	public static void PurchaseItem(string argSku) {
		Console.WriteLine("[Billing] purchase of " + argSku + " was not completed (billing stand-in): still unpaid");
	}
	public static void StopInAppBilling() { }
}
