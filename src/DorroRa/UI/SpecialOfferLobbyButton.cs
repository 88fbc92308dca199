/*
 * Shows a countdown to the end of a special offer that lasts Times.SpecialOfferAvailableHours from
 * its start date. A one-second UniRx interval recomputes the remaining seconds, and
 * DistinctUntilChanged lets the label update only when that value changes, showing EXPIRED and
 * invoking onExpired at zero.
 */
using System;
using UnityEngine;
using UniRx;

using static Momo.ConstantValues;

namespace DorroRa.UI
{
	public class SpecialOfferLobbyButton : MonoBehaviour
	{
		[SerializeField]
		UILabel remainsTimeLabel;

		DateTime endDate = new DateTime(0);
		Action onExpired;
		public void SetOfferStartDate(DateTime startDate, Action onExpired)
		{
			this.endDate = startDate.AddHours(Times.SpecialOfferAvailableHours);
			updateRemainsTimeLabel(Mathf.Max(0, (int)(endDate - DateTime.Now).TotalSeconds));
			this.onExpired = onExpired;
		}

		void updateRemainsTimeLabel(int remainsSec)
		{
			if ( remainsSec > 0 )
			{
				remainsTimeLabel.text = StringHelper.GetTimeStringBySeconds(remainsSec);
			}
			else
			{
				remainsTimeLabel.text = "EXPIRED";
				if (onExpired != null ) onExpired();
			}
		}

		// Use this for initialization
		void Start()
		{
			Observable.Interval(TimeSpan.FromSeconds(1))
				.Select(_ => Mathf.Max(0, (int)(endDate - DateTime.Now).TotalSeconds))
				.DistinctUntilChanged()
				.Subscribe(remainsSec =>
			{
				updateRemainsTimeLabel(remainsSec);
				if (remainsSec == 0)
				{
					if (onExpired != null) onExpired();
				}
			}).AddTo(this);
		}

		void Update()
		{
		}
	}
}
