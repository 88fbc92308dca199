/*
 * Mail sync: the request sends a mail list under "m", and the nested ResultData returns one under
 * the same key. Result is not serialized with the request.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorroRa.Service.Contents
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct SyncMail
    {
		[JsonProperty(PropertyName = "m", Required = Required.Always)]
		public List<Mail> Mails;

		[System.Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public struct ResultData
		{
			[JsonProperty(PropertyName = "m", Required = Required.Always)]
			public List<Mail> Mails;
		}
		public ResultData Result;
	}
}
