using UnityEngine;
using DorroRa.Scene;

namespace DorroRa
{
	public class DorroRaActionReceiver : Singleton<DorroRaActionReceiver>
	{ 
		public System.Action<string> OnAction;
		
		public override void Awake(){
			base.Awake();
			// Every registered handler receives every action name, so a name acts only through the
			// handler whose prefix it carries.
			OnAction += (url) => _giveAction(url);
			OnAction += (url) => _openAction(url);
			OnAction += (url) => _indicateAction(url);
			OnAction += (url) => _sellAction(url);
		}
		
		// dorrora://[action_name]
		public void OnDorroRaAction (string url)
		{
			int idx = url.IndexOf("://");
			if (0 <= idx) {
				string scheme = url.Substring (0, idx);
				if (string.Equals ("dorrora", scheme.ToLower ())) {
					string actionName = url.Substring (idx + 3);
					Logger.Log ("Do action from url : " + actionName);
					OnAction (actionName);
				} else {
					Logger.LogWarning ("Not a DorroRa scheme : " + url);
				}
			} else {
				Logger.LogWarning ("Invalid action : " + url);
			}
		}
		
		
		// try open_xxx action to foremost SceneHandler.
		private void _openAction (string actionName)
		{
			if (!actionName.StartsWith ("open_")) {
				return;
			}
			if (null != SceneController.Instance && null != SceneController.Instance.ActiveSceneHandler) {
				SceneController.Instance.ActiveSceneHandler.SendMessage (actionName);
			}
		}
		
		// try give_xxx action to foremost SceneHandler.
		private void _giveAction (string actionName)
		{
			if (!actionName.StartsWith ("give_")) {
				return;
			}
			if (null != SceneController.Instance && null != SceneController.Instance.ActiveSceneHandler) {
				// Unlike the other handlers, this one calls a method named "give" and passes the
				// full name, such as "give_coin", as its argument.
				SceneController.Instance.ActiveSceneHandler.SendMessage ("give", actionName);
			}
		}
		
		// try indicate_xxx action to foremost SceneHandler.
		private void _indicateAction (string actionName)
		{
			if (!actionName.StartsWith ("indicate_")) {
				return;
			}
			if (null != SceneController.Instance && null != SceneController.Instance.ActiveSceneHandler) {
				SceneController.Instance.ActiveSceneHandler.SendMessage (actionName);
			}
		}
		
		// try sell_xxx action to foremost SceneHandler.
		private void _sellAction (string actionName)
		{
			if (!actionName.StartsWith ("sell_")) {
				return;
			}
			if (null != SceneController.Instance && null != SceneController.Instance.ActiveSceneHandler) {
				SceneController.Instance.ActiveSceneHandler.SendMessage (actionName);
			}
		}
	}
}
