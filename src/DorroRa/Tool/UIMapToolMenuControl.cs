/*
 * Owns the map tool's tab contents and routes lifecycle calls to all of them. The contents are
 * found once under ContentsRoot and keyed by GameObject name; each public method runs InitAwake
 * first, so they work even if called before Awake. OnSelectedMenu keeps one tab open at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using DorroRa.InGame.Controllers;

namespace DorroRa.Tool{
public class UIMapToolMenuControl:MonoBehaviour {

	public enum MenuType{
		Tap_Set_Setting,
		Tap_Set_Mission,
		Tap_Set_ToolTip,
		Tap_Set_Transport,
		Tap_Set_Tutorial
	}

	public GameObject ContentsRoot;

	UIMapToolMenuContents[] contentsList;
	UIMapToolMenuContents currentContents;
	bool initAwake = false;
	Dictionary<string, UIMapToolMenuContents> dicContents = new Dictionary<string, UIMapToolMenuContents>();

	public UIMapToolMenuContents Get( MenuType type ){
		// Looks up by the enum's name, so a contents object is only found if its GameObject is
		// named exactly like the MenuType member.
		return dicContents.ContainsKey(type.ToString()) ? dicContents[type.ToString()] : null;
	}

	void Awake(){
		InitAwake();
	}

	public void InitAwake(){
		if(!initAwake){
			initAwake = true;
			if( contentsList == null ){
				contentsList = ContentsRoot.GetComponentsInChildren<UIMapToolMenuContents>(true);
			}

			foreach( UIMapToolMenuContents contents in contentsList ){
				contents.Closed();
				
				if( !dicContents.ContainsKey(contents.name) ){
					// When two contents share a name, the first one found stays in the dictionary.
					dicContents[contents.name] = contents;
				}
			}
			currentContents = null;
		}
	}

	public void Init( StageControl control ){
		InitAwake();
		foreach( UIMapToolMenuContents contents in contentsList ){
			contents.Closed();
			contents.Init(control);
		}
	}

	public void SubmitAll(){
		InitAwake();
		foreach( UIMapToolMenuContents contents in contentsList ){
			contents.SubmitAll();
		}
	}

	public void AllContentsClosed(){
		InitAwake();
		foreach( UIMapToolMenuContents contents in contentsList ){
			contents.Closed();
		}
	}

	public void InitOptions(){
		InitAwake();
		foreach( UIMapToolMenuContents contents in contentsList ){
			contents.InitOptions();
		}
	}

	public void RefreshOptions(){
		InitAwake();
		foreach( UIMapToolMenuContents contents in contentsList ){
			contents.RefreshOptions();
		}
	}
	
	public void OnSelectedMenu(bool value, string menu){
		// A toggle reporting deselection is ignored; only selection triggers a switch.
		if( !value ){
			return;
		}
		if( currentContents != null ){
			if( currentContents.name.CompareTo(menu) == 0 ){
				return;
			}
			currentContents.Closed();
		}
		Logger.Log.Invoke("OnSelectedMenu : "+menu);
		// An unknown name leaves currentContents as the tab just closed, so it is opened again.
		if( dicContents.ContainsKey(menu) ){
			currentContents = dicContents[menu];
		}
		if( currentContents != null ){
			currentContents.Open();
		}
	}
}

}
