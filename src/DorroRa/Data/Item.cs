/*
 * An item id with separate free and charged counts, whose total is their sum.
 */
using UnityEngine;

namespace DorroRa.Data
{

	[System.Serializable]
	public struct Item
	{
		[SerializeField]
		public ItemId Id;
		public int FreeCount;
		public int ChargedCount;

		/// <summary>
		/// A null count becomes 0, so Item(id, 3) has 3 free and 0 charged.
		/// </summary>
		public Item(ItemId id, int? freeCount = null, int? chargedCount = null)
		{
			this.Id          = id;
			this.FreeCount   = freeCount != null ? freeCount.Value : 0;
			this.ChargedCount = chargedCount != null ? chargedCount.Value : 0;
		}

		public Item(Item rhs)
		{
			this.Id = rhs.Id;
			this.FreeCount = rhs.FreeCount;
			this.ChargedCount = rhs.ChargedCount;
		}

		public int Count => FreeCount + ChargedCount;
		public ItemCategory Category => Id.CategoryOf();

		/// <summary>
		/// A fresh INVALID item with both counts 0.
		/// </summary>
		static public Item Default
		{
			get
			{
				return new Item(ItemId.INVALID, null, null);
			}
		}
	}
}
