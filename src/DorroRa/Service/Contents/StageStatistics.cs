using WelraroLib;
using Newtonsoft.Json;

namespace DorroRa.Service.Contents
{
    /// <summary>
    /// Per-stage counters sent inside ClearStage under "st". Every key is required and is written
    /// even at 0, so adding a field adds a key to every clear report.
    /// </summary>
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct StageStatistics
    {
        [JsonProperty(PropertyName = "rb", Required = Required.Always)]     public int RemovedBlockCount;   // 제거된 일반 블록 개수
        [JsonProperty(PropertyName = "rst", Required = Required.Always)]    public int RemovedStoneCount;   // 제거된 돌의 개수
        [JsonProperty(PropertyName = "ri", Required = Required.Always)]     public int RemovedIceCount;     // 제거된 얼음 개수
        [JsonProperty(PropertyName = "rc", Required = Required.Always)]     public int RemovedCageCount;    // 제거된 감옥(케이지) 개수
        [JsonProperty(PropertyName = "rl", Required = Required.Always)]     public int RemovedLavaCount;    // 제거된 용암 개수
        [JsonProperty(PropertyName = "rfs", Required = Required.Always)]    public int RemovedFidgetSpinnerCount; // 제거된 회전기 개수
        [JsonProperty(PropertyName = "rm", Required = Required.Always)]     public int RemainsMoves;          // 남은 움직일 수 있는 횟수
        [JsonProperty(PropertyName = "mc", Required = Required.Always)]     public int MaxComboCount;         // 최대 연쇄 블록룰 생성 횟수
        [JsonProperty(PropertyName = "rbx2", Required = Required.Always)]   public int RainbowBallx2CombineCount; // 레인보볼+레인보볼 조합 횟수
        [JsonProperty(PropertyName = "rbm", Required = Required.Always)]    public int RainbowBallMakeCount;  // 무지개 볼 생성 횟수
        [JsonProperty(PropertyName = "db", Required = Required.Always)]     public int DartBallMakeCount;     // 다트 생성 횟수
        [JsonProperty(PropertyName = "tb", Required = Required.Always)]     public int TNTBallMakeCount;      // TNT 생성 횟수
        [JsonProperty(PropertyName = "rkb", Required = Required.Always)]    public int RocketBallMakeCount;   // 로켓 생성 횟수        
    }
}
