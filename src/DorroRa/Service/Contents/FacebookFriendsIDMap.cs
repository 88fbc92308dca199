/*
 * Facebook friend data: a list of Facebook ids beside a list of friend profiles. Each profile
 * holds a user id, a transport item id, the last stage number and a coin count. Unlike most
 * request types here, the keys are readable words rather than one or two letters.
 */
using WelraroLib;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct FacebookFriendProfile
    {
        [JsonProperty(PropertyName = "uid", Required = Required.Always)] public string UserID;
        [JsonProperty(PropertyName = "tid", Required = Required.Always)] public ItemId TransportID;
        [JsonProperty(PropertyName = "lsno", Required = Required.Always)] public int LastStageNo;
        [JsonProperty(PropertyName = "coin", Required = Required.Always)] public int CoinCount;
    }

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct FacebookFriendsIDMap
    {
        [JsonProperty(PropertyName = "FacebookIDList", Required = Required.Always)] public List<string> FacebookIDList;
        [JsonProperty(PropertyName = "ProfileList", Required = Required.Always)] public List<FacebookFriendProfile> ProfileList;
    }
}
