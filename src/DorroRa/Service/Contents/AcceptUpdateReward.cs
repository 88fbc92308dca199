using System;

// The update notice popup (namespace DorroRa.UI, no usings) names this type bare.
namespace DorroRa
{
	/// <summary>The request for the reward of the update notice.</summary>
	[Serializable]
	public struct AcceptUpdateReward
	{
	}
}
