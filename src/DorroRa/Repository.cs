/*
 * Keeps the game's player data in memory and stores it in the LiteDB database reached as "GameDB"
 * through DatabaseService. Data.set loads the player for an identifier, creating and storing one
 * when none exists; Data.save only flags a write, and Data.actual_save later upserts the shared
 * revision contexts and the player list. Each Record subclass stamps itself through on_revision
 * with the current revision_value of its category, read from the static revision_context list via
 * current_revision, which adds a missing category on first use. The revisioned_* properties then
 * pick the records whose stamp equals that current value. Parts of the player context are
 * value-type structs that Unity's JsonUtility turns into the extra_data strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LiteDB;
using Newtonsoft.Json;
using UnityEngine;
using DorroRa;
using static DorroRa.Config.Game;

using DataRepo = DorroRa.Repository.Data;

namespace DorroRa
{
	public static class Repository
	{
		/// <summary>
		/// Shared by every record and by the revisioned_* filters. current_revision returns the
		/// first entry with a matching category and appends new ones. Data.set clears and refills
		/// it from the database, and Data.actual_save upserts its contents.
		/// </summary>
		public static List<RevisionContext> revision_context = new List<RevisionContext>();
		
		/// <summary>
		/// Integer category keys. Each Record subclass returns one of them from revisionCategory,
		/// which decides which RevisionContext its on_revision stamp is read from.
		/// </summary>
		public static class RevisionContextCategory
		{
			public const int None = 0;
			public const int ItemSyncRevision = 1;
			public const int ZoneStageSyncRevision = 2;
			public const int AchievementSyncRevision = 3;
			public const int ConstellationSyncRevision = 4;
			public const int FriendSyncRevision = 5;
			public const int GameDataSyncRevision = 6;
			
			public const int ItemLogSyncRevision = 100;
			public const int NormalStageLogSyncRevision = 101;
			public const int BonusStageLogSyncRevision = 102;
		}
		
		/// <summary>
		/// A per-category revision counter that is stored in the "RevisionContexts" collection. A
		/// new instance gets a fresh Guid id and a revision_value of 0.
		/// </summary>
		public class RevisionContext
		{
			public Guid id { get; set;} = Guid.NewGuid();
			
			public int revision_value { get; set; }
			
			public long sync_date_time { get; set; }
			
			public int sync_category { get; set; }
		}
		
		private static string to_string(byte[] bytes)
		{
			return System.Text.Encoding.Default.GetString (bytes);
		}
		
		private static byte[] to_bytes(string str)
		{
			return Encoding.UTF8.GetBytes (str);
		}

		/// <summary>
		/// The in-memory copy of the loaded player. player is the one in use, and player_list is
		/// exactly what actual_save upserts into the "Player" collection.
		/// </summary>
		public static class Data
		{
			public static Player player { get; set; }

			public static List<Player> player_list { get; set; } = new List<Player>();

			/// <summary>
			/// Dirty flag. save() sets it, and actual_save clears it only after both collections
			/// have been written.
			/// </summary>
			private static bool save_data { get; set; }
			
			/// <summary>
			/// Defers the write. Any number of calls before the next actual_save lead to a single
			/// database write; for example, find_achievement calls this after it adds a record.
			/// </summary>
			public static void save()
			{
				save_data = true;
			}

			/// <summary>
			/// Returns at once unless save() was called. Otherwise it opens GameDB, upserts the
			/// revision contexts first and then every player in player_list, and disposes the
			/// connection when the using block ends.
			/// </summary>
			public static void actual_save()
			{
				if (!save_data)
				{
					return;
				}

				using (var conn = DorroRa.Service.DatabaseService.Instance["GameDB"])
				{
					Logger.Log("[Repository] Saving user data");
					
					var db = conn.Open ();
				
					var local_revisions = db.GetCollection<RevisionContext>("RevisionContexts");
					if (local_revisions != null)
					{
						local_revisions.Upsert(Repository.revision_context);
					}
				
					var players = db.GetCollection<Player>("Player");
					if (players != null)
					{
						players.Upsert(player_list);
					}
				}

				// Reached only when both upserts return. If either throws, the flag stays set and
				// the next actual_save call writes everything again.
				save_data = false;
			}

			/// <summary>
			/// Removes every stored player document whose user_id field equals userID. The
			/// in-memory player, player_list, revision contexts and save flag are left as they are.
			/// </summary>
			public static void DropUserData(string userID)
			{
				using (var conn = DorroRa.Service.DatabaseService.Instance["GameDB"])
				{
					var db = conn.Open ();
				
					var players = db.GetCollection<Player>("Player");
					if (players != null)
					{
						players.DeleteMany(Query.EQ("user_id", userID));
					}
				}
			}

			/// <summary>
			/// Loads the player for idf into player and player_list, and sets up the revision
			/// contexts. Trace with user_id "A" and transfer_user_id "B": the lookup uses "B",
			/// prev_user becomes "B", which differs from "A", so the stored contexts are reset. The
			/// documents under "A" are then deleted, and the loaded player is re-keyed to "A" and
			/// upserted.
			/// </summary>
			public static void set(PlayerIdentifier idf)
			{
				using (var conn = DorroRa.Service.DatabaseService.Instance["GameDB"])
				{
					var db = conn.Open ();

					var user_id = idf.user_id;
					// A non-empty transfer id takes the place of the own id for the lookup only.
					// The re-keying happens at the end of this method.
					if (!string.IsNullOrEmpty(idf.transfer_user_id))
					{
						user_id = idf.transfer_user_id;
					}

					// The stored revision contexts before the lookup: reading a player runs its setters, and
					// last_heart_updated marks the heart against the current item revision (a heart changed
					// before the last start went unsynced against a blank one).
					Repository.revision_context.Clear();
					Repository.revision_context.AddRange(db.GetCollection<RevisionContext>("RevisionContexts").FindAll());

					// Both player and player_list are reset before the query, so a failed lookup
					// cannot leave the previous user's player in place.
					var players = db.GetCollection<Player>("Player");
					if (players != null)
					{
						player = null;
						player_list.Clear();

						// Only the first matching document is used; the break stops the loop after
						// one player is added.
						foreach (Player p in players.Find(Query.EQ("user_id", user_id)))
						{
							player_list.Add(p);
							player = p;
							break;
						}
					}

					// This is null when no document was found. A freshly created player therefore
					// always takes the "user changed" branch below, unless idf.user_id is null as
					// well.
					var prev_user = player?.user_id;
					
					// A new Player gets one active context with the starting zones and items, and
					// it is upserted at once so the document exists before the transfer handling
					// below.
					if (player == null)
					{
						player = new Player(idf);
						player_list.Add(player);
						players.Upsert(player_list);
					}

					if (Repository.revision_context == null)
					{
						Repository.revision_context = new List<RevisionContext>();
					}
					// The list is emptied again. It is refilled from storage only when the same
					// user is loaded again; otherwise it stays empty so that current_revision
					// creates fresh contexts.
					Repository.revision_context.Clear();
					var revisions = db.GetCollection<RevisionContext>("RevisionContexts");
					if (revisions != null)
					{
						// Compares the requested id with the id stored on the loaded player. After
						// a transfer these are the two different ids, so a transfer always resets
						// the revisions.
						if (string.Equals(idf.user_id, prev_user))
						{
							Logger.Log("[Repository] User not changed. Load revision contexts...");
							Repository.revision_context.AddRange(revisions.FindAll());
						}
						else
						{
							Logger.Log("[Repository] User changed. Reset revision contexts...");
							// With the stored contexts deleted and the list empty, revision_all
							// stamps every record with a new context's value of 0. While those
							// values stay at 0, every record matches the revisioned_* filters. If
							// there is no active context, the ?. skips the stamping.
							revisions.DeleteAll();
							player.active_context()?.revision_all();
						}
					}
					

					// Moves the player found under the transfer id onto the caller's own id. Any
					// document already stored under that own id is deleted first, so exactly one
					// copy stays under it.
					if (!string.IsNullOrEmpty(idf.transfer_user_id))
					{
						players.DeleteMany(Query.EQ("user_id", idf.user_id));
						player.user_id = idf.user_id;
						players.Upsert(player_list);
					}
				}
			}
		}
		
		/// <summary>
		/// Client details for a load. transfer_user_id carries BsonIgnore, so LiteDB does not store
		/// it when the struct is mapped.
		/// </summary>
		public struct PlayerIdentifier
		{
			[BsonIgnore]
			public string transfer_user_id { get; set; }
			public string user_id { get; set; }
			public string version { get; set; }
			public int os_type { get; set; }
			public string os_name { get; set; }
			public string language { get; set; }
		}
		
		/// <summary>
		/// Base of every persisted record. revision starts at 0, and on_revision overwrites it with
		/// the current revision_value of the category the subclass reports.
		/// </summary>
		public abstract class Record
		{
			protected Record()
			{
				this.revision = 0;
			}

			public int revision { get; set; }

			protected abstract int revisionCategory { get; }

			/// <summary>
			/// Goes through current_revision, so stamping a category with no context yet first
			/// creates that context with value 0. This includes None, which Mail, PlayerContext and
			/// Cooling report.
			/// </summary>
			public void on_revision()
			{				
				this.revision = current_revision(this.revisionCategory).revision_value;
			}
		}
		
		public enum Payment
		{
			Coin,
			Heart,
			Diamond,
			Doller,
		}
		
		/// <summary>
		/// Forwards to Data.set, which also resets or reloads the revision contexts.
		/// </summary>
		public static void set(PlayerIdentifier idf)
		{
			Repository.Data.set (idf);
		}

		public static void update()
		{
			
		}
		
		private class Syncer : Dispatcher.Command
		{
			public Syncer()
			{
			}
		}
		
		/// <summary>
		/// Creates a new Syncer each time and hands it to Dispatcher.request; Syncer itself carries
		/// no fields.
		/// </summary>
		public static void sync()
		{
			var syncer = new Syncer ();
			Dispatcher.request (syncer);
		}

		/// <summary>
		/// Linear scan that returns the first entry for the category. When none exists, it appends
		/// a new context with revision_value 0 to the shared list, so later calls return that same
		/// instance and actual_save stores it. Example: on an empty list, current_revision(1) adds
		/// one entry, and a second call returns it without adding.
		/// </summary>
		public static RevisionContext current_revision(int syncCategory)
		{
			foreach (var i in Repository.revision_context)
			{
				if (i.sync_category == syncCategory)
				{
					return i;
				}
			}
				
			// not found
			var r = new RevisionContext();
			r.sync_category = syncCategory;
			
			Repository.revision_context.Add (r);
			return r;
		}

		/// <summary>
		/// A timed or permanent effect. It is stamped under the item category, which is why
		/// revisioned_buffs compares against ItemSyncRevision.
		/// </summary>
		public class Buff : Record
		{
			private Guid _id = Guid.NewGuid();

			private DateTime _expire_date = new DateTime();

			/// <summary>
			/// New buffs start active (1).
			/// </summary>
			private short _active = 1;

			public Buff()
			{
			}

			/// <summary>
			/// Value 0 of the statement is the infinite flag. When that flag is 0, value 1 is a
			/// duration in seconds added to UtcNow; for example, 3600 gives an expiry one hour
			/// after creation. When the flag is non-zero, expire_date keeps its default DateTime.
			/// </summary>
			public Buff(Config.Statement s)
			{
				this.type = s.type;

				var b = s.get_value(0);
				this.infinite = (short)b;

				if (this.infinite == 0)
				{
					var limit = (int)s.get_value(1);
					var expire = DateTime.UtcNow;
					expire = expire.AddSeconds(limit);
					this.expire_date = expire;
				}
			}
			
			protected override int revisionCategory
			{
				get
				{
					return Repository.RevisionContextCategory.ItemSyncRevision;
				}
			}
			
			public Guid id {
				get { return this._id; }
				internal set { this._id = value; }
			}

			public int type { get; internal set; }

			public DateTime expire_date {
				get { return this._expire_date; }
				internal set { this._expire_date = value; }
			}

			public short infinite { get; internal set; }

			public short active {
				get { return this._active; }
				internal set { this._active = value; }
			}
		}

		public class Item : Record
		{
			private Guid _id = Guid.NewGuid();

			public Item()
			{
			}

			/// <summary>
			/// Starts with no free and no charged units.
			/// </summary>
			public Item(Config.Thing d)
			{
				this.type = d.type;
				this.free_count = 0;
				this.charged_count = 0;
			}

			/// <summary>
			/// Takes the free count from statement value 0; charged_count stays 0.
			/// </summary>
			public Item(Config.Statement s)
			{
				this.type = s.type;
				this.free_count = (int)s.get_value(0);
			}
			
			protected override int revisionCategory
			{
				get
				{
					return Repository.RevisionContextCategory.ItemSyncRevision;
				}
			}
			
			public Guid id {
				get { return this._id; }
				internal set { this._id = value; }
			}

			public int type { get; internal set; }

			public int free_count { get; set; }

			public int charged_count { get; set; }

			/// <summary>
			/// Derived from the two stored counts and marked BsonIgnore, so LiteDB does not store
			/// it.
			/// </summary>
			[BsonIgnore]
			public int count {
				get {
					return this.free_count + this.charged_count;
				}
			}

			/// <summary>
			/// Null when the item has no free period. set_item_extradata fills it from the item's
			/// JSON.
			/// </summary>
			public DateTime? free_end_date { get; internal set; }

			/// <summary>
			/// Takes c units, charged ones first and then free ones. Example: free 3 and charged 2,
			/// pop(4): charged becomes -2, so free becomes 3 + (-2) = 1 and charged is reset to 0.
			/// When count is below c, nothing changes and the method returns false.
			/// </summary>
			public bool pop(int c)
			{
				if (this.count < c)
				{
					return false;
				}

				this.charged_count -= c;
				if (this.charged_count < 0)
				{
					this.free_count += this.charged_count;
					this.charged_count = 0;
				}

				return true;
			}
		}

		/// <summary>
		/// A mail entry with an optional item attachment. It reports the None category, so
		/// on_revision stamps it from context 0.
		/// </summary>
		public class Mail : Record
		{
			private Guid _id = Guid.NewGuid();
			private DateTime _sent_date = new DateTime();

			private DateTime _expire_date = new DateTime();

			private DateTime _recv_date = new DateTime();

			public Mail()
			{
			}
			
			protected override int revisionCategory
			{
				get
				{
					return Repository.RevisionContextCategory.None;
				}
			}

			public Guid id {
				get { return this._id; }
				internal set { this._id = value; }
			}

			public long sequence { get; set; }

			public int mail_type { get; set; }

			public string from { get; internal set; }

			public string to { get; internal set; }

			public string msg { get; internal set; }

			public int item_type { get; internal set; }

			public int item_free_count { get; internal set; }

			public int item_charged_count { get; internal set; }

			public DateTime sent_date {
				get { return this._sent_date; }
				internal set { this._sent_date = value; }
			}

			public DateTime expire_date {
				get { return this._expire_date; }
				internal set { this._expire_date = value; }
			}

			public DateTime recv_date {
				get { return this._recv_date; }
				internal set { this._recv_date = value; }
			}

			public int keep_infinite { get; internal set; }

			/// <summary>
			/// Received means recv_date converts to a positive epoch-millisecond value.
			/// </summary>
			[BsonIgnore]
			public bool is_received {
				get {
					return this.recv_date.GetEpochMilliseconds() > 0;
				}
			}

			[BsonIgnore]
			public int item_count {
				get {
					return this.item_free_count + this.item_charged_count;
				}
			}
		}
		
		/// <summary>
		/// One play context of a player, holding zones, items, buffs, collections and achievements.
		/// Player.active_context selects the one whose active flag is 1.
		/// </summary>
		public class PlayerContext : Record
		{
			private Guid _id = Guid.NewGuid();

			private List<Zone> _zones = new List<Zone> ();

			private List<Item> _items = new List<Item> ();

			private List<Buff> _buffs = new List<Buff> ();

			private List<CompletedCollection> _completed_collections = new List<CompletedCollection>();

			private List<AchievementReward> _achievements = new List<AchievementReward> ();

			private DateTime _last_login_time = new DateTime();
			
			protected override int revisionCategory
			{
				get
				{
					return Repository.RevisionContextCategory.None;
				}
			}
				public PlayerContext()
			{
			}
			
			/// <summary>
			/// Copies the client details from idf. It then builds one Zone, with all of its stages,
			/// per ZoneTable entry, opening only the zone whose number is 1. Last, it adds one Item
			/// per initial config record. The zones and items are stamped with the contexts in
			/// revision_context at that moment.
			/// </summary>
			public PlayerContext(PlayerIdentifier idf)
			{
				this.version = idf.version;
				this.os_type = idf.os_type;
				this.os_name = idf.os_name;
				this.language = idf.language;
				
				var t = ZoneTable.list;
				foreach (var d in t)
				{
					var z = new Zone(d);
					
					// show 1st zone only
					if (ZoneDataHelper.ZoneIdToZoneNo(z.type) == 1)
					{
						z.is_opened = true;
						z.open_date = DateTime.Now;
					}
					
					this.zones.Add (z);
					z.on_revision();
				}
				// A new player starts with the initial assets of the config (coins, hearts...).
				foreach (var s in Config.Game.Initial.records) { var item = new Item(s); this.items.Add(item); item.on_revision(); }
			}
			
			/// <summary>
			/// These three are value-type structs edited field by field through the properties
			/// below. extra_data and get_item_extradata turn them into JSON with JsonUtility.
			/// </summary>
			private ExtraData extra_data_value;

			private HeartExtraData heart_extra_data_value;

			private StarBoxExtraData starbox_extra_data_value;
			
			public Guid id {
				get { return this._id; }
				internal set { this._id = value; }
			}

			public string version { get; internal set; }

			public int os_type { get; internal set; }

			public string os_name { get; internal set; }

			public string language { get; internal set; }
			
			/// <summary>
			/// Backed by ExtraData, so the value travels inside the extra_data JSON rather than as
			/// its own field.
			/// </summary>
			public int riding_type {
				get { return this.extra_data_value.RidingType; }
				set {
					if (this.extra_data_value.RidingType != value)
					{
					}

					this.extra_data_value.RidingType = value;
				}
			}
			
			public short active { get; internal set; }

			public string config_version { get; set; }
			
			public int config_revision { get; set; }
			
			/// <summary>
			/// JsonIgnore is the Newtonsoft attribute; it has no BsonIgnore, so LiteDB still stores
			/// the zones.
			/// </summary>
			[JsonIgnore]
			public List<Zone> zones {
				get { return this._zones; }
				set { this._zones = value; }
			}
			
			[JsonIgnore]
			public List<Item> items {
				get { return this._items; }
				set { this._items = value; }
			}

			[JsonIgnore]
			public List<Buff> buffs {
				get { return this._buffs; }
				set { this._buffs = value; }
			}

			[JsonIgnore]
			public List<CompletedCollection> completed_collections
			{
				get { return this._completed_collections; }
				set { this._completed_collections = value; }
			}
			
			[JsonIgnore]
			public List<AchievementReward> achievements {
				get { return this._achievements; }
				set { this._achievements = value; }
			}

			/// <summary>
			/// Stored as epoch milliseconds inside the heart struct. The setter also stamps every
			/// Heart item with the current item revision, so a heart time change shows up in
			/// revisioned_items.
			/// </summary>
			public DateTime last_heart_updated {
				get
				{
					long time = this.heart_extra_data_value.HeartUpdated;
					return time.FromEpochMilliseconds ();
				}

				set
				{
					this.heart_extra_data_value.HeartUpdated = value.GetEpochMilliseconds ();
					foreach (var i in this.items)
					{
						if (i.type == (int)ItemId.Heart)
						{
							i.on_revision();
						}
					}
				}
			}

			/// <summary>
			/// A plain field, not part of any extra data struct.
			/// </summary>
			public DateTime last_login_time {
				get { return this._last_login_time; }
				set
				{
					this._last_login_time = value;
				}
			}

			/// <summary>
			/// Kept as epoch milliseconds in ExtraData, and so part of the extra_data JSON, like
			/// the daily reward time below.
			/// </summary>
			public DateTime first_login_time {
				get
				{
					long time = this.extra_data_value.FirstLogin;
					return time.FromEpochMilliseconds ();
				}

				set
				{
					this.extra_data_value.FirstLogin = value.GetEpochMilliseconds ();
				}
			}

			public DateTime last_attendance_reward_time {
				get
				{
					long time = this.extra_data_value.DailyReward;
					return time.FromEpochMilliseconds ();
				}

				set
				{
					this.extra_data_value.DailyReward = value.GetEpochMilliseconds ();
				}
			}

			/// <summary>
			/// Exposes the stored bool as 0 or 1. Any non-zero value sets it, so assigning 5 reads
			/// back as 1.
			/// </summary>
			public int facebook_interlock_reward_received {
				get
				{
					return (this.extra_data_value.FBRewarded) ? 1 : 0;
				}
				set
				{
					this.extra_data_value.FBRewarded = !(value == 0);
				}
			}
			
			/// <summary>
			/// Like last_heart_updated, the setter stamps every StarPoint item with the current
			/// item revision.
			/// </summary>
			public int curr_starbox {
				get { return this.starbox_extra_data_value.CurrStarBox; }
				set
				{
					this.starbox_extra_data_value.CurrStarBox = value;

					foreach (var i in this.items)
					{
						if (i.type == (int)ItemId.StarPoint)
						{
							i.on_revision();
						}
					}
				}
			}

			public int free_continue {
				get { return this.extra_data_value.FreeContinueCount; }
				set { this.extra_data_value.FreeContinueCount = value; }
			}

			public int curr_zone { get; set; }
			
			public DateTime special_offer1_start_time {
				get
				{
					long time = this.extra_data_value.SpecialOffer1.StartTime;
					return time.FromEpochMilliseconds ();
				}

				set
				{
					this.extra_data_value.SpecialOffer1.StartTime = value.GetEpochMilliseconds ();
				}
			}

			public DateTime special_offer2_start_time {
				get
				{
					long time = this.extra_data_value.SpecialOffer2.StartTime;
					return time.FromEpochMilliseconds ();
				}

				set
				{
					this.extra_data_value.SpecialOffer2.StartTime = value.GetEpochMilliseconds ();
				}
			}
			
			public bool is_special_offer1_purchased {
				get { return this.extra_data_value.SpecialOffer1.Purchased; }
				set { this.extra_data_value.SpecialOffer1.Purchased = value; }
			}

			public bool is_special_offer2_purchased {
				get { return this.extra_data_value.SpecialOffer2.Purchased; }
				set { this.extra_data_value.SpecialOffer2.Purchased = value; }
			}
			
			/// <summary>
			/// An offer counts as started once its start time holds a positive epoch value. The
			/// property is derived and not stored.
			/// </summary>
			[BsonIgnore]
			public bool is_special_offer1_started {
				get
				{
					return (this.extra_data_value.SpecialOffer1.StartTime > 0);
				}
			}

			[BsonIgnore]
			public bool is_special_offer2_started {
				get
				{
					return (this.extra_data_value.SpecialOffer2.StartTime > 0);
				}
			}
			
			public bool is_special_offer1_shown {
				get { return this.extra_data_value.SpecialOffer1.PopupShown; }
				set { this.extra_data_value.SpecialOffer1.PopupShown = value; }
			}

			public bool is_special_offer2_shown {
				get { return this.extra_data_value.SpecialOffer2.PopupShown; }
				set { this.extra_data_value.SpecialOffer2.PopupShown = value; }
			}

			public int extra_data_revision { get; set; }
			
			/// <summary>
			/// Not stored by LiteDB; it is the JSON form of the whole ExtraData struct. When
			/// parsing throws, the previous struct is kept and the context is stamped under its own
			/// None category.
			/// </summary>
			[BsonIgnore]
			public string extra_data {
				get { 
					return JsonUtility.ToJson(this.extra_data_value);
				}
				set {
					try
					{
						this.extra_data_value = JsonUtility.FromJson<ExtraData>(value);
					}
					catch
					{
						on_revision();
					}
				}
			}

			/// <summary>
			/// Builds the item JSON. RemainsFreeTime holds the free end date in epoch milliseconds,
			/// or 0 when there is none. Heart and StarPoint wrap it in a copy of their stored
			/// struct; the copy is a local value, so setting ItemData does not change the stored
			/// field.
			/// </summary>
			public string get_item_extradata(ItemId itemId, Repository.Item item)
			{
				var d = new ItemExtraData () { RemainsFreeTime = 0L};
				var fet = item.free_end_date;
				if (fet != null)
				{
					d.RemainsFreeTime = item.free_end_date.Value.GetEpochMilliseconds();
				}

				if (itemId == ItemId.Heart)
				{
					var heart = this.heart_extra_data_value;
					heart.ItemData = d;
					return JsonUtility.ToJson(heart);
				}
				else if (itemId == ItemId.StarPoint)
				{
					var star_box = this.starbox_extra_data_value;
					star_box.ItemData = d;
					return JsonUtility.ToJson(star_box);
				}

				return JsonUtility.ToJson(d);
			}

			/// <summary>
			/// Parses json by item type. Heart and StarPoint replace their stored struct, and other
			/// items read only the free time. A parse failure keeps d at 0 and stamps the context.
			/// A decoded end time later than local now becomes the item's free_end_date; otherwise
			/// a limited-time item has both counts zeroed. Either change stamps the item.
			/// </summary>
			public void set_item_extradata(ItemId itemId, string json, Repository.Item item)
			{
				var d = new ItemExtraData() {RemainsFreeTime = 0L};
				if (itemId == ItemId.Heart)
				{
					try
					{
						this.heart_extra_data_value = JsonUtility.FromJson<HeartExtraData>(json);
						d = this.heart_extra_data_value.ItemData;
					}
					catch
					{
						on_revision ();
					}
				}
				else if (itemId == ItemId.StarPoint)
				{
					try
					{
						this.starbox_extra_data_value = JsonUtility.FromJson<StarBoxExtraData>(json);
						d = this.starbox_extra_data_value.ItemData;
					}
					catch
					{
						on_revision ();
					}
				}
				else
				{
					try
					{
						d = JsonUtility.FromJson<ItemExtraData>(json);
					}
					catch
					{
						on_revision ();
					}
				}
				
				var t = d.RemainsFreeTime.FromEpochMilliseconds();
				if (t > DateTime.Now)
				{
					item.free_end_date = t;
					item.on_revision();
				}
				else if (itemId.IsLimitedTimeItem())
				{
					item.charged_count = 0;
					item.free_count = 0;
					item.on_revision();
				}
			}

			/// <summary>
			/// Stamps zones and their stages, items, buffs, completed collections and achievements,
			/// each under its own category. Mails, friends and the context itself are not stamped.
			/// </summary>
			public void revision_all()
			{
				foreach (var i in this.zones)
				{
					i.on_revision();
					foreach (var j in i.stages)
					{
						j.on_revision();
					}
				}

				foreach (var i in this.items)
				{
					i.on_revision();
				}

				foreach (var i in this.buffs)
				{
					i.on_revision();
				}

				foreach (var i in this.completed_collections)
				{
					i.on_revision();
				}

				foreach (var i in this.achievements)
				{
					i.on_revision();
				}
			}
			
			/// <summary>
			/// Picks achievements whose stamp equals the current achievement revision.
			/// current_revision is called for each element and creates the context on first use; an
			/// empty list gives an empty result.
			/// </summary>
			[BsonIgnore]
			public List<AchievementReward> revisioned_achievements {
				get {
					var l = new List<AchievementReward> ();
					foreach (var a in this.achievements)
					{
						if (a.revision == Repository.current_revision(Repository.RevisionContextCategory.AchievementSyncRevision).revision_value)
						{
							l.Add(a);
						}
					}
				
					return l;
				}
			}

			/// <summary>
			/// Same filter for zones under the zone/stage category. Stages are filtered separately
			/// by Zone.revisioned_stages.
			/// </summary>
			[BsonIgnore]
			public List<Zone> revisioned_zones {
				get {
					var l = new List<Zone> ();
					foreach (var i in this.zones)
					{
						if (i.revision == Repository.current_revision(Repository.RevisionContextCategory.ZoneStageSyncRevision).revision_value)
						{
							l.Add(i);
						}
					}
				
					return l;
				}
			}

			/// <summary>
			/// Items are compared against the item category.
			/// </summary>
			[BsonIgnore]
			public List<Item> revisioned_items {
				get {
					var l = new List<Item> ();
					foreach (var i in this.items)
					{
						if (i.revision == Repository.current_revision(Repository.RevisionContextCategory.ItemSyncRevision).revision_value)
						{
							l.Add(i);
						}
					}
				
					return l;
				}
			}
			
			/// <summary>
			/// Buffs share the item category with items.
			/// </summary>
			[BsonIgnore]
			public List<Buff> revisioned_buffs {
				get {
					var l = new List<Buff> ();
					foreach (var i in this.buffs)
					{
						if (i.revision == Repository.current_revision(Repository.RevisionContextCategory.ItemSyncRevision).revision_value)
						{
							l.Add(i);
						}
					}
				
					return l;
				}
			}

			/// <summary>
			/// Completed collections are compared against the constellation category.
			/// </summary>
			[BsonIgnore]
			public List<CompletedCollection> revisioned_completed_collections
			{
				get
				{
					var l = new List<CompletedCollection>();
					foreach (var i in this.completed_collections)
					{
						if (i.revision == Repository.current_revision(Repository.RevisionContextCategory.ConstellationSyncRevision).revision_value)
						{
							l.Add(i);
						}
					}

					return l;
				}
			}

			public int total_clear_stage_count {
				get
				{
					var c = 0;
					
					return c;
				}
			}

			/// <summary>
			/// Matches on the descriptor type. When no record matches, it creates one with current
			/// 0, appends it, and requests a save. Its revision stays at the 0 set by the Record
			/// constructor.
			/// </summary>
			public AchievementReward find_achievement(AchievementRewardTable.AchievementReward d)
			{
				foreach (var a in this.achievements)
				{
					if (a.descriptor().type == d.type)
					{
						return a;
					}
				}

				// not found
				var r = new AchievementReward(d);
				this.achievements.Add(r);
				DataRepo.save ();
				return r;
			}

			/// <summary>
			/// Returns null when no record matches; unlike find_achievement, nothing is created.
			/// </summary>
			public CompletedCollection find_collection(Collection d)
			{
				foreach (var i in this.completed_collections)
				{
					if (i.descriptor().type == d.type)
					{
						return i;
					}
				}

				// not found
				return null;
			}
			
			/// <summary>
			/// Returns null when the zone is missing. Player.clear_stage then creates it.
			/// </summary>
			public Zone find_zone(ZoneTable.Zone d)
			{
				foreach (var i in this.zones)
				{
					if (i.descriptor().type == d.type)
					{
						return i;
					}
				}
				
				// not found
				return null;
			}

			/// <summary>
			/// JsonUtility serializes the public fields of [Serializable] types by field name, so
			/// renaming a field here changes the keys in the extra_data JSON.
			/// </summary>
			[Serializable]
			private struct ExtraData
			{
				public int RidingType;
				public long FirstLogin;
				public long DailyReward;
				public bool FBRewarded;
				public int FreeContinueCount;
				public SpecialOffer SpecialOffer1;
				public SpecialOffer SpecialOffer2;

				public void on_revision()
				{

				}
			}

			[Serializable]
			private struct HeartExtraData
			{
				public ItemExtraData ItemData;
				public long HeartUpdated;
			}

			[Serializable]
			private struct StarBoxExtraData
			{
				public ItemExtraData ItemData;
				public int CurrStarBox;
			}

			/// <summary>
			/// Holds the epoch-millisecond end of the free period, as written by get_item_extradata
			/// and read back by set_item_extradata, or 0 when there is none.
			/// </summary>
			[Serializable]
			private struct ItemExtraData
			{
				public long RemainsFreeTime;
			}

			/// <summary>
			/// One offer's state. A StartTime of 0 means the offer has not started.
			/// </summary>
			[Serializable]
			private struct SpecialOffer
			{
				public long StartTime;
				public bool Purchased;
				public bool PopupShown;
			}
		}

		/// <summary>
		/// The stored player document. The identifier constructor creates exactly one context and
		/// marks it active.
		/// </summary>
		public class Player
		{
			public Player(PlayerIdentifier idf)
			{
				var context = new PlayerContext(idf);
				context.active = 1;
				this.user_id = idf.user_id;
				
				this.contexts = new List<PlayerContext> ();
				this.contexts.Add (context);
			}
			
			public Player()
			{
			}
			
			public long id { get; internal set; }
			
			public string auth_ticket { get; internal set; }
			
			public short withdraw { get; internal set; }
			
			public string user_id { get; set; }
			
			public List<PlayerContext> contexts { get; set; }

			private List<Mail> _received_mails = new List<Mail>();

			private List<Mail> _sending_mails = new List<Mail>();
			
			public List<Mail> received_mails { 
				get { return this._received_mails; }
				set { this._received_mails = value; }
			}
			
			public List<Mail> sending_mails { 
				get { return this._sending_mails; }
				set { this._sending_mails = value; }
			}

			private List<Friend> _friends = new List<Friend>();
			
			[JsonIgnore]
			public List<Friend> friends { 
				get { return this._friends; }
				set { this._friends = value; }
			}
			
			/// <summary>
			/// Friends are compared against the friend category.
			/// </summary>
			[BsonIgnore]
			public List<Friend> revisioned_friends {
				get {
					var l = new List<Friend> ();
					foreach (var i in this.friends)
					{
						if (i.revision == Repository.current_revision(Repository.RevisionContextCategory.FriendSyncRevision).revision_value)
						{
							l.Add(i);
						}
					}
				
					return l;
				}
			}

			/// <summary>
			/// Uses ordinal string equality on friend_id and returns null when there is no match.
			/// </summary>
			internal Friend find_friend(string ply_id)
			{
				foreach (var i in this.friends)
				{
					if (string.Equals(i.friend_id, ply_id))
					{
						return i;
					}
				}

				// not found
				return null;
			}

			private Log _log = new Log ();

			public Log log {
				get { return this._log; }
				set { this._log = value; }
			}

			/// <summary>
			/// Replaces the action log with an empty one that has a new id.
			/// </summary>
			public void new_log()
			{
				this.log = new Log ();
			}

			/// <summary>
			/// Does nothing while log is null, which its setter allows.
			/// </summary>
			public void push_action(object a)
			{
				if (this.log != null)
				{
					this.log.push (a);
				}
			}

			/// <summary>
			/// Clears the flag on every context and sets it on the one whose id matches. An unknown
			/// id leaves no context active, and active_context then returns null.
			/// </summary>
			public void change_active_context(Guid id)
			{
				foreach (var i in this.contexts)
				{
					i.active = 0;
					if (i.id == id)
					{
						i.active = 1;
					}
				}
			}

			/// <summary>
			/// Returns the first context whose flag is 1, or null.
			/// </summary>
			public PlayerContext active_context()
			{
				foreach (var i in this.contexts)
				{
					if (i.active == 1)
					{
						return i;
					}
				}
				
				return null;
			}
			
			/// <summary>
			/// Creates the zone or stage when it is missing, then stamps the stage. The score is
			/// overwritten with the given value rather than compared, and a cleard_stage action is
			/// logged. No save is requested here.
			/// </summary>
			public void clear_stage(Config.Game.ZoneTable.Zone zone, Config.Game.ZoneTable.Stage stage, int score)
			{
				var ctx = this.active_context ();
				var z = ctx.find_zone (zone);
				if (z == null)
				{
					z = new Zone (zone);
					ctx.zones.Add (z);
				}

				var s = z.find_stage (stage);
				if (s == null)
				{
					s = new Stage (stage);
					z.stages.Add(s);
				}

				// on clear
				s.on_revision();

				// The first-clear time is written in UTC only while the stage has no medal.
				if (!s.cleared())
				{
					s.first_cleared_date = DateTime.UtcNow;
				}
					
				s.score = score;

				// push clearing stage action
				var a = new Player.Action.cleard_stage()
				{
					stage = s.type,
					score = score
				};
				this.push_action(a);
			}
			
			/// <summary>
			/// Stores the car in the context's extra data and stamps the context, which reports the
			/// None category, before logging the ride.
			/// </summary>
			public void ride_car(int type)
			{
				var ctx = this.active_context();
				ctx.riding_type = type;
				ctx.on_revision();

				var a = new Player.Action.ridden_car()
				{
					type = type
				};
				this.push_action (a);
			}

			/// <summary>
			/// An unknown stage number does nothing. A found stage gets its story flag set and is
			/// stamped under the zone/stage category.
			/// </summary>
			public void check_stage_story(int stageNo)
			{
				var ctx = this.active_context();
				var s = ctx.find_stage(stageNo);

				if (s != null)
				{
					s.is_checked_story = true;
					s.on_revision();
				}
			}

			public class Log
			{
				private Guid _id = Guid.NewGuid();

				private List<object> _actions = new List<object> ();

				public Log()
				{
				}
				
				public Guid id {
					get { return this._id; }
					set { this._id = value; }
				}

				public List<object> actions {
					get { return this._actions; }
					set { this._actions = value; }
				}

				public int count {
					get { return this.actions.Count; }
				}

				/// <summary>
				/// Drops the oldest entry once the list holds more than 100000. At 100001 entries
				/// one is removed before the add, so the log holds at most 100001 actions.
				/// </summary>
				public void push(object log)
				{
					if (this.actions.Count > 100000)
					{
						this.actions.RemoveRange (0, 1);
					}

					this.actions.Add (log);
				}
			}

			/// <summary>
			/// Payload types passed to push_action. Each one derived from common records its UTC
			/// creation time and a version string that defaults to "1.0.0".
			/// </summary>
			public class Action
			{
				public Action()
				{
				}

				public class common
				{
					private DateTime _created = DateTime.UtcNow;

					private string _ver = "1.0.0";

					public common()
					{
					}

					public DateTime created {
						get { return this._created; }
						set { this._created = value; }
					}

					public string ver {
						get { return this._ver; }
						set { this._ver = value; }
					}
				}

				public class created_context : common
				{
					private List<item> _items = new List<item> ();

					public created_context()
					{
					}
					
					public List<item> items {
						get { return this._items; }
						set { this._items = value; }
					}
				}

				public class sent_mail : common
				{
					public sent_mail()
					{
					}

					public long from { get; set; }

					public long to { get; set; }
				}

				public class started_stage : common
				{
					public started_stage()
					{
					}

					public int stage { get; set; }
				}
			
				public class cleard_stage : common
				{
					public cleard_stage()
					{
					}

					public int stage { get; set; }

					public int score { get; set; }
				}

				public class failed_stage : common
				{
					public failed_stage()
					{
					}

					public int stage { get; set; }

					public int score { get; set; }

					public int reason { get; set; }
				}

				public class item
				{
					public item()
					{
					}

					public int type { get; set; }

					public int count { get; set; }
				}

				public class bought_goods : common
				{
					private List<item> _items = new List<item> ();

					public bought_goods()
					{
					}

					public int type { get; set; }

					public float price { get; set; }

					public int payment { get; set; }

					public List<item> items {
						get { return this._items; }
						set { this._items = value; }
					}
				}

				public class bought_sale_goods : bought_goods
				{
					public bought_sale_goods()
					{
					}

					public int sale_type { get; set; }
				}

				public class activated_buff : common
				{
					public activated_buff()
					{
					}

					public int type { get; set; }
					
					public DateTime expire { get; set; }
				}

				public class deactivated_buff : common
				{
					public deactivated_buff()
					{
					}

					public int type { get; set; }
				}

				public class completed_collection : common
				{
					public completed_collection()
					{
					}

					public int type { get; set; }
				}
				
				public class used_item : common
				{
					public used_item()
					{
					}

					public int type { get; set; }

					public int count { get; set; }
				}
			
				public class ridden_car : common
				{
					public ridden_car()
					{
					}

					public int type { get; set; }
				}
			}
		}
		
		/// <summary>
		/// Progress on one stage. desc is set when built from config and otherwise looked up by
		/// type on first descriptor() call.
		/// </summary>
		public class Stage : Record
		{
			private Config.Game.ZoneTable.Stage desc;
			
			private Guid _id = Guid.NewGuid();

			private DateTime _first_cleared_date = new DateTime();

			public Stage()
			{
			}

			public Stage(Config.Game.ZoneTable.Stage stage)
			{
				this.desc = stage;

				this.type = stage.type;
				this.score = 0;
				this.cleared_count = 0;
				this.failed_count = 0;
				this.is_checked_story = false;
			}
			
			private ExtraData extra_data_value;
			
			protected override int revisionCategory
			{
				get
				{
					return Repository.RevisionContextCategory.ZoneStageSyncRevision;
				}
			}
			
			public Guid id { 
				get { return this._id; } 
				internal set { this._id = value; } 
			}
			
			public int type { get; internal set; }
			
			public int score { get; internal set; }
			
			public int cleared_count { get; internal set; }
			
			public int failed_count { get; internal set; }
			
			public DateTime first_cleared_date  {
				get { return this._first_cleared_date;}
				internal set { this._first_cleared_date = value;}
			}

			public int clear_medal { get; internal set; }

			/// <summary>
			/// Not stored by LiteDB; it is the JSON of the story flag struct. A parse failure keeps
			/// the old value and stamps the stage.
			/// </summary>
			[BsonIgnore]
			public string extra_data {
				get { 
					return JsonUtility.ToJson(this.extra_data_value);
				}
				set {
					try
					{
						this.extra_data_value = JsonUtility.FromJson<ExtraData>(value);
					}
					catch
					{
						on_revision();
					}
				}
			}

			public bool is_checked_story {
				get { return this.extra_data_value.IsStoryWatched; }
				set { this.extra_data_value.IsStoryWatched = value;}
			}
			
			/// <summary>
			/// Looks up the stage by type on first use and caches it. When the lookup returns null,
			/// the next call looks it up again.
			/// </summary>
			public Config.Game.ZoneTable.Stage descriptor()
			{
				if (this.desc == null)
				{
					this.desc = Config.Game.ZoneTable.find_stage(this.type);
				}
				
				return this.desc;
			}
			
			/// <summary>
			/// Any non-zero medal counts as cleared.
			/// </summary>
			public bool cleared()
			{
				return (this.clear_medal != 0); 
			}

			private struct ExtraData
			{
				public bool IsStoryWatched;
			}
		}
		
		public class Zone : Record
		{
			private Config.Game.ZoneTable.Zone desc;

			private Guid _id = Guid.NewGuid();

			/// <summary>
			/// Stays at the default DateTime until the zone is opened; the constructor of
			/// PlayerContext sets it only for zone number 1.
			/// </summary>
			public DateTime open_date { get; set; } = new DateTime();

			public Zone()
			{
			}

			/// <summary>
			/// Creates one Stage per descriptor stage. The stages are not stamped here.
			/// </summary>
			public Zone(Config.Game.ZoneTable.Zone d)
			{
				this.type = d.type;
				this.desc = d;

				foreach (var s in d.stages)
				{
					var stage = new Stage(s);
					this.stages.Add(stage);
				}
			}
			
			protected override int revisionCategory
			{
				get
				{
					return Repository.RevisionContextCategory.ZoneStageSyncRevision;
				}
			}
			
			public Guid id {
				get { return this._id; }
				internal set { this._id = value; }
			}
			
			public int type { get; internal set; }
			
			public bool is_opened { get; set; }

			/// <summary>
			/// Bonus stages are skipped, and a zone with no stages counts as cleared. Example: a
			/// normal stage with medal 2 and a bonus stage with medal 0 gives true.
			/// </summary>
			public bool cleared()
			{
				foreach (var stage in this.stages)
				{
					if (StageDataHelper.IsBonusStage(stage))
					{
						continue;
					}
					
					if (!stage.cleared())
					{
						return false;
					}
				}
				
				return true;
			}

			/// <summary>
			/// Always serializes as an empty JSON object, and assignments are ignored.
			/// </summary>
			[BsonIgnore]
			public string extra_data {
				get { return "{}"; }
				set {}
			}

			/// <summary>
			/// Unlike cleared(), bonus stages count too. Every stage needs a non-zero medal of at
			/// least (int)m. Example: with (int)m 2, medals [3,2] give true and [3,1] give false;
			/// no stages gives true.
			/// </summary>
			public bool clear_higher(Config.Medal m)
			{
				foreach (var s in this.stages)
				{
					if (!s.cleared())
					{
						return false;
					}

					if (s.clear_medal < (int)m)
					{
						return false;
					}
				}
				
				return true;
			}

			/// <summary>
			/// Counts stages with a medal of at least (int)m. When (int)m is 0, uncleared stages
			/// are counted as well.
			/// </summary>
			public int clear_higher_count(Config.Medal m)
			{
				return (from s in this.stages
				        where s.clear_medal >= (int)m
				        select s).Count();
			}

			[JsonIgnore]
			public List<Stage> stages { 
				get { return this._stages; } 
				set { this._stages = value; } 
			}
			
			private List<Stage> _stages = new List<Stage> ();
			
			/// <summary>
			/// Stages are compared against the zone/stage category.
			/// </summary>
			[BsonIgnore]
			public List<Stage> revisioned_stages {
				get {
					var l = new List<Stage> ();
					foreach (var stage in this.stages)
					{
						if (stage.revision == Repository.current_revision(Repository.RevisionContextCategory.ZoneStageSyncRevision).revision_value)
						{
							l.Add(stage);
						}
					}
				
					return l;
				}
			}
			
			/// <summary>
			/// Compares descriptor types and returns null when none matches.
			/// </summary>
			public Stage find_stage(Config.Game.ZoneTable.Stage d)
			{
				foreach (var s in this.stages)
				{
					if (s.descriptor().type == d.type)
					{
						return s;
					}
				}
				
				// not found
				return null;
			}
			
			public Config.Game.ZoneTable.Zone descriptor()
			{
				if (this.desc == null)
				{
					this.desc = Config.Game.ZoneTable.find(this.type);
				}
				
				return this.desc;
			}
		}

		/// <summary>
		/// Progress toward one achievement. goal and goal_value come from the descriptor and are 0
		/// when it cannot be found.
		/// </summary>
		public class AchievementReward : Record
		{
			private Config.Game.AchievementRewardTable.AchievementReward desc;
			
			private Guid _id = Guid.NewGuid();

			public AchievementReward()
			{
			}

			public AchievementReward(Config.Game.AchievementRewardTable.AchievementReward s)
			{
				this.type = s.type;

				this.desc = s;
				this.current = 0;
			}
			
			protected override int revisionCategory
			{
				get
				{
					return Repository.RevisionContextCategory.AchievementSyncRevision;
				}
			}
			
			public Guid id {
				get { return this._id;}
				internal set { this._id = value;}
			}

			public int type { get; internal set; }

			public int current { get; internal set; }

			[BsonIgnore]
			public int goal { 
				get 
				{ 
					var d = this.descriptor();
					if (d != null)
					{
						return d?.goal ?? 0;
					}

					return 0;
				}
			}

			[BsonIgnore]
			public int goal_value {
				get
				{
					var d = this.descriptor();
					if (d != null)
					{
						return d?.goal_value ?? 0;
					}

					return 0;
				}
			}

			/// <summary>
			/// With a goal of 0, for example when the descriptor is missing, this is true even when
			/// current is 0.
			/// </summary>
			[BsonIgnore]
			public bool is_achieved {
				get
				{
					return (this.current >= this.goal);
				}
			}

			/// <summary>
			/// Not clamped: current 15 with goal 10 gives 1.5. A goal of 0 or less gives 0 instead
			/// of dividing.
			/// </summary>
			[BsonIgnore]
			public float progress {
				get
				{
					if (this.goal > 0)
					{
						return ((float)this.current / (float)this.goal);
					}
					
					return 0;
				}
			}
			
			public Config.Game.AchievementRewardTable.AchievementReward descriptor()
			{
				if (this.desc == null)
				{
					this.desc = Config.Game.AchievementRewardTable.find(this.type);
				}
				
				return this.desc;
			}
		}

		public class CompletedCollection : Record
		{
			private Collection desc;

			private Guid _id = Guid.NewGuid();

			public DateTime reward_date { get; set; } = new DateTime();
			
			public CompletedCollection()
			{
			}

			public CompletedCollection(Collection d)
			{
				this.type = d.type;
			}
			
			protected override int revisionCategory
			{
				get
				{
					return Repository.RevisionContextCategory.ConstellationSyncRevision;
				}
			}
			
			public Guid id {
				get { return this._id; }
				internal set { this._id = value;}
			}
			
			public int type { get; internal set; }
			
			public bool is_rewarded { get; set; }
			
			/// <summary>
			/// Looks in the car collection table first, then the zone table, and caches the hit. A
			/// type present in both resolves to the car entry.
			/// </summary>
			public Collection descriptor()
			{
				if (this.desc == null)
				{
					this.desc = CarCollectionTable.find(this.type);
				}

				if (this.desc == null)
				{
					this.desc = ZoneCollectionTable.find(this.type);
				}
				
				return this.desc;
			}

			/// <summary>
			/// Sets only reward_date, using local time.
			/// </summary>
			public void onRewardReceived()
			{
				this.reward_date = DateTime.Now;
			}
		}

		/// <summary>
		/// A friend entry with its own list of timed coolings, stamped under the friend category.
		/// </summary>
		public class Friend : Record
		{
			public Friend()
			{
			}
			
			protected override int revisionCategory
			{
				get
				{
					return Repository.RevisionContextCategory.FriendSyncRevision;
				}
			}
			
			private Guid _id = Guid.NewGuid();

			private List<Cooling> _coolings = new List<Cooling>();
			
			public Guid id {
				get { return this._id;}
				internal set { this._id = value;}
			}
			
			public string friend_id { get; internal set; }
			
			[JsonIgnore]
			public List<Cooling> coolings {
				get { return this._coolings; }
				internal set { this._coolings = value;}
			}

			/// <summary>
			/// Coolings are compared against the friend category.
			/// </summary>
			[BsonIgnore]
			public List<Cooling> revisioned_coolings {
				get {
					var l = new List<Cooling> ();
					foreach (var i in this.coolings)
					{
						if (i.revision == Repository.current_revision(Repository.RevisionContextCategory.FriendSyncRevision).revision_value)
						{
							l.Add(i);
						}
					}
				
					return l;
				}
			}
			
			public class Cooling : Record
			{
				private Guid _id = Guid.NewGuid();
				
				private DateTime _expire_date = new DateTime();
				
				public Cooling()
				{
				}

				protected override int revisionCategory
				{
					get
					{
						return Repository.RevisionContextCategory.None;
					}
				}
				
				public Guid id {
					get { return this._id; }
					internal set { this._id = value; }
				}

				public DateTime expire_date {
					get { return this._expire_date; }
					internal set { this._expire_date = value; }
				}

				public int item_type { get; internal set; }
				
				public bool is_cooling()
				{
					if (DateTime.UtcNow > this.expire_date)
					{
						return true;
					}
								
					return false;
				}
			}
		}
	}
}
