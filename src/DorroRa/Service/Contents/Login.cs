using WelraroLib;
using Toast;

using DorroRa.Data;
using System.Collections.Generic;
using JsonObjectAttribute = Newtonsoft.Json.JsonObjectAttribute;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;
using MemberSerialization = Newtonsoft.Json.MemberSerialization;
using Required = Newtonsoft.Json.Required;
using DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling;
using System;

namespace DorroRa.Service.Contents
{
    /// <summary>
    /// Login request. Only "ipk", "tk", "fid", "pnb", "cv" and "cr" may be missing on read. Null strings
    /// there are written as JSON null.
    /// </summary>
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct Login
    {
        [JsonProperty(PropertyName = "t", Required = Required.Always)] public string Token;               // 토큰
        [JsonProperty(PropertyName = "g", Required = Required.Always)] public bool IsGuest;               // 게스트=true, 계정로그인=false
        [JsonProperty(PropertyName = "v", Required = Required.Always)] public Version Version;            // 버전 정보
        [JsonProperty(PropertyName = "ps", Required = Required.Always)] public STAR_OSType OSType;         // OS 종류(0 - iOS / 1 - Android)
        [JsonProperty(PropertyName = "pe", Required = Required.Always)] public LoginType LoginType;        // 로그인 종류 (Normal)
        [JsonProperty(PropertyName = "dl", Required = Required.Always)] public STAR_LanguageType Language; // 언어(0: 한국어 / 1: 영어)
        [JsonProperty(PropertyName = "dov", Required = Required.Always)] public string OSName;             // OS 정보 (예, iOS: 13.00, Android: 21.00
        /// <summary>
        /// Required.Always: an empty list is fine for a user with no friends, but null is not.
        /// </summary>
        [JsonProperty(PropertyName = "f", Required = Required.Always)] public List<string> friendsList;    // 유저 아이디 리스트
        [JsonProperty(PropertyName = "ipk", Required = Required.Default)] public String UserID;            // 유저 아이디
        [JsonProperty(PropertyName = "tk", Required = Required.Default)] public String TransferUserID;     // 계정 이전시 토큰에 들어 있는 아이디
        [JsonProperty(PropertyName = "fid", Required = Required.Default)] public String FacebookId;      // 페이스북 아이디, 안드로이드만 사용
        /// <summary>
        /// With Ignore, false is omitted when written, so "pnb" appears in the request only when it
        /// is true.
        /// </summary>
        [JsonProperty(PropertyName = "pnb", Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)] public bool NetworkRestoration; // 인터넷 연결 복구 (<- ProcessID가 변경되지 않은 상태에서, /LOAD_DATA/의 요청을 처리하는 데 실패한 경우)
        /// <summary>
        /// Unlike "pnb", this flag is always written, false included.
        /// </summary>
        [JsonProperty(PropertyName = "pnl", Required = Required.Always)] public bool DoNotUpdateLobby; // 로비 업데이트 금지 (로비에 진입하지 않은 채로 /Login/로 게임을 끝낼 수 있음)
        [JsonProperty(PropertyName = "cv", Required = Required.Default)] public string ConfigVersion;       // 클라이언트 버전 정보
        /// <summary>
        /// It is written even when 0, because Default only relaxes reading.
        /// </summary>
        [JsonProperty(PropertyName = "cr", Required = Required.Default)] public int ConfigRevision;       // 클라이언트 리비전 정보
    }
}
