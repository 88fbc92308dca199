/*
 * Keeps the board of a match-puzzle stage as a Unity component: a jagged grid of BaseHold cells,
 * at most 9 columns by 11 rows, plus shared sets of jewels and cells that other code fills while
 * pieces break. Cells can be found by coordinates, by a packed ID or by a world point. Awake
 * builds the judge, the slide constants and the bindings. The OnPrepare coroutine then waits for
 * the Flyweights pool, resets the board and sets started. Begin or MaptoolBegin follows.
 * Board-wide effects such as the bujang piece, boss clearing and the big hammer run from here, and
 * Jewel.readyCount stays above zero while their animations play.
 */
using DorroRa;
using DorroRa.Data;
using DorroRa.Service.Contents;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class Stage : MonoBehaviour
{
    [SerializeField]
    private Flyweights _flyweights;

    /// <summary>
    /// Looked up lazily by the scene object named "Flyweights" and cached. If that object is
    /// missing, an error is logged and null is returned, and the search runs again on the next
    /// access because the field stays null.
    /// </summary>
    public Flyweights flyweights
    {
        get
        {
            if (_flyweights == null)
            {
                GameObject obj = GameObject.Find("Flyweights");

                if (obj)
                {
                    _flyweights = obj.GetComponent<Flyweights>();
                }
                else
                {
                    Logger.LogError("can not Find Flyweights");
                }
            }

            return _flyweights;
        }
    }

    [SerializeField]
    protected StageControl _controls;
    public StageControl controls
    {
        get
        {
            return _controls;
        }
    }

    public Momo.InGameUIController InGameUI { get; private set; }

    [SerializeField]
    private AnimationCurve shockAnimationCurve;

    private IInput _input;

    /// <summary>
    /// Long-running per-stage processes. Setup and MaptoolSetup empty the list, and
    /// EnableIdleProcess appends an IdleProcess to it.
    /// </summary>
    private LinkedList<IPassive> _passives = new LinkedList<IPassive>();
        
    protected LinkedList<IEvent> _events = new LinkedList<IEvent>();

    [SerializeField]
    private Transform _anchor;
    public Transform anchor
    {
        get
        {
            return _anchor;
        }
    }

    [SerializeField]
    private HashSet<Jewel> _breakJewels = new HashSet<Jewel>();
    /// <summary>
    /// The getter returns the live set, not a copy, so callers add to and remove from the stage's
    /// own state. The same holds for the other HashSet properties below.
    /// </summary>
    public HashSet<Jewel> breakJewels
    {
        get
        {
            return _breakJewels;
        }
    }

    [SerializeField]
    private HashSet<BaseHold> _breakBaseHolds = new HashSet<BaseHold>();
    public HashSet<BaseHold> breakBaseHolds
    {
        get
        {
            return _breakBaseHolds;
        }
    }

    [SerializeField]
    private HashSet<BaseHold> _impacted = new HashSet<BaseHold>();
    public HashSet<BaseHold> impacted
    {
        get
        {
            return _impacted;
        }
    }

    [SerializeField]
    private HashSet<BaseHold> _pared = new HashSet<BaseHold>();
    public HashSet<BaseHold> pared
    {
        get
        {
            return _pared;
        }
    }

    [SerializeField]
    private HashSet<GameObject> _boundary = new HashSet<GameObject>();
    public HashSet<GameObject> boundary
    {
        get
        {
            return _boundary;
        }
    }

    [SerializeField]
    private HashSet<GameObject> _magicgloveArround = new HashSet<GameObject>();
    public HashSet<GameObject> magicgloveArround
    {
        get
        {
            return _magicgloveArround;
        }
    }

    [SerializeField]
    private HashSet<BaseHold> _breakMisteryBox = new HashSet<BaseHold>();
    public HashSet<BaseHold> breakMisteryBox
    {
        get
        {
            return _breakMisteryBox;
        }
    }

    [SerializeField]
    private GameObject[] _line = new GameObject[Stage.MAX_BASE_WIDTH];   

    public Judge judge
    {
        get
        {
            return _judge;
        }
    }

    /// <summary>
    /// Created in Awake with this stage as its owner, and set to null in OnDestroy.
    /// </summary>
    private Judge _judge;

    public BaseHold _baseholdPrefab;

    private BaseHold[][] _baseholds;

    public BaseHold[][] baseholds
    {
        get
        {
            return _baseholds;
        }
    }

    private GameObjectShaker _boardShaker;

    /// <summary>
    /// Unlike GetBaseHold, x is not range-checked here, so it must lie inside the grid once the
    /// grid exists. Before the grid is built the result is null.
    /// </summary>
    public BaseHold[] GetBaseHoldList(int x)
    {
        if (_baseholds != null)
        {
            return _baseholds[x];
        }

        return null;
    }

    /// <summary>
    /// Returns null both when the grid is not built yet and when x or y falls outside
    /// 0..MAX_BASE_WIDTH-1 or 0..MAX_BASE_HEIGHT-1. Each case logs an error unless noLog is true.
    /// </summary>
    public BaseHold GetBaseHold(int x, int y, bool noLog = false)
    {
        BaseHold retval = null;

        if (_baseholds != null)
        {
            if (0 <= x && x < MAX_BASE_WIDTH && 0 <= y && y < MAX_BASE_HEIGHT)
            {
                retval = _baseholds[x][y];
            }
            else
            {
                if (!noLog)
                {
                    Logger.LogError(string.Format("Basehold coordinate exceed valid range: [0, {0}] ~ [0, {1}]", MAX_BASE_WIDTH, MAX_BASE_HEIGHT));
                }
            }
        }
        else
        {
            if (!noLog)
            {
                Logger.LogError("Basehold wasn't initialized...");
            }
        }

        return retval;
    }

    /// <summary>
    /// The ID packs a cell as y * 1000 + x. For example, 5003 gives x = 3 and y = 5. This works
    /// because both grid sizes are below 1000. Out-of-range results are logged by GetBaseHold.
    /// </summary>
    public BaseHold BaseHoldByID(int idByCoord)
    {
        int x = idByCoord % 1000;
        int y = idByCoord / 1000;
        return GetBaseHold(x, y);
    }

    public BaseHold BaseHoldByCoord(BaseHold.Coord coord)
    {
        // noLog is true, so an off-grid coordinate quietly gives null. This lets callers probe
        // neighbours past the edge.
        return GetBaseHold(coord.X, coord.Y, true);
    }

    public BaseHold BaseHoldByWorldPosition(Vector3 worldPosition)
    {
        worldPosition.z = -10;

        // A 2D raycast with a zero direction reports the collider that overlaps the origin point.
        // The cell is whatever BaseHold sits on that collider's object, or null.
        RaycastHit2D raycastHit2d = Physics2D.Raycast(worldPosition, Vector2.zero);
        if (raycastHit2d.collider != null)
        {
            return raycastHit2d.collider.gameObject.GetComponent<BaseHold>();
        }

        return null;
    }

    /// <summary>
    /// Turning preview off queues one Fall, but only when nothing is waiting to break and no Fall
    /// is already queued. This keeps a second Fall from stacking.
    /// </summary>
    public bool preView
    {
        get
        {
            return _preView;
        }
        set
        {
            _preView = value;

            if (_preView == false)
            {
                if (!HasJewelsToBreak() && !HasEvent(typeof(Fall)))
                {
                    AddLast(new Fall(this, true));
                }
            }
        }
    }
    [SerializeField]
    private bool _preView = false;

    public HyperCategory breakHyperTurn
    {
        get;
        set;
    }

    public BaseHold _bujang;

    public bool strongStripesBall
    {
        get { return (_strongStripesBall); }
        set { _strongStripesBall = value; }
    }

    /// <summary>
    /// Static, so it is shared by every Stage instance. Setup and MaptoolSetup reset it to false.
    /// </summary>
    [SerializeField]
    private static bool _turnStart = false;

    private Action _turnStartAction;
    private Action _turnEndAction;
    private Action _bombStartAction;
    private Action _bombEndAction;
    private Action _conveyorAction;
    private Action _freezeSnowFlakeAction;
    private Action _multiplySnowFlakeAction;
    private Action _resetMagicPotAction;
    private Action _equipFireflyLightAction;

    /// <summary>
    /// Visits only map cells that hold a jewel. A null action does nothing. The grid must already
    /// be built, because _baseholds is read without a null check.
    /// </summary>
    public void ForEachJewel(Action<Jewel> action)
    {
        if (action != null)
        {
            for (int x = 0; x < _baseholds.Length; ++x)
            {
                for (int y = 0; y < _baseholds[x].Length; ++y)
                {
                    BaseHold baseHold = _baseholds[x][y];

                    if (baseHold != null &&
                        baseHold.isMap &&
                        baseHold.HasJewel())
                    {
                        action(baseHold.jewel);
                    }
                }
            }
        }
    }

    private bool _strongStripesBall = false;

    public void SetBujang()
    {
        // Clears any earlier bujang first, so at most one cell carries it at a time.
        RemoveBujang();

        List<BaseHold> normalBaseHolds = new List<BaseHold>();
        List<BaseHold> specialBaseHolds = new List<BaseHold>();
        List<BaseHold> chameleonBaseHolds = new List<BaseHold>();
        List<BaseHold> bombBaseHolds = new List<BaseHold>();

        for (int x = 0; x < _baseholds.Length; ++x)
        {
            for (int y = 0; y < _baseholds[x].Length; ++y)
            {
                // Only plain (Normal) cells are candidates. Within them, hyper pieces come
                // first, then plain or event or bomb-turn pieces, then chameleons, and bombs or
                // mystery pieces last. A random pick is made from the first non-empty group.
                if (_baseholds[x][y].baseState == BaseHoldState.Normal)
                {
                    BaseHold baseHold = _baseholds[x][y];

                    if (baseHold.HasJewel())
                    {
                        if (baseHold.IsHyper)
                        {
                            normalBaseHolds.Add(_baseholds[x][y]);
                        }
                        else
                        {
                            if (baseHold.jewel.equipment == Equipment.Chameleon)
                            {
                                chameleonBaseHolds.Add(_baseholds[x][y]);
                            }
                            else if (baseHold.jewel.equipment == Equipment.Bomb || baseHold.jewel.equipment == Equipment.Mistery)
                            {
                                bombBaseHolds.Add(_baseholds[x][y]);
                            }
                            else if (baseHold.jewel.equipment == Equipment.None || baseHold.jewel.equipment == Equipment.EventBlock || baseHold.jewel.equipment == Equipment.BombTurn)
                            {
                                specialBaseHolds.Add(_baseholds[x][y]);
                            }
                        }
                    }
                }
            }
        }

        if (normalBaseHolds.Count > 0)
        {
            _bujang = normalBaseHolds[UnityEngine.Random.Range(0, normalBaseHolds.Count)];
        }
        else if (specialBaseHolds.Count > 0)
        {
            _bujang = specialBaseHolds[UnityEngine.Random.Range(0, specialBaseHolds.Count)];
        }
        else if (chameleonBaseHolds.Count > 0)
        {
            _bujang = chameleonBaseHolds[UnityEngine.Random.Range(0, chameleonBaseHolds.Count)];
        }
        else if (bombBaseHolds.Count > 0)
        {
            _bujang = bombBaseHolds[UnityEngine.Random.Range(0, bombBaseHolds.Count)];
        }

        // The lists are local and dropped after this call, so clearing them only frees the
        // references early.
        normalBaseHolds.Clear();
        specialBaseHolds.Clear();
        chameleonBaseHolds.Clear();
        bombBaseHolds.Clear();

        // With no candidate found above, _bujang stays null and nothing is equipped.
        _bujang?.EquipBujang(Data.bujangTurn);
    }

    /// <summary>
    /// Calls RemoveBujang on the cell and forgets it. Calling this again, or with no bujang set,
    /// does nothing.
    /// </summary>
    public void RemoveBujang()
    {
        if (_bujang != null)
        {
            _bujang.RemoveBujang();
            _bujang = null;
        }
    }

    public void DevourNeighbor()
    {
        // Unity's implicit bool check also treats a destroyed component as false.
        if (_bujang)
        {
            _bujang.DevourNeighbor();
        }
    }

    private Boss _boss;
    public Boss boss
    {
        get
        {
            return _boss;
        }

        set
        {
            _boss = value;
        }
    }

    /// <summary>
    /// The weak point is shown only when a boss exists and no shield is active, that is, when
    /// Shild.shildCount is zero.
    /// </summary>
    public void InitBoss()
    {
        if (_boss != null && hasShild == false)
        {
            _boss.ShowWeakPoint(true);
        }
    }

    public void RemoveBoss()
    {
        if (_boss)
        {
            if (_boss.basehold)
            {
                _boss.basehold.RemoveBoss();
            }
        }
    }

    /// <summary>
    /// Always plays the boss clear animation. The delayed removal and the Fall are queued only
    /// while Jewel.readyCount is above zero. When it is zero, this call does neither.
    /// </summary>
    public void ClearBoss()
    {
        Logger.Log("CheckBoss");

        if (_boss != null)
        {
            _boss.AnimClear();
        }

        if (Jewel.readyCount > 0)
        {
            StartCoroutine(_delay(() =>
            {
                RemoveBoss();
                AddLast(new Fall(this, false));
            }));
        }
    }

    public void ShowBossWeakPoint()
    {
        if (_boss != null)
        {
            _boss.ShowWeakPoint(true);
        }
    }

    /// <summary>
    /// 보석 구조물 리스트
    /// </summary>
    private List<MultiBaseObject> _multiBaseObjects = new List<MultiBaseObject>();
    public void AddMultiBaseObject(MultiBaseObject multiBaseObject)
    {
        if (_multiBaseObjects != null)
        {
            _multiBaseObjects.Add(multiBaseObject);
        }
    }

    public void RemoveMultiBaseObject(MultiBaseObject multiBaseObject)
    {
        if (_multiBaseObjects != null)
        {
            _multiBaseObjects.Remove(multiBaseObject);
        }
    }

    /// <summary>
    /// True as soon as any one object reports clear. An empty or null list gives false.
    /// </summary>
    public bool CheckMultiBaseObjects()
    {
        if (_multiBaseObjects != null && _multiBaseObjects.Count > 0)
        {
            foreach (MultiBaseObject multiBaseObject in _multiBaseObjects)
            {
                if (multiBaseObject.CheckClear() == true)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Collects the cells of every cleared multi-cell object. If there is at least one,
    /// Jewel.readyCount is raised before the effect coroutine starts and lowered in its callback.
    /// This keeps the counter above zero for the whole sequence. The callback bangs every breakable
    /// map cell except BigHammer and DamagePoint cells, then removes the big hammers.
    /// </summary>
    public void ClearBigHammer()
    {
        if (_multiBaseObjects != null && _multiBaseObjects.Count > 0)
        {
            List<BaseHold> bigHammerList = new List<BaseHold>();

            foreach (MultiBaseObject multiBaseObject in _multiBaseObjects)
            {
                if (multiBaseObject.CheckClear() == true)
                {
                    bigHammerList.Add(multiBaseObject.basehold);
                }
            }

            if (bigHammerList.Count > 0)
            {
                Jewel.readyCount++;

                StartCoroutine(_animBigHammerEffect(() =>
                {
                    foreach (BaseHold baseHold in CollectBaseHold())
                    {
                        if (baseHold && baseHold.isBreakable && baseHold.fixtureCategory != FixtureCategory.BigHammer &&
                            baseHold.fixtureCategory != FixtureCategory.DamagePoint)
                        {
                            baseHold.Bang(display: true, rightAway: true);
                        }
                    }

                    foreach (BaseHold baseHold in bigHammerList)
                    {
                        if (baseHold)
                        {
                            baseHold.RemoveBigHammer();
                        }
                    }

                    bigHammerList.Clear();

                    Jewel.readyCount--;
                }));
            }
            else
            {
                bigHammerList.Clear();
            }
        }
    }

    IEnumerator _animBigHammerEffect(Action next)
    {
        yield return new WaitForSeconds(1f);

        // Taken from the Flyweights pool and handed back with Release at the end, after the
        // curtain is lifted.
        var go = (GameObject)flyweights.Acquire(Momo.PrefabNames.BigHammerEffect);

        Animation anim = go.GetComponent<Animation>();

        var explosion = go.transform.Find("Explosion");

        // The explosion child starts hidden, and _showBigHammerExplosion reveals it briefly during
        // the animation.
        if (explosion)
        {
            explosion.gameObject.SetActive(false);
        }

        // The effect is placed at the stage's own position, shifted 100 units along z.
        var p = transform.position;
        p.z -= 100;

        anim.transform.position = p;

        if (anim != null)
        {
            // The effect curtain fades in for the clip and is toggled off again after the object
            // is released.
            InGameUI.ToggleCurtain(eCurtainType.ForEffectFadeIn, true, 1.0f);
            anim.Play("BigHammerEffect");

            if (explosion)
            {
                StartCoroutine(_showBigHammerExplosion(explosion.gameObject));
            }

            // readyCount is held for the clip's length. The two waits add up to exactly one full
            // length (0.1 + 0.9).
            Jewel.readyCount++;
            yield return new WaitForSeconds(anim["BigHammerEffect"].length * 0.1f);
            yield return new WaitForSeconds(anim["BigHammerEffect"].length * 0.9f);
            Jewel.readyCount--;
        }

        flyweights.Release(go);
        InGameUI.ToggleCurtain(eCurtainType.ForEffectFadeIn, false, 1.0f);

        next?.Invoke();
    }

    /// <summary>
    /// The explosion appears 0.4 seconds after the clip starts and stays for 0.2 seconds. Both
    /// delays run in parallel with the clip.
    /// </summary>
    IEnumerator _showBigHammerExplosion(GameObject explosion)
    {
        yield return new WaitForSeconds(0.4f);

        explosion.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        explosion.gameObject.SetActive(false);

        yield return null;
    }

    public void RemoveChainLock(Category category)
    {
    }

    /// <summary>
    /// Reads a static counter, so it reflects shields across the whole scene. OnDestroy resets the
    /// counter to zero.
    /// </summary>
    public bool hasShild
    {
        get
        {
            return Shild.shildCount > 0;
        }
    }

    public bool hasArmor
    {
        get
        {
            return Armor.armorCount > 0;
        }
    }

    /// <summary>
    /// Negative values are clamped. For example, setting -1 stores 0, so repeated calls to
    /// SetEquipAvatarSkill stop at zero.
    /// </summary>
    public int hyperBangCount
    {
        get
        {
            return _hyperBangCount;
        }

        set
        {
            _hyperBangCount = value;
            _hyperBangCount = Mathf.Max(_hyperBangCount, 0);
        }
    }

    [SerializeField]
    private int _hyperBangCount = 0;

    public bool started { get; private set; }

    private bool _isPartyTime;

    public bool isPartyTime
    {
        get
        {
            return _isPartyTime;
        }

        set
        {
            _isPartyTime = value;
        }
    }

    private bool _isFinished;

    public bool isFinished
    {
        get
        {
            return _isFinished;
        }

        set
        {
            _isFinished = value;
        }
    }

    private bool _isRefreshed;

    public bool isRefreshed
    {
        get
        {
            return _isRefreshed;
        }
    }

    public void LogPassives()
    {
        foreach (var passive in _passives)
        {
            Logger.Log("[Stage/LogPassives]" + passive.GetType());
        }
    }

    public void LogEvent()
    {
        foreach (var generic in _events)
        {
            Logger.Log("[Stage/LogEvents]" + generic.GetType());
        }
        Logger.Log("[Stage/LogEvents]Input - " + _input.GetType());
    }

    /// <summary>
    /// Compares exact runtime types, so a passive of a derived type does not match its base type.
    /// </summary>
    public bool IsProgressPassive(Type type)
    {
        foreach (var passive in _passives)
        {
            if (type == passive.GetType())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True while any hyper piece remains on the board or the turn count is above zero.
    /// </summary>
    public bool HasRemain()
    {
        return HasHyper() || turn > 0;
    }

    /// <summary>
    /// Scans every cell, map or not, and assumes every cell is non-null. It stops at the first
    /// hyper piece found.
    /// </summary>
    public bool HasHyper()
    {
        for (int x = 0; x < _baseholds.Length; ++x)
        {
            for (int y = 0; y < _baseholds[x].Length; ++y)
            {
                if (_baseholds[x][y].IsHyper)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Like HasHyper, this does not filter by isMap, so jewels on non-map cells count too.
    /// </summary>
    public bool HasJewel()
    {
        for (int x = 0; x < _baseholds.Length; ++x)
        {
            for (int y = 0; y < _baseholds[x].Length; ++y)
            {
                if (_baseholds[x][y].HasJewel())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The judge is created first so that later steps can use it. _turn starts at -1 until turns
    /// are set, and _usedTurn is created later in OnPrepare.
    /// </summary>
    private void Awake()
    {
        _judge = new Judge(this);

        // SLIDE_CORRECT is the length from one cell centre to its diagonal neighbour, (65.96,
        // 38.315), divided by the vertical spacing: about 76.28 / 76.63 ≈ 0.995.
        SLIDE_CORRECT = Vector2.Distance(new Vector2(0, 0), new Vector2(BASE_DIS_X, BASE_DIS_Y_HALF)) / BASE_DIS_Y;
        SLIDE_DIS_X = BASE_DIS_X / UnityEngine.Mathf.Sqrt(5818.7607f);
        SLIDE_DIS_Y = BASE_DIS_Y_HALF / UnityEngine.Mathf.Sqrt(5818.7607f);

        LinkBindToNotiCenter();

        ContinueCount = 0;

        MissionFailInfoList.Clear();

        _turn = new SecInt(-1);

        OnAwake();

        // Read after OnAwake, so subclasses that override OnAwake still see the anchor's shaker
        // set here.
        _boardShaker = anchor.GetComponent<GameObjectShaker>();
    }

    /// <summary>
    /// Subclasses may override this. The achievement record is prepared only when
    /// MapInfoTool.instance is absent.
    /// </summary>
    protected virtual void OnAwake()
    {
        InGameUI = FindObjectOfType<Momo.InGameUIController>();

        if (null == InGameUI)
        {
            Logger.LogError("[Stage]Not found component <InGameUIController> in game scene");
        }

        if (!MapInfoTool.instance)
        {
            ReadyToAchievementRecord();
        }
    }

    public virtual void LinkBindToNotiCenter()
    {
        BindToNotiCenter();
        BindToNetworkEvent();
        LinkSoundEvent();
    }

    /// <summary>
    /// Leaves out entrance cells, empty cells, and jewels for which skipFunction returns true.
    /// Non-map cells are not excluded here.
    /// </summary>
    public List<Jewel> CollectJewels(Func<Jewel, bool> skipFunction = null)
    {
        List<Jewel> jewels = new List<Jewel>();

        for (int x = 0; x < _baseholds.Length; ++x)
        {
            for (int y = 0; y < _baseholds[x].Length; ++y)
            {
                if (_baseholds[x][y].isEntrance)
                {
                    continue;
                }

                if (!_baseholds[x][y].HasJewel())
                {
                    continue;
                }

                if (skipFunction != null && skipFunction(_baseholds[x][y].jewel))
                {
                    continue;
                }

                jewels.Add(_baseholds[x][y].jewel);
            }
        }

        return jewels;
    }

    /// <summary>
    /// Visits every cell, including non-map ones. The skip test runs before the action, and a null
    /// action only walks the grid.
    /// </summary>
    public void ForeachBaseHold(Action<BaseHold> action, Func<BaseHold, bool> skipFunction = null)
    {
        for (int x = 0; x < _baseholds.Length; ++x)
        {
            for (int y = 0; y < _baseholds[x].Length; ++y)
            {
                if (skipFunction != null && skipFunction(_baseholds[x][y]))
                {
                    continue;
                }

                if (action != null)
                {
                    action(_baseholds[x][y]);
                }
            }
        }
    }

    /// <summary>
    /// Only map cells are returned. skipFunction can drop further cells.
    /// </summary>
    public List<BaseHold> CollectBaseHold(Func<BaseHold, bool> skipFunction = null)
    {
        List<BaseHold> baseHolds = new List<BaseHold>();

        for (int x = 0; x < _baseholds.Length; ++x)
        {
            for (int y = 0; y < _baseholds[x].Length; ++y)
            {
                if (_baseholds[x][y].isMap)
                {
                    if (skipFunction != null && skipFunction(_baseholds[x][y]))
                    {
                        continue;
                    }

                    baseHolds.Add(_baseholds[x][y]);
                }
            }
        }

        return baseHolds;
    }

    /// <summary>
    /// lowPriorityList is cleared, then filled with every low-priority map cell before the skip
    /// test. A cell can therefore be in lowPriorityList even when skipFunction keeps it out of the
    /// returned list.
    /// </summary>
    public List<BaseHold> CollectBaseHold(ref List<BaseHold> lowPriorityList, Func<BaseHold, bool> skipFunction = null)
    {
        List<BaseHold> baseHolds = new List<BaseHold>();

        lowPriorityList.Clear();

        for (int x = 0; x < _baseholds.Length; ++x)
        {
            for (int y = 0; y < _baseholds[x].Length; ++y)
            {
                var baseHold = _baseholds[x][y];

                if (baseHold.isMap)
                {
                    if (baseHold.LowPriority)
                    {
                        lowPriorityList.Add(baseHold);
                    }

                    if (skipFunction != null && skipFunction(baseHold))
                    {
                        continue;
                    }

                    baseHolds.Add(baseHold);
                }
            }
        }

        return baseHolds;
    }

    /// <summary>
    /// Drops references and empties the collections. The static shield and armor counters are reset
    /// so that the next stage does not inherit them.
    /// </summary>
    private void OnDestroy()
    {
        _turn = null;
        _usedTurn = null;
        _flyweights = null;
        _controls = null;
        _line = null;
        _baseholdPrefab = null;
        _baseholds = null;
        _anchor = null;
        _judge = null;
        _turnStartAction = null;
        _turnEndAction = null;
        _bombStartAction = null;
        _bombEndAction = null;
        _conveyorAction = null;
        _freezeSnowFlakeAction = null;
        _multiplySnowFlakeAction = null;
        _resetMagicPotAction = null;
        _equipFireflyLightAction = null;
        useItemDelegate = null;
        _pickedJewels = null;
        _boss = null;
        Shild.shildCount = 0;
        Armor.armorCount = 0;

        if (_multiBaseObjects != null)
        {
            _multiBaseObjects.Clear();
            _multiBaseObjects = null;
        }

        if (_breakJewels != null)
        {
            _breakJewels.Clear();
            _breakJewels = null;
        }

        if (_breakBaseHolds != null)
        {
            _breakBaseHolds.Clear();
            _breakBaseHolds = null;
        }

        if (_impacted != null)
        {
            _impacted.Clear();
            _impacted = null;
        }

        if (_pared != null)
        {
            _pared.Clear();
            _pared = null;
        }

        if (_boundary != null)
        {
            _boundary.Clear();
            _boundary = null;
        }

        if (_magicgloveArround != null)
        {
            _magicgloveArround.Clear();
            _magicgloveArround = null;
        }

        if (_pairsForMatching != null)
        {
            _pairsForMatching.Clear();
            _pairsForMatching = null;
        }

        if (_sequenceForHint != null)
        {
            _sequenceForHint.Clear();
            _sequenceForHint = null;
        }

        if (_breakMisteryBox != null)
        {
            _breakMisteryBox.Clear();
            _breakMisteryBox = null;
        }
    }

    /// <summary>
    /// Meant to run as a coroutine. It polls each frame until the Flyweights pool has started, then
    /// resets the board and clears the picks. started becomes true only after all of this, so other
    /// code can wait on it.
    /// </summary>
    public IEnumerator OnPrepare()
    {
        while (!flyweights.started)
        {
            yield return null;
        }

        _usedTurn = new SecInt(0);

        {
            StageObject.NewStage(this);
        }
        {
            StageObject.NewStage(this);
        }

        ResetBaseHold();

        PickClear();

        started = true;
    }

    /// <summary>
    /// StopAllCoroutines cancels every coroutine started on this component, such as a pending boss
    /// removal, before the stage state is reset.
    /// </summary>
    private void Setup()
    {
        StopAllCoroutines();

        PlayStageBGM();

        _passives.Clear();

        SetupTransportSkill();

        Scoreboard.instance.SetBonusRate();

        _turnStart = false;

        _strongStripesBall = false;

        ResultNotification.Reset();
    }

    /// <summary>
    /// Input is turned off before Setup, so no touch acts on the board while it is being prepared.
    /// </summary>
    public void Begin()
    {
        inputEnabled = false;
        Setup();
    }

    /// <summary>
    /// Same reset as Setup, but it plays no BGM and sets up no transport skill.
    /// </summary>
    private void MaptoolSetup()
    {
        StopAllCoroutines();

        _passives.Clear();

        Scoreboard.instance.SetBonusRate();

        _turnStart = false;

        _strongStripesBall = false;

        ResultNotification.Reset();
    }

    /// <summary>
    /// The map-tool path adds an IdleProcess passive straight after setup.
    /// </summary>
    public void MaptoolBegin()
    {
        inputEnabled = false;
        MaptoolSetup();
        EnableIdleProcess();
    }

    public void EnableIdleProcess()
    {
        _passives.AddLast(new IdleProcess(this));
    }

    public void SetEquipCheerItem()
    {
    }

    /// <summary>
    /// Polls each frame until hyperBangCount reaches zero, then calls SetEquipItem.
    /// </summary>
    private IEnumerator _checkEquipItem()
    {
        while (hyperBangCount > 0)
        {
            yield return null;
        }

        SetEquipItem();
    }

    public void SetEquipItem()
    {
    }

    public void SetEquipAvatarSkill()
    {
        hyperBangCount--;
    }

    public bool SetRandAvatarSkill()
    {
        bool ret = false;

        return ret;
    }

    private HashSet<int> damagedBlockIdSetThisMatch = new HashSet<int>();

    private List<BaseHold> baseHoldListMoveJewels = new List<BaseHold>();

    private Dictionary<HyperCategory, int> _hyperBreakCount = new Dictionary<HyperCategory, int>();

    private List<IPassive> _passiveListToAddImmediately = new List<IPassive>();

    [SerializeField]
    private bool _makeHoneyTurn = true;

    public bool makeHoneyTurn
    {
        get
        {
            return _makeHoneyTurn;
        }

        set
        {
            _makeHoneyTurn = value;
        }
    }

    [SerializeField]
    private int _bombTime = 2;

    private List<BaseHold> HoneyCheck_normalBlock = new List<BaseHold>();

    private List<BaseHold> HoneyCheck_hyperBlock = new List<BaseHold>();

    private List<BaseHold> honeyBaseList = new List<BaseHold>();

    private List<BaseHold> honeyPotBaseList = new List<BaseHold>();

    private WaitForSeconds checkPeriodToResetTweener = new WaitForSeconds(1.0f);

    [SerializeField]
    private bool _inputEnabled = true;

    private List<int> acceptedBlockIdSet = new List<int>();

    private float _swapDuration = 0.2f;

    private ItemTypeInGame _selectedItem = ItemTypeInGame.None;

    private List<BaseHold> _pairsForMatching = new List<BaseHold>();

    private List<Jewel> _sequenceForHint = new List<Jewel>();

    private List<BaseHold> remainHyperBangList = new List<BaseHold>();

    private Momo.BlockMatchData matchCheckedData = new Momo.BlockMatchData();

    public BlockBenefit BlockBenefitData { get; set; } = new BlockBenefit();

    public List<FailMissionInfo> MissionFailInfoList = new List<FailMissionInfo>();

    private Dictionary<int, Queue<Category>> reservedBlockTable = new Dictionary<int, Queue<Category>>();

    private readonly float sineCurvePowerMin = 30f;
    private readonly float sineCurvePowerMax = 60f;
    private readonly float shootTime = 0.25f;

    private List<BaseHold> markerList = new List<BaseHold>();
    private Momo.Skill skill = new Momo.Skill();

    private readonly int maxComboSoundProgress = 8;

    private int makedRainbowBallCount = 0;
    private int hyperCombinationCount = 0;
    private int doubleRainbowBallCount = 0;
    private int usedBoosterCount = 0;
    private int usedStageItemCount = 0;
    private int removedBlockCount = 0;

    private int makedRainbowBallCountOnThisStage = 0;
    private int hyperCombinationCountOnThisStage = 0;
    private int doubleRainbowBallCountOnThisStage = 0;
    private int usedBoosterCountOnThisStage = 0;
    private int usedStageItemCountOnThisStage = 0;
    private int removedBlockCountOnThisStage = 0;
    private int removedStoneCountOnThisStage = 0;
    private int removedTornadoCountOnThisStage = 0;
    private int removedIceCountOnThisStage = 0;
    private int removedChainCountOnThisStage = 0;
    private int removedLavaCountOnThisStage = 0;

    private int remainsTurnOnCleared = 0;

    private int maxComboCount = 0;

    [SerializeField]
    private int _mapIndex = 1;

    private Coroutine tweenResetter;

    public bool enableNoti_turn = true;

    protected DorroRa.InGame.InGameStageData stageData = new DorroRa.InGame.InGameStageData();

    public const float DoubleClickBangInterval = 0.5f;

    [SerializeField]
    private Vector3 _touchBegan = default;
    public Camera BaseHoldCamera;

    private BaseHold _lastSelectedBaseHold;
    private Jewel _lastSelectedJewel;

    private bool _holded = false;

    private bool touchDraged = false;
    private const float SqrDragThreshold = 900;

    [SerializeField]
    private PickedJewels _pickedJewels;

    private float timeScaleRate = 1f;

    private float timeScale = 1f;

    public Action useItemDelegate;

    public int _lastPurchasedItemType;

    /// <summary>
    /// Computed once in Awake. Because they are static, every Stage shares them.
    /// </summary>
    public static float SLIDE_DIS_X;
    public static float SLIDE_DIS_Y;
    public static float SLIDE_CORRECT;

    public const float BASE_DIS_Y = 76.63f;
    public const float BASE_DIS_X = 65.96f;
    /// <summary>
    /// The half constants are exactly half of the full spacings: 76.63 / 2 = 38.315 and 65.96 / 2 =
    /// 32.98.
    /// </summary>
    public const float BASE_DIS_Y_HALF = 38.315f;
    public const float BASE_DIS_X_HALF = 32.98f;

    public const int MIN_MATCH = 3;

    /// <summary>
    /// These bound GetBaseHold's range check and size _line, so changing them changes the valid
    /// coordinate range.
    /// </summary>
    public const int MAX_BASE_HEIGHT = 11;
    public const int MAX_BASE_WIDTH = 9;

    public bool isSimulation = false;

    private int _lastStageFailCount = 0;

    public bool isRemainBlockBanging = false;

    private SecInt _usedTurn;
    private SecInt _turn;
    private bool _isBombed;
    private HyperCategory beforMatchedDataForHint;
    public bool ReserveContinueWithoutCost = false;
    private float _distributeTime;
    private eBoostCategory boostCategory;
    private eBoostType _boostType;
    public GameMode Mode;
}
