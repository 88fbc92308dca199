using WelraroLib;
using Newtonsoft.Json;
using System;

namespace DorroRa.Service.Contents
{
    /// <summary>
    /// The continue count goes under "c" here, but under "cr" in ClearStage and FailStage.
    /// </summary>
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct RetryStage
    {
        [JsonProperty(PropertyName = "s", Required = Required.Always)] public Int64 GameSeq; //!< 강제 쿼리를 위해 사용
        [JsonProperty(PropertyName = "m", Required = Required.Always)] public int MoveCount; //!< 소모된 무브 카운트
        [JsonProperty(PropertyName = "c", Required = Required.Always)] public int ContinueCount; //!< 소모된 컨티뉴 카운트
    }
}
