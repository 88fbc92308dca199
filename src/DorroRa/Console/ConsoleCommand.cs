/*
 * Registers the debug console commands below once, then lets each command act on game data, the
 * server or the UI. Each [CommandHandler] method parses its text arguments into enums, either
 * edits the local game context and saves it or sends a named request through MPServiceFacade, and
 * refreshes the lobby or a popup where one is open. Autocomplete methods feed enum names to the
 * string parameters. The only state shared between calls is the registration flag.
 */
using Opencoding.CommandHandlerSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Facebook.Unity;
using Momo;
using DorroRa.Data;
using DorroRa.InGame;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;
using static DorroRa.Repository;

using static CSharpExtension;
using static DorroRa.Config.Game.ZoneTable;
using static DorroRa.GameDataExtensions;

namespace DorroRa.Console
{
    public class ConsoleCommand
    {
        /// <summary>
        /// Set after the first registration so that later calls to RegisterConsoleCommands return
        /// early instead of registering the handlers again.
        /// </summary>
        private static bool isRegistered = false;

        public static void RegisterConsoleCommands()
        {
            if (isRegistered)
                return;

            // The type is passed to the handler system, which picks up the [CommandHandler]
            // methods; the flag is set only after this call.
            CommandHandlers.RegisterCommandHandlers(typeof(ConsoleCommand));
            isRegistered = true;

            Logger.Log("Console commands registered");
        }

        /// <summary>
        /// Enum.TryParse also accepts numeric strings, so either "Coin" or the enum's integer value
        /// resolves an ItemId. The AddItem request's result is awaited but not used. Unparsable
        /// names are only logged.
        /// </summary>
        [CommandHandler]
        private static async void addItem([Autocomplete(typeof(ConsoleCommand), nameof(ItemIdAutocomplete))] string itemName, int count)
        {
            var itemId = ItemId.INVALID;

            if (Enum.TryParse(itemName, out itemId))
            {
				// The request carries the player's current stage number and LOG_NONE as its log
				// type.
				var itemChange = new Service.Contents.ItemChange
				{
					Item = new Data.Item(itemId, count),
					LogType = STAR_LogType.LOG_NONE,
					StageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo
				};

				var result = await MPServiceFacade.Game.Request<Service.Contents.ItemChange>("AddItem", itemChange);
            }
            else
            {
                Logger.LogError($"Unrecognized item name: {itemName}");
            }
        }
		
        /// <summary>
        /// Runs in two phases on the active context. First it closes zones and wipes medals and
        /// scores, then it reopens the zones of stages 1..end and gives each unmedalled stage the
        /// grade. For example, end=5 and grade "Silver" leave stages 1 to 5 with the Silver medal
        /// value and the zone table's star2 score. Nothing happens when there is no active context.
        /// </summary>
        [CommandHandler]
		private static async void clearStage(int end, [Autocomplete(typeof(ConsoleCommand), nameof(clearGradeAutocomplete))] string grade)
        {
			var context = GameDataHelper.GetActiveContext();
            if (context == null)
                return;

            // clear
            int lastZoneNo = ZoneDataHelper.GetLastZoneNo();
            // The upper bound is exclusive, so the zone numbered lastZoneNo is not closed or
            // wiped.
            for (int zoneNo = 1; zoneNo < lastZoneNo; ++zoneNo)
            {
                var zone = context.find_zone(zoneNo);

                // on_revision is called only when a value actually changes.
                if (zone.is_opened)
                {
                    zone.is_opened = false;
                    zone.on_revision();
                }

                foreach (var stage in zone.stages)
                {
                    if (stage.clear_medal > 0)
                    {
                        stage.clear_medal = 0;
                        stage.score = 0;
                        stage.on_revision();
                    }
                }
            }

            // recover
            for (int stageNo = 1; stageNo <= end; ++stageNo)
            {
                // The zone is found from the stage number, so each stage's zone is reopened,
                // stamped with the local time.
                var zoneNo = StageDataHelper.GetZoneNo(stageNo);
                var zone = context.find_zone(zoneNo);
                if (zone != null)
                {
                    if (!zone.is_opened)
                    {
                        zone.is_opened = true;
                        zone.open_date = DateTime.Now;
                        zone.on_revision();
                    }
                }

                var stage = context.find_stage(stageNo);
                if (stage != null)
                {
                    // Stages that still hold a medal after the first phase keep their medal and
                    // score.
                    if (stage.clear_medal == 0)
                    {
                        var ZT = Config.Game.ZoneTable.find_stage(stage.type);
                        // An unparsable grade falls back to NotCleared. Its int value is written
                        // as the medal and no switch case matches, so the score is left as it is.
                        var gd = grade.ParseEnum<StageClearGrade>(StageClearGrade.NotCleared);

                        stage.clear_medal = (int)gd;
                        if (ZT != null)
                        {
                            // The star thresholds come from the zone table entry for the stage
                            // type. When there is no entry, only the medal is set.
                            switch (gd)
                            {
                                case StageClearGrade.Bronze:
                                    stage.score = ZT.star1;
                                    break;
                                case StageClearGrade.Silver:
                                    stage.score = ZT.star2;
                                    break;
                                case StageClearGrade.Gold:
                                    stage.score = ZT.star3;
                                    break;
                            }
                        }
                        stage.on_revision();
                    }
                }
            }
			
			// The save runs first. Then the player's current zone and stage are synced, and the
			// lobby, if it is open, is refreshed.
			Repository.Data.save();
			Singleton<UserManager>.Instance.userData.SyncCurrentZoneStage();
			
			var lobbyHandler = SceneController.Lobby;
            lobbyHandler?.RefreshLobby();
        }

        /// <summary>
        /// Builds two profiles from the same current user values. They differ only in repoItemId,
        /// which is fixed in the second. The account-selection popup opens with both, and the
        /// chosen index is not used.
        /// </summary>
        [CommandHandler]
        private static async void showDataSelection()
        {
            var firstUserInfo = new UserProfile()
            {
				userId = MPServiceFacade.Platform.UserID,
                stageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo,
                coinCount = GameService.Inventory[ItemId.Coin].Count,
                repoItemId = Singleton<UserManager>.Instance.userData.MountTransportId,
            };

			var secondUserInfo = new UserProfile()
            {
				userId = MPServiceFacade.Platform.UserID,
                stageNo = Singleton<UserManager>.Instance.userData.CurrentStageNo,
                coinCount = GameService.Inventory[ItemId.Coin].Count,
                repoItemId = 140010
            };

            var idx = await AccountSelectionPopupController.OpenPopup(firstUserInfo, secondUserInfo);
        }

        [CommandHandler]
        private static async void syncItemInven()
        {
            // The request is sent with ForceToServer false, and its result is not used.
            var result = await MPServiceFacade.Network.Request<DataSync>("SyncItemInven", new DataSync { ForceToServer = false });
        }

        [CommandHandler]
        private static async void syncStageZones()
        {
            // Same request shape as syncItemInven, with ForceToServer false, under the
            // "SyncAllUserData" name.
            var result = await MPServiceFacade.Network.Request<DataSync>("SyncAllUserData", new DataSync { ForceToServer = false });
        }

        [CommandHandler]
        private static async void resetDailyBonus()
		{
            var context = GameDataHelper.GetActiveContext();
			// Zero ticks is the smallest DateTime, so the stored time is earlier than any real
			// reward time. The save and the lobby button update follow.
			context.last_attendance_reward_time = new DateTime(0);
			Repository.Data.save();
			
			var lobbyHandler = SceneController.Lobby;
			lobbyHandler?.UpdateDailybonusEventButton();
        }

        [CommandHandler]
        private static async void withdraw()
        {
            var result = await HSPController.Platform.Withdraw();
        }

        [CommandHandler]
        private static void changeLanguage([Autocomplete(typeof(ConsoleCommand), nameof(languageAutocomplete))] string language)
        {
            var systemLanguage = SystemLanguage.English;

            // A name that does not parse is ignored without logging.
            if (Enum.TryParse<SystemLanguage>(language, out systemLanguage))
                Localization.ChangeLanguage(systemLanguage);
        }

        private static IEnumerable<string> languageAutocomplete()
        {
			// Offers only the languages Localization reports as supported.
			return Localization.SupportedLanguages().Select((l) => l.ToString());
        }

        private static IEnumerable<string> clearGradeAutocomplete()
        {
            return Enum.GetNames(typeof(StageClearGrade));
        }

        private static IEnumerable<string> ItemIdAutocomplete()
        {
            return Enum.GetNames(typeof(ItemId));
        }

        private static IEnumerable<string> AchivementIdAutocomplete()
        {
            return Enum.GetNames(typeof(AchievementConditionType));
        }



        [CommandHandler]
        private static async void logout()
        {
            Singleton<HSPController>.Instance.Logout();
        }

		[CommandHandler]
        private static async void Achievement(
            [Autocomplete(typeof(ConsoleCommand), nameof(AchivementIdAutocomplete))] string condition,
            int value
        )
        {
            var cond = AchievementConditionType.Invalid;

            if (Enum.TryParse<AchievementConditionType>(condition, out cond))
            {
                // The value lambda ignores the previous value and always returns the typed value.
                var test = await GameServiceHandler.HandleAchievement(cond, (preValue) => value, new int?(0), AchievementComp.Always, true);
            }
            else
            {
                Logger.LogError($"Unrecognized AchievementConditionType: {condition}");
            }
        }

        [CommandHandler]
        private static async void showPostcard(int zoneNo)
        {
            var zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo);
            var postcard = Config.Game.PostcardTable.find_by_zone(zoneId);

            if (postcard != null)
            {
                // A postcard without texts uses the PostcardPopupController prefab name and one
                // with texts uses PostcardTextTypePopupController. Both are opened and bound as
                // PostcardPopupController, with an empty callback, from "Prefabs/UI/Popup/".
                var popupScriptName = postcard.texts.Count <= 0 ? nameof(PostcardPopupController) : nameof(PostcardTextTypePopupController);

                PopupManager.Instance.OpenPopup<PostcardPopupController>(popupScriptName, (PostcardPopupController popup) => { popup.Bind(postcard, () => { }); }, null, null, "Prefabs/UI/Popup/");
            }
        }

        /// <summary>
        /// Parsed from the console argument of ShowTestButton.
        /// </summary>
        public enum TestButtonType
        {
            Invalid = 0,
            InGame,
        }
        private static IEnumerable<string> TestButtonTypeAutocomplete()
        {
            return Enum.GetNames(typeof(TestButtonType));
        }

        [CommandHandler]
        private static void ShowTestButton([Autocomplete(typeof(ConsoleCommand), nameof(TestButtonTypeAutocomplete))] string condition, bool show)
        {
            var type = TestButtonType.Invalid;
            if (Enum.TryParse<TestButtonType>(condition, out type))
            {
                // Only InGame has a case. Invalid parses but does nothing.
                switch(type)
                {
                    case TestButtonType.InGame:
                        // Logs an error and stops when no stage is running.
                        if (StageControl.instance == null)
                        {
                            Logger.LogError("인게임내에서만 사용가능합니다.");
                            return;
                        }
                        StageControl.instance.InGameUI.ShowTestButton(show);
                        break;
                }
            }
            else
            {
                Logger.LogError($"Unrecognized TestButtonType: {condition}");
            }
        }
    }
}
