namespace DorroRa
{
	/// <summary>
	/// Where a collection reward stands; Reward is the active state, ready to be taken, and Completed the
	/// taken one.
	/// </summary>
	public enum ItemRewardState
	{
		Invalid = -1,
		Disable = 0,
		Active = 1,
		Reward = Active,
		Taken = 2,
		Completed = Taken
	}
}
