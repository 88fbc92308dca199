/*
 * Subclass of Skill_RemoveBlocks that only adds a log line to Execute, and keeps the base class's
 * target search and removal.
 */
using DorroRa.InGame;
using UnityEngine;

namespace Momo
{
    public class Skill_RemoveRandomBlocks : Skill_RemoveBlocks
    {
        public Skill_RemoveRandomBlocks(Stage stage, int targetCount) : base(stage, targetCount)
        {
        }

        protected override bool ExistTarget()
        {
            return base.ExistTarget();
        }

        protected override void Execute()
        {
            Logger.Log($"[SkillFunction/Skill_RemoveRandomBlocks]Executed");
            base.Execute();
        }
    }
}
