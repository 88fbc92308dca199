/*
 * Shared base for in-game items that act on tapped blocks. The constructor stores the item's
 * callbacks. If the subclass names an effect prefab, it also takes that effect from the stage's
 * flyweight pool and resets its local transform. Process turns each mouse release into a tapped
 * hold and runs it through the virtual checks IsAvailableBlockToItemUse and
 * ReadyAvailableBlockToItemUse, cancelling the item on an unusable tap. Subclasses supply the
 * effect path and override the checks, ExecuteItemFunction and OnItemActionReady, while the
 * confirm button set up by ActiveShootBtn leads to Shoot.
 */
using UnityEngine;
using System;
using Momo;

public partial class Stage : MonoBehaviour
{
	public partial class InGameItemBase : IInput
	{
		protected Stage _stage;
		GameObject _itemEffectObject;
		Animation _titleAnimation;

		protected InGameItemUsePopup itemUsePopup;
		protected DorroRa.InGame.StageItemEffectObject itemEffectObject;
		protected BaseHold _selectedBlock;
		protected IDisposable timerDiposable;

		protected InGameItemBase(Stage stage, DorroRa.ItemId itemType, Action onRequest, Action onFinish, bool noRequest)
		{
			this.Enabled = true;

			this._stage = stage;
			this.DispsableTimer();

			this.ItemType = itemType;
			this.OnRequest = onRequest;
			this.OnFinished = onFinish;
			this.NoRequest = noRequest;
			this.Activated = false;

			this.itemUsePopup = null;
			itemEffectObject = null;

			// ItemEffectPrefabPath runs here, before the subclass constructor body, so an override
			// sees its own fields still unset. An empty path logs an error and leaves both effect
			// references null.
			if (this.ItemEffectPrefabPath().IsNullOrEmpty())
			{
				Logger.LogError("[InGameItemBase]prefab path not overrided - " + itemType);
				return;
			}
			GameObject go = (GameObject)stage.flyweights.Acquire(this.ItemEffectPrefabPath());

			this._itemEffectObject = go;
			if (this._itemEffectObject != null)
			{
				itemEffectObject = this._itemEffectObject.GetComponent<DorroRa.InGame.StageItemEffectObject>();
				this._itemEffectObject.transform.localScale = Vector3.one;
				this._itemEffectObject.transform.localPosition = Vector3.zero;
				this._itemEffectObject.transform.localRotation = Quaternion.identity;
			}
		}

		protected DorroRa.ItemId ItemType { get; private set; }
		protected Action OnRequest { get; private set; }
		protected Action OnFinished { get; private set; }
		protected bool NoRequest { get; private set; }
		protected bool Activated { get; set; }
		protected bool Enabled { get; set; }

		/// <summary>
		/// Zero when no title animation is set, otherwise the length of its clip in seconds.
		/// </summary>
		protected float TitleOutSeconds
		{
			get
			{
				if (null == this._titleAnimation)
					return 0f;
				return this._titleAnimation.clip.length;
			}
		}


		protected virtual string ItemEffectPrefabPath()
		{
			return string.Empty;
		}

		/// <summary>
		/// Rejects null and holds that items can't break. Each call that passes plays the select
		/// sound.
		/// </summary>
		protected virtual bool IsAvailableBlockToItemUse(Stage stage, BaseHold selectedBlock)
		{
			if (selectedBlock == null)
				return false;

			if (!selectedBlock.isItemBreakable)
				return false;

			AudioController.Play("SFX_Item_Select");

			return true;
		}

		/// <summary>
		/// Goes through the virtual availability check, so subclass rules apply, and posts the
		/// block-clicked notification only when that check passes.
		/// </summary>
		protected virtual bool ReadyAvailableBlockToItemUse(Stage stage, BaseHold selectedBlock)
		{
			if (IsAvailableBlockToItemUse(stage, selectedBlock) == true)
			{
				Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnClickBlockByInGameItem);
				return true;
			}

			return false;
		}

		protected virtual void ExecuteItemFunction(Stage stage, BaseHold selectedBlock)
		{
			stage.NotifyUseItem(ItemType);

			selectedBlock.RevertDrawingOrderWithAttachment();
			selectedBlock.SetJewelSpriteDrawingOrderWithAttachments(ConstantValues.SpriteSortingOrder.Curtain, true);
		}

		public virtual void OnCancel(Stage stage)
		{
			// UI 버튼들 되돌리고 아이템 사용전 상태로 상태 전환
			this.Enabled = false;

			this.ReleaseSelectedBlockMark(stage, this._selectedBlock);

			// Finish runs from the popup's closed action and is flagged as cancelled. Enabled was
			// cleared first, so Process ignores taps while the popup closes.
			this.PlayItemUsePopupOutAnimation(() =>
			{
				this.Finish(stage, this.ItemType, true);

			});
		}

		public virtual void OnFinish(Stage stage)
		{
			stage.InGameUI.ProcessToInGameItemFinish();
		}

		/// <summary>
		/// With no popup, nothing happens and onComplete is not run.
		/// </summary>
		protected void PlayItemUsePopupOutAnimation(Action onComplete = null)
		{
			if (this.itemUsePopup != null)
			{
				this.itemUsePopup.SetClosedAction(onComplete);
				this.itemUsePopup.OnClosePopup();
			}
		}

		protected virtual void OnItemActionReady(Stage stage, BaseHold selectedBlock)
		{
			stage.HideBaseHoldSelectionMarker(selectedBlock);
			stage.InGameUI.ToggleCurtain(eCurtainType.ForCommon, false);
			stage.SetDefaultDrawingOrderToAllBlocks();
		}


		protected GameObject ChildObjectInEffect(string childName)
		{
			if (null == this._itemEffectObject)
			{
				Logger.LogError("[InGameItemBase]not found effect object");
				return null;
			}
			Transform trans = this._itemEffectObject.transform.Find(childName);

			if (null == trans)
			{
				Logger.LogError("[InGameItemBase]not found child in effect object - " + childName);
				return null;
			}

			return trans.gameObject;
		}

		/// <summary>
		/// Returns the effect to the pool and drops the reference, so a second call does nothing.
		/// </summary>
		protected void DestroyEffectObject(Stage stage)
		{
			if (this._itemEffectObject != null)
			{
				stage.flyweights.Release(this._itemEffectObject);
				this._itemEffectObject = null;
			}
		}

		/// <summary>
		/// Acts only on a left-button release, and only while both the item and stage input are
		/// enabled.
		/// </summary>
		public void Process(Stage stage)
		{
			if (!this.Enabled) return;
			if (!Input.GetMouseButtonUp(0)) return;

			if (!stage.inputEnabled) return;

			var mousePos = Input.mousePosition;
			BaseHold selectedBaseHold = stage.SelectBaseHold(Input.mousePosition);

			// 이동중인 블럭이 있을때는 움직이는 블럭에만 반응한다.
			if (stage.HasOnlyMovingBlock())
			{
				if (stage.IsOnlyMovingBlock(selectedBaseHold))
					this.ReadyAvailableBlockToItemUse(stage, selectedBaseHold);
				return;
			}

			// A tap on nothing or on an unusable block cancels the whole item rather than being
			// ignored.
			if (!IsAvailableBlockToItemUse(stage, selectedBaseHold))
			{
				this.OnCancel(stage);
				return;
			}

			this.ReadyAvailableBlockToItemUse(stage, selectedBaseHold);

			if (this.Activated) return;
		}

		/// <summary>
		/// Each call passes the confirm button a new handler that shoots at the block given here.
		/// </summary>
		protected void ActiveShootBtn(Stage stage, BaseHold selectedBlock, bool active)
		{
			if (this.itemUsePopup != null)
			{
				this.itemUsePopup.ActiveConfirmButton(active, () =>
				{
					this.Shoot(stage, selectedBlock);
				});
			}
		}
	}
}
