using UnityEngine;
using System;

public class MapToolDialog : MonoBehaviour
{
    private Action _okDelegate;

    [SerializeField]
    private UILabel _textLabel;

    public void SetMessage(string msg, Action ok = null)
    {
        gameObject.SetActive(true);
        _textLabel.text = msg;

        // A null ok clears any earlier delegate, so OK only hides the dialog.
        _okDelegate = ok;
    }

    /// <summary>
    /// Runs the stored action before hiding the dialog.
    /// </summary>
    public void OnOkClicked()
    {
        if (_okDelegate != null)
        {
            _okDelegate();
        }

        gameObject.SetActive(false);
    }

    public void OnCloseClicked()
    {
        gameObject.SetActive(false);
    }
}
