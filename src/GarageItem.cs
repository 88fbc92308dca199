/*
 * Shows one garage slot holding a transport model. Init stores the selection and model-creation
 * callbacks and subscribes to new-mark notifications. UpdateData then asks the creation delegate
 * for a model only when the slot's transport id changes. Owned, mounted, selected and new states
 * are shown through toggled objects and through texture and color changes. Clicking the slot
 * clears its new mark and reports the slot's id to the selection callback.
 */
using System;
using DorroRa;
using DorroRa.Scene;
using UnityEngine;

public class GarageItem : MonoBehaviour 
{
    /// <summary>
    /// The delegate receives the new id, a callback that gets the created controller, the id
    /// previously shown in the slot, and the parent to place the model under.
    /// </summary>
    public delegate void InstTransport(int transportId, Action<TransportController> complete, int prevTransportId, Transform parent );

    [SerializeField]
    private MPUIButton selectButton = null;

    [SerializeField]
    private Transform transportParent = null;
    [SerializeField]
    private UIWidgetColorGrouping uiColorGrouping = null;

    [SerializeField]
    private GameObject newMarkObject = null;

    [SerializeField]
    private GameObject hasObject = null;
    [SerializeField]
    private GameObject selectedObject = null;

    [SerializeField]
    private GameObject mountObject = null;

    public TransportController transportController = null;

    private Action<int> onSeletedEvent;
    /// <summary>
    /// A value of -1 means no model has been requested for this slot.
    /// </summary>
    private int transportId = -1;
    private InstTransport instTransport;

    public void Init(Action<int> _onSelected, InstTransport _instTransport)
    {
        this.onSeletedEvent = _onSelected;
        this.instTransport = _instTransport;

        selectButton.Initialized(OnClickItem);

        Momo.NotiCenter.Instance.RegisterReceiver(Momo.NotiCenter.eNotification.OnUpdateNewTransportMark, CheckNewTransport);
    }

    public void UpdateData(int _transportId, bool _isSelected)
    {
        // With no children under the parent the model is gone, so the id is reset to force a new
        // request. For example, if transportId is 5 but the parent is empty, -1 differs from 5 and
        // instTransport runs.
        if (transportParent.childCount == 0)
        {
            transportId = -1;
        }

        if(_transportId != transportId)
        {
            // The lambda captures _transportId, so the completion styles the id that was
            // requested.
            instTransport(_transportId, (tr => 
            {
                transportController = tr;
                UpdateTransportController(_transportId);
            }), transportId, transportParent);
            
            // The id is stored right away, not in the completion. A second call with the same id
            // before the model arrives takes the else branch with the old controller.
            transportId = _transportId;
        }
        else
        {
            UpdateTransportController(_transportId);
        }
        
        selectedObject.SetActive(_isSelected);
        CheckNewTransport();
    }

    private void UpdateTransportController(int id)
    {
        // A transport that is not owned gets a gray texture and changed colors. An owned one gets
        // its texture and colors restored.
        var hasTransport = DorroRa.GameDataHelper.HasTransport(id);
        var isMount = id.Equals(Singleton<UserManager>.Instance.userData.MountTransportId);

        mountObject.SetActive(isMount);

        if (transportController != null)
        {
            transportController.SetMount(isMount, false);
            transportController.StopAnimation();

            if (hasTransport == false)
            {
                transportController.SetGrayTexture();
                uiColorGrouping.ChangedColor();
            }
            else
            {
                transportController.ReverseTexture();
                uiColorGrouping.Initialize();
                uiColorGrouping.ReversedColor();
                
            }
        }

        hasObject.SetActive(hasTransport);
    }

    private void CheckNewTransport()
    {
        var isNewTransport = false;

        // Only positive ids are checked, so an empty slot (-1) never shows the new mark.
        if(transportId > 0 && SceneController.Common != null && SceneController.Common.HasNewTransport)
        {
            isNewTransport = SceneController.Common.IsNewTransport(transportId);
        }

        newMarkObject.SetActive(isNewTransport);
    }

    private void OnClickItem()
    {
        AudioController.Play("SFX_UI_Button_Common");

        selectedObject.SetActive(true);

        // The new mark is cleared both in the shared scene state and on screen, so a later
        // CheckNewTransport does not bring it back.
        if (newMarkObject.activeSelf)
        {
            if (SceneController.Common != null)
            {
                SceneController.Common.PopNewTransportMark(transportId);
            }

            newMarkObject.SetActive(false);
        }
        
        if (onSeletedEvent != null)
        {
            onSeletedEvent(transportId);
        }
    }



}
