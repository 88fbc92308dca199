/*
 * Runs the garage popup. It wires the close and info buttons, shows the garage view on Bind, and
 * registers particle effect materials half a second later. Tab changes show or hide the garage
 * view, and the current tab is remembered so a repeated tab is ignored. Closing switches to the
 * lobby scene. The scene switch's completion closes the view and the popup, and a job delayed by
 * 1.1 seconds calls the delegate the switch returned.
 */
using Momo.Scene;
using DorroRa.Scene;
using DorroRa.Tutorial.Steps;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GaragePopupController : PopupController
{
    private enum eTabType
    {
        Garage,
        Collection,
        None,
    }

    [SerializeField]
    private MPUIButton closeButton = null;
    [SerializeField]
    private MPUIButton infoPopupButton = null;

    [SerializeField]
    private List<UIEffectEmitterWidget> particleList;

    [SerializeField]
    private GarageViewController garageViewController = null;

    private eTabType currentTabType = eTabType.None;

    public override void _Start()
    {
        // Both buttons are optional in the prefab, hence the null checks.
        if(closeButton != null)
        {
            closeButton.Initialized(OnClosePopup);
        }

        if(infoPopupButton != null)
        {
            infoPopupButton.Initialized(OnClickInfoPopupButton);
        }

        base._Start();
    }

    public void Bind(bool _isOpenCollection = false)
    {
        // Resetting to None lets the next tab change always take effect.
        currentTabType = eTabType.None;

        StartCoroutine(OnRegisterEffectMaterial());

        garageViewController.Show();
    }

    private IEnumerator OnRegisterEffectMaterial()
    {
        // The registration waits 0.5 seconds after Bind before it touches any emitter.
        yield return new WaitForSeconds(0.5f);

        for(int i =0; i < particleList.Count; i++)
        {
            particleList[i].RegisterEffectMaterial();
        }
    }

    private void OnTitleTabChanged(int _tabIdx)
    {
        // The int index maps straight onto eTabType, where 0 is Garage and 1 is Collection. Any
        // other value only records the tab.
        var idx = (eTabType)_tabIdx;

        if (currentTabType == idx)
        {
            return;
        }

        switch (idx)
        {
			case eTabType.Garage:

                garageViewController.Show();
			break;
			case eTabType.Collection:

                garageViewController.Hide();
			break;
        }

        currentTabType = idx;
    }

    private void OnClickInfoPopupButton()
    {
        PopupManager.Instance.OpenPopup<GarageInfoPopupController>("GarageInfoPopupController", (popup) => { if (popup != null) popup.Bind(); });
    }

    public override void OnClosePopup()
    {
        // The tab is reset here as well, so a reopened popup starts with no remembered tab.
        currentTabType = eTabType.None;
        
        AudioController.Play(AudioNames.Lobby.XButton_SceneSwitch);

        var onLobby = SceneController.Common.TransitionScene((int)DorroRa.SceneType.Lobby, () =>
        {
            garageViewController.OnClose();
            base.OnClosePopup();
        });
		
        // If TransitionScene returns a delegate, it is called with null 1.1 seconds after the
        // close starts.
        DelegationWorker.CreateReservedJob(1.1f, () =>
		{
			if(onLobby != null)
            {
                onLobby(null);
            }
		});
    }

}
