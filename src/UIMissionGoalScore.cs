/*
 * Goal score panel that shows current and goal scores and turns on the check mark once the goal is
 * reached.
 */
using UnityEngine;

public class UIMissionGoalScore : UIMissionBase
{
	[SerializeField]
	private tk2dTextMesh _currentScore;

	[SerializeField]
	private tk2dTextMesh _goalScore;

	public Transform GoalScoreTransform
	{
		get
		{
			return this._goalScore.transform;
		}
	}

	public Transform CurrentScoreTransform
	{
		get
		{
			return this._currentScore.transform;
		}
	}

	public void UpdateGoalScore(int current, int goal)
	{
		// N0 adds the culture's group separators, e.g. 12345 becomes "12,345" under an English
		// culture.
		this._currentScore.text = string.Format("{0:N0}", current);
		this._goalScore.text = string.Format("/{0:N0}", goal);
		this.EnableCheckMark(current >= goal);
	}
}
