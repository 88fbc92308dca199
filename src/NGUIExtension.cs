/*
 * Extension helpers for NGUI widgets: they bind UniRx streams to labels, resize sprites and
 * textures while keeping aspect ratio, fade and blink textures, scale objects in a loop, gray out
 * textures and swap sprites. The two label binders tie each subscription to the label's
 * GameObject, while SubscribeTo returns the subscription to the caller. Fades run through
 * per-update DelegationWorker jobs, and the looping tweens return an Action that cancels them.
 */
using System;
using UniRx;
using UnityEngine;

public static class NGUIExtension
{
    public static IDisposable SubscribeTo<T>(
        this IObservable<T> observable,
        UILabel target)
    {
        // The caller owns the returned subscription and must dispose it; it is not tied to the
        // label's lifetime.
        return observable.Subscribe(v => target.text = v.ToString());
    }

    /// <summary>
    /// Writes each value's text to the label and then runs onAction; AddTo disposes the
    /// subscription when the label's GameObject is destroyed.
    /// </summary>
    public static void BindNGUILabelToProperty<T>(this UILabel target, IObservable<T> prop, Action onAction=null) where T : struct
    {
        prop.Subscribe(v =>
        {
            target.text = v.ToString();

            if (onAction != null)
            {
                onAction();
            }

        })
            .AddTo(target.gameObject);
    }

    public static void LinkSecurityReactiveForNGUI_Time<T>(this UILabel target, IObservable<T> reactiveProperty, Action onAction = null) where T : struct
    {
        reactiveProperty.Subscribe(v =>
        {
            // The value is boxed and parsed from its text, so only integral values are shown; for
            // example a value whose text is "1.5" fails to parse and is skipped.
            var time = (object)v;
            long t_number = 0;
            if (long.TryParse(time.ToString(), out t_number))
            {
                var value = StringHelper.ChargeTimeString(t_number);
                target.text = value;
                // onAction fires on each emitted value of zero or less, not only the first.
                var hasExpired = t_number <= 0;

                if (hasExpired && onAction != null)
                {
                    onAction();
                }
            }
        })
            .AddTo(target.gameObject);
    }

    /// <summary>
    /// Keeps the sprite's current aspect ratio: 200x100 resized to height 50 gives ratio 2 and
    /// width 100, with the width truncated to an int.
    /// </summary>
    public static void SetDimensionsHeight(this UISprite widget, int height)
    {
        var ratio = (float)widget.height / height;
        var width = (int)(widget.width / ratio);

        widget.SetDimensions(width, height);
    }

    /// <summary>
    /// Same as the height version with the axes swapped: 200x100 resized to width 100 gives height
    /// 50.
    /// </summary>
    public static void SetDimensionsWidth(this UISprite widget, int width)
    {
        var ratio = (float)widget.width / width;
        var height = (int)(widget.height / ratio);
        widget.SetDimensions(width, height);
    }

    /// <summary>
    /// Uses the texture's own pixel size rather than the widget's current size, and does nothing
    /// when no texture is set.
    /// </summary>
    public static void SetDimensionsHeight(this UITexture widget, int height)
    {
        if (widget.mainTexture != null)
        {
            var ratio = (float)widget.mainTexture.height / height;
            var width = (int)(widget.mainTexture.width / ratio);

            widget.SetDimensions(width, height);
        }
    }

    public static void SetDimensionsWidth(this UITexture widget, int width)
    {
        if (widget.mainTexture != null)
        {
            var ratio = (float)widget.mainTexture.width / width;
            var height = (int)(widget.mainTexture.height / ratio);
            widget.SetDimensions(width, height);
        }
    }

    public static void SetAlpha(this UITexture target, float alpha)
    {
        var c = target.color;
        c.a = alpha;
        target.color = c;
    }

    /// <summary>
    /// Fade video by time over while targetting value(from 0 to target value)
    /// </summary>
    /// <param name="target"></param>
    /// <param name="time">how long will you show video by update time.</param>
    /// <param name="targetValue">the alpha value of target Color</param>
    public static void FadeIn(this UITexture target, float time, float targetValue = 1f)
    {
        
        // Starts fully transparent and lerps toward targetValue over time seconds; Lerp clamps its
        // factor, and the Min caps the alpha at 1 even when targetValue is larger.
        var newAlpha = 0f;

        target.SetAlpha(0f);

        var elapsedTime = 0f;


        DelegationWorker.CreateJobOnUpdate(time, () => {
            elapsedTime += Time.deltaTime;

            newAlpha = Mathf.Lerp(0f, targetValue, elapsedTime/time);
            newAlpha = Mathf.Min(newAlpha, 1f);
            target.SetAlpha(newAlpha);
        });
    }

    /// <summary>
    /// Fade video by time
    /// </summary>
    /// <param name="target"></param>
    /// <param name="time">how long will you show video by update time</param>
    public static void FadeOut(this UITexture target, float time)
    {
        // Fades from the current alpha to 0 using elapsed time captured in the closure.
        var originAlpha = target.color.a;
        var newAlpha = target.color.a;

        var elapsedTime = 0f;


        DelegationWorker.CreateJobOnUpdate(time, () => {
            elapsedTime += Time.deltaTime;

            newAlpha = Mathf.Lerp(originAlpha, 0f, elapsedTime/time);
            newAlpha = Mathf.Max(newAlpha, 0f);
            target.SetAlpha(newAlpha);
        });

        // To preventing over updating
        DelegationWorker.CreateReservedJob(time, () => {
            target.SetAlpha(0f);
        });
    }

    /// <summary>
    /// a function which scaling a GameObject 
    /// default : scale from 1 to 1.2
    /// </summary>
    /// <param name="target">the target object</param>
    /// <param name="scalePeriod">half of scaling period</param>
    public static Action Scale(this GameObject target, float scalePeriod, float startScale = 1f, float endScale = 1.2f)
    {
        // Ping-pongs uniformly from startScale to endScale and back, each half taking scalePeriod;
        // z stays fixed at 1. Call the returned Action to stop the loop.
        var tween = LeanTween.value(target.gameObject, startScale, endScale, scalePeriod)
            .setEase(LeanTweenType.linear)
            .setLoopPingPong()
            .setOnUpdate((float fadeFactor) => {
                target.transform.localScale = new Vector3(fadeFactor, fadeFactor, 1);
            });


        return () => LeanTween.cancel(tween.id);
    }

    /// <summary>
    /// a function which blinking a UITexture 
    /// default : 0 to 1
    /// </summary>
    /// <param name="target">the target texture</param>
    /// <param name="blinkPeriod">half of blinking period</param>
    public static Action Blink(this UITexture target, float blinkPeriod, float startAlpha = 0f, float endAlpha = 1f)
    {
        // Ping-pongs the alpha between startAlpha and endAlpha, each half taking blinkPeriod; the
        // returned Action cancels the tween.
        var tween =  LeanTween.value(target.gameObject, startAlpha, endAlpha, blinkPeriod)
            .setEase(LeanTweenType.linear)
            .setLoopPingPong()
            .setOnUpdate((float fadeFactor) => {
                target.SetAlpha(fadeFactor);
            });


        return () => LeanTween.cancel(tween.id);
    }

    /// <summary>
    /// Does nothing unless the source is a Texture2D; reading pixels needs a readable texture, and
    /// each call allocates a new texture.
    /// </summary>
    public static void SetGrayTexture(this UITexture texture, Texture srcTex)
    {
        Texture2D templateTex = null;
        if (srcTex is Texture2D)
        {
            templateTex = (Texture2D)srcTex;
        }
        else
        {
            return;
        }

        var pixels = templateTex.GetPixels(0, 0, templateTex.width, templateTex.height);

        var grayPixels = new Color[pixels.Length];
        for (var i = 0; i < pixels.Length; i++)
        {
            // Each pixel's grayscale value goes into R, G and B and its alpha is kept.
            var c = new Color(pixels[i].grayscale, pixels[i].grayscale, pixels[i].grayscale, pixels[i].a);
            grayPixels[i] = c;
        }

        // The new texture has no mipmaps and point filtering; Apply uploads the pixels before it
        // is assigned.
        var grayTex = new Texture2D(templateTex.width, templateTex.height, TextureFormat.ARGB32, false);
        grayTex.filterMode = FilterMode.Point;
        grayTex.SetPixels(grayPixels);
        grayTex.Apply();
        texture.mainTexture = grayTex;
    }

    public static void SetSprite(this UISprite target, string spriteName)
    {
        // MakePixelPerfect resizes the widget to the new sprite's pixels, and restoring the saved
        // localScale keeps the transform scale as it was.
        var originalSize = target.transform.localScale;
        target.spriteName = spriteName;
        target.MakePixelPerfect();
        target.transform.localScale = originalSize;
    }
}
