/*
 * Describes where a database comes from: a file in a per-install directory under the persistent
 * data path, or a bundled resource. It is set through the chained FromFile or FromAsset calls on a
 * fresh New instance.
 */
using System;
using UnityEngine;
using System.IO;

namespace DorroRa.Database
{
    public class DatabaseConfig
    {
        public enum eDBSource
        {
            FileSystem = 0,
            UnityAsset,
        }

        // Members

        public eDBSource DBSource { get; private set; }
        public string DBPath { get; private set; }
        public string DBParentDirectory { get; private set; }
        public string FileName { get; private set; }

        // Properties

        public static DatabaseConfig New { get { return new DatabaseConfig(); } }

        // Methods

        private DatabaseConfig() { }

        public DatabaseConfig FromFile(string fileName)
        {                        
            this.DBSource = eDBSource.FileSystem;
            this.DBParentDirectory = this.DBRootPath;
            // Appends "s" to the file name; e.g. FromFile("ConfigDB") gives
            // {persistent}/{guid}/ConfigDBs while FileName stays ConfigDB.
            this.DBPath = Path.Combine(this.DBParentDirectory, fileName + "s");
            this.FileName = fileName;

            return this;
        }

        public DatabaseConfig FromAsset(string path)
        {
            this.DBSource = eDBSource.UnityAsset;
            this.DBParentDirectory = string.Empty;
            this.DBPath = path;
            this.FileName = string.Empty;

            return this;
        }

        /// <summary>
        /// Generate DB persistentDataPath of platform
        /// </summary>
        /// <returns>{platform persistent} + {GUID}</returns>
        private string DBRootPath
        {
            get
            {
                var key = DB_ROOT_PATH_KEY;
                var prefs = LocalPrefs.Instance;
                var generated = prefs.GetString(key, string.Empty);
                // A GUID is generated once and kept in LocalPrefs, so every file database of this
                // install shares one directory across runs.
                if (string.IsNullOrEmpty(generated))
                {
                    // GUID
                    generated = Guid.NewGuid().ToString();
                    prefs.SetString(key, generated);
                }

                return Path.Combine(Application.persistentDataPath, generated);
            }
        }

        public static void ResetDatabases()
        {
            var key = DB_ROOT_PATH_KEY;
            var prefs = LocalPrefs.Instance;
            // Deleting the key makes the next DBRootPath access create a new GUID, so later
            // configs point at a new empty directory; existing files aren't removed here.
            prefs.DeleteKey(key);
        }

        // Attributes
        // Nested & Embedded Types
        private static readonly string DB_ROOT_PATH_KEY = "localdb.root";
    }
}
