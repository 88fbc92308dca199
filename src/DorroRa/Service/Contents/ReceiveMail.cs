/*
 * Carries a mailbox entry's Guid, kept as a string in a SerializeField field, together with the
 * item returned in Result.
 */
using DorroRa.Data;
using System;
using UnityEngine;

namespace DorroRa.Service.Contents
{
    [Serializable]
    public struct ReceiveMail
    {
        /// <summary>
        /// 우편함에 존재하는 우편물의 guid
        /// </summary>
        [SerializeField]
        private String guidValue;
        public Guid Guid
        { 
            get 
            { 
                // new Guid throws if guidValue is null or not a GUID string, as in a
                // default-constructed struct.
                return new Guid(this.guidValue); 
            } 
            set
            {
                this.guidValue = value.ToString();
            }
        }

        public ResultData Result;

        [Serializable]
        public struct ResultData
        {
            public Data.Item ReceivedItem;
        }
    }
}
