using DorroRa.Data;
using System;
using UnityEngine;

namespace DorroRa.Service.Contents
{
    [Serializable]
    public struct Mail
    {
        /// <summary>
        /// 우편물 시퀀스
        /// </summary>
        public Int64 MailSeq;
        /// <summary>
        /// 우편물 타입
        /// </summary>
        public STAR_MailType MailType;

        /// <summary>
        /// 유효기간(epoch seconds)
        /// </summary>
        [SerializeField]
        Int64 endDate;

        /// <summary>
        /// Seconds since the epoch, shown as local time; writes truncate to whole seconds.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return CSharpExtension.ConvertEpochToLocalTime(TimeSpan.FromSeconds(this.endDate));
            }

            set
            {
                this.endDate = (long)CSharpExtension.ConvertLocalToEpochTime(value).TotalSeconds;
            }
        }

        /// <summary>
        /// 수취일(epoch seconds)
        /// </summary>
        [SerializeField]
        Int64 recvDate;
        /// <summary>
        /// Same epoch-seconds storage as EndDate, converted to local time on each read.
        /// </summary>
        public DateTime RecvDate
        {
            get
            {
                return CSharpExtension.ConvertEpochToLocalTime(TimeSpan.FromSeconds(this.recvDate));
            }

            set
            {
                this.recvDate = (long)CSharpExtension.ConvertLocalToEpochTime(value).TotalSeconds;
            }
        }

        /// <summary>
        /// 우편물 첨부 아이템 및 메시지(null 가능)
        /// </summary>
        public String Description;
        /// <summary>
        /// Like Description, this may be empty for mail without an attachment.
        /// </summary>
        public DorroRa.Data.Item AttachedItem;

        /// <summary>
        /// 발신인 ID
        /// </summary>
        public String SendUserNo;

        /// <summary>
        /// 발송 날짜(epoch seconds)
        /// </summary>
        [SerializeField]
        Int64 sendDate;
        /// <summary>
        /// Stored as epoch seconds; a stored value of 0 reads back as the epoch in local time.
        /// </summary>
        public DateTime SendDate
        {
            get
            {
                return CSharpExtension.ConvertEpochToLocalTime(TimeSpan.FromSeconds(this.sendDate));
            }

            set
            {
                this.sendDate = (long)CSharpExtension.ConvertLocalToEpochTime(value).TotalSeconds;
            }
        }
        /// <summary>
        /// 유효기간 없이 보관 여부 (true/false) 
        /// </summary>
        public Boolean KeepInfinite;

    }
}
