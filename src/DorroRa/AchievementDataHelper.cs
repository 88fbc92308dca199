using static DorroRa.Config.Game.AchievementRewardTable;
using static DorroRa.Config.Game;
using DorroRa.Service;
using Newtonsoft.Json.Linq;
using static DorroRa.Repository;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DorroRa
{
	public static class AchievementDataHelper
	{
		public static IEnumerable<int> GetAchievementRewardFor(ItemId rewardId)
		{
			// Returns every achievement whose car rewards include the item. This is lazy, so the
			// table is read at enumeration.
			return AchievementRewardTable.records.list.Where(r => r.car_reward.Any(i => i == (int)rewardId))
				.Select(r => r.type);
		}
		
		public static AchievementRewardTable.AchievementReward GetAchievementConfig(int achievementId)
		{
			return AchievementRewardTable.find(achievementId);
		}

		public static Repository.AchievementReward GetAchievementReward(int achievementId)
		{
			var context = GameDataHelper.GetActiveContext();
			if (context == null)
				return null;

			var descriptor = GetAchievementConfig(achievementId);
			if (descriptor != null)
				return context.find_achievement(descriptor);

			return null;
		}

		public static System.Tuple<AchievementConditionType, int, int> GetUnlockCondition(int transportId)
		{
			var descriptor =  AchievementRewardTable.find(transportId);

			if (descriptor != null)
			{
				var nStmt = descriptor.condition.FirstOrDefault();
				if (nStmt != null)
				{
					// The ints come from values 0 and 1 of the first condition.
					return System.Tuple.Create<AchievementConditionType, int, int>(
						(AchievementConditionType)nStmt.type,
						Mathf.RoundToInt(nStmt.get_value(0)),
						Mathf.RoundToInt(nStmt.get_value(1)));
				}
			}

			return null;
		}

		public static int GetCurrentValue(int achievementId)
		{
			var reward = GetAchievementReward(achievementId);
			return reward == null ? 0 : reward.current;
		}

		public static int GetGoalValue(int achievementId)
		{
			var reward = GetAchievementReward(achievementId);
			return reward == null ? 0 : reward.goal;
		}

		public static bool IsAchieved(int achievementId)
		{
			var reward = GetAchievementReward(achievementId);
			return reward != null && reward.is_achieved;
		}

		public static bool IsRewardReceived(int achievementId)
		{
			// False when there is no context or no record. Counts as received only when every
			// rewarded transport is owned, and true if the reward list is empty.
			var reward = GetAchievementReward(achievementId);
			var result = reward != null && reward.descriptor().car_reward.All(GameDataHelper.HasTransport);

			return result;
		}

		public static Repository.AchievementReward SetCurrentValue(int achievementId, int value)
		{
			var reward = GetAchievementReward(achievementId);
			if (reward != null)
			{
				reward.current = value;
				reward.on_revision();
				
				Repository.Data.save();
				
				return reward;
			}

			return null;
		}
		
		public static float GetProgress(int achievementId)
		{
			var reward = GetAchievementReward(achievementId);
			if (reward != null)
			{
				return reward.progress;
			}

			return 0.0f;
		}

		/// <summary>
		/// The player's achievement records whose descriptor passes the filter, each as it stood before this call:
		/// a copy, so that a caller can tell the state before an UpdateAchievement from the one after.
		/// </summary>
		public static IEnumerable<Repository.AchievementReward> GetAchievements(System.Func<AchievementRewardTable.AchievementReward, bool> filter)
		{
			var context = GameDataHelper.GetActiveContext();
			if (context == null)
				return Enumerable.Empty<Repository.AchievementReward>();

			return AchievementRewardTable.records.list.Where(filter)
				.Select(d => new Repository.AchievementReward(d) { current = context.find_achievement(d).current })
				.ToList();
		}

		/// <summary>
		/// Whether a value passes the achievement's condition of this type: the statement's first value is the
		/// operand (a stage number, a lullaby id, a count...). A missing value passes only with Always.
		/// </summary>
		public static bool CheckAchievementCondition(Repository.AchievementReward reward, AchievementConditionType condition, int? currValue, AchievementComp comp)
		{
			var statement = reward.descriptor()?.condition?.FirstOrDefault(s => s.type == (int)condition);
			if (statement == null)
				return false;
			if (comp == AchievementComp.Always)
				return true;
			if (currValue == null)
				return false;

			var operand = Mathf.RoundToInt(statement.get_value(0));
			switch (comp)
			{
				case AchievementComp.Equals: return currValue.Value == operand;
				case AchievementComp.GreaterOrEquals: return currValue.Value >= operand;
				case AchievementComp.Less: return currValue.Value < operand;
			}
			return false;
		}

		/// <summary>
		/// Stores the achievement's new count; false when the player has no such achievement.
		/// </summary>
		public static bool UpdateAchievement(int achievementId, int value)
		{
			return SetCurrentValue(achievementId, value) != null;
		}

		/// <summary>
		/// Whether the stored record of this achievement has reached its goal now.
		/// </summary>
		public static bool CheckAchievementAchieved(Repository.AchievementReward reward)
		{
			return IsAchieved(reward.type);
		}
	}
}
