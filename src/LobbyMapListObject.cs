/*
 * One row of the tool's wrapped list; it holds the entry's 1-based index and sends its buttons to
 * LobbyMapInfoTool.Instance. Reordering and deleting wait for a confirmation popup, while loading
 * runs at once.
 */
using UnityEngine;

public class LobbyMapListObject : MonoBehaviour {

	private int _index;

	public UILabel _lbIndex;
	public UILabel _lbDesc;

	public void UpdateData(int index, string desc, bool isUsingButton)
	{
        // An empty description falls back to the chapter name for this index, for constellation
        // rows too.
        if (string.IsNullOrEmpty(desc))
        {
            desc = DorroRa.Name.Chapter(index);
        }

        _lbIndex.text = index.ToString();
        _lbDesc.text = desc;
        _index = index;
        // Both children are found by name and must exist; isUsingButton shows or hides them
        // together.
        this.transform.Find("Button to Up").gameObject.SetActive(isUsingButton);
        this.transform.Find("Button to Down").gameObject.SetActive(isUsingButton);
	}

    public void OnUpArrowButtonClicked()
    {
        PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController", (SystemPopupController popup) =>
        {
            popup.SetSystemPopupController("Do you really want to change?", () =>
            {
                LobbyMapInfoTool.Instance.ChangeWithUpperItem(_index);
            }, false);
        }, null, null, "Prefabs/UI/Popup/");
    }

    public void OnDownArrowButtonClicked()
    {
        PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController", (SystemPopupController popup) =>
        {
            popup.SetSystemPopupController("Do you really want to change?", () =>
            {
                LobbyMapInfoTool.Instance.ChangeWithLowerItem(_index);
            }, false);
        }, null, null, "Prefabs/UI/Popup/");
    }

    public void OnLoadBtn()
    {
        LobbyMapInfoTool.Instance.Load(_index);
    }

	public void OnDeleteBtn()
	{
        PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController", (SystemPopupController popup) =>
        {
            popup.SetSystemPopupController("Do you really want to delete?", () =>
            {
                LobbyMapInfoTool.Instance.OnDeleteChapterBtn(_index);
            }, false);
        }, null, null, "Prefabs/UI/Popup/");
	}
}
