/*
 * Lays out mission icons by picking one of four anchor sets according to the mission count, after
 * hiding every anchor in all four sets. Missions are sorted by UIMissionBase priority and zipped
 * pairwise with the chosen anchors. Each matched anchor is shown, given a sprite named from the
 * mission type and category, a remaining-count label, and Completed or Failed children toggled
 * from that count.
 */
using DorroRa.InGame;
using DorroRa.Snapshots;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;
using UnityEngine;


namespace DorroRa.UI
{
	public class UIMissionLayout : MonoBehaviour
	{
		[SerializeField] Transform[] _mission1;
		[SerializeField] Transform[] _mission2;
		[SerializeField] Transform[] _mission3;
		[SerializeField] Transform[] _mission4;

		/// <summary>
		/// Null array entries are filtered out so the hide loop can run over all four sets.
		/// </summary>
		IEnumerable<Transform> all_anchors { get { return _mission1.Concat(_mission2).Concat(_mission3).Concat(_mission4).Where(tr => tr != null); } }
		IEnumerable<Transform> get_anchors(int count)
		{
			// Counts above 4 still use the fourth set; zero or negative counts select no anchors,
			// so everything stays hidden.
			if (count >= 4) return _mission4;
			if (count >= 3) return _mission3;
			if (count >= 2) return _mission2;
			if (count >= 1) return _mission1;

			return Enumerable.Empty<Transform>();
		}

		public void SetMissionCount(int count, IEnumerable<System.Tuple<MissionType, int, int>> counts)
		{
			foreach (var tr in all_anchors) tr.gameObject.SetActive(false);

			// Zip stops at the shorter sequence; e.g. count 3 with only two missions leaves the
			// third anchor hidden. In each tuple Item2 is the mission type, Item3 its category and
			// Item4 the remaining count.
			Observable.Zip(get_anchors(count).ToObservable(), counts.OrderBy(t => UIMissionBase.GetMissionPriority(t.Item1, t.Item2)).ToObservable(), (l, r) => new System.Tuple<Transform, MissionType, int, int>(l, r.Item1, r.Item2, r.Item3))
				.Subscribe(t =>
				{
					t.Item1.gameObject.SetActive(true);

					var sprite =  t.Item1.GetComponentInChildren<UISprite>();
                    if (sprite != null)
                    {
                        sprite.spriteName = sprite_name(t.Item2, t.Item3);
                        sprite.MakePixelPerfect();
                    }

					var label = t.Item1.GetComponentInChildren<UILabel>();
					// The label is shown only for a positive remaining count; at zero it is hidden
					// and the Completed child appears instead.
					if (t.Item4 > 0)
					{
						label?.gameObject.SetActive(true);
                        if(label != null)
						    label.text = t.Item4.ToString();
					}
					else
					{
						label?.gameObject.SetActive(false);
					}

					// Completed shows only for exactly 0; Failed shows for any other value,
					// positive or negative.
					t.Item1.Find("Completed")?.gameObject?.SetActive(t.Item4 == 0);
					t.Item1.Find("Failed")?.gameObject?.SetActive(t.Item4 != 0);
				});
		}

        /// <summary>
        /// Builds the sprite name from the type's enum name; e.g. JellyClear gives
        /// "missionIcon_JellyClear" and BlockClear with category 0 gives
        /// "missionIcon_BlockClear_1". CakeMove and HyperClear append the category cast to their
        /// own enums, and unlisted types get an empty name.
        /// </summary>
        string sprite_name(MissionType missionType, int category)
		{
			switch (missionType)
			{
				case MissionType.JellyClear:
				case MissionType.DrawingClear:
				case MissionType.StoneClear:
				case MissionType.TornadoClear:
				case MissionType.IceClear:
					return string.Format("{0}_{1}", "missionIcon", missionType);

				case MissionType.CakeMove:
					return string.Format("{0}_{1}_{2}", "missionIcon", missionType, ((Equipment)category));

				case MissionType.HyperClear:
					return string.Format("{0}_{1}_{2}", "missionIcon", missionType, ((HyperCategory)category));

				case MissionType.BlockClear:
					return string.Format("{0}_{1}_{2}", "missionIcon", missionType, (category + 1));
			}

			return string.Empty;
		}
	}
}
