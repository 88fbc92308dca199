/*
 * Syncs local game data with the game server. Request runs a named service through dispatch and
 * publishes the name with its result, and ObserveRequest filters that stream by name.
 * syncItemInven exchanges the item inventory using category 1's sync date, applies the server's
 * changes to the active context, saves, and then uploads the item logs. syncLogs is the shared log
 * upload: it reads and filters a LogDB collection, sends the converted entries, and deletes them
 * once the server accepts them. The stage, bonus stage, item and achievement log methods differ
 * only in collection, filter, conversion, endpoint and sync category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorroRa.Data;
using DorroRa.Network;
using DorroRa.Service.Contents;
using DorroRa.Util;
using LiteDB;
using UnityEngine;

namespace DorroRa.Service
{
	public partial class NetworkService
	{
		private readonly UniRx.Subject<Tuple<string, MPServiceResult>> requestSubject = new UniRx.Subject<Tuple<string, MPServiceResult>>();

		public async Task<MPServiceResult> Request(string serviceName, string contents)
		{
			var result = await dispatch(serviceName, contents);
			// The result is published after the await, so observers see every result, failed ones
			// included.
			this.requestSubject.OnNext(Tuple.Create(serviceName, result));
			return result;
		}

		public IObservable<MPServiceResult> ObserveRequest(string serviceName)
		{
			return UniRx.Observable.Select(UniRx.Observable.Where(this.requestSubject, t => t.Item1 == serviceName), t => t.Item2);
		}

		/// <summary>
		/// Category 1 sync, with the same syncDate and dirty rules as zones and stages. Each item
		/// carries its extra data (free end time, heart and star box state) as itemJson.
		/// </summary>
		private async Task<MPServiceResult> syncItemInven(string contents)
		{
			var data = JsonUtility.FromJson<DataSync>(contents);
			var context = GameDataHelper.GetActiveContext();

			if (context == null)
			{
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext, 999);
			}

			long syncDate = 0;

			// ForceToServer keeps syncDate at 0. Otherwise the stored date is used, and a negative
			// one is read as 0.
			if (!data.ForceToServer)
			{
				syncDate = RevisionDataHelper.GetSyncDateUnixEpochTime(1);
				if (syncDate < 0)
				{
					syncDate = 0;
				}
			}

			var dirtyItems = new List<STAR_ST_ItemInven>();

			// Dirty items are collected when a sync date exists, or on ForceSyncDirty without
			// ForceToServer. In that case an empty set ends the sync at once as a success, with no
			// request and no log upload.
			if ((syncDate > 0)
				|| (!data.ForceToServer && data.ForceSyncDirty))
			{
				foreach (var i in context.revisioned_items)
				{
					dirtyItems.Add(new STAR_ST_ItemInven
					{
						itemId = i.type,
						itemChargeCount = i.charged_count,
						itemFreeCount = i.free_count,
						itemJson = context.get_item_extradata((ItemId)i.type, i)
					});
				}

				if (dirtyItems.Count == 0)
				{
					return MPServiceResult.Success();
				}
			}

			// With syncDate 0 and no dirty rule, an empty list is sent with syncDate 0.
			var response =
				await
					networkRequest(
						() =>
						Singleton<ObservableNetworkClient>.Instance.ReqTxSyncUserItemInven(syncDate, dirtyItems));

			if (response.HasError())
			{
				return MPServiceResult.Fail(MPServiceResultCode.ItemSyncFailed, 999);
			}

			var res = response.GetMessage<STAR_RES_TX_SyncUserItemInven>();

			foreach (var i in res.changeItemInvenList)
			{
				// Items that the server names but the context lacks are created, so the context
				// ends up holding every item in the response.
				var item = context.items.FirstOrDefault(x => x.type == i.itemId);
				if (item == null)
				{
					item = new Repository.Item { type = i.itemId };
					context.items.Add(item);
				}

				item.charged_count = i.itemChargeCount;
				item.free_count = i.itemFreeCount;
				// Extra data is overwritten only when the server sends some, so an empty itemJson
				// keeps the local value.
				if (!string.IsNullOrEmpty(i.itemJson))
				{
					context.set_item_extradata((ItemId)i.itemId, i.itemJson, item);
				}
			}

			// The server's syncDate becomes category 1's new sync date, and then the repository is
			// saved.
			RevisionDataHelper.SetSyncDateUnixEpochTime(res.syncDate, 1);

			Repository.Data.save();

			// The result of the log upload is not checked, and the item sync returns success
			// regardless.
			await syncItemInvenLogs(contents);

			return MPServiceResult.Success();
		}

		/// <summary>
		/// Uploads the logs of one LogDB collection. Uploaded logs leave LogDB, and the upload time
		/// is kept as the sync date of the log's category, when it has one.
		/// </summary>
		private async Task<MPServiceResult> syncLogs<TLog, TEntry>(string collection, Func<TLog, bool> filter,
			Func<TLog, TEntry> convert, Func<List<TEntry>, IObservable<Network.Response>> send, int syncCategory,
			MPServiceResultCode failCode)
		{
			List<TLog> logs;
			var ldb = Singleton<DatabaseService>.Instance["LogDB"];
			// Without a LogDB there is nothing to upload, which counts as success.
			if (ldb == null)
			{
				return MPServiceResult.Success();
			}

			using (ldb)
			{
				// The filter runs in memory over every document returned by FindAll.
				logs = ldb.Open().GetCollection<TLog>(collection).FindAll().Where(filter).ToList();
			}

			if (logs.Count == 0)
			{
				return MPServiceResult.Success();
			}

			var response = await networkRequest(() => send(logs.Select(convert).ToList()));
			if (response.HasError())
			{
				// On failure the logs stay in LogDB for the next attempt.
				return MPServiceResult.Fail(failCode, 999);
			}

			using (ldb)
			{
				var col = ldb.Open().GetCollection<TLog>(collection);
				foreach (var log in logs)
				{
					// Each log is deleted by the _id that BsonMapper reads from it. Only the logs
					// just sent are removed, so logs written since the read stay.
					col.Delete(BsonMapper.Global.ToDocument(log)["_id"]);
				}
			}

			// The sync date is the local time of the upload.
			if (syncCategory != Repository.RevisionContextCategory.None)
			{
				RevisionDataHelper.SetSyncDateUnixEpochTime(DateUtil.FromUnixEpochTime(DateTime.Now), syncCategory);
			}

			return MPServiceResult.Success();
		}

		private Task<MPServiceResult> syncItemInvenLogs(string contents)
		{
			return syncLogs<ItemLog, STAR_ST_ItemInvenLog>("ItemLogs", l => true, l => new STAR_ST_ItemInvenLog
				{
					logType = (int)l.LogType,
					logJson = "{}",
					logRegDate = DateUtil.FromUnixEpochTime(l.LogDate),
					itemId = (int)l.ItemId,
					itemChargeBeforeCount = l.BeforeChargedCount,
					itemChargeAfterCount = l.AfterChargedCount,
					itemFreeBeforeCount = l.BeforeFreeCount,
					itemFreeAfterCount = l.AfterFreeCount,
					itemBeforeJson = "{}",
					itemAfterJson = "{}",
					stageNo = l.StageNo,
				},
				list => Singleton<ObservableNetworkClient>.Instance.ReqSyncUserItemInvenLog(list),
				Repository.RevisionContextCategory.ItemLogSyncRevision, MPServiceResultCode.ItemSyncFailed);
		}

		private STAR_ST_StageLog toStageLog(StageLog l)
		{
			return new STAR_ST_StageLog
			{
				logType = (int)l.LogType,
				logJson = convertStageFailMissionLog(l.MissionInfoes),
				playNo = l.StageNo,
				playScore = l.PlayScore,
				playStartDate = DateUtil.FromUnixEpochTime(l.PlayStartDate),
				playEndDate = DateUtil.FromUnixEpochTime(l.PlayEndDate),
				playMedalType = (sbyte)l.ClearGrade,
				moveCount = l.MoveCount,
				continueCount = l.ContinueCount,
				useItem = l.UsedItemIds != null && l.UsedItemIds.Count > 0,
				repItemId = l.TransportId,
			};
		}

		private Task<MPServiceResult> syncStageLogs(string contents)
		{
			// Stage and bonus stage logs share the StageLogs collection and are split only by
			// IsBonusStage. Each log therefore goes to exactly one endpoint, and each upload
			// deletes only its own logs.
			return syncLogs<StageLog, STAR_ST_StageLog>("StageLogs", l => !StageDataHelper.IsBonusStage(l.StageNo), toStageLog,
				list => Singleton<ObservableNetworkClient>.Instance.ReqSyncUserStageLog(list),
				Repository.RevisionContextCategory.NormalStageLogSyncRevision, MPServiceResultCode.ZoneStageSyncFailed);
		}

		private Task<MPServiceResult> syncBonusStageLogs(string contents)
		{
			return syncLogs<StageLog, STAR_ST_StageLog>("StageLogs", l => StageDataHelper.IsBonusStage(l.StageNo), toStageLog,
				list => Singleton<ObservableNetworkClient>.Instance.ReqSyncUserBonusStageLog(list),
				Repository.RevisionContextCategory.BonusStageLogSyncRevision, MPServiceResultCode.ZoneStageSyncFailed);
		}

		private Task<MPServiceResult> syncAchievementLogs(string contents)
		{
			return syncLogs<AchievementLog, STAR_ST_AchieveLog>("AchievementLogs", l => true, l => new STAR_ST_AchieveLog
				{
					achieveId = l.AchievementId,
					achieveCount = l.AchievementCount,
					logRegDate = DateUtil.FromUnixEpochTime(l.LogDate),
				},
				list => Singleton<ObservableNetworkClient>.Instance.ReqSyncUserAchieveLog(list),
				Repository.RevisionContextCategory.None, MPServiceResultCode.AchievementSyncFailed);
		}
	}
}
