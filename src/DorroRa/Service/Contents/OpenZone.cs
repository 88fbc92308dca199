/*
 * Request naming the zone number to open, under the required key "sn".
 */
using Newtonsoft.Json;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct OpenZone
    {
        [JsonProperty(PropertyName = "sn", Required = Required.Always)] public int ZoneNo; // 열람할 구역
    }
}
