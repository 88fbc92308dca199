/*
 * Request to claim an achievement reward by id, with the reward item list returned in the nested
 * ResultData. The Result field has no JsonProperty, so it stays out of the request JSON.
 */
using WelraroLib;
using DorroRa;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct ReceiveAchievementReward
    {
        [JsonProperty(PropertyName = "a", Required = Required.Always)]
        public int AchievementId;

        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct ResultData
        {
            [JsonProperty(PropertyName = "r", Required = Required.Always)]
            public List<DorroRa.Data.Item> Rewards;
        }

        public ResultData Result;

    }

};
