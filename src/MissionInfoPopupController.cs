/*
 * Shows a mission popup in one of two modes. The start mode shows a board listing the given
 * missions. The clear mode shows a localized clear message. Each Bind plays its own sound and
 * turns on one root object while turning off the other. The popup closes itself as soon as its
 * open animation finishes, and closing resets the mission board.
 */
using System.Collections.Generic;
using Momo;
using DorroRa;
using DorroRa.UI;
using UnityEngine;

public class MissionInfoPopupController : PopupController
{
    [System.Serializable]
    public class MissionStartUIObjects
    {
        public GameObject RootObject;
        public UIMissionInfoBoard MissionBoard;

        /// <summary>
        /// The board is optional, so both helpers do nothing when it is unset.
        /// </summary>
        public void Init()
        {
            if (MissionBoard != null)
                MissionBoard.Init();
        }

        public void Set(IEnumerable<MissionTable.MissionInfo> missions)
        {
            if (MissionBoard != null)
                MissionBoard.SetMissionInfo(missions);
        }
    }

    [System.Serializable]
    public class MissionClearUIObjects
    {
        public GameObject RootObject;
        public UILabel InfoLabel;
    }

    public MissionStartUIObjects StartUIObjects;
    public MissionClearUIObjects ClearUIObjects;

    public void BindOnMissionStart(IEnumerable<MissionTable.MissionInfo> missions)
    {
        AudioController.Play(AudioNames.Popup.Mission_Start);
        StartUIObjects.RootObject.SetActive(true);
        ClearUIObjects.RootObject.SetActive(false);

        StartUIObjects.Set(missions);
    }
    public void BindOnMissionClear(IEnumerable<MissionType> missionTypes)
    {
        AudioController.Play(AudioNames.Popup.Mission_Clear);
        StartUIObjects.RootObject.SetActive(false);
        ClearUIObjects.RootObject.SetActive(true);

        ClearUIObjects.InfoLabel.text = Localization.Get("mission_clear_text");
    }

    public override void OnClosePopup()
    {
        base.OnClosePopup();
        // The board is reset after the base close, so the next start opening begins from a fresh
        // board.
        if (StartUIObjects != null) StartUIObjects.Init();
    }
    protected override void OnOpenAnimationFinished(string stateName)
    {
        Logger.Log("OnOpenAnimationFinished");
        // Closing from the open-animation callback makes the popup dismiss itself without input.
        OnClosePopup();
    }
}
