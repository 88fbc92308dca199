/*
 * Holds hue, saturation, brightness and contrast values and writes them to a Material's _Hue,
 * _Saturation, _Brightness and _Contrast floats. SetHSBC only stores the values unless
 * isAutoUpdate is true; otherwise UpdateHSBC must be called to push them.
 */
using UnityEngine;

public class HSBCHandler
{
    /// <summary>
    /// mHue starts at 0, and the other three start at 0.5.
    /// </summary>
    public float mHue, mSaturation = 0.5f, mBrightness = 0.5f, mContrast = 0.5f;
    public Material mMaterial;
    public HSBCHandler() { }
    public HSBCHandler(Material material)
    {
        mMaterial = material;
    }

    public void SetHSBC(float hue, float saturation, float brightness, float contrast, bool isAutoUpdate = false)
    {
        mHue = hue;
        mSaturation = saturation;
        mBrightness = brightness;
        mContrast = contrast;
        if (isAutoUpdate)
        {
            UpdateHSBC();
        }
    }

    public void UpdateHSBC()
    {
        // A null mMaterial makes this throw.
        mMaterial.SetFloat("_Hue", mHue);
        mMaterial.SetFloat("_Saturation", mSaturation);
        mMaterial.SetFloat("_Brightness", mBrightness);
        mMaterial.SetFloat("_Contrast", mContrast);
    }
}
