/*
 * Moves this object's local position along a chosen vector, scaled by an animation curve, for a
 * fixed time. AddShakeDirection takes its settings from a named preset or from the serialized
 * defaults and starts the countdown. Update then runs the countdown down each frame and writes the
 * offset. StopShaking ends the shake and puts the object back at the resting position that Start
 * captured.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class GameObjectShaker : MonoBehaviour
{
    #region Variables
    private Vector3 _originLocalPos;
    private float _currT = 0f;
    /// <summary>
    /// Holds the reciprocal of the active duration, so Update can turn the remaining time into 0..1
    /// progress with one multiplication; it is zero when the duration is nearly zero.
    /// </summary>
    private float maxTInv = 0f;
    private AnimationCurve _currCurve = null;
    private Vector3 direction;
    #endregion

    #region Serialized Fields
    /// <summary>
    /// The default curve rises to 1, swings to -1 and comes back to 0, so the object finishes at
    /// its starting point.
    /// </summary>
    [SerializeField]
    private AnimationCurve _shakeCurve = new AnimationCurve( new Keyframe( 0, 0 ), new Keyframe( 0.25f, 1 ), new Keyframe( 0.75f, -1 ), new Keyframe( 1, 0 ) );
    [SerializeField]
    private float _shakeTime = 0.5f;
    [SerializeField]
    private float _shakeAmount = 10;
    /// <summary>
    /// Only GetShakeRange reads this; the shake itself ignores it.
    /// </summary>
    [SerializeField]
    private int _shakeRange = 4;
    #endregion

    #region Inner Class Implementation
    [System.Serializable]
    private class ShakePreset
    {
        public string Name;
        public AnimationCurve ShakeCurve;
        public float ShakeTime;
        public float ShakeAmount;
        public int ShakeRange;
    }

    #endregion

    #region Serialized Fields
    [SerializeField]
    private List<ShakePreset> presets = new List<ShakePreset>();
    #endregion

    #region Public-Methods
    /// <summary>
    /// Returns the default range when the name is empty or when no preset's name matches exactly,
    /// with case counting.
    /// </summary>
    public int GetShakeRange( string presetName )
    {
        if ( presetName.IsNullOrEmpty() )
            return _shakeRange;

        ShakePreset preset = presets.Find( p => string.Equals( p.Name, presetName ) );
        if ( preset != null )
            return preset.ShakeRange;

        return _shakeRange;
    }

    /// <summary>
    /// Restarts the shake and replaces any shake already running. With a matching preset, dir is
    /// normalized first; otherwise dir is used as given, so its length also scales the offset.
    /// </summary>
    public void AddShakeDirection( Vector3 dir, string presetName = null, float? shakeAmountOverride = null )
    {
        ShakePreset preset = presets.Find( p => string.Equals( p.Name, presetName ) );
        if ( preset != null )
        {
            direction = dir.normalized * ( shakeAmountOverride == null ? preset.ShakeAmount : shakeAmountOverride.Value );
            if ( preset.ShakeTime.IsNearlyZero() )
                maxTInv = 0f;
            else
                maxTInv = 1f / preset.ShakeTime;
            _currT = preset.ShakeTime;
            _currCurve = preset.ShakeCurve;
        }
        else
        {
            direction = dir * ( shakeAmountOverride == null ? _shakeAmount : shakeAmountOverride.Value );
            if ( _shakeTime.IsNearlyZero() )
                maxTInv = 0f;
            else
                maxTInv = 1f / _shakeTime;
            _currT = _shakeTime;
            _currCurve = _shakeCurve;
        }
    }
    #endregion

    #region Monobehaviour-Methods
    void Start()
    {
        // This is the resting position that every shake is offset from and that StopShaking
        // returns to.
        _originLocalPos = transform.localPosition;
    }

    void OnDisable()
    {
        StopShaking();
    }

    public void StopShaking()
    {
        _currT = 0f;
        transform.localPosition = _originLocalPos;
    }

    void Update()
    {
        if ( _currT > 0f )
        {
            // Once _currT reaches zero, the last offset written stays in place.
            _currT -= Time.deltaTime;
            if ( _currCurve != null )
            {
                // Progress is 1 - remaining/duration. For example, with duration 0.5 (maxTInv 2)
                // and 0.375 s left, progress is 0.25, where the default curve peaks at 1, so the
                // full direction is applied. On the last frame _currT can go negative, which
                // pushes progress slightly past 1.
                float noise = _currCurve.Evaluate( 1f - ( _currT * maxTInv ) );
                transform.localPosition = _originLocalPos + ( direction * noise );
            }
        }
    }
    #endregion

}
