/*
 * Request to claim a daily bonus event reward by event id. The nested ResultData holds the
 * received item and the other rewards. The Result field holding it has no JsonProperty, so it
 * stays out of the request JSON.
 */
using WelraroLib;
using DorroRa;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace DorroRa.Service.Contents
{
    [System.Serializable, JsonObject(MemberSerialization.OptIn)]
    public struct DailybonusEventReward
    {
        [JsonProperty(PropertyName = "e", Required = Required.Always)]
        public int EventID;

        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct ResultData
        {
            [JsonProperty(PropertyName = "ra", Required = Required.Always, DefaultValueHandling = DefaultValueHandling.Ignore)]
            public DorroRa.Data.Item ReceivedRewards;

            [JsonProperty(PropertyName = "ro", Required = Required.Always)]
            public List<DorroRa.Data.Item> OtherRewards;
        }

        public ResultData Result;

    }



};
