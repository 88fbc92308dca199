/*
 * Request listing friend user ids under the required key "f". An empty list is written fine, but a
 * null one throws.
 */
using WelraroLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct SendHeartToFriends
    {
        [JsonProperty(PropertyName = "f", Required = Required.Always)] public List<string> FriendUserIDs;
    }
}
