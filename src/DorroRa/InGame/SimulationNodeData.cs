using System;

namespace DorroRa.InGame
{
	/// <summary>
	/// The kind of a recorded simulation step; JsonUtility keeps it as its number, so new kinds go
	/// at the end.
	/// </summary>
	public enum SimulationNodeType
	{
		None,
		Wait,
		Swap,
	}

	/// <summary>
	/// One recorded step of a simulation: its kind and the JsonUtility text of that kind's Data.
	/// </summary>
	[Serializable]
	public class SimulationNodeData
	{
		public SimulationNodeType type = SimulationNodeType.None;
		public string jsonData = string.Empty;
	}
}
