/*
 * A passive that removes itself and queues a RefreshBlock step, which finishes the item through
 * either callback.
 */
using UnityEngine;

public partial class Stage
{
	class SkiilRefreshBlock : IPassive
	{
		public SkiilRefreshBlock()
		{

		}

		public override void Process(Stage s)
		{
			s.Remove(this);
			s.AddLast(new RefreshBlock(s.FinishUsingItem, s.FinishUsingItem));
		}
	}
}
