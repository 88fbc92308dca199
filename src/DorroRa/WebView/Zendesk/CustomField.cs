using System;
using Newtonsoft.Json;

namespace DorroRa.WebView.Zendesk
{
    /// <summary>
    /// Custom Field 초기화를 위한 정보 넘겨줄 때 쓰는 구조체
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public struct CustomField
    {
        [JsonProperty(PropertyName = "id",Required = Required.Always)]public Int64 Id;
        /// <summary>
        /// Because of AllowNull, "value" is always written, as JSON null when Value is null.
        /// </summary>
        [JsonProperty(PropertyName = "value", Required = Required.AllowNull)]public System.Object Value;
    }
}
