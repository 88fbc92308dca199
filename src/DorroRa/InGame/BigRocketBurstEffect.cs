/*
 * Big rocket burst effect: it also moves an optional rotation pivot to the burst pose and sets
 * every head sprite to the rocket frame for the jewel category.
 */
using UnityEngine;

namespace DorroRa.InGame
{
	public class BigRocketBurstEffect : SpecialBlockBurstEffect
	{
		public Transform rotationPivot;
		public tk2dSprite[] heads;

        public override void SetTransform(Vector3 pos, Quaternion rot)
        {
			base.SetTransform(pos, rot);

			if (rotationPivot != null)
            {
				rotationPivot.SetPositionAndRotation(pos, rot);
            }
        }

        public override void SetJewel(Category category, HyperCategory hyperCategory)
        {
			base.SetJewel(category, hyperCategory);

			foreach (var it in heads)
            {
				if (it != null)
                {
					// Category is counted from zero here, so category 0 selects block_rocket_1.
					it.SetSprite(string.Format("block_rocket_{0}", (int)category + 1));
				}
            }
        }
	}
}
