/*
 * Describes a purchasable jewel package: a product id, a visibility flag and the items with counts
 * it grants.
 */
using System.Collections.Generic;
using DorroRa.Service;
using Newtonsoft.Json.Linq;

namespace DorroRa.Data
{
	public struct JewelPackageProductInfo
	{
		public ItemId itemId;
		public int itemCount { get; set; }
	}

	public class JewelPackageProduct
	{
		public string productId { get; set; }
		public bool view { get; set; }
		/// <summary>
		/// Starts as an empty list, so a newly built product has no null list.
		/// </summary>
		public List<JewelPackageProductInfo> productItemList { get; set; } = new List<JewelPackageProductInfo>();
	}
}
