/*
 * Holds the bronze, silver and gold medal counts for bonus stages; GlobalSetting stores it as its
 * bonus_stage_medal entry.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorroRa.Data
{
	public class BonusStageMedalSetting
	{
		public int bronze_medal_count { get; set; }
		public int silver_medal_count { get; set; }
		public int gold_medal_count { get; set; }
	}
}
