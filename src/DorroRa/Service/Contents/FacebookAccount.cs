/*
 * Request carrying one required Facebook id string under the full-word key "facebookId".
 */
using Newtonsoft.Json;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct FacebookAccount
    {
        [JsonProperty(PropertyName = "facebookId", Required = Required.Always)] public string FacebookId;
    }
}
