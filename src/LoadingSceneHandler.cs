/*
 * Runs the loading screen. It picks a random loading tip image for the destination scene and an
 * optional tag, and plays entrance and exit transition clips. LoadNextSceneWithManualOff sets a
 * lock, disables touch and loads the next scene additively. After that load, a coroutine polls the
 * lock each frame until the caller invokes the returned action. It then plays the exit clip,
 * unless SceneController.Common is null, and unloads the Loading scene. Finally it requests
 * "restoreConnection", re-enables touch and runs the fade-out callback.
 */
using DorroRa;
using DorroRa.Scene;
using DorroRa.Service;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Momo.ConstantValues;
using UnityEngine;


public class LoadingSceneHandler : SceneHandler
{
    [Serializable]
    private struct LoadingImageConfig
    {
        
        public string ImageName;
        
        public string ToSceneName;

        public string Tag;
        
        /// <summary>
        /// Splitting on ';' lets one config match several tags, so "a;b" yields "a" and "b". A null
        /// or empty Tag yields no tags, so the config only matches through the untagged fallback.
        /// </summary>
        public IEnumerable<string> TagArray
        {
            get
            {
                if (string.IsNullOrEmpty(Tag))
                    return Enumerable.Empty<string>();
                return Tag.Split(';');
            }
        }
    }
    
    [SerializeField] public Camera LinkedCamera;
    [SerializeField] private UIPanel _loadingUIPanel;
    [SerializeField] private UITexture _loadingBGImage;
    [SerializeField] private UITexture _loadingImage;
    [SerializeField] private Animation transitionAnimation;
    [SerializeField] List<LoadingImageConfig> _loadingImageConfigurations = new List<LoadingImageConfig>();
    
    private bool lockToOff = false;

    private Action<Action> onDisappearTransitionScene;
    
    private Coroutine waitUntilCoroutine;


    public override void PreStart()
    {
        base.PreStart();
    }

    //演出開、閉幕用Transition
    public void PlayTransition(bool isEntrance, Action onCompleted)
    {
        StartCoroutine(OnPlayTransition(isEntrance, onCompleted));
    }

    /// <summary>
    /// If the clip is missing, onCompleted runs without any wait.
    /// </summary>
    IEnumerator OnPlayTransition(bool isEntrance, Action onCompleted)
    {
        var clipName = isEntrance ? "Anim_LoadingTip_Entrance" : "Anim_LoadingTip_Exit";
        var clip = transitionAnimation.GetClip(clipName);
        
        if (clip != null)
        {
            transitionAnimation.Play(clipName);
            // WaitForSeconds uses scaled time, so Time.timeScale changes how long this waits.
            yield return new WaitForSeconds(clip.length);
        }

        onCompleted?.Invoke();
    }

    // 設定Loading畫面是否可見
    public void SetLoadingScreenVisible(bool visible)
    {
        if (_loadingUIPanel == null)
            return;
        _loadingUIPanel.gameObject.SetActive(visible);
    }
    
    /// <summary>
    /// 設定Loading圖片
    /// </summary>
    /// <param name="toScene"></param>
    /// <param name="tag">若有指定tag，會randomly choose相同tag，若沒有或是找不到任何符合的設定，會find所有符合toScene的圖片</param>
    public void SetLoadingImage(string toScene, string tag = null)
    {
        // This query is lazy and is evaluated again by each ToList below.
        var correctImages = _loadingImageConfigurations.Where(cfg => string.Equals(cfg.ToSceneName, toScene));
        List<LoadingImageConfig> correctImageConfigs = null;
        if (!string.IsNullOrEmpty(tag))
        { 
            correctImageConfigs = correctImages.Where(cfg => cfg.TagArray.Any(s => string.Equals(s, tag)))
                .ToList();
        }

        // Falls back to every image for toScene when no tag was given or no config carries it. For
        // example, tag "boss" with no "boss" entries picks among all of that scene's images.
        if ((correctImageConfigs?.Count ?? 0) == 0)
            correctImageConfigs = correctImages.ToList();
        
        if (correctImageConfigs.Count > 0)
        {
            foreach (var imgCfg in correctImageConfigs)
                Logger.Log.Invoke($"[LoadingSceneHandler] Candidate loading tip image: {imgCfg.ImageName}");
            // The int overload excludes the upper bound, so the index stays within 0..Count-1.
            var imgIndex = UnityEngine.Random.Range(0, correctImageConfigs.Count);
            _loadingImage.mainTexture = Resources.Load(Momo.ConstantValues.Path.TextureLoadingTipFolderPath + correctImageConfigs[imgIndex].ImageName) as Texture;
            _loadingImage.MakePixelPerfect();
        }
        else
        {
            // With no config for toScene, the previous image is cleared rather than left showing.
            _loadingImage.mainTexture = null;
        }
    }
    
    public void ShowPopupLayer()
    {
        // Replaces the whole mask, so any layer not listed stops rendering on this camera.
        LinkedCamera.cullingMask = LayerMask.GetMask(
            "Default",
            "Loading",
            "GamePopup");
    }
    
    /// <summary>
    /// Dropping the reference before UnloadUnusedAssets lets the loaded tip texture be freed.
    /// </summary>
    private void OnDestroy()
    {
        _loadingImage = null;
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
    
    public override void ReleaseSceneHandler()
    {
        // Stops the lock-polling coroutine so it cannot unload the scene after this handler is
        // released.
        if (waitUntilCoroutine != null)
        {
            StopCoroutine(waitUntilCoroutine);
            waitUntilCoroutine = null;
        }
        
        base.ReleaseSceneHandler();
    }

    public Action LoadNextSceneWithManualOff(string nextScene, Action onCompletedLoadingScene, Action onLoadingScreenFadeOutCompleted = null)
    {
        // The returned action only clears the lock. The waiting coroutine sees the change on its
        // next frame.
        Action setLoadingSceneOff = () =>
        {
            lockToOff = false;
            Logger.Log.Invoke("Off");
        };
        
        lockToOff = true;
        TouchController.Enabled = false;

        SceneController.Instance.SceneLoadAdditive(nextScene, () =>
        {
            onCompletedLoadingScene?.Invoke();
            // The coroutine is kept so ReleaseSceneHandler can stop it.
            waitUntilCoroutine = StartCoroutine(WaitUnloadUntilActionToOff(async () =>
            {
                // The async lambda runs as a plain Action, so UnloadScene does not wait for it.
                // Touch and the fade-out callback follow only after the request completes.
                await MPServiceFacade.Instance.Request("restoreConnection", "{}");
                TouchController.Enabled = true;
                onLoadingScreenFadeOutCompleted?.Invoke();
            }));
        });

        return setLoadingSceneOff;
    }

    IEnumerator WaitUnloadUntilActionToOff(Action onLoadCompleted)
    {
        // Yielding null rechecks the lock once per frame.
        while (lockToOff)
        {
            yield return null;
        }

        //若提早被unload，就不等動畫結束
        if (null == SceneController.Common)
        {
            SceneController.Instance.UnloadScene(nameof(PlatformArguments.SceneName.Loading), onLoadCompleted);
            yield break;
        }
        
        //等動畫結束才接著做事
        PlayTransition(false, () =>
        {
            Logger.Log.Invoke($"Loading Scene is unload!!");
            SceneController.Instance.UnloadScene(nameof(PlatformArguments.SceneName.Loading), () =>
            {
                onLoadCompleted?.Invoke();
            });
        });
    }   
    
    private void DisappearTransionScene(Action onComplete = null)
    {
        if(null != onDisappearTransitionScene)
        {
            onDisappearTransitionScene(onComplete);
            onDisappearTransitionScene = null;
        }
    }

    protected override void OnEscapeFromScene()
    {

    }

    protected override void OnApplicationPause(bool pauseStatus)
    {
        
    }
}
