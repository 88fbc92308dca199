/*
 * Runs a skill as a stage event. Input is locked on every Process call, but the isPlaying flag
 * lets only the first call start the PlaySkill coroutine. The coroutine's callback runs
 * onFinished, clears the flag and removes the event.
 */
using UnityEngine;
using static Momo.Skill;

public partial class Stage : MonoBehaviour
{
    // 블록 지우기 Skill
    class ActiveSkillClear : IEvent
    {
        bool isPlaying = false;
        System.Action onFinished = null;

        public ActiveSkillClear(System.Action _onFinished)
        {
            isPlaying = false;
            onFinished = _onFinished;
        }

        public void Process(Stage s)
        {
            s.inputEnabled = false;

            if (!isPlaying)
            {
                isPlaying = true;
                s.StartCoroutine(s.PlaySkill(s, () =>
                {
                    if (null != onFinished)
                        onFinished();

                    isPlaying = false;
                    s.Remove(this);
                }));
            }
        }
    }
}
