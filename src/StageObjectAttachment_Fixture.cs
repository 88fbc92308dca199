using UnityEngine;
using Momo;
using System;

/// <summary>
/// Fixture that takes a fixed number of hits before it breaks. While a break animation plays, it
/// turns itself on so that LateUpdate can finish the animation once.
/// </summary>
public class StageObjectAttachment_Fixture : StageObjectAttachment
{
    [SerializeField] // 아이템의 메인이미지(스프라이트)
    protected tk2dSprite _mainSprite = null;

    // 타입별, 또는 단계별로 설정되는 고유 이미지
    protected System.Func<int, string> onGetMainSpriteName = null;

    protected int mainSpriteSortingOrder = 0;
	private int _durability = 1;
	private bool _finishPending = false;

    protected string missionIconName = string.Empty; // 아바타일 경우 쓰일 이미지.

	// 이 아이템을 깨기 위해 필요한 타수
	protected int MAX_DURABILITY = 1;

    public int durability
    {
        get { return _durability; }
        set { _durability = value; }
    }

    protected override void OnAwake()
    {
        base.OnAwake();

		// 내구성
		MAX_DURABILITY = 1;

        missionIconName = string.Empty;
        onGetMainSpriteName = null;
        mainSpriteSortingOrder = 0;

        // 활성화 될 때마다 호출되어 시작 함수 역할을 하는 이 메소드를 제외하고는
        // update 계열 메소드는 일체 실행되지 않도록 해준다.
        base.enabled = false;
    }

	/// <summary>
	/// Setting durability to 1 first means the damage that follows breaks the fixture in one hit.
	/// </summary>
	public override void DamageAll()
	{
		durability = 1;
		base.DamageAll();
	}

    public override bool HideOnDamage()
    {
        return false;
    }

    public override void Damage()
    {
        OnReduceDurability();
    }

    public override void OnNeighborBlockBurst()
    {
        // 이웃블록이 터졌을 때
        OnReduceDurability();
    }

	public void SetMaxDurability()
	{
		durability = MAX_DURABILITY;
	}

    /// <summary>
    /// Durability can be set above the maximum, so greater-than-or-equal counts as full.
    /// </summary>
    public bool IsMaxDurability()
    {
        return durability >= MAX_DURABILITY;
    }

    public override void OnInitialize(GameObject stageObject, Action onCreateSuccessFunc = null)
    {
        base.OnInitialize(stageObject, onCreateSuccessFunc);

        this.StopAllCoroutines();

        // Starts at 1 instead of MAX_DURABILITY. Call SetMaxDurability to start from full.
        durability = 1;

        if (null == _mainSprite)
        {
            _mainSprite = this.gameObject.GetComponent<tk2dSprite>();
        }

        if (null != _mainSprite)
        {
            _mainSprite.transform.localPosition = Vector3.zero;
            _mainSprite.transform.localScale = Vector3.one;
            _mainSprite.transform.localRotation = Quaternion.identity;
        }

        // 배치되어 있을 때 조각의 형태를 보여줄지 여부는
        // 개별적으로 알아서 해라
        // 예) 목석 : 조각 배치시 보여지고
        //     마녀 : 조각 배치시 보여지지 않음
        ChangeShapeByCurrentDurability();

        Set();
    }

    public override void OnRemove()
    {
        base.OnRemove();
        // Shows the sprite again, since breaking the fixture hides it.
        _mainSprite.gameObject.SetActive(true);
    }

    public virtual void SetFlyTo()
    {
        if (null == _mainSprite)
        {
            _mainSprite = this.gameObject.GetComponent<tk2dSprite>();
        }

        _mainSprite.gameObject.SetActive(true);
        _mainSprite.SetAlpha(1f);

        if (!missionIconName.IsNullOrEmpty())
        {
            _mainSprite.SetSprite(missionIconName);
        }
        _mainSprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.Effect;;
    }

    public virtual void Set()
    {
        _mainSprite.SetAlpha(1f);
        _mainSprite.SortingOrder = mainSpriteSortingOrder;

        SaveDrawingOrders();
    }

    /// <summary>
    /// Returns false, and does nothing, when the fixture is already broken or an earlier hit is
    /// still being played out. This stops two hits from landing in the same play.
    /// </summary>
    protected virtual bool OnReduceDurability()
    {
        if (durability <= 0 || _paring == true)
        {
            return false;
        }

        durability -= 1;
        _paring = true;

        // Breaking hides the sprite. A hit that does not break it changes the sprite to the one
        // for the remaining durability.
        if (durability <= 0)
        {
            _mainSprite.gameObject.SetActive(false);
        }
        else
        {
            OnChangeShapeByCurrentDurability();
        }

        this.StopAllCoroutines();

        if (attachedSprites != null)
        {
            attachedSprites.ON();
        }

        // 정해진 다음 프레임부터 파괴 애니메이션 차례로 보여진다.
        _finishPending = true;
        this.enabled = true;

        return true;
    }

    public void ChangeShapeByCurrentDurability()
    {
        // 파괴됨
        if (durability <= 0)
        {
            _mainSprite.gameObject.SetActive(false);
            return;
        }

        {
            if (_linkedBaseHold != null)
            {
                if (_linkedBaseHold.jewel != null)
                {
                    _linkedBaseHold.jewel.Animator.LoopScalingOnSpecialBlock();
                }
            }
        }
        
        OnChangeShapeByCurrentDurability();
    }

    protected virtual void OnChangeShapeByCurrentDurability()
    {
        _mainSprite.gameObject.SetActive(true);

        if (onGetMainSpriteName != null)
        {
            _mainSprite.SetSprite(onGetMainSpriteName(durability));
        }
    }

    protected virtual void OnAfterPlayAnimation()
    {
        if (attachedSprites != null)
        {
            attachedSprites.OFF();
        }

        if (_mainSprite != null)
        {
            _mainSprite.transform.localPosition = Vector3.zero;
            _mainSprite.transform.localScale = Vector3.one;
            _mainSprite.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Runs while the fixture is enabled. Once paring of a hit ends, it resets the sprite
    /// once and then waits for the next hit.
    /// </summary>
    void LateUpdate()
    {
        // paring가 종료되면
        if (_finishPending && _paring != true)
        {
            // 마무리 처리를 한 후
            OnAfterPlayAnimation();
            // 다음 타격까지 대기한다.
            _finishPending = false;
        }
    }
}
