/*
 * Holds the game-wide settings record and reads it lazily from the "Settings" database.
 */
using UnityEngine;
using LiteDB;
using DorroRa.Service;
using System.Linq;
using UniRx;
using Newtonsoft.Json.Linq;

namespace DorroRa.Data
{
	public class GlobalSetting
	{
		public BonusStageMedalSetting bonus_stage_medal { get; set; }
		public StarBoxSetting starbox { get; set; }
		public string cdn_url { get; set; }
		public string support_url { get; set; }
		public string review_url { get; set; }

		/// <summary>
		/// BsonIgnore keeps this static accessor out of the stored document; it calls Load on first
		/// access, and Load runs again on every access while the collection holds no record.
		/// </summary>
		[LiteDB.BsonIgnore]
		static public GlobalSetting Instance
		{
			get
			{
				if (_settings == null)
					Load();

				return _settings;
			}
		}

		/// <summary>
		/// Opens the database, takes the first record of its "Settings" collection (null when
		/// empty), then closes the database.
		/// </summary>
		static public void Load()
		{
			var database = Singleton<DatabaseService>.Instance["Settings"];
			var connection = database.Open();
			var settings = connection.GetCollection<GlobalSetting>("Settings");
			_settings = settings.FindAll().FirstOrDefault();
			database.Close();
		}

		static private GlobalSetting _settings;
	}
}
