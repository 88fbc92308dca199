/*
 * Static queries over the static game tables (zones, stages, starboxes, cars) and the active
 * player context reached through Repository.Data. Stage and zone numbers are converted to and from
 * table ids through StageDataHelper and ZoneDataHelper, and most lookups return 0 or null when a
 * table entry or the player context is missing rather than throwing. Extension methods turn table
 * statements and repository items into Data.Item values, continue goods and TransportInfo objects.
 * Inventory ownership is read from GameService.Inventory, and elapsed days are counted in UTC
 * calendar days rather than 24-hour spans.
 */
using static DorroRa.Config;
using static DorroRa.Config.Game;
using static DorroRa.Config.Game.CarTable;
using static DorroRa.Config.Game.StarboxTable;
using static DorroRa.Config.Game.ZoneTable;
using DorroRa.Data;
using DorroRa.Service;
using Newtonsoft.Json.Linq;
using static DorroRa.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace DorroRa
{
	public static class GameDataHelper
	{
		/// <summary>
		/// True once the highest cleared normal stage is 10 or more, as computed by
		/// GetCurrentStageNo.
		/// </summary>
		public static bool IsUpdateAchievementPossible()
		{
			var currentStageNo = GetCurrentStageNo();
			Logger.LogError($"[IsUpdateAchievementPossible] {currentStageNo}");
			
			return currentStageNo > 9;
		}
		
		/// <summary>
		/// Counts calendar days between the active context's last attendance reward time and now,
		/// both in UTC. The context is dereferenced without a null check, so a player record must
		/// exist.
		/// </summary>
		public static int GetElapsedDaysFromLastDailybonusRewardReceived()
		{
			var context = GetActiveContext();

			var lastRewardReceivedUtcTime = TimeZoneInfo.ConvertTimeToUtc(context.last_attendance_reward_time);
			var nowUtcTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
		
			Logger.Log($"Check daily bonus reward timestamp\nLast Reward Received Time(UTC): {lastRewardReceivedUtcTime}, Current Time(UTC): {nowUtcTime}");
			
			// 년도 계산은, timestamp 대신 DateTime 을 쓰고 있어서 윤초 같은 문제는 없다고 보고 그대로 진행
			var yearsElpasedInDays = Mathf.Max(0, (new DateTime(nowUtcTime.Year, 1, 1) - new DateTime(lastRewardReceivedUtcTime.Year, 1, 1)).Days);
			// Day-of-year difference plus the days between the two New Year's days; last reward on
			// day 365 of a 365-day year and now day 2 of the next year gives 2 - 365 + 365 = 2.
			// Crossing midnight counts as one day even a minute apart.
			var lastDayOfYear = lastRewardReceivedUtcTime.DayOfYear;
			var currentDayOfYear = nowUtcTime.DayOfYear;
			var elapsedDaysFromLastReward = currentDayOfYear - lastDayOfYear + yearsElpasedInDays;

			return elapsedDaysFromLastReward;
		}
		
		/// <summary>
		/// Same UTC calendar-day count as above, for any given start time.
		/// </summary>
		public static int GetElapsedDays(DateTime fromLastTime)
		{
			var lastRewardReceivedUtcTime = TimeZoneInfo.ConvertTimeToUtc(fromLastTime);
			var nowUtcTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
		
			Logger.Log($"Check elapsed days timestamp\nLast Reward Received Time(UTC): {lastRewardReceivedUtcTime}, Current Time(UTC): {nowUtcTime}");
			
			// 년도 계산은, timestamp 대신 DateTime 을 쓰고 있어서 윤초 같은 문제는 없다고 보고 그대로 진행
			var yearsElpasedInDays = Mathf.Max(0, (new DateTime(nowUtcTime.Year, 1, 1) - new DateTime(lastRewardReceivedUtcTime.Year, 1, 1)).Days);
			var lastDayOfYear = lastRewardReceivedUtcTime.DayOfYear;
			var currentDayOfYear = nowUtcTime.DayOfYear;
			var elapsedDaysFromLastReward = currentDayOfYear - lastDayOfYear + yearsElpasedInDays;

			return elapsedDaysFromLastReward;
		}

		/// <summary>
		/// Days since the active context's first login, through GetElapsedDays; also needs a
		/// non-null context.
		/// </summary>
		public static int GetElapsedDaysFromFirstLogin()
		{
			var context = GetActiveContext();
			
			return GetElapsedDays(context.first_login_time);
		}
		
		
		/// <summary>
		/// Null when no player is loaded; callers below treat that as "no data".
		/// </summary>
		public static PlayerContext GetActiveContext()
		{
			if (Repository.Data.player == null)
				return null;

			return Repository.Data.player.active_context();
		}

		/// <summary>
		/// Compares with the highest non-bonus stage of the stage's zone, so a zone's bonus stage
		/// never counts as its last stage.
		/// </summary>
		public static bool IsLastStage(int stageNo)
		{
			var zoneNo = GameDataHelper.GetZoneNoOf(stageNo);
			var lastStageNoOfZone = LastStageNo(zoneNo);

			return lastStageNoOfZone == stageNo;
		}

		/// <summary>
		/// Smallest stage number in the zone, with bonus stages included; the int? cast lets Min
		/// return null on an empty list, which becomes 0, as does an unknown zone.
		/// </summary>
		public static int FirstStageNo(int zoneNo)
		{
			var zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo);
			var architure = ZoneTable.find(zoneId);

			if(architure == null)
				return 0;

			var minNo = architure.stages.Min(s => (int?)StageDataHelper.StageIdToStageNo(s.type));

			return minNo ?? 0;
		}
		
		/// <summary>
		/// With no zone given, the highest non-bonus stage number over every zone; otherwise the
		/// highest non-bonus stage number in that zone, or 0 for an unknown or empty zone.
		/// </summary>
		public static int LastStageNo(int? zoneNo = null)
		{
			if(zoneNo == null)
			{
				var maxNo = ZoneTable.list
						.SelectMany(z => z.stages)
						.Where(s => !s.is_bonus_stage())
						.Max(s => (int?)StageDataHelper.StageIdToStageNo(s.type));

				return maxNo ?? 0;
			}
			else
			{ 
				var zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo.GetValueOrDefault());
				var architure = ZoneTable.find(zoneId);

				if(architure == null)
					return 0;

				var maxNo = architure.stages
						.Where(s => !s.is_bonus_stage())
						.Max(s => (int?)StageDataHelper.StageIdToStageNo(s.type));

				return maxNo ?? 0;
			}
		}

		/// <summary>
		/// Order counts from 0 within the zone: first stage 11 and order 3 give stage 14.
		/// </summary>
		public static int GetStageNoOf(int zoneNo, int order)
		{
			var firstStageNo = FirstStageNo(zoneNo);

			return firstStageNo + order;
		}

		/// <summary>
		/// 스테이지 번호로 지역 번호 구하기
		/// </summary>
		/// <param name="stageNo">스테이지 번호</param>
		/// <returns>지역 번호</returns>
		public static int GetZoneNoOf(int stageNo)
		{
			// 0 when no zone contains the stage.
			var zone = GetZoneConfigOf(stageNo);

			return zone == null ? 0 : ZoneDataHelper.ZoneIdToZoneNo(zone.type);
		}
		
		/// <summary>
		/// 스테이지 번호로 지역 설정 정보 구하기
		/// </summary>
		/// <param name="stageNo">스테이지 번호</param>
		/// <returns>지역 설정 정보</returns>
		public static ZoneTable.Zone GetZoneConfigOf(int stageNo)
		{
			// Linear scan over every zone and stage; the first zone listing the stage id wins.
			var stageId = StageDataHelper.StageNoToStageId(stageNo);
			foreach(var zone in ZoneTable.list)
			{
				foreach(var stage in zone.stages)
				{
					if(stage.type == stageId)
						return zone;
				}
			}

			return null;
		}

		/// <summary>
		/// Starbox with the smallest type; an empty table makes the lookup use -1.
		/// </summary>
		public static Starbox FirstStarbox()
		{
			var minType = StarboxTable.records.Values.Min(s => (int?)s.type);

			return StarboxTable.find(minType ?? -1);
		}

		public static Starbox LastStarbox()
		{
			var maxType = StarboxTable.records.Values.Max(s => (int?)s.type);

			return StarboxTable.find(maxType ?? -1);
		}

		/// <summary>
		/// Closest type below the given one; with none, the lookup uses -1.
		/// </summary>
		public static Starbox PrevStarbox(int type)
		{
			var prevType = StarboxTable.records.Values.Where(s => s.type < type).Max(s => (int?)s.type);

			return StarboxTable.find(prevType ?? -1);
		}

		/// <summary>
		/// Closest type above the given one; past the end it returns the last starbox, so with
		/// types 1, 2, 3, NextStarbox(3) is starbox 3.
		/// </summary>
		public static Starbox NextStarbox(int type)
		{
			var nextType = StarboxTable.records.Values.Where(s => s.type > type).Min(s => (int?)s.type);
			if (nextType != null)
				return StarboxTable.find(nextType.Value);
			else
				return LastStarbox();
		}

		/// <summary>
		/// Statement type becomes the item id and its first value, rounded, the charged count; the
		/// free count stays 0.
		/// </summary>
		public static DorroRa.Data.Item ToChargedItem(this Statement stmt)
		{
			var itemId = (ItemId)stmt.type;
			var chargedCount = Mathf.RoundToInt(stmt.get_value(0));
			
			return new DorroRa.Data.Item(itemId, null, chargedCount);
		}

		public static DorroRa.Data.Item ToFreeItem(this Statement stmt)
		{
			var itemId = (ItemId)stmt.type;
			var freeCount = Mathf.RoundToInt(stmt.get_value(0));

			return new DorroRa.Data.Item(itemId, freeCount, null);
		}

		/// <summary>
		/// Statements convert to free items, as ToFreeItem does.
		/// </summary>
		public static DorroRa.Data.Item ToItem(this Statement stmt)
		{
			return stmt.ToFreeItem();
		}

		/// <summary>
		/// Copies both counts from the stored record.
		/// </summary>
		public static DorroRa.Data.Item ToItem(this Repository.Item item)
		{
			var itemId = (ItemId)item.type;
			var freeCount = item.free_count;
			var chargedCount = item.charged_count;

			return new DorroRa.Data.Item(itemId, freeCount, chargedCount);
		}

		/// <summary>
		/// Maps a booster statement to a continue option; a rainbow booster with value 1 gives a
		/// single rainbow ball and any other value the x2 option, and any other item type gives
		/// Invalid.
		/// </summary>
		public static StageContinueGoods ToStageContinueGoods(this Statement s)
		{
			switch (s.type)
			{
			case (int)ItemId.BoosterMoveUp: return StageContinueGoods.Move5;
			case (int)ItemId.BoosterLineBomb: return StageContinueGoods.MixBall;
			case (int)ItemId.BoosterRainbow:
				{
					if (Mathf.RoundToInt(s.get_value(0)) == 1)
						return StageContinueGoods.RainbowBall;
					else
						return StageContinueGoods.RainbowBallx2;
				};
			default: return StageContinueGoods.Invalid;
			}
		}
		
		/// <summary>
		/// Null car gives null; each skill statement becomes a buff whose ability is its first
		/// value.
		/// </summary>
		public static TransportInfo ToTransportInfo(this Car car)
		{
			if (car == null)
				return null;
			
			var result = new TransportInfo();
			result.itemId = car.type;
			result.isCollected = HasTransport(car);
			result.buffInfos = car.skills.Select(stmt =>
			{
				var buffInfo = new BuffInfo();
				buffInfo.id = stmt.type;
				buffInfo.ability = stmt.get_value(0);

				return buffInfo;
			}).ToList();

			return result;
		}

		/// <summary>
		/// Owned means an inventory count, free plus charged, above 0, looked up by the car's id.
		/// </summary>
		public static bool HasTransport(this Car transport)
		{
			var hasCount = GameService.Inventory[(ItemId)transport.id].Count;

			return hasCount > 0;
		}

		
		
		/// <summary>
		/// Ids outside the Transport category return false without touching the inventory.
		/// </summary>
		public static bool HasTransport(int transportId)
		{
			// 수송 능력만 판별해야 한다.
			var itemId = (ItemId)transportId;
			if (itemId.CategoryOf() != ItemCategory.Transport)
				return false;
			
			var hasCount = GameService.Inventory[itemId].Count;

			return hasCount > 0;
		}

		/// <summary>
		/// 구슬이 버프 해제한 양
		/// </summary>
		public static int GetBuffAbilityToInt(this DorroRa.Data.BuffInfo buffInfo)
		{
			if (buffInfo != null)
			{
				if (buffInfo.id == (int)BuffId.ScoreUp)
				{
					float buffAblity = buffInfo.ability * 100;
					return (int)buffAblity;
				}
				return (int)buffInfo.ability;
			}

			else
			{
				return 0;
			}

		}
		
		/// <summary>
		/// zone 의 보너스 스테이지 설정 구하기
		/// </summary>
		public static ZoneTable.Stage GetBonusStageDesc(int zoneNo)
		{
			var zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo);
			
			var zoneDesc = ZoneTable.find(zoneId);
			if (zoneDesc == null)
				return null;

			var stageDesc = zoneDesc.bunus_stage_descriptor();

			return stageDesc;
		}

		/// <summary>
		/// Finds the player's record for the zone's bonus stage, or null when the zone has no bonus
		/// stage or the player has no record for it. Reads Repository.Data.player directly, so a
		/// player must be loaded.
		/// </summary>
		public static Repository.Stage GetBonusStageData(int zoneNo)
		{
			var stageDesc = GetBonusStageDesc(zoneNo);
			if (stageDesc == null)
				return null;

			var zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo);
			var context = Repository.Data.player.active_context();
			var stageData = context.zones
						.Where(z => z.type == zoneId)
						.SelectMany(z => z.stages)
						.FirstOrDefault(s => s.type == stageDesc.type);
					
			return stageData; 
		}
		
		/// <summary>
		/// Zone 에 포함된 일반 스테이지 갯수 구하기
		/// </summary>
		/// <param name="zoneNo">Zone 의 번호</param>
		/// <param name="predicate">완료율 등 조건이 있을 때 사용하면 된다.</param>
		public static int GetNormalStageCount(int zoneNo, Predicate<Repository.Stage> predicate = null)
		{
			var zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo);
			var zoneDesc = ZoneTable.find(zoneId);

			if (zoneDesc == null)
				return 0;

			if (predicate != null)
			{
				var context = GetActiveContext();
				if (context == null)
					return 0;
				
				var zoneData = context.find_zone(zoneDesc);

				if (zoneData == null)
					return 0;

				return zoneDesc.stages.Where(s => !s.is_bonus_stage())
					.Where(s =>
					{
						var stage = zoneData.find_stage(s);

						return stage != null && predicate(stage);
					})
					.Count();
			}

			return zoneDesc.stages.Where(s => !s.is_bonus_stage()).Count();
		}


		/// <summary>
		/// 주어진 보너스 스테이지의 보상 목록 구하기
		/// </summary>
		/// <param name="stageNo">보너스 스테이지 번호</param>
		public static IEnumerable<StageClearReward> GetBonusStageRewards(int stageNo)
		{
			if(stageNo < MapManager.BONUS_MIN_LEVEL)
				yield break;

			var stageId = StageDataHelper.StageNoToStageId(stageNo);
			var stageDesc = ZoneTable.find_stage(stageId);

			if(stageDesc == null)
				yield break;

			foreach(var bonusReward in stageDesc.bonus_rewards)
			{
				yield return new StageClearReward
				{
					Grade = StageClearGrade.Bronze,
					Item = bonusReward.ToItem()
				};
			}
		}
		
		/// <summary>
		/// 보너스 스테이지 번호 구하기
		/// </summary>
		/// <param name="zoneNo">보너스 스테이지를 포함하는 zone 의 번호</param>
		/// <returns>최초로 발견하는 보너스 스테이지의 번호</returns>
		public static int GetBonusStageNo(int zoneNo)
		{
			var zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo);

			var zoneDesc = ZoneTable.find(zoneId);

			if(zoneDesc == null)
				return 0;

			return zoneDesc.stages.Where(s => s.is_bonus_stage())
						   .Select(s => StageDataHelper.StageIdToStageNo(s.type))
						   .FirstOrDefault();
		}

		/// <summary>
		/// 플레이어가 클리어한 일반 스테이지 중 가장 큰 번호 구하기
		/// </summary>
		public static int GetCurrentStageNo()
		{
			var context = GetActiveContext();
			var maxClearedStageNo = 0;

			if (context != null)
			{
				foreach(var zone in context.zones)
				{
					if (!zone.is_opened)
						continue;

					foreach(var stage in zone.stages)
					{
						if (stage.IsBonusStage())
							continue;

						var stageNo = StageDataHelper.StageIdToStageNo(stage.type);
						if(stage.cleared())
							maxClearedStageNo = Mathf.Max(stageNo, maxClearedStageNo);
					}
				}
			}
			
			return maxClearedStageNo;
		}
	}
}
