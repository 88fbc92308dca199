/*
 * Chooses the log type for a stage action according to which kind of stage the number belongs to.
 * Each mapping method asks StageDataHelper whether the stage is a bonus, story or event stage, in
 * that fixed order, and returns the variant for the first kind that matches, or the plain stage
 * variant when none does. The final method turns a continue count into one of the four
 * continue-item mappings, which then apply the same stage test.
 */
using UnityEngine;
using DorroRa.Data;
using Newtonsoft.Json;
using static DorroRa.Repository;
using UnityEngine.Profiling;
using DorroRa.Database.Definition;



namespace DorroRa.Service
{
    public static class LogTypeHelper
    {
        /// <summary>
        /// Example: a number for which IsBonusStage is false but IsStoryStage is true returns
        /// LOG_GAME_STORY_STAGE_START, and one for which all three checks are false returns
        /// LOG_GAME_STAGE_START.
        /// </summary>
        public static STAR_LogType LOG_GAME_STAGE_START(int stageNo)
        {
            // Bonus is tested before story and event, so a number that several predicates accept
            // is logged as a bonus stage.
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_GAME_BONUS_STAGE_START;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_GAME_STORY_STAGE_START;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_GAME_EVENT_STAGE_START;

            return STAR_LogType.LOG_GAME_STAGE_START;
        }

        /// <summary>
        /// Stage quit mapping; an event stage that is neither bonus nor story gives
        /// LOG_GAME_EVENT_STAGE_QUIT.
        /// </summary>
        public static STAR_LogType LOG_GAME_STAGE_QUIT(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_GAME_BONUS_STAGE_QUIT;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_GAME_STORY_STAGE_QUIT;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_GAME_EVENT_STAGE_QUIT;

            return STAR_LogType.LOG_GAME_STAGE_QUIT;
        }

        /// <summary>
        /// Stage fail mapping; a number rejected by all three predicates falls through to
        /// LOG_GAME_STAGE_FAIL.
        /// </summary>
        public static STAR_LogType LOG_GAME_STAGE_FAIL(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_GAME_BONUS_STAGE_FAIL;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_GAME_STORY_STAGE_FAIL;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_GAME_EVENT_STAGE_FAIL;

            return STAR_LogType.LOG_GAME_STAGE_FAIL;
        }

        /// <summary>
        /// Stage clear mapping; a bonus stage gives LOG_GAME_BONUS_STAGE_CLEAR whether or not the
        /// story or event checks would also accept it, since those are not evaluated.
        /// </summary>
        public static STAR_LogType LOG_GAME_STAGE_CLEAR(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_GAME_BONUS_STAGE_CLEAR;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_GAME_STORY_STAGE_CLEAR;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_GAME_EVENT_STAGE_CLEAR;

            return STAR_LogType.LOG_GAME_STAGE_CLEAR;
        }

        /// <summary>
        /// Buying a single in-game item; for a story stage that is not bonus the result is
        /// LOG_ITEM_INC_BUY_INGAME_ITEM_SINGE_IN_STORY_STAGE, otherwise the bonus, event or plain
        /// variant by the usual order.
        /// </summary>
        public static STAR_LogType LOG_ITEM_INC_BUY_INGAME_ITEM_SINGE_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_INGAME_ITEM_SINGE_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_INGAME_ITEM_SINGE_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_INGAME_ITEM_SINGE_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_INC_BUY_INGAME_ITEM_SINGE_IN_STAGE;
        }

        /// <summary>
        /// Bundle counterpart of the single in-game purchase mapping, with the same four outcomes
        /// in bonus, story, event, plain order.
        /// </summary>
        public static STAR_LogType LOG_ITEM_INC_BUY_INGAME_ITEM_BUNDLE_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_INGAME_ITEM_BUNDLE_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_INGAME_ITEM_BUNDLE_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_INGAME_ITEM_BUNDLE_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_INC_BUY_INGAME_ITEM_BUNDLE_IN_STAGE;
        }

        /// <summary>
        /// Item increase on clearing; an event stage that is not bonus or story yields
        /// LOG_ITEM_INC_CLEAR_EVENT_STAGE.
        /// </summary>
        public static STAR_LogType LOG_ITEM_INC_CLEAR_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_CLEAR_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_CLEAR_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_CLEAR_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_INC_CLEAR_STAGE;
        }

        /// <summary>
        /// Continue purchase on the increase side; the bonus, story and event variants put the
        /// stage kind before STAGE_CONTINUE rather than after IN, unlike the item mappings.
        /// </summary>
        public static STAR_LogType LOG_ITEM_INC_BUY_STAGE_CONTINUE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_BONUS_STAGE_CONTINUE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_STORY_STAGE_CONTINUE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_EVENT_STAGE_CONTINUE;

            return STAR_LogType.LOG_ITEM_INC_BUY_STAGE_CONTINUE;
        }

        /// <summary>
        /// Pre-game single purchase, increase side; a plain stage returns
        /// LOG_ITEM_INC_BUY_PREGAME_ITEM_SINGE_IN_STAGE.
        /// </summary>
        public static STAR_LogType LOG_ITEM_INC_BUY_PREGAME_ITEM_SINGE_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_PREGAME_ITEM_SINGE_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_PREGAME_ITEM_SINGE_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_INC_BUY_PREGAME_ITEM_SINGE_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_INC_BUY_PREGAME_ITEM_SINGE_IN_STAGE;
        }

        /// <summary>
        /// Use of an in-game item, decrease side; example: a bonus stage gives
        /// LOG_ITEM_DEC_USE_INGAME_ITEM_IN_BONUS_STAGE.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_USE_INGAME_ITEM_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_INGAME_ITEM_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_INGAME_ITEM_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_INGAME_ITEM_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_USE_INGAME_ITEM_IN_STAGE;
        }

        /// <summary>
        /// Heart use; a story stage that is not bonus gives LOG_ITEM_DEC_USE_HEART_IN_STORY_STAGE,
        /// a stage of no listed kind gives LOG_ITEM_DEC_USE_HEART_IN_STAGE.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_USE_HEART_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_HEART_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_HEART_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_HEART_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_USE_HEART_IN_STAGE;
        }

        /// <summary>
        /// Continue use, decrease side; its names place the stage kind the same way as
        /// LOG_ITEM_INC_BUY_STAGE_CONTINUE.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_USE_STAGE_CONTINUE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_BONUS_STAGE_CONTINUE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_STORY_STAGE_CONTINUE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_EVENT_STAGE_CONTINUE;

            return STAR_LogType.LOG_ITEM_DEC_USE_STAGE_CONTINUE;
        }

        /// <summary>
        /// Decrease side of the single in-game purchase, kept as a separate method from the
        /// increase side so each returns its own set of four log types.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_BUY_INGAME_ITEM_SINGE_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_INGAME_ITEM_SINGE_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_INGAME_ITEM_SINGE_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_INGAME_ITEM_SINGE_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_BUY_INGAME_ITEM_SINGE_IN_STAGE;
        }

        /// <summary>
        /// Decrease side of the in-game bundle purchase; an event stage that fails the bonus and
        /// story checks gives LOG_ITEM_DEC_BUY_INGAME_ITEM_BUNDLE_IN_EVENT_STAGE.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_BUY_INGAME_ITEM_BUNDLE_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_INGAME_ITEM_BUNDLE_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_INGAME_ITEM_BUNDLE_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_INGAME_ITEM_BUNDLE_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_BUY_INGAME_ITEM_BUNDLE_IN_STAGE;
        }

        /// <summary>
        /// Pre-game single purchase, decrease side; the plain variant is returned only when all
        /// three predicates are false.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_BUY_PREGAME_ITEM_SINGE_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_PREGAME_ITEM_SINGE_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_PREGAME_ITEM_SINGE_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_PREGAME_ITEM_SINGE_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_BUY_PREGAME_ITEM_SINGE_IN_STAGE;
        }

        /// <summary>
        /// Pre-game bundle purchase, decrease side; a bonus stage returns
        /// LOG_ITEM_DEC_BUY_PREGAME_ITEM_BUNDLE_IN_BONUS_STAGE.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_BUY_PREGAME_ITEM_BUNDLE_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_PREGAME_ITEM_BUNDLE_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_PREGAME_ITEM_BUNDLE_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_PREGAME_ITEM_BUNDLE_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_BUY_PREGAME_ITEM_BUNDLE_IN_STAGE;
        }

        /// <summary>
        /// Use of a pre-game item; story stages that are not bonus give
        /// LOG_ITEM_DEC_USE_PREGAME_ITEM_IN_STORY_STAGE.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_USE_PREGAME_ITEM_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_PREGAME_ITEM_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_PREGAME_ITEM_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_USE_PREGAME_ITEM_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_USE_PREGAME_ITEM_IN_STAGE;
        }

        /// <summary>
        /// First continue item; reached through the selector below when continueCount is 1.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_1_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_1_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_1_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_1_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_1_IN_STAGE;
        }

        /// <summary>
        /// Second continue item, chosen by the selector for continueCount 2.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_2_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_2_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_2_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_2_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_2_IN_STAGE;
        }

        /// <summary>
        /// Third continue item, chosen for continueCount 3.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_3_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_3_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_3_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_3_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_3_IN_STAGE;
        }

        /// <summary>
        /// Fourth continue item; the selector returns this mapping for continueCount 4 and for
        /// every count outside 1 to 4.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_4_IN_STAGE(int stageNo)
        {
            if (StageDataHelper.IsBonusStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_4_IN_BONUS_STAGE;
            if (StageDataHelper.IsStoryStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_4_IN_STORY_STAGE;
            if (StageDataHelper.IsEventStage(stageNo)) return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_4_IN_EVENT_STAGE;

            return STAR_LogType.LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_4_IN_STAGE;
        }

        /// <summary>
        /// Example: continueCount 2 on a story stage that is not bonus gives
        /// LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_2_IN_STORY_STAGE; continueCount 7 on an event stage
        /// that is not bonus or story falls to the default and gives
        /// LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_4_IN_EVENT_STAGE.
        /// </summary>
        public static STAR_LogType LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_IN_STAGE(int stageNo, int continueCount)
        {
            switch (continueCount)
            {
                case 1:
                    return LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_1_IN_STAGE(stageNo);
                case 2:
                    return LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_2_IN_STAGE(stageNo);
                case 3:
                    return LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_3_IN_STAGE(stageNo);
                case 4:
                    return LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_4_IN_STAGE(stageNo);
                // Counts of 0, negatives and anything above 4 all land here, so they are logged as
                // the fourth continue item.
                default:
                    return LOG_ITEM_DEC_BUY_STAGE_CONTINUE_ITEM_4_IN_STAGE(stageNo);
            }
        }
    }

}
