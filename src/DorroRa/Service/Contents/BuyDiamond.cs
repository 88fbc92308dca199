/*
 * Carries the shop, package and store product IDs of a diamond purchase.
 */
using System;

namespace DorroRa.Service.Contents
{
	[Serializable]
	public struct BuyDiamond
	{
		public int ShopID;
		public int PackageID;
		public string ProductID;
	}
}
