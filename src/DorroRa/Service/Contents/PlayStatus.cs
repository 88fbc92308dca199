using WelraroLib;
using DorroRa;
using Newtonsoft.Json;

namespace DorroRa.Service.Contents
{
    /// <summary>
    /// All three values are required, and a zero coin count is still written.
    /// </summary>
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct PlayStatus // 현재 상태
    {
        [JsonProperty(PropertyName = "so", Required = Required.Always)] public int StageNo; // 어떤 스테이지를 가지고 있는지
        [JsonProperty(PropertyName = "m", Required = Required.Always)] public int CoinCount; // 기본 재화 잔여량
        [JsonProperty(PropertyName = "t", Required = Required.Always)] public ItemId TransportId; // 수송수단 종류
    }   
}
