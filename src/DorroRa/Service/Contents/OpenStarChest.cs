/*
 * Request to open a star chest, flagging whether it is opened in the lobby. The nested Result
 * returns reward items, star points before and after, and the number of the chest opened.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Data = DorroRa.Data;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct OpenStarChest
    {
        [JsonProperty(PropertyName = "lo", Required = Required.Always)] public bool OpenInLobby;

        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct Result
        {
            [JsonProperty(PropertyName = "ri", Required = Required.Always, Order = 1)] public List<Data.Item> RewardItems;
            [JsonProperty(PropertyName = "p", Required = Required.Always, Order = 2)] public int PrevStarPoint;
            [JsonProperty(PropertyName = "c", Required = Required.Always, Order = 3)] public int CurrStarPoint;
            [JsonProperty(PropertyName = "o", Required = Required.Always, Order = 4)] public int OpenedStarBoxNo;
        }
        /// <summary>
        /// Because it lacks JsonProperty, opt-in serialization leaves this field out of the
        /// request.
        /// </summary>
        public Result ResultData; 
    }
}
