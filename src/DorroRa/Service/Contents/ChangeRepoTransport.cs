/*
 * Request carrying only the id of the transport to switch to, under the required key "t".
 */
using Newtonsoft.Json;

namespace DorroRa.Service.Contents
{

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct ChangeRepoTransport
    {
        [JsonProperty(PropertyName = "t", Required = Required.Always)] public int transportId;
    }
}
