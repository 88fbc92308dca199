/*
 * Shop entry built by GoodsDataHelper.GetGoods: a goods id, the items it grants and its payment
 * options.
 */
using static DorroRa.Config.Game.GoodsTable;
using System.Collections.Generic;

namespace DorroRa.Data
{
	using ItemsMap = System.Collections.Generic.Dictionary<DorroRa.ItemId, DorroRa.Data.Item>;

	[System.Serializable]
	public sealed class ShopGoodsInfo
	{
		public int goodsId;
		public List<Item> items;
		public List<GoodsPayment> payments;
	}
}
