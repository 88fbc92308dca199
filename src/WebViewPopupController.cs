/*
 * Hosts a web view inside a popup, setting its bottom inset from the screen position of _bottom1,
 * and closes the popup when the page closes, destroying the web view object.
 */
using System;
using DorroRa.WebView;
using UnityEngine;

public class WebViewPopupController : PopupController
{
	WebViewWrapper _webView;

	[SerializeField]
	Transform _bottom1;
	[SerializeField]
	Transform _bottom2;

	public void SetWebView(WebViewWrapper webView)
	{
		// buttonSafeArea를 처리할 수 있는 가장 정확한 방법
		// 팝업의 최하단 지점의 좌표를 구한다.
		var cam = NGUITools.FindCameraForLayer(gameObject.layer);
		// Falls back to the current UI camera; with no camera at all the bottom inset stays 0.
		if (cam == null)
			cam = UICamera.currentCamera;

		int buttonSafeArea = 0;
		if (cam != null)
		{
			var screenH = Screen.currentResolution.height;
			var scrP = cam.WorldToScreenPoint(_bottom1.position);
			var scrP2 = cam.WorldToScreenPoint(_bottom2.position);

			buttonSafeArea = (int)Mathf.Abs(scrP.y);
			// Scales from Screen.height to the web view's height: y 200 on a 1920 screen with
			// screenHeight 960 gives 100.
			buttonSafeArea = (int)((float)buttonSafeArea / (float)Screen.height * UniWebViewHelper.screenHeight);
		}

		_webView = webView;
		_webView.Insets = new UniWebViewEdgeInsets(0, 0, buttonSafeArea, 0);
		_webView.OnPageClosed = () =>
		{
			OnClosePopup();
		};
	}

	public override void OnClosePopup()
	{
		base.OnClosePopup();

		if (_webView != null)
		{
			// Destroyed after the base close, so closing from the page or elsewhere removes the
			// web view.
			UnityEngine.Object.Destroy(_webView.gameObject);
		}
	}

	void Start()
	{

	}

	void Update()
	{

	}
}
