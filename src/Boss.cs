/*
 * A boss whose progress is kept on the Scoreboard under the BossClear mission, keyed by its
 * category. TakeDamage works only when _damaged is set. While Shild.shildCount and
 * Armor.armorCount are both zero, it reports damage to the scoreboard, refreshes the bar and plays
 * the damage animation. It then always defers to the base. The bar shows the fraction of health
 * left. ShowWeakPoint shows a popup after half a second or hides it. Clearing follows the stage's
 * cleared flag.
 */
using System.Collections;
using System.Collections.Generic;
using static Logger;
using UnityEngine;

public class Boss : MultiBaseObject
{
    [SerializeField]
    private BossCategory _category;

    [SerializeField]
    private Animation _animTakeDamage;

    [SerializeField]
    private Animation _animWeakPoint;

    public virtual BossCategory category
    {
        get
        {
            return _category;
        }
        set
        {
            _category = value;
        }
    }

    public override void Init(Stage s, BaseHold b, bool isBisym = false)
    {
        base.Init(s, b, isBisym);

        _animWeakPoint.gameObject.SetActive(false);
    }

    public override void OnDestroy()
    {
        _animTakeDamage = null;
        _animWeakPoint  = null;

        base.OnDestroy();
    }

    public override void SetExposedEffectAlpha(float a, float radian, bool isRising)
    {
        // The exposed effect stays invisible while the boss still has durability.
        if (durability > 0)
            a = 0.0f;

        base.SetExposedEffectAlpha(a,radian,isRising);
    }

    public override void TakeDamage()
    {
        // This early return also skips base.TakeDamage.
        if (_damaged == false)
            return;

        Logger.Log.Invoke(
            "TakeDamage = " + this._maxDamage + ", " + this._accumulatedDamage + " Shild.shildCount = " + Shild.shildCount
            );

        // Damage counts only once every shield and armor is gone.
        if( Shild.shildCount == 0 && Armor.armorCount == 0)
        {
            int category    = (int)this._category;
            // Example: with accumulated damage 0 and max 2 it reports 2, and with accumulated 3 it
            // reports 3.
            int damage      = this._accumulatedDamage <= 0 ? this._maxDamage : this._accumulatedDamage;
            Logger.Log.Invoke("damage = " + damage);
            Scoreboard.instance.Achieve(MissionType.BossClear, category, damage);
            
            UpdateProgressBar();                        
            AnimTakeDamage(true);   
        }

        base.TakeDamage();
    }

    public override float UpdateProgressBar()
    {
        // Example: an achieved ratio of 0.25 leaves the bar at 0.75.
        float fillAmounts = 1.0f - this.GetAchivedRatio();

        this.progress = fillAmounts;

        return fillAmounts;
    }

    public virtual void AnimTakeDamage(bool isWeakPoint)
    {
        if (this._animTakeDamage != null)
            this._animTakeDamage.Play();
    }

    public override float GetAchivedRatio()
    {
        return Scoreboard.instance.GetAchivedRatio(MissionType.BossClear, (int)_category);
    }

    public void ShowWeakPoint(bool isShown = true)
    {
        if (isShown == true)
        {
            // A weak point that is already visible is not shown again.
            if (_animWeakPoint.gameObject.activeSelf)
                return;

            StartCoroutine(_showWeakPoint());
        }
        else
        {
            _animWeakPoint.gameObject.SetActive(false);
        }
    }

    public virtual void PlayShowWeakPoint()
    {
    }

    IEnumerator _showWeakPoint()
    {
        // The half-second delay comes before the subclass hook and the popup animation.
        yield return new WaitForSeconds(0.5f);

        PlayShowWeakPoint();

        _animWeakPoint.gameObject.SetActive(true);
        _animWeakPoint.Play("popup_appear");
    }

    public override bool CheckClear()
    {
        if (stage.cleared == true)
            return true;

        return false;
    }
}
