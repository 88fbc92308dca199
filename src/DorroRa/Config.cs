/*
 * Loads game and event configuration from a JSON document, stores it in the LiteDB database
 * registered as ConfigDB, and serves typed lookups from static in-memory tables. Config.load hands
 * the text to Game.load, which falls back to a bundled resource when the text is missing or
 * unparsable, then reloads each table in a fixed order. Each table's ThingMap replaces its stored
 * collection only when the document supplies rows; otherwise it rebuilds from what the database
 * already holds. Config.sync queues a Syncer command on the Dispatcher that fetches the document
 * over HTTP and feeds the response to Config.load.
 */
namespace DorroRa
{
    #region External Classes

    using System;
    using System.IO;
    using System.Text;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.Networking;

    using Newtonsoft.Json;

    using LiteDB;

    using DorroRa.Service;
    using DorroRa.Database;

    #endregion //! External Classes

    public static class Config
    {
        /// <summary>
        /// Dispatcher command that downloads the configuration and applies it. It moves through the
        /// connecting, waiting_response and completed states. The command finishes on success, on a
        /// network error, on an exception, or when the dispatcher's timeout expires.
        /// </summary>
        private class Syncer : Dispatcher.Command
        {
            public override void begin()
            {
                // Starts the dispatcher's timeout clock; without this call the stopwatch never
                // runs, so the 32-second limit in Command.process would never end a stuck
                // download.
                this.restart_timeout();
                // connecting_begin is registered with the connecting state and is where the
                // request is actually created; the completed state carries no handlers and is only
                // a marker checked in update.
                this.fsm.add("connecting", this.connecting_begin, this.connecting, null);
                this.fsm.add("waiting_response", null, this.waiting_response, null);
                this.fsm.add("completed", null, null, null);

                this.fsm.transit("connecting");
            }

            public override void update()
            {
                this.fsm.update();

                // Reaching the completed state calls complete, which marks the command finished so
                // Dispatcher.update dequeues it.
                if ("completed" == this.fsm.current_id())
                {
                    this.complete();
                    return;
                }
            }

            public override void end()
            {

            }

            void connecting_begin()
            {
                // Disposes any earlier request before creating a new one, so re-entering
                // connecting doesn't leave a live request behind.
                if (null != this.request)
                {
                    this.request.Dispose();
                    this.request = null;
                }

                this.request = UnityWebRequest.Get(Config.Syncer.URL);
                // Send only starts the request; its progress is polled on later dispatcher updates
                // by connecting and waiting_response.
                this.request.Send();
            }

            void connecting()
            {
                if (null != this.request)
                {
                    // Stays in connecting until the upload side reports full progress (1.0), then
                    // hands over to waiting_response; with no request at all the command ends at
                    // once.
                    if (1.0f > this.request.uploadProgress)
                    {
                        return;
                    }

                    this.fsm.transit("waiting_response");
                    return;
                }

                this.complete();
            }

            void waiting_response()
            {
                try
                {
                    if (null != this.request)
                    {
                        // Not finished yet; polled again on the next dispatcher update.
                        if (false == this.request.isDone)
                        {
                            return;
                        }

                        // A finished request whose download handler isn't done ends the command
                        // only on a network error; otherwise this state keeps polling until the
                        // dispatcher's timeout completes the command.
                        if (false == this.request.downloadHandler.isDone)
                        {
                            if (this.request.isNetworkError)
                            {
                                Logger.ErrorFormat("[Syncer] Request was failed[{0}]: {1}", Config.Syncer.URL, this.request.error);
                                this.complete();
                            }

                            return;
                        }

                        // Decodes the raw bytes as UTF-8 and passes the text to Config.load;
                        // because the text is non-null only Game.load runs, and its own parse
                        // failures fall back to the bundled config.
                        using (var reader = new System.IO.StreamReader(new MemoryStream(request.downloadHandler.data), Encoding.GetEncoding("utf-8")))
                        {
                            var json = reader.ReadToEnd();
                            Config.load(json);

                            Logger.LogFormat("[Syncer] Synchronization response was received from {0}\n{1}", Config.Syncer.URL, json);
                        }

                        this.fsm.transit("completed");
                        return;
                    }

                    // Reached only when there is no request object, which ends the command without
                    // applying anything.
                    Logger.ErrorFormat("[Syncer] No sync request established: {0}", Config.Syncer.URL);
                    this.complete();
                }
                catch (Exception x)
                {
                    // Any exception raised while polling or decoding still completes the command,
                    // so the dispatcher queue moves on to the next command.
                    Logger.ErrorFormat("[Syncer] Synchronization failed[{0}]: {1}", Config.Syncer.URL, x.Message);
                    this.complete();
                }
            }

            private static readonly string URL = "http://localhost:8080/dorrora/config";
            private UnityWebRequest request = null;

            private FSM fsm = new FSM();
        }

        /// <summary>
        /// Base of every config record; type is the integer key that ThingMap and Initial read by
        /// reflection, and id is a read-only alias of it.
        /// </summary>
        public class Thing
        {
            // Properties

            public virtual ThingCategory thing_category
            {
                // The base returns the backing field; record classes such as Car and Zone override
                // this with a fixed ThingCategory.
                get
                {
                    return this._thing_category;
                }
            }
            private ThingCategory _thing_category;

            public int id { get { return this.type; } }
            public int type { get; set; } // bottom(input) field that each thing has
            public string name { get; set; } // editor-side name for config data tree

            // Methods
            public Thing() { }
        }

        /// <summary>
        /// A list of numeric values; in this file statements carry rewards, prices, skills, unlock
        /// conditions and initial assets.
        /// </summary>
        public class Statement : Thing
        {
            public List<float> values { get; set; }
            /// <summary>
            /// Returns 0 for any index at or past the end, so callers can read optional trailing
            /// values; e.g. values [5, 10] gives get_value(1) = 10 and get_value(2) = 0.
            /// </summary>
            public float get_value(int i)
            {
                if (i >= this.values.Count)
                {
                    return 0.0f;
                }

                return this.values[i];
            }
        }

        /// <summary>
        /// Dictionary of records keyed by their type, with a cached list view and a load that
        /// rebuilds the map from a LiteDB collection.
        /// </summary>
        public class ThingMap<T> : Dictionary<int, T>
        {
            public List<T> list
            {
                // Built on first access from the dictionary's values and reused until load clears
                // it; entries added or removed directly through the dictionary don't show up here
                // until the next load.
                get
                {
                    if (null == this._list)
                    {
                        this._list = new List<T>(this.Values);
                    }
                    return this._list;
                }
            }

            /// <summary>
            /// Returns default(T), which is null for the record classes used here, when no record
            /// has that type.
            /// </summary>
            public T find(int type)
            {
                T r;
                if (false == this.TryGetValue(type, out r))
                {
                    return default(T);
                }

                return r;
            }

            /// <summary>
            /// Non-empty defaults replace the whole stored collection. Null or empty defaults leave
            /// the stored rows as they are, so the map is rebuilt from whatever the database last
            /// held. For example, a document without a zone list reuses the zones saved by the
            /// previous load.
            /// </summary>
            public void load(List<T> defaults)
            {
                var db = Singleton<DatabaseService>.Instance["ConfigDB"];
                var liteDB = db.Open();

                // The collection is named after the record's simple class name, e.g. Zone for
                // ZoneTable.Zone.
                var col = liteDB.GetCollection<T>(typeof(T).Name);
                if (null != defaults && defaults.Count > 0)
                {
                    col.DeleteAll();

                    foreach (var thing in defaults)
                    {
                        col.Upsert(thing);
                    }
                }

                var things = col.FindAll();
                this.Clear();
                foreach (var thing in things)
                {
                    // The key is read through reflection on the runtime type's type property, so
                    // every record class is keyed the same way.
                    var type = thing.GetType();
                    var type_property = type.GetProperty("type");
                    int key = (int)type_property.GetValue(thing, null);

                    // Removing first lets a later row with the same type replace an earlier one
                    // instead of making Add throw.
                    this.Remove(key);
                    this.Add(key, thing);
                }
                // Releases this call's use of the shared database handle opened above.
                db.Close();
                // Invalidates the cached list so the next list access reflects the reloaded
                // records.
                this._list = null;
            }

            private List<T> _list = null;
        }

        /// <summary>
        /// Handles the event document: text supplied by the caller is cached as event.json under
        /// the persistent data path and reused on later loads that pass no text.
        /// </summary>
        public static class Event
        {
            private class Document
            {
            }
            public static void load(string src)
            {
                Event.Document doc = null;
                try
                {
                    // Native, User target
                    string target_path = Path.Combine(Application.persistentDataPath, "event.json");

                    // Null or empty src reads the cached event.json if present, otherwise the
                    // bundled GameData/event resource.
                    if (string.IsNullOrEmpty(src))
                    {
                        if (File.Exists(target_path))
                        {
                            doc = JsonConvert.DeserializeObject<Document>(File.ReadAllText(target_path));
                        }
                        else
                        {
                            var mod = Resources.Load<TextAsset>("GameData/event");
                            doc = JsonConvert.DeserializeObject<Document>(mod.text);
                        }
                    }
                    else
                    {
                        doc = JsonConvert.DeserializeObject<Document>(src);
                        // Only text that deserializes to a non-null document is written to the
                        // cache file, so later loads without text read the last copy that parsed.
                        if (null != doc)
                        {
                            File.WriteAllText(target_path, src);                            
                        }
                    }

                }
                catch (Exception e)
                {
                    // Read, parse and write errors are logged and swallowed, so the caller
                    // continues as if the load had finished.
                    Logger.LogError(e.Message);
                }
            }

            #region DailyAttendance
            public static class DailyAttendanceTable
            {
                internal static Config.ThingMap<DailyAttendance> records = new Config.ThingMap<DailyAttendance>();
                
                public class DailyAttendance : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.DailyAttendance;
                        }
                    }

                    public List<Statement> items { get; set; }
                }

                public static DailyAttendance find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion DailyAttendance

            #region Present
            public static class PresentTable
            {
                internal static Config.ThingMap<Present> records = new Config.ThingMap<Present>();
                
                public class Present : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Present;
                        }
                    }

                    public List<Statement> items { get; set; }
                    public int script_type { get; set; }

                    /// <summary>
                    /// A script_type of 0 means no script and returns null without a lookup.
                    /// Otherwise the first non-null result of ScriptTable.find is cached on the
                    /// record. A miss is looked up again on the next call.
                    /// </summary>
                    public Game.ScriptTable.Script script_descriptor()
                    {
                        if (0 == this.script_type)
                        {
                            return null;
                        }

                        if (null == this._script)
                        {
                            this._script = Game.ScriptTable.find(this.script_type);
                        }
                        return this._script;
                    }
                    private Game.ScriptTable.Script _script = null;
                }

                public static Present find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion Present

            #region Sale
            public static class SaleTable
            {
                internal static Config.ThingMap<Sale> records = new Config.ThingMap<Sale>();

                public class Sale : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Sale;
                        }
                    }

                    public int goods_type { get; set; }
                    public List<Statement> items { get; set; }
                    public float price_diamond { get; set; }
                    public float price_coin { get; set; }
                    public float price_doller { get; set; }
                    public float price_heart { get; set; }

                    /// <summary>
                    /// Looks up goods_type in GoodsTable and keeps the first non-null result; a
                    /// miss returns null and is retried next time. The kept object is the one
                    /// present at that moment, even if GoodsTable reloads later.
                    /// </summary>
                    public Game.GoodsTable.Goods goods_descriptor()
                    {
                        if (null == this._goods)
                        {
                            this._goods = Game.GoodsTable.find(this.goods_type);
                        }

                        return this._goods;
                    }
                    private Game.GoodsTable.Goods _goods = null;
                }

                public static Sale find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion // Sale
        }

        /// <summary>
        /// Holds the game tables and the load that fills them from one JSON document.
        /// </summary>
        public static class Game
        {
            /// <summary>
            /// Shape of the game document; each list is handed to one table's load, and a list
            /// missing from the JSON stays null, which keeps that table's stored rows.
            /// </summary>
            private class Document
            {
                /// <summary>
                /// Player initial assets
                /// </summary>
                public List<Statement> initial { get; set; }

                /// <summary>
                /// The JSON property names differ from the table names: starChest fills
                /// StarboxTable, shop fills GoodsTable, dailyBonusEvent fills LotteryTable, and
                /// vehicle fills CarTable.
                /// </summary>
                public List<ZoneTable.Zone> zone { get; set; }
                public List<StarboxTable.Starbox> starChest { get; set; }
                public List<ZoneCollectionTable.ZoneCollection> zoneCollection { get; set; }
                public List<GoodsTable.Goods> shop { get; set; }

                public List<LotteryTable.Lottery> dailyBonusEvent { get; set; }
                public List<CarTable.Car> vehicle { get; set; }
                public List<PostcardTable.Postcard> postcard { get; set; }                
            }

            public static void load(string src)
            {
                Game.Document doc = null;
                try
                {
                    // Parse failures are logged as a warning and treated like no text, so the
                    // bundled GameData/config resource is used instead.
                    if (false == string.IsNullOrEmpty(src))
                    {
                        doc = JsonConvert.DeserializeObject<Document>(src);
                    }
                }
                catch
                {
                    Logger.LogWarning("An error occurred during parse config data that received from server...");
                }

                if (null == doc)
                {
                    // The fallback is parsed without a catch, so a broken or missing bundled
                    // resource throws to the caller.
                    var mod = Resources.Load<TextAsset>("GameData/config");
                    doc = JsonConvert.DeserializeObject<Document>(mod.text);
                }

                Game.Initial.load(doc.initial);
                Game.ZoneTable.records.load(doc.zone);
                // Drops the stage cache built from the previous zones; find_stage rebuilds it
                // lazily from the zones reloaded just above.
                Game.ZoneTable.ClearStages();
                Game.StarboxTable.records.load(doc.starChest);
                Game.ZoneCollectionTable.records.load(doc.zoneCollection);
                Game.GoodsTable.records.load(doc.shop);
                Game.LotteryTable.records.load(doc.dailyBonusEvent);
                Game.CarTable.records.load(doc.vehicle);
                Game.PostcardTable.records.load(doc.postcard);

                // Achievement rewards aren't read from the document but derived from cars, so this
                // must run after CarTable loads. Each car yields one reward with the car's type,
                // its unlock conditions and a car_reward of [car type]; e.g. car 7 gives reward 7
                // rewarding car 7. With no cars the list is empty, so the stored achievement rows
                // are kept.
                var achievementRewardList = new List<AchievementRewardTable.AchievementReward>();
                foreach (var car in Game.CarTable.records.list)
                {
                    achievementRewardList.Add(
                        new AchievementRewardTable.AchievementReward
                        {
                            type = car.type,
                            condition = car.unlock_conditions,
                            car_reward = new List<int> { car.type }
                        }
                    );
                }
                Game.AchievementRewardTable.records.load(achievementRewardList);                
            }

            #region GoodsTable
            public static class GoodsTable
            {
                internal static Config.ThingMap<Goods> records = new Config.ThingMap<Goods>();

                public class Goods : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Goods;
                        }
                    }

                    public List<Statement> items { get; set; }
                    public List<Statement> price { get; set; }
                }

                public static Goods find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion // GoodsTable

            #region AchievementRewardTable
            public static class AchievementRewardTable
            {
                internal static Config.ThingMap<AchievementReward> records = new Config.ThingMap<AchievementReward>();

                public class AchievementReward : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.AchievementReward;
                        }
                    }

                    public List<Statement> condition { get; set; }
                    public List<int> car_reward { get; set; }

                    /// <summary>
                    /// Derived values, excluded from LiteDB storage so they aren't written with the
                    /// record.
                    /// </summary>
                    [BsonIgnore]
                    public int goal
                    {
                        get
                        {
                            // Second value of the first condition statement, truncated to int; it
                            // is 0 when that statement has fewer than two values. The condition
                            // list must hold at least one statement, or the indexing throws.
                            return (int)(condition[0].get_value(1) + float.Epsilon);
                        }
                    }

                    [BsonIgnore]
                    public int goal_value
                    {
                        get
                        {
                            // First value of the first condition; e.g. values [3, 50] give
                            // goal_value 3 and goal 50.
                            return (int)(condition[0].get_value(0) + float.Epsilon);
                        }
                    }
                }

                public static AchievementReward find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion //! AchievementRewardTable

            #region LotteryTable
            public static class LotteryTable
            {
                internal static Config.ThingMap<Lottery> records = new Config.ThingMap<Lottery>();
                
                public class Lottery : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Lottery;
                        }
                    }

                    public List<Statement> items { get; set; }
                }

                public static Lottery find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion // LotteryTable

            #region BuffTable
            public static class BuffTable
            {
                internal static Config.ThingMap<Buff> records = new Config.ThingMap<Buff>();

                public class Buff : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Buff;
                        }
                    }
                }

                public static Buff find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion // !BuffTable

            #region CarTable
            public static class CarTable
            {
                internal static Config.ThingMap<Car> records = new Config.ThingMap<Car>();
                public static int count { get { return records.Count; } }
                public static List<Car> list { get { return records.list; } }

                public class Car : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Car;
                        }
                    }

                    public List<Statement> skills { get; set; }
                    public List<Statement> unlock_conditions { get; set; }
                }

                // Methods
                public static Car find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion // CarTable

            /// <summary>
            /// Base for groups of records with shared rewards; subclasses turn their id lists into
            /// records lazily through members.
            /// </summary>
            public class Collection : Thing
            {
                /// <summary>
                /// The base returns the backing list as it is; CarCollection and ZoneCollection
                /// override this to fill the list on demand.
                /// </summary>
                public virtual List<Thing> members
                {
                    get
                    {
                        return this._members;
                    }
                }
                protected List<Thing> _members = new List<Thing>();

                public List<Statement> rewards { get; set; }

                public Collection() { }
            }

            #region CarCollectionTable
            public static class CarCollectionTable
            {
                internal static Config.ThingMap<CarCollection> records = new Config.ThingMap<CarCollection>();

                public class CarCollection : Collection
                {
                    // Properties
                    public List<int> cars
                    {
                        get
                        {
                            return this._cars;
                        }
                        set { this._cars = value; }
                    }                    
                    private List<int> _cars;

                    // Methods
                    public override List<Thing> members
                    {
                        get
                        {
                            // Fills members on first access from the car ids, skipping ids
                            // CarTable doesn't know. If none resolve, the list stays empty and the
                            // lookup is repeated on the next access. Once filled, the list isn't
                            // refreshed when CarTable reloads.
                            if (0 == this._members.Count)
                            {
                                foreach (var type in this._cars)
                                {
                                    var member = Game.CarTable.find(type);
                                    if (null == member)
                                    {
                                        continue;
                                    }

                                    this._members.Add(member);
                                }
                            }

                            return this._members;
                        }
                    }
                }

                public static CarCollection find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion
            #region ZoneCollectionTable
            public static class ZoneCollectionTable
            {
                internal static Config.ThingMap<ZoneCollection> records = new Config.ThingMap<ZoneCollection>();
                public static int count { get { return records.Count; } }
                public static List<ZoneCollection> list { get { return records.list; } }

                public class ZoneCollection : Collection
                {
                    // Properties
                    public List<int> zones
                    {
                        get
                        {
                            return this._zones;
                        }
                        set { this._zones = value; }
                    }                    
                    private List<int> _zones;

                    // Methods
                    public override List<Thing> members
                    {
                        get
                        {
                            // Same lazy fill as CarCollection, resolving each id through
                            // ZoneTable.find and skipping unknown zones; it must be read after
                            // ZoneTable has loaded.
                            if (0 == this._members.Count)
                            {
                                foreach (var type in this._zones)
                                {
                                    var member = Game.ZoneTable.find(type);
                                    if (null == member)
                                    {
                                        continue;
                                    }

                                    this._members.Add(member);
                                }
                            }

                            return this._members;
                        }
                    }
                }

                public static ZoneCollection find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion

            #region DifficultyTable
            public static class DifficultyTable
            {
                internal static Config.ThingMap<Difficulty> records = new Config.ThingMap<Difficulty>();

                public class Difficulty : Thing
                {
                }

                // Methods
                public static Difficulty find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion // DifficultyTable            

            #region Initial
            /// <summary>
            /// Player initial assets which include gold, coin and item
            /// </summary>
            public static class Initial
            {
                public static List<Statement> records
                {
                    get
                    {
                        return Game.Initial._records;
                    }
                    set
                    {
                        Game.Initial._records = value;
                    }
                }

                /// <summary>
                /// Same pattern as ThingMap.load but into a list stored in the Initial collection.
                /// Non-empty defaults replace the stored rows; otherwise the stored rows are
                /// reread.
                /// </summary>
                public static void load(List<Statement> defaults)
                {
                    // Disposing the handle at the end of the block ends this use of the database.
                    using (var db = Singleton<DatabaseService>.Instance["ConfigDB"])
                    {
                        var liteDB = db.Open();
                        var col = liteDB.GetCollection<Statement>("Initial");
                        if (null != defaults && defaults.Count > 0)
                        {
                            col.DeleteAll();

                            foreach (var thing in defaults)
                            {
                                col.Upsert(thing);
                            }
                        }

                        var statements = col.FindAll();
                        Game.Initial._records.Clear();
                        foreach (var thing in statements)
                        {
                            var type = thing.GetType();
                            var type_property = type.GetProperty("type");
                            int key = (int)type_property.GetValue(thing, null);

                            // Keeps one statement per type: a later duplicate removes the earlier
                            // one and is appended at the end. For example, types [110001, 130001,
                            // 110001] end as [130001, 110001], holding the second 110001 entry.
                            Game.Initial._records.RemoveAll(s => s.type == key);
                            Game.Initial._records.Add(thing);
                        }
                    }
                }

                private static List<Statement> _records = new List<Statement>();
            }
            #endregion

            #region MedalTable
            public static class MedalTable
            {
                internal static Config.ThingMap<Medal> records = new Config.ThingMap<Medal>();

                public class Medal : Thing
                {
                }

                public static Medal find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion // MedalTable

            #region PostcardTable
            public static class PostcardTable
            {
                internal static Config.ThingMap<Postcard> records = new Config.ThingMap<Postcard>();
                public static int count { get { return records.Count; } }
                public static List<Postcard> list { get { return records.list; } }

                public class Postcard : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Postcard;
                        }
                    }

                    public int zone { get; set; }
                    public int bgm { get; set; }
                    public List<string> texts { get; set; }
                }

                public static Postcard find(int type)
                {
                    return records.find(type);
                }
                /// <summary>
                /// Scans the cached list and returns the first postcard for that zone in list
                /// order, or null when none matches.
                /// </summary>
                public static Postcard find_by_zone(int zone)
                {
                    foreach (var postcard in records.list)
                    {
                        if (postcard.zone == zone)
                            return postcard;
                    }

                    return null;
                }
            }
            #endregion // PostcardTable

            #region ScriptTable
            public static class ScriptTable
            {
                internal static Config.ThingMap<Script> records = new Config.ThingMap<Script>();

                public class Script : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Script;
                        }
                    }

                    public string ko { get; set; }
                    public string en { get; set; }
                    public string fr { get; set; }
                    public string es { get; set; }
                    public string pt { get; set; }
                    public string th { get; set; }
                }

                // Methods
                public static Script find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion // ScriptTable

            #region StarboxTable
            public static class StarboxTable
            {
                internal static Config.ThingMap<Starbox> records = new Config.ThingMap<Starbox>();

                public class Starbox : Thing
                {
                    public int requiredCount { get; set; }
                    public List<Statement> rewards { get; set; }
                }

                public static Starbox find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion // StarboxTable

            #region ZoneTable
            public static class ZoneTable
            {
                internal static Config.ThingMap<Zone> records = new Config.ThingMap<Zone>();
                public static List<Zone> list { get { return records.list; } }
                public class Stage : Thing
                {
                    // Properties
                    public int moves { get; set; }

                    public int star3 { get; set; }
                    public int star2 { get; set; }
                    public int star1 { get; set; }

                    public List<Statement> bonus_rewards { get; set; }
                    public List<int> story_ids { get; set; }

                    // Methods
                    public bool is_bonus_stage()
                    {
                        // Checks the ten-thousands digit of type. For 1010005, 1010005 / 10000 =
                        // 101 and 101 % 10 = 1, so it is a bonus stage; 1000005 gives 100 % 10 =
                        // 0, so it is not.
                        return (1 == ((this.type / 10000) % 10));
                    }

                    public bool has_story()
                    {
                        return (null != this.story_ids && this.story_ids.Count > 0);
                    }

                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Stage;
                        }
                    }

                    public Medal medal(int score)
                    {
                        // Thresholds are checked from highest to lowest, so the best tier reached
                        // wins. With star3 = 3000, star2 = 2000 and star1 = 1000, a score of 2500
                        // fails 3000, passes 2000 and returns Silver; a score of 999 returns None.
                        if (this.star3 <= score)
                        {
                            return Medal.Gold;
                        }
                        else if (this.star2 <= score)
                        {
                            return Medal.Silver;
                        }
                        else if (this.star1 <= score)
                        {
                            return Medal.Bronze;
                        }
                        else
                        {
                            return Medal.None;
                        }
                    }
                }

                public class Zone : Thing
                {
                    public override ThingCategory thing_category
                    {
                        get
                        {
                            return ThingCategory.Zone;
                        }
                    }

                    public List<Stage> stages { get; set; }

                    // Methods
                    public Stage bunus_stage_descriptor()
                    {
                        // Scans the stages for the first bonus stage and caches it; when none is
                        // found nothing is cached, so the scan repeats on each call.
                        if (null == this.bs)
                        {
                            foreach (var s in stages)
                            {
                                if (true == s.is_bonus_stage())
                                {
                                    this.bs = s;
                                    return s;
                                }
                            }

                            return null;
                        }

                        return this.bs;
                    }
                    private Stage bs = null;
                }

                /// <summary>
                /// Cache of every stage across all zones, keyed by stage type, built lazily by
                /// find_stage and cleared by ClearStages.
                /// </summary>
                private static Dictionary<int, Stage> stages = new Dictionary<int, Stage>(); // can contain NULL type.
                /// <param name="type">stage type (prefix of type = zone)</param>
                public static Stage find_stage(int type)
                {
                    // Built on the first lookup after a clear. Stage types must be unique across
                    // all zones, since a duplicate makes Dictionary.Add throw. With no zones
                    // loaded, the cache stays empty and the rebuild is tried again on every call.
                    if (0 == ZoneTable.stages.Count)
                    {
                        foreach (var zone in records.list)
                        {
                            foreach (var stage in zone.stages)
                            {
                                ZoneTable.stages.Add(stage.type, stage);
                            }
                        }
                    }

                    Stage result;
                    if (ZoneTable.stages.TryGetValue(type, out result))
                    {
                        return result;
                    }

                    return null;
                }

                public static void ClearStages()
                {
                    // Must follow any reload of ZoneTable.records, as Game.load does, or
                    // find_stage keeps returning stages from the old zones.
                    ZoneTable.stages.Clear();
                }

                // Methods
                public static Zone find(int type)
                {
                    return records.find(type);
                }
            }
            #endregion
        }

        #region Enum
        public enum Preset
        {
            Heart = 110001,
            Diamond = 120001,
            Coin = 130001
        }

        public enum ThingCategory
        {
            Item = 1,
            Car = 2,
            Buff = 3,
            Zone = 4,
            Stage = 5,
            Goods = 6,
            Script = 7,
            DailyAttendance = 8,
            Lottery = 9,
            Present = 10,
            Sale = 11,
            AchievementReward = 12,
            Postcard = 13
        }

        /// <summary>
        /// Values equal the star count reached: Stage.medal returns Gold for the star3 threshold,
        /// Silver for star2 and Bronze for star1.
        /// </summary>
        public enum Medal
        {
            Gold = 3,
            Silver = 2,
            Bronze = 1,
            None = 0
        }
        public enum GoodsCategory { unknown = 0, coin_shop = 1, diamond_shop = 2, heart_shop = 3, pregame_shop = 4, ingame_shop = 5, continue_ticket = 6 }
        #endregion

        public const long MaxItemCount = 999999999;

        public static void sync()
        {
            // Only queues the command; the download runs as Dispatcher.update is called and
            // applies the result through Config.load when it arrives.
            var sync = new Config.Syncer();
            Dispatcher.request(sync);
        }

        public static void load(string src)
        {
            // Non-null text reloads only the game tables, and any exception is written to the
            // console and swallowed. Null reloads both the game tables and the event document from
            // their local fallbacks, and exceptions from the game load reach the caller.
            if (null != src)
            {
                try
                {
                    Config.Game.load(src);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
            }
            else
            {
                Config.Game.load(null);
                Config.Event.load(null);
            }
        }
    }
}
