using System;
using UnityEngine;

namespace DorroRa.WebView
{
	/// <summary>
	/// The game's handle on a web view object: the margins the page keeps from the screen edges,
	/// and the callback run once when the page is closed.
	/// </summary>
	public class WebViewWrapper : MonoBehaviour
	{
		public UniWebViewEdgeInsets Insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

		public Action OnPageClosed;

		private bool _closed = false;

		/// <summary>
		/// Closes the page: OnPageClosed runs the first time only.
		/// </summary>
		public void Close()
		{
			if (_closed)
				return;

			_closed = true;
			if (OnPageClosed != null)
				OnPageClosed();
		}
	}
}
