/*
 * Single-durability shield body whose live activated instances are tallied in the static
 * shildCount: Init counts an instance once, OnDestroy uncounts it, and RemoveShild clears the flag
 * so destruction no longer decrements.
 */
using UnityEngine;

public class Shild : MainBody
{
    /// <summary>
    /// Shared across all instances; never goes below 0 on destroy.
    /// </summary>
    public static int shildCount = 0;

    private bool isActivated = false;

    [SerializeField]
    private tk2dTextMesh _textDurability;
    [SerializeField]
    private Animation _animDamaged;

    public override int durability
    {
        get
        {
            return base.durability;
        }
        // Mirrors each new value into the durability text when one is assigned.
        set
        {
            base.durability = value;
            if (_textDurability != null)
            {
                _textDurability.text = durability.ToString();
            }
        }
    }

    public override void OnDestroy()
    {
        _textDurability = null;
        _animDamaged = null;

        if (isActivated)
        {
            isActivated = false;

            if (shildCount > 0)
            {
                shildCount--;
            }
        }

        base.OnDestroy();
    }

    public void RemoveShild()
    {
        isActivated = false;
    }

    public void ShowBreakShild()
    {
        _animDamaged.Play("Oni_Club");
    }

    public override void Init(Stage s, BaseHold b, bool isBisym = false)
    {
        base.Init(s, b, isBisym);

        durability = 1;

        if(!isActivated)
        {
            isActivated = true;
            shildCount++;
        }
    }
}
