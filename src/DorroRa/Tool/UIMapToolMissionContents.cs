/*
 * Base behavior for one mission panel in the map tool. InitAwake stores the stage controls, routes
 * each non-null input's submit to OnSubmitMission and caches a child toggle. Init resets the
 * fields to "0", and Refresh marks the toggle with whether the scoreboard holds mission MT.
 * Subclasses override Refresh and OnSubmitMission to move values between fields and mission.
 */
using UnityEngine;
namespace DorroRa.Tool
{
    public class UIMapToolMissionContents : MonoBehaviour
    {
        public MissionType MT;
        protected StageControl _controls;
        public UIInput[] inputList;
        private UIToggle toggle;

        public virtual void InitAwake(StageControl controls)
        {
            _controls = controls;

            foreach (UIInput com in inputList)
            {
                if (com != null)
                {
                    // Set replaces the input's submit handlers, so a repeated InitAwake does not
                    // stack calls.
                    EventDelegate.Set(com.onSubmit, OnSubmitMission);
                }
            }

            toggle = gameObject.GetComponentInChildren<UIToggle>(true);
        }

        public virtual void Init()
        {
            string input = "0";

            foreach (UIInput com in inputList)
            {
                if (com != null)
                {
                    com.value = input;
                }
            }
        }

        public virtual void Refresh()
        {
            UpdateMissionToggle();
        }

        public void UpdateMissionToggle()
        {
            if (toggle == null)
            {
                toggle = gameObject.GetComponentInChildren<UIToggle>(true);
            }

            toggle.Set(Scoreboard.instance.HasMission(MT), false);
        }

        protected virtual void OnSubmitMission()
        {
            Logger.Log("OnSubmitMission :" + gameObject.name);
        }

        public void Submit()
        {
            OnSubmitMission();
        }
    }
}
