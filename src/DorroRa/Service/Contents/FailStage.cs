/*
 * Request reporting a failed stage with the game sequence, moves used, continues used, a give-up
 * flag and the failed-mission list. Every key is required on read, and a null list throws when
 * written.
 */
using WelraroLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

    namespace DorroRa.Service.Contents
    {
        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct FailStage
        {
            [JsonProperty(PropertyName = "s", Required = Required.Always)] public Int64 GameSeq;
            [JsonProperty(PropertyName = "m", Required = Required.Always)] public int MoveCount;
            [JsonProperty(PropertyName = "cr", Required = Required.Always)] public int ContinueCount;
            [JsonProperty(PropertyName = "g", Required = Required.Always)] public Boolean IsGiveup; // true - 게이지를 이용하여 스테이지 포기 버튼을 누른 경우 실패 이유가 '포기'로 기록됨
            [JsonProperty(PropertyName = "mi", Required = Required.Always)] public List<FailMissionInfo> FailMissionInfos;
    }
}
