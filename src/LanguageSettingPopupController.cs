/*
 * Shows one button per configured language and tracks the tapped one in currentSelectedLan. The
 * choice is applied through Momo.Localization only when the popup closes, and only if it differs
 * from the active language.
 */
using UnityEngine;
using DorroRa.UI;

public class LanguageSettingPopupController : PopupController
{
    [System.Serializable]
    public struct LanguageItem
    {
        public MPUIButton button;
        public SystemLanguage language;
    }

    [SerializeField]
    private LanguageItem[] items;

    [SerializeField]
    private MPUIButton closeButton;
    
	[SerializeField]
	private UITable gridTable;
	
    private SystemLanguage currentSelectedLan = SystemLanguage.English;

    public override void _Start()
    {
        closeButton.Initialized(OnClosePopup);

        currentSelectedLan = Momo.Localization.GetSelectedLanguage();
        
        for (int i = 0; i < items.Length; i++)
        {
            // Copied into a per-iteration local so each button's callback captures its own
            // language rather than the loop index.
            var lan = items[i].language;

            // Only the button for the active language starts switched on.
            if (currentSelectedLan == lan)
            {
                items[i].button.GetComponent<UIToggle>().value = true;
            }

            items[i].button.Initialized(() => { currentSelectedLan = lan; });
        }
    }

    public override void OnClosePopup()
    {
        if (Momo.Localization.GetSelectedLanguage() != currentSelectedLan)
        {
            Momo.Localization.ChangeLanguage(currentSelectedLan);
        }

        base.OnClosePopup();
    }
}
