/*
 * Turns game ids into display text and resource names. Most methods format an id into a
 * localization key and pass it to Momo.Localization.Get, while ChapterNameKey and StoryPrefabName
 * return the formatted string without any lookup. Chapter builds on ChapterNameKey, and
 * FormattedChapter and ConstellationChapterTitle build on Chapter, so changing the key format
 * there changes all three results.
 */
using DorroRa.Service.IapSevice;
using DorroRa.Service.Server;
using DorroRa.Service.Error;
using DorroRa.Service.Badge;
using DorroRa.Service.Server.Facebook;
using DorroRa.Scene;
using DorroRa.Service.Contents;
using DorroRa.Service.Server.Ranking;
using UnityEngine;

namespace DorroRa
{
    public static class Name
    {
        public static string Speech(int speechId)
        {
            // The id is placed into the key unpadded, so speechId 42 looks up "momospeech_42".
            return Momo.Localization.Get(string.Format("momospeech_{0}", speechId));
        }

        /// <summary>
        /// 구간의 국제화 키를 반환한다.
        /// </summary>
        public static string ChapterNameKey(int chapterId)
        {
            // D3 pads to at least three digits: chapterId 7 gives "position_zone_007", while 1234
            // gives "position_zone_1234" because the width is only a minimum.
            return string.Format("position_zone_{0:D3}", chapterId);
        }

        /// <summary>
        /// 챕터 이름을 반환한다.
        /// </summary>
        public static string Chapter(int chapterID)
        {
            return Momo.Localization.Get(ChapterNameKey(chapterID));
        }

        public static string FormattedChapter(int chapterID)
        {
            // Chapter 12 becomes "#12 " followed by that chapter's localized name.
            return string.Format("#{0} {1}", chapterID, Chapter(chapterID));
        }

        public static string MailTypeMessage(MailType mailTypeID)
        {
            // Several mail types share one title. The seven attendance variants and
            // AccountInterlockReward all fall back to AttendanceEventReward's key, and
            // FriendGiftReq uses FriendGift's key. Any other type keeps its own value.
            switch ( mailTypeID )
            {
                case MailType.AttendanceEventReward:
                case MailType.AttendanceEventReward2nd:
                case MailType.AttendanceEventReward3rd:
                case MailType.AttendanceEventReward4th:
                case MailType.AttendanceEventReward5th:
                case MailType.AttendanceEventReward6th:
                case MailType.AttendanceEventReward7th:
                    mailTypeID = MailType.AttendanceEventReward;
                    break;
                case MailType.FriendGiftReq: 
                    mailTypeID = MailType.FriendGift;
                    break;
                case MailType.AccountInterlockReward:
                    mailTypeID = MailType.AttendanceEventReward;
                    break;
            }

            // The key ends in the enum's integer value, not its name, so renumbering MailType
            // members changes which text each one shows.
            return Momo.Localization.Get(string.Format("mail_type_name_{0}", (int)mailTypeID));
        }

        /// <summary>
        /// FriendGift and FriendGiftReq share one body text. Every type not listed here returns
        /// null, so callers must handle a missing message.
        /// </summary>
        public static string MailMessageByType(MailType mailType)
        {
            switch (mailType)
            {
                case MailType.FriendGift:
                case MailType.FriendGiftReq:
                    return Momo.Localization.Get("popup_mailtext_heartreceive");
                case MailType.FriendReqHeart:
                    return Momo.Localization.Get("popup_mailtext_heartask");
                case MailType.AccountInterlockReward:
                    return Momo.Localization.Get("popup_mailtext_facebookconnectrewards");
                default:
                    return null;
            }
        }

        public static string TransportCollectionTitle(int collectionID)
        {
            return Momo.Localization.Get(string.Format("transport_collection_name_{0}", collectionID));
        }

        public static string TransportName(int transportID)
        {
            return Momo.Localization.Get(string.Format("item_{0}", transportID));
        }

        public static string TransportSkillDesc(BuffId buffId)
        {
            // The key suffix comes from BuffSkillStringValue rather than the numeric buff id.
            return Momo.Localization.Get(string.Format("vehicle_skill_{0}", buffId.BuffSkillStringValue()));
        }

        public static string TransprotSkillDescWithIcon(BuffId buffId)
        {
            // Builds exactly the same key as TransportSkillDesc, so both methods return the same
            // text.
            return Momo.Localization.Get(string.Format("vehicle_skill_{0}", buffId.BuffSkillStringValue()));
        }

        public static string TransportOpenConditionDesc(int transportID)
        {
            return Momo.Localization.Get(string.Format("vehicle_open_condition_{0}", transportID));
        }  
        
        public static string ConstellationChapterTitle(int chapterID)
        {
            return Chapter(chapterID);
        }

        public static string RubyPackageName(int index)
        {
            return Momo.Localization.Get(string.Format("lb_rubyshop_package_{0}", index));
        }

        public static string StoryPrefabName(int storyId)
        {
            // Returns a plain name with no localization; storyId 3 gives "Story_3".
            return string.Format("Story_{0}", storyId);
        }
    }
}
