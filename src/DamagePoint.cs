/*
 * Stores a damage amount and up to three callbacks and forwards calls to them. SingleBang and
 * MultiBang pass the stored damage, and Highlight passes its flag. A forward does nothing while
 * its callback is unset, and OnDestroy clears all three.
 */
using System;
using UnityEngine;

public class DamagePoint : MonoBehaviour
{
    System.Action<int> _singleBang = null;
    System.Action<int> _multiBang = null;
    System.Action<bool> _highlight = null;

    protected int _damage = 1;

    public virtual void OnDestroy()
    {
        _singleBang = null;
        _multiBang = null;
        _highlight = null;
    }

    /// <summary>
    /// Both callbacks are replaced on every call, so omitting one clears it.
    /// </summary>
    public virtual void SetDamage(int damage, System.Action<int> singleBang = null, System.Action<int> multiBang = null)
    {
        _damage = damage;
        _singleBang = singleBang;
        _multiBang = multiBang;
    }

    public virtual void SetHighlight(System.Action<bool> hightlight)
    {
        _highlight = hightlight;
    }

    public virtual void SingleBang()
    {
        if (_singleBang != null)
        {
            _singleBang(_damage);
        }
    }

    public virtual void MultiBang()
    {
        if (_multiBang != null)
        {
            _multiBang(_damage);
        }
    }
    
    public virtual void Highlight(bool bShow)
    {
        if (_highlight != null)
        {
            _highlight(bShow);
        }
    }
}
