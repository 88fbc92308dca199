/*
 * Describes a price: the original payment item and an optional discounted count that replaces the
 * item's count.
 */
using System;
using UnityEngine;
namespace DorroRa.Data
{
	[Serializable]
	public struct GoodsPayment
	{
		public Item originalPayment;
		public int? discountedCount;
		
		public bool IsDiscounted => discountedCount.HasValue;
		/// <summary>
		/// Rounded discount percentage; for an original count of 100 discounted to 80 it gives (1 -
		/// 0.8) * 100 = 20, and 0 when there is no discount.
		/// </summary>
		public int DiscountRatio => 
			Mathf.RoundToInt((1.0f - (1.0f * (discountedCount ?? originalPayment.Count) / originalPayment.Count)) * 100.0f);

		/// <summary>
		/// A discounted payment becomes a new item with the discounted count as its free count.
		/// </summary>
		public Item Payment =>
			IsDiscounted ? 
			new Item(originalPayment.Id, discountedCount.Value, null) : originalPayment;
		
		public int Count => discountedCount ?? originalPayment.Count;
		public int OriginalCount => originalPayment.Count;
		public ItemId Id => originalPayment.Id;
	}
}
