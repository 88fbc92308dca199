/*
 * Implements an in-game item that lets the player pick two blocks and swap them. The constructor
 * opens the item popup, whose cancel button leads to OnCancel, and readies the pooled effect. Each
 * accepted tap passes through ReadyAvailableBlockToItemUse. That method alternates between filling
 * the first and second slot, and the confirm button is enabled only when both slots are set.
 * ExecuteItemFunction then freezes input, lifts both blocks above the curtain and plays the
 * effect, and SwapBlocks performs the swap when the effect completes. A subclass keeps the same
 * selection but swaps the jewels at once, without the effect.
 */
using UnityEngine;
using System;
using Momo;

public partial class Stage : MonoBehaviour
{
	public class DanmaArms : InGameItemBase
	{
		protected BaseHold _firstSelectedBlock;
		protected BaseHold _secondSelectedBlock;
		/// <summary>
		/// Which slot the next new pick fills: 0 for the first, 1 for the second.
		/// </summary>
		int selectedCount;

		public DanmaArms(Stage stage, Action onRequested, Action onFinish, bool test) :
				 base(stage, DorroRa.ItemId.InGameTransporter, onRequested, onFinish, test)
		{
			this.selectedCount = 0;

			this.itemUsePopup = PopupManager.Instance.OpenPopup<InGameItemUsePopup>("InGameItemUsePopup", (_popup) =>
			{
				_popup.Bind("change_title", "danma's dancing arm", "Switches 2 selected blocks", "button_ingameitem_change", () =>
				{
					this.OnCancel(stage);
				});
			}, null, null, "Prefabs/UI/Popup/");

			if (this.itemEffectObject != null)
			{
				this.itemEffectObject.OnReady(false);
			}
		}

		/// <summary>
		/// Blocks that can't move can't be picked, and neither can blocks whose jewel carries
		/// equipment other than None or Bomb.
		/// </summary>
		protected virtual bool IsSkipBlock(BaseHold block)
		{
			if (!block.isMovable)
				return true;

			if (block.jewel.equipment != Equipment.None && block.jewel.equipment != Equipment.Bomb)
				return true;
			return false;
		}

		protected override string ItemEffectPrefabPath()
		{
			return "Transporter";
		}

		public override void OnCancel(Stage stage)
		{
			base.OnCancel(stage);

			// Base OnCancel only clears the mark on _selectedBlock, so both swap slots are cleared
			// here.
			this.ReleaseSelectedBlockMark(stage, this._firstSelectedBlock);
			this.ReleaseSelectedBlockMark(stage, this._secondSelectedBlock);
		}

		public override void OnFinish(Stage stage)
		{
			base.OnFinish(stage);
		}

		protected override bool IsAvailableBlockToItemUse(Stage stage, BaseHold selectedBlock)
		{
			if (base.IsAvailableBlockToItemUse(stage, selectedBlock))
			{
				if (this.IsSkipBlock(selectedBlock))
					return false;
				return true;

			}
			return false;
		}

		protected override bool ReadyAvailableBlockToItemUse(Stage stage, BaseHold selectedBlock)
		{
			if (!base.ReadyAvailableBlockToItemUse(stage, selectedBlock))
				return false;

			// Tapping the first pick again keeps it and aims the next pick at the second slot,
			// while tapping the second again aims it at the first. Neither counts as a new
			// selection, so false is returned and the confirm button is left as it was.
			if (this._firstSelectedBlock == selectedBlock)
			{
				selectedCount = 1;
				return false;
			}

			if (this._secondSelectedBlock == selectedBlock)
			{
				selectedCount = 0;
				return false;
			}

			// Example: tap A fills the first slot (count 1), and tap B fills the second (count 0)
			// and enables confirm. Tap C then replaces A and its mark while B stays.
			if (selectedCount == 0)
			{
				this.ReleaseSelectedBlockMark(stage, _firstSelectedBlock);
				this.ApplySelectionMark(stage, selectedBlock);
				this._firstSelectedBlock = selectedBlock;
				selectedCount++;
			}
			else
			{
				this.ReleaseSelectedBlockMark(stage, _secondSelectedBlock);
				this.ApplySelectionMark(stage, selectedBlock);
				this._secondSelectedBlock = selectedBlock;
				selectedCount = 0;
			}

			// The confirm button gets this latest block for Shoot and is active only while both
			// slots hold a block.
			ActiveShootBtn(stage, selectedBlock, this._firstSelectedBlock != null && this._secondSelectedBlock != null);

			return true;
		}

		/// <summary>
		/// Unlike the base version, no selection marker is hidden here; the marks are released by
		/// the effect callbacks in ExecuteItemFunction.
		/// </summary>
		protected override void OnItemActionReady(Stage stage, BaseHold selectedBlock)
		{
			stage.InGameUI.ToggleCurtain(eCurtainType.ForCommon, false);
			stage.SetDefaultDrawingOrderToAllBlocks();
		}

		protected override void ExecuteItemFunction(Stage stage, BaseHold selectedBase)
		{
			base.ExecuteItemFunction(stage, selectedBase);

			stage.InGameUI.DisableAllButtons();

			Activated = true;

			stage.NewInput(null);

			if (this._firstSelectedBlock != null)
			{
				this._firstSelectedBlock.RevertDrawingOrderWithAttachment();
				this._firstSelectedBlock.SetJewelSpriteDrawingOrderWithAttachments(ConstantValues.SpriteSortingOrder.Curtain, true);
			}

			if (this._secondSelectedBlock != null)
			{
				this._secondSelectedBlock.RevertDrawingOrderWithAttachment();
				this._secondSelectedBlock.SetJewelSpriteDrawingOrderWithAttachments(ConstantValues.SpriteSortingOrder.Curtain, true);
			}

			AudioController.Play(AudioNames.InGame.DanmaArms);

			this.PlayItemUsePopupOutAnimation();
			// readyCount stays raised while the effect plays and drops back in the completion
			// callback just before the swap.
			Jewel.readyCount++;
			this.itemEffectObject.OnExcute(this._firstSelectedBlock.jewel, this._secondSelectedBlock.jewel, (eventType) =>
			 {
				 // Effect events whose name contains "bang" hide the curtain and reset drawing
				 // order; every other event releases both selection marks.
				 if (eventType.Contains("bang"))
				 {
					 this.OnItemActionReady(stage, null);
				 }
				 else
				 {
					 this.ReleaseSelectedBlockMark(stage, _firstSelectedBlock);
					 this.ReleaseSelectedBlockMark(stage, _secondSelectedBlock);
				 }

			 },
			() =>
			{
				Jewel.readyCount--;
				this.SwapBlocks(stage);
			});
		}

		/// <summary>
		/// Swaps the two holds through the stage, returns the effect to the pool, then finishes the
		/// item as not cancelled.
		/// </summary>
		protected void SwapBlocks(Stage stage)
		{
			stage.SwapBlock(this._firstSelectedBlock, this._secondSelectedBlock, true);

			this.DestroyEffectObject(stage);
			this.Finish(stage, this.ItemType, false);
		}
	}

	// 이건. 프로던셕마에서 히어로 블럭이 나워 지는 것을 테스트하기 위함.
	public class DanmaAramsForHyperBlockTest : DanmaArms
	{
		public DanmaAramsForHyperBlockTest(Stage stage, Action onRequested, Action onFinish, bool test) : base(stage, onRequested, onFinish, test)
		{
		}

		protected override bool IsSkipBlock(BaseHold block)
		{
			if (!block.isMovable)
				return true;

			if (block.jewel.equipment != Equipment.None && block.jewel.equipment != Equipment.Bomb && block.jewel.equipment != Equipment.None)
				return true;
			return false;
		}

		/// <summary>
		/// Unlike DanmaArms, this skips base.ExecuteItemFunction and the effect. It hides the
		/// curtain, clears both marks, exchanges the two jewels' world positions directly and swaps
		/// at once.
		/// </summary>
		protected override void ExecuteItemFunction(Stage stage, BaseHold selectedBase)
		{
			stage.InGameUI.DisableAllButtons();

			Activated = true;

			stage.NewInput(null);

			this.PlayItemUsePopupOutAnimation();

			this.OnItemActionReady(stage, null);

			this.ReleaseSelectedBlockMark(stage, _firstSelectedBlock);
			this.ReleaseSelectedBlockMark(stage, _secondSelectedBlock);

			Vector3 _pos = _firstSelectedBlock.jewel.transform.position;
			_firstSelectedBlock.jewel.transform.position = _secondSelectedBlock.jewel.transform.position;
			_secondSelectedBlock.jewel.transform.position = _pos;

			this.SwapBlocks(stage);
		}

	}
}
