/*
 * Models one conveyor cell on a six-direction board. Each conveyor knows its BaseHold, the
 * direction jewels arrive from (prev) and leave toward (next), and an _opposite partner that ties
 * a path's open start to its open end. AddDirection links two cells by setting this cell's next
 * and the target's prev to the reverse direction. MoveJewel checks the whole chain with canMove
 * and then either jams or picks the jewel to pull in and runs _startMoving, which animates the
 * hold's jewel into place. While a move or stop runs, _isMoving blocks new moves and
 * Jewel.readyCount is raised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Conveyor : MonoBehaviour
{
    /// <summary>
    /// Set by Init; most methods dereference it.
    /// </summary>
    BaseHold    _basehold = null;
    [SerializeField]
    LPDirection _prev = LPDirection.None;
    [SerializeField]
    LPDirection _next = LPDirection.None;
    /// <summary>
    /// _prevJewel is the jewel conveyed onto the hold on the next move, _abandonedJewel the one
    /// shrunk and unloaded at a path's end, and _hiddenJewel the one waiting at an entrance.
    /// </summary>
    [SerializeField]
    Jewel       _prevJewel = null;
    [SerializeField]
    Jewel       _abandonedJewel = null;
    [SerializeField]
    Jewel       _hiddenJewel = null;
    /// <summary>
    /// Partner at the other open end of the path; the prev and next lookups follow it only when the
    /// link is mutual.
    /// </summary>
    [SerializeField]
    Conveyor    _opposite = null;
    [SerializeField]
    GameObject _cover = null;
    [SerializeField]
    GameObject _guide = null;

    public int index = 0;
    public int _anim = 0;
    public bool _canMove = false;
    public bool _alphaGapSet = false;
    public bool _isMoving = false;
    public bool _isClosed = false;

    public LPDirection  prev { get { return _prev; } set { if (_prev != value) { _prev = value; } } }
    public LPDirection  next { get { return _next; } set { if (_next != value) { _next = value; } } }

    void OnDestroy()
    {
        _basehold = null;
        _prevJewel = null;
        _abandonedJewel = null;
        _hiddenJewel = null;
        _opposite = null;
        _cover = null;
        _guide = null;
    }

    public void RemoveJewel()
    {
        // The pending jewel is only dropped, while abandoned and hidden jewels are unloaded here.
        _prevJewel = null;
        if (_abandonedJewel)
        {
            _abandonedJewel.Unload();
            _abandonedJewel = null;
        }
        if (_hiddenJewel)
        {
            _hiddenJewel.Unload();
            _hiddenJewel = null;
        }
    }

    public void SplitLicked()
    {
        Logger.LogWarning("[Conveyor]It needs to restore SplitLicked()");
    }

    /// <summary>
    /// Guide rotation per direction: South is 0° and each step round the hexagon adds 60°, for
    /// example NorthEast 120° and North 180°. None keeps zero.
    /// </summary>
    Vector3 GetEulerAngle(LPDirection dir)
    {
        Vector3 euler = Vector3.zero;

        switch (dir)
        {
            case LPDirection.North:     euler = new Vector3(0f,   0f, 180f); break;
            case LPDirection.NorthEast: euler = new Vector3(0f,   0f, 120f); break;
            case LPDirection.NorthWest: euler = new Vector3(0f,   0f, 240f); break;
            case LPDirection.South:     euler = new Vector3(0f,   0f,   0f); break;
            case LPDirection.SouthEast: euler = new Vector3(0f,   0f,  60f); break;
            case LPDirection.SouthWest: euler = new Vector3(0f,   0f, 300f); break;
        }

        return euler;
    }

    /// <summary>
    /// Resets links and jewels so the component can be reused; _opposite, index and _isMoving keep
    /// their values.
    /// </summary>
    public void Init(BaseHold basehold)
    {
        _basehold = basehold;
        _prev = LPDirection.None;
        _next = LPDirection.None;
        _alphaGapSet = false;
        RemoveJewel();
    }

    public void UpdateConveyor()
    {
        // A start cell (no prev) shows the cover and a guide toward next. An end cell (no next)
        // shows only the cover, and both of these fetch their partner from the hold. A middle cell
        // hides the cover, drops its partner and resets index. A cell with neither direction keeps
        // its current state.
        if (prev == LPDirection.None && next != LPDirection.None)
        {
            _cover.SetActive(true);
            _guide.SetActive(true);
            _guide.transform.localEulerAngles = GetEulerAngle(_next);
            _opposite = _basehold.GetOppositeCoveyor();
        }
        else if (prev != LPDirection.None && next == LPDirection.None)
        {
            _cover.SetActive(true);
            _guide.SetActive(false);
            _opposite = _basehold.GetOppositeCoveyor();
        }
        else if (prev != LPDirection.None && next != LPDirection.None)
        {
            _cover.SetActive(false);
            _guide.SetActive(true);
            _guide.transform.localEulerAngles = GetEulerAngle(_next);
            _opposite = null;
            index = 0;
        }

        UpdateAlphaGap();
    }

    public void UpdateAlphaGap()
    {
        Logger.LogWarning("[Conveyor]It needs to restore UpdateAlphaGap()");
    }

    /// <summary>
    /// Clears the partner's back link so the partner no longer resolves through this conveyor; this
    /// side's _opposite is kept.
    /// </summary>
    public void Remove()
    {
        RemoveJewel();
        if (_opposite != null)
        {
            _opposite._opposite = null;
        }
    }

    public void AddDirection(LPDirection dir)
    {
        BaseHold dirBasehold = null;
        Conveyor dirConveyor = null;

        if (_basehold == null)
        {
            Logger.LogError("Basehold is null.");
            return;
        }
        // Re-adding the current direction does nothing.
        if (dir == _next) { return; }

        if (_next != LPDirection.None)
        {
            dirBasehold = _basehold.GetDirection(_next);
        }

        // The target hold must carry a Conveyor child, inactive ones included; otherwise next
        // stays unchanged.
        dirBasehold = _basehold.GetDirection(dir);
        dirConveyor = dirBasehold ? dirBasehold.GetComponentInChildren<Conveyor>(true) : null;
        if (dirConveyor == null)
        {
            Logger.Log("Failed placing conveyor.");
            return;
        }

        next = dir;

        // The target's prev is the reverse direction. For example, linking this cell North makes
        // the northern cell's prev South, so its GetPrevBaseHold points back here.
        switch (dir)
        {
            case LPDirection.North:     dirConveyor.prev = LPDirection.South;       break;
            case LPDirection.NorthEast: dirConveyor.prev = LPDirection.SouthWest;   break;
            case LPDirection.NorthWest: dirConveyor.prev = LPDirection.SouthEast;   break;
            case LPDirection.South:     dirConveyor.prev = LPDirection.North;       break;
            case LPDirection.SouthEast: dirConveyor.prev = LPDirection.NorthWest;   break;
            case LPDirection.SouthWest: dirConveyor.prev = LPDirection.NorthEast;   break;
        }

        dirBasehold.CheckWhetherEditedOrNot();
    }

    public BaseHold GetPrevBaseHold()
    {
        BaseHold basehold = null;

        // With no prev, a path start falls back to its partner, but only if the partner points
        // back here; otherwise the result is null.
        if (prev != LPDirection.None)
        {
            basehold = _basehold.GetDirection(prev);
        }
        else if (_opposite != null &&
                 _opposite._opposite == this)
        {
            basehold = _opposite._basehold;
        }

        return basehold;
    }

    public BaseHold GetNextBaseHold()
    {
        BaseHold basehold = null;

        if (next != LPDirection.None)
        {
            basehold = _basehold.GetDirection(next);
        }
        else if (_opposite != null &&
                 _opposite._opposite == this)
        {
            basehold = _opposite._basehold;
        }

        return basehold;
    }


    /// <summary>
    /// Walks the chain backward through prev links and then forward through next links, and stops
    /// at a hold already visited so that loops end. Any hold not in the Normal state, this one
    /// included, blocks movement. A chain of fewer than two holds also returns false. For example,
    /// three linked Normal holds give true, but if the middle hold is not Normal the result is
    /// false.
    /// </summary>
    public bool canMove()
    {
        List<BaseHold> cellPath = new List<BaseHold>();
        cellPath.Add(_basehold);

        bool bBreak = false;
        // first, this------------------------
        if (_basehold.baseState != BaseHoldState.Normal)
        {
            bBreak = true;
        }
        BaseHold bh = null;

        if(!bBreak)
        {
            bh = GetPrevBaseHold();
            while (bh && !cellPath.Contains(bh))
            {
                if (bh.baseState != BaseHoldState.Normal)
                {
                    bBreak = true;
                    break;
                }
                cellPath.Add(bh);
                // Each hold in the chain must carry a Conveyor child; the walk follows that
                // conveyor's own link, including jumps to a partner at an open end.
                bh = bh.GetComponentInChildren<Conveyor>(true).GetPrevBaseHold();
            }
        }

        if (!bBreak)
        {
            bh = GetNextBaseHold();
            while (bh && !cellPath.Contains(bh))
            {
                if (bh.baseState != BaseHoldState.Normal)
                {
                    bBreak = true;
                    break;
                }
                cellPath.Add(bh);
                bh = bh.GetComponentInChildren<Conveyor>(true).GetNextBaseHold();
            }
        }
        // finally, clear cellpath
        bool result = cellPath.Count < 2 ? true : bBreak;
        cellPath.Clear();
        return !result;
    }

    /// <summary>
    /// Takes a pooled Jewel object and randomises it for this hold's platform. It is stored as a
    /// hidden jewel, then either unloaded by RemoveJewel or conveyed in on a later move.
    /// </summary>
    public Jewel GetRandomJewel()
    {
        GameObject goJewel = (GameObject)StageObject.flyweights.Acquire(Momo.PrefabNames.Jewel);
        Jewel jewel = goJewel.GetComponent<Jewel>();
        if(jewel)
        {
            jewel.SetRandomJewelForconveyor(_basehold._platform);
        }
        return jewel;
    }

    public void EquipRandomJewel()
    {
        _hiddenJewel = GetRandomJewel();
    }

    public void MoveJewel()
    {
        // A move or stop already running makes this call a no-op; a blocked chain jams instead of
        // moving.
        if (_isMoving)
        {
            return;
        }

        if (canMove() == false)
        {
            StartJamming();
            return;
        }

        // move
        BaseHold bh = GetPrevBaseHold();
        if (prev == LPDirection.None)
        {
            _prevJewel = _hiddenJewel;
            _abandonedJewel = null;
            if (bh != null)
            {
                _hiddenJewel = bh.jewel;
            }
            else
            {
                _hiddenJewel = GetRandomJewel();
            }
        }
        else
        {
            // Elsewhere the jewel comes from the previous hold; an end cell with no partner
            // abandons its current jewel.
            _prevJewel = bh.jewel;
            _hiddenJewel = null;
            if (next == LPDirection.None && _opposite == null)
            {
                _abandonedJewel = _basehold.jewel;
            }
            else
            {
                _abandonedJewel = null;
            }
        }

        StartMoving();
    }

    public BaseHold GetDirection(LPDirection dir)
    {
        return _basehold != null ?  _basehold.GetDirection(dir) : null;
    }

    /// <summary>
    /// Holds _isMoving and the ready counter for 0.9 s without moving anything.
    /// </summary>
    public void StopMoving()
    {
        StartCoroutine("_stopMoving");
    }

    IEnumerator _stopMoving()
    {
        _isMoving = true;
        Jewel.readyCount += 1;
        yield return new WaitForSeconds(0.9f);
        _isMoving = false;
        Jewel.readyCount -= 1;
    }

    public void StartMoving()
    {
        StartCoroutine("_startMoving");
    }

    /// <summary>
    /// Yields one frame, then conveys _prevJewel onto the hold and animates over 0.8 s in steps of
    /// 0.04 s (0.8 × 0.05).
    /// </summary>
    IEnumerator _startMoving()
    {
        _isMoving = true;
        Jewel.readyCount += 1;
        yield return null;

        float clippingPeriod = 0.8f;
        float updatePeriod = 0.05f;
        float deltaTime = (clippingPeriod) * (updatePeriod);

        float time = deltaTime;
        if (_prevJewel)
        {
            // Undoes the Hide(true) applied when this jewel was hidden at an entrance on the
            // previous move.
            _prevJewel.Hide(false);
        }
        _basehold.ConveyJewel(_prevJewel);

        // At an entrance the hidden jewel shrinks while the conveyed jewel grows from zero at the
        // platform. Afterwards the hidden one is reset to full size but kept hidden, ready to be
        // conveyed next time.
        if (_basehold.isConveyorEntrance)
        {
            // start bloom animation!!!(this : not _opposite)
            Vector3 deltaScale = updatePeriod * Vector3.one;
            if (_hiddenJewel)
            {
                _hiddenJewel.transform.localScale = Vector3.one;
            }
            if (_basehold.jewel)
            {
                _basehold.jewel.transform.position = _basehold._platform.position;
                _basehold.jewel.transform.localScale = Vector3.zero;
            }

            // Each step changes scale by 0.05. About nineteen steps cover most of the change, and
            // the assignments after the loop snap to the exact end values.
            while (time < clippingPeriod)
            {
                yield return new WaitForSeconds(deltaTime);
                time += deltaTime;

                if (_hiddenJewel)
                {
                    _hiddenJewel.transform.localScale -= deltaScale;
                }
                if (_basehold.jewel)
                {
                    _basehold.jewel.transform.localScale += deltaScale;
                }
            }

            if (_hiddenJewel)
            {
                _hiddenJewel.transform.localScale = Vector3.one;
                _hiddenJewel.Hide(true);
            }
            if (_basehold.jewel)
            {
                _basehold.jewel.transform.localScale = Vector3.one;
            }

            // end bloom animation!!
        }
        else
        {
            // Elsewhere the hold's jewel slides 5% of its starting offset to the platform per
            // step, and the abandoned jewel shrinks.
            Vector3 deltaPos = !_basehold.jewel ? Vector3.zero : updatePeriod * (_basehold._platform.position - _basehold.jewel.transform.position);
            Vector3 deltaScale = updatePeriod * Vector3.one;
            if (_basehold.jewel)
            {
                _basehold.jewel.transform.localScale = Vector3.one;
            }
            if (_abandonedJewel)
            {
                _abandonedJewel.transform.localScale = Vector3.one;
            }

            while (time < clippingPeriod)
            {
                yield return new WaitForSeconds(deltaTime);
                time += deltaTime;
                if (_basehold.jewel)
                {
                    _basehold.jewel.transform.position += deltaPos;
                }
                if (_abandonedJewel)
                {
                    _abandonedJewel.transform.localScale -= deltaScale;
                }
            }

            if (_basehold.jewel)
            {
                _basehold.jewel.transform.position = _basehold._platform.position;
            }
            if (_abandonedJewel)
            {
                _abandonedJewel.transform.localScale = Vector3.one;
            }
        }
        // The abandoned jewel is unloaded only here, after its shrink has played.
        _prevJewel = null;
        if (_abandonedJewel)
        {
            _abandonedJewel.Unload();
            _abandonedJewel = null;
        }
        _isMoving = false;
        Jewel.readyCount -= 1;
    }

    /// <summary>
    /// Marks the cell as moving and raises Jewel.readyCount only when the hold has a jewel. dir
    /// picks the x axis for diagonal next directions and the y axis otherwise. A hold with a
    /// fixture plays a smoke effect whether or not it has a jewel.
    /// </summary>
    public void StartJamming()
    {
        if (_basehold.jewel)
        {
            _isMoving = true;
            Jewel.readyCount += 1;
            Vector3 dir = Vector3.zero;
            switch (_next)
            {
                case LPDirection.NorthWest:
                case LPDirection.NorthEast:
                case LPDirection.SouthWest:
                case LPDirection.SouthEast:
                    dir = new Vector3(1f, 0f, 0f);
                    break;
                default:
                    dir = new Vector3(0f, 1f, 0f);
                    break;
            }

        }

        if (_basehold.fixtureCategory != FixtureCategory.None)
        {
            _basehold.AnimSmokeEffect();
        }
    }
}
