/*
 * Keeps one-shot callbacks for each achievement ID and fires them when GameService reports that
 * achievement, optionally stamping the stage number first.
 */
using System;
using System.Collections.Generic;

namespace DorroRa.Service
{
	public partial class GameService
	{
		public class AchievementAchievedNotiArgs
		{
			public int AchievementId;
			public int StageNo;
		}

		/// <summary>
		/// One-shot callbacks waiting for an achievement to be achieved, by achievement id.
		/// </summary>
		public class NotiAchievementAchievedHandler
		{
			/// <summary>
			/// Each ID's list collects callbacks until the first notification for that ID.
			/// </summary>
			private readonly Dictionary<int, List<Action<AchievementAchievedNotiArgs>>> requests =
				new Dictionary<int, List<Action<AchievementAchievedNotiArgs>>>();

			public void Request(int achievementId, Action<AchievementAchievedNotiArgs> onAchieved)
			{
				if (!this.requests.TryGetValue(achievementId, out var list))
				{
					this.requests[achievementId] = list = new List<Action<AchievementAchievedNotiArgs>>();
				}
				list.Add(onAchieved);
			}

			public bool HasRequest(int achievementId)
			{
				return this.requests.TryGetValue(achievementId, out var list) && list.Count > 0;
			}

			internal void Notify(AchievementAchievedNotiArgs args)
			{
				// When no request exists for the ID, the notification is dropped.
				if (this.requests.TryGetValue(args.AchievementId, out var list))
				{
					// The list is removed before the callbacks run, so each callback fires once. A
					// callback that requests again waits for the next notification.
					this.requests.Remove(args.AchievementId);
					list.ForEach(a => a(args));
				}
			}
		}

		internal readonly NotiAchievementAchievedHandler _notiAchievementAchievedHandler = new NotiAchievementAchievedHandler();

		public NotiAchievementAchievedHandler NotiAchievementAchieved => this._notiAchievementAchievedHandler;

		public void NotiAchievementAchievedOnce(AchievementAchievedNotiArgs args)
		{
			this._notiAchievementAchievedHandler.Notify(args);
		}

		public void NotiAchievementAchievedOnce(int stageNo, AchievementAchievedNotiArgs args)
		{
			// Writes the stage number into args, and the callbacks then receive it.
			args.StageNo = stageNo;
			NotiAchievementAchievedOnce(args);
		}
	}
}
