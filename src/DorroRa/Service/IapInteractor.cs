using System.Threading.Tasks;

namespace DorroRa.Service
{
	/// <summary>
	/// Hands game events to their receivers, when a purchase flow has set one up in the scene.
	/// </summary>
	public class IapInteractor : Singleton<IapInteractor>
	{
		public enum EventType
		{
			NotiAchievementAchieved,
		}

		public class EventData
		{
			public EventData(EventType type, int stageNo, object payload)
			{
				this.Type = type;
				this.StageNo = stageNo;
				this.Payload = payload;
			}

			public EventType Type { get; }
			public int StageNo { get; }
			public object Payload { get; }
		}

		public delegate Task AchievementAchievedNotiReceiver(int stageNo, GameService.AchievementAchievedNotiArgs args);

		public Task Publish(AchievementAchievedNotiReceiver receiver, EventData data)
		{
			return receiver(data.StageNo, (GameService.AchievementAchievedNotiArgs)data.Payload);
		}
	}
}
