// Stand-in for the app store's billing (the purchasing plug-in behind the game's IAPService): it
// knows no local prices and answers every purchase unpaid. Only a test's own call to
// PayNextPurchase makes the next purchase pay; Restore gives back what was paid in this run.
using System;
using System.Collections.Generic;

namespace Billing
{
	public static class BillingStore
	{
		static bool _payNext;
		static readonly List<string> Paid = new List<string>();

		public static void PayNextPurchase()
		{
			_payNext = true;
		}

		public static string GetLocalizedPrice(string sku)
		{
			return string.Empty;
		}

		public static void Purchase(string sku, Action<bool> onResult)
		{
			bool paid = _payNext;
			_payNext = false;
			if (paid)
			{
				Paid.Add(sku);
			}
			onResult(paid);
		}

		public static void Restore(Action<bool, List<string>> onResult)
		{
			onResult(true, new List<string>(Paid));
		}
	}
}
