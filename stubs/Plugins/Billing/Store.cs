// Stand-in for the device store's billing (App Store / Google Play): no store here, so it lists no products and answers every purchase unpaid.
// Only a test's own call may set AnswerPaid; nothing in the game sets it.
using System;
using System.Collections.Generic;

namespace Billing
{
	public static class Store
	{
		/// <summary>Product id → the store's display price; empty: the stand-in sells nothing.</summary>
		public static readonly Dictionary<string, string> Products = new Dictionary<string, string>();

		public static bool AnswerPaid;

		/// <summary>Runs a purchase: onResult(paid, receipt); a paid purchase gets a receipt.</summary>
		public static void Purchase(string productId, Action<bool, string> onResult)
		{
			Console.WriteLine("[store] purchase " + productId + (AnswerPaid ? ": paid" : ": unpaid"));
			onResult(AnswerPaid, AnswerPaid ? "receipt-" + productId + "-" + Guid.NewGuid().ToString("N") : null);
		}
	}
}
