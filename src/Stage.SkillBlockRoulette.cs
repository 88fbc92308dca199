/*
 * A passive that removes itself and queues a BlockHoney step, which finishes the item through
 * either callback.
 */
using UnityEngine;

public partial class Stage
{
	class SkillBlockJellyBlock : IPassive
	{
		public SkillBlockJellyBlock()
		{

		}

		public override void Process(Stage s)
		{
			s.Remove(this);
			s.AddLast(new BlockHoney(s.FinishUsingItem, s.FinishUsingItem));
		}
	}
}
