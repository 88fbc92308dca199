/*
 * Tracks a thief on a base hold by splitting it into bit-flag parts and reporting when every part
 * is done. SetThief equips parts by category, with ThiefC and ThiefF using a single part A.
 * Completion flows from Complete, which passes the current part to Completer, which removes that
 * bit from _main and calls CompleteAll once _main is empty; CompleteAll fires the external
 * callback once. SetInfo clears _completeAll, so SetThief assigns the completer after equipping.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Thief : MonoBehaviour
{
    /// <summary>
    /// Each part is one bit, so a set of parts is their sum or bitwise OR.
    /// </summary>
    public enum PartCategory
    {
        NONE    = 0,
        A       = 1 << 0,   // 1
        B       = 1 << 1,   // 2
        C       = 1 << 2,   // 4
        D       = 1 << 3,   // 8
        E       = 1 << 4,   // 16
        F       = 1 << 5,   // 32
        G       = 1 << 6,   // 64
        
        MIDDLE  = A + B + C + D + E + F + G,    // 127

        H       = 1 << 7,   // 128
        I       = 1 << 8,   // 256
        J       = 1 << 9,   // 512
        K       = 1 << 10,  // 1024
        L       = 1 << 11,  // 2048
        M       = 1 << 12,  // 4096
        N       = 1 << 13,  // 8192
        O       = 1 << 14,  // 16384
        P       = 1 << 15,  // 32768
        Q       = 1 << 16,  // 65536
        R       = 1 << 17,  // 131072
        S       = 1 << 18,  // 262144

        LARGE   = MIDDLE + H + I + J + K + L + M + N + O + P + Q + R + S // 524287
    }

    public BaseHold _basehold = null;
    /// <summary>
    /// Holds the thief sits on; RemoveAll asks each to remove this thief's category.
    /// </summary>
    public List<BaseHold> _list = new List<BaseHold>();
    public ThiefCategory _category = ThiefCategory.None;
    public int _anim = -1;

    /// <summary>
    /// _complete is per part and is called with _part; _completeAll is called once all parts are
    /// done.
    /// </summary>
    public System.Action<PartCategory> _complete;
    public System.Action _completeAll;

    /// <summary>
    /// Bits of parts not yet completed.
    /// </summary>
    public PartCategory _main;
    public PartCategory _part;

    void OnDestroy()
    {
        if (_list != null)
        {
            _list.Clear();
            _list = null;
        }

        _basehold = null;

        _complete = null;

        _completeAll = null;
    }

    /// <summary>
    /// The completer is stored last because EquipSmall goes through SetInfo, which resets
    /// _completeAll to null.
    /// </summary>
    public void SetThief(BaseHold basehold, ThiefCategory category, int anim, System.Action completer)
    {
        _basehold = basehold;
        _category = category;

        switch (_category)
        {
            case ThiefCategory.ThiefA:
                {
                    EquipLarge(anim);
                    break;
                }
            case ThiefCategory.ThiefB:
                {
                    EquipMiddle(anim);
                    break;
                }
            case ThiefCategory.ThiefC:
                {
                    EquipSmall(anim);
                    break;
                }
            case ThiefCategory.ThiefF:
                {
                    EquipSmall(anim);
                    break;
                }
        }

        _completeAll = completer;
    }
    
    public void EquipLarge(int anim)
    {
        Logger.LogWarning("[Thief]It needs to restore EquipLarge()");
    }

    public void EquipMiddle(int anim)
    {
        Logger.LogWarning("[Thief]It needs to restore EquipMiddle()");
    }

    /// <summary>
    /// Requires a base hold; clears previous holds, registers part A with Completer, then marks A
    /// as the only pending part, which must follow SetInfo because SetInfo resets _main to NONE.
    /// </summary>
    public void EquipSmall(int anim)
    {
        if (_basehold == null)
        {
            Logger.LogError("BaseHold is null!!!");
            return;
        }

        RemoveAll();

        SetInfo(PartCategory.A, anim, Completer);
        _main = PartCategory.A;
    }

    /// <summary>
    /// Unlike SetInfo, which only empties the list, this also removes the thief from each hold.
    /// </summary>
    public void RemoveAll()
    {
        if (_list != null)
        {
            foreach (BaseHold hold in _list)
            {
                if (hold != null)
                {
                    hold.RemoveThief(_category);
                }
            }

            _list.Clear();
        }
    }

    /// <summary>
    /// Maps a single-part flag to its bit position, for example C (4) to 2 and S (262144) to 18;
    /// combined values such as MIDDLE, and NONE, give 0.
    /// </summary>
    int GetFrame(PartCategory part)
    {
        int frame = 0;

        switch (part)
        {
            case PartCategory.A:
                {
                    frame = 0;
                    break;
                }
            case PartCategory.B:
                {
                    frame = 1;
                    break;
                }
            case PartCategory.C:
                {
                    frame = 2;
                    break;
                }
            case PartCategory.D:
                {
                    frame = 3;
                    break;
                }
            case PartCategory.E:
                {
                    frame = 4;
                    break;
                }
            case PartCategory.F:
                {
                    frame = 5;
                    break;
                }
            case PartCategory.G:
                {
                    frame = 6;
                    break;
                }
            case PartCategory.H:
                {
                    frame = 7;
                    break;
                }
            case PartCategory.I:
                {
                    frame = 8;
                    break;
                }
            case PartCategory.J:
                {
                    frame = 9;
                    break;
                }
            case PartCategory.K:
                {
                    frame = 10;
                    break;
                }
            case PartCategory.L:
                {
                    frame = 11;
                    break;
                }
            case PartCategory.M:
                {
                    frame = 12;
                    break;
                }
            case PartCategory.N:
                {
                    frame = 13;
                    break;
                }
            case PartCategory.O:
                {
                    frame = 14;
                    break;
                }
            case PartCategory.P:
                {
                    frame = 15;
                    break;
                }
            case PartCategory.Q:
                {
                    frame = 16;
                    break;
                }
            case PartCategory.R:
                {
                    frame = 17;
                    break;
                }
            case PartCategory.S:
                {
                    frame = 18;
                    break;
                }
        }

        return frame;
    }

    /// <summary>
    /// Resets per-part state: _main to NONE, the part and its callback set, and _completeAll
    /// cleared.
    /// </summary>
    void SetInfo(PartCategory part, int anim, System.Action<PartCategory> completer)
    {
        if (_list != null
            && _list.Count > 0)
        {
            _list.Clear();
        }

        _anim = anim;
        _main = PartCategory.NONE;
        _part = part;
        _complete = completer;
        _completeAll = null;
    }

    /// <summary>
    /// Ignores a part not in _main. Example: with _main = A (1), Completer(A) leaves 0 and triggers
    /// CompleteAll; a second call with A finds the bit gone and does nothing.
    /// </summary>
    void Completer(PartCategory part)
    {
        if ((_main & part) == part)
        {
            _main -= part;

            if (_main == PartCategory.NONE)
            {
                CompleteAll();
            }
        }
    }

    /// <summary>
    /// One-shot: the callback is cleared after use, so later calls do nothing until SetInfo sets it
    /// again.
    /// </summary>
    public void Complete()
    {
        if (_complete != null)
        {
            _complete(_part);
            _complete = null;
        }
    }

    /// <summary>
    /// Logs using _basehold.name, so a base hold must be set; the callback is cleared after one
    /// call.
    /// </summary>
    void CompleteAll()
    {
        Logger.Log("CompleteAll name = " + _basehold.name);

        if (_completeAll != null)
        {
            _completeAll();
            _completeAll = null;
        }
    }
}
