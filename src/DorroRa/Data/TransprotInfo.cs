/*
 * Plain data for one transport: its item id, whether it is collected, and its buffs with ability
 * values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorroRa.Data
{
	public class TransportInfo
	{
		public int itemId { get; set; }
		public bool isCollected { get; set; }
		public List<BuffInfo> buffInfos { get; set; }
	}

	public class BuffInfo
	{
		public int id { get; set; }
		public float ability { get; set; }
	}
}
