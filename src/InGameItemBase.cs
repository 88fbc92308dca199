/*
 * Tap-to-use in-game items. A shared base handles the confirmation request, the finish sequence, a
 * one-shot delay timer and the selection marks, and two items build on it. Picking a block runs
 * ReadyAvailableBlockToItemUse, which marks the block and enables the shoot button. Shoot then
 * runs ExecuteItemFunction either directly or after the stage confirms the item use. MomoPunch
 * breaks the single selected block and knocks back its neighbours. SamBomb precomputes six
 * straight lines out from the selected block and breaks them one ring per timer tick, with
 * Jewel.readyCount raised while it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public partial class Stage : MonoBehaviour
{
    // InGame Items
    public partial class InGameItemBase : Stage.IInput
    {
        /// <summary>
        /// Ignores a null block or one that is not item-breakable. With NoRequest the item runs at
        /// once. Otherwise a request is made only while OnRequest is still set, so later Shoot
        /// calls do nothing once it has been cleared below.
        /// </summary>
        private void Shoot(Stage stage, BaseHold selectedBlock)
        {
            if (null == selectedBlock || !selectedBlock.isItemBreakable)
            {
                return;
            }
            else if (NoRequest)
            {
                ExecuteItemFunction(stage, selectedBlock); 
                return;
            }

            if (null != OnRequest)
            {
                OnRequest();
                // The stage's answer decides the outcome: confirmed executes the item on the same
                // block, refused goes through OnCancel.
                stage.UseItemWhenOnStage(itemType: ItemType, onConfirmed: (confirmed) =>
                {
                    if (confirmed)
                    {
                        ExecuteItemFunction(stage, selectedBlock);
                    }
                    else
                    {
                        OnCancel(stage);
                    }
                });

                OnRequest = null;
            }
        }

        /// <summary>
        /// Ends an item use in this order: the item's OnFinish, the stage's FinishUsingItem, then
        /// the OnFinished callback if set. Only an uncancelled use also sends the item-effect
        /// notification for itemType.
        /// </summary>
        protected void Finish(Stage stage, DorroRa.ItemId itemType, bool cancelled)
        {
            OnFinish(stage);
            stage.FinishUsingItem();

            if (OnFinished != null)
                OnFinished();

            if (false == cancelled)
                stage.NotifyFinishItemEffect(itemType);
        }

        /// <summary>
        /// Calls onNext once after time seconds by wrapping the WaitForSeconds coroutine in a UniRx
        /// observable. The subscription is disposed before onNext runs, so onNext may start a new
        /// timer, as SamBomb's Bomb does.
        /// </summary>
        protected void playTimer(float time, Action onNext)
        {
            timerDiposable = Observable.FromCoroutine(() => {
                return WaitForSeconds(time);
            }).Subscribe((res) =>
            {
                DispsableTimer();
                onNext?.Invoke();
            });
        }

        /// <summary>
        /// Stops any pending timer and nulls the field; does nothing when no timer is pending.
        /// </summary>
        protected void DispsableTimer()
        {
            timerDiposable?.Dispose();
            timerDiposable = null;
        }

        protected IEnumerator WaitForSeconds(float waitForSeconds)
        {
            yield return new WaitForSeconds(waitForSeconds);
        }

        /// <summary>
        /// Marks a non-null block both on the stage and on the block itself. It uses the
        /// in-game-item curtain order, or the tutorial curtain order while a tutorial popup is
        /// active and enabled.
        /// </summary>
        protected virtual void ApplySelectionMark(Stage stage, BaseHold selectedBlock)
        {
            if (selectedBlock != null)
            {
                int order = Momo.ConstantValues.SpriteSortingOrder.CurtainForInGameItem;
                if (TutorialPopup.Object != null && TutorialPopup.Object.isActiveAndEnabled)
                {
                    order = Momo.ConstantValues.SpriteSortingOrder.Curtain_Tutorial;    // If it shows tutorial popup, then override the sortingOrder. 
                }
                stage.ShowBaseHoldSelectionMarker(selectedBlock, order);
                selectedBlock.ShowBaseHoldMarker(order);
            }
        }

        /// <summary>
        /// Undoes ApplySelectionMark for a non-null block.
        /// </summary>
        protected virtual void ReleaseSelectedBlockMark(Stage stage, BaseHold selectedBlock)
        {
            if (selectedBlock != null)
            {
                stage.HideBaseHoldSelectionMarker(selectedBlock);
                selectedBlock.HideBaseHoldMark(0.25f);
            }
        }
    }

    /// <summary>
    /// 쥬장쥬장(모모펀치5)
    /// </summary>
    class MomoPunch : InGameItemBase
    {
        /// <summary>
        /// Opens the item-use popup with this item's texts and button, binding a callback that
        /// cancels the item. It then readies the effect object if one exists.
        /// </summary>
        public MomoPunch(Stage stage, Action onRequested, Action onFinish, bool test)
            : base(stage, DorroRa.ItemId.InGameRayGun, onRequested, onFinish, test)
        {
            this.itemUsePopup = PopupManager.Instance.OpenPopup<InGameItemUsePopup>("InGameItemUsePopup", (popup) =>
            {
                popup.Bind("punch_title", "MOMO PUNCH", "REMOVE A SINGLE BLOCK", "button_ingameitem_shoot", () =>
                {
                    OnCancel(stage);
                });
            });

            if (itemEffectObject != null)
            {
                itemEffectObject.OnReady(false);
            }
        }

        protected override string ItemEffectPrefabPath()
        {
            return "RayGun";
        }

        /// <summary>
        /// Besides the base cancel, hides the stage marker of the currently selected block.
        /// </summary>
        public override void OnCancel(Stage stage)
        {
            base.OnCancel(stage);
            stage.HideBaseHoldSelectionMarker(this._selectedBlock);
        }

        public override void OnFinish(Stage stage)
        {
            base.OnFinish(stage);
        }

        /// <summary>
        /// Adds the isBreakable requirement to the base availability check.
        /// </summary>
        protected override bool IsAvailableBlockToItemUse(Stage stage, BaseHold selectedBlock)
        {
            return base.IsAvailableBlockToItemUse(stage, selectedBlock) && selectedBlock.isBreakable;
        }

        /// <summary>
        /// For a candidate block, after the base check passes, the previous selection's marks are
        /// hidden and its drawing order is reset to the plain curtain order. The new block is
        /// selected only if it is breakable. A non-breakable pick returns false and leaves
        /// _selectedBlock on the previous block, whose marks are already hidden.
        /// </summary>
        protected override bool ReadyAvailableBlockToItemUse(Stage stage, BaseHold selectedBlock)
        {
            bool canUse = base.ReadyAvailableBlockToItemUse(stage, selectedBlock);
            if (!canUse)
            {
                return false;
            }

            if (_selectedBlock != null)
            {
                stage.HideBaseHoldSelectionMarker(_selectedBlock);
                _selectedBlock.HideBaseHoldMark(0.25f);

                _selectedBlock.RevertDrawingOrderWithAttachment();
                _selectedBlock.SetJewelSpriteDrawingOrderWithAttachments(Momo.ConstantValues.SpriteSortingOrder.Curtain, true);
            }

            if (selectedBlock.isBreakable)
            {
                _selectedBlock = selectedBlock;
                ApplySelectionMark(stage, _selectedBlock);
                ActiveShootBtn(stage, selectedBlock, true);
            }

            return selectedBlock.isBreakable;
        }

        /// <summary>
        /// Locks the UI and input, plays the sound and popup exit, then hands the effect object two
        /// callbacks: one for the hit and one for the end of the effect.
        /// </summary>
        protected override void ExecuteItemFunction(Stage stage, BaseHold selectedBlock)
        {
            base.ExecuteItemFunction(stage, selectedBlock);

            stage.InGameUI.DisableAllButtons();
            Activated = true;
            stage.NewInput(null);

            AudioController.Play(AudioNames.InGame.MomoPunch);

            PlayItemUsePopupOutAnimation();

            // readyCount goes up before the effect starts and comes down only in the finish
            // callback, so it stays raised for the whole animation.
            Jewel.readyCount++;
            itemEffectObject.OnExcute(selectedBlock.transform, (eventType) =>
            {
                // On the hit the marks are released, a burst plays on just this block, and the
                // block is banged with the force flag.
                OnItemActionReady(stage, selectedBlock);
                ReleaseSelectedBlockMark(stage, selectedBlock);
                stage.ShowMatchedBlockBurst(new BaseHold[] { selectedBlock }, false, false, true, false, true, false);
                // Both branches bang the block the same way; only a block without a jewel also
                // turns off stage.makeHoneyTurn.
                if (selectedBlock.HasJewel())
                {
                    selectedBlock.Bang(false, false, true);
                }
                else
                {
                    stage.makeHoneyTurn = false;
                    selectedBlock.Bang(false, false, true);
                }

                AroundBlockEffect(selectedBlock);

            }, () => // Action of onExecuteFinish
            {
                // Finishes uncancelled, then lowers the counter and destroys the effect object.
                Finish(stage, ItemType, false);
                Jewel.readyCount--;
                DestroyEffectObject(stage);
            });
        }

        /// <summary>
        /// Pushes each neighbouring jewel away from the selected block along the normalized vector
        /// between their positions, passing 10 and a time of 0.2. Null neighbours and cells without
        /// a jewel are skipped; a null block is only logged.
        /// </summary>
        void AroundBlockEffect(BaseHold selectedBlock)
        {
            if (selectedBlock != null)
            {
                var neibals = selectedBlock.CollectNeighbors();
                for (int i = 0; i < neibals.Length; i++)
                {
                    if (neibals[i] != null && neibals[i].jewel != null)
                    {
                        UnityEngine.Vector3 dir = neibals[i].jewel.transform.position - selectedBlock.transform.position;
                        neibals[i].jewel.KnockbackEffect(dir.normalized, 10, time: 0.2f);
                    }
                }
            }
            else
            {
                Logger.LogError("Selected Block is null!!!!!!");
            }
        }
    }

    /// <summary>
    /// 슴붐봄(폭탄) Item
    /// </summary>
    class SamBomb : InGameItemBase
    {
        /// <summary>
        /// Seconds Bomb waits between successive rings of the blast.
        /// </summary>
        private float breakBlockPeriodTime = 0.03f;

        /// <summary>
        /// One flag per direction slot, indexed in the order North, NorthEast, NorthWest, South,
        /// SouthEast, SouthWest. Each flag records whether an active colour tile has been met along
        /// that line.
        /// </summary>
        private List<bool> checkColorTileList = new List<bool>(); 

        /// <summary>
        /// Every block the current selection will hit, centre included; used to show and later hide
        /// the blast marks.
        /// </summary>
        private List<BaseHold> markingblockList = new List<BaseHold>();

        /// <summary>
        /// Blast rings in firing order: first the selected block alone, then one six-slot list per
        /// step outward. A slot holds null where the cell is missing or not breakable.
        /// </summary>
        private Queue<List<BaseHold>> breakEventList = new Queue<List<BaseHold>>();
        /// <summary>
        /// Reused for each ring to collect the non-null blocks passed to ShowMatchedBlockBurst.
        /// </summary>
        private List<BaseHold> blockListToDamage = new List<BaseHold>();

        /// <summary>
        /// Guide effect on the selected block; stopped when the selection changes or the marks are
        /// released.
        /// </summary>
        private MomoEffectBase guideEffect;

        /// <summary>
        /// Same setup as MomoPunch's constructor, with the bomb's item id and popup texts.
        /// </summary>
        public SamBomb(Stage stage, Action onRequested, Action onFinish, bool test)
            : base(stage, DorroRa.ItemId.InGameMagicBomb, onRequested, onFinish, test)
        {
            this.itemUsePopup = PopupManager.Instance.OpenPopup<InGameItemUsePopup>("InGameItemUsePopup", (popup) =>
            {
                popup.Bind("bomb_title", "SamBomb", "Removes blocks in 6 direction", "button_ingameitem_boom", () =>
                {
                    OnCancel(stage);
                });
            });

            if (itemEffectObject != null)
            {
                itemEffectObject.OnReady(false);
            }
        }

        /// <summary>
        /// Hides the centre marker and every line mark, restoring jewel drawing order to the
        /// curtain order, before the base cancel runs.
        /// </summary>
        public override void OnCancel(Stage stage)
        {
            stage.HideBaseHoldSelectionMarker(_selectedBlock);
            stage.HideBaseHoldMarker(markingblockList, 0f, revertJewelDrawingOrder: true, order: Momo.ConstantValues.SpriteSortingOrder.Curtain);
            base.OnCancel(stage);
        }

        protected override string ItemEffectPrefabPath()
        {
            return "MagicBomb";
        }

        public override void OnFinish(Stage stage)
        {
            base.OnFinish(stage);
        }

        protected override bool IsAvailableBlockToItemUse(Stage stage, BaseHold selectedBlock)
        {
            return base.IsAvailableBlockToItemUse(stage, selectedBlock) && selectedBlock.isBreakable;
        }

        /// <summary>
        /// Picks the same sorting order as the base and plays the guide effect at that order. It
        /// then marks the centre, recomputes the blast lines and marks every block in
        /// markingblockList.
        /// </summary>
        protected override void ApplySelectionMark(Stage stage, BaseHold selectedBlock)
        {
            if (selectedBlock != null)
            {
                int order = Momo.ConstantValues.SpriteSortingOrder.CurtainForInGameItem;
                if (TutorialPopup.Object != null && TutorialPopup.Object.isActiveAndEnabled)
                {
                    order = Momo.ConstantValues.SpriteSortingOrder.Curtain_Tutorial;    // If it shows tutorial popup, then override the sortingOrder. 
                }

                guideEffect = selectedBlock.PlayMomoEffect(Momo.PrefabNames.Effect.eff_magicbomb_guide, null, null);
                guideEffect.SetSortingOrder(order);
                 
                stage.ShowBaseHoldSelectionMarker(selectedBlock, order);

                CollectedBreakableBlocks(stage, selectedBlock, () =>
                {
                    // The centre is appended here because CollectedBreakableBlocks clears
                    // markingblockList and adds only line blocks.
                    markingblockList.Add(selectedBlock);
                    stage.ShowBaseHoldMarker(markingblockList, order, true);
                });
            }
        }

        /// <summary>
        /// Stops the guide effect and hides the centre and line marks, without the drawing-order
        /// restore that OnCancel requests.
        /// </summary>
        protected override void ReleaseSelectedBlockMark(Stage stage, BaseHold selectedBlock)
        {
            if (selectedBlock != null)
            {
                if (guideEffect != null) 
                {
                    guideEffect.Stop(); 
                }
                stage.HideBaseHoldSelectionMarker(selectedBlock);
                stage.HideBaseHoldMarker(markingblockList);
            }
        }

        /// <summary>
        /// Same flow as MomoPunch's version, but the old selection's guide effect and all its line
        /// marks are cleared too.
        /// </summary>
        protected override bool ReadyAvailableBlockToItemUse(Stage stage, BaseHold selectedBlock)
        {
            bool canUse = base.ReadyAvailableBlockToItemUse(stage, selectedBlock);
            if (!canUse)
            {
                return false;
            }

            if (_selectedBlock != null)
            {
                if (guideEffect != null)
                {
                    guideEffect.Stop();
                }

                stage.HideBaseHoldSelectionMarker(_selectedBlock);
                stage.HideBaseHoldMarker(markingblockList, 0f, revertJewelDrawingOrder: true, order: Momo.ConstantValues.SpriteSortingOrder.Curtain);
            }

            // ApplySelectionMark runs before _selectedBlock is assigned; it works only from its
            // argument, so this order has no effect on the result.
            if (selectedBlock.isBreakable)
            {
                ApplySelectionMark(stage, selectedBlock);
                _selectedBlock = selectedBlock;
                ActiveShootBtn(stage, selectedBlock, true);
            }

            return selectedBlock.isBreakable;
        }

        protected override void ExecuteItemFunction(Stage stage, BaseHold selectedBlock)
        {
            base.ExecuteItemFunction(stage, selectedBlock);

            stage.InGameUI.DisableAllButtons();
            Activated = true;
            stage.NewInput(null);

            AudioController.Play(AudioNames.InGame.SamBomb);

            PlayItemUsePopupOutAnimation();

            // Seeds all six direction flags with the centre's active-colour-tile state. When the
            // centre is an active colour tile, every line paints from the first ring outward.
            checkColorTileList.Clear();
            if (_selectedBlock != null)
            {
                // Before the blast, every marked block's drawing order is put back to the curtain
                // order.
                markingblockList.ForEach((bh) =>
                {
                    bh.RevertDrawingOrderWithAttachment();
                    bh.SetJewelSpriteDrawingOrderWithAttachments(Momo.ConstantValues.SpriteSortingOrder.Curtain, true);
                });

                checkColorTileList.Add(_selectedBlock.IsActiveColorTile);
                checkColorTileList.Add(_selectedBlock.IsActiveColorTile);
                checkColorTileList.Add(_selectedBlock.IsActiveColorTile);
                checkColorTileList.Add(_selectedBlock.IsActiveColorTile);
                checkColorTileList.Add(_selectedBlock.IsActiveColorTile);
                checkColorTileList.Add(_selectedBlock.IsActiveColorTile);
            }

            var pos = _selectedBlock.transform.position;
            pos.y += 18;
            // On the hit event the marks are released, the camera shakes and Bomb starts the
            // ring-by-ring blast. readyCount stays raised until the queue is drained. The finish
            // callback separately turns off makeHoneyTurn and finishes the item.
            itemEffectObject.OnExcute(pos, (eventType) =>
            {
                OnItemActionReady(stage, selectedBlock);
                ReleaseSelectedBlockMark(stage, _selectedBlock);
                CameraShaking.Shake(0.2f, this.itemEffectObject.bangCameraShakingAmount);
                Jewel.readyCount++;
                Bomb(stage, () => { Jewel.readyCount--; });
            }, () => // Action of onExecuteFinish
            {
                stage.makeHoneyTurn = false;
                Finish(stage, ItemType, false);
                DestroyEffectObject(stage);
            });
        }

        /// <summary>
        /// Keeps each ring at exactly one entry per direction. A breakable block goes into both
        /// lists; anything else becomes a null placeholder, so Bomb's slot index still matches the
        /// direction.
        /// </summary>
        private void AddBreakableBlock(BaseHold block, ref List<BaseHold> list)
        {
            if (block != null && block.isBreakable)
            {
                markingblockList.Add(block);
                list.Add(block);
            }
            else
            {
                list.Add(null);
            }
        }

        /// <summary>
        /// Builds the blast plan. The centre forms the first queue entry. Six coordinates start at
        /// the centre, and each step moves every one of them one cell in its own direction.
        /// </summary>
        private void CollectedBreakableBlocks(Stage stage, BaseHold selectedBlock, Action onComplete)
        {
            breakEventList.Clear();
            breakEventList.Enqueue(new List<BaseHold>() { selectedBlock });

            markingblockList.Clear();

            BaseHold.Coord v1 = selectedBlock.GetCoord();
            BaseHold.Coord v2 = selectedBlock.GetCoord();
            BaseHold.Coord v3 = selectedBlock.GetCoord();
            BaseHold.Coord v4 = selectedBlock.GetCoord();
            BaseHold.Coord v5 = selectedBlock.GetCoord();
            BaseHold.Coord v6 = selectedBlock.GetCoord();

            BaseHold b1 = null;
            BaseHold b2 = null;
            BaseHold b3 = null;
            BaseHold b4 = null;
            BaseHold b5 = null;
            BaseHold b6 = null;

            // One ring is queued per step, even when all six slots are null. The queue therefore
            // always holds the larger board dimension plus one entry, and the blast always takes
            // that many timer waits.
            for (int i = 0, loop = Mathf.Max(Stage.MAX_BASE_WIDTH, Stage.MAX_BASE_HEIGHT); i < loop; i++)
            {
                var list = new List<BaseHold>();
                breakEventList.Enqueue(list);

                Stage.Coordinate(LPDirection.North, ref v1.X, ref v1.Y);
                Stage.Coordinate(LPDirection.NorthEast, ref v2.X, ref v2.Y);
                Stage.Coordinate(LPDirection.NorthWest, ref v3.X, ref v3.Y);
                Stage.Coordinate(LPDirection.South, ref v4.X, ref v4.Y);
                Stage.Coordinate(LPDirection.SouthEast, ref v5.X, ref v5.Y);
                Stage.Coordinate(LPDirection.SouthWest, ref v6.X, ref v6.Y);

                b1 = stage.BaseHoldByCoord(v1);
                b2 = stage.BaseHoldByCoord(v2);
                b3 = stage.BaseHoldByCoord(v3);
                b4 = stage.BaseHoldByCoord(v4);
                b5 = stage.BaseHoldByCoord(v5);
                b6 = stage.BaseHoldByCoord(v6);
                // Slot order here is the index order used by checkColorTileList.
                AddBreakableBlock(b1, ref list);
                AddBreakableBlock(b2, ref list);
                AddBreakableBlock(b3, ref list);
                AddBreakableBlock(b4, ref list);
                AddBreakableBlock(b5, ref list);
                AddBreakableBlock(b6, ref list);
            }

            onComplete?.Invoke();
        }

        /// <summary>
        /// Breaks one queued ring per call, then reschedules itself after breakBlockPeriodTime
        /// through playTimer, so the rings go off outward with a short gap. When the queue is
        /// empty, onComplete runs and the chain stops.
        /// </summary>
        private void Bomb(Stage stage, Action onComplete)
        {
            if (breakEventList.IsNullOrEmpty())
            {
                onComplete?.Invoke();
                return;
            }

            blockListToDamage.Clear();
            var blocks = breakEventList.Dequeue();
            int indx = 0;

            blocks.ForEach((baseHold) => 
            {
                // Grows the flag list so indx is always in range, even when ExecuteItemFunction
                // added no flags.
                if (checkColorTileList.Count <= indx)
                {
                    checkColorTileList.Add(false);
                }

                if (baseHold != null)
                {
                    // Once a line's flag is set, each later block on that line has its colour tile
                    // drawn and CheckedColorTile cleared. The flag also picks up the current
                    // block's own active colour tile.
                    if (checkColorTileList[indx] == true)
                    {
                        baseHold.DrawingColorTile();
                        baseHold.CheckedColorTile = false;
                    } 
                    checkColorTileList[indx] |= baseHold.IsActiveColorTile;

                    baseHold.Bang(pIsSameColor: true, isEffect: false, isForceBang: true);
                    blockListToDamage.Add(baseHold);
                }
                // The index also advances for null slots, keeping each slot aligned with its
                // direction.
                ++indx;
            });

            stage.ShowMatchedBlockBurst(blockListToDamage.ToArray(), true, false, true, false, false, false);

            // Any pending timer is disposed before the next one is scheduled.
            DispsableTimer();
            playTimer(breakBlockPeriodTime, () =>
            {
                Bomb(stage, onComplete);
            });
        }
    }
}
