/*
 * Sends the end-of-stage reports (fail, quit and clear) to the game service, each in a normal and
 * a bonus variant. Every request carries the current GameSequence, usedTurn and
 * MissionFailInfoList; fail and clear requests also carry ContinueCount. On success, the normal
 * fail and quit wait for the in-game popup animation to finish through
 * LinkActionToPopupAnimationCompletion before handling the response. The bonus variants handle the
 * response at once and hide the popup whether or not the request succeeded. Clear requests also
 * send achievement statistics and, on success, open the result popup, whose retry button restarts
 * the same kind of stage; a failed clear offers a return to the lobby.
 */
using System;
using Momo.Log;
using DorroRa;
using DorroRa.Service;
using DorroRa.Service.Contents;
using Newtonsoft.Json;
using UnityEngine;

// Common.Neworking, StageNetwork does managing network of stage.
public partial class Stage : MonoBehaviour
{
    ///// Send phase
    async void SendFailStageInfo(bool isGiveup = false)
    {
        // isGiveup defaults to false and is sent as IsGiveup; ContinueCount counts the continues
        // bought through RequestBuyContinue.
        FailStage request = new FailStage(){
            GameSeq = Singleton<UserManager>.Instance.userData.GameSequence,
            MoveCount = this.usedTurn,
            ContinueCount = this.ContinueCount,
            IsGiveup = isGiveup,
            FailMissionInfos = this.MissionFailInfoList,
        };

        var result = await GameService.Instance.Request("FailStage", request);

        if (result.IsSuccess)
        {
            var response = result.GetContents<DorroRa.Service.Contents.FailStage>();

            // Handling is deferred until the popup animation completes, when
            // ReplyStageFailureResponse handles the response and then hides the popup; a failed
            // request leaves both undone.
            this.InGameUI.LinkActionToPopupAnimationCompletion(this.ReplyStageFailureResponse);
            // Achievement progress is reported straight away on success rather than after the
            // animation.
            this.ReportAchivementProgress();
        }
    }

    /// <summary>
    /// Unlike the normal fail, the response is handled immediately, and achievement reporting and
    /// hiding the popup run even when the request fails.
    /// </summary>
    async void SendBonusStageFailInfo(bool isGiveup = false)
    {
        FailStage request = new FailStage(){
            GameSeq = Singleton<UserManager>.Instance.userData.GameSequence,
            MoveCount = this.usedTurn,
            ContinueCount = this.ContinueCount,
            IsGiveup = isGiveup,
            FailMissionInfos = this.MissionFailInfoList,
        };

        var result = await GameService.Instance.Request("FailStage", request);

        if (result.IsSuccess)
        {
            var response = result.GetContents<DorroRa.Service.Contents.FailStage>();
            this.HandleStageFailResponse();
        }
        this.ReportAchivementProgress();
        this.InGameUI.HideActivatedPopup();
    }

    /// <summary>
    /// Runs as the popup-animation callback, so the popup is hidden only after the failure response
    /// has been handled.
    /// </summary>
    void ReplyStageFailureResponse()
    {
        this.HandleStageFailResponse();
        this.InGameUI.HideActivatedPopup();
    }

    /// <summary>
    /// A quit sends neither ContinueCount nor a give-up flag.
    /// </summary>
    async void SendQuitStageInfo()
    {
        QuitStage request = new QuitStage(){
            GameSeq = Singleton<UserManager>.Instance.userData.GameSequence,
            MoveCount = this.usedTurn,
            FailMissionInfos = this.MissionFailInfoList,
        };

        var result = await GameService.Instance.Request("QuitStage", request);

        if (result.IsSuccess)
        {
            // A successful quit handles its response through ReplyStageQuitResponse after the
            // animation, and this path reports no achievement progress.
            this.InGameUI.LinkActionToPopupAnimationCompletion(this.ReplyStageQuitResponse);
        }
    }

    /// <summary>
    /// The bonus quit uses HandleStageFailResponse, the same handler as a bonus fail, then reports
    /// achievements and hides the popup whether or not the request succeeded.
    /// </summary>
    async void SendBonusStageQuitInfo()
    {
        QuitStage request = new QuitStage(){
            GameSeq = Singleton<UserManager>.Instance.userData.GameSequence,
            MoveCount = this.usedTurn,
            FailMissionInfos = this.MissionFailInfoList,
        };

        var result = await GameService.Instance.Request("QuitStage", request);
        if (result.IsSuccess)
        {
            this.HandleStageFailResponse();
        }
        this.ReportAchivementProgress();
        this.InGameUI.HideActivatedPopup();
    }

    void ReplyStageQuitResponse()
    {
        this.HandleStageQuitResponse();
        this.InGameUI.HideActivatedPopup();
    }

    async void SendStageClearInfo()
    {
        // Session, score and move count are captured before the await, so the popup shows the
        // score that was sent.
        long sessionId = Singleton<UserManager>.Instance.userData.GameSequence;
        int score = Scoreboard.instance.Score;
        int moveCount = this.usedTurn;

        GameService.StagePlaySession playingStageSession = GameService.Instance.StageSession;
        DorroRa.Repository.Stage stageData = DorroRa.Repository.Data.player.GetStageData(playingStageSession.StageNo);
        // prevMedal is read before the request, while the popup later reads stageData.clear_medal
        // again when it opens, so the two grades differ only if the stored stage data changes in
        // between.
        int prevMedal = stageData.clear_medal;
        
        // Each statistic comes from GetStageAchievements for one condition type; RemainsMoves uses
        // ClearStageNoRemainsMoves.
        ClearStage request = new ClearStage(){
            GameSeq = sessionId,
            Score = score,
            ContinueCount = this.ContinueCount,
            MoveCount = moveCount,
            MissionFailInfo = this.MissionFailInfoList,
            Statistics = new StageStatistics()
            {
                // Achievement
                RemovedBlockCount = this.GetStageAchievements(AchievementConditionType.RemoveBlocks),
                RemovedStoneCount = this.GetStageAchievements(AchievementConditionType.RemoveStones),
                RemovedIceCount = this.GetStageAchievements(AchievementConditionType.RemoveIces),
                RemovedCageCount = this.GetStageAchievements(AchievementConditionType.RemoveCages),
                RemovedLavaCount = this.GetStageAchievements(AchievementConditionType.RemoveLava),
                RemovedFidgetSpinnerCount = this.GetStageAchievements(AchievementConditionType.RemoveFidgetSpinners),
                RemainsMoves = this.GetStageAchievements(AchievementConditionType.ClearStageNoRemainsMoves),
                
                MaxComboCount = this.GetStageAchievements(AchievementConditionType.ComboCount),
                RainbowBallx2CombineCount = this.GetStageAchievements(AchievementConditionType.CombineTwoRainbowBalls),
                RainbowBallMakeCount = this.GetStageAchievements(AchievementConditionType.MakeRainbowBalls),
                DartBallMakeCount = this.GetStageAchievements(AchievementConditionType.MakeDartBalls),
                TNTBallMakeCount = this.GetStageAchievements(AchievementConditionType.MakeTNTBalls),
                RocketBallMakeCount = this.GetStageAchievements(AchievementConditionType.MakeRocketBalls),
            }
        };
        
        var result = await GameService.Instance.Request("ClearStage", request);

        if (result.IsSuccess)
        {
            var response = result.GetContents<DorroRa.Service.Contents.ClearStage>();

            // Game Result Popup 
            PopupManager.Instance.OpenPopup<DorroRa.UI.UIGameResultPopup_Success>(
                "UIGameResultPopup_Success",
                (popup) => {
                    // Input stays disabled while the result popup is shown.
                    this.inputEnabled = false;
                    Singleton<UserManager>.Instance.IsRetryAfterGameClear = false;  // reset when open popup

                    // Bind
                    popup.Bind(
                        this.mapIndex,
                        score,
                        InGameMapDictionaryExtension.GoldGradesScore(this.Data.InGameMapData),
                        (StageClearGrade)prevMedal,
                        (StageClearGrade)stageData.clear_medal,
                        response.ResultData.Rewards,
                        response.ResultData.RewardedStarPoint,
                        () => {
                            InGameUI.ShowGameRoot();
                            // Retry shows the game root again and schedules OnRetryNormalStage
                            // after 0.25 seconds, setting IsRetryAfterGameClear right after
                            // scheduling.
                            DelegationWorker.CreateReservedJob(0.25f, () => this.OnRetryNormalStage());
                            Singleton<UserManager>.Instance.IsRetryAfterGameClear = true;   // set when pressed retry button
                        }
                    );
                },
                () => { this.InGameUI.HideGameRoot(); }
            );

            // [새로운 스테이지 클리어 전투력 리더보드]
            HSPController.UploadScoreToLeaderboard(Momo.LeaderboardID.LevelProgressBoard, this.mapIndex);

            // The leaderboard upload above and this achievement report run once the popup has been
            // requested, without waiting for the player to act on it.
            ReportAchivementProgress();
        }
        else
        {
            // A failed clear is not retried here; confirming the popup returns to the lobby.
            PopupManager.Instance.OpenSystemPopup(
                Momo.Localization.Get("system_error_networkerror"),
                () => this.ReturnToLobby()
            );
        }
    }

    /// <summary>
    /// Same flow as SendStageClearInfo, except that retry restarts through OnRetryBonusStage and no
    /// leaderboard score is uploaded.
    /// </summary>
    async void SendBonusStageClearInfo()
    {
        long sessionId = Singleton<UserManager>.Instance.userData.GameSequence;
        int score = Scoreboard.instance.Score;
        int moveCount = this.usedTurn;

        GameService.StagePlaySession playingStageSession = GameService.Instance.StageSession;
        DorroRa.Repository.Stage stageData = DorroRa.Repository.Data.player.GetStageData(playingStageSession.StageNo);
        int prevMedal = stageData.clear_medal;
        
        ClearStage request = new ClearStage(){
            GameSeq = sessionId,
            Score = score,
            ContinueCount = this.ContinueCount,
            MoveCount = moveCount,
            MissionFailInfo = this.MissionFailInfoList,
            Statistics = new StageStatistics()
            {
                // Achievement
                RemovedBlockCount = this.GetStageAchievements(AchievementConditionType.RemoveBlocks),
                RemovedStoneCount = this.GetStageAchievements(AchievementConditionType.RemoveStones),
                RemovedIceCount = this.GetStageAchievements(AchievementConditionType.RemoveIces),
                RemovedCageCount = this.GetStageAchievements(AchievementConditionType.RemoveCages),
                RemovedLavaCount = this.GetStageAchievements(AchievementConditionType.RemoveLava),
                RemovedFidgetSpinnerCount = this.GetStageAchievements(AchievementConditionType.RemoveFidgetSpinners),
                RemainsMoves = this.GetStageAchievements(AchievementConditionType.ClearStageNoRemainsMoves),
                
                MaxComboCount = this.GetStageAchievements(AchievementConditionType.ComboCount),
                RainbowBallx2CombineCount = this.GetStageAchievements(AchievementConditionType.CombineTwoRainbowBalls),
                RainbowBallMakeCount = this.GetStageAchievements(AchievementConditionType.MakeRainbowBalls),
                DartBallMakeCount = this.GetStageAchievements(AchievementConditionType.MakeDartBalls),
                TNTBallMakeCount = this.GetStageAchievements(AchievementConditionType.MakeTNTBalls),
                RocketBallMakeCount = this.GetStageAchievements(AchievementConditionType.MakeRocketBalls),
            }
        };
        
        var result = await GameService.Instance.Request("ClearStage", request);

        if (result.IsSuccess)
        {
            var response = result.GetContents<DorroRa.Service.Contents.ClearStage>();

            // Game Result Popup 
            PopupManager.Instance.OpenPopup<DorroRa.UI.UIGameResultPopup_Success>(
                "UIGameResultPopup_Success",
                (popup) => {
                    // As in the normal clear, input is disabled while the result popup is shown.
                    this.inputEnabled = false;
                    Singleton<UserManager>.Instance.IsRetryAfterGameClear = false;  // reset when open popup

                    // Bind
                    popup.Bind(
                        this.mapIndex,
                        score,
                        InGameMapDictionaryExtension.GoldGradesScore(this.Data.InGameMapData),
                        (StageClearGrade)prevMedal,
                        (StageClearGrade)stageData.clear_medal,
                        response.ResultData.Rewards,
                        response.ResultData.RewardedStarPoint,
                        () => {
                            InGameUI.ShowGameRoot();
                            // The bonus retry uses the same 0.25-second delay as the normal retry.
                            DelegationWorker.CreateReservedJob(0.25f, () => this.OnRetryBonusStage());
                            Singleton<UserManager>.Instance.IsRetryAfterGameClear = true;   // set when pressed retry button
                        }
                    );
                },
                () => { this.InGameUI.HideGameRoot(); }
            );

            // Achievement progress is reported only when the clear succeeds.
            ReportAchivementProgress();
        }
        else
        {
            // On failure the player can only go back to the lobby from this popup.
            PopupManager.Instance.OpenSystemPopup(
                Momo.Localization.Get("system_error_networkerror"),
                () => this.ReturnToLobby()
            );
        }
    }
}
