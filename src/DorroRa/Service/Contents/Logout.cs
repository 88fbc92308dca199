/*
 * Request holding only the login type, written under "pe", the same key the Login request uses.
 */
using WelraroLib;
using Newtonsoft.Json;
using DorroRa.Data;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct Logout
    {
        [JsonProperty(PropertyName = "pe", Required = Required.Always)] public LoginType LoginType; // 로그인 종류 (Normal, Facebook, Guest)
    }
}
