using System;
using System.Collections.Generic;
using DorroRa.Data;
using UnityEngine;

namespace DorroRa.UI
{
	/// <summary>
	/// The layout of a reward popup for one number of rewards: one icon slot per reward, shown with its
	/// count, then the layout's appear animation; onFinished runs when it has played.
	/// </summary>
	public class UIRewardItems : MonoBehaviour
	{
		[SerializeField] UIItemIcon[] itemIcons;
		[SerializeField] Animation appearAnimation;

		public void Init()
		{
			if (itemIcons == null || itemIcons.Length == 0)
				itemIcons = GetComponentsInChildren<UIItemIcon>(true);
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		public void SetItems(List<Item> items, Action onFinished)
		{
			Init();
			SetActive(true);
			for (int i = 0; i < itemIcons.Length; i++)
			{
				bool used = i < items.Count;
				itemIcons[i].gameObject.SetActive(used);
				if (used)
					itemIcons[i].SetItem(items[i].Id, items[i].Count);
			}

			float length = 0f;
			if (appearAnimation != null && appearAnimation.clip != null)
			{
				appearAnimation.Play();
				length = appearAnimation.clip.length;
			}
			DelegationWorker.CreateReservedJob(length, () => onFinished?.Invoke());
		}
	}
}
