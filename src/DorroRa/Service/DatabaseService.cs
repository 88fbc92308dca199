using System;
using UnityEngine;
using DorroRa.Database;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DorroRa.Database.Impl;
using LiteDB;
namespace DorroRa.Service
{
    /// <summary>
    /// 실제 데이터베이스를 관리하는 유니티 서비스.
    /// 실제 데이터베이스는 DorroRa.Database 네임스페이스의 클래스를 통해 관리된다.
    /// </summary>
    public class DatabaseService : Singleton<DatabaseService>
    {
        /// <summary>
        /// Consist keeps an existing local file across starts; Volatile deletes it and rebuilds on
        /// every creation.
        /// </summary>
        public enum DBType
        {
            Consist,
            Volatile
        }

        public enum DBInitStatus
        {
            // Default DB 사용
            Default,

            // 덮어 쓰기
            NewEmpty,

            // 로컬에서 Load
            Storage,

            // 마이그레이션으로 생성
            Revisioned
        }

        public class DBRevision
        {

            /// <summary>
            /// Row id for the DBRevision collection; each database stores its revision number in
            /// this collection.
            /// </summary>
            public int id { get; set; }
            public int revision { get; set; }
        }

        [Serializable]
        public class DBProperty
        {
            public string DBName;
            public TextAsset DefaultDB;
            public DatabaseService.DBType DBType;
            /// <summary>
            /// Minimum revision the local file must carry; a file with a lower revision is replaced
            /// from DefaultDB.
            /// </summary>
            public int Revision = 0;
        }

        /// <summary>
        /// 여기엔 실제 DB 파일과 DBName을 기재 해 준다.
        /// </summary>
        [SerializeField]
        private List<DBProperty> _databaseProperties;

        /// <summary>
        /// DBName-LiteDBImpl 목록.
        /// DB Open, Close 관리는 각 프로시저에 맡긴다.
        /// </summary>
        private Dictionary<string, LiteDBImpl> _databases = new Dictionary<string, LiteDBImpl>();

        /// <summary>
        /// DBName-LiteDBImpl dictionary
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public LiteDBImpl this[string dbName]
        {
            get
            {
                // An unknown name returns null instead of throwing, so callers must check the
                // result.
                if (_databases.ContainsKey(dbName))
                {
                    return _databases[dbName];
                }
                else
                {
                    return null;
                }
            }
        }

        public override void Awake()
        {
            base.Awake();
            // The list that the scene's DatabaseService carried. The Settings data is seeded from
            // Resources/Settings in ResetDatabases.
            if (_databaseProperties == null || _databaseProperties.Count == 0)
            {
                _databaseProperties = new List<DBProperty>
                {
                    new DBProperty { DBName = "GameDB", DBType = DBType.Consist },
                    new DBProperty { DBName = "ConfigDB", DBType = DBType.Volatile },
                    new DBProperty { DBName = "LogDB", DBType = DBType.Consist },
                    new DBProperty { DBName = "Settings", DBType = DBType.Volatile },
                };
            }
        }

        /// <summary>
        /// Fills an empty Settings database with the GlobalSetting record of Resources/Settings.
        /// </summary>
        private void seedSettings()
        {
            var asset = Resources.Load<TextAsset>("Settings");
            var settingsDb = this["Settings"];
            if (asset == null || settingsDb == null)
            {
                return;
            }

            using (settingsDb)
            {
                var col = settingsDb.Open().GetCollection<Data.GlobalSetting>("Settings");
                if (col.Count() == 0)
                {
                    col.Insert(Newtonsoft.Json.JsonConvert.DeserializeObject<Data.GlobalSetting>(asset.text));
                }
            }
        }

        // Use this for initialization
        void Start()
        {
            this.ResetDatabases();
        }

        /// <summary>
        /// 주어진 dbName에 대해 비운 상태로 재선언함.
        /// </summary>
        /// <param name="dbName"></param>
        public void NewEmptyDatabase(string dbName)
        {
            // A name that is not in the configured list does nothing.
            var prop = _databaseProperties.FirstOrDefault(p => string.Equals(p.DBName, dbName));
            if (prop != null)
            {
                LiteDBImpl oldDb = null;
                if ( _databases.TryGetValue(dbName, out oldDb) )
                {
                    // The old handle is closed before removal so its file is not held open while
                    // createDatabase deletes and rewrites it.
                    oldDb.Close();
                    _databases.Remove(dbName);
                }

                string dummy = string.Empty;
                // Forced to Volatile, so the existing file is deleted and rebuilt from DefaultDB,
                // or left to be created empty on open; createDatabase also registers the new
                // database under the name.
                LiteDBImpl newDb = createDatabase(prop, out dummy, DBType.Volatile);
            }
        }

        /// <summary>
        /// DB를 생성한다.
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="statusString"></param>
        /// <param name="dbTypeOverride"></param>
        /// <returns></returns>
        private LiteDBImpl createDatabase(DBProperty prop,  out string statusString, DBType? dbTypeOverride = null)
        {
            DBInitStatus initType = DBInitStatus.NewEmpty;
            // The parent directory must exist before any file write or open below.
            var dbConfig = DatabaseConfig.New.FromFile(prop.DBName);

            if (!Directory.Exists(dbConfig.DBParentDirectory))
            {
                Directory.CreateDirectory(dbConfig.DBParentDirectory);
            }

            // An override, as NewEmptyDatabase passes, replaces the configured type for this call
            // only.
            DBType dbType = !dbTypeOverride.HasValue ? prop.DBType : dbTypeOverride.Value;

            if (dbType == DBType.Volatile)
            {
                // 기존 파일이 존재하면 이걸 삭제
                if (File.Exists(dbConfig.DBPath))
                {
                    File.Delete(dbConfig.DBPath);
                }

                if (prop.DefaultDB != null)
                {
                    // 로컬 파일 덮으쓰기
                    File.WriteAllBytes(dbConfig.DBPath, prop.DefaultDB.bytes);
                    initType = DBInitStatus.Default;
                }
                else
                {
                    // 생성(Open 하면 DB가 생김)
                    initType = DBInitStatus.NewEmpty;
                }
            }
            else // Consist Type...
            {
                // A Consist database is filled from DefaultDB only when no local file exists yet;
                // an existing file is kept as it is.
                if (!File.Exists(dbConfig.DBPath))
                {
                    if (prop.DefaultDB != null)
                    {
                        // 로컬 파일 덮으쓰기
                        File.WriteAllBytes(dbConfig.DBPath, prop.DefaultDB.bytes);
                        initType = DBInitStatus.Default;
                    }
                    else
                    {
                        // 생성(Open 하면 DB가 생김)
                        initType = DBInitStatus.NewEmpty;
                    }
                }
                else
                {
                    // 로컬 파일에서 갱신
                    initType = DBInitStatus.Storage;
                }
            }

            statusString = string.Empty;
            LiteDBImpl newdb = DatabaseFactory.CreateDatabase(dbConfig);

            // Revision 체크
            int curRevision = -1;
            // With no DBRevision rows curRevision stays -1, so any configured revision of 0 or
            // more counts as out of date and triggers a rebuild.
            var db = newdb.Open();
            foreach( var revisiondata in db.GetCollection<DBRevision>("DBRevision").FindAll())
            {
                curRevision = Mathf.Max(curRevision, revisiondata.revision);
            }
            newdb.Close();

            // This check also runs after a fresh copy from DefaultDB; if the bundled file's own
            // revision is below prop.Revision it is replaced again and a new row is added.
            if ( curRevision < prop.Revision )
            {
                // 아웃 오브 데이트. 무조건 Default DB로 다시 갱신.
                if (File.Exists(dbConfig.DBPath))
                {
                    File.Delete(dbConfig.DBPath);
                }

                if (prop.DefaultDB != null)
                {
                    // 로컬 파일 덮으쓰기
                    File.WriteAllBytes(dbConfig.DBPath, prop.DefaultDB.bytes);
                    initType = DBInitStatus.Default;
                }
                else
                {
                    initType = DBInitStatus.Revisioned;
                }

                // 새 DB 파일이 생겼으니 새로 초기화
                newdb = DatabaseFactory.CreateDatabase(dbConfig);

                // 리비전 데이터 저장
                db = newdb.Open();
                // nameof gives "DBRevision", the same collection name read above.
                var revData = db.GetCollection<DBRevision>(nameof(DBRevision));
                revData.Insert(new DBRevision() { revision = prop.Revision });
                newdb.Close();
            }

            // A duplicated DBName in the property list keeps the first instance; the later one is
            // closed, not registered, and reported as DUPLICATED.
            if (!_databases.ContainsKey(prop.DBName))
            {
                _databases.Add(prop.DBName, newdb);

                switch (initType)
                {
                    case DBInitStatus.Default:
                        statusString = "<color=orange>DEFAULT</color>";
                        break;
                    case DBInitStatus.NewEmpty:
                        statusString = "<color=cyan>NEW EMPTY</color>";
                        break;
                    case DBInitStatus.Storage:
                        statusString = "STORAGE";
                        break;
                    case DBInitStatus.Revisioned:
                        statusString = "<color=cyan>REVISIONED</color>";
                        break;
                }
            }
            else
            {
                // DB는 열어둔게 아니므로 그냥 파일 형태 남겨둠. 로깅...
                newdb.Close();
                statusString = "<color=red>DUPLICATED</color>";
            }

            return newdb;
        }

        /// <summary>
        /// 여기에서 관리하는 데이터베이스를 새로 로드함.
        /// </summary>
        public void ResetDatabases()
        {
            // Existing handles are closed first so the files can be deleted or overwritten during
            // creation.
            disposeAllDatabases();

            StringBuilder buffer = new StringBuilder(1024);
            foreach (var prop in this._databaseProperties)
            {
                string statusString = String.Empty;
                createDatabase(prop, out statusString);
                // Format arguments are reversed on purpose: the name goes in bold first, then the
                // status in brackets.
                buffer.AppendFormat("<b>{1}</b>[{0}], ", statusString, prop.DBName);
            }
            Logger.Log($"Local DB Initialized: {buffer}");
            seedSettings();

            // 항상 생성해 놓도록.
            Config.load( null );
        }

        /// <summary>
        /// OnDestroy() 가 호출될 일 없겠지만 적어도 씬을 나갈 때 DB가 다른 씬에 존재하면 안되므로...
        /// </summary>
        void OnDestroy()
        {
            disposeAllDatabases();
        }

        /// <summary>
        /// 앱 종료시 DB 핸들러 반환.
        /// </summary>
        void OnApplicationQuit()
        {
            disposeAllDatabases();
        }

        void disposeAllDatabases()
        {
            foreach (var db in this._databases.Values)
            {
                db.Close();
            }

            this._databases.Clear();
        }

        void LateUpdate()
        {
            // Called once per frame after Update, so changes made anywhere during the frame are
            // saved in the same frame.
            Repository.Data.actual_save();
            Dispatcher.update();
        }
    }

}
