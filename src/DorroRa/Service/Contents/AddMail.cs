/*
 * Holds the fields of one outgoing mail as a Unity-serializable struct. The three DateTime
 * properties are views over private long fields marked SerializeField, so only whole epoch seconds
 * are serialized. Each get or set converts through the CSharpExtension epoch helpers. Because this
 * is a struct, setting a date changes only the copy the setter runs on.
 */
using DorroRa.Data;
using System;
using UnityEngine;

namespace DorroRa.Service.Contents
{
    [Serializable]
    public struct AddMail
    {
        /// <summary>
        /// 발신인 ID(ck sender 정책을 따릅니다.)
        /// </summary>
        public String Sender;

        /// <summary>
        /// 수취인 ID (ck sender 정책을 따릅니다.)
        /// </summary>
        public String Receiver;

        /// <summary>
        /// 우편물 타입
        /// </summary>
        public MailType MailType;

        /// <summary>
        /// 보낼 메시지
        /// </summary>
        public String Message;

        /// <summary>
        /// 첨부 파일(nullable)
        /// </summary>
        public Data.Item AttachedItem;

        /// <summary>
        /// 발송 날짜(epoch seconds)
        /// </summary>
        [SerializeField]
        long sentDateEpochSeconds;

        public DateTime SentDate
        {
            get
            {
                // The stored seconds are converted again on every read; no DateTime is cached.
                return CSharpExtension.ConvertEpochToLocalTime(TimeSpan.FromSeconds(this.sentDateEpochSeconds));
            }

            set
            {
                // The (long) cast drops any fraction of a second, so a span of 100.9 seconds is
                // stored as 100, and sub-second precision is lost on a round trip. SentDate,
                // ExpireDate and ReceivedDate all behave this way.
                this.sentDateEpochSeconds = (long)CSharpExtension.ConvertLocalToEpochTime(value).TotalSeconds;
            }
        }

        /// <summary>
        /// 유효기간(epoch seconds)
        /// </summary>
        [SerializeField]
        long expireDateEpochSeconds;

        public DateTime ExpireDate
        {
            get
            {
                return CSharpExtension.ConvertEpochToLocalTime(TimeSpan.FromSeconds(this.expireDateEpochSeconds));
            }

            set
            {
                this.expireDateEpochSeconds = (long)CSharpExtension.ConvertLocalToEpochTime(value).TotalSeconds;
            }
        }

        /// <summary>
        /// 수취일(epoch seconds)
        /// </summary>
        [SerializeField]
        long receivedDateEpochSeconds;

        public DateTime ReceivedDate
        {
            get
            {
                return CSharpExtension.ConvertEpochToLocalTime(TimeSpan.FromSeconds(this.receivedDateEpochSeconds));
            }

            set
            {
                this.receivedDateEpochSeconds = (long)CSharpExtension.ConvertLocalToEpochTime(value).TotalSeconds;
            }
        }

        /// <summary>
        /// Serialized alongside the date fields; nothing in this struct reads it or ties it to
        /// ExpireDate.
        /// </summary>
        public bool KeepInfinitely;
    }
}
