/*
 * Wraps the jewel shop data under the required key "r". Here Data resolves to DorroRa.Data.
 */
using WelraroLib;
using DorroRa;
using Newtonsoft.Json;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct EnterDiamondShop
    {
        [JsonProperty(PropertyName = "r", Required = Required.Always)] public Data.EnterJewelShop Result;
    }
}
