/*
 * Request to use an item during a running game, identified by the game sequence.
 */
using WelraroLib;
using Newtonsoft.Json;
using System;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct UseStageItem
    {        
        [JsonProperty(PropertyName = "s", Required = Required.Always)] public Int64 GameSeq; //!< 강제 쿼리를 위해 사용
        /// <summary>
        /// With DefaultValueHandling.Ignore, "ui" is left out of the written JSON whenever
        /// UsingItemId equals its default value.
        /// </summary>
        [JsonProperty(PropertyName = "ui", Required = Required.AllowNull, DefaultValueHandling = DefaultValueHandling.Ignore)] public ItemId UsingItemId;
    }
}
