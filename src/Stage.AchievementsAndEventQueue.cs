/*
 * Tracks per-stage and lifetime gameplay counters, reports them as achievement progress, and
 * manages the stage's event queue. Counters rise through callbacks with the `(eNotification,
 * object[])` signature and through `ApplyBoosterAchivement`. `ReportAchivementProgress` then sends
 * each lifetime counter to `HSPController` as a fraction of every tier's target. The Load methods
 * rebuild those lifetime counters from the controller's stored percent-complete values, so they
 * must run before new counts are added and before reporting. Editor helpers toggle fixtures, jelly
 * and jewel equipment on `BaseHold` cells. The event section queues `IEvent` items at the front or
 * back of `_events`, and the `_delay` coroutines defer a callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Momo;
using static Momo.NotiCenter;
using DorroRa;
using Opencoding.Console;
using Newtonsoft.Json;
using static Momo.Achievement;


public partial class Stage : MonoBehaviour
{
    /// <summary>
    /// 업적 보고하기
    /// </summary>
    public void ReportAchivementProgress()
    {
        // 일반게임일때만 보고하기
        if (Mode == GameMode.Normal)
        {
            // 진행한 스테이지 수
            Singleton<HSPController>.Instance.ProgressAchievement(ID.ClearStage15, (float)mapIndex / Momo.Achievement.TargetCount.ClearStage15, false, 1);
            // 진행한 스테이지 수
            Singleton<HSPController>.Instance.ProgressAchievement(ID.ClearStage150, (float)mapIndex / Momo.Achievement.TargetCount.ClearStage150, false, 1);
            // The cast to float matters: without it, a mapIndex of 30 against a target of 150
            // would divide as integers to 0 instead of 0.2. Stage-clear tiers pass false and a
            // step of 1, while the counter-based reports below pass true and the per-stage amount.
            Singleton<HSPController>.Instance.ProgressAchievement(ID.ClearStage300, (float)mapIndex / Momo.Achievement.TargetCount.ClearStage300, false, 1);
        }

        // 무지개 볼 제작 보고하기
        if (makedRainbowBallCount > 0)
        {
            // Each tier gets the same lifetime count divided by its own target, along with the
            // count gained on this stage. For example, 40 rainbow balls against a target of 500
            // gives 0.08.
            Singleton<HSPController>.Instance.ProgressAchievement(ID.MakingRainbow10Times, (float)makedRainbowBallCount / Momo.Achievement.TargetCount.MakingRainbow10Times, true, makedRainbowBallCountOnThisStage);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.MakingRainbow500Times, (float)makedRainbowBallCount / Momo.Achievement.TargetCount.MakingRainbow500Times, true, makedRainbowBallCountOnThisStage);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.MakingRainbow5000Times, (float)makedRainbowBallCount / Momo.Achievement.TargetCount.MakingRainbow5000Times, true, makedRainbowBallCountOnThisStage);
        }

        // 하이퍼 조합
        if (hyperCombinationCount > 0)
        {
            Singleton<HSPController>.Instance.ProgressAchievement(ID.BurstSpecialBlock50Times, (float)hyperCombinationCount / Momo.Achievement.TargetCount.BurstSpecialBlock50Times, true, hyperCombinationCountOnThisStage);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.BurstSpecialBlock200Times, (float)hyperCombinationCount / Momo.Achievement.TargetCount.BurstSpecialBlock200Times, true, hyperCombinationCountOnThisStage);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.BurstSpecialBlock2000Times, (float)hyperCombinationCount / Momo.Achievement.TargetCount.BurstSpecialBlock2000Times, true, hyperCombinationCountOnThisStage);
        }

        // 더블 무지개
        if (doubleRainbowBallCount > 0)
        {
            // BurstDoubleRainbow is reported as fully reached (fraction 1) whenever at least one
            // double rainbow has been counted in total.
            Singleton<HSPController>.Instance.ProgressAchievement(ID.BurstDoubleRainbow, 1, false, 1);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.BurstDoubleRainbow25Times, (float)doubleRainbowBallCount / Momo.Achievement.TargetCount.BurstDoubleRainbow25Times, true, doubleRainbowBallCountOnThisStage);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.BurstDoubleRainbow100Times, (float)doubleRainbowBallCount / Momo.Achievement.TargetCount.BurstDoubleRainbow100Times, true, doubleRainbowBallCountOnThisStage);
        }

        // 부스터 사용
        if (usedBoosterCount > 0)
        {
            Singleton<HSPController>.Instance.ProgressAchievement(ID.UseBooster5Times, (float)usedBoosterCount / Momo.Achievement.TargetCount.UseBooster5Times, true, usedBoosterCountOnThisStage);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.UseBooster50Times, (float)usedBoosterCount / Momo.Achievement.TargetCount.UseBooster50Times, true, usedBoosterCountOnThisStage);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.UseBooster500Times, (float)usedBoosterCount / Momo.Achievement.TargetCount.UseBooster500Times, true, usedBoosterCountOnThisStage);
        }

        // 스테이지 아이템 사용
        if (usedStageItemCount > 0)
        {
            Singleton<HSPController>.Instance.ProgressAchievement(ID.UseStageItem5Times, (float)usedStageItemCount / Momo.Achievement.TargetCount.UseStageItem5Times, true, usedStageItemCountOnThisStage);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.UseStageItem50Times, (float)usedStageItemCount / Momo.Achievement.TargetCount.UseStageItem50Times, true, usedStageItemCountOnThisStage);
            Singleton<HSPController>.Instance.ProgressAchievement(ID.UseStageItem500Times, (float)usedStageItemCount / Momo.Achievement.TargetCount.UseStageItem500Times, true, usedStageItemCountOnThisStage);
        }
        
        // 블록 제거
        Singleton<HSPController>.Instance.ProgressAchievement(ID.RemoveThousandBlocks, (float)removedBlockCount / Momo.Achievement.TargetCount.RemoveThousandBlocks, true, removedBlockCountOnThisStage);
        Singleton<HSPController>.Instance.ProgressAchievement(ID.Remove10ThousandBlocks, (float)removedBlockCount / Momo.Achievement.TargetCount.Remove10ThousandBlocks, true, removedBlockCountOnThisStage);
        // Block removal is reported even when no block was removed. The million-block tier gets
        // the per-stage count divided by 100 and rounded, so 349 removed blocks on this stage
        // sends 3.
        Singleton<HSPController>.Instance.ProgressAchievement(ID.RemoveMillionBlocks, (float)removedBlockCount / Momo.Achievement.TargetCount.RemoveMillionBlocks, true, Mathf.RoundToInt(removedBlockCountOnThisStage / 100f));
    }

    /// <summary>
    /// 만들어진 무지개 볼 카운팅하기
    /// </summary>
    ///<param name="notiType"></param>
    ///<param name="arguments"></param>
    private void CountRainbowBallAchivement(eNotification notiType, object[] arguments)
    {
        // arguments[0] must be a Jewel. Any other type makes the cast throw, and a null makes the
        // hyperCategory read throw.
        var comb = ((Jewel)arguments[0]).hyperCategory;
        // 무지개볼이 아니면 무시한다.
        if (comb != HyperCategory.I)
        {
            // Only jewels whose hyper category is exactly HyperCategory.I add to the two
            // rainbow-ball counters.
            return;
        }

        // 무지개 볼 추가 생산 수
        makedRainbowBallCount++;
        // 해당 스테이지의 무지개 볼 생산 수 
        makedRainbowBallCountOnThisStage++;
    }

    /// <summary>
    /// 모든 하이퍼리얼 파괴 사이클 마다 호출되는 곳에서 해당 조합이 터질 때 마다 카운팅 하기
    /// </summary>
    /// <param name="notiType"></param>
    /// <param name="arguments"></param>
    private void CountCombinationAchivement(eNotification notiType, object[] arguments)
    {
        // arguments[0] must be a boxed HyperCategory. Unboxing any other type throws.
        var comb = (HyperCategory)arguments[0];

        // This switch only feeds the achievement counters. Single hyper categories and
        // combinations not listed here match no case and change neither pair.
        switch (comb)
        {
            // Two rainbows combined count as a double rainbow and are kept out of the general
            // combination counters.
            case HyperCategory.CombII:
                doubleRainbowBallCount += 1;
                doubleRainbowBallCountOnThisStage += 1;
                break;
            // Each listed mixed or same-type combination adds one to the lifetime and per-stage
            // combination counters.
            case HyperCategory.CombBB:
            case HyperCategory.CombTT:
            case HyperCategory.CombFF:
            case HyperCategory.CombFT:
            case HyperCategory.CombBT:
            case HyperCategory.CombTI:
            case HyperCategory.CombFI:
            case HyperCategory.CombBI:
            case HyperCategory.CombFB:
                hyperCombinationCount += 1;
                hyperCombinationCountOnThisStage += 1;
                break;
        }

        // HyperCategory is tested as bit flags. A value without the Comb bit is a single special
        // block, and it is recorded once under its own key.
        if ((comb & HyperCategory.Comb) == 0)
        {
            _addHyperBreakCount(comb, 1);
        }
        else
        {
            // Same-type pairs are handled before the generic bit tests and count 2 under their
            // base type. If such a value carried that base type's bit, the bit tests would add
            // only 1.
            if (comb == HyperCategory.CombII)
            {
                _addHyperBreakCount(HyperCategory.I, 2);
            }
            else if (comb == HyperCategory.CombBB)
            {
                _addHyperBreakCount(HyperCategory.BoomBall, 2);
            }
            else if (comb == HyperCategory.CombTT)
            {
                _addHyperBreakCount(HyperCategory.TargetBall, 2);
            }
            else if (comb == HyperCategory.CombFF)
            {
                _addHyperBreakCount(HyperCategory.Four, 2);
            }
            else
            {
                // For the remaining mixed combinations, each of the four base flags found in the
                // value adds 1 under its own key. A pair of two different base types therefore
                // records 1 for each.
                if ((comb & HyperCategory.TargetBall) == HyperCategory.TargetBall)
                {
                    _addHyperBreakCount(HyperCategory.TargetBall, 1);
                }
                if ((comb & HyperCategory.BoomBall) == HyperCategory.BoomBall)
                {
                    _addHyperBreakCount(HyperCategory.BoomBall, 1);
                }
                if ((comb & HyperCategory.I) == HyperCategory.I)
                {
                    _addHyperBreakCount(HyperCategory.I, 1);
                }
                if ((comb & HyperCategory.Four) == HyperCategory.Four)
                {
                    _addHyperBreakCount(HyperCategory.Four, 1);
                }
            }
        }
    }
    /// <summary>
    /// `_hyperBreakCount` accumulates per-category break totals. `GetStageAchievements` reads these
    /// totals back for the Make*Balls conditions.
    /// </summary>
    private void _addHyperBreakCount(HyperCategory category, int count)
    {
        // A category with no entry yet starts from the fallback of 0, so the first call stores
        // `count` itself.
        _hyperBreakCount[category] = _hyperBreakCount.SafeGetValue(category, 0) + count;
    }

    /// <summary>
    /// Public and without the notification signature, so callers invoke it directly once per
    /// booster used.
    /// </summary>
    public void ApplyBoosterAchivement()
    {
        // 부스터 사용 횟수
        usedBoosterCount += 1;
        // 해당 스테이지에서 부스터 사용 횟수
        usedBoosterCountOnThisStage += 1;
    }

    /// <summary>
    /// 스테이지 아이템 갯수 카운팅하기
    /// </summary>
    /// <param name="notiType"></param>
    /// <param name="arguments"></param>
    private void CountStageItemAchivement(eNotification notiType, object[] arguments)
    {
        // 고유 스테이지 아이템 사용 횟수
        usedStageItemCount++;
        // 해당 스테이지에서 스테이지 아이템 사용 횟수
        usedStageItemCountOnThisStage++;
    }

    /// <summary>
    /// Each call counts exactly one removed block, both for the lifetime total and for this stage.
    /// </summary>
    private void CountBlockRemoveAchivement(eNotification notiType, object[] arguments)
    {
        removedBlockCount++;
        removedBlockCountOnThisStage++;
    }
    /// <summary>
    /// 지금까지 만든 무지개 볼 로드하기
    /// </summary>
    private void LoadMakedRainbowBall()
    {
        // The Load methods add to the counter with +=, so running one twice on the same Stage
        // would count the restored amount twice.
        HSPController controller = Singleton<HSPController>.Instance;

        // AchivementPercentCompleted is scaled by 0.01 to turn a percentage into a fraction. For
        // example, 12 becomes 0.12.
        float percent = controller.AchivementPercentCompleted(ID.MakingRainbow5000Times) * 0.01f;

        // The largest tier is used only once its fraction passes 0.1. For example, 0.12 of a 5000
        // target restores 600. Below that threshold the count is read from the 500 tier instead.
        if (percent > 0.1f)
        {
            makedRainbowBallCount += Mathf.RoundToInt(percent * TargetCount.MakingRainbow5000Times);
            Logger.Log("[StageAchievement/MakingRainbow5000Times]makedRainbowBallCount - " + makedRainbowBallCount);
        }
        else
        {
            percent = controller.AchivementPercentCompleted(ID.MakingRainbow500Times) * 0.01f;

            // The middle tier is trusted above 0.02. For example, 0.05 of a 500 target restores
            // 25.
            if (percent > 0.02f)
            {
                makedRainbowBallCount += Mathf.RoundToInt(percent * TargetCount.MakingRainbow500Times);
                Logger.Log("[StageAchievement/MakingRainbow500Times]makedRainbowBallCount - " + makedRainbowBallCount);
            }
            else
            {
                // The smallest tier has no threshold, so a reading of 0 restores nothing.
                percent = controller.AchivementPercentCompleted(ID.MakingRainbow10Times) * 0.01f;
                makedRainbowBallCount += Mathf.RoundToInt(percent * TargetCount.MakingRainbow10Times);
                Logger.Log("[StageAchievement/MakingRainbow10Times]makedRainbowBallCount - " + makedRainbowBallCount);
            }
        }
    }

    /// <summary>
    /// Restores the lifetime combination count the same way, trying tiers from largest to smallest
    /// target.
    /// </summary>
    private void LoadHyperCombination()
    {
        HSPController controller = Singleton<HSPController>.Instance;

        float percent = 0f;
        percent = controller.AchivementPercentCompleted(ID.BurstSpecialBlock2000Times) * 0.01f;

        // The top tier needs more than 0.1, and the middle tier needs more than 0.25.
        if (percent > 0.1f)
        {
            hyperCombinationCount += Mathf.RoundToInt(percent * TargetCount.BurstSpecialBlock2000Times);
            Logger.Log("[StageAchievement/BurstSpecialBlock2000Times]hyperCombinationCount - " + hyperCombinationCount);
        }
        else
        {
            percent = controller.AchivementPercentCompleted(ID.BurstSpecialBlock200Times) * 0.01f;

            if (percent > 0.25f)
            {
                hyperCombinationCount += Mathf.RoundToInt(percent * TargetCount.BurstSpecialBlock200Times);
                Logger.Log("[StageAchievement/BurstSpecialBlock200Times]hyperCombinationCount - " + hyperCombinationCount);
            }
            else
            {
                // If neither higher tier passes its threshold, the 50-target tier is used
                // unconditionally.
                percent = controller.AchivementPercentCompleted(ID.BurstSpecialBlock50Times) * 0.01f;
                hyperCombinationCount += Mathf.RoundToInt(percent * TargetCount.BurstSpecialBlock50Times);
                Logger.Log("[StageAchievement/BurstSpecialBlock50Times]hyperCombinationCount - " + hyperCombinationCount);
            }
        }


    }

    /// <summary>
    /// Has only two tiers: the 100-target tier above 0.25, otherwise the 25-target tier.
    /// </summary>
    private void LoadDoubleRainbowBall()
    {
        HSPController controller = Singleton<HSPController>.Instance;
        float percent = 0f;

        // For example, a stored 30 percent gives 0.3, which passes 0.25 and restores 0.3 × 100 =
        // 30 if the target is 100.
        percent = controller.AchivementPercentCompleted(ID.BurstDoubleRainbow100Times) * 0.01f;

        if (percent > 0.25f)
        {
            doubleRainbowBallCount += Mathf.RoundToInt(percent * TargetCount.BurstDoubleRainbow100Times);
            Logger.Log("[StageAchievement/BurstDoubleRainbow100Times]doubleRainbowBallCount - " + doubleRainbowBallCount);
        }
        else
        {
            percent = controller.AchivementPercentCompleted(ID.BurstDoubleRainbow25Times) * 0.01f;
            doubleRainbowBallCount += Mathf.RoundToInt(percent * TargetCount.BurstDoubleRainbow25Times);
            Logger.Log("[StageAchievement/BurstDoubleRainbow25Times]doubleRainbowBallCount - " + doubleRainbowBallCount);
        }
    }

    /// <summary>
    /// Three tiers, each of the upper two used only above 0.1 of its own target.
    /// </summary>
    private void LoadUsedBooster()
    {
        HSPController controller = Singleton<HSPController>.Instance;
        float percent = 0f;

        percent = controller.AchivementPercentCompleted(ID.UseBooster500Times) * 0.01f;

        // For example, 0.2 of a 500 target restores 100. A value of 0.05 falls through to the 50
        // tier.
        if (percent > 0.1f)
        {
            usedBoosterCount += Mathf.RoundToInt(percent * TargetCount.UseBooster500Times);
            Logger.Log("[StageAchievement/UseBooster500Times]usedBoosterCount - " + usedBoosterCount);
        }
        else
        {
            percent = controller.AchivementPercentCompleted(ID.UseBooster50Times) * 0.01f;

            if (percent > 0.1f)
            {
                usedBoosterCount += Mathf.RoundToInt(percent * TargetCount.UseBooster50Times);
                Logger.Log("[StageAchievement/UseBooster50Times]usedBoosterCount - " + usedBoosterCount);
            }
            else
            {
                percent = controller.AchivementPercentCompleted(ID.UseBooster5Times) * 0.01f;
                usedBoosterCount += Mathf.RoundToInt(percent * TargetCount.UseBooster5Times);
                Logger.Log("[StageAchievement/UseBooster5Times]usedBoosterCount - " + usedBoosterCount);
            }
        }
    }

    /// <summary>
    /// Same three-tier restore as the booster count, with both upper thresholds at 0.1.
    /// </summary>
    private void LoadUsedStageItem()
    {
        HSPController controller = Singleton<HSPController>.Instance;
        float percent = 0f;

        percent = controller.AchivementPercentCompleted(ID.UseStageItem500Times) * 0.01f;

        if (percent > 0.1f)
        {
            usedStageItemCount += Mathf.RoundToInt(percent * TargetCount.UseStageItem500Times);
            Logger.Log("[StageAchievement/UseStageItem500Times]usedStageItemCount - " + usedStageItemCount);
        }
        else
        {
            percent = controller.AchivementPercentCompleted(ID.UseStageItem50Times) * 0.01f;

            if (percent > 0.1f)
            {
                usedStageItemCount += Mathf.RoundToInt(percent * TargetCount.UseStageItem50Times);
                Logger.Log("[StageAchievement/UseStageItem50Times]usedStageItemCount - " + usedStageItemCount);
            }
            else
            {
                percent = controller.AchivementPercentCompleted(ID.UseStageItem5Times) * 0.01f;
                usedStageItemCount += Mathf.RoundToInt(percent * TargetCount.UseStageItem5Times);
                Logger.Log("[StageAchievement/UseStageItem5Times]usedStageItemCount - " + usedStageItemCount);
            }
        }
    }

    /// <summary>
    /// The million tier is accepted above only 0.01. For example, 0.02 of one million restores
    /// 20000.
    /// </summary>
    private void LoadRemovedBlock()
    {
        HSPController controller = Singleton<HSPController>.Instance;
        float percent = 0f;

        percent = controller.AchivementPercentCompleted(ID.RemoveMillionBlocks) * 0.01f;

        if (percent > 0.01f)
        {
            removedBlockCount += Mathf.RoundToInt(percent * TargetCount.RemoveMillionBlocks);
            Logger.Log("[StageAchievement/RemoveMillionBlocks]removedBlockCount - " + removedBlockCount);
        }
        else
        {
            percent = controller.AchivementPercentCompleted(ID.Remove10ThousandBlocks) * 0.01f;

            // The ten-thousand tier needs more than 0.1, otherwise the thousand tier is used
            // as-is.
            if (percent > 0.1f)
            {
                removedBlockCount += Mathf.RoundToInt(percent * TargetCount.Remove10ThousandBlocks);
                Logger.Log("[StageAchievement/Remove10ThousandBlocks]removedBlockCount - " + removedBlockCount);
            }
            else
            {
                percent = controller.AchivementPercentCompleted(ID.RemoveThousandBlocks) * 0.01f;
                removedBlockCount += Mathf.RoundToInt(percent * TargetCount.RemoveThousandBlocks);
                Logger.Log("[StageAchievement/RemoveThousandBlocks]removedBlockCount - " + removedBlockCount);
            }
        }
    }

    /// <summary>
    /// 스테이지 내 업적 수치를 얻어오는 메소드
    /// </summary>
    public int GetStageAchievements(AchievementConditionType achievementConditionType)
    {
        // Maps each condition to this stage's counter. Any condition not listed returns 0.
        switch (achievementConditionType)
        {
            case AchievementConditionType.CombineTwoRainbowBalls:
                return doubleRainbowBallCountOnThisStage;
            case AchievementConditionType.ClearStageNoRemainsMoves:
                // ClearStageNoRemainsMoves returns the turns left at clear, not a yes/no flag.
                return remainsTurnOnCleared;
            case AchievementConditionType.ComboCount:
                return maxComboCount;
            case AchievementConditionType.RemoveStones:
                return removedStoneCountOnThisStage;
            case AchievementConditionType.RemoveIces:
                return removedIceCountOnThisStage;
            case AchievementConditionType.RemoveCages:
                return removedChainCountOnThisStage;
            case AchievementConditionType.RemoveLava:
                return removedLavaCountOnThisStage;
            case AchievementConditionType.RemoveFidgetSpinners:
                return removedTornadoCountOnThisStage;
            case AchievementConditionType.MakeRainbowBalls:
                // The Make*Balls conditions return break totals from `_hyperBreakCount`, not
                // creation counts. Doubled pairs therefore add 2 to their type.
                return _hyperBreakCount.SafeGetValue(HyperCategory.I, 0);
            case AchievementConditionType.MakeDartBalls:
                return _hyperBreakCount.SafeGetValue(HyperCategory.TargetBall, 0);
            case AchievementConditionType.MakeTNTBalls:
                return _hyperBreakCount.SafeGetValue(HyperCategory.BoomBall, 0);
            case AchievementConditionType.MakeRocketBalls:
                return _hyperBreakCount.SafeGetValue(HyperCategory.Four, 0);
            case AchievementConditionType.RemoveBlocks:
                return removedBlockCountOnThisStage;
            default:
                return 0;
        }
    }
    
    //여기서부터 에디터 관련함수

    #region EditorFunctions

    private void SetEditor_Fixture(BaseHold b, FixtureCategory category)
    {
        // Switching a cell to a different fixture category first strips every fixture object it
        // holds, so at most the newly chosen kind remains.
        if (b.fixtureCategory != category)
        {
            if (b.ContainObject(PrefabNames.Stone))
            {
                b.DestroyStone();
            }
            if (b.ContainObject(PrefabNames.Block_Ice))
            {
                b.DestroyPak();
            }
            if (b.ContainObject(PrefabNames.Block_Chain))
            {
                b.DestroyChain();
            }
            if (b.ContainObject(PrefabNames.Lava))
            {
                b.DestroyLava();
            }
            if (b.ContainObject(PrefabNames.Volcano))
            {
                b.DestroyHoneyPot();
            }
        }

        switch (category)
        {
            // Stone, chain and ice cycle: equip again while below maximum durability, and remove
            // once at maximum.
            case FixtureCategory.Stone:
                if (b.ContainObject(PrefabNames.Stone) && b.GetObject<Stone>(PrefabNames.Stone).IsMaxDurability())
                {
                    b.DestroyStone();
                }
                else
                {
                    b.EquipStone();
                }
                break;

            case FixtureCategory.Chain:
                if (b.ContainObject(PrefabNames.Block_Chain) && b.GetObject<Block_Chain>(PrefabNames.Block_Chain).IsMaxDurability())
                {
                    b.DestroyChain();
                }
                else
                {
                    b.EquipChain();
                }
                break;

            case FixtureCategory.NormalPak:
                if (b.ContainObject(PrefabNames.Block_Ice) && b.GetObject<Block_Ice>(PrefabNames.Block_Ice).IsMaxDurability())
                {
                    b.DestroyPak();
                }
                else
                {
                    b.EquipPak();
                }
                break;

            // Honey and HoneyPot toggle the Lava and Volcano objects on or off with each call.
            case FixtureCategory.Honey:
                if (b.ContainObject(PrefabNames.Lava))
                {
                    b.DestroyLava();
                }
                else
                {
                    b.EquipLava();
                }
                break;
            case FixtureCategory.HoneyPot:
                if (b.ContainObject(PrefabNames.Volcano))
                {
                    b.DestroyHoneyPot();
                }
                else
                {
                    b.EquipHoneyPot();
                }
                break;

        }
        // Any edit turns an Empty cell into a Normal one.
        if (b.baseState == BaseHoldState.Empty)
        {
            b.baseState = BaseHoldState.Normal;
        }
    }

    void SetEditor_EquipBaram(BaseHold b)
    {
        // Toggle: if the jewel already carries Baram, remove it. Otherwise, on a map cell, replace
        // whatever jewel is there with a fresh Category.None jewel that carries Baram.
        Jewel j = b.jewel;
        if (j != null && j.equipment == Equipment.Baram)
        {
            j.RemoveBaram();
        }
        else if (b.isMap)
        {
            if (j != null)
            {
                // The old jewel is emptied through its own basehold before AddJewel places the new
                // one.
                j.basehold.EquipEmpty();
            }
            b.AddJewel(Category.None);
            // `b.jewel` is read again because AddJewel replaced the jewel held by `b`.
            j = b.jewel;

            j.EquipBaram();
        }

        if (b.baseState == BaseHoldState.Empty)
        {
            b.baseState = BaseHoldState.Normal;
        }
    }

    void SetEditor_EquipHyper(BaseHold b, HyperCategory hyperCategory)
    {
        // A null cell is ignored before any of its fields are read.
        if (b == null)
        {
            return;
        }
        Jewel j = b.jewel;
        // A map cell without a jewel gets a Random-category jewel to hold the hyper.
        if (j == null && b.isMap)
        {
            b.AddJewel(Category.Random);
            j = b.jewel;
        }

        if (j != null)
        {
            // Selecting a different hyper equips it. Selecting the same hyper again removes it,
            // and a Random-category jewel is unloaded entirely.
            if (j.hyperCategory != hyperCategory)
            {
                j.EquipHyper(hyperCategory, true);
            }
            else if (j.category == Category.Random)
            {
                j.Unload();
            }
            else
            {
                j.RemoveHyper();
            }
        }

        if (b.baseState == BaseHoldState.Empty)
        {
            b.baseState = BaseHoldState.Normal;
        }
    }

    void SetEditor_EquipAllJelly()
    {
        BaseHold b = null;

        // Walks every cell in the jagged `_baseholds` array, touching only map cells.
        for (int station = 0; station < _baseholds.Length; station++)
        {
            for (int n = 0; n < _baseholds[station].Length; n++)
            {
                b = _baseholds[station][n];

                if (b.isMap)
                {
                    // Jelly at durability 2 is removed, and the static `jellyCount` is lowered by
                    // 2 first. Any other state gets `EquipJelly`.
                    if (b.ContainObject(PrefabNames.Jelly) && b.GetObject<Jelly>(PrefabNames.Jelly).durability == 2)
                    {
                        BaseHold.jellyCount -= 2;
                        b.DestroyJelly();
                    }
                    else
                    {
                        b.EquipJelly();
                    }

                    if (b.baseState == BaseHoldState.Empty)
	                {
		                b.baseState = BaseHoldState.Normal;
	                }
                    // Each touched map cell is rechecked for edits after its jelly and base state
                    // change.
                    b.CheckWhetherEditedOrNot();
                }
            }
        }
    }

    /// <summary>
    /// Generic toggle for a jewel equipment type. The caller supplies the equip and remove actions.
    /// Nothing happens on non-map cells, including the Empty-to-Normal promotion.
    /// </summary>
    void SetEditor_EquipSpacialEquipment(BaseHold b, Equipment type, System.Action<Jewel> equip, System.Action<Jewel> remove)
    {
        Jewel j = b.jewel;
        if (b.isMap)
        {
            if (!j)
            {
                b.AddJewel(Category.Random);
                j = b.jewel;
            }

            if (j.equipment != type)
            {
                if (j.category == Category.None)
                {
                    // A None-category jewel gets a real category before equipping. In play-toggle
                    // mode it is a random index from 0 up to but excluding `Data.maxCategory`.
                    // Otherwise it is set to Category.Random.
                    j.category = MapInfoTool.instance.playToggle ? (Category)UnityEngine.Random.Range(0, Data.maxCategory) : Category.Random;
                }
                equip(j);
            }
            else
            {
                // Repeating the same equipment unloads a Random-category jewel. Any other jewel
                // only has the equipment removed.
                if (j.category == Category.Random)
                {
                    j.Unload();
                }
                else
                {
                    remove(j);
                }
            }

            if (b.baseState == BaseHoldState.Empty)
            {
                b.baseState = BaseHoldState.Normal;
            }
        }
    }
    #endregion

    #region Standard Events

    void NewInput(Stage.IInput input)
    {
        _input = input;
    }

    /// <summary>
    /// 큐의 맨 앞에 이벤트를 추가한다.
    /// </summary>
    public void AddFirst(IPassive passive)
    {
        // The passive is wrapped in a PassiveInserter and queued at the front of `_events`, so
        // insertion happens as a queued event.
        AddFirst(new PassiveInserter(passive));
    }

    /// <summary>
    /// 리스트에 추가된 후 바로 실행시킴.<br/>
    /// 전처리 역활으로 사용함.
    /// </summary>
    /// <param name="passive"></param>
    public void AddLastAndExecuteImmediately(IPassive passive)
    {
        // Goes into `_passiveListToAddImmediately`, not into `_events`.
        _passiveListToAddImmediately.Add(passive);
    }

    /// <summary>
    /// 큐의 맨 앞에 제거 이벤트를 추가한다.
    /// </summary>
    public void Remove(IPassive passive)
    {
        // Removal is also queued, as a PassiveRemover placed at the front, rather than taken out
        // of `_passives` directly.
        AddFirst(new PassiveRemover(passive));
    }

    /// <summary>
    /// 큐의 맨 뒤에 이벤트를 추가한다.
    /// </summary>
    public void AddLast(IEvent evt)
    {
        _events.AddLast(evt);
    }

    /// <summary>
    /// 큐의 맨 앞에 이벤트를 추가한다.
    /// </summary>
    public void AddFirst(IEvent evt)
    {
        _events.AddFirst(evt);
    }

    /// <summary>
    /// 리스트에서 지운다
    /// </summary>
    public void Remove(IEvent evt)
    {
        _events.Remove(evt);
    }

    public void RemoveAllEvent()
    {
        // Leaves the queue empty. Unlike PumpEvent, no Match is added afterwards.
        _events.Clear();
    }

    public void PumpEvent(IEvent evt)
    {
        // Removes the given event. If that empties the queue, a new Match is appended, so pumping
        // never leaves `_events` empty.
        _events.Remove(evt);
        if (_events.Count == 0)
        {
            _events.AddLast(new Match());
        }
    }

    /// <summary>
    /// 지정된 타입의 이벤트가 있는지 확인한다.
    /// </summary>
    public bool HasEvent(System.Type type)
    {
        if (_events.Count == 0)
        {
            return false;
        }
        foreach (var item in _events)
        {
            // IsInstanceOfType also matches subclasses of `type`.
            if (type.IsInstanceOfType(item))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 지정된 타입의 패시브가 지금 listStage 내에 있는지 확인한다.
    /// </summary>
    public bool HasPassive<T>() where T : IPassive
    {
        // Checks `_passives`, not the queued PassiveInserter events, so a passive still waiting in
        // `_events` is not found.
        return _passives.Any(_ => _ is T);
    }

    /// <summary>
    /// 진행 중인 이벤트가 있는지 확인한다.
    /// </summary>
    public bool HasEvent()
    {
        return _events.Count > 0;
    }

    public int GetEventCount(System.Predicate<IEvent> predicate = null)
    {
        // With no predicate, every queued event is counted.
        if (predicate == null)
            // ReSharper disable once ConvertToLambdaExpression
            predicate = (_) => { return true; };
        return _events.Count((evt) => predicate(evt));
    }

    /// <summary>
    /// 검사를 하지 않고 첫번째 큐에 검사 이벤트를 추가한다.
    /// </summary>
    public void AddFallFirstly()
    {
        // At most one Fall is added. If any Fall is queued anywhere, nothing is added.
        if (!HasEvent(typeof(Fall)))
        {
            AddFirst(new Fall(this, false));
        }
    }

    public void RemoveFall()
    {
        if (_events.Count == 0)
        {
            return;
        }

        System.Type type = typeof(Fall);
        Fall temp = null;
        // The loop keeps overwriting `temp`, so only the last queued Fall is chosen. Removing
        // after the loop avoids changing `_events` while it is being enumerated.
        foreach (var item in _events)
        {
            if (type.IsInstanceOfType(item))
            {
                temp = (Fall)item;
            }
        }
        if (temp != null)
        {
            _events.Remove(temp);
        }
    }

    #endregion


    /// <summary>
    /// Read-only view of `_bombTime`.
    /// </summary>
    public int bombTime
    {
        get
        {
            return _bombTime;
        }
    }

    /// <summary>
    /// Must run as a coroutine. It waits one frame, then waits while `Jewel.readyCount` is above 0,
    /// then waits 0.2 seconds before invoking `next`. A null `next` is skipped.
    /// </summary>
    public System.Collections.IEnumerator _delay(System.Action next)
    {
        yield return null;

        while (Jewel.readyCount > 0)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);

        if (next != null)
        {
            next();
        }
    }

    /// <summary>
    /// Waits `time` seconds of scaled time, then invokes `next` if it is not null.
    /// </summary>
    public System.Collections.IEnumerator _delay(float time, System.Action next)
    {
        yield return new WaitForSeconds(time);

        if (next != null)
        {
            next();
        }
    }
}
