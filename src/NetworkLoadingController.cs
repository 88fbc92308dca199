/*
 * Shows a network loading popup with an optional message label that can be hidden, set or cleared.
 */
using UnityEngine;

public class NetworkLoadingController : PopupController
{
    [SerializeField]
    private UILabel lbDesc = null;

    public override void _Start()
    {
        base._Start();
    }

    public void SetNetworkLoading()
    {
        lbDesc.gameObject.SetActive(false);
    }

    public void SetNetworkLoading(string message)
    {
        // A message that IsNullOrEmpty reports as empty returns early and leaves the label's text
        // and visibility as they were.
        if (message.IsNullOrEmpty()) return;

        lbDesc.gameObject.SetActive(true);
        lbDesc.text = message;
    }

    public void ReleaseLoadingMessage()
    {
        lbDesc.text = string.Empty;
        lbDesc.gameObject.SetActive(false);
    }
}
