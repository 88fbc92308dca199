/*
 * Static extension methods that turn game ids into derived values: sound-track ids into table
 * indexes and collection ids, mail types into mailbox categories, item ids into categories, base
 * items and free-time minutes, stage judgements into continue reasons, and buff ids into
 * skill-table keys. Each method is a pure mapping with no shared state, so they can be called in
 * any order. CollectionIdOf builds on GetSoundTrackIndex, and the three time-limited item methods
 * must list the same ids to stay consistent with one another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorroRa
{
    /// <summary>
    /// SoundTrackId Extension method.
    /// </summary>
    public static class SoundTrackExtensions
    {
        /// <summary>
        /// 음원 테이블의 Index 값을 반환.
        /// </summary>
        public static int GetSoundTrackIndex(this SoundTrackId id)
        {
            // Shifts the enum value to a zero-based index: a track whose value is 150001 gives 0,
            // 150005 gives 4. Nothing checks the range, so a value of 150000 or less yields zero
            // or a negative index.
            return (int)id - 1 - 150000;
        }
    }

    /// <summary>
    /// CollectionId Extension method.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Sits in CollectionExtensions but extends SoundTrackId; the collection id is a fixed
        /// offset over the track index, so the track valued 150001 maps to 310000 and 150005 to
        /// 310004.
        /// </summary>
        public static int CollectionIdOf(this SoundTrackId id)
        {
            return 310000 + id.GetSoundTrackIndex();
        }
    }

    /// <summary>
    /// MailType Extension method.
    /// </summary>
    public static class MailBoxExtensions
    {
        /// <summary>
        /// Only the three friend-related mail types are filed as messages.
        /// </summary>
        public static MailBoxCategory GetMailBoxCategory(this MailType mailType)
        {
            switch (mailType)
            {
                case MailType.FriendGift:
                case MailType.FriendGiftReq:
                case MailType.FriendReqHeart:
                    return MailBoxCategory.Message;

                // Every other mail type, including any added later, falls into the gift box.
                default:
                    return MailBoxCategory.Gift;
            }
        }
    }

    /// <summary>
    /// ItemCategory, ItemId Extension method.
    /// </summary>
    public static class ItemExtensions
    {
        public static bool IsCategoryOf(this ItemId id, ItemCategory cat)
        {
            return CategoryOf(id) == cat;
        }

        public static ItemCategory CategoryOf(this ItemId id)
        {
            // Integer division keeps the thousands part of the id as the category: an id valued
            // 2005 gives category 2 and 2999 also gives 2. The cast does not check that the result
            // is a defined ItemCategory.
            return (ItemCategory)((int)id / 1000);
        }

        /// <summary>
        /// Defined in ItemExtensions although it converts a stage judgement, not an item.
        /// </summary>
        public static StageContinueReason ToStageContinueReason(this eStageJudge judge)
        {
            switch (judge)
            {
                case eStageJudge.MissionFailed_ByNoTurn:            return StageContinueReason.NoMoves;
                case eStageJudge.MissionFailed_ByBomb:              return StageContinueReason.BombExplosion;
                case eStageJudge.MissionFailed_ByNoTurnAndBomb:     return StageContinueReason.NoMovesAndBombExplosion;
            }
            // Any judgement other than the three turn or bomb failures, success included, means
            // the stage cannot be continued.
            return StageContinueReason.ContinueNotAllowed;
        }

        /// <summary>
        /// 유한 아이템 여부 반환
        /// </summary>
        /// <param name="id">아이템 ID</param>
        /// <returns></returns>
        public static bool IsLimitedTimeItem(this ItemId id)
        {
            // The same nineteen ids appear in TimeLimitedItemId and FreeTimeMinutes; an id added
            // here without being added there would map to INVALID and to zero minutes.
            switch(id)
            {
                case ItemId.HeartFree30M:
                case ItemId.HeartFree1H:
                case ItemId.HeartFree2H:
                case ItemId.HeartFree4H:
                case ItemId.HeartFree6H:
                case ItemId.HeartFree12H:
                case ItemId.HeartFree24H:
                case ItemId.BoosterLineStar30M:
                case ItemId.BoosterLineStar1H:
                case ItemId.BoosterLineStar2H:
                case ItemId.BoosterLineStar4H:
                case ItemId.BoosterBombStar30M:
                case ItemId.BoosterBombStar1H:
                case ItemId.BoosterBombStar2H:
                case ItemId.BoosterBombStar4H:
                case ItemId.BoosterRainbow30M:
                case ItemId.BoosterRainbow1H:
                case ItemId.BoosterRainbow2H:
                case ItemId.BoosterRainbow4H:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 유한 아이템의 ID를 영구 아이템의 ID로 변환 반환
        /// </summary>
        /// <param name="id">아이템 ID</param>
        public static ItemId TimeLimitedItemId(this ItemId id)
        {
            switch (id)
            {
                case ItemId.HeartFree30M:
                case ItemId.HeartFree1H:
                case ItemId.HeartFree2H:
                case ItemId.HeartFree4H:
                case ItemId.HeartFree6H:
                case ItemId.HeartFree12H:
                case ItemId.HeartFree24H:
                    return ItemId.Heart;
                case ItemId.BoosterLineStar30M:
                case ItemId.BoosterLineStar1H:
                case ItemId.BoosterLineStar2H:
                case ItemId.BoosterLineStar4H:
                    return ItemId.BoosterLineStar;
                case ItemId.BoosterBombStar30M:
                case ItemId.BoosterBombStar1H:
                case ItemId.BoosterBombStar2H:
                case ItemId.BoosterBombStar4H:
                    return ItemId.BoosterBombStar;
                case ItemId.BoosterRainbow30M:
                case ItemId.BoosterRainbow1H:
                case ItemId.BoosterRainbow2H:
                case ItemId.BoosterRainbow4H:
                    return ItemId.BoosterRainbow;
                // Non-limited ids are logged and mapped to INVALID rather than to themselves, so
                // callers should test with IsLimitedTimeItem first.
                default:
                    Logger.Log($"Not limited time item id. id : {id}");
                    return ItemId.INVALID;
            }
        }

        /// <summary>
        /// 체험하트 및 부스터 능력들 체험 시간 반환
        /// </summary>
        /// <param name="itemId">아이템 ID</param>
        public static long FreeTimeMinutes(this ItemId itemId)
        {
            // Stays 0 for any id the switch does not list, so permanent items report no free time.
            long ret = 0;

            switch (itemId)
            {
                case ItemId.HeartFree30M:
                case ItemId.BoosterLineStar30M:
                case ItemId.BoosterBombStar30M:
                case ItemId.BoosterRainbow30M:
                    ret = 30;
                    break;
                case ItemId.HeartFree1H:
                case ItemId.BoosterLineStar1H:
                case ItemId.BoosterBombStar1H:
                case ItemId.BoosterRainbow1H:
                    ret = 60;
                    break;
                case ItemId.HeartFree2H:
                case ItemId.BoosterLineStar2H:
                case ItemId.BoosterBombStar2H:
                case ItemId.BoosterRainbow2H:
                    ret = 120;
                    break;
                case ItemId.HeartFree4H:
                case ItemId.BoosterLineStar4H:
                case ItemId.BoosterBombStar4H:
                case ItemId.BoosterRainbow4H:
                    ret = 240;
                    break;
                case ItemId.HeartFree6H:
                    ret = 360;
                    break;
                case ItemId.HeartFree12H:
                    ret = 720;
                    break;
                case ItemId.HeartFree24H:
                    ret = 1440;
                    break;
            }
            return ret;
        }
    }

    /// <summary>
    /// Maps buff ids to the value strings used as keys in the skill data string table.
    /// </summary>
    public static class BuffIdExtensions
    {
        /// <summary>
        /// 스킬 데이터 스트링 테이블의 value에 해당하는 값으로 변환 반환
        /// </summary>
        public static string BuffSkillStringValue(this BuffId buffId)
        {
            switch (buffId)
            {
                case BuffId.ScoreUp:
                    return "scoreup";
                case BuffId.MoveUp:
                    return "moveup";
                case BuffId.RemoveBlock:
                    return "randomremove";
                case BuffId.RemoveStone:
                    return "stoneremove";
                case BuffId.RemoveCage:
                    return "cageremove";
                case BuffId.RemoveLava:
                    return "lavaremove";
                case BuffId.RemoveIce:
                    return "iceremove";
                case BuffId.RemoveFidget:
                    return "meteoriteremove";
                // Buffs without a key yield an empty string rather than an exception, so a caller
                // looking up the table gets no match.
                default:
                    return String.Empty;
            }
        }
    }
}
