//Caching
//http://answers.unity3d.com/questions/1054082/texture-caching.html

using System;
using System.Collections;
using System.IO;
using static Momo.ConstantValues;
using UnityEngine;

/// <summary>
/// Shows a web image on the attached UITexture and keeps a PNG copy of each download under the
/// persistent data folder, keyed by a file name cut from the URL. LoadImage first asks CacheURL for
/// an existing file: on a hit LoadCache decodes it at once, otherwise a coroutine downloads the
/// image, saves it with SaveCache and passes it to SetImage. The fields www and currentLoadImageURL
/// describe the download in flight. StopLoadingImage, called before each load and on destroy,
/// aborts that download.
/// </summary>
[RequireComponent(typeof(UITexture))]
public class WebImageLoader : MonoBehaviour
{
    UITexture _textureUI;
    /// <summary>
    /// Texture built by LoadCache; it is destroyed before the next cache load replaces it.
    /// </summary>
    Texture2D _cacheTexture;

    /// <summary>
    /// Non-null only while a download is in flight, which is the test StopLoadingImage uses.
    /// </summary>
    WWW www;
    string currentLoadImageURL;

    #region public

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        if (_textureUI == null)
        {
            _textureUI = GetComponent<UITexture>();
        }

        currentLoadImageURL = string.Empty;
    }

    void OnDestroy()
    {
        StopLoadingImage();
    }

    public void SetImage(Texture image)
    {
        if (_textureUI == null)
        {
            _textureUI = GetComponent<UITexture>();
        }

        if (_textureUI != null)
        {
            _textureUI.mainTexture = image;
        }
    }
    
	/// <summary>
	/// An empty URL returns early and leaves the current texture and any running download
	/// untouched.
	/// </summary>
	public void LoadImage(string imageUrl)
    {
        if (imageUrl.IsNullOrEmpty())
        {
            return;
        }

        Logger.Log("[WebImageLoader]LoadImage - " + imageUrl);

        // Any earlier download is cancelled first, so a late download cannot overwrite this image.
        StopLoadingImage();
        
        string cached = CacheURL(imageUrl);

        if (cached.IsNullOrEmpty())
        {
            StartCoroutine(LoadImageFromWebServer(imageUrl, (tex) =>
            {
                SetImage(tex);
            }));
        }
        else
        {
            LoadCache(cached);
        }
    }

    #endregion

    #region private

    void StopLoadingImage()
    {
        if(www != null)
        {
            StopAllCoroutines();
            www.Dispose();

            www = null;
            // Because the www check guards this, it runs only when a download was cut short, and
            // it deletes any cached file for that URL.
            DeleteCache(CacheURL(currentLoadImageURL));
        }

        currentLoadImageURL = string.Empty;
    }

    IEnumerator LoadImageFromWebServer(string imageUrl, Action<Texture2D> callBack)
    {
        Logger.Log("[WebImageLoader]Downloaded - " + imageUrl);

        currentLoadImageURL = imageUrl;

        www = new WWW(imageUrl);
        // Yielding the WWW suspends the coroutine until the request finishes, so the isDone loop
        // below is a further guard.
        yield return www;

        while (!www.isDone)
        {
            yield return null;
        }
        
        // On error or a missing texture the coroutine ends with www still set, so the next
        // StopLoadingImage disposes it.
        if (!www.error.IsNullOrEmpty())
        {
            Logger.LogError("[WebImageLoader]Loading Failed - " + www.error);
            yield break;
        }

        Texture2D downloaded = www.texture;

        if (null == downloaded)
        {
            yield break;
        }

        SaveCache(imageUrl, downloaded);

        if (callBack != null)
        {
            callBack(downloaded);
        }

        www.Dispose();

        www = null;

        currentLoadImageURL = string.Empty;
    }
    
    /// <summary>
    /// A file already on disk for this name is kept as is; only a missing one is written.
    /// </summary>
    void SaveCache(string imageUrl, Texture2D tex)
    {
        string cached = CacheURL(imageUrl);

        if (cached.IsNullOrEmpty())
        {
            string fileName = GetImageNameFromUrl(imageUrl);

            if (fileName.IsNullOrEmpty())
            {
                return;
            }

            byte[] bytes = tex.EncodeToPNG();

            string folderPath = Application.persistentDataPath + Momo.ConstantValues.Path.WebImageCachingPath;

            PathHelper.CreateDirectoryIfNotExist(folderPath);

            if (!Directory.Exists(folderPath))
            {
                return;
            }

            string saveURL = Application.persistentDataPath + Momo.ConstantValues.Path.WebImageCachingPath + fileName + ".png";
            
            File.WriteAllBytes(saveURL, bytes);
            Logger.Log("[WebImageLoader]Cached - " + saveURL);            
        }
    }

    void LoadCache(string cacheURL)
    {
        // The texture is cleared before reading, so a failed read leaves the UITexture blank.
        _textureUI.mainTexture = null;

        if (cacheURL.IsNullOrEmpty()) return;

        var fileData = File.ReadAllBytes(cacheURL);

        if (fileData == null)
        {
            Logger.LogError("[WebImageLoader]Not found Cache - " + cacheURL);
            return;
        }

        if (_cacheTexture != null)
        {
            Destroy(_cacheTexture);
        }

        // The width and height are only initial values, since Texture2D.LoadImage resizes the
        // texture to the decoded image.
        var tex = new Texture2D(_textureUI.width, _textureUI.height, TextureFormat.ARGB32, false);
        tex.LoadImage(fileData);
        _cacheTexture = tex;
        _textureUI.mainTexture = tex;

        Logger.Log("[WebImageLoader]Load from cache - " + cacheURL);
    }

    /// <summary>
    /// Returns the full cache path only when that file exists, and an empty string otherwise, so
    /// callers can use it as a hit test.
    /// </summary>
    string CacheURL(string imageURL)
    {
        if (imageURL.IsNullOrEmpty())
        {
            return string.Empty;
        }

        string fileName = GetImageNameFromUrl(imageURL);

        if (fileName.IsNullOrEmpty())
        {
            return string.Empty;
        }

        string saveURL = Application.persistentDataPath + Momo.ConstantValues.Path.WebImageCachingPath + fileName + ".png";

        if (!File.Exists(saveURL))
        {
            return string.Empty;
        }

        return saveURL;
    }

    void DeleteCache(string cacheURL)
    {
        if (!cacheURL.IsNullOrEmpty())
        {
            File.Delete(cacheURL);
        }
    }

    /// <summary>
    /// The name is the text between the last '/' and the character before the extension. For
    /// "/cat.png", iEnd is the index of '.', and the substring runs from 'c' for 3 characters,
    /// giving "cat".
    /// </summary>
    string GetImageNameFromUrl(string url)
    {
        int iStart = 0;
        int iEnd = url.Length;

        if (url.Contains("&height")) //Amazon 이미지
        {
            //.../newsfeed/130/220/a9977590-bdb5-42ce-9b08-624e97053b7f.jpg&height=311
            iEnd = url.IndexOf("&height") - 1;
            // iEnd is the character just before "&height", and it is excluded from the result, so
            // "/ab.jpg&height=1" yields "ab.jp".
            iStart = iEnd - 1;

            // This scans backward to the last '=' or '/', or to the start of the URL.
            for (; iStart >= 0 && url[iStart] != '=' && url[iStart] != '/'; iStart -= 1) ;
        }
        else if (url.Contains("png"))
        {
            // Only the first "png" is used, so a "png" earlier in the path would choose a
            // different segment.
            iEnd = url.IndexOf("png") - 1;
            iStart = iEnd - 1;

            for (; url[iStart] != '/'; iStart -= 1) ;
        }
        else if (url.Contains("jpg"))
        {
            iEnd = url.IndexOf("jpg") - 1;
            iStart = iEnd - 1;

            for (; url[iStart] != '/'; iStart -= 1) ;
        }
        else
        {
            Logger.LogError("[WebImageLoader]unsupported image format : " + url);
            return string.Empty;
        }

        return url.Substring(iStart + 1, iEnd - iStart - 1);
    }

    #endregion
}
