/*
 * Shows a hint indicator after 10 seconds without a UI touch while no popup is open; a touch or
 * re-enable restarts the countdown.
 */
using Momo;
using UnityEngine;

public class NextChapterButtonObject : MonoBehaviour {
    [SerializeField] private GameObject _buttonIndicator;

    private float _timeout = 0f;

    private void Start()
    {
        NotiCenter.Instance.RegisterReceiver(NotiCenter.eNotification.OnUITouched, () => { _timeout = 10f; });

        _timeout = 10f;
    }

    private void OnEnable()
    {
        _timeout = 10f;
    }

    private void Update()
    {
        // The countdown stops once below zero, so the indicator stays until a touch restarts it.
        if(_timeout > 0f)
        {
            _timeout -= Time.deltaTime;
            if(_timeout < 0f && !PopupManager.Instance.ActivatedPopup)
            {
                _buttonIndicator.SetActive(true);
            }
            else
            {
                if(_buttonIndicator.activeSelf)
                {
                    _buttonIndicator.SetActive(false);
                }
            }
        }
    }
}
