using System.Collections.Generic;
using System.Linq;
using static DorroRa.Config.Game;
using Momo.DebugSupport;
using static DorroRa.Repository;
using UnityEngine;

namespace DorroRa
{
    // In the DorroRa files "Stage" means the saved stage record, not the in-game MonoBehaviour of the global namespace.
    using Stage = Repository.Stage;
    /// <summary>
    /// Converts between stage numbers and stage ids, and answers stage questions from two sources:
    /// the player's saved records and the static ZoneTable. While a LobbyMapInfoTool instance
    /// exists, the story and grade queries return fixed answers instead of reading saved data.
    /// UpdateCheckStageStoryState is the one method that writes, and it saves right away.
    /// </summary>
    public static class StageDataHelper
    {
        public static bool HasStoryWatched(int stageNo)
        {
            if (LobbyMapInfoTool.Instance != null)
            {
                // While the tool instance exists, every story counts as unwatched.
                return false;
            }

            var stageData = Repository.Data.player.GetStageData(stageNo);
            // Only true for stages with the story checked.
            return stageData != null && stageData.is_checked_story;
        }

        public static bool IsBonusStage(this Stage stage)
        {
            // A null stage or a missing descriptor yields false, not an exception.
            return stage?.descriptor()?.is_bonus_stage() == true;
        }

        public static StageClearGrade GetStageClearGrade(int stageNo)
        {
            if (LobbyMapInfoTool.Instance != null)
            {
                return StageClearGrade.Gold;
            }

            var stageData = Repository.Data.player.GetStageData(stageNo);
            // A missing record yields grade 0.
            return (StageClearGrade)(stageData == null ? 0 : stageData.clear_medal);
        }

        /// <summary>
        /// 지형과 스테이지의 ORDER 정보를 이용해서 StageClearGrade를 구한다
        /// </summary>
        public static StageClearGrade GetStageClearGrade(int zoneNo, int stageOrder)
        {
            if (LobbyMapInfoTool.Instance != null)
            {
                // The bypass is applied before the zone and order are turned into a stage number.
                return StageClearGrade.Gold;
            }
            return GetStageClearGrade(GameDataHelper.GetStageNoOf(zoneNo, stageOrder));
        }

        public static bool IsStoryStage(int stageNo)
        {
            var stage = Config.Game.ZoneTable.find_stage(StageNoToStageId(stageNo));
            return stage != null && stage.has_story();
        }

        public static bool IsEventStage(int stageNo)
        {
            return false;
        }
        
        public static bool IsBonusStage(int stageNo)
        {
            var stageId = StageNoToStageId(stageNo);
            var stage = Config.Game.ZoneTable.find_stage(stageId);
            return stage != null && stage.is_bonus_stage();
        }

        public static int GetZoneNo(int stageNo)
        {
            var stageId = StageNoToStageId(stageNo);
            // Casting to int? lets FirstOrDefault return null when no zone contains the stage.
            // That case is then mapped to 0.
            var zoneId = ZoneTable.list.Where(z => z.stages.Any(s => s.type == stageId)).Select(z => (int?)ZoneDataHelper.ZoneIdToZoneNo(z.type)).FirstOrDefault();
            return zoneId == null ? 0 : zoneId.Value;
        }

        public static int StageNoToStageId(int stageNo)
        {
            const int NormalZoneId = 610000;
            const int BonusZoneId = 620000;
            const int StartNoForNormalZone = 10001;

            // Numbers from 10001 up map to ids just above 610000, so 10001 gives 610001. Smaller
            // numbers are added to 620000, so 5 gives 620005.
            return stageNo >= StartNoForNormalZone ? NormalZoneId + (stageNo - StartNoForNormalZone) + 1 : BonusZoneId + stageNo;
        }

        public static int StageIdToStageNo(int stageId)
        {
            const int normalStageThousands = 61;
            const int bonusStageThousands = 62;
            const int NormalZoneId = 610000;
            const int BonusZoneId = 620000;
            const int StartNoForBonusZone = 10001;
            const int StartNoForNormalZone = 1;

            // The id divided by 10000 selects the range. 610001 gives 61, so the result is 10001 +
            // 1 - 1 = 10001. 620005 gives 62, so the result is 5. Any other prefix returns 0.
            switch (stageId / 10000)
            {
                case normalStageThousands:
                    return StartNoForBonusZone + (stageId % NormalZoneId) - StartNoForNormalZone;
                case bonusStageThousands:
                    return stageId % BonusZoneId;
                default:
                    return 0;
            }
        }

        public static StageClearGrade GetClearGrade(this Stage stage, int score)
        {
            var stageData = stage?.descriptor();
            // When there is no stage or no descriptor, the result is Config.Medal.None cast to the
            // grade type.
            return (StageClearGrade)(stageData?.medal(score) ?? Config.Medal.None);
        }

        public static IEnumerable<Data.StageClearReward> GetClearRewards(this Stage stage, StageClearGrade grade)
        {
            // A missing descriptor gives an empty sequence.
            return stage.descriptor()?.clear_reward(grade) ?? Enumerable.Empty<Data.StageClearReward>();
        }

        public static bool IsUnlockStoryCut(int stageNo)
        {
            var stageData = Repository.Data.player.GetStageData(stageNo);
            if (stageData != null && stageData.descriptor().has_story())
            {
                // The story cut unlocks once the stage is cleared or its story has been viewed.
                return stageData.cleared() || stageData.is_checked_story;
            }
            return false;
        }

        public static void UpdateCheckStageStoryState(int stageNo)
        {
            var ctx = GameDataHelper.GetActiveContext();
            var stageData = ctx.find_stage(stageNo);
            if (stageData != null)
            {
                stageData.is_checked_story = true;
                // Both the stage record and the context are flagged through on_revision before the
                // save.
                stageData.on_revision();
                ctx.on_revision();
                Repository.Data.save();
            }
        }
    }
}
