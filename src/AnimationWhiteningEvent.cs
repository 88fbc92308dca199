/*
 * Flashes a special-block sprite for the length of an animation curve. OnWhitening finds the
 * sprite under a named child, turns its brightness on and sets the start flag. Update then drives
 * the sprite's intensity from the curve each frame. Once the curve's last key time is reached,
 * Update turns brightness off and resets the timer and flag. OnEnable clears only the timer and
 * flag.
 */
using UnityEngine;

using static Momo.ConstantValues;

public class AnimationWhiteningEvent : MonoBehaviour
{
    public AnimationCurve curve;

    private bool isAnimStart = false;

    private UISprite whiteningSprite = null;

    private float fElapsedTime = 0f;

    //////////////////////////////////////////////////////////////////////////

    //블록 화이트닝 이벤트
    public void OnWhitening(string stAnimTargetName)
    {
        // A missing target child or a missing Special_block node returns early and leaves any run
        // in progress unchanged.
        Transform animTargetTransform = transform.Find(stAnimTargetName);
        if(animTargetTransform == null)
            return;

        Transform blockEffectTransform = animTargetTransform.Find("Special_block");
        if(blockEffectTransform == null)
            return;

        this.whiteningSprite = blockEffectTransform.GetComponent<UISprite>();
        this.whiteningSprite.mBright = true;
        this.isAnimStart = true;
    }

    void OnEnable()
    {
        this.fElapsedTime = 0f;
        this.isAnimStart = false;
    }

    void Update()
    {
        if (this.whiteningSprite == null)
            return;
        //플래그
        if (this.isAnimStart == false)
            return;

        this.fElapsedTime += Time.deltaTime;
        // Intensity is the curve value plus one, so a curve value of 0.5 at the elapsed time gives
        // 1.5. The final reset puts it back to 1.
        if (this.curve.LastKeyTime() > this.fElapsedTime)
            this.whiteningSprite.mIntensity = this.curve.Evaluate(this.fElapsedTime) + 1f;
        else
        {
            this.whiteningSprite.mBright = false;
            this.whiteningSprite.mIntensity = 1f;
            this.fElapsedTime = 0f;
            this.isAnimStart = false;
        }
    }
    
    //////////////////////////////////////////////////////////////////////////
}
