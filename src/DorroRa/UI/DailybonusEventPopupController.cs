/*
 * Drives a pick-one daily bonus popup: the player taps one egg, the server returns the won reward
 * plus the other rewards, and the eggs open to show them. Items are collected once, wired after
 * the open animation, and reset to closed eggs on every open and disable, while IsReceivingGift
 * and the OK button mark the start and end of the reveal.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa;
using DorroRa.Data;

namespace DorroRa.UI
{
	public class DailybonusEventPopupController : UIEventPopupController
	{
		public GameObject Button_OK;
		public UILabel Label_Desc;
		public GameObject itemSectionRoot;

		Action onComplete;
		private int eventID { get { return 700001; } }
		DailybonusEventRewardItem selectedItem;

		DailybonusEventRewardItem[] itemList;
		public override void _Start()
		{
			if(itemSectionRoot != null)
			{
				// Passing true includes inactive children, so items hidden at start are still
				// wired and reset.
				itemList = itemSectionRoot.GetComponentsInChildren<DailybonusEventRewardItem>(true);
			}
		}

		protected override void OnOpenAnimationFinished(string stateName)
		{
			// Buttons are wired only after the open animation, so a tap cannot land while the
			// popup is still animating in.
			InitializedButtons();
		}

		private void InitializedButtons()
		{
			if(itemList == null)
				return;

			for(int i = 0; i<itemList.Length; i++)
			{
				itemList[i].InitializedButton(this.OnClick_RewardItem);
			}
		}
		void OnDisable()
		{
			Init();
		}
		
		private void Init()
		{
			if(Label_Desc != null)
				Label_Desc.enabled = true;

			selectedItem = null;
			if(Button_OK != null)
				Button_OK.SetActive(false);
			if (itemList != null)
			{
				// Egg numbers follow child order starting at 1, so the third item gets sprite
				// planet_003.
				int eggIndex = 1;
				foreach(var item in itemList)
				{
					item.SetEgg(eggIndex);
					item.ShowItem(false);
					eggIndex++;
				}
			}
		}

		public override void OnOpen()
		{
			base.OnOpen();
			Init();
		}
		protected override void OnClose()
		{
			base.OnClose();
		}

		void OnClick_RewardItem(DailybonusEventRewardItem go)
		{
			Logger.Log("DailybonusEventPopupController::OnClick_RewardItem " + go.name);
			if(Label_Desc != null)
				Label_Desc.enabled = false;
			selectedItem = go;
			// Disabling every button right after the first tap keeps a second pick from sending
			// another request.
			foreach(var item in itemList)
				item.EnableButton(false);
			ReqAcceptReward();
		}



		public async void ReqAcceptReward()
		{
			var request = new DailybonusEventReward();
			request.EventID = eventID;
			var response = await Singleton<GameService>.Instance.Request<DailybonusEventReward>("ReceiveDailybonusEventReward", request);

			if(response.IsSuccess)
			{
				OnSuccess(response.GetContents<DailybonusEventReward>());
			}
			else
			{
				// On failure the same handler closes this popup whether the system popup is
				// confirmed or dismissed.
				PopupManager.Instance.OpenSystemPopup(Momo.Localization.Get("lb_not_attendance_event"),OnClosePopup,OnClosePopup);
			}
		}

		void OnSuccess(DailybonusEventReward reward)
		{
			if(selectedItem != null)
			{
				OnStartReceivingGigt();
				Item receivedItem = reward.Result.ReceivedRewards;
				var otherItems = reward.Result.OtherRewards;
				AudioController.Play("SFX_UI_Daily_1");
				selectedItem.SelectedItem(receivedItem.Id, receivedItem.Count, ()=>
				{
					if(otherItems == null || otherItems.Count == 0)
					{
						OnEndReceivingGigt();
						if(Button_OK != null)
							Button_OK.SetActive(true);
					}
					if(otherItems != null)
					{
						// selIdx walks otherItems in order over the unpicked items: with three
						// eggs, the second one picked and two other rewards, egg one shows
						// otherItems[0] and egg three shows otherItems[1]; any unpicked item
						// beyond the list shows ItemId.INVALID with count 0 and an empty callback.
						int selIdx = 0;
						AudioController.Play("SFX_UI_Daily_2");
						foreach(var item in itemList)
						{
							if(selectedItem != item)
							{
								if(otherItems.Count > selIdx)
								{
									item.UnSelectedItem(otherItems[selIdx].Id, otherItems[selIdx].Count,()=>
									{

										OnEndReceivingGigt();
										if(Button_OK != null)
											Button_OK.SetActive(true);
									});
									selIdx++;
								}
								else
								{
									item.UnSelectedItem(ItemId.INVALID, 0, ()=>
									{});
								}
							}
						}
					}
				});
			}
		}
		public void PlaySound(string sound)
		{
			AudioController.Play(sound);
		}
	}
}
