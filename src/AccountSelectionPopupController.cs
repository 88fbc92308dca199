/*
 * Lets the player choose between saved and current account data and returns the choice as an
 * awaitable result. OpenPopup opens the selection popup and binds both profiles. On OK it opens a
 * confirm popup for the chosen profile, and confirming there sets the task result. The X button
 * closes the popup and completes with None. The choice lives in selectedAccountType, which Bind
 * resets to SavedData and RefreshCheckBoxState mirrors through the check icons' alpha.
 */
using System.Threading.Tasks;
using DorroRa.Data;

public class AccountSelectionPopupController : PopupController
{
	public enum eSelectionAccount
	{
		None = 0,
		SavedData,
		CurrentData
	}
	
	[System.Serializable]
	public class UIObject
	{
		public UISprite SavedDataCheckIcon;
		public UISprite CurrentDataCheckIcon;

		public AccountInfoBox SavedDataInfoBox;
		public AccountInfoBox CurrentDataInfoBox;
	}

	public UIObject UI;
	
	private System.Action<eSelectionAccount> onOK;
    
	/// <summary>
	/// Saved data is the default choice, matching what Bind shows on open.
	/// </summary>
	private eSelectionAccount selectedAccountType = eSelectionAccount.SavedData;

	public static async Task<eSelectionAccount> OpenPopup(UserProfile prevProfile, UserProfile currProfile)
	{
		TaskCompletionSource<eSelectionAccount> taskCompletion = new TaskCompletionSource<eSelectionAccount>();
		
		PopupManager.Instance.OpenPopup<AccountSelectionPopupController>("AccountMappingPopup", mappingPopup =>
		{    
			mappingPopup.Bind(prevProfile, currProfile, selection =>
			{
				// None skips the confirm step and completes immediately, with TrySetResult
				// ignoring a task that is already complete.
				if (selection == eSelectionAccount.None)
				{
					taskCompletion.TrySetResult(eSelectionAccount.None);
					return;
				}
				
				// confirm popup
				PopupManager.Instance.OpenPopup<AccountSelectionConfirmPopup>("AccountMappingConfirmPopup", confirmPopup =>
				{
					switch (selection)
					{					
						case eSelectionAccount.SavedData:
							// SetResult, unlike TrySetResult, throws if the task already has a
							// result.
							confirmPopup.Bind(prevProfile, () => taskCompletion.SetResult(selection));
							break;
						
						case eSelectionAccount.CurrentData:
							confirmPopup.Bind(currProfile, () => taskCompletion.SetResult(selection));
							break;
					}
				}, null, null, "Prefabs/UI/Popup/");
			});
        }, null, null, "Prefabs/UI/Popup/");
        
		// Completes on confirm (whose OK closes both popups), or with None when closed with X;
		// cancelling the confirm popup returns to the selection popup, still open.
		return await taskCompletion.Task;
	}
    
	/// <summary>
	/// The profiles fill the boxes in this order: savedData on the left check and currentData on
	/// the right.
	/// </summary>
	public void Bind(UserProfile savedData, UserProfile currentData, System.Action<eSelectionAccount> onOK)
	{		
		UI.SavedDataInfoBox.Set(savedData);
		UI.CurrentDataInfoBox.Set(currentData);				
		
		OnCheckToTheSaved();

		this.onOK = onOK;
	}

	protected override void OnClose()
	{
		UI.SavedDataInfoBox.Reset();
		UI.CurrentDataInfoBox.Reset();
		
		base.OnClose();
	}

	public void OnCheckToTheSaved()
	{
		selectedAccountType = eSelectionAccount.SavedData;
		RefreshCheckBoxState();
	}

	public void OnCheckToTheCurrent()
	{
		selectedAccountType = eSelectionAccount.CurrentData;
		RefreshCheckBoxState();
	}
		
	public void OnOK()
	{		
		// Bind must run before OK or X, because onOK is called without a null check.
		onOK(selectedAccountType);
	}
    
	public void OnX()
	{
		OnClosePopup();
		// Closing happens before reporting, so the awaiting caller sees the popup already closing.
		onOK(eSelectionAccount.None);
	}
	
	private void RefreshCheckBoxState()
	{
		// None matches no case, so the icons keep their previous alpha.
		switch (selectedAccountType)
		{
			case eSelectionAccount.SavedData:
				UI.SavedDataCheckIcon.alpha = 1f;
				UI.CurrentDataCheckIcon.alpha = 0;
				break;				
			case eSelectionAccount.CurrentData:
				UI.SavedDataCheckIcon.alpha = 0f;
				UI.CurrentDataCheckIcon.alpha = 1f;
				break;
		}
	}
}
