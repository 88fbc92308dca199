/*
 * Extension methods that read and update the saved zone and stage records in the player's active
 * context. Zone and stage numbers are first turned into ids through ZoneDataHelper and
 * StageDataHelper, then matched against each record's type field. IsAllStageCleared is the
 * exception: it takes the list of required stages from the static ZoneTable and looks up the saved
 * record for each one. SetStageCleared changes the record in memory and leaves saving to the
 * caller.
 */
using System.Collections.Generic;
using System.Linq;
using static DorroRa.Config.Game;
using Momo.DebugSupport;
using static DorroRa.Repository;
using UnityEngine;

namespace DorroRa
{
    // In the DorroRa files "Stage" means the saved stage record, not the in-game MonoBehaviour of the global namespace.
    using Stage = Repository.Stage;
    public static class GameDataExtensions
    {
        /// <summary>
        /// 지형 번호가 주어졌을 때 해당 지형에 포함되는 스테이지 데이터 반환
        /// </summary>
        public static IEnumerable<Stage> AllStages(this Player player, int? zoneNo = null)
        {
            // A null zoneNo means every zone in the active context. A zone number with no saved
            // zone falls through to the empty sequence below.
            if (zoneNo != null)
            {
                var zoneData = player.GetZoneData(zoneNo.Value);
                if (zoneData != null)
                {
                    return zoneData.stages;
                }
            }
            else
            {
                // Stages are yielded zone by zone, in the order the zones are held in the context.
                return player.active_context().zones.SelectMany(z => z.stages);
            }
            return Enumerable.Empty<Stage>();
        }

        /// <summary>
        /// [days] 특정 지형의 모든 스테이지를 소정의 성적 이상으로 클리어하였는지 확인
        /// </summary>
        public static bool IsAllStageCleared(this Player player, int zoneNo, StageClearGrade minimumMedal = StageClearGrade.Bronze)
        {
            // While a LobbyMapInfoTool instance exists, the check is bypassed and every zone
            // counts as cleared.
            if (LobbyMapInfoTool.Instance != null)
            {
                return true;
            }

            // The static table decides which stages are required. A required stage with no saved
            // record therefore fails the whole check.
            var staticZoneData = ZoneTable.find(ZoneDataHelper.ZoneNoToZoneId(zoneNo));
            if (staticZoneData == null)
            {
                return false;
            }
            // Bonus stages are excluded. A zone whose only stages are bonus stages passes, because
            // All over an empty sequence is true.
            return staticZoneData.stages.Where(s => s.is_bonus_stage() == false).All(s =>
            {
                var staveData = GetStageData(player, StageDataHelper.StageIdToStageNo(s.type));
                if (staveData == null)
                {
                    return false;
                }
                // The saved medal is compared as an int against the enum value. For example, a
                // record holding exactly the minimumMedal value passes.
                return staveData.clear_medal >= (int)minimumMedal;
            });
        }

        /// <summary>
        /// 스테이지를 클리어함을 확인.
        /// 스테이지 최초 클리어 날짜는 최초 1회만 기록.
        /// 클리어한 횟수 갱신.
        /// 스테이지 스코어는 최고 스코어로 갱신.
        /// </summary>
        public static Stage SetStageCleared(this Player player, int stageNo, int score)
        {
            var stageData = GetStageData(player, stageNo);
            if (stageData != null)
            {
                // This check runs before cleared_count is raised, so first_cleared_date is stamped
                // only when the stage was not yet cleared.
                if (!stageData.cleared())
                {
                    stageData.first_cleared_date = System.DateTime.Now;
                }

                stageData.cleared_count += 1;
                // Keeps the best score: a stored 1200 with a new 900 stays 1200.
                stageData.score = Mathf.Max(stageData.score, score);
            }
            // Returns null when no record exists for stageNo.
            return stageData;
        }

        public static Zone GetZoneData(this Player player, int zoneNo)
        {
            var zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo);

            var ctx = player.active_context();
            // Returns null when the active context holds no zone with that id.
            return ctx.zones.FirstOrDefault(z => z.type == zoneId);
        }

        /// <summary>
        /// [days] 스테이지 번호로 스테이지 데이터 구하기
        /// </summary>
        public static Stage GetStageData(this Player player, int stageNo)
        {
            return player.active_context().find_stage(stageNo);
        }

        /// <summary>
        /// 지역 메달 카운트 가져오기
        /// [days] 지형에 있는 스테이지의 획득 메달 수 구하기
        /// </summary>
        public static int GetMedalCount(this Player player, int zoneNo)
        {
            var zoneData = player.GetZoneData(zoneNo);
            // Adds up the clear_medal values of the zone's saved stages. A missing zone gives 0.
            return zoneData == null ? 0 : zoneData.stages.Sum(s => s.clear_medal);
        }

        public static Stage find_stage(this PlayerContext ctx, int stageNo)
        {
            var stageType = StageDataHelper.StageNoToStageId(stageNo);
            // Searches the stages of every zone and returns the first whose type equals the
            // converted id, or null.
            return ctx == null ? null : ctx.zones.SelectMany(z => z.stages).FirstOrDefault(s => s.type == stageType);
        }

        public static Zone find_zone(this PlayerContext ctx, Stage stage)
        {
            // Returns the first zone holding a stage equal to the given one by ==, or null.
            return ctx == null ? null : ctx.zones.Where(z => z.stages.Any(s => s == stage)).FirstOrDefault();
        }

        public static Zone find_zone(this PlayerContext ctx, int zoneNo)
        {
            if (ctx == null)
            {
                return null;
            }
            var zoneId = ZoneDataHelper.ZoneNoToZoneId(zoneNo);
            return ctx.zones.FirstOrDefault(z => z.type == zoneId);
        }

        /// <summary>
        /// This is an iterator, so non-bonus stages yield nothing. Each bonus reward is tagged with
        /// the requested grade, whatever the grade is.
        /// </summary>
        public static IEnumerable<Data.StageClearReward> clear_reward(this ZoneTable.Stage stage, StageClearGrade grade)
        {
            if (stage.is_bonus_stage())
            {
                foreach (var r in stage.bonus_rewards)
                {
                    yield return new Data.StageClearReward {
                        Grade = grade,
                        Item = r.ToItem()
                    };
                }
            }
        }
    }
}
