/*
 * Adds the in-game item and continue-purchase requests to the partial Stage class. Using an item
 * sends a UseStageItem request for the current game sequence and reports the outcome through a
 * callback, answering false without any request when no user data is loaded. Buying a continue
 * either consumes a reserved free continue or sends BuyStageContinue. On success it turns the
 * returned goods into boosts merged by type, equips them, clears the finished state, increments
 * ContinueCount and runs CheckRefresh with NotifyContinue. Failures open a system popup, with a
 * shop shortcut when the code is NotEnoughItem.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Momo;
using Momo.Log;
using DorroRa;
using DorroRa.Service;
using DorroRa.Service.Contents;
using UnityEngine;

// Common.Neworking, StageNetwork does managing network of stage.
public partial class Stage : MonoBehaviour
{
    public interface IEvent
    {
        void Process(Stage s);
    }

    public interface IInput
    {
        void Process(Stage s);
    }

    /// <summary>
    /// None is -1, outside the zero-based range used by the real items.
    /// </summary>
    public enum ItemTypeInGame
    {
        None = -1,
        Refresh = 0,
        PlusTurn = 1,
        MomoPunch = 2,
        MagicWand = 3,
        DancingArms = 4,
        SamBomb = 5,
        Sponge = 6,
    }

    // Use in-game item
    public async void UseItemWhenOnStage(System.Action<bool> onConfirmed, DorroRa.ItemId itemType)
    {
        // Without user data there is no game sequence to send, so the callback gets false and no
        // request is made.
        if (null == Singleton<UserManager>.Instance.userData)
        {
            // When game play at Stage Test scene
            Logger.LogWarning("[StageNetwork/OnStageClear]Not available on test mode");
            onConfirmed(false);
            return;
        }

        UseStageItem request = new UseStageItem(){
            GameSeq = Singleton<UserManager>.Instance.userData.GameSequence,
            UsingItemId = itemType
        };

        var result = await GameService.Instance.Request("UseStageItem", request);

        // The callback receives only the success flag; the response body is not read.
        onConfirmed(result.IsSuccess);
    }

    public async void RequestBuyContinue(long productId)
    {
        // A reserved free continue is consumed here, and the flag is cleared before
        // ContinueWithoutCost so the next purchase goes to the server again.
        if (ReserveContinueWithoutCost)
        {
            ReserveContinueWithoutCost = false;

            ContinueWithoutCost();
            return;
        }
        
        // GameSequence is cast to long and productId to int to fit the message fields.
        BuyStageContinue buyContinueMessage = new BuyStageContinue()
        {
            GameSeq = (long)Singleton<UserManager>.Instance.userData.GameSequence,
            GoodsId = (int)productId,
        };

        var result = await GameService.Instance.Request("BuyStageContinue", buyContinueMessage);

        if (result.IsSuccess)
        {
            var response = result.GetContents<DorroRa.Service.Contents.BuyStageContinue>();
            Logger.Log("Continue");

            if(response.ResultData.Goods.Count > 0)
            {
                Dictionary<eBoostType, BoostInfo> continueBoosts = new();
                
                foreach(var goods in response.ResultData.Goods)
                {
                    //  Received Item로 처리해도 무방하나, 즉시 사용하는 것에 대한 임시 연출(injection 기능)이 필요하여 로직 따로 추가함.
                    var boost = new BoostInfo();
                    // Goods not listed in this switch leave the BoostInfo at its default values,
                    // and it is still added to the dictionary under that default BoostType.
                    switch (goods)
                    {
                        case StageContinueGoods.Move5:
                        boost.Category = eBoostCategory.TurnPlus;
                        boost.BoostType = eBoostType.TurnPlus;
                        boost.BoostCount = 5;
                        // Move5 is the only goods that sets OnlyFunctionalEffect.
                        boost.OnlyFunctionalEffect = true;
                        break;
                        case StageContinueGoods.Bomb5:
                        boost.Category = eBoostCategory.BombTimeLimitPlus;
                        boost.BoostType = eBoostType.BombTimeLimitPlus;
                        boost.BoostCount = 5;
                        break;
                        case StageContinueGoods.MixBall:
                        boost.Category = eBoostCategory.SpecialBlock;
                        boost.BoostType = eBoostType.MixBall;
                        boost.BoostCount = 1;
                        break;
                        case StageContinueGoods.RainbowBall:
                        boost.Category = eBoostCategory.SpecialBlock;
                        boost.BoostType = eBoostType.RainbowBall;
                        boost.BoostCount = 1;
                        break;
                        // RainbowBallx2 shares the RainbowBall boost type, so both merge into one
                        // entry; for example, RainbowBall plus RainbowBallx2 gives a single
                        // RainbowBall boost with count 1 + 2 = 3.
                        case StageContinueGoods.RainbowBallx2:
                        boost.Category = eBoostCategory.SpecialBlock;
                        boost.BoostType = eBoostType.RainbowBall;
                        boost.BoostCount = 2;
                        break;
                    }

                    // 같은 부스터 있으면 개수르 합침.
                    if (continueBoosts.ContainsKey(boost.BoostType))
                    {
                        // The new BoostInfo replaces the stored one and carries the summed count;
                        // its other fields come from the latest goods.
                        boost.BoostCount += continueBoosts[boost.BoostType].BoostCount;
                        continueBoosts[boost.BoostType] = boost;
                    }
                    else
                        continueBoosts.Add(boost.BoostType, boost);
                }
                
                if(continueBoosts.Count > 0)
                {
                    // The merged boosts are equipped together, each with the booster effect on
                    // its cell.
                    _controls.EquipBoost(this, continueBoosts.Values.ToArray(), AttachBoosterItemEffectOn);
                }
            }
            else
            {
                // An empty goods list is only logged, and the stage still resumes below.
                Logger.LogError("[StageNetwork]Received Continue Item List is EMPTY!!");
            }

            // The state is reset before CheckRefresh so the stage resumes as unfinished with this
            // continue counted; ContinueCount is later sent with the fail and clear requests.
            ResultNotification.Reset();
            isFinished = false;
            ContinueCount++;
            CheckRefresh(NotifyContinue);
        }
        else
        {
            // Server-side failure
            switch (result.Code)
            {
                // Confirming this popup opens the ruby shop through the Common scene handler, but
                // only if that handler is found.
                case MPServiceResultCode.NotEnoughItem:
                    {
                        PopupManager.Instance.OpenSystemPopup(
                            Momo.Localization.Get("system_error_notenoughcoin"),
                            () =>
                            {
                                CommonSceneHandler handler = Singleton<DorroRa.Scene.SceneController>.Instance.GetSceneHandler<CommonSceneHandler>("Common");
                                if (null != handler)
                                {
                                    handler.OpenRubyShop(false);
                                }
                            },
                            null
                        );
                    }
                    break;
                default:
                    // Any other code shows the server error text with the result appended in X8
                    // format.
                    PopupManager.Instance.OpenSystemPopup(
                        $"{Momo.Localization.Get("intro_server_error")}\n({result:X8})"
                    );
                    break;
            }
            // Both failure branches log this error after their popup has been opened.
            Logger.LogError("[NetworkItemHandler/RequestBuyContinue]FAILED");
        }
    }
}
