/*
 * A confirm dialog showing the single profile about to be chosen. Bind must run first to fill the
 * box and store the OK callback. No only closes the dialog. OK closes it, closes the selection
 * popup if it is open, and then runs the callback. Closing always resets the info box.
 */
using DorroRa.Data;
using UnityEngine;

public class AccountSelectionConfirmPopup : PopupController
{
	public AccountInfoBox SelectedInfoBox;
    
	[SerializeField] private MPUIButton okButton;
	[SerializeField] private MPUIButton noButton;
    
	private System.Action onOK;

	public override void _Start()
	{
		okButton.Initialized(() =>
		{
			OnClosePopup();
            
			// Closes the selection popup before onOK runs, so the awaiting caller resumes with
			// both popups gone.
			if (PopupManager.Instance != null && PopupManager.Instance.IsOpenedPopup("AccountMappingPopup"))
			{
				PopupManager.Instance.CloseCurrentPopup();
			}
            
			// The callback is optional, so a dialog opened without it still closes cleanly.
			onOK?.Invoke();
		});

		noButton.Initialized(() =>
		{
			OnClosePopup();
		});
        
		base._Start();
	}
        
	public void Bind(UserProfile selectedData, System.Action onOK)
	{
		SelectedInfoBox.Set(selectedData);
		this.onOK = onOK;
	}
    
	protected override void OnClose()
	{
		SelectedInfoBox.Reset();
		base.OnClose();
	}
    
    public override void OnClosePopup()
    {
        base.OnClosePopup();
    }
}
