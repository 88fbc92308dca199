/*
 * Plays a sprite frame sequence at mFPS frames per second, reversing at each end when isReverse is
 * set, and can pause between passes. Update first spends any pending pause and returns, and only
 * then advances frames from accumulated real time. After loopCount forward passes have ended and
 * reverseDelay is positive, it waits reverseDelay seconds. After a backward pass ends and
 * delayTime is positive, it waits delayTime seconds.
 */
using UnityEngine;

public class MPUISpriteAnimation : UISpriteAnimation
{
    /// <summary>
    /// True while Update is waiting out delayTime after a backward pass; no frames advance
    /// meanwhile.
    /// </summary>
    protected  bool isDelay;
    [HideInInspector][SerializeField]
    protected float delayTime;
    protected float mDelayDelta;
    /// <summary>
    /// 1 plays forward and -1 backward; only a wrap with isReverse set flips it.
    /// </summary>
    [HideInInspector][SerializeField]
    private int direction = 1;
    [HideInInspector][SerializeField]
    private bool isReverse;
    protected  bool isReverseDelay;
    [HideInInspector][SerializeField]
    protected float reverseDelay;
    protected float reverseDelayDelta;
    /// <summary>
    /// Number of forward-pass ends counted before a reverse delay starts; 1 pauses after every
    /// pass.
    /// </summary>
    [SerializeField]
    private int loopCount = 1;
    /// <summary>
    /// Forward-pass ends seen since the last reverse delay started.
    /// </summary>
    private int count;

    public float DelayTime
    {
        set { delayTime = value; }
    }

    public bool IsReverse
    {
        set { isReverse = value; }
    }

    public float ReverseDelayTime
    {
        set { reverseDelay = value; }
    }

    public int LoopCount
    {
        set { loopCount = value; }
    }

    //pixelPerfectでの描画を禁止する。
    public void DisablePixelPerfect()
    {
        // With mSnap false, Update never calls MakePixelPerfect after setting a frame.
        mSnap = false;
    }

    protected  override void Start()
    {
        direction = 1;
        isDelay = false;
        isReverseDelay = false;
        base.Start();
    }

    protected override void Update()
    {
        if (isReverseDelay)
        {
            // Accumulates real time until it exceeds reverseDelay, then clears the pause; every
            // Update during the pause returns without advancing a frame.
            reverseDelayDelta += RealTime.deltaTime;

            while (reverseDelay < reverseDelayDelta)
            {
                reverseDelayDelta = 0f;

                isReverseDelay = false;
            }
            return;
        }

        if (isDelay)
        {
            mDelayDelta += RealTime.deltaTime;

            while (delayTime < mDelayDelta)
            {
                mDelayDelta = 0f;

                isDelay = false;
            }
            return; 
        }

        if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && mFPS > 0)
        {
            // Each Update adds at most one second. Example: mFPS 10 gives rate 0.1, and mDelta
            // 0.25 runs the loop twice, advancing two frames and leaving 0.05.
            mDelta += Mathf.Min(1f, RealTime.deltaTime);
            float rate = 1f / mFPS;

            while (rate < mDelta)
            {
                mDelta = (rate > 0f) ? mDelta - rate : 0f;
                switch (direction)
                {
                    case 1:
                        if (++frameIndex >= mSpriteNames.Count)
                        {
                            if (isReverse == true)
                            {
                                direction = -1;
                                frameIndex = mSpriteNames.Count - 1;
                            }
                            else
                            {
                                frameIndex = 0;
                            }
                            mActive = mLoop;

                            // With reverseDelay positive, this Update ends at every forward wrap;
                            // the pause itself starts only when count reaches loopCount, so
                            // loopCount 3 pauses after every third pass.
                            if (reverseDelay > 0)
                            {
                                ++count;

                                if ( count >= loopCount)
                                {
                                    isReverseDelay = true;
                                    count = 0;
                                }
                                return;
                            }
                        }
                        break;

                    case -1:
                        if (--frameIndex < 0)
                        {
                            if (isReverse == true)
                            {
                                direction = 1;
                                frameIndex = 0;
                            }
                            else
                            {
                                frameIndex = mSpriteNames.Count - 1;
                            }
                            mActive = mLoop;

                            // delayTime is only checked here, at the end of a backward pass, so it
                            // has effect only once direction has become -1.
                            if (delayTime > 0)
                            {
                                isDelay = true;

                                return;
                            }
                        }
                        break;
                }
                // mActive is copied from mLoop at each wrap, so a non-looping animation stops
                // setting sprites once it wraps.
                if (mActive)
                {
                    mSprite.spriteName = mSpriteNames[frameIndex];
                    if (mSnap) mSprite.MakePixelPerfect();
                }
            }
        }
    }
}
