using UnityEngine;

using Momo;
using static Momo.ConstantValues;
using System;

/// <summary>
/// 매직포트에 대한 정보
/// </summary>
public class MagicPot : MonoBehaviour
{
	#region Memeber Variables

	public Animation _anim;

    public BaseHold _basehold;
    
    private MagicPotCategory _category;
    
    [SerializeField]
    private int _durability = 0;
    
    #endregion
    #region Properties
	/// <summary>
	/// 매직포트의 종류
	/// </summary>
    public MagicPotCategory category
    {
        get { return this._category; }
        set
        {
            this._category = value;
            this.UpdateSprite();
            // Changing the category also resets durability to 0.
            this.Reset();
        }
    }
    
    /// <summary>
    /// 매직포트의 내구도
    /// </summary>
    public int durability
    {
        get { return this._durability; }
        set
        {
            this._durability = value;
            this._durability = Mathf.Max(this._durability, 0);
            // Clamped to 0..5. SoakedInMagicPot resets at 4, so 5 can only be set from outside.
            this._durability = Mathf.Min(this._durability, 5);
            this.UpdateSprite();
        }
    }
    #endregion

	#region PublicMethods
	/// <summary>
	/// 매직포트가 제거될 때 가비지 컬렉터의 수거를 용이하기 위해 상태를 정리하는 소멸자 메서드
	/// </summary>
	public void OnDestroy()
	{
		this._basehold = null;
	}

	/// <summary>
	/// 매직포트의 초기화 메서드
	/// </summary>
	/// <param name="magicpotCategory"></param>
	/// <param name="basehold"></param>
	public void Init(MagicPotCategory magicpotCategory, BaseHold basehold)
    {
        // The field is set directly, skipping the setter. Reset then sets durability to 0.
        this._category = magicpotCategory;
        this._basehold = basehold;
        this.Reset();
    }

    /// <summary>
	/// 내구도를 초기화 시키는 메서드
	/// </summary>
	public void Reset()
    {
        this.durability = 0;
    }

    /// <summary>
    /// 스프라이트를 갱신하는 메서드
    /// </summary>
    public void UpdateSprite()
    {
    }

	/// <summary>
	/// 매직포트에 보석 소킹되는 메서드
	/// </summary>
	/// <param name="jewel"></param>
	public void SoakedInMagicPot(Jewel jewel)
    {
        if (jewel == null)
        {
            return;
        }

        // Null jewels and cupcakes leave durability and the animation untouched.
        if (jewel.IsCupCake)
        {    
            return;
        }
	        
        // 이것으로 강화보석을 생성.
        if (this.durability == 4)
        {
			// The fifth soak makes the jewel hyper. Four soaks take durability from 0 to 4, then
			// the fifth resets it to 0. An unlisted category still resets the count but equips
			// nothing.
			switch(this._category)
			{
				case MagicPotCategory.Flower:
					jewel.EquipHyper(HyperCategory.Five, false);
					break;
				case MagicPotCategory.Rainbow:
					jewel.EquipHyper(HyperCategory.I, false);
					break;
				case MagicPotCategory.Asc:
					jewel.EquipHyper(HyperCategory.FourAsc, false);
					break;
				case MagicPotCategory.Dsc:
					jewel.EquipHyper(HyperCategory.FourDsc, false);
					break;
				case MagicPotCategory.Vrt:
					jewel.EquipHyper(HyperCategory.FourVrt, false);
					break;
				case MagicPotCategory.Random:
					jewel.EquipHyper(HyperCategory.Four, false);
					break;
            }

            this.AnimSmokeBlock();

            this.durability = 0;
        }
        else
        {
            this.AnimChangeBlock();

            this.durability += 1;
        }

	    // Starts only when idle, so rapid soaks do not restart the animation.
	    if (!this._anim.isPlaying)
	    {
	        this._anim.Play("magicpot_once");
	    }
    }

    /// <summary>
    /// 매직포트 블럭 등장 효과.
    /// </summary>
    public void AnimChangeBlock()
    {
        
    }

    /// <summary>
    /// 당첨된 보석 미스트 등장 효과.
    /// </summary>
    public void AnimSmokeBlock()
	{
        // null Check
        if(null == this._basehold)
        {
            return;
        }
        
        Logger.LogWarning("[MagicPot]It needs to restore AnimSmokeBlock()");
	}


    #endregion
}
