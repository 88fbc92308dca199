/*
 * Represents one egg in the daily bonus popup: it shows a closed or open box, fills its item icons
 * with a reward, and plays a selected or unselected reveal clip. The popup passes a finish
 * callback with each reveal, and an animation event routed to OnAnimationActionEvent invokes it
 * and then clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorroRa.UI
{
    public class DailybonusEventRewardItem : MonoBehaviour
    {
		public MPUIButton uiButton;
		Animation itemAnimation;
		UIItemIcon[] ItemIconList;
		public GameObject Root_ClosedBox, Root_OpenBox;

		public List<UISprite> EggSpriteList;
		public List<UISprite> EggLightSpriteList;

		Action onSelectedItemAnimationFinished;
		Action onUnSelectedItemAnimationFinished;
		public void EnableButton(bool enable)
		{
			if(uiButton != null)
				uiButton.isEnabled = enable;
		}
		void OnEnable()
		{
			// Runs on each enable, so a button disabled after an earlier pick can be tapped again
			// when the popup reopens.
			EnableButton(true);
		}
		public void InitializedButton(Action<DailybonusEventRewardItem> callback)
		{
			if(uiButton != null)
				uiButton.Initialized(()=>{
					if( callback != null)
						callback(this);
				});

			if(itemAnimation == null)
				itemAnimation = gameObject.GetComponent<Animation>();

			// Clearing the pending selected callback keeps one left from an earlier reveal from
			// firing during the next one.
			onSelectedItemAnimationFinished = null;

			if(ItemIconList == null)
				ItemIconList = gameObject.GetComponentsInChildren<UIItemIcon>(true);
		}
		private void SetItem(ItemId id, int count)
		{
			if(ItemIconList == null)
				ItemIconList = gameObject.GetComponentsInChildren<UIItemIcon>(true);

			foreach(var item in ItemIconList)
			{
				if(item != null)
				{
					// Every icon under this item, inactive ones included, gets the same id and
					// count.
					item.SetItem(id, count, 0, "X{0}");
				}
			}
		}

		private void SetAnimation(string clip)
		{
			if(clip.IsNullOrEmpty())
				return;

			if(itemAnimation != null)
			{
				// Scale is reset and the component rewound before playing, and a clip name the
				// Animation component does not hold plays nothing.
				itemAnimation.transform.localScale = Vector3.one;
				itemAnimation.Rewind();
				if(!clip.IsNullOrEmpty() && itemAnimation.GetClip(clip) != null)
					itemAnimation.Play(clip);
			}
		}

		public void SetEgg(int eggIndex)
		{
			foreach(var item in EggSpriteList)
			{
				if(item != null)
				{
					// D3 pads the index to three digits, so index 7 gives planet_007 and
					// planet_007_light.
					item.spriteName = $"planet_{eggIndex.ToString("D3")}";
					item.MakePixelPerfect();
				}
			}
			foreach(var item in EggLightSpriteList)
			{
				if(item != null)
				{
					item.spriteName = $"planet_{eggIndex.ToString("D3")}_light";
					item.MakePixelPerfect();
				}
			}
		}

		public void ShowItem(bool show)
		{
			if(Root_ClosedBox != null)
				Root_ClosedBox.SetActive(!show);
			if(Root_OpenBox != null)
				Root_OpenBox.SetActive(show);
		}
		public void SelectedItem(ItemId itemIndex, int count, Action onFinished)
		{
			ShowItem(true);

			SetItem(itemIndex, count);
			SetAnimation("DailybonusRewardItem_selected");
			onSelectedItemAnimationFinished = onFinished;
		}

		public void UnSelectedItem(ItemId itemIndex, int count, Action onFinished)
		{
			ShowItem(true);

			SetItem(itemIndex, count);
			SetAnimation("DailybonusRewardItem_unselected");
			onUnSelectedItemAnimationFinished = onFinished;
		}

		//for animation key
		public void OnAnimationActionEvent( AnimationEvent param )
		{
			Logger.LogWarning.Invoke($"OnAnimationActionEvent {param.stringParameter}");

			// Any string containing unselected also contains selected, so an unselected event runs
			// both branches and clears both callbacks; each callback runs at most once per
			// assignment.
			if(param.stringParameter.Contains("selected"))
			{
				if(onSelectedItemAnimationFinished != null)
					onSelectedItemAnimationFinished();
				onSelectedItemAnimationFinished = null;
			}
			if(param.stringParameter.Contains("unselected"))
			{
				if(onUnSelectedItemAnimationFinished != null)
					onUnSelectedItemAnimationFinished();
				onUnSelectedItemAnimationFinished = null;
			}
		}
    }
}
