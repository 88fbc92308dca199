// Most callers name the manager without `using Momo;`.
global using PopupManager = Momo.PopupManager;

using System;
using System.Collections.Generic;
using System.Linq;
using DorroRa.Scene;
using UnityEngine;

namespace Momo
{
	/// <summary>
	/// Creates popups by prefab name from Resources and keeps the stack of the open ones: the top one is
	/// the current popup, drawn above the others. A created popup is kept and reused by its next opening.
	/// </summary>
	public class PopupManager : Singleton<PopupManager>
	{
		const int DepthGap = 20;

		public int StartDepth = 100;
		public GameObject InputBlocker;
		[SerializeField] GameObject _backgroundTexture;

		class Entry
		{
			public string name;
			public PopupController popup;
		}

		readonly Dictionary<string, Entry> _created = new Dictionary<string, Entry>();
		readonly List<Entry> _stack = new List<Entry>();

		public bool ActivatedPopup => _stack.Count > 0;

		public string CurrentPopupName => _stack.Count > 0 ? _stack[_stack.Count - 1].name : string.Empty;

		/// <summary>Forgets the popups of the scene left behind and starts with none open.</summary>
		public void Initialize()
		{
			foreach (var entry in _created.Values)
			{
				if (entry.popup != null)
					Destroy(entry.popup.gameObject);
			}
			_created.Clear();
			_stack.Clear();

			if (InputBlocker == null)
			{
				InputBlocker = new GameObject("InputBlocker");
				InputBlocker.transform.SetParent(transform, false);
			}
			InputBlocker.SetActive(false);
		}

		/// <summary>The popup of that prefab, created (closed) when it doesn't exist yet; onBind gets it.</summary>
		public T GetController<T>(string prefabName, Action<T> onBind, string path = null) where T : PopupController
		{
			var entry = GetEntry(prefabName, path);
			T popup = entry != null ? entry.popup as T : null;
			if (popup != null && onBind != null)
				onBind(popup);
			return popup;
		}

		/// <summary>
		/// Creates or reuses the popup, puts it on top and opens it, then hands it to onBind; onOpened runs when its
		/// open animation ends, onClosed when it is closed.
		/// </summary>
		public T OpenPopup<T>(string prefabName, Action<T> onBind = null, Action onOpened = null, Action onClosed = null, string path = null) where T : PopupController
		{
			var entry = GetEntry(prefabName, path);
			T popup = entry != null ? entry.popup as T : null;
			if (popup == null)
			{
				Logger.LogError("[PopupManager]no popup " + (path ?? ConstantValues.Path.POPUP_ABSOLUTE_RESOURCE_PATH) + prefabName);
				return null;
			}

			// A popup already open stays where it is. onBind comes after Open: the binds use what OnOpen sets up
			// (MailboxController's list helper) and the children that only an active popup finds.
			if (!_stack.Contains(entry))
			{
				_stack.Add(entry);
				if (popup.Panel != null)
					popup.Depth = StartDepth + (_stack.Count - 1) * DepthGap;
				RefreshInputBlocker();
				popup.Open(onOpened, onClosed);

				var handler = ActiveSceneHandler();
				if (handler != null)
					handler.DeactivateSceneHandler();
			}

			if (onBind != null)
				onBind(popup);
			return popup;
		}

		public void OpenSystemPopup(string message, Action onOK = null, Action onClose = null)
		{
			OpenPopup<SystemPopupController>("SystemPopupController", popup =>
			{
				popup.SetSystemPopupController(message, onOK);
				popup.SetActionOnX(onClose);
			});
		}

		/// <summary>Asks whether to leave the game; yes quits the application.</summary>
		public void OpenQuitPopup()
		{
			OpenPopup<SystemPopupController>("SystemPopupController", popup =>
			{
				popup.SetSystemPopupController(Localization.Get("system_popup_quit"), Application.Quit, true);
				popup.SetActionOnX(null);
			});
		}

		/// <summary>The top popup as T, or null when none is open or the top one is not a T.</summary>
		public T GetCurrentPopup<T>() where T : PopupController
		{
			return _stack.Count > 0 ? _stack[_stack.Count - 1].popup as T : null;
		}

		public bool IsOpenedPopup(string prefabName)
		{
			return _stack.Any(e => e.name == prefabName);
		}

		public bool IsPopupActiveExcludeTutorial()
		{
			return _stack.Any(e => !(e.popup is TutorialPopup));
		}

		public void CloseCurrentPopup()
		{
			if (_stack.Count == 0)
				return;
			var top = _stack[_stack.Count - 1];
			if (top.popup != null)
				top.popup.OnClosePopup();
			else
				PopPopup();
		}

		/// <summary>Closes every open popup, top first; the stack is empty afterwards.</summary>
		public void CloseAllPopup()
		{
			for (int i = _stack.Count - 1; i >= 0; i--)
			{
				if (i >= _stack.Count)
					continue;
				var entry = _stack[i];
				if (entry.popup != null)
					entry.popup.OnClosePopup();
				// A popup whose close is still running (or that closes only temporarily) leaves the stack now.
				if (_stack.Remove(entry) && _stack.Count == 0)
					OnStackEmptied();
			}
			RefreshInputBlocker();
		}

		/// <summary>Called by a popup when it closes: takes the top popup off the stack.</summary>
		public void PopPopup()
		{
			if (_stack.Count == 0)
				return;
			_stack.RemoveAt(_stack.Count - 1);
			RefreshInputBlocker();
			if (_stack.Count == 0)
				OnStackEmptied();
		}

		public void ToggleBackgroundTexture(bool isActive)
		{
			if (_backgroundTexture != null)
				_backgroundTexture.SetActive(isActive);
		}

		/// <summary>Closes the network loading popup if one is still up.</summary>
		public void ReleaseLoadingMessage()
		{
			var top = GetCurrentPopup<NetworkLoadingController>();
			if (top != null)
				top.OnClosePopup();
		}

		Entry GetEntry(string prefabName, string path)
		{
			string resourcePath = (path ?? ConstantValues.Path.POPUP_ABSOLUTE_RESOURCE_PATH) + prefabName;
			if (_created.TryGetValue(resourcePath, out var entry) && entry.popup != null)
				return entry;

			var prefab = Resources.Load(resourcePath) as GameObject;
			if (prefab == null)
				return null;
			var go = Instantiate(prefab, transform);
			go.name = prefabName;
			var popup = go.GetComponent<PopupController>();
			if (popup == null)
			{
				Destroy(go);
				return null;
			}
			entry = new Entry { name = prefabName, popup = popup };
			_created[resourcePath] = entry;
			return entry;
		}

		void RefreshInputBlocker()
		{
			if (InputBlocker != null)
				InputBlocker.SetActive(_stack.Any(e => e.popup != null && e.popup.IsInputBlocker));
		}

		void OnStackEmptied()
		{
			var handler = ActiveSceneHandler();
			if (handler != null)
				handler.ActivateSceneHandler();
		}

		static SceneHandler ActiveSceneHandler()
		{
			return Singleton<SceneController>.IsCreated ? Singleton<SceneController>.Instance.ActiveSceneHandler : null;
		}
	}
}
