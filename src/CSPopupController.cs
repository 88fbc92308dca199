/*
 * Popup controller whose email button handler opens the shared settings help.
 */
using UnityEngine;
using DorroRa.Data;
using DorroRa.Service.Contents;
using DorroRa.Service;
using Momo;

public class CSPopupController : PopupController
{
    public CSPopupController()
    {
        
    }

    public void OnEmailClicked()
    {
        SettingUIFunctions.OnHelp();
    }
}
