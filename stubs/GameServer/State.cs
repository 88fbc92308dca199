// Stand-in for the game's server: the per-user state it keeps (accounts, sessions, synced records with their
// sync dates, logs, mailboxes, heart records, purchases), in memory and optionally in a JSON file (--state FILE).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public class Rec<T>
	{
		public long Stamp;	// server clock when the record was last stored
		public T Data;
	}

	// One synced category (items, zones, stages, ...): records by key, and the date of its last sync.
	public class Category<T>
	{
		public Dictionary<string, Rec<T>> Records = new Dictionary<string, Rec<T>>();
		public long SyncDate;

		// Stores the dirty records at `now`, then answers every record (syncDate <= 0) or those changed since
		// syncDate that this request did not itself send.
		public List<T> Sync(long syncDate, List<T> dirty, Func<T, string> key, long now)
		{
			var sent = new HashSet<string>();
			foreach (var d in dirty ?? new List<T>())
			{
				if (d == null) continue;
				var k = key(d);
				Records[k] = new Rec<T> { Stamp = now, Data = d };
				sent.Add(k);
			}
			SyncDate = now;
			return Records.Where(r => syncDate <= 0 || (r.Value.Stamp > syncDate && !sent.Contains(r.Key)))
				.OrderBy(r => r.Key, StringComparer.Ordinal).Select(r => r.Value.Data).ToList();
		}

		public T Get(string key)
		{
			return Records.TryGetValue(key, out var r) ? r.Data : default(T);
		}
	}

	public class MailRec
	{
		public long Seq;
		public int Type;
		public string Desc;
		public string FromUserNo;
		public long SendDate;
		public long EndDate;
		public bool KeepInfinite;
		public int ItemId;
		public int ChargeCount;
		public int FreeCount;
		public long DoneDate;	// received (gift) or accepted (friend); 0 while pending

		public bool Pending(long now) { return DoneDate == 0 && (KeepInfinite || EndDate > now); }
	}

	public class Purchase
	{
		public long PaymentSeq;
		public string ProductId;
		public int ProductSeq;
		public long Date;
		public bool Paid;		// the store's payment consumed (only a test's call pays one), or a test's mark
		public long ConfirmDate;
	}

	public class User
	{
		public string UserNo;
		public string Token;
		public bool IsGuest;
		public int LoginType;
		public long CreateDate;
		public long LoginDate;
		public int TxId;		// last nextTxId handed out; only goes up
		public long MailArrivals;
		public List<string> Friends = new List<string>();
		public Dictionary<int, string> Links = new Dictionary<int, string>();	// idP type -> id (Facebook, ...)

		public Category<STAR_ST_ItemInven> Items = new Category<STAR_ST_ItemInven>();
		public Category<STAR_ST_Zone> Zones = new Category<STAR_ST_Zone>();
		public Category<STAR_ST_Stage> Stages = new Category<STAR_ST_Stage>();
		public Category<STAR_ST_Achieve> Achieves = new Category<STAR_ST_Achieve>();
		public Category<STAR_ST_ConstellationCollection> Collections = new Category<STAR_ST_ConstellationCollection>();
		public Category<STAR_ST_GameData> GameData = new Category<STAR_ST_GameData>();

		public List<STAR_ST_ItemInvenLog> ItemLogs = new List<STAR_ST_ItemInvenLog>();
		public List<STAR_ST_StageLog> StageLogs = new List<STAR_ST_StageLog>();
		public List<STAR_ST_StageLog> BonusStageLogs = new List<STAR_ST_StageLog>();
		public List<STAR_ST_AchieveLog> AchieveLogs = new List<STAR_ST_AchieveLog>();

		public List<MailRec> GiftMails = new List<MailRec>();
		public List<MailRec> FriendMails = new List<MailRec>();
		public Dictionary<string, long> HeartGiftsSent = new Dictionary<string, long>();		// friendNo -> date
		public Dictionary<string, long> HeartRequestsSent = new Dictionary<string, long>();
		public List<Purchase> Purchases = new List<Purchase>();
	}

	public class Notice
	{
		public long Seq;
		public string LinkUrl;
		public string BannerUrl;
	}

	public class ServerState
	{
		public long Clock;
		public long NextUserNo = 100000001;
		public long NextMailSeq = 1;
		public long NextPaymentSeq = 1;
		public long NextNoticeSeq = 1;
		public Dictionary<string, User> Users = new Dictionary<string, User>();		// by userNo
		public Dictionary<string, string> TokenIndex = new Dictionary<string, string>();	// token -> userNo
		public Dictionary<string, string> IdpIndex = new Dictionary<string, string>();	// "type:id" -> userNo
		public List<Notice> Notices = new List<Notice>();

		// Epoch milliseconds that never repeat nor go back: the sync dates and record stamps.
		public long Now()
		{
			Clock = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Clock + 1);
			return Clock;
		}

		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		public static ServerState Load(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new ServerState();
			return JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path), json) ?? new ServerState();
		}

		public void Save(string path)
		{
			if (string.IsNullOrEmpty(path)) return;
			var tmp = path + ".tmp";
			File.WriteAllText(tmp, ToJson());
			File.Move(tmp, path, true);
		}

		public string ToJson() { return JsonSerializer.Serialize(this, json); }
	}
}
