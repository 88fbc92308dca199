/*
 * Armor is a MainBody piece that soaks up hits before the base behavior runs. Init gives it one
 * point of durability, highlights its base hold and counts it once in the static armorCount.
 * SingleBang and MultiBang spend that point first, and only a later bang reaches the base method.
 * The durability setter copies each change into the optional text mesh. Boss.TakeDamage reports
 * damage only while armorCount is zero, so this counter gates boss damage.
 */
using DelegateImpl;
using Momo.GamePlay.ObjectCreator;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Armor : MainBody
{
    public static int     armorCount;
    private bool isActivated = false;

    [SerializeField]
    private tk2dTextMesh _textDurability;

    [SerializeField]
    private GameObject _damageEffect;

    public override int durability
    {
        get { return base.durability; }
        set
        {
            // Skipping equal values leaves the text mesh untouched when nothing changed.
            if (durability == value)
                return;

            base.durability = value;

            if (_textDurability != null)
                _textDurability.text = base.durability.ToString();
        }
    }

    void ShowBrokenImage()
    {
    }

    public override void OnDestroy()
    {
        _textDurability = null;

        _anchor         = null;
        
        if (this.isActivated)
        {
            this.isActivated = false;
        }

        base.OnDestroy();
    }

    public void ResetData()
    {
        this.isActivated = false;
        this._damageEffect.SetActive(false);
    }

    public override void Init(Stage s, BaseHold b, bool isBisym=false)
    {
        base.Init(s, b, isBisym);
        this.durability = 1;        
        this._basehold.highlighted = true;

        // The flag keeps a repeated Init on the same object from counting it twice in armorCount.
        if (this.isActivated == false)
        {
            this.isActivated = true;
            Armor.armorCount++;
        }
        this._damageEffect.SetActive(false);
    }

    public override void SetExposedEffectAlpha(float a, float radian, bool isRising)
    {
        base.SetExposedEffectAlpha(a, radian, isRising);
    }

    public override void SingleBang()
    {
        // Example: after Init durability is 1, so the first bang drops it to 0 and only the second
        // bang calls base.SingleBang.
        if (durability > 0)
        {
            durability -= 1;
        }
        else
        {
            base.SingleBang();
        }
    }

    public void DamageEffect()
    {
        StartCoroutine(DamageEffectOn());
    }

    /// <summary>
    /// Shows the damage effect for a quarter second, then hides it again.
    /// </summary>
    IEnumerator DamageEffectOn()
    {
        _damageEffect.SetActive(true);

        yield return new WaitForSeconds(0.25f);

        _damageEffect.SetActive(false);
    }

    public override void MultiBang()
    {
        if (durability > 0)
        {
            durability -= 1;
        }
        else
        {
            base.MultiBang();
        }
    }
}
