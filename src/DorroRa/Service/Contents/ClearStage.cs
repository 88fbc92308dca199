/*
 * Request reporting a cleared stage: game sequence, continues, moves, score, failed-mission info
 * and stage statistics, all required on read. The nested Result carries the answer: medal before
 * and after, a first-clear flag, reward items and star points granted, written in that key order.
 * ResultData holds that answer and is left out of the request JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Data = DorroRa.Data;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct ClearStage
    {

        [JsonProperty(PropertyName = "s", Required = Required.Always)] public long GameSeq;
        [JsonProperty(PropertyName = "cr", Required = Required.Always)] public int ContinueCount;
        [JsonProperty(PropertyName = "m", Required = Required.Always)] public int MoveCount;
        [JsonProperty(PropertyName = "sc", Required = Required.Always)] public int Score;
        [JsonProperty(PropertyName = "mi", Required = Required.Always)] public List<FailMissionInfo> MissionFailInfo;
        /// <summary>
        /// This is a nested object, and each of its own keys ("rb", "rst" and the rest) is marked
        /// Always, so all of them must be present as well.
        /// </summary>
        [JsonProperty(PropertyName = "st", Required = Required.Always)] public StageStatistics Statistics;

        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct Result
        {
            [JsonProperty(PropertyName = "p", Required = Required.Always, Order = 1)] public StageClearGrade PrevMedal;
            [JsonProperty(PropertyName = "m", Required = Required.Always, Order = 2)] public StageClearGrade CurrMedal;
            [JsonProperty(PropertyName = "z", Required = Required.Always, Order = 3)] public bool IsFirstClear;
            [JsonProperty(PropertyName = "r", Required = Required.Always, Order = 4)] public List<Data.Item> Rewards;
            [JsonProperty(PropertyName = "ar", Required = Required.Always, Order = 5)] public int RewardedStarPoint;
        }
        public Result ResultData;
    }
}
