/*
 * Wraps one LiteDatabase behind a reference count so several callers can share a handle. Each Open
 * returns the same instance, and each Close releases one use. The database is disposed when the
 * count returns to zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LiteDB;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace DorroRa.Database.Impl
{
    public class LiteDBImpl : IDisposable
    {
        // Members
        public LiteDBImpl(DatabaseConfig config)
        {
            this.config = config;
            this.name = Path.GetFileName(config.DBPath);
        }

        // Properties
        private int dbRefCount { get; set; }
        private string name { get; set; }

        // Methods
        public LiteDatabase Open()
        {
            if (null == this._liteDBInst)
            {
                // A file database is opened by connection string with the configured path and
                // password. An asset is read into a read-only MemoryStream. A missing asset throws
                // FileNotFoundException.
                if (config.DBSource == DatabaseConfig.eDBSource.FileSystem )
                {
                  // ENCRYPTED
                  var dbPath = string.Format("filename={0}; password={1}", config.DBPath, this.dbpw);
                  this._liteDBInst = new LiteDatabase(dbPath);                    
                }
                else if ( config.DBSource == DatabaseConfig.eDBSource.UnityAsset )
                {
                  var asset = UnityEngine.Resources.Load(config.DBPath) as TextAsset;
                  
                  if (asset == null)
                  {
                    var error = new System.IO.FileNotFoundException("Database asset not found - " + config.DBPath);
                    throw error ;
                  }

                  var stream = new MemoryStream(asset.bytes, false);
                  this._liteDBInst = new LiteDatabase(stream);
                }
                else
                {
                  throw new ArgumentException("Unknown database source type - " + config.DBSource);
                }

                // The count restarts at zero only when a new instance is created.
                this.dbRefCount = 0;
            }
            this.dbRefCount += 1;
            return this._liteDBInst;
        }

        public void Close()
        {
            // The instance is disposed and dropped when the last Open is matched by a Close; the
            // next Open creates a fresh one.
            if (0 == --this.dbRefCount)
            {        
                if (null != this._liteDBInst)
                {
                    this._liteDBInst.Dispose();
                }

                this._liteDBInst = null;
            }
        }

        /// <summary>
        /// Disposing releases one Open, so a using block around a single Open balances it.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }

        // Attributes
        private LiteDatabase _liteDBInst = null;
        private DatabaseConfig config = null;

        private Dictionary<Type, string> _queryableNameTable = new Dictionary<Type, string>();
        private Dictionary<string, object> _queryables = new Dictionary<string, object>();

        private string dbpw = "DB_PASSWORD_PLACEHOLDER";
    }
}
