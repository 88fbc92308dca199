/*
 * Runs named game requests locally against the stored player repository and reports each outcome.
 * InvokeHandler turns the content into JSON (a string is used as is), picks a handler by name,
 * logs success or failure, publishes the (name, result) pair and returns the result. Stage
 * handlers share the GameService stage session: PlayStage opens it, ClearStage, QuitStage,
 * RetryStage and FailStage close it, and the continue and in-stage item handlers need it open with
 * a matching GameSeq. Item changes go through AddItemList and AddItem by nested InvokeHandler
 * calls, so each inner change is logged and published too, before the outer one.
 */
using BONOBO;
using static DorroRa.Config;
using static DorroRa.Config.Game;
using static Momo.ConstantValues;
using DorroRa.Data;
using DorroRa.Network;
using DorroRa.Service.Contents;
using static DorroRa.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UniRx;
using DorroRa.RuntimeFlag;
using DorroRa.IO;

namespace DorroRa.Service
{
	using Data = Repository.Data;
	using Item = DorroRa.Data.Item;

	/// <summary>
	/// Holds no player data of its own: handlers read and write the static Repository data and
	/// GameService singletons, and call Data.save once their changes are in place.
	/// </summary>
	public class GameServiceHandler
	{
		/// <summary>
		/// Supplies the current stage session and the limited-time heart flag. Static GameService
		/// members such as Inventory and MailBox are reached through the type instead.
		/// </summary>
		private readonly GameService _gameService;
		/// <summary>
		/// Gets one OnNext per InvokeHandler call, nested ones included. A PlayStage that charges
		/// items emits AddItem entries, then AddItemList, then PlayStage, in that order.
		/// </summary>
		private Subject<Tuple<string, MPServiceResult>> _handlerObserver = new Subject<Tuple<string, MPServiceResult>>();

		public GameServiceHandler(GameService gameService)
		{
			_gameService = gameService;
		}

		/// <summary>
		/// Subscribers see the subject only as an IObservable, so results can be published only
		/// from InvokeHandler.
		/// </summary>
		public IObservable<Tuple<string, MPServiceResult>> HandlerObservable => _handlerObserver;

		/// <summary>
		/// Maps a service name to its handler by exact, case-sensitive match. An unknown name gets
		/// a handler that ignores the JSON and fails with NoHandler; that failure is still logged
		/// and published like any other.
		/// </summary>
		private DelHandler this[string type]
		{
			get
			{
				switch (type)
				{
					case "InvalidateUserData": return InvalidateUserData;
					case "InitUserData": return InitUserData;
					case "AddItem": return AddItem;
					case "AddItemList": return AddItemList;
					case "PlayStage": return PlayStage;
					case "ClearStage": return ClearStage;
					case "QuitStage": return QuitStage;
					case "RetryStage": return RetryStage;
					case "FailStage": return FailStage;
					case "EnterStageContinue": return EnterStageContinue;
					case "BuyStageContinue": return BuyStageContinue;
					case "UseStageItem": return UseStageItem;
					case "BuyItem": return BuyItem;
					case "OpenZone": return OpenZone;
					case "OpenStarChest": return OpenStarChest;
					case "ReceiveAchievementReward": return ReceiveAchievementReward;
					case "ChangeRepoTransport": return ChangeRepoTransport;
					case "ReceiveMail": return ReceiveMail;
					case "AddMail": return AddMail;
					case "ZoneCollectionReward": return ZoneCollectionReward;
					case "ReceiveDailybonusEventReward": return ReceiveDailybonusEventReward;
					default: return (json) => Task.FromResult(MPServiceResult.Fail(MPServiceResultCode.NoHandler));
				}
			}
		}

		/// <summary>
		/// Single entry point for both outside callers and handlers that chain other handlers. If a
		/// handler throws, the exception leaves the await, so nothing is logged or published for
		/// that call.
		/// </summary>
		public async Task<MPServiceResult> InvokeHandler(string serviceName, object content)
		{
			// A string is taken as ready-made JSON. Any other object is serialized and the handler
			// builds its own instance from the text with FromJson, so fields it fills in are not
			// seen on the caller's object, only in the returned result.
			var json = content as string ?? JsonUtility.ToJson(content);
			var result = await this[serviceName](json);
			if(result.IsSuccess) {
				// On success the log shows the result Contents; on failure it shows the result
				// Code. The rich-text tags only style the Unity console output.
				Logger.LogFormat("<b>[GameServiceHandler] {0} - <color=cyan>Succeeded</color></b>\n{1} => <color=cyan>{2}</color>", serviceName, json, result.Contents);
			} else {
				Logger.LogFormat("<b>[GameServiceHandler] {0} - <color=red>Failed</color></b>\n{1} => <color=red>{2}</color>", serviceName, json, result.Code);
			}
			// Publishing comes after logging and before returning, so a subscriber sees the result
			// before the awaiting caller resumes.
			_handlerObserver.OnNext(Tuple.Create(serviceName, result));
			return result;
		}
		#region Handlers

		/// <summary>
		/// Rebuilds the user from scratch. It clears the revision context, drops the stored data
		/// for the login's UserID, then runs InitUserData with the same JSON. InitUserData is
		/// called directly, not through InvokeHandler, so only the InvalidateUserData result is
		/// logged and published.
		/// </summary>
		private async Task<MPServiceResult> InvalidateUserData(string json)
		{
			var login = JsonUtility.FromJson<Login>(json);
			Repository.revision_context.Clear();
			Data.DropUserData(login.UserID);
			return await InitUserData(json);
		}

		/// <summary>
		/// Sets up the session for a login. It writes the player identifier, stamps the login time,
		/// repairs an unknown starbox, saves, resyncs inventory, mail and zone state, then advances
		/// the sequential-login achievement. It returns the login echoed back as JSON.
		/// </summary>
		private async Task<MPServiceResult> InitUserData(string json)
		{
			var login = JsonUtility.FromJson<Login>(json);
			// Languages missing from the switch keep the value "un". The result is stored in the
			// identifier's language field.
			string osType = "un";
			switch (login.Language) {
				case STAR_LanguageType.LANG_KO: osType = "ko"; break;
				case STAR_LanguageType.LANG_EN: osType = "en"; break;
				case STAR_LanguageType.LANG_FR: osType = "fr"; break;
				case STAR_LanguageType.LANG_ES: osType = "es"; break;
				case STAR_LanguageType.LANG_PT: osType = "pt"; break;
				case STAR_LanguageType.LANG_TH: osType = "th"; break;
				case STAR_LanguageType.LANG_ID: osType = "id"; break;
			}
			// os_type comes from the login payload as an int; os_name is read from Unity's
			// SystemInfo on this device.
			Repository.Data.set(new PlayerIdentifier {
				transfer_user_id = login.TransferUserID,
				user_id = login.UserID,
				version = login.Version.ToString(),
				os_type = (int)login.OSType,
				os_name = SystemInfo.operatingSystem,
				language = osType
			});

			var playerContext = Data.player.active_context();
			var loginDays = GameDataHelper.GetElapsedDays(playerContext.last_login_time);
			var loginTime = DateTime.Now;
			playerContext.last_login_time = loginTime;
			playerContext.on_revision();
			// A starbox id that StarboxTable no longer knows is replaced with the first starbox's
			// type. If FirstStarbox returns null, the stale id stays.
			if (StarboxTable.find(playerContext.curr_starbox) == null)
			{
				var starbox = GameDataHelper.FirstStarbox();
				if (starbox != null)
				{
					playerContext.curr_starbox = starbox.type;
				}
			}
			// Saving here, before the sync calls below, means they read the updated login time,
			// identifier and starbox.
			Data.save();

			GameService.Inventory.SyncMaxStarPoint();
			GameService.Inventory.SyncItemInfos();
			GameService.MailBox.SyncMailBox();
			Singleton<UserManager>.Instance.userData.SyncCurrentZoneStage();
			ZoneDataHelper.UpdateAllZoneCollectionStatus();
			// A login exactly one day after the last one continues the streak. Only achievements
			// whose condition passes with value 0 and comparison Less are touched, and each is
			// incremented, for example 3 to 4.
			if (loginDays == 1)
			{
                await HandleAchievement(
                    AchievementConditionType.LoginDaySequentially,
                    c => c + 1,
                    0, AchievementComp.Less,
                    checkUpdateCondition: true
                );
			}
			else
			{
                // Otherwise, a login on the same day (0 elapsed days) keeps the stored count but
                // raises 0 to 1. A gap of two or more days resets it to 1. Examples: same day with
                // 4 gives 4; same day with 0 gives 1; three days later with 4 gives 1. With
                // checkUpdateCondition true, both branches do nothing while updates are not
                // possible.
                await HandleAchievement(
                    AchievementConditionType.LoginDaySequentially,
                    c => loginDays <= 1 ? (c == 0 ? 1 : c) : 1,
                    checkUpdateCondition: true
                );
			}
			// The success contents are the parsed login written back to JSON, not the stored
			// identifier.
			return MPServiceResult.Success(JsonUtility.ToJson(login));
		}

		/// <summary>
		/// Starts a stage. It checks the stage, hearts, boosters and zone, charges the entry cost
		/// in one AddItemList call, may restart the heart refill clock, and opens a session. It
		/// then fills ResultData, writes the start log and sends per-booster app events. If any
		/// check or the charge fails, no session is opened.
		/// </summary>
		private async Task<MPServiceResult> PlayStage(string json)
		{
			var content = JsonUtility.FromJson<PlayStage>(json);
			var playerContext = Data.player.active_context();

			var stage = playerContext.find_stage(content.StageNo);
			if (stage == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageNo);

			// The heart count before charging is kept for the refill-clock check after the charge.
			var heartRemains = ItemDataHelper.GetItemCount(ItemId.Heart);
			if (heartRemains == 0 && _gameService.IsRemainHeartLimitedTime == false)
				return MPServiceResult.Fail(MPServiceResultCode.NotEnoughHeartItem);

			// Each booster listed must be owned at least once or have an active limited-time
			// version. One missing booster fails the whole request before anything is charged.
			foreach (var bid in content.UsingBoosterItemIds)
				if (!ItemDataHelper.HasItem(bid, 1) && !ItemDataHelper.HasLimitedTimeItem(bid))
					return MPServiceResult.Fail(MPServiceResultCode.NotEnoughPreGameItem);

			var zone = playerContext.find_zone(stage);
			if (zone == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidZoneNo);

			// Costs are one heart (unless limited-time hearts are active) plus one of each listed
			// booster that has no active limited-time version, all logged against this stage.
			var changes = new ItemChangeList();
			if(_gameService.IsRemainHeartLimitedTime == false)
			{
				changes.AddItem(new DorroRa.Data.Item(ItemId.Heart, -1), LogTypeHelper.LOG_ITEM_DEC_USE_HEART_IN_STAGE(content.StageNo), content.StageNo);
			}
			foreach (var bid in content.UsingBoosterItemIds)
				if (ItemDataHelper.HasLimitedTimeItem(bid) == false)
					changes.AddItem(new DorroRa.Data.Item(bid, -1), LogTypeHelper.LOG_ITEM_DEC_USE_PREGAME_ITEM_IN_STAGE(content.StageNo), content.StageNo);
			// Runs through InvokeHandler so the charge is logged and published on its own. A
			// failure result is passed back as is.
			var result = await InvokeHandler("AddItemList", changes);
			if (!result.IsSuccess)
				return result;

			// Restarts the heart refill clock only when this play takes the player from at or
			// above the cap to below it. With a cap of 5, going from 5 hearts to 4 stamps the
			// time; going from 3 to 2 leaves it alone.
			if (heartRemains >= CommonDefine.MAX_HEART_COUNT && ItemDataHelper.GetItemCount(ItemId.Heart) < CommonDefine.MAX_HEART_COUNT)
				playerContext.last_heart_updated = DateTime.Now;

			Data.save();

			var zoneNo = ZoneDataHelper.ZoneIdToZoneNo(zone.type);
			var stageNo = StageDataHelper.StageIdToStageNo(stage.type);
			// The session's GameSeq is returned as PlaySeq. Clear, quit, retry, fail, continue and
			// in-stage item requests must echo it back.
			var playSession = _gameService.StartStageSession(zoneNo, stageNo);

			// PrevClearGrade is the stored medal as it stood before this play.
			content.ResultData = new PlayStage.Result
			{
				PlaySeq = playSession.GameSeq,
				ZoneNo = zoneNo,
				PrevClearGrade = (StageClearGrade)stage.clear_medal,
			};

            IMPService service = MPServiceFacade.Log;
            // The start log has zero score, moves and continues because play has not begun. The
            // clear, quit and fail logs later carry the real values.
            await service.Request("addStageLog", new StageLog
            {
                LogType = LogTypeHelper.LOG_GAME_STAGE_START(playSession.StageNo),
                ZoneNo = playSession.ZoneNo,
                StageNo = playSession.StageNo,
                PlayScore = 0,
                PlayStartDate = playSession.StartDate,
                ClearGrade = content.ResultData.PrevClearGrade,
                MoveCount = 0,
                ContinueCount = 0,
                TransportId = playerContext.riding_type
            });

            // One usage event is sent per booster. Stages up to 15 also send both threshold
            // events, so stage 10 sends three events per booster and stage 20 sends two.
            foreach (var bid in content.UsingBoosterItemIds)
            {
                Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
                    "UX Item Use_Times", null, null,
                    AppEventParam.New("DataId", (int)bid),
                    AppEventParam.New("StageNo", content.StageNo),
                    AppEventParam.New("ZoneNo", ZoneDataHelper.ZoneIdToZoneNo(zone.type)));
                if (this._gameService.StageSession.StageNo <= 15)
                    Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
                        "UX Item Use until Level 15_Times", null, null,
                        AppEventParam.New("DataId", (int)bid));
                if (this._gameService.StageSession.StageNo <= 30)
                    Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
                        "UX Item Use until Level 30_Times", null, null,
                        AppEventParam.New("DataId", (int)bid));
            }

            return MPServiceResult.Success(content);
		}

		private async Task<MPServiceResult> ClearStage(string json)
		{
			var content = JsonUtility.FromJson<ClearStage>(json);
			var currSession = _gameService.StageSession;

			// Having no session and having a different GameSeq fail with separate codes, so the
			// client can tell a closed session from a stale one.
			if (currSession == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionState);
			if (currSession.GameSeq != content.GameSeq)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionSequence);

			var playerContext = Data.player.active_context();

			// The zone comes from the session's ZoneNo. The stage is then resolved from the
			// session's StageNo, not from anything in the request.
			var zoneData = Data.player.GetZoneData(currSession.ZoneNo);
			if (zoneData == null)
			{
				Logger.LogError($"[GameServiceHandler] ClearStage failed due to invalid zone no({currSession.ZoneNo}); zone id({ZoneDataHelper.ZoneNoToZoneId(currSession.ZoneNo)})");
				return MPServiceResult.Fail(MPServiceResultCode.InvalidZoneNo);
			}

			// StageNo goes to a stage id, then to the table config, then to the player's own
			// record for it. A miss at either lookup gives InvalidStageNo.
			var stageId = StageDataHelper.StageNoToStageId(currSession.StageNo);

			Logger.Log($"[GameServiceHandler] ClearStage: {currSession.StageNo}, {stageId}");

			var stageConf = ZoneTable.find_stage(stageId);

			if (stageConf == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageNo);

			var stageData = zoneData.find_stage(stageConf);
			if (stageData == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageNo);

			content.ResultData.Rewards = new List<Item>();
			content.ResultData.IsFirstClear = !stageData.cleared();
			content.ResultData.PrevMedal = (StageClearGrade)stageData.clear_medal;
			// The new medal comes from this run's score measured against the stage; the previous
			// medal is the stored one.
			content.ResultData.CurrMedal = StageDataHelper.GetClearGrade(stageData, content.Score);

			var changes = new ItemChangeList();
			// A bonus heart is added only while the inventory is below the cap, so a clear never
			// pushes hearts past it.
			if (GameService.Inventory[ItemId.Heart].Count < CommonDefine.MAX_HEART_COUNT)
				changes.AddItem(new Item(ItemId.Heart, 1), LogTypeHelper.LOG_ITEM_INC_CLEAR_STAGE(currSession.StageNo), currSession.StageNo);

			// Only a first clear stamps first_cleared_date and gets rewards. The rewards depend on
			// the medal earned and go both to the response and to the change list.
			if (content.ResultData.IsFirstClear)
			{
				stageData.first_cleared_date = DateTime.Now;

				var clearRewards = StageDataHelper.GetClearRewards(stageData, content.ResultData.CurrMedal);
				foreach (var reward in clearRewards)
				{
					content.ResultData.Rewards.Add(reward.Item);
					changes.AddItem(reward.Item, LogTypeHelper.LOG_ITEM_INC_CLEAR_STAGE(currSession.StageNo), currSession.StageNo);
				}
			}

			// Star points are granted only while the player holds fewer than the current starbox
			// needs. Once enough are held, clears earn no more until the chest is opened.
			var reqStarCount = StarBoxDataHelper.GetRequiredStarCount(Data.player.active_context().curr_starbox);
			if (!ItemDataHelper.HasItem(ItemId.StarPoint, reqStarCount))
			{
				var starPointCount = StarBoxDataHelper.GetStarPointCount(content.ResultData.PrevMedal, content.ResultData.CurrMedal);
				if (starPointCount > 0)
				{
					var starPointItem = new Item(ItemId.StarPoint, starPointCount);
					// The log type tells bonus-stage star points apart from normal ones. The
					// response's RewardedStarPoint stays unset when no points are granted.
					changes.AddItem(starPointItem, StageDataHelper.IsBonusStage(stageData) ? STAR_LogType.LOG_ITEM_INC_ADD_STAR_POINT_CLEAR_BONUS_STAGE : STAR_LogType.LOG_ITEM_INC_ADD_STAR_POINT_CLEAR_STAGE, currSession.StageNo);
					content.ResultData.RewardedStarPoint = starPointCount;
				}
			}

			// Heart, rewards and star points go through in one call. If it fails, the stage record
			// below is left unchanged and the session stays open.
			var result = await InvokeHandler("AddItemList", changes);
			if (!result.IsSuccess)
				return result;

			// update stage data
			stageData.cleared_count += 1;
			// Score and medal keep the best ever result. A stored medal of 2 followed by a medal-1
			// clear stays 2, while cleared_count goes up on every clear.
			stageData.score = Mathf.Max(stageData.score, content.Score);
			stageData.clear_medal = Mathf.Max((int)content.ResultData.PrevMedal, (int)content.ResultData.CurrMedal);
			stageData.on_revision();

			zoneData.on_revision();
			Data.save();

			// Runs after the save, so the achievement helpers see the updated stage data. The
			// session is ended inside this call, after the clear log.
			await UpdateAchievement();

			return MPServiceResult.Success(content);

			// A local function so it can use the request, stage record, session and player context
			// from the enclosing handler.
			async Task UpdateAchievement()
			{
				// Read once and used as the gate for most updates below, which is why those calls
				// pass checkUpdateCondition false.
				var isUpdatePossible = GameDataHelper.IsUpdateAchievementPossible();

				if (content.ResultData.IsFirstClear)
				{
					if (isUpdatePossible && StageDataHelper.IsBonusStage(stageData))
					{
                        await HandleAchievement(
                            AchievementConditionType.ClearBonusStage,
                            c => c + 1, checkUpdateCondition: false
                        );
					}

					// On first clear, the first zone collection listing this session's zone gets
					// its status refreshed. If no collection lists the zone, nothing happens.
					var zoneCollectionConfig = ZoneCollectionTable.records.list.Where(r => r.zones.Any(s => s == ZoneDataHelper.ZoneNoToZoneId(currSession.ZoneNo))).FirstOrDefault();
					if (zoneCollectionConfig != null) ZoneDataHelper.UpdateZoneCollectionStatus(zoneCollectionConfig.type);
				}

				// ClearRequiredStage compares against the cleared StageNo with GreaterOrEquals. It
				// skips bonus stages and, unlike the block below, is not gated by
				// isUpdatePossible.
				if(!StageDataHelper.IsBonusStage(stageData))
					await HandleAchievement(
						AchievementConditionType.ClearRequiredStage, 
						c => c + 1,
						currSession.StageNo, AchievementComp.GreaterOrEquals, checkUpdateCondition: false
                    );

				if (isUpdatePossible)
				{
					// Moves left is compared for equality against each achievement's condition,
					// and matching ones are incremented by one.
					await HandleAchievement(
						AchievementConditionType.ClearStageWithRemainingMoves, 
						c => c + 1,
						content.Statistics.RemainsMoves, AchievementComp.Equals, checkUpdateCondition: false
                    );

					// The counters below add this run's statistics; a zero count still calls the
					// update, with the value unchanged.
					await HandleAchievement(
						AchievementConditionType.RemoveBlocks, 
						c => c + content.Statistics.RemovedBlockCount, 
						checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.CombineTwoRainbowBalls, 
						c => c + content.Statistics.RainbowBallx2CombineCount, 
						checkUpdateCondition: false
                    );
					// JumpCount is driven by MaxComboCount with GreaterOrEquals and counts
					// qualifying clears, adding one per clear.
					await HandleAchievement(
						AchievementConditionType.JumpCount, 
						c => c + 1,
						content.Statistics.MaxComboCount, AchievementComp.GreaterOrEquals, checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.RemoveStones, 
						c => c + content.Statistics.RemovedStoneCount, 
						checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.RemoveIces, 
						c => c + content.Statistics.RemovedIceCount, 
						checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.RemoveCages, 
						c => c + content.Statistics.RemovedCageCount, 
						checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.RemoveLava, 
						c => c + content.Statistics.RemovedLavaCount, 
						checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.RemoveFidgetSpinners, 
						c => c + content.Statistics.RemovedFidgetSpinnerCount, 
						checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.MakeRainbowBalls, 
						c => c + content.Statistics.RainbowBallMakeCount, 
						checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.MakeDartBalls, 
						c => c + content.Statistics.DartBallMakeCount, 
						checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.MakeTNTBalls, 
						c => c + content.Statistics.TNTBallMakeCount, 
						checkUpdateCondition: false
                    );
					await HandleAchievement(
						AchievementConditionType.MakeRocketBalls, 
						c => c + content.Statistics.RocketBallMakeCount, 
						checkUpdateCondition: false
                    );
				}

				// add stage log
                IMPService service = MPServiceFacade.Log;
                await service.Request("addStageLog", new StageLog
                {
                    LogType = LogTypeHelper.LOG_GAME_STAGE_CLEAR(currSession.StageNo),
                    ZoneNo = currSession.ZoneNo,
                    StageNo = currSession.StageNo,
                    PlayScore = stageData.score,
                    PlayStartDate = currSession.StartDate,
                    PlayEndDate = DateTime.Now,
                    ClearGrade = content.ResultData.CurrMedal,
                    MoveCount = content.MoveCount,
                    ContinueCount = currSession.ContinueCount,
                    TransportId = playerContext.riding_type,
                    UsedItemIds = currSession.UsedStageItemIds
                });
                
                // Must run before EndStageSession, because it is given the live session and its
                // analytics read StageNo and ZoneNo from it.
                onStageFinished(_gameService.StageSession, true);

                _gameService.EndStageSession();
			}
		}

		/// <summary>
		/// Ends a session as a quit. It checks the session and GameSeq, counts a failure on the
		/// stage record, saves, writes a quit log with the failed mission info, sends finish
		/// analytics and closes the session.
		/// </summary>
		private async Task<MPServiceResult> QuitStage(string json)
		{
			var currSession = _gameService.StageSession;
			if (currSession == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionState);
			
			var content = JsonUtility.FromJson<QuitStage>(json);
			if (_gameService.StageSession.GameSeq != content.GameSeq)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionSequence);

			var playerContext = Data.player.active_context();
			// The stage record comes from the session's StageNo; the request only supplies
			// GameSeq, moves and mission info.
			var stage = playerContext.find_stage(_gameService.StageSession.StageNo);

			stage.failed_count += 1;
			stage.on_revision();
			Data.save();
			
			IMPService service = MPServiceFacade.Log;
			await service.Request("addStageLog", new StageLog
			{
				LogType = LogTypeHelper.LOG_GAME_STAGE_QUIT(currSession.StageNo), 
				ZoneNo = currSession.ZoneNo,
				StageNo = currSession.StageNo,
				PlayScore = 0,
				PlayStartDate = currSession.StartDate,
				PlayEndDate = DateTime.Now,
				ClearGrade = StageClearGrade.NotCleared,
				MoveCount = content.MoveCount,
				ContinueCount = currSession.ContinueCount,
				TransportId = playerContext.riding_type,
				UsedItemIds = currSession.UsedStageItemIds,
				MissionInfoes = content.FailMissionInfos,
			});

			onStageFinished(_gameService.StageSession, false);
			// Ending the session after onStageFinished keeps the session readable for those
			// events.
			_gameService.EndStageSession();

			return MPServiceResult.Success(content);
		}

		/// <summary>
		/// Ends a session for a retry. It counts a failure on the stage, sends finish analytics,
		/// closes the session and saves. Unlike quit and fail, no stage log is written here.
		/// </summary>
		private async Task<MPServiceResult> RetryStage(string json)
		{
			if (_gameService.StageSession == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionState);
			
			var content = JsonUtility.FromJson<RetryStage>(json);
			if (_gameService.StageSession.GameSeq != content.GameSeq)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionSequence);

			var playerContext = Data.player.active_context();
			
			var stage = playerContext.find_stage(_gameService.StageSession.StageNo);
			stage.failed_count += 1;
			stage.on_revision();
			
			onStageFinished(_gameService.StageSession, false);
			_gameService.EndStageSession();
			Data.save();

			return MPServiceResult.Success(content);
		}
		
		/// <summary>
		/// Ends a session as a loss. It counts a failure, writes a fail or quit log, sends finish
		/// and failure app events, then closes the session and saves.
		/// </summary>
		private async Task<MPServiceResult> FailStage(string json)
		{
			var currSession = _gameService.StageSession;
			if (currSession == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionState);
			
			var content = JsonUtility.FromJson<FailStage>(json);
			if (_gameService.StageSession.GameSeq != content.GameSeq)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionSequence);

			var playerContext = Data.player.active_context();
			var stage = playerContext.find_stage(_gameService.StageSession.StageNo);
			stage.failed_count += 1;
			stage.on_revision();

			var logType = LogTypeHelper.LOG_GAME_STAGE_FAIL(currSession.StageNo);
			// A give-up uses the quit log type, so it is recorded the same way QuitStage records a
			// quit.
			if (content.IsGiveup)
			{
				logType = LogTypeHelper.LOG_GAME_STAGE_QUIT(currSession.StageNo);
			}
			
			IMPService service = MPServiceFacade.Log;
			await service.Request("addStageLog", new StageLog
			{
				LogType = logType, 
				ZoneNo = currSession.ZoneNo,
				StageNo = currSession.StageNo,
				PlayScore = 0,
				PlayStartDate = currSession.StartDate,
				PlayEndDate = DateTime.Now,
				ClearGrade = StageClearGrade.NotCleared,
				MoveCount = content.MoveCount,
				ContinueCount = currSession.ContinueCount,
				TransportId = playerContext.riding_type,
				UsedItemIds = currSession.UsedStageItemIds,
				MissionInfoes = content.FailMissionInfos,
			});

			onStageFinished(_gameService.StageSession, false);

			Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
				"UX Level Fail_Lv", $"StageFailed_{_gameService.StageSession.StageNo}", null,
				AppEventParam.New("StageNo", _gameService.StageSession.StageNo),
				AppEventParam.New("ZoneNo", _gameService.StageSession.ZoneNo));
			// This early-player event uses days since first_login_time; less than one elapsed day
			// means the first day.
			if (GameDataHelper.GetElapsedDays(playerContext.first_login_time) < 1)
			{
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
					"UX Level Fail within 1 day_Times", null, null,
					AppEventParam.New("StageNo", _gameService.StageSession.StageNo),
					AppEventParam.New("ZoneNo", _gameService.StageSession.ZoneNo));
			}

			_gameService.EndStageSession();
			Data.save();

			return MPServiceResult.Success(content);
		}
		
		/// <summary>
		/// Offers a continue. It requires an open session, a matching GameSeq and the client's
		/// ContinueCount equal to the session's, which catches stale or repeated offers. It picks
		/// the goods for the next continue and decrements free_continue. It does not change
		/// ContinueCount; BuyStageContinue does.
		/// </summary>
		private async Task<MPServiceResult> EnterStageContinue(string json)
		{
			if (_gameService.StageSession == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionState);

			var content = JsonUtility.FromJson<EnterStageContinue>(json);
			if (_gameService.StageSession.GameSeq != content.GameSeq)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionSequence);

			if (_gameService.StageSession.ContinueCount != content.ContinueCount)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageContinueSequence);

			// The goods id is 233000 plus the continue number, clamped to 1..4. ContinueCount 0
			// gives 233001, 2 gives 233003, and 3 or more give 233004.
			var goodsId = 233000 + Mathf.Clamp(_gameService.StageSession.ContinueCount + 1, 1, 4);
			var goodsConfig = GoodsTable.find(goodsId);

			var playerContext = Data.player.active_context();
			// free_continue drops on every offer whether or not a continue is bought, and stops at
			// 0. The response's IsFreeContinue comes from the session's FreeContinueAvailable, not
			// from this counter.
			playerContext.free_continue = Mathf.Max(0, playerContext.free_continue - 1);
			Data.save();
			
			content.ResultData.IsFreeContinue = _gameService.StageSession.FreeContinueAvailable;
			content.ResultData.GoodsId = goodsConfig.type;
			content.ResultData.Payments = GoodsDataHelper.GetPayments(goodsConfig).ToList();
			content.ResultData.Goods = goodsConfig.items.Select(GameDataHelper.ToStageContinueGoods).ToList();

			return MPServiceResult.Success(content);
		}
		
		/// <summary>
		/// Buys a continue with the goods id the client sends. Unless the session has a free
		/// continue, it charges the goods' first payment, charged units first, and writes purchase
		/// and use logs. It then raises the session's ContinueCount and returns the goods granted.
		/// </summary>
		private async Task<MPServiceResult> BuyStageContinue(string json)
		{
			if (_gameService.StageSession == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionState);

			var content = JsonUtility.FromJson<BuyStageContinue>(json);
			if (_gameService.StageSession.GameSeq != content.GameSeq)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionSequence);

			var currSession = _gameService.StageSession;
			var goodsConfig = GoodsTable.find(content.GoodsId);
			var playerContext = Data.player.active_context();

			if (!currSession.FreeContinueAvailable)
			{
				// Only the first payment option of the goods is checked and charged.
				var payment = GoodsDataHelper.GetPayments(goodsConfig).FirstOrDefault();
				if (!ItemDataHelper.HasItem(payment.Payment.Id, payment.Payment.Count))
					return MPServiceResult.Fail(MPServiceResultCode.NotEnoughItem);

				var paymentItemInfo = GameService.Inventory[payment.Payment.Id];
				// Charged units are spent first. A cost of 10 with 4 charged held gives 4 charged
				// and 6 free; with 15 charged held it gives 10 charged and 0 free.
				var chargedRemains = Mathf.Min(paymentItemInfo.ChargedCount, payment.Payment.Count);
				var freeRemains = Mathf.Max(0, payment.Payment.Count - chargedRemains);

				var result2 = await InvokeHandler("AddItem", new ItemChange
				{
					Item = new Item(payment.Payment.Id, -freeRemains, -chargedRemains),
					LogType = LogTypeHelper.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_IN_STAGE(currSession.StageNo, currSession.ContinueCount + 1),
					StageNo = currSession.StageNo
				});

				// The logged continue counts as free only if more free than charged units paid for
				// it. 6 free and 4 charged logs free; 5 and 5 logs charged.
				int freeCount = freeRemains > chargedRemains ? 1 : 0;
				int chargedCount = freeRemains > chargedRemains ? 0 : 1;
				
                IMPService service1 = MPServiceFacade.Log;
                // Two item logs record one continue gained and then one used, with the goods id
                // cast to ItemId.
                await service1.Request("addItemLog", new ItemLog
                {
                    LogType = LogTypeHelper.LOG_ITEM_INC_BUY_STAGE_CONTINUE(currSession.StageNo), 
                    LogDate = DateTime.Now, 
                    ItemId = (ItemId)content.GoodsId,
                    BeforeFreeCount = 0, 
                    BeforeChargedCount = 0, 
                    AfterFreeCount = freeCount, 
                    AfterChargedCount = chargedCount,
                    StageNo = currSession.StageNo
                });

                IMPService service2 = MPServiceFacade.Log;
                await service2.Request<ItemLog>("addItemLog", new ItemLog
                {
                    LogType = LogTypeHelper.LOG_ITEM_DEC_USE_STAGE_CONTINUE(currSession.StageNo), 
                    LogDate = DateTime.Now, 
                    ItemId = (ItemId)content.GoodsId,
                    BeforeFreeCount = freeCount, 
                    BeforeChargedCount = chargedCount,
					AfterFreeCount = 0, 
                    AfterChargedCount = 0,
					StageNo = currSession.StageNo
                });

				// The charge result is checked only after both logs are written. A failure returns
				// here without raising ContinueCount.
				if (!result2.IsSuccess)
					return result2;
			}

			// Raised for free and paid continues alike, so the next EnterStageContinue must send
			// the new count.
			currSession.ContinueCount += 1;
			
			content.ResultData.Goods = goodsConfig.items.Select(GameDataHelper.ToStageContinueGoods).ToList();
			
			// A player on their first day is inside both windows and sends both cohort events.
			if (GameDataHelper.GetElapsedDaysFromFirstLogin() < 1)
			{
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
					"COHORT_Continue Purchase User within 1 Day", "COHORT_Continue_Bought_Day1", null);
			}
			if (GameDataHelper.GetElapsedDaysFromFirstLogin() < 3)
			{
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
					"COHORT_Continue Purchase User within 3 Day", "COHORT_Continue_Bought_Day3", null);
			}

			Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("buy continue", true);

			return MPServiceResult.Success(content);
		}
		
		/// <summary>
		/// Spends one in-stage item. It checks the session and GameSeq and that at least one item
		/// is owned, records the id in the session's used list, deducts the item through AddItem
		/// and sends usage app events.
		/// </summary>
		private async Task<MPServiceResult> UseStageItem(string json)
		{
			if (_gameService.StageSession == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionState);

			var content = JsonUtility.FromJson<UseStageItem>(json);
			if (_gameService.StageSession.GameSeq != content.GameSeq)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidStageSessionSequence);

			if (!ItemDataHelper.HasItem(content.UsingItemId, 1))
				return MPServiceResult.Fail(MPServiceResultCode.NotEnoughIngameItem);
			
			// This list later goes into the clear, quit and fail stage logs as UsedItemIds.
			_gameService.StageSession.UsedStageItemIds.Add(content.UsingItemId);
			
			var result = await InvokeHandler("AddItem", new ItemChange
			{
				Item = new Item(content.UsingItemId, -1),
				LogType = LogTypeHelper.LOG_ITEM_DEC_USE_INGAME_ITEM_IN_STAGE(_gameService.StageSession.StageNo),
				StageNo = _gameService.StageSession.StageNo
			});
			if (!result.IsSuccess)
				return result;

			Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
				"UX Item Use_Times", null, null,
				AppEventParam.New("DataId", (int)content.UsingItemId),
				AppEventParam.New("StageNo", _gameService.StageSession.StageNo),
				AppEventParam.New("ZoneNo", _gameService.StageSession.ZoneNo));
			// As in PlayStage, stages up to 15 send both threshold events.
			if (this._gameService.StageSession.StageNo <= 15)
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
					"UX Item Use until Level 15_Times", null, null,
					AppEventParam.New("DataId", (int)content.UsingItemId));
			if (this._gameService.StageSession.StageNo <= 30)
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
					"UX Item Use until Level 30_Times", null, null,
					AppEventParam.New("DataId", (int)content.UsingItemId));

			return MPServiceResult.Success(content);
		}
		
		/// <summary>
		/// Applies one item change, positive or negative, and logs it. A limited-time id extends
		/// the matching item's free-use end time; any other id changes its free and charged counts.
		/// It saves and returns the item's resulting state.
		/// </summary>
		private async Task<MPServiceResult> AddItem(string json)
		{
			var content = JsonUtility.FromJson<ItemChange>(json);

			// The count is negated so a deduction of 3 requires holding 3. The same check runs for
			// gains, with a negative amount.
			if (!ItemDataHelper.HasItem(content.Item.Id, -content.Item.Count))
				return MPServiceResult.Fail(MPServiceResultCode.NotEnoughItem);

			Repository.Item itemData = new Repository.Item();
			
			// A limited-time id stands for time on an underlying item; TimeLimitedItemId gives
			// that item, and None means there is no mapping.
			if (content.Item.Id.IsLimitedTimeItem())
			{
				var itemId = content.Item.Id.TimeLimitedItemId();
				if (itemId == ItemId.None)
					return MPServiceResult.Fail(MPServiceResultCode.InvalidItemId);

				var item = ItemDataHelper.GetItemData(itemId);
				// With no end time or an expired one, time runs from now; otherwise it extends the
				// current end. With 30 minutes per unit and Count 2, an end 10 minutes ahead moves
				// 60 minutes later, 70 minutes from now.
				if (item.free_end_date == null || item.free_end_date < DateTime.Now)
				{
					item.free_end_date = DateTime.Now.AddMinutes(content.Item.Id.FreeTimeMinutes() * content.Item.Count);
				}
				else
				{
					item.free_end_date = item.free_end_date.Value.AddMinutes(content.Item.Id.FreeTimeMinutes() * content.Item.Count);
				}
				
				item.on_revision();
				itemData = item;
				
				// The first log records the time-limited item gained; the second, below, records
				// it as used at once, so its counts go back to 0.
				await MPServiceFacade.Log.Request("addItemLog", new ItemLog
				{
					LogType = content.LogType,
					LogDate = DateTime.Now,
					ItemId = content.Item.Id,
					BeforeFreeCount = 0,
					BeforeChargedCount = 0,
					AfterFreeCount = content.Item.FreeCount,
					AfterChargedCount = content.Item.ChargedCount,
					StageNo = content.StageNo
				});

				var logType = STAR_LogType.LOG_ITEM_DEC_USE_TIME_LIMITED_PREGAME_ITEM;
				// The use log type is the pregame one unless the underlying item is Heart.
				if (itemId == ItemId.Heart) { logType = STAR_LogType.LOG_ITEM_DEC_USE_TIME_LIMITED_HEART; }
				
                await MPServiceFacade.Log.Request("addItemLog", new ItemLog
                {
                    LogType = logType, 
                    LogDate = DateTime.Now, 
                    ItemId = content.Item.Id,
                    BeforeFreeCount = content.Item.FreeCount, 
                    BeforeChargedCount = content.Item.ChargedCount, 
                    AfterFreeCount = 0, 
                    AfterChargedCount = 0,
                    StageNo = content.StageNo
                });
			}
			else
			{
				itemData = ItemDataHelper.GetItemData(content.Item.Id);
				// Counts are captured before the change for the before/after item log.
				var beforeFreeCount = itemData.free_count;
				var beforeChargedCount = itemData.charged_count;

				var result = ItemDataHelper.ChangeItemCount(content.Item);
				// A false result from ChangeItemCount fails with NotEnoughItem, and the save below
				// is skipped.
				if (!result)
					return MPServiceResult.Fail(MPServiceResultCode.NotEnoughItem);

				// The after-state is read again from the repository, not worked out from the
				// request.
				var afterItem = GameDataHelper.ToItem(ItemDataHelper.GetItemData(content.Item.Id));

                await MPServiceFacade.Log.Request("addItemLog", new ItemLog
                {
                    LogType = content.LogType, 
                    LogDate = DateTime.Now, 
                    ItemId = content.Item.Id,
                    BeforeFreeCount = beforeFreeCount, 
                    BeforeChargedCount = beforeChargedCount, 
                    AfterFreeCount = afterItem.FreeCount,
                    AfterChargedCount = afterItem.ChargedCount,
                    StageNo = content.StageNo
                });
			}

			// Both branches save once here, after their logs are written.
			Data.save();
			return MPServiceResult.Success(GameDataHelper.ToItem(itemData));
		}

		/// <summary>
		/// Applies a list of item changes in order, each through InvokeHandler("AddItem"), and
		/// stops at the first failure, returning that result. Entries applied before a failure were
		/// already saved by their own AddItem and stay in place. Then every limited-time entry gets
		/// one more end-of-use log, and the list is returned.
		/// </summary>
		private async Task<MPServiceResult> AddItemList(string json)
		{
			var content = JsonUtility.FromJson<ItemChangeList>(json);

			foreach (var item in content.List)
			{
				var result = await InvokeHandler("AddItem", item);
				if (!result.IsSuccess)
					return result;
			}

			foreach (var item in content.List)
			{
				var itemData = ItemDataHelper.GetItemData(item.Item.Id);
                STAR_LogType logType = item.LogType;
                if (item.Item.Id.IsLimitedTimeItem())
                {
                    var timeLimitedItemId = item.Item.Id.TimeLimitedItemId();
                    // The log type defaults to the pregame end-of-use type, switches to the
                    // in-game one while the packet service has no validated sync, and becomes the
                    // heart type for hearts no matter which came before.
                    logType = StarEventsHelper.LOG_ITEM_END_PREGAME_ITEM_USE(timeLimitedItemId);
                    if (!MPServiceFacade.Packet.HasValidatedSync)
                        logType = StarEventsHelper.LOG_ITEM_END_INGAME_ITEM_USE(timeLimitedItemId);
                    if (timeLimitedItemId == ItemId.Heart)
                        logType = STAR_LogType.LOG_ITEM_DEC_USE_TIME_LIMITED_HEART;
                    IMPService service = MPServiceFacade.Log;
                    await service.Request("addItemLog", new ItemLog
                    {
						LogType = logType,
						LogDate = DateTime.Now, 
                        ItemId = timeLimitedItemId, 
                        BeforeFreeCount = item.Item.FreeCount,
						BeforeChargedCount = item.Item.ChargedCount, 
                        AfterFreeCount = 0,
                        AfterChargedCount = 0,
                        StageNo = item.StageNo, 
                    });
                }
            }
			
			Data.save();
			return MPServiceResult.Success(content);
		}

		/// <summary>
		/// Buys goods with a chosen currency. It finds the goods and the price entry for the pay
		/// item, checks the balance, and charges the price. It grants the charged or free version
		/// of the goods depending on how much charged currency paid. It then sends cohort and
		/// purchase analytics.
		/// </summary>
		private async Task<MPServiceResult> BuyItem(string json)
		{
			var content = JsonUtility.FromJson<BuyItem>(json);

			var goods = GoodsTable.find(content.GoodsId);
			if (goods == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidProductId);

			// The price list is searched for the entry whose type equals the pay item id; a
			// currency the goods does not accept fails with InvalidBuyItemId.
			var payItem = goods.price.FirstOrDefault(s => s.type == (int)content.PayItemId);
			if (payItem == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidBuyItemId);

			// The price is the first value of that entry, rounded to an int.
			var itemRequired = Mathf.RoundToInt(payItem.get_value(0));
			var inventory = GameService.Inventory[content.PayItemId];
			if (inventory.Count < itemRequired)
				return MPServiceResult.Fail(MPServiceResultCode.NotEnoughItem);

			// This shows how much of the price will come from charged units, the same
			// charged-first rule as BuyStageContinue.
			var chargedPayItemConsume = Mathf.Min(inventory.ChargedCount, itemRequired);

			var changes = new ItemChangeList();
			changes.AddItem(new Item(content.PayItemId, -itemRequired), content.PayItemLogType, content.StageNo);
			// The goods are granted as charged only if charged units pay more than half the price.
			// With a price of 10, 6 charged gives charged goods and 5 charged gives free goods.
			if(chargedPayItemConsume > itemRequired * 0.5f)
				changes.AddItem(goods.items.Select(GameDataHelper.ToChargedItem), content.LogType, content.StageNo);
			else
				changes.AddItem(goods.items.Select(GameDataHelper.ToFreeItem), content.LogType, content.StageNo);

			var result = await InvokeHandler("AddItemList", changes);
			if (!result.IsSuccess)
				return result;

			// The response lists the goods' plain items, not the charged or free versions actually
			// granted.
			content.ResultData.Items = goods.items.Select(GameDataHelper.ToItem).ToList();
			// products and productIds are lazy, so each check below runs the conversion again.
			var products = goods.items.Select(GameDataHelper.ToItem);
			var productIds = products.Select(i => i.Id);
			
			// Cohort events apply only to coin purchases. Each booster category is checked on its
			// own, so a pack with two categories sends the same booster event twice.
			if (GameDataHelper.GetElapsedDaysFromFirstLogin() < 1 && 
			    content.PayItemId == ItemId.Coin)
			{
				if (productIds.Contains(ItemId.Heart))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Heart User within 1 Day", null, null);
				}

				if (productIds.Any(i => i.CategoryOf() == ItemCategory.BoosterLineBomb))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Booster User within 1 Day", null, null);
				}				
				if (productIds.Any(i => i.CategoryOf() == ItemCategory.BoosterLineStar))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Booster User within 1 Day", null, null);
				}
				if (productIds.Any(i => i.CategoryOf() == ItemCategory.BoosterRainbow))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Booster User within 1 Day", null, null);
				}
				
				if (productIds.Any(i => i == ItemId.InGameMagicBomb))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Ingame Item User within 1 Day", null, null);
				}
				if (productIds.Any(i => i == ItemId.InGameRayGun))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Ingame Item User within 1 Day", null, null);
				}
				if (productIds.Any(i => i == ItemId.InGameTransporter))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Ingame Item User within 1 Day", null, null);
				}
			}
			
			if (GameDataHelper.GetElapsedDaysFromFirstLogin() < 3 && 
			    content.PayItemId == ItemId.Coin)
			{
				if (productIds.Contains(ItemId.Heart))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Heart User within 3 Day", null, null);
				}

				if (productIds.Any(i => i.CategoryOf() == ItemCategory.BoosterLineBomb))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Booster User within 3 Day", null, null);
				}				
				if (productIds.Any(i => i.CategoryOf() == ItemCategory.BoosterLineStar))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Booster User within 3 Day", null, null);
				}
				if (productIds.Any(i => i.CategoryOf() == ItemCategory.BoosterRainbow))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Booster User within 3 Day", null, null);
				}
				
				if (productIds.Any(i => i == ItemId.InGameMagicBomb))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Ingame Item User within 3 Day", null, null);
				}
				if (productIds.Any(i => i == ItemId.InGameRayGun))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Ingame Item User within 3 Day", null, null);
				}
				if (productIds.Any(i => i == ItemId.InGameTransporter))
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Buy Ingame Item User within 3 Day", null, null);
				}
			}

			// Any coin purchase reports the coins spent as the event's value.
			if (content.PayItemId == ItemId.Coin)
			{
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
					"Consume coin for purchasing item", null, itemRequired);
			}

			// These go to a second analytics channel for any currency. As above, one purchase can
			// send "buy items" several times.
			if (productIds.Contains(ItemId.Heart))
			{
				Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("buy heart");
			}
			
			if (productIds.Any(i => i.CategoryOf() == ItemCategory.BoosterLineBomb))
			{
				Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("buy items", true);
			}				
			if (productIds.Any(i => i.CategoryOf() == ItemCategory.BoosterLineStar))
			{
				Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("buy items", true);
			}
			if (productIds.Any(i => i.CategoryOf() == ItemCategory.BoosterRainbow))
			{
				Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("buy items", true);
			}
				
			if (productIds.Any(i => i == ItemId.InGameMagicBomb))
			{
				Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("buy items", true);
			}
			if (productIds.Any(i => i == ItemId.InGameRayGun))
			{
				Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("buy items", true);
			}
			if (productIds.Any(i => i == ItemId.InGameTransporter))
			{
				Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("buy items", true);
			}

			return MPServiceResult.Success(content);
		}

		/// <summary>
		/// Opens a zone. The zone must exist and be closed, and the previous zone, if it exists,
		/// must have every non-bonus stage cleared with a medal. It marks the zone open, saves,
		/// sends app events and asks the network service to sync zones and stages.
		/// </summary>
		private async Task<MPServiceResult> OpenZone(string json)
		{
			var content = JsonUtility.FromJson<OpenZone>(json);
			var playerContext = GameDataHelper.GetActiveContext();
			if (playerContext == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext);

			var newZone = playerContext.find_zone(content.ZoneNo);
			if (newZone == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidZoneNo);
			if (newZone.is_opened == true)
				return MPServiceResult.Fail(MPServiceResultCode.AlreadyOpenedZone);

			var oldZone = playerContext.find_zone(content.ZoneNo - 1);
			// ZoneNo minus one is taken as the previous zone. When it does not exist, as before
			// the first zone, there is no completion check; bonus stages never block opening.
			if(oldZone != null && oldZone.stages.Where(s => !StageDataHelper.IsBonusStage(s)).Where(s => s.clear_medal == 0).Any())
				return MPServiceResult.Fail(MPServiceResultCode.ZoneNotCompleted);
			
			newZone.is_opened = true;
			newZone.open_date = DateTime.Now;
			newZone.on_revision();
			Data.save();
			
			Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
				"Funnel Chapter Enter_Ch", $"ZoneEnter_{content.ZoneNo}", null,
				AppEventParam.New("ZoneNo", content.ZoneNo));

			if (content.ZoneNo == 3)
			{
				if (GameDataHelper.GetElapsedDaysFromFirstLogin() < 1)
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Zone 3 Entered User within 1 day", null, null);
				}
				
				if (GameDataHelper.GetElapsedDaysFromFirstLogin() < 3)
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Zone 3 Entered User within 3 day", null, null);
				}
			}

			// Zones 2 through 5 inclusive send a chapter event named with the zone number.
			if (2 <= content.ZoneNo && content.ZoneNo <= 5)
			{
				Singleton<ObservableNetworkClient>.Instance.SendEventToSingular($"Enter chapter. {content.ZoneNo}");
			}

			// The last stage result is cleared before the sync. If the remote sync fails, the
			// current zone and stage are recomputed locally instead, and the request still
			// succeeds.
			MPServiceFacade.Game.LastStagePlayResult = null;
			var result = await MPServiceFacade.Network.Request<DataSync>("SyncZoneAndStages", new DataSync
			{
				ForceToServer = false
			});
			if(!result.IsSuccess) {
				Singleton<UserManager>.Instance.userData.SyncCurrentZoneStage();
			}

			return MPServiceResult.Success(content);
		}

		/// <summary>
		/// Opens the current star chest. It needs at least the starbox's required star points. It
		/// spends them and grants the starbox's rewards in one AddItemList call, then moves to the
		/// next starbox and resyncs the star-point cap. It returns star points before and after,
		/// and sends lobby or clear events.
		/// </summary>
		private async Task<MPServiceResult> OpenStarChest(string json)
		{
			var content = JsonUtility.FromJson<OpenStarChest>(json);
			var playerContext = GameDataHelper.GetActiveContext();
			if (playerContext == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext);

			// The chest sequence and requirement are read before the starbox advances, so the
			// events describe the chest just opened.
			var chestSeq = StarBoxDataHelper.GetStarChestSeq(playerContext.curr_starbox);
			var prevStarPoint = ItemDataHelper.GetItemCount(ItemId.StarPoint);
			var reqStarCount = StarBoxDataHelper.GetRequiredStarCount(playerContext.curr_starbox);
			if (prevStarPoint < reqStarCount)
				return MPServiceResult.Fail(MPServiceResultCode.NotEnoughItem);

			content.ResultData = new OpenStarChest.Result();
			content.ResultData.OpenedStarBoxNo = playerContext.curr_starbox;
			content.ResultData.RewardItems = StarBoxDataHelper.GetStarBoxRewards(playerContext.curr_starbox).ToList();

			var stageNo = GameDataHelper.GetCurrentStageNo();

			var changes = new ItemChangeList();
			changes.AddItem(new Item(ItemId.StarPoint, -reqStarCount), STAR_LogType.LOG_ITEM_DEC_USE_STAR_POINT, stageNo);
			changes.AddItem(content.ResultData.RewardItems, STAR_LogType.LOG_ITEM_INC_MAIL_STAR_BOX_REWARD, stageNo);
			var result = await InvokeHandler("AddItemList", changes);
			if (!result.IsSuccess)
				return result;

			// When there is no next starbox, the current one stays.
			playerContext.curr_starbox = StarBoxDataHelper.GetNextStarBoxId(playerContext.curr_starbox) ?? playerContext.curr_starbox;

			// Called after the starbox changes so the star-point cap follows the new requirement.
			GameService.Inventory.SyncMaxStarPoint();

			Data.save();

			content.ResultData.PrevStarPoint = prevStarPoint;
			content.ResultData.CurrStarPoint = ItemDataHelper.GetItemCount(ItemId.StarPoint);

			if (content.OpenInLobby){
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
					"UX StarChest Open_Lobby", null, null,
					AppEventParam.New("StarChestSeq", chestSeq));
				if (chestSeq == 2){
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
						"UX StarChest 2nd Open_Lobby", null, null
					);
				}
			}
			else
			{
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
					"UX StarChest Open_Clear", null, null,
					AppEventParam.New("StarChestSeq", chestSeq));
				if (chestSeq == 2){
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
						"UX StarChest 2nd Open_Clear", null, null
					);
				}
			}

            // Uses the default checkUpdateCondition true, so the OpenStarChest count does not move
            // while updates are not possible.
            HandleAchievement(
                AchievementConditionType.OpenStarChest, 
                c => c+1
            );
			
			return MPServiceResult.Success(content);
		}
		
		/// <summary>
		/// Grants an achievement's reward items. The achievement must exist, have a descriptor, be
		/// achieved and not already have its reward received. Each car_reward id becomes one item
		/// of count 1. Achievement and inventory sync requests follow; their results are not
		/// checked.
		/// </summary>
		private async Task<MPServiceResult> ReceiveAchievementReward(string json)
		{
			var content = JsonUtility.FromJson<ReceiveAchievementReward>(json);
			var playerContext = GameDataHelper.GetActiveContext();
			if (playerContext == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext);

			var achievement = AchievementDataHelper.GetAchievementReward(content.AchievementId);
			if (achievement == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidAchievementType);

			var descriptor = achievement.descriptor();
			if (descriptor == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidAchievementType);

			if (achievement.is_achieved == false)
				return MPServiceResult.Fail(MPServiceResultCode.NotAchieved);

			if (AchievementDataHelper.IsRewardReceived(content.AchievementId))
				return MPServiceResult.Fail(MPServiceResultCode.AlreadyReceivedReward);

			var changes = new ItemChangeList();
			changes.AddItem(descriptor.car_reward.Select(i => new Item((ItemId)i, 1)), STAR_LogType.LOG_ITEM_INC_ADD_ACHIEVE_REWARD, Singleton<UserManager>.Instance.userData.CurrentStageNo);
			var result = await InvokeHandler("AddItemList", changes);
			if (!result.IsSuccess)
				return result;

			// The response lists the items granted, taken from the change list.
			content.Result.Rewards = changes.List.Select(a => a.Item).ToList();
			await MPServiceFacade.Network.Request<DataSync>("SyncAchievement", new DataSync
			{
				ForceToServer = false
			});
			await MPServiceFacade.Network.Request<DataSync>("SyncItemInven", new DataSync
			{
				ForceToServer = false
			});

			return MPServiceResult.Success(content);
		}

		/// <summary>
		/// Updates every unrewarded achievement with this condition type whose condition passes.
		/// evaluator maps the stored value to the new one. Always returns the default (success); callers only await
		/// it.
		/// </summary>
		public static async Task<MPServiceResult> HandleAchievement(
			AchievementConditionType condition,
			Func<int, int> evaluator,
			int? currValue = 0,
			AchievementComp comp = AchievementComp.Always,
			bool checkUpdateCondition = true)
		{
			// The early return gives the same default result as a full run, so callers cannot tell
			// a skipped update from a completed one.
			if (checkUpdateCondition && !GameDataHelper.IsUpdateAchievementPossible())
				return default(MPServiceResult);

			// Picks achievements that have any condition of this type; each still passes the
			// checks below on its own.
			var rewards = AchievementDataHelper.GetAchievements(r => r.condition.Any(s => s.type == (int)condition));
			foreach (var reward in rewards)
			{
				var alreadyRewarded = AchievementDataHelper.IsRewardReceived(reward.descriptor().id);
				if (alreadyRewarded)
					continue;

				// Eligibility comes from comparing currValue with the achievement's condition
				// using comp; with the default Always comparison, the value does not limit which
				// achievements are updated.
				var satisfies = AchievementDataHelper.CheckAchievementCondition(reward, condition, currValue, comp);
				if (!satisfies)
					continue;

				// The evaluator gets the achievement's stored current value and returns the new
				// one, such as c => c + 1.
				var achievementValue = evaluator(reward.current);
				var result = AchievementDataHelper.UpdateAchievement(reward.descriptor().id, achievementValue);
				// The loop skips to the next achievement when the update succeeded, unless the
				// achievement was not marked achieved and now checks as achieved. The notification
				// below runs on that fresh achievement, or when UpdateAchievement returns false.
				if (result && !(reward.is_achieved == false && AchievementDataHelper.CheckAchievementAchieved(reward)))
					continue;

				// The notification id is the descriptor id plus one, with the stage taken from
				// user data.
				var request = new GameService.AchievementAchievedNotiArgs { AchievementId = reward.descriptor().id+1, StageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo };
				// A notification goes out only if the achieved-notification handler already holds
				// a request for that id.
				var hasRequest = Singleton<GameService>.Instance._notiAchievementAchievedHandler.HasRequest(request.AchievementId);
				if (hasRequest)
				{
					// This one achievement id goes through IapInteractor's event publishing when
					// that singleton exists, with a receiver that calls the same one-time
					// notification; every other case calls it directly.
					if(reward.descriptor().id == ((AchievementId)450801).id() && Singleton<IapInteractor>.IsCreated) {
						var receiver = new IapInteractor.AchievementAchievedNotiReceiver((c, i) => { Singleton<GameService>.Instance.NotiAchievementAchievedOnce(c, i); return Task.CompletedTask; });
						var arg = new IapInteractor.EventData(IapInteractor.EventType.NotiAchievementAchieved, request.StageNo, request);
						Singleton<IapInteractor>.Instance.Publish(receiver, arg);
					} else {
						Singleton<GameService>.Instance.NotiAchievementAchievedOnce(request);
					}
				}
			}
			return default(MPServiceResult);
		}

		private async Task<MPServiceResult> ChangeRepoTransport(string json)
		{
			var content = JsonUtility.FromJson<ChangeRepoTransport>(json);

			// The id 140000 is accepted without a CarTable lookup; any other id must be in
			// CarTable.
			if (content.transportId != 140000 && CarTable.find(content.transportId) == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidTransportId);

			// The mounted transport info is refreshed right after the change, and then saved.
			Data.player.ride_car(content.transportId);
			Singleton<GameService>.Instance.UpdateMountTransportInfo();
			Data.save();
			return MPServiceResult.Success(content);
		}
		
		/// <summary>
		/// Claims a mail's attachment. The mail must exist, be unexpired unless kept forever, and
		/// not be received yet. A non-empty attachment is added through AddItem; then the receive
		/// date is stamped and saved.
		/// </summary>
		private async Task<MPServiceResult> ReceiveMail(string json)
		{
			var content = JsonUtility.FromJson<ReceiveMail>(json);
			if (!Data.player.received_mails.Any(m => m.id == content.Guid))
			{
				return MPServiceResult.Fail(MPServiceResultCode.InvalidMailId);
			}
			
			// Cannot be null here, because the Any check above already found a mail with this id.
			var mail = Data.player.received_mails.FirstOrDefault(m => m.id == content.Guid);
			if (mail.keep_infinite == 0 && mail.expire_date < DateTime.Now)
			{
				return MPServiceResult.Fail(MPServiceResultCode.MailExpired);
			}
			// A mail whose receive date is already set has been received.
			if (mail.is_received)
			{
				return MPServiceResult.Fail(MPServiceResultCode.AlreadyReceivedReward);
			}

			var attachedItem = new ItemChange
			{
				Item = new Item((ItemId)mail.item_type, mail.item_count),
				LogType = STAR_LogType.LOG_ITEM_INC_MAIL_ADMIN,
				StageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo
			};
			// A mail with no item is still marked received, with no ReceivedItem in the result.
			if (attachedItem.Item.Id != ItemId.None)
			{
				var addItemResult = await InvokeHandler("AddItem", attachedItem);
				if (!addItemResult.IsSuccess)
					return addItemResult;

				content.Result.ReceivedItem = attachedItem.Item;
			}

			// Stamped only after the item is granted, so a failed AddItem leaves the mail
			// claimable.
			mail.recv_date = DateTime.Now;
			Data.save();
			
			return MPServiceResult.Success(content);
		}

		/// <summary>
		/// Appends a mail built from the request and saves it. There is no check for duplicates.
		/// Free and charged attachment counts and the kept-forever flag, stored as 0 or 1, are
		/// copied as sent.
		/// </summary>
		private async Task<MPServiceResult> AddMail(string json)
		{
			var content = JsonUtility.FromJson<AddMail>(json);

			Data.player.received_mails.Add(new Repository.Mail
			{
				from = content.Sender,
				to = content.Receiver,
				mail_type = (int)content.MailType,
				msg = content.Message,
				item_type = (int)content.AttachedItem.Id,
				item_free_count = content.AttachedItem.FreeCount,
				item_charged_count = content.AttachedItem.ChargedCount,
				sent_date = content.SentDate,
				expire_date = content.ExpireDate,
				recv_date = content.ReceivedDate,
				keep_infinite = content.KeepInfinitely ? 1 : 0,
			});
			
			Data.save();
			return MPServiceResult.Success(content);
		}

		/// <summary>
		/// Pays out a zone collection once. It checks the active context, the collection config and
		/// the player's record for it, and refuses if already rewarded. It grants the rewards,
		/// marks the record rewarded and saves, then sends app events.
		/// </summary>
		private async Task<MPServiceResult> ZoneCollectionReward(string json)
		{
			var content = JsonUtility.FromJson<ZoneCollectionReward>(json);

			var playerContext = GameDataHelper.GetActiveContext();
			if (playerContext == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext);

			var collection = ZoneCollectionTable.find(content.collectionID);
			if (collection == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidZoneCollectionType);

			var collectionData = playerContext.find_collection(collection);
			if(collectionData == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidZoneCollectionType);

			if (collectionData.is_rewarded)
				return MPServiceResult.Fail(MPServiceResultCode.AlreadyReceivedZoneCollectionReward);

			var changes = new ItemChangeList();
			// Rewards are logged as constellation collection mail, tied to the current stage.
			changes.AddItem(collection.rewards.Select(GameDataHelper.ToItem), STAR_LogType.LOG_ITEM_INC_MAIL_CONSTELLATION_COLLECTION, Singleton<UserManager>.Instance.userData.CurrentStageNo);
			var result = await InvokeHandler("AddItemList", changes);
			if (!result.IsSuccess)
				return result;

			content.Rewards = changes.List.Select(a => a.Item).ToList();

			// Setting the flag and calling onRewardReceived only when not yet rewarded keeps the
			// callback to once per collection.
			if (!collectionData.is_rewarded)
			{
				collectionData.is_rewarded = true;
				collectionData.onRewardReceived();
			}
			collectionData.on_revision();

			Data.save();

			Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
				"UX_Constellation Collection Reward", null, null, 
				AppEventParam.New("DataId", content.collectionID));
			// A collection whose sequence number is 1 also sends a first-receive event.
			if (ZoneCollectionDataHelper.GetZoneCollectionSeq(content.collectionID) == 1) {
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent(
					"UX_Constellation Collection 1st Receive", null, null,
					AppEventParam.New("DataId", content.collectionID));
			}

			return MPServiceResult.Success(content);
		}
		
		/// <summary>
		/// Draws a daily bonus reward. One entry of the event's lottery is picked at random and
		/// granted through AddItem. The other entries are returned for display, the attendance time
		/// is stamped and saved, and a full sync is requested with its result not checked.
		/// </summary>
		private async Task<MPServiceResult> ReceiveDailybonusEventReward(string json)
		{
			var content = JsonUtility.FromJson<DailybonusEventReward>(json);

			var lottery = LotteryTable.find(content.EventID);
			if (lottery == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidEventId);

			// The int overload of Unity's Random.Range leaves out the upper bound, so the index is
			// 0 to Count minus 1.
			var randomId = UnityEngine.Random.Range(0, lottery.items.Count);
			content.Result = new DailybonusEventReward.ResultData();
			content.Result.ReceivedRewards = GameDataHelper.ToItem(lottery.items[randomId]);
			content.Result.OtherRewards = new List<Item>();
			// The other rewards keep table order without the drawn one. With 4 entries and index
			// 2, they are entries 0, 1 and 3.
			for (int i = 0; i < lottery.items.Count; ++i) {
				if(i != randomId) {
					content.Result.OtherRewards.Add(GameDataHelper.ToItem(lottery.items[i]));
				}
			}
			
			// The context check comes after the draw, but before any item is granted.
			var playerContext = GameDataHelper.GetActiveContext();
			if (playerContext == null)
				return MPServiceResult.Fail(MPServiceResultCode.InvalidPlayerContext);

			var addResult = await InvokeHandler("AddItem", new ItemChange
			{
				Item = content.Result.ReceivedRewards,
				LogType = STAR_LogType.LOG_ITEM_INC_MAIL_EVENT_ATTENDANCE_REWARD,
				StageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo
			});
			if (!addResult.IsSuccess)
				return addResult;

			// Stamped only after the item is granted, so a failed grant leaves the attendance time
			// unchanged.
			playerContext.last_attendance_reward_time = DateTime.Now;
			Data.save();
			
			await MPServiceFacade.Network.Request<DataSync>("SyncAll", new DataSync
			{
				ForceToServer = false
			});
			
			return MPServiceResult.Success(content);
		}
		#endregion
		
		/// <summary>
		/// Every handler in the indexer takes the request JSON and returns an MPServiceResult task.
		/// </summary>
		private delegate Task<MPServiceResult> DelHandler(string json);
	
		/// <summary>
		/// Sends finish analytics for a session and marks the stage as finished in local prefs. The
		/// flag is set to 1 for every finish, win or not. Bonus stages send only clear events;
		/// other stages send a result event on every finish and a clear event on wins.
		/// </summary>
		private void onStageFinished(GameService.StagePlaySession playSession, bool isCleared)
		{
			LocalPrefs.Instance.SetInt($"STAGE_FINISHED_{playSession.StageNo}", 1);
			
			if (StageDataHelper.IsBonusStage(playSession.StageNo))
			{
				if (isCleared)
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("Funnel BonusLevel Clear_Ch",
						$"StageClear_{playSession.StageNo}", null,
						AppEventParam.New("StageNo", playSession.StageNo),
						AppEventParam.New("ZoneNo", playSession.ZoneNo));

					// Bonus clears in zones 1 and 2 also send a zone-specific event to the second
					// channel; other zones send none.
					if (playSession.ZoneNo == 1)
					{
						Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("Bonus level Stag_1");
					}
					else if (playSession.ZoneNo == 2)
					{
						Singleton<ObservableNetworkClient>.Instance.SendEventToSingular("Bonus level Stag_2");
					}
				}
			}
			else
			{
				Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("Funnel Level Result_Lv",
					$"StageResult_{playSession.StageNo}", null,
					AppEventParam.New("StageNo", playSession.StageNo),
					AppEventParam.New("ZoneNo", playSession.ZoneNo));
				if (isCleared)
				{
					Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("Funnel Level Clear_Lv",
						$"StageClear_{playSession.StageNo}", null,
						AppEventParam.New("StageNo", playSession.StageNo),
						AppEventParam.New("ZoneNo", playSession.ZoneNo));
				}
			}

			
			// Cohort milestones are clears of stages 3, 5, 8, 15 and 30 and a failure of stage 1.
			// A player on their first day is inside both the 1-day and 3-day windows and sends
			// both events.
			if (GameDataHelper.GetElapsedDaysFromFirstLogin() < 1)
			{
				if (isCleared)
				{
					if(playSession.StageNo == 3 || 
					   playSession.StageNo == 5 || 
					   playSession.StageNo == 8 || 
					   playSession.StageNo == 15 || 
					   playSession.StageNo == 30)
						Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent($"COHORT_{playSession.StageNo}Level Clear User within 1 Day", null, null);
				}
				else
				{
					if(playSession.StageNo == 1)
						Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Level 1 Failed User within 1 Day", null, null);
				}
			}
			if (GameDataHelper.GetElapsedDaysFromFirstLogin() < 3)
			{
				if (isCleared)
				{
					if(playSession.StageNo == 3 || 
					   playSession.StageNo == 5 || 
					   playSession.StageNo == 8 || 
					   playSession.StageNo == 15 || 
					   playSession.StageNo == 30)
						Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent($"COHORT_{playSession.StageNo}Level Clear User within 3 Day", null, null);
				}
				else
				{
					if(playSession.StageNo == 1)
						Singleton<ObservableNetworkClient>.Instance.SendFBAppEvent("COHORT_Level 1 Failed User within 3 Day", null, null);
				}
			}
		}
	}
}
