using System;

namespace DorroRa.Service.Contents
{
	/// <summary>The lobby and event main info request; only its success is read.</summary>
	[Serializable]
	public struct LobbyInfo
	{
	}
}
