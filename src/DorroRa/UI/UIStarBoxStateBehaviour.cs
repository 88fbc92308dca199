/*
 * Forwards animator state enter and exit events to the UIStarBoxButton on the animator's object,
 * tagged with the AnimatorParam value set for this state. The component is looked up once and
 * cached.
 */
using UnityEngine;

namespace DorroRa.UI
{
    public class UIStarBoxStateBehaviour : StateMachineBehaviour
    {
        public UI.UIStarBoxButton.AnimatorParam state;
        private UI.UIStarBoxButton uiStarbox;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The lookup is repeated while none is found, so a missing component is retried on
            // every callback.
            if (uiStarbox == null)
            {
                uiStarbox = animator.GetComponent<UI.UIStarBoxButton>();
            }

            if (uiStarbox != null)
            {
                uiStarbox.OnAnimationStateEnter(state);
            }

            Logger.Log("OnStateEnter:" + state);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (uiStarbox == null)
            {
                uiStarbox = animator.GetComponent<UI.UIStarBoxButton>();
            }

            if (uiStarbox != null)
            {
                uiStarbox.OnAnimationStateExit(state);
            }

            Logger.Log("OnStateExit:" + state);
        }
    }
}
