using WelraroLib;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct PlayStage
    {
        [JsonProperty(PropertyName = "sn", Required = Required.Always)] public int StageNo;                    // 몇 스테이지를 시작할 것인지 == 하트 하나 사용
        /// <summary>
        /// Required.Always: send an empty list when no booster is used, because null makes writing
        /// throw.
        /// </summary>
        [JsonProperty(PropertyName = "ui", Required = Required.Always)] public List<ItemId> UsingBoosterItemIds;  // 스테이지 시작시 부스터 아이템 사용 목록 (하나의 스테이지에 4개 아이템까지 사용 가능)

        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public struct Result
        {
            /// <summary>
            /// In the reply, "sn" holds the zone number, not the stage number sent under the same
            /// key in the request.
            /// </summary>
            [JsonProperty(PropertyName = "sn", Required = Required.Always, Order = 1)] public int ZoneNo;               // 구역 번호
            [JsonProperty(PropertyName = "s", Required = Required.Always, Order = 2)] public long PlaySeq;              // 접근 부정 방어용 시드
            [JsonProperty(PropertyName = "p", Required = Required.Always, Order = 3)] public StageClearGrade PrevClearGrade;   // 플레이 전 클리어 상태 (단 이 정보는 플레이 상의 효용성이 없는 정보임)
        }
        public Result ResultData;
    }
}
