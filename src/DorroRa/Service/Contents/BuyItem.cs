/*
 * Request body for buying goods: the goods id, the item paid with, a log type for each side and
 * the stage number. Each key must be present on read. Under opt-in serialization, only fields
 * marked with JsonProperty go into the JSON.
 */
using WelraroLib;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct BuyItem
    {
        [JsonProperty(PropertyName = "i", Required = Required.Always)] public int GoodsId;
        [JsonProperty(PropertyName = "p", Required = Required.Always)] public ItemId PayItemId;
        [JsonProperty(PropertyName = "l", Required = Required.Always)] public STAR_LogType LogType;
        [JsonProperty(PropertyName = "pl", Required = Required.Always)] public STAR_LogType PayItemLogType;
        [JsonProperty(PropertyName = "s", Required = Required.Always)] public int StageNo;

        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct Result
        {
            [JsonProperty(PropertyName = "g", Required = Required.Always, Order = 1)] public System.Collections.Generic.List<DorroRa.Data.Item> Items;

        }
        /// <summary>
        /// This field has no JsonProperty, so it is never written or read with the request. The
        /// nested Result is serialized as its own object.
        /// </summary>
        public Result ResultData;
    }
}
