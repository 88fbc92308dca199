using WelraroLib;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

namespace DorroRa.Service.Contents
{
    //! 스테이지 플레이 중단에 대한 요청
    /*!
     * 플레이 중단. 게임 중 재시작을 눌러서는 곤란. 이건 광고를 거부하고 재접속한 경우에만 사용해야 합니다!
     */
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct QuitStage
    {        
        [JsonProperty(PropertyName = "s", Required = Required.Always)] public Int64 GameSeq; //!< 강제 쿼리를 위해 사용
        [JsonProperty(PropertyName = "m", Required = Required.Always)] public int MoveCount; //!< 소모된 무브 카운트
        /// <summary>
        /// Required.Always: use an empty list when nothing failed, because null makes writing
        /// throw.
        /// </summary>
        [JsonProperty(PropertyName = "mi", Required = Required.Always)] public List<FailMissionInfo> FailMissionInfos; // 실패미션정보
    }
}
