/*
 * Request listing purchased products and a flag for including incomplete purchases.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{
	[System.Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public struct PostprocessPurchase
	{
		[JsonProperty(PropertyName = "i", Required = Required.Always)] public bool IncludeIncompletedPurchases;
		[JsonProperty(PropertyName = "pd", Required = Required.Always)] public List<ProductList> PurchasedProducts;
	}

	/// <summary>
	/// This struct has no JsonObject attribute, so Json.NET writes its public fields under their
	/// own names, "ProductId" and "CanBuyMore", and none of them is required.
	/// </summary>
	[System.Serializable]
	public struct ProductList
	{
		public string ProductId;
		public bool CanBuyMore;
	}
}
