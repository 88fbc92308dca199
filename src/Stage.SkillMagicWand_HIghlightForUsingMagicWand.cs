/*
 * A passive that runs once: it switches input to magic-wand picking, highlights the board for it,
 * then removes itself.
 */
using UnityEngine;

public partial class Stage : MonoBehaviour
{
	class SkillMagicWand : IPassive
	{
		public SkillMagicWand()
		{

		}

		public override void Process(Stage s)
		{
			s.NewInput(new InputForUsingItem(ItemTypeInGame.MagicWand));
			s.HIghlightForUsingMagicWand();
			s.Remove(this);
		}
	}
}
