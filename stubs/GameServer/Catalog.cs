// Stand-in for the game's server: its product catalog (the market item ids of the game's own catalog,
// UnityEditorPlatformService.UpdatePurchasableItemList and Momo/ConstantValues.cs) and the game config it serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	public class Product
	{
		public string Id;
		public int Seq;
		public string Name;
		public float Price;
		public bool IsCoin { get { return Id.Contains("coin"); } }
		public bool IsOffer { get { return Id.Contains("offer"); } }
		public bool IsPackage { get { return Id.Contains("pack"); } }
		public bool OneTime { get { return IsOffer; } }	// special offers sell once; coins and packs again and again
	}

	public static class Catalog
	{
		public const int CoinItemId = 100001;		// the game's ItemId.Coin (ItemId.cs)
		public const int HeartItemId = 110001;
		public const int NoItemId = 140000;		// ItemId.TransportEmpty, which the game's mailbox takes for no item (MailBoxItem.cs)

		// productId, itemSeq, name, price (KRW) as the game's catalog lists them
		public static readonly List<Product> Products = new List<Product> {
			P("gg_gb_10479_coin1", 1003874, "150 Coins", 2200), P("gg_gb_10479_coin2", 1003875, "500 Coins", 6500),
			P("gg_gb_10479_coin3", 1003876, "1,000 Coins", 11000), P("gg_gb_10479_coin4", 1003877, "2,500 Coins", 25000),
			P("gg_gb_10479_coin5", 1003878, "5,000 Coins", 48000), P("gg_gb_10479_coin6", 1003879, "10,000 Coins", 89000),
			P("gg_gb_10479_pack1", 1003880, "Super Value Pack", 2200), P("gg_gb_10479_pack2", 1003881, "Star Pack", 7500),
			P("gg_gb_10479_pack3", 1003882, "Constellation Pack", 18000), P("gg_gb_10479_pack4", 1003883, "Galaxy Pack", 40000),
			P("gg_gb_10479_pack5", 1003884, "Universe Pack", 60000), P("gg_gb_10479_pack6", 1003885, "Multiverse Pack", 110000),
			P("gg_gb_10479_offer1", 1003886, "Special Offer", 2200), P("gg_gb_10479_offer2", 1003887, "Now or Never Offer", 6500),
		};

		// Special offers: goods id in the config's shop table and the stage from which each is offered (ConstantValues.cs).
		public static readonly Dictionary<string, (int goodsId, int unlockStage)> Offers = new Dictionary<string, (int, int)> {
			{ "gg_gb_10479_offer1", (240001, 10) }, { "gg_gb_10479_offer2", (240002, 29) },
		};

		static Product P(string id, int seq, string name, float price) { return new Product { Id = id, Seq = seq, Name = name, Price = price }; }

		public static Product Find(string productId)
		{
			if (string.IsNullOrEmpty(productId)) return null;
			return Products.FirstOrDefault(p => p.Id == productId || p.Id == productId.Replace("as_gb_", "gg_gb_"));
		}

		// The coin count a coin product names ("2,500 Coins" -> 2500).
		public static int NamedCoins(Product p)
		{
			var digits = new string(p.Name.TakeWhile(c => char.IsDigit(c) || c == ',').Where(char.IsDigit).ToArray());
			return digits.Length == 0 ? 0 : int.Parse(digits);
		}

		static double Rate(bool best)
		{
			var rates = Products.Where(p => p.IsCoin).Select(p => NamedCoins(p) / (double)p.Price);
			return best ? rates.Max() : rates.Min();
		}

		// Coins without bonus: the price at the plainest rate (the smallest coin product's).
		public static int OriginalCoins(Product p) { return (int)Math.Round(p.Price * Rate(false)); }

		// A package's coins: its price at the best coin rate, to the nearest ten.
		public static int PackageCoins(Product p) { return (int)(Math.Round(p.Price * Rate(true) / 10) * 10); }

		public static STAR_ST_CoinProduct CoinProduct(Product p)
		{
			int count = NamedCoins(p), original = OriginalCoins(p);
			var bonus = original > 0 ? Math.Round((count - original) * 100.0 / original) : 0;
			return new STAR_ST_CoinProduct { productId = p.Id, coinCount = count, coinOriginalCount = original,
				coinBonusRate = (sbyte)Math.Clamp(bonus, 0, 127) };
		}

		// Package contents: an offer's goods from the config's shop table when it has them, else coins.
		public static List<STAR_ST_Item> PackageItems(Product p, GameConfig config)
		{
			if (Offers.TryGetValue(p.Id, out var offer))
			{
				var goods = config.GoodsItems(offer.goodsId);
				if (goods.Count > 0) return goods;
			}
			return new List<STAR_ST_Item> { new STAR_ST_Item { itemId = CoinItemId, itemCount = PackageCoins(p) } };
		}
	}

	// The config the server hands out through LoadGameConfig and whose version Login reports.
	public class GameConfig
	{
		public string Json = "{}";
		public string Version;
		public int Revision;
		public string Path;

		public static string DefaultPath()
		{
			var roots = new List<string>();
			var env = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
			if (!string.IsNullOrEmpty(env)) roots.Add(System.IO.Path.Combine(env, "GameData"));
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					roots.Add(System.IO.Path.Combine(dir.FullName, "src", "Resources", "GameData"));
			foreach (var root in roots.Where(Directory.Exists))
			{
				var file = Directory.GetFiles(root, "config.*").Where(f => !f.EndsWith(".meta"))
					.OrderBy(f => f.EndsWith(".json") ? 0 : 1).ThenBy(f => f, StringComparer.Ordinal).FirstOrDefault();
				if (file != null) return file;
			}
			return null;
		}

		// Read again on each use, so a config written while the server runs is served.
		public static GameConfig Load(string path)
		{
			var cfg = new GameConfig { Path = path };
			if (!string.IsNullOrEmpty(path) && File.Exists(path)) cfg.Json = File.ReadAllText(path);
			try
			{
				using var doc = JsonDocument.Parse(cfg.Json);
				if (doc.RootElement.ValueKind == JsonValueKind.Object)
				{
					var v = Prop(doc.RootElement, "configVersion");
					if (v.HasValue) cfg.Version = v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : v.Value.GetRawText();
					var r = Prop(doc.RootElement, "configRevision");
					if (r.HasValue && r.Value.ValueKind == JsonValueKind.Number) cfg.Revision = r.Value.GetInt32();
					else if (r.HasValue && r.Value.ValueKind == JsonValueKind.String) int.TryParse(r.Value.GetString(), out cfg.Revision);
				}
			}
			catch (JsonException) { }
			// Without a version key the version follows the contents, so a changed file is fetched again.
			if (string.IsNullOrEmpty(cfg.Version))
				cfg.Version = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(cfg.Json))).Substring(0, 12).ToLowerInvariant();
			return cfg;
		}

		// Items of a shop goods record ({type, items:[{type, values:[count]}]}) from the config's "shop" table.
		public List<STAR_ST_Item> GoodsItems(int goodsId)
		{
			var list = new List<STAR_ST_Item>();
			try
			{
				using var doc = JsonDocument.Parse(Json);
				var shop = doc.RootElement.ValueKind == JsonValueKind.Object ? Prop(doc.RootElement, "shop") : null;
				if (!shop.HasValue || shop.Value.ValueKind != JsonValueKind.Array) return list;
				foreach (var goods in shop.Value.EnumerateArray())
				{
					var type = Prop(goods, "type");
					if (!type.HasValue || type.Value.ValueKind != JsonValueKind.Number || type.Value.GetInt32() != goodsId) continue;
					Statements(Prop(goods, "items"), list);
				}
			}
			catch (Exception) { }
			return list;
		}

		// A new player's assets: the config's "initial" table ({type, values:[count]}).
		public List<STAR_ST_Item> InitialItems()
		{
			var list = new List<STAR_ST_Item>();
			try
			{
				using var doc = JsonDocument.Parse(Json);
				if (doc.RootElement.ValueKind == JsonValueKind.Object) Statements(Prop(doc.RootElement, "initial"), list);
			}
			catch (Exception) { }
			return list;
		}

		static void Statements(JsonElement? items, List<STAR_ST_Item> list)
		{
			if (!items.HasValue || items.Value.ValueKind != JsonValueKind.Array) return;
			foreach (var st in items.Value.EnumerateArray())
			{
				var id = Prop(st, "type");
				var values = Prop(st, "values");
				int count = values.HasValue && values.Value.ValueKind == JsonValueKind.Array && values.Value.GetArrayLength() > 0
					? (int)values.Value[0].GetDouble() : 1;
				if (id.HasValue && id.Value.ValueKind == JsonValueKind.Number)
					list.Add(new STAR_ST_Item { itemId = id.Value.GetInt32(), itemCount = count });
			}
		}

		// Property lookup ignoring case, as the game reads its config with Newtonsoft.
		static JsonElement? Prop(JsonElement obj, string name)
		{
			if (obj.ValueKind != JsonValueKind.Object) return null;
			foreach (var p in obj.EnumerateObject())
				if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p.Value;
			return null;
		}
	}
}
