/*
 * Shows a lock tooltip for an item type at a position in the game world. Bind must first supply
 * the game camera. ShowToolTip then looks up the tooltip for the type, moves it to the converted
 * position, activates it, sets the unlock level and toggles it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InGameToolTipPopupController : PopupController
{
	public enum ToolTipType
	{
		LockItem_1,
		LockItem_2,
		LockItem_3,
	}

	[Serializable]
	public class ToolTipInfo
	{
		public ToolTipType type;
		public DorroRa.UI.UIInGameToolTip toolTip;

		/// <summary>
		/// Moves the configured tooltip in place and returns it, or returns null when none is
		/// assigned.
		/// </summary>
		public DorroRa.UI.UIInGameToolTip GetToolTip(Transform parent, Vector3 pos)
		{
			if (toolTip != null)
			{
				toolTip.transform.position = pos;
			}
			return toolTip;
		}
	}
	public List<ToolTipInfo> toolTipInfos;
	public Transform root;

	private Camera cameraInGame;

	public void Bind(Camera _cameraInGame)
	{
		cameraInGame = _cameraInGame;
	}

	/// <summary>
	/// Game world goes to screen through the game camera, then screen goes to world through the UI
	/// panel's anchor camera.
	/// </summary>
	private Vector3 GetWorldPositionInNGUICamera(Vector3 worldPositionInGame)
	{
		Vector3 screenPos3d = cameraInGame.WorldToScreenPoint(worldPositionInGame);
		Vector3 pos = Panel.anchorCamera.ScreenToWorldPoint(screenPos3d);

		return pos;
	}

	public void ShowToolTip(ToolTipType type, Vector3 worldPositionInGame, int unLockLevel)
	{
		// Find returns the first entry of that type, and a type with no entry does nothing.
		ToolTipInfo info = toolTipInfos.Find((ToolTipInfo tInfo) => { return tInfo.type == type; });
		if (info != null)
		{
			DorroRa.UI.UIInGameToolTip uiToolTip = info.GetToolTip(root, this.GetWorldPositionInNGUICamera(worldPositionInGame));
			if (uiToolTip != null)
			{
				if (uiToolTip.gameObject.activeSelf == false)
				{
					uiToolTip.gameObject.SetActive(true);
				}
				uiToolTip.SetLabel(unLockLevel);
				uiToolTip.OnToggle();
			}
		}
	}


	public override void OnClosePopup()
	{
		base.OnClosePopup();
	}
}
