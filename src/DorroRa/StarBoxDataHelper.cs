using System.Collections.Generic;
using System.Linq;
using static DorroRa.Config.Game;
using Momo.DebugSupport;

namespace DorroRa
{
    /// <summary>
    /// Looks up star boxes in StarboxTable by their type value: neighbours, first and last,
    /// required stars, and rewards. It also works out the star points earned when a stage's clear
    /// grade rises.
    /// </summary>
    public static class StarBoxDataHelper
    {
        public static int GetStarChestSeq(int starChestId)
        {
            const int dividingFactor = 1000;
            // Keeps the last three digits, so 2003 gives 3.
            return starChestId % dividingFactor;
        }

        public static int? GetPrevStarBoxId(int starBoxId)
        {
            // The int? cast makes Max return null, not throw, when no smaller type exists.
            return StarboxTable.records.list.Where(s => s.type < starBoxId).Max(s => (int?)s.type);
        }

        public static int? GetNextStarBoxId(int starBoxId)
        {
            // Returns null when starBoxId is the last type or beyond it.
            return StarboxTable.records.list.Where(s => s.type > starBoxId).Min(s => (int?)s.type);
        }

        public static int? GetFirstStarBoxId()
        {
            return StarboxTable.records.list.Min(s => (int?)s.type);
        }

        public static int? GetLastStarBoxId()
        {
            return StarboxTable.records.list.Max(s => (int?)s.type);
        }

        public static int GetRequiredStarCount(int starBoxId)
        {
            var starBoxInfoData = StarboxTable.find(starBoxId);
            if (starBoxInfoData == null)
            {
                // An unknown box requires int.MaxValue stars, so no star total reaches it.
                return int.MaxValue;
            }
            return starBoxInfoData.requiredCount;
        }

        /// <summary>
        /// [days] 별상자를 획득시 받는 보상
        /// </summary>
        public static IEnumerable<Data.Item> GetStarBoxRewards(int starBoxId)
        {
            var starBoxInfoData = StarboxTable.find(starBoxId);
            return starBoxInfoData == null ? Enumerable.Empty<Data.Item>() : starBoxInfoData.rewards.Select(st => st.ToItem());
        }

        public static int GetStarPointCount(StageClearGrade prev, StageClearGrade curr)
        {
            int currentStarPoint = 0;
            // Adds the points of every grade above prev, up to and including curr. Going from
            // grade 1 to grade 3 adds the points of grades 2 and 3. When curr is not above prev,
            // the result is 0.
            for (StageClearGrade grade = prev + 1; grade <= curr; grade++)
            {
                currentStarPoint += Data.GlobalSetting.Instance.starbox.GetStarPoint(grade);
            }
            return currentStarPoint;
        }

        public static int GetCurrentStarBoxId()
        {
            // Reads the current box from the active context, not from the table.
            return Repository.Data.player.active_context().curr_starbox;
        }
    }
}
