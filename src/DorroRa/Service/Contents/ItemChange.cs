/*
 * Request describing one item change with its log type and stage number. All three keys must be
 * present on read.
 */
using WelraroLib;
using Newtonsoft.Json;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct ItemChange
    {
        [JsonProperty(PropertyName = "i", Required = Required.Always)] public DorroRa.Data.Item Item;
        [JsonProperty(PropertyName = "l", Required = Required.Always)] public STAR_LogType LogType;
        [JsonProperty(PropertyName = "s", Required = Required.Always)] public int StageNo;
    }
}
