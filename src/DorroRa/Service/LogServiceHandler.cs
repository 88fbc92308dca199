/*
 * Buffers item, stage and achievement log entries that arrive as JSON through three service
 * handlers and writes them in one batch when commitLogs runs. The buffers are static lists, so
 * entries added through any handler instance wait together until a commit. CommitLogs saves
 * repository data, opens the log database, and upserts each non-empty buffer into its own
 * collection, clearing a buffer only when its write did not throw.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using DorroRa;
using DorroRa.Data;
using Newtonsoft.Json;
using UnityEngine;
using DorroRa.Database.Impl;
using DorroRa.Database.Util;
using DorroRa.Database.Definition;
using LiteDB;
using LiteDB.Unity;

namespace DorroRa.Service
{
    public class LogServiceHandler
    {
        /// <summary>
        /// In this class, entries leave these lists only through the Clear calls in CommitLogs.
        /// </summary>
        public static List<ItemLog> itemLogs = new List<ItemLog>();
        public static List<StageLog> stageLogs = new List<StageLog>();
        public static List<AchievementLog> achievementLogs = new List<AchievementLog>();

        [ServiceHandler("addItemLog")]
        public async Task<MPServiceResult> AddItemLog(string contents)
        {
            // Parsing uses Unity's JsonUtility; the method has no await, so it completes
            // synchronously.
            itemLogs.Add(JsonUtility.FromJson<ItemLog>(contents));
            return MPServiceResult.Success();
        }

        [ServiceHandler("addStageLog")]
        public async Task<MPServiceResult> AddStageLog(string contents)
        {
            stageLogs.Add(JsonUtility.FromJson<StageLog>(contents));
            return MPServiceResult.Success();
        }

        [ServiceHandler("addAchievementLog")]
        public async Task<MPServiceResult> AddAchievementLog(string contents)
        {
            achievementLogs.Add(JsonUtility.FromJson<AchievementLog>(contents));
            return MPServiceResult.Success();
        }

        [ServiceHandler("commitLogs")]
        public async Task<MPServiceResult> CommitLogs(string contents)
        {
            // Repository data is saved first, so it is stored even when every log buffer is empty
            // or the database cannot be opened.
            Repository.Data.save();
            // The LiteDBImpl is disposed at the end of this using block, after all three writes.
            using (LiteDBImpl ldb = Singleton<DatabaseService>.Instance["LogDB"])
            {
                LiteDatabase db = ldb.Open();
                // When Open yields null, all three buffers are left untouched.
                if (db != null)
                {
                    if(itemLogs.Count > 0)
                    {
                        try
                        {
                            var col = db.GetCollection<ItemLog>("ItemLogs");
                            if (col != null)
                                col.Upsert(itemLogs);
                            itemLogs.Clear();
                        }
                        catch (System.Exception e)
                        {
                            // On any failure the stored collection is kept and the buffer stays
                            // for the next commit.
                            Debug.LogException(e);
                        }
                    }
                    // Each buffer has its own try block, so a failing item write does not stop
                    // stage or achievement logs from being written.
                    if (stageLogs.Count > 0)
                    {
                        try
                        {
                            var col = db.GetCollection<StageLog>("StageLogs");
                            if (col != null)
                                col.Upsert(stageLogs);
                            stageLogs.Clear();
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    if (achievementLogs.Count > 0)
                    {
                        try
                        {
                            var col = db.GetCollection<AchievementLog>("AchievementLogs");
                            if (col != null)
                                col.Upsert(achievementLogs);
                            achievementLogs.Clear();
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
            }
            // Success is returned even when the database could not be opened or a log write
            // failed.
            return MPServiceResult.Success();
        }
    }
}
