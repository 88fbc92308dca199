/*
 * Pairs a collection id with its reward item list. Both keys must be present on read, and a null
 * list cannot be written.
 */
using WelraroLib;
using DorroRa;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct ZoneCollectionReward
    {
        [JsonProperty(PropertyName = "c", Required = Required.Always)] public int collectionID;
        [JsonProperty(PropertyName = "r", Required = Required.Always)] public List<DorroRa.Data.Item> Rewards;
    }
}
