namespace DorroRa.Data
{
	/// <summary>
	/// An item given for clearing a stage, with the medal grade it was given for.
	/// </summary>
	public class StageClearReward
	{
		public StageClearGrade Grade { get; set; }
		public Item Item { get; set; }
	}
}
