using System;
using System.Collections.Generic;
using UnityEngine;
using Momo;
using DorroRa.InGame;

/// <summary>
/// A board cell: it holds at most one jewel on its platform, the fixtures and tiles attached to it
/// (through StageObject's attachment table), its state flags and walls. UpdateMove is the board's
/// gravity: each frame it moves the jewel of this cell one step towards the cell below and, on an
/// entrance, creates the jewels that refill the column.
/// </summary>
public class BaseHold : StageObject
{
	/// <summary>Column (X) and row (Y) of a cell; fields, so callers can step them by ref.</summary>
	public struct Coord
	{
		public int X;
		public int Y;

		public Coord(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	// The mission targets, counted from the map and from the board.
	public static int jellyCount;
	public static int StoneCount;
	public static int IceCount;
	public static int ColorTileCount;

	// The spawner kinds of entrance (the wormhole entrance is a cell that swallows, not one that creates).
	const BaseHoldState SpawnerFilter = BaseHoldState.Entrance | BaseHoldState.BombEntrance | BaseHoldState.BaramEntrance | BaseHoldState.MisteryEntrance | BaseHoldState.ChameleonEntrance;

	[SerializeField]
	private int _x, _y;
	[SerializeField]
	private BaseHoldState _baseState = BaseHoldState.NotUsed;
	[SerializeField]
	private FixtureCategory _fixtureCategory = FixtureCategory.None;
	[SerializeField]
	private BaseHoldWall _wall = BaseHoldWall.None;
	[SerializeField]
	private int _entranceIndex = -1;

	/// <summary>The transform that parents the jewel of this cell.</summary>
	public Transform _platform;
	public ClippingState _clippingState = ClippingState.None;

	private Jewel _jewel;
	private bool _isOdd;
	private bool _isFixed = true;
	private bool _highlighted;
	private bool _checkedColorTile;
	private bool _specialBlockTargeted;
	private bool _targetBallTargeted;
	private BaseHoldMarker _marker;
	private Bujang _bujangObject;
	private GameObject _boundaryObject;
	private GameObject _clearBonusEffect;
	private bool _clickable = true;
	private bool _dimmed;
	private Dictionary<string, object> _drawing;

	public int posX { get { return _x; } }
	public int posY { get { return _y; } }
	public int IDbyCoord { get { return _x + _y * 1000; } }
	public bool isOdd { get { return _isOdd; } set { _isOdd = value; } }
	public bool isFixed { get { return _isFixed; } set { _isFixed = value; } }
	public int entranceIndex { get { return _entranceIndex; } set { _entranceIndex = value; } }
	public BaseHoldWall wall { get { return _wall; } set { _wall = value; } }
	public bool highlighted { get { return _highlighted; } set { _highlighted = value; } }
	public bool QuestionBoxOpen { get; set; }
	public bool momentAgoMakeHoney { get; set; }
	public bool CheckedColorTile { get { return _checkedColorTile; } set { _checkedColorTile = value; } }
	public bool SpecialBlockTargetedBlock { get { return _specialBlockTargeted; } set { _specialBlockTargeted = value; } }
	public bool TargetBallTargetedBlock { get { return _targetBallTargeted; } set { _targetBallTargeted = value; } }

	void Awake()
	{
		if (_platform == null)
			_platform = transform;
	}

	public void SetXY(int x, int y)
	{
		_x = x;
		_y = y;
	}

	public Coord GetCoord()
	{
		return new Coord(_x, _y);
	}

	public override string ToString()
	{
		return string.Format("BaseHold[{0},{1}]", _x, _y);
	}

	#region state
	public BaseHoldState baseState
	{
		get { return _baseState; }
		set { _baseState = value; }
	}

	public FixtureCategory fixtureCategory
	{
		get { return _fixtureCategory; }
		set { _fixtureCategory = value; }
	}

	bool Has(BaseHoldState flag)
	{
		return _baseState != BaseHoldState.None && (_baseState & flag) == flag;
	}

	/// <summary>A cell that takes part in the board (not NotUsed and not a spawner above it).</summary>
	public bool isMap
	{
		get { return _baseState != BaseHoldState.None && !Has(BaseHoldState.NotUsed) && !isEntrance; }
	}

	public bool isValid
	{
		get { return _x >= 0 && _x < Stage.MAX_BASE_WIDTH && _y >= 0 && _y < Stage.MAX_BASE_HEIGHT && !Has(BaseHoldState.NotUsed); }
	}

	public bool isEntrance
	{
		get { return _baseState != BaseHoldState.None && !Has(BaseHoldState.NotUsed) && (_baseState & SpawnerFilter) != 0; }
	}

	public bool isNormalEntrance
	{
		get { return isEntrance; }
	}

	/// <summary>The first cell of a conveyor belt (the belt has no cell before it).</summary>
	public bool isConveyorEntrance
	{
		get
		{
			if (!isMap)
				return false;
			var conveyor = GetComponentInChildren<Conveyor>(true);
			return conveyor != null && conveyor.GetPrevBaseHold() == null;
		}
	}

	// A jewel that falls into a wormhole exit comes out at the wormhole entrance of the same index.
	public bool isWormholeEntrance { get { return isMap && Has(BaseHoldState.WormholeEntrance); } }
	public bool isWormholeExit { get { return isMap && Has(BaseHoldState.WormholeExit); } }

	/// <summary>The fixture sits on the cell in place of a jewel.</summary>
	public bool isOccupiedByFixture
	{
		get
		{
			switch (_fixtureCategory)
			{
				case FixtureCategory.Stone:
				case FixtureCategory.HoneyPot:
				case FixtureCategory.HoneyBee:
				case FixtureCategory.Egg:
				case FixtureCategory.Boss:
				case FixtureCategory.Shild:
				case FixtureCategory.Armor:
				case FixtureCategory.DamagePoint:
				case FixtureCategory.BigHammer:
				case FixtureCategory.JewelryBottle:
				case FixtureCategory.Sponge:
					return true;
			}
			return false;
		}
	}

	/// <summary>The fixture holds the jewel in place (ice, chains, lava, snow).</summary>
	public bool isNotMovableByFixture
	{
		get
		{
			if (isOccupiedByFixture)
				return true;

			switch (_fixtureCategory)
			{
				case FixtureCategory.NormalPak:
				case FixtureCategory.RainbowPak:
				case FixtureCategory.Chain:
				case FixtureCategory.ChainLock:
				case FixtureCategory.BigChain:
				case FixtureCategory.Honey:
				case FixtureCategory.SnowFlake:
					return true;
			}
			return ContainObject(PrefabNames.Lock) || ContainObject(PrefabNames.LockChain);
		}
	}

	// A cell off the board (unused, or a spawner above it) takes no part in a swap either.
	public bool isNotSwapByFixture
	{
		get { return !isMap || isNotMovableByFixture; }
	}

	public bool isMovable
	{
		get { return isMap && !isNotMovableByFixture && !Has(BaseHoldState.MagicPot); }
	}

	public bool isSwapable
	{
		get { return isMap && _baseState != BaseHoldState.Empty && _jewel != null && !isNotSwapByFixture; }
	}

	public bool isMatchable
	{
		get { return isMap && _baseState != BaseHoldState.Empty && !isOccupiedByFixture && !Has(BaseHoldState.MagicPot); }
	}

	public bool isChangeable
	{
		get { return isMatchable && _jewel != null && _jewel.isChangeable && !isNotSwapByFixture; }
	}

	/// <summary>Something on the cell breaks when it is hit: a jewel or an attachment.</summary>
	public bool isBreakable
	{
		get { return isMap && (_jewel != null || HasAttachment); }
	}

	/// <summary>A hit reaches the jewel itself (no ice, chain or lava over it).</summary>
	public bool isJewelBreakable
	{
		get { return isMap && _jewel != null && !isNotMovableByFixture; }
	}

	public bool isItemBreakable
	{
		get { return isMap && (_jewel != null || HasAttachment) && _fixtureCategory != FixtureCategory.Boss && _fixtureCategory != FixtureCategory.BigHammer; }
	}

	/// <summary>A hit lands on an attachment of the cell rather than only on the jewel.</summary>
	public bool isDamagedFixture
	{
		get { return HasAttachment; }
	}

	public bool IsPared
	{
		get { return ContainObject(PrefabNames.Lock); }
	}

	/// <summary>Cells that targeting prefers last (cells whose jewel is held by a fixture).</summary>
	public bool LowPriority
	{
		get { return isNotMovableByFixture || (_jewel != null && _jewel.equipment != Equipment.None); }
	}

	public bool isEnableChangeToBoostItem
	{
		get { return isChangeable && _jewel.equipment == Equipment.None && !_jewel.IsHyper; }
	}

	public void RemoveFixtureState()
	{
		_fixtureCategory = FixtureCategory.None;
		if (Has(BaseHoldState.Fixture))
			_baseState = BaseHoldState.Normal;
	}

	public void InitBaseHoldState()
	{
		if (_baseState == BaseHoldState.Empty)
			_baseState = BaseHoldState.Normal;
		InitSpecialTargeted();
		_highlighted = false;
		QuestionBoxOpen = false;
	}

	public void InitSpecialTargeted()
	{
		_specialBlockTargeted = false;
		_targetBallTargeted = false;
	}

	public bool IsSpecialTargeted()
	{
		return _specialBlockTargeted || _targetBallTargeted;
	}

	public void UpdateBaseHoldInfo()
	{
		var up = GetDirection(LPDirection.North);
		_clippingState = !isMap ? ClippingState.Hiding : (up != null && up.isEntrance ? ClippingState.Clipping : ClippingState.None);
		var collider = GetComponent<Collider2D>();
		if (collider != null)
			collider.enabled = _clickable && isMap;
		if (_jewel != null)
			_jewel.UpdateClippingInfo();
	}

	public void CheckWhetherEditedOrNot()
	{
		if (_baseState == BaseHoldState.NotUsed && (_jewel != null || HasAttachment))
			_baseState = BaseHoldState.Normal;
		UpdateBaseHoldInfo();
	}

	public void SetEnableClick(bool enable)
	{
		_clickable = enable;
		var collider = GetComponent<Collider2D>();
		if (collider != null)
			collider.enabled = enable;
	}
	#endregion

	#region neighbours
	public BaseHold GetDirection(LPDirection dir)
	{
		int x = _x, y = _y;
		Stage.Coordinate(dir, ref x, ref y);
		return _stage == null ? null : _stage.GetBaseHold(x, y, true);
	}

	public BaseHold[] CollectNeighbors()
	{
		var neighbors = new BaseHold[6];
		for (int i = 0; i < 6; ++i)
			neighbors[i] = GetDirection((LPDirection)i);
		return neighbors;
	}

	public LPDirection GetNeighborDir(BaseHold other)
	{
		for (int i = 0; i < 6; ++i)
		{
			if (other != null && GetDirection((LPDirection)i) == other)
				return (LPDirection)i;
		}
		return LPDirection.None;
	}

	public bool IsNeighbor(BaseHold other)
	{
		return GetNeighborDir(other) != LPDirection.None;
	}

	static BaseHoldWall WallOf(LPDirection dir)
	{
		switch (dir)
		{
			case LPDirection.South: return BaseHoldWall.S;
			case LPDirection.North: return BaseHoldWall.N;
			case LPDirection.SouthEast: return BaseHoldWall.ES;
			case LPDirection.NorthEast: return BaseHoldWall.EN;
			case LPDirection.SouthWest: return BaseHoldWall.WS;
			case LPDirection.NorthWest: return BaseHoldWall.WN;
		}
		return BaseHoldWall.None;
	}

	/// <summary>A wall stands between this cell and the neighbour, on either side.</summary>
	public bool hasWall(BaseHold other)
	{
		if (other == null)
			return false;
		var dir = GetNeighborDir(other);
		if (dir == LPDirection.None)
			return false;
		var mine = WallOf(dir);
		var theirs = WallOf(Jewel.GetOpponent(dir));
		return (_wall & mine) != 0 || (other._wall & theirs) != 0;
	}

	/// <summary>Cells from the next one in dir to the board edge, stopping before a tornado (Baram).</summary>
	public IEnumerable<BaseHold> CollectExceptBaram(LPDirection dir)
	{
		var bh = GetDirection(dir);
		while (bh != null)
		{
			if (bh.IsBaram)
				yield break;
			if (bh.isMap)
				yield return bh;
			bh = bh.GetDirection(dir);
		}
	}

	/// <summary>The map cells of the whole line through this cell: one list each way.</summary>
	public void CollectLine(LPDirection dir, out List<BaseHold> line0, out List<BaseHold> line1)
	{
		line0 = new List<BaseHold>();
		line1 = new List<BaseHold>();
		for (var bh = GetDirection(dir); bh != null; bh = bh.GetDirection(dir))
			if (bh.isMap)
				line0.Add(bh);
		var back = Jewel.GetOpponent(dir);
		for (var bh = GetDirection(back); bh != null; bh = bh.GetDirection(back))
			if (bh.isMap)
				line1.Add(bh);
	}

	/// <summary>Queues the neighbours (and this cell with includeSelf) whose attachments feel the hit.</summary>
	public void CollectImpacted(bool includeSelf)
	{
		if (_stage == null)
			return;
		if (includeSelf && HasAttachment)
			_stage.impacted.Add(this);
		foreach (var n in CollectNeighbors())
		{
			if (n != null && n.isMap && n.HasAttachment && !hasWall(n))
				_stage.impacted.Add(n);
		}
	}

	public Conveyor GetOppositeCoveyor()
	{
		var mine = GetComponentInChildren<Conveyor>(true);
		return mine == null || _stage == null ? null : _stage.GetOppositeCoveyor(mine);
	}
	#endregion

	#region jewel slot
	public Jewel jewel
	{
		get { return _jewel; }
		set { _jewel = value; }
	}

	public bool HasJewel()
	{
		return _jewel != null;
	}

	public Category category
	{
		get { return _jewel != null ? _jewel.category : Category.None; }
	}

	public HyperCategory hyperCategory
	{
		get { return _jewel != null ? _jewel.hyperCategory : HyperCategory.Normal; }
	}

	public bool IsHyper { get { return _jewel != null && _jewel.IsHyper; } }
	public bool isRainbow { get { return _jewel != null && (_jewel.hyperCategory == HyperCategory.I || _jewel.hyperCategory == HyperCategory.P); } }
	public bool IsBaram { get { return _jewel != null && _jewel.equipment == Equipment.Baram; } }

	Jewel CreateJewel()
	{
		if (flyweights == null)
			return null;
		GameObject go = (GameObject)flyweights.Acquire(PrefabNames.Jewel);
		if (go == null)
			return null;
		go.SetActive(true);
		var j = go.GetComponent<Jewel>();
		j.Load(_x, _y);
		j.transform.localPosition = Vector3.zero;
		j.transform.localScale = Vector3.one;
		j.movement = Movement.None;
		j.Stop();
		return j;
	}

	public void AddJewel()
	{
		AddJewel(_stage != null ? _stage.GetRandomJewel() : Category.Random);
	}

	public void AddJewel(Category category)
	{
		var j = CreateJewel();
		if (j == null)
			return;
		j.category = category;
		j.UpdateClippingInfo();
	}

	public void AddRandomJewel(bool isJustStarted)
	{
		AddJewel(_stage.GetRandomJewel());
		if (_jewel != null)
			_jewel.EquipRandom(isJustStarted);
	}

	public void AddRandomJewelToConveyor()
	{
		var conveyor = GetComponentInChildren<Conveyor>(true);
		if (conveyor != null)
			conveyor.EquipRandomJewel();
	}

	/// <summary>Releases the jewel of this cell to the pool.</summary>
	public void UnloadJewel()
	{
		if (_jewel != null)
		{
			var j = _jewel;
			_jewel = null;
			j.Unload();
		}
	}

	/// <summary>Forgets the jewel without unloading it (it was taken by something else).</summary>
	public void ClearJewel()
	{
		_jewel = null;
	}

	/// <summary>Swaps the jewels of two cells; with one side empty the jewel moves over.</summary>
	public void Exchange(BaseHold other)
	{
		if (other == null)
			return;
		if (_jewel != null && other._jewel != null)
		{
			_jewel.Exchange(other._jewel);
			_jewel.transform.localPosition = Vector3.zero;
			other._jewel.transform.localPosition = Vector3.zero;
		}
		else if (_jewel != null)
		{
			var j = _jewel;
			_jewel = null;
			j.SetBaseHold(other);
			j.transform.localPosition = Vector3.zero;
		}
		else if (other._jewel != null)
		{
			var j = other._jewel;
			other._jewel = null;
			j.SetBaseHold(this);
			j.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>A conveyor hands its jewel to this cell.</summary>
	public void ConveyJewel(Jewel j)
	{
		if (j == null)
			return;
		j.Convey(_x, _y);
		j.transform.localPosition = Vector3.zero;
	}

	public bool IsMatched()
	{
		if (_jewel == null || _stage == null)
			return false;
		return _stage.HasMatch(_jewel, _jewel.category);
	}
	#endregion

	#region gravity and refill
	/// <summary>The cell a jewel leaving this one falls into (a wormhole leads to its exit).</summary>
	BaseHold FallTarget()
	{
		if (isWormholeExit && _stage != null)
		{
			var entrance = _stage.GetWormHoleEntrance(_entranceIndex);
			if (entrance != null && entrance != this)
				return entrance;
		}
		var south = GetDirection(LPDirection.South);
		if (south != null && hasWall(south))
			return null;
		return south;
	}

	bool CanReceive(BaseHold target)
	{
		return target != null && target.isMovable && target._jewel == null;
	}

	/// <summary>
	/// An empty cell is fed from straight above when the column above it leads, through empty
	/// movable cells, to a jewel or an entrance.
	/// </summary>
	static bool IsFedFromAbove(BaseHold target)
	{
		var cur = target;
		for (int guard = 0; guard < Stage.MAX_BASE_HEIGHT; guard++)
		{
			var up = cur.GetDirection(LPDirection.North);
			if (up == null || up.hasWall(cur))
				return false;
			if (up.isEntrance)
				return true;
			if (!up.isMovable)
				return false;
			if (up._jewel != null)
				return true;
			cur = up;
		}
		return false;
	}

	/// <summary>Moves the jewel of this cell into target, keeping where it is on screen.</summary>
	void Transfer(BaseHold target, LPDirection dir)
	{
		var j = _jewel;
		Vector3 world = j.transform.position;
		_jewel = null;
		j.SetBaseHold(target);
		// Through a wormhole the jewel comes out one cell above its new cell.
		j.transform.localPosition = GetNeighborDir(target) == LPDirection.None
			? new Vector3(0f, Stage.BASE_DIS_Y, 0f)
			: target._platform.InverseTransformPoint(world);
		if (dir == LPDirection.South)
			j.Falling();
		else
			j.Sliding(dir);
		j.UpdateClippingInfo();
	}

	/// <summary>Starts the jewel of this cell falling or sliding if there is a way down.</summary>
	bool TryStartMove()
	{
		var target = FallTarget();
		if (CanReceive(target))
		{
			Transfer(target, LPDirection.South);
			return true;
		}

		// The straight way is blocked: slide into a lower diagonal cell that nothing above feeds.
		var dirs = UnityEngine.Random.Range(0, 2) == 0
			? new[] { LPDirection.SouthWest, LPDirection.SouthEast }
			: new[] { LPDirection.SouthEast, LPDirection.SouthWest };
		foreach (var dir in dirs)
		{
			var side = GetDirection(dir);
			if (CanReceive(side) && !hasWall(side) && !IsFedFromAbove(side))
			{
				Transfer(side, dir);
				return true;
			}
		}
		return false;
	}

	/// <summary>Makes a jewel that falls into the cell below; false when that cell can't take one.</summary>
	bool Spawn()
	{
		var target = FallTarget();
		if (!CanReceive(target))
			return false;

		Category color = _stage.GetReservedBlockColor(_x);
		if (color == Category.None)
			color = _stage.GetRandomJewel();

		var j = CreateJewel();
		if (j == null)
			return false;
		j.category = color;
		j.EquipRandom(this, color);
		if (j.equipment == Equipment.None)
			j.EquipRandom(false);
		Transfer(target, LPDirection.South);
		return true;
	}

	/// <summary>
	/// One frame of gravity for this cell: an entrance creates a jewel when the cell below is
	/// empty; a jewel on its way into this cell moves one step (and on arriving goes on down if it
	/// can, or lands); a resting jewel starts moving when a way down opens. Returns how many jewels
	/// of this cell are still moving (one made or sent down here counts: the cell below moves it from
	/// the next frame on).
	/// </summary>
	public int UpdateMove(float tick)
	{
		if (_stage == null)
			return 0;

		if (isEntrance)
			return _jewel == null && Spawn() ? 1 : 0;

		if (_jewel == null || _jewel.swapping)
			return 0;

		var j = _jewel;
		if (j.movement == Movement.None)
		{
			if (!isMovable || !TryStartMove())
				return 0;
			// The jewel now belongs to the cell below, which moves it from the next frame on.
			return 1;
		}

		if ((j.movement & Movement.Falling) == 0)
			return 1;

		Vector3 before = j.transform.localPosition;
		float speed = j.UpdateSpeed(tick);
		Vector3 after = j.GetDelta(speed * tick);
		bool arrived = before.sqrMagnitude <= 0.0001f
			|| (j.moveDirection == LPDirection.South ? after.y <= 0f : Vector3.Dot(after, before) <= 0f)
			|| j.moveDirection == LPDirection.None;

		if (!arrived)
		{
			j.transform.localPosition = after;
			return 1;
		}

		j.transform.localPosition = Vector3.zero;
		if (isMovable && TryStartMove())
			return 1;

		j.Stop();
		j.moveDirection = LPDirection.None;
		j.Arrived();
		j.UpdateClippingInfo();
		return 0;
	}
	#endregion

	#region bang and damage
	/// <summary>
	/// The logical hit of a cell: the fixture over the jewel takes it (unless forced), otherwise the
	/// jewel bangs. pIsSameColor and isEffect tell a hit by an item or effect from a match.
	/// </summary>
	public bool Bang(bool pIsSameColor = false, bool isEffect = false, bool isForceBang = false)
	{
		if (!isMap || _jewel == null)
			return false;

		if (isNotMovableByFixture && !isForceBang)
		{
			_stage.breakBaseHolds.Add(this);
			return false;
		}

		return _jewel.Bang(isEffect || isForceBang);
	}

	/// <summary>A hit that breaks the cell now: attachments first, then the jewel.</summary>
	public bool Bang(bool display, bool rightAway)
	{
		if (!isMap)
			return false;
		if (HasAttachment)
		{
			if (rightAway)
				DamageAllAttachment();
			else
				DamageAttachment();
		}
		if (_jewel == null || isNotMovableByFixture)
			return false;
		return _jewel.Bang(display);
	}

	public void NormalBang(bool useItem, bool record)
	{
		if (_jewel != null && isMap)
			_jewel.NormalBang(useItem, record);
	}

	/// <summary>Whether a burst goes on to the jewel of this cell.</summary>
	public bool CheckBurst(bool enableBurstHyper)
	{
		if (!isMap || _jewel == null)
			return false;
		if (isNotMovableByFixture)
			return false;
		if (_jewel.IsHyper && !enableBurstHyper)
			return false;
		return true;
	}

	/// <summary>A neighbour of this cell burst: the attachments react.</summary>
	public void Impact()
	{
		NotifiedNeighborBlockDamage();
	}

	public void ParePeripheral()
	{
		PareAttachment();
	}

	public void RemoveAllPeripherals()
	{
		foreach (var name in new[] { PrefabNames.Stone, PrefabNames.Block_Ice, PrefabNames.Block_Chain, PrefabNames.Lava,
			PrefabNames.Volcano, PrefabNames.Jelly, PrefabNames.Lock, PrefabNames.LockChain })
		{
			if (ContainObject(name))
				RemoveObject(name);
		}
		RemoveFixtureState();
	}

	public void BreakEventBlock()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnBlockBreaked, Category.None, IDbyCoord);
	}

	public void BreakEventContentsBlock()
	{
		NotiCenter.Instance.Notify(NotiCenter.eNotification.OnBlockBreaked, Category.None, IDbyCoord);
	}

	public void BreakNeighborLockChains()
	{
		foreach (var n in CollectNeighbors())
		{
			if (n == null)
				continue;
			var chain = n.GetObject<LockChain>(PrefabNames.LockChain);
			if (chain != null && n.ContainObject(PrefabNames.LockChain))
				chain.Break();
		}
	}

	public void BurstStar()
	{
		var star = ExistObject<Block_PlusStar>(PrefabNames.Block_PlusStar);
		if (star != null)
			star.OnBurst(_stage);
	}

	public void ShowHyperCombiParticle()
	{
		PlayMomoEffect(PrefabNames.Effect.eff_skill_blockbreak);
	}

	public void PlayGenerator()
	{
		var gen = ExistObject<Block_Generator>(PrefabNames.Generator);
		if (gen != null)
			gen.PlayUseEffect(this);
	}

	public void AnimSmokeEffect()
	{
		PlayMomoEffect(PrefabNames.Effect.eff_block_normal);
	}

	/// <summary>The party-time pick of this cell: the selection effect stays until stopped.</summary>
	public void PlayClearBonusEffect()
	{
		StopClearBonusEffect();
		_clearBonusEffect = _stage.CreateFlyweightObject(PrefabNames.Effect.eff_clear_select, transform.position);
	}

	public void StopClearBonusEffect()
	{
		if (_clearBonusEffect != null)
			ReleaseFlyweightObject(_clearBonusEffect);
		_clearBonusEffect = null;
	}
	#endregion

	#region gimmicks
	T EquipFixture<T>(string prefab, FixtureCategory fixture, int? durability, bool occupies) where T : StageObjectAttachment
	{
		var attach = GetObject<T>(prefab);
		if (attach == null)
			return null;
		attach.transform.parent = transform;
		attach.transform.localPosition = Vector3.zero;
		var f = attach as StageObjectAttachment_Fixture;
		if (f != null)
		{
			if (durability.HasValue)
				f.durability = durability.Value;
			else
				f.SetMaxDurability();
			f.ChangeShapeByCurrentDurability();
		}
		_fixtureCategory = fixture;
		if (occupies)
		{
			UnloadJewel();
			_baseState = BaseHoldState.Fixture;
		}
		else if (_baseState == BaseHoldState.Empty || _baseState == BaseHoldState.NotUsed)
		{
			_baseState = BaseHoldState.Normal;
		}
		return attach;
	}

	void DestroyFixture(string prefab, FixtureCategory fixture)
	{
		RemoveObject(prefab);
		if (_fixtureCategory == fixture)
			RemoveFixtureState();
	}

	public Stone EquipStone(int? durability = null)
	{
		return EquipFixture<Stone>(PrefabNames.Stone, FixtureCategory.Stone, durability, true);
	}

	public void DestroyStone()
	{
		DestroyFixture(PrefabNames.Stone, FixtureCategory.Stone);
	}

	public Block_Ice EquipPak(int? durability = null)
	{
		return EquipFixture<Block_Ice>(PrefabNames.Block_Ice, FixtureCategory.NormalPak, durability, false);
	}

	public void DestroyPak()
	{
		DestroyFixture(PrefabNames.Block_Ice, FixtureCategory.NormalPak);
	}

	public void RemovePak()
	{
		DestroyPak();
	}

	public Block_Chain EquipChain(int? durability = null)
	{
		return EquipFixture<Block_Chain>(PrefabNames.Block_Chain, FixtureCategory.Chain, durability, false);
	}

	public void DestroyChain()
	{
		DestroyFixture(PrefabNames.Block_Chain, FixtureCategory.Chain);
	}

	public Lava EquipLava()
	{
		return EquipFixture<Lava>(PrefabNames.Lava, FixtureCategory.Honey, null, false);
	}

	public void DestroyLava()
	{
		DestroyFixture(PrefabNames.Lava, FixtureCategory.Honey);
	}

	/// <summary>Lava spreads onto this cell, then next runs.</summary>
	public void IncreaseLava(Action next)
	{
		if (!ContainObject(PrefabNames.Lava))
		{
			EquipLava();
			momentAgoMakeHoney = true;
		}
		if (next != null)
			next();
	}

	public void EquipHoneyPot()
	{
		var volcano = GetObject(PrefabNames.Volcano);
		if (volcano == null)
			return;
		volcano.transform.parent = transform;
		volcano.transform.localPosition = Vector3.zero;
		UnloadJewel();
		_fixtureCategory = FixtureCategory.HoneyPot;
		_baseState = BaseHoldState.Fixture;
	}

	public void DestroyHoneyPot()
	{
		DestroyFixture(PrefabNames.Volcano, FixtureCategory.HoneyPot);
	}

	public Jelly EquipJelly(int? durability = null)
	{
		var jelly = GetObject<Jelly>(PrefabNames.Jelly);
		if (jelly == null)
			return null;
		jelly.transform.parent = transform;
		jelly.transform.localPosition = Vector3.zero;
		if (durability.HasValue)
			jelly.durability = durability.Value;
		jelly.ChangeShapeByCurrentDurability();
		if (_baseState == BaseHoldState.Empty || _baseState == BaseHoldState.NotUsed)
			_baseState = BaseHoldState.Normal;
		return jelly;
	}

	public void DestroyJelly()
	{
		RemoveObject(PrefabNames.Jelly);
	}

	public void EquipSponge()
	{
		UnloadJewel();
		_fixtureCategory = FixtureCategory.Sponge;
		_baseState = BaseHoldState.Fixture;
	}

	/// <summary>A map cell with nothing on it (filled by the first fall).</summary>
	public void EquipEmpty()
	{
		UnloadJewel();
		RemoveAllPeripherals();
		_baseState = BaseHoldState.Empty;
	}

	/// <summary>Takes the cell out of the board.</summary>
	public void EquipNotUsed()
	{
		UnloadJewel();
		RemoveAllPeripherals();
		_baseState = BaseHoldState.NotUsed;
	}

	public void EquipDamagePoint(MultiBaseObject owner)
	{
		var point = GetObject(PrefabNames.DamagePoint);
		if (point != null)
		{
			point.transform.parent = transform;
			point.transform.localPosition = Vector3.zero;
		}
		UnloadJewel();
		_fixtureCategory = FixtureCategory.DamagePoint;
		_baseState = BaseHoldState.Fixture;
	}

	public void EquipJewelry()
	{
		var jewelry = GetObject<Jewelry>(PrefabNames.Jewelry);
		if (jewelry != null)
		{
			jewelry.transform.parent = transform;
			jewelry.transform.localPosition = Vector3.zero;
		}
	}

	public void EquipJewelryState()
	{
		UnloadJewel();
		_fixtureCategory = FixtureCategory.JewelryBottle;
		_baseState = BaseHoldState.Fixture;
	}

	public void EquipBlock_PlusStar()
	{
		var star = GetObject<Block_PlusStar>(PrefabNames.Block_PlusStar);
		if (star != null)
		{
			star.transform.parent = transform;
			star.transform.localPosition = Vector3.zero;
			star.Appear();
		}
	}

	public void EquipBujang(int turn)
	{
		if (_bujangObject == null)
			_bujangObject = GetComponentInChildren<Bujang>(true);
		if (_bujangObject == null)
			_bujangObject = gameObject.AddComponent<Bujang>();
		_bujangObject.SetInfo(this, turn);
	}

	public void RemoveBujang()
	{
		if (_bujangObject != null)
			_bujangObject.SetInfo(null, 0);
		_bujangObject = null;
	}

	public void DevourNeighbor()
	{
		if (_bujangObject != null)
			_bujangObject.DevourNeighbor();
	}

	/// <summary>One turn of the devourer passes; true when its count has run out.</summary>
	public bool RemoveTurn()
	{
		if (_bujangObject == null)
			return false;
		_bujangObject.RemoveTurn();
		return _bujangObject.leftTurn <= 0;
	}

	public void BujangTarget(Action next)
	{
		if (_bujangObject != null)
			_bujangObject.BujangTarget(next);
		else if (next != null)
			next();
	}

	public void RemoveBoss()
	{
		RemoveFixtureState();
	}

	public void RemoveBigHammer()
	{
		RemoveObject(PrefabNames.BigHammer);
		RemoveFixtureState();
	}

	public void RemoveThief(ThiefCategory category)
	{
		RemoveFixtureState();
	}

	public void RemoveSnowFlake()
	{
		if (_fixtureCategory == FixtureCategory.SnowFlake)
			RemoveFixtureState();
	}
	#endregion

	#region colour tiles
	public bool IsActiveColorTile
	{
		get { return ContainObject(PrefabNames.Block_ColorTile); }
	}

	/// <summary>A map cell that can still be painted (mission DrawingClear).</summary>
	public bool IsNeedDrawingColorTile
	{
		get { return isMap && _fixtureCategory != FixtureCategory.HoneyPot && _fixtureCategory != FixtureCategory.HoneyBee && !IsActiveColorTile; }
	}

	/// <summary>Paints this cell; the first paint counts for the DrawingClear mission.</summary>
	public void DrawingColorTile()
	{
		if (!isMap || IsActiveColorTile)
			return;
		var tile = GetObject<Block_ColorTile>(PrefabNames.Block_ColorTile);
		if (tile == null)
			return;
		tile.transform.parent = transform;
		tile.transform.localPosition = Vector3.zero;
		tile.Appear(true);
	}
	#endregion

	#region visuals
	public void ShowBaseHoldMarker(int addOrder = 0)
	{
		if (_marker == null)
		{
			var go = GetObject(PrefabNames.BaseholdMarker);
			if (go == null)
				return;
			_marker = go.GetComponent<BaseHoldMarker>();
			if (_marker == null)
				return;
		}
		_marker.gameObject.SetActive(true);
		_marker.Show(transform.position, ConstantValues.SpriteSortingOrder.Curtain + addOrder);
	}

	public void HideBaseHoldMark(float time = 0f)
	{
		if (_marker == null)
			return;
		var marker = _marker;
		_marker = null;
		Action release = () => RemoveObject(PrefabNames.BaseholdMarker);
		if (time > 0f && marker.gameObject.activeSelf)
			marker.Hide(time, release);
		else
			release();
	}

	public void SetJewelSpriteDrawingOrderWithAttachments(int order, bool withAttachments = false)
	{
		if (_jewel != null)
			_jewel.SetSpriteOrder(order);
		if (withAttachments)
			InvokeActionToAttachments(a => a.AddDrawingOrders(order));
	}

	public void RevertDrawingOrderWithAttachment()
	{
		if (_jewel != null)
			_jewel.SetSpriteOrder(ConstantValues.SpriteSortingOrder.Block.BlockImage);
		InvokeActionToAttachments(a => a.RevertSpriteSortingOrders());
	}

	public void Dim(bool dim)
	{
		_dimmed = dim;
		if (_jewel != null && _jewel.sprite != null)
			_jewel.sprite.SetAlpha(dim ? 0.5f : 1f);
	}

	/// <summary>The tutorial cut-out: the cell (and its jewel) shows above the curtain.</summary>
	public void BlocksCutout(bool cutout, string detail = null)
	{
		if (cutout)
			SetJewelSpriteDrawingOrderWithAttachments(ConstantValues.SpriteSortingOrder.Curtain, true);
		else
			RevertDrawingOrderWithAttachment();
	}

	public void MakeBoundary()
	{
		if (!isMap || _stage == null || _stage.flyweights == null)
			return;
		_boundaryObject = _stage.CreateFlyweightObject(PrefabNames.BaseholdSelectionMark, transform.position);
		if (_boundaryObject != null)
			_stage.boundary.Add(_boundaryObject);
	}

	public void MakeMagicGloveSelect()
	{
		_highlighted = true;
		if (_stage == null)
			return;
		var go = _stage.CreateFlyweightObject(PrefabNames.BaseholdSelectionMark, transform.position);
		if (go != null)
			_stage.magicgloveArround.Add(go);
	}
	#endregion

	#region read / write
	/// <summary>
	/// The map dict of a cell: "x", "y", "state" (BaseHoldState name), "fixture" (FixtureCategory
	/// name), "stone"/"jellyPak"/"chain" (durability), "jelly" (durability), "lava", "honeyPot",
	/// "drawing" (colour tile), "wall" (BaseHoldWall flags), "index" (wormhole), and "jewel" (the
	/// jewel's own dict, Jewel.Write).
	/// </summary>
	public void Read(Dictionary<string, object> dict)
	{
		object v;
		if (dict.TryGetValue("state", out v) && v is string)
		{
			var state = EnumHelper.Parse(typeof(BaseHoldState), (string)v);
			_baseState = state is BaseHoldState ? (BaseHoldState)state : BaseHoldState.Normal;
		}
		else
		{
			_baseState = BaseHoldState.Normal;
		}

		if (dict.TryGetValue("wall", out v))
			_wall = (BaseHoldWall)Convert.ToInt32(v);
		if (dict.TryGetValue("index", out v))
			_entranceIndex = Convert.ToInt32(v);

		var state0 = _baseState;
		if (dict.TryGetValue("jewel", out v) && v is Dictionary<string, object>)
		{
			AddJewel(Category.Random);
			if (_jewel != null)
				_jewel.Read((Dictionary<string, object>)v);
		}

		if (dict.TryGetValue("stone", out v))
			EquipStone(Convert.ToInt32(v));
		if (dict.TryGetValue("jellyPak", out v))
			EquipPak(Convert.ToInt32(v));
		if (dict.TryGetValue("chain", out v))
			EquipChain(Convert.ToInt32(v));
		if (dict.TryGetValue("lava", out v))
			EquipLava();
		if (dict.TryGetValue("honeyPot", out v))
			EquipHoneyPot();
		if (dict.TryGetValue("jelly", out v))
			EquipJelly(Convert.ToInt32(v));
		if (dict.TryGetValue("drawing", out v))
			DrawingColorTile();

		if (dict.TryGetValue("fixture", out v) && v is string)
		{
			var f = EnumHelper.Parse(typeof(FixtureCategory), (string)v);
			if (f is FixtureCategory)
				_fixtureCategory = (FixtureCategory)f;
		}
		if (state0 == BaseHoldState.Fixture)
			_baseState = BaseHoldState.Fixture;
	}

	/// <summary>The map dict of this cell, or null for a cell outside the board; without includeNonFixed, a cell the tool left free keeps no block.</summary>
	public object Write(bool includeNonFixed)
	{
		if (_baseState == BaseHoldState.NotUsed || _baseState == BaseHoldState.None)
			return null;

		var dict = new Dictionary<string, object>();
		dict["x"] = (long)_x;
		dict["y"] = (long)_y;
		dict["state"] = _baseState.ToString();
		if (_fixtureCategory != FixtureCategory.None)
			dict["fixture"] = _fixtureCategory.ToString();
		if (_wall != BaseHoldWall.None)
			dict["wall"] = (long)_wall;
		if (_entranceIndex >= 0)
			dict["index"] = (long)_entranceIndex;

		var stone = ExistObject<Stone>(PrefabNames.Stone);
		if (stone != null)
			dict["stone"] = (long)stone.durability;
		var ice = ExistObject<Block_Ice>(PrefabNames.Block_Ice);
		if (ice != null)
			dict["jellyPak"] = (long)ice.durability;
		var chain = ExistObject<Block_Chain>(PrefabNames.Block_Chain);
		if (chain != null)
			dict["chain"] = (long)chain.durability;
		if (ContainObject(PrefabNames.Lava))
			dict["lava"] = true;
		if (ContainObject(PrefabNames.Volcano))
			dict["honeyPot"] = true;
		var jelly = ExistObject<Jelly>(PrefabNames.Jelly);
		if (jelly != null)
			dict["jelly"] = (long)jelly.durability;
		if (IsActiveColorTile)
			dict["drawing"] = true;
		if (_jewel != null && !isEntrance && (includeNonFixed || _isFixed))
			dict["jewel"] = _jewel.Write();
		return dict;
	}

	/// <summary>Empties the cell for the next map: jewel, attachments, flags.</summary>
	public void Unload()
	{
		HideBaseHoldMark();
		UnloadJewel();
		RemoveAllObject();
		_baseState = BaseHoldState.NotUsed;
		_fixtureCategory = FixtureCategory.None;
		_wall = BaseHoldWall.None;
		_entranceIndex = -1;
		_checkedColorTile = false;
		_highlighted = false;
		QuestionBoxOpen = false;
		momentAgoMakeHoney = false;
		InitSpecialTargeted();
		_bujangObject = null;
	}
	#endregion
}
