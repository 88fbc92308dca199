/*
 * Keeps a static reference to the most recently awakened instance and tracks screen orientation.
 * Setting reruns whenever Update sees Screen.orientation differ from the stored mode, and whenever
 * PortraitMode or LandscapeMode is called. Setting resizes every camera, then calls Setting on
 * each registered observer whose GameObject is active. The short-to-long side ratio is captured
 * once, in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrientationController : MonoBehaviour
{
    public static OrientationController instance
    {
        get;
        private set;
    }

    private float _orthographicRatio = 0;
    // 포트레이트 일때 팔 필요가 없지만 추후 확장을 위해 가로세로 모드를 둔채 함수조절해줌
    private ScreenOrientation _orientationMode = ScreenOrientation.Portrait;
    public ScreenOrientation orientationMode { get { return _orientationMode; } }

    List<OrientationHandler> _observerList = new List<OrientationHandler>();

    void Awake()
    {
        instance = this;

        if (Screen.width > Screen.height)
        {
            // The stored ratio is always the short side over the long side, so a 1080x1920 screen
            // gives 0.5625 in either orientation.
            _orthographicRatio = (float)Screen.height / (float)Screen.width;
        }
        else
        {
            _orthographicRatio = (float)Screen.width / (float)Screen.height;
        }

        _orientationMode = Screen.orientation;

        notifyObserver();
    }

    void Update()
    {
        // Polling each frame is what notices rotation. A mode set by PortraitMode or LandscapeMode
        // is overwritten by the next Update if it differs from Screen.orientation.
        if (_orientationMode != Screen.orientation)
        {
            _orientationMode = Screen.orientation;
            notifyObserver();
        }
    }

    public void PortraitMode()
    {
        _orientationMode = ScreenOrientation.Portrait;
        notifyObserver();

    }

    public void LandscapeMode()
    {
        _orientationMode = ScreenOrientation.LandscapeLeft;
        notifyObserver();
    }

    void Setting()
    {
        foreach (Camera cam in Camera.allCameras)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On Android and iOS this reapplies the current size as fullscreen, once for each
                // camera in the loop.
                Screen.SetResolution(Screen.width, Screen.height, true);
            }

            float ratio = (float)Screen.width / (float)Screen.height;

            // Portrait gives width/height equal to the stored ratio, so the size is 1. Landscape
            // on a 1080x1920 device gives 1.777 against 0.5625, so the size becomes 0.5625.
            if (ratio != _orthographicRatio)
            {
                cam.orthographicSize = _orthographicRatio;
            }
            else
            {
                cam.orthographicSize = 1;
            }

            // Deactivating and reactivating the camera's GameObject runs its disable and enable
            // handlers.
            cam.gameObject.SetActive(false);
            cam.gameObject.SetActive(true);
        }

        for (int i = 0; i < _observerList.Count; i++)
        {
            if (_observerList[i].gameObject.activeSelf)
            {
                _observerList[i].Setting();
            }
        }
    }

    public void RegisterObserver(OrientationHandler observer)
    {
        // Registration requires an active GameObject. An observer registered while inactive is
        // never added.
        if (observer.gameObject.activeSelf)
        {
            _observerList.Add(observer);
        }
    }

    public void RemoveObserver(OrientationHandler observer)
    {
        // Removal also requires an active GameObject. An observer removed while inactive stays in
        // the list.
        if (observer.gameObject.activeSelf)
        {
            _observerList.Remove(observer);
        }
    }

    public void notifyObserver()
    {
        Setting();
    }

    // 당장은 필요가 없어서
    public void GetState()
    {

    }

    public void SetState()
    {

    }
}
