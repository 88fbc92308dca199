/*
 * Price data for an in-app purchase product: currency, price, item name and item sequence, all of
 * them required keys.
 */
using Newtonsoft.Json;

namespace DorroRa.Service.Contents
{
    // iap 관련 정보
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct IAPInfo
    {
        [JsonProperty(PropertyName = "c", Required = Required.Always)] public string Currency;
        /// <summary>
        /// The price is stored as a float, so a value with many decimal places may not round-trip
        /// exactly.
        /// </summary>
        [JsonProperty(PropertyName = "p", Required = Required.Always)] public float Price;
        [JsonProperty(PropertyName = "n", Required = Required.Always)] public string ItemName;
        [JsonProperty(PropertyName = "s", Required = Required.Always)] public long ItemSeq;
    }
}
