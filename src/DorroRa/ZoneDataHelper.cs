/*
 * Answers questions about zones and their stages by combining the static zone table with the
 * active player's saved progress. Zone numbers and zone ids convert through a fixed 600000 offset,
 * and stage order within a zone maps linearly onto a fixed count of map nodes. When a
 * LobbyMapInfoTool instance exists, star, grade and reward queries skip player data and report
 * full stars, a gold bonus grade and no rewards. The collection update methods create completion
 * records for fully cleared collections, then send the transport-mark notification and save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DorroRa.Util;
using static DorroRa.Config.Game;
using DorroRa.Data;
using UnityEngine;
using Momo;

namespace DorroRa
{
	public static class ZoneDataHelper
	{
        public static bool IsZoneOpened(int zoneNo)
        {
            var zone = Repository.Data.player.GetZoneData (zoneNo);
            // A zone without player data counts as not opened.
            return zone?.is_opened == true;
        }

        public static int ZoneNoToZoneId( int zoneNo )
		{
			// Zone number 5 maps to zone id 600005.
			return 600000 + zoneNo;
		}

		public static int ZoneIdToZoneNo( int zoneId )
		{
			// Only ids from 600000 to 609999 convert, so 600005 gives 5 and any other id gives 0.
			if( zoneId / 10000 == 60 )
				return zoneId % 10000;
			return 0;
		}

		public static int GetLastZoneNo()
		{
			// Nullable values let Max return null on an empty table, which becomes 0.
			var last_zone = ZoneTable.list.Select( z => (int?)ZoneIdToZoneNo( z.type ) ).Max();
			return last_zone == null ? 0 : last_zone.Value;
		}

		public static int GetMaxStarCount( int zoneNo )
		{
			if( LobbyMapInfoTool.Instance != null )
			{
				var zoneData = ZoneTable.find( ZoneDataHelper.ZoneNoToZoneId( zoneNo ) );
				// With 10 non-bonus stages this returns 30.
				return zoneData.stages.Where( s => !s.is_bonus_stage() ).Count() * 3;
			}

			var zoneId = ZoneDataHelper.ZoneNoToZoneId( zoneNo );
			var zoneTable = Config.Game.ZoneTable.find( zoneId );
			if( zoneTable != null )
			{
				// Each non-bonus stage contributes the star points between not cleared and gold.
				return zoneTable.stages.Where( s => !s.is_bonus_stage() ).Count() * StarBoxDataHelper.GetStarPointCount( StageClearGrade.NotCleared, StageClearGrade.Gold );
			}
			return 0;
		}

		public static int GetReceivedStarCount( int zoneNo )
		{
			if( LobbyMapInfoTool.Instance != null )
			{
				// With the lobby map tool present every star counts as received.
				return GetMaxStarCount( zoneNo );
			}

			var zoneData = Repository.Data.player.GetZoneData( zoneNo );
			if( zoneData != null )
			{
				// Each normal stage adds the points from not cleared up to its saved medal, so
				// uncleared stages add nothing.
				return zoneData.stages
					.Where( s => !s.IsBonusStage() )
					.Sum( s => StarBoxDataHelper.GetStarPointCount( StageClearGrade.NotCleared, (StageClearGrade)s.clear_medal ) );
			}
			return 0;
		}

		public static StageClearGrade GetBonusStageClearGrade( int zoneNo )
		{
			if( LobbyMapInfoTool.Instance != null )
			{
				return StageClearGrade.Gold;
			}

			var stageData = GameDataHelper.GetBonusStageData( zoneNo );
			if( stageData != null )
			{
				return (StageClearGrade)stageData.clear_medal;
			}
			return StageClearGrade.NotCleared;
		}

		public static IEnumerable<Item> GetBonusStageClearReward( int zoneNo, StageClearGrade clearGrade )
		{
			if( LobbyMapInfoTool.Instance != null )
			{
				return System.Linq.Enumerable.Empty<Item>();
			}

			var zoneId = ZoneNoToZoneId( zoneNo );
			// Rewards are returned only once the bonus stage has some clear grade above not
			// cleared.
			if( clearGrade > StageClearGrade.NotCleared )
			{
				var zoneData = ZoneTable.find( zoneId );
				if( zoneData != null )
				{

					var stage = zoneData.bunus_stage_descriptor();
					if( stage != null )
					{
						var rewards = stage.bonus_rewards;
						if( rewards != null )
						{
							// Each reward amount is the first value of its entry, rounded to the
							// nearest integer.
							return rewards.Select( s => new Item( (ItemId)s.type, Mathf.RoundToInt( s.get_value( 0 ) ) ) );
						}
					}

				}
			}
			return System.Linq.Enumerable.Empty<Item>();
		}

		public static int GetFirstStageNo( int zoneNo )
		{
			var zoneId = ZoneNoToZoneId( zoneNo );
			var zoneData = ZoneTable.find( zoneId );

			if( zoneData != null )
			{
				// Bonus stages are excluded, and a zone with no normal stages gives 0.
				var first_stage = zoneData.stages.Where( s => !s.is_bonus_stage() ).Select( s => (int?)StageDataHelper.StageIdToStageNo( s.type ) ).Min();
				return first_stage == null ? 0 : first_stage.Value;
			}
			return 0;
		}

		public static int GetLastStageNo( int zoneNo )
		{
			var zoneId = ZoneNoToZoneId( zoneNo );
			var zoneData = ZoneTable.find( zoneId );

			if( zoneData != null )
			{
				var last_stage = zoneData.stages.Where( s => !s.is_bonus_stage() ).Select( s => (int?)StageDataHelper.StageIdToStageNo( s.type ) ).Max();
				return last_stage == null ? 0 : last_stage.Value;
			}
			return 0;
		}

		public static int GetStageOrder( int stageNo, int? zoneNo = null )
		{
			if( StageDataHelper.IsBonusStage( stageNo ) )
				return 0;

			var stageZoneNo = StageDataHelper.GetZoneNo( stageNo );
			// The stage's own zone is used when no zone is passed.
			var _zoneNo = zoneNo ?? stageZoneNo;
			if( _zoneNo != stageZoneNo )
				return GetLastStageNo( _zoneNo );
			// The order is zero-based, so with a first stage of 41, stage 43 has order 2.
			return stageNo - GetFirstStageNo( _zoneNo );
		}

		public static bool IsLastStage( int zoneNo, int stageNo )
		{
			return GetLastStageNo( zoneNo ) == stageNo;
		}

		public static bool IsFirstStage(int zoneNo, int stageNo)
		{
			return GetFirstStageNo(zoneNo) == stageNo;
		}

		public static bool IsZoneUnlockable( int zoneNo )
		{
			var zoneId = ZoneNoToZoneId( zoneNo );
			var prevZoneId = ZoneNoToZoneId( zoneNo - 1 );
			var ctx = GameDataHelper.GetActiveContext();
			var prevZoneData = ctx.find_zone( zoneNo - 1 );

			// A previous zone with no player data, which includes zone 0 when asking about zone 1,
			// leaves this zone unlockable.
			if( prevZoneData == null )
				return true;

			// Otherwise every normal stage of the previous zone must carry a medal above zero.
			return prevZoneData.stages
				.Where( s => !s.IsBonusStage() )
				.All( s => s.clear_medal > 0 );
		}

		public static ItemRewardState CompletedZoneCollectionRewardState( int collcetionID )
		{
			var config = ZoneCollectionTable.find( collcetionID );
			// An unknown id is logged and reported as Invalid; a known collection with no record
			// is Disable, and a record is Taken or Active by its rewarded flag.
			if ( config == null ) {
				Logger.LogFormat( "[GameDataHelper] {0} is invalid collection id", collcetionID );
				return ItemRewardState.Invalid;
			}

			var ctx = GameDataHelper.GetActiveContext();
			var data = ctx.find_collection ( config );
			if ( data == null )
				return ItemRewardState.Disable;

			return data.is_rewarded ? ItemRewardState.Taken : ItemRewardState.Active;
		}

		public static int GetZoneCollectionCurrentCount(this ZoneCollectionTable.ZoneCollection collection)
		{
			int count = 0;
			var ctx = GameDataHelper.GetActiveContext();

			// A zone id without player data is logged and not counted.
			foreach( var zoneId in collection.zones )
			{
				var zoneData = ctx.find_zone ( ZoneTable.find( zoneId ) );
				if( zoneData == null )
				{
                    Logger.LogError( string.Format( "[ZoneDataHelper] Zone({0}) not found in ZoneCollection ({1})", zoneId, collection.type ) );
                }
                if ( zoneData?.cleared () == true )
				{
					++count;
				}
			}
			return count;
		}

		public static int GetCollectionIdByChapterId( int chapterId )
		{
			var collections = ZoneCollectionTable.list;
			foreach ( var collection in collections )
			{
				// The chapter id is treated as a zone number and compared by its zone id.
				Func<int, bool> contains = (z) => z == ZoneDataHelper.ZoneNoToZoneId( chapterId );
				if ( collection.zones.Where ( contains ).Any () )
				{
					return collection.id;
				}
			}
			// -1 means no collection contains the chapter's zone.
			return -1;
		}

		public static void UpdateAllZoneCollectionStatus()
		{
			Repository.PlayerContext ctx = GameDataHelper.GetActiveContext ();
			bool collection_free_unlock;
			foreach ( var collection_item in Config.Game.ZoneCollectionTable.list )
			{
				// 무료개방 여부 설정
				collection_free_unlock = collection_item.zones.All ( (zoneId) => ctx.find_zone ( ZoneDataHelper.ZoneIdToZoneNo ( zoneId ) )?.cleared () == true );
				if ( collection_free_unlock ) {
					var collectionDB = ctx.find_collection ( collection_item );
					// An existing record is left unchanged, so repeated calls add nothing twice.
					if ( collectionDB == null ) {
						collectionDB = new Repository.CompletedCollection ( collection_item );
						ctx.completed_collections.Add ( collectionDB );
						collectionDB.on_revision ();
					}
				}
			}
			// The notification and save run once after the loop, even when nothing changed.
			NotiCenter.Instance.Notify( NotiCenter.eNotification.OnUpdateNewTransportMark );
			Repository.Data.save ();
		}

		public static void UpdateZoneCollectionStatus( int collectionId )
		{
			var config = ZoneCollectionTable.find( collectionId );
			if ( config != null )
			{
				Repository.PlayerContext ctx = GameDataHelper.GetActiveContext ();
				var data = ctx.find_collection ( config );
				// A missing record is created only when every zone in the collection is cleared;
				// an unknown id skips straight to the notification and save.
				if ( data == null ) {
					bool collection_free_unlock = config.zones.All ( (zoneId) => ctx.find_zone ( ZoneDataHelper.ZoneIdToZoneNo ( zoneId ) )?.cleared () == true );
					if ( collection_free_unlock ) {
						var completedCollectionDB = new Repository.CompletedCollection ( config );
						ctx.completed_collections.Add ( completedCollectionDB );
						completedCollectionDB.on_revision ();
					}
				}
			}
			NotiCenter.Instance.Notify( NotiCenter.eNotification.OnUpdateNewTransportMark );
			Repository.Data.save();
		}

		public static bool HasZoneCollection()
		{
			Repository.PlayerContext ctx = GameDataHelper.GetActiveContext();

			foreach ( var completedCollection in ctx.completed_collections )
			{
				// Any completion record whose reward is still unclaimed makes this true.
				if ( !completedCollection.is_rewarded ) {
					return true;
				}
			}
			return false;
		}

		public static bool IsLastStory(int zoneNo, int storyID)
		{
			int zoneId = ZoneNoToZoneId (zoneNo);
			var zone = ZoneTable.find (zoneId);
			if ( zone != null )
				return zone.stages.Where ( (s) => s.has_story () ).Max ( (s) => s.story_ids.Last () ) == storyID;

			return false;
		}

		public static int OrderToNodeId( int order, int zoneNo )
		{
			// Orders spread evenly across nodes: with 5 normal stages, order 0 gives node 1 and
			// order 4 gives node CHAPTER_STAGE_COUNT.
			return Mathf.RoundToInt(order * (1.0f / (GetNormalStageCount(zoneNo) - 1.0f)) * (DateUtil.CHAPTER_STAGE_COUNT - 1)) + 1;
		}

		public static int NodeIdToOrder( int nodeId, int zoneNo )
		{
			nodeId -= 1;
			// The inverse mapping: node 1 gives order 0 and node CHAPTER_STAGE_COUNT gives the
			// last order.
			return Mathf.RoundToInt(nodeId * ( 1.0f / (DateUtil.CHAPTER_STAGE_COUNT - 1.0f)) * (GetNormalStageCount(zoneNo) - 1.0f));
		}

		public static int GetNormalStageCount( int zoneNo )
		{
			var zone = ZoneTable.find( ZoneNoToZoneId( zoneNo ) );
			// An unknown zone has no normal stages.
			return zone?.stages.Where( s => !s.is_bonus_stage() ).Count() ?? 0;
		}

		public static int GetStageStarNodeId(int stageNo)
		{
			int zoneNo = StageDataHelper.GetZoneNo(stageNo);
			// The stage's order within its own zone picks its star node.
			return OrderToNodeId(GetStageOrder(stageNo), zoneNo);
		}

		public static int GetStageOrderByStarNodeId( int nodeId, int zoneNo )
		{
			return NodeIdToOrder(nodeId, zoneNo);
		}

		public static bool IsAllNormalStageCleared( int zoneNo )
		{
			var z = ZoneTable.find( ZoneNoToZoneId( zoneNo ) );
			// An unknown zone is not cleared, while a zone with no normal stages is.
			if( z == null )
			{
				return false;
			}

			foreach( var schedule in z.stages.Where( s => !s.is_bonus_stage() ))
			{
				var grade = StageDataHelper.GetStageClearGrade( StageDataHelper.StageIdToStageNo( schedule.type ) );
				if( grade == StageClearGrade.NotCleared )
				{
					return false;
				}
			}

			return true;
		}

		public static bool IsBonusStageUnlock( int zoneNo )
		{
			return IsAllNormalStageCleared( zoneNo );
		}
	}
}
