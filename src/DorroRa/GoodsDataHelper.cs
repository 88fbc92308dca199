/*
 * Builds shop goods lists and goods details from the static goods table. GetGoodsIds selects goods
 * by shop category and optionally by a contained item; GetGoods turns one goods record into a
 * ShopGoodsInfo, with its items as free items and payments from GetPayments.
 */
using static DorroRa.Config;
using static DorroRa.Config.Game.GoodsTable;
using static DorroRa.Config.Game;
using static DorroRa.Config.Game.ZoneTable;
using DorroRa.Data;
using DorroRa.Service;
using Newtonsoft.Json.Linq;
using static DorroRa.Repository;
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace DorroRa
{
	using CarTable = Config.Game.CarTable;

	public static class GoodsDataHelper
	{
		/// <summary>
		/// A goods id divided by 10000 gives its shop type, so id 210003 yields 21, the heart shop.
		/// An unrecognized category leaves type 0, which matches ids below 10000. With an item id,
		/// only goods listing that item are kept; the list is built eagerly.
		/// </summary>
		public static IEnumerable<int> GetGoodsIds(string shopCategory, ItemId? itemId = null)
		{
			var shopType = 0;
			switch (shopCategory)
			{
			case "coin_shop": shopType = 20; break;
			case "heart_shop": shopType = 21; break;
			case "pregame_shop": shopType = 22; break;
			case "ingame_shop": shopType = 23; break;
			}
			
			var goodsList = new List<int>();
			
			foreach (var goodsDesc in GoodsTable.records.Values)
			{
				var type = goodsDesc.type / 10000;
				if (type == shopType)
				{
					if (itemId != null)
					{
						bool Predicate(Statement i)
						{
							return i.type == (int)itemId.Value;
						}

						if (goodsDesc.items.Any(Predicate))
							goodsList.Add(goodsDesc.type);
					}
					else
					{
						goodsList.Add(goodsDesc.type);
					}
				}
			}

			return goodsList;
		}

		/// <summary>
		/// Null for an unknown goods id; both lists are materialized here.
		/// </summary>
		public static ShopGoodsInfo GetGoods(int goodsId)
		{
			var goods = GoodsTable.find(goodsId);
			if (goods == null)
				return null;

			var goodsInfo = new ShopGoodsInfo()
			{
				goodsId = goodsId,
				items = goods.items.Select(i => i.ToItem()).ToList(),
				payments = GetPayments(goods).ToList()
			};
			
			return goodsInfo;
		}
		
		/// <summary>
		/// Every payment starts undiscounted, with discountedCount left null and the price
		/// converted to a free item.
		/// </summary>
		public static IEnumerable<DorroRa.Data.GoodsPayment> GetPayments(Goods goods)
		{
			return goods.price.Select(s => 
				new DorroRa.Data.GoodsPayment(){originalPayment = s.ToItem()});
		}
	}
}
