using System.Threading.Tasks;
using UnityEngine;

namespace DorroRa.Service
{
	public partial class GameService
	{
		// The contents form of Request as a member: callers outside DorroRa.Service (TransportRewardPopupController)
		// don't import the namespace of MPServiceExtensions.
		public Task<MPServiceResult> Request<T>(string serviceName, T contents)
		{
			return Request(serviceName, JsonUtility.ToJson(contents));
		}
	}
}
