/*
 * Request holding two required flags, "f" and "d". Both are false when the struct is created with
 * new.
 */
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct DataSync
    {
        [JsonProperty(PropertyName = "f", Required = Required.Always)] public bool ForceToServer;
        [JsonProperty(PropertyName = "d", Required = Required.Always)] public bool ForceSyncDirty;
    }
}
